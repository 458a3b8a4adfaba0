/*
 * Single-line or multi-line text editor driven by InputManager each frame. Update inserts typed
 * characters at a cursor index and handles Home/End, optional line breaks, the arrow, Backspace
 * and Delete keys with key-repeat timing, mouse placement of the cursor and Ctrl+V paste. Draw
 * renders the text, word-wrapped when maxWidth is positive, plus a blinking "|" at the cursor.
 * Cursor steps and text replacement go through clamping helpers that keep the index within 0..text
 * length.
 */
using System;
using SFML.Graphics;
using SFML.System;
using SFML.Window;
using System.Windows.Forms;

namespace privalia
{
public class TextBox
{
public bool allowCarriageReturn;
    /// <summary>
    /// Key repeat: the first press waits INITIALDELAY ms before repeating, then each held step
    /// waits HOLDDELAY ms.
    /// </summary>
    private const int INITIALDELAY = 300; // 0.3 seconds
    private const int HOLDDELAY = 20;
    /// <summary>
    /// Blink period in ms; Update counts cursorBlinkTime down from this value and reloads it on
    /// reaching zero.
    /// </summary>
    private const float CURSORBLINKMAX = 500f;
    
    public string FinalString{get{return finalString;}}
    public Vector2f Position{get{return position;}}
    /// <summary>
    /// A maxWidth above zero turns on word wrapping. A maxLength below zero allows any length, one
    /// above zero caps typed input, and exactly zero makes Update ignore all input.
    /// </summary>
    public int maxWidth = -1, maxLength = -1;
    public Color textColor = Color.Black;

    private string finalString = "";
    private bool drawCursor = true;

    private Fonts fontName;
    public float fontSize;
    private float cursorBlinkTime, specialKeyTimer;
    private int cursorIndex;
    private Vector2f position;
    public bool onlyNumbers;
	
    public TextBox(Vector2f pos, Fonts font, float size)
    {
        position = pos;
        fontName = font;
        fontSize = size;
    }

    private bool isValidString()
    { 
        if(maxLength <= 0) return true;
        if(finalString == null) return false;
        // For example, maxLength 5 with "abcde" blocks a sixth typed character.
        if(maxLength > 0 && finalString.Length >= maxLength) return false;
        return true;
    }
	
    public void SetPosition(float x, float y)
    {
        position.X = x;
        position.Y = y;
    }

    public void SetCursorToEnd()
    {
        if(String.IsNullOrEmpty(finalString)) return;

        cursorIndex = finalString.Length;
    }

    public void SetFinalString(string name)
    {
        finalString = name;
        // The clamp keeps a cursor left over from a longer previous text inside the new string.
        cursorIndex = Helpers.Clamp(cursorIndex, 0, finalString.Length);
    }

    private bool IsNumber(string txt)
    {
        string[] numbers = new string[10]{"0","1","2","3","4","5","6","7","8","9"};
        for(int i = 0; i < numbers.Length; i++)
        if(string.Compare(txt,numbers[i]) == 0)
        return true;
        
        return false;
    }

    /// <summary>
    /// Inserts InputManager.TextInput at the cursor only when it is exactly one character, and with
    /// onlyNumbers only when it is a single digit 0-9, then steps the cursor right.
    /// </summary>
    private void CreateString()
    {
        //Check input line limit
        if(InputManager.TextInput.Length > 1) return;
        if(InputManager.TextInput.Length <= 0) return;
	
        //numbers only
        if(onlyNumbers && !IsNumber(InputManager.TextInput)) return;

        if(cursorIndex >= finalString.Length)
        finalString += InputManager.TextInput;
        else
        finalString = finalString.Insert(cursorIndex, InputManager.TextInput);
		
        CursorIndexRight();
    }
    
    private void AddLineBreak()
    {
        if(cursorIndex >= finalString.Length)
        finalString += "\n";
        else
        finalString = finalString.Insert(cursorIndex, "\n");
        
        CursorIndexRight();
    }

    private void Backspace()
    {
        if(cursorIndex <= 0) return;
        if (finalString.Length <= 0) return;
        // Remove would throw if cursorIndex ran past the text.
        if (cursorIndex-1 > finalString.Length) return;	
        try
        {
        finalString = finalString.Remove(cursorIndex-1, 1);
        CursorIndexLeft();
        }
        catch{};
    }

    private void Delete()
    {
        // Removes the character at the cursor and leaves the cursor where it is.
        if(cursorIndex >= finalString.Length) return;
        if (finalString.Length <= 0) return;
        try { finalString = finalString.Remove(cursorIndex, 1); }
        catch { };
    }

    private void CursorIndexLeft()
    {
        cursorIndex = Helpers.Clamp(cursorIndex - 1, 0, finalString.Length);	
    }
    
    private void CursorIndexRight()
    {
        cursorIndex = Helpers.Clamp(cursorIndex + 1, 0, finalString.Length);
    }
    
    public void Update(int elapsedTime)
    {
        // The blink countdown runs even when input is disabled, so the cursor still blinks.
        cursorBlinkTime -= elapsedTime;
        if(cursorBlinkTime <= 0) cursorBlinkTime = CURSORBLINKMAX;

        if(maxLength == 0) return;
	
        // Typing is handled before the keys, so a character and an arrow press in the same frame
        // insert first and then move.
        if(InputManager.TextInput.Length > 0 && isValidString()) CreateString();
        if(specialKeyTimer > 0) specialKeyTimer -= elapsedTime;

        if(InputManager.PressKey(Keyboard.Key.Home)) cursorIndex = 0;
        else if(InputManager.PressKey(Keyboard.Key.End)) cursorIndex = finalString.Length;

        if(InputManager.PressKey(Keyboard.Key.Return) && allowCarriageReturn) AddLineBreak();

        // Left, Right, Backspace and Delete share one repeat timer, which resets when none of them
        // is held so the next press acts at once. While the timer runs, returning here also skips
        // mouse placement and paste for this frame.
        if(InputManager.HoldKey(Keyboard.Key.Left))
		{
			if(specialKeyTimer > 0) return;
			if(InputManager.PressKey(Keyboard.Key.Left)) specialKeyTimer = INITIALDELAY;
            else specialKeyTimer = HOLDDELAY; 
            CursorIndexLeft();
		}
		else if(InputManager.HoldKey(Keyboard.Key.Right))
		{
			if(specialKeyTimer > 0) return;
			if(InputManager.PressKey(Keyboard.Key.Right)) specialKeyTimer = INITIALDELAY;
            else specialKeyTimer = HOLDDELAY;
            CursorIndexRight();
		}
		else if(InputManager.HoldKey(Keyboard.Key.BackSpace))
		{
			if(finalString == null) return;
			if(specialKeyTimer > 0) return;
			if(InputManager.PressKey(Keyboard.Key.BackSpace)) specialKeyTimer = INITIALDELAY;
            else specialKeyTimer = HOLDDELAY;
            Backspace();
		}
		else if(InputManager.HoldKey(Keyboard.Key.Delete))
		{
			if(finalString == null) return;
			if(specialKeyTimer > 0) return;
			if(InputManager.PressKey(Keyboard.Key.Delete)) specialKeyTimer = INITIALDELAY;
            else specialKeyTimer = HOLDDELAY;
            Delete();
		}
        else specialKeyTimer = 0;
		
		if(InputManager.MouseLeftClick)
		{
			// A negative result from TextManager.GetCharacterPosition leaves the cursor unchanged.
			int index = IndexClosestToPoint(new Vector2f(InputManager.MousePosX, InputManager.MousePosY));
			if(index >= 0) cursorIndex = index;
		}

		// Paste replaces the whole text with the clipboard string rather than inserting at the
		// cursor, and non-text clipboard data is ignored.
		if(InputManager.HoldKey(Keyboard.Key.LControl) && InputManager.PressKey(Keyboard.Key.V))
		{
            object data = GetClipboardData();
            if(data == null) return;
            if(data.GetType() != typeof(string)) return;
			SetFinalString(data.ToString());
		}
	}
	public static object GetClipboardData()
    {
        object ret = null;
        System.Threading.ThreadStart readClipboard = () =>
            {
                IDataObject iData = Clipboard.GetDataObject();
                if (iData != null && iData.GetDataPresent(DataFormats.Text))
                    ret = iData.GetData(DataFormats.Text);
            };
        // Windows Forms clipboard access needs a single-threaded apartment. From any other thread
        // the read runs on a new STA thread, and Join waits until ret is filled.
        if (System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.STA)
        {
            var thread = new System.Threading.Thread(readClipboard);
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            thread.Join();
        }
        else
        {
            readClipboard();
        }
        return ret;
    }
    /// <summary>
    /// Uses the same wrapping as Draw, so the hit index matches the laid-out text.
    /// </summary>
    private int IndexClosestToPoint(Vector2f point)
    {
		string printstring = finalString;
		if(maxWidth > 0) 
		{
			printstring = TextManager.StringWrap(finalString, maxWidth, fontName, fontSize);	
        }
		return TextManager.GetCharacterPosition(printstring, position, point, fontName, fontSize);
    }
    
	//Forces the cursor always visible (good for use with textbox inactive states) 
	public void ShowCursor(bool value)
	{
		drawCursor = value;
	}
	
	public void Draw(int elapsedTime)
	{
		Draw(elapsedTime, new Vector2f(0,0), 1f);
	}
	
	public void Draw(int elapsedTime, Vector2f offset, float transition)
	{
		Color color = Helpers.fadeColor(textColor, transition);
		string printstring = finalString;
		if(maxWidth > 0) 
		{
			printstring = TextManager.StringWrap(finalString, maxWidth, fontName, fontSize);	
		}
		// A new Text is built every frame from the wrapped string.
		Text text = new Text(printstring, TextManager.GetFont(fontName), (uint)fontSize);
		text.Color = color;
		text.Position = position + offset;
		DrawManager.Draw(text);

		// The cursor shows in the first half of each blink, or always while drawCursor is set.
		if(!drawCursor && cursorBlinkTime < CURSORBLINKMAX / 2) return;
		Text cursor = new Text("|", TextManager.GetFont(fontName), (uint)fontSize);
		cursor.Color = color;
		// The wrapped string can differ in length from finalString, so the index is capped to its
		// length before asking for the character position.
		cursor.Position = text.FindCharacterPos((uint)Math.Min(cursorIndex, printstring.Length));
		DrawManager.Draw(cursor);
	}
}
}
