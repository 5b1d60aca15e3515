/*
 * Gives other scripts the scene's left and right joysticks through a singleton found on first use.
 */
using UnityEngine;

public class JoystickHandler : MonoBehaviour
{
	private static JoystickHandler m_Instance;

	public Joystick RightJoystick;
	public Joystick LeftJoystick;

	public static JoystickHandler Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<JoystickHandler>();
			}

			return m_Instance;
		}
	}
}
