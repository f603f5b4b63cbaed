/*
 * Picks connected-texture variants for a tile by looking at its four direct neighbours.
 * ConnectTile reads a layered Block map through BoundedMap and returns a variant index from 0 to
 * 15. ConnectLocked does the same for a byte grid and returns one of 16 LockedTile textures.
 * MapTile is a separate fixed permutation of 0-15. Both neighbour checks treat cells outside the
 * map as ID 0.
 */
using Microsoft.Xna.Framework.Graphics;
namespace GrowaloneXNAEdition
{
    public class BlockConnection
    {
        /// <summary>
        /// Fixed lookup that rearranges 0-15 into another ordering of 0-15, giving each input a
        /// distinct output; any value outside that range returns 15.
        /// </summary>
        public static int MapTile(int mappedTile) //index 0-15
        {
            switch (mappedTile)
            {
                case 0: return 5;
                case 1: return 1;
                case 2: return 9;
                case 3: return 4;
                case 4: return 6;
                case 5: return 0;
                case 6: return 2;
                case 7: return 8;
                case 8: return 10;
                case 9: return 7;
                case 10: return 3;
                case 11: return 11;
                case 12: return 15;
                case 13: return 13;
                case 14: return 12;
                case 15: return 14;
                default: return 15;
            }
        }
        /// <summary>
        /// Wraps a map array so that neighbour lookups at the edge need no bounds checks of their
        /// own; the limits of 100 by 60 by 5 are fixed here rather than read from the array.
        /// </summary>
        public class BoundedMap
        {
            private Block[,,] map;
            public BoundedMap(Block[,,] _map)
            {
                map = _map;
            }
            public Block this[int x, int y, int layer]
            {
                get
                {
                    // Out-of-range reads return a new Block with ID 0, so edge tiles behave as if
                    // bordered by empty cells; out-of-range writes are dropped.
                    if (x >= 0 && x < 100 && y >= 0 && y < 60 && layer >= 0 && layer < 5)
                        return map[x, y, layer];
                    else
                        return new Block(0);
                }
                set
                {
                    if (x >= 0 && x < 100 && y >= 0 && y < 60 && layer >= 0 && layer < 5)
                        map[x, y, layer] = value;
                }
            }
        }
        /// <summary>
        /// Compares the IDs of the up (y-1), left, right and down (y+1) neighbours on one layer
        /// with ID. The sixteen branches cover every combination, so the final else is reached only
        /// when no neighbour matches, and it returns 12. For example, a tile matching only above
        /// and to the right returns 7, and one matching only left and right returns 13. When ID is
        /// 0, off-map neighbours count as matches because BoundedMap reports them as ID 0.
        /// </summary>
        public static int ConnectTile(Block[,,] Map, int BlockX, int BlockY, int ID, Growalone ga, int layer = 0)
        {
            // The wrapper only holds a reference to Map, so building it on each call copies no
            // tiles.
            BoundedMap map = new BoundedMap(Map);

            int curLayer = layer;

            // All four neighbours match, giving variant 0. The next four branches each handle
            // exactly one missing side: left gives 3, right gives 4, down gives 2 and up gives 1.
            if (map[BlockX, BlockY - 1, curLayer].ID == ID && map[BlockX - 1, BlockY, curLayer].ID == ID && map[BlockX + 1, BlockY, curLayer].ID == ID && map[BlockX, BlockY + 1, curLayer].ID == ID)
                return 0;
            else if (map[BlockX, BlockY - 1, curLayer].ID == ID && map[BlockX - 1, BlockY, curLayer].ID != ID && map[BlockX + 1, BlockY, curLayer].ID == ID && map[BlockX, BlockY + 1, curLayer].ID == ID)
                return 3;
            else if (map[BlockX, BlockY - 1, curLayer].ID == ID && map[BlockX - 1, BlockY, curLayer].ID == ID && map[BlockX + 1, BlockY, curLayer].ID != ID && map[BlockX, BlockY + 1, curLayer].ID == ID)
                return 4;
            else if (map[BlockX, BlockY - 1, curLayer].ID == ID && map[BlockX - 1, BlockY, curLayer].ID == ID && map[BlockX + 1, BlockY, curLayer].ID == ID && map[BlockX, BlockY + 1, curLayer].ID != ID)
                return 2;
            else if (map[BlockX, BlockY - 1, curLayer].ID != ID && map[BlockX - 1, BlockY, curLayer].ID == ID && map[BlockX + 1, BlockY, curLayer].ID == ID && map[BlockX, BlockY + 1, curLayer].ID == ID)
                return 1;
            else if (map[BlockX, BlockY - 1, curLayer].ID != ID && map[BlockX - 1, BlockY, curLayer].ID != ID && map[BlockX + 1, BlockY, curLayer].ID == ID && map[BlockX, BlockY + 1, curLayer].ID != ID)
                return 14;
            else if (map[BlockX, BlockY - 1, curLayer].ID != ID && map[BlockX - 1, BlockY, curLayer].ID == ID && map[BlockX + 1, BlockY, curLayer].ID != ID && map[BlockX, BlockY + 1, curLayer].ID != ID)
                return 15;
            else if (map[BlockX, BlockY - 1, curLayer].ID != ID && map[BlockX - 1, BlockY, curLayer].ID == ID && map[BlockX + 1, BlockY, curLayer].ID == ID && map[BlockX, BlockY + 1, curLayer].ID != ID)
                return 13;
            else if (map[BlockX, BlockY - 1, curLayer].ID == ID && map[BlockX - 1, BlockY, curLayer].ID != ID && map[BlockX + 1, BlockY, curLayer].ID != ID && map[BlockX, BlockY + 1, curLayer].ID == ID)
                return 9;
            else if (map[BlockX, BlockY - 1, curLayer].ID != ID && map[BlockX - 1, BlockY, curLayer].ID != ID && map[BlockX + 1, BlockY, curLayer].ID == ID && map[BlockX, BlockY + 1, curLayer].ID == ID)
                return 5;
            else if (map[BlockX, BlockY - 1, curLayer].ID != ID && map[BlockX - 1, BlockY, curLayer].ID == ID && map[BlockX + 1, BlockY, curLayer].ID != ID && map[BlockX, BlockY + 1, curLayer].ID == ID)
                return 6;
            else if (map[BlockX, BlockY - 1, curLayer].ID == ID && map[BlockX - 1, BlockY, curLayer].ID != ID && map[BlockX + 1, BlockY, curLayer].ID == ID && map[BlockX, BlockY + 1, curLayer].ID != ID)
                return 7;
            else if (map[BlockX, BlockY - 1, curLayer].ID == ID && map[BlockX - 1, BlockY, curLayer].ID == ID && map[BlockX + 1, BlockY, curLayer].ID != ID && map[BlockX, BlockY + 1, curLayer].ID != ID)
                return 8;
            else if (map[BlockX, BlockY - 1, curLayer].ID == ID && map[BlockX - 1, BlockY, curLayer].ID != ID && map[BlockX + 1, BlockY, curLayer].ID != ID && map[BlockX, BlockY + 1, curLayer].ID != ID)
                return 11;
            else if (map[BlockX, BlockY - 1, curLayer].ID != ID && map[BlockX - 1, BlockY, curLayer].ID != ID && map[BlockX + 1, BlockY, curLayer].ID != ID && map[BlockX, BlockY + 1, curLayer].ID == ID)
                return 10;
            else
                return 12;
        }

        /// <summary>
        /// Runs the same neighbour test as ConnectTile, but over a byte grid, and returns a texture
        /// from ga.LockedTile, which must hold at least 16 entries. The index differs from
        /// ConnectTile's for the same pattern: all four sides give 1, no match gives 0, only right
        /// gives 6 and only up gives 14. Because cells are bytes, an ID above 255 never matches,
        /// and an ID of 0 matches off-grid cells.
        /// </summary>
        public static Texture2D ConnectLocked(byte[,] Map, int ID, Growalone ga, int BlockX, int BlockY)
        {
            Texture2D tex;
            // Outside the map counts as not locked, so tiles on the edge connect too.
            int At(int x, int y) => x >= 0 && y >= 0 && x < Map.GetLength(0) && y < Map.GetLength(1) ? Map[x, y] : 0;

            if (At(BlockX, BlockY - 1) == ID && At(BlockX - 1, BlockY) == ID && At(BlockX + 1, BlockY) == ID && At(BlockX, BlockY + 1) == ID)
                tex = ga.LockedTile[1];
            else if (At(BlockX, BlockY - 1) == ID && At(BlockX - 1, BlockY) != ID && At(BlockX + 1, BlockY) == ID && At(BlockX, BlockY + 1) == ID)
                tex = ga.LockedTile[2];
            else if (At(BlockX, BlockY - 1) == ID && At(BlockX - 1, BlockY) == ID && At(BlockX + 1, BlockY) != ID && At(BlockX, BlockY + 1) == ID)
                tex = ga.LockedTile[3];
            else if (At(BlockX, BlockY - 1) == ID && At(BlockX - 1, BlockY) == ID && At(BlockX + 1, BlockY) == ID && At(BlockX, BlockY + 1) != ID)
                tex = ga.LockedTile[4];
            else if (At(BlockX, BlockY - 1) != ID && At(BlockX - 1, BlockY) == ID && At(BlockX + 1, BlockY) == ID && At(BlockX, BlockY + 1) == ID)
                tex = ga.LockedTile[5];
            else if (At(BlockX, BlockY - 1) != ID && At(BlockX - 1, BlockY) != ID && At(BlockX + 1, BlockY) == ID && At(BlockX, BlockY + 1) != ID)
                tex = ga.LockedTile[6];
            else if (At(BlockX, BlockY - 1) != ID && At(BlockX - 1, BlockY) == ID && At(BlockX + 1, BlockY) != ID && At(BlockX, BlockY + 1) != ID)
                tex = ga.LockedTile[7];
            else if (At(BlockX, BlockY - 1) != ID && At(BlockX - 1, BlockY) == ID && At(BlockX + 1, BlockY) == ID && At(BlockX, BlockY + 1) != ID)
                tex = ga.LockedTile[8];
            else if (At(BlockX, BlockY - 1) == ID && At(BlockX - 1, BlockY) != ID && At(BlockX + 1, BlockY) != ID && At(BlockX, BlockY + 1) == ID)
                tex = ga.LockedTile[9];
            else if (At(BlockX, BlockY - 1) != ID && At(BlockX - 1, BlockY) != ID && At(BlockX + 1, BlockY) == ID && At(BlockX, BlockY + 1) == ID)
                tex = ga.LockedTile[10];
            else if (At(BlockX, BlockY - 1) != ID && At(BlockX - 1, BlockY) == ID && At(BlockX + 1, BlockY) != ID && At(BlockX, BlockY + 1) == ID)
                tex = ga.LockedTile[11];
            else if (At(BlockX, BlockY - 1) == ID && At(BlockX - 1, BlockY) != ID && At(BlockX + 1, BlockY) == ID && At(BlockX, BlockY + 1) != ID)
                tex = ga.LockedTile[12];
            else if (At(BlockX, BlockY - 1) == ID && At(BlockX - 1, BlockY) == ID && At(BlockX + 1, BlockY) != ID && At(BlockX, BlockY + 1) != ID)
                tex = ga.LockedTile[13];
            else if (At(BlockX, BlockY - 1) == ID && At(BlockX - 1, BlockY) != ID && At(BlockX + 1, BlockY) != ID && At(BlockX, BlockY + 1) != ID)
                tex = ga.LockedTile[14];
            else if (At(BlockX, BlockY - 1) != ID && At(BlockX - 1, BlockY) != ID && At(BlockX + 1, BlockY) != ID && At(BlockX, BlockY + 1) == ID)
                tex = ga.LockedTile[15];
            else
                tex = ga.LockedTile[0];
            return tex;
        }
    }
}
