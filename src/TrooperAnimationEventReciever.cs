/*
 * Forwards animation events from a trooper model to its PlayerHunter owner.
 */
using UnityEngine;

public class TrooperAnimationEventReciever : MonoBehaviour {

	public PlayerHunter m_Owner;

	public void AnimationEventShoot() {
		m_Owner.Shoot();
	}

	public void AnimationEventFootstep() {
		m_Owner.PlayFootstepSound();
	}

	public void AnimationEventGrenade() {
		m_Owner.ThrowGrenade();
	}
}
