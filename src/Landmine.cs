/*
 * A networked mine that arms after a delay, pulses its colour between white and red, and explodes
 * when a Player touches its child trigger once armed. Start hooks the child trigger's callback and
 * schedules Activate. OnChildCollision checks for a Player and the armed flag before calling
 * Explode. Explode runs only on the owning client, which sends NetworkExplode to all clients so
 * each destroys its copy, and spawns one networked explosion. AddInitForce is an RPC that sets
 * launch velocity and spin.
 */
using UnityEngine;

//*******************************************************************************
//CLASS LANDMINE
//*******************************************************************************
public class Landmine : Photon.MonoBehaviour
{
    public Explosion m_Explosion;
    public CollisionTrigger m_ChildTrigger;

    public Renderer m_Renderer;

    private bool	m_Activated;

    private bool	m_RedDecrease;
    private float	m_Red;

    //---------------------------------------------------------------------------------
    private void Start()
    {
        m_ChildTrigger.collisionTriggerDelegate = OnChildCollision;

        // Invoke finds Activate by its name string, so renaming that method silently stops the
        // mine from ever arming; until it runs, contacts are ignored.
        Invoke("Activate", DefaultSettings.PlayerHunterLandMineActivation);
    }

    //---------------------------------------------------------------------------------
    private void Update()
    {
        // The flag being true means m_Red is rising. It sweeps between 0 and 1 over one second
        // each way; from 0.9 with a deltaTime of 0.3 it clamps to 1 and turns around.
        if (m_RedDecrease == true)
        {
            m_Red += Time.deltaTime;
            if (m_Red >= 1.0f)
            {
                m_Red = 1.0f;
                m_RedDecrease = false;
            }
        }
        else
        {
            m_Red -= Time.deltaTime;
            if (m_Red <= 0.0f)
            {
                m_Red = 0.0f;
                m_RedDecrease = true;
            }
        }

        m_Renderer.material.color = Color.Lerp(Color.white, Color.red, m_Red);
    }

    //---------------------------------------------------------------------------------
    [PunRPC()]
    public void AddInitForce(Vector3 p_Force)
    {
        this.GetComponent<Rigidbody>().velocity = p_Force;
        // The torque axis and size both come from the force, so the spin grows with the throw.
        this.GetComponent<Rigidbody>().AddTorque(p_Force.normalized * p_Force.magnitude);
    }

    //---------------------------------------------------------------------------------
    private void Explode()
    {
        // Only the owner acts, so the explosion is instantiated once rather than once per client.
        if (photonView.isMine == true)
        {
            photonView.RPC("NetworkExplode", PhotonTargets.All);
            PhotonNetwork.Instantiate(m_Explosion.name, this.transform.position, Quaternion.identity, 0);
        }
    }

    //---------------------------------------------------------------------------------
    [PunRPC()]
    private void NetworkExplode()
    {
        Destroy(this.gameObject);
    }

    //---------------------------------------------------------------------------------
    private void Activate()
    {
        m_Activated = true;
    }

    //---------------------------------------------------------------------------------
    void OnChildCollision(Collider other)
    {
        // The Player must sit on the same object as the collider; a Player on a parent is not
        // found.
        Player player = other.transform.GetComponent<Player>();
        if (player == null)
            return;

        if (m_Activated == true)
	        Explode();
    }
}
