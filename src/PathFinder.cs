using System;
using SFML.System;

namespace privalia
{
    /// <summary>
    /// Grid route finding over the static tiles array, which must be assigned before any call.
    /// </summary>
    public static class PathFinder
    {
        public static TerrainTile[,] tiles;
        public static BreadCrumb FindPath(int startX, int startY, int endX, int endY, bool useDiagonals)
        {
            Vector2i start = new Vector2i(startX, startY);
            Vector2i end = new Vector2i(endX, endY);
            int cost;
            // May return null when the two points are the same, the end is out of bounds or there
            // is no route.
            return FindPath(start, end, useDiagonals, tiles, out cost);
        }
        public static int FindPathCost(int startX, int startY, int endX, int endY, bool useDiagonals)
        {
            Vector2i start = new Vector2i(startX, startY);
            Vector2i end = new Vector2i(endX, endY);
            int cost;
            FindPath(start, end, useDiagonals, tiles, out cost);
            // Returns 0 when no route is found, the same value as for an unreachable or identical
            // point.
            return cost;
        }
        /// <summary>
        /// Locates the closest unblocked tile to a position. Useful for things like Fleets or Turrets that don't
        /// Have coordinates on the grid.
        /// </summary>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        public static bool GetClosestUnblockedTileToPosition(int posX, int posY, out Vector2i output)
        {
            output = new Vector2i();
            // Positions are in 16-unit tiles; there is no bounds check, so a position off the grid
            // throws on indexing.
            int tileX = posX / Globals.TILESIZE;
            int tileY = posY / Globals.TILESIZE;
            if (tiles[tileX, tileY].GetPassable)
            {
                output = new Vector2i(tileX, tileY);
                return true;
            }
            // The search widens in rings of 5, 20, 100 and 1000 tiles, so the usual case scans a
            // small square first. Searching 1000 tiles scans 4,000,000 cells.
            int[] checkDistVals = new int[] { 5, 20, 100, 1000 };
            for (int i = 0; i < checkDistVals.Length; i++)
            {
                if (GetClosestPoint(tileX, tileY, checkDistVals[i], out output))
                    return true;
            }
            return false;
        }
        static BreadCrumb FindPath(Vector2i start, Vector2i end, bool useDiagonals, TerrainTile[,] tiles, out int cost)
        {
            cost = 0;
            //Boundary check end
            if (end.X < 0 || end.X > tiles.GetLength(0) - 1)
                return null;
            if (end.Y < 0 || end.Y > tiles.GetLength(1) - 1)
                return null;

            int worldWidth = tiles.GetLength(0);
            int worldHeight = tiles.GetLength(1);
            if (start.X == end.X && start.Y == end.Y)
                return null;
            // Start and end are swapped, so the list comes back reversed: following next from the
            // returned crumb walks from the original start toward the original end.
            return FindPathReversed(worldWidth, worldHeight, end, start, useDiagonals, tiles, out cost);
        }
        /// <summary>
        /// Returns the x,y offset of diagonal tiles adjacent to a point.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        static Vector2i GetSurroundingDiagonal(int index)
        {
            switch (index)
            {
                case 0:
                    return new Vector2i(-1, -1);
                case 1:
                    return new Vector2i(0, -1);
                case 2:
                    return new Vector2i(1, -1);
                case 3:
                    return new Vector2i(-1, 0);
                case 4:
                    return new Vector2i(1, 0);
                case 5:
                    return new Vector2i(-1, 1);
                case 6:
                    return new Vector2i(0, 1);
                case 7:
                    return new Vector2i(1, 1);
            }
            return new Vector2i(0, 0);
        }
        /// <summary>
        /// Returns the x,y offset of vertical/horizontal tiles adjacent to a point.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Vector2i GetSurroundingCross(int index)
        {
            switch (index)
            {
                case 0:
                    return new Vector2i(0, -1);
                case 1:
                    return new Vector2i(-1, 0);
                case 2:
                    return new Vector2i(1, 0);
                case 3:
                    return new Vector2i(0, 1);
            }
            return new Vector2i(0, 0);
        }
        /// <summary>
        /// Scans for the closest passable tile to an index and puts it in 'Output'. Returns true if it was found.
        /// </summary>
        /// <returns></returns>
        static bool GetClosestPoint(int tileX, int tileY, int checkDist, out Vector2i output)
        {
            int worldWidth = tiles.GetLength(0);
            int worldHeight = tiles.GetLength(1);
            float bestDist = float.MaxValue;
            output = new Vector2i();
            bool found = false;
            for (int addX = -checkDist; addX <= checkDist; addX++)
            {
                for (int addY = -checkDist; addY <= checkDist; addY++)
                {
                    // Do the boundary check:
                    int curX = tileX + addX, curY = tileY + addY;
                    if (curX >= 0 && curY >= 0 && curX <= worldWidth - 1 && curY <= worldHeight - 1 && tiles[curX, curY].GetPassable)
                    {
                        float dist = Helpers.GetDistanceSquared(tileX, tileY, curX, curY);
                        if (dist < bestDist)
                        {
                            bestDist = dist;
                            output.X = curX;
                            output.Y = curY;
                            found = true;
                        }
                    }

                }

            }
            return found;
        }
        // BEWARE: IT RETURNS A REVERSED LINKED LIST
        /* Makes a grid for the breadcrumbs. If a tile is null it's a placeholder. Then a minHeap is used to find the fastest path between two points. */
        /// <summary>
        /// This function will use A* to find the shortest path between two points.
        /// </summary>
        /// <param name="start">Start point of the search.</param>
        /// <param name="end">End point of the search.</param>
        static BreadCrumb FindPathReversed(int worldWidth, int worldHeight, Vector2i start, Vector2i end, bool useDiagonals, TerrainTile[,] tiles, out int pathCost)
        {
            // The heap orders crumbs by cost, which includes the squared distance to the goal.
            // That estimate is not a true lower bound, so the first path found is not guaranteed
            // to be the cheapest.
            MinHeap<BreadCrumb> openList = new MinHeap<BreadCrumb>(256);

            BreadCrumb[,] crumbs = new BreadCrumb[worldWidth, worldHeight];
            pathCost = 0;
            BreadCrumb endCrumb;
            BreadCrumb bestCrumb = new BreadCrumb(start.X, start.Y);
            bestCrumb.cost = 0;
            BreadCrumb goal = new BreadCrumb(end.X, end.Y);
            int newX, newY, newCost, ourCost;

            crumbs[bestCrumb.posX, bestCrumb.posY] = bestCrumb;

            //Set the starting square
            openList.Add(bestCrumb);
            while (openList.Count > 0)
            {
                //Set the new current square as the least cost square and then makes it the current one.
                //If it's not null, it's in the minHeap.
                bestCrumb = openList.ExtractFirst();
                bestCrumb.onClosedList = true;
                // Only the four cross neighbours are checked; useDiagonals is ignored here.
                for (int i = 0; i < 4; i++)//Have to use 8 for paths with diagonal.
                //It's 4 if every space is equal distance.  
                {
                    newX = bestCrumb.posX + GetSurroundingCross(i).X;
                    newY = bestCrumb.posY + GetSurroundingCross(i).Y;
                    //Conditions to ensure only checking real information instead of arrays we've made.
                    //Checks against the world's size and if it's passable
                    if (newX >= 0 && newY >= 0 && newX <= worldWidth - 1 && newY <= worldHeight - 1 && tiles[newX, newY].GetPassable)
                    {
                        if (crumbs[newX, newY] == null)
                            crumbs[newX, newY] = endCrumb = new BreadCrumb(newX, newY);
                        else
                            endCrumb = crumbs[newX, newY];
                        //We check to see if it's on the closed list before considering it
                        if (!endCrumb.onClosedList)
                        {
                            // One cross step costs 100. A diagonal would cost 200, which only
                            // matters if diagonals are used.
                            newCost = 0;
                            if (bestCrumb.posX != endCrumb.posX)
                                newCost += 100;
                            if (bestCrumb.posY != endCrumb.posY)
                                newCost += 100;
                            ourCost = bestCrumb.cost + newCost + Helpers.GetDistanceSquared(
                                endCrumb.posX, endCrumb.posY, end.X, end.Y);
                            // This relies on a new crumb starting at a high cost, so its first
                            // visit always sets cost and next.
                            if (ourCost < endCrumb.cost)
                            {
                                endCrumb.cost = ourCost;
                                endCrumb.next = bestCrumb;
                            }
                            //If it's not on the list, add it to our minHeap
                            if (!endCrumb.onOpenList)
                            {
                                // The goal is detected when first reached, before it is expanded.
                                // pathCost is the parent's accumulated cost, which includes the
                                // parent's heuristic term, not the step onto the goal.
                                if (endCrumb.posX == goal.posX && endCrumb.posY == goal.posY)
                                {
                                    endCrumb.next = bestCrumb;
                                    pathCost = bestCrumb.cost;
                                    return endCrumb;
                                }
                                
                                endCrumb.onOpenList = true;
                                openList.Add(endCrumb);
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Checks if a path between two points is completely clear. End exclusive.
        /// </summary>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="endX"></param>
        /// <param name="endY"></param>
        /// <returns></returns>
        public static bool PathClear(int startX, int startY, int endX, int endY)
        {
            // We start at our current position, moving toward the target position
            // We cannot include the endX, endY, because it could be occupied
            // We cannot include the startX, startY, because we might be standing in it
            // Thus: we would start on our move one tile over

            float dirX = endX - startX;
            float dirY = endY - startY;
            float firstStepX, firstStepY;
            Vector2i curTest = new Vector2i(startX, startY);
            if (Math.Abs(dirX) > Math.Abs(dirY))
            {
                // Steps along the longer axis one tile at a time, rounding the other axis. From
                // (0,0) to (4,2), it tests (1,0), (2,1) and (3,2).
                firstStepX = dirX / Math.Abs(dirX);
                firstStepY = dirY / Math.Abs(dirX);
                for (int i = 1; i < Math.Abs(dirX); i++)
                {
                    curTest.X = startX + (int)Math.Round(i * firstStepX, 0);
                    curTest.Y = startY + (int)Math.Round(i * firstStepY, 0);
                    if (curTest.X < 0 || curTest.X >= tiles.GetLength(0) || curTest.Y < 0 || curTest.Y >= tiles.GetLength(1))
                        return false;
                    if (!tiles[curTest.X, curTest.Y].GetPassable)
                        return false;
                }
            }
            else
            {
                // When both deltas are 0 this divides by zero, but the loop then runs no steps and
                // returns true.
                firstStepX = dirX / Math.Abs(dirY);
                firstStepY = dirY / Math.Abs(dirY);
                for (int i = 1; i < Math.Abs(dirY); i++)
                {
                    curTest.X = startX + (int)Math.Round(i * firstStepX, 0);
                    curTest.Y = startY + (int)Math.Round(i * firstStepY, 0);
                    if (curTest.X < 0 || curTest.X >= tiles.GetLength(0) || curTest.Y < 0 || curTest.Y >= tiles.GetLength(1))
                        return false;
                    if (!tiles[curTest.X, curTest.Y].GetPassable)
                        return false;
                }
            }
            return true;
        }
    }
}
