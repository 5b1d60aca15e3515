/*
 * Drives a computer-controlled survivor. It wanders for a while, and when it sees a hunter and has
 * enough time credit it walks to a nearby prop and takes that prop's shape. Update runs the whole
 * cycle each frame from the flags _currentState, _trackedProp and _startedHidding. The
 * PlayerSurvivor events reset these flags when the survivor turns back. Props already used are
 * remembered in a blacklist so they are not chosen again. Movement goes through the inherited
 * _agent, and everything seen comes from an AIView that is created on first use if none exists in
 * the children.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Hunts4Props.Controllers.AI
{
    public class SurvivorAIController : AIController
    {
        private List<PlayerHunter> m_playerHunters = new List<PlayerHunter>();

        private List<PlayerHunter> _playerHunters
        {
            get
            {
                if (m_playerHunters.Count == 0)
                {
                    PlayerHunter[] hunters = FindObjectsOfType<PlayerHunter>();
                    if (hunters != null)
                        m_playerHunters = hunters.ToList();
                }

                return m_playerHunters;
            }
        }

        private AIView m_AIView;

        /// <summary>
        /// When no AIView is found, one is added that sees Prop and Hunter layers all around, out
        /// to 60 units.
        /// </summary>
        private AIView _aiView
        {
            get
            {
                if (m_AIView == null)
                    m_AIView = GetComponentInChildren<AIView>();

                if (m_AIView == null)
                {
                    m_AIView = gameObject.AddComponent<AIView>();
                    m_AIView.TargetLayerMask |= 1 << LayerMask.NameToLayer("Prop");
                    m_AIView.TargetLayerMask |= 1 << LayerMask.NameToLayer("Hunter");
                    m_AIView.ViewRadius = 60;
                    m_AIView.ViewAngle = 360f;
                }

                return m_AIView;
            }
        }

        public enum SurvivorStates
        {
            Wander,
            Hide,
        }

        private SurvivorStates _currentState = SurvivorStates.Wander;

        private PlayerSurvivor m_playerSurvivor;
        private PlayerSurvivor _playerSurvivor
        {
            get
            {
                // First access fetches the component, gives the AI control and subscribes to its
                // shape events. OnDestroy removes the subscriptions, so the component must still
                // exist then.
                if (!m_playerSurvivor)
                {
                    m_playerSurvivor = GetComponent<PlayerSurvivor>();
                    m_playerSurvivor.CanControl = true;
                    m_playerSurvivor.OnSurvivorTrakePropShape += M_playerSurvivor_OnSurvivorTrakePropShape;
                    m_playerSurvivor.OnSurvivorTransformBack += M_playerSurvivor_OnSurvivorTransformBack;
                }
                return m_playerSurvivor;
            }
        }

        /// <summary>
        /// Seconds of wandering before hiding logic may run.
        /// </summary>
        public float DelayToStartHiding = 5;
        public float MinDistanceToDiscardTrackedHunters = 90;
        private Prop _trackedProp = null;
        /// <summary>
        /// Props this survivor has already hidden as. Entries are only added in this file.
        /// </summary>
        private List<Transform> _blackListedProps = new List<Transform>();
        private float _timeToStartHiding;
        private bool _startedHidding = false;

        private void Start()
        {
            _doRandomWandering = true;
            _timeToStartHiding = DelayToStartHiding;
        }

        protected override void Update()
        {
            if (!_isAIPlaying || _playerSurvivor.IsDead() || _playerSurvivor.IsHidden)
            {
                _agent.isStopped = true;
                return;
            }

            // Start-up phase: with the default 5, about five seconds of frames only wander, and
            // the agent's stopped state is left as it is.
            if (_timeToStartHiding >= 0)
            {
                _timeToStartHiding -= Time.deltaTime;
                DoProcessWandering();
                return;
            }

            if (_currentState == SurvivorStates.Wander)
            {
                _agent.isStopped = false;
                DoProcessWandering();
            }
            else if (_trackedProp != null && !_startedHidding)
            {
                // Hide state with a target: head to the prop and check whether its collider lies
                // within 5 units.
                _agent.SetDestination(_trackedProp.transform.position);
                Debug.DrawLine(transform.position, _trackedProp.transform.position);
                float dist = Vector3.Distance(transform.position, _trackedProp.transform.position);
                Collider[] cold = Physics.OverlapSphere(transform.position, 5f);
                bool chose = false;
                foreach (var item in cold)
                {
                    // The match is on the prop's own transform, so a collider on one of the prop's
                    // child objects does not count.
                    if (item.transform == _trackedProp.transform)
                    {
                        chose = true;
                    }
                }
                // Shape-taking needs at least 10 credit, while entering Hide below needs more than
                // 10. The prop is blacklisted and released at once, so the next hide picks a
                // different one.
                if (chose && _playerSurvivor.TimeCredit >= 10f)
                {
                    _playerSurvivor.TakePropShape(_trackedProp);
                    _startedHidding = true;
                    if (_trackedProp != null
                        && !_blackListedProps.Contains(_trackedProp.transform))
                    {
                        _blackListedProps.Add(_trackedProp.transform);
                    }
                    _trackedProp = null;
                }
            }

            if (_aiView.VisibleTargets.Count > 0)
            {
                bool found_target = false;
                foreach (var item in _aiView.VisibleTargets.Keys)
                {
                    // Only objects on the Hunter layer that carry a PlayerHunter in their children
                    // count as a threat.
                    if (item.gameObject.layer == LayerMask.NameToLayer("Hunter"))
                    {
                        var hunter = item.GetComponentInChildren<PlayerHunter>();
                        float dist = Vector3.Distance(transform.position, item.transform.position);
                        
                        if (hunter)
                        {
                            found_target = true;
                        }
                    }
                }

                // With a threat and credit, stay in or switch to Hide but keep any prop already
                // chosen. With no threat, or too little credit, drop back to Wander and clear the
                // hiding flag.
                if (found_target
                    && _playerSurvivor.TimeCredit > 10f)
                {
                    _currentState = SurvivorStates.Hide;
                    if (_trackedProp == null)
                    {
                        // Candidates are all visible targets minus the blacklisted props, so
                        // hunters are still in the list and RandomProp has to filter them.
                        List<Transform> allProps = _aiView.VisibleTargets.Keys.ToList();
                        List<Transform> noProps = new List<Transform>();
                        foreach (var blacklistedProp in _blackListedProps)
                        {
                            if (allProps.Contains(blacklistedProp))
                                noProps.Add(blacklistedProp);
                        }

                        foreach (var item in noProps)
                        {
                            allProps.Remove(item);
                        }
                        
                        Prop closestProp = RandomProp(allProps);
                        if (closestProp)
                        {
                            _trackedProp = closestProp;
                        }
                    }
                }
                else
                {
                    _currentState = SurvivorStates.Wander;
                    _startedHidding = false;
                }
            }
            else
            {
                _currentState = SurvivorStates.Wander;
                _startedHidding = false;
            }
        }

        /// <summary>
        /// Reading _playerSurvivor here would subscribe first if it was never read, so the handlers
        /// are always detached whether or not Update ran.
        /// </summary>
        private void OnDestroy()
        {
            _playerSurvivor.OnSurvivorTrakePropShape -= M_playerSurvivor_OnSurvivorTrakePropShape;
            _playerSurvivor.OnSurvivorTransformBack -= M_playerSurvivor_OnSurvivorTransformBack;
        }

        private void OnDrawGizmos()
        {
            // Reading _aiView may add an AIView component if none exists yet.
            Gizmos.DrawWireSphere(transform.position, _aiView.ViewRadius);
        }

        /// <summary>
        /// Turning back clears the chosen prop and hiding flag and sends the agent to a point from
        /// RandomNavSphere around the current position with 50.
        /// </summary>
        private void M_playerSurvivor_OnSurvivorTransformBack(PlayerSurvivor sender)
        {
            _startedHidding = false;
            _trackedProp = null;
            _agent.SetDestination(RandomNavSphere(transform.position, 50, -1));
        }

        /// <summary>
        /// Keeps the flag in step when the shape change comes from outside this controller.
        /// </summary>
        private void M_playerSurvivor_OnSurvivorTrakePropShape(PlayerSurvivor sender)
        {
            _startedHidding = true;
        }

        public override void AdaptToBehaviourChange(GameBehaviours behaviour)
        {
            if (behaviour == GameBehaviours.HuntersEnabled)
            {
            }
        }

        private Prop RandomProp(List<Transform> props)
        {
            // Example: if two props lie within 30 units, one is picked at random, since Range with
            // int arguments excludes the upper bound. If none are within 30, the closest match
            // over the whole list is used instead, which may be null.
            float threeshold = 30f;
            List<Transform> filteredProps = new List<Transform>();
            foreach (var item in props)
            {
                if (Vector3.Distance(transform.position, item.transform.position) <= threeshold && item.GetComponent<Prop>())
                    filteredProps.Add(item);
            }

            if (filteredProps.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, filteredProps.Count);
                return filteredProps[index].GetComponent<Prop>();
            }
            return ClosestObjectWithComponent<Prop>(props);
        }

        private PlayerHunter ClosestPlayerHunter(List<Transform> hunters)
        {
            return ClosestObjectWithComponent<PlayerHunter>(hunters);
        }
    }
}
