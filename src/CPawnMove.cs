/*
 * Every turn, forced or not, finds a path from the entity to the player (entity 0) and steps it
 * onto the path's next node, one tile per turn. A null path leaves the entity in place.
 */
using SFML.System;

namespace privalia
{
    public class CPawnMove : Component
    {
        public override void UpdateTurn(Entity ent,bool force)
        {
            Vector2i end = Globals.universescape.GetEntities[0].GetGridPosition;          // Player is [0]

            BreadCrumb bestPosition = PathFinder.FindPath(ent.GetGridPosition.X, ent.GetGridPosition.Y, end.X, end.Y, false);
            if (bestPosition == null)
                return;

            Vector2i pos = new Vector2i(bestPosition.next.posX, bestPosition.next.posY);            
            ent.SetGridPosition(pos);       
        }
    }
}
