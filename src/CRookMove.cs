/*
 * Moves a rook-style entity one tile per turn toward a cell from which it would have a straight
 * line to the player (entity 0). The candidates are cells up to four steps from the player along
 * the four cardinal lines. A candidate must be on the grid and passable, and PathFinder.PathClear
 * must accept it. The candidates are ranked by PathFinder.FindPathCost from the entity's current
 * tile. The entity then takes the first step of a FindPath route to the cheapest one. The entity
 * stays put when no candidate exists or no path is returned.
 */
using SFML.System;
using System;
using System.Collections.Generic;
using System.Linq;

namespace privalia {
    public class CRookMove : Component
    {
        public override void UpdateTurn(Entity ent, bool force)
        {
            Vector2i end = Globals.universescape.GetEntities[0].GetGridPosition;          // Player is [0]

            // Get all tiles up to four distance away
            List<Vector2i> potentialTiles = new List<Vector2i>();
            // Four cells in each cardinal direction around the player. For example, with the
            // player at (5, 5) these reach (5, 1) to (5, 9) and (1, 5) to (9, 5), excluding the
            // player's own cell.
            Vector2i[] offsets = new Vector2i[16];
            offsets[0] = new Vector2i(0, -1);
            offsets[1] = new Vector2i(0, -2);
            offsets[2] = new Vector2i(0, -3);
            offsets[3] = new Vector2i(0, -4);
            offsets[4] = new Vector2i(-1, 0);
            offsets[5] = new Vector2i(-2, 0);
            offsets[6] = new Vector2i(-3, 0);
            offsets[7] = new Vector2i(-4, 0);
            offsets[8] = new Vector2i(1, 0);
            offsets[9] = new Vector2i(2, 0);
            offsets[10] = new Vector2i(3, 0);
            offsets[11] = new Vector2i(4, 0);
            offsets[12] = new Vector2i(0, 1);
            offsets[13] = new Vector2i(0, 2);
            offsets[14] = new Vector2i(0, 3);
            offsets[15] = new Vector2i(0, 4);
            for (int i = 0; i < offsets.Length; i++)
            {
                Vector2i newPos = end + offsets[i];
                // The validity check must come first, because the tile lookup below indexes the
                // grid directly and would go out of range for off-map cells.
                if (!DungeonHelpers.IsCellValid(newPos.X, newPos.Y))
                    continue;
                if (Globals.universescape.GetDungeon.GetTiles[newPos.X, newPos.Y].GetPassable)
                {
                    if (PathFinder.PathClear(newPos.X, newPos.Y, end.X, end.Y))
                        potentialTiles.Add(newPos);
                }
            }

            // Heuristric cost
            int[] costs = new int[potentialTiles.Count];
            for (int i = 0; i < potentialTiles.Count; i++)
            {
                // Costs are measured from the entity, not the player, so the nearest reachable
                // line-of-sight cell wins.
                costs[i] = PathFinder.FindPathCost(ent.GetGridPosition.X, ent.GetGridPosition.Y, potentialTiles[i].X, potentialTiles[i].Y, true);
            }

            Vector2i[] array = potentialTiles.ToArray();
            // Array.Sort sorts the costs and reorders the candidate array to match, so array[0] is
            // the cheapest cell; ties can come out in any order, since this sort is not stable.
            Array.Sort(costs, array);
            if (array.Length == 0)
                return;

            // Only the next node of the path is used, so the rook advances a single tile even
            // though the target may be several tiles away.
            BreadCrumb bestPosition = PathFinder.FindPath(ent.GetGridPosition.X, ent.GetGridPosition.Y, array[0].X, array[0].Y, false);
            if (bestPosition == null)
                return;

            Vector2i pos = new Vector2i(bestPosition.next.posX, bestPosition.next.posY);
            ent.SetGridPosition(pos);
        }
    }
}
