using System;
using System.Collections.Generic;
using System.Linq;
using BU;
using CHAR;
using COMDATA;
using MAGIC;
using UnityEngine;

public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    /// <summary>
    /// Builds the tooltip text for one spell card as a list of sections joined by "\n", with the
    /// mana cost appended last unless skip is set. With magicSlotData null the master entry is
    /// cloned as is; otherwise CloneMagic applies the slot's ExMagic and ex before any value is
    /// read, so every figure below reflects the upgraded card.
    /// </summary>
    public string GetMagicDiscription(
    EMAGICID ID,
    MagicSlotData magicSlotData = null,
    bool elementinclude = false,
    CharaData charaData = null,
    CharaData targetcharaData = null,
    bool skip = false)
    {
        // magic is always a clone, so adjusting its fields here never alters the shared master
        // list.
        Magic magic;
        // The master is cached lazily on first use, so this method may run before anything else in
        // the class has set _magicMaster.
        if (_magicMaster == null)
            _magicMaster = GameManager.Ins.magicMaster;
        // str is the final result, assembled from stringList at the end of the method.
        string str = "";
        // Each entry becomes one line of the tooltip; empty entries are dropped when the list is
        // joined.
        List<string> stringList = new List<string>();
        // Find returns null when ID has no master entry, and the Clone or CloneMagic call would
        // then throw, so callers must pass IDs that exist in MAGICs.
        if (magicSlotData != null)
            magic = _magicMaster.MAGICs.Find(mg => mg.ID == ID).CloneMagic(magicSlotData.ExMagic, magicSlotData.ex);
        else
            magic = _magicMaster.MAGICs.Find(mg => mg.ID == ID).Clone();
        // The element line is shown for any real element, and for NORMAL only on attacks; OTHER,
        // and NORMAL on non-attacks, print nothing.
        if (elementinclude)
        {
            if (magic.ELEMENT != EELEMENT.NORMAL && magic.ELEMENT != EELEMENT.OTHER)
                stringList.Add(this.ElementDiscription(magic) + Environment.NewLine);
            else if (magic.ELEMENT == EELEMENT.NORMAL && magic.TYPE == EMAGICTYPE.ATTACK)
                stringList.Add(this.ElementDiscription(magic) + Environment.NewLine);
        }
        // skip drops the type and power lines here and the mana line at the end; it is the compact
        // form used when only the effects are wanted.
        if (!skip)
        {
            // Only attacks pass targetcharaData to PowerDiscription, so a target-dependent power
            // figure appears only for ATTACK; SPATTAK and DEFFENSE use the caster alone.
            switch (magic.TYPE)
            {
                // ATTACK and SPATTAK both list type, power and assist; DEBUFF and SPCIAL list the
                // type only; SUPPORT shows heal power in place of attack power.
                case EMAGICTYPE.ATTACK:
                    stringList.Add(this.TypeDiscription(magic));
                    stringList.Add(this.PowerDiscription(magic, magicSlotData, charaData, targetcharaData));
                    stringList.Add(this.AssistDiscription(magic));
                    break;
                case EMAGICTYPE.DEFFENSE:
                    stringList.Add(this.TypeDiscription(magic));
                    stringList.Add(this.PowerDiscription(magic, magicSlotData, charaData));
                    break;
                case EMAGICTYPE.DEBUFF:
                    stringList.Add(this.TypeDiscription(magic));
                    break;
                case EMAGICTYPE.SUPPORT:
                    stringList.Add(this.TypeDiscription(magic));
                    stringList.Add(this.HealPowerDiscription(magic, magicSlotData, charaData));
                    break;
                case EMAGICTYPE.SPCIAL:
                    stringList.Add(this.TypeDiscription(magic));
                    break;
                case EMAGICTYPE.SPATTAK:
                    stringList.Add(this.TypeDiscription(magic));
                    stringList.Add(this.PowerDiscription(magic, magicSlotData, charaData));
                    stringList.Add(this.AssistDiscription(magic));
                    break;
            }
        }
        // str1 collects the effect body: special condition, power formula, sub-kind effects,
        // singular buff, critical, star-chant notes and guard, in that order, and becomes one
        // entry of stringList.
        string str1 = "";
        // The condition list is checked twice; the second pair of tests adds nothing. MAGLISTs
        // must be non-empty because every branch below reads MAGLISTs[0].
        if (magic.specialMagic.sPCommandConditions != null && magic.specialMagic.sPCommandConditions.Count > 0 && magic.MAGLISTs != null && magic.MAGLISTs.Count > 0 && magic.specialMagic.sPCommandConditions != null && magic.specialMagic.sPCommandConditions.Count > 0)
        {
            StringConv stringConv1 = new StringConv();
            // Every branch reads the slot's ExMagic and Count; without slot data both count as 0.
            switch (magic.specialMagic.cALCTYPE)
            {
                // Flat addition: base + ExMagic.VALUE + one per upgrade. For example MAGLISTs[0] =
                // 5, ExMagic.VALUE = 2 and Count = 3 show "10".
                case ECALCTYPE.PowerAddition:
                    stringConv1.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_CALCTYPE_.ToString() + magic.specialMagic.cALCTYPE.ToString());
                    stringConv1.VALUE = (magic.MAGLISTs[0] + (magicSlotData?.ExMagic.VALUE ?? 0) + (magicSlotData?.Count ?? 0)).ToString();
                    // Joins the triggering card types with "/". The separator goes in only once
                    // MAGICTYPE is non-empty, so the first name has none before it.
                    foreach (SPCommandCondition sPcommandCondition in magic.specialMagic.sPCommandConditions)
                    {
                        if (stringConv1.MAGICTYPE != "")
                            stringConv1.MAGICTYPE += "/";
                        stringConv1.MAGICTYPE += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_EMAGICTYPE_.ToString() + sPcommandCondition.eMAGICTYPE.ToString());
                    }
                    break;
                // Multiplier grows by 0.2 per upgrade: 1.5 + 0 + 2 × 0.2 = 1.9. Shown as a float,
                // so the text depends on the float's ToString under the current culture.
                case ECALCTYPE.PowerDoubling:
                    stringConv1.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_CALCTYPE_.ToString() + magic.specialMagic.cALCTYPE.ToString());
                    stringConv1.VALUE = ((float)magic.MAGLISTs[0] + (float)(magicSlotData?.ExMagic.VALUE ?? 0) + (magicSlotData?.Count ?? 0) * 0.2f).ToString();
                    foreach (SPCommandCondition sPcommandCondition in magic.specialMagic.sPCommandConditions)
                    {
                        if (stringConv1.MAGICTYPE != "")
                            stringConv1.MAGICTYPE += "/";
                        stringConv1.MAGICTYPE += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_EMAGICTYPE_.ToString() + sPcommandCondition.eMAGICTYPE.ToString());
                    }
                    break;
                // ATK/DEF down ignores Count; only the ExMagic bonus is added to the base.
                case ECALCTYPE.ATK_DEF_DOWN:
                    stringConv1.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_CALCTYPE_.ToString() + magic.specialMagic.cALCTYPE.ToString());
                    stringConv1.VALUE = (magic.MAGLISTs[0] + (magicSlotData?.ExMagic.VALUE ?? 0)).ToString();
                    foreach (SPCommandCondition sPcommandCondition in magic.specialMagic.sPCommandConditions)
                    {
                        if (stringConv1.MAGICTYPE != "")
                            stringConv1.MAGICTYPE += "/";
                        stringConv1.MAGICTYPE += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_EMAGICTYPE_.ToString() + sPcommandCondition.eMAGICTYPE.ToString());
                    }
                    break;
                // Every other calc type is treated as a damage-over-time condition that lasts 2
                // turns plus the caster's ability bonus, and gets an attached chance line.
                default:
                    stringConv1.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_CALCTYPE_.ToString() + magic.specialMagic.cALCTYPE.ToString());
                    foreach (SPCommandCondition sPcommandCondition in magic.specialMagic.sPCommandConditions)
                    {
                        if (stringConv1.MAGICTYPE != "")
                            stringConv1.MAGICTYPE += "/";
                        stringConv1.MAGICTYPE += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_EMAGICTYPE_.ToString() + sPcommandCondition.eMAGICTYPE.ToString());
                    }
                    // Without a caster the bonus is 0, so the tooltip shows the bare 2 turns.
                    int abilityDebuffTurn = 0;
                    if (charaData != null)
                        abilityDebuffTurn = this.GetAbilityDebuffTurn(charaData);
                    stringConv1.TURN = (2 + abilityDebuffTurn).ToString();
                    stringConv1.VALUE = (magic.MAGLISTs[0] + (magicSlotData?.ExMagic.VALUE ?? 0)).ToString();
                    // Calc types outside the four mapped here leave NONE, and the name lookup then
                    // uses the key suffix "NONE".
                    EVALUTYPE_BUFFDEBUFF type = EVALUTYPE_BUFFDEBUFF.NONE;
                    switch (magic.specialMagic.cALCTYPE)
                    {
                        case ECALCTYPE.BURN:
                            type = EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN;
                            break;
                        case ECALCTYPE.WHIRLWIND:
                            type = EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_WHIRLWIND;
                            break;
                        case ECALCTYPE.THUNDER:
                            type = EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER;
                            break;
                        case ECALCTYPE.GASH:
                            type = EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_GASH;
                            break;
                    }
                    // The status name is wrapped in an orange rich-text color tag.
                    stringConv1.VALUE_F = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + type.ToString()) + "</color>";
                    // The format built here is a '^'-delimited sub-description appended to the
                    // main format.
                    StringConv stringConv6 = new StringConv();
                    // Slot 0 reads the new object's format, which has only just been constructed,
                    // and the result is "^name : description^".
                    string[] strArray = new string[6]
                    {
            stringConv6.format,
            "^",
            null,
            null,
            null,
            null
                    };
                    strArray[2] = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + type.ToString());
                    strArray[3] = " : ";
                    strArray[4] = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_DAMAGE_OVER_TIME_ELEMENT_F.ToString());
                    strArray[5] = "^";
                    stringConv6.format = string.Concat(strArray);
                    // The chance is 10% plus 5% per upgrade: Count = 2 gives "20%". No cap is
                    // applied here.
                    int num = 10;
                    if (magicSlotData != null)
                        num += magicSlotData.Count * 5;
                    stringConv6.VALUE_F = num.ToString() + "%";
                    // The sub-description is formatted first and then appended to the outer
                    // format, so its placeholders are already resolved before the outer pass runs.
                    stringConv1.format += this.StringFormattingConv(stringConv6);
                    break;
            }
            str1 += this.StringFormattingConv(stringConv1);
        }
        // This second section describes how power is calculated; kinds not listed add nothing
        // here.
        EMAGIC_POWER_CALC_KIND power_calc_kind = magic.EMAGIC_POWER_CALC_KIND;
        switch (power_calc_kind)
        {
            // Target-stat, HP-percent, debuff and electric kinds share one template. VALUE_F is
            // shown as a percentage: 0.25 becomes "25%".
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_ATK:
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_DEF:
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_SUP:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_SELFHP_PER:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_DEBUFF:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_TARGET_ELEC:
                StringConv stringConv9 = new StringConv();
                stringConv9.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                stringConv9.VALUE = magic.POWER_CALC_VALUE.ToString();
                stringConv9.VALUE_F = (magic.HPPER_VALUE_F * 100f).ToString() + "%";
                // 0 means no team character, and CHARA_NAME is then left unset.
                if (magic.POWER_TEAM_CHARA != 0)
                    stringConv9.CHARA_NAME = this.GetString_N(ESTRINGTABLE.INPUT, magic.POWER_TEAM_CHARA.ToString());
                if (magic.POWER_BY_TARGET_DEBUFF != EBUFFDEBUFFID.BD_NONE)
                {
                    // Assumes the debuff ID exists in the master; a miss returns null and throws
                    // on vALUTYPE.
                    BuffDebuff buffDebuff = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == magic.POWER_BY_TARGET_DEBUFF);
                    stringConv9.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString());
                }
                str1 += this.StringFormattingConv(stringConv9);
                break;
            // The redraw-count bonus always carries a fixed cap line with the value 3, which is
            // appended to its template.
            case EMAGIC_POWER_CALC_KIND.POWER_BY_REDRAW_COUNT:
                StringConv stringConv10 = new StringConv();
                stringConv10.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                stringConv10.VALUE = magic.POWER_CALC_VALUE.ToString();
                StringConv stringConv11 = new StringConv();
                stringConv11.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAX_VALUE);
                stringConv11.VALUE = 3.ToString();
                stringConv10.format += this.StringFormattingConv(stringConv11);
                str1 += this.StringFormattingConv(stringConv10);
                break;
            // The Satan Soul text is wrapped in a green span that opens here and closes after the
            // formatted value.
            case EMAGIC_POWER_CALC_KIND.POWER_BY_SATAN_SOUL:
                str1 = str1 + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_IN_SATAN_SOUL) + Environment.NewLine;
                StringConv stringConv12 = new StringConv();
                stringConv12.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                stringConv12.VALUE = magic.POWER_CALC_VALUE.ToString();
                str1 += this.StringFormattingConv(stringConv12);
                str1 += "</color>";
                break;
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_BLOCK_VALUE:
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE:
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_BLOCK_VALUE_HARF:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_BLOCKING_DAMAGE_HALF:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_BLOCKING_DAMAGE:
                str1 = str1 + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                break;
            // Only the first listed element is named, even when POWER_CALC_ELEMENTs holds several.
            case EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT:
                if (magic.POWER_CALC_ELEMENTs != null && magic.POWER_CALC_ELEMENTs.Count() > 0)
                {
                    StringConv stringConv13 = new StringConv();
                    stringConv13.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                    stringConv13.ELEMENT = "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + magic.POWER_CALC_ELEMENTs[0].ToString()) + "</color>";
                    stringConv13.VALUE = magic.POWER_CALC_VALUE.ToString();
                    str1 += this.StringFormattingConv(stringConv13);
                }
                break;
            case EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT_DECK:
                if (magic.POWER_CALC_ELEMENTs != null && magic.POWER_CALC_ELEMENTs.Count() > 0)
                {
                    StringConv stringConv14 = new StringConv();
                    stringConv14.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                    stringConv14.ELEMENT = "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + magic.POWER_CALC_ELEMENTs[0].ToString()) + "</color>";
                    stringConv14.VALUE = magic.POWER_CALC_VALUE.ToString();
                    str1 += this.StringFormattingConv(stringConv14);
                }
                break;
            case EMAGIC_POWER_CALC_KIND.POWER_BY_TOTAL_BLOCK:
                str1 = str1 + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                break;
            // The card name shown is the spell's own, looked up by its ID.
            case EMAGIC_POWER_CALC_KIND.POWER_BY_CARD_COUNT_DECK:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_PILE:
                StringConv stringConv15 = new StringConv();
                stringConv15.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                stringConv15.CARD = "<color #CCEE22>" + this.GetString_N(ESTRINGTABLE.INPUT, magic.ID.ToString()) + "</color>";
                stringConv15.VALUE = magic.POWER_CALC_VALUE.ToString();
                str1 += this.StringFormattingConv(stringConv15);
                break;
        }
        // The third section walks every sub-kind of the spell in order. str9 accumulates their
        // text, and each entry prefixes a newline only when something came before it.
        if (magic.MAGICKINDs != null && magic.MAGICKINDs.Count > 0)
        {
            if (str1 != "")
                str1 += Environment.NewLine;
            string str9 = "";
            // flag1 makes the damage-over-time explanation appear only once per tooltip, even when
            // several such debuffs are listed.
            bool flag1 = false;
            // flag2 marks the summon cards; for these, BUFF_TURN upgrades skip the cost-based turn
            // bonus.
            bool flag2 = false;
            switch (magic.ID)
            {
                case EMAGICID.MG_SummonScorpion_1:
                case EMAGICID.MG_SummonSajitarius_1:
                case EMAGICID.MG_SummonTaurus_1:
                case EMAGICID.MG_SummonAquarius_1:
                case EMAGICID.MG_SummonCancer_1:
                case EMAGICID.MG_SummonLeo_1:
                case EMAGICID.MG_SummonBargo_1:
                case EMAGICID.MG_SummonAries_1:
                case EMAGICID.MG_SummonCapricorn_1:
                    flag2 = true;
                    break;
            }
            foreach (MagicSubKindData magicKind in magic.MAGICKINDs)
            {
                switch (magicKind.eMAGIC_SUB_KIND)
                {
                    case EMAGIC_SUB_KIND.REINFORCEMENTS:
                        // This text is a literal rather than a localized lookup, so it reads the
                        // same in every language.
                        str9 += "魔物を召喚する";
                        break;
                    case EMAGIC_SUB_KIND.DEBUFF:
                        if (magicKind.BUFFDEBUFFIDs == null || magicKind.BUFFDEBUFFIDs.Count <= 0)
                            break;
                        foreach (BuffDebuffIndividualData debuffid in magicKind.BUFFDEBUFFIDs)
                        {
                            if (str9 != "")
                                str9 += Environment.NewLine;
                            int num3 = 0;
                            float num4 = 0.0f;
                            // Assumes the ID is in the master; a null here throws on the TURN and
                            // VALUE reads below.
                            BuffDebuff buffDebuff = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == debuffid.EBUFFDEBUFFID);
                            // -1 in the per-card data means "use the master default", for both
                            // turn and value.
                            if (debuffid.TURN == -1)
                                num3 = buffDebuff.TURN;
                            else
                                num3 = debuffid.TURN;
                            if (debuffid.VALUE == -1f)
                                num4 = buffDebuff.VALUE;
                            else
                                num4 = debuffid.VALUE;
                            // The caster's ability adds debuff turns before any upgrade adds its
                            // own.
                            if (charaData != null)
                                num3 += this.GetAbilityDebuffTurn(charaData);
                            if (magicSlotData != null)
                            {
                                // The singular upgrade boosts turn or value. Value boosts depend
                                // on the stat type, and types not listed get nothing.
                                switch (magicSlotData.ExMagic.eSINGULAR)
                                {
                                    case ESINGULAR.DEBUFF_TURN:
                                        num3 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.DEBUFF_TURN, magic.MPCOST);
                                        break;
                                    case ESINGULAR.DEBUFF_VALUE:
                                        switch (buffDebuff.vALUTYPE)
                                        {
                                            case EVALUTYPE_BUFFDEBUFF.HP:
                                            case EVALUTYPE_BUFFDEBUFF.ATK:
                                            case EVALUTYPE_BUFFDEBUFF.DEF:
                                            case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                                num4 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.DEBUFF_VALUE, magic.MPCOST);
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN:
                                                num4 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_R;
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                            case EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                                num4 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_F + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.DEBUFF_VALUE, magic.MPCOST);
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE:
                                                num4 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_DAMAGE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.DEBUFF_VALUE, magic.MPCOST, EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE);
                                                break;
                                        }
                                        break;
                                }
                                // Per-card upgrade scaling. The DAMAGE_RATE cards subtract 5 per
                                // upgrade, so Count = 2 takes 10 off num4.
                                switch (buffDebuff.vALUTYPE)
                                {
                                    case EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE:
                                        switch (magicSlotData.EMAGICID)
                                        {
                                            case EMAGICID.MG_Provok:
                                            case EMAGICID.MG_LX_BIG_FIGUAR_EYES:
                                            case EMAGICID.MG_GI_GANKO:
                                                num4 -= magicSlotData.Count * 5f;
                                                break;
                                        }
                                        break;
                                    case EVALUTYPE_BUFFDEBUFF.HP:
                                    case EVALUTYPE_BUFFDEBUFF.ATK:
                                    case EVALUTYPE_BUFFDEBUFF.DEF:
                                    case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                        switch (magicSlotData.EMAGICID)
                                        {
                                            case EMAGICID.MG_MJ_SUIMA:
                                            case EMAGICID.MG_MJ_SEILA:
                                            case EMAGICID.MG_LX_IATSU:
                                            case EMAGICID.MG_LX_EVA_STONE_EYES:
                                            case EMAGICID.MG_GI_CRUSH_ZETSU:
                                                num4 += magicSlotData.Count;
                                                break;
                                        }
                                        break;
                                }
                            }
                            StringConv stringConv16 = new StringConv();
                            stringConv16.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            string str10 = "";
                            if (buffDebuff.CATEGORY == EBUFFCATEGORY.DEBUFF && (buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ATK || buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DEF))
                                str10 = "D";
                            // The "D" suffix selects the separate debuff wording for ATK and DEF
                            // names.
                            stringConv16.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + str10);
                            switch (buffDebuff.vALUTYPE)
                            {
                                case EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE:
                                    stringConv16.BUFFDEBUFF_NAME = "<color #EEAA00>" + stringConv16.BUFFDEBUFF_NAME + "</color>";
                                    StringConv stringConv17 = new StringConv();
                                    stringConv17.BUFFDEBUFF_NAME = "^" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString()) + "^";
                                    stringConv17.VALUE_F = (buffDebuff.VALUE * 100f).ToString() + "%";
                                    stringConv16.BUFFDEBUFF_NAME += this.StringFormattingConv(stringConv17);
                                    break;
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN:
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_FREEZE:
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_GASH:
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_WHIRLWIND:
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER:
                                    string str13 = "";
                                    // Only the label "(x3)" is added; num4 itself is unchanged.
                                    if (magicSlotData != null && magicSlotData.ExMagic.eSINGULAR == ESINGULAR.STATUS_EFFECT_DAMAGE_PLUS)
                                        str13 += "(x3)";
                                    stringConv16.BUFFDEBUFF_NAME = "<color #EEAA00>" + stringConv16.BUFFDEBUFF_NAME + "</color>" + str13;
                                    if (!flag1)
                                    {
                                        flag1 = true;
                                        StringConv stringConv18 = new StringConv();
                                        stringConv18.format = "^" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_DAMAGE_OVER_TIME_ELEMENT.ToString()).Replace("[TURN_B]", "") + "^";
                                        // The per-tick figure is 10% of the card's power, rounded
                                        // up: power 23 gives 3.
                                        stringConv18.VALUE = Mathf.CeilToInt(this.GetPowerDiscription(magic, magicSlotData, charaData) * 0.1f).ToString();
                                        stringConv16.BUFFDEBUFF_NAME += this.StringFormattingConv(stringConv18);
                                        break;
                                    }
                                    break;
                                case EVALUTYPE_BUFFDEBUFF.COMMAND_DISABLED:
                                case EVALUTYPE_BUFFDEBUFF.FROSTBITE:
                                case EVALUTYPE_BUFFDEBUFF.ITEM_LOCK:
                                case EVALUTYPE_BUFFDEBUFF.PARALYZE:
                                    stringConv16.BUFFDEBUFF_NAME = "<color #EEAA00>" + stringConv16.BUFFDEBUFF_NAME + "</color>";
                                    stringConv16.BUFFDEBUFF_NAME = stringConv16.BUFFDEBUFF_NAME + "^" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString()) + "^";
                                    break;
                            }
                            // TURN_B is set after all the name edits, so every branch shares the
                            // same turn figure.
                            stringConv16.TURN_B = num3.ToString();
                            switch (debuffid.EBUFFDEBUFFID)
                            {
                                case EBUFFDEBUFFID.BD_STUN_PROB:
                                case EBUFFDEBUFFID.BD_STUN_ATTAK:
                                case EBUFFDEBUFFID.BD_STUN_DEFFENSE:
                                case EBUFFDEBUFFID.BD_STUN_SUPPORT:
                                case EBUFFDEBUFFID.BD_STUN_PROB_SS:
                                case EBUFFDEBUFFID.BD_STUN_PROB_S:
                                case EBUFFDEBUFFID.BD_STUN_PROB_M:
                                case EBUFFDEBUFFID.BD_STUN_PROB_L:
                                case EBUFFDEBUFFID.BD_STUN_20:
                                case EBUFFDEBUFFID.BD_STUN_30:
                                case EBUFFDEBUFFID.BD_STUN_40:
                                case EBUFFDEBUFFID.BD_STUN_50:
                                case EBUFFDEBUFFID.BD_STUN_60:
                                case EBUFFDEBUFFID.BD_ATK_STUN_100:
                                case EBUFFDEBUFFID.BD_DEF_STUN_100:
                                case EBUFFDEBUFFID.BD_SUP_STUN_70:
                                case EBUFFDEBUFFID.BD_SUP_STUN_100:
                                    // The fixed-chance and typed stuns share four templates; the
                                    // others look up their own key by ID.
                                    switch (debuffid.EBUFFDEBUFFID)
                                    {
                                        case EBUFFDEBUFFID.BD_STUN_20:
                                        case EBUFFDEBUFFID.BD_STUN_30:
                                        case EBUFFDEBUFFID.BD_STUN_40:
                                        case EBUFFDEBUFFID.BD_STUN_50:
                                        case EBUFFDEBUFFID.BD_STUN_60:
                                            stringConv16.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_STUN_BD_STUN_PROB.ToString());
                                            break;
                                        case EBUFFDEBUFFID.BD_ATK_STUN_100:
                                            stringConv16.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_STUN_BD_STUN_ATTAK.ToString());
                                            break;
                                        case EBUFFDEBUFFID.BD_DEF_STUN_100:
                                            stringConv16.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_STUN_BD_STUN_DEFFENSE.ToString());
                                            break;
                                        case EBUFFDEBUFFID.BD_SUP_STUN_70:
                                        case EBUFFDEBUFFID.BD_SUP_STUN_100:
                                            stringConv16.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_STUN_BD_STUN_SUPPORT.ToString());
                                            break;
                                        default:
                                            stringConv16.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_STUN_.ToString() + debuffid.EBUFFDEBUFFID.ToString());
                                            break;
                                    }
                                    float num5 = buffDebuff.PROB;
                                    if (magicSlotData != null)
                                    {
                                        if (magicSlotData.ExMagic.eSINGULAR == ESINGULAR.DEBUFF_PROB)
                                            num5 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_PROB + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.DEBUFF_PROB, magic.MPCOST);
                                        if (magicSlotData.EMAGICID == EMAGICID.MG_GJ_LEVI_SILENT || magicSlotData.EMAGICID == EMAGICID.MG_GI_CANA_SLEEP)
                                            num5 += magicSlotData.Count * 0.05f;
                                    }
                                    // The chance is capped at 100% after the bonuses, then
                                    // rounded: 0.875 shows "88%".
                                    if (num5 > 1f)
                                        num5 = 1f;
                                    stringConv16.VALUE_F = Mathf.RoundToInt(num5 * 100f).ToString() + "%";
                                    // The true argument passed to StringFormattingConv is used
                                    // only here, for stun lines.
                                    str9 += this.StringFormattingConv(stringConv16, true);
                                    switch (magic.ID)
                                    {
                                        case EMAGICID.MG_SummonScorpion_1:
                                        case EMAGICID.MG_SummonAquarius_1:
                                            str9 = str9 + Environment.NewLine + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK.ToString()) + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_STAR_CHANT_STUN.ToString()) + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK_DEL.ToString()) + "</color>";
                                            break;
                                        case EMAGICID.MG_SummonTaurus_1:
                                        case EMAGICID.MG_SummonCancer_1:
                                        case EMAGICID.MG_SummonLeo_1:
                                        case EMAGICID.MG_SummonBargo_1:
                                        case EMAGICID.MG_SummonCapricorn_1:
                                            str9 = str9 + Environment.NewLine + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK.ToString()) + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_STAR_CHANT_STUN_TYPE.ToString()) + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK_DEL.ToString()) + "</color>";
                                            break;
                                    }
                                    break;
                                default:
                                    StringConv stringConv43 = new StringConv();
                                    // Two-pass formatting: the name and turn are filled in first,
                                    // then the numeric placeholders in the result.
                                    stringConv43.format = this.StringFormattingConv(stringConv16);
                                    stringConv43.VALUE = num4.ToString();
                                    // Each value slot is filled only if the template contains it.
                                    // VALUE_F is a fraction shown as a percent; VALUE_F_G shows
                                    // the absolute value as is.
                                    if (stringConv43.format.Contains("[VALUE_F]"))
                                    {
                                        float num19 = num4 * 100f;
                                        stringConv43.VALUE_F = Mathf.RoundToInt(num19).ToString() + "%";
                                    }
                                    if (stringConv43.format.Contains("[VALUE_F_G]"))
                                        stringConv43.VALUE_F_G = Math.Abs(num4).ToString() + "%";
                                    if (stringConv43.format.Contains("[VALUE_I]"))
                                        stringConv43.VALUE_I = num4.ToString();
                                    str9 += this.StringFormattingConv(stringConv43);
                                    if (magic.ID == EMAGICID.MG_SummonAries_1)
                                    {
                                        str9 = str9 + Environment.NewLine + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK.ToString()) + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_STAR_CHANT_DEBUFF.ToString()) + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK_DEL.ToString()) + "</color>";
                                    }
                                    break;
                            }
                            // Debuffs that cannot stack get the overwrite note; stun chances are
                            // excluded.
                            if (buffDebuff.NO_DUPLICATION_TURNUPDATE || buffDebuff.NODUPLICATIONFLG)
                            {
                                if (buffDebuff.vALUTYPE != EVALUTYPE_BUFFDEBUFF.STUN_PROB)
                                    str9 = str9 + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OVERRITE_CARD.ToString());
                            }
                        }
                        break;
                    case EMAGIC_SUB_KIND.BUFF:
                    case EMAGIC_SUB_KIND.SELF_BUFF:
                    case EMAGIC_SUB_KIND.SELF_BUFF_ALL:
                        if (magicKind.BUFFDEBUFFIDs == null || magicKind.BUFFDEBUFFIDs.Count <= 0)
                            break;
                        foreach (BuffDebuffIndividualData debuffid in magicKind.BUFFDEBUFFIDs)
                        {
                            if (str9 != "")
                                str9 += Environment.NewLine;
                            int num6 = 0;
                            float num7 = 0.0f;
                            BuffDebuff buffDebuff = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == debuffid.EBUFFDEBUFFID);
                            if (debuffid.TURN == -1)
                                num6 = buffDebuff.TURN;
                            else
                                num6 = debuffid.TURN;
                            if (debuffid.VALUE == -1f)
                                num7 = buffDebuff.VALUE;
                            else
                                num7 = debuffid.VALUE;
                            // Buffs use the caster's buff-turn ability, which differs from the
                            // debuff-turn ability used above.
                            if (charaData != null)
                                num6 += this.GetAbilityBuffTurn(charaData);
                            if (magicSlotData != null)
                            {
                                switch (magicSlotData.ExMagic.eSINGULAR)
                                {
                                    case ESINGULAR.BUFF_TURN:
                                        if (flag2)
                                        {
                                            num6 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN;
                                            break;
                                        }
                                        // BD_ATTACK_D_S never receives the singular turn or value
                                        // bonus.
                                        if (buffDebuff.ID != EBUFFDEBUFFID.BD_ATTACK_D_S)
                                        {
                                            num6 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.BUFF_TURN, magic.MPCOST);
                                            break;
                                        }
                                        break;
                                    case ESINGULAR.BUFF_VALUE:
                                        switch (buffDebuff.vALUTYPE)
                                        {
                                            case EVALUTYPE_BUFFDEBUFF.HP:
                                            case EVALUTYPE_BUFFDEBUFF.ATK:
                                            case EVALUTYPE_BUFFDEBUFF.DEF:
                                            case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                                if (buffDebuff.ID != EBUFFDEBUFFID.BD_ATTACK_D_S)
                                                {
                                                    num7 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.BUFF_VALUE, magic.MPCOST);
                                                    break;
                                                }
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN:
                                                num7 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_R;
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.CRITICAL:
                                            case EVALUTYPE_BUFFDEBUFF.DODGE:
                                                num7 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_PROB + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.CRITICAL, magic.MPCOST);
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                            case EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                                num7 += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_F + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.BUFF_VALUE, magic.MPCOST);
                                                break;
                                        }
                                        break;
                                }
                                // Every switch below dereferences magicSlotData.EMAGICID, which is
                                // safe only inside this non-null block.
                                switch (buffDebuff.vALUTYPE)
                                {
                                    case EVALUTYPE_BUFFDEBUFF.HP:
                                    case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                        if (magicSlotData.EMAGICID == EMAGICID.MG_Irumerer || magicSlotData.EMAGICID == EMAGICID.MG_Godscrown)
                                        {
                                            num7 += magicSlotData.Count;
                                            break;
                                        }
                                        break;
                                    case EVALUTYPE_BUFFDEBUFF.ATK:
                                    case EVALUTYPE_BUFFDEBUFF.DEF:
                                        switch (magicSlotData.EMAGICID)
                                        {
                                            case EMAGICID.MG_W_EX_01:
                                            case EMAGICID.MG_Conviction:
                                            case EMAGICID.MG_Watch:
                                            case EMAGICID.MG_Gale:
                                            case EMAGICID.MG_Concentration:
                                            case EMAGICID.MG_NEW_SECONDORIGIN:
                                            case EMAGICID.MG_ModeRaienryu_1:
                                            case EMAGICID.MG_ModeEnryuou_1:
                                            case EMAGICID.MG_FireDash_1:
                                            case EMAGICID.MG_Arms:
                                            case EMAGICID.MG_armor:
                                            case EMAGICID.MG_KnightofGod:
                                            case EMAGICID.MG_Godscrown:
                                            case EMAGICID.MG_KnightofGod_Range:
                                            case EMAGICID.MG_Godscrown_Range:
                                            case EMAGICID.MG_ASSULT:
                                            case EMAGICID.MG_OUTCROTH:
                                            case EMAGICID.MG_IDOLDANCE:
                                            case EMAGICID.MG_ORDER:
                                            case EMAGICID.MG_MJ_FUNNU:
                                            case EMAGICID.MG_MJ_KAIHOU:
                                            case EMAGICID.MG_GJ_MODE_TETSURYUEI:
                                            case EMAGICID.MG_GJ_KUROGANE:
                                            case EMAGICID.MG_JV_SIERA:
                                            case EMAGICID.MG_JV_SHITTO:
                                            case EMAGICID.MG_JV_AIZOU:
                                            case EMAGICID.MG_LX_DOKI:
                                            case EMAGICID.MG_GI_IFU:
                                                num7 += magicSlotData.Count;
                                                break;
                                        }
                                        break;
                                    case EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                    case EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                        switch (magicSlotData.EMAGICID)
                                        {
                                            case EMAGICID.MG_W_EX_03:
                                            case EMAGICID.MG_STARLIGHT:
                                            case EMAGICID.MG_WARCRY:
                                                // Fractional buffs gain 0.05 per upgrade, so Count =
                                                // 3 adds 0.15, which shows as 15% points.
                                                num7 += magicSlotData.Count * 0.05f;
                                                break;
                                        }
                                        break;
                                    case EVALUTYPE_BUFFDEBUFF.CRITICAL:
                                        switch (magicSlotData.EMAGICID)
                                        {
                                            case EMAGICID.MG_AR_02:
                                            case EMAGICID.MG_AB_INCEDENT:
                                                num7 += magicSlotData.Count * 0.05f;
                                                break;
                                        }
                                        break;
                                    case EVALUTYPE_BUFFDEBUFF.DODGE:
                                        switch (magicSlotData.EMAGICID)
                                        {
                                            case EMAGICID.MG_DODGE_1:
                                            case EMAGICID.MG_vernier:
                                            case EMAGICID.MG_Ilbernia:
                                            case EMAGICID.MG_GJ_LEVI_AIR:
                                                num7 += magicSlotData.Count * 0.05f;
                                                break;
                                        }
                                        break;
                                }
                            }
                            StringConv stringConv18 = new StringConv();
                            stringConv18.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            string str10 = "";
                            if (buffDebuff.CATEGORY == EBUFFCATEGORY.DEBUFF && (buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ATK || buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DEF))
                                str10 = "D";
                            // Counterattack and charge buffs are named after the card itself, with
                            // the buff description in brackets.
                            if (buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK || buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE)
                            {
                                stringConv18.BUFFDEBUFF_NAME = this.GetString_N(ESTRINGTABLE.INPUT, magic.ID.ToString());
                                stringConv18.BUFFDEBUFF_NAME = stringConv18.BUFFDEBUFF_NAME + "(" + this.MakeBuffDebuffDesc(buffDebuff.ID) + ")";
                            }
                            else
                            {
                                switch (buffDebuff.ID)
                                {
                                    case EBUFFDEBUFFID.BD_WINDCHARGE:
                                    case EBUFFDEBUFFID.BD_WINDDEBUFF:
                                    case EBUFFDEBUFFID.BD_DEBUFFCLEAR:
                                    case EBUFFDEBUFFID.BD_VIRTUE:
                                    case EBUFFDEBUFFID.BD_SELFJUDGEMENT:
                                        stringConv18.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.ID.ToString() + str10);
                                        stringConv18.TURN_B = num6.ToString();
                                        break;
                                    default:
                                        stringConv18.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + str10);
                                        stringConv18.TURN_B = num6.ToString();
                                        break;
                                }
                            }
                            // Prepared for the default case only; the special IDs below rebuild
                            // stringConv18 and ignore this object.
                            StringConv stringConv19 = new StringConv();
                            stringConv19.format = this.StringFormattingConv(stringConv18);
                            stringConv19.VALUE = num7.ToString();
                            if (stringConv19.format.Contains("[VALUE_F]"))
                            {
                                float num8 = num7 * 100f;
                                stringConv19.VALUE_F = Mathf.RoundToInt(num8).ToString() + "%";
                            }
                            if (stringConv19.format.Contains("[VALUE_F_G]"))
                                stringConv19.VALUE_F_G = Math.Abs(num7).ToString() + "%";
                            StringConv stringConv20 = new StringConv();
                            switch (debuffid.EBUFFDEBUFFID)
                            {
                                case EBUFFDEBUFFID.BD_EXATTACK_THUNDER:
                                case EBUFFDEBUFFID.BD_EXATTACK_CANA:
                                    stringConv20.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString()).Replace("[TURN_B]", "").Trim();
                                    stringConv18.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    stringConv18.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString()) + "</color>";
                                    str9 = str9 + this.StringFormattingConv(stringConv18) + "^" + this.StringFormattingConv(stringConv20) + "^";
                                    break;
                                case EBUFFDEBUFFID.BD_EXATTACK_SWORD_ICE:
                                case EBUFFDEBUFFID.BD_EXATTACK_SWORD_TENRIN:
                                case EBUFFDEBUFFID.BD_EXATTACK_SWORD_YUZETSU:
                                case EBUFFDEBUFFID.BD_EXATTACK_SWORD_NAKAGAMI:
                                case EBUFFDEBUFFID.BD_EXATTACK_GEMINI:
                                    stringConv20.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_EXATTACK_SWORD.ToString());
                                    stringConv20.CARD = this.GetString_N(ESTRINGTABLE.INPUT, buffDebuff.EXATTACK_ID.ToString());
                                    string str22 = "";
                                    if (magicSlotData != null)
                                    {
                                        switch (magicSlotData.ExMagic.eSINGULAR)
                                        {
                                            case ESINGULAR.DECK_KING_CARD_PLUS:
                                            case ESINGULAR.DECK_QUEEN_CARD_PLUS:
                                                str22 += "(x2)";
                                                break;
                                        }
                                    }
                                    int num9 = 0;
                                    if (charaData != null)
                                        num9 = charaData.Atk;
                                    // The extra attack's figure adds the caster's Atk to the
                                    // per-card value, or 0 when there is no caster.
                                    stringConv20.VALUE = (debuffid.VALUE + num9).ToString();
                                    stringConv18.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    stringConv18.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString()) + "</color>" + str22;
                                    str9 = str9 + this.StringFormattingConv(stringConv18) + "^" + this.StringFormattingConv(stringConv20) + "^";
                                    break;
                                case EBUFFDEBUFFID.BD_ELECCHARGE:
                                    StringConv stringConv21 = new StringConv();
                                    stringConv21.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString()).Replace("[TURN_B]", "");
                                    stringConv21.VALUE = num7.ToString();
                                    stringConv18.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    // Strips the space before a full stop that an empty turn slot
                                    // would otherwise leave.
                                    stringConv18.format = stringConv18.format.Replace(" .", ".");
                                    stringConv18.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + str10) + "</color>";
                                    stringConv18.TURN_B = num6.ToString();
                                    str9 = str9 + this.StringFormattingConv(stringConv18) + "^" + this.StringFormattingConv(stringConv21) + "^";
                                    break;
                                case EBUFFDEBUFFID.BD_SATANSOUL:
                                    stringConv18.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_BUFF_COUNT.ToString());
                                    // Without slot data the upgrade count is taken as 0.
                                    stringConv18.VALUE = (debuffid.VALUE + (magicSlotData?.Count ?? 0)).ToString();
                                    StringConv stringConv23 = new StringConv();
                                    stringConv23.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString());
                                    if (charaData != null)
                                    {
                                        // The HP share is rounded up: Hp 45 × 0.1 shows "(5)".
                                        int num10 = (int)MathF.Ceiling(charaData.Hp * buffDebuff.VALUE);
                                        stringConv23.VALUE = "(" + num10.ToString() + ")";
                                    }
                                    stringConv23.VALUE_F = (buffDebuff.VALUE * 100f).ToString() + "%";
                                    stringConv18.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + str10) + "</color>";
                                    stringConv18.TURN_B = "";
                                    str9 = str9 + this.StringFormattingConv(stringConv18) + "^" + this.StringFormattingConv(stringConv23) + "^";
                                    break;
                                case EBUFFDEBUFFID.BD_REBELLION:
                                case EBUFFDEBUFFID.BD_WATERBODY:
                                case EBUFFDEBUFFID.BD_DODGE_STAY:
                                    StringConv stringConv24 = new StringConv();
                                    stringConv24.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString()).Replace("[TURN_B]", "").Trim();
                                    stringConv24.VALUE = num7.ToString();
                                    stringConv24.VALUE_F = (num7 * 100f).ToString() + "%";
                                    stringConv18.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    stringConv18.format = stringConv18.format.Replace(" .", ".");
                                    stringConv18.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + str10) + "</color>";
                                    str9 = str9 + this.StringFormattingConv(stringConv18) + "^" + this.StringFormattingConv(stringConv24) + "^";
                                    break;
                                case EBUFFDEBUFFID.BF_COPY:
                                    stringConv18.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    stringConv18.format = stringConv18.format.Replace(" .", ".");
                                    stringConv18.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + str10) + "</color>";
                                    str9 += this.StringFormattingConv(stringConv18);
                                    break;
                                case EBUFFDEBUFFID.BD_ATK_GAIN:
                                case EBUFFDEBUFFID.BD_DEF_GAIN:
                                case EBUFFDEBUFFID.BD_CRT_GAIN:
                                case EBUFFDEBUFFID.BD_CRTFX_GAIN:
                                case EBUFFDEBUFFID.BD_CHAINFX_GAIN:
                                    StringConv stringConv25 = new StringConv();
                                    stringConv25.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.ID.ToString()).Replace("[TURN_B]", "").Trim();
                                    stringConv25.VALUE = num7.ToString();
                                    stringConv25.VALUE_F = (num7 * 100f).ToString() + "%";
                                    stringConv18.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    stringConv18.format = stringConv18.format.Replace(" .", ".");
                                    stringConv18.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.ID.ToString() + str10) + "</color>";
                                    str9 = str9 + this.StringFormattingConv(stringConv18) + "^" + this.StringFormattingConv(stringConv25) + "^";
                                    break;
                                case EBUFFDEBUFFID.BD_LUCK:
                                case EBUFFDEBUFFID.BD_FOCUS:
                                case EBUFFDEBUFFID.BD_STAR_CHANT:
                                case EBUFFDEBUFFID.BD_CRITICAL_NEXT:
                                case EBUFFDEBUFFID.BD_ASSULT:
                                case EBUFFDEBUFFID.BD_OUTCLOTH:
                                case EBUFFDEBUFFID.BD_WATERBUBBLE:
                                case EBUFFDEBUFFID.BD_AEGISHARLF:
                                    StringConv stringConv26 = new StringConv();
                                    stringConv26.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString());
                                    stringConv26.VALUE = debuffid.VALUE.ToString();
                                    stringConv26.VALUE_F = (buffDebuff.VALUE * 100f).ToString() + "%";
                                    // These buffs show no duration: the turn placeholder is
                                    // removed and the text trimmed.
                                    stringConv18.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString()).Replace("[TURN_B]", "").Trim();
                                    stringConv18.format = stringConv18.format.Replace(" .", ".");
                                    stringConv18.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + str10) + "</color>";
                                    stringConv18.TURN_B = "";
                                    str9 = str9 + this.StringFormattingConv(stringConv18) + "^" + this.StringFormattingConv(stringConv26) + "^";
                                    break;
                                default:
                                    str9 += this.StringFormattingConv(stringConv19);
                                    break;
                            }
                            if (buffDebuff.NO_DUPLICATION_TURNUPDATE || buffDebuff.NODUPLICATIONFLG)
                                str9 = str9 + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OVERRITE_CARD.ToString());
                            if (buffDebuff.ID == EBUFFDEBUFFID.BD_SATANSOUL)
                                str9 = str9 + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SATANSOUL_MAX_COUNT.ToString());
                        }
                        break;
                    case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_ELEMENT:
                        if (magicKind.EX_MAGIC_LISTs != null)
                        {
                            if (str9 != "")
                                str9 += Environment.NewLine;
                            StringConv stringConv27 = new StringConv();
                            stringConv27.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            stringConv27.VALUE = magicKind.EX_ADD_NUM.ToString();
                            stringConv27.ELEMENT = "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + magicKind.EX_ADD_ELEMENT.ToString()) + "</color>";
                            str9 += this.StringFormattingConv(stringConv27);
                        }
                        break;
                    case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_NORMAL:
                        if (magicKind.EX_MAGIC_LISTs != null)
                        {
                            if (str9 != "")
                                str9 += Environment.NewLine;
                            StringConv stringConv28 = new StringConv();
                            stringConv28.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            stringConv28.VALUE = magicKind.EX_ADD_NUM.ToString();
                            stringConv28.ELEMENT = "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NORMAL_NAME) + "</color>";
                            str9 += this.StringFormattingConv(stringConv28);
                        }
                        break;
                    case EMAGIC_SUB_KIND.MOVE_CARDS_TO_DECK_TOP_CHAIN:
                        if (str9 != "")
                            str9 += Environment.NewLine;
                        str9 += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        break;
                    case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND:
                        if (magicKind.EX_MAGIC_LISTs != null)
                        {
                            if (str9 != "")
                                str9 += Environment.NewLine;
                            StringConv stringConv29 = new StringConv();
                            if (magic.ID == EMAGICID.MG_MJ_SATAN_SOUL)
                                stringConv29.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ADD_CARDS_TO_DECK_TOP_RAND_SATAN.ToString());
                            else
                                stringConv29.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            stringConv29.VALUE = magicKind.EX_ADD_NUM.ToString();
                            str9 += this.StringFormattingConv(stringConv29);
                        }
                        break;
                    case EMAGIC_SUB_KIND.SELF_HARM:
                        if (str9 != "")
                            str9 += Environment.NewLine;
                        StringConv stringConv30 = new StringConv();
                        stringConv30.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        stringConv30.VALUE_F = magicKind.EX_VALUE.ToString() + "%";
                        int num11 = 0;
                        if (charaData != null)
                            num11 = (int)MathF.Ceiling(charaData.Hp * (magicKind.EX_VALUE / 100f));
                        stringConv30.VALUE = num11.ToString();
                        str9 += this.StringFormattingConv(stringConv30);
                        // With no caster, or a 0 result, the literal "(0)" is removed from the
                        // whole accumulated text.
                        if (num11 != 0)
                            break;
                        str9 = str9.Replace("(0)", "");
                        break;
                    case EMAGIC_SUB_KIND.PROVOKE:
                        if (str9 != "")
                            str9 += Environment.NewLine;
                        str9 += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        break;
                    case EMAGIC_SUB_KIND.BLOCK_BREAK:
                        if (str9 != "")
                            str9 += Environment.NewLine;
                        if (magicSlotData != null)
                        {
                            // When the slot's upgrade cancels block break, the line is still shown
                            // but greyed out and struck through.
                            if (magicSlotData.ExMagic.eSINGULAR == ESINGULAR.INVALID_BLOCK_BREAK)
                                str9 = str9 + "<color #555500><s> " + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString()) + " </s></color>";
                            else
                                str9 += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            break;
                        }
                        str9 += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        break;
                    case EMAGIC_SUB_KIND.BLOCK_BREAK_HALF:
                        if (str9 != "")
                            str9 += Environment.NewLine;
                        if (magicSlotData != null)
                        {
                            if (magicSlotData.ExMagic.eSINGULAR == ESINGULAR.INVALID_BLOCK_BREAK_HALF)
                                str9 = str9 + "<color #555500><s> " + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString()) + " </s></color>";
                            else
                                str9 += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            break;
                        }
                        str9 += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        break;
                    case EMAGIC_SUB_KIND.BUFF_CLEAR:
                    case EMAGIC_SUB_KIND.DEBUFF_CLEAR:
                    case EMAGIC_SUB_KIND.BLOCK_BREAK_TARAGET:
                    case EMAGIC_SUB_KIND.DEBUFF_CLEAR_POISON:
                        if (str9 != "")
                            str9 += Environment.NewLine;
                        // A positive EX_VALUE limits buff clearing to that many, which uses the
                        // count template.
                        if (magicKind.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BUFF_CLEAR && magicKind.EX_VALUE > 0)
                        {
                            StringConv stringConv31 = new StringConv();
                            stringConv31.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_BUFF_CLEAR_COUNT.ToString());
                            stringConv31.VALUE = magicKind.EX_VALUE.ToString();
                            str9 += this.StringFormattingConv(stringConv31);
                        }
                        else if (magicKind.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BLOCK_BREAK_TARAGET && !magic.BLOCK_PENETRATION_FLG)
                            str9 += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_BLOCK_BREAK_TARAGET_ONLY.ToString());
                        else
                            str9 += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        if (magicKind.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BUFF_CLEAR && magic.ID == EMAGICID.MG_AB_SKIP_DEBUFFCLEAR)
                            str9 = str9 + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ALL_TARGET.ToString());
                        // Only the DEBUFF_CLEAR entry of that single card adds the self-target
                        // note.
                        if (magicKind.eMAGIC_SUB_KIND != EMAGIC_SUB_KIND.DEBUFF_CLEAR || magic.ID != EMAGICID.MG_AB_SKIP_DEBUFFCLEAR)
                            break;
                        str9 = str9 + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ALL_SELFTARGET.ToString());
                        break;
                    case EMAGIC_SUB_KIND.BUFF_TURNUP:
                    case EMAGIC_SUB_KIND.DEBUFF_TURNUP:
                    case EMAGIC_SUB_KIND.BLOCKMULTIUP:
                        if (str9 != "")
                            str9 += Environment.NewLine;
                        StringConv stringConv32 = new StringConv();
                        stringConv32.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        stringConv32.VALUE = magicKind.EX_VALUE.ToString();
                        str9 += this.StringFormattingConv(stringConv32);
                        break;
                    case EMAGIC_SUB_KIND.ATKUP_MULTI:
                    case EMAGIC_SUB_KIND.ATKDEFDOWN_MULTI:
                    case EMAGIC_SUB_KIND.STATUS_EFFECT_DAMAGE_MULTI:
                        if (str9 != "")
                            str9 += Environment.NewLine;
                        StringConv stringConv33 = new StringConv();
                        stringConv33.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        stringConv33.VALUE = magicKind.EX_VALUE_F.ToString();
                        str9 += this.StringFormattingConv(stringConv33);
                        break;
                    case EMAGIC_SUB_KIND.STATUS_EFFECT_DAMAGE_EXE:
                        if (str9 != "")
                            str9 += Environment.NewLine;
                        StringConv stringConv34 = new StringConv();
                        stringConv34.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        // Only the first listed status type is named.
                        stringConv34.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + magicKind.EXE_EVALUTYPE_BUFFDEBUFF[0].ToString()) + "</color>";
                        str9 += this.StringFormattingConv(stringConv34);
                        str9 = str9 + "^" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_STATUS_EFFECT_DAMAGE.ToString()) + "^";
                        break;
                    // The anti-type sub-kinds add no text.
                    case EMAGIC_SUB_KIND.ANTIAIR:
                        break;
                    case EMAGIC_SUB_KIND.ANTIUNDEAD:
                        break;
                    case EMAGIC_SUB_KIND.ANTIFROSTBITE:
                        break;
                    case EMAGIC_SUB_KIND.ANTIMETAL:
                        break;
                    default:
                        if (str9 != "")
                            str9 += Environment.NewLine;
                        str9 += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        break;
                }
            }
            str1 += str9;
        }
        // Singular buff upgrades add a buff line whose values come from the cost table at the
        // card's MP cost.
        if (magicSlotData != null)
        {
            switch (magicSlotData.ExMagic.eSINGULAR)
            {
                case ESINGULAR.BUFF_HP:
                case ESINGULAR.BUFF_ATTACK:
                case ESINGULAR.BUFF_DEFFENCE:
                case ESINGULAR.BUFF_CRITICAL:
                case ESINGULAR.DEBUFF_BLOCK:
                    if (str1 != "")
                        str1 += Environment.NewLine;
                    int num12 = 0;
                    float num13 = 0.0f;
                    // The table must hold a row for this singular and MP cost; otherwise
                    // singularBuff is null and the next line throws.
                    MagicMaster.SingularBuffCOST singularBuff = GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFsC.Find(sb => sb.eSINGULAR == magicSlotData.ExMagic.eSINGULAR && sb.MP == magic.MPCOST);
                    BuffDebuff buffDebuff1 = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == singularBuff.eBUFFDEBUFFID);
                    if (singularBuff.Turn == -1)
                        num12 = buffDebuff1.TURN;
                    else
                        num12 = singularBuff.Turn;
                    if (singularBuff.Value == -1f)
                        num13 = buffDebuff1.VALUE;
                    else
                        num13 = singularBuff.Value;
                    if (charaData != null)
                        num12 += this.GetAbilityBuffTurn(charaData);
                    StringConv stringConv35 = new StringConv();
                    stringConv35.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + EMAGIC_SUB_KIND.BUFF.ToString());
                    string str10 = "";
                    if (buffDebuff1.CATEGORY == EBUFFCATEGORY.DEBUFF && (buffDebuff1.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ATK || buffDebuff1.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DEF))
                        str10 = "D";
                    stringConv35.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff1.vALUTYPE.ToString() + str10);
                    stringConv35.TURN_B = num12.ToString();
                    StringConv stringConv36 = new StringConv();
                    stringConv36.format = this.StringFormattingConv(stringConv35);
                    stringConv36.VALUE = num13.ToString();
                    if (stringConv36.format.Contains("[VALUE_F]"))
                    {
                        float num14 = num13 * 100f;
                        // Unlike the sub-kind lines, this percentage is not rounded.
                        stringConv36.VALUE_F = num14.ToString() + "%";
                    }
                    if (stringConv36.format.Contains("[VALUE_F_G]"))
                        stringConv36.VALUE_F_G = Math.Abs(num13).ToString() + "%";
                    str1 += this.StringFormattingConv(stringConv36);
                    break;
            }
        }
        // Shows the extra damage a critical adds beyond normal damage: ceil(power × multiplier) −
        // power. For example 10 × 1.5 gives 15, and the line shows 5.
        if (magic.CRITICAL_PROB != 0f)
        {
            if (str1 != "")
                str1 += Environment.NewLine;
            StringConv stringConv37 = new StringConv();
            stringConv37.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_CRITICAL_PROB.ToString());
            stringConv37.VALUE_F = (magic.CRITICAL_PROB * 100f).ToString() + "%";
            int num15 = 0;
            int num16 = 0;
            float num17 = 0.0f;
            if (charaData != null && magicSlotData != null)
            {
                CalcDamageData calcDamageData = new CalcDamageData();
                calcDamageData.charaData = charaData;
                calcDamageData.magicdata = magic;
                // This caster-based figure is used only when slot data is supplied as well.
                calcDamageData.exvalue = magicSlotData.Value;
                calcDamageData.MpCost = charaData.Mp;
                calcDamageData.exMagic = magicSlotData.ExMagic;
                num15 = this.CalcPower(calcDamageData);
                num17 = SingletonMonoBehaviour<UtilityManager>.Ins.CalcCriticalUp(this._systemVariableMaster.SystemPrm.CriticalDamageMultiplier, charaData);
                num16 = (int)Math.Ceiling(num15 * num17);
                num16 -= num15;
            }
            else
            {
                num15 = this.CalcBasePower(magic);
                num17 = this._systemVariableMaster.SystemPrm.CriticalDamageMultiplier;
                num16 = (int)Math.Ceiling(num15 * num17);
                num16 -= num15;
            }
            stringConv37.CRITICAL_DMG = num16.ToString();
            str1 += this.StringFormattingConv(stringConv37);
        }
        switch (magic.ID)
        {
            case EMAGICID.MG_SummonSajitarius_1:
                str1 = str1 + Environment.NewLine + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK.ToString()) + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_STAR_CHANT_CRIT.ToString()) + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK_DEL.ToString()) + "</color>";
                break;
            case EMAGICID.MG_L_EX_03:
                str1 = str1 + Environment.NewLine + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK.ToString()) + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_STAR_CHANT_GEMINI.ToString()) + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK_DEL.ToString()) + "</color>";
                break;
        }
        if (magic.GUARDPARM != null && magic.GUARDPARM.GUARDID != EMAGICID.DUMMY)
        {
            if (str1 != "")
                str1 += Environment.NewLine;
            // Only solo guards get text; the parry case adds a fixed value of 3 for 1 turn plus
            // the caster's buff-turn bonus.
            if (magic.GUARDPARM.EGUARDEFFECTRANGE == EGUARDEFFECTRANGE.SOLOGUARD)
            {
                str1 += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_GUARDPARAM_SOLOGUARD.ToString());
                if (magic.ID == EMAGICID.MG_Parry_1)
                {
                    StringConv stringConv37 = new StringConv();
                    stringConv37.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_GUARDPARAM_SOLOGUARD_PARRY.ToString());
                    stringConv37.VALUE = "3";
                    int num11 = 0;
                    if (charaData != null)
                        num11 = this.GetAbilityBuffTurn(charaData);
                    stringConv37.TURN = (1 + num11).ToString();
                    str1 = str1 + Environment.NewLine + this.StringFormattingConv(stringConv37);
                }
            }
        }
        // The effect body is added only if non-empty, so it cannot leave a blank line.
        if (str1 != "")
            stringList.Add(str1);
        if (magicSlotData != null)
        {
            switch (magicSlotData.ExMagic.eSINGULAR)
            {
                case ESINGULAR.EX_ACTION_NORMAL:
                    stringList.Add(this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EEXACTION_NORMAL.ToString()));
                    break;
                case ESINGULAR.EX_ACTION_MAGIC:
                    stringList.Add(this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EEXACTION_MAGIC.ToString()));
                    break;
                case ESINGULAR.EX_ACTION_BLOCK:
                    stringList.Add(this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EEXACTION_BLOCK.ToString()));
                    break;
                case ESINGULAR.GAIN:
                    stringList.Add(this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ESINGULAR_DESC_GAIN.ToString()));
                    break;
                case ESINGULAR.PRELAOD:
                    stringList.Add(this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ESINGULAR_DESC_PRELOAD.ToString()));
                    break;
                case ESINGULAR.BUFF_CLEAR:
                    stringList.Add(this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_BUFF_CLEAR.ToString()));
                    break;
                case ESINGULAR.DEBUFF_CLEAR:
                    stringList.Add(this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_DEBUFF_CLEAR.ToString()));
                    break;
            }
        }
        if (magic.EXACTION != EEXACTION.NONE)
            stringList.Add(this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EEXACTION_.ToString() + magic.EXACTION.ToString()));
        if (magic.AUTO_DROP)
            stringList.Add(this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AUTO_DROP_DESC));
        EMAGIC_POWER_CALC_KIND power_calc_kind1 = magic.EMAGIC_POWER_CALC_KIND;
        // The team-character formula is listed here rather than in the power section above.
        if (power_calc_kind1 != EMAGIC_POWER_CALC_KIND.POWER_BY_SATAN_SOUL)
        {
            if (power_calc_kind1 == EMAGIC_POWER_CALC_KIND.POWER_BY_TEAM_CHARA)
            {
                StringConv stringConv36 = new StringConv();
                stringConv36.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                stringConv36.VALUE = magic.POWER_CALC_VALUE.ToString();
                stringConv36.VALUE_F = (magic.HPPER_VALUE_F * 100f).ToString() + "%";
                if (magic.POWER_TEAM_CHARA != 0)
                    stringConv36.CHARA_NAME = "<color #CCEE22>" + this.GetString_N(ESTRINGTABLE.INPUT, magic.POWER_TEAM_CHARA.ToString()) + "</color>";
                if (magic.POWER_BY_TARGET_DEBUFF != EBUFFDEBUFFID.BD_NONE)
                {
                    BuffDebuff buffDebuff2 = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == magic.POWER_BY_TARGET_DEBUFF);
                    stringConv36.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff2.vALUTYPE.ToString());
                }
                stringList.Add(this.StringFormattingConv(stringConv36));
            }
        }
        else
        {
            string str10 = "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_IN_SATAN_SOUL.ToString()) + Environment.NewLine;
            StringConv stringConv36 = new StringConv();
            stringConv36.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
            stringConv36.VALUE = magic.POWER_CALC_VALUE.ToString();
            stringList.Add(str10 + this.StringFormattingConv(stringConv36) + "</color>");
        }
        switch (magic.ID)
        {
            case EMAGICID.MG_MJ_SEILA:
                StringConv stringConv38 = new StringConv();
                stringConv38.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_SELF_BUFF.ToString());
                stringConv38.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_EXATTACK_ELFMAN.ToString());
                StringConv stringConv40 = new StringConv();
                stringConv40.format = "^" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_EXATTACK_ELFMAN.ToString()).Replace("[TURN_B]", "") + "^";
                stringConv40.VALUE = "";
                stringConv38.BUFFDEBUFF_NAME += this.StringFormattingConv(stringConv40);
                // GetAbilityBuffTurn is called with charaData even when it is null.
                stringConv38.TURN_B = (2 + this.GetAbilityBuffTurn(charaData)).ToString();
                // The green span opens in one entry and closes in the next, so the two must stay
                // adjacent.
                stringList.Add("<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_IN_SATAN_SOUL.ToString()));
                stringList.Add(this.StringFormattingConv(stringConv38) + "</color>");
                stringList.Add("<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RELEASE_SATAN_SOUL.ToString()) + "</color>");
                break;
            case EMAGICID.MG_MJ_AREGRIA:
                StringConv stringConv41 = new StringConv();
                stringConv41.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_SELF_BUFF.ToString());
                StringConv stringConv42 = new StringConv();
                stringConv42.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_ATK.ToString());
                stringConv42.VALUE = 4.ToString();
                stringConv41.BUFFDEBUFF_NAME = this.StringFormattingConv(stringConv42);
                stringConv41.TURN_B = (2 + this.GetAbilityBuffTurn(charaData)).ToString();
                stringList.Add("<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_IN_SATAN_SOUL.ToString()));
                stringList.Add(this.StringFormattingConv(stringConv41) + "</color>");
                stringList.Add("<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RELEASE_SATAN_SOUL.ToString()) + "</color>");
                break;
            case EMAGICID.MG_MJ_KAIHOU:
            case EMAGICID.MG_MJ_SHETRI:
                stringList.Add("<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RELEASE_SATAN_SOUL.ToString()) + "</color>");
                break;
        }
        if (magicSlotData != null)
        {
            switch (magicSlotData.ExMagic.eSINGULAR)
            {
                case ESINGULAR.NONE:
                    break;
                default:
                    stringList.Add(this.SingularDiscription(magicSlotData.ExMagic));
                    break;
            }
        }
        // The line-break test counts only non-empty lines, while stringList.Count includes empty
        // ones. A trailing empty entry can therefore leave a final "\n".
        int count = 0;
        foreach (string line in stringList)
        {
            if (!(line == ""))
            {
                str = str + line;
                ++count;
                if (count != stringList.Count)
                    str += "\n";
            }
        }
        if (!skip)
        {
            switch (magic.MAIN_MAGICKIND)
            {
                case EMAGICKIND.HEAL:
                case EMAGICKIND.BLOCK:
                    // Heal and block cards get a blank line before the cost, as do SPCIAL cards in
                    // the default branch.
                    str = str + Environment.NewLine + Environment.NewLine + this.MpDiscription(magic);
                    break;
                default:
                    if (magic.TYPE == EMAGICTYPE.SPCIAL)
                        str += Environment.NewLine;
                    str = str + Environment.NewLine + this.MpDiscription(magic);
                    break;
            }
        }
        else if (charaData != null && magic.TYPE == EMAGICTYPE.DEFFENSE)
            str = str + Environment.NewLine + Environment.NewLine + this.PowerDiscription(magic, magicSlotData, charaData);
        return str;
    }
}
