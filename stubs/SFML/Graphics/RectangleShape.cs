// Replacement for SFML.Net over CSFML 2.5: RectangleShape over sfRectangleShape.
using System;
using System.Runtime.InteropServices;
using SFML.System;

namespace SFML.Graphics
{
    /// <summary>
    /// This stub lacks several members of SFML.Net's RectangleShape, such as Rotation,
    /// GetGlobalBounds and the copy constructor, which that class gets from Shape and Transformable
    /// or declares itself.
    /// </summary>
    public class RectangleShape : Drawable
    {
        // Kept so the GC cannot free the texture while the native shape points to it.
        private Texture texture;

        public RectangleShape() : base(sfRectangleShape_create())
        {
        }

        public RectangleShape(Vector2f size) : this()
        {
            Size = size;
        }

        public Vector2f Size
        {
            get { return sfRectangleShape_getSize(CPointer); }
            set { sfRectangleShape_setSize(CPointer, value); }
        }

        public Texture Texture
        {
            get { return texture; }
            set
            {
                texture = value;
                sfRectangleShape_setTexture(CPointer, value == null ? IntPtr.Zero : value.CPointer, false);
            }
        }

        public IntRect TextureRect
        {
            get { return sfRectangleShape_getTextureRect(CPointer); }
            set { sfRectangleShape_setTextureRect(CPointer, value); }
        }

        public Color FillColor
        {
            get { return sfRectangleShape_getFillColor(CPointer); }
            set { sfRectangleShape_setFillColor(CPointer, value); }
        }

        public Color OutlineColor
        {
            get { return sfRectangleShape_getOutlineColor(CPointer); }
            set { sfRectangleShape_setOutlineColor(CPointer, value); }
        }

        public float OutlineThickness
        {
            get { return sfRectangleShape_getOutlineThickness(CPointer); }
            set { sfRectangleShape_setOutlineThickness(CPointer, value); }
        }

        public Vector2f Position
        {
            get { return sfRectangleShape_getPosition(CPointer); }
            set { sfRectangleShape_setPosition(CPointer, value); }
        }

        public Vector2f Scale
        {
            get { return sfRectangleShape_getScale(CPointer); }
            set { sfRectangleShape_setScale(CPointer, value); }
        }

        public Vector2f Origin
        {
            get { return sfRectangleShape_getOrigin(CPointer); }
            set { sfRectangleShape_setOrigin(CPointer, value); }
        }

        internal override void DrawOn(IntPtr renderWindow)
        {
            sfRenderWindow_drawRectangleShape(renderWindow, CPointer, IntPtr.Zero);
        }

        protected override void Destroy(IntPtr handle) { sfRectangleShape_destroy(handle); }

        const string Lib = "csfml-graphics";
        [DllImport(Lib)] static extern IntPtr sfRectangleShape_create();
        [DllImport(Lib)] static extern void sfRectangleShape_destroy(IntPtr shape);
        [DllImport(Lib)] static extern void sfRectangleShape_setSize(IntPtr shape, Vector2f size);
        [DllImport(Lib)] static extern Vector2f sfRectangleShape_getSize(IntPtr shape);
        [DllImport(Lib)] static extern void sfRectangleShape_setTexture(IntPtr shape, IntPtr texture, bool resetRect);
        [DllImport(Lib)] static extern void sfRectangleShape_setTextureRect(IntPtr shape, IntRect rect);
        [DllImport(Lib)] static extern IntRect sfRectangleShape_getTextureRect(IntPtr shape);
        [DllImport(Lib)] static extern void sfRectangleShape_setFillColor(IntPtr shape, Color color);
        [DllImport(Lib)] static extern Color sfRectangleShape_getFillColor(IntPtr shape);
        [DllImport(Lib)] static extern void sfRectangleShape_setOutlineColor(IntPtr shape, Color color);
        [DllImport(Lib)] static extern Color sfRectangleShape_getOutlineColor(IntPtr shape);
        [DllImport(Lib)] static extern void sfRectangleShape_setOutlineThickness(IntPtr shape, float thickness);
        [DllImport(Lib)] static extern float sfRectangleShape_getOutlineThickness(IntPtr shape);
        [DllImport(Lib)] static extern void sfRectangleShape_setPosition(IntPtr shape, Vector2f position);
        [DllImport(Lib)] static extern Vector2f sfRectangleShape_getPosition(IntPtr shape);
        [DllImport(Lib)] static extern void sfRectangleShape_setScale(IntPtr shape, Vector2f scale);
        [DllImport(Lib)] static extern Vector2f sfRectangleShape_getScale(IntPtr shape);
        [DllImport(Lib)] static extern void sfRectangleShape_setOrigin(IntPtr shape, Vector2f origin);
        [DllImport(Lib)] static extern Vector2f sfRectangleShape_getOrigin(IntPtr shape);
        [DllImport(Lib)] static extern void sfRenderWindow_drawRectangleShape(IntPtr w, IntPtr shape, IntPtr states);
    }
}
