using System.Collections.Generic;
using MAPDATA;

namespace QUEST
{
    /// <summary>
    /// One floor of a quest: how its dungeon is built, its rooms, events and limits.
    /// </summary>
    [System.Serializable]
    public class QuestDetails
    {
        public int FloorNumber;
        public AUDIO.EBGM BGM;
        public bool BornFierFlg;
        public int MAXSTEPS;
        public int MaxLacrima;

        public DUN.EDUNGEONID eDUNGEONID;
        public EDungeonCreateType EDUNGEON_CREATE_TYPE;
        public List<MAPID> mAPIDs = new List<MAPID>();

        public List<QuestRoomTypeDetails> eROOMTYPEs = new List<QuestRoomTypeDetails>();
        public List<EnemyGroupData> FLOORMASTARs = new List<EnemyGroupData>();
        public List<QuestNextEvent> NEXTEVENTs = new List<QuestNextEvent>();

        public MugenQuestDetail mUGEN_QUEST_DETAIL = new MugenQuestDetail();

        /// <summary>
        /// The dungeon set for this floor; NONE when the floor leaves it to chance.
        /// </summary>
        public DUN.EDUNGEONID GetEDUNGEONID()
        {
            return eDUNGEONID;
        }
    }

    /// <summary>
    /// Events of a floor, played one after the other.
    /// </summary>
    [System.Serializable]
    public class QuestNextEvent
    {
        public CUT.ECUTID EVENTCUTID;
        public CUT.ECUTID EVENTCUTID_FIRST;
        public CUT.ECUTID EVENTCUTID_FIRST_SUB;
        public List<QuestNextEventChara> EVENTCUTID_CHARA_FIRSTs = new List<QuestNextEventChara>();
        public bool NEXTFLG;
        public int NEXTFLOOR;
        public int ADD_LANTANN_NUM;
    }

    /// <summary>
    /// MUGEN scaling of a floor.
    /// </summary>
    [System.Serializable]
    public class MugenQuestDetail
    {
        public bool MUGEN_BASE_SOLO;
        public ExMugenParam EX_MUGEN_PARAM = new ExMugenParam();
    }

    /// <summary>
    /// Enemy stat increase per MUGEN loop, as a rate (0.1 is 10%).
    /// </summary>
    [System.Serializable]
    public class ExMugenParam
    {
        public float ExEnemyHP;
        public float ExEnemyATK;
        public float ExEnemyDEF;
    }
}
