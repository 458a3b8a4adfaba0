/*
 * A MenuButton drawn as one rectangle at its construction position, sized from the base class's
 * width and height. The rectangle is filled with a sprite region of sheet01 through SetRect, or
 * with a plain color through SetRectColor, and Draw shows only this rectangle.
 */
using SFML.Graphics;
using SFML.System;
using System;

namespace privalia
{
    public class RectButton : MenuButton
    {
        RectangleShape rectangle;

        public RectButton(int posX, int posY, int Width, int Height, EventHandler<EventArgs> clickEvent) : base (posX, posY, Width, Height, clickEvent)
        {
            alignment = TextAlign.leftTop;

            rectangle = new RectangleShape();
            rectangle.Position = new Vector2f(posX, posY);
            rectangle.Size = new Vector2f(width, height);
        }

        public void SetRect(string spriteName)
        {
            rectangle.Texture = DrawManager.GetImage("sheet01");
            rectangle.TextureRect = DrawManager.GetSpriteTextureRect(spriteName);
        }

        public void SetRectColor(Color color)
        {
            rectangle.FillColor = color;
        }

        public override void Draw()
        {
            DrawManager.Draw(rectangle);
        }
    }
}
