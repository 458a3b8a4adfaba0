/*
 * Holds the shared state of a placed object: pixel position, health, sprite and a list of
 * components that carry its behaviour. Components are matched by classname, ignoring case.
 * UpdateTurn calls each one with false once per turn, while FireComponent calls only the named
 * ones with true, as OnDeath does with "death". Draw3D appends a textured quad to a shared vertex
 * list.
 */
using System;
using System.Collections.Generic;
using SFML.System;

namespace privalia
{
    public class Entity : ICloneable
    {
        protected int health = 1;
        public Vector2f screenCoords;
        /// <summary>
        /// Cleared on the first death, so OnDeath fires the "death" components only once however
        /// often health drops to zero or below.
        /// </summary>
        private bool active;
        protected Vector3f position;
        protected float size;
        private List<Component> components;
        protected SpriteData sprite;
        private bool markedForRemoval;
        private bool inInventory;
        string name;

        public string GetName
        {
            get { return name; }
        }
        public void SetName(string value)
        {
            name = value;
        }

        public int GetHealth
        {
            get { return health; }
        }

        /// <summary>
        /// Every call that leaves health at or below zero calls OnDeath, including a call with a
        /// delta of 0.
        /// </summary>
        public virtual void SetHealthDelta(int delta)
        {
            health += delta;
            if (health <= 0) { OnDeath(); }
        }

        public virtual void OnDeath()
        {
            if (!active) { return; }
            active = false;
            FireComponent("death");
        }


        public List<Component> GetComponents
        {
            get { return components; }
        }
        public void SetComponents(List<Component> value)
        {
            components = value;
        }

        public bool GetMarkedForRemoval
        {
            get { return markedForRemoval; }
        }
        public void SetMarkedForRemoval(bool value)
        {
            markedForRemoval = value;
        }
        public Vector3f GetPosition
        {
            get { return position; }
        }

        public bool GetInInventory
        {
            get { return inInventory; }
        }
        public void SetInInventory(bool value)
        {
            inInventory = value;
        }


        /// <summary>
        /// Truncates the pixel position by tile size: with a tile size of 32, pixel (95, 64) is
        /// tile (2, 2).
        /// </summary>
        public Vector2i GetGridPosition
        {
            get
            {
                Vector2i gridPosition = new Vector2i((int)(position.X / Globals.TILESIZE), (int)(position.Y / Globals.TILESIZE));
                return gridPosition;
            }
        }
        /// <summary>
        /// Puts the entity on the tile's centre: with a tile size of 32, tile (3, 2) becomes pixel
        /// (112, 80).
        /// </summary>
        public void SetGridPosition(Vector2i value)
        {
            position.X = (int)((value.X + 0.5f) * Globals.TILESIZE);
            position.Y = (int)((value.Y + 0.5f) * Globals.TILESIZE);
        }

        public void SetPositionZ(float value)
        {
            position.Z = value;
        }

        public Entity(Vector3f pos)
        {
            active = true;
            position = pos;
            size = Globals.TILESIZE;
            components = new List<Component>();
        }

        public bool GetHasComponent(string componentname)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (String.Compare(components[i].classname, componentname, true) == 0)
                    return true;
            }
            return false;
        }

        #region base

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the components list and sprite reference
        /// with the original. Value fields such as health and the Vector3f position are copied.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public void SetSprite(string spritename)
        {
            sprite = DrawManager.GetSpriteData(spritename);
        }

        public virtual void Update(int elapsedTime)
        {

        }

        public virtual void UpdateTurn()
        {
            // Entities marked for removal skip their per-turn component updates.
            if (markedForRemoval) { return; }
            for (int i = 0; i < components.Count; i++)
            {
                components[i].UpdateTurn(this, false);
            }
        }
        /// <summary>
        /// Every component whose classname matches, ignoring case, runs with true; with no match
        /// nothing happens.
        /// </summary>
        public void FireComponent(string componentName)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (String.Compare(components[i].classname, componentName, true) == 0)
                {
                    components[i].UpdateTurn(this, true);
                }
            }
        }

        public virtual void Draw2D()
        {

        }
        /// <summary>
        /// Returns false and adds nothing while the entity's tile is undiscovered in the current
        /// dungeon.
        /// </summary>
        public virtual bool Draw3D(List<Single> vertexArray)
        {
            if (!Globals.universescape.GetDungeon.GetTiles[GetGridPosition.X, GetGridPosition.Y].GetDiscovered)
                return false;

            float width = size;
            float height = size;

            // The quad is centred on grid position times size, so it snaps to tiles rather than
            // following the exact pixel position. Each corner lies half a size away on each axis.
            float middleX = GetGridPosition.X * size;
            float middleY = GetGridPosition.Y * size;

            float topleftX = middleX - width / 2;
            float topleftY = middleY - height / 2;
            float topleftZ = position.Z;

            float botleftX = middleX - width / 2;
            float botleftY = middleY + height / 2;
            float botleftZ = position.Z;

            float botrightX = middleX + width / 2;
            float botrightY = middleY + height / 2;
            float botrightZ = position.Z;

            float toprightX = middleX + width / 2;
            float toprightY = middleY - height / 2;
            float toprightZ = position.Z;
            float[] UV = DrawManager.GetTexCoord(Cardinal.north, sprite, 0);

            // Four vertices of five floats each (x, y, z, u, v), 20 in all, in the order top-left,
            // bottom-left, bottom-right, top-right. UV supplies one pair per corner in that same
            // order.
            float[] va = new float[]
            {
                    topleftX,     topleftY,  topleftZ, UV[0], UV[1],
                    botleftX,     botleftY,  botleftZ, UV[2], UV[3],
                    botrightX,    botrightY, botrightZ, UV[4], UV[5],
                    toprightX,    toprightY, toprightZ, UV[6], UV[7],
            };

            vertexArray.AddRange(va);

            return true;
        }
        #endregion
    }
}
