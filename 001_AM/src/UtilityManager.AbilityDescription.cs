/*
 * Turns ability data into localized display text. MakeAbilityEffect switches on the ability's
 * value type and builds a lookup key by appending enum names to a shared key prefix. It loads that
 * template into a StringConv, fills the bracketed placeholders (magic names, values, MP costs) and
 * renders the result with StringFormattingConv. Buff-style abilities go to AbilityBuffText, which
 * starts with the activation-condition line from AbilityConditionText and then adds one rendered
 * line per buff or debuff entry. Magic and buff definitions are looked up by ID in GameManager's
 * master data. MakeAbilityDescription joins a character name with an ability-category label.
 */
using ABILITY;
using BU;
using CHAR;
using MAGIC;
using System;
using System.Linq;
using System.Text;
using UniRx;
using UnityEngine;

public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{


    /// <summary>
    /// アビリティの効果をStingに変換する関数
    /// </summary>
    /// <param name="ability">変換したいアビリティ</param>
    public string MakeAbilityEffect(Ability ability,
                                    CharaData charaData = null,
                                    bool mpcheckflg = false,
                                    bool flex = false)
    {

        // Some cases break before anything is rendered (fewer than two combo entries, or an M000
        // enhance target). The method then returns this empty string, even though a template may
        // already have been set.
        string effect = "";
        // One StringConv is shared by every case: format holds the template, and the other fields
        // hold the values StringFormattingConv puts into it.
        StringConv format = new StringConv();

        switch (ability.eVALUTYPE)
        {
            // All six skip types produce the same shape: the localized skip heading, a blank line,
            // then the full description of the ability's ENHANCE_MAGICID magic.
            case EABILITYTYPE.SKIP_GUARD:
            case EABILITYTYPE.SKIP_DODGE:
            case EABILITYTYPE.SKIP_DEBUFFCLEAR:
            case EABILITYTYPE.SKIP_CRITFX:
            case EABILITYTYPE.SKIP_MP:
            case EABILITYTYPE.SKIP_CHAINFX:
                effect = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SKIP_MAGIC.ToString());
                // GetMagicDiscription takes a slot object, so a new MagicSlotData is built with
                // only its magic ID set from the ability.
                MagicSlotData msd = new MagicSlotData();
                msd.EMAGICID = ability.ENHANCE_MAGICID;
                effect += System.Environment.NewLine + System.Environment.NewLine + SingletonMonoBehaviour<UtilityManager>.Ins.GetMagicDiscription(ability.ENHANCE_MAGICID, msd, false, charaData, null, true);
                break;
            // With flex true, the two magics come from the character's current lacryma. Its
            // flexChains entry whose eABILITID matches this ability is used, so charaData must be
            // non-null here. With flex false, the ability renders like the default case.
            case EABILITYTYPE.FLEX_COMBO_PLUS:

                if (flex)
                {
                    // Both lines run the same flexChains search. The matching entry supplies
                    // magicId_A for the first magic and magicId_B for the second, which are then
                    // resolved against the magic master.
                    Magic flex_magic_A = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == charaData.PlayerData.currentLacryma.flexChains.Find(fl => fl.eABILITID == ability.ID).magicId_A);
                    Magic flex_magic_B = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == charaData.PlayerData.currentLacryma.flexChains.Find(fl => fl.eABILITID == ability.ID).magicId_B);

                    // The template depends on the second magic. A BLOCK-kind magic selects the
                    // COMBO_PLUS_BLOCK text, and anything else selects plain COMBO_PLUS. Both get
                    // two newlines appended before rendering.
                    if (flex_magic_B.MAIN_MAGICKIND == EMAGICKIND.BLOCK)
                    {
                        format.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_ + "COMBO_PLUS_BLOCK") + System.Environment.NewLine + System.Environment.NewLine;

                    }
                    else
                    {
                        format.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_ + "COMBO_PLUS") + System.Environment.NewLine + System.Environment.NewLine;

                    }
                    // mpsum only grows when mpcheckflg is set. It decides below whether a
                    // bracketed total is added.
                    int mpsum = 0;

                    Magic combo_magic_A = flex_magic_A;
                    format.MAGIC_A = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, combo_magic_A.ID.ToString());
                    // The MP cost is appended straight after the localized name with no separator.
                    // A name "X" with cost 2 becomes "X2" in MAGIC_A.
                    if (mpcheckflg)
                    {
                        mpsum += combo_magic_A.MPCOST;
                        format.MAGIC_A += (combo_magic_A.MPCOST).ToString();

                    }
                    Magic combo_magic_B = flex_magic_B;
                    format.MAGIC_B = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, combo_magic_B.ID.ToString());

                    if (mpcheckflg)
                    {
                        mpsum += combo_magic_B.MPCOST;
                        format.MAGIC_B += (combo_magic_B.MPCOST).ToString();
                    }
                    // VALUE here is the chain value GetChainValue computes for this A/B pair and
                    // character, not ability.VALUE.
                    format.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetChainValue(combo_magic_A.ID, combo_magic_B.ID, charaData).ToString();

                    effect = StringFormattingConv(format, false);
                    // The total is shown only when it exceeds 3. Costs 2 and 2 give 4 and append
                    // "[4]"; costs 1 and 2 give 3 and append nothing.
                    if (mpcheckflg && (3 < mpsum))
                    {
                        effect += "[" + mpsum.ToString() + "]";
                    }
                    break;

                }
                else
                {
                    // Without flex, the template is keyed by the type name with no trailing blank
                    // lines, and VALUE comes straight from the ability.
                    format.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_ + ability.eVALUTYPE.ToString());
                    format.VALUE = ability.VALUE.ToString();
                    effect = StringFormattingConv(format, false);
                    break;
                }
            // COMBO_PLUS reads its two magics from the first two CONBOs entries. The ability
            // AB_L_CHAIN_02 always uses the block template, whatever kind its magics are.
            case EABILITYTYPE.COMBO_PLUS:
                {
                    if (ability.ID == ABILITY.EABILITID.AB_L_CHAIN_02)
                    {
                        format.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_ + "COMBO_PLUS_BLOCK") + System.Environment.NewLine + System.Environment.NewLine;
                    }
                    else
                    {
                        format.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_ + ability.eVALUTYPE.ToString()) + System.Environment.NewLine + System.Environment.NewLine;
                    }
                    // With fewer than two combo entries, the switch exits before rendering, so the
                    // method returns an empty string.
                    if ((ability.CONBOs.Count()) < 2)
                    {
                        break;
                    }

                    int mpsum = 0;

                    Magic combo_magic_A = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == ability.CONBOs[0]);
                    format.MAGIC_A = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, combo_magic_A.ID.ToString());
                    if (mpcheckflg)
                    {
                        // The cost is read again from the magic master by the same ID as
                        // combo_magic_A, so it matches combo_magic_A.MPCOST.
                        mpsum += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == combo_magic_A.ID).MPCOST;
                        format.MAGIC_A += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == combo_magic_A.ID).MPCOST.ToString();

                    }
                    Magic combo_magic_B = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == ability.CONBOs[1]);
                    format.MAGIC_B = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, combo_magic_B.ID.ToString());

                    if (mpcheckflg)
                    {
                        mpsum += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == combo_magic_B.ID).MPCOST;
                        format.MAGIC_B += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == combo_magic_B.ID).MPCOST.ToString();
                    }
                    // As in the flex path, VALUE is the computed chain value for the pair rather
                    // than the ability's own VALUE.
                    format.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetChainValue(combo_magic_A.ID, combo_magic_B.ID, charaData).ToString();

                    effect = StringFormattingConv(format, false);
                    if (mpcheckflg && (3 < mpsum))
                    {
                        effect += "[" + mpsum.ToString() + "]";
                    }
                }
                break;
            // COMBO_MULTI names both combo magics but shows ability.VALUE directly. It adds no MP
            // costs and no chain value.
            case EABILITYTYPE.COMBO_MULTI:
                format.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_ + ability.eVALUTYPE.ToString()) + System.Environment.NewLine + System.Environment.NewLine;
                // Here too, fewer than two entries returns an empty result.
                if ((ability.CONBOs.Count()) < 2)
                {
                    break;
                }
                Magic combo_magic_A_m = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == ability.CONBOs[0]);
                format.MAGIC_A = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, combo_magic_A_m.ID.ToString());

                Magic combo_magic_B_m = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == ability.CONBOs[1]);
                format.MAGIC_B = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, combo_magic_B_m.ID.ToString());

                format.VALUE = ability.VALUE.ToString();

                effect = StringFormattingConv(format, false);

                break;
            // M000 as the enhance target yields an empty description. Otherwise the key adds "_"
            // and the target's main kind, so a BLOCK-kind target reads the MAGIC_ENHANCE_BLOCK
            // entry under the prefix.
            case EABILITYTYPE.MAGIC_ENHANCE:
                if (ability.ENHANCE_MAGICID == EMAGICID.M000)
                {
                    break;
                }
                Magic enhance_magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == ability.ENHANCE_MAGICID);
                format.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_ + ability.eVALUTYPE.ToString() + "_" + enhance_magic.MAIN_MAGICKIND.ToString()) + System.Environment.NewLine + System.Environment.NewLine;
                format.MAGIC_A = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, enhance_magic.ID.ToString());
                format.VALUE = ability.VALUE.ToString();

                effect = StringFormattingConv(format, false);
                break;
            // Same as the default case except that the template gets two trailing newlines.
            case EABILITYTYPE.ATTACK_NO_ELEMENT:
                format.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_ + ability.eVALUTYPE.ToString()) + System.Environment.NewLine + System.Environment.NewLine;
                format.VALUE = ability.VALUE.ToString();
                effect = StringFormattingConv(format, false);
                break;
            // All three buff-style types use AbilityBuffText. Only ENEMY_DEBUFF_ALL passes
            // debuffall as true, which switches the per-entry template and can add an overwrite
            // notice.
            case EABILITYTYPE.BUFF_GAIN:

                effect = AbilityBuffText(ability, charaData);

                break;
            case EABILITYTYPE.ENEMY_DEBUFF_ALL:
                effect = AbilityBuffText(ability, charaData, true);
                break;
            case EABILITYTYPE.STATUS_BUFF_ALL:
                effect = AbilityBuffText(ability, charaData);
                break;
            // Any other type uses the template keyed by its type name, with VALUE set to
            // ability.VALUE.
            default:
                format.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_ + ability.eVALUTYPE.ToString());
                format.VALUE = ability.VALUE.ToString();
                effect = StringFormattingConv(format, false);
                break;
        }
        return effect;



    }

    /// <summary>
    /// Output order is: condition text, an optional newline (left out when amuletdesc is true), the
    /// type heading, an optional poison-invalid line, then one line per buff entry.
    /// </summary>
    string AbilityBuffText(Ability ability, CharaData charaData = null, bool debuffall = false, bool amuletdesc = false)
    {

        string effect = "";
        effect += AbilityConditionText(ability);
        if (!amuletdesc)
        {
            effect += System.Environment.NewLine;
        }
        effect += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_ + ability.eVALUTYPE.ToString());

        // When LOST_FLG is set and a magic is named, the whole text so far (condition plus
        // heading) becomes a template. It is filled with that magic's name and ability.VALUE.
        if (ability.LOST_FLG && ability.ENHANCE_MAGICID != EMAGICID.M000)
        {
            StringConv format = new StringConv();

            format.format = effect;
            format.MAGIC_A = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, ability.ENHANCE_MAGICID.ToString());
            format.VALUE = ability.VALUE.ToString();

            effect = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(format, false);
        }


        // AB_MAGE_Cobra gets an extra localized line, SYSTEM_POISON_INVALID, after the heading and
        // before the buff entries.
        if (ability.ID == ABILITY.EABILITID.AB_MAGE_Cobra)
        {
            effect += GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_POISON_INVALID);
            effect += Environment.NewLine;

        }



        // Each entry is matched to its master BuffDebuff by ID; that master record provides
        // defaults and the names.
        foreach (BuffDebuffIndividualData buff in ability.ABILITY_BUFF_DATAS.eBUFFDEBUFFIDs)
            {
                BuffDebuff BuffDebuff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == buff.EBUFFDEBUFFID);
                float value = 0;
                int turn = 0;

                // -1 in TURN or VALUE means use the master's default. Any other number, including
                // 0, overrides it.
                if(buff.TURN == -1)
                {
                    turn = BuffDebuff.TURN;
                }
                else
                {
                    turn = buff.TURN;
                }

                if (buff.VALUE == -1)
                {
                    value = BuffDebuff.VALUE;
                }
                else
                {
                    value = buff.VALUE;
                }


                StringConv format = new StringConv();
                // debuffall selects the debuff-all sentence template; otherwise the BUFF sub-kind
                // template is used.
                if (debuffall)
                {
                    format.format = GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_DEBUFF_ALL.ToString());
                }
                else
                {
                    format.format = GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ + EMAGIC_SUB_KIND.BUFF.ToString());
                }
                // update becomes "D" only for ATK or DEF debuffs. The default name lookup then
                // uses a key ending in ATKD or DEFD instead of ATK or DEF.
                string update = "";
                switch (BuffDebuff.vALUTYPE)
                {
                    case EVALUTYPE_BUFFDEBUFF.ATK:
                    case EVALUTYPE_BUFFDEBUFF.DEF:
                        if (BuffDebuff.CATEGORY == EBUFFCATEGORY.DEBUFF)
                        {
                            update = "D";
                        }
                        break;

                    default:
                        break;
                }
                // Listed IDs get a colored name followed by a ^-wrapped description with the
                // [TURN_B] placeholder stripped. Any other ID gets a plain name keyed by value
                // type plus the update suffix.
                switch (BuffDebuff.ID)
                {
                    case EBUFFDEBUFFID.BD_ATK_GAIN:
                    case EBUFFDEBUFFID.BD_DEF_GAIN:

                        format.BUFFDEBUFF_NAME = "<color #EEAA00>" + GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BuffDebuff.ID.ToString()) + "</color>";

                        StringConv update_format = new StringConv();
                        update_format.format = "^" + GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BuffDebuff.ID.ToString()).Replace("[TURN_B]", "") + "^";
                        // The inline description uses the master VALUE, not the entry's override.
                        update_format.VALUE = BuffDebuff.VALUE.ToString();
                        format.BUFFDEBUFF_NAME += StringFormattingConv(update_format, false);


                        break;
                    case EBUFFDEBUFFID.BD_CRT_GAIN:
                    case EBUFFDEBUFFID.BD_CRTFX_GAIN:
                    case EBUFFDEBUFFID.BD_CHAINFX_GAIN:
                    case EBUFFDEBUFFID.BD_DODGE_STAY:
                        format.BUFFDEBUFF_NAME = "<color #EEAA00>" + GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString()+BuffDebuff.ID.ToString()) + "</color>";

                        StringConv update_format2 = new StringConv();
                        update_format2.format = "^" + GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BuffDebuff.ID.ToString()).Replace("[TURN_B]", "") + "^";
                        // The master value is scaled to a percent string: 0.25 becomes "25%".
                        update_format2.VALUE_F = (BuffDebuff.VALUE * 100).ToString() + "%";
                        format.BUFFDEBUFF_NAME += StringFormattingConv(update_format2, false);


                        break;
                    default:
                        format.BUFFDEBUFF_NAME = GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_ + BuffDebuff.vALUTYPE.ToString() + update);

                        break;
                }
                // This runs after the ID switch and works on whatever name it produced. These
                // value types color that name and append their own ^-wrapped description keyed by
                // value type.
                switch (BuffDebuff.vALUTYPE)
                {
                    case EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE:
                    case EVALUTYPE_BUFFDEBUFF.MBP:
                        format.BUFFDEBUFF_NAME = "<color #EEAA00>" + format.BUFFDEBUFF_NAME + "</color>";

                        StringConv update_format1 = new StringConv();
                        update_format1.format = "^" + GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BuffDebuff.vALUTYPE.ToString()).Replace("[TURN_B]", "") + "^";
                        // Again scaled from the master value, so 0.5 shows as "50%".
                        update_format1.VALUE_F = (BuffDebuff.VALUE * 100).ToString() + "%";
                        format.BUFFDEBUFF_NAME += StringFormattingConv(update_format1, false);
                        break;
                    case EVALUTYPE_BUFFDEBUFF.COMMAND_DISABLED:
                    case EVALUTYPE_BUFFDEBUFF.FROSTBITE:
                    case EVALUTYPE_BUFFDEBUFF.ITEM_LOCK:
                    case EVALUTYPE_BUFFDEBUFF.PARALYZE:

                        format.BUFFDEBUFF_NAME = "<color #EEAA00>" + format.BUFFDEBUFF_NAME + "</color>";
                        format.BUFFDEBUFF_NAME += "^" + GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BuffDebuff.vALUTYPE.ToString()).Replace("[TURN_B]", "") + "^";
                        break;
                    default:
                        break;
                }

                // Turns are filled only now, after the name text has been built with its own
                // [TURN_B] markers removed.
                format.TURN_B = turn.ToString();

                // Rendering happens in two passes. The first fills name and turns; its output
                // becomes the template for the second, which fills the value placeholders.
                StringConv value_format = new StringConv();
                value_format.format = StringFormattingConv(format, false);

                value_format.VALUE = value.ToString();
                // VALUE_F is filled only if the text asks for it, scaled by 100: a value of 0.15
                // becomes "15%".
                if (value_format.format.Contains("[VALUE_F]"))
                {
                    float value_percent = value * 100;
                    value_format.VALUE_F = value_percent.ToString() + "%";
                }

                if (value_format.format.Contains("[VALUE_F_G]"))
                {
                    // VALUE_F_G keeps the magnitude without scaling: a value of -10 becomes "10%".
                    value_format.VALUE_F_G = Math.Abs(value).ToString() + "%";
                }

                effect += StringFormattingConv(value_format, false);
                if (debuffall)
                {
                    // The overwrite notice is added only in debuff-all mode, and only when the
                    // master marks the buff as non-duplicating by either flag.
                    if (BuffDebuff.NO_DUPLICATION_TURNUPDATE || BuffDebuff.NODUPLICATIONFLG)
                    {
                        effect += System.Environment.NewLine + GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OVERRITE_SKILL.ToString());
                    }
                }

                // Each entry ends with "\n", whereas the heading above uses Environment.NewLine.
                effect += "\n";
                
            }

        return effect;

    }
    /// <summary>
    /// NONE gives an empty string. CRISIS uses a template whose VALUE is CONDITION_VALLUE. Any
    /// other condition is a fixed localized string. Each non-empty result ends with "\n".
    /// </summary>
    string AbilityConditionText(Ability ability)
    {

        string effect = "";
        StringConv format = new StringConv();
        string description = "";
        switch (ability.ABILITY_BUFF_DATAS.eABILITY_ACTIVATION_CONDITION)
        {
            case EABILITY_ACTIVATION_CONDITION.NONE:
                break;
            case EABILITY_ACTIVATION_CONDITION.CRISIS:
                description = COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_CONDITION_.ToString() + ability.ABILITY_BUFF_DATAS.eABILITY_ACTIVATION_CONDITION.ToString();


                format.format = GetString(COMDATA.ESTRINGTABLE.INPUT, description);
                format.VALUE = ability.ABILITY_BUFF_DATAS.CONDITION_VALLUE.ToString();

                effect += StringFormattingConv(format, false);
                effect += "\n";


                break;
            default:
                description = COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_CONDITION_.ToString() + ability.ABILITY_BUFF_DATAS.eABILITY_ACTIVATION_CONDITION.ToString();
                effect = GetString(COMDATA.ESTRINGTABLE.INPUT, description);
                effect += "\n";
                break;
        }
        return effect;


    }
    /// <summary>
    /// アビリティの内容をStingに変換する
    /// </summary>
    /// <param name="ability">変換したいアビリティ</param>
    public string MakeAbilityDescription(ECHARAID eCHARAID, Ability ability)
    {
        // The character name (read with GetString_N) is joined directly to the category label with
        // no separator between them.
        return SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, eCHARAID.ToString()) + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_CATEGORYs_ + ability.eABILITYCATEGORY.ToString());
    }

}
