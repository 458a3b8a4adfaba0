// Replacement for SFML.Net over CSFML 2.5: Image over sfImage.
using System;
using System.Runtime.InteropServices;
using SFML.System;

namespace SFML.Graphics
{
    public class Image : IDisposable
    {
        internal IntPtr CPointer;

        public Image(string filename)
        {
            CPointer = Interop.CheckLoaded(sfImage_createFromFile(filename), "image", filename);
        }

        public Vector2u Size { get { return sfImage_getSize(CPointer); } }

        /// <summary>A copy of the RGBA pixels, width*height*4 bytes.</summary>
        public byte[] Pixels
        {
            get
            {
                Vector2u size = Size;
                var pixels = new byte[size.X * size.Y * 4];
                if (pixels.Length > 0)
                    Marshal.Copy(sfImage_getPixelsPtr(CPointer), pixels, 0, pixels.Length);
                return pixels;
            }
        }

        /// <summary>
        /// SFML.Net also frees an image from a finalizer; this stub frees it only when Dispose is
        /// called.
        /// </summary>
        public void Dispose()
        {
            if (CPointer != IntPtr.Zero)
            {
                sfImage_destroy(CPointer);
                CPointer = IntPtr.Zero;
            }
        }

        const string Lib = "csfml-graphics";
        [DllImport(Lib)] static extern IntPtr sfImage_createFromFile([MarshalAs(UnmanagedType.LPStr)] string filename);
        [DllImport(Lib)] static extern void sfImage_destroy(IntPtr image);
        [DllImport(Lib)] static extern Vector2u sfImage_getSize(IntPtr image);
        [DllImport(Lib)] static extern IntPtr sfImage_getPixelsPtr(IntPtr image);
    }
}
