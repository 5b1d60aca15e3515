/*
 * Runs the lobby start button and CPU filling. CheckForceButton uses the room state, humans plus
 * CPU players and master status to hide the start button, enable it at once, or start a
 * five-second timer whose remaining time Update writes on the label. It runs again when the master
 * switches, a player joins or leaves, and after each CPU add. On the master, in an open lobby that
 * isn't full, Update adds a CPU player after a random delay and rebalances teams. Clicking start
 * asks for confirmation in the lobby, or signals readiness during a restart.
 */
using System;
using UnityEngine;

public class GUILobbyHandler : Photon.MonoBehaviour
{
	private static GUILobbyHandler m_Instance;

	private Timer m_ForceButtonTimer;

	/// <summary>
	/// Delay between CPU adds is base plus Random.value times this negative rate; Random.value lies
	/// in 0 to 1, so the delay is 0.5 to 3.5 seconds, e.g. 0.5 gives 3.5 - 1.5 = 2.
	/// </summary>
	private float _baseCPUPlayerAddRate = 3.5f;
	private float _dynamicCPUPlayerAddRate = -3.0f;
	
	private float _timeToAddNextCPUPlayer;

	public static GUILobbyHandler Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<GUILobbyHandler>();
			}

			return m_Instance;
		}
	}

	private void Start()
	{
		PhotonEventHandler.Instance.masterClientSwitchedDelegate += OnMasterClientSwitched;
		PhotonEventHandler.Instance.photonPlayerConnectedDelegate += OnPhotonPlayerConnected;
		PhotonEventHandler.Instance.photonPlayerDisconnectedDelegate += OnPhotonPlayerDisconnected;

		PlayerListHandler.Instance.GetLobbyStartButton().clickedDelegate = ForceStartButtonClicked;
        PlayerListHandler.Instance.GetLobbyInviteButton().clickedDelegate = delegate (Button b)
		{
			FacebookHandler.Instance.InviteFriends();
		};
		PlayerListHandler.Instance.GetLobbyCloseButton().clickedDelegate = delegate (Button b)
		{
			SettingsHandler.Instance.QuitGame();
		};

		CheckInviteButton();

		_timeToAddNextCPUPlayer = _baseCPUPlayerAddRate + UnityEngine.Random.value*_dynamicCPUPlayerAddRate;
	}

	private void Update()
	{
		if (m_ForceButtonTimer != null)
		{
			// Remaining seconds are rounded up, e.g. 2.3 seconds left shows START (3).
			PlayerListHandler.Instance.SetLobbyStartButtonText("START (" + System.Math.Ceiling(m_ForceButtonTimer.GetTimeLeftClamp()) + ")");
			m_ForceButtonTimer.Update();
		}

		// The countdown text appears only while the start button object is inactive, such as on
		// clients that are not the master.
		if (PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.LobbyStarting && !PlayerListHandler.Instance.GetLobbyStartButton().gameObject.activeSelf)
		{
			PlayerListHandler.Instance.SetLobbyStatusText("STARTING IN " + System.Math.Ceiling(GameHandler.Instance.GetGameTimer().GetTimeLeftClamp()));
		}

		if (PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.Lobby && PlayerListHandler.Instance.GetLobbyStartButton().gameObject.activeSelf
			&& PhotonNetwork.isMasterClient && PhotonNetwork.inRoom && PhotonNetwork.room.IsOpen && GameHandler.Instance.Actors.Count < PhotonNetwork.room.MaxPlayers) // We Dont want to add CPUPlayers when the match starts
		{
			// The delay counts down only while every condition above holds, so it pauses while the
			// room is full or closed.
			if (_timeToAddNextCPUPlayer < 0)
			{
				PhotonCustomPropertiesHelper.AddCPUPlayers(true);
				MasterClientHandler.Instance.MasterCheckTeams(false, false);
				CheckForceButton();
				
				_timeToAddNextCPUPlayer = _baseCPUPlayerAddRate + UnityEngine.Random.value*_dynamicCPUPlayerAddRate;
			}
			else
				_timeToAddNextCPUPlayer -= Time.deltaTime;
		}
	}
	
	public void CheckForceButton(bool p_Force = false)
	{
		// The button is hidden first so that the early return outside a room leaves it hidden.
		PlayerListHandler.Instance.GetLobbyStartButton().gameObject.SetActive(false);

		if (PhotonNetwork.room == null)
			return;

		PlayerListHandler.Instance.SetLobbyStatusText(null);

		if (PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.Lobby)
		{
			// Toggle Force Button by default
			PlayerListHandler.Instance.GetLobbyStartButton().gameObject.SetActive(PhotonNetwork.isMasterClient && PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.Lobby);

			// CPU players count toward the thresholds, so one human with three CPU players reaches
			// four and enables start at once.
			int players = PhotonNetwork.room.PlayerCount + PhotonCustomPropertiesHelper.GetCPUPlayers().CPUPlayerList.Count;

			// In debug builds a single player is enough.
			if (players >= (DefaultSettings.DEBUG ? 1 : 4)) // Activate immediately when >= 4 players
			{
				PlayerListHandler.Instance.GetLobbyStartButton().SetActive(true);

				m_ForceButtonTimer = null;
				PlayerListHandler.Instance.SetLobbyStartButtonText("START");
			}
			else if (players >= 2) // Do wait thingy
			{
				// With two or three players the timer starts only once; if one is running or the
				// button is already enabled, a recount changes nothing.
				if (m_ForceButtonTimer == null && !PlayerListHandler.Instance.GetLobbyStartButton().IsActive())
				{
					PlayerListHandler.Instance.GetLobbyStartButton().SetActive(false);

					m_ForceButtonTimer = new Timer();
					// The timer is anchored to network time with a five-second length and is given
					// this object and the method name EnableForceButtonTimer.
					m_ForceButtonTimer.Initialize(PhotonNetwork.time, 5.0, base.gameObject, "EnableForceButtonTimer", false);
				}
			}
			else
			{
				PlayerListHandler.Instance.GetLobbyStartButton().SetActive(false);
				m_ForceButtonTimer = null;
				PlayerListHandler.Instance.SetLobbyStartButtonText("START");
			}
		}
		else if (p_Force)
		{
			PlayerListHandler.Instance.SetLobbyStartButtonText("START");
			PlayerListHandler.Instance.GetLobbyStartButton().gameObject.SetActive(true);
			PlayerListHandler.Instance.GetLobbyStartButton().SetActive(true);
		}
	}
	
	public void ResolveCPUPlayerControlsButtonsVisibility(bool forceVisibility = false)
	{
		// Controls are hidden first, so a missing room or non-lobby state leaves them hidden.
		PlayerListHandler.Instance.SetCPUPlayerControlsVisibility(false);

		if (forceVisibility)
		{
			PlayerListHandler.Instance.SetCPUPlayerControlsVisibility(forceVisibility);
			return;
		}
		
		if (PhotonNetwork.room == null)
			return;

		if (PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.Lobby)
		{
			// Toggle Force Button by default
			PlayerListHandler.Instance.SetCPUPlayerControlsVisibility(PhotonNetwork.isMasterClient && PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.Lobby);

			if (PhotonNetwork.room.PlayerCount + PhotonCustomPropertiesHelper.GetCPUPlayers().CPUPlayerList.Count >= PhotonNetwork.room.MaxPlayers)	// If the room is full, there is no way we could add more CPU players, so disabling the control buttons
			{
				PlayerListHandler.Instance.SetCPUPlayerControlsVisibility(false);
			}
		}
	}
	
	public void EnableForceButtonTimer()
	{
		PlayerListHandler.Instance.GetLobbyStartButton().SetActive(true);

		m_ForceButtonTimer = null;
		PlayerListHandler.Instance.SetLobbyStartButtonText("START");
	}

	/// <summary>
	/// Clearing the timer before rechecking restarts the five-second wait for a room of two or
	/// three.
	/// </summary>
	public void ResetForceButton()
	{
		PlayerListHandler.Instance.GetLobbyStartButton().SetActive(false);

		m_ForceButtonTimer = null;

		CheckForceButton();
	}

	private void ForceStartButtonClicked(Button b)
	{
		if (PhotonNetwork.isMasterClient && PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.Lobby)
		{
			AlertHandler.Instance.Open("There's room for more players!\nDo you really want to start the game?", "Yes, I'm sure", "No, wait", 0.75f);
			// Plain assignment replaces handlers from an earlier alert; green then starts the game
			// and closes, in that order.
			AlertHandler.Instance.m_GreenButton.clickedDelegate = DoForceStartGame;
			AlertHandler.Instance.m_GreenButton.clickedDelegate += AlertHandler.Instance.ButtonClose;
			AlertHandler.Instance.m_GreyButton.clickedDelegate = AlertHandler.Instance.ButtonClose;
		}
		else if (PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.GameRestart)
		{
			// During a restart the click disables the button and reports this client ready instead
			// of starting.
			PlayerListHandler.Instance.GetLobbyStartButton().SetActive(false);
			PlayerListHandler.Instance.SetLobbyStartButtonText("Waiting...");

			GameHandler.Instance.SendReadyForNextGame();
		}
	}

	private void DoForceStartGame(Button b)
	{
		GameHandler.Instance.ForceStartGame();
	}

	public void CheckInviteButton()
	{
		PlayerListHandler.Instance.GetLobbyInviteButton().gameObject.SetActive(GameHandler.Instance.IsMyPrivateGame());
	}

	public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		CheckForceButton();
	}

	public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		CheckForceButton();
	}

	public void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		CheckForceButton();
	}
}
