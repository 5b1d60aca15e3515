/*
 * Drives the in-match HUD. Each fixed step it refreshes the countdown text. It switches the
 * health, mines and time panels for playing, spectating and end of match, and shows health and
 * mine counts passed in by other code. It also runs a fold button that collapses or expands three
 * menu buttons: ToggleButtons or HideButtons call AnimateButtons, which stores the start time,
 * duration and direction, and FixedUpdate then calls Animate until progress reaches 1. The fold
 * button's two end heights are captured in Initialize once both positioners have reported a
 * position.
 */
using UnityEngine;
using TMPro;

public class GUIGameHandler : MonoBehaviour
{
	public enum ButtonsState
	{
		Active,
		Deactivate
	};

	private enum ButtonsAnimationState
	{
		None,
		Collapsing,
		Expanding
	};

	/// <summary>
	/// Seconds a fold or unfold takes when started from the fold button; HideButtons passes 0
	/// instead.
	/// </summary>
	private static float BUTTON_ANIMATION_SPEED = 0.25f;

	private static GUIGameHandler m_Instance;

	[Header("GUI")]
	public GameObject m_Holder;

	[Header("Buttons")]
	public Button m_SettingsButton;
	public Button m_ChatButton;
	public Button m_StatsButton;
	public Button m_FoldButton;
	public Transform m_FoldButtonArrow;

	[Header("States")]
	public TextMeshPro m_HealthAmountTextMesh;
	public TextMeshPro m_TimeTextMesh;
	public TextMeshPro m_MinesAmountTextMesh;

	private Button[] m_ButtonCollection;

	private ButtonsState m_ButtonsState;
	private ButtonsAnimationState m_ButtonsAnimationState;
	private float m_ButtonsAnimationDuration;
	private float m_ButtonsAnimationStartTime;
	/// <summary>
	/// End heights for the fold button, filled by Initialize: expanded is its own starting
	/// position, collapsed is the settings button's position.
	/// </summary>
	private Vector3 m_FoldButtonExpandedPos;
	private Vector3 m_FoldButtonCollapsedPos;

	private bool m_Initialized;

	/// <summary>
	/// Finds the scene object on first use and caches it; if none exists the search repeats on
	/// every access and returns null.
	/// </summary>
	public static GUIGameHandler Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<GUIGameHandler>();
			}

			return m_Instance;
		}
	}

	public void Start()
	{
		// Only these three buttons are scaled by the animation; the fold button slides instead.
		m_ButtonCollection = new Button[] { m_SettingsButton, m_ChatButton, m_StatsButton };

		m_ChatButton.clickedDelegate = ChatButtonClicked;
		m_StatsButton.clickedDelegate = StatsButtonClicked;
		m_SettingsButton.clickedDelegate = SettingsButtonClicked;
		m_FoldButton.clickedDelegate = ToggleButtons;

		GUIPositioner2 settingsPositioner = m_SettingsButton.GetComponent< GUIPositioner2 >();
		GUIPositioner2 foldPositioner = m_FoldButton.GetComponent< GUIPositioner2 >();

		EnableRecordingButton(Everyplay.IsRecordingSupported() && Everyplay.IsSupported());

        // Each callback checks the other positioner, so whichever finishes second runs Initialize;
        // later position updates run it again and re-read both positions.
        settingsPositioner.positionUpdatedDelegate += delegate ()
		{
			if (foldPositioner.IsInitialized())
			{
				Initialize();
			}
		};

        foldPositioner.positionUpdatedDelegate += delegate ()
		{
			if (settingsPositioner.IsInitialized())
			{
				Initialize();
			}
		};
	}

	private void Initialize()
	{
		m_FoldButtonCollapsedPos = m_SettingsButton.transform.localPosition;
		m_FoldButtonExpandedPos = m_FoldButton.transform.localPosition;

		m_Initialized = true;
	}

	public void HideButtons()
	{
		// With zero duration, any elapsed time gives infinite progress, which clamps to 1, so the
		// buttons snap to collapsed instead of sliding.
		AnimateButtons(ButtonsAnimationState.Collapsing, 0.0f);
	}

	public void FixedUpdate()
	{
		// A start time below zero marks an unstarted timer, and the text keeps its last value.
		if (GameHandler.Instance.GetGameTimer() != null && GameHandler.Instance.GetGameTimer().GetStartTime() >= 0d)
		{
			m_TimeTextMesh.text = SystemHandeler.Instance.GetFormatedTime((int) GameHandler.Instance.GetGameTimer().GetTimeLeft(), true, false);
		}

		if (m_ButtonsAnimationState != ButtonsAnimationState.None)
		{
			Animate();
		}
	}

	private void Animate()
	{
		// Elapsed time over duration, e.g. 0.125 s into a 0.25 s animation gives 0.5; the clamped
		// value drives the pose, the raw one decides when to stop.
		float progress = (UnityEngine.Time.time - m_ButtonsAnimationStartTime) / m_ButtonsAnimationDuration;
		float progressClamped = UnityEngine.Mathf.Clamp(progress, 0f, 1f);
		
		if (m_ButtonsAnimationState == ButtonsAnimationState.Collapsing)
			progressClamped = 1f - progressClamped;

		Vector3 pos = m_FoldButton.transform.localPosition;
		// Only y moves; at 0.5 the fold button sits halfway between the two captured heights.
		pos.y = UnityEngine.Mathf.Lerp(m_FoldButtonCollapsedPos.y, m_FoldButtonExpandedPos.y, progressClamped);
		m_FoldButton.transform.localPosition = pos;

		foreach (Button button in m_ButtonCollection)
		{
			button.transform.localScale = new Vector3(progressClamped, progressClamped, progressClamped);
		}

		// The arrow turns from 0 degrees when collapsed to 180 when expanded.
		m_FoldButtonArrow.rotation = Quaternion.Euler(0f, 0f, progressClamped * 180.0f);

		if (progress >= 1f)
		{
			// Animate has already drawn the end pose on this step, so FixedUpdate can stop calling
			// it.
			m_ButtonsAnimationState = ButtonsAnimationState.None;
		}
	}

	public void SetForGame()
	{
		m_Holder.SetActive(true);

		// The team is read before the panels are trimmed; a team that is neither prop nor hunter
		// keeps all three panels.
		Team team = PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player);
		
		// Health UI
		m_HealthAmountTextMesh.transform.parent.gameObject.SetActive(true);

		// Weapon UI
		m_MinesAmountTextMesh.transform.parent.gameObject.SetActive(true);

		// Time UI
		m_TimeTextMesh.transform.parent.gameObject.SetActive(true);

		// All three panels are switched on first and then trimmed per team: props lose the mines
		// panel, hunters lose health.
		if (team == Team.prop)
		{
			m_MinesAmountTextMesh.transform.parent.gameObject.SetActive(false);
		}
		else if (team == Team.hunter)
		{
			m_HealthAmountTextMesh.transform.parent.gameObject.SetActive(false);
		}
	}
	
	public void SetForSpectate()
	{
		// Only health is hidden here; the mines and time panels keep whatever state they already
		// had.
		m_Holder.SetActive(true);
		
		// Health UI
		m_HealthAmountTextMesh.transform.parent.gameObject.SetActive(false);
	}

	public void SetForEndGame()
	{
		m_Holder.SetActive(false);
	}

	public void SetHealthAmount(int p_Amount)
	{
		m_HealthAmountTextMesh.text = p_Amount.ToString();
	}

	public void SetGrenadeAmount(int p_Amount)
	{
		m_MinesAmountTextMesh.text = p_Amount.ToString();
	}

	private void ChatButtonClicked(Button b)
	{
		ChatUIHandler.Instance.Toggle();
	}

	private void StatsButtonClicked(Button b)
	{
		PlayerListHandler.Instance.Open(PlayerListState.Game);
	}

	private void SettingsButtonClicked(Button b)
	{
		SettingsHandler.Instance.SetEnabled(!SettingsHandler.Instance.IsEnabled());
	}

	private void RecordButtonClicked(Button b)
	{
		EveryplayMenuHandler.Instance.Open();
	}

	private void ToggleButtons(Button b)
	{
		// Direction comes from the state set when the last animation started, so a click
		// mid-animation reverses it, restarting the new animation from its own start pose.
		if (m_ButtonsState == ButtonsState.Active)
		{
			AnimateButtons(ButtonsAnimationState.Collapsing, BUTTON_ANIMATION_SPEED);
		}
		else
		{
			AnimateButtons(ButtonsAnimationState.Expanding, BUTTON_ANIMATION_SPEED);
		}
	}

	private void AnimateButtons(ButtonsAnimationState p_Animation, float p_Duration)
	{
		m_ButtonsAnimationStartTime = UnityEngine.Time.time;
		m_ButtonsAnimationDuration = p_Duration;
		m_ButtonsAnimationState = p_Animation;

		// The logical state flips as soon as the animation starts, not when it ends.
		if (p_Animation == ButtonsAnimationState.Collapsing)
		{
			m_ButtonsState = ButtonsState.Deactivate;
		}
		else if(p_Animation == ButtonsAnimationState.Expanding)
		{
			m_ButtonsState = ButtonsState.Active;
		}
	}

	public void EnableRecordingButton(bool p_State)
	{
	}
}
