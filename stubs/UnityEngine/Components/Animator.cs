// Stand-in for UnityEngine.Animator: parameters, the current state, and clip events sent at their times.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Host data (the controller, shared by copies as the engine shares the controller asset):
        // events per state as (time in the clip, method sent), the state entered while a bool
        // parameter is true; the clip length after which a state's events come round again, and
        // the state the controller starts in and goes back to.
        private sealed class Controller : Object
        {
            public readonly Dictionary<string, List<(float time, string method)>> Events = new Dictionary<string, List<(float time, string method)>>();
            public readonly Dictionary<string, string> BoolStates = new Dictionary<string, string>();
        }

        private Controller m_Controller = new Controller();

        public float ClipLength = 1f;
        public string DefaultState = "Default";

        public Dictionary<string, List<(float time, string method)>> Events => m_Controller.Events;
        public Dictionary<string, string> BoolStates => m_Controller.BoolStates;

        // Playing state (a copy made by Instantiate starts afresh, as in the engine).
        private string m_State;
        private float m_StateTime;
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public bool isInitialized => true;

        public string CurrentState => m_State ?? DefaultState;

        // The state is (re)started at once; blending is not modelled.
        public void CrossFade(string stateName, float transitionDuration)
        {
            m_State = stateName;
            m_StateTime = 0f;
        }

        public void SetBool(string name, bool value)
        {
            m_Bools.TryGetValue(name, out bool was);
            m_Bools[name] = value;
            if (was == value || !BoolStates.TryGetValue(name, out string state))
            {
                return;
            }
            if (value && CurrentState != state)
            {
                CrossFade(state, 0f);
            }
            else if (!value && CurrentState == state)
            {
                CrossFade(DefaultState, 0f);
            }
        }

        public void SetFloat(string name, float value) => m_Floats[name] = value;

        // Sends the current state's events whose times fall in this frame, looping each ClipLength.
        internal override void EngineUpdate()
        {
            string state = CurrentState;
            float from = m_StateTime, to = from + Time.deltaTime;
            m_StateTime = to;
            if (!Events.TryGetValue(state, out List<(float time, string method)> events) || ClipLength <= 0f)
            {
                return;
            }
            for (int loop = (int)(from / ClipLength); loop <= (int)(to / ClipLength); loop++)
            {
                foreach ((float time, string method) e in events.ToArray())
                {
                    float at = loop * ClipLength + e.time;
                    if (at >= from && at < to)
                    {
                        gameObject.SendMessage(e.method, SendMessageOptions.DontRequireReceiver);
                        if (this == null || CurrentState != state || m_StateTime != to)
                        {
                            return;
                        }
                    }
                }
            }
        }
    }
}
