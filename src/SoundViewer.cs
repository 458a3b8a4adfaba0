/*
 * Lists every audio cue as a button, plays a cue on click, Space or the Up and Down keys, and
 * narrows the list with words typed into a text box. GenerateButtons builds and sorts buttons from
 * AudioManager.soundcues, and PositionButtons lays them out in columns. UpdateInput rebuilds both
 * whenever the box's text changes. selectedIndex and hoverIndex index the current buttons array,
 * so they point at positions in the sorted, filtered list.
 */
using System;
using System.Collections.Generic;

using SFML.Window;
using SFML.Graphics;
using SFML.System;

namespace privalia
{
    public class SoundViewer : Screen
    {
        const int BUTTONWIDTH = 200;
        const int BUTTONHEIGHT = 24;
        const int START_Y = 60;

        MenuButton[] buttons;
        TextBox filterBox;

        Text filterText;
        Text[] buttonText;

        /// <summary>
        /// -1 means nothing is selected or hovered; PlayItem and OnClickItem ignore negative
        /// values.
        /// </summary>
        int selectedIndex = -1;
        int hoverIndex = -1;
        string lastFilter = string.Empty;

        public SoundViewer()
        {
            filterBox = new TextBox(new Vector2f(100, 10), Fonts.Default, 22);
            filterBox.textColor = new Color(250, 140, 00);

            buttons = GenerateButtons(null);
            PositionButtons();

            filterText = new Text("filter:", TextManager.GetFont(Fonts.Default), 19);
            filterText.Position = filterBox.Position + new Vector2f(-60,0);
        }

        private void PositionButtons()
        {
            int x = 120;
            int y = START_Y;
            buttonText = new Text[buttons.Length];

            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].SetPosition(x, y);
                buttonText[i] = new Text(buttons[i].label, TextManager.GetFont(Fonts.Default), 19);
                buttonText[i].Position = new Vector2f(x, y);

                // A column wraps once the next y would pass the screen height less one button: at
                // a height of 720 the rows run from y 60 to 684, 27 per column, before x moves 200
                // right.
                y += BUTTONHEIGHT;
                if (y > Globals.optionsData.videoHeight - BUTTONHEIGHT)
                {
                    //next column
                    y = START_Y;
                    x += BUTTONWIDTH;
                }

            }

        }

        private MenuButton[] GenerateButtons(string[] filter)
        {
            List<MenuButton> buttons = new List<MenuButton>();

            //add every item in the list
            for (int i = 0; i < AudioManager.soundcues.Length; i++)
            {
                string name = AudioManager.soundcues[i].CueName;
                int amount = AudioManager.soundcues[i].Sounds.Length;

                // The constructor passes a null filter; UpdateFilter passes the typed words.
                if (Helpers.NameContainsText(filter, name) )
                {
                    MenuButton mb = new MenuButton(0, 0, BUTTONWIDTH, BUTTONHEIGHT, OnClickItem);
                    mb.SetName(name);
                    mb.parameter1 = amount;

                    //Append the amount to the button text
                    mb.label = name;
                    // A cue with three sounds is labelled "name (3)", while a single-sound cue
                    // shows only its name; parameter1 keeps the raw count.
                    if (amount > 1)
                        mb.label += string.Format(" ({0})",amount);
                    buttons.Add(mb);
                }
            }

            // Sorting by name makes the button order, and so the Up and Down order, alphabetical
            // rather than the order of soundcues.
            buttons.Sort(delegate(MenuButton p1, MenuButton p2) { return p1.name.CompareTo(p2.name); });

            return buttons.ToArray();
        }

        private void OnClickItem(object sender, EventArgs e)
        {
            // The click event does not say which button fired, so the hovered index stands in for
            // it.
            if (hoverIndex < 0)
                return;

            selectedIndex = hoverIndex;
            PlayItem(selectedIndex);
        }

        private void PlayItem(int index)
        {
            if (index < 0 || index >= buttons.Length)
                return;
            string soundname = buttons[index].name;
            AudioManager.PlaySound(soundname);
        }

        public override void UpdateInput(int elapsedTime)
        {
            if (InputManager.PressKey(Keyboard.Key.Escape))
            {
                ExitScreen();
            }

            //select current
            if (InputManager.PressKey(Keyboard.Key.Space))
            {
                PlayItem(selectedIndex);
            }

            // Clicks raised inside buttons[i].UpdateInput still see the earlier hoverIndex,
            // because it is refreshed only after this loop and only when the mouse has moved.
            int newHoverIndex = -1;
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].UpdateInput(elapsedTime);
                if (buttons[i].IsHovering)
                    newHoverIndex = i;
            }

            //move down list of items
            if (InputManager.PressKey(Keyboard.Key.Down))
            {
                // Both directions wrap. Down from the last button goes to the first, and from -1
                // it also lands on 0; Up from 0 or -1 goes to the last button. Each move plays the
                // newly selected cue.
                if (selectedIndex < buttons.Length - 1)
                    selectedIndex++;
                else
                    selectedIndex = 0;
                PlayItem(selectedIndex);
            }

            //move up list of items
            if (InputManager.PressKey(Keyboard.Key.Up))
            {
                if (selectedIndex > 0)
                    selectedIndex--;
                else
                    selectedIndex = buttons.Length-1;
                PlayItem(selectedIndex);
            }

            if (InputManager.MouseHasMoved)
                hoverIndex = newHoverIndex;

            filterBox.Update(elapsedTime);
            // Rebuilding only when the text changes avoids regenerating and re-sorting every
            // button each frame.
            if (string.Compare(lastFilter, filterBox.FinalString) != 0)
            {
                lastFilter = filterBox.FinalString;
                UpdateFilter();
            }


            base.UpdateInput(elapsedTime);

        }

        private void UpdateFilter()
        {
            string filter = filterBox.FinalString;
            filter = filter.Trim();
            // "  foot  step " becomes the words foot and step; runs of spaces yield no empty
            // entries.
            string[] filterWords = filter.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            buttons = GenerateButtons(filterWords);
            selectedIndex = hoverIndex = -1;
            PositionButtons();

        }

        public override void Draw2D(int elapsedTime)
        {
            DrawManager.Draw(filterText);
            filterBox.Draw(elapsedTime, new Vector2f(0, 0), 1);

            // buttonText is indexed by button position, one label drawn at each button's slot.
            for (int i = 0; i < buttons.Length; i++)
            {
                DrawManager.Draw(buttonText[i]);
            }

            base.Draw2D(elapsedTime);
        }

    }
}
