// Replacement for SFML.Net over CSFML 2.5: Texture over sfTexture.
using System;
using System.Runtime.InteropServices;
using SFML.System;

namespace SFML.Graphics
{
    public class Texture : IDisposable
    {
        internal IntPtr CPointer;

        public Texture(string filename)
        {
            // A failed load throws a plain Exception from Interop.CheckLoaded, where SFML.Net
            // throws LoadingFailedException.
            CPointer = Interop.CheckLoaded(sfTexture_createFromFile(filename, IntPtr.Zero), "texture", filename);
        }

        public bool Smooth
        {
            get { return sfTexture_isSmooth(CPointer); }
            set { sfTexture_setSmooth(CPointer, value); }
        }

        public Vector2u Size { get { return sfTexture_getSize(CPointer); } }

        /// <summary>Binds the texture for raw OpenGL drawing (null unbinds).</summary>
        public static void Bind(Texture texture)
        {
            sfTexture_bind(texture == null ? IntPtr.Zero : texture.CPointer);
        }

        public void Dispose()
        {
            if (CPointer != IntPtr.Zero)
            {
                sfTexture_destroy(CPointer);
                CPointer = IntPtr.Zero;
            }
        }

        const string Lib = "csfml-graphics";
        [DllImport(Lib)] static extern IntPtr sfTexture_createFromFile([MarshalAs(UnmanagedType.LPStr)] string filename, IntPtr area);
        [DllImport(Lib)] static extern void sfTexture_destroy(IntPtr texture);
        [DllImport(Lib)] static extern Vector2u sfTexture_getSize(IntPtr texture);
        [DllImport(Lib)] static extern void sfTexture_setSmooth(IntPtr texture, bool smooth);
        [DllImport(Lib)] static extern bool sfTexture_isSmooth(IntPtr texture);
        [DllImport(Lib)] static extern void sfTexture_bind(IntPtr texture);
    }
}
