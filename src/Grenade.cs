using UnityEngine;

using Photon;

/// <summary>
/// Thrown grenade that explodes on contact or after 20 seconds.
/// </summary>
public class Grenade : Photon.MonoBehaviour
{
    #region Public Properties
    public Explosion m_Explosion;
    #endregion

    #region Private Properties
    private bool m_Exploded;
    #endregion

    #region MonoBehaviour Functions
    private void Start()
    {
        Invoke("Explode", 20.0f);
    }
    #endregion

    #region Public Functions
    [PunRPC]
    public void AddInitForce(Vector3 p_Force)
    {
        GetComponent<Rigidbody>().velocity = p_Force;
        GetComponent<Rigidbody>().AddTorque(p_Force.normalized * p_Force.magnitude);
    }
    #endregion

    #region Private Functions
    private void Explode()
    {
        // Only the owner explodes it, and only once, so one explosion is spawned however many
        // clients see the collision and however many colliders it touches before it is gone.
        if(photonView.isMine && !m_Exploded)
        {
            m_Exploded = true;
            // Removes the grenade everywhere before the network explosion is created at its last
            // position.
            photonView.RPC("NetworkExplode", PhotonTargets.All);
            PhotonNetwork.Instantiate(m_Explosion.name, transform.position, Quaternion.identity, 0);
        }
    }
    #endregion

    #region PunRPC Functions
    [PunRPC]
    private void NetworkExplode()
    {
        Object.Destroy(gameObject);
    }
    #endregion

    #region Collision Functions
    private void OnCollisionEnter(Collision collision)
    {
        Player player = collision.transform.GetComponent<Player>();
        // Hitting its own thrower does not set it off.
        if (player != null && player.GetOwnerID() == photonView.owner.ID)
        {
            return;
        }
        Explode();
    }
    #endregion
}
