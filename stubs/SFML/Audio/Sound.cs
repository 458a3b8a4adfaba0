// Replacement for SFML.Net over CSFML 2.5: Sound, SoundBuffer and SoundStatus over
// sfSound, sfSoundBuffer and sfSoundStatus.
using System;
using System.Runtime.InteropServices;
using SFML.System;

namespace SFML.Audio
{
    /// <summary>Values as CSFML's sfSoundStatus.</summary>
    public enum SoundStatus { Stopped, Paused, Playing }

    public class SoundBuffer : IDisposable
    {
        internal IntPtr CPointer;

        public SoundBuffer(string filename)
        {
            CPointer = Interop.CheckLoaded(sfSoundBuffer_createFromFile(filename), "sound buffer", filename);
        }

        /// <summary>
        /// No finalizer calls this, unlike SFML.Net, so a sound buffer that is never disposed keeps
        /// its native samples.
        /// </summary>
        public void Dispose()
        {
            if (CPointer != IntPtr.Zero)
            {
                sfSoundBuffer_destroy(CPointer);
                CPointer = IntPtr.Zero;
            }
        }

        [DllImport("csfml-audio")] static extern IntPtr sfSoundBuffer_createFromFile([MarshalAs(UnmanagedType.LPStr)] string filename);
        [DllImport("csfml-audio")] static extern void sfSoundBuffer_destroy(IntPtr buffer);
    }

    public class Sound : IDisposable
    {
        internal IntPtr CPointer;
        // Kept so the GC cannot free the buffer while the native sound plays it.
        private SoundBuffer buffer;

        public Sound()
        {
            CPointer = sfSound_create();
        }

        public SoundBuffer SoundBuffer
        {
            get { return buffer; }
            set
            {
                buffer = value;
                sfSound_setBuffer(CPointer, value == null ? IntPtr.Zero : value.CPointer);
            }
        }

        public void Play() { sfSound_play(CPointer); }

        public SoundStatus Status { get { return sfSound_getStatus(CPointer); } }

        public float Pitch
        {
            get { return sfSound_getPitch(CPointer); }
            set { sfSound_setPitch(CPointer, value); }
        }

        public float Volume
        {
            get { return sfSound_getVolume(CPointer); }
            set { sfSound_setVolume(CPointer, value); }
        }

        public bool RelativeToListener
        {
            get { return sfSound_isRelativeToListener(CPointer); }
            set { sfSound_setRelativeToListener(CPointer, value); }
        }

        /// <summary>
        /// Unlike SFML.Net's Sound, which a finalizer also destroys, this stub frees the native
        /// sound only when Dispose is called; an undisposed Sound stays allocated.
        /// </summary>
        public void Dispose()
        {
            if (CPointer != IntPtr.Zero)
            {
                sfSound_destroy(CPointer);
                CPointer = IntPtr.Zero;
            }
        }

        const string Lib = "csfml-audio";
        [DllImport(Lib)] static extern IntPtr sfSound_create();
        [DllImport(Lib)] static extern void sfSound_destroy(IntPtr sound);
        [DllImport(Lib)] static extern void sfSound_play(IntPtr sound);
        [DllImport(Lib)] static extern void sfSound_setBuffer(IntPtr sound, IntPtr buffer);
        [DllImport(Lib)] static extern SoundStatus sfSound_getStatus(IntPtr sound);
        [DllImport(Lib)] static extern void sfSound_setPitch(IntPtr sound, float pitch);
        [DllImport(Lib)] static extern float sfSound_getPitch(IntPtr sound);
        [DllImport(Lib)] static extern void sfSound_setVolume(IntPtr sound, float volume);
        [DllImport(Lib)] static extern float sfSound_getVolume(IntPtr sound);
        [DllImport(Lib)] static extern void sfSound_setRelativeToListener(IntPtr sound, bool relative);
        [DllImport(Lib)] static extern bool sfSound_isRelativeToListener(IntPtr sound);
    }
}
