/*
 * Holds gameplay counters as public integer fields that start at zero and that other code raises,
 * such as the trash action; it is marked Serializable so the whole object can be serialized.
 */
using System;

namespace GrowaloneXNAEdition
{
    [Serializable]
    public class Statistics
    {
        public int BlocksBroken = 0;
        public int BlocksPlaced = 0;
        public int TreesPlanted = 0;
        public int ItemsBoughtInShop = 0;
        public int HowManyGemsHasThePlayerSpent = 0;
        public int MaxCoinsPlayerHeldAtOnce = 0;
        public int HowManyItemsTrashed = 0;
        public int HowManyTimesThePlayerHasReadInfos = 0;
        public int HowManyDynamitesThePlayerBlewUp = 0;
    }
}
