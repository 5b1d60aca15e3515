// Stand-in for the Unity player loop (engine core): the frame loop the host drives, life cycle, scenes, resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long, so Time.deltaTime never varies, unlike Unity, where
        /// it follows the real time elapsed.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        public static Action<string> Output = Console.WriteLine;
        public static bool QuitRequested;
        public static string SceneName { get; private set; }

        // Touches of the next frame. At the start of each frame Input.touches gets a copy of this
        // list, then the list moves on by itself: Began and Moved become Stationary, Ended and
        // Canceled are removed. So the host adds a Began touch, replaces it with a Moved one (new
        // position) to drag, and sets it to Ended to release, each followed by Frame().
        public static List<Touch> Touches = new List<Touch>();
        public static HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        public static Vector3 MousePosition;
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string PrefsPath;
        private static SdkAnswers s_Answers;

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<string, Object>> s_Resources = new List<KeyValuePair<string, Object>>();
        internal static int s_FrameCount;
        internal static float s_Time;
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly List<Component> s_Hooked = new List<Component>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<Type, Callbacks> s_Callbacks = new Dictionary<Type, Callbacks>();
        private static readonly Dictionary<Type, bool> s_HasHooks = new Dictionary<Type, bool>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_Named = new Dictionary<(Type, string), MethodInfo[]>();
        private static bool s_InFrame;
        private static bool s_Loading;
        private static bool s_Building;
        private static string s_PendingScene;
        private static AsyncOperation s_AsyncLoad;
        private static string s_AsyncScene;

        internal sealed class Callbacks
        {
            public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public MethodInfo Method;
            public float Due, Rate;
            public bool Cancelled;
        }

        public static void RegisterScene(string name, Action build) => s_Scenes[name] = build;

        // An outside SDK's answer, after the seconds given (at least a frame), sent from a hidden
        // object kept across scene loads, as the SDKs' own plugin objects send theirs.
        internal static void Later(float seconds, Action answer)
        {
            if (s_Answers == null)
            {
                GameObject go = new GameObject("SdkAnswers");
                Object.DontDestroyOnLoad(go);
                s_Answers = go.AddComponent<SdkAnswers>();
            }
            s_Answers.StartCoroutine(Answer(seconds, answer));
        }

        private static IEnumerator Answer(float seconds, Action answer)
        {
            yield return new WaitForSeconds(seconds);
            answer();
        }

        // A GameObject given here becomes a prefab asset: out of the scene, no life cycle, kept across loads.
        public static void AddResource(string path, Object asset)
        {
            s_Resources.Add(new KeyValuePair<string, Object>(path, asset));
            if (asset is GameObject go)
            {
                foreach (GameObject g in Tree(go, false))
                {
                    g.m_IsAsset = true;
                    s_Objects.Remove(g);
                }
                go.m_ActiveSelf = true;
            }
        }

        public static IEnumerable<GameObject> SceneObjects() => s_Objects.FindAll(go => !go.m_Destroyed);

        // ---- the frame ----

        public static void Frame()
        {
            s_InFrame = true;
            s_FrameCount++;
            s_Time = (float)(s_FrameCount * (double)FrameTime);
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // per frame to keep pace with fixedDeltaTime.
            RunPhase(c => c.FixedUpdate);
            RunHooks(c => c.EngineFixedUpdate());
            RunPhase(c => c.Update);
            RunInvokes();
            RunCoroutines();
            RunHooks(c => c.EngineUpdate());
            RunPhase(c => c.LateUpdate);
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                if (s_DestroyQueue[i].Value <= s_Time + 1e-4f)
                {
                    Object obj = s_DestroyQueue[i].Key;
                    s_DestroyQueue.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
            AsyncOperation op = s_AsyncLoad;
            if (op != null && op.progress < 0.9f)
            {
                // Progress climbs a fixed 0.3 per frame, 0.3 then 0.6 then 0.9, and the scene
                // loads on the first later frame that allows activation; in Unity progress follows
                // the real load.
                op.progress = Math.Min(0.9f, op.progress + 0.3f);
            }
            else if (op != null && op.allowSceneActivation)
            {
                s_AsyncLoad = null;
                s_PendingScene = s_AsyncScene;
                FlushSceneLoad();
                op.progress = 1f;
                op.isDone = true;
            }
            FlushSceneLoad();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Hooked.RemoveAll(c => c.m_Destroyed);
            s_Invokes.RemoveAll(e => e.Cancelled);
            s_Coroutines.RemoveAll(c => c.m_Done);
            s_InFrame = false;
        }

        private static bool Live(MonoBehaviour b) => !b.m_Destroyed && b.m_Enabled && b.m_GameObject.activeInHierarchy;

        // Start before the first Update; components that wake during Start also start in this pass.
        private static void RunStarts()
        {
            for (int i = 0; i < s_PendingStart.Count; i++)
            {
                MonoBehaviour b = s_PendingStart[i];
                if (b.m_Destroyed || b.m_Started || Live(b))
                {
                    s_PendingStart.RemoveAt(i--);
                    if (!b.m_Destroyed && !b.m_Started)
                    {
                        b.m_Started = true;
                        Call(b, CallbacksOf(b).Start, null);
                    }
                }
            }
        }

        private static void RunPhase(Func<Callbacks, MethodInfo> pick)
        {
            int count = s_Behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour b = s_Behaviours[i];
                MethodInfo m = pick(CallbacksOf(b));
                if (m != null && b.m_Started && Live(b))
                {
                    Call(b, m, null);
                }
            }
        }

        private static void RunHooks(Action<Component> hook)
        {
            int count = s_Hooked.Count;
            for (int i = 0; i < count; i++)
            {
                Component c = s_Hooked[i];
                try
                {
                    if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy && !(c is Behaviour b && !b.m_Enabled))
                    {
                        hook(c);
                    }
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        private static void RunInvokes()
        {
            int count = s_Invokes.Count;
            for (int i = 0; i < count; i++)
            {
                InvokeEntry e = s_Invokes[i];
                e.Cancelled |= e.Owner.m_Destroyed;
                if (!e.Cancelled && e.Due <= s_Time + 1e-4f)
                {
                    e.Due += e.Rate;
                    e.Cancelled = e.Rate <= 0f;
                    Call(e.Owner, e.Method, null);
                }
            }
        }

        private static void RunCoroutines()
        {
            for (int i = 0; i < s_Coroutines.Count; i++)
            {
                Coroutine co = s_Coroutines[i];
                co.m_Done |= co.m_Owner.m_Destroyed;
                if (!co.m_Done && Ready(co))
                {
                    Step(co);
                }
            }
        }

        // Whatever was yielded: nothing waits one frame; the rest wait for their condition.
        private static bool Ready(Coroutine co)
        {
            object w = co.m_Wait;
            return s_FrameCount > co.m_WaitFrame && (w is WaitForSeconds ? s_Time >= co.m_WaitUntil - 1e-4f
                : w is Coroutine child ? child.m_Done
                : w is AsyncOperation op ? op.isDone
                : !(w is CustomYieldInstruction custom) || !custom.keepWaiting);
        }

        // Runs the coroutine to its next yield and notes what it waits for.
        internal static void Step(Coroutine co)
        {
            bool more = false;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
            }
            if (!more || co.m_Done)
            {
                co.m_Done = true;
                return;
            }
            object y = co.m_Routine.Current;
            co.m_WaitFrame = s_FrameCount;
            co.m_Wait = y is IEnumerator nested ? co.m_Owner.StartCoroutine(nested) : y;
            co.m_WaitUntil = s_Time + (y is WaitForSeconds w ? w.m_Seconds : 0f);
        }

        // ---- life cycle ----

        internal static Callbacks CallbacksOf(MonoBehaviour b)
        {
            if (b.m_Callbacks == null)
            {
                Type t = b.GetType();
                if (!s_Callbacks.TryGetValue(t, out b.m_Callbacks))
                {
                    b.m_Callbacks = s_Callbacks[t] = new Callbacks
                    {
                        Awake = FindMethod(t, "Awake"), OnEnable = FindMethod(t, "OnEnable"), Start = FindMethod(t, "Start"),
                        Update = FindMethod(t, "Update"), FixedUpdate = FindMethod(t, "FixedUpdate"),
                        LateUpdate = FindMethod(t, "LateUpdate"), OnDisable = FindMethod(t, "OnDisable"), OnDestroy = FindMethod(t, "OnDestroy"),
                    };
                }
            }
            return b.m_Callbacks;
        }

        // The most derived parameterless instance method of that name, any access level.
        private static MethodInfo FindMethod(Type t, string name) => Named(t, name).FirstOrDefault(m => m.GetParameters().Length == 0);

        // Instance methods of that name declared in the game's classes, most derived first.
        private static MethodInfo[] Named(Type t, string name)
        {
            if (!s_Named.TryGetValue((t, name), out MethodInfo[] found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type s = t; s != null && s != typeof(MonoBehaviour); s = s.BaseType)
                {
                    list.AddRange(s.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.IsGenericMethodDefinition));
                }
                found = s_Named[(t, name)] = list.ToArray();
            }
            return found;
        }

        // Calls a game method; an exception is reported and the frame goes on.
        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                if (m?.Invoke(target, args) is IEnumerator routine && target is MonoBehaviour b)
                {
                    b.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
        }

        internal static void Report(Exception e)
        {
            Output("[exception] " + e.GetType().Name + ": " + e.Message);
            if (!string.IsNullOrEmpty(e.StackTrace))
            {
                // Only the first line of the stack trace is written, unlike Unity, which logs the
                // whole trace.
                Output(e.StackTrace.Split('\n')[0].Trim());
            }
        }

        internal static void ComponentAdded(Component c)
        {
            Type t = c.GetType();
            if (!s_HasHooks.TryGetValue(t, out bool hooked))
            {
                const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic;
                hooked = s_HasHooks[t] = t.GetMethod("EngineUpdate", any).DeclaringType != typeof(Component)
                    || t.GetMethod("EngineFixedUpdate", any).DeclaringType != typeof(Component);
            }
            if (hooked)
            {
                s_Hooked.Add(c);
            }
            AwakeAndEnable(c);
        }

        // A clone from Instantiate joins the scene (wakes when active).
        internal static void AddClone(GameObject root)
        {
            foreach (GameObject go in Tree(root, false))
            {
                s_Objects.Add(go);
                foreach (Component c in go.m_Components)
                {
                    ComponentAdded(c);
                }
            }
        }

        private static void AwakeAndEnable(Component c)
        {
            if (!(c is MonoBehaviour b) || b.m_Destroyed || !b.m_GameObject.activeInHierarchy || s_Building)
            {
                return;
            }
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                s_Behaviours.Add(b);
                s_PendingStart.Add(b);
                Call(b, CallbacksOf(b).Awake, null);
            }
            if (Live(b) && !b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = true;
                Call(b, CallbacksOf(b).OnEnable, null);
            }
        }

        private static void DisableOne(MonoBehaviour b)
        {
            if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Call(b, CallbacksOf(b).OnDisable, null);
            }
        }

        // go and its descendants (activeOnly: only through children active themselves), parents first.
        private static List<GameObject> Tree(GameObject go, bool activeOnly)
        {
            List<GameObject> list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
            {
                list.InsertRange(i + 1, list[i].m_Transform.m_Children.Select(t => t.m_GameObject).Where(g => !activeOnly || g.m_ActiveSelf));
            }
            return list;
        }

        // go has just become active in the hierarchy: Awake/OnEnable, parents first, components in order.
        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in Tree(go, true))
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    AwakeAndEnable(c);
                }
            }
        }

        // go has just become inactive in the hierarchy: OnDisable, and its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in Tree(go, true).SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToArray())
            {
                if (!b.m_Destroyed)
                {
                    DisableOne(b);
                    b.StopAllCoroutines();
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour b && b.m_Awoken && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                if (b.m_Enabled)
                {
                    AwakeAndEnable(b);
                }
                else
                {
                    DisableOne(b);
                }
            }
        }

        // ---- messages and invokes ----

        // To each MonoBehaviour of an active object: a one-parameter method taking value, else a parameterless one.
        internal static void Send(GameObject go, string method, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.activeInHierarchy ? go.m_Components.ToArray() : new Component[0])
            {
                if (c is MonoBehaviour b && !b.m_Destroyed)
                {
                    MethodInfo[] named = Named(b.GetType(), method);
                    MethodInfo one = named.FirstOrDefault(m => hasValue && m.GetParameters().Length == 1
                        && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
                    MethodInfo none = named.FirstOrDefault(m => m.GetParameters().Length == 0);
                    received |= one != null || none != null;
                    Call(b, one ?? none, one != null ? new object[] { value } : null);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Output("[error] SendMessage " + method + " has no receiver!");
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            MethodInfo m = FindMethod(owner.GetType(), method);
            if (m == null)
            {
                Output("[error] Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = m, Due = s_Time + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                e.Cancelled |= ReferenceEquals(e.Owner, owner) && (method == null || e.Method.Name == method);
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float t) => s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, s_Time + t));

        // OnDisable, then OnDestroy (for components that got Awake), then the objects count as null.
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed || obj.m_Dying)
            {
                return;
            }
            if (obj is Transform)
            {
                Output("[error] Destroying the transform component is not allowed.");
                return;
            }
            GameObject go = obj as GameObject;
            List<GameObject> tree = go is null ? new List<GameObject>() : Tree(go, false);
            List<Component> parts = go is null ? new List<Component>() : tree.SelectMany(g => g.m_Components).ToList();
            if (obj is Component only)
            {
                parts.Add(only);
            }
            obj.m_Dying = true;
            tree.ForEach(g => g.m_Dying = true);
            if (!(go is null) && go.activeInHierarchy)
            {
                Deactivate(go);
            }
            else if (obj is MonoBehaviour mb && mb.m_GameObject.activeInHierarchy)
            {
                DisableOne(mb);
            }
            foreach (Component c in parts)
            {
                if (c is MonoBehaviour b)
                {
                    b.StopAllCoroutines();
                    CancelInvoke(b, null);
                    if (b.m_Awoken)
                    {
                        Call(b, CallbacksOf(b).OnDestroy, null);
                    }
                }
                try
                {
                    c.EngineDestroyed();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            parts.ForEach(c => c.m_Destroyed = true);
            tree.ForEach(g => g.m_Destroyed = true);
            s_Objects.RemoveAll(g => g.m_Destroyed);
            (obj as Component)?.m_GameObject.m_Components.Remove((Component)obj);
            go?.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
            obj.m_Destroyed = true;
        }

        // ---- scenes ----

        internal static void LoadScene(string name)
        {
            s_PendingScene = name;
            // Outside a frame the scene is built at once, and inside one at that frame's end;
            // Unity finishes a LoadScene in the next frame.
            if (!s_InFrame)
            {
                FlushSceneLoad();
            }
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            s_AsyncScene = name;
            return s_AsyncLoad = new AsyncOperation();
        }

        private static void FlushSceneLoad()
        {
            for (; s_PendingScene != null && !s_Loading; s_Loading = false)
            {
                string name = s_PendingScene;
                s_PendingScene = null;
                s_Loading = true;
                try
                {
                    DoLoadScene(name);
                }
                finally
                {
                    s_Loading = false;
                }
            }
        }

        // Tears down the scene (not DontDestroyOnLoad roots), builds the named one, then OnLevelWasLoaded.
        private static void DoLoadScene(string name)
        {
            if (!s_Scenes.TryGetValue(name, out Action build))
            {
                Output("[error] Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in s_Objects.Where(g => g.m_Transform.m_Parent is null && !g.m_DontDestroy).ToArray())
            {
                DestroyNow(go);
            }
            SceneName = name;
            Output("[scene] " + name);
            // As the engine loads a scene: every object exists before the first Awake runs.
            s_Building = true;
            try
            {
                build();
            }
            finally
            {
                s_Building = false;
            }
            foreach (GameObject go in s_Objects.Where(g => g.m_Transform.m_Parent is null && !g.m_DontDestroy && g.m_ActiveSelf).ToArray())
            {
                Activate(go);
            }
            foreach (MonoBehaviour b in s_Behaviours.Where(Live).ToArray())
            {
                MethodInfo m = Named(b.GetType(), "OnLevelWasLoaded").FirstOrDefault(x => x.GetParameters().Length == 0
                    || (x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(int)));
                // The level argument is always 0 here; Unity passes the build index of the scene
                // just loaded.
                Call(b, m, m?.GetParameters().Length == 1 ? new object[] { 0 } : null);
            }
        }
    }

    internal sealed class SdkAnswers : MonoBehaviour
    {
    }
}
