/*
 * Each turn, unless the entity is already marked for removal, checks whether it sits at one of the
 * Helpers.surroundingNineway offsets from the player (entity 0). If it does, the entity applies a
 * -999 health delta to itself.
 */
using Newtonsoft.Json;
using SFML.System;

namespace privalia
{
    public class CPawnAttack: Component
    {
        public string effect { get; set; }

        public override void UpdateTurn(Entity ent, bool force)
        {
            if (ent.GetMarkedForRemoval) return;

            Vector2i end = Globals.universescape.GetEntities[0].GetGridPosition;             // Player is [0]
            if (IsNextTo(end, ent.GetGridPosition))
                ent.SetHealthDelta(-999);
        }

        /// <summary>
        /// Returns true when myPosition equals target plus any offset in the shared
        /// surroundingNineway array, and false otherwise.
        /// </summary>
        private bool IsNextTo(Vector2i target, Vector2i myPosition)
        {
            Vector2i[] space = Helpers.surroundingNineway;
            for (int i = 0; i < space.Length; i++)
            {
                if (target.X + space[i].X == myPosition.X && target.Y + space[i].Y == myPosition.Y)
                    return true;
            }
            return false;
        }
    }
}
