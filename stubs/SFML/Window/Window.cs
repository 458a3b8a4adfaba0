// Replacement for SFML.Net over CSFML 2.5: Window base class and its event arguments.
// The game only ever creates RenderWindows, so the handle is always an sfRenderWindow*.
using System;
using System.Runtime.InteropServices;
using SFML.System;

namespace SFML.Window
{
    public class KeyEventArgs : EventArgs
    {
        public Keyboard.Key Code;
    }

    public class TextEventArgs : EventArgs
    {
        public string Unicode;
    }

    public class MouseWheelEventArgs : EventArgs
    {
        public int Delta;
    }

    public class JoystickMoveEventArgs : EventArgs
    {
        public uint JoystickId;
        public Joystick.Axis Axis;
        public float Position;
    }

    public abstract class Window : IDisposable
    {
        /// <summary>Native sfRenderWindow*.</summary>
        internal IntPtr CPointer;

        public event EventHandler Closed;
        public event EventHandler LostFocus;
        public event EventHandler GainedFocus;
        public event EventHandler<TextEventArgs> TextEntered;
        public event EventHandler<KeyEventArgs> KeyPressed;
        public event EventHandler<MouseWheelEventArgs> MouseWheelMoved;
        public event EventHandler<JoystickMoveEventArgs> JoystickMoved;

        protected Window(IntPtr renderWindow)
        {
            CPointer = renderWindow;
        }

        public bool IsOpen { get { return sfRenderWindow_isOpen(CPointer); } }

        public void Close() { sfRenderWindow_close(CPointer); }

        public void Display() { sfRenderWindow_display(CPointer); }

        public Vector2i Position
        {
            get { return sfRenderWindow_getPosition(CPointer); }
            set { sfRenderWindow_setPosition(CPointer, value); }
        }

        public Vector2u Size { get { return sfRenderWindow_getSize(CPointer); } }

        public void SetTitle(string title)
        {
            uint[] utf32 = Interop.ToUtf32(title);
            sfRenderWindow_setUnicodeTitle(CPointer, utf32);
        }

        /// <summary>pixels: width*height*4 RGBA bytes.</summary>
        public void SetIcon(uint width, uint height, byte[] pixels)
        {
            if (pixels == null || pixels.Length < width * height * 4)
                throw new ArgumentException("SetIcon: pixel array is smaller than width*height*4");
            sfRenderWindow_setIcon(CPointer, width, height, pixels);
        }

        public void SetMouseCursorVisible(bool show) { sfRenderWindow_setMouseCursorVisible(CPointer, show); }

        public void SetVerticalSyncEnabled(bool enable) { sfRenderWindow_setVerticalSyncEnabled(CPointer, enable); }

        public void SetFramerateLimit(uint limit) { sfRenderWindow_setFramerateLimit(CPointer, limit); }

        public bool SetActive() { return sfRenderWindow_setActive(CPointer, true); }

        /// <summary>Polls every pending sfEvent and raises the matching C# event.</summary>
        public unsafe void DispatchEvents()
        {
            // sfEvent is a union whose largest member (sfKeyEvent) is 6 ints.
            int* ev = stackalloc int[8];
            while (sfRenderWindow_pollEvent(CPointer, (IntPtr)ev))
            {
                // Only these seven event types raise a C# event; any other polled event, such as a
                // resize or a key release, is dropped here, while SFML.Net raises an event for
                // each type.
                switch (ev[0])
                {
                    case EvtClosed:
                        if (Closed != null) Closed(this, EventArgs.Empty);
                        break;
                    case EvtLostFocus:
                        if (LostFocus != null) LostFocus(this, EventArgs.Empty);
                        break;
                    case EvtGainedFocus:
                        if (GainedFocus != null) GainedFocus(this, EventArgs.Empty);
                        break;
                    case EvtTextEntered:
                        if (TextEntered != null)
                            TextEntered(this, new TextEventArgs { Unicode = Interop.FromCodePoint((uint)ev[1]) });
                        break;
                    case EvtKeyPressed:
                        if (KeyPressed != null)
                            KeyPressed(this, new KeyEventArgs { Code = (Keyboard.Key)ev[1] });
                        break;
                    case EvtMouseWheelMoved:
                        if (MouseWheelMoved != null)
                            MouseWheelMoved(this, new MouseWheelEventArgs { Delta = ev[1] });
                        break;
                    case EvtJoystickMoved:
                        if (JoystickMoved != null)
                            JoystickMoved(this, new JoystickMoveEventArgs
                            {
                                JoystickId = (uint)ev[1],
                                Axis = (Joystick.Axis)ev[2],
                                Position = *(float*)(ev + 3)
                            });
                        break;
                }
            }
        }

        public virtual void Dispose()
        {
            if (CPointer != IntPtr.Zero)
            {
                sfRenderWindow_destroy(CPointer);
                CPointer = IntPtr.Zero;
            }
        }

        // sfEventType values used here
        const int EvtClosed = 0, EvtLostFocus = 2, EvtGainedFocus = 3, EvtTextEntered = 4,
                  EvtKeyPressed = 5, EvtMouseWheelMoved = 7, EvtJoystickMoved = 16;

        const string Lib = "csfml-graphics";
        [DllImport(Lib)] static extern void sfRenderWindow_destroy(IntPtr w);
        [DllImport(Lib)] static extern void sfRenderWindow_close(IntPtr w);
        [DllImport(Lib)] static extern bool sfRenderWindow_isOpen(IntPtr w);
        [DllImport(Lib)] static extern bool sfRenderWindow_pollEvent(IntPtr w, IntPtr ev);
        [DllImport(Lib)] static extern Vector2i sfRenderWindow_getPosition(IntPtr w);
        [DllImport(Lib)] static extern void sfRenderWindow_setPosition(IntPtr w, Vector2i position);
        [DllImport(Lib)] static extern Vector2u sfRenderWindow_getSize(IntPtr w);
        [DllImport(Lib)] static extern void sfRenderWindow_setUnicodeTitle(IntPtr w, uint[] title);
        [DllImport(Lib)] static extern void sfRenderWindow_setIcon(IntPtr w, uint width, uint height, byte[] pixels);
        [DllImport(Lib)] static extern void sfRenderWindow_setVerticalSyncEnabled(IntPtr w, bool enabled);
        [DllImport(Lib)] static extern void sfRenderWindow_setMouseCursorVisible(IntPtr w, bool show);
        [DllImport(Lib)] static extern void sfRenderWindow_setFramerateLimit(IntPtr w, uint limit);
        [DllImport(Lib)] static extern bool sfRenderWindow_setActive(IntPtr w, bool active);
        [DllImport(Lib)] static extern void sfRenderWindow_display(IntPtr w);
    }
}
