// Stand-in for Unity's math types: Vector3, Vector2, Color, Quaternion, Rect, Mathf and Random, as Unity defines them.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public void Normalize()
        {
            float m = magnitude;
            this = m > 1e-5f ? new Vector3(x / m, y / m, z / m) : zero;
        }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return a + (b - a) * t;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        // Unity's Euler order: z, then x, then y (degrees).
        internal static Quaternion FromEuler(Vector3 e)
        {
            const float half = (float)(Math.PI / 360.0);
            Quaternion qx = new Quaternion((float)Math.Sin(e.x * half), 0f, 0f, (float)Math.Cos(e.x * half));
            Quaternion qy = new Quaternion(0f, (float)Math.Sin(e.y * half), 0f, (float)Math.Cos(e.y * half));
            Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(e.z * half), (float)Math.Cos(e.z * half));
            return Mul(Mul(qy, qx), qz);
        }

        internal Vector3 ToEuler()
        {
            const double deg = 180.0 / Math.PI;
            double sinX = Math.Max(-1.0, Math.Min(1.0, 2.0 * (w * x - y * z)));
            double ex = Math.Asin(sinX);
            double ey = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
            double ez = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
            return new Vector3((float)(ex * deg), (float)(ey * deg), (float)(ez * deg));
        }

        static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
    }

    // Only handed to GUI, which draws nothing.
    public struct Rect
    {
        /// <summary>
        /// The arguments are dropped. Unity's Rect keeps its position and size.
        /// </summary>
        public Rect(float x, float y, float w, float h) { }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }

        public static float Clamp(float v, float a, float b) { return v < a ? a : v > b ? b : v; }

        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float Min(float a, float b) { return a < b ? a : b; }

        public static int Min(int a, int b) { return a < b ? a : b; }

        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }

        // Halves go to the even integer, as Unity's does.
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        // max is exclusive; Range(5, 5) is 5.
        public static int Range(int a, int b) { return b <= a ? a : rng.Next(a, b); }

        // Both ends inclusive.
        public static float Range(float a, float b) { return a + (float)(rng.Next() / (double)(int.MaxValue - 1)) * (b - a); }
    }
}
