/*
 * A screen that shows Globals.debugMessages as numbered lines. Refresh builds Text objects only
 * for messages past those already built, so messages and textNumbers stay parallel lists sharing
 * each index. UpdateInput refreshes every frame, keeps the last line near the bottom while
 * autoScroll is on, and handles exit, clear and scroll keys. Draw2D draws both lists.
 */
using System.Collections.Generic;
using privalia;
using SFML.Window;

using SFML.Graphics;
using SFML.System;


namespace privalia
{
    public class DebugConsole : Screen
    {
        /// <summary>
        /// Line numbers, parallel to messages; ScrollDelta and Draw2D index both lists with the
        /// same i, so they must be added to and cleared together.
        /// </summary>
        private List<Text> textNumbers;
        private List<Text> messages;
        /// <summary>
        /// While true, each UpdateInput pins the last line near the bottom. Manual scrolling and
        /// Home clear it, and End sets it again.
        /// </summary>
        private bool autoScroll;
        public DebugConsole()
        {
            transitionOffTime = 1;
            transitionOnTime = 1;
            messages = new List<Text>();
            textNumbers = new List<Text>();
            autoScroll = true;
        }

        const int LINEHEIGHT = 28;
        const int MSG_MARGIN = 60;
        private Color TEXTCOLOR = new Color(255, 224, 000);
        void Refresh()
        {
            // Only the counts are compared, so new lines are found as entries past the current
            // count.
            if (Globals.debugMessages.Count == messages.Count)
                return;

            // Adds in the text.
            float yAdd = 0;
            if (messages.Count > 0)
            {
                // New lines continue below the last built line, and the first line of an empty
                // console goes at LINEHEIGHT.
                yAdd = messages[messages.Count - 1].Position.Y;
            }
            int startIndex = messages.Count;
            for (int i = startIndex; i < Globals.debugMessages.Count; i++)
            {
                // Lines starting with "*" are drawn in red, number included.
                Color curColor = Globals.debugMessages[i].StartsWith("*") ? new Color(255, 128, 128) : TEXTCOLOR;
                // Add the number
                Text numberText = new Text(i.ToString(), TextManager.GetFont(Fonts.Default), 19u);
                numberText.Color = curColor;
                numberText.Position = new Vector2f(5, yAdd + LINEHEIGHT);
                textNumbers.Add(numberText);

                Text curMessage = new Text(Globals.debugMessages[i], TextManager.GetFont(Fonts.Default), 19u);
                curMessage.Color = curColor;

                curMessage.Position = new Vector2f(MSG_MARGIN, yAdd + LINEHEIGHT);
                messages.Add(curMessage);
                // Spacing follows the measured height of each line rather than LINEHEIGHT.
                yAdd += curMessage.GetGlobalBounds().Height;

            }
        }

        private void ScrollAbsolute(bool bottom)
        {
            float destY, delta;
            if (messages.Count <= 0) return;
            if (bottom)
            {
                // For a video height of 720 the last line lands at 650, and every line moves by
                // the same delta.
                destY = Globals.optionsData.videoHeight - 70;
                delta = destY - messages[messages.Count - 1].Position.Y;
            }
            else
            {
                destY = 50;
                delta = destY - messages[0].Position.Y;
            }
            ScrollDelta(delta);

        }
        private void ScrollDelta(float delta)
        {
            for (int i = 0; i < messages.Count; i++)
            {
                messages[i].Position = new Vector2f(messages[i].Position.X, messages[i].Position.Y + delta);
                textNumbers[i].Position = new Vector2f(textNumbers[i].Position.X, textNumbers[i].Position.Y + delta);
            }
        }
        public override void UpdateInput(int elapsedTime)
        {
            Refresh();
            if (autoScroll)
            {
                ScrollAbsolute(true);
            }
            if (InputManager.PressKey(Keyboard.Key.Tilde))
            {

                ExitScreen();
            }
            if (InputManager.PressKey(Keyboard.Key.C))
            {
                // The next Refresh rebuilds every line from index 0 down from the top, so C
                // redraws the whole history rather than erasing it.
                messages.Clear();
                textNumbers.Clear();
                Refresh();
            }
            if (InputManager.HoldKey(Keyboard.Key.Up) || InputManager.MouseWheelUp)
            {
                autoScroll = false;
                // Scrolling runs at 3 pixels per elapsed unit. Up gives a positive delta, which
                // moves the lines down the screen.
                ScrollDelta(elapsedTime * 3);
            }
            else if (InputManager.HoldKey(Keyboard.Key.Down) || InputManager.MouseWheelDown)
            {
                autoScroll = false;
                ScrollDelta(elapsedTime * -3);
            }
            // Top/bottom
            else if (InputManager.PressKey(Keyboard.Key.Home))
            {
                autoScroll = false;
                ScrollAbsolute(false);
            }
            else if (InputManager.PressKey(Keyboard.Key.End))
            {
                // Only sets the flag; the jump happens in ScrollAbsolute on the next UpdateInput.
                autoScroll = true;
            }

        }

        public override void Draw2D(int elapsedTime)
        {
            for (int i = 0; i < messages.Count; i++)
            {
                DrawManager.Draw(messages[i]);
                DrawManager.Draw(textNumbers[i]);

            }
        }
    }
}
