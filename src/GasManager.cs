/*
 * GasManager is an invisible entity that seeds gas clouds. Its constructor collects passable tiles
 * inside a box around its grid position, ranks them by path cost from that position and fills the
 * candidate list. SpawnClouds then takes up to three tiles off the end of that list and adds a Gas
 * entity on each one. UpdateTurn repeats the spawning each turn until the lifetime runs out, and
 * each candidate tile is used at most once.
 */
using System;
using System.Collections.Generic;

using SFML.Window;
using SFML.Graphics;
using SFML.System;

namespace privalia
{
    public class GasManager : Entity
    {
        /// <summary>
        /// Lifetime is counted before the check, so spawning happens in the constructor and on
        /// turns 1 to 18: at most 3 + 18 × 3 = 57 clouds, fewer if candidates run out.
        /// </summary>
        const int MAXLIFETIME = 19;
        const int SPAWN_PER_TURN = 3;//how many get spawned at a time
        const int MAX_SPREADRANGE = 15;
        List<Vector2i> candidates;
        int lifetime;

        public GasManager(Vector3f pos) : base(pos)
        {

            position = pos;

            //find candidates
            List<Vector2i> candidatesPre = new List<Vector2i>();
            Vector2i[] allCandidates = DungeonHelpers.GetPassableTiles;

            int range = MAX_SPREADRANGE;
            // Bounds are clamped to the grid and compared strictly, so with the source at X 20
            // only tiles with X 6 to 34 pass.
            int startX = Helpers.Clamp(GetGridPosition.X - range,1,Globals.universescape.GetDungeon.GetTiles.GetLength(0));
            int endX = Helpers.Clamp(GetGridPosition.X + range, 1, Globals.universescape.GetDungeon.GetTiles.GetLength(0)-1);
            int startY = Helpers.Clamp(GetGridPosition.Y - range, 1, Globals.universescape.GetDungeon.GetTiles.GetLength(1));
            int endY = Helpers.Clamp(GetGridPosition.Y + range, 1, Globals.universescape.GetDungeon.GetTiles.GetLength(1)-1);

            for (int i = 0; i < allCandidates.Length; i++)
            {
                if (allCandidates[i].X > startX && allCandidates[i].X < endX && allCandidates[i].Y > startY && allCandidates[i].Y < endY )
                {
                    candidatesPre.Add(allCandidates[i]);
                }
            }

            List<int> pathLength = new List<int>();
            for (int i = 0; i < candidatesPre.Count; i++)
            {
                pathLength.Add(PathFinder.FindPathCost(GetGridPosition.X, GetGridPosition.Y, candidatesPre[i].X, candidatesPre[i].Y, true));
            }

            Vector2i[] candidateTiles = candidatesPre.ToArray();
            int[] pathCosts = pathLength.ToArray();

            //sort from longest to smallest
            Array.Sort(pathCosts, candidateTiles);
            Array.Reverse(candidateTiles);

            candidates = new List<Vector2i>();
            for (int i = 0; i < candidateTiles.Length; i++)
                candidates.Add(candidateTiles[i]);


            //spawn some clouds
            SpawnClouds();
        }

        void SpawnClouds()
        {
            int spawns = SPAWN_PER_TURN; //this many at a time
            // Walking from the tail takes the lowest-cost candidates first, so clouds appear
            // nearest the source and work outward. Removing at i while counting down keeps the
            // remaining indexes valid, and an empty list spawns nothing.
            for (int i = candidates.Count - 1; i >= 0; i--)
            {
                //make cloud
                Gas g = new Gas(new Vector3f(0, 0, 0));
                g.SetGridPosition(candidates[i]);
                g.SetPositionZ(0.4f);
                Globals.universescape.GetEntities.Add(g);

                //remove candidate from list
                candidates.RemoveAt(i);

                //only spawn so many at a time
                spawns--;
                if (spawns <= 0)
                    break;
            }

            
        }

        public override void UpdateTurn()
        {
            if (GetMarkedForRemoval)
            {
                return;
            }

            lifetime++;
            if (lifetime >= MAXLIFETIME)
            {
                SetMarkedForRemoval(true);
                return;
            }

            //create more clouds
            SpawnClouds();
        }
        public override bool Draw3D(List<float> vertexArray)
        {
            // Returning false adds no vertices; only the spawned Gas entities are drawn.
            return false;
        }
    }
}
