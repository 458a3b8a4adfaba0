/*
 * Each turn, a held item copies the grid position of entity 0. A loose item on entity 0's cell is
 * cloned, flagged as held and given to that Player's inventory, and the original is marked for
 * removal.
 */
using SFML.System;
using SFML.Window;
using Newtonsoft.Json;

namespace privalia
{
public class CGettable : Component
{
    public override void UpdateTurn(Entity ent, bool force)
    {
        if(ent.GetInInventory)
        {
            ent.SetGridPosition(Globals.universescape.GetEntities[0].GetGridPosition);
        }
        else
        {
			if(Globals.universescape.GetEntities[0].GetGridPosition.X != ent.GetGridPosition.X ||
				Globals.universescape.GetEntities[0].GetGridPosition.Y != ent.GetGridPosition.Y)
				return;
			AudioManager.PlaySound("get");
			Entity newEnt = (Entity)ent.Clone();
			newEnt.SetInInventory(true);
			((Player)Globals.universescape.GetEntities[0]).GiveInventoryItem(newEnt);
			ent.SetMarkedForRemoval(true);
        }
    }
}
}
