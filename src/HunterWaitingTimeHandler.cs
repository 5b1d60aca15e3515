/*
 * Shows a waiting panel only to hunters; Update rewrites its text every frame with the timer's
 * remaining seconds, truncated, e.g. 4.9 shows 4.
 */
using UnityEngine;
using TMPro;

public class HunterWaitingTimeHandler : MonoBehaviour 
{
	private static HunterWaitingTimeHandler m_Instance;

	public Transform	 m_Holder;
	public TextMeshPro m_TextObject;

	public static HunterWaitingTimeHandler Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<HunterWaitingTimeHandler>();
			}

			return m_Instance;
		}
	}

	public void Update()
	{
		if (GameHandler.Instance != null)
		{
			m_TextObject.text = "Your enemy is hiding, don't trust anything.\n\nThe last team with alive players wins.\n\n\n<size=3.5>Please wait " + ((int)GameHandler.Instance.GetGameTimer().GetTimeLeftClamp()) + " seconds</size>";
		}
	}

	public void Initialize(double p_StartTime)
	{
		// The holder is shown for hunters and hidden for every other team until Disable hides it.
		m_Holder.gameObject.SetActive(PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player) == Team.hunter);
	}

	public void Disable()
	{
		m_Holder.gameObject.SetActive(false);
	}
}
