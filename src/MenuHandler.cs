/*
 * Wires the main menu. The start and custom-game buttons need a Photon connection: they save the
 * typed name and open their panel, or else show an alert. Settings and feedback open directly, and
 * the device back button asks to exit. Start loads the saved name, starts menu music, hides the
 * banner ad and checks Everyplay support.
 */
using UnityEngine;

public class MenuHandler : MonoBehaviour
{
	private static MenuHandler m_Instance;

	public Button m_StartButton;
	public Button m_CustomGameButton;
    public Button m_SettingsButton;
    public Button m_FeedbackButton;
	
	public TextInputField m_NameInput;
	public TextInputFieldPC m_NameInputPC;

	public static MenuHandler Instance 
	{
		get 
		{
			if ( m_Instance == null ) 
			{
				m_Instance = FindObjectOfType< MenuHandler >();
			}
			return m_Instance;
		}
	}

	private void Awake()
	{
		m_StartButton.clickedDelegate += StartGameButtonClicked;
		// Assigned rather than added, so this replaces any handler already on the button.
		m_CustomGameButton.clickedDelegate = CustomGameButtonClicked;
		m_SettingsButton.clickedDelegate += SettingsButtonClicked;
        m_FeedbackButton.clickedDelegate += FeedbackButtonClicked;

        TouchHandler.Instance.backButtonDelegate = BackButtonPressed;
	}

	private void Start () 
	{
		SystemHandeler.Instance.GetCountryCode();

		m_NameInput.SetText( Preferences.Instance.DisplayName );

		SoundHandler.Instance.SetAudioListenerSelf();
		SoundHandler.Instance.PlayMenuMusic(true);

		AdHandler.Instance.HideBanner();

		CheckEveryplay();
	}

	private void CheckEveryplay()
	{
		// Checks support only after the Everyplay handler reports it is ready.
		if(EveryplayHandler.Instance.ReadyForRecordingRecieved())
		{
			EnableRecordingButton(Everyplay.IsRecordingSupported() && Everyplay.IsSupported());
		}
	}

	private void StartGameButtonClicked(Button b)
	{
		if(PhotonNetwork.connected)
		{
			// The typed name is saved on each connected press, before the level picker opens.
			Preferences.Instance.SaveName( m_NameInput.GetText() );
			LevelSelectHandler.Instance.Open();
		}
		else
		{
			AlertHandler.Instance.Open("Check Internet Connection before entering a game", "OK");
			AlertHandler.Instance.m_GreenButton.clickedDelegate = AlertHandler.Instance.ButtonClose;
		}
	}

	private void CustomGameButtonClicked(Button b)
	{
		if(PhotonNetwork.connected)
		{
			Preferences.Instance.SaveName( m_NameInput.GetText() );
            CustomGameHandler.Instance.Open();
		}
		else
		{
			AlertHandler.Instance.Open("Check Internet Connection before entering a game", "OK");
			AlertHandler.Instance.m_GreenButton.clickedDelegate = AlertHandler.Instance.ButtonClose;
		}
	}

    private void SettingsButtonClicked(Button b)
    {
        SettingsHandler.Instance.SetEnabled(true);
    }

    private void BackButtonPressed()
    {
        AlertHandler.Instance.Open("Exit Game?", "OK", "Cancel");
        AlertHandler.Instance.m_GreenButton.clickedDelegate = ExitGame;
        // Added after ExitGame, so the delegate calls ExitGame first and then closes the alert.
        AlertHandler.Instance.m_GreenButton.clickedDelegate += AlertHandler.Instance.ButtonClose;
        AlertHandler.Instance.m_GreyButton.clickedDelegate = AlertHandler.Instance.ButtonClose;
    }

    private void FeedbackButtonClicked(Button b)
    {
        SystemHandeler.Instance.OpenFeedback();
    }

    private void ExitGame(Button b)
    {
        Application.Quit();
    }

    public void EnableRecordingButton(bool p_State)
    {
        
    }
}
