/*
 * Hands out shared sprites for unknown flags and ping levels.
 */
using UnityEngine;

public class ResourceHandler : MonoBehaviour {

	private static ResourceHandler m_Instance;
	public static ResourceHandler Instance {
		get {
			if (m_Instance == null)
				m_Instance = FindObjectOfType<ResourceHandler> ();
			return m_Instance;
		}
	}

	public Sprite m_UnknownFlagSprite;
	public Sprite[] m_PingSprite;

	public Sprite GetUnknownFlagSprite () {
		return m_UnknownFlagSprite;
	}

	/// <summary>
	/// Levels start at 1: level 1 returns m_PingSprite[0]. Level 0, or a level past the array
	/// length, throws.
	/// </summary>
	public Sprite GetPingSprite (short p_Level) {
		return m_PingSprite[p_Level-1];
	}
}
