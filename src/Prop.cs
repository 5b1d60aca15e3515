/*
 * A prop the survivors can imitate. It registers itself with PropHandler on Awake and remembers
 * its spawn pose and materials. After MoveTo it starts a timer that later returns it to its spawn
 * pose. Update advances that timer and a glow state machine that pulses the emission colour of
 * every material.
 */
using UnityEngine;

public class Prop : Photon.MonoBehaviour {
	private enum GlowState {
		None,
		Increasing,
		Decreasing,
		Stop,
	}

	private Material[] m_DefaultMaterial;
	private Vector3 m_DefaultPosition;
	private Quaternion m_DefaultRotation;

	private Timer m_ResetTimer;
	public Vector3 m_OffsetRotation;
	
	private GlowState m_GlowState;
	private float m_GlowLerp;
	private float m_GlowMin;
	private float m_GlowMax;
	private Color m_GlowColorMax;
	private Color m_GlowColorMin;

	public void Awake () {
		// Spawn position and rotation are taken here, so ResetPosition always returns to where the
		// prop began.
		PropHandler.Instance.RegisterProp(this);

		if(GetComponent<MeshRenderer> () != null) {
			m_DefaultMaterial = GetComponent<MeshRenderer>().materials;
		}
		
		m_DefaultPosition = transform.position;
		m_DefaultRotation = transform.rotation;

		m_GlowMin = 0f;
		m_GlowMax = 0.2f;
		m_GlowColorMax = new Color(1.0f, 0.8431372549f, 0.0f);
		m_GlowColorMin = new Color(0.8549019608f, 0.6470588235f, 0.1254901961f);
	}

	public void Update() {
		if(m_ResetTimer != null) {
			m_ResetTimer.Update();
		}

		/// Update Glow Effect
		if(m_GlowState != GlowState.None) {
			// Increasing and Decreasing swing the lerp between 0 and 1 at 0.75 per second, about
			// 1.33 s each way. Stop fades to 0 at 1 per second, then ends the glow and restores
			// the shader.
			if(m_GlowState == GlowState.Increasing) {
				m_GlowLerp += Time.deltaTime * 0.75f;
				if(m_GlowLerp > 1f) {
					m_GlowLerp = 1f;
					m_GlowState = GlowState.Decreasing;
				}
			} else if(m_GlowState == GlowState.Decreasing || m_GlowState == GlowState.Stop) {
				m_GlowLerp -= Time.deltaTime * (m_GlowState == GlowState.Decreasing ? 0.75f : 1f);
				if(m_GlowLerp < 0) {
					m_GlowLerp = 0;
					if(m_GlowState == GlowState.Decreasing) {
						m_GlowState = GlowState.Increasing;
					} else {
						m_GlowState = GlowState.None;
						DoStopGlow();
					}
				}
			}

			UpdateGlow(m_GlowLerp);
		}
	}

	public Material[] GetDefaultMaterial() {
		return m_DefaultMaterial;
	}

	public void Hide(bool p_State) {
		this.gameObject.SetActive(!p_State);
	}

	/// <summary>
	/// Moves to. And spawn a timer to reset state.
	/// </summary>
	/// <param name="p_Pos">P_ position.</param>
	/// <param name="p_Rot">P_ rot.</param>
	public void MoveTo(Vector3 p_Pos, Quaternion p_Rot) {
		// Keeps the spawn height and takes only x and z from the given position.
		transform.position = new Vector3(p_Pos.x, m_DefaultPosition.y, p_Pos.z);
		transform.rotation = p_Rot;
		transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));

		/// Reset position after timeout
		m_ResetTimer = new Timer();
		m_ResetTimer.Initialize(PhotonNetwork.time, DefaultSettings.GamePropResetTime, this.gameObject, "ResetPositionTimeout", false);
	}

	public void ResetPosition() {
		// Clearing the timer cancels any pending timed reset.
		m_ResetTimer = null;

		this.transform.position = this.m_DefaultPosition;
		this.transform.rotation = this.m_DefaultRotation;
	}

	public void ResetPositionTimeout() {
		// Particles are spawned at both the old and the restored position.
		ParticleHandler.Instance.SpawnTransform(transform.position);
		ResetPosition();
		ParticleHandler.Instance.SpawnTransform(transform.position);
	}

	public Vector3 GetOffsetRotation() {
		return m_OffsetRotation;
	}
	 
	public void StartGlow() {
		// Ignored while any glow state is active, including the fade-out after StopGlow.
		if(m_GlowState != GlowState.None) {
			return;
		}
		m_GlowState = GlowState.Increasing;
		m_GlowLerp = 0;

		foreach(Material m in this.GetComponent<Renderer>().materials) {
			// Switches to the Standard shader with emission enabled so the _EmissionColor set in
			// UpdateGlow has an effect.
			m.shader = Shader.Find("Standard");
			m.EnableKeyword("_EMISSION");
		}

		UpdateGlow (m_GlowLerp);
	}

	public void StopGlow() {
		m_GlowState = GlowState.Stop;
	}

	public void DoStopGlow() {
		foreach(Material m in this.GetComponent<Renderer>().materials) {
			m.shader = Shader.Find("Mobile/Diffuse");
		}
	}

	private void UpdateGlow(float p_LerpVal) {
		/// For every material
		foreach(Material m in this.GetComponent<Renderer>().materials) {		
			// Intensity runs from 0 to 0.2 and is converted to gamma space; a lerp of 0.5 gives
			// 0.1 times the midway colour.
			float glowVal = Mathf.Lerp(m_GlowMin, m_GlowMax, p_LerpVal);
			Color glowColor = Color.Lerp(m_GlowColorMin, m_GlowColorMax, p_LerpVal);
			
			Color finalColor = glowColor * Mathf.LinearToGammaSpace(glowVal);
			
			m.SetColor("_EmissionColor", finalColor);
		}
	}
}
