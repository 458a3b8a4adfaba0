/*
 * Builds item templates once, at construction, by parsing every JSON file under base\data\items
 * into an Entity. It hands them out as arrays. GetItemTemplates returns the stored template
 * objects themselves. GetItemPoolTemplates returns Clone results of only those templates that lack
 * an "itempool" component.
 */
using System.Collections.Generic;
using System.Linq;

namespace privalia
{
    public class EntityFactory
    {
        private List<Entity> templates_items;
        public Entity[] GetItemTemplates { get { return templates_items.ToArray(); } }
        public Entity[] GetItemPoolTemplates
        {
            get
            {
                List<Entity> list = new List<Entity>();
                for (int i = 0; i < templates_items.Count; i++)
                {
                    // Templates that carry the "itempool" component are skipped. Each kept one is
                    // cloned rather than returned as the stored instance.
                    if (!templates_items[i].GetHasComponent("itempool"))
                    {
                        Entity ent = (Entity)templates_items[i].Clone();
                        list.Add(ent);
                    }
                }
                return list.ToArray();
            }
        }

        public EntityFactory()
        {
            templates_items = new List<Entity>();
            ParseItems();
        }
        private void ParseItems()
        {
            // One template per file, in the order the file list returns them.
            string[] dataFiles = Helpers.GetFiles("base\\data\\items", "json");

            for (int i = 0; i < dataFiles.Length; i++)
            {
                jsonreader reader = new jsonreader(dataFiles[i]);
                this.templates_items.Add(reader.ParseEntity());
            }
        }
    }
}
