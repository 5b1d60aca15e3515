/*
 * Counts down a duration from a caller-supplied start time, measured against Time.time or, by
 * default, PhotonNetwork.time. It is not a component, so its owner must call Update regularly for
 * expiry to be noticed. On expiry it sends a message to a GameObject, invokes a delegate, or both.
 * The constructor leaves it idle until Initialize starts it.
 */
using UnityEngine;

public class Timer
{
    public delegate void TimerExpired();

    private double m_Start;
    private double m_Duration;
    private GameObject m_CallbackObject;
    private string m_CallbackMethod;
    private bool m_LocalTime;

    private TimerExpired m_TimerExpiredDelegate;

    public Timer()
    {
        m_Start = -1;
    }

    public void Update()
    {
        // A negative start means idle; it is set to -1 before callbacks so firing happens only once
        // and a callback can restart the timer.
        if (m_Start >= 0 && GetTimeLeft() <= 0)
        {
            m_Start = -1;

			if (m_CallbackObject != null && m_CallbackMethod != null)
			{
				m_CallbackObject.SendMessage(m_CallbackMethod, SendMessageOptions.DontRequireReceiver);
			}

            if (m_TimerExpiredDelegate != null)
            {
                m_TimerExpiredDelegate();
            }
        }
    }

    /// <summary>
    /// Each public overload sets only its own callback and leaves the other in place, so reusing a
    /// timer with both overloads makes both fire.
    /// </summary>
    public void Initialize(double p_Start, double p_Duration, GameObject p_CallbackObject, string p_CallbackMethod, bool p_LocalTime = false)
    {
        Initialize(p_Start, p_Duration, p_LocalTime);
        m_CallbackObject = p_CallbackObject;
        m_CallbackMethod = p_CallbackMethod;
    }

    public void Initialize(double p_Start, double p_Duration, TimerExpired p_Callback, bool p_LocalTime = false)
    {
        Initialize(p_Start, p_Duration, p_LocalTime);
        m_TimerExpiredDelegate = p_Callback;
    }

    private void Initialize(double p_Start, double p_Duration, bool p_LocalTime = false)
    {
        m_Start = p_Start;
        m_Duration = p_Duration;
        m_LocalTime = p_LocalTime;
    }

    public double GetStartTime()
    {
        return m_Start;
    }

    /// <summary>
    /// Goes negative after expiry: a start of 100, a duration of 30 and a clock of 135 give -5,
    /// which GetTimeLeftClamp reports as 0.
    /// </summary>
    public double GetTimeLeft()
    {
        return (m_Duration - ((m_LocalTime == true ? Time.time : (PhotonNetwork.time)) - m_Start));
    }

    public double GetTimeLeftClamp()
    {
        double value = (m_Duration - ((m_LocalTime == true ? Time.time : (PhotonNetwork.time)) - m_Start));
        if (value < 0)
        {
            value = 0;
        }

        return value;
    }
}
