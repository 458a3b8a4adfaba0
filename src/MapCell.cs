using SFML.Window;
using SFML.Graphics;
using SFML.System;
using SFML.Audio;

namespace privalia
{
    /// <summary>
    /// Holds data for an indidivual map cell.
    /// </summary>
    public class MapCell
    {
        public int X;
        public int Y;

        /// <summary>
        /// The associated room, negative one indicates no room. Used for draw culling.
        /// </summary>
        public int roomID = -1;

        public CellType cellType;
        public Liquid liquid;

        /// <summary>
        /// True when the cell has been seen by the player, at least once.
        /// </summary>
        public bool isDiscovered = false;

        public bool IsBlocked
        {
            get
            {
                return cellType == CellType.exterior || cellType == CellType.wall;
            }
        }

        public MapCell()
        {
        }
    }
}
