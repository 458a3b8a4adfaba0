/*
 * On a forced turn, plays the burst sound and adds a new GasManager at this entity's position to
 * the shared entity list.
 */
namespace privalia
{
    public class CGasBurst : Component
    {
        public override void UpdateTurn(Entity ent, bool force)
        {
            if (!force) return;

            AudioManager.PlaySound("burst");
            GasManager gm = new GasManager(ent.GetPosition);
            Globals.universescape.GetEntities.Add(gm);
        }
    }
}
