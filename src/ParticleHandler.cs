/*
 * Spawns one-shot particle effects from prefabs at given positions, gives each the shared quality
 * value and destroys it three seconds later.
 */
using UnityEngine;

public class ParticleHandler : MonoBehaviour {

	private static ParticleHandler m_Instance;
	public static ParticleHandler Instance {
		get {
			if (m_Instance == null)
				m_Instance = FindObjectOfType<ParticleHandler> ();
			return m_Instance;
		}
	}

	public ParticleEffect m_TransformFX;
	public ParticleEffect m_PlayerHitFX;
	public ParticleEffect m_PlayerDisconnectFX;
	public ParticleEffect m_MuzzleFX;
	public ParticleEffect m_ExplosionFX;
	public ParticleEffect m_BulletHitFX;

	/// <summary>
	/// Quality on a 0 to 100 scale: Start turns a Particles preference of 0.5 into 50, and
	/// SetQuality takes values already on that scale.
	/// </summary>
	private float m_Quality;

	public void Start () {
		m_Quality = Preferences.Instance.Particles * 100f;
	}

	public void SetQuality (float p_Percent) {
		m_Quality = p_Percent;
	}

	public void SpawnBulletHit (Vector3 p_Position) {
		// Every effect except the muzzle flash keeps the prefab's own rotation.
		SpawnParticle (m_BulletHitFX, p_Position, m_BulletHitFX.transform.rotation);
	}

	public void SpawnExplosion (Vector3 p_Position) {
		SpawnParticle (m_ExplosionFX, p_Position, m_ExplosionFX.transform.rotation);
	}

	public void SpawnMuzzle (Vector3 p_Position, Quaternion p_Rotation) {
		SpawnParticle (m_MuzzleFX, p_Position, p_Rotation);
	}

	public void SpawnPlayerDisconnect (Vector3 p_Position) {
		SpawnParticle (m_PlayerDisconnectFX, p_Position, m_PlayerDisconnectFX.transform.rotation);
	}

	public void SpawnPlayerHit (Vector3 p_Position) {
		SpawnParticle (m_PlayerHitFX, p_Position, m_PlayerHitFX.transform.rotation);
	}

	public void SpawnTransform (Vector3 p_Position) {
		// The transform effect is placed one unit above the given point.
		Vector3 at = p_Position; at.y++;
		SpawnParticle (m_TransformFX, at, m_TransformFX.transform.rotation);
	}

	private void SpawnParticle (ParticleEffect p_Particle, Vector3 p_Position, Quaternion p_Rotation) {
		ParticleEffect effect = Instantiate (p_Particle, p_Position, p_Rotation);
		effect.SetQuality (m_Quality);
		// The clone is destroyed three seconds after spawning, however long the effect itself
		// lasts.
		Destroy (effect.gameObject, 3f);
	}
}
