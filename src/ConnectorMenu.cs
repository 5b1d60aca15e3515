/*
 * Shows the menu's connection state on an icon button and label, polling Photon once a second from
 * Start and picking a sprite and text for each state. While disconnected, it counts down a timer
 * and then reconnects; the timer is dropped as soon as the state leaves Disconnected. Clicking the
 * icon opens the region picker, and joining a room loads the loading screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class ConnectorMenu : Connector
{
	public SpriteRenderer m_ConnectIcon;
	public TextMeshPro m_ConnectionText;
	public Sprite m_ConnectedSprite;
	public Sprite m_DisconnectedSprite;
	public Sprite m_ConnectingSprite;
	public Sprite m_ConnectedSpriteHover;
	public Sprite m_DisconnectedSpriteHover;

	private Rotator m_Rotator;
	private Button m_ConnectButton;

	private Timer m_ReConnectTimer;

	private void Awake()
	{
		m_Rotator = m_ConnectIcon.GetComponent<Rotator> ();
		m_ConnectButton = m_ConnectIcon.GetComponent<Button> ();
		m_ConnectButton.clickedDelegate += ConnectButtonClicked;
	}

	protected override void Start()
	{
		base.Start();

		Connect ();

		CheckDisconnectionCause ();

		InvokeRepeating ("CheckConnection", 0f, 1.0f);
	}

	/// <summary>
	/// Update moves the reconnect countdown on every frame, while the poll refreshes the label only
	/// once a second.
	/// </summary>
	protected override void Update()
	{
		base.Update ();

		if(m_ReConnectTimer != null)
		{
			if(PhotonNetwork.connectionState == ConnectionState.Disconnected)
			{
				// The remaining time is truncated, so 4.7 seconds shows as 4.
				m_ConnectionText.text = ("Disconnected (" + (int)(m_ReConnectTimer.GetTimeLeftClamp()) + ")").ToUpper();
				m_ReConnectTimer.Update();
			}
			else
			{
				m_ReConnectTimer = null;
			}
		}
	}

	private void Connect()
	{
		if(PhotonNetwork.connectionState == ConnectionState.Disconnected)
		{
			m_ReConnectTimer = null;
			ConnectToMaster ();
		}
	}

	private void CheckConnection()
	{
		switch(PhotonNetwork.connectionState)
		{
		case ConnectionState.Connected:
			SetStatusConnected();
			break;
		case ConnectionState.Connecting:
			SetStatusConnecting();
			break;
		case ConnectionState.Disconnected:
			SetStatusDisconnected();
			break;
		case ConnectionState.Disconnecting:
			SetStatusDisconnecting();
			break;
		}
	}

	private void SetStatusConnected()
	{
		// Until the cloud region is known, the button and label keep their previous look.
		if(PhotonNetwork.networkingPeer.CloudRegion == CloudRegionCode.none)
		{
			return;
		}

		m_ConnectButton.SetSprite (m_ConnectedSprite, m_ConnectedSpriteHover);
		m_ConnectButton.SetActive (true);
		
		m_ConnectionText.text = ("Connected (" + PhotonNetwork.networkingPeer.CloudRegion.ToString().ToUpper() + ")").ToUpper();
	}

	private void SetStatusDisconnected()
	{
		// Created once per disconnection, and it reconnects only if still disconnected when it
		// fires. Update clears it when the state changes, so the next disconnection starts a fresh
		// countdown.
		if(m_ReConnectTimer == null)
		{
			m_ReConnectTimer = new Timer();
			m_ReConnectTimer.Initialize(Time.time, DefaultSettings.MenuReconnectDelay, delegate() {
				if(PhotonNetwork.connectionState == ConnectionState.Disconnected)
				{
					Connect ();
				}
			}, true);
		}

		m_ConnectButton.SetSprite (m_DisconnectedSprite, m_DisconnectedSpriteHover);
		m_ConnectButton.SetActive (true);

		m_ConnectionText.text = ("Disconnected (" + (int)(m_ReConnectTimer.GetTimeLeftClamp()) + ")").ToUpper();
	}

	private void SetStatusConnecting()
	{
		m_ConnectButton.SetSprite (m_ConnectingSprite);
		m_ConnectButton.SetActive (false);

		m_ConnectionText.text = ("Connecting").ToUpper();
	}

	private void SetStatusDisconnecting()
	{
		m_ConnectButton.SetSprite (m_ConnectingSprite);
		m_ConnectButton.SetActive (false);
		
		m_ConnectionText.text = ("Disconnecting").ToUpper();
	}

	private void ConnectButtonClicked(Button b)
	{
		RegionHandler.Instance.SetEnable(true);
	}

	private void CheckDisconnectionCause()
	{
		string cause = Connector.DisconnectionCause;
		
		if(cause != null)
		{
			AlertHandler.Instance.Open(cause, "OK");
			AlertHandler.Instance.m_GreenButton.clickedDelegate = AlertHandler.Instance.ButtonClose;
		}
	}

	/// <summary>
	/// On resume, reconnects if the connection dropped during the pause; otherwise refreshes the
	/// connected display.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if(!pause)
		{	
			if(!PhotonNetwork.connected)
			{
				ConnectToMaster();
			}
			else
			{
				SetStatusConnected();
			}
		}
	}

    #region Functions

    public override void ConnectToMaster(OnConnectedDelegate p_Callback = null)
    {
        base.ConnectToMaster(p_Callback);
        // Shows connecting even when the base call returned early because already connected; the
        // one-second poll then shows the real state.
        SetStatusConnecting();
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

    public override void OnConnectedToMaster()
	{
		base.OnConnectedToMaster ();
		SetStatusConnected();
	}

    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();
        SetStatusConnected();
    }

    public override void OnPhotonRandomJoinFailed()
	{
		base.OnPhotonRandomJoinFailed ();
	}

	public override void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		base.OnFailedToConnectToPhoton (cause);
		SetStatusDisconnected();
	}

    public override void OnJoinedRoom()
	{
		// Does not call the base handler; joining a room leaves the menu for the loading screen.
		SceneManager.LoadScene( "LoadingScreen" );
	}
    #endregion
}
