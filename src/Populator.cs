/*
 * Fills a dungeon with items. Populate picks a count that grows with the dungeon level and clones
 * random templates from the EntityFactory item pool. DistributeItems then puts each clone on its
 * own passable inner tile and adds it to the global entity list.
 */
using System;
using SFML.Window;
using SFML.System;

namespace privalia
{
    /// <summary> Called to generate items for the whole dungeon </summary>
    public class Populator
    {
    	private const int ITEM_MIN = 4;		//min items per dungeon
    	private const int ITEM_MAX = 6;		//max items per dungeon
    	
        public Populator()
        {
        }
        
        /// <summary> Creates the items and distributes them randomly throughout the dungeon </summary>
        public void Populate(EntityFactory factory)
        {
        	//create items
        	int numItems = Helpers.RandInt(ITEM_MIN, ITEM_MAX);
        	// Deeper levels get more items: on level 3, a roll of 5 gives 8.
        	numItems += Globals.universescape.GetDungeonLevel;
        	Entity[] items = new Entity[numItems];
        	Entity[] itemTemplates = factory.GetItemPoolTemplates;
        	for (int i = 0; i < numItems; i++) {
        		int itemIndex = Helpers.RandInt(0, itemTemplates.Length);
        		Entity template = itemTemplates[itemIndex];
        		// Each slot gets its own Clone() result, so several items can come from one
        		// template.
        		items[i] = (Entity)template.Clone();
        	}
        	
        	//distribute items throughout the dungeon
        	DistributeItems(items);
        }
        private void DistributeItems(Entity[] items)
        {
        	//build an array of possible tiles to place them
			System.Collections.Generic.List<Vector2i> possibleTiles = new System.Collections.Generic.List<Vector2i>();
			for (int x = 1; x < Globals.universescape.GetDungeon.GetTiles.GetLength(0) - 1; x++)
			{
				for (int y = 1; y < Globals.universescape.GetDungeon.GetTiles.GetLength(1) - 1; y++)
				{
					//skip tiles occupied by the player or AI teammate
					if (x == Globals.universescape.GetEntities[0].GetGridPosition.X && y == Globals.universescape.GetEntities[0].GetGridPosition.Y)
						continue;
					if (x == Globals.universescape.GetEntities[1].GetGridPosition.X && y == Globals.universescape.GetEntities[1].GetGridPosition.Y)
						continue;
					
					if (Globals.universescape.GetDungeon.GetTiles[x, y].GetPassable)
						possibleTiles.Add(new Vector2i(x, y));
				}
			}
			
			//distribute them
			for (int i = 0; i < items.Length; i++) {
				int tileIndx = Helpers.RandInt(0, possibleTiles.Count);
				items[i].SetGridPosition(possibleTiles[tileIndx]);
				items[i].SetPositionZ(0.2f);
				// Removing the chosen tile from the list keeps every item on a separate tile.
				possibleTiles.RemoveAt(tileIndx);
				// Placed items are appended after the entities the list already holds, so entities
				// 0 and 1 keep their indices.
				Globals.universescape.GetEntities.Add(items[i]);
			}
        }
    }
}
