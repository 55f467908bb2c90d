using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CUT;
using MAGIC;
using DIFF;
using AMULET;

public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    /// <summary>
    /// 魔術書の表示位置（NONEで閉じた状態）
    /// </summary>
    public COMDATA.EBOOKPOS BookPos { get; set; } = COMDATA.EBOOKPOS.NONE;

    #region クリアカット

    /// <summary>
    /// True once the cut is recorded as cleared in the archive record.
    /// </summary>
    public bool IsCLEARCUT(ECUTID eCUTID)
    {
        return GameManager.Ins.GetSaveData().archiverecord.eCLREARCUTIDs.FindIndex(c => c == eCUTID) != -1;
    }

    /// <summary>
    /// True only when every cut of the list is cleared; an empty list counts as cleared.
    /// </summary>
    public bool IsCLEARCUT(List<ECUTID> eCUTIDs)
    {
        foreach (var eCUTID in eCUTIDs)
        {
            if (!IsCLEARCUT(eCUTID))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when the cut is an event of a guild that a rank bonus unlocks and the current rank
    /// has not reached that bonus yet.
    /// </summary>
    public bool IsRankBonusGuildEventCheck(ECUTID eCUTID)
    {
        var saveData = GameManager.Ins.GetSaveData();
        foreach (var rank in GameManager.Ins.dungeonRankTableMaster.RewadTable)
        {
            if (rank.rANK_REWARD_TYPEl != DUNRANK.RANK_REWARD_TYPE.GUILD || rank.RANK <= saveData.Rank)
            {
                continue;
            }
            var guild = GameManager.Ins.guildMaster.Guilds.Find(g => g.ID == rank.eGUILDID);
            if (guild != null && guild.GUILDCUTs.FindIndex(gc => gc.CLEARCUT == eCUTID || gc.PLAYCUT == eCUTID) != -1)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region 報酬魔法の出現条件

    /// <summary>
    /// True while the magic is a rank bonus reward above the current rank.
    /// </summary>
    private bool Is_RankRewardMagic(EMAGICID eMAGICID)
    {
        int rank = GameManager.Ins.GetSaveData().Rank;
        return GameManager.Ins.dungeonRankTableMaster.RewadTable.FindIndex(r =>
            r.rANK_REWARD_TYPEl == DUNRANK.RANK_REWARD_TYPE.MAGIC && r.eMAGICID == eMAGICID && r.RANK > rank) != -1;
    }

    /// <summary>
    /// True while the magic's reward clear cut is set and not cleared yet.
    /// </summary>
    private bool Is_MagicClearCut(Magic magic)
    {
        return magic.REWARD_CLEARCUT != ECUTID.NONE && !IsCLEARCUT(magic.REWARD_CLEARCUT);
    }

    /// <summary>
    /// 七炎竜の力: only appears once the achievement that rewards it is acquired.
    /// </summary>
    private bool Is_SeventhMagic()
    {
        return IsAchieveRewardMagicLocked(EMAGICID.MG_ShitienRyuNoChikara_1);
    }

    /// <summary>
    /// 星霊王: only appears once the achievement that rewards it is acquired.
    /// </summary>
    private bool Is_King()
    {
        return IsAchieveRewardMagicLocked(EMAGICID.MG_SUMMON_KING);
    }

    /// <summary>
    /// True while some achievement level rewards the magic and no such level is acquired yet.
    /// ACHIVE_LEVEL counts the acquired levels, so level i is acquired when it is above i.
    /// </summary>
    private bool IsAchieveRewardMagicLocked(EMAGICID eMAGICID)
    {
        var records = GameManager.Ins.GetSaveData().AcquiredAchieveRecods;
        bool rewarded = false;
        foreach (var achieve in GameManager.Ins.achieveMaster.Achieves)
        {
            for (int level = 0; level < achieve.RankValue.Count; level++)
            {
                if (achieve.RankValue[level].REWARD_MAGIC_ID != eMAGICID)
                {
                    continue;
                }
                rewarded = true;
                if (records.FindIndex(r => r.eACHIEVE == achieve.ID && r.ACHIVE_LEVEL > level) != -1)
                {
                    return false;
                }
            }
        }
        return rewarded;
    }

    /// <summary>
    /// Mode change cards never appear as rewards.
    /// </summary>
    private bool Is_Mode(EMAGICID eMAGICID)
    {
        switch (eMAGICID)
        {
            case EMAGICID.MG_ModeRaienryu_1:
            case EMAGICID.MG_ModeEnryuou_1:
            case EMAGICID.MG_GJ_MODE_TETSURYUEI:
                return true;
        }
        return false;
    }
    #endregion

    #region 威力計算

    /// <summary>
    /// The magic's base power: the sum of its power list, with no stat, buff or field bonus.
    /// </summary>
    public int CalcBasePower(Magic magic)
    {
        int ret = 0;
        if (magic.MAGLISTs == null)
        {
            return ret;
        }
        foreach (var magpower in magic.MAGLISTs)
        {
            ret += magpower;
        }
        return ret;
    }

    /// <summary>
    /// Battle power of the whole action (CalcPower with the battle data in calcDamageData).
    /// </summary>
    public int CalcPowerBattle(CalcDamageData calcDamageData)
    {
        return CalcPower(calcDamageData);
    }

    /// <summary>
    /// Battle power of hit number hit (from 1) of TOTALHIT: the whole power split evenly, with the
    /// remainder on the last hit, so the hits add up to the whole. For example 10 over 3 hits
    /// gives 3, 3 and 4. A magic of one hit (or 0) takes the whole power on every hit.
    /// </summary>
    public int CalcPowerBattle(CalcDamageData calcDamageData, int hit)
    {
        int total = CalcPower(calcDamageData);
        int totalhit = calcDamageData.magicdata.TOTALHIT;
        if (totalhit <= 1)
        {
            return total;
        }
        int ret = total / totalhit;
        if (hit >= totalhit)
        {
            ret += total % totalhit;
        }
        return ret;
    }
    #endregion

    #region シンギュラー（エンチャント）

    /// <summary>
    /// MP-cost part of a singular's integer bonus, from the magic master's MAG_SINGULARG_BUFFsC
    /// row for this singular and cost: its Turn for the turn singulars, its Value otherwise. With
    /// a value type, only a row whose buff has that value type counts; without one, rows for
    /// DAMAGE_RATE buffs (percent units) are left out. No row, or an unset (-1) entry, gives 0.
    /// </summary>
    public int CalcCostSingular(ESINGULAR eSINGULAR, int mpCost, BU.EVALUTYPE_BUFFDEBUFF eVALUTYPE = BU.EVALUTYPE_BUFFDEBUFF.NONE)
    {
        var row = FindSingularCost(eSINGULAR, mpCost, eVALUTYPE);
        if (row == null)
        {
            return 0;
        }
        switch (eSINGULAR)
        {
            case ESINGULAR.BUFF_TURN:
            case ESINGULAR.DEBUFF_TURN:
                return Mathf.Max(row.Turn, 0);
            default:
                return row.Value < 0 ? 0 : Mathf.RoundToInt(row.Value);
        }
    }

    /// <summary>
    /// MP-cost part of a singular's rate bonus (0 to 1), from the same table; 0 when none.
    /// </summary>
    public float CalcCostSingular_F(ESINGULAR eSINGULAR, int mpCost)
    {
        var row = FindSingularCost(eSINGULAR, mpCost, BU.EVALUTYPE_BUFFDEBUFF.NONE);
        if (row == null || row.Value < 0)
        {
            return 0f;
        }
        return row.Value;
    }

    private MagicMaster.SingularBuffCOST FindSingularCost(ESINGULAR eSINGULAR, int mpCost, BU.EVALUTYPE_BUFFDEBUFF eVALUTYPE)
    {
        return GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFsC.Find(sb =>
        {
            if (sb.eSINGULAR != eSINGULAR || sb.MP != mpCost)
            {
                return false;
            }
            var bd = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == sb.eBUFFDEBUFFID);
            if (eVALUTYPE != BU.EVALUTYPE_BUFFDEBUFF.NONE)
            {
                return bd != null && bd.vALUTYPE == eVALUTYPE;
            }
            return bd == null || bd.vALUTYPE != BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE;
        });
    }

    /// <summary>
    /// The two trait candidates shown on the enchant panel, drawn by weight without repeats. The
    /// card's current trait is left out while at least two others remain. A reroll pool is a
    /// throwaway copy and is drawn from directly; otherwise the caller's pool is kept intact.
    /// </summary>
    public List<Singular> GetSinglars(List<Singular> singulars, ESINGULAR eSINGULAR, bool reroll)
    {
        List<Singular> pool = reroll ? singulars : new List<Singular>(singulars);
        if (pool.Count(s => s.eSINGULAR != eSINGULAR) >= 2)
        {
            pool.RemoveAll(s => s.eSINGULAR == eSINGULAR);
        }

        List<Singular> ret = new List<Singular>();
        while (ret.Count < 2 && pool.Count > 0)
        {
            int idx = Choose(pool.Select(s => s.Prob).ToList());
            ret.Add(pool[idx]);
            pool.RemoveAt(idx);
        }
        return ret;
    }

    /// <summary>
    /// Writes one chosen trait on the slot, as SetExMagic does after its draw. Returns the power
    /// added by a POWER trait, 0 otherwise.
    /// </summary>
    public int SetExMagicOne(Singular singular, MagicSlotData magicSlotData, Magic BaseMagic)
    {
        var ret = 0;
        switch (singular.eSINGULAR)
        {
            case ESINGULAR.GAIN:
                SetExMagicForGain(magicSlotData, BaseMagic);
                break;
            case ESINGULAR.MP:
                SetExMagicForMp(magicSlotData, BaseMagic);
                break;
            case ESINGULAR.POWER:
                ret = SetExMagicForPower(magicSlotData, BaseMagic, singular);
                break;
            case ESINGULAR.FIRST_HIT_BONUS:
                SetExMagicForFIRST_HIT_BOUNUS(magicSlotData, BaseMagic);
                break;
            case ESINGULAR.LAST_HIT_BONUS:
                SetExMagicForLAST_HIT_BOUNUS(magicSlotData, BaseMagic);
                break;
            case ESINGULAR.NONE:
                break;
            default:
                ReplaceExMagic(magicSlotData, singular.eSINGULAR, 0);
                break;
        }
        return ret;
    }

    /// <summary>
    /// GAIN: the power grows with the turns (TURN_PROGRESS_EFFECT, set by UpdateSingular).
    /// </summary>
    private void SetExMagicForGain(MagicSlotData magicSlotData, Magic BaseMagic)
    {
        ReplaceExMagic(magicSlotData, ESINGULAR.GAIN, 0);
    }

    /// <summary>
    /// MP: the cost cut taken from the magic master (UpdateSingular applies it to cards of cost 2
    /// or more).
    /// </summary>
    private void SetExMagicForMp(MagicSlotData magicSlotData, Magic BaseMagic)
    {
        ReplaceExMagic(magicSlotData, ESINGULAR.MP, GameManager.Ins.magicMaster.MAG_SINGULARG_MP);
    }

    /// <summary>
    /// POWER: adds 20% of the base power, plus 10% at MP cost 2 or 20% at cost 3, rounded up (one
    /// more for MG_N_EX_01), the same figure the enchant panel shows. The bonus goes into the
    /// slot's extra power and is returned.
    /// </summary>
    private int SetExMagicForPower(MagicSlotData magicSlotData, Magic BaseMagic, Singular singular)
    {
        float magnitude = 0f;
        switch (BaseMagic.MPCOST)
        {
            case 2:
                magnitude = 0.1f;
                break;
            case 3:
                magnitude = 0.2f;
                break;
        }
        int powerValue = (int)Math.Ceiling(CalcBasePower(BaseMagic) * (0.2f + magnitude));
        if (BaseMagic.ID == EMAGICID.MG_N_EX_01)
        {
            powerValue += 1;
        }
        ReplaceExMagic(magicSlotData, ESINGULAR.POWER, powerValue);
        magicSlotData.Value += powerValue;
        return powerValue;
    }

    private void SetExMagicForFIRST_HIT_BOUNUS(MagicSlotData magicSlotData, Magic BaseMagic)
    {
        ReplaceExMagic(magicSlotData, ESINGULAR.FIRST_HIT_BONUS, GameManager.Ins.magicMaster.SINGULAR_MAG_FIRST_HIT_BOUNUS);
    }

    private void SetExMagicForLAST_HIT_BOUNUS(MagicSlotData magicSlotData, Magic BaseMagic)
    {
        ReplaceExMagic(magicSlotData, ESINGULAR.LAST_HIT_BONUS, GameManager.Ins.magicMaster.SINGULAR_MAG_LAST_HIT_BOUNUS);
    }

    /// <summary>
    /// Overwrites the slot's trait. A POWER trait being replaced takes its bonus back out of the
    /// slot's extra power first.
    /// </summary>
    private void ReplaceExMagic(MagicSlotData magicSlotData, ESINGULAR eSINGULAR, int value)
    {
        if (magicSlotData.ExMagic.eSINGULAR == ESINGULAR.POWER)
        {
            magicSlotData.Value -= magicSlotData.ExMagic.VALUE;
        }
        magicSlotData.ExMagic.eSINGULAR = eSINGULAR;
        magicSlotData.ExMagic.VALUE = value;
    }
    #endregion

    #region アミュレット効果

    /// <summary>
    /// Sum of VALUE over the equipped amulets' entries of the given effect type.
    /// </summary>
    private int SumAmuletValue(EAMULETYTYPE eAMULETYTYPE)
    {
        int value = 0;
        foreach (var a in GameManager.Ins.GetSaveData().currentAmulet)
        {
            var ami = GameManager.Ins.amuletMaster.Amulets.Find(am => am.ID == a.eAMULETID);
            if (ami == null)
            {
                continue;
            }
            foreach (var av in ami.AMULETVALUES)
            {
                if (av.eAMULETYTYPE == eAMULETYTYPE)
                {
                    value += av.VALUE;
                }
            }
        }
        return value;
    }

    /// <summary>
    /// True when an equipped amulet is an event (key) item.
    /// </summary>
    public bool IsKeyAmulet()
    {
        return CountAmulet(EAMULETYTYPE.EVENT_ITEM) > 0;
    }

    /// <summary>
    /// LINK amulets: raises the weight of event cuts whose conditions are met.
    /// </summary>
    public int IsLinkAmulet()
    {
        return SumAmuletValue(EAMULETYTYPE.LINK);
    }

    /// <summary>
    /// MAGE amulets: raises the weight of INCOMING cuts.
    /// </summary>
    public int IsMageAmulet()
    {
        return SumAmuletValue(EAMULETYTYPE.MAGE);
    }

    /// <summary>
    /// UNISON amulets: rate added to the unison damage rate (F_VALUE, 0 to 1).
    /// </summary>
    public float IsUnisonAmulet()
    {
        float value = 0f;
        foreach (var a in GameManager.Ins.GetSaveData().currentAmulet)
        {
            var ami = GameManager.Ins.amuletMaster.Amulets.Find(am => am.ID == a.eAMULETID);
            if (ami == null)
            {
                continue;
            }
            foreach (var av in ami.AMULETVALUES)
            {
                if (av.eAMULETYTYPE == EAMULETYTYPE.UNISON)
                {
                    value += av.F_VALUE;
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Number of equipped amulets with a DELETE_CARD entry: a card deletion may be done once more.
    /// </summary>
    public int IsDeleteCardAmulet()
    {
        return CountAmulet(EAMULETYTYPE.DELETE_CARD);
    }

    /// <summary>
    /// Number of equipped amulets with a DOUBLE_ENCHANT entry: an enchant may be done once more.
    /// </summary>
    public int IsDoubleEnchantAmulet()
    {
        return CountAmulet(EAMULETYTYPE.DOUBLE_ENCHANT);
    }

    private int CountAmulet(EAMULETYTYPE eAMULETYTYPE)
    {
        int count = 0;
        foreach (var a in GameManager.Ins.GetSaveData().currentAmulet)
        {
            var ami = GameManager.Ins.amuletMaster.Amulets.Find(am => am.ID == a.eAMULETID);
            if (ami != null && ami.AMULETVALUES.FindIndex(av => av.eAMULETYTYPE == eAMULETYTYPE) != -1)
            {
                count++;
            }
        }
        return count;
    }
    #endregion

    /// <summary>
    /// True when every party member is at full HP, so a heal would change nothing.
    /// </summary>
    public bool PlayerHpMaxCheck(List<CHAR.CharaData> charaDatas)
    {
        foreach (var charaData in charaDatas)
        {
            if (charaData.currentHp < charaData.Hp)
            {
                return false;
            }
        }
        return true;
    }
}
