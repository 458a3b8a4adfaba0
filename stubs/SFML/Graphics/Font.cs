// Replacement for SFML.Net over CSFML 2.5: Font over sfFont.
using System;
using System.Runtime.InteropServices;
using SFML.System;

namespace SFML.Graphics
{
    public class Font : IDisposable
    {
        internal IntPtr CPointer;

        public Font(string filename)
        {
            CPointer = Interop.CheckLoaded(sfFont_createFromFile(filename), "font", filename);
        }

        /// <summary>
        /// Unlike SFML.Net, no finalizer calls this, so an undisposed font is never freed.
        /// </summary>
        public void Dispose()
        {
            if (CPointer != IntPtr.Zero)
            {
                sfFont_destroy(CPointer);
                CPointer = IntPtr.Zero;
            }
        }

        [DllImport("csfml-graphics")] static extern IntPtr sfFont_createFromFile([MarshalAs(UnmanagedType.LPStr)] string filename);
        [DllImport("csfml-graphics")] static extern void sfFont_destroy(IntPtr font);
    }
}
