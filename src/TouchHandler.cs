/*
 * Turns touches on iPhone and Android, or left-mouse input on every other platform, into begin,
 * end, move and double-tap events, plus an Escape key callback. A begin goes first to any Button
 * components under the point, and subscribers hear it only when nothing at all is hit. An end
 * releases every hovered button and then notifies subscribers. Each event reaches subscribers in
 * two passes: all of them are asked through OnTouchX whether they want it, then DoTouchX runs for
 * those that said yes. Timestamps come from PhotonNetwork.time, which also drives the double-tap
 * window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/*
    TouchHandler: Handles all touch input
*/
public class TouchHandler : MonoBehaviour
{
    private static TouchHandler m_Instance;
    /// <summary>
    /// Layers to skip; the raycasts use the complement of this mask.
    /// </summary>
    public LayerMask m_IgnoreLayers;
    public OnBackButton backButtonDelegate;

    
    //TOUCH
    //==========================================
    private List<TouchAction> m_TouchBeginSubscribers;
    /// <summary>
    /// Subscriber lists start null and are created by the first Subscribe call of their kind.
    /// </summary>
    private List<TouchAction> m_TouchEndSubscribers;
    private List<TouchAction> m_TouchMoveSubscribers;
    private List<TouchAction> m_TouchDoubleTapSubscribers;
    //DOUBLE TOUCH
    private InputInfo m_LastTouch;
    //HOVER
    private List<Button> m_TouchedButtons;
    //==========================================

    //SINGLETON
	public static TouchHandler Instance
	{
		// Finds the component in the scene on first access and caches it; null when the scene has
		// none.
		get
		{
			if (m_Instance == null)
				m_Instance = FindObjectOfType<TouchHandler>();
			return m_Instance;
		}
	}

    //==========================================

    private InputInfo CreateInputInfo(int p_ID, Vector2 p_Pos)
    {
        // time is PhotonNetwork.time narrowed to float; the double-tap test compares against the
        // same clock.
        InputInfo info = new InputInfo(); 
        info.id = p_ID;
        info.pos = p_Pos;
        info.time = (float)PhotonNetwork.time;
        return info;
    }



    private void Start()
    {
        m_LastTouch = null;

        // Buttons hovered by the current press, all released together on the next TouchEnd.
        m_TouchedButtons = new List<Button>();
    }

	private void Update()
	{
        //DO MULTI MOUSE INPUT
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			// Each touch is handled on its own, but all touches share m_LastTouch, so two
			// different fingers lifted within 0.25 s also count as a double tap.
			for (int i = 0; i < Input.touches.Length; i++)
			{
				// Began, Ended or Canceled, and Moved are separate phases, so a touch fires at
				// most one of these per frame; Stationary fires none.
				if (Input.touches[i].phase == TouchPhase.Began) //TOUCH DOWN
                {
                    InputInfo info = CreateInputInfo(Input.touches[i].fingerId, Input.touches[i].position);
                    TouchBegin(info);
                }

                if (Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled) //TOUCH UP
                {
                    InputInfo info = CreateInputInfo(Input.touches[i].fingerId, Input.touches[i].position);
                    TouchEnd(info);

                    //DOUBLE TAP
                    if (m_LastTouch != null && PhotonNetwork.time - m_LastTouch.time < 0.25)
                    {
                        // Clearing the last touch makes a third quick release start a new pair
                        // instead of firing again.
                        m_LastTouch = null;
                        TouchDoubleTap(info);
                    }
                    else
                    {
                        // Otherwise this release becomes the first half of a possible double tap,
                        // measured from release to release.
                        m_LastTouch = info;     
                    }
                }

                if (Input.touches[i].phase == TouchPhase.Moved) //TOUCH MOVE
                {
                    InputInfo info = CreateInputInfo(Input.touches[i].fingerId, Input.touches[i].position);
                    TouchMove(info);
                }
			}
		}
        //DO SINGLE MOUSE INPUT
		else
		{
            // The mouse always reports id 1 and the current cursor position.
            InputInfo info = CreateInputInfo(1, Input.mousePosition);

			if (Input.GetMouseButtonDown(0)) //TOUCH DOWN
            {
                TouchBegin(info);
            }

			if (Input.GetMouseButtonUp(0)) //TOUCH UP
            {
                TouchEnd(info);

                //DOUBLE TAP
                if (m_LastTouch != null && PhotonNetwork.time - m_LastTouch.time < 0.25)
                {
                    m_LastTouch = null;
                    TouchDoubleTap(info);
                }
                else
                {
                    m_LastTouch = info;     
                }
            }
            
            // Runs every frame, whether or not the button is held or the cursor moved; on touch
            // devices a move fires only in the Moved phase.
            TouchMove(info); //TOUCH MOVE
		}

        //BACK BUTTON
        if (Input.GetKeyDown(KeyCode.Escape) && backButtonDelegate != null)
        {
            // GetKeyDown is true only on the frame the key goes down, so holding Escape runs the
            // delegate once.
            backButtonDelegate();
        }
	}
    
    //==========================================

    //SUBSCRIBE TOUCH BEGIN
    public void SubscribeTouchBegin(TouchAction p_Action)
    {
        if (m_TouchBeginSubscribers == null)
            m_TouchBeginSubscribers = new List<TouchAction>();

        // No duplicate check: adding the same action twice calls it twice, and one Unsubscribe
        // removes only one copy.
        m_TouchBeginSubscribers.Add(p_Action);
    }

    //UNSUBSCRIBE TOUCH BEGIN
    public void UnsubscribeTouchBegin(TouchAction p_Action)
    {
        if (m_TouchBeginSubscribers != null && m_TouchBeginSubscribers.Contains(p_Action))
            m_TouchBeginSubscribers.Remove(p_Action);
    }

    //SUBSCRIBE TOUCH END
    public void SubscribeTouchEnd(TouchAction p_Action)
    {
        if (m_TouchEndSubscribers == null)
            m_TouchEndSubscribers = new List<TouchAction>();

        m_TouchEndSubscribers.Add(p_Action);
    }

    //UNSUBSCRIBE TOUCH END
    public void UnsubscribeTouchEnd(TouchAction p_Action)
    {
        if (m_TouchEndSubscribers != null && m_TouchEndSubscribers.Contains(p_Action))
            m_TouchEndSubscribers.Remove(p_Action);
    }

    //SUBSCRIBE TOUCH MOVE
    public void SubscribeTouchMove(TouchAction p_Action)
    {
        if (m_TouchMoveSubscribers == null)
            m_TouchMoveSubscribers = new List<TouchAction>();

        m_TouchMoveSubscribers.Add(p_Action);
    }

    //UNSUBSCRIBE TOUCH MOVE
    public void UnsubscribeTouchMove(TouchAction p_Action)
    {
        if (m_TouchMoveSubscribers != null && m_TouchMoveSubscribers.Contains(p_Action))
            m_TouchMoveSubscribers.Remove(p_Action);
    }

    //SUBSCRIBE TOUCH DOUBLE TAP
    public void SubscribeTouchDoubleTap(TouchAction p_Action)
    {
        if (m_TouchDoubleTapSubscribers == null)
            m_TouchDoubleTapSubscribers = new List<TouchAction>();

        m_TouchDoubleTapSubscribers.Add(p_Action);
    }

    //UNSUBSCRIBE TOUCH DOUBLE TAP
    public void UnsubscribeTouchDoubleTap(TouchAction p_Action)
    {
        if (m_TouchDoubleTapSubscribers != null && m_TouchDoubleTapSubscribers.Contains(p_Action))
            m_TouchDoubleTapSubscribers.Remove(p_Action);
    }

    //==========================================

    private void TouchBegin(InputInfo t)
    {
        // A zero-length ray returns the colliders at the touched world point that are outside the
        // ignored layers.
        RaycastHit2D[] buttons = Physics2D.RaycastAll(GUICameraHandler.Instance.CAMERA.ScreenToWorldPoint(t.pos), Vector2.zero, 100f, ~m_IgnoreLayers);

        foreach (RaycastHit2D hit in buttons)
        {
            Button button = (hit.transform != null) ? hit.transform.GetComponent<Button>() : null;
            if (button != null)
            {
                button.Hover(t);
                m_TouchedButtons.Add(button);
            }

            // Stops at the first hit that is not a Button, or at a Button that is not
            // ray-transparent, so only transparent buttons let the touch reach buttons behind
            // them.
            if (button == null || !button.IsRayTransparent())
                break;
        }
        
        // .. and if the control didn't grab the input, we get this method called on us
        if (m_TouchBeginSubscribers != null && m_TouchBeginSubscribers.Count > 0 && buttons.Length <= 0)
        {
            //CHECK WHO IS LISTENING
            List<TouchAction> listeners = new List<TouchAction>();
            // This runs only when the raycast hit nothing, so any collider outside the ignored
            // layers, Button or not, keeps the begin from subscribers.
            foreach (TouchAction subscriber in m_TouchBeginSubscribers)
            {
                if (subscriber.OnTouchBegin(t))
                {
                    listeners.Add(subscriber);
                }
            }

            //CALL TOUCH FOR LISTENERS
            foreach (TouchAction listener in listeners)
            {
                // The Do calls run over the separate listeners list, so a handler may subscribe or
                // unsubscribe without breaking the enumeration; every subscriber is asked before
                // any of them acts.
                listener.DoTouchBegin(t);
            }
        }
    }
    
    private void TouchEnd(InputInfo t)
    {
        // The flag passed to UnHover is true when the release lies more than 10 screen units from
        // the position the button's GetInfo reports, and false when it reports none.
        foreach (Button button in m_TouchedButtons)
            button.UnHover(button.GetInfo() != null && Vector2.Distance(t.pos, button.GetInfo().pos) > 10);

        m_TouchedButtons.Clear();

        //CAN WE FIND ANY SUCESPTIBLE LISTENERS?
        if (m_TouchEndSubscribers != null && m_TouchEndSubscribers.Count > 0)
        {
            //CHECK WHO IS LISTENING
            List<TouchAction> listeners = new List<TouchAction>();
            // End subscribers are notified whether or not a button was under the release.
            foreach (TouchAction subscriber in m_TouchEndSubscribers)
            {
                if (subscriber.OnTouchEnd(t))
                {
                    listeners.Add(subscriber);
                }
            }

            //CALL TOUCH FOR LISTENERS
            foreach (TouchAction listener in listeners)
            {
                listener.DoTouchEnd(t);
            }
        }
    }

    //INFO: CALLED WHEN MOUSE SWIPES
    private void TouchMove(InputInfo t)
    {
        //CAN WE FIND ANY SUCESPTIBLE LISTENERS?
        if (m_TouchMoveSubscribers != null && m_TouchMoveSubscribers.Count > 0)
        {
            //CHECK WHO IS LISTENING
            List<TouchAction> listeners = new List<TouchAction>();
            foreach (TouchAction subscriber in m_TouchMoveSubscribers)
            {
                if (subscriber.OnTouchMove(t))
                {
                    listeners.Add(subscriber);
                }
            }

            //CALL TOUCH FOR LISTENERS
            foreach (TouchAction listener in listeners)
            {
                listener.DoTouchMove(t);
            }
        }
    }

    private void TouchDoubleTap(InputInfo t)
    {
        // Unlike begin, only the first hit is checked, and any hit at the point blocks double-tap
        // subscribers.
        RaycastHit2D hit = Physics2D.Raycast(GUICameraHandler.Instance.CAMERA.ScreenToWorldPoint(t.pos), Vector2.zero, 100f, ~m_IgnoreLayers);

        //CAN WE FIND ANY SUCESPTIBLE LISTENERS?
        if (m_TouchDoubleTapSubscribers != null && m_TouchDoubleTapSubscribers.Count > 0 && hit.transform == null)
        {
            //CHECK WHO IS LISTENING
            List<TouchAction> listeners = new List<TouchAction>();
            foreach (TouchAction subscriber in m_TouchDoubleTapSubscribers)
            {
                if (subscriber.OnTouchDoubleTap(t))
                {
                    listeners.Add(subscriber);
                }
            }

            //CALL TOUCH FOR LISTENERS
            foreach (TouchAction listener in listeners)
            {
                listener.DoTouchDoubleTap(t);
            }
        }
    }
    
    
    ///////////////////////////////////////////////////////////

    public LayerMask GetIgnoreLayers()
    {
        // Returns the mask as set, not the complement the raycasts use.
        return m_IgnoreLayers;
    }

    //DELEGATES--------------------------
    #region DELEGATES

    public delegate void OnBackButton();

    #endregion
}
