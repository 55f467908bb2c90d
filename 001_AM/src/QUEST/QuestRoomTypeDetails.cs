using System.Collections.Generic;

namespace QUEST
{
    /// <summary>
    /// What a room of one type holds on a floor: enemies, event cuts and drops.
    /// </summary>
    [System.Serializable]
    public class QuestRoomTypeDetails
    {
        public EV.EROOMTYPE eROOMTYPE;

        /// <summary>
        /// Weight of this room type in the floor's room lottery.
        /// </summary>
        public int ROOMSPROB;
        public List<EnemyGroupData> ENEMYGROUPDATAs = new List<EnemyGroupData>();
        public List<EventCut> EventCuts = new List<EventCut>();
        public Reward DROPREWARD = new Reward();
        public RewardMagicDiff rewardMagicDiff = new RewardMagicDiff();
    }
}
