/*
 * Gas clouds are short-lived entities that hurt whatever shares their grid tile once per turn and
 * are drawn as a wobbling textured quad. UpdateTurn ages the cloud and applies damage through the
 * shared entity list in Globals.universescape. Draw3D appends one quad to a caller-supplied vertex
 * list unless the cloud's tile is still undiscovered. Each cloud picks its own random wobble
 * amplitudes and speeds, so neighbouring clouds drift out of step.
 */
using System;
using System.Collections.Generic;

using SFML.Window;
using SFML.Graphics;
using SFML.System;

namespace privalia
{
    public class Gas : Entity
    {
        /// <summary>
        /// The counter is raised before the check, so a cloud damages on its first 19 turns and is
        /// flagged for removal on the 20th without dealing damage.
        /// </summary>
        const int MAXLIFETIME = 20;
        int lifeTime;
        Vector2f wobbleValues;
        Vector2f wobblespeed;

        public Gas (Vector3f pos) : base(pos)
        {
            SetSprite("gas");

            // Amplitudes between -3 and 3 shift both the quad's size and its centre by the same
            // amount each frame.
            wobbleValues.X = Helpers.RandFloat(-3, 3);
            wobbleValues.Y = Helpers.RandFloat(-3, 3);

            wobblespeed.X = Helpers.RandFloat(1, 3);
            wobblespeed.Y = Helpers.RandFloat(1, 3);
        }

        public override void UpdateTurn()
        {
            lifeTime++;
            if (lifeTime >= MAXLIFETIME)
            {
                SetMarkedForRemoval(true);
                return;
            }

            //damage any entities in the same position as the gas cloud
            for (int i = 0; i < Globals.universescape.GetEntities.Count; i++)
            {                
                // Every entity in the list is compared, so several occupants of one tile each lose
                // health.
                if (Globals.universescape.GetEntities[i].GetGridPosition == GetGridPosition)
                {
                    Globals.universescape.GetEntities[i].SetHealthDelta(-1);
                }
            }
        }
        public override bool Draw3D(List<float> vertexArray)
        {
            if (!Globals.universescape.GetDungeon.GetTiles[GetGridPosition.X, GetGridPosition.Y].GetDiscovered)
            {
                return false;
            }

            // Example: with size 32, wobbleValues.X of 2 and a sine of 1, the width is 34 and the
            // centre moves 2 units right.
            float w2 = size;
            float h2 = size;

            w2 += (float)Math.Sin(Globals.worldTimer * wobblespeed.X) * wobbleValues.X;
            h2 += (float)Math.Sin(Globals.worldTimer * wobblespeed.Y) * wobbleValues.Y;

            float x2 = GetGridPosition.X * size;
            float y2 = GetGridPosition.Y * size;

            x2 += (float)Math.Sin(Globals.worldTimer * wobblespeed.X) * wobbleValues.X;
            y2 += (float)Math.Sin(Globals.worldTimer * wobblespeed.Y) * wobbleValues.Y;

            float p1x = x2 - w2 / 2.0f;
            float p1y = y2 - h2 / 2.0f;
            float p1z = position.Z;
            float p2x = x2 - w2 / 2.0f;
            float p2y = y2 + h2 / 2.0f;
            float p2z = position.Z;
            float p3x = x2 + w2 / 2.0f;
            float p3y = y2 + h2 / 2.0f;
            float p3z = position.Z;
            float p4x = x2 + w2 / 2.0f;
            float p4y = y2 - h2 / 2.0f;
            float p4z = position.Z;

            float[] tex = DrawManager.GetTexCoord(Cardinal.north, sprite, 0);
            // Five floats per corner, position then the matching texture pair, so each visible
            // cloud adds 20 floats.
            float[] coords =
            {
                p1x,p1y,p1z, tex[0],tex[1],
                p2x,p2y,p2z, tex[2],tex[3],
                p3x,p3y,p3z, tex[4],tex[5],
                p4x,p4y,p4z, tex[6],tex[7],
            };
            vertexArray.AddRange(coords);

            return true;
        }
    }
}
