/*
 * Sends a chat message as bytes over Photon: SendPublicMessage raises an RPC to the chosen
 * targets, and each receiving client passes the bytes to ChatHandler.
 */
using UnityEngine;

public class ChatRPCHandler : Photon.MonoBehaviour 
{
	private static ChatRPCHandler m_Instance;

	public static ChatRPCHandler Instance
	{
		get
		{
			if ( m_Instance == null )
			{
				m_Instance = FindObjectOfType< ChatRPCHandler >();
			}
			return m_Instance;
		}
	}

	public void SendPublicMessage(PhotonTargets p_Targets, byte[] p_Message)
	{
		photonView.RPC ("SendPublicMessageNetwork", p_Targets, new object[] { p_Message });
	}

	[PunRPC]
	private void SendPublicMessageNetwork(byte[] p_Message)
	{
		ChatHandler.Instance.SendPublicMessage(p_Message);
	}
}
