using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds scene objects from the game's classes, as the engine's scene files would hold them:
/// each still-empty public field of an engine type gets a fresh child named after the field.
/// </summary>
public static class Builder
{
    /// <summary>Notices whose text is scene data that the code doesn't hold: `show` names them while they are visible.</summary>
    public static readonly HashSet<GameObject> Notices = new HashSet<GameObject>();

    private static int m_Cell;
    private static readonly HashSet<(Component, string)> m_Left = new HashSet<(Component, string)>();

    /// <summary>Keeps optional fields empty, as a scene that leaves them unset.</summary>
    public static void Leave(Component component, params string[] fields)
    {
        foreach (string field in fields)
        {
            m_Left.Add((component, field));
        }
    }

    /// <summary>Places each GUI control in its own cell of the GUI camera's view, so taps never overlap.</summary>
    public static Vector3 NextCell()
    {
        int column = m_Cell % 20;
        int row = m_Cell / 20;
        m_Cell++;
        return new Vector3(-7.6f + column * 0.8f, 4.6f - row * 0.8f, 0);
    }

    public static void ResetCells()
    {
        m_Cell = 0;
    }

    public static Sprite Blank(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(64, 64, TextureFormat.RGBA32, false), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 100);
        sprite.name = name;
        return sprite;
    }

    public static GameObject Node(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = Vector3.zero;
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>A new object holding T (with what T needs beside it), its empty fields filled.</summary>
    public static T Make<T>(string name, GameObject parent = null, Action<T> wire = null) where T : Component
    {
        return (T)Add(Node(name, parent), typeof(T), c => wire?.Invoke((T)c));
    }

    /// <summary>Adds type (with what it needs beside it); wire sets the fields that must share an object or carry a value before the rest are filled.</summary>
    public static Component Add(GameObject go, Type type, Action<Component> wire = null)
    {
        if (type == typeof(Renderer))
        {
            type = typeof(SpriteRenderer);
        }
        else if (type == typeof(Collider2D))
        {
            type = typeof(BoxCollider2D);
        }
        else if (type == typeof(Collider))
        {
            type = typeof(BoxCollider);
        }
        if (typeof(Button).IsAssignableFrom(type) || type == typeof(UICheckBox) || type == typeof(TextInputField))
        {
            Control(go, typeof(Button).IsAssignableFrom(type) ? type : null);
        }
        else if (type == typeof(SpriteRenderer))
        {
            go.AddComponent<SpriteRenderer>().sprite = Blank(go.name);
        }
        else if (type == typeof(TextMesh))
        {
            go.AddComponent<MeshRenderer>();
        }
        else if (type == typeof(SoundHandler))
        {
            go.AddComponent<AudioSource>();
            go.AddComponent<AudioListener>();
        }
        Component component = Array.Find(go.GetComponents<Component>(), c => type.IsInstanceOfType(c)) ?? go.AddComponent(type);
        wire?.Invoke(component);
        Fill(component);
        return component;
    }

    /// <summary>A touchable control: a sprite and a 2D collider in its own cell, and its Button (of the type given, else a plain one).</summary>
    public static void Control(GameObject go, Type button = null)
    {
        if (go.GetComponent<BoxCollider2D>() != null)
        {
            return;
        }
        if (go.GetComponent<SpriteRenderer>() == null)
        {
            go.AddComponent<SpriteRenderer>().sprite = Blank(go.name);
        }
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
        Vector3 cell = NextCell();
        go.transform.position = new Vector3(cell.x, cell.y, go.transform.position.z);
        if (go.GetComponent<Button>() == null)
        {
            go.AddComponent(button ?? typeof(Button));
        }
    }

    /// <summary>
    /// Gives each still-empty public field of an engine or game type a fresh child named after the
    /// field; fields named m_XxxSomething go under the m_XxxHolder when there is one, else under
    /// m_Holder. Holders start hidden, as the panels do.
    /// </summary>
    public static void Fill(Component component)
    {
        Type type = component.GetType();
        if (type.Assembly != typeof(Button).Assembly || type.Namespace != null && (type.Namespace.StartsWith("UnityEngine") || type.Namespace.StartsWith("TMPro")))
        {
            return;
        }
        List<FieldInfo> fields = new List<FieldInfo>(type.GetFields(BindingFlags.Public | BindingFlags.Instance));
        fields.Sort((a, b) => IsHolder(b).CompareTo(IsHolder(a)));
        foreach (FieldInfo field in fields)
        {
            if (m_Left.Contains((component, field.Name)) || field.GetValue(component) is object value && !(value is UnityEngine.Object o && o == null))
            {
                continue;
            }
            string name = field.Name.StartsWith("m_") ? field.Name.Substring(2) : field.Name;
            Type fieldType = field.FieldType;
            if (name == "Parent")
            {
                continue;
            }
            if (fieldType == typeof(Sprite))
            {
                field.SetValue(component, Blank(name));
            }
            else if (fieldType == typeof(AudioClip))
            {
                field.SetValue(component, new AudioClip { name = name });
            }
            else if (fieldType == typeof(Material))
            {
                field.SetValue(component, new Material(Shader.Find("Standard")));
            }
            else if (fieldType == typeof(GameObject) || fieldType == typeof(Transform) || typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract || fieldType == typeof(Renderer) || fieldType == typeof(Collider2D) || fieldType == typeof(Collider))
            {
                GameObject child = Node(name, HolderFor(component, field), !IsHolder(field) && !name.EndsWith("Prefab"));
                object made = fieldType == typeof(GameObject) ? child : fieldType == typeof(Transform) ? child.transform : (object)Add(child, fieldType);
                field.SetValue(component, made);
            }
        }
    }

    private static bool IsHolder(FieldInfo field)
    {
        return field.Name.EndsWith("Holder") && (field.FieldType == typeof(GameObject) || field.FieldType == typeof(Transform));
    }

    private static GameObject HolderFor(Component component, FieldInfo field)
    {
        if (IsHolder(field))
        {
            return component.gameObject;
        }
        GameObject best = null;
        int bestLength = -1;
        foreach (FieldInfo holder in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!IsHolder(holder))
            {
                continue;
            }
            string prefix = holder.Name.Substring(0, holder.Name.Length - "Holder".Length);
            string plain = prefix == "m_" || prefix == "m_Settings" ? "m_" : prefix;
            if (field.Name.StartsWith(plain) && plain.Length > bestLength && holder.GetValue(component) is object value)
            {
                best = value is Transform t ? t.gameObject : (GameObject)value;
                bestLength = plain.Length;
            }
        }
        return best ?? component.gameObject;
    }
}
