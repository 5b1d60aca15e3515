/*
 * Binds the settings panel's controls to Preferences and applies each change right away: music
 * volume, shadows on m_Light, and particle quality. Quitting goes through a confirmation alert
 * before disconnecting. A one-time FPS probe averages FPS samples taken at fixed intervals for a
 * set duration and turns shadows on or off from that average. Its two timers advance only through
 * Update.
 */
using UnityEngine;

public class SettingsHandler : MonoBehaviour {

	private static SettingsHandler m_Instance;
	public static SettingsHandler Instance {
		get {
			if (m_Instance == null)
				m_Instance = FindObjectOfType<SettingsHandler> ();
			return m_Instance;
		}
	}

	public Transform m_SettingsHolder;
	public Button m_CloseButton;
	public UISlider m_MusicSlider;
	public UISlider m_SFXSlider;
	public UICheckBox m_ShadowsCheckBox;
	public UISlider m_FXSlider;
	public Button m_QuitGameButton;

	public Light m_Light;

	private Timer m_CheckFPSDurationTimer;
	private Timer m_CheckFPSIntervalTimer;
	private int m_FPSMeasured;
	private int m_TotalFPS;

	private void Start () {
		m_CloseButton.clickedDelegate 			= CloseButtonClicked;
		// The quit button, shadow checkbox and FX slider may be absent, so each is guarded.
		if (m_QuitGameButton != null) m_QuitGameButton.clickedDelegate	= QuitGameButtonClicked;
		m_MusicSlider.SetStartValue ((int)(Preferences.Instance.MusicVolume*100f));
		m_SFXSlider.SetStartValue ((int)(Preferences.Instance.SFXVolume*100f));
		if (m_ShadowsCheckBox != null) m_ShadowsCheckBox.SetStartValue (Preferences.Instance.Shadows);
		// The FX slider shows Particles times 10, so a preference of 0.5 shows as 5.
		if (m_FXSlider) m_FXSlider.SetStartValue ((int)((Preferences.Instance.Particles) * 10));

		m_MusicSlider.changeDelegate 			+= OnMusicValueChange;
		m_SFXSlider.changeDelegate 				+= OnSFXValueChange;
		if (m_ShadowsCheckBox != null) m_ShadowsCheckBox.changeDelegate	+= OnShadowsValueChange;
		if (m_FXSlider) m_FXSlider.changeDelegate 				+= OnFXValueChange;
	}

	public void Update () {
		if (m_CheckFPSDurationTimer != null) m_CheckFPSDurationTimer.Update ();
		if (m_CheckFPSIntervalTimer != null) m_CheckFPSIntervalTimer.Update ();
	}

	public void SetEnabled (bool p_Show) {
		m_SettingsHolder.gameObject.SetActive (p_Show);
	}

	public bool IsEnabled () {
		return m_SettingsHolder.gameObject.activeSelf;
	}

	private void CloseButtonClicked (Button b) {
		SetEnabled (false);
	}

	private void QuitGameButtonClicked (Button b) {
		QuitGame ();
	}

	public void QuitGame () {
		// Grey closes the alert; green disconnects.
		AlertHandler.Instance.Open ("Exit game?", "OK", "Cancel", 1f);
		AlertHandler.Instance.m_GreyButton.clickedDelegate 	= AlertHandler.Instance.ButtonClose;
		AlertHandler.Instance.m_GreenButton.clickedDelegate 	= DoQuitGame;
	}

	private void DoQuitGame (Button b) {
		Connector.Instance.Disconnect (null);	
	}

	private void OnMusicValueChange (float p_Value) {
		// Volume sliders run 0 to 100, and the preferences store 0 to 1.
		Preferences.Instance.MusicVolume = p_Value/100f;
		SoundHandler.Instance.SetMusicVolume (Preferences.Instance.MusicVolume);
	}

	private void OnSFXValueChange (float p_Value) {
		Preferences.Instance.SFXVolume = p_Value/100f;
	}

	private void OnShadowsValueChange (bool p_Value) {
		Preferences.Instance.Shadows = p_Value;
		EnableShadows (p_Value);
	}

	private void OnFXValueChange (float p_Value) {
		// Example: slider value 5 stores 0.5 and sets particle quality 50, the same value
		// ParticleHandler computes at Start from 0.5.
		Preferences.Instance.Particles = p_Value/10f;
		if (ParticleHandler.Instance != null)
			ParticleHandler.Instance.SetQuality (p_Value*10f);
	}

	/// <summary>
	/// Without a light nothing changes; on means soft shadows.
	/// </summary>
	private void EnableShadows (bool p_State) {
		if (m_Light != null) {
			if (!p_State)
				m_Light.shadows = LightShadows.None;
			else
				m_Light.shadows = LightShadows.Soft;
		}
	}

	/// <summary>
	/// Runs at most once per stored preference. The duration timer is named after StopCheckForFPS,
	/// which ends the probe, and the first sample is taken at once.
	/// </summary>
	public void StartCheckingForFPS () {
		if (Preferences.Instance.CheckedFPS) return;
		m_FPSMeasured = 0;
		m_TotalFPS = 0;
		m_CheckFPSDurationTimer = new Timer ();
		m_CheckFPSDurationTimer.Initialize (PhotonNetwork.time, DefaultSettings.GameCheckFPSSettingsDuration, gameObject, "StopCheckForFPS", false);
		CheckForFPS ();
	}

	public void CheckForFPS () {
		if (FPSHandler.Instance == null) { StopCheckForFPS (true); return; } //If no FPS received abort
		// Each sample arms a new interval timer named after this method, so sampling repeats until
		// StopCheckForFPS clears the timers.
		m_CheckFPSIntervalTimer = new Timer ();
		m_CheckFPSIntervalTimer.Initialize (PhotonNetwork.time, DefaultSettings.GameCheckFPSSettingsInterval, gameObject, "CheckForFPS", false);
		m_FPSMeasured++;
		// Integer division: samples of 40 and 25 give 65/2 = 32.
		m_TotalFPS += FPSHandler.Instance.GetFPS ();
		// Shadows stay on while the average FPS is above the minimum, and go off when it falls to it or below.
		EnableShadows ((m_TotalFPS / m_FPSMeasured) > DefaultSettings.GameCheckFPSSettingsMinimum);
	}

	/// <summary>
	/// The overload without a parameter ends a probe that ran its full duration.
	/// </summary>
	public void StopCheckForFPS () {
		StopCheckForFPS (false);
	}

	/// <summary>
	/// An interrupted probe leaves CheckedFPS unset, so StartCheckingForFPS can run again later.
	/// </summary>
	public void StopCheckForFPS (bool p_Interrupted) {
		m_CheckFPSDurationTimer = null;
		m_CheckFPSIntervalTimer = null;
		if (!p_Interrupted) Preferences.Instance.CheckedFPS = true;
	}
}
