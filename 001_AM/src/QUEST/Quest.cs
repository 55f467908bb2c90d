using System.Collections.Generic;
using UnityEngine;

namespace QUEST
{
    /// <summary>
    /// One quest of the quest master: its floors, events, difficulties and board display.
    /// </summary>
    [System.Serializable]
    public class Quest
    {
        public EQUESTID ID;
        public EQUESTTYPE eQUESTTYPE;

        public Sprite QuestIcon;
        public Sprite QUESTPAPER;
        public RuntimeAnimatorController QuestAC;
        public RuntimeAnimatorController StartAC;
        public Vector3 QUEST_BOARD_POS;

        public AUDIO.EBGM BGM;

        public int StartFloor;
        public int MaxFloor;
        public int MUlTI_ENTRY_NUM;
        public bool SPFLG;

        public DIFF.EDEFFID DEFAULT_DIFFICULTY;
        public List<DIFF.EDEFFID> eDEFFIDs = new List<DIFF.EDEFFID>();

        public CUT.ECUTID HideClear_CUTID;
        public CUT.ECUTID ReShowClear_CUTID;

        public List<QuestCondition> QUESTCONDITIONs = new List<QuestCondition>();
        public List<QuestDetails> QUESTDETAILs = new List<QuestDetails>();
        public List<BattleQuest> BallteQuests = new List<BattleQuest>();
        public List<DungeonSelectPrm> DUNGEONSELECTPRMs = new List<DungeonSelectPrm>();
        public List<FloorCnv> FLOOR_CNVs = new List<FloorCnv>();
        public List<QuestTalk> QUEST_LABI_TALK = new List<QuestTalk>();

        public MugenPrm MUGENPRM = new MugenPrm();
        public List<EventCut> MugenEventCuts = new List<EventCut>();

        public LANTAN.ELANTANABILITYID lANTANABILITYID;
        public ELantanShortageEffectType eLANTAN_SHORTAGE_EFFECT_TYPE;
        public int LANTAN_SHORTAGE_VALUE;
    }

    /// <summary>
    /// Room types a room of the given type may be rerolled into.
    /// </summary>
    [System.Serializable]
    public class FloorCnv
    {
        public EV.EROOMTYPE eROOMTYPE;
        public List<EV.EROOMTYPE> roomEvents = new List<EV.EROOMTYPE>();
    }

    /// <summary>
    /// Floor from which a MUGEN quest starts looping.
    /// </summary>
    [System.Serializable]
    public class MugenPrm
    {
        public int StartLoopNum;
    }
}
