// Replacement for SFML.Net over CSFML 2.5: RenderWindow over sfRenderWindow.
using System;
using System.Runtime.InteropServices;
using SFML.System;
using SFML.Window;

namespace SFML.Graphics
{
    public class RenderWindow : SFML.Window.Window
    {
        public RenderWindow(VideoMode mode, string title, Styles style, ContextSettings settings)
            : base(Create(mode, title, style, settings))
        {
        }

        static IntPtr Create(VideoMode mode, string title, Styles style, ContextSettings settings)
        {
            IntPtr handle = sfRenderWindow_createUnicode(mode, Interop.ToUtf32(title), (uint)style, ref settings);
            if (handle == IntPtr.Zero)
                throw new Exception("Failed to create the render window");
            return handle;
        }

        public void Clear(Color color) { sfRenderWindow_clear(CPointer, color); }

        public void Draw(Drawable drawable) { drawable.DrawOn(CPointer); }

        public unsafe void Draw(Vertex[] vertices, PrimitiveType type)
        {
            // A null or empty array draws nothing here, whereas SFML.Net reads the array's length
            // first, so a null array throws there.
            if (vertices == null || vertices.Length == 0) return;
            fixed (Vertex* p = vertices)
                sfRenderWindow_drawPrimitives(CPointer, (IntPtr)p, (UIntPtr)(uint)vertices.Length, type, IntPtr.Zero);
        }

        public void PushGLStates() { sfRenderWindow_pushGLStates(CPointer); }

        public void PopGLStates() { sfRenderWindow_popGLStates(CPointer); }

        const string Lib = "csfml-graphics";
        [DllImport(Lib)] static extern IntPtr sfRenderWindow_createUnicode(VideoMode mode, uint[] title, uint style, ref ContextSettings settings);
        [DllImport(Lib)] static extern void sfRenderWindow_clear(IntPtr w, Color color);
        [DllImport(Lib)] static extern void sfRenderWindow_drawPrimitives(IntPtr w, IntPtr vertices, UIntPtr count, PrimitiveType type, IntPtr states);
        [DllImport(Lib)] static extern void sfRenderWindow_pushGLStates(IntPtr w);
        [DllImport(Lib)] static extern void sfRenderWindow_popGLStates(IntPtr w);
    }
}
