using System.Collections.Generic;

namespace QUEST
{
    /// <summary>
    /// Contents of a chest: which reward types may come out, how many, and the candidates of each
    /// type.
    /// </summary>
    [System.Serializable]
    public class Reward
    {
        public eRewardType eRewardType;
        public int REWARDNUMMAX;
        public List<RewardProbTable> REWARD_PROB_TABLE = new List<RewardProbTable>();
        public List<RewardData> REWARD_DATA = new List<RewardData>();
        public bool MugenIncrease;
        public bool ReplaceCard;

        /// <summary>
        /// Shallow copy: the two lists and their entries stay shared with the original.
        /// </summary>
        public Reward Clone()
        {
            return (Reward)this.MemberwiseClone();
        }
    }
}
