/*
 * A debug screen that polls eight joystick slots on every update and shows one column per slot
 * with its connection state, axis position and sixteen button states. UpdateInput copies
 * InputManager's readings into the connected, positions and buttons arrays, then rewrites each
 * column's texts. Draw2D only draws those texts, and Escape leaves the screen.
 */
using SFML.Window;
using SFML.Graphics;
using SFML.System;

namespace privalia
{
    public class JoystickViewer : Screen
    {
        bool[] connected;
        Vector2f[] positions;
        bool[][] buttons;

        Text[] texts;
        Text[] textsStatus;
        Text[] textPosition;
        Text[] textButton;

        /// <summary>
        /// The constructor sizes every array from these values, so they must hold their final
        /// values before it runs.
        /// </summary>
        int MAXJOY = 8;
        int MAXJOYBUTTONS = 16;
        int COLUMNWIDTH = 150;


        public JoystickViewer()
        {
            connected = new bool[MAXJOY];
            positions = new Vector2f[MAXJOY];
            buttons = new bool[MAXJOY][];
            for (int i = 0; i < MAXJOY; i++)
            {
                buttons[i] = new bool[MAXJOYBUTTONS];
            }

            texts = new Text[MAXJOY];
            for (int i = 0; i < MAXJOY; i++)
            {
                texts[i] = new Text(string.Format("JOY {0}", i), TextManager.GetFont(Fonts.Default), 19);
                // Columns sit 150 units apart starting at x 50, so slot 7 starts at 1100; rows
                // within a column are at y 50, 80, 110 and 170.
                texts[i].Position = new Vector2f(50 + COLUMNWIDTH * i, 50);
            }

            textsStatus = new Text[MAXJOY];
            for (int i = 0; i < MAXJOY; i++)
            {
                textsStatus[i] = new Text(string.Empty, TextManager.GetFont(Fonts.Default), 19);
                textsStatus[i].Position = new Vector2f(50 + COLUMNWIDTH * i, 80);
            }

            textPosition = new Text[MAXJOY];
            for (int i = 0; i < MAXJOY; i++)
            {
                // Formatting an empty string yields an empty string; UpdateInput fills in the real
                // text.
                textPosition[i] = new Text(string.Format(string.Empty, i), TextManager.GetFont(Fonts.Default), 19);
                textPosition[i].Position = new Vector2f(50 + COLUMNWIDTH * i, 110);
            }

            textButton = new Text[MAXJOY];
            for (int i = 0; i < MAXJOY; i++)
            {
                textButton[i] = new Text(string.Format(string.Empty, i), TextManager.GetFont(Fonts.Default), 19);
                textButton[i].Position = new Vector2f(50 + COLUMNWIDTH * i, 170);                
            }
        }

        public override void UpdateInput(int elapsedTime)
        {

            for (int i = 0; i < MAXJOY; i++)
            {
                 connected[i] = InputManager.GetJoyConnectedByIndex(i);
                 positions[i] = InputManager.GetJoyPositionByIndex(i);
   

                 for (int l = 0; l < MAXJOYBUTTONS; l++)
                 {
                     buttons[i][l] = InputManager.GetJoyButtonHeld((ControlType)(i+1), l); //add one so it knows which controller to check
                 }

                 //VISUALIZE
                 textsStatus[i].DisplayedString = (connected[i] ? "CONNECTED" : "DISCONNECTED");

                 // Each axis goes on its own line, so the position text takes two rows.
                 textPosition[i].DisplayedString = string.Format("X: {0}\nY: {1}", positions[i].X,positions[i].Y);

                 string buttonText = string.Empty;
                 for (int l = 0; l < MAXJOYBUTTONS; l++)
                 {
                     // One line per button: with buttons 0 and 2 held, the column reads 0, -, 2,
                     // then thirteen more dashes.
                     buttonText += (buttons[i][l] ? l.ToString() : "-") + "\n";
                 }
                 textButton[i].DisplayedString = buttonText;
            }

            if (InputManager.PressKey(Keyboard.Key.Escape))
            {
                ExitScreen();
            }
        }

        public override void Draw2D(int elapsedTime)
        {
            for (int i = 0; i < MAXJOY; i++)
            {
                // Draw2D only shows what the last UpdateInput wrote into the texts.
                Screenmanager.App.Draw(texts[i]);
                Screenmanager.App.Draw(textsStatus[i]);
                Screenmanager.App.Draw(textButton[i]);
                Screenmanager.App.Draw(textPosition[i]);
                
            }
            base.Draw2D(elapsedTime);
        }

    }
}
