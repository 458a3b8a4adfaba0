// Replacement for SFML.Net over CSFML 2.5: vector structs laid out as sfVector2f/2i/2u/3f.
using System.Runtime.InteropServices;

namespace SFML.System
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2f
    {
        public float X;
        public float Y;

        public Vector2f(float x, float y) { X = x; Y = y; }

        /// <summary>
        /// This stub defines only addition, while SFML.Net's Vector2f also has subtraction and
        /// multiplication by a float.
        /// </summary>
        public static Vector2f operator +(Vector2f a, Vector2f b) { return new Vector2f(a.X + b.X, a.Y + b.Y); }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2i
    {
        public int X;
        public int Y;

        public Vector2i(int x, int y) { X = x; Y = y; }

        public static Vector2i operator +(Vector2i a, Vector2i b) { return new Vector2i(a.X + b.X, a.Y + b.Y); }
        public static bool operator ==(Vector2i a, Vector2i b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2i a, Vector2i b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Vector2i && this == (Vector2i)obj; }
        public override int GetHashCode() { return X * 397 ^ Y; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2u
    {
        public uint X;
        public uint Y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3f
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }
    }
}
