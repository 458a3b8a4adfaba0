/*
 * Keeps a single cursor sprite that Draw places at the mouse position reported by InputManager
 * each frame, but only after SetDrawMouseCursor(true) has been called. Initialize must run before
 * Draw, because Draw uses the sprite it creates; the load screen calls Initialize in its last
 * loading step and turns drawing on only when loading ends.
 */
using SFML.Window;
using SFML.Graphics;
using SFML.System;
using SFML.Audio;

namespace privalia
{
    /// <summary>
    /// Static class for storing volatile mouse cursor info.
    /// </summary>
    public static class CursorManager
    {
        private static bool drawMouseCursor;

        private static string mouseImage;
        private static Vector2f mouseOrigin;

        private static Sprite sprite;

        /// <summary>
        /// Should be called only on game startup.
        /// </summary>
        public static void Initialize()
        {
            mouseImage = "cursor";
            mouseOrigin = new Vector2f(0, 0);

            sprite = DrawManager.MakeSprite(mouseImage);
        }

        public static void SetDrawMouseCursor(bool value)
        {
            drawMouseCursor = value;
        }

        public static void Draw(int elapsedTime)
        {
            if (!drawMouseCursor)
            {
                return;
            }

            sprite.Position = new Vector2f(InputManager.MousePosX, InputManager.MousePosY);
            DrawManager.Draw(sprite);
        }
    }
}
