using System.Collections.Generic;

namespace QUEST
{
    /// <summary>
    /// A room type's changes to the magic reward draw: rarity lots replacing the system ones,
    /// spells made more likely, and spells never given.
    /// </summary>
    [System.Serializable]
    public class RewardMagicDiff
    {
        public List<RarityLot> RARITY_Lots = new List<RarityLot>();
        public List<MagicLot> MAGIC_Lots = new List<MagicLot>();
        public List<MAGIC.EMAGICID> NOT_REWARDs = new List<MAGIC.EMAGICID>();
    }
}
