// Replacement for SFML.Net over CSFML 2.5: VideoMode, Styles and ContextSettings
// laid out as sfVideoMode, sfWindowStyle and sfContextSettings.
using System.Runtime.InteropServices;

namespace SFML.Window
{
    [StructLayout(LayoutKind.Sequential)]
    public struct VideoMode
    {
        public uint Width;
        public uint Height;
        private uint bitsPerPixel;

        public VideoMode(uint width, uint height, uint bpp = 32)
        {
            Width = width;
            Height = height;
            bitsPerPixel = bpp;
        }

        public bool IsValid() { return sfVideoMode_isValid(this); }

        public static VideoMode DesktopMode { get { return sfVideoMode_getDesktopMode(); } }

        [DllImport("csfml-window")] static extern VideoMode sfVideoMode_getDesktopMode();
        [DllImport("csfml-window")] static extern bool sfVideoMode_isValid(VideoMode mode);
    }

    [global::System.Flags]
    public enum Styles : uint
    {
        None = 0,
        Titlebar = 1 << 0,
        Resize = 1 << 1,
        Close = 1 << 2,
        Fullscreen = 1 << 3,
        Default = Titlebar | Resize | Close
    }

    /// <summary>Same layout as CSFML 2.5's sfContextSettings (7 fields).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ContextSettings
    {
        public uint DepthBits;
        /// <summary>
        /// Only DepthBits can be set from C#; no code here assigns the six private fields, so they
        /// stay zero, while SFML.Net makes every field public.
        /// </summary>
        private uint stencilBits;
        private uint antialiasingLevel;
        private uint majorVersion;
        private uint minorVersion;
        private uint attributeFlags;
        private int sRgbCapable;
    }
}
