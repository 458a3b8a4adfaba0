// Replacement for SFML.Net over CSFML 2.5: Text over sfText (strings passed as UTF-32).
using System;
using System.Runtime.InteropServices;
using SFML.System;

namespace SFML.Graphics
{
    public class Text : Drawable
    {
        /// <summary>Values as CSFML's sfTextStyle.</summary>
        [Flags]
        public enum Styles : uint
        {
            Regular = 0,
            Bold = 1 << 0,
            Italic = 1 << 1,
            Underlined = 1 << 2,
            StrikeThrough = 1 << 3
        }

        // Kept so the GC cannot free the font while the native text points to it.
        private Font font;

        public Text(string str, Font font, uint characterSize) : base(sfText_create())
        {
            this.font = font;
            // A null font throws NullReferenceException here, while SFML.Net's Text accepts a null
            // font and hands CSFML a null pointer.
            sfText_setFont(CPointer, font.CPointer);
            sfText_setCharacterSize(CPointer, characterSize);
            DisplayedString = str;
        }

        public string DisplayedString
        {
            get { return Interop.FromUtf32(sfText_getUnicodeString(CPointer)); }
            set { sfText_setUnicodeString(CPointer, Interop.ToUtf32(value)); }
        }

        public Color Color
        {
            get { return sfText_getFillColor(CPointer); }
            set { sfText_setFillColor(CPointer, value); }
        }

        public uint CharacterSize
        {
            get { return sfText_getCharacterSize(CPointer); }
            set { sfText_setCharacterSize(CPointer, value); }
        }

        public Styles Style
        {
            get { return (Styles)sfText_getStyle(CPointer); }
            set { sfText_setStyle(CPointer, (uint)value); }
        }

        public Vector2f Position
        {
            get { return sfText_getPosition(CPointer); }
            set { sfText_setPosition(CPointer, value); }
        }


        public Vector2f Origin
        {
            get { return sfText_getOrigin(CPointer); }
            set { sfText_setOrigin(CPointer, value); }
        }

        public Vector2f FindCharacterPos(uint index)
        {
            return sfText_findCharacterPos(CPointer, (UIntPtr)index);
        }

        public FloatRect GetLocalBounds() { return sfText_getLocalBounds(CPointer); }

        public FloatRect GetGlobalBounds() { return sfText_getGlobalBounds(CPointer); }

        internal override void DrawOn(IntPtr renderWindow)
        {
            // The null states pointer makes CSFML draw with default render states, so no
            // transform, blend mode or shader can be given here, unlike SFML.Net's Draw, which
            // takes RenderStates.
            sfRenderWindow_drawText(renderWindow, CPointer, IntPtr.Zero);
        }

        protected override void Destroy(IntPtr handle) { sfText_destroy(handle); }

        const string Lib = "csfml-graphics";
        [DllImport(Lib)] static extern IntPtr sfText_create();
        [DllImport(Lib)] static extern void sfText_destroy(IntPtr text);
        [DllImport(Lib)] static extern void sfText_setPosition(IntPtr text, Vector2f position);
        [DllImport(Lib)] static extern Vector2f sfText_getPosition(IntPtr text);
        [DllImport(Lib)] static extern void sfText_setOrigin(IntPtr text, Vector2f origin);
        [DllImport(Lib)] static extern Vector2f sfText_getOrigin(IntPtr text);
        [DllImport(Lib)] static extern void sfText_setUnicodeString(IntPtr text, uint[] str);
        [DllImport(Lib)] static extern IntPtr sfText_getUnicodeString(IntPtr text);
        [DllImport(Lib)] static extern void sfText_setFont(IntPtr text, IntPtr font);
        [DllImport(Lib)] static extern void sfText_setCharacterSize(IntPtr text, uint size);
        [DllImport(Lib)] static extern uint sfText_getCharacterSize(IntPtr text);
        [DllImport(Lib)] static extern void sfText_setStyle(IntPtr text, uint style);
        [DllImport(Lib)] static extern uint sfText_getStyle(IntPtr text);
        [DllImport(Lib)] static extern void sfText_setFillColor(IntPtr text, Color color);
        [DllImport(Lib)] static extern Color sfText_getFillColor(IntPtr text);
        [DllImport(Lib)] static extern Vector2f sfText_findCharacterPos(IntPtr text, UIntPtr index);
        [DllImport(Lib)] static extern FloatRect sfText_getLocalBounds(IntPtr text);
        [DllImport(Lib)] static extern FloatRect sfText_getGlobalBounds(IntPtr text);
        [DllImport(Lib)] static extern void sfRenderWindow_drawText(IntPtr w, IntPtr text, IntPtr states);
    }
}
