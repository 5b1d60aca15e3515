// Stand-in for UnityEngine (maths): Quaternion, Unity's conventions (Euler in degrees, Z then X then Y).
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unity defines == and != on Quaternion as an approximate match by dot product; this stub
    /// defines neither, so Equals is the default exact field-by-field comparison.
    /// </summary>
    public struct Quaternion
    {
        private const double c_Deg2Rad = System.Math.PI / 180.0;
        private const double c_Rad2Deg = 180.0 / System.Math.PI;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        // Rotation about z, then x, then y (world axes): q = qY * qX * qZ.
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * c_Deg2Rad * 0.5, hy = y * c_Deg2Rad * 0.5, hz = z * c_Deg2Rad * 0.5;
            double cx = System.Math.Cos(hx), sx = System.Math.Sin(hx);
            double cy = System.Math.Cos(hy), sy = System.Math.Sin(hy);
            double cz = System.Math.Cos(hz), sz = System.Math.Sin(hz);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        // Euler angles (degrees, each in [0, 360)) that Euler() turns back into this rotation.
        public Vector3 eulerAngles
        {
            // Unity's eulerAngles also has a setter; here it is read-only.
            get
            {
                double n = (double)x * x + (double)y * y + (double)z * z + (double)w * w;
                double s = n > 0.0 ? 2.0 / n : 0.0;
                double m12 = s * ((double)y * z - (double)w * x);
                double ex, ey, ez;
                if (System.Math.Abs(m12) < 0.9999999)
                {
                    ex = System.Math.Asin(-m12);
                    ey = System.Math.Atan2(s * ((double)x * z + (double)w * y), 1.0 - s * ((double)x * x + (double)y * y));
                    ez = System.Math.Atan2(s * ((double)x * y + (double)w * z), 1.0 - s * ((double)x * x + (double)z * z));
                }
                else
                {
                    // Gimbal lock: z folds into y.
                    ex = m12 < 0.0 ? System.Math.PI / 2 : -System.Math.PI / 2;
                    ey = System.Math.Atan2(-s * ((double)x * z - (double)w * y), 1.0 - s * ((double)y * y + (double)z * z));
                    ez = 0.0;
                }
                return new Vector3(Wrap360(ex * c_Rad2Deg), Wrap360(ey * c_Rad2Deg), Wrap360(ez * c_Rad2Deg));
            }
        }

        private static float Wrap360(double degrees)
        {
            float f = (float)(((degrees % 360.0) + 360.0) % 360.0);
            return f >= 360f ? 0f : f;
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n.sqrMagnitude == 0f)
            {
                return identity;
            }
            double half = angle * c_Deg2Rad * 0.5;
            float s = (float)System.Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)System.Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0f)
            {
                return q;
            }
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        // Rotation turning Vector3.forward onto forward, keeping Vector3.up as up as far as possible.
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            // A zero forward gives identity here without logging, while Unity also logs a warning
            // that the viewing vector is zero.
            if (f.sqrMagnitude == 0f)
            {
                return identity;
            }
            Vector3 r = Vector3.Cross(Vector3.up, f);
            r = r.sqrMagnitude < 1e-10f ? Vector3.right : r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromAxes(r, u, f);
        }

        // Quaternion of the rotation matrix whose columns are r, u, f.
        private static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f)
        {
            float trace = r.x + u.y + f.z;
            Quaternion q;
            if (trace > 0f)
            {
                float s = System.MathF.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            else if (r.x > u.y && r.x > f.z)
            {
                float s = System.MathF.Sqrt(1f + r.x - u.y - f.z) * 2f;
                q = new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            else if (u.y > f.z)
            {
                float s = System.MathF.Sqrt(1f + u.y - r.x - f.z) * 2f;
                q = new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            else
            {
                float s = System.MathF.Sqrt(1f + f.z - r.x - u.y) * 2f;
                q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
            }
            return Normalize(q);
        }

        /// <summary>
        /// Dot and Angle are public in Unity but internal here, so code outside this assembly
        /// cannot call them.
        /// </summary>
        internal static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        // Angle in degrees between two rotations.
        internal static float Angle(Quaternion a, Quaternion b)
        {
            float dot = System.Math.Min(System.Math.Abs(Dot(a, b)), 1f);
            return dot > 1f - 1e-6f ? 0f : (float)(System.Math.Acos(dot) * 2.0 * c_Rad2Deg);
        }

        /// <summary>
        /// Unity exposes Normalize publicly; here it is private.
        /// </summary>
        private static Quaternion Normalize(Quaternion q)
        {
            float n = System.MathF.Sqrt(Dot(q, q));
            return n < 1e-12f ? identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        // Blends componentwise along the shorter way, then normalizes.
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float sign = Dot(a, b) < 0f ? -1f : 1f;
            return Normalize(new Quaternion(
                a.x + (sign * b.x - a.x) * t,
                a.y + (sign * b.y - a.y) * t,
                a.z + (sign * b.z - a.z) * t,
                a.w + (sign * b.w - a.w) * t));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));

        /// <summary>
        /// Unity's SlerpUnclamped is public; here it is private, reachable only through Slerp and
        /// RotateTowards.
        /// </summary>
        private static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            a = Normalize(a);
            b = Normalize(b);
            double dot = Dot(a, b);
            if (dot < 0.0)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            double wa, wb;
            if (dot > 0.9995)
            {
                wa = 1.0 - t;
                wb = t;
            }
            else
            {
                double theta = System.Math.Acos(dot);
                double sinTheta = System.Math.Sin(theta);
                wa = System.Math.Sin((1.0 - t) * theta) / sinTheta;
                wb = System.Math.Sin(t * theta) / sinTheta;
            }
            return Normalize(new Quaternion(
                (float)(wa * a.x + wb * b.x),
                (float)(wa * a.y + wb * b.y),
                (float)(wa * a.z + wb * b.z),
                (float)(wa * a.w + wb * b.w)));
        }

        // Turns from towards to by at most maxDegreesDelta.
        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle == 0f)
            {
                return to;
            }
            return SlerpUnclamped(from, to, System.Math.Min(1f, maxDegreesDelta / angle));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v' = v + 2w(q x v) + 2 q x (q x v)
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
        }
    }
}
