/*
 * Records one tile coordinate and the Block tied to it.
 */
using Microsoft.Xna.Framework.Graphics;

namespace GrowaloneXNAEdition
{
    public class WorldEditBlockChange
    {
        public int x;
        public int y;
        public Block block;
    }
}
