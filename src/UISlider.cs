/*
 * A horizontal slider. Pressing the bar button starts a drag, and DoScroll moves the bar by the
 * finger's world-space x offset from the press point. CheckHandleBounds maps the bar's position
 * inside m_SliderArea to a whole number in m_ValueRange and keeps the bar within its track.
 * SetValue clamps the value, shows it with m_TextAppendix, fires changeDelegate, and with p_Jump
 * also places the bar. Awake subscribes to TouchHandler for moves and applies m_StartValue unless
 * SetValue has already run.
 */
using TMPro;
using UnityEngine;

public class UISlider : MonoBehaviour, TouchAction
{
    public delegate void OnChange(float v);
    public OnChange changeDelegate;

    #region Public
    public Button m_SliderBarButton;
    public Renderer m_SliderArea;
    public TextMeshPro m_ValueTextMesh;

    public int m_StartValue;
    /// <summary>
    /// x is the minimum and y is the maximum.
    /// </summary>
    public Vector2 m_ValueRange;
    public string m_TextAppendix;
    #endregion

    #region Private
    private Renderer m_SliderBarRenderer;
    private float m_Value;
    private bool m_Initialized;
    private bool m_IsScrolling;

    /// <summary>
    /// Both start positions are captured on press. Each move is computed from them rather than
    /// incrementally, so small errors do not build up.
    /// </summary>
    private Vector3 m_ScrollContentStartPos;
    private Vector3 m_ScrollTouchStartPos;
    #endregion

    #region Unity
    private void Awake()
    {
        m_SliderBarRenderer = m_SliderBarButton.GetComponent<Renderer>();
        m_SliderBarButton.hoverDelegate = SliderBarButtonPressed;
        m_SliderBarButton.unHoverDelegate = SliderBarButtonRelease;
        TouchHandler.Instance.SubscribeTouchMove(this);

        if (!m_Initialized)
        {
            SetValue(m_StartValue, true);
        }
    }

    #endregion

    #region Public
    public void SetStartValue(int p_Value)
    {
        m_StartValue = p_Value;
    }

    public void SetValue(float p_Value, bool p_Jump = false)
    {
        p_Value = Mathf.Clamp(p_Value, m_ValueRange.x, m_ValueRange.y);

        m_Initialized = true;
        m_Value = p_Value;

        // Values set by dragging are always whole numbers, because CheckHandleBounds truncates
        // them before calling here.
        m_ValueTextMesh.text = p_Value.ToString() + m_TextAppendix;

        if (p_Jump)
        {
            JumpToValue(p_Value);
        }

        if (changeDelegate != null)
        {
            changeDelegate(m_Value);
        }
    }
    #endregion

    #region Private

    private void StartScroll(InputInfo p_Info)
    {
        m_IsScrolling = true;
        m_ScrollContentStartPos = m_SliderBarRenderer.transform.position;
        m_ScrollTouchStartPos = p_Info.pos;
    }

    private void EndScroll()
    {
        m_IsScrolling = false;
    }

    private void DoScroll(InputInfo p_Info)
    {
        Vector3 m_PosBuff = m_ScrollContentStartPos;
        // Both screen positions are converted with the GUI camera, and only the x difference is
        // used.
        m_PosBuff.x += GUICameraHandler.Instance.CAMERA.ScreenToWorldPoint(p_Info.pos).x - GUICameraHandler.Instance.CAMERA.ScreenToWorldPoint(m_ScrollTouchStartPos).x;

        m_SliderBarRenderer.transform.position = m_PosBuff;

        CheckHandleBounds();
    }

    private void CheckHandleBounds()
    {
        float m_CenterPos = m_SliderArea.transform.position.x;
        // The track is the area's width minus 80% of the bar's width, centred on the area. For
        // example, an area 10 wide with a bar 2 wide gives 8.4, spanning the centre plus or minus
        // 4.2.
        float m_BoundsWidth = m_SliderArea.bounds.size.x - m_SliderBarRenderer.bounds.size.x * 0.8f;

        float m_EndPos = m_CenterPos + m_BoundsWidth * 0.5f;
        float m_StartPos = m_CenterPos - m_BoundsWidth * 0.5f;

        // With the centre at 0, a bar at 2.1 gives (2.1 + 4.2) / 8.4 = 0.75, which maps to 75 for
        // a range of 0 to 100. The int cast truncates, so 75.5 becomes 75.
        float m_Perc = (m_SliderBarRenderer.transform.position.x - m_StartPos) / (m_EndPos - m_StartPos);
        float m_PercClamped = Mathf.Clamp(m_Perc, 0, 1);

        // No jump is requested here, so SetValue does not move the bar back to the rounded value.
        SetValue((int)(m_PercClamped * (m_ValueRange.y - m_ValueRange.x) + m_ValueRange.x));

        Vector3 m_PosBuff = m_SliderBarRenderer.transform.position;

        // A bar dragged past either end is snapped to that end.
        if (m_Perc < 0)
        {
            m_PosBuff.x = m_StartPos;
        }
        else if (m_Perc > 1)
        {
            m_PosBuff.x = m_EndPos;
        }

        m_SliderBarRenderer.transform.position = m_PosBuff;
    }

    /// <summary>
    /// Maps a value back to a bar position using the same track as CheckHandleBounds, split at the
    /// midpoint. With a width of 8.4, 0.75 gives the centre plus 0.25 × 2 × 4.2 = +2.1, and 0.25
    /// gives (1 − 0.5) × 4.2 × −1 = −2.1.
    /// </summary>
    private void JumpToValue(float p_Value)
    {
        float m_CenterPos = m_SliderArea.transform.position.x;
        float m_BoundsWidth = m_SliderArea.bounds.size.x - m_SliderBarRenderer.bounds.size.x * 0.8f;

        float m_Perc = (p_Value - m_ValueRange.x) / (m_ValueRange.y - m_ValueRange.x);
        Vector3 m_PosBuff = m_SliderBarRenderer.transform.position;

        if (m_Perc > 0.5f)
        {
            m_PosBuff.x = m_CenterPos + (m_Perc - 0.5f) * 2f * m_BoundsWidth * 0.5f;
        }
        else
        {
            m_PosBuff.x = m_CenterPos + (1 - m_Perc * 2f) * m_BoundsWidth * 0.5f * -1;
        }

        m_SliderBarRenderer.transform.position = m_PosBuff;
    }
    #endregion

    #region Events
    /// <summary>
    /// The button's hover starts the drag and its un-hover ends it.
    /// </summary>
    private void SliderBarButtonPressed(Button b)
    {
        StartScroll(b.GetInfo());
    }

    private void SliderBarButtonRelease(Button b)
    {
        EndScroll();
    }

    public bool OnTouchBegin(InputInfo t)
    {
        return false;
    }

    public bool OnTouchEnd(InputInfo t)
    {
        return false;
    }

    /// <summary>
    /// Claims touch moves only while a drag is in progress; begin, end and double tap are never
    /// claimed.
    /// </summary>
    public bool OnTouchMove(InputInfo t)
    {
        return m_IsScrolling;
    }

    public bool OnTouchDoubleTap(InputInfo t)
    {
        return false;
    }

    public void DoTouchBegin(InputInfo t)
    {
    }

    public void DoTouchEnd(InputInfo t)
    {
    }

    public void DoTouchMove(InputInfo t)
    {
        DoScroll(t);
    }

    public void DoTouchDoubleTap(InputInfo t)
    {
    }
    #endregion
}
