/*
 * Drives a draggable recording overlay. Button presses go to EveryplayHandler according to the
 * stored State, and SetState, called from outside, swaps the button sprites, their visibility and
 * the status indicator. Start wires the button delegates and subscribes to touch moves. Hovering
 * the holder starts a drag that saves the start positions, and each touch move then places the
 * holder and clamps it inside the parent overlay. In Recording, Update blinks the indicator using
 * a timestamp that CheckIndicator resets on every state change.
 */
using UnityEngine;

public class EveryplayOverlayHandler : MonoBehaviour, TouchAction
{

	#region OVERLAY_STATE
	public enum State
	{
		Idle = 0,
		Loading,
		Recording,
		Paused
	}
	#endregion

	#region PRIVATE_VARIABLES
	/// <summary>
	/// Cached by Instance, so FindObjectOfType runs again only while this is still null.
	/// </summary>
	private static EveryplayOverlayHandler m_Instance = null;
	private const float INDICATOR_ANIMATION_DELAY = 1.0f;
	#endregion

	#region PUBLIC_VARIABLES
	public Button m_Holder = null;
	public SpriteRenderer m_ParentOverlay = null;

	public Button m_FirstButton = null;
	public Button m_SecondButton = null;
	public Button m_CloseButton = null;

	public SpriteRenderer m_IndicatiorIcon;
	public Sprite m_IndicatorLoading;
	public Sprite m_IndicatorRecording;
	public Sprite m_IndicatorPaused;

	public Sprite m_RecSprite;
	public Sprite m_PauseSprite;
	public TMPro.TextMeshPro m_SecondButtonText;
	public SpriteRenderer m_SecondButtonStopIcon;

	private State m_State;
	private bool m_IsDraging;

	private Vector3 m_DragStartPos;
	private Vector3 m_DragStartTouchPos;

	public static EveryplayOverlayHandler Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<EveryplayOverlayHandler>();
			}
			return m_Instance;
		}
	}
	#endregion

	#region UNITY_CALLBACKS

	// Use this for initialization
	void Start ()
	{
		// A negative value means no blink is running, so Update leaves the indicator alone until
		// CheckIndicator stores a time.
		m_IndicatorAnimationTimer = -1.0f;
		m_FirstButton.clickedDelegate = FirstButtonPressed;
		m_SecondButton.clickedDelegate = SecondButtonPressed;
		m_CloseButton.clickedDelegate = delegate	(Button b)	{
			EveryplayMenuHandler.Instance.ToggleControls ();
		};

		m_Holder.hoverDelegate += StartDrag;
		m_Holder.unHoverDelegate += StopDrag;

		// The same subscription is repeated in OnLevelWasLoaded after a scene load.
		TouchHandler.Instance.SubscribeTouchMove (this);

		// Idle sets the record sprite and shows the second button only when CanShare returns true.
		SetState (State.Idle);
	}

	/// <summary>
	/// Time.time of the last blink toggle, or -1 when the indicator is not blinking.
	/// </summary>
	private float m_IndicatorAnimationTimer;
	// Update is called once per frame
	void Update ()
	{
		if (m_IndicatorAnimationTimer > 0.0f)
		{
			if (m_State == State.Recording)
			{
				// With the 1.0 delay, a toggle at time 5.0 means the next one happens on the first
				// frame after 6.0, so the icon shows for about a second and hides for about a
				// second.
				if (Time.time - m_IndicatorAnimationTimer > INDICATOR_ANIMATION_DELAY)
				{
					m_IndicatiorIcon.enabled = !m_IndicatiorIcon.enabled;
					m_IndicatorAnimationTimer = Time.time;
				}
			}
		}
	}

	void OnLevelWasLoaded ()
	{
		if (TouchHandler.Instance != null)
		{
			TouchHandler.Instance.SubscribeTouchMove (this);
		}
	}
	#endregion

	#region PUBLIC_METHODS
	public void Open()
	{
		m_Holder.gameObject.SetActive (true);
	}

	public void Close()
	{
		m_Holder.gameObject.SetActive (false);
	}
	#endregion

	#region PRIVATE_METHODS
	private void FirstButtonPressed (Button b)
	{
		// Paused resumes through StartRecording, so one button both records and pauses; m_State
		// changes only when SetState is called.
		if (m_State == State.Idle || m_State == State.Paused)
		{
			EveryplayHandler.Instance.StartRecording ();
		}
		else if (m_State == State.Recording)
		{
			EveryplayHandler.Instance.PauseRecording ();
		}
	}

	private void SecondButtonPressed (Button b)
	{
		// Idle shares and the other handled states stop; in Loading the button is hidden by
		// SetButtonsEnabled.
		if (m_State == State.Idle)
		{
			EveryplayHandler.Instance.ShareVideo ();
		}
		else if (m_State == State.Recording || m_State == State.Paused)
		{
			EveryplayHandler.Instance.StopRecording ();
		}
	}

	public void SetState(State p_State)
	{
		// Loading hides both buttons and keeps the previous sprites, since none of the branches
		// below matches it.
		SetButtonsEnabled (p_State != State.Loading);
		if (p_State == State.Idle)
		{
			SetButtonsIdle ();
		}
		else if (p_State == State.Recording)
		{
			SetButtonsRecording ();
		}
		else if (p_State == State.Paused)
		{
			SetButtonsPaused ();
		}

		// Stored before CheckIndicator because that method reads m_State rather than the argument.
		m_State = p_State;
		CheckIndicator ();
	}

	private void SetButtonsEnabled(bool p_State)
	{
		m_FirstButton.SetActive (p_State);
		m_SecondButton.SetActive (p_State);
	}

	private void SetButtonsIdle()
	{
		m_FirstButton.SetSprite(m_RecSprite, null);
		m_SecondButtonText.gameObject.SetActive (true);
		m_SecondButtonStopIcon.gameObject.SetActive (false);
		// Overrides the enabled state that SetState set just before.
		m_SecondButton.SetActive (EveryplayHandler.Instance.CanShare ());
	}

	private void SetButtonsRecording()
	{
		m_FirstButton.SetSprite(m_PauseSprite, null);
		m_SecondButtonText.gameObject.SetActive (false);
		m_SecondButtonStopIcon.gameObject.SetActive (true);
		m_SecondButton.SetActive (true);
	}

	private void SetButtonsPaused()
	{
		m_FirstButton.SetSprite(m_RecSprite, null);
		m_SecondButtonText.gameObject.SetActive (false);
		m_SecondButtonStopIcon.gameObject.SetActive (true);
		m_SecondButton.SetActive (true);
	}

	private void CheckIndicator()
	{
		m_IndicatorAnimationTimer = -1.0f;
		// Shown for Loading, Paused and Recording.
		m_IndicatiorIcon.enabled = m_State != State.Idle;
		if (m_State == State.Loading)
		{
			m_IndicatiorIcon.sprite = m_IndicatorLoading;
			m_IndicatiorIcon.GetComponent<Rotator> ().StartRotate ();
		}
		else if (m_State == State.Paused)
		{
			m_IndicatiorIcon.sprite = m_IndicatorPaused;
			m_IndicatiorIcon.GetComponent<Rotator> ().StopRotate (true);
		}
		else if (m_State == State.Recording)
		{
			m_IndicatiorIcon.sprite = m_IndicatorRecording;
			m_IndicatiorIcon.GetComponent<Rotator> ().StopRotate (true);
			// Starts the blink clock that Update compares against.
			m_IndicatorAnimationTimer = Time.time;
		}
	}

	private void StartDrag(Button b)
	{
		m_IsDraging = true;
		// The start positions are kept so that DoDrag adds the total touch offset to a fixed
		// origin instead of summing per-move deltas.
		m_DragStartPos = m_Holder.transform.position;
		m_DragStartTouchPos = b.GetInfo().pos;
	}

	private void StopDrag(Button b)
	{
		m_IsDraging = false;
	}

	private void DoDrag(InputInfo t)
	{
		Vector3 l_TargetPos = m_DragStartPos;
		// Both points are converted with the GUI camera, so the offset is in world units; a touch
		// moving from world x 1 to 3 places the holder 2 to the right of its start.
		l_TargetPos += GUICameraHandler.Instance.CAMERA.ScreenToWorldPoint (t.pos) - GUICameraHandler.Instance.CAMERA.ScreenToWorldPoint (m_DragStartTouchPos);
		// Restores the original depth, because the converted points may change z.
		l_TargetPos.z = m_DragStartPos.z;
		m_Holder.transform.position = l_TargetPos;
		ClampWindow ();
	}

	private void ClampWindow()
	{
		// The holder collider's extents shrink the parent bounds so the whole collider stays
		// inside, and subtracting its offset turns limits on the collider centre into limits on
		// the transform position.
		Vector3 l_Min = m_ParentOverlay.bounds.min + m_Holder.GetComponent<BoxCollider2D>().bounds.extents - (Vector3)m_Holder.GetComponent<BoxCollider2D>().offset;
		Vector3 l_Max = m_ParentOverlay.bounds.max - m_Holder.GetComponent<BoxCollider2D>().bounds.extents - (Vector3)m_Holder.GetComponent<BoxCollider2D>().offset;

		Vector3 l_Pos = m_Holder.transform.position;
		l_Pos.x = Mathf.Clamp (l_Pos.x, l_Min.x, l_Max.x);
		l_Pos.y = Mathf.Clamp (l_Pos.y, l_Min.y, l_Max.y);
		m_Holder.transform.position = l_Pos;
	}
	#endregion

	#region TOUCH_ACTION
	public bool OnTouchBegin (InputInfo t)
	{
		return false;
	}

	public bool OnTouchEnd (InputInfo t)
	{
		return false;
	}

	public bool OnTouchMove (InputInfo t)
	{
		// True only between the holder's hover and unhover callbacks.
		return m_IsDraging;
	}

	public bool OnTouchDoubleTap (InputInfo t)
	{
		return false;
	}

	public void DoTouchBegin (InputInfo t)
	{
	}

	public void DoTouchEnd (InputInfo t)
	{
	}

	public void DoTouchMove (InputInfo t)
	{
		DoDrag (t);
	}

	public void DoTouchDoubleTap (InputInfo t)
	{
	}
	#endregion
}
