/*
 * Tags an object with the numeric ID of its owning player.
 */
using UnityEngine;

public class PlayerTarget : MonoBehaviour {
	public int m_PlayerID;
	
	public void SetPlayerID(int p_PlayerID) {
		m_PlayerID = p_PlayerID;
	}
	
	public int GetPlayerID() {
		return m_PlayerID;
	}
}
