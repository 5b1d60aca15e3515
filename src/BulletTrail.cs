/*
 * Destroys its own game object 0.05 seconds after Start, through a named Invoke.
 */
using Hunts4Props.Controllers.Misc;
using UnityEngine;

public class BulletTrail : MonoBehaviour {
    private void Start() {
        Invoke("Destroy", 0.05f);
    }

    private void Destroy() {
        Destroy(gameObject);
    }
}
