/*
 * A screen that lists every sprite known to DrawManager as a button with its name, laid out in
 * rows that wrap at the video width. Typing words into the filter box rebuilds the list through
 * GenerateButtons. The mouse wheel scrolls the buttons and their labels together. Hovering over a
 * button shows that sprite's size and start coordinates next to the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using privalia;
using SFML.Graphics;
using SFML.Window;
using SFML.System;

namespace privalia {
	public class SpriteViewer : Screen {
		const int LEFTMARGIN = 10;
		const int ROWGAP = 50;
		const int COLUMNGAP = 30;
		MenuButton[] buttons;
		TextBox filterBox;
		Text[] buttonText;
		Text infoText;
		Text filterText;
		string lastFilter = string.Empty;
		public SpriteViewer() {
			GenerateButtons(null);
			filterBox = new TextBox(new Vector2f(100, 10), Fonts.Default, 22);
			filterBox.textColor = new Color(255, 224, 128);
			filterText = new Text("Filter:", TextManager.GetFont(Fonts.Default), 19);
			filterText.Position = filterBox.Position + new Vector2f(-60, 0);
			infoText = new Text(string.Empty, TextManager.GetFont(Fonts.Default), 19);
		}
		/// <summary>
		/// Each button is as wide as the larger of the sprite and its label. Rows start at x 20 for
		/// the first row and at LEFTMARGIN for the rest. A row wraps when the next button plus
		/// COLUMNGAP would pass videoWidth: with a width of 1024, a 120-wide button at x 900
		/// reaches 1050 and moves down. The next row starts below the tallest sprite in the
		/// previous row plus ROWGAP. A rebuild starts again at y 80, which drops any scroll offset.
		/// </summary>
		void GenerateButtons(string[] filter) {
			var tempList = new List<MenuButton>();
			var spriteNames = DrawManager.GetSpriteNames;
			int posx = 20;
			int posy = 80;
			int rowHeight = 0;
			for (int i = 0; i < spriteNames.Length; ++i) {
				if (Helpers.NameContainsText(filter, spriteNames[i])) {
					var spr = DrawManager.GetSpriteData(spriteNames[i]);
					int textsize = (int) TextManager.GetStringWidth(spriteNames[i], Fonts.Default, 19);
					int spritewidth = spr.Width;

					int spriteheight = spr.Height;
					if (posx + Math.Max(textsize, spritewidth) + COLUMNGAP > Globals.optionsData.videoWidth) {
						posy += rowHeight + ROWGAP;
						posx = LEFTMARGIN;
						rowHeight = 0;
					}
					if (rowHeight < spriteheight) {
						rowHeight = spriteheight;
					}
					// rowHeight is the tallest sprite height so far in this row, so later buttons in
					// the row can be taller than earlier ones.
					var button = new MenuButton(posx, posy, Math.Max(spritewidth, textsize), rowHeight, null);
					button.SetName(spriteNames[i]);
					button.alignment = TextAlign.leftTop;
					// The sprite's own size is kept here because the button's height is the row
					// height.
					button.parameter1 = spritewidth;
					button.parameter2 = spriteheight;
					tempList.Add(button);
					posx += Math.Max(spritewidth, textsize) + COLUMNGAP;
				}
			}
			buttons = tempList.ToArray();
			buttonText = new Text[buttons.Length];
			for (int i = 0; i < buttons.Length; ++i) {
				buttonText[i] = new Text(buttons[i].name, TextManager.GetFont(Fonts.Default), 19);
				buttonText[i].Position = new Vector2f(buttons[i].PositionX, buttons[i].PositionY);
			}
		}

		void OnClickItem(object sender, EventArgs e) {
		}

		public override void UpdateInput(int elapsedTime) {
			if (InputManager.PressKey(Keyboard.Key.Escape)) {
				ExitScreen();
			}
			for (int i = 0; i < buttons.Length; ++i) {
				buttons[i].UpdateInput(elapsedTime);

			}
			if (InputManager.MouseWheelDown) {
				ScrollScreen(-100);
			}
			else if (InputManager.MouseWheelUp) {
				ScrollScreen(100);
			}
			filterBox.Update(elapsedTime);
			// The list is rebuilt only when the filter text has changed since the last frame.
			if (String.Compare(lastFilter, filterBox.FinalString) != 0) {
				lastFilter = filterBox.FinalString;
				UpdateFilter();
			}
			base.UpdateInput(elapsedTime);
		}

		/// <summary>
		/// Splits the trimmed filter on spaces and drops empty entries, so " red  tree " becomes
		/// ["red", "tree"].
		/// </summary>
		void UpdateFilter() {
			string filter = filterBox.FinalString;
			filter = filter.Trim();
			string[] actualfilter = filter.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			GenerateButtons(actualfilter);

		}
		/// <summary>
		/// Moves each label with its button so they stay lined up. A wheel-down delta of -100 moves
		/// the content up.
		/// </summary>
		void ScrollScreen(int delta) {
			for (int i = 0; i < buttons.Length; ++i) {
				buttons[i].SetPosition(buttons[i].PositionX, buttons[i].PositionY + delta);
				buttonText[i].Position = new Vector2f(buttons[i].PositionX, buttons[i].PositionY);
			}
		}

		public override void Draw2D(int elapsedTime) {
			for (int i = 0; i < buttons.Length; ++i) {
				if (buttons[i].IsHovering) {
					DrawHoverBox(i);
				}
				DrawManager.Draw(buttonText[i]);
			}
			// The info text is drawn in a second pass so it appears over every label.
			for (int i = 0; i < buttons.Length; ++i) {
				if (buttons[i].IsHovering) {
					DrawInfo(i);
				}
			}
			DrawManager.Draw(filterText);
			filterBox.Draw(elapsedTime, new Vector2f(0, 0), 1);
			base.Draw2D(elapsedTime);

		}

		void DrawInfo(int index) {
			var sprite = DrawManager.GetSpriteData(buttons[index].name);
			string s = string.Format("w: {0}  h: {1}\nx: {2} y: {3}", sprite.Width, sprite.Height, sprite.StartX, sprite.StartY);

			// The info text sits 30 px below the cursor, reusing the COLUMNGAP value.
			infoText.Position = new Vector2f(InputManager.MousePosX, InputManager.MousePosY + COLUMNGAP);
			infoText.DisplayedString = s;
			DrawManager.Draw(infoText);
		}

		void DrawHoverBox(int index) {
		}
	}
}
