// Stand-in for the Unity engine, not the engine itself: the math types that the game's scripts use,
// computed by the engine's conventions (left-handed, y up, z forward, angles in degrees).
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Clamp01(float f) { return Math.Clamp(f, 0f, 1f); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 Num { get { return new N.Vector3(x, y, z); } }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public void Normalize() { this = normalized; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(N.Vector3.Cross(a.Num, b.Num)); }
        public static float Magnitude(Vector3 v) { return v.magnitude; }
        public static Vector3 Project(Vector3 v, Vector3 onNormal)
        {
            float sq = Dot(onNormal, onNormal);
            return sq < 1e-12f ? zero : onNormal * (Dot(v, onNormal) / sq);
        }
        public static Vector3 ClampMagnitude(Vector3 v, float max) { return v.magnitude > max ? v.normalized * max : v; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }

        /// <summary>Turns the direction by t of the angle between them and blends the lengths; a zero vector gives a Lerp.</summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            if (a.magnitude < 1e-6f || b.magnitude < 1e-6f) return Lerp(a, b, t);
            return Turn(a.normalized, b.normalized, Angle(a, b) * t) * (a.magnitude + (b.magnitude - a.magnitude) * t);
        }

        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float cm = current.magnitude, tm = target.magnitude;
            if (cm < 1e-6f || tm < 1e-6f)
            {
                Vector3 d = target - current;
                return d.magnitude <= maxMagnitudeDelta ? target : current + d.normalized * maxMagnitudeDelta;
            }
            float length = cm + Math.Clamp(tm - cm, -maxMagnitudeDelta, maxMagnitudeDelta);
            return Turn(current / cm, target / tm, Math.Min(maxRadiansDelta, Angle(current, target))) * length;
        }

        static float Angle(Vector3 a, Vector3 b) { return (float)Math.Acos(Math.Clamp(Dot(a.normalized, b.normalized), -1f, 1f)); }

        // Turns unit vector from toward unit vector to by radians.
        static Vector3 Turn(Vector3 from, Vector3 to, float radians)
        {
            Vector3 axis = Cross(from, to);
            if (axis.magnitude < 1e-6f) axis = Perpendicular(from);
            return new Vector3(N.Vector3.Transform(from.Num, N.Quaternion.CreateFromAxisAngle(axis.normalized.Num, radians)));
        }

        // A unit vector at right angles to unit vector v.
        internal static Vector3 Perpendicular(Vector3 v) { return Cross(v, Math.Abs(v.x) < 0.9f ? right : up).normalized; }

        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        Quaternion(N.Quaternion q) : this(q.X, q.Y, q.Z, q.W) { }
        N.Quaternion Num { get { return new N.Quaternion(x, y, z, w); } }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        /// <summary>Turns about z, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
        }
        public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

        /// <summary>The angles that Euler takes back to this rotation, each in [0, 360).</summary>
        public Vector3 eulerAngles
        {
            get
            {
                double ax = Math.Asin(Math.Clamp(2.0 * (w * x - y * z), -1, 1));
                double ay = Math.Atan2(2.0 * (w * y + x * z), 1 - 2.0 * (x * x + y * y));
                double az = Math.Atan2(2.0 * (w * z + x * y), 1 - 2.0 * (x * x + z * z));
                return new Vector3(Degrees(ax), Degrees(ay), Degrees(az));
            }
        }
        static float Degrees(double radians) { double d = radians * 180 / Math.PI % 360; return (float)(d < 0 ? d + 360 : d); }

        public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.Num * b.Num); }
        public static Vector3 operator *(Quaternion q, Vector3 v) { return new Vector3(N.Vector3.Transform(v.Num, q.Num)); }
        public static Quaternion Inverse(Quaternion q) { return new Quaternion(N.Quaternion.Inverse(q.Num)); }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return new Quaternion(N.Quaternion.Slerp(a.Num, b.Num, Mathf.Clamp01(t))); }
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return new Quaternion(N.Quaternion.Lerp(a.Num, b.Num, Mathf.Clamp01(t))); }

        /// <summary>The shortest turn from one direction to the other; identity for a zero vector.</summary>
        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            Vector3 f = from.normalized, t = to.normalized;
            if (f.magnitude == 0 || t.magnitude == 0) return identity;
            float d = Vector3.Dot(f, t);
            if (d < -0.999999f)
            {
                Vector3 axis = Vector3.Perpendicular(f);
                return new Quaternion(axis.x, axis.y, axis.z, 0);
            }
            Vector3 c = Vector3.Cross(f, t);
            return new Quaternion(N.Quaternion.Normalize(new N.Quaternion(c.x, c.y, c.z, 1 + d)));
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        Vector3 dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 direction { get { return dir; } }
        public Vector3 GetPoint(float distance) { return origin + dir * distance; }
    }

    public struct Plane
    {
        Vector3 normal;
        float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }

        /// <summary>False, with enter 0, for a ray parallel to the plane; false with a negative enter behind the origin.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            if (Math.Abs(along) < 1e-6f) { enter = 0; return false; }
            enter = -(Vector3.Dot(ray.origin, normal) + distance) / along;
            return enter > 0;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
        public override string ToString() { return "(" + x.ToString("F0") + ", " + y.ToString("F0") + ", " + width.ToString("F0") + " x " + height.ToString("F0") + ")"; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        /// <summary>
        /// Prints each channel scaled to 0–255 and rounded, unlike Unity's Color, which prints its
        /// float components after an RGBA prefix.
        /// </summary>
        public override string ToString() { return "(" + Math.Round(r * 255) + ", " + Math.Round(g * 255) + ", " + Math.Round(b * 255) + ", " + Math.Round(a * 255) + ")"; }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }
}
