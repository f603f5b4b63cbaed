/*
 * Lists the kinds of world edit and pairs an edit's kind with the tile changes it made.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace GrowaloneXNAEdition
{
    public enum WorldEditType
    {
        Add,
        Remove,
        Fill,
        ClearFill
    }

    public class WorldEdit
    {
        public List<WorldEditBlockChange> blocksChanged;
        public WorldEditType type;
    }
}
