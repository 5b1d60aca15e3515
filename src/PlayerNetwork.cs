using Hunts4Props.Controllers.AI;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Integrates position and rotation with the server
/// </summary>
public class PlayerNetwork : Photon.MonoBehaviour
{
    /* Other Variables */
    private float m_RotateSpeed;
    private Player m_ObservedPlayer;
    private Rigidbody m_RigidBody;
    private NavMeshAgent m_Agent;

    /* Real Position */
    private Vector3 m_RealPosition;

    /* Look at */
    private Vector3 m_LookPoint;

    /* Speed */
    private Vector3 m_Speed;

    /* Real Rotation */
    private Quaternion m_RealRotation;

    /* Time Stamp */
    double m_PrevPackageTimeStamp;
    double m_LastPackageTimeStamp;

    private void Start()
    {
        /* Setup */
        m_ObservedPlayer    = GetComponent<Player>();
        m_RigidBody         = GetComponent<Rigidbody>();
        m_Agent             = GetComponent<NavMeshAgent>();
        m_RotateSpeed       = 10.0f;
        m_RealPosition      = transform.position;

        m_LastPackageTimeStamp = -1;

        /* Destroy if not 'Ours' */
        if (Player.MyPlayer != (m_ObservedPlayer))
        {
            // Remote copies lose their Rigidbody so that physics does not fight the interpolated
            // position; the serializer below then sends zero speed for such players.
            Destroy(m_RigidBody);
        }
    }

    private void Update()
    {
        /* If we don't own this player */
        if (!photonView.isMine)
        {
            /* Rotate Towards Server Received Rotation */
            transform.rotation = Quaternion.Slerp(transform.rotation, m_RealRotation, m_RotateSpeed * Time.deltaTime);

            /* Move Towards Predicted Position */
            Vector3 vMoveTo;

            /* Ping */
            float ping          = PhotonNetwork.GetPing() * 0.001f;

            /* Time since the last package. */
            float latency       = (float)(PhotonNetwork.time - m_LastPackageTimeStamp);

            /* Time is Predicted */
            float timePredicted = ping + latency;

            /* Predict Future Position. ( X + Y + Z ) Multiplied By Seconds Expected For The Package To Arrive. */
            Vector3 predictionPos = m_RealPosition + (m_Speed * timePredicted);

            /* Step Size. Once the player has stopped, the copy still closes its lag, at the player's top speed. */
            float step = m_Speed == Vector3.zero ? m_ObservedPlayer.MaxSpeed : m_Speed.magnitude;

            /* Move Towards Target */
            vMoveTo = Vector3.MoveTowards(transform.position, predictionPos, step * Time.deltaTime);

            /* Move Towards Y Axis( Height ), */
            vMoveTo.y = Mathf.Lerp(transform.position.y, m_RealPosition.y, step * Time.deltaTime);

            /* Final Position */
            transform.position = vMoveTo;

            /* Look At Server Given Vector */
            m_ObservedPlayer.SetLookPoint(m_LookPoint);
        }
    }

    /// <summary>
    /// Occurs Every Server Package Arrival.
    /// </summary>
    /// <param name="p_Stream"></param>
    /// <param name="p_Info"></param>
    public void OnPhotonSerializeView(PhotonStream p_Stream, PhotonMessageInfo p_Info)
    {
        /* If this is our player, If this is the father, */
        if (p_Stream.isWriting)
        {
            /* Send Our Position */
            p_Stream.SendNext(transform.position);
            /* Send Our Rotation */
            p_Stream.SendNext(transform.rotation);
            /* Send Our Target Look Point */
            p_Stream.SendNext(m_ObservedPlayer is PlayerHunter ? m_ObservedPlayer.GetLookPoint() : Vector3.zero);
            /* Send Player NavMesh Speed */
            p_Stream.SendNext(m_Agent != null ? m_Agent.velocity : m_RigidBody == null ? Vector3.zero : m_RigidBody.velocity);
            /* Send Network Time. ( Ping + Latency ). */
            p_Stream.SendNext(PhotonNetwork.time);
        }
        else
        {
            /* Update previous */
            m_PrevPackageTimeStamp = m_LastPackageTimeStamp;

            /* Update Real Position */
            m_RealPosition = (Vector3)p_Stream.ReceiveNext();
            /* Update Real Rotation */
            m_RealRotation = (Quaternion)p_Stream.ReceiveNext();
            /* Update Target Look At */
            m_LookPoint = (Vector3)p_Stream.ReceiveNext();
            /* Update Speed */
            m_Speed = (Vector3)p_Stream.ReceiveNext();
            /* Update Latency */
            m_LastPackageTimeStamp = (double)p_Stream.ReceiveNext();

            /* If to far apart, teleport! */
            if (m_LastPackageTimeStamp - m_PrevPackageTimeStamp > 1.0f)
            {
                transform.position = m_RealPosition;
                transform.rotation = m_RealRotation;
            }

            /* Update NavMesh Speed */
            GetComponent<Player>().WantedSpeed = m_Speed.magnitude;
        }
    }
}
