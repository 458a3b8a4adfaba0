/*
 * Shows a debug screen with a title and a vertical column of buttons. The buttons either close
 * this menu or add the sound, sprite or joystick viewer screen through the screen manager. Each
 * button can also be triggered by a number key, and Escape or F11 closes the menu.
 */
using SFML.Graphics;
using SFML.System;
using SFML.Window;
using System;
using System.Collections.Generic;
using System.Linq;

namespace privalia
{
	public class DebugMenu : Screen
	{
		const int BUTTONWIDTH = 300;
		const int BUTTONHEIGHT = 50;
		const int BUTTONX = 400;
		const int BUTTONY = 30;

		List<MenuButton> buttons;

		Text title;

		public DebugMenu()
		{
			transitionOffTime = 100;
			transitionOnTime = 100;
			buttons = new List<MenuButton>();
			// Order sets both layout and hotkeys: Close is index 0 and answers to key 1, the sound
			// viewer to key 2, and so on.
			AddButton("Close", (object sender, EventArgs e) => { OnClickClose(sender, e); });
			AddButton("Sound viewer", (object sender, EventArgs e) => { OnClickSoundviewer(sender, e); });
			AddButton("Sprite viewer", (object sender, EventArgs e) => { OnClickSpriteviewer(sender, e); });
			AddButton("Joystick viewer", (object sender, EventArgs e) => { OnClickJoystickviewer(sender, e); });

			title = new Text("Debug menu", TextManager.GetFont(Fonts.Default), 19);
			title.Position = new Vector2f(20, 20);
		}

		void OnClickSoundviewer(object sender, EventArgs e)
		{
			Screenmanager.AddScreen(new SoundViewer());
		}
        
		void OnClickSpriteviewer(object sender, EventArgs e)
		{
			Screenmanager.AddScreen(new SpriteViewer());
		}
        
		void OnClickJoystickviewer(object sender, EventArgs e)
		{
			Screenmanager.AddScreen(new JoystickViewer());
		}
        
		void AddButton(string name, EventHandler<EventArgs> handler)
		{
			int posX;
			int posY;

			// The first button sits at (400, 30). Each later one reuses the previous X and moves
			// BUTTONY * 2 = 60 pixels down, leaving a 10-pixel gap under a 50-pixel button, so the
			// four buttons land at Y 30, 90, 150 and 210.
			if (buttons.Count <= 0)
			{
				posX = BUTTONX;
				posY = BUTTONY;
			}
			else
			{
				posX = buttons[buttons.Count - 1].PositionX;
				posY = buttons[buttons.Count - 1].PositionY + BUTTONY * 2;
			}

			MenuButton button = new MenuButton(posX, posY, BUTTONWIDTH, BUTTONHEIGHT, handler);
			button.SetName(name);
			buttons.Add(button);
		}
        
		void OnClickClose(object sender, EventArgs e)
		{
			ExitScreen();
		}

		public override void UpdateInput(int elapsedTime)
		{
			// Button input comes first. The number-key chain then handles at most one key per
			// frame, mapping Num1 to Num9 to indices 0 to 8 and Num0 to 9.
			for (int i = 0; i < buttons.Count; i++)
				buttons[i].UpdateInput(elapsedTime);

			//hotkeys
			if (InputManager.PressKey(Keyboard.Key.Num1))
				Hotkey(0);
			else if (InputManager.PressKey(Keyboard.Key.Num2))
				Hotkey(1);
			else if (InputManager.PressKey(Keyboard.Key.Num3))
				Hotkey(2);
			else if (InputManager.PressKey(Keyboard.Key.Num4))
				Hotkey(3);
			else if (InputManager.PressKey(Keyboard.Key.Num5))
				Hotkey(4);
			else if (InputManager.PressKey(Keyboard.Key.Num6))
				Hotkey(5);
			else if (InputManager.PressKey(Keyboard.Key.Num7))
				Hotkey(6);
			else if (InputManager.PressKey(Keyboard.Key.Num8))
				Hotkey(7);
			else if (InputManager.PressKey(Keyboard.Key.Num9))
				Hotkey(8);
			else if (InputManager.PressKey(Keyboard.Key.Num0))
				Hotkey(9);
			if (InputManager.PressKey(Keyboard.Key.Escape) || InputManager.PressKey(Keyboard.Key.F11))
				OnClickClose(null, null);
			base.UpdateInput(elapsedTime);
		}

		/// <summary>
		/// Keys past the last button (5 to 0 with the four current buttons) do nothing. A valid key
		/// fires the same handler as a mouse click.
		/// </summary>
		void Hotkey(int index)
		{
			if (index >= buttons.Count)
				return;

			buttons[index].DoClick();
		}

		public override void Draw2D(int elapsedTime)
		{
			DrawManager.Draw(title);
			for (int i = 0; i < buttons.Count; i++)
				buttons[i].Draw();

			base.Draw2D(elapsedTime);
		}
	}
}
