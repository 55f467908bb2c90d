/*
 * Serializable reward screen settings: a close wait (1.0 by default), a sorting preset, rarity
 * lots and SystemLotProb entries that pair a lot type with a float probability.
 */
using System.Collections.Generic;

namespace SYS
{
    [System.Serializable]
    public class ScreenRewardVariable
    {
        public float WaitCloseScreen = 1.0f;
        public CustomOrderInLayerPrm customOrderInLayerPrm;

        public List<QUEST.RarityLot> rarityLots;
        public List<SystemLotProb> systemLotProbs;

    }

    [System.Serializable]
    public class SystemLotProb
    {
        public QUEST.ELOT eLOT;
        public float PROB;
    }


}
