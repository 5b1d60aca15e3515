// Stand-in for UnityEngine.GameObject (engine core): components, activation, SendMessage, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroy;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        // register=false: a bare object for Instantiate, which adds the transform and registers later.
        internal GameObject(string name, bool register)
        {
            this.name = name;
            if (register)
            {
                m_Transform = new Transform();
                m_Transform.m_GameObject = this;
                m_Components.Add(m_Transform);
                Engine.s_Objects.Add(this);
            }
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_IsAsset && ActiveChain;

        // Active self and all parents, whether in the scene or an asset.
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                if (now)
                {
                    Engine.Activate(this);
                }
                else
                {
                    Engine.Deactivate(this);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) is null)
                {
                    AddComponent(rc.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        internal Component GetComponent(Type type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();

        // Depth first over this object and its children; only objects that are active count.
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            CollectInChildren(list);
            return list.ToArray();
        }

        private void CollectInChildren<T>(List<T> list)
        {
            if (ActiveChain)
            {
                list.AddRange(GetComponents<T>());
                foreach (Transform child in m_Transform.m_Children)
                {
                    child.m_GameObject.CollectInChildren(list);
                }
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null, false, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(this, methodName, value, true, options);

        // Active objects only; "A/B" names a path (a leading '/' means A is a root).
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject go in Engine.s_Objects)
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                Transform t = go.m_Transform;
                int i = parts.Length - 2;
                while (i >= 0 && !(t.m_Parent is null) && t.m_Parent.m_GameObject.name == parts[i])
                {
                    t = t.m_Parent;
                    i--;
                }
                if (i < 0 && (!rooted || t.m_Parent is null))
                {
                    return go;
                }
            }
            return null;
        }
    }
}
