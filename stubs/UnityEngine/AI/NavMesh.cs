// Stand-in for UnityEngine.AI: a NavMeshAgent walking straight to its destination over the ground, NavMesh.SamplePosition.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    // No baked mesh here: the walkable ground is the static (no rigidbody, no agent) solid colliders
    // on the Default layer.
    public static class NavMesh
    {
        // The point of the ground's top surfaces nearest to the source, within maxDistance; on
        // failure position is infinite, as the engine reports it.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = Vector3.one * float.PositiveInfinity };
            float nearest = maxDistance;
            foreach (Collider ground in Physics.Live(1 << 0, false).Where(Baked))
            {
                Bounds b = ground.bounds;
                Vector3 top = new Vector3(Mathf.Clamp(sourcePosition.x, b.min.x, b.max.x), b.max.y + 1f, Mathf.Clamp(sourcePosition.z, b.min.z, b.max.z));
                top.y -= ground.RayEnter(top, Vector3.down, out float depth) ? depth : 1f;
                if (Vector3.Distance(top, sourcePosition) <= nearest)
                {
                    nearest = Vector3.Distance(top, sourcePosition);
                    hit = new NavMeshHit { position = top };
                }
            }
            return float.IsFinite(hit.position.x);
        }

        // A collider is level ground unless it belongs to a body: an object with a Rigidbody or,
        // as agents keep apart through their avoidance, a NavMeshAgent.
        internal static bool Baked(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<Rigidbody>() != null || t.GetComponent<NavMeshAgent>() != null)
                {
                    return false;
                }
            }
            return true;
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
            Collider blocker = Blocker(next - pos);
            if (blocker != null)
            {
                // It slides along the body in its way where that keeps it clear, else it stops.
                Vector3 away = pos - blocker.bounds.center;
                away.y = 0f;
                Vector3 slide = next - pos - away.normalized * Vector3.Dot(next - pos, away.normalized);
                next = Blocker(slide) == null ? pos + slide : pos;
                m_Speed = next == pos ? 0f : m_Speed;
            }
            m_Velocity = (next - pos) / dt;
            transform.position = next;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), AngularSpeed * dt);
        }

        // As in the engine, bodies do not rest inside each other: the step is not taken when it
        // brings one of the agent's solid colliders into a solid collider of another body (an
        // object with a Rigidbody or a NavMeshAgent) that it was not already in. The collider in
        // the way, or null.
        private Collider Blocker(Vector3 step)
        {
            List<Collider> own = Physics.OwnColliders(transform, false).FindAll(c => !c.isTrigger);
            foreach (Collider other in Physics.Live(Physics.AllLayers, false))
            {
                if (Shapes.IsUnder(other.transform, transform) || NavMesh.Baked(other))
                {
                    continue;
                }
                foreach (Collider c in own)
                {
                    Bounds moved = new Bounds(c.bounds.center + step, c.bounds.size);
                    if (Shapes.Overlap(moved, other.bounds, 0f) && Shapes.Penetrates(c, step, other) && !Shapes.Penetrates(c, Vector3.zero, other))
                    {
                        return other;
                    }
                }
            }
            return null;
        }
    }
}
