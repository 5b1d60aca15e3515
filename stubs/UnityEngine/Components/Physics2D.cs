// Stand-in for UnityEngine 2D physics: Collider2D/BoxCollider2D and Physics2D ray and point hits.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        private Vector2 m_Offset;
        private bool m_Fitted;

        public Collider2D()
        {
            Physics.s_Version++;
        }

        internal override void EngineDestroyed() => Physics.s_Version++;

        public Vector2 offset
        {
            get { Fit(); return m_Offset; }
            set { Fit(); m_Offset = value; }
        }

        // The shape's size in local units.
        internal virtual Vector2 LocalSize => Vector2.zero;

        // World box of the shape; its z is the object's.
        public Bounds bounds
        {
            get
            {
                Vector2 size = LocalSize, off = offset;
                return Geometry3.ToWorld(transform, new Bounds(new Vector3(off.x, off.y, 0f), new Vector3(size.x, size.y, 0f)));
            }
        }

        // As the engine does when the collider is added, a shape that was never set takes the
        // renderer's size on this object (here at first use).
        internal void Fit()
        {
            if (m_Fitted)
            {
                return;
            }
            m_Fitted = true;
            Renderer r = GetComponent<Renderer>();
            if (r != null)
            {
                Bounds local = r.LocalBounds;
                m_Offset = new Vector2(local.center.x, local.center.y);
                FitSize(new Vector2(local.size.x, local.size.y));
            }
        }

        internal virtual void FitSize(Vector2 size)
        {
        }
    }

    public class BoxCollider2D : Collider2D
    {
        private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get { Fit(); return m_Size; }
            set { Fit(); m_Size = value; }
        }

        internal override Vector2 LocalSize => size;

        internal override void FitSize(Vector2 size)
        {
            if (size.x > 0f || size.y > 0f)
            {
                m_Size = size;
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        private static readonly Shapes.SceneList<Collider2D> m_Colliders = new Shapes.SceneList<Collider2D>();

        // Hits in x/y, nearest first; at the same distance (as in a point test, direction zero) the
        // one nearest the camera (smaller z) first. A collider the ray starts in is hit at distance 0.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            float len = Vector2.Distance(direction, Vector2.zero);
            Vector2 dir = len > 1e-6f ? new Vector2(direction.x / len, direction.y / len) : Vector2.zero;
            foreach (Collider2D c in m_Colliders.Get())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy || ((1 << c.gameObject.layer) & layerMask) == 0)
                {
                    continue;
                }
                Bounds b = c.bounds;
                float near = 0f, far = distance;
                if (Shapes.Slab(origin.x, dir.x, b.min.x, b.max.x, ref near, ref far) && Shapes.Slab(origin.y, dir.y, b.min.y, b.max.y, ref near, ref far))
                {
                    hits.Add(new RaycastHit2D { collider = c, distance = near, point = new Vector2(origin.x + dir.x * near, origin.y + dir.y * near) });
                }
            }
            return hits.OrderBy(h => h.distance).ThenBy(h => h.collider.bounds.center.z).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default(RaycastHit2D);
        }
    }
}
