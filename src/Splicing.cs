/*
 * Maps an ordered pair of block IDs to the block their splice produces; the table is static and
 * built once, when Splicing is first used, with SpliceIngredients as the key and SpliceData
 * wrapping the result.
 */
using System.Collections.Generic;

namespace GrowaloneXNAEdition
{
    /// <summary>
    /// Two block IDs whose seeds splice; compared by value so the pair works as a key.
    /// </summary>
    public struct SpliceIngredients
    {
        /// <summary>
        /// The struct does not override equality, so keys compare field by field in order: (DIRT,
        /// GRASS) and (GRASS, DIRT) are different keys, and only the order listed in spliceData is
        /// found.
        /// </summary>
        public int i1;
        public int i2;

        public SpliceIngredients(int i1, int i2)
        {
            this.i1 = i1;
            this.i2 = i2;
        }
    }

    public struct SpliceData
    {
        public int result;

        public SpliceData(int result)
        {
            this.result = result;
        }
    }

    public class Splicing
    {
        /// <summary>
        /// The initializer adds the entries one by one, so listing a pair twice makes it throw when
        /// the class is first used. For example, looking up new SpliceIngredients(BlockIDs.DIRT,
        /// BlockIDs.GRASS) gives a SpliceData whose result is BlockIDs.WOODEN_PLATFORM.
        /// </summary>
        public static Dictionary<SpliceIngredients, SpliceData> spliceData = new Dictionary<SpliceIngredients, SpliceData>
        {
            { new SpliceIngredients(BlockIDs.DIRT, BlockIDs.GRASS), new SpliceData(BlockIDs.WOODEN_PLATFORM) },
            { new SpliceIngredients(BlockIDs.DIRT, BlockIDs.WOODEN_PLANKS), new SpliceData(BlockIDs.WOODEN_TABLE) },
            { new SpliceIngredients(BlockIDs.GRANITE, BlockIDs.IRON_BLOCK), new SpliceData(124) },
            { new SpliceIngredients(BlockIDs.WOODEN_PLANKS, BlockIDs.IRON_BLOCK), new SpliceData(BlockIDs.DOOR) },
            { new SpliceIngredients(BlockIDs.WOODEN_PLANKS, BlockIDs.ROSE), new SpliceData(BlockIDs.SIGN) },
            { new SpliceIngredients(BlockIDs.BRICKS, BlockIDs.WOODEN_PLANKS), new SpliceData(BlockIDs.CHEST) },
            { new SpliceIngredients(BlockIDs.GRASS, BlockIDs.ROSE), new SpliceData(88) },
            { new SpliceIngredients(BlockIDs.CAVE_WALL, BlockIDs.BRICKS), new SpliceData(BlockIDs.TELEPORTER_DOOR) },
            { new SpliceIngredients(BlockIDs.IRON_BLOCK, BlockIDs.GOLDEN_BLOCK), new SpliceData(142) },
            { new SpliceIngredients(BlockIDs.GOLDEN_BLOCK, BlockIDs.CRYSTAL_BLOCK), new SpliceData(126) },
            { new SpliceIngredients(BlockIDs.ICE, BlockIDs.CRYSTAL_BLOCK), new SpliceData(BlockIDs.WATER) },
        };
    }
}
