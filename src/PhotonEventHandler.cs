/*
 * Forwards Photon callbacks to public delegate fields that other objects assign. Awake replaces
 * PhotonNetwork.SendMonoMessageTargets with a new set holding only this object, so any target
 * registered earlier is dropped. Each callback method invokes its matching delegate when one is
 * set and otherwise does nothing. The max-CCU, connection-fail and disconnected callbacks have
 * empty bodies, and the virtual ones can be overridden in a subclass.
 */
using UnityEngine;

/// <summary>
/// This script holds the necessary callbacks to respond to PhotonNetwork.
/// Other scripts can add themselves to its refrences to get the callbacks events.
/// </summary>
public class PhotonEventHandler : Photon.MonoBehaviour
{
    private static PhotonEventHandler m_Instance;
    public static PhotonEventHandler Instance
    {
        get
        {
            // Found once with FindObjectOfType and cached; while null, the search repeats on each
            // access.
            if (m_Instance == null)
            {
                m_Instance = Object.FindObjectOfType<PhotonEventHandler>();
            }
            return m_Instance;
        }
    }
    private void Awake()
    {
        PhotonNetwork.SendMonoMessageTargets = new System.Collections.Generic.HashSet<GameObject>();
        PhotonNetwork.SendMonoMessageTargets.Add(gameObject);
    }

    public delegate void JoinedRoom();
    /// <summary>
    /// Delegates are plain public fields: = replaces every earlier subscriber, += adds one. A
    /// subscriber that throws stops the ones after it from running.
    /// </summary>
    public JoinedRoom joinedRoomDelegate;
    public void OnJoinedRoom()
    {
        if (joinedRoomDelegate != null)
        {
            joinedRoomDelegate();
        }
    }

    public delegate void PhotonPlayerConnected(PhotonPlayer newPlayer);
    public PhotonPlayerConnected photonPlayerConnectedDelegate;
    public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (photonPlayerConnectedDelegate != null)
        {
            photonPlayerConnectedDelegate(newPlayer);
        }

    }

    public delegate void PhotonPlayerDisconnected(PhotonPlayer player);
    public PhotonPlayerDisconnected photonPlayerDisconnectedDelegate;
    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if (photonPlayerDisconnectedDelegate != null)
        {
            photonPlayerDisconnectedDelegate(player);

        }
    }

    public delegate void PhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps);
    public PhotonPlayerPropertiesChanged photonPlayerPropertiesChangedDelegate;
    /// <summary>
    /// The object array is passed on untouched; subscribers unpack it themselves.
    /// </summary>
    public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        if (photonPlayerPropertiesChangedDelegate != null)
        {
            photonPlayerPropertiesChangedDelegate(playerAndUpdatedProps);

        }
    }

    public delegate void LeftRoom();
    public LeftRoom leftRoomDelegate;
    public void OnLeftRoom()
    {
        if (leftRoomDelegate != null)
        {
            leftRoomDelegate();
        }
    }

    public delegate void ConnectedToMaster();
    public ConnectedToMaster connectedToMasterDelegate;
    public virtual void OnConnectedToMaster()
    {
        if (connectedToMasterDelegate != null)
        {
            connectedToMasterDelegate();
        }
    }

    public delegate void PhotonRandomJoinFailed();
    public PhotonRandomJoinFailed photonRandomJoinFailedDelegate;
    public virtual void OnPhotonRandomJoinFailed()
    {
        if (photonRandomJoinFailedDelegate != null)
        {
            photonRandomJoinFailedDelegate();
        }
    }

    /// <summary>
    /// Empty: no delegate exists for this callback, so nothing is forwarded.
    /// </summary>
    public virtual void OnPhotonMaxCccuReached()
    {

    }

    /// <summary>
    /// Empty, so a connection failure reaches no subscriber here. OnFailedToConnectToPhoton is the
    /// only failure callback that is forwarded.
    /// </summary>
    public virtual void OnConnectionFail(DisconnectCause cause)
    {

    }

    public delegate void FailedToConnectToPhoton(DisconnectCause cause);
    public FailedToConnectToPhoton failedToConnectToPhotonDelegate;
    public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        if (failedToConnectToPhotonDelegate != null)
        {
            failedToConnectToPhotonDelegate(cause);
        }
    }

    public delegate void MasterClientSwitched(PhotonPlayer newMasterClient);
    public MasterClientSwitched masterClientSwitchedDelegate;
    public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (masterClientSwitchedDelegate != null)
        {
            masterClientSwitchedDelegate(newMasterClient);
        }
    }

    public delegate void JoinedLobby();
    public JoinedLobby joinedLobbyDelegate;
    public void OnJoinedLobby()
    {
        if (joinedLobbyDelegate != null)
        {
            joinedLobbyDelegate();

        }
    }

    public delegate void LeftLobby();
    public LeftLobby leftLobbyDelegate;
    public void OnLeftLobby()
    {
        if (leftLobbyDelegate != null)
        {
            leftLobbyDelegate();

        }
    }

    public delegate void PhotonJoinRoomFailed(object[] codeAndMsg);
    public PhotonJoinRoomFailed photonJoinRoomFailedDelegate;
    /// <summary>
    /// The code-and-message array is handed to subscribers as received.
    /// </summary>
    public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        if (photonJoinRoomFailedDelegate != null)
        {
            photonJoinRoomFailedDelegate(codeAndMsg);
        }
    }
    /// <summary>
    /// Empty; a disconnect is not forwarded.
    /// </summary>
    public void OnDisconnectedFromPhoton()
    {

    }

    public delegate void PhotonRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable properties);
    public PhotonRoomPropertiesChanged roomPropertiesChanged;
    /// <summary>
    /// The table Photon passes in goes to roomPropertiesChanged unchanged; note that this
    /// delegate's name does not follow the "...Delegate" pattern of the others.
    /// </summary>
    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        if (roomPropertiesChanged != null)
        {
            roomPropertiesChanged(propertiesThatChanged);
        }
    }
}
