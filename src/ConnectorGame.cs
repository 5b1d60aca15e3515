/*
 * Drives the game scene into a room on its own: reaching the master or the lobby starts a random
 * join, and a failed random join creates a new room.
 */
using UnityEngine;

public class ConnectorGame : Connector
{
	protected override void Start()
	{
		base.Start();

        // When a room is already joined on load, the join events won't fire, so GameHandler is
        // told directly.
        if(PhotonNetwork.room == null)
        {
            PlayerListHandler.Instance.SetLobbyStatusText("CONNECTING...");
            JoinRandomRoom();
        }
        else
        {
            PlayerListHandler.Instance.SetLobbyStatusText(null);
            GameHandler.Instance.OnJoinedRoom(); 
        }
	}

    #region Functions

    public override void ConnectToMaster(OnConnectedDelegate p_Callback = null)
    {
        base.ConnectToMaster(p_Callback);
    }

    public override void JoinRandomRoom()
    {
        base.JoinRandomRoom();
    }

    public override void CreateRoom()
    {
        base.CreateRoom();
    }

    #endregion
    #region PhotonEvents

    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();
        JoinRandomRoom();
    }

    public override void OnConnectedToMaster()
	{
		base.OnConnectedToMaster ();
        JoinRandomRoom();
	}

	public override void OnPhotonRandomJoinFailed()
	{
		base.OnPhotonRandomJoinFailed ();
		CreateRoom();
	}

	public override void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		base.OnFailedToConnectToPhoton (cause);
	}
    #endregion
}
