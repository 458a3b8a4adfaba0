/*
 * Moves an actor across the tile grid one waypoint at a time. MoveToTile gets a crumb chain from
 * PathFinder, copies it into pathPoints as tile coordinates and sets the first pixel target. Each
 * Update then raises currentTransition toward 1 and places the actor between the start and target
 * pixels through Helpers.Lerp. When a leg completes, the next waypoint becomes the target, the
 * last one is swapped for finalPosition, and the actor goes idle once the index passes the end of
 * the list.
 */
using System;
using System.Collections.Generic;
using SFML.System;

namespace privalia
{
    public class Actor : Entity
    {
        /// <summary>
        /// The field below starts as idle, the first member, so a new actor stands still until
        /// MoveToTile succeeds.
        /// </summary>
        protected enum LocomotionState { idle, moving }
        protected float moveSpeed = 1;
        protected LocomotionState locomotionState;

        public float actorJobtimeMultiplier;

        private float distanceToNextPath;
        /// <summary>
        /// Progress along the current leg, clamped to 0..1 and reset to 0 at the start of every
        /// leg.
        /// </summary>
        private float currentTransition;
        private float[] currentInitialPosition;
        private float[] currentTargetPosition;

        private int pathIndex;
        /// <summary>
        /// Waypoints in tile coordinates, while finalPosition below is in pixels (tile times
        /// TILESIZE).
        /// </summary>
        private List<Vector2i> pathPoints;
        private Vector2i finalPosition;

        public bool canRevealTiles;
        public List<Entity> queuedIcon;

        public Actor(Vector3f pos) : base (pos)
        {
            SetSprite("actor");
            pathPoints = new List<Vector2i>();
            currentInitialPosition = new float[2];
            currentTargetPosition = new float[2];
            queuedIcon = new List<Entity>();
            actorJobtimeMultiplier = 1;
        }

        /// <summary>
        /// Places the actor on the tile's top-left pixel, the same point the pathing targets use,
        /// whereas Entity.SetGridPosition adds half a tile.
        /// </summary>
        public void SetPosition(Vector2i tilePosition)
        {
            position.X = tilePosition.X * Globals.TILESIZE;
            position.Y = tilePosition.Y * Globals.TILESIZE;
        }

        public override void Update(int elapsedTime)
        {   
            // Pathing runs before the base update, so Entity.Update sees this frame's position.
            UpdatePathing(elapsedTime);
            base.Update(elapsedTime);
        }

        #region pathing 

        void UpdatePathing(int gameTime)
        {
            if (locomotionState == LocomotionState.idle)
                return;

            // Leg duration grows with distance and shrinks with moveSpeed. A distance of 32 at
            // moveSpeed 1 gives 320, and at moveSpeed 2 it gives 160. The floor of 1 covers
            // zero-length legs.
            float fastTime = distanceToNextPath * 10;
            fastTime /= moveSpeed;
            fastTime = Math.Max(fastTime, 1);

            currentTransition += Helpers.GetDelta(gameTime, fastTime);
            currentTransition = Helpers.Clamp(currentTransition, 0, 1);

            position.X = Helpers.Lerp(currentInitialPosition[0], currentTargetPosition[0], currentTransition);
            position.Y = Helpers.Lerp(currentInitialPosition[1], currentTargetPosition[1], currentTransition);

            // With three waypoints the targets go p0, then p1, then finalPosition at index 2. At
            // index 3 the target is left as it was, which gives a zero-length leg, and the
            // completion after that calls ReachedEndOfPath.
            if (currentTransition >= 1)
            {
                if (pathIndex >= pathPoints.Count)
                {
                    ReachedEndOfPath();
                    return;
                }

                pathIndex++;
                currentTransition = 0;
                currentInitialPosition = new float[] { position.X, position.Y };

                if (pathIndex < pathPoints.Count)
                {
                    if (pathIndex >= pathPoints.Count - 1)
                    {
                        currentTargetPosition[0] = finalPosition.X;
                        currentTargetPosition[1] = finalPosition.Y;
                    }
                    else
                    {
                        currentTargetPosition = GetPositionOffset(pathPoints[pathIndex].X, pathPoints[pathIndex].Y);
                    }
                }

                distanceToNextPath = Helpers.GetDistanceFast((int)currentInitialPosition[0], (int)currentInitialPosition[1],
                    (int)currentTargetPosition[0], (int)currentTargetPosition[1], 512);
            }
        }

        public bool MoveToTile(int destTileX, int destTileY)
        {
            // Destinations outside the PathFinder grid fail before any state changes.
            if (destTileX < 0 || destTileY < 0 || destTileX > PathFinder.tiles.GetLength(0) - 1 || destTileY > PathFinder.tiles.GetLength(1) - 1)
                return false;

            // The nearest passable tile is searched from the actor's own pixel position, not from
            // the destination. The actor is snapped there, and that tile becomes the destination.
            if (!PathFinder.tiles[destTileX, destTileY].GetPassable)
            {
                Vector2i closestPassableTile;
                bool hasClosestTile = PathFinder.GetClosestUnblockedTileToPosition((int)position.X, (int)position.Y, out closestPassableTile);
                if (!hasClosestTile)
                    return false;
                position.X = closestPassableTile.X * Globals.TILESIZE;
                position.Y = closestPassableTile.Y * Globals.TILESIZE;
                destTileX = closestPassableTile.X;
                destTileY = closestPassableTile.Y;
            }

            bool curTilePassable = PathFinder.tiles[GetGridPosition.X, GetGridPosition.Y].GetPassable;

            pathPoints.Clear();
            finalPosition = new Vector2i(destTileX * Globals.TILESIZE, destTileY * Globals.TILESIZE);
            pathIndex = 0;

            // When the actor is already on the destination tile, the path has one point: one leg
            // to finalPosition, then one zero-length leg before going idle.
            if (GetGridPosition.X == destTileX && GetGridPosition.Y == destTileY)
            {
                pathPoints.Add(new Vector2i(destTileX, destTileY));
            }
            else
            {

                BreadCrumb crumb = PathFinder.FindPath(GetGridPosition.X, GetGridPosition.Y, destTileX, destTileY, false);

                // On failure pathPoints has already been cleared and finalPosition replaced, but
                // locomotionState keeps its old value. If the current tile is impassable, the
                // actor is moved to the closest passable one.
                if (crumb == null)
                {
                    string message = string.Format("Can't find path from {0},{1} ({2},{3}) to {4},{5} ({6},{7})", 
                        GetGridPosition.X, GetGridPosition.Y, position.X, position.Y, 
                        destTileX, destTileY, 
                        finalPosition.X, finalPosition.Y);
                    Console.WriteLine(message);
                    Console.WriteLine("passable? {0}", PathFinder.tiles[GetGridPosition.X, GetGridPosition.Y].GetPassable);
                    Vector2i closestPassableTile;
                    if (!PathFinder.tiles[GetGridPosition.X, GetGridPosition.Y].GetPassable && PathFinder.GetClosestUnblockedTileToPosition((int)position.X, (int)position.Y, out closestPassableTile))
                    {
                        SetPosition(closestPassableTile); 
                    }
                    return false;
                }

                // The returned crumb itself is not stored; only the crumbs reached through next
                // become waypoints.
                while (crumb.next != null)
                {
                    pathPoints.Add(new Vector2i(crumb.next.posX, crumb.next.posY));
                    crumb = crumb.next;
                }
            }

            currentInitialPosition = new float[] { position.X, position.Y };
            // With more than one waypoint the first leg heads to pathPoints[0]. A single waypoint
            // is the destination, so finalPosition is used directly.
            if (pathPoints.Count > 1)
            {
                currentTargetPosition = GetPositionOffset(pathPoints[0].X, pathPoints[0].Y);
            }
            else
            {
                currentTargetPosition = new float[] { finalPosition.X, finalPosition.Y };
            }
            locomotionState = LocomotionState.moving;

            currentTransition = 0;
            distanceToNextPath = Helpers.GetDistanceFast((int)currentInitialPosition[0], (int)currentInitialPosition[1],
                (int)currentTargetPosition[0], (int)currentTargetPosition[1], 512);

            return true;
        }


        void ReachedEndOfPath()
        {
            locomotionState = LocomotionState.idle;
        }


        /// <summary>
        /// Returns three floats, and the pathing code reads only the first two, the tile's pixel X
        /// and Y.
        /// </summary>
        float[] GetPositionOffset(int tileX, int tileY)
        {
            float[] _position = new float[3];
            _position[0] = tileX * Globals.TILESIZE;
            _position[1] = tileY * Globals.TILESIZE;
            return _position;
        }

        #endregion pathing
    }
}
