// Stands in for the Unity engine (plain, no rendering): vectors, rotations, colours, rectangles,
// Mathf, Random and ColorUtility with real arithmetic.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Plain value types and math helpers with real arithmetic, in which Quaternion keeps Euler
    /// angles and Random draws from a fixed seed when GAME_RANDOM_SEED parses as an integer.
    /// </summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }

        internal float Magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

        public void Normalize()
        {
            float m = Magnitude;
            if (m > 1e-5f) { x /= m; y /= m; } else { x = 0f; y = 0f; }
        }

        public static float Distance(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y).Magnitude; }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        /// <summary>
        /// Compares both components exactly, unlike Unity's Vector2, whose == treats vectors less
        /// than about 1e-5 apart as equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector2 v && v == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

        internal float Magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).Magnitude; }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).Magnitude < 1e-5f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 v && v.x == x && v.y == y && v.z == z; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    /// <summary>A rotation, kept plainly as Euler angles in degrees (enough for a game that rotates about one axis).</summary>
    public struct Quaternion
    {
        internal Vector3 euler;

        internal Quaternion(Vector3 euler) { this.euler = euler; }

        public static Quaternion identity { get { return new Quaternion(Vector3.zero); } }

        public static Quaternion Euler(float x, float y, float z) { return new Quaternion(new Vector3(x, y, z)); }

        /// <summary>
        /// The upwards argument is ignored and roll is always zero, whereas Unity uses upwards to
        /// set the roll.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            float yaw = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
            float flat = Mathf.Sqrt(forward.x * forward.x + forward.z * forward.z);
            float pitch = -Mathf.Atan2(forward.y, flat) * Mathf.Rad2Deg;
            return new Quaternion(new Vector3(pitch, yaw, 0f));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Quaternion(new Vector3(LerpAngle(a.euler.x, b.euler.x, t), LerpAngle(a.euler.y, b.euler.y, t), LerpAngle(a.euler.z, b.euler.z, t)));
        }

        static float LerpAngle(float a, float b, float t)
        {
            // d is the shorter signed turn from a to b: from 350 to 10 degrees, b - a = -340, -340
            // % 360 = -340, +540 = 200, % 360 = 200, -180 = 20, so the angle moves by +20. This
            // agrees with Unity's spherical interpolation only for turns about a single axis.
            float d = ((b - a) % 360f + 540f) % 360f - 180f;
            return a + d * t;
        }

        /// <summary>Composition: angles add up (exact for rotations about a single axis).</summary>
        internal static Quaternion Combine(Quaternion a, Quaternion b) { return new Quaternion(a.euler + b.euler); }
        internal static Quaternion Inverse(Quaternion a) { return new Quaternion(a.euler * -1f); }
        public override string ToString() { return "Euler" + euler; }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static bool operator ==(Color x, Color y)
        {
            return Math.Abs(x.r - y.r) < 1e-5f && Math.Abs(x.g - y.g) < 1e-5f && Math.Abs(x.b - y.b) < 1e-5f && Math.Abs(x.a - y.a) < 1e-5f;
        }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color c && c == this; }
        public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ a.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public static class ColorUtility
    {
        /// <summary>Parses #RGB, #RGBA, #RRGGBB and #RRGGBBAA.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            // Only '#' forms are read here; Unity also accepts colour names such as "red", which
            // return false in this stub.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#') return false;
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = "";
                foreach (char ch in hex) wide += new string(ch, 2);
                hex = wide;
            }
            if (hex.Length != 6 && hex.Length != 8) return false;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }

    public struct Rect
    {
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }

    public struct Ray
    {
        public Vector3 origin { get; private set; }
        public Vector3 direction { get; private set; }

        internal Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Rad2Deg = 57.29578f;

        public static float Abs(float f) { return Math.Abs(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        internal static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta) return target;
            return current + Math.Sign(target - current) * maxDelta;
        }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    }

    /// <summary>Unity's Random; seeded from GAME_RANDOM_SEED when that is set.</summary>
    public static class Random
    {
        static System.Random rng = NewRng();

        static System.Random NewRng()
        {
            string seed = Environment.GetEnvironmentVariable("GAME_RANDOM_SEED");
            return int.TryParse(seed, out int s) ? new System.Random(s) : new System.Random();
        }

        internal static void Reset() { rng = NewRng(); }

        /// <summary>
        /// NextDouble never returns 1, while Unity's Random.value can also return 1.0.
        /// </summary>
        public static float value { get { return (float)rng.NextDouble(); } }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                    if (v.Magnitude <= 1f) return v;
                }
            }
        }

        /// <summary>Integer range: min inclusive, max exclusive (min when max &lt;= min).</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }
}
