/*
 * Shows one inventory item as a 130 by 30 box with its name, and a left click uses it. The click
 * fires the item's "InventoryUse" components and then advances the world by one turn. Removal
 * follows the item's own marked-for-removal flag.
 */
using SFML.Graphics;
using SFML.System;

namespace privalia
{
    class InventoryButton
    {
        Entity item;
        RectangleShape background;
        Text title;

        /// <summary>
        /// Lets the owning list drop this button once the item marks itself for removal.
        /// </summary>
        public bool GetMarkedForRemoval
        {
            get { return item.GetMarkedForRemoval; }
        }

        public InventoryButton(Entity _item)
        {
            item = _item;
            background = new RectangleShape(new Vector2f(130f, 30f));
            background.FillColor = new Color(90, 76, 67);
            background.OutlineColor = new Color(151, 116, 95);
            background.OutlineThickness = 2f;

            // The title is read once here, so a later name change is not shown.
            title = new Text(_item.GetName, TextManager.GetFont(Fonts.Default), 18);
        }

        public void SetPosition(Vector2f pos)
        {
            background.Position = pos;
            title.Position = pos + new Vector2f(5, 3);
        }

        public void UpdateTurn()
        {
            item.UpdateTurn();
        }

        public void Update()
        {
            if (Helpers.RectContainsMouse(background))
            {
                background.OutlineColor = Color.White;
                // A click counts only while the mouse is over the box, and the method returns
                // right after the turn advances.
                if (InputManager.MouseLeftClick)
                {
                    item.FireComponent("InventoryUse");
                    Globals.universescape.UpdateTurn();
                    return;
                }
            }
            else
            {
                background.OutlineColor = new Color(151, 116, 95);
            }
        }

        public void Draw()
        {
            DrawManager.Draw(background);
            DrawManager.Draw(title);
        }
    }
}
