/*
 * Turns one text command at a time into touches, keyboard results, key presses, network changes or
 * plain frames fed to Engine, and prints a text snapshot of the screen. Run picks the command by
 * its first word. Tap, hold and drag go through Press, which hands each touch phase to Touch for
 * exactly one Engine.Frame. Point turns an object name or an "X,Y" pair into the screen position
 * being pressed. Show walks the active scene objects and prints one line per notable thing, and
 * bad input is reported as ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>The player's commands: input and time fed to the engine, and what the screen shows.</summary>
public static class Commands
{
    public static void Run(string line)
    {
        // Empty words are dropped, so an empty line has no first word. rest is everything after
        // the first word, trimmed, so tap can name an object whose name holds spaces, while hold
        // and drag take only the single word after the command.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "tap":
                Press(Point(rest), Vector2.zero, 0);
                break;
            case "hold":
                // hold takes NAME SECONDS and drag takes NAME DX DY SECONDS; numbers use a dot as
                // decimal point.
                Press(Point(words[1]), Vector2.zero, Number(words[2]));
                break;
            case "drag":
                Press(Point(words[1]), new Vector2(Number(words[2]), Number(words[3])), Number(words[4]));
                break;
            case "type":
            case "cancel":
                TouchScreenKeyboard keyboard = TouchScreenKeyboard.Current;
                if (keyboard == null)
                {
                    throw new ArgumentException("no keyboard is open");
                }
                // type always writes the text and runs a frame with it in place, while cancel
                // writes text only when some follows the word. Both then mark the keyboard
                // cancelled or not and close it, with a second frame so the game sees it closed.
                if (words[0] == "type" || rest.Length > 0)
                {
                    keyboard.text = rest;
                    Engine.Frame();
                }
                keyboard.wasCanceled = words[0] == "cancel";
                keyboard.active = false;
                Engine.Frame();
                break;
            case "back":
                // Escape is down for one frame and up the next, so the game sees one press and its
                // release.
                Engine.Keys.Add(KeyCode.Escape);
                Engine.Frame();
                Engine.Keys.Remove(KeyCode.Escape);
                Engine.Frame();
                break;
            case "network":
                // Only the word off cuts the network; any other word makes it reachable by local
                // network.
                Engine.Reachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                Engine.Frame();
                break;
            case "wait":
                Wait(Number(words[1]));
                break;
            case "show":
                Show();
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    private static float Number(string word)
    {
        // The invariant culture makes 0.5 read the same whatever the machine's locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    public static void Wait(float seconds)
    {
        // One frame runs per FrameTime step. With a FrameTime of 0.25, Wait(1) runs frames at t =
        // 0, 0.25, 0.5 and 0.75, four in all. The 0.001 margin keeps summed float steps that land
        // just under the total from adding a frame, and zero or negative seconds run none.
        for (float t = 0; t < seconds - 0.001f; t += Engine.FrameTime)
        {
            Engine.Frame();
        }
    }

    /// <summary>Press, move by delta, hold for the seconds given and release, a frame a phase.</summary>
    private static void Press(Vector2 at, Vector2 delta, float seconds)
    {
        // A tap is two frames, Began and Ended. A drag adds one Moved frame that jumps the whole
        // delta at once, and a hold adds Stationary frames counted as in Wait.
        Touch(at, TouchPhase.Began);
        if (delta.x != 0 || delta.y != 0)
        {
            at = new Vector2(at.x + delta.x, at.y + delta.y);
            Touch(at, TouchPhase.Moved);
        }
        for (float t = 0; t < seconds - 0.001f; t += Engine.FrameTime)
        {
            Touch(at, TouchPhase.Stationary);
        }
        Touch(at, TouchPhase.Ended);
    }

    private static void Touch(Vector2 at, TouchPhase phase)
    {
        // Only one finger, id 0, is ever down. The list is emptied after the frame so the next
        // frame sees no touch unless another phase is added.
        Engine.Touches.Clear();
        Engine.Touches.Add(new Touch { fingerId = 0, phase = phase, position = at });
        Engine.Frame();
        Engine.Touches.Clear();
    }

    /// <summary>The screen point of a NAME (its collider's centre) or of "X,Y".</summary>
    private static Vector2 Point(string name)
    {
        string[] xy = name.Split(',');
        // The text counts as screen coordinates only when it has two parts and the first is a
        // number; otherwise the whole text is an object name.
        if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
        {
            return new Vector2(x, Number(xy[1]));
        }
        // A name matches an active object by its own name, by its full path from the root, or by a
        // path ending in "/" plus the name, and exactly one match is required. With no match, the
        // error lists active objects whose names contain the text, ignoring case; with several, it
        // lists the matches' paths.
        List<GameObject> found = Engine.SceneObjects().Where(o => o.activeInHierarchy && (o.name == name || Path(o) == name || Path(o).EndsWith("/" + name))).ToList();
        if (found.Count != 1)
        {
            List<GameObject> near = Engine.SceneObjects().Where(o => o.activeInHierarchy && o.name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            throw new ArgumentException((found.Count == 0 ? "nothing active is named " : "more than one object is named ") + name + "; candidates: " + string.Join(", ", (found.Count > 0 ? found : near).Select(Path)));
        }
        GameObject target = found[0];
        Collider2D collider2D = target.GetComponent<Collider2D>();
        // Objects with a 2D collider or a joystick are projected by the GUI camera. The rest use
        // the main camera, aiming at their collider's centre or else their position.
        if (collider2D != null || target.GetComponent<Joystick>() != null)
        {
            // A floating joystick has no collider: its resting place on the GUI.
            Camera gui = UnityEngine.Object.FindObjectOfType<GUICameraHandler>().GetComponent<Camera>();
            return gui.WorldToScreenPoint(collider2D != null ? collider2D.bounds.center : target.transform.position);
        }
        Collider collider = target.GetComponent<Collider>();
        Vector3 world = collider != null ? collider.bounds.center : target.transform.position;
        return Camera.main.WorldToScreenPoint(world);
    }

    private static string Path(GameObject o)
    {
        // The path is slash-joined from the root down, e.g. "Holder/PropPlayer1/NameRenderer".
        return o.transform.parent == null ? o.name : Path(o.transform.parent.gameObject) + "/" + o.name;
    }

    private static bool InNameTag(Transform t)
    {
        // This is true when the object or any ancestor carries a name tag; the walk stops at the
        // root's null parent.
        return t != null && (t.GetComponent<GamePlayerNameTag>() != null || InNameTag(t.parent));
    }

    /// <summary>The action button's look: the prop icon it shows and the used share of the disguise time (its gradient).</summary>
    private static string Action(ActionButton button)
    {
        string icon = button.m_SubSprite != null && button.m_SubSprite.sprite != null ? " showing " + button.m_SubSprite.sprite.name : "";
        bool gradient = button.m_GradientSprite != null && button.m_GradientSprite.gameObject.activeInHierarchy;
        // The gradient value is the material's _Scale float to two decimals, shown only while the
        // gradient sprite is active.
        return icon + (gradient ? string.Format(CultureInfo.InvariantCulture, " gradient {0:0.00}", button.m_GradientSprite.material.GetFloat("_Scale")) : "");
    }

    public static void Show()
    {
        Console.WriteLine("scene: " + Engine.SceneName);
        if (PhotonNetwork.inRoom)
        {
            Room room = PhotonNetwork.room;
            // Room custom properties are listed except those whose value is a string starting with
            // a brace.
            Console.WriteLine("room: " + room.name + " " + room.PlayerCount + "/" + room.MaxPlayers + (room.IsOpen ? " open" : " closed") + string.Concat(room.CustomProperties.Keys.Where(k => !(room.CustomProperties[k] is string text && text.StartsWith("{"))).Select(k => " " + k + "=" + room.CustomProperties[k])));
        }
        foreach (GameObject o in Engine.SceneObjects().Where(o => o.activeInHierarchy))
        {
            TextMesh mesh = o.GetComponent<TextMesh>();
            TMP_Text pro = o.GetComponent<TMP_Text>();
            string text = mesh != null ? mesh.text : pro != null ? pro.text : null;
            // Texts inside name tags are skipped because each avatar line prints its label. A text
            // with alpha under 1 is marked faded, with a negative alpha shown as 0.
            if (!string.IsNullOrEmpty(text) && !InNameTag(o.transform))
            {
                float alpha = mesh != null ? mesh.color.a : pro.color.a;
                Console.WriteLine("text: " + text.Replace("\n", "\\n") + "  [" + (o.transform.parent != null ? o.transform.parent.name + "/" : "") + o.name + "]" + (alpha < 1 ? string.Format(CultureInfo.InvariantCulture, " (faded {0:0.00})", Mathf.Max(alpha, 0)) : ""));
            }
            SpriteRenderer flag = o.GetComponent<SpriteRenderer>();
            // A flag is a sprite with the country_flag_ prefix, as the level scenes' flag
            // resources have, or the unknown-flag sprite.
            if (flag != null && flag.enabled && flag.sprite != null && (flag.sprite.name.StartsWith("country_flag_") || flag.sprite == ResourceHandler.Instance.GetUnknownFlagSprite()))
            {
                Console.WriteLine("flag: " + flag.sprite.name + "  [" + o.transform.parent.name + "]");
            }
            Button button = o.GetComponent<Button>();
            // A button scaled to zero width is left out. A check box also shows its sprite name,
            // and the action button shows its own look.
            if (button != null && button.enabled && o.transform.lossyScale.x != 0)
            {
                string shows = o.GetComponent<UICheckBox>() != null ? " showing " + o.GetComponent<SpriteRenderer>().sprite.name : "";
                Console.WriteLine("button: " + o.name + (button.IsActive() ? "" : " (inactive)") + (button is ActionButton action ? Action(action) : shows));
            }
            Light light = o.GetComponent<Light>();
            if (light != null)
            {
                Console.WriteLine("light: shadows " + light.shadows);
            }
            if (Builder.Notices.Contains(o))
            {
                Console.WriteLine("notice: " + o.name + "  [" + o.transform.parent.name + "]");
            }
            Player player = o.GetComponent<Player>();
            if (player != null)
            {
                GamePlayerNameTag tag = o.GetComponentInChildren<GamePlayerNameTag>();
                TextMesh label = tag != null ? tag.GetComponentInChildren<TextMesh>() : null;
                Vector3 p = o.transform.position;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "avatar: {0} at ({1:0.0}, {2:0.0}, {3:0.0}) {4}", label != null ? label.text : o.name, p.x, p.y, p.z, player is PlayerHunter ? "hunter" : "prop"));
                MeshFilter copy = o.GetComponentInChildren<MeshFilter>();
                // Facing is the rounded yaw kept under 360, so 359.6 prints 0. The disguise is the
                // first mesh filter anywhere under the avatar.
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  health {0:0}, facing {1:0}{2}", player.CurrentHealth, Math.Round(o.transform.eulerAngles.y) % 360, copy != null ? ", disguised as " + copy.mesh.name : ""));
            }
            if (o.GetComponent<Prop>() != null || o.GetComponent<Landmine>() != null)
            {
                Vector3 p = o.transform.position;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1} at ({2:0.0}, {3:0.0}, {4:0.0})", o.GetComponent<Prop>() != null ? "prop" : "landmine", o.name, p.x, p.y, p.z));
            }
        }
        PlayerCamera follow = Camera.main != null ? Camera.main.GetComponent<PlayerCamera>() : null;
        Transform target = follow != null ? follow.GetTarget() : null;
        if (target != null)
        {
            // The followed object is named by the first text mesh under it, else by its own name.
            TextMesh label = target.GetComponentInChildren<TextMesh>();
            Console.WriteLine("camera: follows " + (label != null ? label.text : target.name));
        }
    }
}
