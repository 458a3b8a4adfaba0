/*
 * Applies a one-shot item effect when the entity is updated with force, consuming the entity and
 * branching on the effect string. The "teleport" effect moves entity 0 to a random free tile. The
 * "deathblossom" effect clears entities near entity 0 and walls off their tiles. The "createwall"
 * effect turns cells around entity 0 into walls and damages anything on them. Every branch reads
 * and changes the shared entity list and dungeon grid held by Globals.universescape. An effect
 * string matching none of the branches only removes the item.
 */
using Newtonsoft.Json;
using SFML.System;
using System.Collections.Generic;

namespace privalia
{
    public class CInventoryUse : Component
    {
        [JsonProperty("effect")]
        public string effect { get; set; }

        public CInventoryUse()
        {
        }

        public override void UpdateTurn(Entity ent, bool force)
        {
            if (!force) return;

            // The item is marked for removal before its effect runs, so it is consumed whichever
            // branch follows.
            ent.SetMarkedForRemoval(true);

            if (effect == "teleport")
            {
                AudioManager.PlaySound("laser");
                // The three-cell horizontal pattern (left, centre, right) is passed to
                // GetFreeTiles, which decides which tiles count as free for it.
                SFML.System.Vector2i[] pattern = new Vector2i[3];
                pattern[0] = new Vector2i(-1, 0);
                pattern[1] = new Vector2i(0, 0);
                pattern[2] = new Vector2i(1, 0);
                SFML.System.Vector2i[] freeTiles = DungeonHelpers.GetFreeTiles(pattern);

                // RandInt is given freeTiles.Length as its upper bound, which keeps the chosen
                // offset inside the array as long as that bound is exclusive.
                int offs = Helpers.RandInt(0, freeTiles.Length);                
                Vector2i pos = freeTiles[offs];              // Move to some of the free tiles

                Globals.universescape.GetEntities[0].SetGridPosition(pos);
            }
            else if (effect == "deathblossom")
            {
                AudioManager.PlaySound("eat");
                List<SFML.System.Vector2i> accessableTiles = new List<Vector2i>();
                Vector2i[] passableTiles = DungeonHelpers.GetPassableTiles;

                // The bounds below form a box around entity 0, and the comparisons use strict
                // inequality, so the edge rows of the box are left out. For example, with entity 0
                // at (10, 10) and a large enough map, min = 4 and max = 16, so only tiles with X
                // from 5 to 15 are kept.
                int radius = 6;
                Vector2i location = Globals.universescape.GetEntities[0].GetGridPosition;
                int min = Helpers.Clamp(location.X - radius, 1, Globals.universescape.GetDungeon.GetTiles.GetLength(0));
                int max = Helpers.Clamp(location.X + radius, 1, Globals.universescape.GetDungeon.GetTiles.GetLength(0) - 1);
                int miny = Helpers.Clamp(location.Y - radius, 1, Globals.universescape.GetDungeon.GetTiles.GetLength(1));
                int maxy = Helpers.Clamp(location.Y + radius, 1, Globals.universescape.GetDungeon.GetTiles.GetLength(1) - 1);
                for (int i = 0; i < passableTiles.Length; i++)
                {
                    if (passableTiles[i].X > min && passableTiles[i].X < max && passableTiles[i].Y > miny && passableTiles[i].Y < maxy)
                        accessableTiles.Add(passableTiles[i]);
                }

                for (int i = 0; i < accessableTiles.Count; i++)
                {
                    // The entity scan starts at index 2, so entities 0 and 1 are never removed by
                    // this effect.
                    for (int x2 = 2; x2 < Globals.universescape.GetEntities.Count; x2++)
                    {
                        if (Globals.universescape.GetEntities[x2].GetGridPosition != accessableTiles[i]) continue;

                        Globals.universescape.GetEntities[x2].SetMarkedForRemoval(true);
                        // A tile becomes impassable only where an entity was found on it; empty
                        // tiles in the box are left unchanged.
                        Globals.universescape.GetDungeon.GetTiles[accessableTiles[i].X, accessableTiles[i].Y].SetPassable(false);
                    }
                }
            }
            else if (effect == "createwall")
            {
                AudioManager.PlaySound("laser");
                // Offsets run two and three cells out in each of the four cardinal directions,
                // giving a broken cross of eight wall cells around entity 0.
                SFML.System.Vector2i[] offsets = new Vector2i[8];
                offsets[0] = new Vector2i(0, -2);
                offsets[1] = new Vector2i(0, -3);
                offsets[2] = new Vector2i(-2, 0);
                offsets[3] = new Vector2i(-3, 0);
                offsets[4] = new Vector2i(2, 0);
                offsets[5] = new Vector2i(3, 0);
                offsets[6] = new Vector2i(0, 2);
                offsets[7] = new Vector2i(0, 3);

                for (int i = 0; i < offsets.Length; i++)
                {
                    // Offsets are taken from the player's grid position, two and three tiles out
                    // in each cardinal direction; fingers never follow the player themselves.
                    Vector2i pos = Globals.universescape.GetEntities[0].GetGridPosition;
                    pos.X = pos.X + offsets[i].X;
                    pos.Y = pos.Y + offsets[i].Y;
                    // Cells outside the grid are skipped, so near a map edge fewer than eight
                    // walls are placed.
                    if (DungeonHelpers.IsCellValid(pos.X, pos.Y))
                    {
                        Globals.universescape.GetDungeon.GetTiles[pos.X, pos.Y].SetPassable(false);

                        for (int a = 0; a < Globals.universescape.GetEntities.Count; a++)
                        {
                            if (Globals.universescape.GetEntities[a].GetGridPosition != pos) continue;

                            // Every entity on a new wall cell, from index 0 onward, gets a -999
                            // health delta rather than being removed directly.
                            Globals.universescape.GetEntities[a].SetHealthDelta(-999);
                        }
                    }
                }
            }
        }
    }
}
