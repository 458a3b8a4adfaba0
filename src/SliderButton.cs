/*
 * A menu button holding a horizontal slider whose value, SliderTransition, runs from 0 to 1.
 * UpdateInput tracks hover, starts a drag when the mouse is clicked inside the button, and ends
 * the drag on release. While dragging, it maps the mouse X onto the width of GetSliderBoundary and
 * calls DoClick whenever the value changes, so the click handler can read SliderTransition. Draw
 * draws only the label.
 */
using SFML.Graphics;
using SFML.System;
using SFML.Window;
using System.Drawing; // Used for intersect

namespace privalia
{
    public class SliderButton : MenuButton
    {
        public float SliderTransition
        {
            get { return sliderTransition; }
        }

        float sliderTransition;
        float lastSliderTransition;
        bool isDragging;

        float chimeTimer;

        public SliderButton(int centerX, int centerY, int Width, int Height, System.EventHandler<System.EventArgs> clickEvent) : base(centerX, centerY, Width, Height, clickEvent)
        {

        }

        /// <summary>
        /// Sets the slider based on the current and max amounts.
        /// </summary>
        /// <param name="curAmount"></param>
        /// <param name="maxAmount"></param>
        public void SetSliderTransition(float curAmount, float maxAmount)
        {
            // 30 of 100 gives 0.3; the result is not clamped here.
            sliderTransition = curAmount / maxAmount;
        }

        public override void UpdateInput(int elapsedTime)
        {
            Rectangle boundary = GetSliderBoundary();
            bool isMouseOver;
            // If it's moused over and mouse left click
            if (InputManager.MousePosX > positionX - width / 2 && InputManager.MousePosX < positionX + width / 2
                && InputManager.MousePosY > positionY - height / 2 && InputManager.MousePosY < positionY + height / 2)
                isMouseOver = true;
            else
                isMouseOver = false;

            // A drag starts only from a click inside the button, but once started it continues
            // outside it until the button is released.
            if (isMouseOver && InputManager.MouseLeftClick)
            {
                isDragging = true;
            }
            else if (InputManager.MouseLeftJustReleased)
            {
                isDragging = false;
            }


            if (isMouseOver)
            {
                // Hover fades in or out through Helpers.Transition at a rate of ±0.2.
                hoverTransition = Helpers.Transition(elapsedTime, hoverTransition, 0.2f);
            }
            else
            {
                hoverTransition = Helpers.Transition(elapsedTime, hoverTransition, -0.2f);
            }

            if (!isDragging)
                return;
            // Moves the slider.
            float mouseX = (float)InputManager.MousePosX - boundary.X;
            if (mouseX < 0)
                mouseX = 0;
            // With a boundary X of 114 and a width of 172, a mouse at 200 gives 86 / 172 = 0.5,
            // and the value is clamped to 0..1.
            this.sliderTransition = Helpers.Clamp(mouseX / boundary.Width, 0, 1);
            // Chimes
            if (lastSliderTransition != sliderTransition)
            {
                chimeTimer -= elapsedTime;
                if (chimeTimer <= 0)
                {
                    chimeTimer = 0.1f;
                }
                this.lastSliderTransition = sliderTransition;
            
                // Fires on every frame in which the value changes, so the handler sees each
                // intermediate value during a drag.
                DoClick();
            }
        }
        /// <summary>
        /// Returns the slider boundary for mouse collision. Just the width of the button - 28
        /// </summary>
        /// <returns></returns>
        public Rectangle GetSliderBoundary()
        {
            // The rectangle is centered on the button. Inflate(-14, 0) trims 14 from each side, so
            // a 200-wide button gives a 172-wide boundary that starts 14 further right.
            Rectangle output = new Rectangle(positionX - width / 2, positionY - height / 2, width, height);
            output.Inflate(-14, 0);
            return output;
        }

        public override void Draw(Vector2f offset)
        {
            DrawLabel(offset);
        }
    }
}
