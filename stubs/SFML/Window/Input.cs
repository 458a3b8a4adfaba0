// Replacement for SFML.Net over CSFML 2.5: Keyboard, Mouse and Joystick state queries.
// Values outside CSFML's ranges read as "not pressed" without calling native code.
using System;
using System.Runtime.InteropServices;
using SFML.System;

namespace SFML.Window
{
    public static class Keyboard
    {
        /// <summary>Values as CSFML's sfKeyCode (names as the game uses them).</summary>
        public enum Key
        {
            Unknown = -1,
            A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
            Num0, Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9,
            Escape, LControl, LShift, LAlt, LSystem, RControl, RShift, RAlt, RSystem, Menu,
            LBracket, RBracket, SemiColon, Comma, Period, Quote, Slash, BackSlash, Tilde, Equal,
            Dash, Space, Return, BackSpace, Tab, PageUp, PageDown, End, Home, Insert, Delete,
            Add, Subtract, Multiply, Divide, Left, Right, Up, Down,
            Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
            F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15, Pause
        }

        const int KeyCount = (int)Key.Pause + 1; // sfKeyCount

        public static bool IsKeyPressed(Key key)
        {
            // SFML.Net hands every key value, Key.Unknown included, straight to CSFML; here such
            // values stop at this check.
            if ((int)key < 0 || (int)key >= KeyCount) return false;
            return sfKeyboard_isKeyPressed(key);
        }

        [DllImport("csfml-window")] static extern bool sfKeyboard_isKeyPressed(Key key);
    }

    public static class Mouse
    {
        /// <summary>Values as CSFML's sfMouseButton.</summary>
        public enum Button { Left, Right, Middle, XButton1, XButton2 }

        const int ButtonCount = (int)Button.XButton2 + 1; // sfMouseButtonCount

        public static bool IsButtonPressed(Button button)
        {
            if ((int)button < 0 || (int)button >= ButtonCount) return false;
            return sfMouse_isButtonPressed(button);
        }

        /// <summary>Position relative to the window (always an sfRenderWindow here).</summary>
        public static Vector2i GetPosition(Window relativeTo)
        {
            // A null window throws NullReferenceException here, while SFML.Net returns the desktop
            // position when the window is null.
            return sfMouse_getPositionRenderWindow(relativeTo.CPointer);
        }

        [DllImport("csfml-window")] static extern bool sfMouse_isButtonPressed(Button button);
        [DllImport("csfml-graphics")] static extern Vector2i sfMouse_getPositionRenderWindow(IntPtr relativeTo);
    }

    public static class Joystick
    {
        /// <summary>Values as CSFML's sfJoystickAxis.</summary>
        public enum Axis { X, Y, Z, R, U, V, PovX, PovY }

        const uint Count = 8;        // sfJoystickCount
        const uint ButtonCount = 32; // sfJoystickButtonCount

        public static bool IsConnected(uint joystick)
        {
            if (joystick >= Count) return false;
            return sfJoystick_isConnected(joystick);
        }

        public static bool IsButtonPressed(uint joystick, uint button)
        {
            if (joystick >= Count || button >= ButtonCount) return false;
            return sfJoystick_isButtonPressed(joystick, button);
        }

        public static void Update() { sfJoystick_update(); }

        [DllImport("csfml-window")] static extern bool sfJoystick_isConnected(uint joystick);
        [DllImport("csfml-window")] static extern bool sfJoystick_isButtonPressed(uint joystick, uint button);
        [DllImport("csfml-window")] static extern void sfJoystick_update();
    }
}
