/*
 * Menu button that toggles a checked flag on click and plays a sound chosen by the old state. It
 * then fires the click handlers, so they read the new state. Hover and check amounts ease in and
 * out on each update, and drawing shows only the label.
 */
using SFML.System;
using System;

namespace privalia
{	
public class CheckboxButton : MenuButton
{
    private bool isChecked;
    public bool IsChecked{get{return isChecked;}}
    private float checkTransition;

    public CheckboxButton(int centerX, int centerY, int Width, int Height, EventHandler<EventArgs> clickEvent) : base(centerX, centerY, Width, Height, clickEvent)
    {
    }	

    public void SetCheck(bool value)
    {
        isChecked = value;
    }

    public override void UpdateInput(int elapsedTime)
    {
        // The hit test is always centred on the position, whatever the inherited alignment field
        // says, and it does not consult the active flag.
        if((InputManager.MousePosX > positionX - width/2) && (InputManager.MousePosX < positionX + width/2) &&
            (InputManager.MousePosY > positionY - height/2) && (InputManager.MousePosY < positionY + height/2))
        {
                isHovering = true;
                hoverTransition = Helpers.Clamp(hoverTransition + Helpers.GetDelta(elapsedTime, 0.2f));
        }
        else
        {
            hoverTransition = Helpers.Clamp(hoverTransition - Helpers.GetDelta(elapsedTime, 0.3f));
            isHovering = false;
        }

        // A positive rate eases toward checked and a negative rate toward unchecked;
        // Helpers.Transition does the stepping.
        if(isChecked)
        checkTransition = Helpers.Transition(elapsedTime, checkTransition, 0.25f);
        else
        checkTransition = Helpers.Transition(elapsedTime, checkTransition, -0.2f);

        if(isHovering && InputManager.MouseLeftClick)
        {
            if(isChecked) AudioManager.PlaySound("minedelete");
            else AudioManager.PlaySound("clicktiny");
            isChecked = !isChecked;
            DoClick();
        }
    }

    public override void Draw(Vector2f offset)
    {
    
        DrawLabel(offset);
    }
}
}
