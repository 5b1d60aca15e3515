/*
 * Forwards each 3D trigger entry to collisionTriggerDelegate; nothing happens when no handler is
 * attached.
 */
using UnityEngine;

public class CollisionTrigger : MonoBehaviour {
    public delegate void OnCollisionTrigger(Collider other);
    public OnCollisionTrigger collisionTriggerDelegate;

    private void OnTriggerEnter(Collider other) {
        if(collisionTriggerDelegate != null) {
            collisionTriggerDelegate(other);
        }
    }
}
