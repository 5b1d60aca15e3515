/*
 * On-screen virtual joystick driven by touch input; it reports a direction angle and a 0..1
 * deflection. A non-static joystick stays hidden, accepts touches that begin on its side of the
 * GUI camera's view, re-centres on the touch point, and becomes visible once the finger has moved
 * far enough. A static joystick stays visible and starts and ends drags through its Button's hover
 * and unhover delegates. Each move places the knob along the drag direction at most one unit from
 * the origin, and release returns it to a default position that follows an attached GUIPositioner.
 */
using UnityEngine;

public class Joystick : MonoBehaviour, TouchAction 
{
    #region Public Properties
    public Camera m_GUICamera;
    /// <summary>
    /// Sign of the x side that accepts touches: a touch begins a drag only when its world x times
    /// this value is positive, so 1 takes x &gt; 0 and -1 takes x &lt; 0.
    /// </summary>
    public int m_Side;
	public bool m_Static;
    public GUIPositioner GUIPositionerComp;
	#endregion

	#region Private Properties
	private SpriteRenderer m_Renderer;
	private Vector3 m_Origin;
    private Vector3 m_DefaultOrigin;
    /// <summary>
    /// Knob travel limit in world units; Start sets it to 1.
    /// </summary>
    private float m_MaxDistance;
	/// <summary>
	/// The angle and distance both hold -1 while no drag is active, and GetDistance returns -1
	/// then.
	/// </summary>
	private float m_Angle;
	private float m_Distance;
	/// <summary>
	/// The touch that began the drag; moves and ends are accepted only from a touch with the same
	/// id.
	/// </summary>
	private InputInfo m_InitialInputInfo;

    /// <summary>
    /// When false, no new drag starts, but a drag already under way continues to move.
    /// </summary>
    private bool m_Active;
    #endregion
    
	#region MonoBehaviour Functions
	private void Start()
    {
        m_Active = true;

        if(GUIPositionerComp != null)
        {
            GUIPositionerComp.positionUpdatedDelegate += UpdateDefaultPos;
        }
        
		m_Renderer = GetComponent<SpriteRenderer>();

		if(!m_Static)
		{
			m_Renderer.enabled = false;
		}
        // Every joystick listens for moves, but only non-static ones register for begin and end,
        // because static ones receive those through the Button.
        TouchHandler.Instance.SubscribeTouchMove(this);
		if(!m_Static)
		{
			TouchHandler.Instance.SubscribeTouchBegin(this);
			TouchHandler.Instance.SubscribeTouchEnd(this);
		}
		else
		{
			Button button = GetComponent<Button>();
			if(button != null)
			{
				button.hoverDelegate += DragBegin;
				button.unHoverDelegate += DragEnd;
			}
		}
        m_Origin = transform.position;
        m_DefaultOrigin = transform.position;
        m_MaxDistance = 1.0f;
		m_Angle = -1.0f;
		m_Distance = -1.0f;
		m_InitialInputInfo = null;
	}

    private void OnDestroy()
    {
        if (GUIPositionerComp != null)
        {
            // Removes the handler so the positioner stops calling into this component once it is
            // destroyed.
            GUIPositionerComp.positionUpdatedDelegate -= UpdateDefaultPos;
        }
    }
    #endregion
	
	#region Private Functions
	private void DragBegin(Button b)
	{
		DoTouchBegin(b.GetInfo());
	}
	
	private void DragEnd(Button b)
	{
		DoTouchEnd(b.GetInfo());
	}

	private Vector3 ScreenPos(InputInfo t)
	{
		// The joystick's own z is used so the converted point lies in its plane.
		return m_GUICamera.ScreenToWorldPoint(new Vector3(t.pos.x, t.pos.y, transform.position.z));
	}
	#endregion

    #region Public Functions
    public float GetAngle()
    {
        // Converts the radian angle to degrees, subtracts 90 plus the camera's rotation offset,
        // and negates the result. With no offset, an upward drag gives 0 and a rightward drag
        // gives 90. While idle, the -1 value yields about 147.3, so the angle is meaningful only
        // while GetDistance is not negative.
        return (m_Angle * Mathf.Rad2Deg - (90.0f + Camera.main.GetComponent<PlayerCamera>().GetRotationOffset())) * -1.0f;
    }

    public float GetDistance()
    {
        return m_Distance;
    }

    public void SetActive(bool p_Active)
    {
        m_Active = p_Active;
    }

    public void UpdateDefaultPos()
    {
        // Falls back to the joystick's own position when no positioner is set.
        m_DefaultOrigin = GUIPositionerComp != null ? GUIPositionerComp.transform.position : transform.position;
    }
    #endregion

    #region TouchAction Functions
    public bool OnTouchBegin(InputInfo t)
    {
        return ScreenPos(t).x * m_Side > 0.0f;
    }

    public bool OnTouchEnd(InputInfo t)
    {
        return m_InitialInputInfo != null && t.id == m_InitialInputInfo.id;
    }

    public bool OnTouchMove(InputInfo t)
    {
        return m_InitialInputInfo != null && t.id == m_InitialInputInfo.id;
    }

    public bool OnTouchDoubleTap(InputInfo t)
    {
        return false;
    }

    public void DoTouchBegin(InputInfo t)
    {
        if (!m_Active)
        {
            return;
        }
        // The drag origin becomes the touch's world point, not the resting position.
        m_Origin = ScreenPos(t);
        m_InitialInputInfo = t;
    }

    public void DoTouchEnd(InputInfo t)
    {
        // Only x and y return to the default position; z is kept.
        transform.position = new Vector3(m_DefaultOrigin.x, m_DefaultOrigin.y, transform.position.z);
        m_Angle = -1.0f;
        m_Distance = -1.0f;
        m_InitialInputInfo = null;
        if (!m_Static)
        {
            m_Renderer.enabled = false;
        }
    }

    public void DoTouchMove(InputInfo t)
    {
        Vector2 touchPos = ScreenPos(t);
        Vector2 delta = touchPos - new Vector2(m_Origin.x, m_Origin.y);
        float angle = Mathf.Atan2(delta.y, delta.x);
        float distance = Vector2.Distance(touchPos, m_Origin);

        // Visibility uses the screen-space distance from the first touch, while the deflection
        // below uses world distance. Once shown, the renderer stays on until the drag ends.
        if (Vector2.Distance(m_InitialInputInfo.pos, t.pos) > DefaultSettings.JoystickMinDistance)
        {
            m_Renderer.enabled = true;
        }
        if (distance > m_MaxDistance)
        {
            distance = m_MaxDistance;
        }
        // With a max of 1, a finger 2.5 units away is clamped to 1 and m_Distance becomes 1, while
        // a finger 0.4 units away gives 0.4.
        m_Distance = distance / m_MaxDistance;
        m_Angle = angle;
        transform.position = new Vector3(m_Origin.x + distance * Mathf.Cos(angle), m_Origin.y + distance * Mathf.Sin(angle), transform.position.z);
    }

    public void DoTouchDoubleTap(InputInfo t)
    {
    }

    public int GetPriority()
    {
        // Static joysticks report priority 2 to the touch handler, and non-static ones report 1.
        if (m_Static)
        {
            return 2;
        }
        return 1;
    }
    #endregion
}
