/*
 * Procedurally generates one dungeon level on a grid of MapCell values and converts it into
 * positioned TerrainTile objects. Generation grows rooms outward from a central room by cutting
 * doors through wall cells, sometimes with a corridor in between. It then turns sealed-off
 * leftover space into extra rooms, stamps in a cellular-automaton cave filled with water, widens
 * diagonal-only gaps, and opens walls between floor cells whose walking distance is long. Cells
 * move between three states: exterior (untouched solid), wall (the ring around floor) and clear
 * (floor). The currentRoomID counter is shared by every placing step, and PathFinder.tiles must be
 * rebuilt from the grid before the shortcut search, because path costs are read from it.
 */
namespace privalia {
    using System.Collections.Generic;
    using System.Drawing;
    using SFML.Graphics;
    using SFML.System;

    internal class MapGenerator {
        /// <summary>
        /// Next room ID to hand out. PlaceRoom, FillEmptySpaces and AddCaveLake each use the
        /// current value and increment it, and nothing here resets it, so IDs keep rising across
        /// repeated GenerateDungeon calls on the same instance.
        /// </summary>
        private int currentRoomID;
        /// <summary>
        /// Percent chance, compared with RandInt(0, 100) using &lt;=, that a cell inside the cave
        /// box starts as clear before the automaton runs.
        /// </summary>
        private int INITIAL_CLEAR_CHANCE_PERCENT = 52;
        /// <summary>
        /// Number of automaton passes in GenerateCavePoints; each pass reads a snapshot of the
        /// previous one.
        /// </summary>
        private int WALL_CONVERSION_GENERATION_COUNT = 16;
        /// <summary>
        /// An exterior cave cell stays exterior when at least this many of its eight neighbours are
        /// exterior; otherwise it opens to clear.
        /// </summary>
        private int WALLS_FOR_WALL_CONVERSION = 4;
        /// <summary>
        /// A clear cave cell closes to exterior when at least this many of its eight neighbours are
        /// exterior.
        /// </summary>
        private int WALLS_FOR_NON_WALL_CONVERSION = 5;
        /// <summary>
        /// Lake box base size and random spread per axis, in cells; GenerateCavePoints divides them
        /// by the map size to get a fraction of the map.
        /// </summary>
        private int LAKE_SIZE_X = 24;
        private int LAKE_VARIANCE_X = 32;
        private int LAKE_SIZE_Y = 24;
        private int LAKE_VARIANCE_Y = 32;
        /// <summary>
        /// AddCaveLake keeps regenerating the cave until it has more than this many points, for at
        /// most eight retries.
        /// </summary>
        private int LAKE_MINSIZE = 250;
        /// <summary>
        /// Range passed to RandInt for corridor length along the build direction; corridors are
        /// always one cell wide.
        /// </summary>
        private int CORRIDOR_MIN = 3;
        private int CORRIDOR_MAX = 24;
        /// <summary>
        /// Map size and room settings; GenerateDungeon overwrites these six from the JSON file
        /// before any array is sized from them, while the lake, corridor-length and automaton
        /// values above keep these defaults.
        /// </summary>
        private int MAPWIDTH = 48;
        private int MAPHEIGHT = 32;
        /// <summary>
        /// Minimum path cost between the floor cells on either side of a wall before that wall is
        /// opened as a shortcut.
        /// </summary>
        private int SHORTCUT_THRESHOLD = 2000;
        /// <summary>
        /// Percent chance, compared with RandInt(0, 100) using &lt;=, that a growth step tries a
        /// corridor plus room rather than a room directly on the wall.
        /// </summary>
        private int CORRIDOR_CHANCE = 25;
        private int ROOM_MIN = 4;
        private int ROOM_MAX = 9;

        public MapGenerator() {
        }

        /// <summary>
        /// Loads settings from base\data\mapgen.json, builds the level, then converts every cell
        /// into a TerrainTile carrying room ID, passability and water.
        /// </summary>
        public TerrainTile[,] GenerateDungeon() {
            // Get Constants
            jsonreader jread = new jsonreader("base\\data\\mapgen.json");
            // These reads must come first: GenerateOneLevel and every loop below take their array
            // sizes and bounds from MAPWIDTH and MAPHEIGHT.
            this.ROOM_MIN = jread.GetKeyInt("ROOM_MIN");
            this.ROOM_MAX = jread.GetKeyInt("ROOM_MAX");
            this.CORRIDOR_CHANCE = jread.GetKeyInt("CORRIDOR_CHANCE");
            this.SHORTCUT_THRESHOLD = jread.GetKeyInt("SHORTCUT_THRESHOLD");
            this.MAPWIDTH = jread.GetKeyInt("MAPWIDTH");
            this.MAPHEIGHT = jread.GetKeyInt("MAPHEIGHT");
            // GenerateOneLevel allocates and fills its own grid and ignores the contents of the
            // array it receives; only its return value is used.
            var mapCells = new MapCell[MAPWIDTH,MAPHEIGHT];
            var basemap = new MapCell[MAPWIDTH,MAPHEIGHT];
            basemap = this.GenerateOneLevel(basemap);

            // Copies room ID, cell type, discovery flag and liquid into fresh cells. X and Y are
            // not copied, so mapCells only feeds the conversion below.
            for (int i = 0; i < MAPWIDTH; i++) {
                for (int j = 0; j < MAPHEIGHT; j++) {
                    mapCells[i,j] = new MapCell();
                    mapCells[i,j].roomID = basemap[i,j].roomID;
                    mapCells[i,j].cellType = basemap[i,j].cellType;
                    mapCells[i,j].isDiscovered = basemap[i,j].isDiscovered;
                    mapCells[i,j].liquid = basemap[i,j].liquid;
                }
            }

            var returnCells = new TerrainTile[MAPWIDTH,MAPHEIGHT];
            for (int i = 0; i < MAPWIDTH; i++) {
                for (int j = 0; j < MAPHEIGHT; j++) {
                    // Tiles are placed in world units, column and row scaled by Globals.TILESIZE;
                    // with a tile size of 32, cell (3, 2) lands at (96, 64, 0).
                    returnCells[i,j] = new TerrainTile(new Vector3f(i * Globals.TILESIZE, j * Globals.TILESIZE, 0));
                    returnCells[i,j].SetRoomID(mapCells[i,j].roomID);
                    returnCells[i,j].SetPassable(!mapCells[i,j].IsBlocked);
                    returnCells[i,j].SetWater(mapCells[i,j].liquid);
                }
            }
            return returnCells;
        }

        /// <summary>
        /// Chooses connection points between three stacked levels of a 3D grid. Candidates are open
        /// cells on level zLevel - 1, and a pick is kept only when the same x, y is open on zLevel
        /// + 1. Level zLevel itself is not read. Both neighbouring levels are indexed, so zLevel
        /// must lie between 1 and the depth minus 2.
        /// </summary>
        private Vector2i[] CarveTransitions(MapCell[,,] mapCells, int zLevel, int transitionCount) {
            var transitions = new List<Vector2i>();
            int currTransitions = 0;

            var possibleTiles = new List<Vector2i>();
            for (int x = 0; x < MAPWIDTH; x++) {
                for (int y = 0; y < MAPHEIGHT; y++) {
                    if (!mapCells[x,y, zLevel - 1].IsBlocked) {
                        possibleTiles.Add(new Vector2i(x, y));
                    }
                }
            }

            // With no open cell on the lower level there is nothing to choose from, so an empty
            // array is returned after logging.
            if (possibleTiles.Count <= 0) {
                Helpers.WriteLog("Error: failed to carve transition tunnels.");
                return transitions.ToArray();
            }

            // Random draws are capped at 8192, which bounds the loop when matching positions on
            // the upper level are rare.
            for (int i = 0; i < 8192; i++) {
                var chosenTile = possibleTiles[Helpers.RandInt(0, possibleTiles.Count)];
                if (!mapCells[chosenTile.X, chosenTile.Y, zLevel + 1].IsBlocked) {
                    transitions.Add(chosenTile);
                    // The room ID comes from the lower level. Dropping every candidate from that
                    // room means each room yields at most one transition.
                    int chosenRoomID = mapCells[chosenTile.X, chosenTile.Y, zLevel - 1].roomID;
                    // Go through and remove all tiles with the same room id as the currently selected tile
                    for (int j = possibleTiles.Count - 1; j >= 0; j--) {
                        int roomID = mapCells[possibleTiles[j].X, possibleTiles[j].Y, zLevel - 1].roomID;
                        if (roomID == chosenRoomID) {
                            possibleTiles.RemoveAt(j);
                        }
                    }
                    currTransitions++;
                    // The check runs after the increment and uses >, so with transitionCount 2 the
                    // loop stops only once a third tile has been accepted, and three tiles are
                    // returned.
                    if (currTransitions > transitionCount) {
                        break;
                    }
                }
            }

            return transitions.ToArray();
        }

        /// <summary>
        /// Builds a complete level and returns it. The argument is replaced by a new grid of cells
        /// that store their own X and Y, which later code needs when a wall cell picked from the
        /// grid becomes a build origin.
        /// </summary>
        public MapCell[,] GenerateOneLevel(MapCell[,] basemap) {
            basemap = new MapCell[MAPWIDTH,MAPHEIGHT];
            for (int i = 0; i < this.MAPWIDTH; i++) {
                for (int j = 0; j < this.MAPHEIGHT; j++) {
                    basemap[i,j] = new MapCell();
                    basemap[i,j].X = i;
                    basemap[i,j].Y = j;
                }
            }
            // Creates level in-place

            // Place an initial room, n squares from center:
            basemap = this.PlaceRoom(basemap, MAPWIDTH / 2 - ROOM_MAX + Helpers.RandInt(-ROOM_MIN, ROOM_MIN) + 1, MAPHEIGHT / 2 - ROOM_MAX + Helpers.RandInt(-ROOM_MIN, ROOM_MIN), Helpers.RandInt(ROOM_MIN, ROOM_MAX), Helpers.RandInt(ROOM_MIN, ROOM_MAX));

            // With a 48x32 map, ROOM_MIN 4 and ROOM_MAX 9, the first room starts at x 12 to 20 and
            // y 3 to 11, with sides 4 to 9, so it fits on the grid. PlaceRoom does no bounds
            // check, so configured values must keep this placement inside. Growth then gets 64
            // tries, and a try is skipped when no direction fits.
            int maxAttempts = 64;

            for (int g = 0; g < maxAttempts; g++) {
                // Grab a random perimeter tile:
                bool isValid;
                // A random wall cell can serve as a door only when one orthogonal side is floor
                // and the opposite side is untouched exterior; GetBuildDirection reports which way
                // is open.
                MapCell nextPerimeter = this.GetRandomPerimeterCell(basemap);
                Direction buildDirection = this.GetBuildDirection(basemap, nextPerimeter, out isValid);
                if (isValid) {
                    if (Helpers.RandInt(0, 100) <= CORRIDOR_CHANCE) {
                        // A failed build returns false before changing any cell, so a failed try
                        // costs nothing but the attempt.
                        this.AttemptBuildCorridorAndRoom(basemap, nextPerimeter, buildDirection);
                    } else {
                        this.AttemptBuildRoom(basemap, nextPerimeter.X, nextPerimeter.Y, buildDirection);
                    }
                }
            }

            this.FillEmptySpaces(basemap);
            this.FillEmptySpaces(basemap);
            // The lake is stamped after the rooms exist and overwrites whatever floor, wall or
            // exterior lies beneath it.
            this.AddCaveLake(basemap);
            // Diagonal cleanup runs after the lake, so corner-only gaps along the lake edge are
            // widened too.
            basemap = this.RemoveAwkwardDiagonals(basemap);

            // PathFinder.tiles must match the current grid before the shortcut search, since
            // CheckShortcutValidity asks PathFinder for path costs.
            this.AssignPathfinderTiles(basemap);
            this.AttemptToMakeShortcuts(basemap);
            // The border ring is forced to dry wall after every step that could have opened it,
            // and the pathfinder grid is then rebuilt to match the returned map.
            basemap = this.SetExteriorUnpassable(basemap);
            this.AssignPathfinderTiles(basemap);

            return basemap;
        }

        /// <summary>
        /// Scans each 2x2 block whose top-left corner is at i, j, with i from 1 to MAPWIDTH - 3 and
        /// j from 1 to MAPHEIGHT - 3, trying both diagonal orientations. Changes are made in place,
        /// so later blocks see cells already opened earlier in the scan.
        /// </summary>
        private MapCell[,] RemoveAwkwardDiagonals(MapCell[,] basemap) {
            for (int i = 1; i < this.MAPWIDTH - 2; i++) {
                for (int j = 1; j < this.MAPHEIGHT - 2; j++) {
                    basemap = this.RemoveAwkwardDiagonalSingle(basemap, i, j, new Vector2i[]{new Vector2i(0, 0), new Vector2i(1, 1)}, new Vector2i[]{new Vector2i(1, 0), new Vector2i(0, 1)});
                    basemap = this.RemoveAwkwardDiagonalSingle(basemap, i, j, new Vector2i[]{new Vector2i(1, 0), new Vector2i(0, 1)}, new Vector2i[]{new Vector2i(0, 0), new Vector2i(1, 1)});
                }
            }

            return basemap;
        }

        /// <summary>
        /// Acts only when both filledPositions cells are blocked and both clearPositions cells are
        /// open, meaning two open cells touch only at a corner. Example at (5, 7) with (0,0),(1,1)
        /// filled: (5,7) and (6,8) are blocked while (6,7) and (5,8) are open, so a coin flip
        /// clears (5,7) or (6,8), linking the open cells orthogonally. The opened cell keeps its
        /// old roomID.
        /// </summary>
        private MapCell[,] RemoveAwkwardDiagonalSingle(MapCell[,] basemap, int posX, int posY, Vector2i[] filledPositions, Vector2i[] clearPositions) {
            if (basemap[posX + filledPositions[0].X, posY + filledPositions[0].Y].IsBlocked) {
                if (basemap[posX + filledPositions[1].X, posY + filledPositions[1].Y].IsBlocked) {
                    if (!basemap[posX + clearPositions[0].X, posY + clearPositions[0].Y].IsBlocked) {
                        if (!basemap[posX + clearPositions[1].X, posY + clearPositions[1].Y].IsBlocked) {
                            if (Helpers.RandFloat() > 0.5) {
                                basemap[posX + filledPositions[0].X, posY + filledPositions[0].Y].cellType = CellType.clear;
                            } else {
                                basemap[posX + filledPositions[1].X, posY + filledPositions[1].Y].cellType = CellType.clear;
                            }
                        }
                    }
                }
            }

            return basemap;
        }

        /// <summary>
        /// Sets every cell in the outermost rows and columns to wall with no liquid. Sizes are
        /// taken from the array itself rather than from MAPWIDTH and MAPHEIGHT.
        /// </summary>
        private MapCell[,] SetExteriorUnpassable(MapCell[,] basemap) {
            for (int i = 0; i < basemap.GetLength(0); i++) {
                basemap[i, 0].cellType = CellType.wall;
                basemap[i, 0].liquid = Liquid.none;

                basemap[i, basemap.GetLength(1) - 1].cellType = CellType.wall;
                basemap[i, basemap.GetLength(1) - 1].liquid = Liquid.none;
            }

            for (int j = 0; j < basemap.GetLength(1); j++) {
                basemap[0, j].cellType = CellType.wall;
                basemap[0, j].liquid = Liquid.none;

                basemap[basemap.GetLength(0) - 1, j].cellType = CellType.wall;
                basemap[basemap.GetLength(0) - 1, j].liquid = Liquid.none;
            }

            return basemap;
        }

        /// <summary>
        /// Replaces the static PathFinder.tiles with a fresh grid that carries only passability, so
        /// every later PathFinder query sees the map as it was at this call.
        /// </summary>
        private void AssignPathfinderTiles(MapCell[,] basemap) {
            var terrainTiles = new TerrainTile[MAPWIDTH,MAPHEIGHT];
            for (int i = 0; i < MAPWIDTH; i++) {
                for (int j = 0; j < MAPHEIGHT; j++) {
                    terrainTiles[i,j] = new TerrainTile(new Vector3f(i * Globals.TILESIZE, j * Globals.TILESIZE, 0));
                    terrainTiles[i,j].SetPassable(!basemap[i,j].IsBlocked);
                }
            }
            PathFinder.tiles = terrainTiles;
        }

        /// <summary>
        /// Flood-fills the exterior cells reachable from corner (0, 0), then sets isDiscovered on
        /// every wall cell in the 3x3 block around each reached cell. Nothing is marked when (0, 0)
        /// is not exterior, because the fill stops at once.
        /// </summary>
        private MapCell[,] MarkOutsideWalls(MapCell[,] basemap) {
            var markCells = new List<System.Drawing.Point>();
            // Flood fill around outside walls

            this.FloodFillExterior(basemap, 0, 0, markCells);
            // Mark all perimeter tiles
            for (int i = 0; i < markCells.Count; i++) {
                int targetX = markCells[i].X;
                int targetY = markCells[i].Y;
                for (int j = -1; j < 2; j++) {
                    for (int k = -1; k < 2; k++) {
                        if (this.IsCellValid(targetX + j, targetY + k, basemap) && this.IsCellValid(targetX, targetY, basemap) && !basemap[targetX + j,targetY + k].isDiscovered && basemap[targetX + j,targetY + k].cellType == CellType.wall) {
                            basemap[targetX + j,targetY + k].isDiscovered = true;
                        }
                    }
                }
            }

            return basemap;
        }

        /// <summary>
        /// Turns exterior pockets sealed off from the map corner into rooms. Cells reachable from
        /// (0, 0) count as outside and are dropped. Each remaining connected pocket gets its own
        /// room ID, and a door quota from RandInt(2, 4) is spent cutting doors through its
        /// surrounding walls. Pockets of one or two cells become wall instead.
        /// </summary>
        private void FillEmptySpaces(MapCell[,] basemap) {
            var cellsWithoutRooms = new List<System.Drawing.Point>();
            int i, j;
            for (i = 0; i < basemap.GetLength(0); i++) {
                for (j = 0; j < basemap.GetLength(1); j++) {
                    if (basemap[i,j].cellType == CellType.exterior) {
                        cellsWithoutRooms.Add(new System.Drawing.Point(i, j));
                    }
                }
            }

            // Relies on cell (0, 0) being exterior. If it is not, nothing is removed and the
            // outside exterior is processed as pockets as well.
            var markCells = new List<System.Drawing.Point>();
            this.FloodFillExterior(basemap, 0, 0, markCells);
            int p;
            for (p = 0; p < markCells.Count; p++) {
                this.FindAndRemoveFromList(cellsWithoutRooms, markCells[p].X, markCells[p].Y);
            }

            // Assign room IDs.
            int a;
            // Work always starts from element 0 because processed cells are removed from the
            // list, so the loop runs until the list is empty.
            for (a = 0; cellsWithoutRooms.Count > 0; a++) {
                if (cellsWithoutRooms.Count <= 0) {
                    return;
                }

                var ballList = new List<System.Drawing.Point>();
                this.FloodFillExterior(basemap, cellsWithoutRooms[0].X, cellsWithoutRooms[0].Y, ballList);
                // Remove stuck stragglers that started generation within an isolated section
                if (ballList.Count <= 2) {
                    for (int k = ballList.Count - 1; k >= 0; k--) {
                        basemap[ballList[k].X, ballList[k].Y].cellType = CellType.wall;
                        this.FindAndRemoveFromList(cellsWithoutRooms, ballList[k].X, ballList[k].Y);
                    }
                } else {
                    // The pocket gets its room ID before the door search, so doorway candidates
                    // can tell this pocket apart from the room beyond the wall.
                    for (int n = ballList.Count - 1; n >= 0; n--) {
                        basemap[ballList[n].X, ballList[n].Y].cellType = CellType.clear;
                        basemap[ballList[n].X, ballList[n].Y].roomID = this.currentRoomID;
                        this.FindAndRemoveFromList(cellsWithoutRooms, ballList[n].X, ballList[n].Y);
                    }

                    // Create doors leading out of the room (4-way)
                    this.currentRoomID++;
                    // Candidates are the wall cells 4-way adjacent to the pocket, each added once.
                    // Neighbours are indexed without a bounds check.
                    var possibleDoorways = new List<System.Drawing.Point>();
                    for (int n = 0; n < ballList.Count; n++) {
                        for (int k = 0; k < Helpers.surroundingFourway.GetLength(0); k++) {
                            int checkX = ballList[n].X + Helpers.surroundingFourway[k].X;
                            int checkY = ballList[n].Y + Helpers.surroundingFourway[k].Y;

                            if (!this.IsPointInList(possibleDoorways, checkX, checkY)) {
                                if (basemap[checkX, checkY].cellType == CellType.wall) {
                                    // Wall here, might be a doorway
                                    possibleDoorways.Add(new System.Drawing.Point(checkX, checkY));
                                }
                            }
                        }
                    }
                    // At this point, might have too many candidates for a doorway, so lets make sure those doorways would be valid.
                    // Valid doorway - If you split any two neighbors, would you make an isolated section once the majority of the level is created?
                    int doorCount = Helpers.RandInt(2, 4);
                    for (int n = 0; n < possibleDoorways.Count; n++) {
                        if (possibleDoorways.Count <= 0) {
                            break;
                        }
                        int roll = Helpers.RandInt(0, possibleDoorways.Count);
                        int foundRoomCount = 0;
                        int lastRoomID = -1;
                        // Counts clear neighbours whose room ID differs from the last one counted,
                        // not from all seen. In lookup order, neighbours in rooms 7 and 3 give 2
                        // and a door is cut; a single clear neighbour gives 1; a sequence 7, 3, 7
                        // gives 3. Only exactly 2 passes.
                        for (int d = 0; d < 4; d++) {
                            int checkX = possibleDoorways[roll].X + Helpers.surroundingFourway[d].X;
                            int checkY = possibleDoorways[roll].Y + Helpers.surroundingFourway[d].Y;
                            if (basemap[checkX, checkY].cellType == CellType.clear && basemap[checkX, checkY].roomID != lastRoomID) {
                                lastRoomID = basemap[checkX, checkY].roomID;
                                foundRoomCount++;
                            }
                        }
                        if (foundRoomCount > 2 || foundRoomCount < 2) {
                            // Not valid doorway, remove this from the list and continue
                            possibleDoorways.RemoveAt(roll);
                            // n-- cancels the loop increment, so the shrunken list is tried again
                            // at the same count. The loop ends when n reaches the list size or the
                            // door quota runs out.
                            n--;
                            continue;
                        }
                        // If we're here, then this is a valid doorway! Make a door and finish
                        basemap[possibleDoorways[roll].X, possibleDoorways[roll].Y].cellType = CellType.clear;
                        // Each door gets a fresh room ID of its own, separate from both rooms it
                        // joins.
                        basemap[possibleDoorways[roll].X, possibleDoorways[roll].Y].roomID = this.currentRoomID;
                        this.currentRoomID++;

                        doorCount--;
                        if (doorCount <= 0) {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the first point matching x, y, using a linear scan.
        /// </summary>
        private void FindAndRemoveFromList(List<System.Drawing.Point> list, int x, int y) {
            for (int i = 0; i < list.Count; i++) {
                if (list[i].X == x) {
                    if (list[i].Y == y) {
                        list.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Recursive 4-way fill that collects exterior cells into markList. The visited check is a
        /// linear IsPointInList scan, so the cost grows with the square of the region size, and
        /// recursion depth can reach the region's cell count. Points already in markList when the
        /// method is called act as barriers.
        /// </summary>
        private void FloodFillExterior(MapCell[,] basemap, int x, int y, List<System.Drawing.Point> markList) {
            if (!this.IsCellValid(x, y, basemap)) {
                return;
            }

            // Avoid scanning the same tile multiple times
            if (basemap[x,y].cellType == CellType.exterior && !this.IsPointInList(markList, x, y)) {
                markList.Add(new System.Drawing.Point(x, y));
            } else {
                return;
            }

            this.FloodFillExterior(basemap, x + 1, y, markList);
            this.FloodFillExterior(basemap, x - 1, y, markList);
            this.FloodFillExterior(basemap, x, y + 1, markList);
            this.FloodFillExterior(basemap, x, y - 1, markList);
        }

        private bool IsPointInList(List<System.Drawing.Point> list, int x, int y) {
            for (int i = 0; i < list.Count; i++) {
                if (list[i].X == x) {
                    if (list[i].Y == y) {
                        return true;
                    }
                }
            }
            return false;
        }

        private void AddCaveLake(MapCell[,] basemap) {
            // The first result is always replaced because the loop below runs at least once. Up to
            // eight more caves are generated, and the last one is kept even if none exceeds
            // LAKE_MINSIZE.
            var previewCave = this.GenerateCavePoints();
            // Make sure it's big enough
            for (int i = 0; i < 8; i++) {
                previewCave = this.GenerateCavePoints();
                if (previewCave.Length > this.LAKE_MINSIZE) {
                    break;
                }
            }

            // Lake cells are forced to clear, deep water under one new room ID, overwriting any
            // room, wall or door beneath them.
            for (int j = 0; j < previewCave.Length; j++) {
                int x = previewCave[j].X;
                int y = previewCave[j].Y;
                basemap[x,y].cellType = CellType.clear;
                basemap[x,y].roomID = this.currentRoomID;
                basemap[x, y].liquid = Liquid.waterDeep;
            }

            // Rings the lake with walls across the whole map, filtered to this room ID. Lake cells
            // touching dry floor then become shallow, and deep cells with no deep 4-way neighbour
            // become shallow too. The filter only applies when currentRoomID is above zero.
            this.MarkPerimeterCells(basemap, 0, 0, MAPWIDTH, MAPHEIGHT, this.currentRoomID);
            this.MakeShallowWater(basemap, this.currentRoomID);
            this.ReplaceIsolatedCells(basemap, Liquid.waterDeep, Liquid.waterShallow);

            // The ID is consumed only now because the three calls above use it to find the lake
            // cells.
            this.currentRoomID++;
        }

        /// <summary>
        /// Changes are collected first and applied after the scan, so a replaced cell does not
        /// alter its neighbours' counts in the same pass. Off-map neighbours never count as
        /// differing, so a cell on the map edge reaches at most 3 and is never replaced.
        /// </summary>
        private void ReplaceIsolatedCells(MapCell[,] basemap, Liquid target, Liquid replacement) {
            var replaceList = new List<System.Drawing.Point>();
            for (int i = 0; i < MAPWIDTH; i++) {
                for (int j = 0; j < MAPHEIGHT; j++) {
                    if (basemap[i,j].liquid == target) {
                        int differingNeighborCount = 0;
                        for (int m = 0; m < 4; m++) {
                            Vector2i surroundingTile = PathFinder.GetSurroundingCross(m);
                            int offsetX = surroundingTile.X;
                            int offsetY = surroundingTile.Y;
                            if (this.IsCellValid(i + offsetX, j + offsetY, basemap) && this.IsCellValid(i, j, basemap)) {
                                if (basemap[i + offsetX, j + offsetY].liquid != target) {
                                    differingNeighborCount++;
                                }
                            }
                        }
                        if (differingNeighborCount >= 4) {
                            replaceList.Add(new System.Drawing.Point(i, j));
                        }
                    }
                }
            }

            for (int n = 0; n < replaceList.Count; n++) {
                int x = replaceList[n].X;
                int y = replaceList[n].Y;
                basemap[x,y].liquid = replacement;
            }
        }

        /// <summary>
        /// The change is made in place without harm to the scan: a shallow cell is no longer dry,
        /// so it cannot trigger its neighbours, and the shallow band stays one cell wide along dry
        /// ground.
        /// </summary>
        private void MakeShallowWater(MapCell[,] basemap, int roomID) {
            for (int i = 0; i < MAPWIDTH; i++) {
                for (int j = 0; j < MAPHEIGHT; j++) {
                    if (basemap[i,j].roomID == roomID && basemap[i,j].cellType == CellType.clear) {
                        if (this.CheckIfNeighborIsClear(basemap, i, j)) {
                            basemap[i,j].liquid = Liquid.waterShallow;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the 3x3 block including the cell itself, skipping off-map cells, and returns true
        /// on the first blocked one.
        /// </summary>
        private bool CheckIfNeighborIsWall(MapCell[,] basemap, int x, int y) {
            for (int i = -1; i < 2; i++) {
                for (int j = -1; j < 2; j++) {
                    if (this.IsCellValid(x + i, y + j, basemap) && this.IsCellValid(x, y, basemap)) {
                        if (basemap[x + i,y + j].IsBlocked) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same 3x3 scan, looking for a cell that is unblocked and has no liquid. The centre is
        /// included, but a lake cell never qualifies because it holds water.
        /// </summary>
        private bool CheckIfNeighborIsClear(MapCell[,] basemap, int x, int y) {
            for (int i = -1; i < 2; i++) {
                for (int j = -1; j < 2; j++) {
                    if (this.IsCellValid(x + i, y + j, basemap) && this.IsCellValid(x, y, basemap)) {
                        if (!basemap[x + i,y + j].IsBlocked && basemap[x + i, y + j].liquid == Liquid.none) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a cave in a private scratch grid, independent of the level, and returns the clear
        /// cells of its largest connected region as map coordinates.
        /// </summary>
        private System.Drawing.Point[] GenerateCavePoints() {
            var mapCells = new MapCell[MAPWIDTH,MAPHEIGHT];
            int i, j;
            for (i = 0; i < MAPWIDTH; i++) {
                for (j = 0; j < MAPHEIGHT; j++) {
                    mapCells[i,j] = new MapCell();
                }
            }

            // Box size as a fraction of the map. With the default values and a zero offset, width
            // is 24 / 48 = 0.5 and height is 24 / 32 = 0.75; xStart then falls between 0.1 and
            // 0.4, and xStart 0.25 seeds columns 12 to 36. A negative size leaves the box empty,
            // so no points are returned.
            float width = (float)(this.LAKE_SIZE_X + Helpers.RandInt(-this.LAKE_VARIANCE_X, this.LAKE_VARIANCE_X)) / MAPWIDTH;
            float height = (float)(this.LAKE_SIZE_Y + Helpers.RandInt(-this.LAKE_VARIANCE_Y, this.LAKE_VARIANCE_Y)) / MAPHEIGHT;
            float xStart = Helpers.RandFloat(0.1f, 0.9f - width);
            float yStart = Helpers.RandFloat(0.1f, 0.9f - height);
            for (i = 0; i < MAPWIDTH; i++) {
                for (j = 0; j < MAPHEIGHT; j++) {
                    if (i >= MAPWIDTH * xStart && i <= MAPWIDTH * (xStart + width) && j >= MAPHEIGHT * yStart && j <= MAPHEIGHT * (yStart + height)) {
                        if (Helpers.RandInt(0, 100) <= INITIAL_CLEAR_CHANCE_PERCENT) {
                            mapCells[i,j].cellType = CellType.clear;
                        } else {
                            mapCells[i,j].cellType = CellType.exterior;
                        }
                    } else {
                        mapCells[i,j].cellType = CellType.exterior;
                    }
                }
            }

            // Each pass copies cell types into scratchArray first, so every cell is updated from
            // the previous pass and not from cells already changed in this one.
            for (int g = 0; g < WALL_CONVERSION_GENERATION_COUNT; g++) {
                var scratchArray = new MapCell[MAPWIDTH,MAPHEIGHT];
                for (int u = 0; u < MAPWIDTH; u++) {
                    for (int v = 0; v < MAPHEIGHT; v++) {
                        scratchArray[u,v] = new MapCell();
                        scratchArray[u,v].cellType = mapCells[u,v].cellType;
                    }
                }
                for (i = 0; i < MAPWIDTH; i++) {
                    for (j = 0; j < MAPHEIGHT; j++) {
                        mapCells[i,j].cellType = this._NewSpaceValue(g, scratchArray, i, j);
                    }
                }
            }

            // Labels up to 64 connected clear regions with IDs 0, 1, 2 and so on; FloodFill and
            // FindCellWithNoID treat a negative roomID as unlabelled.
            int currCaveID = 0;
            int p;
            for (p = 0; p < 64; p++) {
                var emptyCell = this.FindCellWithNoID(mapCells);
                // -1, -1 means none found; a real hit at 0, 0 is still labelled.
                if (emptyCell.X < 0) {
                    break;
                }
                this.FloodFill(mapCells, emptyCell.X, emptyCell.Y, currCaveID);
                currCaveID++;
            }

            // Clear cells in regions beyond the 64th keep no ID and are left out of the result.
            var largestRoom = this.FindLargestRoom(mapCells);
            var retList = new List<System.Drawing.Point>();
            for (int u = 0; u < MAPWIDTH; u++) {
                for (int v = 0; v < MAPHEIGHT; v++) {
                    if (mapCells[u,v].roomID == largestRoom && mapCells[u,v].cellType == CellType.clear) {
                        retList.Add(new System.Drawing.Point(u, v));
                    }
                }
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Counts clear cells for IDs 0 to 255 and stops at the first empty ID, since regions are
        /// numbered from 0 without gaps. Ties keep the lower ID, and -1 comes back when ID 0 is
        /// empty. Example: sizes 40, 310, 310, 0 give 1.
        /// </summary>
        private int FindLargestRoom(MapCell[,] basemap) {
            int checkCount = 256;
            int[] roomIDSizes = new int[checkCount];
            int i;
            for (i = 0; i < checkCount; i++) {
                roomIDSizes[i] = this.FindCellCountWithID(basemap, i);
            }

            int biggestRoom = -1;
            int largestSize = 0;
            for (int j = 0; j < checkCount; j++) {
                if (roomIDSizes[j] <= 0) {
                    break;
                }
                if (roomIDSizes[j] > largestSize) {
                    largestSize = roomIDSizes[j];
                    biggestRoom = j;
                }
            }

            return biggestRoom;
        }

        private int FindCellCountWithID(MapCell[,] basemap, int id) {
            int count = 0;
            for (int i = 0; i < MAPWIDTH; i++) {
                for (int j = 0; j < MAPHEIGHT; j++) {
                    if (basemap[i,j].roomID == id && basemap[i,j].cellType == CellType.clear) {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the first matching clear cell in column order, or the default point (0, 0) when
        /// none matches.
        /// </summary>
        private System.Drawing.Point FindCellWithID(MapCell[,] basemap, int id) {
            for (int i = 0; i < MAPWIDTH; i++) {
                for (int j = 0; j < MAPHEIGHT; j++) {
                    if (basemap[i,j].roomID == id && basemap[i,j].cellType == CellType.clear) {
                        return new System.Drawing.Point(i, j);
                    }
                }
            }
            return new System.Drawing.Point();
        }

        /// <summary>
        /// Signals no match with (-1, -1), which GenerateCavePoints tests through a negative X.
        /// </summary>
        private System.Drawing.Point FindCellWithNoID(MapCell[,] basemap) {
            for (int i = 0; i < MAPWIDTH; i++) {
                for (int j = 0; j < MAPHEIGHT; j++) {
                    if (basemap[i,j].roomID < 0 && basemap[i,j].cellType == CellType.clear) {
                        return new System.Drawing.Point(i, j);
                    }
                }
            }
            return new System.Drawing.Point(-1, -1);
        }

        /// <summary>
        /// Recursive 4-way fill that labels clear, unlabelled cells with caveID. Each cell is
        /// labelled before recursing, which keeps it from being entered twice.
        /// </summary>
        private void FloodFill(MapCell[,] basemap, int x, int y, int caveID) {
            if (!this.IsCellValid(x, y, basemap)) {
                return;
            }

            if (basemap[x,y].cellType == CellType.clear && basemap[x,y].roomID < 0) {
                basemap[x,y].roomID = caveID;
            } else {
                return;
            }

            this.FloodFill(basemap, x + 1, y, caveID);
            this.FloodFill(basemap, x - 1, y, caveID);
            this.FloodFill(basemap, x, y + 1, caveID);
            this.FloodFill(basemap, x, y - 1, caveID);
        }

        /// <summary>
        /// Returns the first non-negative roomID in the 3x3 block, scanning column cellX - 1 first.
        /// There is no bounds check, so cellX and cellY must be at least 1 and below their grid
        /// size minus 1.
        /// </summary>
        private int GetNeighboringRoomID(MapCell[,] basemap, int cellX, int cellY) {
            for (int i = -1; i < 2; i++) {
                for (int j = -1; j < 2; j++) {
                    if (basemap[cellX + i, cellY + j].roomID >= 0) {
                        return basemap[cellX + i, cellY + j].roomID;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// One automaton step for cell i, j. Edge cells keep their type; every other cell counts
        /// the exterior cells among its eight neighbours. Exterior stays exterior with at least
        /// WALLS_FOR_WALL_CONVERSION exterior neighbours, clear closes with at least
        /// WALLS_FOR_NON_WALL_CONVERSION, and every other case becomes clear. With the defaults 4
        /// and 5, an exterior cell with 3 exterior neighbours opens, and a clear cell with 4 stays
        /// open.
        /// </summary>
        private CellType _NewSpaceValue(int genCount, MapCell[,] scratchArray, int i, int j) {
            if (i <= 0 || i >= scratchArray.GetLength(0) - 1 || j <= 0 || j >= scratchArray.GetLength(1) - 1) {
                return scratchArray[i,j].cellType;
            }

            int neighborCount = 0;

            // Count how many neighbors exist in this current cell configuration
            if (this._IsWall(scratchArray[i - 1, j - 1])) {
                neighborCount++;
            }
            if (this._IsWall(scratchArray[i - 0, j - 1])) {
                neighborCount++;
            }
            if (this._IsWall(scratchArray[i + 1, j - 1])) {
                neighborCount++;
            }
            if (this._IsWall(scratchArray[i - 1, j - 0])) {
                neighborCount++;
            }
            if (this._IsWall(scratchArray[i + 1, j - 0])) {
                neighborCount++;
            }
            if (this._IsWall(scratchArray[i - 1, j + 1])) {
                neighborCount++;
            }
            if (this._IsWall(scratchArray[i - 0, j + 1])) {
                neighborCount++;
            }
            if (this._IsWall(scratchArray[i + 1, j + 1])) {
                neighborCount++;
            }

            if (scratchArray[i,j].cellType == CellType.exterior && neighborCount >= this.WALLS_FOR_WALL_CONVERSION) {
                return CellType.exterior;
            } else if (scratchArray[i,j].cellType == CellType.clear && neighborCount >= this.WALLS_FOR_NON_WALL_CONVERSION) {
                return CellType.exterior;
            } else {
                return CellType.clear;
            }
        }

        /// <summary>
        /// In the cave automaton, exterior cells play the part of rock.
        /// </summary>
        private bool _IsWall(MapCell cell) {
            return cell.cellType == CellType.exterior;
        }

        /// <summary>
        /// Makes 1 &lt;&lt; 15 = 32768 tries. Each picks a random wall cell and opens it when the
        /// floor cells on either side, tested left-right and then above-below, have a path cost of
        /// at least SHORTCUT_THRESHOLD. After each opening PathFinder.tiles is rebuilt, so later
        /// costs include it. The result is false in every case.
        /// </summary>
        private bool AttemptToMakeShortcuts(MapCell[,] basemap) {
            for (int i = 0; i < 1 << 15; i++) {
                MapCell nextPerimeter = this.GetRandomPerimeterCell(basemap);
                if (nextPerimeter == null) {
                    return false;
                }
                if (this.CheckShortcutValidity(basemap, nextPerimeter.X - 1, nextPerimeter.Y, nextPerimeter.X + 1, nextPerimeter.Y, nextPerimeter.X, nextPerimeter.Y)
                    || this.CheckShortcutValidity(basemap, nextPerimeter.X, nextPerimeter.Y - 1, nextPerimeter.X, nextPerimeter.Y + 1, nextPerimeter.X, nextPerimeter.Y)) {
                    this.AssignPathfinderTiles(basemap);
                }
            }
            return false;
        }

        /// <summary>
        /// Requires both end cells to be on the grid and clear. The wall at baseX, baseY is cleared
        /// only when their path cost reaches the threshold: with 2000, a cost of 1999 keeps the
        /// wall and 2000 opens it. The opened cell keeps its old roomID.
        /// </summary>
        private bool CheckShortcutValidity(MapCell[,] basemap, int x1, int y1, int x2, int y2, int baseX, int baseY) {
            if (!this.IsCellValid(x1, y1, basemap) || !this.IsCellValid(x2, y2, basemap)) {
                return false;
            }

            if (basemap[x1, y1].cellType != CellType.clear || basemap[x2, y2].cellType != CellType.clear) {
                return false;
            }

            int pathcost = PathFinder.FindPathCost(x1, y1, x2, y2, false);
            if (pathcost < this.SHORTCUT_THRESHOLD) {
                return false;
            }

            basemap[baseX, baseY].cellType = CellType.clear;

            return true;
        }

        // Returns true if build is successful
        private bool AttemptBuildCorridorAndRoom(MapCell[,] basemap, MapCell perimeterCell, Direction buildDirection) {
            int width, height;
            int topleftX, topleftY;
            // The corridor strip is only reserved here. The room at its far end is built first, so
            // a failed room leaves the map untouched and no corridor is placed without a room.
            if (!this.CheckBuildableCorridor(basemap, perimeterCell, buildDirection, out topleftX, out topleftY, out width, out height)) {
                return false;
            }

            // startPoint is the far cell of the corridor. Building north from y 10 with height 5,
            // the corridor covers y 11 to 15, startPoint is y 15, and the room then starts at y
            // 16. North grows toward larger Y.
            var startPoint = new System.Drawing.Point();
            if (buildDirection == Direction.north) {
                startPoint.X = perimeterCell.X;
                startPoint.Y = perimeterCell.Y + height;
            } else if (buildDirection == Direction.south) {
                startPoint.X = perimeterCell.X;
                startPoint.Y = perimeterCell.Y - height;
            } else if (buildDirection == Direction.west) {
                startPoint.X = perimeterCell.X - width;
                startPoint.Y = perimeterCell.Y;
            } else {
                startPoint.X = perimeterCell.X + width;
                startPoint.Y = perimeterCell.Y;
            }

            if (!this.AttemptBuildRoom(basemap, startPoint.X, startPoint.Y, buildDirection)) {
                // Failed to build room, so fail out of this as well
                return false;
            }

            // From counter 10, the room gets 10, the door cell at startPoint gets 11 and the
            // corridor gets 12, leaving 13. Both corridor ends are then set to 12 (currentRoomID -
            // 1), so the door cell joins the corridor, and the original wall cell is opened as the
            // entrance.
            basemap = this.PlaceRoom(basemap, topleftX, topleftY, width, height);
            basemap[perimeterCell.X, perimeterCell.Y].cellType = CellType.clear;
            basemap[perimeterCell.X, perimeterCell.Y].roomID = this.currentRoomID - 1;
            basemap[startPoint.X,startPoint.Y].cellType = CellType.clear;
            basemap[startPoint.X,startPoint.Y].roomID = this.currentRoomID - 1;

            return true;
        }

        /// <summary>
        /// Tries up to 128 random lengths. The strip starts next to perimeterCell on the build side
        /// and must lie fully on the grid in exterior cells only. Unlike rooms, no margin from the
        /// map edge is required. On failure the out values hold the last attempt, and callers
        /// ignore them.
        /// </summary>
        private bool CheckBuildableCorridor(MapCell[,] basemap, MapCell perimeterCell, Direction buildDirection, out int topleftX, out int topleftY, out int width, out int height) {
            topleftX = 0;
            topleftY = 0;
            width = 0;
            height = 0;
            // Check a few times for a valid area
            for (int i = 0; i < 128; i++) {
                if (buildDirection == Direction.north || buildDirection == Direction.south) {
                    width = 1;
                    height = Helpers.RandInt(this.CORRIDOR_MIN, this.CORRIDOR_MAX);
                } else {
                    width = Helpers.RandInt(this.CORRIDOR_MIN, this.CORRIDOR_MAX);
                    height = 1;
                }

                if (buildDirection == Direction.west) {
                    topleftX = perimeterCell.X - width;
                    topleftY = perimeterCell.Y;
                } else if (buildDirection == Direction.east) {
                    topleftX = perimeterCell.X + 1;
                    topleftY = perimeterCell.Y;
                } else if (buildDirection == Direction.north) {
                    topleftX = perimeterCell.X;
                    topleftY = perimeterCell.Y + 1;
                } else {
                    topleftX = perimeterCell.X;
                    topleftY = perimeterCell.Y - height;
                }

                if (this.IsAreaClear(basemap, topleftX, topleftY, width, height)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The door cell is placed as its own 1x1 room after the room, so it takes the following ID
        /// and rings any exterior left around it with wall.
        /// </summary>
        private bool AttemptBuildRoom(MapCell[,] basemap, int doorX, int doorY, Direction buildDirection) {
            int roomWidth, roomHeight;
            int topleftX, topleftY;
            if (!this.CheckBuildableArea(basemap, doorX, doorY, buildDirection, out roomWidth, out roomHeight, out topleftX, out topleftY)) {
                // Failed to build room, so fail out of this as well
                return false;
            }

            basemap = this.PlaceRoom(basemap, topleftX, topleftY, roomWidth, roomHeight);
            basemap = this.PlaceRoom(basemap, doorX, doorY, 1, 1);

            return true;
        }

        /// <summary>
        /// Tries up to 256 random sizes and offsets. The room sits beyond the door and slides
        /// sideways by a random offset so the door lies along its edge: building east with height
        /// 6, topleftY runs from doorY - 5 to doorY. Bounds need topleftX of at least 2 and
        /// topleftX + width + 1 below the map width, so on a 48-wide map the last room column is at
        /// most 45, leaving two spare columns on each side for the wall ring.
        /// </summary>
        private bool CheckBuildableArea(MapCell[,] basemap, int doorX, int doorY, Direction buildDirection, out int width, out int height, out int topleftX, out int topleftY) {
            topleftX = 0;
            topleftY = 0;
            width = 0;
            height = 0;
            int basemapWidth = basemap.GetLength(0);
            int basemapHeight = basemap.GetLength(1);
            // Check a few times for a valid area
            for (int i = 0; i < 256; i++) {
                width = Helpers.RandInt(this.ROOM_MIN, this.ROOM_MAX);
                height = Helpers.RandInt(this.ROOM_MIN, this.ROOM_MAX);

                if (buildDirection == Direction.west) {
                    topleftX = doorX - width;
                    topleftY = doorY + Helpers.RandInt(-(height - 1), 0);
                } else if (buildDirection == Direction.east) {
                    topleftX = doorX + 1;
                    topleftY = doorY + Helpers.RandInt(-(height - 1), 0);
                } else if (buildDirection == Direction.north) {
                    topleftX = doorX + Helpers.RandInt(-(width - 1), 0);
                    topleftY = doorY + 1;
                } else {
                    topleftX = doorX + Helpers.RandInt(-(width - 1), 0);
                    topleftY = doorY - height;
                }
                int offset = 1;
                if (topleftX > offset && topleftY > offset && topleftX + width + offset < basemapWidth && topleftY + height + offset < basemapHeight && this.IsAreaClear(basemap, topleftX, topleftY, width, height)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only when every cell of the rectangle is on the grid and still exterior; a zero
        /// width or height passes without checking anything.
        /// </summary>
        private bool IsAreaClear(MapCell[,] basemap, int topleftX, int topleftY, int width, int height) {
            for (int i = topleftX; i < topleftX + width; i++) {
                for (int j = topleftY; j < topleftY + height; j++) {
                    if (!this.IsCellValid(i, j, basemap)) {
                        return false;
                    }
                    if (basemap[i,j].cellType == CellType.clear || basemap[i,j].cellType == CellType.wall) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collects every wall cell in column order; these are the cells where doors, corridors and
        /// shortcuts can attach.
        /// </summary>
        private MapCell[] GetPerimeterArray(MapCell[,] basemap) {
            var retValue = new List<MapCell>();

            for (int i = 0; i < MAPWIDTH; i++) {
                for (int j = 0; j < MAPHEIGHT; j++) {
                    if (basemap[i,j].cellType == CellType.wall) {
                        retValue.Add(basemap[i,j]);
                    }
                }
            }

            return retValue.ToArray();
        }

        /// <summary>
        /// Rescans the whole grid on every call and returns null when the map has no walls, which
        /// both callers handle.
        /// </summary>
        private MapCell GetRandomPerimeterCell(MapCell[,] basemap) {
            var perimeter = this.GetPerimeterArray(basemap);
            if (perimeter.Length <= 0) {
                return null;
            }
            return perimeter[Helpers.RandInt(0, perimeter.Length)];
        }

        /// <summary>
        /// The direction points away from the floor: east when the left neighbour is clear and the
        /// right is exterior, west for the mirror case, north when y - 1 is clear and y + 1 is
        /// exterior, and south for its mirror. The cases are checked in that order and the first
        /// match wins. A wall on the left or right map edge returns invalid before the vertical
        /// cases are tried. The default is north with isValid false.
        /// </summary>
        private Direction GetBuildDirection(MapCell[,] basemap, MapCell perimeterTile, out bool isValid) {
            Direction buildDir = Direction.north;
            isValid = false;
            if (perimeterTile == null) {
                return buildDir;
            }
            if (perimeterTile.cellType != CellType.wall) {
                return buildDir;
            }
            int x = perimeterTile.X;
            int y = perimeterTile.Y;

            if (!this.IsCellValid(x - 1, y, basemap) || !this.IsCellValid(x + 1, y, basemap)) {
                return buildDir;
            }
            if (basemap[x - 1, y].cellType == CellType.clear && basemap[x + 1,y].cellType == CellType.exterior) {
                isValid = true;
                return Direction.east;
            }
            if (!this.IsCellValid(x + 1, y, basemap) || !this.IsCellValid(x - 1, y, basemap)) {
                return buildDir;
            }
            if (basemap[x + 1, y].cellType == CellType.clear && basemap[x - 1,y].cellType == CellType.exterior) {
                isValid = true;
                return Direction.west;
            }
            if (!this.IsCellValid(x, y - 1, basemap) || !this.IsCellValid(x, y + 1, basemap)) {
                return buildDir;
            }
            if (basemap[x, y - 1].cellType == CellType.clear && basemap[x,y + 1].cellType == CellType.exterior) {
                isValid = true;
                return Direction.north;
            }
            if (!this.IsCellValid(x, y + 1, basemap) || !this.IsCellValid(x, y - 1, basemap)) {
                return buildDir;
            }
            if (basemap[x, y + 1].cellType == CellType.clear && basemap[x,y - 1].cellType == CellType.exterior) {
                isValid = true;
                return Direction.south;
            }

            isValid = false;
            return buildDir;
        }

        /// <summary>
        /// Fills the rectangle with clear floor under a new room ID, then rings it with wall. The
        /// fill has no bounds check, so callers must keep the rectangle on the grid. Floor already
        /// inside it is overwritten with the new ID.
        /// </summary>
        private MapCell[,] PlaceRoom(MapCell[,] basemap, int startx, int starty, int roomWidth, int roomHeight) {
            // Room colors for debugging:
            SFML.Graphics.Color tileColor = new SFML.Graphics.Color((byte) Helpers.RandInt(0, 255), (byte)Helpers.RandInt(0, 255), (byte)Helpers.RandInt(0, 255));

            // Sets all room tiles as empty space
            for (int i = startx; i < startx + roomWidth; i++) {
                for (int j = starty; j < starty + roomHeight; j++) {
                    basemap[i,j].cellType = CellType.clear;
                    basemap[i,j].roomID = this.currentRoomID;
                }
            }

            this.currentRoomID++;

            // roomID -1 turns off the ID filter, so every clear cell in the rectangle gets its
            // wall ring.
            this.MarkPerimeterCells(basemap, startx, starty, roomWidth, roomHeight, -1);
            return basemap;
        }

        /// <summary>
        /// For each clear cell in the rectangle, optionally only those carrying roomID, turns
        /// exterior cells among its eight neighbours into wall. Clear cells and existing walls are
        /// never overwritten, so adjoining rooms keep their floor. A roomID of zero or below means
        /// no filter.
        /// </summary>
        private void MarkPerimeterCells(MapCell[,] basemap, int startx, int starty, int roomWidth, int roomHeight, int roomID) {
            // Marks the outside walls for each new space
            for (int i = startx; i < startx + roomWidth; i++) {
                for (int j = starty; j < starty + roomHeight; j++) {
                    // If we're at the exterior of the dungeon, place a wall
                    if (i <= 0 || j <= 0 || i >= MAPWIDTH - 1 || j >= MAPHEIGHT - 1) {
                        if (basemap[i,j].cellType != CellType.exterior) {
                            basemap[i,j].cellType = CellType.wall;
                        }
                    }

                    // Set surrounding space as wall if nothing present's
                    for (int x = -1; x < 2; x++) {
                        for (int y = -1; y < 2; y++) {
                            if (!(x == 0 && y == 0)) {
                                if (this.IsCellValid(i + x, j + y, basemap) && this.IsCellValid(i, j, basemap)) {
                                    if (basemap[i,j].cellType == CellType.clear) {
                                        if (roomID <= 0 || basemap[i,j].roomID == roomID) {
                                            if (basemap[i + x,j + y].cellType == CellType.exterior) {
                                                basemap[i + x,j + y].cellType = CellType.wall;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True for coordinates inside the array's own dimensions, which can differ from MAPWIDTH
        /// and MAPHEIGHT.
        /// </summary>
        private bool IsCellValid(int x, int y, MapCell[,] basemap) {
            if (x < 0 || y < 0) {
                return false;
            }
            if (x > basemap.GetLength(0) - 1) {
                return false;
            }
            if (y > basemap.GetLength(1) - 1) {
                return false;
            }
            return true;
        }
    }
}
