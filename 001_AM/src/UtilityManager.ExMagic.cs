/*
 * Filters a list of candidate singular effects against one magic's properties and applies one
 * weighted random pick of them to a magic slot. CheckSelectSingular works on a copy of the list.
 * It removes candidates through a long ordered chain of rules built from the magic's type, main
 * kind, MP cost, power calc kind and sub kinds, plus buff/debuff value types looked up in
 * GameManager.Ins.buffDebuffMaster. It may also add entries, and it reports only whether any
 * candidate is left. SetExMagic turns each candidate's Prob into a weight and draws an index. It
 * then hands the pick to a per-effect setter or records its kind in magicSlotData.ExMagic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BU;
using CUT;
using DIFF;
using MAGIC;
using UnityEngine;

public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    /// <summary>
    /// Returns true when at least one candidate survives the filtering. The filtered list itself is
    /// not returned. When magicselect is true the result is always true: any count from 0 to 3 gets
    /// the three filler kinds added if they are absent, so an empty list ends with 3 entries. The
    /// ex flag only changes how MPCOST is judged for the MP candidate.
    /// </summary>
    public bool CheckSelectSingular(List<Singular> singulars, Magic magic, bool magicselect = false, bool ex = false)
    {
        // All removals and additions happen on this copy, so the caller's list is never changed.
        // Calling RemoveAll for a kind that is already gone does nothing, so the rules below can
        // overlap without effect.
        var tsinglars = new List<Singular>(singulars);

        //こんな条件あったら選ばれない
        if (magic.EMAGIC_POWER_CALC_KIND != EMAGIC_POWER_CALC_KIND.NONE)
        {
            // Any power calc kind other than NONE drops GAIN and both hit bonus candidates.
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.GAIN);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.FIRST_HIT_BONUS);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.LAST_HIT_BONUS);
        }
        //こんな条件あったら選ばれない
        if (magic.TYPE == EMAGICTYPE.SPCIAL)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.GAIN);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.FIRST_HIT_BONUS);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.LAST_HIT_BONUS);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.EX_ACTION_BLOCK);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.EX_ACTION_MAGIC);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.EX_ACTION_NORMAL);
        }
        //こんな条件あったら選ばれない
        if (magic.MAGICKINDs.Count((s)=>s.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_ELEMENT) != 0 ||
            magic.MAGICKINDs.Count((s)=>s.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND) != 0 ||
            magic.MAGICKINDs.Count((s)=>s.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP) != 0)
        {
            // A magic with any of the three add-cards-to-deck-top sub kinds can keep only
            // EX_ACTION_MAGIC among the ex-action candidates. Every other magic can keep only
            // EX_ACTION_BLOCK and EX_ACTION_NORMAL (else branch). So each magic offers at most one
            // of the two families.
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.EX_ACTION_BLOCK);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.EX_ACTION_NORMAL);
        }
        else
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.EX_ACTION_MAGIC);
        }
        if (magic.EXACTION != EEXACTION.NONE)
        {
            // A magic that already has an EXACTION loses all three ex-action candidates, whichever
            // branch above ran.
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.EX_ACTION_BLOCK);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.EX_ACTION_MAGIC);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.EX_ACTION_NORMAL);
        }

        IsCLEARCUT(ECUTID.CLEAR_FLG_M00);

        //支援ブロックなら協力バフからランダム
        if (magic.TYPE == EMAGICTYPE.SUPPORT && magic.MAIN_MAGICKIND != EMAGICKIND.HEAL)
        {
            // A SUPPORT magic whose main kind is not HEAL loses POWER here, before the pow check
            // below. For example, SUPPORT with main kind SKILL sets pow to true, but POWER is
            // already gone.
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.POWER);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.GAIN);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.FIRST_HIT_BONUS);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.LAST_HIT_BONUS);
        }

        // POWER survives only for HEAL, SKILL or REBORN main kinds, or when the special magic's
        // calc type is PowerAddition. The earlier support rule still applies first.
        bool pow = false;
        if ((magic.MAIN_MAGICKIND == EMAGICKIND.HEAL || magic.MAIN_MAGICKIND == EMAGICKIND.SKILL || magic.MAIN_MAGICKIND == EMAGICKIND.REBORN))
        {
            pow = true;
        }
        else if (magic.specialMagic.cALCTYPE == ECALCTYPE.PowerAddition)
        {
            pow = true;
        }
        if (!pow)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.POWER);
        }

        //スペマジなら追加のフィーバーサイクルなどのチェック式削る
        if (magic.TYPE == EMAGICTYPE.SPCIAL)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.GAIN);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.FIRST_HIT_BONUS);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.LAST_HIT_BONUS);
        }

        //支援ブロックなら追加のフィーバーサイクルなどのチェック式削る
        if (magic.TYPE == EMAGICTYPE.SUPPORT && magic.MAIN_MAGICKIND != EMAGICKIND.HEAL)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.GAIN);
        }

        //ブロック以外なら消す
        if (magic.MAIN_MAGICKIND != EMAGICKIND.BLOCK)
        {
            // The block-specific buff and debuff candidates, including DEBUFF_CLEAR, stay only
            // when the main kind is BLOCK.
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.BUFF_RALLY);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.BUFF_BLOCK);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.BUFF_HEAL);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.BUFF_DODGE);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.DEBUFF_BLOCK);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.DEBUFF_CLEAR);
        }

        //MP消費MAX以外はなし
        if (magic.MPCOST < 2)
        {
            // Combined with the BLOCK-only rule above, DEBUFF_CLEAR can survive only on a BLOCK
            // magic with MPCOST of at least 2. BUFF_CLEAR needs an ATTACK magic with MPCOST of at
            // least 2, and the next rule also removes it for any power calc kind other than NONE.
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.BUFF_CLEAR);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.DEBUFF_CLEAR);
        }
        else if (magic.MAIN_MAGICKIND != EMAGICKIND.ATTACK)
        {
            //バフクリアは最大MP＆攻撃以外なし
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.BUFF_CLEAR);
        }

        if (magic.EMAGIC_POWER_CALC_KIND != EMAGIC_POWER_CALC_KIND.NONE)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.BUFF_CLEAR);
        }

        //exの場合はMAX以外にMPに比例を増やさない(MAXにはある)
        if (ex)
        {
            // With ex set, the cost is judged one higher, so only MPCOST 0 or below drops MP. For
            // example, MPCOST 1 becomes 2, so MP is kept on the ex path. The non-ex branch below
            // would remove MP for that same cost.
            if ((magic.MPCOST+1)<2)
            {
                tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.MP);
            }

            //対象のMP比例
            if(magic.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
            {
                // Magic whose damage scales with the target's MP never keeps the MP candidate, on
                // either path.
                tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.MP);
            }
        }
        else if (magic.MPCOST < 2 || magic.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
        {
            //MAX以外は出さない
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.MP);
        }

        // These flags start false and are shared across every sub kind in the loop, so a later sub
        // kind can overwrite what an earlier one set. bstun is set only by stun-probability
        // debuffs outside the five listed IDs.
        bool bstun = false, bbuff = false, bdebuff = false;
        foreach (var sub in magic.MAGICKINDs)
        {
            switch (sub.eMAGIC_SUB_KIND)
            {
                // A magic that already clears buffs or debuffs through a sub kind loses the
                // matching clear candidate.
                case EMAGIC_SUB_KIND.BUFF_CLEAR:
                    tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.BUFF_CLEAR);
                    break;
                case EMAGIC_SUB_KIND.DEBUFF_CLEAR:
                    tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.DEBUFF_CLEAR);
                    break;
                case EMAGIC_SUB_KIND.BUFF:
                case EMAGIC_SUB_KIND.SELF_BUFF:
                case EMAGIC_SUB_KIND.SELF_BUFF_ALL:
                    // Two passes over the same IDs. The first sets bbuff for plain stat-style
                    // buffs. The second resets bbuff to false if any ID in this sub kind has one
                    // of the listed special value types or one of the two listed IDs. For example,
                    // a sub kind with an ATK buff and a DODGE_STAY buff ends with bbuff false, and
                    // a later sub kind with an ATK buff sets it true again.
                    if (sub.BUFFDEBUFFIDs != null && sub.BUFFDEBUFFIDs.Count > 0)
                    {
                        foreach (var bd in sub.BUFFDEBUFFIDs)
                        {
                            // List.Find returns null when no master entry matches, so every listed
                            // ID is expected to exist in the buff/debuff master.
                            EVALUTYPE_BUFFDEBUFF type = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find((b) => b.ID == bd.EBUFFDEBUFFID).vALUTYPE;
                            switch (type)
                            {
                                case EVALUTYPE_BUFFDEBUFF.DEBUFF_BLOCK:
                                    tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.DEBUFF_BLOCK);
                                    break;
                                case EVALUTYPE_BUFFDEBUFF.ATK:
                                case EVALUTYPE_BUFFDEBUFF.DEF:
                                case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                case EVALUTYPE_BUFFDEBUFF.CRITICAL:
                                case EVALUTYPE_BUFFDEBUFF.DODGE:
                                case EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN:
                                case EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                case EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                    bbuff = true;
                                    break;
                            }
                        }
                        foreach (var bd in sub.BUFFDEBUFFIDs){
                            BuffDebuff b = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find((b) => b.ID == bd.EBUFFDEBUFFID);
                            EVALUTYPE_BUFFDEBUFF type = b.vALUTYPE;
                            switch (type)
                            {
                                case EVALUTYPE_BUFFDEBUFF.EXATTACK_GEMINI:
                                case EVALUTYPE_BUFFDEBUFF.SATANSOUL:
                                case EVALUTYPE_BUFFDEBUFF.REBELLION:
                                case EVALUTYPE_BUFFDEBUFF.WATERHRLF:
                                case EVALUTYPE_BUFFDEBUFF.WATERHRLF_ONCE:
                                case EVALUTYPE_BUFFDEBUFF.ELECCHARGE:
                                case EVALUTYPE_BUFFDEBUFF.EXATTACK_ELFMAN:
                                case EVALUTYPE_BUFFDEBUFF.EXATTACK_THUNDER:
                                case EVALUTYPE_BUFFDEBUFF.EXATTACK_CANA:
                                case EVALUTYPE_BUFFDEBUFF.AEGISHRLF_ONCE:
                                case EVALUTYPE_BUFFDEBUFF.DODGE_STAY:
                                    bbuff = false;
                                    break;
                            }


                            // This check goes by exact ID rather than value type, so the two
                            // listed filter IDs reset bbuff whatever their value type is.
                            switch (b.ID)
                            {
                                case EBUFFDEBUFFID.BD_CRIFILTER_UP_030:
                                case EBUFFDEBUFFID.BD_CRIFILTER_UP_050:
                                    bbuff = false;
                                    break;
                            }

                        }
                    }
                    break;
                // Stat and damage-over-time debuffs set bdebuff. Stun-probability debuffs set
                // bstun only when their ID is not one of the five listed.
                case EMAGIC_SUB_KIND.DEBUFF:
                    foreach (var bd in sub.BUFFDEBUFFIDs)
                    {
                        BuffDebuff b = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find((b) => b.ID == bd.EBUFFDEBUFFID);
                        EVALUTYPE_BUFFDEBUFF type = b.vALUTYPE;
                        switch (type)
                        {
                            case EVALUTYPE_BUFFDEBUFF.ATK:
                            case EVALUTYPE_BUFFDEBUFF.DEF:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_STARQUAKE:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_FREEZE:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_GASH:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_WHIRLWIND:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER:
                            case EVALUTYPE_BUFFDEBUFF.FROSTBITE:
                                bdebuff = true;
                                break;
                            case EVALUTYPE_BUFFDEBUFF.STUN_PROB:
                                switch (b.ID)
                                {
                                    case EBUFFDEBUFFID.BD_ATK_STUN:
                                    case EBUFFDEBUFFID.BD_ATK_STUN_050:
                                    case EBUFFDEBUFFID.BD_ATK_STUN_100:
                                    case EBUFFDEBUFFID.BD_DEF_STUN_100:
                                    case EBUFFDEBUFFID.BD_SUP_STUN_100:
                                        break;
                                    default:
                                        bstun = true;
                                        break;
                                }
                                break;
                        }
                    }

                    break;
            }
        }

        // BUFF_CLEAR is dropped for a magic with any plain buff or debuff, a positive
        // CRITICAL_PROB, or RANGE set.
        if (bdebuff || bbuff || magic.CRITICAL_PROB > 0 || magic.RANGE)
        {
            //バフまたはデバフがあるブロックには発生しない
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.BUFF_CLEAR);
        }
        if (bbuff)
        {
            //バフがあるブロックには発生しない
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.DEBUFF_BLOCK);
        }

        // These checks use the flag values after the loop, so a buff that was reset to false by
        // the second pass also loses BUFF_TURN and BUFF_VALUE here.
        if (!bbuff)
        {
            //バフがあるブロック以外なら次回入力バフは削除
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.BUFF_TURN);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.BUFF_VALUE);
        }

        if (!bdebuff)
        {
            //デバフがあるブロック以外なら次回入力デバフは削除
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.DEBUFF_TURN);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.DEBUFF_VALUE);
        }

        // The invalid-block-break candidate needs a BLOCK_BREAK sub kind. FindIndex returning -1
        // means none was found, and the half variant below follows the same rule.
        if (magic.MAGICKINDs.FindIndex((k) => k.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BLOCK_BREAK) == -1)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.INVALID_BLOCK_BREAK);
        }

        if (magic.MAGICKINDs.FindIndex((k) => k.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BLOCK_BREAK_HALF) == -1)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.INVALID_BLOCK_BREAK_HALF);
        }

        // For these two magic IDs, CRITICAL is removed and EXATTACK_SWORD_ERZA is kept; every
        // other ID loses EXATTACK_SWORD_ERZA. The next pair works the same way for
        // EXATTACK_SWORD_ICE. So MG_Bulkarmor keeps ERZA but loses ICE at the else branch below.
        if (magic.ID == EMAGICID.MG_SwordofTeningu_Ryoran || magic.ID == EMAGICID.MG_Bulkarmor)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.CRITICAL);
        }
        else
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.EXATTACK_SWORD_ERZA);
        }

        if (magic.ID == EMAGICID.MG_SwordHyouryuNo || magic.ID == EMAGICID.MG_SwordMaho)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.CRITICAL);
        }
        else
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.EXATTACK_SWORD_ICE);
        }

        // This second pass runs after the turn/value removals, so it can put a turn candidate back
        // in with Prob 1.
        bool frost = false;
        foreach (var sub in magic.MAGICKINDs)
        {
            switch (sub.eMAGIC_SUB_KIND)
            {
                case EMAGIC_SUB_KIND.DEBUFF:
                    foreach (var bd in sub.BUFFDEBUFFIDs)
                    {
                        BuffDebuff b = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find((b) => b.ID == bd.EBUFFDEBUFFID);
                        EVALUTYPE_BUFFDEBUFF type = b.vALUTYPE;
                        switch (type)
                        {
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_STARQUAKE:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_FREEZE:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_GASH:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_WHIRLWIND:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER:
                            case EVALUTYPE_BUFFDEBUFF.FROSTBITE:
                                // Despite its name, frost is set for any damage-over-time debuff
                                // except FROSTBITE. A magic whose only such debuff is FROSTBITE
                                // leaves frost false.
                                if (b.vALUTYPE != EVALUTYPE_BUFFDEBUFF.FROSTBITE)
                                    frost = true;
                                if (!bdebuff)
                                {
                                    bdebuff = true;
                                    var s = new Singular() { eSINGULAR = ESINGULAR.DEBUFF_TURN, Prob = 1f };
                                    tsinglars.Add(s);
                                }
                                break;
                        }
                    }
                    break;
                case EMAGIC_SUB_KIND.BUFF:
                case EMAGIC_SUB_KIND.SELF_BUFF:
                    foreach (var bd in sub.BUFFDEBUFFIDs)
                    {
                        // Covers BUFF and SELF_BUFF but not SELF_BUFF_ALL. For example, a BUFF sub
                        // kind holding WATERHRLF had bbuff reset to false and BUFF_TURN removed
                        // above. Here it sets bbuff back to true and adds BUFF_TURN with Prob 1,
                        // while BUFF_VALUE stays removed.
                        EVALUTYPE_BUFFDEBUFF type = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find((b) => b.ID == bd.EBUFFDEBUFFID).vALUTYPE;
                        switch (type)
                        {
                            case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_ICE:
                            case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_TENRIN:
                            case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_YUZETSU:
                            case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_NAKAGAMI:
                            case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_RED:
                            case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_BLACK:
                            case EVALUTYPE_BUFFDEBUFF.EXATTACK_GEMINI:
                            case EVALUTYPE_BUFFDEBUFF.REBELLION:
                            case EVALUTYPE_BUFFDEBUFF.WATERHRLF:
                            case EVALUTYPE_BUFFDEBUFF.EXATTACK_ELFMAN:
                            case EVALUTYPE_BUFFDEBUFF.EXATTACK_THUNDER:
                            case EVALUTYPE_BUFFDEBUFF.EXATTACK_CANA:
                            case EVALUTYPE_BUFFDEBUFF.DODGE_STAY:
                                if (!bbuff)
                                {
                                    bbuff = true;
                                    var s = new Singular() { eSINGULAR = ESINGULAR.BUFF_TURN, Prob = 1f };
                                    tsinglars.Add(s);
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        // STATUS_EFFECT_DAMAGE_PLUS is offered only when frost is set. When it is offered,
        // DEBUFF_VALUE, GAIN and CRITICAL are removed instead.
        if (!frost)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.STATUS_EFFECT_DAMAGE_PLUS);
        }
        else
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.DEBUFF_VALUE);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.GAIN);
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.CRITICAL);
        }

        // DEBUFF_PROB needs a stun debuff whose ID was not in the excluded list.
        if (!bstun)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.DEBUFF_PROB);
        }
            
        // Applied after the per-ID sword rules, so CRITICAL is removed for any non-ATTACK magic
        // whichever ID it has.
        if(magic.MAIN_MAGICKIND != EMAGICKIND.ATTACK)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.CRITICAL);
        }

        // PRELAOD is offered only when MPCOST is exactly 1.
        if(magic.MPCOST != 1)
        {
            tsinglars.RemoveAll((sg) => sg.eSINGULAR == ESINGULAR.PRELAOD);
        }

        //初期値は選択肢無しで修正
        if(tsinglars.Count <= 3 && magicselect)
        {
            // Each filler gets its own Singular with Prob 1 and is added only when its kind is
            // missing. With 3 survivors, the list can grow to as many as 6.
            var sin = new Singular();

            //選択肢追加
            if(tsinglars.FindIndex((s)=>s.eSINGULAR == ESINGULAR.BUFF_DODGE) == -1){
                sin.Prob = 1f;
                sin.eSINGULAR = ESINGULAR.BUFF_DODGE;
                tsinglars.Add(sin);
            }
            if (tsinglars.FindIndex((s) => s.eSINGULAR == ESINGULAR.BUFF_HEAL) == -1)
            {
                sin = new Singular();
                sin.Prob = 1f;
                sin.eSINGULAR = ESINGULAR.BUFF_HEAL;
                tsinglars.Add(sin);
            }
            if (tsinglars.FindIndex((s) => s.eSINGULAR == ESINGULAR.BUFF_CRITICAL) == -1)
            {
                sin = new Singular();
                sin.Prob = 1f;
                sin.eSINGULAR = ESINGULAR.BUFF_CRITICAL;
                tsinglars.Add(sin);
            }
        }

        // Reached with 0 only when magicselect is false, because the filler block never leaves the
        // list empty.
        if (tsinglars.Count == 0) {

            return false;
        }
        return true;
    }


    /// <summary>
    /// 選ばれたエキマジ効果をセットする
    /// </summary>
    public int SetExMagic(List<Singular> singulars, MagicSlotData magicSlotData, Magic BaseMagic, bool NoMiss = false,float missrate=0)
    {
        // Stays 0 unless POWER is chosen, in which case it holds SetExMagicForPower's result.
        // Callers cannot tell a miss from a non-POWER pick by this value.
        var ret = 0;
        Debug.Log("==> Call SetExMagic Singular");

        // A null or empty list returns 0 with the slot untouched, before any draw.
        if (singulars == null || singulars.Count == 0)
        {
            return ret;
        }

        //-　エキマジ効果を選ぶために発生率情報を、Choose関数に渡しますできる形式にする
        List<float> probs = new List<float>();
        // -1 marks no pick, the same value the chooser functions return on a miss.
        int idx = -1;
        foreach (var w in singulars)
        {
            // Weights are added in list order, so the drawn index points straight back into
            // singulars.
            float f = w.Prob;
            probs.Add(f);
        }

        // -　エキマジ効果を選択　指定された発生確率によって選ばれなかったエラーを返します

        //必ずあたる効果の場合は抽選をスルー
        if (NoMiss)
        {
            // With NoMiss the plain Choose is used and missrate is ignored. Otherwise
            // ChooseWithMiss takes missrate as well. A -1 from either call is handled next.
            idx = SingletonMonoBehaviour<UtilityManager>.Ins.Choose(probs);
        }
        else
        {
            idx = SingletonMonoBehaviour<UtilityManager>.Ins.ChooseWithMiss(probs, missrate);
        }
        if (idx == -1)
        {
            // On a miss nothing in magicSlotData changes and 0 is returned.
            Debug.Log("==> Call SetExMagic　抽選はずれ");
            //- 抽選に失敗した場合はなにもせずに戻ります
            return ret;
        }
        // idx is used unchecked against the list, relying on the chooser returning only -1 or a
        // valid position.
        Singular selectsin = singulars[idx];
        Debug.Log("==> Call Singular ID + " + selectsin.eSINGULAR.ToString());

         // GAIN・MP・POWERもしくはバフ効果・EXアクション効果はここで決定する必要があるので別で処理

         //-　それ以外の効果は　杖の選ぶ（１効果しかない）効果が選ばれたかだけを番号で記録しとき
        switch (selectsin.eSINGULAR)
        {
            // GAIN, MP, POWER and the two hit bonus kinds each go to a dedicated setter that works
            // on the slot and the base magic. Only POWER also gets the chosen Singular and
            // produces a return value.
            case ESINGULAR.GAIN:
                SetExMagicForGain(magicSlotData, BaseMagic);
                break;
            case ESINGULAR.MP:
                SetExMagicForMp(magicSlotData, BaseMagic);
                break;
            case ESINGULAR.POWER:
                ret = SetExMagicForPower(magicSlotData, BaseMagic, selectsin);
                break;
            case ESINGULAR. FIRST_HIT_BONUS:
                SetExMagicForFIRST_HIT_BOUNUS(magicSlotData, BaseMagic);
                break;
            case ESINGULAR.LAST_HIT_BONUS:
                SetExMagicForLAST_HIT_BOUNUS(magicSlotData, BaseMagic);
                break;
            // NONE is a valid pick that leaves ExMagic unchanged.
            case ESINGULAR.NONE:
                break;
            default:
                // Every other kind is recorded only as its enum value in the slot's ExMagic. Any
                // effect detail is not stored here.
                magicSlotData.ExMagic.eSINGULAR = selectsin.eSINGULAR;
                break;
        }
        // Logs the slot's final ExMagic kind. After a dedicated setter runs, this can still be the
        // value from before the call.
        Debug.Log("////" + magicSlotData.ExMagic.eSINGULAR.ToString());
        return ret;
    }
}
