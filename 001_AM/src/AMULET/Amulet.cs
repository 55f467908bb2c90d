/*
 * Holds the inspector-serialized data for amulets. Amulet carries an amulet's identity, display
 * text, flags, source info and a list of AmuletValue effects. In each AmuletValue, eAMULETYTYPE
 * decides which of its other fields apply. Private IsEnable_* predicates map each type to the
 * field group it uses. EX_MAGVALUE, EX_MAG_ELEMENT_VALUE and MagicChange are small records nested
 * inside AmuletValue lists and fields.
 */
using COMDATA;
using System.Collections.Generic;
using UnityEngine;

namespace AMULET
{
    [System.Serializable]
    public class Amulet
    {
        public EAMULETID ID;
        public bool ENFLG;
        public bool LOSTFLG;

        public string NAME;
        public string DESCRIPTION;
        [Header("ライブラリに非表示判定用（デバッグ系は立てること）")]
        public bool LIBRARY_HIDDEN_FLG;
        public Sprite ICON;
        public CHAR.ECHARAID eCHARAID;
        public CHAR.ECHARAID eCHARAID_OUT;
        public QUEST.EQUESTTYPE eQUESTTYPE;
        public int BUYC;
        public int GREAD;
        public EEFFECT_TIMING eFFECT_TIMING;
        /// <summary>
        /// Each entry is one effect, and its eAMULETYTYPE picks which of its fields are meaningful.
        /// </summary>
        public List<AmuletValue> AMULETVALUES;
        public EAMULETCATEGORY eAMULETCATEGORY;
        //プレイ中状態でアイテム入手/削除したときに即時に発動するかどうか（手に入れましたフラグ、と命名されていましたが実態としてはこういう項目でした）
        public bool INSTANT_FLG;

        public int SOURCE_VOLUME;
        public int SOURCE_EPISODE;
        public string SOURCE_EPISODE_STRING;
        public bool SOURCE_OTHER_FLG;

        public ABILITY.EABILITID DEFAULT_ABILITY;

        /// <summary>
        /// 指定したルビンクリア時に魔力として吸われるカットID（おいてないと指定したルビンクリア時点で魔力にはならない）
        /// </summary>
        public CUT.ECUTID CON_CLEAR_CUTID;

    }

    /// <summary>
    /// Pairs an element with an integer value, used in eX_MAG_ELEMENT_VALUEs when the type is
    /// MAGIC_ENHANCE_ELEMENT.
    /// </summary>
    [System.Serializable]
    public class EX_MAG_ELEMENT_VALUE
    {
        public COMDATA.EELEMENT eELEMENT;
        public int Value;
    }

    /// <summary>
    /// Pairs a magic ID with an integer value, used in eX_MAGVALUE when the type is MAGIC_ENHANCE.
    /// </summary>
    [System.Serializable]
    public class EX_MAGVALUE
    {
        public MAGIC.EMAGICID eMAGICID;
        public int Value;
    }

    [System.Serializable]
    public class LostAmuletData
    {
        public EAMULETID ID;
        /// <summary>
        /// Starts at 0 until set.
        /// </summary>
        public int Amount = 0;
        public MAGIC.EMAGICID eMAGICID;
    }

    [System.Serializable]
    public class AmuletValue
    {
        /// <summary>
        /// The selector that the IsEnable_* predicates below switch on.
        /// </summary>
        public EAMULETYTYPE eAMULETYTYPE;
        public ABILITY.EABILITID ADD_SKILL;
        public int VALUE;
        /// <summary>
        /// The Range attribute limits inspector input to 0 through 1, so 0.25 means 25%.
        /// </summary>
        [Header("(範囲は0,1の範囲　1で100％)")]
        [Range(0, 1)]
        public float F_VALUE;

        [Header("追加するカードリスト")]
        public List<MAGIC.EMAGICID> eX_MAGIC_LIST;
        [Header("強化する魔法情報")]
        public List<EX_MAGVALUE> eX_MAGVALUE;
        [Header("強化する魔法情報")]
        public List<EX_MAG_ELEMENT_VALUE> eX_MAG_ELEMENT_VALUEs;
        [Header("変更する魔法情報")]
        public MagicChange MagicChange;
        [Header("入手するアイテムリスト")]
        public List<ItemData> EITEMIDs;
        public bool EXCard;

        /// <summary>
        /// EITEMIDs applies to both ITEM_ADD and ITEM_ADD_RANDOM.
        /// </summary>
        bool IsEnable_ITEMADD()
        {
            switch (eAMULETYTYPE)
            {
                case EAMULETYTYPE.ITEM_ADD:
                case EAMULETYTYPE.ITEM_ADD_RANDOM:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// eX_MAGIC_LIST applies only to MAGIC_HOLDER.
        /// </summary>
        bool IsEnable_EX_MAGICLIST()
        {
            if (eAMULETYTYPE == EAMULETYTYPE.MAGIC_HOLDER) return true;

            return false;
        }

        /// <summary>
        /// MagicChange applies only to MAGIC_CHANGE.
        /// </summary>
        bool IsEnable_EX_CHANGE()
        {
            if (eAMULETYTYPE == EAMULETYTYPE.MAGIC_CHANGE) return true;

            return false;
        }

        /// <summary>
        /// eX_MAGVALUE applies only to MAGIC_ENHANCE.
        /// </summary>
        bool IsEnable_EX_MAGVALUE()
        {
            if (eAMULETYTYPE == EAMULETYTYPE.MAGIC_ENHANCE) return true;

            return false;
        }

        /// <summary>
        /// eX_MAG_ELEMENT_VALUEs applies only to MAGIC_ENHANCE_ELEMENT.
        /// </summary>
        bool IsEnable_EX_MAGVALUE_ELEMENT()
        {
            if (eAMULETYTYPE == EAMULETYTYPE.MAGIC_ENHANCE_ELEMENT) return true;

            return false;
        }
        /// <summary>
        /// This predicate works the other way round: VALUE applies to every type except the twelve
        /// listed. For example, LUCKY returns false, while ITEM_ADD_RANDOM and SKILL_ADD fall
        /// through to true.
        /// </summary>
        bool IsEnable_EX_VALUE()
        {
            switch (eAMULETYTYPE)
            {
                case EAMULETYTYPE.LUCKY:
                case EAMULETYTYPE.MAGIC_HOLDER:
                case EAMULETYTYPE.MAGIC_ENHANCE:
                case EAMULETYTYPE.MAGIC_CHANGE:
                case EAMULETYTYPE.ITEM_ADD:
                case EAMULETYTYPE.LACRIMA_ADD:
                case EAMULETYTYPE.MAGIC_ENHANCE_ELEMENT:
                case EAMULETYTYPE.SHOP_DISCOUNT:
                case EAMULETYTYPE.RESURRECTION:
                case EAMULETYTYPE.EVENT_ITEM:
                case EAMULETYTYPE.UNISON:
                case EAMULETYTYPE.HPHEAL_PER:
                    return false;
            }
            return true;
        }
        /// <summary>
        /// ADD_SKILL applies to SKILL_ADD, EN_DEBUFF and EN_MONSTERBUFF.
        /// </summary>
        bool IsEnable_SKILL()
        {
            switch (eAMULETYTYPE)
            {
                case EAMULETYTYPE.SKILL_ADD:
                case EAMULETYTYPE.EN_DEBUFF:
                case EAMULETYTYPE.EN_MONSTERBUFF:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// F_VALUE applies to nine types. EN_DAMAGE, EN_LACRIMA and EN_ENEMY_MAXHP are absent from
        /// IsEnable_EX_VALUE's false list, so both VALUE and F_VALUE apply to them.
        /// </summary>
        bool IsEnable_F_VALUEt()
        {
            switch (eAMULETYTYPE)
            {
                case EAMULETYTYPE.LUCKY:
                case EAMULETYTYPE.LACRIMA_ADD:
                case EAMULETYTYPE.SHOP_DISCOUNT:
                case EAMULETYTYPE.RESURRECTION:
                case EAMULETYTYPE.HPHEAL_PER:
                case EAMULETYTYPE.UNISON:
                case EAMULETYTYPE.EN_DAMAGE:
                case EAMULETYTYPE.EN_LACRIMA:
                case EAMULETYTYPE.EN_ENEMY_MAXHP:
                    return true;

                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Pairs two magic IDs, used in AmuletValue.MagicChange when the type is MAGIC_CHANGE.
    /// </summary>
    [System.Serializable]
    public class MagicChange
    {
        public MAGIC.EMAGICID BaseMagic;
        public MAGIC.EMAGICID ChangeMagic;
    }
}
