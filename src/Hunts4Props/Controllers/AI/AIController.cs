using Hunts4Props.Controllers.AI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace Hunts4Props.Controllers.AI
{
    // Base class to all IA script (survivors and hunters)
    [RequireComponent(typeof(NavMeshAgent))]
    public class AIController : MonoBehaviour
    {
        // Enumerable with all game behaviours that will change the way the IA acts
        public enum GameBehaviours
        {
            GameStarted,
            HuntersEnabled
        }

        protected NavMeshAgent _agent;
        protected float _wanderTimer;
        public float WanderingRadious = 100;
        public float NewWanderPositionTimer = 5f;

        protected bool _isAIPlaying = default;
        protected bool _doRandomWandering = default;
        protected bool _isWandering
        {
            get
            {
                return m_isWandering;
            }
            set
            {
                m_isWandering = value;
            }
        }

        private bool m_isWandering;

        // Allows to play the AI when the hiding period has passed
        public void PlayAI()
        {
            _isAIPlaying = true; // Play AI
        }

        // Allows to stop the AI
        public void StopAI()
        {
            _isAIPlaying = false; // Pause AI
        }

        /// <summary>
        /// Fetches or adds the agent. Speed and acceleration are both 18, so the agent reaches full
        /// speed in about one second (18 / 18).
        /// </summary>
        protected virtual void Awake()
        {
            _agent = GetComponent<NavMeshAgent>();

            if (!_agent)
                _agent = gameObject.AddComponent<NavMeshAgent>();

            _agent.speed = 18; // Set the speed 
            _agent.acceleration = 18;
            // Starting the timer at its limit makes the first wander destination get chosen on the
            // first wandering frame, without waiting a full period.
            _wanderTimer = NewWanderPositionTimer;
        }

        protected virtual void Update()
        {
            if (!_isAIPlaying)
                return;

            if (_doRandomWandering)
                DoProcessWandering();
        }

        // Process the wandering behaviour
        protected void DoProcessWandering()
        {
            _wanderTimer += Time.deltaTime;

            // With the default of 5, a new destination is picked every 5 seconds of wandering.
            // Time only counts while the AI plays and wandering is on.
            if (_wanderTimer >= NewWanderPositionTimer)
            {
                Vector3 newPos = RandomNavSphere(transform.position, WanderingRadious, -1);
                _agent.SetDestination(newPos);
                _wanderTimer = 0;
            }
        }

        // Gets a random point inside the navmesh
        protected Vector3 RandomNavSphere(Vector3 origin, float dist, int layermask)
        {
            // Picks a random point within dist of origin, in any direction including vertical.
            // SamplePosition then snaps it to the nearest navmesh point within dist. A layermask
            // of -1 accepts all areas.
            Vector3 randDirection = UnityEngine.Random.insideUnitSphere * dist;
            randDirection += origin;
            NavMeshHit navHit;
            NavMesh.SamplePosition(randDirection, out navHit, dist, layermask);
            return navHit.position;
        }

        // Finds the closest object that contains a class T component
        protected T ClosestObjectWithComponent<T>(List<Transform> objects) where T : Component
        {
            // A null list is treated as empty, so the result is null.
            if(objects == null)
                objects = new List<Transform>();
            float distance = float.MaxValue;
            Vector3 position = transform.position;
            T objectWithComponent = null;
            foreach(Transform o in objects)
            {
                // GetComponentInChildren also searches children. Objects without T are skipped.
                // Distance is measured to o itself. Strict < keeps the first object on ties.
                T comp = o.GetComponentInChildren<T>();
                if (comp != null)
                {
                    float diff = (Vector3.Distance(transform.position, o.position));
                    if (diff < distance)
                    {
                        objectWithComponent = comp;
                        distance = diff;
                    }
                }
            }
            return objectWithComponent;
        }

        // Allows to have different react with in the game behaviour change
        public virtual void AdaptToBehaviourChange(GameBehaviours behaviour) { }
    }
}
