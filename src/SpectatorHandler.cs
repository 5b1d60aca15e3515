/*
 * While spectating, each touch begin moves the main camera's PlayerCamera to the next living
 * player the local client may watch. SetEnabled takes a snapshot of the players and the local
 * team; ChangeSpectator walks that list in a circle.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpectatorHandler : Photon.MonoBehaviour, TouchAction {

	private static SpectatorHandler m_Instance;
	public static SpectatorHandler Instance {
		get {
			if (m_Instance == null)
				m_Instance = FindObjectOfType<SpectatorHandler> ();
			return m_Instance;
		}
	}

	public GameObject m_SpectatorGUI;

	private bool m_Enabled;
	private List<Player> m_Players;
	private int m_CurrentSpectatedPlayerIndex;
	private Team m_MyTeam;

	public void Start () {
		m_Players = new List<Player> ();
		TouchHandler.Instance.SubscribeTouchBegin (this);
	}

	public void SetEnabled (bool p_Enabled) {
		// The list is taken afresh, so it holds this round's players only.
		if (p_Enabled) m_Players = new List<Player> (FindObjectsOfType<Player> ());
		// The local team is read on every call, whether enabling or disabling.
		m_MyTeam = PhotonCustomPropertiesHelper.GetPlayerTeam (PhotonNetwork.player);
		m_SpectatorGUI.SetActive (p_Enabled);
		m_Enabled = p_Enabled;
	}

	public void ChangeSpectator () {
		if (!m_Enabled) return;
		// Takes at most Count steps, one full lap. Example: with 3 players at index 0 and nobody
		// eligible, the steps visit 1, 2, then 0, and the camera goes back to the start.
		for (int i=0;i<m_Players.Count;i++) {
			m_CurrentSpectatedPlayerIndex++;
			if (m_CurrentSpectatedPlayerIndex >= m_Players.Count)
				m_CurrentSpectatedPlayerIndex = 0;
			// The hunters-only setting overrides the team rule, so any living hunter qualifies.
			if (DefaultSettings.GameSpectatorHuntersOnly) {
				if (!m_Players[m_CurrentSpectatedPlayerIndex].IsDead() && m_Players[m_CurrentSpectatedPlayerIndex] is PlayerHunter) {
					break;
				}
			} else {
				// A player with no team may watch anyone, hunters watch hunters, and props watch
				// survivors.
				if (!m_Players[m_CurrentSpectatedPlayerIndex].IsDead() && (m_MyTeam == Team.none || 
				                                                           (m_MyTeam == Team.hunter && m_Players[m_CurrentSpectatedPlayerIndex] is PlayerHunter) || 
				                                                           (m_MyTeam == Team.prop && m_Players[m_CurrentSpectatedPlayerIndex] is PlayerSurvivor)))
				{
					break;
				}
			}
		}
		Camera.main.transform.GetComponent<PlayerCamera> ().SetTargetLerp (m_Players [m_CurrentSpectatedPlayerIndex]);
	}

	/// <summary>
	/// Claims a touch begin only while spectating; DoTouchBegin then switches the target.
	/// </summary>
	public	bool OnTouchBegin (InputInfo i){return m_Enabled;}
	public	bool OnTouchEnd (InputInfo i){return false;}
	public	bool OnTouchMove (InputInfo i){return false;}
	public	bool OnTouchDoubleTap (InputInfo i){return false;}

	public	void DoTouchBegin (InputInfo i){ChangeSpectator ();}
	public	void DoTouchEnd (InputInfo i){}
	public	void DoTouchMove (InputInfo i){}
	public	void DoTouchDoubleTap (InputInfo i){}
}
