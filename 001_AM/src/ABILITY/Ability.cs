using System.Collections.Generic;
using BU;
using UnityEngine;

namespace ABILITY
{
    /// <summary>
    /// One ability (skill): its kind, value and icons, the buffs it gives and when, and its burst
    /// parameters.
    /// </summary>
    [System.Serializable]
    public class Ability
    {
        public EABILITID ID;
        public string NAME;
        public EABILITYTYPE eVALUTYPE;
        public EABILITYCATEGORY eABILITYCATEGORY;
        public int LV;
        public int VALUE;
        public int COST;

        public bool LAST;
        public bool LOST_FLG;
        public bool EVENT_SKILL;
        public bool LIBRARY_HIDDEN_FLG;

        /// <summary>
        /// A skill that lets its holder skip the turn.
        /// </summary>
        public bool SKIPSKILL;

        /// <summary>
        /// In MUGEN quests, the character who gets this skill as a reward when in the party.
        /// </summary>
        public CHAR.ECHARAID mUGEN_PRIORITY_ECHARAID;

        public Sprite ICON;
        public Sprite ICON_BASE;
        public Sprite ICON_MAIN;
        public Sprite ICON_SUB_A;
        public Sprite ICON_SUB_B;

        /// <summary>
        /// The magic a MAGIC_ENHANCE ability strengthens.
        /// </summary>
        public MAGIC.EMAGICID ENHANCE_MAGICID;

        /// <summary>
        /// The magics a combo ability chains.
        /// </summary>
        public List<MAGIC.EMAGICID> CONBOs = new List<MAGIC.EMAGICID>();

        public AbilityBuffData ABILITY_BUFF_DATAS = new AbilityBuffData();
        public BurstSkillPrm BURST_SKILL_PRM = new BurstSkillPrm();

        public int SOURCE_VOLUME;
        public int SOURCE_EPISODE;
        public string SOURCE_EPISODE_STRING;
        public bool SOURCE_OTHER_FLG;

        /// <summary>
        /// Shallow copy: lists and the buff and burst data stay shared with the original.
        /// </summary>
        public Ability Clone()
        {
            return (Ability)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// When an ability takes effect, and the buffs and debuffs it then gives.
    /// </summary>
    [System.Serializable]
    public class AbilityBuffData
    {
        public EABILITY_ACTIVATION_CONDITION eABILITY_ACTIVATION_CONDITION;

        /// <summary>
        /// Threshold of the condition, in percent.
        /// </summary>
        public int CONDITION_VALLUE;
        public List<BuffDebuffIndividualData> eBUFFDEBUFFIDs = new List<BuffDebuffIndividualData>();
    }

    /// <summary>
    /// Parameters of a burst skill.
    /// </summary>
    [System.Serializable]
    public class BurstSkillPrm
    {
        public float COST;
        public int COOL_TURN;
        public COMDATA.EELEMENT RASH_ELEMENT;
        public float RASH_TIMEOUT_VALUE;
    }
}
