// Stand-in for UnityEngine.AI: a NavMeshAgent walking straight to its destination over the ground, NavMesh.SamplePosition.
using System.Linq;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    // No baked mesh here: the walkable ground is the solid colliders on the Default layer.
    public static class NavMesh
    {
        // The ground point straight above or below the source that is nearest to it, within
        // maxDistance; on failure position is infinite, as the engine reports it.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            RaycastHit[] hits = Physics.Cast(sourcePosition + Vector3.up * maxDistance, Vector3.down, 2f * maxDistance, 1 << 0, false, null)
                .OrderBy(h => System.Math.Abs(h.point.y - sourcePosition.y)).ToArray();
            hit = new NavMeshHit { position = hits.Length > 0 ? hits[0].point : Vector3.one * float.PositiveInfinity };
            return hits.Length > 0;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        // How high a step the agent walks up, how far down it follows the ground, and its turn rate.
        private const float Climb = 0.5f;
        private const float Drop = 5f;
        private const float AngularSpeed = 120f;

        public float speed = 3.5f;
        public float acceleration = 8f;
        public bool isStopped;

        private Vector3 m_Destination;
        private bool m_HasPath;
        private float m_Speed;
        private Vector3 m_Velocity;

        public Vector3 velocity => m_Velocity;

        public bool SetDestination(Vector3 target)
        {
            if (!float.IsFinite(target.x) || !float.IsFinite(target.z))
            {
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        // Walks straight on, speeding up by acceleration, keeping its colliders' bottom on the ground.
        internal override void EngineUpdate()
        {
            Vector3 pos = transform.position;
            Vector3 to = m_Destination - pos;
            to.y = 0f;
            float dist = to.magnitude;
            float dt = Time.deltaTime;
            if (dist < 0.01f)
            {
                m_HasPath = false;
            }
            if (isStopped || !m_HasPath || dt <= 0f)
            {
                m_Speed = 0f;
                m_Velocity = Vector3.zero;
                return;
            }
            m_Speed = System.Math.Min(speed, m_Speed + acceleration * dt);
            Vector3 dir = to / dist;
            Vector3 next = pos + dir * System.Math.Min(m_Speed * dt, dist);

            float bottom = Physics.Bottom(Physics.OwnColliders(transform, true), pos.y);
            if (Physics.Ground(new Vector3(next.x, bottom + Climb, next.z), Climb + Drop, Physics.AllLayers, transform, out RaycastHit ground))
            {
                next.y = ground.point.y + (pos.y - bottom);
            }
            m_Velocity = (next - pos) / dt;
            transform.position = next;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), AngularSpeed * dt);
        }
    }
}
