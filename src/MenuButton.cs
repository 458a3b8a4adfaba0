/*
 * On-screen button built from seven coloured rectangles around an anchor point, with optional name
 * and label text. UpdateInput does the mouse hit test each frame and eases a hover amount up or
 * down. It blends every piece between the normal and hover colour by that amount. On a left click
 * inside, it plays a sound and raises onClick through DoClick. The alignment field decides which
 * point of the box the position refers to, and setting active to false stops both update and
 * drawing.
 */
using SFML.Graphics;
using SFML.System;
using SFML.Window;
using System;

namespace privalia
{
public class MenuButton
{
    /// <summary>
    /// Side length of each rounded corner piece, which is also the width of the side strips.
    /// </summary>
    private const int CORNERSIZE = 8;
    private RectangleShape[] sprites;
    
    private string Name;
    public string name{get{return Name;}}
    public string label;
    protected int positionX, positionY, width, height;
    public int PositionX{get{return positionX;}}
    public int PositionY{get{return positionY;}}
    public int Width{get{return width;}}
    public int Height{get{return height;}}
    protected bool isHovering;
    public bool IsHovering{get{return isHovering;}}
    protected float hoverTransition;
    public float HoverTransition{get{return hoverTransition;}}
    public bool active = true;
    
	public TextAlign alignment = TextAlign.centerCenter;
    private EventHandler<EventArgs> clickHandler;
	public event EventHandler<EventArgs> onClick
	{
		add { clickHandler += value; }
		remove { clickHandler -= value; }
	}
	public int parameter1;
    public int parameter2;
    public string parameterStr1;

    private string[] tooltip;
    public string[] Tooltip{get{return tooltip;}}

    public bool playClickSound;
    private Color buttonColor;
    public Color ButtonColor{get{return buttonColor;}}
    private Color buttonHoverColor;
    public Color ButtonHoverColor{get{return buttonHoverColor;}}

    protected Text nameText;
    private Text labelText;
    private RectangleShape debugbox;

    /// <summary>
    /// Position and size are in pixels, and the handler passed here becomes the first subscriber of
    /// onClick.
    /// </summary>
    public MenuButton(int posX, int posY, int Width, int Height, EventHandler<EventArgs> clickEvent)
    {
        playClickSound = true;
        positionX = posX;
        positionY = posY;
        width = Width;
        height = Height;
        clickHandler = clickEvent;
        buttonColor = Globals.BUTTONCOLOR;
        buttonHoverColor = Globals.BUTTONHOVERCOLOR;

        labelText = new Text(label, TextManager.GetFont(Fonts.Default), 19);
        labelText.Position = new Vector2f(posX, posY);

        debugbox = new RectangleShape(new Vector2f(width, height));
        debugbox.Position = GetTopLeftCorner();
        debugbox.FillColor = new Color(255, 0, 0, 64);

        // Pieces 0-3 are corners, 4 and 5 are the left and right strips, and 6 is the full-height
        // centre strip. For example, at (200,100) with width 100 and height 40, the top-left is
        // (150,80), the strips are 8x24 from y 88, and the centre is 84x40 from x 158.
        sprites = new RectangleShape[7];
        sprites[0] = DrawManager.MakeRectangle("button_corner", new Vector2f(CORNERSIZE, CORNERSIZE));
        sprites[0].Position = GetTopLeftCorner();
        sprites[0].FillColor = buttonColor;
        sprites[1] = DrawManager.MakeRectangle("button_corner", new Vector2f(CORNERSIZE, CORNERSIZE));
        // A negative scale mirrors the corner texture, so a corner placed on the right or bottom
        // edge extends back into the box.
        sprites[1].Position = GetTopLeftCorner() + new Vector2f(width, 0);
        sprites[1].Scale = new Vector2f(-1, 1);
        sprites[1].FillColor = buttonColor;
        sprites[2] = DrawManager.MakeRectangle("button_corner", new Vector2f(CORNERSIZE, CORNERSIZE));
        sprites[2].Position = GetTopLeftCorner() + new Vector2f(0, height);
        sprites[2].Scale = new Vector2f(1, -1);
        sprites[2].FillColor = buttonColor;
        sprites[3] = DrawManager.MakeRectangle("button_corner", new Vector2f(CORNERSIZE, CORNERSIZE));
        sprites[3].Position = GetTopLeftCorner() + new Vector2f(width, height);
        sprites[3].Scale = new Vector2f(-1, -1);
        sprites[3].FillColor = buttonColor;
        
        // Side strips fill only the height between the top and bottom corners.
        sprites[4] = DrawManager.MakeRectangle("blank", new Vector2f(CORNERSIZE, height - CORNERSIZE*2));
        sprites[4].Position = GetTopLeftCorner() + new Vector2f(0, CORNERSIZE);
        sprites[4].FillColor = buttonColor;
        sprites[5] = DrawManager.MakeRectangle("blank", new Vector2f(CORNERSIZE, height - CORNERSIZE*2));
        sprites[5].Position = GetTopLeftCorner() + new Vector2f(width - CORNERSIZE, CORNERSIZE);
        sprites[5].FillColor = buttonColor;
        sprites[6] = DrawManager.MakeRectangle("blank", new Vector2f(width - CORNERSIZE*2, height));
        sprites[6].Position = GetTopLeftCorner() + new Vector2f(CORNERSIZE, 0);
        sprites[6].FillColor = buttonColor;
    }
    
    public virtual void SetName(string value)
    {
        Name = value;
        // The name text is centred on the button position at size 30.
        nameText = TextManager.Make(name, Fonts.Default, 30, new Vector2f(positionX, positionY), TextAlign.centerCenter);
    }
    
    /// <summary>
    /// New colours show on the next UpdateInput, which repaints every piece.
    /// </summary>
    public void SetColor(Color color, Color hoverColor)
    {
        buttonColor = color;
        buttonHoverColor = hoverColor;
    }
    
    public void SetTooltip(string[] tip)
    {
        tooltip = tip;
    }
    public void SetSize(int w, int h)
    {
        width = w;
        height = h;
    }
    /// <summary>
    /// Piece sizes stay as built; only their positions are recomputed from the current alignment,
    /// width and height.
    /// </summary>
    public void SetPosition(int x, int y)
    {
        positionX = x;
        positionY = y;
        sprites[0].Position = GetTopLeftCorner();
        sprites[1].Position = GetTopLeftCorner() + new Vector2f(width, 0);
        sprites[2].Position = GetTopLeftCorner() + new Vector2f(0, height);
        sprites[3].Position = GetTopLeftCorner() + new Vector2f(width, height);
        sprites[4].Position = GetTopLeftCorner() + new Vector2f(0, CORNERSIZE);
        sprites[5].Position = GetTopLeftCorner() + new Vector2f(width - CORNERSIZE, CORNERSIZE);
        sprites[6].Position = GetTopLeftCorner() + new Vector2f(CORNERSIZE, 0);
        if(nameText != null)
        {
			// Re-centring the origin keeps the name text centred on the new position.
			nameText.Origin = new Vector2f(nameText.GetLocalBounds().Width/2, nameText.GetLocalBounds().Height/2);
            nameText.Position = new Vector2f(positionX, positionY);
        }
    }

    /// <summary>
    /// Clears hover at once instead of easing it out.
    /// </summary>
    public void Deselect()
    {
        hoverTransition = 0;
        isHovering = false;
    }

    public virtual void UpdateInput(int elapsedTime)
    {
		if(!active) return;
        Vector2f topLeft = GetTopLeftCorner();
        // The same delta raises hover while inside and lowers it while outside, so fade-in and
        // fade-out run at equal speed.
        float delta = Helpers.GetDelta(elapsedTime, 200);
        if((InputManager.MousePosX > topLeft.X) && (InputManager.MousePosX < topLeft.X + width) &&
            (InputManager.MousePosY > topLeft.Y) && (InputManager.MousePosY < topLeft.Y + height))
        {
                // The hover sound plays only on the frame the pointer enters, and only when
                // playClickSound is set.
                if(!isHovering && playClickSound)
                {
                    AudioManager.PlaySound("clicktiny");
                }
                isHovering = true;
                hoverTransition = Helpers.Clamp(hoverTransition + delta);
                // Clicks are ignored when no handler is attached, so a button without handlers
                // plays no click sound.
                if(InputManager.MouseLeftClick && clickHandler != null)
                {
                    AudioManager.PlaySound("click");
                    DoClick();
                }
        }
        else
        {
            hoverTransition = Helpers.Clamp(hoverTransition - delta);
            isHovering = false;
        }
        // Recolouring runs on every update, inside or outside, so the pieces follow
        // hoverTransition as it fades.
        for(int i = 0; i != sprites.Length; i++)
        {
            sprites[i].FillColor = Helpers.Lerp(buttonColor, buttonHoverColor, hoverTransition);
        }
    }
    
    /// <summary>
    /// Raises onClick with this button as the sender; CheckboxButton calls it after flipping its
    /// state.
    /// </summary>
    public void DoClick()
    {
        if(clickHandler != null) clickHandler(this, new EventArgs());
    }

    /// <summary>
    /// Maps positionX/Y to the box's top-left according to alignment. For example, rightBottom at
    /// (300,200) with size 100x40 gives (200,160).
    /// </summary>
    private Vector2f GetTopLeftCorner()
    {
        if(alignment == TextAlign.centerCenter)
        return new Vector2f(positionX - width/2, positionY - height/2);
        else if(alignment == TextAlign.leftCenter)
        return new Vector2f(positionX, positionY - height/2);
        else if(alignment == TextAlign.rightCenter)
        return new Vector2f(positionX - width, positionY - height/2);
        else if(alignment == TextAlign.leftBottom)
        return new Vector2f(positionX, positionY - height);
        else if(alignment == TextAlign.rightBottom)
        return new Vector2f(positionX - width, positionY - height);
        else if(alignment == TextAlign.centerBottom)
        return new Vector2f(positionX - width/2, positionY - height);
        else if(alignment == TextAlign.rightTop)
        return new Vector2f(positionX - width, positionY);
        else if(alignment == TextAlign.centerTop)
        return new Vector2f(positionX - width/2, positionY);
        // Any alignment not listed above treats the position as the top-left corner itself.
        return new Vector2f(positionX, positionY);
    }

    public virtual void DrawDebug()
    {
        // The debug overlay is brighter while hovered.
        debugbox.FillColor = isHovering ? new Color(255, 128, 128, 128) : new Color(255, 0, 0, 96);
        DrawManager.Draw(debugbox);
    }

    public virtual void Draw()
    {
        Draw(new Vector2f(0,0));
    }

    public virtual void Draw(Vector2f offset)
    {
		// Inactive buttons draw nothing, neither pieces nor text.
		if(!active) return; 
		for(int i = 0; i != sprites.Length; i++)
        {
            if(sprites[i] != null) DrawManager.Draw(sprites[i]);
        }
        DrawName(offset);
        DrawLabel(offset);
    }

    private void DrawName(Vector2f offset)
    {
        if(String.IsNullOrEmpty(name)) return;
        DrawManager.Draw(nameText);
    }

    protected void DrawLabel(Vector2f offset)
    {
        if(String.IsNullOrEmpty(label)) return;
        DrawManager.Draw(labelText);
    }
}
}
