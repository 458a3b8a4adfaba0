/*
 * Answers placement and visibility questions about the current dungeon, always reading the tile
 * grid through Globals.universescape.GetDungeon. GetFreeTiles is the core search: it slides a
 * pattern of offsets over every inner tile and keeps each anchor where all covered tiles are
 * passable and dry. FindRandomEmptyTile and FindStairsCandidate both pick from its results.
 * UpdateLOS marks tiles discovered around a point, using PathFinder.PathClear as the sight test.
 */
using SFML.Window;
using SFML.System;

namespace privalia
{
	/// <summary> Various helper functions for manipulating the game dungeon map. </summary>
	public static class DungeonHelpers
	{
		/// <summary> Best-attempt at finding a random empty tile. </summary>
		public static Vector2i FindRandomEmptyTile()
		{
			// Patterns go from largest to smallest: a 3x3 block centred on the tile, a 2x2 block,
			// a horizontal line of three, a vertical line of three, then the single tile. The
			// first pattern with any fit decides, so a roomy spot is always preferred when one
			// exists.
			for (int searchOption = 0; searchOption < 5; searchOption++) {
				Vector2i[] result;
				switch (searchOption) {
					case 0:
						result = GetFreeTiles(new Vector2i[] {
							new Vector2i(-1, -1), new Vector2i(0, -1), new Vector2i(1, -1),
							new Vector2i(-1, 0), new Vector2i(0, 0), new Vector2i(1, 0),
							new Vector2i(-1, 1), new Vector2i(0, 1), new Vector2i(1, 1) });
						break;
					case 1: 
						result = GetFreeTiles(new Vector2i[] { new Vector2i(0, 0), new Vector2i(1, 0), new Vector2i(0, 1), new Vector2i(1, 1) });
						break;
					case 2:
						result = GetFreeTiles(new Vector2i[] { new Vector2i(-1, 0), new Vector2i(0, 0), new Vector2i(1, 0) });
						break;
					case 3:
						result = GetFreeTiles(new Vector2i[] { new Vector2i(0, -1), new Vector2i(0, 0), new Vector2i(0, 1) });
						break;
					default:
						result = GetFreeTiles(new Vector2i[] { new Vector2i(0, 0) });
						break;
				}

				if (result.Length > 0) {
					return result[Helpers.RandInt(0, result.Length)];
				}
			}
			// Reached only when not even one dry passable inner tile exists, and the caller then
			// gets (0, 0).
			return new Vector2i();
		}

		/// <summary> a bounds check. </summary>
		public static bool IsCellValid(int x, int y)
		{
			// Valid means 0 <= x <= width - 1 and 0 <= y <= height - 1, so on a 40 by 30 grid (39,
			// 29) passes and (40, 0) fails.
			if (x < 0 || y < 0 || x > Globals.universescape.GetDungeon.GetTiles.GetLength(0) - 1 || y > Globals.universescape.GetDungeon.GetTiles.GetLength(1) - 1)
				return false;
			return true;
		}

		/// <summary> Generates an array of Vector2is that represent passable tiles. </summary>
		public static Vector2i[] GetPassableTiles
		{
			get
			{
				System.Collections.Generic.List<Vector2i> results = new System.Collections.Generic.List<Vector2i>();
				// The outer ring of tiles is never listed, even when it is passable.
				for (int x = 1; x < Globals.universescape.GetDungeon.GetTiles.GetLength(0) - 1; x++)
				{
					for (int y = 1; y < Globals.universescape.GetDungeon.GetTiles.GetLength(1) - 1; y++)
					{
						if (Globals.universescape.GetDungeon.GetTiles[x, y].GetPassable)
						{
							results.Add(new Vector2i(x, y));
						}
					}
				}
				return results.ToArray();
			}
		}

		/// <summary> Generates an array of Vector2is that represent free tiles within some collision template. </summary>
		public static Vector2i[] GetFreeTiles(Vector2i[] tilePattern)
		{
			System.Collections.Generic.List<Vector2i> results = new System.Collections.Generic.List<Vector2i>();
			// Anchors start at 1 and stop one short of the last column and row, so pattern offsets
			// between -1 and 1 never leave the grid.
			for (int x = 1; x < Globals.universescape.GetDungeon.GetTiles.GetLength(0) - 1; x++)
			{
				for (int y = 1; y < Globals.universescape.GetDungeon.GetTiles.GetLength(1) - 1; y++)
				{
					bool fits = true;
					for (int i = 0; i < tilePattern.Length; i++)
					{
						// A tile that is passable but holds any liquid still blocks the fit, so a
						// free tile is one that is walkable and dry.
						if (!Globals.universescape.GetDungeon.GetTiles[x + tilePattern[i].X, y + tilePattern[i].Y].GetPassable || 
						    Globals.universescape.GetDungeon.GetTiles[x + tilePattern[i].X, y + tilePattern[i].Y].GetLiquid != Liquid.none)
						{
							fits = false;
							break;
						}
					}
					if (fits)
					{
						results.Add(new Vector2i(x, y));
					}
				}
			}
			return results.ToArray();
		}
		
		/// <summary> The RandomEmptyTile function is too indiscriminate when trying to find a place for the player
		/// to descend stairs. This function is biased towards tiles that are farther away, with some randomization
		/// factored in. </summary>
		public static Vector2i FindStairsCandidate(Vector2i playerTilePos)
		{
			// The 2x2 pattern leaves room beside the chosen spot, and the returned tile is the
			// corner of that block with the smallest x and y.
			Vector2i[] possibleTiles = GetFreeTiles(new [] {
				new Vector2i(0, 0), new Vector2i(1, 0), new Vector2i(0, 1), new Vector2i(1, 1)});
			
			//find the farthest away
			int farthestDist = 0;
			int spotIndx = 0;
			for (int i = 0; i < possibleTiles.Length; i++) {
				// A candidate is measured only when RandFloat() returns 0.3 or less, so the
				// farthest tile of a random subset wins. If no candidate is measured, index 0 is
				// returned.
				if (Helpers.RandFloat() > 0.3f) continue;
				int dist = Helpers.GetDistanceFast(playerTilePos.X, playerTilePos.Y, possibleTiles[i].X, possibleTiles[i].Y, 4096);
				if (dist > farthestDist) {
					farthestDist = dist;
					spotIndx = i;
				}
			}
			return possibleTiles[spotIndx];
		}

		/// <summary> Sets the player's line of sight </summary>
		public static void UpdateLOS(int tileX, int tileY, int losRange)
		{
			// Offsets run from -losRange to losRange - 1, so with losRange 3 the square covers
			// tileX - 3 through tileX + 2.
			for (int x = -losRange; x < losRange; x++)
			{
				for (int y = -losRange; y < losRange; y++)
				{
					int fx = tileX + x;
					int fy = tileY + y;

					//check that we're in bounds
					if (fx < 0 || fx >= Globals.universescape.GetDungeon.GetTiles.GetLength(0) || fy < 0 || fy >= Globals.universescape.GetDungeon.GetTiles.GetLength(1))
						continue;

					//skip if this tile is already discovered
					if (Globals.universescape.GetDungeon.GetTiles[fx, fy].GetDiscovered)
						continue;

					//skip if there's no line of sight
					if (!PathFinder.PathClear(tileX, tileY, fx, fy))
						continue;

					//otherwise, discover this tile and its surroundings
					Globals.universescape.GetDungeon.GetTiles[fx, fy].SetDiscovered(true);
					// Around each newly seen tile, only impassable neighbours are revealed. Walls
					// that border visible floor show up, but floor without its own clear line
					// stays hidden.
					for (int i = 0; i < 8; i++) {
						int surroundingX = fx + Helpers.surroundingEightway[i].X;
						int surroundingY = fy + Helpers.surroundingEightway[i].Y;
						if (!IsCellValid(surroundingX, surroundingY))
							continue;
						if (!Globals.universescape.GetDungeon.GetTiles[surroundingX, surroundingY].GetPassable)
						{
							if (!Globals.universescape.GetDungeon.GetTiles[surroundingX, surroundingY].GetDiscovered)
							{
								Globals.universescape.GetDungeon.GetTiles[surroundingX, surroundingY].SetDiscovered(true);
							}
						}
					} 
				}
			}
		}
	}
}
