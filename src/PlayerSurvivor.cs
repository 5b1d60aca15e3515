/*
 * Runs the survivor side of the game: the player can take on the shape of a nearby prop, hide as
 * it while a time credit drains, turn back into an alien, or hold the screen to blow itself up.
 * Update drives the suicide timer and the credit only for the local player or an AI player. A
 * repeating scan finds the closest prop for the action button. Shape changes are sent as RPCs to
 * every client, so TakePropShapeNetwork and TransformBackNetwork must stay in step on each
 * machine. A shared one-second action cooldown gates every transform request.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSurvivor : Player {
	// Delegates
	public delegate void SurvivorEvent(PlayerSurvivor sender);

	// Events
	public event SurvivorEvent OnSurvivorTrakePropShape { add { this._onSurvivorTakePropShape -= value; this._onSurvivorTakePropShape += value; } remove { this._onSurvivorTakePropShape -= value; } }
	public event SurvivorEvent OnSurvivorTransformBack { add { this._onSurvivorTransformBack -= value; this._onSurvivorTransformBack += value; } remove { this._onSurvivorTransformBack -= value; } }

	// Member vars
	public PhysicMaterial m_PropPhysicsMat;

	public GameObject m_AlienObject;
	public SkinnedMeshRenderer m_AlienMesh;
	public Explosion m_ExplosionPrefab;

	/// <summary>
	/// Time.time when the self-destruct countdown began, or -1 when no countdown is running;
	/// CheckSuicideStatus only acts on positive values.
	/// </summary>
	private float m_SuicideStartTime;

	private float m_SurvivorDefaultMaxSpeed;	/// Max speed = Default Max Speed * (1 + m_SurvivorMaxSpeedRatio)
	private float m_SurvivorMaxSpeedRatio;
	/// <summary>
	/// Nearest prop found by the last scan; stays null for non-local players and while the survivor
	/// is a prop.
	/// </summary>
	private Prop m_ClosestProp = null;
	private List<Prop> m_CloseProps;
	/// <summary>
	/// Prop currently being imitated; IsProp and the whole disguise state depend on this being
	/// non-null.
	/// </summary>
	private Prop m_CurrentProp;
	private float m_DefaultY;

	/// <summary>
	/// Seconds the survivor may still stay disguised, clamped to [0, PlayerSurvivorTimeCreditMax].
	/// </summary>
	private float m_TransformTimeCredit;
	/// <summary>
	/// Time.time when continuous movement as a prop began, or -1 while standing still; limits how
	/// long moving keeps draining credit.
	/// </summary>
	private float m_TransformTimeCreditDelay;
	/// <summary>
	/// Time.time of the last accepted action, or -1 once the cooldown has been checked and passed.
	/// </summary>
	private float m_ActionCDTimer;

	/// <summary>
	/// Proxy object parented to the player that shows the copied prop mesh and colliders while
	/// disguised.
	/// </summary>
	private GameObject m_PropObject;
	private SurvivorEvent _onSurvivorTakePropShape;
	private SurvivorEvent _onSurvivorTransformBack;
	/// <summary>
	/// True when the alien model is missing or inactive, which is the state TakePropShapeNetwork
	/// leaves it in.
	/// </summary>
	public bool IsHidden { 
		get {
			bool result = (m_AlienObject && m_AlienObject.activeSelf);
			return !result;
		} 
	}
	public float TimeCredit { get { return m_TransformTimeCredit; } }

	/// Other ///
	protected override void Awake() {
		base.Awake();
		m_ClosestProp = null;
		m_CloseProps = new List<Prop>();

		// Max speed variables
		m_SurvivorMaxSpeedRatio = DefaultSettings.PlayerSurvivorSpeedRatio;
		// Example: a DefaultMaxSpeed of 5 and a ratio of 0.2 give a survivor max speed of 6.
		m_SurvivorDefaultMaxSpeed = DefaultMaxSpeed * (1 + m_SurvivorMaxSpeedRatio);
		MaxSpeed = m_SurvivorDefaultMaxSpeed;

		CanJump = DefaultSettings.PlayerSurvivorCanJump;

		this.LoadingBarText = DefaultSettings.PlayerSurvivorExplodeText;

		m_DefaultY = this.transform.position.y;

		m_ActionCDTimer = -1f;

		m_SuicideStartTime = -1f;
	}

	protected override void Start () {
		base.Start();

		// Repeats for the life of the object; ScanClosestProp itself returns early for anyone but
		// the local player.
		this.InvokeRepeating("ScanClosestProp", 0, DefaultSettings.PlayerSurvivorPropScanInterval);

		// AI survivors start with full credit here and get their controller added at runtime.
		if ( this.ActorData.CPUPlayerData != null ) {	// This player is a AI controlled player
			m_TransformTimeCredit = DefaultSettings.PlayerSurvivorTimeCreditMax;
			m_TransformTimeCreditDelay = -1f;
			Hunts4Props.Controllers.AI.SurvivorAIController s_AIController = this.gameObject.AddComponent<Hunts4Props.Controllers.AI.SurvivorAIController>();
			s_AIController.PlayAI();
		}
	}	

	public override void Initialize() {
		base.Initialize();

		this.CanControl = true;

		m_TransformTimeCredit = DefaultSettings.PlayerSurvivorTimeCreditMax;
		m_TransformTimeCreditDelay = -1f;
	}

	protected override void Update() {
		base.Update();

		if(Player.MyPlayer == this || ActorData.CPUPlayerData != null) {	// Local Player || Or this is this AI player data
			// Suicide Begin
			if(m_ScreenTouchStart > 0 && PhotonNetwork.time - m_ScreenTouchStart > 0.2f && m_SuicideStartTime < 0) {
				StartSuicide();
				m_ScreenTouchStart = -1f; // No need to call it again
			}

			// Cancel Suicide
			if (JoystickHandler.Instance.LeftJoystick.GetDistance() >= 0.2f || JoystickHandler.Instance.RightJoystick.GetDistance() >= 0.2f) {
				StopSuicide();
			}
			
			this.CheckSuicideStatus();

			this.UpdateTimeCredit();
        }
	}

	private bool CheckActionTimer() {
		// Passes when no action was stamped or more than one second has passed since. A pass
		// resets the stamp to -1, so a second check inside the same action also passes, and the
		// caller must re-stamp it, as ActionButtonHover does.
		bool result = (m_ActionCDTimer < 0 || Time.time - m_ActionCDTimer > 1);
		if(!result && Player.MyPlayer == this) {
			ChatHandler.Instance.SendSystemMessage("You can't do that yet", true);
		} else if(result) {
			m_ActionCDTimer = -1;
		}
		return result;
	}

	private void StartSuicide() {
		// Self-destruct is refused until the match has run longer than
		// PlayerSurvivorTimeBeforeSuicide.
		if(PhotonNetwork.time - GameHandler.Instance.GetGameStartTime() > DefaultSettings.PlayerSurvivorTimeBeforeSuicide) {
			LoadingBarHandler.Instance.Initialize(DefaultSettings.PlayerSurvivorExplodeText);
			m_SuicideStartTime = Time.time;
		} else if(Player.MyPlayer == this) {
			ChatHandler.Instance.SendSystemMessage("You can't do that yet", true);
		}
	}

	private void StopSuicide() {
		LoadingBarHandler.Instance.Deinitialize();
		m_SuicideStartTime = -1;
	}

	private void CheckSuicideStatus() {
		// Progress is elapsed time over PlayerPropSuicideTimer; with a 3 s timer, 1.5 s in shows
		// half a bar.
		if (m_SuicideStartTime > 0 && LoadingBarHandler.Instance.IsVisible) {
			if(Time.time - m_SuicideStartTime > DefaultSettings.PlayerPropSuicideTimer) {
				DoSuicide ();
			}
			LoadingBarHandler.Instance.UpdateProgress((Time.time - m_SuicideStartTime) / DefaultSettings.PlayerPropSuicideTimer);
		}
	}

	private void DoSuicide() {
		// The explosion is spawned over the network by prefab name, so every client sees it.
		PhotonNetwork.Instantiate(m_ExplosionPrefab.name, this.transform.position, Quaternion.identity, 0);
		StopSuicide();
	}

	private void UpdateTimeCredit() {
		// As a prop, standing still drains one credit per second. Moving drains it too, but only
		// for the first PlayerSurvivorTimeCreditDelayUntilFreeze seconds of a continuous move;
		// after that the credit holds until the player stops.
		if(this.IsProp()) {
			bool moving = JoystickHandler.Instance.LeftJoystick.GetDistance() > 0.01f;
			if(!moving) {		// not moving
				m_TransformTimeCredit -= Time.deltaTime;
				m_TransformTimeCreditDelay = -1f;
			} else {			// moving
				if(m_TransformTimeCreditDelay < 0) {
					m_TransformTimeCreditDelay = Time.time;
					m_TransformTimeCredit -= Time.deltaTime;
				} else {
					if(Time.time - m_TransformTimeCreditDelay < DefaultSettings.PlayerSurvivorTimeCreditDelayUntilFreeze) {
						m_TransformTimeCredit -= Time.deltaTime;
					}
				}
			}

			// This runs every frame while credit is zero, so a forced transform blocked by the
			// cooldown is tried again next frame.
			if(m_TransformTimeCredit <= 0) {
				TransformBack(true);
			}
		} else {
			// As an alien, credit recovers at two seconds per second.
			m_TransformTimeCredit += Time.deltaTime * 2f; /// alien in fast recover 2x faster than prop
		}

		m_TransformTimeCredit = Mathf.Clamp(m_TransformTimeCredit, 0, DefaultSettings.PlayerSurvivorTimeCreditMax);

		if(Player.MyPlayer == this) {
			// The button fill shows the used share of the credit; with a max of 10 and 4 left it
			// is 0.6.
			ActionButtonHandler.Instance.SetGradientRatio(1f - m_TransformTimeCredit/DefaultSettings.PlayerSurvivorTimeCreditMax);
		}
	}

	protected override void TouchEnd (InputInfo p_InputInfo)
	{
		base.TouchEnd(p_InputInfo);
		StopSuicide ();
	}

	/// <summary>
	/// Updates the local action button: when disguised it offers turning back; otherwise it finds
	/// the nearest prop within PlayerSurvivorPropScanRadius and shows its preview icon.
	/// </summary>
	private void ScanClosestProp() {
		if( Player.MyPlayer != this ) {
			return;
		}

		// reset
		m_ClosestProp = null;
		if(IsProp()) {
			// Reset after transformed into prop
			ActionButtonHandler.Instance.SetForSurvivor(ActionButton.SurvivorState.Alien);
			ActionButtonHandler.Instance.SetSubSprite(null);
		} else {	// Alien
			Collider[] cols = Physics.OverlapSphere(this.transform.position, DefaultSettings.PlayerSurvivorPropScanRadius);
			for(int i = 0; i < cols.Length; i++) {
				Prop prop = cols[i].GetComponent<Prop>();
				// Prop components may sit on the collider's parent rather than on the collider
				// itself.
				if(prop == null && cols[i].transform.parent != null) {
					prop = cols[i].transform.parent.GetComponent<Prop>();
				}
				
				if( prop != null ) {
					// find closest
					if(m_ClosestProp == null || Vector3.Distance(this.transform.position, m_ClosestProp.transform.position) > Vector3.Distance(this.transform.position, prop.transform.position)) {
						m_ClosestProp = prop;
					}
				}
			}

			// get prop closest
			string propClosest = m_ClosestProp == null ? string.Empty : m_ClosestProp.name;
			
			Sprite sprite = null;
			if( !string.IsNullOrEmpty(propClosest) ) {	// found close prop
				ActionButtonHandler.Instance.SetForSurvivor(ActionButton.SurvivorState.Prop);

				// Load prop icon
				sprite = Resources.Load<Sprite>("PropPreview/" + LevelSettings.Instance.Level + "/" + propClosest);
				if (sprite == null) {
					sprite = Resources.Load<Sprite>("PropPreview/Shared/" + propClosest);
				}
			} else {	// Not found
				ActionButtonHandler.Instance.SetForSurvivor(ActionButton.SurvivorState.None);
			}
			ActionButtonHandler.Instance.SetSubSprite(sprite);
		}
	}

	private void OnDrawGizmos() {
		Gizmos.DrawWireSphere(this.transform.position, DefaultSettings.PlayerSurvivorPropScanRadius);
	}

	/// Called when mouse release over action button (Survivor -> Prop or Prop -> Survivor)
	protected override void ActionButtonHover(Button b) {
		base.ActionButtonHover(b);
		
		if(CheckActionTimer()) {
			if(this.IsProp()) {
				TransformBack();
			} else if(m_ClosestProp != null) {
				TakePropShape(m_ClosestProp);
			}
			
			m_ActionCDTimer = Time.time;
		}
	}

	/// <summary>
	/// Ignores clicks that hit the UI layer under the GUI camera. Otherwise a click on a prop
	/// within twice the scan radius disguises an alien, and a disguised survivor clicking its own
	/// player turns back.
	/// </summary>
	private void CheckPropClicked() {
		// if hit the joystick then no
		RaycastHit2D hit2D = Physics2D.Raycast(GUICameraHandler.Instance.CAMERA.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 100f, ~TouchHandler.Instance.GetIgnoreLayers());
		if(hit2D) {
			return;
		}

		// try to target on prop
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		if( Physics.Raycast(ray, out hit, 100f, ~TouchHandler.Instance.GetIgnoreLayers() ) ) {
			if(!IsProp()) {
				Prop prop = hit.transform.GetComponent<Prop>();
				if(prop == null && hit.transform.parent != null) {
					prop = hit.transform.parent.GetComponent<Prop>();
				}
				
				if(prop != null) {
					if(Vector3.Distance(prop.transform.position, this.transform.position) < DefaultSettings.PlayerSurvivorPropScanRadius * 2) {
						TakePropShape(prop);
					} else if(Player.MyPlayer == this){
						ChatHandler.Instance.SendSystemMessage("Too far away", true);
					}
				}
			} else {
				Player p = hit.transform.GetComponent<Player>();
				if(p == Player.MyPlayer) {
					TransformBack();
				}
			}
		}
	}

	public void TakePropShape(Prop p_Prop) {
		if(p_Prop != null && CheckActionTimer()) {
			// Credit must exceed PlayerSurvivorTimeCreditMinTransform, so a survivor who just
			// turned back must wait for it to recover.
			if(m_TransformTimeCredit > DefaultSettings.PlayerSurvivorTimeCreditMinTransform) {
				PhotonView pv = p_Prop.GetComponent<PhotonView>();
				if(photonView != null && pv != null) {
					// Sends the prop's view ID rather than a reference, because each client
					// resolves its own copy of the prop.
					photonView.RPC("TakePropShapeNetwork", PhotonTargets.All, new object[] { pv.viewID });
					TutorialHandler.Instance.SaveSeenPropTransformTutorial();

					// Update Icon
					this.ScanClosestProp();
				}
			} else if(ChatHandler.Instance != null && Player.MyPlayer == this) {
				ChatHandler.Instance.SendSystemMessage("Your time credit is too low", true);
			}
		}
	}
	
	[PunRPC]
	private void TakePropShapeNetwork(int p_PropViewID) {
		// Runs on every client. It hides the real prop and the alien model, switches the player's
		// colliders off, and builds a proxy that copies the prop's mesh, renderer and colliders
		// under the player. It then moves the player onto the prop and fires the take-shape event.
		// A prop already being imitated is shown again first.
		Prop prop = PhotonView.Find(p_PropViewID).GetComponent<Prop>();
		if(m_CurrentProp != null) {
			m_CurrentProp.Hide(false);
			m_CurrentProp = null;
		}
		m_CurrentProp = prop;
		m_CurrentProp.Hide(true);
		
		/// Illude the enemies
		m_AlienObject.SetActive(false);

		HideCollider(true);
		
		if(m_PropObject != null) {
			// Any earlier proxy is destroyed before a new one is built so only one copy exists.
			Object.DestroyImmediate(m_PropObject);
			m_PropObject = null;
		}

		m_PropObject = new GameObject();

		Component[] components = prop.GetComponents<Component>();
		foreach(Component c in components) {
			CopyComponent(c, m_PropObject);
		}

		m_PropObject.transform.SetParent(this.transform);
		m_PropObject.SetActive(true);
		m_PropObject.transform.localPosition = new Vector3(0, -this.transform.position.y + prop.transform.position.y, 0);
		m_PropObject.transform.localRotation = Quaternion.Euler(prop.GetOffsetRotation().x, prop.GetOffsetRotation().y, prop.GetOffsetRotation().z);
		// The proxy scale is half the prop's local scale, multiplied per axis by the level scale.
		m_PropObject.transform.localScale = Vector3.Scale(prop.transform.localScale / 2f, LevelSettings.Instance.LevelScale);

		// The player is lifted half its capsule height above the prop's base. Its yaw is the
		// prop's yaw plus the prop's offset Y, with pitch and roll dropped.
		this.transform.position = new Vector3(m_CurrentProp.transform.position.x, m_CurrentProp.transform.position.y + this.GetCapsuleHeight() * 0.5f, m_CurrentProp.transform.position.z);
		this.transform.rotation = m_CurrentProp.transform.rotation;
		this.transform.rotation = Quaternion.Euler(new Vector3(0f, this.transform.rotation.eulerAngles.y + prop.GetOffsetRotation().y, 0f));
		
		/// Update offset
		m_PropObject.transform.localPosition = new Vector3(0, m_CurrentProp.transform.position.y - this.transform.position.y, 0);

		// Child pieces of the prop are cloned under the proxy. Any piece with a collider gets the
		// player's physics material and a PlayerTarget carrying the owner ID, so hits on it count
		// against this player.
		foreach(Transform t in prop.transform) {
			Transform pieceTrans = Transform.Instantiate(t);
			pieceTrans.parent = m_PropObject.transform;
			pieceTrans.localPosition = t.localPosition;
			pieceTrans.rotation = Quaternion.Euler(pieceTrans.parent.rotation.eulerAngles.x - pieceTrans.rotation.eulerAngles.x, pieceTrans.parent.rotation.eulerAngles.y - pieceTrans.rotation.eulerAngles.y, pieceTrans.parent.rotation.eulerAngles.z - pieceTrans.rotation.eulerAngles.z);
			pieceTrans.localScale = Vector3.Scale(pieceTrans.localScale, LevelSettings.Instance.LevelScale);

			Collider col = pieceTrans.GetComponent<Collider>();
			if(col != null) {		// Default collider
				col.material = m_PlayerMaterial;

				PlayerTarget pt = pieceTrans.gameObject.AddComponent<PlayerTarget>();
				pt.SetPlayerID(this.GetOwnerID());
			}
		}
		
		this.CanAnimate = false;
		ParticleHandler.Instance.SpawnTransform(new Vector3 (this.transform.position.x, this.transform.position.y, this.transform.position.z));

		m_NameTag.SetEnable(false);
		
		SoundHandler.Instance.PlayPropTransformSound(m_AudioSource);
		
		if (_onSurvivorTakePropShape != null) {
			_onSurvivorTakePropShape(this);
		}
	}

	/// <summary>
	/// Copies the component for the original to the destination.
	/// </summary>
	/// <param name="original">Original.</param>
	/// <param name="destination">Destination.</param>
	private void CopyComponent(Component original, GameObject destination)
	{
		// Only MeshFilter, MeshRenderer and box, sphere or capsule colliders are rebuilt; copied
		// colliders use the player's physics material.
		if(original is MeshFilter) {
			MeshFilter destinationMesh = destination.AddComponent<MeshFilter>();
			destinationMesh.mesh = original.GetComponent<MeshFilter>().mesh;
		}
		
		if(original is MeshRenderer) {
			MeshRenderer destinationMesh = destination.AddComponent<MeshRenderer>();
			destinationMesh.materials = original.GetComponent<MeshRenderer>().materials;
		}
		
		if(original is BoxCollider) {
			BoxCollider t = original.GetComponent<BoxCollider>();
			BoxCollider c = destination.AddComponent<BoxCollider>();
			c.center = t.center;
			c.size = t.size;
			c.material = m_PlayerMaterial;
		}
		
		if(original is SphereCollider) {
			SphereCollider t = original.GetComponent<SphereCollider>();
			SphereCollider c = destination.AddComponent<SphereCollider>();
			c.center = t.center;
			c.radius = t.radius;
			c.material = m_PlayerMaterial;
		}
		
		if(original is CapsuleCollider) {
			CapsuleCollider t = original.GetComponent<CapsuleCollider>();
			CapsuleCollider c = destination.AddComponent<CapsuleCollider>();
			c.center = t.center;
			c.radius = t.radius;
			c.height = t.height;
			c.material = m_PlayerMaterial;
		}
		
		// Add player target to any components that contained colliders
		if(original is Collider) {
			PlayerTarget pt = destination.AddComponent<PlayerTarget>();
			pt.SetPlayerID(this.GetOwnerID());
		}
	}

	/// <summary>
	/// Does nothing unless disguised and the cooldown passes. With a capsule collider it searches
	/// for a free spot to reappear; p_ReturnPos sends the prop back to its spawn point instead of
	/// leaving it where the survivor stood.
	/// </summary>
	protected void TransformBack(bool p_ReturnPos = false) {
		if( IsProp() == true ) {
			if(CheckActionTimer()) {
				Vector3 pos = GetComponent<CapsuleCollider>() != null ? FindSafePosition() : transform.position;
				photonView.RPC("TransformBackNetwork", PhotonTargets.All, new object[] { pos, p_ReturnPos });

				this.ScanClosestProp();
			}
		}
	}
	
	/// <summary>
	/// Walks a square spiral of grid cells, each two capsule radii apart in x and z, starting at
	/// (1,0) and not testing the player's own cell. Order: (1,0), (1,1), (0,1), (-1,1), (-1,0),
	/// (-1,-1), then (0,-1) onward. The loop runs until IsSafeLocation reports a free cell.
	/// </summary>
	private Vector3 FindSafePosition()
	{
		Vector3 newPos = Vector3.zero;
		bool hit = false;
		
		int dirX = 1;
		int dirY = 0;
		int currentLength = 1;
		int currentPos = 0;
		int x = 0;
		int y = 0;
		int k = 0;
		
		while(!hit)
		{
			x += dirX;
			y += dirY;
			k++;
			
			hit = IsSafeLocation(x, y);
			
			if(hit)
			{
				CapsuleCollider c = GetComponent<CapsuleCollider>();
				float radius = c == null ? DEFAULT_CAPSULE_RADIUS : c.radius;
				newPos =  transform.position;
				newPos.x += radius * 2f * x;
				newPos.z += radius * 2f * y;
			}
			
			// After each leg the direction turns a quarter: (1,0) to (0,1) to (-1,0) to (0,-1).
			// The leg grows by one each time the new direction is horizontal, giving lengths 1, 1,
			// 2, 2, 3, 3.
			if(k == currentLength) {
				k = 0;
	
				int change = dirX;
				dirX = -dirY;
				dirY = change;
				
				if(dirY == 0) {
					currentLength++;
				}
			}
		}
		
		return newPos;
	}
	
	private bool IsSafeLocation(int x, int y) {
		bool result = true;
		
		CapsuleCollider c = GetComponent<CapsuleCollider>();
		if(c != null) {
			Vector3 newPosition = transform.position;
			newPosition.x += c.radius * 2f * x;
			newPosition.z += c.radius * 2f * y;
			
			// A cell is free when a sphere of the capsule radius there overlaps nothing except the
			// ground layer.
			result = !Physics.CheckSphere(newPosition, c.radius, ~m_GroundLayer);
		}
		
		return result;
	}

	[PunRPC]
	private void TransformBackNetwork(Vector3 p_Pos, bool p_ReturnPos) {
		this.m_AlienObject.SetActive(true);

		if(Player.MyPlayer == this) {
			// Speed and jump are restored only on the local player's client.
			MaxSpeed = m_SurvivorDefaultMaxSpeed;
			CanJump = DefaultSettings.PlayerSurvivorCanJump;
		}
		this.CanAnimate = true;

		ParticleHandler.Instance.SpawnTransform(new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z));
		
		m_NameTag.SetEnable(true);
		SoundHandler.Instance.PlayPropTransformSound(m_AudioSource);
		if(m_CurrentProp != null) {
			if(!p_ReturnPos) {
				m_CurrentProp.MoveTo(m_PropObject.transform.position, m_PropObject.transform.rotation);
			} else {
				m_CurrentProp.ResetPosition ();
			}
			m_CurrentProp.Hide(false);
			m_CurrentProp = null;
		}

		Object.Destroy(m_PropObject);

		/// Update Colliders
		HideCollider(false);
		
		this.transform.position = p_Pos;

		if (_onSurvivorTransformBack != null) {
			_onSurvivorTransformBack(this);
		}
	}
	
	private bool IsProp() {
		return m_CurrentProp != null;
	}

	public override bool TakeDamage (float p_Damage, string p_DamageByPlayerID, bool p_CheckAlivePlayers = true) {
		// Any damage forces the survivor out of disguise and sends the prop home before the base
		// damage runs.
		TransformBack(true);
		return base.TakeDamage (p_Damage, p_DamageByPlayerID, p_CheckAlivePlayers);
	}

	[PunRPC]
	public override void NetworkTakeDamage(float p_Damage, string p_DamageByPlayerID, bool p_CheckAlivePlayers) {
		base.NetworkTakeDamage(p_Damage, p_DamageByPlayerID, p_CheckAlivePlayers);
	}

	protected override void Die(string p_DamagerID, bool p_CheckAlivePlayers) {
		// Only the local or AI-controlled instance turns back and records the death, so each death
		// is counted once.
		if(Player.MyPlayer == this) {	// local player
			TransformBack(true);
			PlayerStatsHandler.Instance.AddScore(PlayerStat.survivor_deaths, 1);
		} else if(this.ActorData.CPUPlayerData != null){ // AI controlled player
			TransformBack(true);
			PlayerStatsHandler.Instance.AddAIScore(this.ActorData.GUID, PlayerStat.survivor_deaths, 1);
		}
		base.Die(p_DamagerID, p_CheckAlivePlayers);
	}

	public void PlayFootstepSound() {
		SoundHandler.Instance.PlayPropFootstepSound(m_AudioSource, m_CurrentSpeed);
	}
	
	//** Getter - Setter - Checker **//
	public override void SetMaxSpeed(float p_Value) {
		base.SetMaxSpeed(p_Value);
		
		// Reset survivor max speed
		m_SurvivorDefaultMaxSpeed = DefaultMaxSpeed * (1 + m_SurvivorMaxSpeedRatio);	
		MaxSpeed = m_SurvivorDefaultMaxSpeed;
	}
	
	public void SetSpeedRatio(float p_Value) {
		m_SurvivorMaxSpeedRatio = p_Value;
		SetMaxSpeed(m_DefaultMaxSpeed);
	}
	
	public override void AddPlayersKilled ( Player p_Who ) {
		base.AddPlayersKilled ( p_Who );

		if(Player.MyPlayer == this) {	// local player
			// Only hunter kills are counted in the survivor stats.
			if(p_Who is PlayerHunter) {
				PlayerStatsHandler.Instance.AddScore(PlayerStat.survivor_hunterskilled, 1);
			}
		} else if(this.ActorData.CPUPlayerData != null) { // AI controlled player
			if(p_Who is PlayerHunter) {
				PlayerStatsHandler.Instance.AddAIScore(this.ActorData.GUID, PlayerStat.survivor_hunterskilled, 1);
			}
		}
	}

	protected override void CollectStats() {
		base.CollectStats();

		if(Player.MyPlayer == this) {	// local player
			if(IsDead() == false) {
				// Each call adds one second of play and survival and the whole units travelled
				// since the last call, then zeroes the distance counter.
				PlayerStatsHandler.Instance.AddScore(PlayerStat.survivor_secondsPlayed, 1);
				PlayerStatsHandler.Instance.AddScore(PlayerStat.survivor_unitsTraveled, (int)m_DistanceTraveledCounter);
				m_DistanceTraveledCounter = 0;
				
				PlayerStatsHandler.Instance.AddScore(PlayerStat.survivor_secondsSurvived, 1);
			}
			
		} else if(this.ActorData.CPUPlayerData != null){ // AI controlled player
			if(IsDead() == false) {
				PlayerStatsHandler.Instance.AddAIScore(this.ActorData.GUID, PlayerStat.survivor_secondsPlayed, 1);
				PlayerStatsHandler.Instance.AddAIScore(this.ActorData.GUID, PlayerStat.survivor_unitsTraveled, (int)m_DistanceTraveledCounter);
				m_DistanceTraveledCounter = 0;
				
				PlayerStatsHandler.Instance.AddAIScore(this.ActorData.GUID, PlayerStat.survivor_secondsSurvived, 1);
			}
		}
	}
}
