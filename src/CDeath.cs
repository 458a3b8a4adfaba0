/*
 * On a forced turn, marks the entity for removal and then fires the component named by effect.
 */
using Newtonsoft.Json;
using SFML.System;

namespace privalia
{
    public class CDeath : Component
    {
        public string effect { get; set; }

        public override void UpdateTurn(Entity ent, bool force)
        {
            if (!force) return;

            ent.SetMarkedForRemoval(true);

            ent.FireComponent(effect);
      
        }
    }
}
