/*
 * Builds the tooltip text for one magic entry. It clones the master record for the ID, passing the
 * slot's extra magic and upgrade count into the clone when slot data is given. Text blocks are
 * added to a list in a fixed order and joined at the end: an optional element line, type and power
 * lines, one combined effect block, extra-action and singular notes, power-calculation notes,
 * per-ID satan-soul lines, and the singular description. An MP footer follows unless skip is set.
 * The optional caster data refines shown numbers such as turns, HP shares, ex-attack damage and
 * critical damage. All wording comes from localized tables through GetString and GetString_N, with
 * values placed in StringConv objects and rendered by StringFormattingConv.
 */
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
    /// Returns the full description for the magic with this ID. magicSlotData supplies the slot's
    /// ExMagic, ex, Count, Value and EMAGICID, which drive upgrade-dependent numbers. Without it,
    /// every upgrade term counts as zero. elementinclude adds the element line. charaData is the
    /// caster and feeds turn bonuses, HP shares and attack-based figures. targetcharaData reaches
    /// only the ATTACK power line. skip drops the type and power section and the MP footer. When a
    /// caster is given for a DEFFENSE magic, skip appends the power line instead.
    /// </summary>
    public string GetMagicDiscription(
    EMAGICID ID,
    MagicSlotData magicSlotData = null,
    bool elementinclude = false,
    CharaData charaData = null,
    CharaData targetcharaData = null,
    bool skip = false)
    {
        Magic magic;
        // The magic master is fetched from GameManager on the first call and cached in the field,
        // so later calls reuse it without another lookup.
        if (_magicMaster == null)
            _magicMaster = GameManager.Ins.magicMaster;
        // description is the final result, assembled from stringList at the end of the method.
        string description = "";
        // Each entry of stringList becomes one line of the result. Entries equal to the empty
        // string are skipped when the list is joined at the end, so a section with no text adds no
        // blank line.
        List<string> stringList = new List<string>();
        // With slot data, the master entry goes through CloneMagic with the slot's ExMagic and ex;
        // otherwise Clone is called with no arguments. Every later read of magic's fields uses the
        // object these calls return, not the master list entry.
        if (magicSlotData != null)
            magic = _magicMaster.MAGICs.Find(mg => mg.ID == ID).CloneMagic(magicSlotData.ExMagic, magicSlotData.ex);
        else
            magic = _magicMaster.MAGICs.Find(mg => mg.ID == ID).Clone();
        // The element line is opt-in and is built before any other block, so it is always the
        // first entry of the list.
        if (elementinclude)
        {
            // Elements other than NORMAL and OTHER always get the line. NORMAL gets it only on
            // ATTACK magic, and OTHER never does. Each line ends with a newline, so the final "\n"
            // join leaves a blank line after it.
            if (magic.ELEMENT != EELEMENT.NORMAL && magic.ELEMENT != EELEMENT.OTHER)
                stringList.Add(this.ElementDiscription(magic) + Environment.NewLine);
            else if (magic.ELEMENT == EELEMENT.NORMAL && magic.TYPE == EMAGICTYPE.ATTACK)
                stringList.Add(this.ElementDiscription(magic) + Environment.NewLine);
        }
        // With skip set, the type and power lines are left out entirely. The effect body below is
        // built either way.
        if (!skip)
        {
            // Every listed type starts with TypeDiscription. What follows depends on the type:
            // ATTACK and SPATTAK add power and assist lines, DEFFENSE adds power only, SUPPORT
            // adds heal power, and DEBUFF and SPCIAL add nothing more. A type missing from this
            // switch adds no line at all.
            switch (magic.TYPE)
            {
                case EMAGICTYPE.ATTACK:
                    stringList.Add(this.TypeDiscription(magic));
                    // This is the only call that passes the target, so target-dependent power
                    // appears only for ATTACK magic.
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
                    // SUPPORT magic shows heal power through its own helper instead of
                    // PowerDiscription.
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
        // effectText collects the effect body: special condition, power formula, sub-kind effects,
        // singular buff, critical, star-chant notes and guard, in that order, and becomes one
        // entry of stringList.
        string effectText = "";
        // The special-condition text needs at least one condition and at least one MAGLISTs value,
        // because each branch below reads MAGLISTs[0] as its base figure.
        if (magic.specialMagic.sPCommandConditions != null && magic.specialMagic.sPCommandConditions.Count > 0 && magic.MAGLISTs != null && magic.MAGLISTs.Count > 0 && magic.specialMagic.sPCommandConditions != null && magic.specialMagic.sPCommandConditions.Count > 0)
        {
            // specialConv gathers three things: a format chosen by calc type, a VALUE derived from
            // MAGLISTs[0], and MAGICTYPE, a '/'-joined list of condition type names. It is
            // rendered once after the switch and becomes the start of effectText.
            StringConv specialConv = new StringConv();
            // Every branch reads the slot's ExMagic and Count; without slot data both count as 0.
            switch (magic.specialMagic.cALCTYPE)
            {
                // The format key is the fixed prefix plus the calc type name, so each calc type
                // needs its own table entry under that name.
                case ECALCTYPE.PowerAddition:
                    specialConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_CALCTYPE_.ToString() + magic.specialMagic.cALCTYPE.ToString());
                    // The shown value is base plus extra-magic value plus upgrade count. For
                    // example, MAGLISTs[0] = 10, ExMagic.VALUE = 2 and Count = 3 gives "15".
                    specialConv.VALUE = (magic.MAGLISTs[0] + (magicSlotData?.ExMagic.VALUE ?? 0) + (magicSlotData?.Count ?? 0)).ToString();
                    foreach (SPCommandCondition sPcommandCondition in magic.specialMagic.sPCommandConditions)
                    {
                        // A separator goes in whenever MAGICTYPE already differs from the empty
                        // string, so two conditions render as "A/B" and one as "A".
                        if (specialConv.MAGICTYPE != "")
                            specialConv.MAGICTYPE += "/";
                        specialConv.MAGICTYPE += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_EMAGICTYPE_.ToString() + sPcommandCondition.eMAGICTYPE.ToString());
                    }
                    break;
                // Doubling uses float arithmetic and weights each upgrade by 0.2 instead of 1.
                case ECALCTYPE.PowerDoubling:
                    specialConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_CALCTYPE_.ToString() + magic.specialMagic.cALCTYPE.ToString());
                    // Only the count term is scaled. For example, 10 + 2 + 3 * 0.2 = 12.6, shown
                    // as "12.6".
                    specialConv.VALUE = ((float)magic.MAGLISTs[0] + (float)(magicSlotData?.ExMagic.VALUE ?? 0) + (magicSlotData?.Count ?? 0) * 0.2f).ToString();
                    foreach (SPCommandCondition sPcommandCondition in magic.specialMagic.sPCommandConditions)
                    {
                        if (specialConv.MAGICTYPE != "")
                            specialConv.MAGICTYPE += "/";
                        specialConv.MAGICTYPE += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_EMAGICTYPE_.ToString() + sPcommandCondition.eMAGICTYPE.ToString());
                    }
                    break;
                // ATK_DEF_DOWN adds the extra-magic value but ignores the upgrade count, so 10 + 2
                // gives "12" whatever Count is.
                case ECALCTYPE.ATK_DEF_DOWN:
                    specialConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_CALCTYPE_.ToString() + magic.specialMagic.cALCTYPE.ToString());
                    specialConv.VALUE = (magic.MAGLISTs[0] + (magicSlotData?.ExMagic.VALUE ?? 0)).ToString();
                    foreach (SPCommandCondition sPcommandCondition in magic.specialMagic.sPCommandConditions)
                    {
                        if (specialConv.MAGICTYPE != "")
                            specialConv.MAGICTYPE += "/";
                        specialConv.MAGICTYPE += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_EMAGICTYPE_.ToString() + sPcommandCondition.eMAGICTYPE.ToString());
                    }
                    break;
                // Every calc type without its own case lands here, including the damage-over-time
                // types mapped just below. Besides the shared format and condition list, this
                // branch fills a turn count, a value, a colored effect name and an appended chance
                // line.
                default:
                    specialConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_CALCTYPE_.ToString() + magic.specialMagic.cALCTYPE.ToString());
                    foreach (SPCommandCondition sPcommandCondition in magic.specialMagic.sPCommandConditions)
                    {
                        if (specialConv.MAGICTYPE != "")
                            specialConv.MAGICTYPE += "/";
                        specialConv.MAGICTYPE += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_SPECIAL_MAGIC_EMAGICTYPE_.ToString() + sPcommandCondition.eMAGICTYPE.ToString());
                    }
                    // The caster's debuff-turn ability bonus is added to a base of 2 turns. With
                    // no caster the bonus stays 0. A bonus of 1 shows TURN as "3".
                    int abilityDebuffTurn = 0;
                    if (charaData != null)
                        abilityDebuffTurn = this.GetAbilityDebuffTurn(charaData);
                    specialConv.TURN = (2 + abilityDebuffTurn).ToString();
                    specialConv.VALUE = (magic.MAGLISTs[0] + (magicSlotData?.ExMagic.VALUE ?? 0)).ToString();
                    // Only BURN, WHIRLWIND, THUNDER and GASH map to a damage-over-time type. Any
                    // other calc type reaching this branch keeps NONE, and the name lookup key
                    // then ends in NONE.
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
                    // VALUE_F holds the localized name of the mapped type wrapped in a color tag.
                    // This is the same name text that is embedded in the chance sub-format below.
                    specialConv.VALUE_F = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + type.ToString()) + "</color>";
                    // The format built here is a '^'-delimited sub-description appended to the
                    // main format.
                    StringConv dotChanceConv = new StringConv();
                    // Element 0 is whatever dotChanceConv.format holds when the array is built,
                    // before anything is assigned to it. Concat then adds '^', the type name, " :
                    // ", the damage-over-time description and a closing '^', giving one
                    // '^'-wrapped segment.
                    string[] strArray = new string[6]
                    {
            dotChanceConv.format,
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
                    dotChanceConv.format = string.Concat(strArray);
                    // The chance starts at 10 and gains 5 per upgrade. Count = 2 gives "20%", and
                    // no slot data gives "10%".
                    int chance = 10;
                    if (magicSlotData != null)
                        chance += magicSlotData.Count * 5;
                    dotChanceConv.VALUE_F = chance.ToString() + "%";
                    // The chance text is rendered first and then added to specialConv.format as
                    // literal text. The single render at the end of the case block therefore
                    // outputs the main sentence followed by the chance segment.
                    specialConv.format += this.StringFormattingConv(dotChanceConv);
                    break;
            }
            effectText += this.StringFormattingConv(specialConv);
        }
        // This adds the power-formula sentence to effectText. Kinds not listed here add nothing at
        // this point; POWER_BY_TEAM_CHARA is handled later as a separate list entry.
        EMAGIC_POWER_CALC_KIND power_calc_kind = magic.EMAGIC_POWER_CALC_KIND;
        switch (power_calc_kind)
        {
            // These six kinds share one conv. VALUE, VALUE_F and the optional names are all filled
            // whether or not the localized format for a given kind uses them.
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_ATK:
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_DEF:
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_SUP:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_SELFHP_PER:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_DEBUFF:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_TARGET_ELEC:
                StringConv powerCalcConv = new StringConv();
                powerCalcConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                powerCalcConv.VALUE = magic.POWER_CALC_VALUE.ToString();
                // HPPER_VALUE_F is stored as a fraction and shown as a percentage, so 0.3 becomes
                // "30%".
                powerCalcConv.VALUE_F = (magic.HPPER_VALUE_F * 100f).ToString() + "%";
                // A POWER_TEAM_CHARA of 0 means no character name is set. Otherwise the value's
                // string form is the key passed to GetString_N.
                if (magic.POWER_TEAM_CHARA != 0)
                    powerCalcConv.CHARA_NAME = this.GetString_N(ESTRINGTABLE.INPUT, magic.POWER_TEAM_CHARA.ToString());
                // When a target debuff drives the power, its name comes from the buff master
                // entry's value type, not from the debuff ID itself.
                if (magic.POWER_BY_TARGET_DEBUFF != EBUFFDEBUFFID.BD_NONE)
                {
                    BuffDebuff buffDebuff = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == magic.POWER_BY_TARGET_DEBUFF);
                    powerCalcConv.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString());
                }
                effectText += this.StringFormattingConv(powerCalcConv);
                break;
            // Redraw-count power appends a max-value clause with a fixed 3. That clause is
            // rendered first and added to the main format before the outer render.
            case EMAGIC_POWER_CALC_KIND.POWER_BY_REDRAW_COUNT:
                StringConv redrawConv = new StringConv();
                redrawConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                redrawConv.VALUE = magic.POWER_CALC_VALUE.ToString();
                StringConv maxValueConv = new StringConv();
                maxValueConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAX_VALUE);
                maxValueConv.VALUE = 3.ToString();
                redrawConv.format += this.StringFormattingConv(maxValueConv);
                effectText += this.StringFormattingConv(redrawConv);
                break;
            // Satan-soul power opens a color tag with a header line. The formula follows, and the
            // tag is closed after it, so both lines share one colored run.
            case EMAGIC_POWER_CALC_KIND.POWER_BY_SATAN_SOUL:
                effectText = effectText + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_IN_SATAN_SOUL) + Environment.NewLine;
                StringConv satanSoulConv = new StringConv();
                satanSoulConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                satanSoulConv.VALUE = magic.POWER_CALC_VALUE.ToString();
                effectText += this.StringFormattingConv(satanSoulConv);
                effectText += "</color>";
                break;
            // These kinds have no parameters to fill, so their localized sentence is appended as
            // is, with no StringConv step.
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_BLOCK_VALUE:
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE:
            case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_BLOCK_VALUE_HARF:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_BLOCKING_DAMAGE_HALF:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_BLOCKING_DAMAGE:
                effectText = effectText + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                break;
            // Only the first configured element is named. If the list is null or empty, nothing is
            // added for this kind.
            case EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT:
                if (magic.POWER_CALC_ELEMENTs != null && magic.POWER_CALC_ELEMENTs.Count() > 0)
                {
                    StringConv elementCountConv = new StringConv();
                    elementCountConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                    elementCountConv.ELEMENT = "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + magic.POWER_CALC_ELEMENTs[0].ToString()) + "</color>";
                    elementCountConv.VALUE = magic.POWER_CALC_VALUE.ToString();
                    effectText += this.StringFormattingConv(elementCountConv);
                }
                break;
            // This is the deck variant of the element count. It is built the same way under its
            // own format key and also names only the first element.
            case EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT_DECK:
                if (magic.POWER_CALC_ELEMENTs != null && magic.POWER_CALC_ELEMENTs.Count() > 0)
                {
                    StringConv elementCountConv = new StringConv();
                    elementCountConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                    elementCountConv.ELEMENT = "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + magic.POWER_CALC_ELEMENTs[0].ToString()) + "</color>";
                    elementCountConv.VALUE = magic.POWER_CALC_VALUE.ToString();
                    effectText += this.StringFormattingConv(elementCountConv);
                }
                break;
            case EMAGIC_POWER_CALC_KIND.POWER_BY_TOTAL_BLOCK:
                effectText = effectText + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                break;
            // For card-count and pile kinds, the CARD placeholder is this magic's own name, looked
            // up through GetString_N with the ID's string form.
            case EMAGIC_POWER_CALC_KIND.POWER_BY_CARD_COUNT_DECK:
            case EMAGIC_POWER_CALC_KIND.POWER_BY_PILE:
                StringConv cardCountConv = new StringConv();
                cardCountConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                cardCountConv.CARD = "<color #CCEE22>" + this.GetString_N(ESTRINGTABLE.INPUT, magic.ID.ToString()) + "</color>";
                cardCountConv.VALUE = magic.POWER_CALC_VALUE.ToString();
                effectText += this.StringFormattingConv(cardCountConv);
                break;
        }
        // The third section walks every sub-kind of the spell in order. subKindText accumulates
        // their text, and each entry prefixes a newline only when something came before it.
        if (magic.MAGICKINDs != null && magic.MAGICKINDs.Count > 0)
        {
            // A newline is placed after the earlier sections only if they produced text, so an
            // empty body does not start with a blank line.
            if (effectText != "")
                effectText += Environment.NewLine;
            string subKindText = "";
            // dotNoteShown makes the damage-over-time explanation appear only once per tooltip,
            // even when several such debuffs are listed.
            bool dotNoteShown = false;
            // isSummon marks the summon cards; for these, BUFF_TURN upgrades skip the cost-based
            // turn bonus.
            bool isSummon = false;
            // These nine IDs count as summon entries. In the BUFF_TURN singular below, that flag
            // gives a flat turn bonus with no MP-cost term.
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
                    isSummon = true;
                    break;
            }
            // Sub-kinds are processed in list order. Each one appends to subKindText, and most put
            // a newline before their text when subKindText is already non-empty.
            foreach (MagicSubKindData magicKind in magic.MAGICKINDs)
            {
                switch (magicKind.eMAGIC_SUB_KIND)
                {
                    case EMAGIC_SUB_KIND.REINFORCEMENTS:
                        // Unlike the other cases, this fixed literal is appended with no newline
                        // check, so it joins directly onto any text already in subKindText.
                        subKindText += "魔物を召喚する";
                        break;
                    case EMAGIC_SUB_KIND.DEBUFF:
                        // A DEBUFF sub-kind with a null or empty ID list produces no text at all.
                        if (magicKind.BUFFDEBUFFIDs == null || magicKind.BUFFDEBUFFIDs.Count <= 0)
                            break;
                        foreach (BuffDebuffIndividualData debuffid in magicKind.BUFFDEBUFFIDs)
                        {
                            if (subKindText != "")
                                subKindText += Environment.NewLine;
                            int turn = 0;
                            float value = 0.0f;
                            // The master record is found by ID. Its TURN, VALUE, PROB, category,
                            // value type and duplication flags drive everything below.
                            BuffDebuff buffDebuff = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == debuffid.EBUFFDEBUFFID);
                            // A TURN or VALUE of -1 on the individual entry means "use the master
                            // default". Any other value, including 0, overrides it. For example,
                            // TURN = -1 with master TURN = 3 gives 3.
                            if (debuffid.TURN == -1)
                                turn = buffDebuff.TURN;
                            else
                                turn = debuffid.TURN;
                            if (debuffid.VALUE == -1f)
                                value = buffDebuff.VALUE;
                            else
                                value = debuffid.VALUE;
                            // The caster's debuff-turn bonus is added after the default is
                            // resolved. The singular upgrade can add more on top.
                            if (charaData != null)
                                turn += this.GetAbilityDebuffTurn(charaData);
                            if (magicSlotData != null)
                            {
                                // The slot's singular upgrade adds to either the turn or the
                                // value. The added amount is a master constant plus a part that
                                // CalcCostSingular or CalcCostSingular_F computes from this
                                // magic's MP cost.
                                switch (magicSlotData.ExMagic.eSINGULAR)
                                {
                                    case ESINGULAR.DEBUFF_TURN:
                                        turn += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.DEBUFF_TURN, magic.MPCOST);
                                        break;
                                    case ESINGULAR.DEBUFF_VALUE:
                                        // The value bonus depends on the debuff's value type. HP,
                                        // ATK, DEF and BLOCK use the integer cost formula.
                                        // RELOAD_DOWN gets a flat constant. CHAINFX and CRITICALFX
                                        // use the float formula. DAMAGE_RATE uses its own constant
                                        // and passes the type to the cost formula. Any other type
                                        // gets no bonus.
                                        switch (buffDebuff.vALUTYPE)
                                        {
                                            case EVALUTYPE_BUFFDEBUFF.HP:
                                            case EVALUTYPE_BUFFDEBUFF.ATK:
                                            case EVALUTYPE_BUFFDEBUFF.DEF:
                                            case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                                value += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.DEBUFF_VALUE, magic.MPCOST);
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN:
                                                value += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_R;
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                            case EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                                value += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_F + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.DEBUFF_VALUE, magic.MPCOST);
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE:
                                                value += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_DAMAGE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.DEBUFF_VALUE, magic.MPCOST, EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE);
                                                break;
                                        }
                                        break;
                                }
                                // Per-card upgrade scaling. The DAMAGE_RATE cards subtract 5 per
                                // upgrade, so Count = 2 takes 10 off the value.
                                switch (buffDebuff.vALUTYPE)
                                {
                                    // For DAMAGE_RATE, only the three listed magics change. Each
                                    // upgrade lowers the value by 5, so Count = 2 subtracts 10.
                                    case EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE:
                                        switch (magicSlotData.EMAGICID)
                                        {
                                            case EMAGICID.MG_Provok:
                                            case EMAGICID.MG_LX_BIG_FIGUAR_EYES:
                                            case EMAGICID.MG_GI_GANKO:
                                                value -= magicSlotData.Count * 5f;
                                                break;
                                        }
                                        break;
                                    case EVALUTYPE_BUFFDEBUFF.HP:
                                    case EVALUTYPE_BUFFDEBUFF.ATK:
                                    case EVALUTYPE_BUFFDEBUFF.DEF:
                                    case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                        // For the stat debuffs, the five listed magics add the
                                        // upgrade count as a flat amount: Count = 3 adds 3 to the
                                        // value.
                                        switch (magicSlotData.EMAGICID)
                                        {
                                            case EMAGICID.MG_MJ_SUIMA:
                                            case EMAGICID.MG_MJ_SEILA:
                                            case EMAGICID.MG_LX_IATSU:
                                            case EMAGICID.MG_LX_EVA_STONE_EYES:
                                            case EMAGICID.MG_GI_CRUSH_ZETSU:
                                                value += magicSlotData.Count;
                                                break;
                                        }
                                        break;
                                }
                            }
                            // The base sentence is keyed by the sub-kind name. Its BUFFDEBUFF_NAME
                            // and TURN_B fields are filled next.
                            StringConv debuffConv = new StringConv();
                            debuffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            string debuffSuffix = "";
                            // ATK and DEF entries in the DEBUFF category get the "D" suffix, which
                            // selects a separate name key. That keeps the lowered-stat wording
                            // apart from the buff wording for the same value type.
                            if (buffDebuff.CATEGORY == EBUFFCATEGORY.DEBUFF && (buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ATK || buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DEF))
                                debuffSuffix = "D";
                            debuffConv.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + debuffSuffix);
                            // Some value types get a colored name and an attached '^'-wrapped
                            // description. Types not listed keep the plain name.
                            switch (buffDebuff.vALUTYPE)
                            {
                                // The reload-damage description shows the master VALUE as a
                                // percentage, not the adjusted value above. A master VALUE of 0.2
                                // shows "20%".
                                case EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE:
                                    debuffConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + debuffConv.BUFFDEBUFF_NAME + "</color>";
                                    StringConv reloadDescConv = new StringConv();
                                    reloadDescConv.BUFFDEBUFF_NAME = "^" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString()) + "^";
                                    reloadDescConv.VALUE_F = (buffDebuff.VALUE * 100f).ToString() + "%";
                                    debuffConv.BUFFDEBUFF_NAME += this.StringFormattingConv(reloadDescConv);
                                    break;
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN:
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_FREEZE:
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_GASH:
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_WHIRLWIND:
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER:
                                    // Damage-over-time entries get a colored name. When the slot's
                                    // singular is STATUS_EFFECT_DAMAGE_PLUS, an "(x3)" mark is
                                    // added.
                                    string multiplierMark = "";
                                    // Only the label "(x3)" is added; value itself is unchanged.
                                    if (magicSlotData != null && magicSlotData.ExMagic.eSINGULAR == ESINGULAR.STATUS_EFFECT_DAMAGE_PLUS)
                                        multiplierMark += "(x3)";
                                    debuffConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + debuffConv.BUFFDEBUFF_NAME + "</color>" + multiplierMark;
                                    // The shared damage-over-time explanation is attached only to
                                    // the first such entry. Later entries in the same call get
                                    // only the colored name.
                                    if (!dotNoteShown)
                                    {
                                        dotNoteShown = true;
                                        StringConv dotDescConv = new StringConv();
                                        dotDescConv.format = "^" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_DAMAGE_OVER_TIME_ELEMENT.ToString()).Replace("[TURN_B]", "") + "^";
                                        // The tick figure is a tenth of the magic's power, rounded
                                        // up by CeilToInt. A power of 45 gives 4.5, shown as "5".
                                        dotDescConv.VALUE = Mathf.CeilToInt(this.GetPowerDiscription(magic, magicSlotData, charaData) * 0.1f).ToString();
                                        debuffConv.BUFFDEBUFF_NAME += this.StringFormattingConv(dotDescConv);
                                        break;
                                    }
                                    break;
                                // Control effects such as disable, frostbite, item lock and
                                // paralyze get a colored name plus their '^'-wrapped description
                                // taken directly from the table.
                                case EVALUTYPE_BUFFDEBUFF.COMMAND_DISABLED:
                                case EVALUTYPE_BUFFDEBUFF.FROSTBITE:
                                case EVALUTYPE_BUFFDEBUFF.ITEM_LOCK:
                                case EVALUTYPE_BUFFDEBUFF.PARALYZE:
                                    debuffConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + debuffConv.BUFFDEBUFF_NAME + "</color>";
                                    debuffConv.BUFFDEBUFF_NAME = debuffConv.BUFFDEBUFF_NAME + "^" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString()) + "^";
                                    break;
                            }
                            // TURN_B is set for every entry. Stun formats may ignore it, and the
                            // no-turn cases elsewhere clear it on purpose.
                            debuffConv.TURN_B = turn.ToString();
                            // Stun IDs show a probability instead of a value, and their format
                            // replaces the sub-kind sentence chosen above.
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
                                    // The fixed-percentage stuns share the probability text, and
                                    // the ATK, DEF and SUP variants use their own texts. The
                                    // remaining listed IDs use a key made from the ID name, so
                                    // each needs a table entry under that name.
                                    switch (debuffid.EBUFFDEBUFFID)
                                    {
                                        case EBUFFDEBUFFID.BD_STUN_20:
                                        case EBUFFDEBUFFID.BD_STUN_30:
                                        case EBUFFDEBUFFID.BD_STUN_40:
                                        case EBUFFDEBUFFID.BD_STUN_50:
                                        case EBUFFDEBUFFID.BD_STUN_60:
                                            debuffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_STUN_BD_STUN_PROB.ToString());
                                            break;
                                        case EBUFFDEBUFFID.BD_ATK_STUN_100:
                                            debuffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_STUN_BD_STUN_ATTAK.ToString());
                                            break;
                                        case EBUFFDEBUFFID.BD_DEF_STUN_100:
                                            debuffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_STUN_BD_STUN_DEFFENSE.ToString());
                                            break;
                                        case EBUFFDEBUFFID.BD_SUP_STUN_70:
                                        case EBUFFDEBUFFID.BD_SUP_STUN_100:
                                            debuffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_STUN_BD_STUN_SUPPORT.ToString());
                                            break;
                                        default:
                                            debuffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_STUN_.ToString() + debuffid.EBUFFDEBUFFID.ToString());
                                            break;
                                    }
                                    // The probability comes from the master PROB, not from the
                                    // individual entry's VALUE. The DEBUFF_PROB singular and the
                                    // two listed magics can raise it.
                                    float prob = buffDebuff.PROB;
                                    if (magicSlotData != null)
                                    {
                                        if (magicSlotData.ExMagic.eSINGULAR == ESINGULAR.DEBUFF_PROB)
                                            prob += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_PROB + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.DEBUFF_PROB, magic.MPCOST);
                                        if (magicSlotData.EMAGICID == EMAGICID.MG_GJ_LEVI_SILENT || magicSlotData.EMAGICID == EMAGICID.MG_GI_CANA_SLEEP)
                                            prob += magicSlotData.Count * 0.05f;
                                    }
                                    // The probability is capped at 1 before it is shown. For
                                    // example, 0.9 + 0.05 * 3 = 1.05 is capped to 1 and shows
                                    // "100%", while 0.4 with Count = 2 shows "50%".
                                    if (prob > 1f)
                                        prob = 1f;
                                    debuffConv.VALUE_F = Mathf.RoundToInt(prob * 100f).ToString() + "%";
                                    subKindText += this.StringFormattingConv(debuffConv, true);
                                    // After the stun text, the listed summon IDs get a colored
                                    // note made of three localized strings. Scorpion and Aquarius
                                    // use one note text, and the other five summons use a
                                    // type-specific one.
                                    switch (magic.ID)
                                    {
                                        case EMAGICID.MG_SummonScorpion_1:
                                        case EMAGICID.MG_SummonAquarius_1:
                                            subKindText = subKindText + Environment.NewLine + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK.ToString()) + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_STAR_CHANT_STUN.ToString()) + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK_DEL.ToString()) + "</color>";
                                            break;
                                        case EMAGICID.MG_SummonTaurus_1:
                                        case EMAGICID.MG_SummonCancer_1:
                                        case EMAGICID.MG_SummonLeo_1:
                                        case EMAGICID.MG_SummonBargo_1:
                                        case EMAGICID.MG_SummonCapricorn_1:
                                            subKindText = subKindText + Environment.NewLine + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK.ToString()) + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_STAR_CHANT_STUN_TYPE.ToString()) + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK_DEL.ToString()) + "</color>";
                                            break;
                                    }
                                    break;
                                // Non-stun entries are rendered twice. The first render fills name
                                // and turn, and the resulting text becomes the format of
                                // valueConv, which then fills the value placeholders still left in
                                // it.
                                default:
                                    StringConv valueConv = new StringConv();
                                    valueConv.format = this.StringFormattingConv(debuffConv);
                                    valueConv.VALUE = value.ToString();
                                    // Each value placeholder is filled only if the first render
                                    // left it in the text. VALUE_F is the value times 100,
                                    // rounded, so 0.25 gives "25%". VALUE_F_G is the absolute
                                    // value with no scaling, so -15 gives "15%". VALUE_I is the
                                    // raw value.
                                    if (valueConv.format.Contains("[VALUE_F]"))
                                    {
                                        float percent = value * 100f;
                                        valueConv.VALUE_F = Mathf.RoundToInt(percent).ToString() + "%";
                                    }
                                    if (valueConv.format.Contains("[VALUE_F_G]"))
                                        valueConv.VALUE_F_G = Math.Abs(value).ToString() + "%";
                                    if (valueConv.format.Contains("[VALUE_I]"))
                                        valueConv.VALUE_I = value.ToString();
                                    subKindText += this.StringFormattingConv(valueConv);
                                    // Aries gets its star-chant debuff note after the value text,
                                    // inside the same colored wrapper form as the summon stun
                                    // notes.
                                    if (magic.ID == EMAGICID.MG_SummonAries_1)
                                    {
                                        subKindText = subKindText + Environment.NewLine + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK.ToString()) + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_STAR_CHANT_DEBUFF.ToString()) + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK_DEL.ToString()) + "</color>";
                                    }
                                    break;
                            }
                            // The overwrite note is added when either no-duplication flag is set,
                            // except for entries whose value type is STUN_PROB.
                            if (buffDebuff.NO_DUPLICATION_TURNUPDATE || buffDebuff.NODUPLICATIONFLG)
                            {
                                if (buffDebuff.vALUTYPE != EVALUTYPE_BUFFDEBUFF.STUN_PROB)
                                    subKindText = subKindText + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OVERRITE_CARD.ToString());
                            }
                        }
                        break;
                    // The three buff sub-kinds follow the debuff path, with three differences: the
                    // turn bonus comes from GetAbilityBuffTurn, the singular and per-card upgrade
                    // rules differ, and many IDs have their own layouts.
                    case EMAGIC_SUB_KIND.BUFF:
                    case EMAGIC_SUB_KIND.SELF_BUFF:
                    case EMAGIC_SUB_KIND.SELF_BUFF_ALL:
                        if (magicKind.BUFFDEBUFFIDs == null || magicKind.BUFFDEBUFFIDs.Count <= 0)
                            break;
                        foreach (BuffDebuffIndividualData debuffid in magicKind.BUFFDEBUFFIDs)
                        {
                            if (subKindText != "")
                                subKindText += Environment.NewLine;
                            int turn = 0;
                            float value = 0.0f;
                            BuffDebuff buffDebuff = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == debuffid.EBUFFDEBUFFID);
                            if (debuffid.TURN == -1)
                                turn = buffDebuff.TURN;
                            else
                                turn = debuffid.TURN;
                            if (debuffid.VALUE == -1f)
                                value = buffDebuff.VALUE;
                            else
                                value = debuffid.VALUE;
                            if (charaData != null)
                                turn += this.GetAbilityBuffTurn(charaData);
                            if (magicSlotData != null)
                            {
                                switch (magicSlotData.ExMagic.eSINGULAR)
                                {
                                    // BUFF_TURN handles three cases. Summons get only the flat
                                    // master turn constant. BD_ATTACK_D_S gets no bonus at all.
                                    // Every other buff gets the constant plus the MP-cost term.
                                    case ESINGULAR.BUFF_TURN:
                                        if (isSummon)
                                        {
                                            turn += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN;
                                            break;
                                        }
                                        if (buffDebuff.ID != EBUFFDEBUFFID.BD_ATTACK_D_S)
                                        {
                                            turn += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.BUFF_TURN, magic.MPCOST);
                                            break;
                                        }
                                        break;
                                    // BUFF_VALUE raises the value by value type. Stat buffs use
                                    // the integer cost formula, except for BD_ATTACK_D_S, which
                                    // gets nothing. RELOAD_DOWN gets a flat constant. CRITICAL and
                                    // DODGE use the probability constant with the float cost
                                    // formula keyed by ESINGULAR.CRITICAL. CHAINFX and CRITICALFX
                                    // use the float constant.
                                    case ESINGULAR.BUFF_VALUE:
                                        switch (buffDebuff.vALUTYPE)
                                        {
                                            case EVALUTYPE_BUFFDEBUFF.HP:
                                            case EVALUTYPE_BUFFDEBUFF.ATK:
                                            case EVALUTYPE_BUFFDEBUFF.DEF:
                                            case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                                if (buffDebuff.ID != EBUFFDEBUFFID.BD_ATTACK_D_S)
                                                {
                                                    value += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.BUFF_VALUE, magic.MPCOST);
                                                    break;
                                                }
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN:
                                                value += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_R;
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.CRITICAL:
                                            case EVALUTYPE_BUFFDEBUFF.DODGE:
                                                value += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_PROB + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.CRITICAL, magic.MPCOST);
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                            case EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                                value += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_F + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.BUFF_VALUE, magic.MPCOST);
                                                break;
                                        }
                                        break;
                                }
                                // Per-card upgrade scaling for buffs. HP, BLOCK, ATK and DEF add
                                // Count as a whole number. CHAINFX, CRITICALFX, CRITICAL and DODGE
                                // add 0.05 per upgrade. Each applies only to the IDs listed under
                                // it.
                                switch (buffDebuff.vALUTYPE)
                                {
                                    case EVALUTYPE_BUFFDEBUFF.HP:
                                    case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                        // Only these two magics scale HP and BLOCK buffs. Count =
                                        // 2 adds 2 to the value.
                                        if (magicSlotData.EMAGICID == EMAGICID.MG_Irumerer || magicSlotData.EMAGICID == EMAGICID.MG_Godscrown)
                                        {
                                            value += magicSlotData.Count;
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
                                                value += magicSlotData.Count;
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
                                                // Count = 3 adds 0.15. If the base value is 0.2,
                                                // VALUE_F later shows "35%".
                                                value += magicSlotData.Count * 0.05f;
                                                break;
                                        }
                                        break;
                                    case EVALUTYPE_BUFFDEBUFF.CRITICAL:
                                        switch (magicSlotData.EMAGICID)
                                        {
                                            case EMAGICID.MG_AR_02:
                                            case EMAGICID.MG_AB_INCEDENT:
                                                value += magicSlotData.Count * 0.05f;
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
                                                value += magicSlotData.Count * 0.05f;
                                                break;
                                        }
                                        break;
                                }
                            }
                            StringConv buffConv = new StringConv();
                            buffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            string debuffSuffix = "";
                            if (buffDebuff.CATEGORY == EBUFFCATEGORY.DEBUFF && (buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ATK || buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DEF))
                                debuffSuffix = "D";
                            // Special counter and charge buffs are named after the magic itself,
                            // followed by MakeBuffDebuffDesc's text in parentheses. TURN_B is not
                            // set on this path.
                            if (buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK || buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE)
                            {
                                buffConv.BUFFDEBUFF_NAME = this.GetString_N(ESTRINGTABLE.INPUT, magic.ID.ToString());
                                buffConv.BUFFDEBUFF_NAME = buffConv.BUFFDEBUFF_NAME + "(" + this.MakeBuffDebuffDesc(buffDebuff.ID) + ")";
                            }
                            else
                            {
                                // The five listed IDs take their name key from the ID rather than
                                // the value type, so they can share a value type yet show distinct
                                // names.
                                switch (buffDebuff.ID)
                                {
                                    case EBUFFDEBUFFID.BD_WINDCHARGE:
                                    case EBUFFDEBUFFID.BD_WINDDEBUFF:
                                    case EBUFFDEBUFFID.BD_DEBUFFCLEAR:
                                    case EBUFFDEBUFFID.BD_VIRTUE:
                                    case EBUFFDEBUFFID.BD_SELFJUDGEMENT:
                                        buffConv.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.ID.ToString() + debuffSuffix);
                                        buffConv.TURN_B = turn.ToString();
                                        break;
                                    default:
                                        buffConv.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + debuffSuffix);
                                        buffConv.TURN_B = turn.ToString();
                                        break;
                                }
                            }
                            // Prepared for the default case only; the special IDs below rebuild
                            // buffConv and ignore this object.
                            StringConv valueConv = new StringConv();
                            // valueConv is the two-stage render used by the default case. The
                            // special IDs below rebuild buffConv and render it themselves, so this
                            // object is discarded for them.
                            valueConv.format = this.StringFormattingConv(buffConv);
                            valueConv.VALUE = value.ToString();
                            if (valueConv.format.Contains("[VALUE_F]"))
                            {
                                float percent = value * 100f;
                                valueConv.VALUE_F = Mathf.RoundToInt(percent).ToString() + "%";
                            }
                            if (valueConv.format.Contains("[VALUE_F_G]"))
                                valueConv.VALUE_F_G = Math.Abs(value).ToString() + "%";
                            StringConv exAttackDescConv = new StringConv();
                            // Each special ID renders a colored name followed by a '^'-wrapped
                            // description. Where the description keeps a turn placeholder, it is
                            // removed with Replace so turns appear only in the main sentence.
                            switch (debuffid.EBUFFDEBUFFID)
                            {
                                // For thunder and cana ex attacks, TURN_B is not set on the
                                // rebuilt conv, and the description has its turn placeholder
                                // stripped and its whitespace trimmed.
                                case EBUFFDEBUFFID.BD_EXATTACK_THUNDER:
                                case EBUFFDEBUFFID.BD_EXATTACK_CANA:
                                    exAttackDescConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString()).Replace("[TURN_B]", "").Trim();
                                    buffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    buffConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString()) + "</color>";
                                    subKindText = subKindText + this.StringFormattingConv(buffConv) + "^" + this.StringFormattingConv(exAttackDescConv) + "^";
                                    break;
                                // Sword and gemini ex attacks name the card fired through
                                // EXATTACK_ID. An "(x2)" mark is added when the slot's singular is
                                // either king or queen card plus.
                                case EBUFFDEBUFFID.BD_EXATTACK_SWORD_ICE:
                                case EBUFFDEBUFFID.BD_EXATTACK_SWORD_TENRIN:
                                case EBUFFDEBUFFID.BD_EXATTACK_SWORD_YUZETSU:
                                case EBUFFDEBUFFID.BD_EXATTACK_SWORD_NAKAGAMI:
                                case EBUFFDEBUFFID.BD_EXATTACK_GEMINI:
                                    exAttackDescConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_EXATTACK_SWORD.ToString());
                                    exAttackDescConv.CARD = this.GetString_N(ESTRINGTABLE.INPUT, buffDebuff.EXATTACK_ID.ToString());
                                    string multiplierMark = "";
                                    if (magicSlotData != null)
                                    {
                                        switch (magicSlotData.ExMagic.eSINGULAR)
                                        {
                                            case ESINGULAR.DECK_KING_CARD_PLUS:
                                            case ESINGULAR.DECK_QUEEN_CARD_PLUS:
                                                multiplierMark += "(x2)";
                                                break;
                                        }
                                    }
                                    int casterAtk = 0;
                                    if (charaData != null)
                                        casterAtk = charaData.Atk;
                                    // Damage is the entry's own VALUE plus the caster's Atk, or
                                    // plus 0 with no caster. For example, 20 + 35 gives "55". This
                                    // reads debuffid.VALUE directly, not the value resolved above.
                                    exAttackDescConv.VALUE = (debuffid.VALUE + casterAtk).ToString();
                                    buffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    buffConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString()) + "</color>" + multiplierMark;
                                    subKindText = subKindText + this.StringFormattingConv(buffConv) + "^" + this.StringFormattingConv(exAttackDescConv) + "^";
                                    break;
                                // Electric charge shows the adjusted value in its description. The
                                // " ." to "." replacement tightens the sentence when a placeholder
                                // renders empty before the period.
                                case EBUFFDEBUFFID.BD_ELECCHARGE:
                                    StringConv elecChargeDescConv = new StringConv();
                                    elecChargeDescConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString()).Replace("[TURN_B]", "");
                                    elecChargeDescConv.VALUE = value.ToString();
                                    buffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    buffConv.format = buffConv.format.Replace(" .", ".");
                                    buffConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + debuffSuffix) + "</color>";
                                    buffConv.TURN_B = turn.ToString();
                                    subKindText = subKindText + this.StringFormattingConv(buffConv) + "^" + this.StringFormattingConv(elecChargeDescConv) + "^";
                                    break;
                                // Satan soul uses a count sentence. The stack count is the entry's
                                // VALUE plus upgrades, so 2 with Count = 1 gives "3". TURN_B is
                                // cleared because no turn is shown.
                                case EBUFFDEBUFFID.BD_SATANSOUL:
                                    buffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_BUFF_COUNT.ToString());
                                    // Without slot data the upgrade count is taken as 0.
                                    buffConv.VALUE = (debuffid.VALUE + (magicSlotData?.Count ?? 0)).ToString();
                                    StringConv satanSoulDescConv = new StringConv();
                                    satanSoulDescConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString());
                                    if (charaData != null)
                                    {
                                        // The HP share is the caster's Hp times the master VALUE,
                                        // rounded up. Hp 120 and VALUE 0.1 give "(12)". With no
                                        // caster, VALUE is left unset.
                                        int hpShare = (int)MathF.Ceiling(charaData.Hp * buffDebuff.VALUE);
                                        satanSoulDescConv.VALUE = "(" + hpShare.ToString() + ")";
                                    }
                                    satanSoulDescConv.VALUE_F = (buffDebuff.VALUE * 100f).ToString() + "%";
                                    buffConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + debuffSuffix) + "</color>";
                                    buffConv.TURN_B = "";
                                    subKindText = subKindText + this.StringFormattingConv(buffConv) + "^" + this.StringFormattingConv(satanSoulDescConv) + "^";
                                    break;
                                // These three buffs show the adjusted value both as a number and
                                // as a percentage times 100 in their description, unrounded, so
                                // 0.15 shows "15%".
                                case EBUFFDEBUFFID.BD_REBELLION:
                                case EBUFFDEBUFFID.BD_WATERBODY:
                                case EBUFFDEBUFFID.BD_DODGE_STAY:
                                    StringConv stringConv24 = new StringConv();
                                    stringConv24.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString()).Replace("[TURN_B]", "").Trim();
                                    stringConv24.VALUE = value.ToString();
                                    stringConv24.VALUE_F = (value * 100f).ToString() + "%";
                                    buffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    buffConv.format = buffConv.format.Replace(" .", ".");
                                    buffConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + debuffSuffix) + "</color>";
                                    subKindText = subKindText + this.StringFormattingConv(buffConv) + "^" + this.StringFormattingConv(stringConv24) + "^";
                                    break;
                                // Copy shows only its colored name in the sub-kind sentence, with
                                // no attached description.
                                case EBUFFDEBUFFID.BF_COPY:
                                    buffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    buffConv.format = buffConv.format.Replace(" .", ".");
                                    buffConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + debuffSuffix) + "</color>";
                                    subKindText += this.StringFormattingConv(buffConv);
                                    break;
                                // The gain buffs key both the name and the description by ID,
                                // because several of them share a value type.
                                case EBUFFDEBUFFID.BD_ATK_GAIN:
                                case EBUFFDEBUFFID.BD_DEF_GAIN:
                                case EBUFFDEBUFFID.BD_CRT_GAIN:
                                case EBUFFDEBUFFID.BD_CRTFX_GAIN:
                                case EBUFFDEBUFFID.BD_CHAINFX_GAIN:
                                    StringConv gainDescConv = new StringConv();
                                    gainDescConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.ID.ToString()).Replace("[TURN_B]", "").Trim();
                                    gainDescConv.VALUE = value.ToString();
                                    gainDescConv.VALUE_F = (value * 100f).ToString() + "%";
                                    buffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                                    buffConv.format = buffConv.format.Replace(" .", ".");
                                    buffConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.ID.ToString() + debuffSuffix) + "</color>";
                                    subKindText = subKindText + this.StringFormattingConv(buffConv) + "^" + this.StringFormattingConv(gainDescConv) + "^";
                                    break;
                                // These buffs have no turn count. The placeholder is removed from
                                // the format and TURN_B is cleared. The description shows the
                                // entry's raw VALUE and the master VALUE as a percentage.
                                case EBUFFDEBUFFID.BD_LUCK:
                                case EBUFFDEBUFFID.BD_FOCUS:
                                case EBUFFDEBUFFID.BD_STAR_CHANT:
                                case EBUFFDEBUFFID.BD_CRITICAL_NEXT:
                                case EBUFFDEBUFFID.BD_ASSULT:
                                case EBUFFDEBUFFID.BD_OUTCLOTH:
                                case EBUFFDEBUFFID.BD_WATERBUBBLE:
                                case EBUFFDEBUFFID.BD_AEGISHARLF:
                                    StringConv noTurnDescConv = new StringConv();
                                    noTurnDescConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + buffDebuff.vALUTYPE.ToString());
                                    noTurnDescConv.VALUE = debuffid.VALUE.ToString();
                                    noTurnDescConv.VALUE_F = (buffDebuff.VALUE * 100f).ToString() + "%";
                                    buffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString()).Replace("[TURN_B]", "").Trim();
                                    buffConv.format = buffConv.format.Replace(" .", ".");
                                    buffConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff.vALUTYPE.ToString() + debuffSuffix) + "</color>";
                                    buffConv.TURN_B = "";
                                    subKindText = subKindText + this.StringFormattingConv(buffConv) + "^" + this.StringFormattingConv(noTurnDescConv) + "^";
                                    break;
                                // Any other buff uses the two-stage render prepared above.
                                default:
                                    subKindText += this.StringFormattingConv(valueConv);
                                    break;
                            }
                            // Unlike the debuff branch, the overwrite note has no value-type
                            // exception here. Satan soul also gets a max-count note after it.
                            if (buffDebuff.NO_DUPLICATION_TURNUPDATE || buffDebuff.NODUPLICATIONFLG)
                                subKindText = subKindText + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OVERRITE_CARD.ToString());
                            if (buffDebuff.ID == EBUFFDEBUFFID.BD_SATANSOUL)
                                subKindText = subKindText + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SATANSOUL_MAX_COUNT.ToString());
                        }
                        break;
                    // The card-adding kinds require EX_MAGIC_LISTs to be non-null, but the shown
                    // count comes from EX_ADD_NUM. This one also names EX_ADD_ELEMENT in color.
                    case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_ELEMENT:
                        if (magicKind.EX_MAGIC_LISTs != null)
                        {
                            if (subKindText != "")
                                subKindText += Environment.NewLine;
                            StringConv elementCardsConv = new StringConv();
                            elementCardsConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            elementCardsConv.VALUE = magicKind.EX_ADD_NUM.ToString();
                            elementCardsConv.ELEMENT = "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + magicKind.EX_ADD_ELEMENT.ToString()) + "</color>";
                            subKindText += this.StringFormattingConv(elementCardsConv);
                        }
                        break;
                    // This variant names the normal element through a single text key instead of
                    // an element lookup.
                    case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND_NORMAL:
                        if (magicKind.EX_MAGIC_LISTs != null)
                        {
                            if (subKindText != "")
                                subKindText += Environment.NewLine;
                            StringConv normalCardsConv = new StringConv();
                            normalCardsConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            normalCardsConv.VALUE = magicKind.EX_ADD_NUM.ToString();
                            normalCardsConv.ELEMENT = "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NORMAL_NAME) + "</color>";
                            subKindText += this.StringFormattingConv(normalCardsConv);
                        }
                        break;
                    // Moving cards has no parameters, so its sentence is appended unformatted.
                    case EMAGIC_SUB_KIND.MOVE_CARDS_TO_DECK_TOP_CHAIN:
                        if (subKindText != "")
                            subKindText += Environment.NewLine;
                        subKindText += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        break;
                    // The satan-soul magic uses its own format key for this sub-kind. Every other
                    // magic uses the generic key.
                    case EMAGIC_SUB_KIND.ADD_CARDS_TO_DECK_TOP_RAND:
                        if (magicKind.EX_MAGIC_LISTs != null)
                        {
                            if (subKindText != "")
                                subKindText += Environment.NewLine;
                            StringConv addCardsConv = new StringConv();
                            if (magic.ID == EMAGICID.MG_MJ_SATAN_SOUL)
                                addCardsConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ADD_CARDS_TO_DECK_TOP_RAND_SATAN.ToString());
                            else
                                addCardsConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            addCardsConv.VALUE = magicKind.EX_ADD_NUM.ToString();
                            subKindText += this.StringFormattingConv(addCardsConv);
                        }
                        break;
                    // The self-harm cost is the caster's Hp times EX_VALUE percent, rounded up. Hp
                    // 150 with EX_VALUE 10 gives 15 and shows "10%".
                    case EMAGIC_SUB_KIND.SELF_HARM:
                        if (subKindText != "")
                            subKindText += Environment.NewLine;
                        StringConv selfHarmConv = new StringConv();
                        selfHarmConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        selfHarmConv.VALUE_F = magicKind.EX_VALUE.ToString() + "%";
                        int hpCost = 0;
                        if (charaData != null)
                            hpCost = (int)MathF.Ceiling(charaData.Hp * (magicKind.EX_VALUE / 100f));
                        selfHarmConv.VALUE = hpCost.ToString();
                        subKindText += this.StringFormattingConv(selfHarmConv);
                        // When the cost is 0, for instance with no caster, every "(0)" in
                        // subKindText is removed. That includes any "(0)" left by earlier entries.
                        if (hpCost != 0)
                            break;
                        subKindText = subKindText.Replace("(0)", "");
                        break;
                    case EMAGIC_SUB_KIND.PROVOKE:
                        if (subKindText != "")
                            subKindText += Environment.NewLine;
                        subKindText += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        break;
                    // When the slot's singular cancels block break, the text is still shown but
                    // wrapped in strike-through and a color tag. Without slot data the plain text
                    // is used.
                    case EMAGIC_SUB_KIND.BLOCK_BREAK:
                        if (subKindText != "")
                            subKindText += Environment.NewLine;
                        if (magicSlotData != null)
                        {
                            if (magicSlotData.ExMagic.eSINGULAR == ESINGULAR.INVALID_BLOCK_BREAK)
                                subKindText = subKindText + "<color #555500><s> " + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString()) + " </s></color>";
                            else
                                subKindText += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            break;
                        }
                        subKindText += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        break;
                    // This is the half-break variant, built the same way but cancelled by its own
                    // singular value.
                    case EMAGIC_SUB_KIND.BLOCK_BREAK_HALF:
                        if (subKindText != "")
                            subKindText += Environment.NewLine;
                        if (magicSlotData != null)
                        {
                            if (magicSlotData.ExMagic.eSINGULAR == ESINGULAR.INVALID_BLOCK_BREAK_HALF)
                                subKindText = subKindText + "<color #555500><s> " + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString()) + " </s></color>";
                            else
                                subKindText += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                            break;
                        }
                        subKindText += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        break;
                    // The clear kinds share this branch. BUFF_CLEAR with a positive EX_VALUE shows
                    // a count sentence. BLOCK_BREAK_TARAGET uses a "target only" sentence unless
                    // the magic has BLOCK_PENETRATION_FLG. Everything else uses the generic key.
                    case EMAGIC_SUB_KIND.BUFF_CLEAR:
                    case EMAGIC_SUB_KIND.DEBUFF_CLEAR:
                    case EMAGIC_SUB_KIND.BLOCK_BREAK_TARAGET:
                    case EMAGIC_SUB_KIND.DEBUFF_CLEAR_POISON:
                        if (subKindText != "")
                            subKindText += Environment.NewLine;
                        if (magicKind.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BUFF_CLEAR && magicKind.EX_VALUE > 0)
                        {
                            StringConv clearCountConv = new StringConv();
                            clearCountConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_BUFF_CLEAR_COUNT.ToString());
                            clearCountConv.VALUE = magicKind.EX_VALUE.ToString();
                            subKindText += this.StringFormattingConv(clearCountConv);
                        }
                        else if (magicKind.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BLOCK_BREAK_TARAGET && !magic.BLOCK_PENETRATION_FLG)
                            subKindText += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_BLOCK_BREAK_TARAGET_ONLY.ToString());
                        else
                            subKindText += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        // For MG_AB_SKIP_DEBUFFCLEAR, BUFF_CLEAR gets an all-targets note and
                        // DEBUFF_CLEAR gets an all-self-targets note. The break on the next test
                        // skips the second note for every other combination.
                        if (magicKind.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BUFF_CLEAR && magic.ID == EMAGICID.MG_AB_SKIP_DEBUFFCLEAR)
                            subKindText = subKindText + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ALL_TARGET.ToString());
                        if (magicKind.eMAGIC_SUB_KIND != EMAGIC_SUB_KIND.DEBUFF_CLEAR || magic.ID != EMAGICID.MG_AB_SKIP_DEBUFFCLEAR)
                            break;
                        subKindText = subKindText + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ALL_SELFTARGET.ToString());
                        break;
                    // Turn-up and multi-block kinds show EX_VALUE, the integer field, as their
                    // only number.
                    case EMAGIC_SUB_KIND.BUFF_TURNUP:
                    case EMAGIC_SUB_KIND.DEBUFF_TURNUP:
                    case EMAGIC_SUB_KIND.BLOCKMULTIUP:
                        if (subKindText != "")
                            subKindText += Environment.NewLine;
                        StringConv turnUpConv = new StringConv();
                        turnUpConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        turnUpConv.VALUE = magicKind.EX_VALUE.ToString();
                        subKindText += this.StringFormattingConv(turnUpConv);
                        break;
                    // The multiplier kinds use EX_VALUE_F, the float field, instead.
                    case EMAGIC_SUB_KIND.ATKUP_MULTI:
                    case EMAGIC_SUB_KIND.ATKDEFDOWN_MULTI:
                    case EMAGIC_SUB_KIND.STATUS_EFFECT_DAMAGE_MULTI:
                        if (subKindText != "")
                            subKindText += Environment.NewLine;
                        StringConv multiConv = new StringConv();
                        multiConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        multiConv.VALUE = magicKind.EX_VALUE_F.ToString();
                        subKindText += this.StringFormattingConv(multiConv);
                        break;
                    // Only the first type in EXE_EVALUTYPE_BUFFDEBUFF is named. A fixed
                    // '^'-wrapped explanation follows it.
                    case EMAGIC_SUB_KIND.STATUS_EFFECT_DAMAGE_EXE:
                        if (subKindText != "")
                            subKindText += Environment.NewLine;
                        StringConv exeConv = new StringConv();
                        exeConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        exeConv.BUFFDEBUFF_NAME = "<color #EEAA00>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + magicKind.EXE_EVALUTYPE_BUFFDEBUFF[0].ToString()) + "</color>";
                        subKindText += this.StringFormattingConv(exeConv);
                        subKindText = subKindText + "^" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_STATUS_EFFECT_DAMAGE.ToString()) + "^";
                        break;
                    // The four anti kinds add no text and no newline.
                    case EMAGIC_SUB_KIND.ANTIAIR:
                        break;
                    case EMAGIC_SUB_KIND.ANTIUNDEAD:
                        break;
                    case EMAGIC_SUB_KIND.ANTIFROSTBITE:
                        break;
                    case EMAGIC_SUB_KIND.ANTIMETAL:
                        break;
                    // Any other sub-kind appends its localized sentence with no parameters, so a
                    // new sub-kind needs a table entry under its name.
                    default:
                        if (subKindText != "")
                            subKindText += Environment.NewLine;
                        subKindText += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicKind.eMAGIC_SUB_KIND.ToString());
                        break;
                }
            }
            // The sub-kind text joins the body after the power-formula text, separated by the
            // newline added above when needed.
            effectText += subKindText;
        }
        if (magicSlotData != null)
        {
            // Singular buffs granted by the slot are looked up by singular type together with this
            // magic's MP cost. Each cost level can therefore map to a different buff, turn and
            // value.
            switch (magicSlotData.ExMagic.eSINGULAR)
            {
                case ESINGULAR.BUFF_HP:
                case ESINGULAR.BUFF_ATTACK:
                case ESINGULAR.BUFF_DEFFENCE:
                case ESINGULAR.BUFF_CRITICAL:
                case ESINGULAR.DEBUFF_BLOCK:
                    if (effectText != "")
                        effectText += Environment.NewLine;
                    int turn = 0;
                    float value = 0.0f;
                    MagicMaster.SingularBuffCOST singularBuff = GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFsC.Find(sb => sb.eSINGULAR == magicSlotData.ExMagic.eSINGULAR && sb.MP == magic.MPCOST);
                    BuffDebuff buffDebuff1 = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == singularBuff.eBUFFDEBUFFID);
                    // The same -1 sentinel applies: -1 takes the buff master's TURN or VALUE, and
                    // anything else overrides it.
                    if (singularBuff.Turn == -1)
                        turn = buffDebuff1.TURN;
                    else
                        turn = singularBuff.Turn;
                    if (singularBuff.Value == -1f)
                        value = buffDebuff1.VALUE;
                    else
                        value = singularBuff.Value;
                    if (charaData != null)
                        turn += this.GetAbilityBuffTurn(charaData);
                    StringConv buffConv = new StringConv();
                    // The sentence always uses the BUFF sub-kind format. The "D" suffix still
                    // switches the name key for DEBUFF-category ATK and DEF entries.
                    buffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + EMAGIC_SUB_KIND.BUFF.ToString());
                    string debuffSuffix = "";
                    if (buffDebuff1.CATEGORY == EBUFFCATEGORY.DEBUFF && (buffDebuff1.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ATK || buffDebuff1.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DEF))
                        debuffSuffix = "D";
                    buffConv.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff1.vALUTYPE.ToString() + debuffSuffix);
                    buffConv.TURN_B = turn.ToString();
                    StringConv valueConv = new StringConv();
                    valueConv.format = this.StringFormattingConv(buffConv);
                    valueConv.VALUE = value.ToString();
                    if (valueConv.format.Contains("[VALUE_F]"))
                    {
                        float percent = value * 100f;
                        // Unlike the sub-kind loop, this percentage is not rounded, so 0.125 shows
                        // "12.5%".
                        valueConv.VALUE_F = percent.ToString() + "%";
                    }
                    if (valueConv.format.Contains("[VALUE_F_G]"))
                        valueConv.VALUE_F_G = Math.Abs(value).ToString() + "%";
                    effectText += this.StringFormattingConv(valueConv);
                    break;
            }
        }
        // The critical line appears only for magic with a non-zero critical chance. VALUE_F shows
        // the chance times 100, so 0.1 gives "10%".
        if (magic.CRITICAL_PROB != 0f)
        {
            if (effectText != "")
                effectText += Environment.NewLine;
            StringConv criticalConv = new StringConv();
            criticalConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_CRITICAL_PROB.ToString());
            criticalConv.VALUE_F = (magic.CRITICAL_PROB * 100f).ToString() + "%";
            int power = 0;
            int criticalBonus = 0;
            float multiplier = 0.0f;
            // The caster-based figure needs both caster and slot data. Otherwise the magic's base
            // power and the raw system multiplier are used.
            if (charaData != null && magicSlotData != null)
            {
                CalcDamageData calcDamageData = new CalcDamageData();
                calcDamageData.charaData = charaData;
                calcDamageData.magicdata = magic;
                // This caster-based figure is used only when slot data is supplied as well.
                calcDamageData.exvalue = magicSlotData.Value;
                // MpCost is filled from the caster's current Mp, not from magic.MPCOST.
                calcDamageData.MpCost = charaData.Mp;
                calcDamageData.exMagic = magicSlotData.ExMagic;
                power = this.CalcPower(calcDamageData);
                multiplier = SingletonMonoBehaviour<UtilityManager>.Ins.CalcCriticalUp(this._systemVariableMaster.SystemPrm.CriticalDamageMultiplier, charaData);
                // The shown bonus is the critical damage minus normal damage. Power 100 with a
                // multiplier of 1.5 gives ceil(150) - 100 = 50.
                criticalBonus = (int)Math.Ceiling(power * multiplier);
                criticalBonus -= power;
            }
            else
            {
                power = this.CalcBasePower(magic);
                multiplier = this._systemVariableMaster.SystemPrm.CriticalDamageMultiplier;
                criticalBonus = (int)Math.Ceiling(power * multiplier);
                criticalBonus -= power;
            }
            criticalConv.CRITICAL_DMG = criticalBonus.ToString();
            effectText += this.StringFormattingConv(criticalConv);
        }
        // These two IDs get a star-chant note. Each note starts with a newline even if effectText
        // is empty at this point.
        switch (magic.ID)
        {
            case EMAGICID.MG_SummonSajitarius_1:
                effectText = effectText + Environment.NewLine + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK.ToString()) + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_STAR_CHANT_CRIT.ToString()) + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK_DEL.ToString()) + "</color>";
                break;
            case EMAGICID.MG_L_EX_03:
                effectText = effectText + Environment.NewLine + "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK.ToString()) + Environment.NewLine + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_STAR_CHANT_GEMINI.ToString()) + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ON_LUCK_DEL.ToString()) + "</color>";
                break;
        }
        // A guard parameter whose ID is DUMMY counts as no guard. Only the SOLOGUARD range adds
        // text.
        if (magic.GUARDPARM != null && magic.GUARDPARM.GUARDID != EMAGICID.DUMMY)
        {
            if (effectText != "")
                effectText += Environment.NewLine;
            if (magic.GUARDPARM.EGUARDEFFECTRANGE == EGUARDEFFECTRANGE.SOLOGUARD)
            {
                effectText += this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_GUARDPARAM_SOLOGUARD.ToString());
                // Parry adds a line with a fixed VALUE of "3" and a TURN of 1 plus the caster's
                // buff-turn bonus, so a bonus of 1 shows "2".
                if (magic.ID == EMAGICID.MG_Parry_1)
                {
                    StringConv parryConv = new StringConv();
                    parryConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_GUARDPARAM_SOLOGUARD_PARRY.ToString());
                    parryConv.VALUE = "3";
                    int buffTurnBonus = 0;
                    if (charaData != null)
                        buffTurnBonus = this.GetAbilityBuffTurn(charaData);
                    parryConv.TURN = (1 + buffTurnBonus).ToString();
                    effectText = effectText + Environment.NewLine + this.StringFormattingConv(parryConv);
                }
            }
        }
        // The whole effect body becomes one list entry, and only if some section wrote to it.
        if (effectText != "")
            stringList.Add(effectText);
        // Extra-action, gain, preload and clear singulars each add one fixed line. Other singulars
        // add nothing here.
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
        // The magic's own extra action adds a line keyed by its name. This can appear alongside a
        // slot-granted extra-action line.
        if (magic.EXACTION != EEXACTION.NONE)
            stringList.Add(this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EEXACTION_.ToString() + magic.EXACTION.ToString()));
        // AUTO_DROP magic gets its fixed note as a separate entry.
        if (magic.AUTO_DROP)
            stringList.Add(this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AUTO_DROP_DESC));
        // Satan-soul power adds a colored header and formula as a list entry. This is in addition
        // to the copy already placed in effectText. Of the other kinds, only POWER_BY_TEAM_CHARA
        // adds anything here.
        EMAGIC_POWER_CALC_KIND power_calc_kind1 = magic.EMAGIC_POWER_CALC_KIND;
        if (power_calc_kind1 != EMAGIC_POWER_CALC_KIND.POWER_BY_SATAN_SOUL)
        {
            if (power_calc_kind1 == EMAGIC_POWER_CALC_KIND.POWER_BY_TEAM_CHARA)
            {
                StringConv teamCharaConv = new StringConv();
                teamCharaConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
                teamCharaConv.VALUE = magic.POWER_CALC_VALUE.ToString();
                teamCharaConv.VALUE_F = (magic.HPPER_VALUE_F * 100f).ToString() + "%";
                // The team character's name is colored here, unlike the earlier power-formula
                // lines, which use the plain name.
                if (magic.POWER_TEAM_CHARA != 0)
                    teamCharaConv.CHARA_NAME = "<color #CCEE22>" + this.GetString_N(ESTRINGTABLE.INPUT, magic.POWER_TEAM_CHARA.ToString()) + "</color>";
                if (magic.POWER_BY_TARGET_DEBUFF != EBUFFDEBUFFID.BD_NONE)
                {
                    BuffDebuff buffDebuff2 = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == magic.POWER_BY_TARGET_DEBUFF);
                    teamCharaConv.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffDebuff2.vALUTYPE.ToString());
                }
                stringList.Add(this.StringFormattingConv(teamCharaConv));
            }
        }
        else
        {
            string satanSoulHeader = "<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_IN_SATAN_SOUL.ToString()) + Environment.NewLine;
            StringConv satanSoulConv = new StringConv();
            satanSoulConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EMAGIC_POWER_CALC_KIND_.ToString() + magic.EMAGIC_POWER_CALC_KIND.ToString());
            satanSoulConv.VALUE = magic.POWER_CALC_VALUE.ToString();
            stringList.Add(satanSoulHeader + this.StringFormattingConv(satanSoulConv) + "</color>");
        }
        // The first two IDs add three entries. The color tag opens in the header entry and closes
        // at the end of the buff entry, so the two lines share one colored run once joined.
        switch (magic.ID)
        {
            case EMAGICID.MG_MJ_SEILA:
                StringConv seilaBuffConv = new StringConv();
                seilaBuffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_SELF_BUFF.ToString());
                seilaBuffConv.BUFFDEBUFF_NAME = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_EXATTACK_ELFMAN.ToString());
                StringConv elfmanDescConv = new StringConv();
                elfmanDescConv.format = "^" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_EXATTACK_ELFMAN.ToString()).Replace("[TURN_B]", "") + "^";
                elfmanDescConv.VALUE = "";
                seilaBuffConv.BUFFDEBUFF_NAME += this.StringFormattingConv(elfmanDescConv);
                // TURN_B is 2 plus the buff-turn bonus, so a bonus of 1 shows "3".
                seilaBuffConv.TURN_B = (2 + this.GetAbilityBuffTurn(charaData)).ToString();
                stringList.Add("<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_IN_SATAN_SOUL.ToString()));
                stringList.Add(this.StringFormattingConv(seilaBuffConv) + "</color>");
                stringList.Add("<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RELEASE_SATAN_SOUL.ToString()) + "</color>");
                break;
            case EMAGICID.MG_MJ_AREGRIA:
                StringConv aregriaBuffConv = new StringConv();
                aregriaBuffConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_SELF_BUFF.ToString());
                StringConv atkNameConv = new StringConv();
                atkNameConv.format = this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_ATK.ToString());
                // The attack buff name is rendered with a fixed VALUE of 4 before being placed
                // into the self-buff sentence.
                atkNameConv.VALUE = 4.ToString();
                aregriaBuffConv.BUFFDEBUFF_NAME = this.StringFormattingConv(atkNameConv);
                aregriaBuffConv.TURN_B = (2 + this.GetAbilityBuffTurn(charaData)).ToString();
                stringList.Add("<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_IN_SATAN_SOUL.ToString()));
                stringList.Add(this.StringFormattingConv(aregriaBuffConv) + "</color>");
                stringList.Add("<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RELEASE_SATAN_SOUL.ToString()) + "</color>");
                break;
            case EMAGICID.MG_MJ_KAIHOU:
            case EMAGICID.MG_MJ_SHETRI:
                stringList.Add("<color #CCEE22>" + this.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RELEASE_SATAN_SOUL.ToString()) + "</color>");
                break;
        }
        // Any singular other than NONE gets its own description as the last list entry, after
        // every other block.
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
        // Entries are joined with "\n". count tracks only non-empty entries and is compared
        // against the list's total size. For example, ["A", "B"] gives "A" then "\n" at count 1,
        // then "B" with no separator at count 2, producing "A\nB".
        int count = 0;
        foreach (string line in stringList)
        {
            if (!(line == ""))
            {
                description = description + line;
                ++count;
                if (count != stringList.Count)
                    description += "\n";
            }
        }
        // The MP footer follows a blank line for HEAL and BLOCK magic and for SPCIAL-type magic.
        // Other magic gets a single newline. With skip set there is no footer; if a caster is
        // given for a DEFFENSE magic, the power line is appended after a blank line instead.
        if (!skip)
        {
            switch (magic.MAIN_MAGICKIND)
            {
                case EMAGICKIND.HEAL:
                case EMAGICKIND.BLOCK:
                    description = description + Environment.NewLine + Environment.NewLine + this.MpDiscription(magic);
                    break;
                default:
                    if (magic.TYPE == EMAGICTYPE.SPCIAL)
                        description += Environment.NewLine;
                    description = description + Environment.NewLine + this.MpDiscription(magic);
                    break;
            }
        }
        else if (charaData != null && magic.TYPE == EMAGICTYPE.DEFFENSE)
            description = description + Environment.NewLine + Environment.NewLine + this.PowerDiscription(magic, magicSlotData, charaData);
        // The result is built from scratch on every call. Apart from caching the magic master on
        // the first call, nothing is stored between calls.
        return description;
    }
}
