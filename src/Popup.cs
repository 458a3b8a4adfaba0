/*
 * Shows a dialog box with a title, word-wrapped text and an OK button over a dimmed background,
 * and lets the user drag the box with the left mouse button. BaseConstructor is called by both
 * constructors and can be overridden. It measures the wrapped text, sizes the box, and records the
 * start positions of the text and buttons. Dragging then adds one offset to all of them. OK,
 * Escape, Return or Space plays a click, exits the screen and raises doneEvent.
 */
using SFML.Graphics;
using SFML.System;
using SFML.Window;
using System;
using System.Linq;

namespace privalia
{
    class Popup : Screen
    {
		protected const int MARGIN = 40;
		protected const int TOPMARGIN = 100;
		protected const int TEXT_OFFSET_Y = 23;

		protected Text stringTitle;
		protected Text stringText;
		protected string displayTitle;
		string displayString;

		/// <summary>
		/// The three-argument constructor overwrites this before BaseConstructor runs, because text
		/// wrapping depends on it.
		/// </summary>
		protected int windowWidth = 400;
		protected int windowHeight;
		protected int textBoxHeight;
		protected MenuButton[] buttons;
		public int parameter0;
		public string parameterStr0;
		public string parameterStr1;
		int[] buttonPositionsX;
		int[] buttonPositionsY;

		public string DisplayString { get { return displayString; } }
		int dragLastPosX;
		int dragLastPosY;
		protected int dragOffsetX;
		protected int dragOffsetY;
		bool isDragging;
		public bool draggable = true;
		public event EventHandler<EventArgs> doneEvent;
		RectangleShape bgBox;
		Vector2f screenCenter;
		Vector2f stringTitlePos;
		Vector2f stringTextPos;

		public Popup(string title, string text, int width)
		{
			windowWidth = width;
			BaseConstructor(title, text);
		}

		public Popup(string title, string text)
		{
			BaseConstructor(title, text);
		}

		public virtual void BaseConstructor(string title, string text)
		{
			stringTitle = new Text(title, TextManager.GetFont(Fonts.Default), 28);
			stringTitle.Color = Color.Black;
			stringText = new Text(text, TextManager.GetFont(Fonts.Default), 20);
			stringText.Color = Color.Black;

			displayTitle = title;
			// Text wraps at windowWidth minus both margins, 320 pixels by default. The box is then
			// five margins, 200 pixels, taller than the wrapped text.
			displayString = TextManager.StringWrap(stringText, windowWidth - MARGIN * 2, Fonts.Default);
			textBoxHeight = (int)TextManager.GetStringHeight(displayString, Fonts.Default, 20f);
			windowHeight = textBoxHeight + (MARGIN * 5);

			Vector2f center = Helpers.GetScreenCenter();
			// Puts the OK button at center Y plus half the text height plus 30 plus 23.
			int buttY = (int)center.Y + textBoxHeight / 2 + (MARGIN - MARGIN / 4) + TEXT_OFFSET_Y;

			MenuButton buttonOK = new MenuButton((int)center.X, buttY, 60, 60, OnOK);
			buttonOK.SetName("OK");

			buttons = new MenuButton[] { buttonOK };
			InitializeButtons();

			//adjust dialog width to longest line
            string[] split = displayString.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			// Widens the box when a wrapped line, measured at scale 0.6, exceeds the text area.
			// Both sizes are then capped at four pixels under the video size.
			foreach (string s in split)
			{
				int w = (int)TextManager.GetStringWidth(s, Fonts.Default, 0.6f);
                if (w > windowWidth - MARGIN * 2)
					windowWidth = w + MARGIN * 2;
            }

            windowWidth = Math.Min(windowWidth, Globals.optionsData.videoWidth - 4);
            windowHeight = Math.Min(windowHeight, Globals.optionsData.videoHeight - 4);

            bgBox = new RectangleShape(new Vector2f(windowWidth, windowHeight));
			bgBox.Origin = new Vector2f(bgBox.Size.X / 2f, bgBox.Size.Y / 2f);
			bgBox.Position = center;
			screenCenter = center;
			stringTitle.Position = screenCenter + new SFML.System.Vector2f(windowWidth / -2 + MARGIN / 4, windowHeight / -2);
			stringText.Position = screenCenter + new SFML.System.Vector2f(windowWidth / -2 + MARGIN / 4, windowHeight / -2 + (MARGIN + MARGIN / 4));

            stringTitlePos = stringTitle.Position;
			stringTextPos = stringText.Position;
		}

        protected void InitializeButtons()
		{
			// Must run after buttons is assigned, because dragging moves each button from the
			// position recorded here.
			buttonPositionsX = new int[buttons.Length];
			buttonPositionsY = new int[buttons.Length];
			for (int i = 0; i < buttons.Length; i++)
			{
				buttonPositionsX[i] = buttons[i].PositionX;
				buttonPositionsY[i] = buttons[i].PositionY;
			}
		}

		protected virtual void OnOK(object sender, EventArgs e)
		{
			AudioManager.PlaySound("click");
			ExitScreen();
			if (doneEvent != null)
				doneEvent(this, new EventArgs());
		}

		protected virtual void UpdateKeyPresses()
		{
			if ((InputManager.PressKey(Keyboard.Key.Escape) ||
				InputManager.PressKey(Keyboard.Key.Return) ||
				InputManager.PressKey(Keyboard.Key.Space)))
			{
				OnOK(null, null);
			}
		}
		
		public override void UpdateInput(int elapsedTime)
		{
			bool cursorInBox = false;
			// Buttons are not updated while a drag is in progress. A click over a button keeps
			// cursorInBox true and so cannot start a drag.
			if (!isDragging)
			{
				for (int i = 0; i < buttons.Length; i++)
				{
					buttons[i].UpdateInput(elapsedTime);
					if (buttons[i].IsHovering)
						cursorInBox = true;
				}
			}

			if (!cursorInBox && InputManager.MouseLeftClick)
			{
				var center = Helpers.GetScreenCenter();
				// Hit test against the box shifted by the current drag offset. A drag starts only
				// for clicks strictly inside the box and only when draggable is set.
				if (InputManager.MousePosX > center.X + dragOffsetX - windowWidth / 2 &&
					InputManager.MousePosX < center.X + dragOffsetX + windowWidth / 2 &&
					InputManager.MousePosY > center.Y + dragOffsetY - windowHeight / 2 &&
					InputManager.MousePosY < center.Y + dragOffsetY + windowHeight / 2
					&& draggable)
				{
					// Storing mouse position minus the current offset keeps the grabbed point
					// under the cursor, since the new offset is mouse position minus this anchor.
					dragLastPosX = InputManager.MousePosX - dragOffsetX;
					dragLastPosY = InputManager.MousePosY - dragOffsetY;
					isDragging = true;
				}
			}
			UpdateKeyPresses();
			if (isDragging)
			{
				if (InputManager.MouseLeftHeld)
				{
					dragOffsetX = InputManager.MousePosX - dragLastPosX;
					dragOffsetY = InputManager.MousePosY - dragLastPosY;

					//clamp drag offset
					int width = Globals.optionsData.videoWidth;
					int height = Globals.optionsData.videoHeight;
					// Each offset is capped at half the leftover screen space, so the box stays on
					// screen. For example, a 1280-pixel-wide mode and a 400-pixel box keep
					// dragOffsetX within -440 to 440.
					int clamp = width / 2 - windowWidth / 2;

					if (dragOffsetX > clamp)
						dragOffsetX = clamp;

					clamp = width / -2 + windowWidth / 2;
					if (dragOffsetX < clamp)
						dragOffsetX = clamp;

					clamp = height / 2 - windowHeight / 2;
					if (dragOffsetY > clamp)
						dragOffsetY = clamp;
					
					clamp = height / -2 + windowHeight / 2;
					if (dragOffsetY < clamp)
						dragOffsetY = clamp;

					for (int i = 0; i < buttons.Length; i++)
						buttons[i].SetPosition(buttonPositionsX[i] + dragOffsetX, buttonPositionsY[i] + dragOffsetY);
                    
					bgBox.Position = new Vector2f(screenCenter.X + dragOffsetX, screenCenter.Y + dragOffsetY);
					stringTitle.Position = new Vector2f(stringTitlePos.X + dragOffsetX, stringTitlePos.Y + dragOffsetY);
					stringText.Position = new Vector2f(stringTextPos.X + dragOffsetX, stringTextPos.Y + dragOffsetY);
				}
				else
					isDragging = false;
			}
		}
        
        public override void Draw2D(int elapsedTime)
        {
			// The dimming follows Transition, from fully clear to black at alpha 64.
			DrawManager.DrawFill(Helpers.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 0, 64), Transition), 1f);
			DrawManager.Draw(bgBox);
			DrawManager.Draw(stringText);
			DrawManager.Draw(stringTitle);

			for (int i = 0; i < buttons.Length; i++)
				buttons[i].Draw();
		}
    }
}
