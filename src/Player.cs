/*
 * Adds the controllable player on top of Actor. Arrow keys and Space act only while the
 * universescape screen is on top, and each action advances the world by one turn. Health and mana
 * are shown through Text objects that their delta setters refresh. Inventory items appear as a
 * column of InventoryButtons, and each turn the items and the player's components update, while
 * deep water costs mana.
 */
using SFML.Graphics;
using SFML.System;
using SFML.Window;
using System.Collections.Generic;

namespace privalia
{
    public class Player : Actor
    {
        const int INITIALMANA = 200;
        const int MANA_BURNRATE = 1;

        List<InventoryButton> inventoryButtons;
        int mana;
        Text manaText;
        Text healthText;

        /// <summary>
        /// Lays out every button again after adding: x 30, y from 50 in steps of 36 pixels, so the
        /// third button sits at y 122.
        /// </summary>
        public void GiveInventoryItem(Entity ent)
        {
            inventoryButtons.Add(new InventoryButton(ent));
            Vector2f pos = new Vector2f(30, 50);
            for (int i = 0; i < inventoryButtons.Count; i++)
            {
                inventoryButtons[i].SetPosition(pos);
                pos.Y += 36;
            }
        }

        public int GetMana
        {
            get { return mana; }
        }
        public void SetMana(int value)
        {
            mana = value;
        }

        /// <summary>
        /// Each Text object is created before SetHealthDelta(0) or SetManaDelta(0) runs, because
        /// those calls write the displayed strings; called earlier, they would touch a null Text.
        /// </summary>
        public Player(Vector3f position) : base(position)
        {
            inventoryButtons = new List<InventoryButton>();
            manaText = new Text(string.Empty, TextManager.GetFont(Fonts.squib), 30);
            manaText.Position = new Vector2f(30, 10);
            manaText.Style = Text.Styles.Bold;

            health = 5;
            healthText = new Text(string.Empty, TextManager.GetFont(Fonts.squib), 28);
            healthText.Position = new Vector2f(30, 10);
            healthText.Style = Text.Styles.Bold;
            SetHealthDelta(0);

            mana = INITIALMANA;
            SetManaDelta(0);

            // Needs Globals.universescape and its factory to exist already, since the starting
            // items come from its templates.
            GiveFingers();
        }

        /// <summary>
        /// Each item template with a "finger" component is cloned and handed over. The clone is
        /// shallow, so it shares that template's component list.
        /// </summary>
        void GiveFingers()
        {
            Entity[] itemTemplates = Globals.universescape.GetFactory.GetItemTemplates;
            for (int i = 0; i < itemTemplates.Length; i++)
            {
                if (itemTemplates[i].GetHasComponent("finger"))
                {
                    Entity newEnt = (Entity)itemTemplates[i].Clone();
                    GiveInventoryItem(newEnt);
                }
            }
        }

        public void SetManaDelta(int value)
        {
            mana += value;
            manaText.DisplayedString = string.Format("MANA: {0}", mana);
        }

        public override void SetHealthDelta(int delta)
        {
            base.SetHealthDelta(delta);
            healthText.DisplayedString = string.Format("HEALTH: {0}", health);
        }

        /// <summary>
        /// Does not call the base, so the player never uses active or the "death" components. Each
        /// SetHealthDelta that leaves health at or below zero adds another DeathScreen.
        /// </summary>
        public override void OnDeath()
        {
            Globals.screenManager.AddScreen(new DeathScreen());
        }

        public override void Update(int elapsedTime)
        {
            if (!Globals.screenManager.IsTopScreen(Globals.universescape))
            {
                return;
            }
            
            bool playerMoved = false;

            // Space is a wait: it spends a turn without moving.
            if (InputManager.PressKey(Keyboard.Key.Space))
            {
                playerMoved = true;
            }
            // Up adds one to Y and Down subtracts one. Each key checks the neighbour of the
            // position as it is at that moment, so two keys in one frame can each move the player
            // while taking one turn in total.
            if (InputManager.PressKey(Keyboard.Key.Up) && Globals.universescape.GetDungeon.GetTiles[GetGridPosition.X, GetGridPosition.Y + 1].GetPassable)
            {
                SetGridPosition(new Vector2i(GetGridPosition.X, GetGridPosition.Y + 1));
                playerMoved = true;
            }
            if (InputManager.PressKey(Keyboard.Key.Down) && Globals.universescape.GetDungeon.GetTiles[GetGridPosition.X, GetGridPosition.Y - 1].GetPassable)
            {
                SetGridPosition(new Vector2i(GetGridPosition.X, GetGridPosition.Y - 1));
                playerMoved = true;
            }
            if (InputManager.PressKey(Keyboard.Key.Left) && Globals.universescape.GetDungeon.GetTiles[GetGridPosition.X - 1, GetGridPosition.Y].GetPassable)
            {
                SetGridPosition(new Vector2i(GetGridPosition.X - 1, GetGridPosition.Y));
                playerMoved = true;
            }
            if (InputManager.PressKey(Keyboard.Key.Right) && Globals.universescape.GetDungeon.GetTiles[GetGridPosition.X + 1, GetGridPosition.Y].GetPassable)
            {
                SetGridPosition(new Vector2i(GetGridPosition.X + 1, GetGridPosition.Y));
                playerMoved = true;
            }

            if (playerMoved)
            {
                // The sound follows the liquid of the tile reached, or of the current tile after a
                // wait.
                if (Globals.universescape.GetDungeon.GetTiles[GetGridPosition.X, GetGridPosition.Y].GetLiquid == Liquid.waterDeep)
                {
                    AudioManager.PlaySound("swim");
                }
                else if (Globals.universescape.GetDungeon.GetTiles[GetGridPosition.X, GetGridPosition.Y].GetLiquid == Liquid.waterShallow)
                {
                    AudioManager.PlaySound("shallow");
                }
                else { AudioManager.PlaySound("footstep"); }

                Globals.universescape.UpdateTurn();
            }

            // Walking backwards keeps RemoveAt from skipping the next button.
            for (int i = inventoryButtons.Count - 1; i >= 0; i--)
            {
                inventoryButtons[i].Update();
                if (inventoryButtons[i].GetMarkedForRemoval)
                {
                    inventoryButtons.RemoveAt(i);
                }
            }

            base.Update(elapsedTime);
        }

        public override void UpdateTurn()
        {
            for (int i = inventoryButtons.Count - 1; i >= 0; i--)
            {
                inventoryButtons[i].UpdateTurn();
            }

            // Deep water costs MANA_BURNRATE (1) mana per turn, checked after the inventory items
            // update.
            if (Globals.universescape.GetDungeon.GetTiles[GetGridPosition.X, GetGridPosition.Y].GetLiquid == Liquid.waterDeep)
            {
                SetManaDelta(-1 * MANA_BURNRATE);
            }

            base.UpdateTurn();
            

        }

        /// <summary>
        /// Buttons draw first, then the health text.
        /// </summary>
        public override void Draw2D()
        {
            for (int i = 0; i < inventoryButtons.Count; i++)
            {
                inventoryButtons[i].Draw();
            }
            DrawManager.Draw(healthText);
            base.Draw2D();
        }

    }
}
