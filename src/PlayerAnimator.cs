/*
 * Two animation helpers: AlienAnimationEventReciever passes a footstep animation event on to its
 * PlayerSurvivor owner, and PlayerAnimator drives Animator parameters and states by name for
 * speed, death, firing and grenade throws.
 */
using UnityEngine;

public class AlienAnimationEventReciever : MonoBehaviour
{
	public PlayerSurvivor m_Owner;
	
	//-----------------------------------------------------
	public void AnimationEventFootstep()
	{
		// Animation events call this method by its name, so the name must stay matched.
		m_Owner.PlayFootstepSound();
	}
}

//-----------------------------------------------------------
public class PlayerAnimator : MonoBehaviour
{
    public Animator     m_Animator;

	//-----------------------------------------------------
	public void Start()
	{
	}
	
	//-----------------------------------------------------
	public void SetSpeed(float pSpeedRatio)
	{
		m_Animator.SetFloat("Speed", pSpeedRatio);
	}

    //-----------------------------------------------------
    public void SetDead()
    {
        m_Animator.SetBool("Dead", true);
    }

    //-----------------------
    public void Fire(bool p_State)
    {
        if (p_State)
        {
            // A zero-length CrossFade jumps straight into the Fire state, restarting it on each
            // shot, while the bool holds it.
            m_Animator.CrossFade("Fire", 0.0f);
        }

        m_Animator.SetBool("Fire", p_State);
    }

    //-----------------
    public void Grenade(bool p_State)
    {
        if (p_State)
        {
            m_Animator.CrossFade("Grenade", 0.0f);
        }
        else
        {
            // Ending a grenade fades back over 0.1 seconds to the state named "Blend Tree"; state
            // names must match the controller.
            m_Animator.CrossFade("Blend Tree", 0.1f);
        }
	}
}
