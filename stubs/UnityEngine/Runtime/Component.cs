// Stand-in for UnityEngine.Component/Behaviour/MonoBehaviour (engine core): Invoke, coroutines, yield instructions.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.m_Transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();

        // Engine hooks for stand-in components that act on their own each frame.
        internal virtual void EngineUpdate()
        {
        }

        internal virtual void EngineFixedUpdate()
        {
        }

        internal virtual void EngineDestroyed()
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    Engine.EnabledChanged(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableCalled;
        internal Engine.Callbacks m_Callbacks;

        public static void print(object message) => Debug.Log(message);
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

        // Runs the routine to its first yield at once; null (with an error) when the object is inactive.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Engine.Output("[error] StartCoroutine: routine is null");
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                Engine.Output("[error] Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            Engine.s_Coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in Engine.s_Coroutines)
            {
                if (ReferenceEquals(co.m_Owner, this) && ReferenceEquals(co.m_Routine, routine))
                {
                    co.m_Done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.s_Coroutines)
            {
                if (ReferenceEquals(co.m_Owner, this))
                {
                    co.m_Done = true;
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    // A coroutine yielding one of these waits while keepWaiting is true.
    public abstract class CustomYieldInstruction
    {
        /// <summary>
        /// Unlike Unity's CustomYieldInstruction, this one is not an IEnumerator, so it cannot be
        /// iterated or started as a coroutine by itself.
        /// </summary>
        public abstract bool keepWaiting { get; }
    }

    // A coroutine yielding one of these waits until isDone.
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
