/*
 * Works out the power of one magic hit from a damage context, and edits the buff and debuff lists
 * that characters carry. CalcPower adds up the magic's listed powers, then adds stat scaling,
 * ability, deck, chain and anti-air bonuses. It then passes the total through a fixed chain of
 * adjusters (special attack, magic kind, field magic, special magic, target buffs) and clamps the
 * result at zero. Several helpers walk the context's special magic list, keep only the items that
 * pass CheckSpCondition, and each reads a different calculation type: added power, a debuff to
 * apply, or an attack/defense-down count. The clearing methods set TURN to 0 while iterating and
 * then delete every zero-turn entry with one RemoveAll, so the list is never changed inside its
 * own foreach.
 */
using System;
using System.Collections.Generic;
using AM;
using MAGIC;
using QUEST;
using UnityEngine;

public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    /// <summary>
    /// The order of the adjuster calls matters because each step receives the running total; for
    /// example, the 20% special-attack bonus is computed before field magic and special magic add
    /// their flat or multiplied values.
    /// </summary>
    public int CalcPower(CalcDamageData calcDamageData)
    {
        int ret = 0;
        int addition = 0;
        var mychardata = calcDamageData.charaData;

        // Each stat is its base value plus the net buff or debuff for that stat, so the status
        // scaling below works from buffed stats.
        int atk = mychardata.Atk + CalcBuffDebuff(mychardata, BU.EVALUTYPE_BUFFDEBUFF.ATK);
        int def = mychardata.Def + CalcBuffDebuff(mychardata, BU.EVALUTYPE_BUFFDEBUFF.DEF);
        int spd = mychardata.Spd + CalcBuffDebuff(mychardata, BU.EVALUTYPE_BUFFDEBUFF.SPD);
        int luc = mychardata.Luc + CalcBuffDebuff(mychardata, BU.EVALUTYPE_BUFFDEBUFF.LUC);

        // The REBELLION total is folded into attack only, so it reaches the result only through
        // ATK-scaled status commits.
        atk += CalcBuffDebuff(mychardata, BU.EVALUTYPE_BUFFDEBUFF.REBELLION);

        // Base power is the plain sum of MAGLISTs; an empty list starts the total at 0.
        foreach (var magpower in calcDamageData.magicdata.MAGLISTs)
        {
            ret += magpower;
        }

        // Self-harm magic returns the raw sum at once, skipping stat scaling, every bonus, target
        // buffs and the zero clamp.
        if (calcDamageData.magicdata.ID == EMAGICID.MG_MAGIC_SELF_HARM)
        {
            return ret;
        }

        // Each commit rounds stat × PER on its own; for example, ATK 150 with PER 0.3 adds 45, and
        // a LUC 20 commit with PER 0.5 adds 10 more. Statuses outside these four cases add
        // nothing.
        calcDamageData.magicdata.STATUSCOMMITs.ForEach(sc =>
        {
            switch (sc.STATUS)
            {
                case ESPSTATUS.ATK:
                    addition += Mathf.RoundToInt((atk) * sc.PER);
                    break;
                case ESPSTATUS.DEF:
                    addition += Mathf.RoundToInt((def) * sc.PER);
                    break;
                case ESPSTATUS.SPD:
                    addition += Mathf.RoundToInt((spd) * sc.PER);
                    break;
                case ESPSTATUS.LUC:
                    addition += Mathf.RoundToInt((luc) * sc.PER);
                    break;
            }
        });

        int abilitypower = CalcAbilityPower(mychardata, calcDamageData.magicdata);    // 特性によるダメージアップ計算
        int deckpower = CalcDeckBonusPower(mychardata, calcDamageData.magicdata);     // デッキ効果
        int chainpower = CalcChainUp(calcDamageData.combovalue, mychardata);        // チェインアップ効果
        int antiAir = CalcAntiAir(calcDamageData);

        // For both dragon force IDs, stat scaling, exvalue and all four bonuses are dropped, so
        // only the MAGLISTs sum goes on to the adjusters. The bonus helpers above are still called
        // for them.
        switch (calcDamageData.magicdata.ID)
        {
            case EMAGICID.MG_DoragonForce_1:
            case EMAGICID.MG_Dragonforce:
                break;
            default:
                ret += addition + calcDamageData.exvalue + abilitypower + deckpower + chainpower + antiAir;
                break;
        }

        // CalcSpattack returns only the extra amount, so it is added here; the next three calls
        // return a new total that replaces ret.
        ret += CalcSpattack(calcDamageData, ret);
        ret = CalcMagicKindEffect(calcDamageData, ret);
        ret = CalccmdFieldMagic(calcDamageData, ret);
        ret = CalcSpMagic(calcDamageData, ret);

        // Target effects such as levitation, block caps, undead and damage rate only apply when a
        // target is set.
        if (calcDamageData.TargetCharaData != null)
        {
            ret = CalcBuffDebuffDamage(calcDamageData, ret);
        }

        // The levitation subtraction or negative bonuses can push the total below zero.
        if (ret < 0)
        {
            ret = 0;
        }

        return ret;

    }
    // ダメージに追加
    private int CalcSpattack(CalcDamageData calcDamageData, int ret)
    {
        // Returns an extra amount to add, not a new total. It is zero for a missing or player
        // caster, for non-SPATTAK magic, for magic with a main kind, or when no current dungeon or
        // quest data is saved.
        int add = 0;
        if (calcDamageData.charaData == null)
        {
            return add;
        }
        if (calcDamageData.charaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)        // プレイヤーの場合は終了
        {
            return add;
        }
        if (calcDamageData.magicdata.TYPE != EMAGICTYPE.SPATTAK)
        {
            return add;
        }
        if (calcDamageData.magicdata.MAIN_MAGICKIND != EMAGICKIND.NONE)
        {
            return add;
        }

        var saveData = GameManager.Ins.GetSaveData();

        if (saveData.currentDungeon == null)
        {
            return add;
        }
        if (saveData.tmpQuestData == null)
        {
            return add;
        }

        // Gate and deep labyrinth quests (and their EN variants) need more than 3 stars, while
        // abyss qualifies from 1 star. The bonus is 20% rounded up, e.g. ret 47 gives ceil(9.4) =
        // 10. Other quests get nothing.
        switch (saveData.currentDungeon.qUESTID)
        {
            case EQUESTID.QS_GATE:
            case EQUESTID.QS_DEEP_LABYRINTH:
            case EQUESTID.QS_GATE_EN:
            case EQUESTID.QS_DEEP_LABYRINTH_EN:
                if (saveData.tmpQuestData.Difficulty.StarNum > 3)
                {
                    add = Mathf.CeilToInt(ret * 0.2f);
                }
                break;
            case EQUESTID.QS_ABYSS:
                if (saveData.tmpQuestData.Difficulty.StarNum > 0)
                {
                    add = Mathf.CeilToInt(ret * 0.2f);
                }
                break;
        }
        return add;
    }

    // 対空
    private int CalcAntiAir(CalcDamageData calcDamageData)
    {
        // The bonus applies only when the target holds a LEVITATION entry and the magic has an
        // ANTIAIR sub kind. It is 10% of the magic's base power rounded up, e.g. base 35 gives
        // ceil(3.5) = 4.
        int add = 0;
        if (calcDamageData.TargetCharaData == null)
        {
            return add;
        }
        if (calcDamageData.TargetCharaData.BuffDEBuffs.FindIndex(b => b.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.LEVITATION) == -1)
        {
            return add;
        }
        if (calcDamageData.magicdata.MAGICKINDs.FindIndex(m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIAIR) != -1)
        {
            add = Mathf.CeilToInt(CalcBasePower(calcDamageData.magicdata) * 0.1f);
        }

        return add;
    }

    private int CalcSpMagic(CalcDamageData calcDamageData, int ret)
    {
        // Items apply in list order and each sees the running total, so a doubling after an
        // addition also scales that addition.
        if (calcDamageData.specialMagicIces != null)
        {
            foreach (SpecialMagicEx item in calcDamageData.specialMagicIces)
            {
                if (!CheckSpCondition(calcDamageData.magicdata, item.sPCommandConditions))
                {
                    continue;
                }

                switch (item.cALCTYPE)
                {
                    // Adds three values as flat points: the base power of the item's magic, its
                    // exMagic value, and its upgrade count.
                    case ECALCTYPE.PowerAddition:
                        ret += CalcBasePower(item.magic);
                        ret += item.exMagic.VALUE;
                        ret += item.UpGradeCount;
                        break;

                    case ECALCTYPE.PowerDoubling:
                        // Multiplies by the item's base power plus 0.2 per upgrade, rounded up;
                        // e.g. ret 50, base 1 and 2 upgrades give ceil(50 × 1.4) = 70.
                        ret = Mathf.CeilToInt(ret * (CalcBasePower(item.magic) + item.UpGradeCount * 0.2f));
                        break;
                }
            }
        }

        return ret;
    }

    public BU.BuffDebuffIndividualData GetSpecialDebuff(CalcDamageData calcDamageData, int dmg = 0)
    {
        // Starts as BD_NONE so callers can tell that no item matched; when several items match,
        // the last matching debuff type in the list wins.
        BU.BuffDebuffIndividualData reBD = new()
        {
            EBUFFDEBUFFID = BU.EBUFFDEBUFFID.BD_NONE
        };

        float eff = 0.1f;
        float add_eff = 0f;
        if (calcDamageData.specialMagicIces != null)
        {
            foreach (SpecialMagicEx item in calcDamageData.specialMagicIces)
            {
                if (!CheckSpCondition(calcDamageData.magicdata, item.sPCommandConditions))
                {
                    continue;
                }

                switch (item.cALCTYPE)
                {
                    case ECALCTYPE.BURN:
                        reBD.EBUFFDEBUFFID = BU.EBUFFDEBUFFID.BD_BURN;
                        break;

                    case ECALCTYPE.WHIRLWIND:
                        reBD.EBUFFDEBUFFID = BU.EBUFFDEBUFFID.BD_WHIRLWIND;
                        break;

                    case ECALCTYPE.GASH:
                        reBD.EBUFFDEBUFFID = BU.EBUFFDEBUFFID.BD_GASH;
                        break;

                    case ECALCTYPE.THUNDER:
                        reBD.EBUFFDEBUFFID = BU.EBUFFDEBUFFID.BD_THUNDER;
                        break;
                }
                // Strength uses the highest upgrade count among all items that pass their
                // conditions, whether or not that item set a debuff type.
                if (item.UpGradeCount > add_eff)
                {
                    add_eff = item.UpGradeCount;
                }
            }
        }
        // Turn and value are set even when the ID stays BD_NONE. The value is dmg × (0.1 + 0.05
        // per upgrade), rounded up; e.g. dmg 120 with 2 upgrades gives ceil(24.0) = 24. With the
        // default dmg of 0, the value is 0.
        reBD.TURN = 2;
        reBD.VALUE = Mathf.CeilToInt((float)dmg * (eff + (float)add_eff * 0.05f));

        return reBD;
    }

    public int CheckSpecialDebuff(CalcDamageData calcDamageData)
    {
        // Each passing ATK_DEF_DOWN item adds 2, so two such items return 4; 0 means none applied.
        int ret = 0;

        if (calcDamageData.specialMagicIces != null)
        {
            foreach (SpecialMagicEx item in calcDamageData.specialMagicIces)
            {
                if (!CheckSpCondition(calcDamageData.magicdata, item.sPCommandConditions))
                {
                    continue;
                }

                if (item.cALCTYPE == ECALCTYPE.ATK_DEF_DOWN)
                {
                    ret += 2;
                }
            }
        }

        return ret;
    }

    public bool CheckMaxBlock(CalcDamageData calcDamageData)
    {
        // Expects a non-null target. Returns true if any target entry caps this hit: the element
        // block hits no-kind elemental magic, the normal block hits no-kind non-elemental magic,
        // and the full block hits any no-kind magic. This check does not look at ANTIMETAL sub
        // kinds.
        bool ret = false;
        foreach (COMDATA.BUFFDEBUFF item in calcDamageData.TargetCharaData.BuffDEBuffs)
        {
            switch (item.vALUTYPE)
            {
                case BU.EVALUTYPE_BUFFDEBUFF.MAX_BLOCK_ELEMENT:
                    if (calcDamageData.magicdata.MAIN_MAGICKIND == EMAGICKIND.NONE && calcDamageData.magicdata.ELEMENT != COMDATA.EELEMENT.NONE)
                    {
                        ret = true;
                    }
                    break;

                case BU.EVALUTYPE_BUFFDEBUFF.MAX_BLOCK_NORMAL:
                    if (calcDamageData.magicdata.MAIN_MAGICKIND == EMAGICKIND.NONE && calcDamageData.magicdata.ELEMENT == COMDATA.EELEMENT.NONE)
                    {
                        ret = true;
                    }
                    break;

                case BU.EVALUTYPE_BUFFDEBUFF.MAX_BLOCK:
                    if (calcDamageData.magicdata.MAIN_MAGICKIND == EMAGICKIND.NONE)
                    {
                        ret = true;
                    }

                    break;
            }
        }
        return ret;
    }

    private int CalcBuffDebuffDamage(CalcDamageData calcDamageData, int ret)
    {
        // Entries are handled in list order. A cap to 1 can later be raised again by an ANTIUNDEAD
        // bonus or a damage rate, and a levitation entry placed after a cap can lower it further.
        List<COMDATA.BUFFDEBUFF> tbments = calcDamageData.TargetCharaData.BuffDEBuffs;
        bool dmgPlus = false;
        foreach (COMDATA.BUFFDEBUFF bd in tbments)
        {
            switch (bd.vALUTYPE)
            {
                case BU.EVALUTYPE_BUFFDEBUFF.LEVITATION:
                    // Levitation subtracts its value unless the magic has ANTIAIR; e.g. ret 80
                    // with levitation 30 gives 50. Magic with a main kind is unaffected.
                    if (calcDamageData.magicdata.MAIN_MAGICKIND == EMAGICKIND.NONE)
                    {
                        if (calcDamageData.magicdata.MAGICKINDs.FindIndex(m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIAIR) == -1)
                        {
                            ret -= (int)bd.Value;
                        }
                    }
                    break;

                case BU.EVALUTYPE_BUFFDEBUFF.MAX_BLOCK_NORMAL:
                    if (calcDamageData.magicdata.MAIN_MAGICKIND == EMAGICKIND.NONE && calcDamageData.magicdata.ELEMENT == COMDATA.EELEMENT.NONE)
                    {
                        // The cap only lowers values above 1; a total of 0 or 1 stays as it is.
                        if (ret > 1)
                        {
                            ret = 1;
                        }
                    }
                    break;
                case BU.EVALUTYPE_BUFFDEBUFF.MAX_BLOCK_ELEMENT:
                    if (calcDamageData.magicdata.MAIN_MAGICKIND == EMAGICKIND.NONE && calcDamageData.magicdata.ELEMENT != COMDATA.EELEMENT.NONE)
                    {
                        if (ret > 1)
                        {
                            ret = 1;
                        }
                    }
                    break;
                case BU.EVALUTYPE_BUFFDEBUFF.MAX_BLOCK:
                    if (calcDamageData.magicdata.MAIN_MAGICKIND == EMAGICKIND.NONE)
                    {
                        // An ANTIMETAL sub kind skips the full-block cap. This break leaves only
                        // the switch, so the remaining entries are still processed.
                        if (calcDamageData.magicdata.MAGICKINDs != null)
                        {
                            if (calcDamageData.magicdata.MAGICKINDs.FindIndex(m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIMETAL) != -1)
                            {
                                break;
                            }
                        }
                        if (ret > 1)
                        {
                            ret = 1;
                        }
                    }
                    break;
                case BU.EVALUTYPE_BUFFDEBUFF.UNDEAD:
                    // Against UNDEAD, only no-kind magic that carries an ANTIUNDEAD sub kind adds
                    // that sub kind's EX_VALUE; otherwise the break skips it.
                    if (calcDamageData.magicdata.MAIN_MAGICKIND == EMAGICKIND.NONE)
                    {
                        if (calcDamageData.magicdata.MAGICKINDs != null)
                        {
                            if (calcDamageData.magicdata.MAGICKINDs.FindIndex(m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIUNDEAD) == -1)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                        ret += calcDamageData.magicdata.MAGICKINDs.Find(m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIUNDEAD).EX_VALUE;
                    }
                    break;
                case BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE:
                    if (calcDamageData.magicdata.MAIN_MAGICKIND == EMAGICKIND.NONE)
                    {
                        // dmgPlus makes the rate apply at most once, even if the target holds
                        // several DAMAGE_RATE entries. The rate is the combined total for that
                        // type, read as a percent: ret 200 with rate 25 gives 250, and with rate
                        // -50 gives 100.
                        if (!dmgPlus)
                        {
                            float rate = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBuffDebuff(calcDamageData.TargetCharaData, BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE);
                            // When both values are zero nothing changes and the flag stays false,
                            // so a later DAMAGE_RATE entry recomputes the same rate.
                            if (rate != 0 || ret != 0)
                            {
                                ret += Mathf.RoundToInt(ret * (rate / 100));
                                dmgPlus = true;
                            }
                        }
                    }
                    break;
            }
        }

        return ret;
    }

    private int CalccmdFieldMagic(CalcDamageData calcDamageData, int ret)
    {
        // With no field magic, the total passes through unchanged.
        if (calcDamageData.CmdFieldMagicDatas == null)
        {
            return ret;
        }
        if (calcDamageData.CmdFieldMagicDatas.Count == 0)
        {
            return ret;
        }

        foreach (MAGIC.CmdFieldMagicData item in calcDamageData.CmdFieldMagicDatas)
        {
            if (!CheckSpCondition(calcDamageData.magicdata, item.fieldMagicData.FieldMagicCommandConditions))
            {
                continue;
            }

            // Only DAMAGE-type field magics that pass their command conditions add their EX_VALUE,
            // as a flat amount.
            if (item.fieldMagicData.ECMD_FIELD_MAGIC_TYPE == MAGIC.ECMD_FIELD_MAGIC_TYPE.DAMAGE)
            {
                ret += item.EX_VALUE;
            }
        }

        return ret;
    }

    public BattleActionManager GetBattleActionManager(CHAR.CharaData charaData)
    {
        // Returns null outside the battle screen; otherwise it looks up the component by SEQ in
        // the player or enemy array, so SEQ must be a valid index for that side.
        BattleActionManager ret = null;
        if (GameManager.Ins.GetScreenBattle() == null)
        {
            return ret;
        }
        if (charaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
        {
            ret = BattleManager.Ins.BCHARs[charaData.SEQ].GetComponent<BattleActionManager>();
        }
        else
        {
            ret = BattleManager.Ins.BCHARENEMYs[charaData.SEQ].GetComponent<BattleActionManager>();
        }
        return ret;
    }

    public void ClearDebuffBuff(BU.EBUFFCATEGORY eBUFFCATEGORY, int num, CHAR.CharaData C, bool PopTextFlg = false)
    {
        // A num of 0 or less clears every removable entry of the category; a positive num clears
        // only the first such entry. Guard entries and entries that can't be canceled are never
        // touched.
        if (num <= 0)
        {
            foreach (COMDATA.BUFFDEBUFF item in C.BuffDEBuffs)
            {
                if (item.CAN_NOT_CANCELED_FLG == false && item.ID != BU.EBUFFDEBUFFID.BD_GUARD && item.CATEGORY == eBUFFCATEGORY)
                {
                    // Marking TURN as 0 instead of removing avoids changing the list during
                    // foreach; the RemoveAll below deletes the marked entries.
                    item.TURN = 0;
                }
            }
        }
        else
        {
            foreach (COMDATA.BUFFDEBUFF item in C.BuffDEBuffs)
            {
                if (item.CAN_NOT_CANCELED_FLG == false && item.ID != BU.EBUFFDEBUFFID.BD_GUARD && item.CATEGORY == eBUFFCATEGORY)
                {
                    item.TURN = 0;
                    break;
                }
            }
        }

        // The popup shows only for debuff clears when requested, whether or not anything was
        // actually removed.
        if (PopTextFlg == true && eBUFFCATEGORY == BU.EBUFFCATEGORY.DEBUFF)
        {
            BattleActionManager bam2 = GetBattleActionManager(C);
            string text = GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CLEAR);
            bam2.StartCoroutine(bam2.PopOther_wait(C.eCHARATYPE, C.SEQ, text, EMAGICKIND.NONE, 0.2f, 0f, 26f, null, null, null, false, BU.EBUFFCATEGORY.BUFF));
        }

        // TurnSkipFlg is reset on every call, and RemoveAll also drops entries of any category
        // that were already at 0 turns.
        C.TurnSkipFlg = false;
        C.BuffDEBuffs.RemoveAll(bd => bd.TURN == 0);

        // After debuffs change, the item lock state is checked again.
        if (eBUFFCATEGORY == BU.EBUFFCATEGORY.DEBUFF)
        {
            BattleManager.Ins.CheckItemLock();
        }
    }

    public int DrainDebuffBuff(BU.EBUFFCATEGORY eBUFFCATEGORY, int num, GameObject selfC, CHAR.CharaData targetC, int count = 0)
    {
        // checkcnt counts the entries passed so far, so an early return gives the list index of
        // the copied entry.
        int checkcnt = 0;
        List<COMDATA.BUFFDEBUFF> bds = targetC.BuffDEBuffs;

        foreach (COMDATA.BUFFDEBUFF item in bds)
        {
            if (item.CAN_NOT_CANCELED_FLG == true)
            {
                checkcnt += 1;
                continue;
            }
            if (item.CATEGORY == eBUFFCATEGORY)
            {
                switch (item.vALUTYPE)
                {
                    case BU.EVALUTYPE_BUFFDEBUFF.HP:
                    case BU.EVALUTYPE_BUFFDEBUFF.ATK:
                    case BU.EVALUTYPE_BUFFDEBUFF.DEF:
                    case BU.EVALUTYPE_BUFFDEBUFF.BLOCK:
                    case BU.EVALUTYPE_BUFFDEBUFF.CRITICAL:
                    case BU.EVALUTYPE_BUFFDEBUFF.DODGE:
                    case BU.EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                    case BU.EVALUTYPE_BUFFDEBUFF.CRITICAL_NEXT:
                        // Matching entries of the listed value types are copied onto the caster
                        // with one more turn than they have left; the target's entries are not
                        // changed here.
                        BU.BuffDebuffIndividualData bd_index = new()
                        {
                            EBUFFDEBUFFID = item.ID,
                            TURN = item.TURN + 1,
                            VALUE = item.Value
                        };
                        BattleActionManager bam = selfC.GetComponent<BattleActionManager>();
                        bam.SetBuffDebuff(bd_index, selfC, 0f, null, 0, 0f, null, 0, true);
                        // With count 1, only the first match is copied and its index returned;
                        // otherwise every match is copied and the method returns -1.
                        if (count == 1)
                        {
                            return checkcnt;
                        }
                        break;
                }

            }
            checkcnt += 1;
        }

        return -1;
    }

    public void ClearDebuff(BU.EBUFFDEBUFFID eBUFFDEBUFFID, int num, CHAR.CharaData C, bool PopTextFlg = false)
    {
        // remodeflg records whether anything matched, so the popup only appears when something was
        // cleared.
        bool remodeflg = false;

        foreach (COMDATA.BUFFDEBUFF item in C.BuffDEBuffs)
        {
            if (item.CAN_NOT_CANCELED_FLG == false)
            {
                // Poison and strong poison count as one kind: asking for either clears both.
                if (eBUFFDEBUFFID == BU.EBUFFDEBUFFID.BD_POISON || eBUFFDEBUFFID == BU.EBUFFDEBUFFID.BD_POISON_STRONG)
                {
                    if (item.ID == BU.EBUFFDEBUFFID.BD_POISON || item.ID == BU.EBUFFDEBUFFID.BD_POISON_STRONG)
                    {
                        remodeflg = true;
                        item.TURN = 0;
                    }
                }
                else
                {
                    if (item.ID == eBUFFDEBUFFID)
                    {
                        remodeflg = true;
                        item.TURN = 0;
                    }
                }
            }
        }

        if (PopTextFlg & remodeflg)
        {
            BattleActionManager bam2 = GetBattleActionManager(C);
            // The popup names the requested ID, so a clear requested as BD_POISON shows poison
            // even when strong poison was what got removed.
            StringConv sc = new()
            {
                format = GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EDEBUFF_CLEAR),
                VALUE = GetString_N(COMDATA.ESTRINGTABLE.INPUT, eBUFFDEBUFFID.ToString())
            };
            string text = StringFormattingConv(sc);
            bam2.StartCoroutine(bam2.PopOther_wait(C.eCHARATYPE, C.SEQ, text, EMAGICKIND.NONE, 0.2f, 0f, 26f, null, null, null, false, BU.EBUFFCATEGORY.BUFF));
        }

        // TurnSkipFlg is reset even when nothing matched.
        C.TurnSkipFlg = false;
        C.BuffDEBuffs.RemoveAll(bd => bd.TURN == 0);
    }

    public void ForceClearDebuffBuff(CHAR.CharaData C)
    {
        // Only entries that can't be canceled are marked; cancelable entries stay, except any
        // already at 0 turns, which RemoveAll also deletes.
        foreach (COMDATA.BUFFDEBUFF item in C.BuffDEBuffs)
        {
            if (item.CAN_NOT_CANCELED_FLG == true)
            {
                item.TURN = 0;
            }
        }

        C.BuffDEBuffs.RemoveAll(bd => bd.TURN == 0);
    }

    public bool CheckCalcTurnValue(MAGIC.Magic magic, int turn)
    {
        // 魔法の倍率
        int basePower = CalcBasePower(magic);
        //ターン経過による補正を考慮しつつ、徐々に増える攻撃力補正の計算処理
        int tmpturn = (int)Math.Ceiling(basePower * SingletonMonoBehaviour<GameManager>.Ins.magicMaster.SINGULAR_TURN_PROGRESS_EFFECT) * turn;

        // The turn bonus is ceil(base × effect) × turn, and the method returns false once that
        // bonus exceeds base, meaning power would pass double. For example, base 10 and effect
        // 0.15 give 2 per turn: turn 5 gives 10 (true) and turn 6 gives 12 (false).
        if ((basePower + tmpturn) > (2 * basePower))
        {
            return false;
        }

        return true;

    }
}
