// Replacement for SFML.Net over CSFML 2.5: value types laid out as sfColor, sfIntRect,
// sfFloatRect, sfVertex and sfPrimitiveType.
using System.Runtime.InteropServices;
using SFML.System;

namespace SFML.Graphics
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(byte red, byte green, byte blue) : this(red, green, blue, 255) { }

        public Color(byte red, byte green, byte blue, byte alpha)
        {
            R = red; G = green; B = blue; A = alpha;
        }

        /// <summary>
        /// This stub defines only the Black and White colours, while SFML.Net's Color also offers
        /// Red, Green, Blue, Yellow, Magenta, Cyan and Transparent.
        /// </summary>
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color White = new Color(255, 255, 255);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct IntRect
    {
        public int Left;
        public int Top;
        public int Width;
        public int Height;

        public IntRect(int left, int top, int width, int height)
        {
            Left = left; Top = top; Width = width; Height = height;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FloatRect
    {
        public float Left;
        public float Top;
        public float Width;
        public float Height;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vertex
    {
        public Vector2f Position;
        public Color Color;
        public Vector2f TexCoords;

        public Vertex(Vector2f position, Color color)
        {
            Position = position;
            Color = color;
            TexCoords = new Vector2f(0, 0);
        }
    }

    public enum PrimitiveType
    {
        Points, Lines, LineStrip, Triangles, TriangleStrip, TriangleFan, Quads
    }
}
