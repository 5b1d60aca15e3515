/*
 * Loops a lobby character's "Victory" animation bool on and off, each phase lasting a random few
 * seconds.
 */
using UnityEngine;

public class LobbyCharacter : MonoBehaviour
{
    private Animator    m_Animator;
    private string		m_StartAnim;

    //----------------------------------------------------------------------------------
    public void StartAnim()
    {
		if (m_Animator.isInitialized == false)
			return;

        m_Animator.SetBool(m_StartAnim, true);

        // With int arguments Random.Range excludes the maximum, so the delay is 2, 3 or 4 seconds.
        Invoke("StopAnim", Random.Range(2, 5));
    }

    //----------------------------------------------------------------------------------
    public void StopAnim()
    {
		// An uninitialized Animator ends the chain, since nothing is rescheduled; only re-enabling
		// restarts it.
		if (m_Animator.isInitialized == false)
			return;

	    m_Animator.SetBool(m_StartAnim, false);

	    Invoke("StartAnim", Random.Range(2, 5));
    }

    //----------------------------------------------------------------------------------
    void OnEnable()
    {
        m_Animator = GetComponent<Animator>();

		m_StartAnim = "Victory";

        // The cycle begins with an idle phase by clearing the bool first.
        StopAnim();
    }
}
