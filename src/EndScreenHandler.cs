/*
 * Shows the end-of-match player list and, on each frame while it holds a timer, a resume countdown
 * read from that timer; Disable closes the list and drops the timer.
 */
using UnityEngine;
using Hunts4Props.Controllers.AI;


public class EndScreenHandler : MonoBehaviour {

    private static EndScreenHandler m_Instance;
    public static EndScreenHandler Instance { get { if (m_Instance == null) { m_Instance = FindObjectOfType<EndScreenHandler>(); } return m_Instance; } }

    private Timer m_Timer;

    // Use this for initialization
    public void Initialize (Timer p_Timer) {
        PlayerListHandler.Instance.Open(PlayerListState.GameEnd);
        m_Timer = p_Timer;
    }

    // Update is called once per frame
    public void Update () {

        if (m_Timer != null)
        {
            // Truncated to whole seconds: 4.7 seconds left shows "Resuming in 4".
            int time = (int)m_Timer.GetTimeLeftClamp();
            PlayerListHandler.Instance.SetEndGameResumeText("Resuming in " + time);
        }
	}

    public void Disable()
    {
        PlayerListHandler.Instance.Close();
        m_Timer = null;
    }
}
