using UnityEngine;

/// <summary>
/// Main functionallity for the Hunter. Shooting, grenades! Aswell as aiming.
/// </summary>
public class PlayerHunter : Player
{
    /* Spine rotation */
    public Transform m_Spine;
    public Transform m_Head;


    /* Fire Variables */
    public Transform m_BulletTrail;

    /* Grenade Variables */
    public Landmine m_Landmine;
    private Quaternion m_SpineWantedRot;
    private Quaternion m_SpineCurrentRot;
    private Quaternion m_HeadWantedPos;

    /* Hunter Fire Positioning */
    public Transform m_BulletSpawnSocket;
    public Transform m_GrenadeSpawnSocket;
    public Transform m_GrenadePreview;
    public LayerMask m_GroundMask;

    /* Is firing */
    private bool m_IsFiring;

    /* Gren Amount */
    private int m_MaxGrenadeAmount;
    private int m_CurrentGrenadeAmount;

    /* Input Info */
    private InputInfo m_GrenadeInfo;

    /* Throw Grenade */
    private bool m_ThrowingGrenade;
    private Quaternion m_GrenadeWantedRotation;
    private Vector3 m_GrenadePoint;

    /* Player Stats */
    private int m_ShotsFired;
    private int m_ShotsHit;


    protected override void Awake()
    {
        base.Awake();

        /* Setup */
        LoadingBarText      = DefaultSettings.PlayerHunterGrenadeText;
        CanJump             = DefaultSettings.PlayerHunterCanJump;

        /* Set Max Grenade Amount */
        m_MaxGrenadeAmount  = DefaultSettings.PlayerHunterGrenadeAmount;
    }

    protected override void Start()
    {
        base.Start();

        /* [Spine Rotating] */
        m_SpineCurrentRot = m_Spine.localRotation;
        m_SpineWantedRot = m_SpineCurrentRot;

        /* [Shooting] */
        m_BulletSpawnSocket.Rotate(-90.0f, 90.0f, -90.0f);

        // Computer hunters get their AI controller added at runtime, on top of the same player
        // logic that humans use.
        if (ActorData is Hunts4Props.Models.CPUActor)
            gameObject.AddComponent<Hunts4Props.Controllers.AI.HunterAIController>();
    }

    public override void Initialize()
    {
        base.Initialize();

        SetCurrentGrenadeAmount(m_MaxGrenadeAmount);
    }

    protected override void Update()
    {
        base.Update();
        
        /* If this is our player */
        if (Player.MyPlayer == (this))
        {
            /* Thow grenades */
            if (m_ScreenTouchStart > 0.0f &&
                !m_ThrowingGrenade &&
                PhotonNetwork.time - m_ScreenTouchStart > 0.2f &&
                JoystickHandler.Instance.LeftJoystick.GetDistance() < 0.1f &&
                JoystickHandler.Instance.RightJoystick.GetDistance() < 0.1f)
            {
                StartThrowGrenade();
            }

            /* If throwing a grenade */
            if (m_ThrowingGrenade)
            {
                /* If Moving */
                if (JoystickHandler.Instance.LeftJoystick.GetDistance() >= 0.2f ||
                    JoystickHandler.Instance.RightJoystick.GetDistance() >= 0.2f)
                {
                    StopThrowGrenade();
                }

                /* Look at target */
                transform.rotation = Quaternion.RotateTowards(transform.rotation, m_GrenadeWantedRotation, Time.deltaTime * 1000.0f);
            }
        }
    }

    /// <summary>
    /// Look At Mouse
    /// </summary>
    private void LookAtMouse()
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out hit))
        {
            /* Check for targets */
            SetLookPoint(hit.point);
        }
    }

    private void LateUpdate()
    {
        /* If client can't control the hunter, */
        if (IsDead())
        {
            return;
        }

        /* Rotate Spine */
        m_Spine.localRotation = Quaternion.Lerp(m_SpineCurrentRot, m_SpineWantedRot, Time.deltaTime * 7.5f);
        m_SpineCurrentRot = m_Spine.localRotation;

        if (m_IsFiring)
        {
            /* Controls Shooting Rotation */
            m_Spine.Rotate(new Vector3(0, 55, 0), Space.World);
        }
    }

    /// <summary>
    /// Add firing when hovering the button.
    /// </summary>
    /// <param name="b"></param>
    protected override void ActionButtonHover(Button b)
    {
        base.ActionButtonHover(b);
        StartShoot();
    }

    /// <summary>
    /// Remove firing whnen hovering the button.
    /// </summary>
    protected override void ActionButtonUnHover(Button b)
    {
        base.ActionButtonUnHover(b);
        StopShoot();
    }

    /// <summary>
    /// .Starts shooting.
    /// </summary>
    public void StartShoot()
    {
        bool l_IsClient = Player.MyPlayer == (this);
        bool l_IsCPU    = ActorData.CPUPlayerData != null;
        bool l_IsStarted = PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.Game;

        /* If this is our player && If player isn't a CPU || Cannot Control Hunter, */
        if (Player.MyPlayer != (this) && ActorData.CPUPlayerData == null || !CanControl || PhotonCustomPropertiesHelper.GetRoomGameState() != GameState.Game)
        {
            return;
        }

        // The RPC goes to all clients so every copy switches its firing flag and animation.
        photonView.RPC("NetworkSetShooting", PhotonTargets.All, new object[] { true });
    }

    /// <summary>
    /// .Stops shooting.
    /// </summary>
    public void StopShoot()
    {
        if (Player.MyPlayer != (this) && ActorData.CPUPlayerData == null)
        {
            return;
        }

        photonView.RPC("NetworkSetShooting", PhotonTargets.All, new object[] { false });
    }

    [PunRPC]
    void NetworkSetShooting(bool p_IsShooting)
    {
        m_IsFiring = p_IsShooting;

        if (CanAnimate && m_Animator != null)
        {
            m_Animator.Fire(m_IsFiring);
        }
    }

    public void Shoot()
    {
        /* Only shoot while firing. */
        if (!m_IsFiring)
        {
            return;
        }

        /* Raycast for a hit */
        float hitDist = 100.0f;

        // Every shot counts as fired, also one that hits no collider within 100 units and shows a
        // full-length trail; only the local player or a CPU counts stats.
        if (Player.MyPlayer == (this) || ActorData.CPUPlayerData != null)
        {
            ++m_ShotsFired;

            if (Player.MyPlayer == (this))
                PlayerStatsHandler.Instance.AddScore(PlayerStat.hunter_shotsFired, 1);
            else if (ActorData.CPUPlayerData != null)
                PlayerStatsHandler.Instance.AddAIScore(ActorData.GUID, PlayerStat.hunter_shotsFired, 1);
        }

        /* Reycast for finding hit */
        RaycastHit hit;
        if (Physics.Raycast(m_BulletSpawnSocket.position, m_BulletSpawnSocket.forward, out hit, hitDist))
        {
            hitDist = hit.distance;

            // Only the local player or a CPU deals damage and counts stats; other clients run this
            // only for the visuals.
            if (Player.MyPlayer == (this) || ActorData.CPUPlayerData != null)
            {
                Player hit_player               = hit.transform.GetComponent<Player>();
                PlayerTarget hit_targetAltar    = hit.transform.GetComponent<PlayerTarget>();
                Prop hit_prop                   = hit.transform.GetComponent<Prop>();

                if (hit_targetAltar != null)
                {
                    /* A hit target altar counts as a hit on its owner. */
                    hit_player = GameHandler.Instance.GetPlayerByOwnerID(hit_targetAltar.GetPlayerID());
                }

                /* If the hit object is a player, */
                if (hit_player != null)
                {
                    if (!PhotonCustomPropertiesHelper.IsOnSameTeam(this.ActorData, hit_player.ActorData))
                    {
                        /* Takes more damage out of closer range. */
                        float damageReducing = 0.0f;

                        /* If shooting close */
                        if (hitDist < DefaultSettings.PlayerHunterFireDamageCloseDist)
                        {
                            damageReducing = DefaultSettings.PlayerHunterFireDamageClose;
                        }
                        else
                        {
                            // Linear falloff between the close and max distances, scaled by the
                            // far damage. Example with close 5 and max 25: a hit at 15 gives 1 -
                            // 10/20 = 0.5 times the far damage. Close and max must differ, or the
                            // division is by zero.
                            damageReducing = 1.0f - (hitDist - DefaultSettings.PlayerHunterFireDamageCloseDist) / (DefaultSettings.PlayerHunterFireDamageMaxDist - DefaultSettings.PlayerHunterFireDamageCloseDist);
                            damageReducing = Mathf.Clamp(damageReducing, 0.0f, 1.0f);

                            damageReducing *= DefaultSettings.PlayerHunterFireDamageFar;
                        }

                        hit_player.TakeDamage(damageReducing, this.ActorData.GUID, true);

                        ++m_ShotsHit;

                        if (Player.MyPlayer == (this))
                            PlayerStatsHandler.Instance.AddScore(PlayerStat.hunter_shotsHit, 1);
                        else if (ActorData.CPUPlayerData != null)
                            PlayerStatsHandler.Instance.AddAIScore(ActorData.GUID, PlayerStat.hunter_shotsHit, 1);
                    }
                }

                /* Take back damage after firing on a non-prop */
                if (hit_prop != null && DefaultSettings.PlayerHunterTakeDamageShootingOnNonProp)
                {
                    // This runs when the shot hits a Prop, and only if the setting turns it on.
                    this.TakeDamage(DefaultSettings.PlayerHunterFireSelfDamage, ActorData.GUID, true);
                }
            }

            /* Spawn Particle Effect */
            ParticleHandler.Instance.SpawnBulletHit(hit.point);
        }

        /* Spawn Trail */
        SpawnBulletTrail( hitDist );

        SoundHandler.Instance.PlayHunterPropFire(m_AudioSource);
    }

    private void SpawnBulletTrail(float p_Distance)
    {
        /* Spawn Muzzle */
        ParticleHandler.Instance.SpawnMuzzle(m_BulletSpawnSocket.position, Quaternion.Euler(m_BulletSpawnSocket.rotation.eulerAngles.x - 90.0f, m_BulletSpawnSocket.rotation.eulerAngles.y, m_BulletSpawnSocket.rotation.eulerAngles.z));

        /* Spawn Bullet Trail */
        Transform spawnedTrail = Instantiate(m_BulletTrail, transform.position, Quaternion.Euler(m_BulletSpawnSocket.rotation.eulerAngles.x - 90.0f, m_BulletSpawnSocket.rotation.eulerAngles.y, m_BulletSpawnSocket.rotation.eulerAngles.z + 90.0f));
        spawnedTrail.localScale = new Vector3(p_Distance, spawnedTrail.localScale.y, spawnedTrail.localScale.z);
        // The trail is scaled along its local x axis to match the distance, then moved back half
        // its length so it spans from the socket to the hit point.
        spawnedTrail.localPosition = m_BulletSpawnSocket.position + spawnedTrail.right * -1.0f * p_Distance * 0.5f;
    }

    /// <summary>
    /// Touch Begin
    /// </summary>
    /// <param name="p_InputInfo"></param>
    protected override void TouchBegin(InputInfo p_InputInfo)
    {
        /* For firing system! */
        base.TouchBegin(p_InputInfo);
    }

    /// <summary>
    /// Touch Ended ( On Did release screen... )
    /// </summary>
    /// <param name="p_InputInfo"></param>
    protected override void TouchEnd(InputInfo p_InputInfo)
    {
        base.TouchEnd(p_InputInfo);

        if (m_ThrowingGrenade)
        {
            StopThrowGrenade();
        }
    }

    /// <summary>
    /// Start Throw Grenade
    /// </summary>
    private void StartThrowGrenade()
    {
        /* If out of grenades or the game isn't running, */
        if (m_CurrentGrenadeAmount <= 0 || PhotonCustomPropertiesHelper.GetRoomGameState() != GameState.Game)
        {
            return;
        }

        /* If Hit PRECAST // If HIT GUI Return Early. */
        RaycastHit2D hit = Physics2D.Raycast(GUICameraHandler.Instance.CAMERA.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 100.0f, ~TouchHandler.Instance.GetIgnoreLayers());

        /* If Hit */
        if (hit)
        {
            return;
        }

        /* Throwing from camera.. */
        Ray ray = Camera.main.ScreenPointToRay(m_ScreenTouchInfo.pos);

        /* Raycast hit objects */
        RaycastHit gHit;

        /* Find world target pos */
        if (Physics.Raycast(ray, out gHit, 1000.0f))
        {
            /* [Debug]; Draw World Point == Where the cast hit */
            Debug.DrawLine(ray.origin, gHit.point, Color.red, 10000.0f);

            Vector2 dir = new Vector2(m_GrenadeSpawnSocket.position.x - gHit.point.x, m_GrenadeSpawnSocket.position.z - gHit.point.z);
            float rot = Mathf.Atan2(dir.y, dir.x);

            // Turns the hunter to face from the socket toward the ground point on the xz plane.
            m_GrenadeWantedRotation = Quaternion.Euler(0, (rot * Mathf.Rad2Deg + 90) * -1, 0);
            m_GrenadePoint = gHit.point;

            // The throw starts only when the world raycast finds a point to aim at.
            photonView.RPC("NetworkStartThrowGrenade", PhotonTargets.All, null);
        }
    }

    [PunRPC]
    void NetworkStartThrowGrenade()
    {
        m_GrenadePreview.gameObject.SetActive(true);
        m_Animator.Grenade(true);
        m_ThrowingGrenade = true;
    }

    /// <summary>
    /// Throw The Grenade
    /// </summary>
    public void ThrowGrenade()
    {
        /* Check if 'm_ThrowingGrenade' is true */
        if (!m_ThrowingGrenade)
        {
            return;
        }

        StopThrowGrenade();

        // Every client stops the throw animation, but only the local player spawns the networked
        // grenade, so one grenade exists.
        if (Player.MyPlayer != (this))
        {
            return;
        }

        /* Declare local */
        Vector3 l_Vel = GrenadeVelocity(m_GrenadePoint, (45.0f * Mathf.PI / 180.0f));

        /* If not 'NaN' */
        if (!float.IsNaN(l_Vel.x) && !float.IsNaN(l_Vel.y) && !float.IsNaN(l_Vel.z))
        {
            /* Spawn Grenades */
            Landmine l_Landmine = PhotonNetwork.Instantiate(m_Landmine.name, m_GrenadeSpawnSocket.position + this.transform.forward, Quaternion.Euler(0.0f, 0.0f, 0.0f), 0).GetComponent<Landmine>();
            l_Landmine.GetComponent<PhotonView>().RPC("AddInitForce", PhotonTargets.All, new object[] { l_Vel });

            /* Handle Grenade Amount */
            SetCurrentGrenadeAmount(m_CurrentGrenadeAmount - 1);

            /* Disallow Screen Touch If Depleted Grenades */
            if (m_CurrentGrenadeAmount <= 0)
            {
                CanScreenTouch = false;
            }
        }
        else
        {
            ChatHandler.Instance.SendSystemMessage("Throw further!", true);
        }
    }

    /// <summary>
    /// Stop Throw Grenade
    /// </summary>
    public void StopThrowGrenade()
    {
        m_GrenadePreview.gameObject.SetActive(false);
        m_ThrowingGrenade = false;
        m_Animator.Grenade(false);
        m_ScreenTouchStart = -1.0f;
    }

    /// <summary>
    /// Grenade Velocity ***Private***
    /// </summary>
    /// <param name="p_Target"></param>
    /// <param name="p_Angle"></param>
    /// <returns></returns>
    private Vector3 GrenadeVelocity(Vector3 p_Target, float p_Angle)
    {
        Vector3 dir = p_Target - m_GrenadeSpawnSocket.position;
        float h = dir.y;
        dir.y = 0;
        float dist = dir.magnitude;
        float a = p_Angle;
        // The flat direction gets a y part that tilts it up to the launch angle.
        dir.y = dist * Mathf.Tan(a);
        // The height difference is folded into the range, using the flat-ground formula v =
        // sqrt(range * g / sin(2a)).
        dist += h / Mathf.Tan(a);

        // velocity
        float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        return vel * dir.normalized;
    }

    /// <summary>
    /// Set Current Grenade Amount
    /// </summary>
    /// <param name="p_Amount"></param>
    private void SetCurrentGrenadeAmount(int p_Amount)
    {
        m_CurrentGrenadeAmount = p_Amount;
        GUIGameHandler.Instance.SetGrenadeAmount(p_Amount);
    }

    /// <summary>
    /// Returns player accuracy
    /// </summary>
    /// <returns></returns>
    public int GetAccuracy()
    {
        int l_Acc = 100;

        if (m_ShotsFired > 0)
        {
            // Integer truncation. Example: 2 hits out of 3 shots gives 66. With no shots fired the
            // value is 100.
            l_Acc = (int)(((float)(m_ShotsHit) / (float)(m_ShotsFired)) * 100.0f);
        }

        return l_Acc;
    }

    public void PlayFootstepSound()
    {
        SoundHandler.Instance.PlayHunterFootstepSound(m_AudioSource, m_CurrentSpeed);
    }

    /// <summary>
    /// Add players killed to the Hunter.
    /// </summary>
    public override void AddPlayersKilled(Player p_KilledBy)
    {
        base.AddPlayersKilled(p_KilledBy);

        if (Player.MyPlayer == (this))
        {
            if (p_KilledBy is PlayerSurvivor)
                PlayerStatsHandler.Instance.AddScore(PlayerStat.hunter_propsKilled, 1);
        }
        else if (ActorData.CPUPlayerData != null)
        {
            /* handles ai scores on kill */
            if (p_KilledBy is PlayerSurvivor)
                PlayerStatsHandler.Instance.AddAIScore(ActorData.GUID, PlayerStat.hunter_propsKilled, 1);
        }
    }

    protected override void Die(string p_DamagerID, bool p_CheckAlivePlayers)
    {
        base.Die(p_DamagerID, p_CheckAlivePlayers);

        if (Player.MyPlayer == (this))
            PlayerStatsHandler.Instance.AddScore(PlayerStat.hunter_deaths, 1);
        else if (ActorData.CPUPlayerData != null)
            PlayerStatsHandler.Instance.AddAIScore(ActorData.GUID, PlayerStat.hunter_deaths, 1);
    }

    /// <summary>
    /// Collect Hunter Stats
    /// </summary>
    protected override void CollectStats()
    {
        base.CollectStats();

        if (!IsDead())
        {
            if (Player.MyPlayer == (this))
                PlayerStatsHandler.Instance.AddScore(PlayerStat.hunter_secondsPlayed, 1);
            else if (ActorData.CPUPlayerData != null)
                PlayerStatsHandler.Instance.AddAIScore(ActorData.GUID, PlayerStat.hunter_secondsPlayed, 1);
        }
    }

    /// <summary>
    /// Set Look Point
    /// </summary>
    /// <param name="p_Point"></param>
    public override void SetLookPoint(Vector3 p_Point)
    {
        base.SetLookPoint(p_Point);

        // Vector3.zero is the "no look point" value; remote non-hunters are sent zero.
        if (p_Point != Vector3.zero)
        {
            m_BulletSpawnSocket.LookAt(p_Point);

            Quaternion oldRotation = m_Spine.rotation;
            // The spine is aimed in world space only to read its local rotation, then put back so
            // that LateUpdate can ease toward it.
            m_Spine.LookAt(p_Point);

            m_SpineWantedRot = m_Spine.localRotation;

            m_Spine.rotation = oldRotation;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawSphere(GetLookPoint(), 5.0f);
    }
}
