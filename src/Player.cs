/*
 * Drives one networked player character in a Photon room, covering both the locally controlled
 * player and other or CPU-driven copies. Start picks the single local instance (owner ID matches
 * the local Photon player and the actor is not a CPU) and stores it in MyPlayer; only that
 * instance subscribes to touch and action-button input and steers its Rigidbody in FixedUpdate
 * from joysticks, jump and fall. Damage flows through TakeDamage, which broadcasts an RPC so every
 * client applies the same health change, kill and score bookkeeping. Photon instantiation data,
 * read lazily, decides whether the actor is a CPU or a human.
 */
using Hunts4Props.Models;
using UnityEngine;
using System.Linq;
using Photon;
using UnityEngine.AI;

public class Player : Photon.MonoBehaviour, TouchAction
{
    /// <summary>
    /// Set only in Start, for the local non-CPU instance. Many methods compare against it to run
    /// local-only work such as input, HUD and persistent stats.
    /// </summary>
    public static Player MyPlayer = null;

    public PlayerAnimator m_Animator = null;
    public LayerMask m_GroundLayer;
    public PhysicMaterial m_PlayerMaterial = null;

    //Rotation
    protected Quaternion m_WantedRotation;

    //Shoot
    private Vector3 m_LookPoint;

    //Stats
    private bool m_IsDead = false;

    //Control
    private bool m_CanControl = false;
    /// <summary>
    /// Gates double-tap jumping. Awake leaves it false, so jumping stays off until something
    /// enables it.
    /// </summary>
    private bool m_CanJump = false;
    private bool m_CanScreenTouch = false;
    private bool m_CanAnimate = false;

    //Speed
    protected float m_DefaultMaxSpeed = 0f;
    /// <summary>
    /// Current speed cap used for joystick movement and for normalising the animation speed;
    /// SetMaxSpeed resets it together with the default.
    /// </summary>
    protected float m_MaxSpeed = 0f;
    /// <summary>
    /// Smoothed 0..1-ish ratio of wanted speed to max speed, fed to the animator each physics step.
    /// </summary>
    protected float m_CurrentSpeed = 0f;
    private float m_WantedSpeed = 0f;

    //Jump
    private bool m_IsJumping = false;
    /// <summary>
    /// Photon time of the last jump start or stop. Both the rise and the later fall ramp measure
    /// elapsed time from here.
    /// </summary>
    private float m_JumpTimer = 0f;
    private float m_JumpDuration = 0f;
    private float m_JumpPower = 0f;

    //Health
    private float m_MaxHealth = 0f;
    /// <summary>
    /// Public so it can be read directly, but writes should go through SetCurrentHealth so the
    /// local HUD stays in sync.
    /// </summary>
    public float m_CurrentHealth = 0f;

    //Loading bar
    private string m_LoadingBarText = "Unknown...";

    //ScreenTouch
    protected float m_ScreenTouchStart = -1f;
    /// <summary>
    /// Taken from the grenade explode timer setting in Awake.
    /// </summary>
    private float m_ScreenTouchDuration = 0f;
    /// <summary>
    /// The touch currently treated as a screen hold; null when no hold is active. Touch end and
    /// move events are matched to it by id.
    /// </summary>
    protected InputInfo m_ScreenTouchInfo = null;

    //Stats
    private float m_DamageTaken = 0f;
    private float m_DamageDone = 0f;
    private int m_PlayersKilled = 0;
    private string m_KilledByGUID = "";
    private float m_KilledAtTime = 0f;
    /// <summary>
    /// Grows each physics step by horizontal speed divided by 50 for the local player, or by
    /// nav-agent speed divided by 200 for CPU actors.
    /// </summary>
    protected float m_DistanceTraveledCounter = 0f;

    //NameTag
    public GamePlayerNameTag m_NameTag = null;

    protected AudioSource m_AudioSource = null;
    protected static float DEFAULT_CAPSULE_RADIUS = 1f;
    private IGameActor _actorData;
    private NavMeshAgent m_navMeshAgent;

    public float WantedSpeed {
        get {
            return m_WantedSpeed;
        }
        set {
            m_WantedSpeed = value;
        }
    }

    public float MaxSpeed {
        get {
            return m_MaxSpeed;
        }
        set {
            m_MaxSpeed = value;
        }
    }

    public float DefaultMaxSpeed {
        get {
            return m_DefaultMaxSpeed;
        }
    }

    public bool CanJump {
        get {
            return m_CanJump;
        }
        set {
            m_CanJump = value;
        }
    }

    /// <summary>
    /// Turning control off for the local player also clears the action-button hover state and hides
    /// the loading bar, so no half-finished interaction stays on screen.
    /// </summary>
    public bool CanControl {
        get {
            return m_CanControl;
        }
        set {
            m_CanControl = value;

            //Deactivate stuff when cant control anymore
            if (!m_CanControl && Player.MyPlayer == this) {
                ActionButtonUnHover(ActionButtonHandler.Instance);
                LoadingBarHandler.Instance.Deinitialize();
            }
        }
    }

    public bool CanScreenTouch {
        get {
            return m_CanScreenTouch;
        }
        set {
            m_CanScreenTouch = value;
        }
    }

    public string LoadingBarText {
        get {
            return m_LoadingBarText;
        }
        set {
            m_LoadingBarText = value;
        }
    }

    public float CurrentHealth {
        get {
            return m_CurrentHealth;
        }
    }

    public bool CanAnimate {
        get {
            return m_CanAnimate;
        }
        set {
            m_CanAnimate = value;
        }
    }

    /// <summary>
    /// Built once and cached. Instantiation data is read as: index 0 owner ID, index 1 CPU flag,
    /// index 2 CPUPlayerData JSON; at least four entries are required, otherwise null is returned
    /// until data is present. A CPU actor gets its data from the JSON, a human actor gets the
    /// PhotonPlayer found by owner ID.
    /// </summary>
    public IGameActor ActorData {
        get {
            if (_actorData == null && photonView && photonView.instantiationData.Length >= 4) {
                if ((bool)photonView.instantiationData[1]) {
                    _actorData = new CPUActor();
                    _actorData.CPUPlayerData = JsonUtility.FromJson<CPUPlayerData>((string)photonView.instantiationData[2]);

                } else {
                    _actorData = new GameActor();
                    _actorData.PhotonPlayer = PhotonPlayer.Find(GetOwnerID());
                }
            }
            return _actorData;
        }
    }

    /// <summary>
    /// Lazily looks up a NavMeshAgent anywhere under this object and caches it; stays null for
    /// actors without one.
    /// </summary>
    private NavMeshAgent _navMeshAgent {
        get {
            if (!m_navMeshAgent) {
                m_navMeshAgent = GetComponentInChildren<NavMeshAgent>();
            }
            return m_navMeshAgent;
        }
    }


    /// <summary>
    /// Loads tuning values from DefaultSettings. CollectStats is scheduled to run immediately and
    /// then once per second for the lifetime of the component, so subclasses can override it to
    /// sample stats.
    /// </summary>
    protected virtual void Awake()
    {
        m_Animator = GetComponent<PlayerAnimator>();

        CanAnimate = true;
        this.m_CanScreenTouch = true;

        this.m_DefaultMaxSpeed = DefaultSettings.PlayerSpeed;
        this.m_MaxSpeed = this.m_DefaultMaxSpeed;

        this.m_JumpDuration = DefaultSettings.PlayerJumpDuration;
        this.m_JumpPower = DefaultSettings.PlayerJumpPower;

        this.m_LoadingBarText = "Unknown...";

        this.m_ScreenTouchDuration = DefaultSettings.PlayerGrenadeExplodeTimer;
        this.m_ScreenTouchStart = -1f;

        this.m_MaxHealth = DefaultSettings.PlayerMaxHealth;

        this.m_PlayersKilled = 0;
        this.m_DamageTaken = 0f;
        this.m_DamageDone = 0f;
        this.m_KilledByGUID = "";

        m_AudioSource = GetComponent<AudioSource>();

        InvokeRepeating("CollectStats", 0.000f, 1.000f);
    }

    protected virtual void Start()
    {
        // Only the owning client's human instance becomes MyPlayer and is initialised; remote
        // copies and CPU actors skip Initialize. Every instance still starts at full health and
        // gets its name tag set.
        if ((int)photonView.instantiationData[0] == PhotonNetwork.player.ID && (bool)photonView.instantiationData[1] == false) {
            MyPlayer = this;
            this.Initialize();
        }

        this.SetCurrentHealth(m_MaxHealth);

        UpdateNameTag();
    }

    /// <summary>
    /// Points the main camera and audio listener at this player. Input subscriptions and
    /// action-button setup happen only when this is MyPlayer, matching the unsubscriptions in
    /// OnDestroy. Control is enabled right away only if the room is already in the Game state.
    /// </summary>
    public virtual void Initialize()
    {
        Camera.main.gameObject.SetActive(true);
        Camera.main.transform.GetComponent<PlayerCamera>().SetTarget(this);

        GameObject loadingBarHandler_GameObject = GameObject.Find("LoadingbarHandler");

        if (Player.MyPlayer == this) {
            if (this is PlayerHunter) {
                ActionButtonHandler.Instance.SetForHunter();
            } else if (this is PlayerSurvivor) {
                ActionButtonHandler.Instance.SetForSurvivor(ActionButton.SurvivorState.None);
            }

            LoadingBarHandler.Instance.Deinitialize();

            TouchHandler.Instance.SubscribeTouchBegin(this);
            TouchHandler.Instance.SubscribeTouchEnd(this);
            TouchHandler.Instance.SubscribeTouchMove(this);
            TouchHandler.Instance.SubscribeTouchDoubleTap(this);

            ActionButtonHandler.Instance.hoverDelegate += this.ActionButtonHover;
            ActionButtonHandler.Instance.unHoverDelegate += this.ActionButtonUnHover;
        }

        SoundHandler.Instance.SetAudioListener(GetComponent<AudioListener>());

        if (PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.Game) {
            this.CanControl = true;
        }

        GetComponent<Rigidbody>().centerOfMass = Vector3.zero;
    }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// The local player computes velocity itself each physics step; other instances only derive an
    /// animation speed, and only CPU actors with a nav agent do so.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        if (Player.MyPlayer == this) {
            //Calculate horizontal (x/z axis) velocity and rotation
            Vector3 localHorizontal = Vector3.zero;
            Vector3 localVertical = Vector3.zero;
            Quaternion localRotation = transform.localRotation;

            if (m_CanControl) {
                GetMovementAndRotation(out localHorizontal, out localRotation);
            }

            //Jump and fall
            if (m_IsJumping) {
                // Upward speed decays linearly over the jump. Example: duration 0.5 s, power 10,
                // 0.25 s after Jump gives progress 0.5 and an upward speed of 5.
                float l_JumpProgress = 1f - ((float)PhotonNetwork.time - m_JumpTimer) / this.m_JumpDuration;
                l_JumpProgress = Mathf.Clamp(l_JumpProgress, 0f, 1f);

                localVertical = new Vector3(0f, m_JumpPower * l_JumpProgress, 0f);

                // Ending the jump also resets m_JumpTimer, so the fall ramp below starts from zero
                // speed.
                if (PhotonNetwork.time > m_JumpTimer + this.m_JumpDuration) {
                    StopJump();
                }
            } else {
                if (!IsGrounded()) {
                    // Fall speed ramps from 0 to 9.8 over one jump duration since the timer was
                    // last set. Walking off a ledge long after the last jump stop gives progress
                    // 1, so the full 9.8 applies at once.
                    float l_FallProgress = ((float)PhotonNetwork.time - m_JumpTimer) / this.m_JumpDuration;
                    l_FallProgress = Mathf.Clamp(l_FallProgress, 0f, 1f);

                    localVertical = new Vector3(0f, -9.8f * l_FallProgress, 0f);
                } else {
                    //Ground
                }
            }

            // Velocity is overwritten each step instead of adding force, so horizontal and
            // vertical motion come only from this method.
            Rigidbody l_Rigidbody = GetComponent<Rigidbody>();

            //Set velocity
            l_Rigidbody.velocity = (localHorizontal + localVertical);

            //Set rotation
            UpdateAngularVelocity(localRotation);

            m_DistanceTraveledCounter += localHorizontal.magnitude / 50f;
            this.WantedSpeed = l_Rigidbody.velocity.magnitude;
        } else {
            if (ActorData != null
                && ActorData.CPUPlayerData != null
                && _navMeshAgent) {

                // Nav-agent speed is doubled before it becomes the wanted speed for the animator.
                float wpSpeed = 2f;
                WantedSpeed = _navMeshAgent.velocity.magnitude * wpSpeed;
                m_DistanceTraveledCounter += _navMeshAgent.velocity.magnitude / 200f;
            }
        }

        // Time.deltaTime inside FixedUpdate equals the fixed step, so with a 0.02 s step the value
        // closes 20% of the gap to the target ratio per step.
        m_CurrentSpeed = Mathf.Lerp(m_CurrentSpeed, this.WantedSpeed / this.MaxSpeed, Time.deltaTime * 10f);

        if (this.CanAnimate && !m_IsDead && m_Animator != null) {
            m_Animator.SetSpeed(m_CurrentSpeed);
        }
    }

    /// <summary>
    /// Aim rotation comes from the right joystick or, overriding it, the action-button joystick
    /// once either is pushed past 0.1. Movement is scaled by max speed times left-stick distance.
    /// </summary>
    private void GetMovementAndRotation(out Vector3 p_Horizontal, out Quaternion p_Rotation)
    {
        Vector3 l_Horizontal = Vector3.zero;
        Quaternion l_Rotation = transform.localRotation;

        //Calculate rotation
        if (JoystickHandler.Instance.RightJoystick.GetDistance() > 0.1f) {
            l_Rotation = Quaternion.Euler(0f, JoystickHandler.Instance.RightJoystick.GetAngle(), 0f);
        }
        if (ActionButtonHandler.Instance.GetComponent<Joystick>().GetDistance() > 0.1f) {
            l_Rotation = Quaternion.Euler(0f, ActionButtonHandler.Instance.GetComponent<Joystick>().GetAngle(), 0f);
        }


        // Two movement forms: the first faces the left-stick angle and moves along the transform's
        // current forward; the second moves along the left-stick angle while keeping the aim
        // rotation chosen above.
        if (JoystickHandler.Instance.LeftJoystick.GetDistance() > 0f) {
            if (JoystickHandler.Instance.RightJoystick.GetDistance() < 0f &&
                ActionButtonHandler.Instance.GetComponent<Joystick>().GetDistance() < 0f) {
                //CANT SHOOT OR USE AB

                l_Rotation = Quaternion.Euler(0f, JoystickHandler.Instance.LeftJoystick.GetAngle(), 0f);
                l_Horizontal = transform.forward * (this.m_MaxSpeed * JoystickHandler.Instance.LeftJoystick.GetDistance());
            } else {
                Quaternion finalAngle = Quaternion.Euler(0f, JoystickHandler.Instance.LeftJoystick.GetAngle(), 0f);
                l_Horizontal = (finalAngle * Vector3.forward) * (this.m_MaxSpeed * JoystickHandler.Instance.LeftJoystick.GetDistance());
            }
        }

        p_Horizontal = l_Horizontal;
        p_Rotation = l_Rotation;
    }

    /// <summary>
    /// Turns the body toward the desired facing in one physics step by applying torque directly.
    /// </summary>
    private void UpdateAngularVelocity(Quaternion desired)
    {
        Rigidbody l_Rigidbody = GetComponent<Rigidbody>();
        l_Rigidbody.inertiaTensorRotation = Quaternion.identity;

        // The cross product's length is the sine of the angle between current and desired forward,
        // so Asin recovers the angle. When the two directions are parallel the cross is zero and
        // no turn is applied.
        Vector3 axis = Vector3.Cross(transform.forward.normalized, (desired * Vector3.forward).normalized);
        float angle = Mathf.Asin(axis.magnitude);
        Vector3 torqueDir = (axis.normalized * angle) / Time.fixedDeltaTime;

        // The wanted angular velocity is scaled by the inertia tensor in its principal frame and
        // rotated back to world space to form the torque.
        Quaternion inertiaRotation = transform.rotation * l_Rigidbody.inertiaTensorRotation;
        Vector3 torque = inertiaRotation *
            Vector3.Scale(l_Rigidbody.inertiaTensor,
                Quaternion.Inverse(inertiaRotation) * torqueDir);

        // Existing spin is cleared and the angular speed cap is removed so the applied torque
        // alone sets this step's rotation.
        l_Rigidbody.angularVelocity = Vector3.zero;
        l_Rigidbody.maxAngularVelocity = float.PositiveInfinity;
        l_Rigidbody.AddTorque(torque, ForceMode.VelocityChange);
    }

    public float GetCapsuleHeight()
    {
        CapsuleCollider l_Capsule = GetComponent<CapsuleCollider>();
        return (l_Capsule != null ? l_Capsule.height : 0f);
    }

    //============================//
    //===========MOVEMENT=========//
    //============================//
    private void Jump()
    {
        this.m_IsJumping = true;
        this.m_JumpTimer = (float)PhotonNetwork.time;
    }

    private void StopJump()
    {
        this.m_IsJumping = false;
        this.m_JumpTimer = (float)PhotonNetwork.time;
    }

    /// <summary>
    /// Checks a sphere near the bottom of the capsule against m_GroundLayer. Example: height 2,
    /// radius 0.5 puts the centre 0.75 below the pivot with a probe radius of 0.375. With no
    /// capsule, for example after Die destroys it, the player counts as grounded.
    /// </summary>
    private bool IsGrounded()
    {
        CapsuleCollider l_Capsule = GetComponent<CapsuleCollider>();
        if (l_Capsule == null) { return true; }

        Vector3 l_Position = this.transform.position;
        l_Position.y -= (l_Capsule.height * 0.5f - l_Capsule.radius * 0.5f);

        return Physics.CheckSphere(l_Position, l_Capsule.radius * 0.75f, this.m_GroundLayer);
    }

    //============================//
    //===========SCREEN===========//
    //============================//
    protected virtual void TouchBegin(InputInfo p_InputInfo)
    {
        // A touch starts a screen hold only if it is not the touch owned by the action button and
        // screen touching is allowed; the hold start time is recorded in Photon time.
        if (!this.m_CanControl) { return; }

        if (ActionButtonHandler.Instance.GetInfo() == null || p_InputInfo.id != ActionButtonHandler.Instance.GetInfo().id) {
            if (this.CanScreenTouch) {
                this.m_ScreenTouchStart = (float)PhotonNetwork.time;
                this.m_ScreenTouchInfo = p_InputInfo;
            }
        }
    }
    protected virtual void TouchEnd(InputInfo p_InputInfo)
    {
        if (!this.m_CanControl) { return; }

        // Only the tracked hold touch ends the hold; other touches are ignored.
        if (this.m_ScreenTouchInfo != null && p_InputInfo.id == this.m_ScreenTouchInfo.id) {
            this.m_ScreenTouchStart = -1f;
            this.m_ScreenTouchInfo = null;
        }
    }

    private void TouchMove(InputInfo p_InputInfo)
    {
        if (!this.m_CanControl) { return; }

        if (this.m_ScreenTouchInfo != null && p_InputInfo.id == this.m_ScreenTouchInfo.id) {
            // Dragging farther than the joystick minimum distance cancels the hold and hides the
            // loading bar.
            if (Vector2.Distance(p_InputInfo.pos, this.m_ScreenTouchInfo.pos) > DefaultSettings.JoystickMinDistance) {
                this.m_ScreenTouchStart = -1f;
                LoadingBarHandler.Instance.Deinitialize();
                this.m_ScreenTouchInfo = null;
            }
        }
    }

    private void TouchDoubleTap(InputInfo p_InputInfo)
    {
        if (!this.m_CanControl) { return; }

        // Jumping needs both CanJump and ground contact, so a jump cannot be started mid-air.
        if (this.CanJump && IsGrounded()) {
            Jump();
        }
    }

    protected virtual void ActionButtonHover(Button b)
    {

    }

    protected virtual void ActionButtonUnHover(Button b)
    {

    }

    /// <summary>
    /// Damage is accepted only while alive and while the room is in the Game state.
    /// </summary>
    protected bool CanTakeDamage()
    {
        return (!this.IsDead() && PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.Game);
    }

    /// <summary>
    /// Sends the damage to all clients, including this one. The return value is health at or below
    /// zero as read right after sending.
    /// </summary>
    public virtual bool TakeDamage(float p_Damage, string p_DamageByPlayerID, bool p_CheckAlivePlayers = true)
    {
        if (!CanTakeDamage()) {
            return false;
        }

        photonView.RPC("NetworkTakeDamage", PhotonTargets.All, new object[] {
            p_Damage,
            p_DamageByPlayerID,
            p_CheckAlivePlayers
        });

        return (this.m_CurrentHealth <= 0f);
    }

    /// <summary>
    /// Runs on every client so health, damage totals and death stay consistent across the room.
    /// </summary>
    [PunRPC]
    public virtual void NetworkTakeDamage(float p_Damage, string p_DamageByPlayerGUID, bool p_CheckAlivePlayers)
    {
        Player l_DamagedByPlayer = GameHandler.Instance.GetPlayerByGUID(p_DamageByPlayerGUID);

        this.SetCurrentHealth(this.m_CurrentHealth - p_Damage);
        this.m_DamageTaken += p_Damage;

        // Damage dealt is credited to the attacker only on clients that do not own this damaged
        // player.
        if (l_DamagedByPlayer != null && photonView.ownerId != PhotonNetwork.player.ID) {
            l_DamagedByPlayer.AddDamageDone(p_Damage);
        }

        // m_IsDead prevents a second death when more damage arrives after health already reached
        // zero.
        if (this.m_CurrentHealth <= 0f && !this.m_IsDead) {
            Die(p_DamageByPlayerGUID, p_CheckAlivePlayers);
        }

        // An empty damager GUID marks removal by disconnect and shows a different effect than a
        // normal hit.
        if (p_DamageByPlayerGUID == "") {
            ParticleHandler.Instance.SpawnPlayerDisconnect(this.transform.position);
        } else {
            ParticleHandler.Instance.SpawnPlayerHit(this.transform.position);
        }
    }

    /// <summary>
    /// Records the killer, credits them with a kill, freezes the player and notifies GameHandler.
    /// The control field is set directly, so the CanControl setter's cleanup does not run here.
    /// </summary>
    protected virtual void Die(string p_DamagerGUID, bool p_CheckAlivePlayers)
    {
        Player l_DamagerPlayer = GameHandler.Instance.GetPlayerByGUID(p_DamagerGUID);
        this.m_KilledByGUID = p_DamagerGUID;
        if (l_DamagerPlayer != null) {
            l_DamagerPlayer.AddPlayersKilled(this);
        }

        this.m_IsDead = true;
        this.m_CanControl = false;
        this.m_KilledAtTime = (float)PhotonNetwork.time;

        if (this.CanAnimate && m_Animator != null) {
            m_Animator.SetDead();
        }

        GameHandler.Instance.PlayerDie(ActorData.GUID, p_DamagerGUID);

        // Callers can pass false to skip the alive-players check, for example when several deaths
        // are processed together.
        if (p_CheckAlivePlayers) {
            GameHandler.Instance.CheckAlivePlayers();
        }

        // Only the local player's own client adds to its persistent death count, so each death is
        // counted once.
        if (Player.MyPlayer == this) {
            GameHandler.Instance.MyPlayerDie();
            PhotonCustomPropertiesHelper.AddPlayerTotalDeaths(PhotonNetwork.player);
        }

        // Removing the capsule stops collisions with the corpse; IsGrounded and GetCapsuleHeight
        // then fall back to their no-capsule results.
        CapsuleCollider l_Collider = GetComponent<CapsuleCollider>();
        if (l_Collider != null) {
            Destroy(GetComponent<CapsuleCollider>());
        }

        m_NameTag.gameObject.SetActive(false);
    }

    public void AddDamageDone(float p_Damage)
    {
        this.m_DamageDone += p_Damage;
    }

    public virtual void AddPlayersKilled(Player p_Who)
    {
        this.m_PlayersKilled++;

        // Persistent kill totals are updated only by the killer's own client.
        if (Player.MyPlayer == this) {
            PhotonCustomPropertiesHelper.AddPlayerTotalKills(PhotonNetwork.player);
        }
    }

    public bool IsDead()
    {
        return this.m_IsDead;
    }

    /// <summary>
    /// Undoes the input subscriptions made in Initialize, checking each handler for null because it
    /// may already be gone during scene teardown.
    /// </summary>
    public void OnDestroy()
    {
        if (Player.MyPlayer == this) {
            if (TouchHandler.Instance != null) {
                TouchHandler.Instance.UnsubscribeTouchBegin(this);
                TouchHandler.Instance.UnsubscribeTouchEnd(this);
                TouchHandler.Instance.UnsubscribeTouchMove(this);
                TouchHandler.Instance.UnsubscribeTouchDoubleTap(this);
            }

            if (ActionButtonHandler.Instance != null) {
                ActionButtonHandler.Instance.hoverDelegate -= this.ActionButtonHover;
                ActionButtonHandler.Instance.unHoverDelegate -= this.ActionButtonUnHover;
            }

            if (SoundHandler.Instance != null) {
                SoundHandler.Instance.SetAudioListenerSelf();
            }
        }
    }

    /// <summary>
    /// Alive bonus 100, plus 100 per kill, plus damage done, minus damage taken. Example: alive, 2
    /// kills, 150 done, 40 taken gives 100 + 200 + 150 - 40 = 410.
    /// </summary>
    public float CalculateScore()
    {
        float l_Score = 0f;

        if (!this.m_IsDead) { l_Score += 100f; }
        l_Score += (this.m_PlayersKilled * 100f);
        l_Score += this.m_DamageDone;
        l_Score -= this.m_DamageTaken;

        return l_Score;
    }

    //============================//
    //===========STATS============//
    //============================//
    private void SetCurrentHealth(float p_Amount)
    {
        // Only the local player's HUD is updated; the displayed value is truncated, so 37.8 shows
        // as 37.
        m_CurrentHealth = p_Amount;

        if (Player.MyPlayer == this) {
            GUIGameHandler.Instance.SetHealthAmount((int)p_Amount);
        }
    }

    public void UpdateNameTag()
    {
        m_NameTag.Initialize(ActorData);
    }

    public float GetKilledAt()
    {
        return this.m_KilledAtTime;
    }

    public int GetPlayersKilled()
    {
        return this.m_PlayersKilled;
    }

    /// <summary>
    /// Reads index 0 of the instantiation data, the same slot Start compares with the local player
    /// ID.
    /// </summary>
    public int GetOwnerID()
    {
        return (int)photonView.instantiationData[0];
    }

    //Speed settings
    public virtual void SetMaxSpeed(float p_Value)
    {
        this.m_DefaultMaxSpeed = p_Value;
        this.m_MaxSpeed = this.m_DefaultMaxSpeed;
    }

    public float GetSpeed()
    {
        return this.m_CurrentSpeed;
    }

    protected virtual void CollectStats()
    {
    }

    /// <summary>
    /// Switching the capsule to a trigger lets others pass through while keeping the collider for
    /// ground checks and height.
    /// </summary>
    protected void HideCollider(bool p_Hide)
    {
        CapsuleCollider l_Capsule = GetComponent<CapsuleCollider>();
        if (l_Capsule != null) {
            GetComponent<CapsuleCollider>().isTrigger = p_Hide;
        }
    }

    //Shoot
    public Vector3 GetLookPoint()
    {
        return this.m_LookPoint;
    }

    public virtual void SetLookPoint(Vector3 p_Point)
    {
        this.m_LookPoint = p_Point;
    }

    //Touch
    public bool OnTouchBegin(InputInfo t)
    {
        // Touch begin is accepted only while controllable and in the Game state; the other touch
        // checks below require only control.
        return (m_CanControl && PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.Game);
    }

    public bool OnTouchEnd(InputInfo t)
    {
        return m_CanControl;
    }

    public bool OnTouchMove(InputInfo t)
    {
        return m_CanControl;
    }

    public bool OnTouchDoubleTap(InputInfo t)
    {
        return m_CanControl;
    }

    /// <summary>
    /// Ignores the touch that belongs to the action button, then hands it to TouchBegin, which
    /// repeats the control check.
    /// </summary>
    public void DoTouchBegin(InputInfo t)
    {
        if (ActionButtonHandler.Instance.GetInfo() == null || t.id != ActionButtonHandler.Instance.GetInfo().id) {
            if (CanScreenTouch) {
                TouchBegin(t);
            }
        }
    }

    public void DoTouchEnd(InputInfo t)
    {
        if (this.m_ScreenTouchInfo != null && t.id == this.m_ScreenTouchInfo.id) {
            TouchEnd(t);
        }
    }

    public void DoTouchMove(InputInfo t)
    {
        // Same hold-cancel rule as TouchMove: a drag past the joystick minimum distance ends the
        // hold and hides the loading bar.
        if (this.m_ScreenTouchInfo != null && t.id == this.m_ScreenTouchInfo.id) {
            if (Vector2.Distance(t.pos, this.m_ScreenTouchInfo.pos) > DefaultSettings.JoystickMinDistance) {
                this.m_ScreenTouchStart = -1f;
                LoadingBarHandler.Instance.Deinitialize();
                this.m_ScreenTouchInfo = null;
            }
        }
    }

    public void DoTouchDoubleTap(InputInfo t)
    {
        // Unlike TouchDoubleTap, this path does not check control itself.
        if (this.CanJump && IsGrounded()) {
            Jump();
        }
    }
}
