/*
 * Prunes a list of Singular entries in place so that only kinds that fit a given Magic remain, and
 * returns nothing. The Magic's type, main kind, power calculation kind, MP cost, ID and sub kinds
 * each decide which kinds are removed. Two scans over the magic's sub kinds look up each buff or
 * debuff in the GameManager buff-debuff master. The first scan sets the buff, debuff and
 * penetration flags that drive later removals. The second scan may add a DEBUFF_TURN or BUFF_TURN
 * entry of its own. When magicselect is set and three or fewer entries remain, BUFF_DODGE,
 * BUFF_HEAL and BUFF_CRITICAL are added as padding, and then up to two kinds named by outsingulars
 * are dropped.
 */
using BU;
using CUT;
using DIFF;
using MAGIC;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    /// <summary>
    /// The caller's list is changed directly and the method returns nothing. ex relaxes the MP cost
    /// threshold. magicselect turns on the padding at the end. Only the first two entries of
    /// outsingulars are read.
    /// </summary>
    public void SelectSingular(List<Singular> singulars, Magic magic, bool magicselect = false, List<Singular> outsingulars = null, bool ex = false)
    {
        // powerCalculation
        if (magic.EMAGIC_POWER_CALC_KIND != EMAGIC_POWER_CALC_KIND.NONE)
        {
            // A power calculation kind means gain and hit bonus entries do not apply, so all
            // entries of these three kinds are removed.
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.GAIN);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.FIRST_HIT_BONUS);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.LAST_HIT_BONUS);
        }

        // SPCIAL magic drops the same three kinds as above and also all three EX_ACTION kinds,
        // whatever the deck-top check below decides.
        if (magic.TYPE == EMAGICTYPE.SPCIAL)
        {
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.GAIN);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.FIRST_HIT_BONUS);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.LAST_HIT_BONUS);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.EX_ACTION_BLOCK);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.EX_ACTION_MAGIC);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.EX_ACTION_NORMAL);
        }


        // Exactly one branch runs. If any deck-top sub kind is present, only EX_ACTION_MAGIC can
        // survive; otherwise only EX_ACTION_BLOCK and EX_ACTION_NORMAL can.
        if (magic.MAGICKINDs.Count(s => s.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_ELEMENT) != 0 ||
             magic.MAGICKINDs.Count(s => s.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND) != 0 ||
             magic.MAGICKINDs.Count(s => s.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP) != 0 )
        {
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.EX_ACTION_BLOCK);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.EX_ACTION_NORMAL);
        }
        else
        {
            // exactionはパック状態では出さないのでそれの消去

            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.EX_ACTION_MAGIC);
        }

        // Any EXACTION value removes all three EX_ACTION kinds, which overrides the choice made
        // just above.
        if (magic.EXACTION != EEXACTION.NONE)
        {
            // exactionはesingular.ex_actionを出すのでそれ以外は排除


            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.EX_ACTION_BLOCK);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.EX_ACTION_MAGIC);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.EX_ACTION_NORMAL);
        }

        // clear条件登場
        IsCLEARCUT(ECUTID.CLEAR_FLG_M00);



        //サポートでホイミ以外はBUFF,DEBUFFが被っているので省く
        if (magic.TYPE == EMAGICTYPE.SUPPORT && magic.MAIN_MAGICKIND != EMAGICKIND.HEAL)
        {
            // POWER, GAIN and both hit bonuses are removed for every SUPPORT magic except those
            // whose main kind is HEAL.
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.POWER);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.GAIN);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.FIRST_HIT_BONUS);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.LAST_HIT_BONUS);
        }

        //バフブロック以外で出すのはおかしな汁でイレース
        bool boolbuff = false; // 素難や化身等一部バフでは条件付きで出したいので除くリストをおく
        // These flags are reset before the first sub kind scan, so only that scan decides their
        // values.
        bool booldebuff = false;
        bool boolpenetration = false;
        // POWER survives only for BLOCK, ATTACK, SUB or BUFF main kinds, or when the special magic
        // uses PowerAddition.
        if (magic.MAIN_MAGICKIND != EMAGICKIND.BLOCK && magic.MAIN_MAGICKIND != EMAGICKIND.ATTACK && magic.MAIN_MAGICKIND != EMAGICKIND.SUB && magic.MAIN_MAGICKIND != EMAGICKIND.BUFF && magic.specialMagic.cALCTYPE != ECALCTYPE.PowerAddition)
        {
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.POWER);
        }

        if (ex)
        {
            // With ex the test is MPCOST + 1 < 2, that is MPCOST below 1. For example, a cost of 1
            // keeps MP here (1 + 1 = 2 is not below 2), while the non-ex branch removes it (1 <
            // 2).
            if (magic.MPCOST + 1 < 2) singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.MP);
            // MP-based damage drops the MP entry whatever the cost.
            if (magic.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE) singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.MP);
        }
        else
        {
            if (magic.MPCOST < 2 || magic.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
                singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.MP);
        }

        // Buff and debuff block, heal, dodge, rally and clear entries are kept only for BLOCK or
        // DEBUFF main kinds.
        if (magic.MAIN_MAGICKIND != EMAGICKIND.BLOCK && magic.MAIN_MAGICKIND != EMAGICKIND.DEBUFF)
        {
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_BLOCK);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_HEAL);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_DODGE);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_RALLY);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_BLOCK);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_CLEAR);
        }

        // Below cost 2 both clear kinds go. From cost 2 up, BUFF_CLEAR stays only for ATTACK, and
        // the checks below can still remove it.
        if (magic.MPCOST < 2)
        {
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_CLEAR);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_CLEAR);
        }
        else if (magic.MAIN_MAGICKIND != EMAGICKIND.ATTACK)
        {
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_CLEAR);
        }

        // バフ、デバフ可能になる攻撃魔法は解除の表示はおかしいので消す
        if (magic.MAIN_MAGICKIND == EMAGICKIND.ATTACK && magic.EMAGIC_POWER_CALC_KIND != EMAGIC_POWER_CALC_KIND.NONE)
        {
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_CLEAR);
        }


        // Reset before the first scan so that only the sub kinds below decide these flags.
        boolbuff = false;
        booldebuff = false;
        boolpenetration = false;

        // First scan. For each sub kind it sets boolbuff, booldebuff and boolpenetration, and the
        // removals after the loop depend on them.
        foreach (MagicSubKindData mdat in magic.MAGICKINDs)
        {
            EMAGIC_SUB_KIND magictype = mdat.eMAGIC_SUB_KIND;
            switch (magictype)
            {
                // A magic that itself clears buffs or debuffs drops the matching clear entry.
                case EMAGIC_SUB_KIND.BUFF_CLEAR:
                    singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_CLEAR);
                    break;

                case EMAGIC_SUB_KIND.DEBUFF_CLEAR:
                    singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_CLEAR);
                    break;

                case EMAGIC_SUB_KIND.BUFF:
                case EMAGIC_SUB_KIND.SELF_BUFF:
                case EMAGIC_SUB_KIND.SELF_BUFF_ALL:

                    // Buff sub kinds with a null or empty buff list are skipped. The DEBUFF case
                    // below has no such check.
                    if (mdat.BUFFDEBUFFIDs != null && mdat.BUFFDEBUFFIDs.Count > 0)
                    {
                        // バフブロックを出すかどうか
                        foreach (BuffDebuffIndividualData bd in mdat.BUFFDEBUFFIDs)
                        {
                            // Looks up the master BuffDebuff whose ID matches this entry and reads
                            // its value type.
                            var buff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == bd.EBUFFDEBUFFID);
                            var flg = buff.vALUTYPE;
                            //ATK,DEF,BLOCK,CRITICAL,DODGE,CHAINFX,CRITICALFX
                            switch (flg)
                            {
                                // A buff that carries a debuff block makes the separate
                                // DEBUFF_BLOCK entry redundant.
                                case EVALUTYPE_BUFFDEBUFF.DEBUFF_BLOCK:
                                    singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_BLOCK);
                                    break;
                                case EVALUTYPE_BUFFDEBUFF.ATK:
                                case EVALUTYPE_BUFFDEBUFF.DEF:
                                case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                case EVALUTYPE_BUFFDEBUFF.CRITICAL:
                                case EVALUTYPE_BUFFDEBUFF.DODGE:
                                case EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                case EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                    // Any plain stat-type buff marks the magic as buffing.
                                    boolbuff = true;
                                    break;

                            }
                        }

                        //解除を出すかどうか
                        foreach (BuffDebuffIndividualData bd in mdat.BUFFDEBUFFIDs)
                        {
                            var buff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == bd.EBUFFDEBUFFID);
                            var flg = buff.vALUTYPE;
                            switch (flg)
                            {
                                case EVALUTYPE_BUFFDEBUFF.EXATTACK_GEMINI:
                                case EVALUTYPE_BUFFDEBUFF.SATANSOUL:
                                case EVALUTYPE_BUFFDEBUFF.REBELLION:
                                case EVALUTYPE_BUFFDEBUFF.WATERHRLF:
                                case EVALUTYPE_BUFFDEBUFF.WATERHRLF_ONCE:
                                case EVALUTYPE_BUFFDEBUFF.ELECCHARGE: // エルフマンEX除外用
                                case EVALUTYPE_BUFFDEBUFF.EXATTACK_ELFMAN:
                                case EVALUTYPE_BUFFDEBUFF.EXATTACK_THUNDER:
                                case EVALUTYPE_BUFFDEBUFF.EXATTACK_CANA:
                                case EVALUTYPE_BUFFDEBUFF.AEGISHRLF_ONCE:
                                case EVALUTYPE_BUFFDEBUFF.DODGE_STAY:
                                    boolbuff = false;
                                    break;
                            }
                            // These two rally buff IDs also clear boolbuff, whatever their value
                            // type is.
                            switch (buff.ID)
                            {
                                case EBUFFDEBUFFID.BD_RALLY_ALL_BUFF_SELF:
                                case EBUFFDEBUFFID.BD_RALLY_ALL_BUFF_SELF1:
                                    boolbuff = false;
                                    break;
                            }
                        }
                    }


                    break;

                // DEBUFF sub kinds read their buff list without a null check.
                case EMAGIC_SUB_KIND.DEBUFF:
                    // バフブロックを出すかどうか
                    foreach (BuffDebuffIndividualData bd in mdat.BUFFDEBUFFIDs)
                    {
                        BuffDebuff buff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == bd.EBUFFDEBUFFID);
                        var flg = buff.vALUTYPE;
                        //ATK,DEF,BLOCK,CRITICAL,DODGE,CHAINFX,CRITICAL_FX
                        switch (flg)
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

                                // Stat, damage-rate, damage-over-time and frostbite debuffs mark
                                // the magic as debuffing.
                                booldebuff = true;
                                break;

                            // For stun probability, only the listed IDs leave boolpenetration
                            // unchanged. Any other stun ID sets it, which keeps DEBUFF_PROB at the
                            // check further down.
                            case EVALUTYPE_BUFFDEBUFF.STUN_PROB:
                                {
                                    var buffId = buff.ID;
                                    switch (buffId)
                                    {
                                        case EBUFFDEBUFFID.BD_MAG_STUN_100:
                                        case EBUFFDEBUFFID.BD_ATK_DEF_STUN_100:
                                        case EBUFFDEBUFFID.BD_DEF_ATK_STUN_100:
                                        case EBUFFDEBUFFID.BD_ATK_STUN_100:
                                        case EBUFFDEBUFFID.BD_DEF_STUN_100:
                                        case EBUFFDEBUFFID.BD_SUP_STUN_100:

                                            break;
                                        default:
                                            boolpenetration = true;
                                            break;
                                    }
                                }
                                break;
                        }

                    }

                    break;


            }
        }

        // Debuffing, buffing, a nonzero critical chance or a range flag each rule out the buff
        // clear entry.
        if (booldebuff || boolbuff || magic.CRITICAL_PROB > 0 || magic.RANGE == true)
        {
            //バフ以外ならバフ解除の表示はおかしいので消す
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_CLEAR);
        }

        // A buffing magic drops DEBUFF_BLOCK.
        if (boolbuff)
        {
            // バフブロックを出すかどうか
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_BLOCK);
        }

        // Without the buff flag, buff turn and value entries are removed.
        if (!boolbuff)
        {
            //解除を出すかどうか
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_TURN);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_VALUE);
        }
        // The same rule applies to debuffs. The second scan can add a DEBUFF_TURN back afterwards.
        if (!booldebuff)
        {
            //解除を出すかどうか
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_TURN);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_VALUE);
        }

        // FindIndex returns -1 when no sub kind matches. The block-break invalid entries stay only
        // when the magic actually has that sub kind.
        if (magic.MAGICKINDs.FindIndex(k => k.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BLOCK_BREAK) == -1)
        {
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.INVALID_BLOCK_BREAK);
        }
        if (magic.MAGICKINDs.FindIndex(k => k.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BLOCK_BREAK_HALF) == -1)
        {
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.INVALID_BLOCK_BREAK_HALF);
        }

        // Each ID falls into exactly one branch of each switch. MG_SwordofTeningu_Ryoran, for
        // example, loses CRITICAL here and EXATTACK_SWORD_ICE in the next switch's default.
        switch (magic.ID)
        {
            case EMAGICID.MG_SwordofTeningu_Ryoran:
            case EMAGICID.MG_Bulkarmor:
                singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.CRITICAL);
                break;
            default:
                singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.EXATTACK_SWORD_ERZA);
                break;
        }

        // The listed IDs lose CRITICAL, and every other ID loses EXATTACK_SWORD_ICE.
        switch (magic.ID)
        {
            case EMAGICID.MG_O_Dimension_Ice:
            case EMAGICID.MG_EXjet:
                singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.CRITICAL);

                break;

            default:
                singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.EXATTACK_SWORD_ICE);
                break;
        }

        //ラクサス条件での状態異常魔法
        bool stdebuffaddflg = false;

        // Second scan, using the flags as the first scan left them. It can add entries that the
        // earlier removals had cleared.
        foreach (MagicSubKindData mdat in magic.MAGICKINDs)
        {
            EMAGIC_SUB_KIND magictype = mdat.eMAGIC_SUB_KIND;
            switch (magictype)
            {
                case EMAGIC_SUB_KIND.DEBUFF:
                    // バフブロックを出すかどうか
                    foreach (BuffDebuffIndividualData bd in mdat.BUFFDEBUFFIDs)
                    {
                        BuffDebuff buff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == bd.EBUFFDEBUFFID);
                        var flg = buff.vALUTYPE;

                        switch (flg)
                        {
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_STARQUAKE:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_FREEZE:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_GASH:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_WHIRLWIND:
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER:
                            case EVALUTYPE_BUFFDEBUFF.FROSTBITE:
                                // FROSTBITE passes through this case, but only the other
                                // damage-over-time types set stdebuffaddflg.
                                if (buff.vALUTYPE != EVALUTYPE_BUFFDEBUFF.FROSTBITE)stdebuffaddflg = true;

                                // Adds a single DEBUFF_TURN with Prob 1 and sets booldebuff, so
                                // later entries in the scan add no second one.
                                if (!booldebuff)
                                {
                                    // 状態異常付与魔法だがデバフを持たない場合正しく表示されないので付与する

                                    booldebuff = true;
                                    Singular insg = new Singular();
                                    insg.eSINGULAR = ESINGULAR.DEBUFF_TURN;
                                    insg.Prob = 1;
                                    singulars.Add(insg);
                                }
                                break;
                        }
                    }
                    break;
                // SELF_BUFF_ALL is not handled in this scan, unlike the first one.
                case EMAGIC_SUB_KIND.BUFF:
                case EMAGIC_SUB_KIND.SELF_BUFF:
                    foreach (BuffDebuffIndividualData bd in mdat.BUFFDEBUFFIDs)
                    {
                        var buff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == bd.EBUFFDEBUFFID);
                        var flg = buff.vALUTYPE;
                        switch (flg)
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
                                // The kinds that cleared boolbuff in the first scan land here and
                                // get one BUFF_TURN with Prob 1. BUFF_VALUE, which was removed at
                                // the !boolbuff check, is not added back.
                                if (!boolbuff)
                                {
                                    // buffで条件を達しているのにboolbuffがfalseだと正しく説明されないため

                                    boolbuff = true;
                                    Singular insg = new Singular();
                                    insg.eSINGULAR = ESINGULAR.BUFF_TURN;
                                    insg.Prob = 1;
                                    singulars.Add(insg);
                                }
                                break;

                        }
                    }
                    break;
            } 
        }


        // stdebuffaddflg is set only by the damage-over-time types other than FROSTBITE.
        if (!stdebuffaddflg)
        {
            // 状態異常を持たないなら状態異常時ダメージを削除
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.STATUS_EFFECT_DAMAGE_PLUS);
        }
        else
        {
            // A magic that inflicts status effects drops DEBUFF_VALUE, GAIN and CRITICAL.
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_VALUE);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.GAIN);
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.CRITICAL);
        }



        // boolpenetration is set only by stun-probability debuffs outside the listed 100 IDs.
        if (!boolpenetration)
        {
            // 貫通、ラクサスなら説明消去
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_PROB);
        }

        // CRITICAL is kept only for ATTACK main kinds.
        if (magic.MAIN_MAGICKIND != EMAGICKIND.ATTACK) singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.CRITICAL);

        // PRELAOD stays only when the cost is exactly 1.
        if (magic.MPCOST != 1)
        {
            // プリロード除外
            singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.PRELAOD);
        }


        // For these IDs all four turn and value kinds are removed, including any that the second
        // scan added.
        switch (magic.ID)
        {
            case EMAGICID.MG_SECOND_ORIGIN:
            case EMAGICID.MG_NEW_SECONDORIGIN:
            case EMAGICID.MG_DoragonForce_1:
            case EMAGICID.MG_Dragonforce: // 竜人化挙動除外用
            case EMAGICID.MG_FLAME_EXTENSION_01:
            case EMAGICID.MG_STAR_EXTENSION_01:
            case EMAGICID.MG_ICE_EXTENSION_01:
            case EMAGICID.MG_SWORD_EXTENSION_01:
            case EMAGICID.MG_WIND_EXTENSION_01:
            case EMAGICID.MG_GJ_KUROGANE:
            case EMAGICID.MG_LX_JINRAI:
            case EMAGICID.MG_LX_HOUDEN:
            case EMAGICID.MG_GI_KAIHOU:

                //挙動が異なるので挙動出力ブロック
                singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_TURN);
                singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.BUFF_VALUE);
                singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_TURN);
                singulars.RemoveAll(sg => sg.eSINGULAR == ESINGULAR.DEBUFF_VALUE);

                break;
        }

        // Padding only runs when the caller asks for it and at most three entries remain.
        if (singulars.Count <= 3 && magicselect)
        {
            // 3つ以下ならそれ以外を追加する場合
            Singular insing = new Singular();
            // Each padding kind is added only if it is missing, so padding never duplicates an
            // existing kind.
            if (singulars.FindIndex(s => s.eSINGULAR == ESINGULAR.BUFF_DODGE) == -1)
            {
                insing.Prob = 1;
                insing.eSINGULAR = ESINGULAR.BUFF_DODGE;
                singulars.Add(insing);
            }
            if (singulars.FindIndex(s => s.eSINGULAR == ESINGULAR.BUFF_HEAL) == -1)
            {
                // A fresh instance is used for each addition, so the list never holds the same
                // object twice.
                insing = new Singular();
                insing.Prob = 1;
                insing.eSINGULAR = ESINGULAR.BUFF_HEAL;
                singulars.Add(insing);
            }

            if (singulars.FindIndex(s => s.eSINGULAR == ESINGULAR.BUFF_CRITICAL) == -1)
            {
                insing = new Singular();
                insing.Prob = 1;
                insing.eSINGULAR = ESINGULAR.BUFF_CRITICAL;
                singulars.Add(insing);
            }

            // outsingulars must hold at least one entry here, and two when the inner check passes,
            // or indexing throws. For example, POWER and MP plus three padding entries give a
            // count of 5. If outsingulars[0] names BUFF_HEAL, removing it leaves 4, which is still
            // above 2, so outsingulars[1]'s kind is removed as well.
            if (singulars.Count > 2 && outsingulars != null)
            {
                singulars.RemoveAll(s => s.eSINGULAR == outsingulars[0].eSINGULAR);
                if (singulars.Count > 2 && outsingulars != null)
                {
                    singulars.RemoveAll(s => s.eSINGULAR == outsingulars[1].eSINGULAR);
                }
            }

        }
    }

}
