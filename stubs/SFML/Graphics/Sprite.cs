// Replacement for SFML.Net over CSFML 2.5: Sprite over sfSprite.
using System;
using System.Runtime.InteropServices;
using SFML.System;

namespace SFML.Graphics
{
    public class Sprite : Drawable
    {
        // Kept so the GC cannot free the texture while the native sprite points to it.
        private Texture texture;

        /// <summary>
        /// A null texture throws here when its handle is read, whereas SFML.Net's Sprite hands a
        /// null texture on to CSFML as no texture.
        /// </summary>
        public Sprite(Texture texture) : base(sfSprite_create())
        {
            this.texture = texture;
            sfSprite_setTexture(CPointer, texture.CPointer, true);
        }

        public Sprite(Texture texture, IntRect rectangle) : this(texture)
        {
            sfSprite_setTextureRect(CPointer, rectangle);
        }

        public Color Color
        {
            get { return sfSprite_getColor(CPointer); }
            set { sfSprite_setColor(CPointer, value); }
        }

        public Vector2f Position
        {
            get { return sfSprite_getPosition(CPointer); }
            set { sfSprite_setPosition(CPointer, value); }
        }



        internal override void DrawOn(IntPtr renderWindow)
        {
            sfRenderWindow_drawSprite(renderWindow, CPointer, IntPtr.Zero);
        }

        protected override void Destroy(IntPtr handle) { sfSprite_destroy(handle); }

        const string Lib = "csfml-graphics";
        [DllImport(Lib)] static extern IntPtr sfSprite_create();
        [DllImport(Lib)] static extern void sfSprite_destroy(IntPtr sprite);
        [DllImport(Lib)] static extern void sfSprite_setTexture(IntPtr sprite, IntPtr texture, bool resetRect);
        [DllImport(Lib)] static extern void sfSprite_setTextureRect(IntPtr sprite, IntRect rectangle);
        [DllImport(Lib)] static extern void sfSprite_setColor(IntPtr sprite, Color color);
        [DllImport(Lib)] static extern Color sfSprite_getColor(IntPtr sprite);
        [DllImport(Lib)] static extern void sfSprite_setPosition(IntPtr sprite, Vector2f position);
        [DllImport(Lib)] static extern Vector2f sfSprite_getPosition(IntPtr sprite);
        [DllImport(Lib)] static extern void sfRenderWindow_drawSprite(IntPtr w, IntPtr sprite, IntPtr states);
    }
}
