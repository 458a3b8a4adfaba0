// Replacement for SFML.Net over CSFML 2.5: common base of the objects RenderWindow.Draw accepts.
using System;

namespace SFML.Graphics
{
    public abstract class Drawable : IDisposable
    {
        /// <summary>Native sfText*, sfSprite* or sfRectangleShape*.</summary>
        internal IntPtr CPointer;

        internal Drawable(IntPtr handle) { CPointer = handle; }

        /// <summary>Draws with default render states onto an sfRenderWindow*.</summary>
        internal abstract void DrawOn(IntPtr renderWindow);

        protected abstract void Destroy(IntPtr handle);

        /// <summary>
        /// The game makes throwaway texts and shapes every frame without disposing them, so the
        /// native object is also freed when the collector finds the wrapper unreachable.
        /// </summary>
        ~Drawable() { Dispose(); }

        public void Dispose()
        {
            if (CPointer != IntPtr.Zero)
            {
                Destroy(CPointer);
                CPointer = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }
    }
}
