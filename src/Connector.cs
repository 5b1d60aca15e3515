/*
 * Wraps Photon connection and matchmaking for the scene's connector, which other code reaches
 * through the lazily found Instance. Start subscribes the virtual handlers to PhotonEventHandler
 * events and creates a callback stack. ConnectToMaster, ConnectToRegion and JoinRoom push
 * follow-up actions onto that stack, and OnJoinedLobby pops one per lobby join, so a request made
 * while offline resumes once the client reaches the lobby. Subclasses override the handlers to
 * drive their scene's flow.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Connector : Photon.MonoBehaviour 
{
    public delegate void OnConnectedDelegate();

    private static Connector m_Instance;
    /// <summary>
    /// Static, so a cause set before a scene change is still there for the next scene's connector.
    /// </summary>
    private static string m_DisconnectionCause = null;
    /// <summary>
    /// The most recently pushed follow-up runs first. The stack is created in Start, so no callback
    /// may be pushed before Start has run.
    /// </summary>
    private Stack<OnConnectedDelegate> OnConnectedCallbackStack;

    public static Connector Instance 
	{
		get 
		{
			if ( m_Instance == null ) 
			{
				m_Instance = FindObjectOfType< Connector >();
			}
			return m_Instance;
		}
	}

    /// <summary>
    /// Read-once: the getter clears the stored cause, so a second read returns null until it is set
    /// again.
    /// </summary>
    public static string DisconnectionCause
    {
        get
        {
            string cause = m_DisconnectionCause;
            m_DisconnectionCause = null;
            return cause;
        }
        set
        {
            m_DisconnectionCause = value;
        }
    }
	
	protected virtual void Start()
	{
		PhotonEventHandler.Instance.connectedToMasterDelegate += OnConnectedToMaster;
		PhotonEventHandler.Instance.photonJoinRoomFailedDelegate += OnPhotonJoinRoomFailed;
		PhotonEventHandler.Instance.photonRandomJoinFailedDelegate += OnPhotonRandomJoinFailed;
		PhotonEventHandler.Instance.failedToConnectToPhotonDelegate += OnFailedToConnectToPhoton;
		PhotonEventHandler.Instance.joinedRoomDelegate += OnJoinedRoom;
        PhotonEventHandler.Instance.joinedLobbyDelegate += OnJoinedLobby;
        PhotonEventHandler.Instance.leftLobbyDelegate += OnLeftLobby;

	    OnConnectedCallbackStack = new Stack<OnConnectedDelegate>();
	}

	protected virtual void Update()
	{
	    
	}
    #region Functions

    /// <summary>
    /// Returns at once when already connected, and the callback is then not queued. While a
    /// connection is in progress it only queues the callback, so several callers can wait on one
    /// attempt.
    /// </summary>
    public virtual void ConnectToMaster(OnConnectedDelegate p_Callback = null)
    {
        if(PhotonNetwork.connected) {return;}
        if(!PhotonNetwork.connecting)
        {
            PhotonNetwork.sendRate = 10; 
            PhotonNetwork.sendRateOnSerialize = 5;
            PhotonNetwork.BackgroundTimeout = DefaultSettings.DisconnectTimoutInBackground;
            PhotonNetwork.ConnectToBestCloudServer(DefaultSettings.Version);
        }

        if(p_Callback != null)
        {
            OnConnectedCallbackStack.Push(p_Callback); 
        }
    }

    /// <summary>
    /// If a connection attempt is already underway, it queues a retry of this whole call for the
    /// next lobby join. Without a callback, nothing is queued in that case.
    /// </summary>
    public virtual void ConnectToRegion(CloudRegionCode p_Region, OnConnectedDelegate p_Callback = null)
    {
        if(!PhotonNetwork.connecting)
        {
            PhotonNetwork.OverrideBestCloudServer(p_Region); 
            Disconnect(); 
            ConnectToMaster(p_Callback);
        }
        else if(p_Callback != null)
        {
            OnConnectedCallbackStack.Push(() => {
                ConnectToRegion(p_Region, p_Callback);
            });
        }
    }

    /// <summary>
    /// Skipped when not connected, and the cause is then not stored.
    /// </summary>
    public virtual void Disconnect(string p_Cause = null)
    {
        if(!PhotonNetwork.connected) {return;}

        DisconnectionCause = p_Cause;
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Joins only when connected to the wanted region, where a null p_Region accepts any region.
    /// Otherwise it queues a retry of itself and connects first. For example, "eu" while the
    /// preferred region is us reconnects to eu, and OnJoinedLobby then reruns this call.
    /// </summary>
    public virtual void JoinRoom(string p_Room, string p_Region = null)
    {
        if(!PhotonNetwork.connected || (p_Region != null && p_Region != PhotonHandler.BestRegionCodeInPreferences.ToString()))
        {
            OnConnectedDelegate callback = () => {JoinRoom(p_Room, p_Region);};

            if(p_Region == null || p_Region == PhotonHandler.BestRegionCodeInPreferences.ToString())
            {
                AlertHandler.Instance.Open("Connecting to master...");
                ConnectToMaster(callback);
            }
            else
            {
                AlertHandler.Instance.Open("Connecting to region ("+p_Region.ToUpper()+")...");
                // Enum.Parse is case-sensitive, so p_Region must spell a CloudRegionCode member
                // exactly; the ToUpper above only formats the alert.
                ConnectToRegion((CloudRegionCode) Enum.Parse(typeof(CloudRegionCode), p_Region), callback);
            }
            return;
        }

        PhotonCustomPropertiesHelper.SetPlayerTeam(PhotonNetwork.player, Team.none);
        AlertHandler.Instance.Open("Joining room...");
        PhotonNetwork.JoinRoom(p_Room);	
    }

    public virtual void JoinRandomRoom()
    {
        // When offline it only connects and queues nothing, so subclasses that join from their
        // connection handlers carry on from there.
        if(!PhotonNetwork.connected)
        {
            ConnectToMaster();
            return;
        }
        PhotonCustomPropertiesHelper.SetPlayerTeam(PhotonNetwork.player, Team.none);
        // Matches only public rooms on the wanted map; the 0 below accepts any player limit.
        ExitGames.Client.Photon.Hashtable expectedProperties = new ExitGames.Client.Photon.Hashtable()
        {
            {"private", false},
            {"map", Preferences.Instance.WantedLevel}
        };
        PhotonNetwork.JoinRandomRoom(expectedProperties, 0);
    }

    public virtual void CreateRoom()
    {
        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable() 
            {
                {"name", DefaultSettings.GeneratedRoomName},
                {"duration", DefaultSettings.DefaultDuration},
                {"gameState", GameState.Lobby},
                {"private", false},
                {"map", Preferences.Instance.WantedLevel}
            };
        // Keys listed here are visible in the lobby, which lets JoinRandomRoom filter on private
        // and map.
        var sqlLobbyFilter = new string[] { "name", "map", "duration", "gameState", "private" };
        PhotonCustomPropertiesHelper.SetPlayerTeam(PhotonNetwork.player, Team.none);
        
        RoomOptions options = new RoomOptions();
        options.MaxPlayers = (byte)DefaultSettings.DefaultPlayerAmount;
        options.CustomRoomProperties = properties;
        options.CustomRoomPropertiesForLobby = sqlLobbyFilter;

        // A null name lets the server generate one; the "name" property carries the display name.
        PhotonNetwork.CreateRoom(null, options, null);
    }

    public virtual void CreatePrivateRoom(string p_Name, bool p_Private = false)
    {
        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable() 
            {
                {"name", p_Name},
                {"duration", DefaultSettings.DefaultDuration},
                {"gameState", GameState.Lobby},
                {"private", p_Private},
                {"map", Preferences.Instance.WantedLevel}
            };
        var sqlLobbyFilter = new string[] { "name", "map", "duration", "gameState", "private" };
        PhotonCustomPropertiesHelper.SetPlayerTeam(PhotonNetwork.player, Team.none);

        // Joins the room named p_Name if it exists, otherwise creates it with these options.
        PhotonNetwork.JoinOrCreateRoom(p_Name, new RoomOptions() 
            { 
                MaxPlayers = (byte)DefaultSettings.DefaultPlayerAmount,
                CustomRoomProperties = properties,
                CustomRoomPropertiesForLobby = sqlLobbyFilter
            }, 
            null);
    }

    #endregion
    #region PhotonEvents

    /// <summary>
    /// Runs only the newest queued follow-up; older entries wait for later lobby joins.
    /// </summary>
    public virtual void OnJoinedLobby()
    {
        if(OnConnectedCallbackStack != null && OnConnectedCallbackStack.Count > 0)
        {
            OnConnectedCallbackStack.Pop()();
        }
    }

    public virtual void OnLeftLobby()
    {
        
    }

    public virtual void OnConnectedToMaster()
	{

	}

    public virtual void OnPhotonRandomJoinFailed()
	{
	}

    public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
	{

	}

    public virtual void OnJoinedRoom()
	{

	}
	
	public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		AlertHandler.Instance.Open ((string)codeAndMsg[1], "OK");
		AlertHandler.Instance.m_GreenButton.clickedDelegate = AlertHandler.Instance.ButtonClose;	
	}
    #endregion
}
