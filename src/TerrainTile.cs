/*
 * A map cell entity of tile size that stores passability, liquid, room number and discovery.
 * Setting passability or a water kind also picks the floor, wall or water sprite.
 */
using SFML.Graphics;
using SFML.System;
using System.Collections.Generic;

namespace privalia
{
    public class TerrainTile : Entity
    {
        bool passable;
		int roomID;
		Liquid liquid;
		bool isDiscovered;

		public bool GetPassable { get { return passable; } }
		public int GetRoomID { get { return roomID; } }
		public Liquid GetLiquid { get { return liquid; } }

		public TerrainTile(Vector3f pos):base(pos)
        {
			size = Globals.TILESIZE;
        }

		public bool GetDiscovered { get { return isDiscovered; } }
		public void SetDiscovered(bool value) { isDiscovered = value; }

		public void SetRoomID(int value)
		{
			roomID = value;
		}

        public void SetPassable(bool value)
        {
			if (value)
				SetSprite("floor");
			else
				SetSprite("wall");

			passable = value;
        }

		public void SetWater(Liquid value)
		{
			liquid = value;

			// Any other Liquid value is stored but keeps the current sprite.
			if (value == Liquid.waterShallow)
			{
				SetSprite("watershallow");
			}
			else if(value == Liquid.waterDeep)
			{
				SetSprite("waterdeep");
			}
		}
		
        public override bool Draw3D(List<float> vertexArray)
        {
			// Undiscovered tiles append no vertices and return false, so Dungeon counts no quad
			// for them.
			if (!isDiscovered)
				return false;

			return base.Draw3D(vertexArray);
        }
    }
}
