// Replacement for SFML.Net over CSFML 2.5: Music over sfMusic (streamed from file).
using System;
using System.Runtime.InteropServices;
using SFML.System;

namespace SFML.Audio
{
    public class Music : IDisposable
    {
        internal IntPtr CPointer;

        public Music(string filename)
        {
            CPointer = Interop.CheckLoaded(sfMusic_createFromFile(filename), "music", filename);
        }

        public void Play() { sfMusic_play(CPointer); }

        public void Stop() { sfMusic_stop(CPointer); }

        public SoundStatus Status { get { return sfMusic_getStatus(CPointer); } }

        public bool Loop
        {
            get { return sfMusic_getLoop(CPointer); }
            set { sfMusic_setLoop(CPointer, value); }
        }

        public float Volume
        {
            get { return sfMusic_getVolume(CPointer); }
            set { sfMusic_setVolume(CPointer, value); }
        }

        /// <summary>
        /// Unlike SFML.Net, whose Music also frees its native object from a finalizer, this stub
        /// frees it only here, so an undisposed Music keeps it.
        /// </summary>
        public void Dispose()
        {
            if (CPointer != IntPtr.Zero)
            {
                sfMusic_destroy(CPointer);
                CPointer = IntPtr.Zero;
            }
        }

        const string Lib = "csfml-audio";
        [DllImport(Lib)] static extern IntPtr sfMusic_createFromFile([MarshalAs(UnmanagedType.LPStr)] string filename);
        [DllImport(Lib)] static extern void sfMusic_destroy(IntPtr music);
        [DllImport(Lib)] static extern void sfMusic_play(IntPtr music);
        [DllImport(Lib)] static extern void sfMusic_stop(IntPtr music);
        [DllImport(Lib)] static extern SoundStatus sfMusic_getStatus(IntPtr music);
        [DllImport(Lib)] static extern void sfMusic_setLoop(IntPtr music, bool loop);
        [DllImport(Lib)] static extern bool sfMusic_getLoop(IntPtr music);
        [DllImport(Lib)] static extern void sfMusic_setVolume(IntPtr music, float volume);
        [DllImport(Lib)] static extern float sfMusic_getVolume(IntPtr music);
    }
}
