/*
 * Drives a computer-controlled hunter that moves its navmesh agent in a patrol or attack state and
 * picks the next state from what its view component sees. Each frame, while the AI is playing and
 * the hunter is alive, it moves first and only then re-decides the state and sets the hunter's
 * look point. A coroutine started in Start runs alongside this loop: it waits a random delay that
 * depends on the current state, then fires a one-second burst whenever anything is visible. The
 * view component, the hunter component and the survivor list are fetched lazily through properties
 * and cached in fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;
using UnityEngine;

namespace Hunts4Props.Controllers.AI
{
    public class HunterAIController : AIController
    {
        public enum HunterStates
        {
            Patrol, 
            Attack
        }

        /// <summary>
        /// Starts as Patrol, the enum's first value.
        /// </summary>
        private HunterStates _currentState;
        private float PatrolRadious = 80f;
        private float TimeToSampleNewPatrolPosition = 5f;
        private float _patrolTimer;
        /// <summary>
        /// Each shot delay is a base plus a random extension, so patrol waits between 3 and 6
        /// seconds and attack waits between 2 and 4.
        /// </summary>
        private float _shootDelayInPatrolMode = 3;
        private float _shootDelayExtensionInPatrolMode = 3;
        private float _shootDelayInAttackMode = 2;
        private float _shootDelayExtensionInAttackMode = 2;
        private AIView m_AIView;
        private PlayerHunter m_playerHunter;
        private List<PlayerSurvivor> m_playerSurvivors = new List<PlayerSurvivor>();
        /// <summary>
        /// The list is filled lazily and only re-queried while empty. Survivors that appear after
        /// the first fill are not added; destroyed ones are dropped.
        /// </summary>
        private List<PlayerSurvivor> _playerSurvivors
        {
            get
            {
                // Unity's null check also matches destroyed objects, so this drops survivors that
                // were destroyed.
                m_playerSurvivors.RemoveAll(survivor => survivor == null);
                if(m_playerSurvivors.Count == 0)
                {
                    PlayerSurvivor[] survivors = FindObjectsOfType<PlayerSurvivor>();
                    if(survivors != null)
                    {
                        m_playerSurvivors = survivors.ToList();
                    }
                }
                return m_playerSurvivors;
            }
        }
        private AIView _aiView
        {
            get
            {
                if (m_AIView == null)
                    m_AIView = GetComponentInChildren<AIView>();
                // When neither this object nor its children has an AIView, one is added here and
                // set to see Prop and Survivor layers within 30 units in a 70 degree cone, 35
                // degrees either side of forward.
                if (m_AIView == null)
                {
                    m_AIView = gameObject.AddComponent<AIView>();
                    m_AIView.TargetLayerMask |= 1 << LayerMask.NameToLayer("Prop");
                    m_AIView.TargetLayerMask |= 1 << LayerMask.NameToLayer("Survivor");
                    m_AIView.ViewRadius = 30;
                    m_AIView.ViewAngle = 70;
                }
                return m_AIView;
            }
        }

        /// <summary>
        /// Returns the hunter's own position when there are no survivors. With survivors at 12 and
        /// 40 units, it returns the position of the one at 12.
        /// </summary>
        private Vector3 _closestSurvivorPosition
        {
            get
            {
                float distance = float.MaxValue;
                Vector3 position = transform.position;

                foreach (PlayerSurvivor prop in _playerSurvivors)
                {
                    float diff = (Vector3.Distance(transform.position, prop.transform.position));
                    if (diff < distance)
                    {
                        position = prop.transform.position;
                        distance = diff;
                    }
                }
                return position;
            }
        }

        private PlayerHunter _playerHunter
        {
            get
            {
                // The component is looked up once, and control is enabled the first time it is
                // accessed.
                if (!m_playerHunter)
                {
                    m_playerHunter = GetComponent<PlayerHunter>();
                    m_playerHunter.CanControl = true;
                }
                return m_playerHunter;
            }
        }

        private void Start()
        {
            StartCoroutine(PatrolShoot());
        }

        private void OnDestroy()
        {
            m_playerSurvivors.Clear();
            StopCoroutine(PatrolShoot());
        }

        protected override void Update()
        {
            // While paused or dead the agent only stops. The state and timers are kept as they
            // are.
            if (!_isAIPlaying || _playerHunter.IsDead())
            {
                _agent.isStopped = true;
                return;
            }

            _agent.isStopped = false;
            _playerHunter.CanControl = true;
            switch (_currentState)
            {
                case HunterStates.Patrol:
                    // The timer starts at zero, so the first patrol destination is set only after
                    // 5 seconds of play.
                    _patrolTimer += Time.deltaTime;
                    if (_patrolTimer >= TimeToSampleNewPatrolPosition)
                    {
                        PlayerSurvivor[] allSurvivors = FindObjectsOfType<PlayerSurvivor>();
                        // The random point lies within 80 units of the nearest survivor, so
                        // patrols drift toward survivors without heading straight for one.
                        Vector3 newPos = RandomNavSphere(_closestSurvivorPosition, PatrolRadious, -1);
                        _agent.SetDestination(newPos);
                        _patrolTimer = 0;
                    }
                    break;
                case HunterStates.Attack:
                    // With nothing visible, the hunter goes back to patrolling.
                    if (_aiView.VisibleTargets.Count > 0)
                    {
                        // Visible transforms without a PlayerSurvivor in their children are
                        // skipped. If none has one, the agent keeps its previous destination.
                        PlayerSurvivor openSurvivor = ClosestPlayerSurvivor(_aiView.VisibleTargets.Keys.ToList());

                        if (openSurvivor)
                        {
                            _agent.SetDestination(openSurvivor.transform.position);
                        }
                    }
                    else
                    {
                        _currentState = HunterStates.Patrol;
                    }
                    break;
            }

            // The state is decided after movement, so a state change steers the hunter from the
            // next frame.
            if (_aiView.VisibleTargets.Count > 0)
            {
                bool hasSurvivorsOpened = false;
                foreach (Transform o in _aiView.VisibleTargets.Keys)
                {
                    if (o.gameObject.layer == LayerMask.NameToLayer("Survivor"))
                    {
                        PlayerSurvivor survivor = o.GetComponentInChildren<PlayerSurvivor>();
                        float diff = (Vector3.Distance(transform.position, o.transform.position));

                        // A survivor counts as open when it is not hidden, or when it is hidden
                        // but closer than 10 units. A hidden survivor at 8 units triggers Attack,
                        // but one at 12 does not.
                        if (survivor && !survivor.IsHidden || 
                            (survivor && survivor.IsHidden && diff < 10))
                        {
                            hasSurvivorsOpened = true;
                        }
                    }
                }

                if (hasSurvivorsOpened)
                {
                    _currentState = HunterStates.Attack;
                    // The look point is the nearest visible object that has a PlayerSurvivor
                    // component, so props in view are ignored here.
                    PlayerSurvivor survivor = ClosestPlayerSurvivor(_aiView.VisibleTargets.Keys.ToList());
                    if (survivor)
                    {
                        Vector3 lookPoint = survivor.transform.position;
                        _playerHunter.SetLookPoint(lookPoint);
                    }
                }
                else
                {
                    // When only props or distant hidden survivors are seen, the hunter keeps
                    // patrolling but turns to look at the nearest prop.
                    _currentState = HunterStates.Patrol;
                    Prop prop = ClosestProp(_aiView.VisibleTargets.Keys.ToList());
                    if (prop)
                    {
                        Vector3 lookPoint = prop.transform.position;
                        _playerHunter.SetLookPoint(lookPoint);
                    }
                }
            }
        }

#region Shooting

        private IEnumerator PatrolShoot()
        {
            while (true)
            {
                // Yields one frame per pass while paused, so the loop does not block while it
                // waits for PlayAI.
                if (!_isAIPlaying)
                {
                    yield return null;
                    continue;
                }

                float shootDelayInPatrolMode = _shootDelayInPatrolMode + Random.value * _shootDelayExtensionInPatrolMode;
                float shootDelayInAttackMode = _shootDelayInAttackMode + Random.value * _shootDelayExtensionInAttackMode;

                // The delay is chosen from the state at the moment the wait begins. A state change
                // during the wait does not shorten it.
                yield return new WaitForSeconds(_currentState == HunterStates.Patrol? shootDelayInPatrolMode: shootDelayInAttackMode);

                // Any visible target, prop or survivor, is enough to fire.
                if (_aiView.VisibleTargets.Count > 0)
                {
                    StartCoroutine(Shoot());
                }
            }
        }

        /// <summary>
        /// The loop runs once, so firing always lasts one second between StartShoot and StopShoot.
        /// </summary>
        private IEnumerator Shoot()
        {
            bool shooting = true;
            _playerHunter.StartShoot();
            while (shooting)
            {
                yield return new WaitForSeconds(1);
                shooting = false;
            }
            _playerHunter.StopShoot();
        }
#endregion

        // Search the closest prop from the actual position
        private Prop ClosestProp(List<Transform> props)
        {
            return ClosestObjectWithComponent<Prop>(props);
        }

        // Search the closest survivor from the actual position
        private PlayerSurvivor ClosestPlayerSurvivor(List<Transform> survivors)
        {
            return ClosestObjectWithComponent<PlayerSurvivor>(survivors);
        }

        public void OnOwnershipTransfered(object[] viewAndPlayers)
        {
            // The AI is started only if the room's game state is already Game. Otherwise it stays
            // paused until PlayAI is called.
            bool isGameStarted = PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.Game;

            if (isGameStarted)
            {
                PlayAI();
            }
        }
    }
}
