/*
 * Serializable card and magic data edited through Unity and Odin Inspector, with Magic as the
 * central record and the smaller classes as its nested parts for sub-effects, special conditions,
 * guard, command buffs, effects and enemy action staging. IsMatch lets Odin's table search filter
 * entries by name. Clone and CloneMagic make shallow copies, and CloneMagic then runs
 * UpdateSingular on the copy, so a singular bonus and the optional MP-for-rarity trade change only
 * the copy's value fields. UpdateSingular reads bonus values from the GameManager and
 * UtilityManager singletons, which must exist when it runs. The private IsEnable helpers return a
 * bool and change no state.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using CHAR;
using GIMMICK;

namespace MAGIC
{
    /// <summary>
    /// Every field is public and the class is marked Serializable, so Unity stores all of it in the
    /// owning asset; implementing ISearchFilterable lets Odin's search box call IsMatch on each
    /// entry.
    /// </summary>
    [Serializable]
    public class Magic : ISearchFilterable
    {
        public EMAGICID ID;
        public string NAME;
        public int SEQ;//マスターの並び順
        public ELEVEL LEVEL;
        public ECHARAID eCHARAID;
        [Header("ライブラリに非表示判定用（デバッグ系は立てること）")]
        public bool LIBRARY_HIDDEN_FLG;

        public EMAGICTYPE TYPE;

        [Header("メイン効果の種別")]
        public EMAGICKIND MAIN_MAGICKIND;
        [Header("威力に適応する特殊計算種別")]
        public EMAGIC_POWER_CALC_KIND EMAGIC_POWER_CALC_KIND = EMAGIC_POWER_CALC_KIND.NONE;

        [Header("敵の行動かつTOTALHITが2回以上で複数回行動するときに設定する")]
        public List<EnemyActionOption> ENEMYA_CTION_OPTIONs;

        /// <summary>
        /// Defaults to a single hit; the header on ENEMYA_CTION_OPTIONs ties that list to values of
        /// 2 or more.
        /// </summary>
        public int TOTALHIT = 1;
        [Header("魔法威力")]
        public List<int> MAGLISTs;
        [Header("POWER_CALC_KINDによる威力計算の補助値の補正値")]
        public List<COMDATA.EELEMENT> POWER_CALC_ELEMENTs;
        [Header("POWER_CALC_KINDによる威力計算の補助値の補正値")]
        public int POWER_CALC_VALUE = 0;
        [Header("POWER_CALC_KINDによる威力計算の補助値の補正値")]
        public float HPPER_VALUE_F = 0f;
        [Header("POWER_BY_CARD_COUNT_DECKによる威力計算の補助値の補正値")]
        public EMAGICID POWER_CALC_CARD;
        [Header("POWER_BY_CARD_COUNT_DECKによる威力計算の補助値の補正値")]
        public CHAR.ECHARAID POWER_TEAM_CHARA;
        [Header("POWER_BY_TARGET_ELECによる威力計算の補助値の補正値")]
        public BU.EBUFFDEBUFFID POWER_BY_TARGET_DEBUFF;
        
        [Header("スペシャル魔法カードの効果（コマンドプレハブ上で発動する効果のみ）")]
        public SpecialMagic specialMagic;
        [Header("最終段に適応する特殊効果")]
        public List<MagicSubKindData> MAGICKINDs;

        /// <summary>
        /// Lowered at runtime in two places: the MP singular in UpdateSingular only subtracts when
        /// the cost is 2 or more, and the ex step in CloneMagic only subtracts 1 when the cost is
        /// at least 1, so the ex step alone never takes it below 0.
        /// </summary>
        public int MPCOST=0;

        public bool RANGE=false;
        [Header("割合フラグ/チェックなしなら固定値Tで威力計算")]
        public bool PER_FLG=false;
        [Header("魔法効果の依存ステータス(未使用)")]
        public List<STATUSCOMMIT> STATUSCOMMITs;
        public COMDATA.ECRUSH CRUSH;
        public COMDATA.EELEMENT ELEMENT;

        /// <summary>
        /// Range(0,1) only bounds the inspector slider; the CRITICAL singular in UpdateSingular
        /// adds to this value at runtime without clamping it.
        /// </summary>
        [Header("クリティカル発生確率(範囲は0,1の範囲　1で100％)"), Range(0,1)]
        public float CRITICAL_PROB = 0f;

        [Header("BLOCK貫通フラグ(防御値の影響を受けない)")]
        public bool BLOCK_PENETRATION_FLG=false;
        [Header("ガード魔法と回避魔法の影響を受けないフラグ)")]
        public bool IGNORE_GUARD_DODGE = false;
        /// <summary>
        /// Raised one step by UpdateSingular for any singular other than NONE, and one more step by
        /// CloneMagic when ex is set and MP was spent, so a copy can end up two steps above its
        /// source.
        /// </summary>
        public ERARITY RARITY;

        
        public float FXSIZE=1f;
        public float ENEMYMAG=1f;
        public string DESCRIPTION;
        [Header("使い切りカード")]
        public bool INSTANT = false;
        [Header("自動捨て札")]
        public bool AUTO_DROP = false;
        [Header("強化不可")]
        public bool NOT_ENHANCE = false;
        [Header("ターン開始時にCMDFX再生")]
        public bool CARD_FX_FLG_TURN_START = false;
        [Header("カード選択に変化があった場合にCMDFX再生")]
        public bool CARD_FX_FLG_SELECTED = false;
        [Header("スペシャルカードの効果を受けない")]
        public bool NOT_AFFECTED_BY_SP_EFFECT = false;
        
        public ECRACKTYPE CRACKTYPE;

        [Header("ガード魔法設定")]
        public GUARDPARM GUARDPARM;
        [Header("追撃設定")]
        public EEXACTION EXACTION;
        public bool ASSISTFLG = false;
        /// <summary>
        /// Not read by GetProb itself; GetProb maps whichever EASSISTPROB value it is passed.
        /// </summary>
        public EASSISTPROB ASSISTPROB;
        public Sprite SPRITE_ICONA;
        public Sprite SPRITE_ICONB;
        public Sprite SPRITE_ICONC;
        public CUT.ECUTID REWARD_CLEARCUT;
        public EFORCETARGET eFORCETARGET;
        public bool OUT = false;

        
        public bool ENEMYMAGICFXFLG;
        public EDAMGETYPE EDAMGETYPE;
        public bool EJUMPFLG;
        public float EJUMPY;
        public float EJUMPDURATION;
        public bool EROTEFLG;
        public float EROTEZ;
        public float EROTEDURATION;
        public bool ESHAKEFLG;
        public float ESHAKESTRENTGH;
        public int ESHAKEVIBRATION;
        public float ESHAKEDURATION;
        public float ENEMYEFFECTWAIT = 0.6f;
        public float MSGWITEDURATION = 0.1f;

        public int BREAK;

        public EFXPOS EFXPOS;

        public AudioClip SE;
        public AUDIO.ESE SE_DEFAULT;
        public AUDIO.ESE SE_DEFAULT_SUB;
        public GameObject FX;

        public VOLUMEPARM VOLUMEPARM;
        

        public float MAG=1f;
        public bool HITSTOPFLG;
        public float HITSTOPWAIT;

        public GameObject FX_Range;

        public string ACT;
        [Header("最終段のSUB_KIND発生時に自キャラ位置をベースとして再生するエフェクト")]
        public FxInfo SUB_KIND_SELF_FX;
        
        public COMDATA.EELEMENT TOTALELEMENT;

        /// <summary>
        /// Each entry is an FXEX, which derives from Magic and therefore carries its own FXEXs and
        /// SUBFXs lists. Because Clone and CloneMagic are shallow, a copy shares these list objects
        /// with its source.
        /// </summary>
        public List<FXEX> FXEXs = new List<FXEX>();
        public List<FX> SUBFXs = new List<FX>();
        public List<COMDATA.TalkPrm> MAGICTALK;
        public EFADEEFFECT EFADEEFFECT;
        public EENEMYACTIONTYPE EENMYACTIONTYPE;
        public List<EnemyActionSequence> ENEMY_ACTION_SEQs;

        public int BUYC=0;
        public COMMANDBUFF COMMANDBUFFs;
        public AudioClip COMMAND_SE;
        public AUDIO.ESE COMMAND_SE_DEFAULT;
        public GameObject COMMAND_FX;

        //特殊
        [Header("カードの威力表示（NONEが通常）")]
        public ECARD_EEFFECT_VIEW eCARD_EEFFECT_VIEW;
        public EMAGICID CONVERT_ID;
        public EMAGICTYPEICON eMAGICTYPEICON;
        public bool UNISONFLG = false;
        public bool MAG_PERFLG;
        public EMAGICID eNEXTLVID;

        [Header("0の場合は入手数に制限なし")]
        public int ACQUISITION_LIMIT_NUM = 0;
        [Header("バフデバフ文字列のPOP位置オフセット")]
        public Vector3 BUFF_DEBUFF_POP_TEXT_OFFSET = Vector3.zero;
        [Header("MAGIC KIND TEXT_ONLYの文字の位置のオフセット")]
        public Vector3 TEXT_ONLY_POP_OFFSET = Vector3.zero;
        [Header("ギミック種別")]
        public EGIMICKID eGIMICKID;
        [Header("MagicKindがTEXT_ONLYの場合にテキストをPOPさせるかを判断させるフラグ　trueでPOP")]
        public bool TEXT_ONLY_POP_TEXT_FLG = true;
        [Header("汎用魔法に優先度の高いキャラを指定")]
        public ECHARAID mUGEN_PRIORITY_ECHARAID;
        public bool CHANGE_NORMALATTACK = false;
        public bool CHANGE_MAIN_ANIMATOR = false;
        public bool CHANGE_SUB_ANIMATOR = false;
        public bool SATAN_FLG = false;



        #region サーチフィルタ設定
        //OdinInspectorInternal.InspectorTable.SearchFilterableInterface
        public bool IsMatch(string searchString)
        {
            // Ordinal, case-insensitive substring test on NAME, so a search for "ball" matches a
            // NAME of "Fireball"; NAME must not be null, or the IndexOf call throws
            // NullReferenceException.
            return NAME.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) != -1;
        }
        #endregion

        #region サブルーチン

        /// <summary>
        /// True only for POWER_BY_TEAM_CHARA.
        /// </summary>
        private bool IsEnable_TEAM_CHARA()
        {
            if (EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.POWER_BY_TEAM_CHARA)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True only for POWER_BY_TARGET_ELEC.
        /// </summary>
        private bool IsEnable_TARGET_DEBUFF()
        {
            if (EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.POWER_BY_TARGET_ELEC)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True for the twenty calc kinds listed below and false for NONE or any other kind.
        /// POWER_BY_TARGET_ELEC and POWER_BY_TEAM_CHARA are both included, so for those kinds this
        /// helper and the helper for that kind both return true.
        /// </summary>
        private bool IsEnable_EX_VALUE()
        {
            EMAGIC_POWER_CALC_KIND TEMP = EMAGIC_POWER_CALC_KIND;
            switch (TEMP)
            {
                case EMAGIC_POWER_CALC_KIND.TURN_PROGRESS_EFFECT:
                case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE:
                case EMAGIC_POWER_CALC_KIND.FIRST_HIT_BONUS:
                case EMAGIC_POWER_CALC_KIND.LAST_HIT_BONUS:
                case EMAGIC_POWER_CALC_KIND.SELECTION_ORDER_BONUS:
                case EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT:
                case EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT_DECK:
                case EMAGIC_POWER_CALC_KIND.POWER_BY_CARD_COUNT_DECK:
                case EMAGIC_POWER_CALC_KIND.POWER_BY_SATAN_SOUL:
                case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_ATK:
                case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_DEF:
                case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_SUP:
                case EMAGIC_POWER_CALC_KIND.POWER_BY_SELFHP_PER:
                case EMAGIC_POWER_CALC_KIND.POWER_BY_DEBUFF:
                case EMAGIC_POWER_CALC_KIND.POWER_BY_REDRAW_COUNT:
                case EMAGIC_POWER_CALC_KIND.POWER_BY_TARGET_ELEC:
                case EMAGIC_POWER_CALC_KIND.BUFF_DEBUFF_VALUE_SATAN_SOUL:
                case EMAGIC_POWER_CALC_KIND.BUFF_DEBUFF_COUNT_SATAN_SOUL:
                case EMAGIC_POWER_CALC_KIND.POWER_BY_PILE:
                case EMAGIC_POWER_CALC_KIND.POWER_BY_TEAM_CHARA:
                    return true;
                default :
                    return false;
            }
        }
        /// <summary>
        /// True only when the main kind is TEXT_ONLY.
        /// </summary>
        private bool IsEnable_TEXT_POP_FLG()
        {
            if (MAIN_MAGICKIND==EMAGICKIND.TEXT_ONLY)
            {
                return true;
            }
            return false;
        }
        private bool IsEnable_SPECIAL_MAGIC()
        {
            if (TYPE == EMAGICTYPE.SPCIAL)
            {
                return true;
            }
            return false;
        }
        private bool IsEnable_NOT_SPECIAL_MAGIC()
        {
            return true;
        }
        /// <summary>
        /// True for both element-count kinds, the plain one and the deck one.
        /// </summary>
        private bool IsEnable_POWER_BY_ELEMENT_COUNT()
        {
            EMAGIC_POWER_CALC_KIND TEMP = EMAGIC_POWER_CALC_KIND;
            if (TEMP == EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT ||TEMP == EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT_DECK)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Depends only on eCHARAID being CH_Enemy, not on the magic type.
        /// </summary>
        private bool IsEnable_ENEMY()
        {
            if (eCHARAID == ECHARAID.CH_Enemy)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region クローン

        /// <summary>
        /// 複製し、複製先を返す
        /// </summary>
        /// <returns></returns>
        public Magic Clone()
        {
            // MemberwiseClone copies value fields but shares every reference field with the
            // source: lists, specialMagic, GUARDPARM, COMMANDBUFFs, sprites and prefabs. Adding to
            // a list on the copy therefore also changes the source.
            return (Magic)this.MemberwiseClone();
        }

        /// <summary>
        /// クラムパスディウス専用の複製＋エクストラ改変
        /// </summary>
        /// <returns></returns>
        public Magic CloneMagic(ExMagic exMagic,bool ex=false)
        {
            // The copy gets its own MPCOST, RARITY, CRITICAL_PROB and EMAGIC_POWER_CALC_KIND
            // values, which are the only fields the later steps change, so the source keeps its
            // original numbers.
            Magic ret = (Magic)this.MemberwiseClone();

            // ret is passed as both the receiver and the magic argument, so the calc-kind, MP and
            // critical edits and the rarity step all land on the copy. Because this runs before
            // the ex step, the CRITICAL singular sees the cost before any ex reduction.
            ret.UpdateSingular(exMagic, ret);
            
            // Runs after the singular, so it sees the already reduced cost. Example: cost 2 with
            // the MP singular gives 2 minus MAG_SINGULARG_MP; if that value is 1 the cost becomes
            // 1, and ex then takes it to 0 and adds a rarity step. A cost of 0 skips this step and
            // leaves rarity unchanged.
            if (ex && ret.MPCOST >= 1)
            {
                ret.MPCOST--;
                ret.RARITY++;
            }
            return ret;
        }

        /// <summary>
        /// シングルORT効果
        /// </summary>
        public void UpdateSingular(ExMagic exMagic, Magic magic)
        {
            // exMagic must not be null, because reading eSINGULAR from a null reference throws
            // NullReferenceException. The main effects are applied to this instance, while the
            // rarity step at the end goes to the magic argument; the two differ only when a caller
            // passes different objects.
            switch (exMagic.eSINGULAR)
            {
                case ESINGULAR.GAIN:
                    // An existing calc kind wins over the singular, so the singular gives nothing
                    // but the rarity step in that case.
                    if (EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.NONE)
                    {
                        EMAGIC_POWER_CALC_KIND =EMAGIC_POWER_CALC_KIND.TURN_PROGRESS_EFFECT;
                    }
                    break;
                case ESINGULAR.MP:
                    // A cost of 0 or 1 is left untouched. Example: cost 3 with a master value of 1
                    // becomes 2.
                    if (MPCOST >= 2)
                    {
                        //成長後でも0にはしない
                        MPCOST -= SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_MP;
                    }
                    break;
                case ESINGULAR.LAST_HIT_BONUS:
                    if (EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.NONE)
                    {
                        EMAGIC_POWER_CALC_KIND =EMAGIC_POWER_CALC_KIND.LAST_HIT_BONUS;
                    }
                    break;
                case ESINGULAR.FIRST_HIT_BONUS:
                    if (EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.NONE)
                    {
                        EMAGIC_POWER_CALC_KIND =EMAGIC_POWER_CALC_KIND.FIRST_HIT_BONUS;
                    }
                    break;
                case ESINGULAR.CRITICAL:
                    // Adds the flat master bonus plus a cost-scaled bonus from UtilityManager,
                    // computed from magic.MPCOST. Both singletons must be initialised, and the sum
                    // is added without clamping.
                    CRITICAL_PROB += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_CRITICAL_PROB +
                                          SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.CRITICAL,
                                              magic.MPCOST);
                    break;
                // These singulars change no field here; apart from the rarity step below, whatever
                // they do must be handled outside this method.
                case ESINGULAR.DEBUFF_PROB:
                    break;
                case ESINGULAR.BUFF_BLOCK:
                    break;
                case ESINGULAR.BUFF_DODGE:
                    break;
                case ESINGULAR.BUFF_HEAL:
                    break;
                case ESINGULAR.EX_ACTION_NORMAL:
                    break;
                case ESINGULAR.EX_ACTION_BLOCK:
                    break;
                case ESINGULAR.EX_ACTION_MAGIC:
                    break;
                case ESINGULAR.EX_ACTION_MAGE:
                    break;
                case ESINGULAR.BUFF_CRITICAL:
                    break;
                case ESINGULAR.DEBUFF_BURN:
                    break;
                case ESINGULAR.DEBUFF_STARQUAKE:
                    break;
                case ESINGULAR.DEBUFF_FREEZE:
                    break;
                case ESINGULAR.DEBUFF_GASH:
                    break;
                case ESINGULAR.DEBUFF_WHIRLWIND:
                    break;
                case ESINGULAR.BUFF_CLEAR:
                    break;
                case ESINGULAR.DEBUFF_BLOCK:
                    break;
                case ESINGULAR.DEBUFF_CLEAR:
                    break;
            }
            //ルーンの宝玉を超える場合
            if (exMagic.eSINGULAR != ESINGULAR.NONE)
            {
                magic.RARITY++;
            }

        }

        /// <summary>
        /// サポート味方魔法ができる確率を返す
        /// </summary>
        /// <param name="eASSISTPROB"></param>
        /// <returns></returns>
        public float GetProb(EASSISTPROB eASSISTPROB)
        {
            // Returns 0 for NONE and for any value without a case below. Example: MEDIUM gives
            // 0.05, a 5% chance, and MAXIMUM gives 1, which always succeeds when compared against
            // a 0–1 roll.
            float ret=0f;
            switch (eASSISTPROB)
            {
                case EASSISTPROB.NONE:
                    ret = 0f;
                    break;
                case EASSISTPROB.VERYSMALL:
                    ret = 0.01f;
                    break;
                case EASSISTPROB.SMALL:
                    ret = 0.03f;
                    break;
                case EASSISTPROB.MEDIUM:
                    ret = 0.05f;
                    break;
                case EASSISTPROB.EXTRALARGE:
                    ret = 0.08f;
                    break;
                case EASSISTPROB.EXTREME:
                    ret = 0.1f;
                    break;
                case EASSISTPROB.ULTRALARGE:
                    ret = 0.15f;
                    break;
                case EASSISTPROB.MAXIMUM:
                    ret = 1f;
                    break;
            }
            return ret;
        }



        #endregion
    }

    [Serializable]
    public class MagicSubKindData
    {
        /// <summary>
        /// Holds one extra effect applied at the last hit, selected by eMAGIC_SUB_KIND; the
        /// IsEnable helpers below show which of the following fields each kind uses.
        /// </summary>
        public EMAGIC_SUB_KIND eMAGIC_SUB_KIND;

        [Header("SUB_KINDによる威力計算の補助値の補正値")]
        public int EX_VALUE=0;
        [Header("SUB_KINDによる威力計算の補助値の補正値")]
        public float EX_VALUE_F = 0f;

        [Header("カード追加系")]
        public List<EMAGICID> EX_MAGIC_LISTs;

        [Header("カード追加系")]
        public int EX_ADD_NUM;
        [Header("カード追加系")]
        public COMDATA.EELEMENT EX_ADD_ELEMENT;

        [Header("対象デバフ")]
        public List<BU.EVALUTYPE_BUFFDEBUFF> EXE_EVALUTYPE_BUFFDEBUFF;

        [Header("バフデバフ効果特殊効果")]
        public List<BU.BuffDebuffIndividualData> BUFFDEBUFFIDs;
        
        [Header("フィールド魔法効果")]
        public FieldMagicData fieldMagicData;
        
        [Header("増援情報")]
        public ENEMY.EENEMYGROUPID eENEMYGROUPID;

        #region サブルーチン
        /// <summary>
        /// True for the four ADD_CARDS_TO_DECK_TOP kinds, including the plain one, but not for the
        /// NOT_ATTRIBUTE variant.
        /// </summary>
        private bool IsEnable_EX_MAGIC_LIST()
        {
            EMAGIC_SUB_KIND TEMP = eMAGIC_SUB_KIND;
            switch (TEMP)
            {
                case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP:
                case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND:
                case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_ELEMENT:
                case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_NORMAL:
                    return true;
                default :
                    return false;
            } 
        }
        /// <summary>
        /// Like the list check above, but without the plain ADD_CARDS_TO_DECK_TOP: only the three
        /// random variants report a count.
        /// </summary>
        private bool IsEnable_EX_MAGIC_LIST_NUM()
        {
            EMAGIC_SUB_KIND TEMP =eMAGIC_SUB_KIND;
            switch (TEMP)
            {
                case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND:
                case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_ELEMENT:
                case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_NORMAL:
                    return true;
                default :
                    return false;
            }
        }
        
        /// <summary>
        /// Mixes an attack/defence kind with two random-add kinds; the NOT_ATTRIBUTE variant is
        /// true here even though the list helpers above return false for it.
        /// </summary>
        private bool IsEnable_STATUS_EFFECT_DAMAGE_EXE()
        {
            EMAGIC_SUB_KIND TEMP =eMAGIC_SUB_KIND;
            switch (TEMP)
            {
                case EMAGIC_SUB_KIND.ATKDEFDOWN:
                case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_NORMAL:
                case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_NORMAL_NOT_ATTRIBUTE:
                    return true;
                default :
                    return false;
            }
        }
        /// <summary>
        /// Only the random ELEMENT and NORMAL variants report the element field.
        /// </summary>
        private bool IsEnable_EX_MAGIC_LIST_ELEMENT()
        {
            EMAGIC_SUB_KIND TEMP =eMAGIC_SUB_KIND;
            switch (TEMP)
            {
                case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_ELEMENT:
                case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_NORMAL:
                    return true;
                default :
                    return false;
            }
        }
        /// <summary>
        /// True for the nine integer-valued kinds listed; float-valued kinds use
        /// IsEnable_EX_VALUE_F instead.
        /// </summary>
        private bool IsEnable_EX_VALUE()
        {
            EMAGIC_SUB_KIND TEMP =eMAGIC_SUB_KIND;
            switch (TEMP)
            {
                case EMAGIC_SUB_KIND.DEBUFF_CLEAR:
                case EMAGIC_SUB_KIND.SELF_HARM:
                case EMAGIC_SUB_KIND.PROVOKE:
                case EMAGIC_SUB_KIND.BUFF_CLEAR:
                case EMAGIC_SUB_KIND.DEBUFF_CLEAR_POISON:
                case EMAGIC_SUB_KIND.ANTIUNDEAD:
                case EMAGIC_SUB_KIND.BLOCKMULTIUP:
                case EMAGIC_SUB_KIND.DEBUFF_TURNUP:
                case EMAGIC_SUB_KIND.BUFF_TURNUP:
                    return true;
                default :
                    return false;
            }
        }
        /// <summary>
        /// Covers the buff-count, random-count and self-buff kinds that use the BUFFDEBUFFIDs list.
        /// </summary>
        private bool IsEnable_BUFFDEBUFF()
        {
            EMAGIC_SUB_KIND TEMP = eMAGIC_SUB_KIND;
            if (TEMP == EMAGIC_SUB_KIND.BUFF_COUNT 
                ||TEMP == EMAGIC_SUB_KIND.BUFF_RANDOM_COUNT 
                ||TEMP == EMAGIC_SUB_KIND.BUFF_RANDOM_COUNT_NOT_PROVOKE
                ||TEMP==EMAGIC_SUB_KIND.SELF_BUFF
                ||TEMP==EMAGIC_SUB_KIND.SELF_BUFF_ALL)
            {
                return true;
            }
            return false;
        }
        private bool IsEnable_CMDFIELDMAGICDATA()
        {
            EMAGIC_SUB_KIND TEMP = eMAGIC_SUB_KIND;
            if (TEMP==EMAGIC_SUB_KIND.CMD_FIELD_MAGIC)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True for the six kinds listed, all of which read the float value EX_VALUE_F.
        /// </summary>
        private bool IsEnable_EX_VALUE_F()
        {
            EMAGIC_SUB_KIND TEMP = eMAGIC_SUB_KIND;
            switch (TEMP)
            {
                case EMAGIC_SUB_KIND.DRAIN:
                case EMAGIC_SUB_KIND.STATUS_EFFECT_DAMAGE_MULTI:
                case EMAGIC_SUB_KIND.ATKDEFDOWN_MULTI:
                case EMAGIC_SUB_KIND.ATKUP_MULTI:
                case EMAGIC_SUB_KIND.ANTIFROSTBITE:
                case EMAGIC_SUB_KIND.LACRIMA_DRAW:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// True only for REINFORCEMENTS, the kind that reads eENEMYGROUPID.
        /// </summary>
        private bool IsEnable_REINFORCEMENTS()
        {
            EMAGIC_SUB_KIND TEMP = eMAGIC_SUB_KIND;
            if (TEMP==EMAGIC_SUB_KIND.REINFORCEMENTS)
            {
                return true;
            }

            return false;
        }

        #endregion
    }

    [Serializable]
    public class FieldMagicData
    {
        /// <summary>
        /// The field magic type, plus the list of conditions deciding which commands it applies to.
        /// </summary>
        public ECMD_FIELD_MAGIC_TYPE ECMD_FIELD_MAGIC_TYPE;
        public List<SPCommandCondition> FieldMagicCommandConditions;
    }

    [Serializable]
    public class FxInfo
    {
        /// <summary>
        /// A prefab paired with a position vector, used for the self-position effect of a last-hit
        /// sub kind.
        /// </summary>
        public GameObject Fx;
        public Vector3 Vector3;
    }

    [Serializable]
    public class
        SPCommandCondition
    {
        /// <summary>
        /// eSPCONDITIONTYPE selects which one of the three following fields is the condition value,
        /// as the helpers below show; the other two are ignored for that type.
        /// </summary>
        public ESPCONDITIONTYPE eSPCONDITIONTYPE;
        public EMAGICID eMAGICID;
        public EMAGICTYPE eMAGICTYPE;
        public EMAGICKIND MAINKIND;
        
        #region サブルーチン
        private bool IsEnable_MAGICID()
        {
            if (eSPCONDITIONTYPE==ESPCONDITIONTYPE.MAGICID)
            {
                return true;
            }
            return false;
        }
        private bool IsEnable_EMAGICTYPE()
        {
            if (eSPCONDITIONTYPE==ESPCONDITIONTYPE.EMAGICTYPE)
            {
                return true;
            }
            return false;
        }
        private bool IsEnable_MAIN_KIND()
        {
            if (eSPCONDITIONTYPE==ESPCONDITIONTYPE.MAIN_KIND)
            {
                return true;
            }
            return false;
        }
        #endregion
    }

    [Serializable]
    public class SpecialMagicEx : SpecialMagic
    {
        /// <summary>
        /// Adds a command ID, a Magic reference with its ExMagic, an upgrade counter starting at 0
        /// and a turn flag to the base special-magic data.
        /// </summary>
        public COMDATA.COMMANDID CID;
        public Magic magic;
        public ExMagic exMagic;
        public int UpGradeCount = 0;
        public bool TurnFlg = false;
    }
    [Serializable]
    public class SpecialMagic
    {
        /// <summary>
        /// The calculation type of the special effect, plus the conditions on commands that must
        /// match for it to apply.
        /// </summary>
        [Header("効果の種類（基礎威力はMAGLIST参照）")]
        public ECALCTYPE cALCTYPE;

        [Header("SpecialMagic適応条件")]
        public List<SPCommandCondition> sPCommandConditions;

        
    }

    [Serializable]
    public class GUARDPARM
    {
        /// <summary>
        /// Guard settings: which magic guards, how many times, and the effect range.
        /// </summary>
        public EMAGICID GUARDID;
        public int GUARDCOUNT;
        public COMDATA.EGUARDEFFECTRANGE EGUARDEFFECTRANGE;

    }

    [Serializable]
    public class STATUSCOMMIT
    {
        /// <summary>
        /// PER defaults to 1, which is a neutral factor for the status value.
        /// </summary>
        public ESPSTATUS STATUS;
        public float PER = 1f;
    }

    [Serializable]
    public class COMMANDBUFF
    {
        /// <summary>
        /// TARGETCOMMND and COUNT both default to 1; EXC_KINDs lists main kinds that the buff
        /// excludes.
        /// </summary>
        public EBUFFCOMMANDID ID;
        public EMAGICTYPE TYPE;
        public int TARGETCOMMND = 1;
        public float COUNT = 1f;
        public EMAGICID CHANGEID;

        public COMDATA.EELEMENT ELEMENT;
        public List<EMAGICKIND> EXC_KINDs;
    }

    [Serializable]
    public class FX
    {
        /// <summary>
        /// One extra sound-and-effect entry; SELF_TO_TARGET_WAIT sets the wait before the effect
        /// moves from self to target.
        /// </summary>
        public AudioClip SE;
        public AUDIO.ESE SE_DEFAULT;
    
        public GameObject Effect;
        
        public EFXPOS EFXPOS;
        public float SELF_TO_TARGET_WAIT;
        public VOLUMEPARM VOLUMEPARM;
    }

    [Serializable]
    public class VOLUMEPARM
    {
        /// <summary>
        /// VOLUMEFLG turns the listed volume parameters on or off.
        /// </summary>
        public bool VOLUMEFLG;
        public List<COMDATA.VolumeParm> VOLUMEPARMS;
    }

    [Serializable]
    public class FXEX : Magic
    {
        /// <summary>
        /// ExORMag defaults to 1, a neutral multiplier.
        /// </summary>
        public int ExHitNumber;
        public float ExORMag = 1;
        
    }

    [Serializable]
    public class
        EnemyActionOption //敵の行動かつTOTALHITが2回以上で複数回行動するときに設定する
        {
            public bool Next = false;//先手判定
            public bool First = false;//追加攻撃か先攻か
        }

    [Serializable]
    public class MagicSlotData : MagicData
    {
        /// <summary>
        /// Per-slot state of a card; UID, EMAGICID and NewFlg come from the MagicData base.
        /// </summary>
        public COMDATA.COMMANDID cOMMANDID;
        public int Seq;//マスターの並び順
        public int Value;
        public int Count;
        public int Turn;
        public bool EmptyFlg;
        public bool AnimationFlg;//ドローしたカードをアニメーション再生するか、変更しない限りずっと再生する
        public CHAR.ECHARAID eCHARAID;
        public bool ex = false;

        /// <summary>
        /// Each slot starts with its own ExMagic instance, but Clone below shares it between the
        /// copy and the source.
        /// </summary>
        public ExMagic ExMagic = new ExMagic();

        /// <summary>
        /// -1 is the starting value, before any UID has been stored.
        /// </summary>
        public int OriginalUID = -1; //Try Get Change Cardのとき、最初に向かうカードのUIDをここに入れる。



        /// <summary>
        /// 複製し、複製先を返す
        /// </summary>
        /// <returns></returns>
        public MagicSlotData Clone()
        {
            // Shallow copy: value fields are independent, but ExMagic stays the same object, so
            // changing eSINGULAR or VALUE through the copy also changes the source.
            return (MagicSlotData)this.MemberwiseClone();
        }

    }

    [Serializable]
    public class ExMagic
    {
        /// <summary>
        /// The singular applied by UpdateSingular; NONE gives no effect and no rarity step.
        /// </summary>
        public ESINGULAR eSINGULAR;
        public int VALUE = 0;
    }

    /// <summary>
    /// Not marked Serializable, so Unity does not save it in assets or show it in the inspector; it
    /// pairs field magic data with a value and the Magic it belongs to.
    /// </summary>
    public class CmdFieldMagicData
    {
        public FieldMagicData fieldMagicData;
        public int EX_VALUE;
        public Magic Magic;
    }
    
}

namespace MAGIC
{
    [Serializable]
    public class MagicData
    {
        /// <summary>
        /// UID starts at 0 and is the identity MagicSlotData refers to through OriginalUID.
        /// </summary>
        public int UID = 0;
        public EMAGICID EMAGICID;
        public bool NewFlg;
    }
}

namespace MAGIC
{
    [Serializable]
    public class EnemyActionSequence
    {
        /// <summary>
        /// One step of an enemy action, covering movement, jump, camera and character shake, zoom,
        /// effect and sound, with DOTween ease and durations.
        /// </summary>
        public EENEMYACTIONSEQTYPE TYPE;
        public bool ACTION_FLG = true;
        public Sprite CHANGE_IMAGE;

        public List<EnemyTargetPOS> enemyTargetPOS;

        public float FX_DURATION = 0f;
        /// <summary>
        /// Linear by default, unlike EnemyFXTargetPOS, whose own ease defaults to InCirc.
        /// </summary>
        public DG.Tweening.Ease MOVE_TO_EASE = DG.Tweening.Ease.Linear;
        public float MOVE_DURATION = 0.5f;

        public float DURATION;

        public float JUMP_POWER = 0f;
        public int JUMP_COUNT;
        public float JUMP_DURATION;
        
        public bool CAMERA_SHAKE;
        public float CAMERA_SHAKE_STRENGTH;
        public int CAMERA_SHAKE_VIBERATION = 0;
        public float CAMERA_SHAKE_DURATION;
        
        public bool CHARA_SHAKE = false;
        public float CHARA_SHAKE_STRENGTH;
        public int CHARA_SHAKE_COUNT;
        public float CHARA_SHAKE_DURATION;

        public bool ZOOM = false;
        public bool ZOOM_CHANGE = false;
        public float ZOOMRATE = 3;
        public CUT.ProCameraData PROCAMERADATA;

        public GameObject FX;
        public EnemyFXTargetPOS FXTargetPOS;
        public bool FX_MOVE = false;

        public AudioClip SE;
        public AUDIO.ESE SE_DEFAULT;

    }

    [Serializable]
    public class EnemyFXTargetPOS
    {
        /// <summary>
        /// Three anchor and offset pairs (FROM, CENTER, TO) plus an ease and duration; by default
        /// the path starts at SELF and ends at TARGET, with the center offset by -150 on x.
        /// </summary>
        public EENEMYACTION_OFFSETPOS FX_OFFSETPOS_FROM = EENEMYACTION_OFFSETPOS.SELF;

        public Vector3 MOVE_FROM_POS = Vector3.zero;

        public float MOVE_CENTER_RANDOM = 0;
        public EENEMYACTION_OFFSETPOS FX_OFFSETPOS_CENTER = EENEMYACTION_OFFSETPOS.TARGET;
        public Vector3 MOVE_CENTER_POS = new Vector3(-150, 0, 0);

        public EENEMYACTION_OFFSETPOS FX_OFFSETPOS_TO = EENEMYACTION_OFFSETPOS.TARGET;
        public Vector3 MOVE_TO_POS = Vector3.zero;
        public DG.Tweening.Ease MOVE_TO_EASE = DG.Tweening.Ease.InCirc;

        public float DURATION = 0.15f;
    }

    [Serializable]
    public class EnemyTargetPOS
    {
        /// <summary>
        /// An anchor choice paired with a position vector for that anchor.
        /// </summary>
        public EENEMYACTION_OFFSETPOS eENEMYACTION_OFFSETPOS;
        public Vector3 MOVE_TO_POS;
    }
}
