// Stand-in for UnityEngine 3D physics: box/sphere/capsule colliders, scene queries, rigidbodies, trigger and collision messages.
using System.Collections.Generic;
using System.Linq;
using M = System.Math;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        // The engine's default material has 0.6.
        public float dynamicFriction = 0.6f;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        public PhysicMaterial material;

        protected Collider()
        {
            Physics.s_Version++;
        }

        internal override void EngineDestroyed() => Physics.s_Version++;

        public abstract Bounds bounds { get; }

        // Distance along the normalised ray to where it enters the shape; false when it misses
        // or starts inside (as in the engine, a ray does not hit a shape it starts in).
        internal abstract bool RayEnter(Vector3 origin, Vector3 dir, out float distance);

        // Distance from the point to the shape (0 inside).
        internal abstract float DistanceTo(Vector3 point);

        // The shape as a segment grown by a radius (spheres and capsules); false for a box.
        internal virtual bool Core(out Vector3 a, out Vector3 b, out float r)
        {
            a = b = Vector3.zero;
            r = 0f;
            return false;
        }

        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        private Vector3 Half => Shapes.Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;

        // In the box's own frame (rotation only; Half carries the scale).
        private Vector3 ToBox(Vector3 v, bool point) => Quaternion.Inverse(transform.rotation) * (point ? v - transform.TransformPoint(center) : v);

        public override Bounds bounds
        {
            get
            {
                Quaternion q = transform.rotation;
                Vector3 h = Half;
                Vector3 ext = Shapes.Abs(q * Vector3.right) * h.x + Shapes.Abs(q * Vector3.up) * h.y + Shapes.Abs(q * Vector3.forward) * h.z;
                return new Bounds(transform.TransformPoint(center), ext * 2f);
            }
        }

        internal override bool RayEnter(Vector3 origin, Vector3 dir, out float distance)
        {
            Vector3 o = ToBox(origin, true), d = ToBox(dir, false), h = Half;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            bool ok = Shapes.Slab(o.x, d.x, -h.x, h.x, ref near, ref far) && Shapes.Slab(o.y, d.y, -h.y, h.y, ref near, ref far)
                && Shapes.Slab(o.z, d.z, -h.z, h.z, ref near, ref far);
            distance = near;
            return ok && near >= 0f;
        }

        internal override float DistanceTo(Vector3 point)
        {
            Vector3 p = ToBox(point, true), h = Half;
            return (p - new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z))).magnitude;
        }

        // The box's world centre, its axes and its half sizes along them.
        internal void Frame(out Vector3 c, out Vector3[] axes, out Vector3 half)
        {
            Quaternion q = transform.rotation;
            c = transform.TransformPoint(center);
            axes = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward };
            half = Half;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        private float WorldRadius
        {
            get
            {
                Vector3 s = Shapes.Abs(transform.lossyScale);
                return radius * M.Max(s.x, M.Max(s.y, s.z));
            }
        }

        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius));

        internal override bool RayEnter(Vector3 origin, Vector3 dir, out float distance)
        {
            return Shapes.RaySphere(origin, dir, transform.TransformPoint(center), WorldRadius, out distance);
        }

        internal override float DistanceTo(Vector3 point) => M.Max(0f, (point - transform.TransformPoint(center)).magnitude - WorldRadius);

        internal override bool Core(out Vector3 a, out Vector3 b, out float r)
        {
            a = b = transform.TransformPoint(center);
            r = WorldRadius;
            return true;
        }
    }

    // Along the local Y axis, the engine's default direction.
    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;

        // The segment the capsule is built round, and its world radius.
        private void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = Shapes.Abs(transform.lossyScale);
            r = radius * M.Max(s.x, s.z);
            float half = M.Max(height * s.y * 0.5f, r) - r;
            Vector3 c = transform.TransformPoint(center), axis = transform.rotation * Vector3.up;
            a = c - axis * half;
            b = c + axis * half;
        }

        public override Bounds bounds
        {
            get
            {
                Segment(out Vector3 a, out Vector3 b, out float r);
                Bounds box = new Bounds(a, Vector3.one * (2f * r));
                box.Encapsulate(b - Vector3.one * r);
                box.Encapsulate(b + Vector3.one * r);
                return box;
            }
        }

        internal override bool RayEnter(Vector3 origin, Vector3 dir, out float distance)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            distance = float.PositiveInfinity;
            if (Shapes.SegmentDistance(origin, a, b) < r)
            {
                return false;
            }
            if (Shapes.RaySphere(origin, dir, a, r, out float t))
            {
                distance = t;
            }
            if (Shapes.RaySphere(origin, dir, b, r, out t))
            {
                distance = M.Min(distance, t);
            }
            // The side between the two ends.
            Vector3 ba = b - a, oa = origin - a;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, dir), baoa = Vector3.Dot(ba, oa);
            float k2 = baba - bard * bard;
            if (baba > 1e-8f && k2 > 1e-8f)
            {
                float k1 = baba * Vector3.Dot(oa, dir) - baoa * bard;
                float k0 = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
                float disc = k1 * k1 - k2 * k0;
                t = (-k1 - (float)M.Sqrt(M.Max(disc, 0f))) / k2;
                float y = baoa + t * bard;
                if (disc >= 0f && t >= 0f && y > 0f && y < baba)
                {
                    distance = M.Min(distance, t);
                }
            }
            return !float.IsPositiveInfinity(distance);
        }

        internal override float DistanceTo(Vector3 point)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            return M.Max(0f, Shapes.SegmentDistance(point, a, b) - r);
        }

        internal override bool Core(out Vector3 a, out Vector3 b, out float r)
        {
            Segment(out a, out b, out r);
            return true;
        }
    }

    internal static class Shapes
    {
        internal static Vector3 Abs(Vector3 v) => new Vector3(M.Abs(v.x), M.Abs(v.y), M.Abs(v.z));

        internal static bool RaySphere(Vector3 origin, Vector3 dir, Vector3 center, float r, out float distance)
        {
            Vector3 oc = origin - center;
            float b = Vector3.Dot(oc, dir), c = Vector3.Dot(oc, oc) - r * r, disc = b * b - c;
            distance = -b - (float)M.Sqrt(M.Max(disc, 0f));
            return c > 0f && disc >= 0f && distance >= 0f;
        }

        // Narrows [near, far] to where the ray is within [min, max] on one axis.
        internal static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (M.Abs(d) < 1e-8f)
            {
                return o >= min && o <= max;
            }
            float t1 = (min - o) / d, t2 = (max - o) / d;
            near = M.Max(near, M.Min(t1, t2));
            far = M.Min(far, M.Max(t1, t2));
            return near <= far;
        }

        internal static float SegmentDistance(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len = Vector3.Dot(ab, ab);
            float t = len > 1e-8f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / len) : 0f;
            return (p - (a + ab * t)).magnitude;
        }

        internal static bool Overlap(Bounds a, Bounds b, float slack)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x + slack && bmin.x <= amax.x + slack && amin.y <= bmax.y + slack
                && bmin.y <= amax.y + slack && amin.z <= bmax.z + slack && bmin.z <= amax.z + slack;
        }

        // Whether collider a, moved by offset, reaches into collider b (touching is not reaching in).
        internal static bool Penetrates(Collider a, Vector3 offset, Collider b)
        {
            if (a.Core(out Vector3 a0, out Vector3 a1, out float r))
            {
                return CoreDistance(b, a0 + offset, a1 + offset) < r - 1e-4f;
            }
            if (b.Core(out Vector3 b0, out Vector3 b1, out r))
            {
                return CoreDistance(a, b0 - offset, b1 - offset) < r - 1e-4f;
            }
            return BoxesPenetrate((BoxCollider)a, offset, (BoxCollider)b);
        }

        // The least distance from the shape to the segment; the distance to a convex shape is
        // convex along a segment, so a ternary search finds it.
        private static float CoreDistance(Collider shape, Vector3 a, Vector3 b)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (shape.DistanceTo(Vector3.Lerp(a, b, m1)) <= shape.DistanceTo(Vector3.Lerp(a, b, m2)))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            return shape.DistanceTo(Vector3.Lerp(a, b, (lo + hi) * 0.5f));
        }

        // Separating axes: the boxes' own axes and their cross products.
        private static bool BoxesPenetrate(BoxCollider a, Vector3 offset, BoxCollider b)
        {
            a.Frame(out Vector3 ca, out Vector3[] ua, out Vector3 ha);
            b.Frame(out Vector3 cb, out Vector3[] ub, out Vector3 hb);
            List<Vector3> axes = new List<Vector3>(ua.Concat(ub));
            foreach (Vector3 x in ua)
            {
                axes.AddRange(ub.Select(y => Vector3.Cross(x, y)));
            }
            Vector3 d = cb - ca - offset;
            foreach (Vector3 axis in axes.Where(n => n.sqrMagnitude > 1e-8f))
            {
                Vector3 n = axis.normalized;
                if (M.Abs(Vector3.Dot(d, n)) >= Reach(n, ua, ha) + Reach(n, ub, hb) - 1e-4f)
                {
                    return false;
                }
            }
            return true;
        }

        private static float Reach(Vector3 n, Vector3[] u, Vector3 h)
        {
            return M.Abs(Vector3.Dot(n, u[0])) * h.x + M.Abs(Vector3.Dot(n, u[1])) * h.y + M.Abs(Vector3.Dot(n, u[2])) * h.z;
        }

        internal static bool IsUnder(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
            {
                if (t == root)
                {
                    return true;
                }
            }
            return false;
        }

        // Every T in the scene (not assets), gathered again each frame or when colliders come and go.
        internal sealed class SceneList<T>
        {
            private readonly List<T> m_List = new List<T>();
            private float m_Time = float.NaN;
            private int m_Version = -1;

            internal T[] Get()
            {
                if (m_Time != Time.time || m_Version != Physics.s_Version)
                {
                    m_Time = Time.time;
                    m_Version = Physics.s_Version;
                    m_List.Clear();
                    foreach (GameObject go in Engine.SceneObjects())
                    {
                        m_List.AddRange(go.GetComponents<T>());
                    }
                }
                return m_List.ToArray();
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>
    /// Carries only the other body's transform. Unity's Collision also gives the collider, contact
    /// points and relative velocity.
    /// </summary>
    public class Collision
    {
        public Transform transform { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;

        internal static int s_Version;
        private static readonly Shapes.SceneList<Collider> m_Colliders = new Shapes.SceneList<Collider>();

        // Pairs (in both orders) touching at the last step, for the Enter messages.
        private static readonly HashSet<(Collider, Collider)> m_Touching = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // Colliders that can be hit now (queries hit triggers unless told not to).
        internal static IEnumerable<Collider> Live(int layerMask, bool triggers)
        {
            return m_Colliders.Get().Where(c => c.Live && (triggers || !c.isTrigger) && ((1 << c.gameObject.layer) & layerMask) != 0);
        }

        // All hits along the ray, unordered; colliders under ignore are left out.
        internal static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, bool triggers, Transform ignore)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (Collider c in Live(layerMask, triggers))
            {
                if (dir != Vector3.zero && (ignore == null || !Shapes.IsUnder(c.transform, ignore)) && c.RayEnter(origin, dir, out float t) && t <= maxDistance)
                {
                    hits.Add(new RaycastHit { point = origin + dir * t, distance = t, collider = c });
                }
            }
            return hits;
        }

        internal static bool Nearest(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hit.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Cast(ray.origin, ray.direction, maxDistance, layerMask, true, null), out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Cast(origin, direction, maxDistance, layerMask, true, null), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, maxDistance, layerMask, true, null).ToArray();
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Cast(start, end - start, (end - start).magnitude, layerMask, true, null), out hitInfo);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Live(layerMask, true).Where(c => c.DistanceTo(position) <= radius).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Live(layerMask, true).Any(c => c.DistanceTo(position) <= radius);
        }

        // The first solid surface straight down from the point, leaving out colliders under ignore.
        internal static bool Ground(Vector3 from, float depth, int layerMask, Transform ignore, out RaycastHit hit)
        {
            return Nearest(Cast(from, Vector3.down, depth, layerMask, false, ignore), out hit);
        }

        // A body's live colliders, on its object and children; with solidOnly, the solid ones if it has any.
        internal static List<Collider> OwnColliders(Transform root, bool solidOnly)
        {
            List<Collider> all = new List<Collider>();
            Collect(root, all);
            List<Collider> solid = all.FindAll(c => !c.isTrigger);
            return solidOnly && solid.Count > 0 ? solid : all;
        }

        private static void Collect(Transform t, List<Collider> into)
        {
            into.AddRange(t.GetComponents<Collider>().Where(c => c.Live));
            foreach (Transform child in t)
            {
                Collect(child, into);
            }
        }

        // Lowest point of the colliders (fallback when there are none).
        internal static float Bottom(List<Collider> colliders, float fallback)
        {
            return colliders.Count > 0 ? colliders.Min(c => c.bounds.min.y) : fallback;
        }

        // Sends OnTriggerEnter / OnCollisionEnter (to both sides) for the body's colliders newly
        // touching colliders of other objects. Touching is judged on the world boxes.
        internal static void Contacts(Rigidbody body, List<Collider> own)
        {
            // Only Enter messages come from here. Unlike Unity, no OnTriggerStay, OnTriggerExit,
            // OnCollisionStay or OnCollisionExit is ever sent.
            m_Touching.RemoveWhere(p => !p.Item1.Live || !p.Item2.Live);
            Transform root = body.transform;
            foreach (Collider c in own)
            {
                Bounds cb = c.bounds;
                foreach (Collider o in Live(AllLayers, true))
                {
                    bool trigger = c.isTrigger || o.isTrigger;
                    if (Shapes.IsUnder(o.transform, root) || !c.Live || !o.Live)
                    {
                        continue;
                    }
                    if (!Shapes.Overlap(cb, o.bounds, trigger ? 0f : 0.01f))
                    {
                        m_Touching.Remove((c, o));
                        m_Touching.Remove((o, c));
                    }
                    else if (m_Touching.Add((c, o)) && m_Touching.Add((o, c)))
                    {
                        if (trigger)
                        {
                            c.gameObject.SendMessage("OnTriggerEnter", o, SendMessageOptions.DontRequireReceiver);
                            o.gameObject.SendMessage("OnTriggerEnter", c, SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            body.gameObject.SendMessage("OnCollisionEnter", new Collision { transform = BodyOf(o) }, SendMessageOptions.DontRequireReceiver);
                            o.gameObject.SendMessage("OnCollisionEnter", new Collision { transform = root }, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
        }

        // The transform of the rigidbody a collider belongs to, else its own.
        private static Transform BodyOf(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<Rigidbody>() != null)
                {
                    return t;
                }
            }
            return c.transform;
        }
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        // How far above its old bottom a body looks for ground (a step it can stand up onto).
        private const float StepUp = 0.3f;

        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1f;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;
        public Vector3 centerOfMass;
        public Vector3 inertiaTensor = Vector3.one;
        public Quaternion inertiaTensorRotation = Quaternion.identity;

        // The tensor is taken along the world axes (its rotation is kept but not applied).
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Unity divides torque by the inertia tensor alone, since the tensor already carries
            // the mass; this also divides by mass. The default tensor here is fixed rather than
            // derived from the colliders as in Unity.
            Vector3 perInertia = new Vector3(torque.x / inertiaTensor.x, torque.y / inertiaTensor.y, torque.z / inertiaTensor.z) / mass;
            switch (mode)
            {
                case ForceMode.Force: angularVelocity += perInertia * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: angularVelocity += perInertia; break;
                case ForceMode.Acceleration: angularVelocity += torque * Time.fixedDeltaTime; break;
                default: angularVelocity += torque; break;
            }
        }

        // Moves by velocity (with gravity), stands on what is beneath, turns by angularVelocity,
        // then sends the Enter messages.
        internal override void EngineFixedUpdate()
        {
            // A kinematic body does nothing here, not even the contact pass at the end, so it
            // never sends OnTriggerEnter. In Unity, kinematic bodies still raise trigger messages.
            if (isKinematic)
            {
                return;
            }
            float dt = Time.fixedDeltaTime;
            List<Collider> solid = Physics.OwnColliders(transform, true);
            float oldBottom = Physics.Bottom(solid, transform.position.y);
            if (useGravity)
            {
                velocity += Physics.gravity * dt;
            }
            // The move is not swept or pushed out of other colliders. Unlike Unity, walls and
            // other bodies do not stop the body, and only the ground check below corrects its
            // position.
            transform.position += velocity * dt;

            if (solid.Count > 0)
            {
                float newBottom = Physics.Bottom(solid, 0f);
                Vector3 mid = solid[0].bounds.center;
                Vector3 from = new Vector3(mid.x, oldBottom + StepUp, mid.z);
                float depth = StepUp + M.Max(0f, oldBottom - newBottom) + 0.01f;
                if (Physics.Ground(from, depth, Physics.AllLayers, transform, out RaycastHit ground) && ground.point.y > newBottom)
                {
                    transform.position += new Vector3(0f, ground.point.y - newBottom, 0f);
                    // Friction takes off sliding speed in proportion to the push the ground gives back.
                    float push = M.Max(-velocity.y, 0f) * (solid[0].material != null ? solid[0].material.dynamicFriction : 0.6f);
                    Vector3 slide = new Vector3(velocity.x, 0f, velocity.z);
                    slide = slide.magnitude > push ? slide - slide.normalized * push : Vector3.zero;
                    velocity = new Vector3(slide.x, M.Max(velocity.y, 0f), slide.z);
                }
            }

            float speed = angularVelocity.magnitude;
            if (speed > maxAngularVelocity)
            {
                angularVelocity *= maxAngularVelocity / speed;
                speed = maxAngularVelocity;
            }
            if (speed > 1e-6f)
            {
                // Turns about the transform's pivot and never reads centerOfMass, whereas Unity
                // rotates a body about its centre of mass.
                transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed) * transform.rotation;
                angularVelocity *= M.Max(0f, 1f - angularDrag * dt);
            }

            Physics.Contacts(this, Physics.OwnColliders(transform, false));
        }
    }
}
