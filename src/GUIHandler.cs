/*
 * Moves the rest of the interface between match phases by calling other handlers. Lobby opens the
 * player list, resets chat and shows a banner outside private games. Prepare-game stops menu
 * music, closes the list, sets up the HUD and opens full chat. Prepare-end and end hide the HUD
 * and chat and restart menu music.
 */
using UnityEngine;

public class GUIHandler : MonoBehaviour
{
	private static GUIHandler m_Instance;

	public static GUIHandler Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<GUIHandler>();
			}

			return m_Instance;
		}
	}

	public void SetForLobby()
	{
		PlayerListHandler.Instance.Open(PlayerListState.Lobby);

		SoundHandler.Instance.SetAudioListener(SoundHandler.Instance.GetComponent<AudioListener>());

		ChatUIHandler.Instance.Reset();

		if (!PhotonCustomPropertiesHelper.IsPrivateGame())
			AdHandler.Instance.ShowBanner();
	}
	
	public void SetForStartGame()
	{
		GUILobbyHandler.Instance.CheckForceButton();
	}
	
	public void SetForPrepareGame()
	{
		SoundHandler.Instance.StopMenuMusic(true);

		PlayerListHandler.Instance.Close();
		
		GUIGameHandler.Instance.SetForGame();

		TutorialHandler.Instance.Initialize();

		ChatUIHandler.Instance.Reset();
		ChatUIHandler.Instance.SetWindowState(ChatUIHandler.WindowState.Full);

		SettingsHandler.Instance.StartCheckingForFPS();
	}
	
	public void SetForGame()
	{
	}

	public void SetForSpectator()
	{
		GUIGameHandler.Instance.SetForSpectate();

		SpectatorHandler.Instance.SetEnabled(true);

		// Spectators listen through the main camera; SetForEndGame and SetForLobby hand audio back
		// to the sound handler's own listener.
		SoundHandler.Instance.SetAudioListener(Camera.main.GetComponent< AudioListener >());
	}
	
	public void SetForPrepareEndGame()
	{
		GUIGameHandler.Instance.SetForEndGame();
		ChatUIHandler.Instance.SetWindowState(ChatUIHandler.WindowState.FlashOnly);
		SettingsHandler.Instance.SetEnabled(false);
		PlayerListHandler.Instance.Close();
	}

	public void SetForEndGame()
	{
		ChatUIHandler.Instance.SetWindowState(ChatUIHandler.WindowState.Hidden);
		SpectatorHandler.Instance.SetEnabled(false);

		SoundHandler.Instance.SetAudioListener(SoundHandler.Instance.GetComponent< AudioListener >());
		SoundHandler.Instance.PlayMenuMusic(true);
	}
}
