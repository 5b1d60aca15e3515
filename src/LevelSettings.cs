/*
 * Gives lazy global access to the scene's LevelSettings, holding the level and its scale.
 */
using UnityEngine;

public class LevelSettings : MonoBehaviour
{
	private static LevelSettings m_Instance;

	public Level	Level;

    public Vector3 LevelScale;

	public static LevelSettings Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = GameObject.FindObjectOfType<LevelSettings>();
			}
			return m_Instance;
		}
	}
}
