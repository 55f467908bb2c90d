/*
 * Builds the multi-line, localized description text for an amulet: an optional
 * character-restriction line followed by one or more lines per effect entry. MakeAmuletEffect
 * walks the amulet's effect entries in list order and, for each effect type, looks up a format
 * string, fills placeholders on a StringConv and appends the result of StringFormattingConv.
 * Effects that grant or debuff through an ability also look the ability up in GameManager's
 * ability master and append its buff text. RemoveTextBetween is a standalone string helper that
 * cuts the first marker-delimited span out of a string.
 */
using Common;
using Sirenix.OdinInspector;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using COMDATA;

public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    /// <summary>
    /// Returns all text concatenated, or an empty string when the amulet has no character
    /// restriction and no effect entries. A single StringConv is reused for every entry, so a
    /// placeholder keeps the value an earlier entry gave it unless the current case assigns it
    /// again.
    /// </summary>
    public string MakeAmuletEffect(AMULET.Amulet amulet)
    {
        string returnStr = "";
        StringConv sc = new StringConv();
        //キャラ制限
        if (amulet.eCHARAID != CHAR.ECHARAID.CH_None)
        {
            // The restriction line is written before any effect line, so it always comes first in
            // the output.
            sc.format = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_CHARACTER_ONLY.ToString());
            sc.CHARA_NAME = GetString_N(ESTRINGTABLE.INPUT, amulet.eCHARAID.ToString());
            returnStr += StringFormattingConv(sc);
            returnStr += "\n";
        }

        // Entries are rendered in list order, and each case appends its own trailing line breaks.
        foreach (AMULET.AmuletValue AMULETVALUE in amulet.AMULETVALUES)
        {
            switch (AMULETVALUE.eAMULETYTYPE)
            {
                case AMULET.EAMULETYTYPE.MAGIC_HOLDER:
                    // The format key is the type-list prefix with the enum name appended (prefix +
                    // "MAGIC_HOLDER"), and every case below uses the same pattern.
                    sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_AMULET_TYPEs_.ToString() + AMULETVALUE.eAMULETYTYPE.ToString());
                    // Reset because sc is shared between entries, and the separator test below
                    // treats an empty MAGIC_A as meaning "first name".
                    sc.MAGIC_A = "";
                    foreach (MAGIC.EMAGICID eMAGICID in AMULETVALUE.eX_MAGIC_LIST)
                    {
                        // Puts "/" between names: spells A then B give "A/B", and an empty list
                        // leaves MAGIC_A empty.
                        if (sc.MAGIC_A != "")
                        {
                            sc.MAGIC_A += "/";
                        }
                        // EX cards wrap each name in the EX card format through a separate
                        // StringConv, so the outer sc's format and VALUE are left untouched.
                        if (AMULETVALUE.EXCard)
                        {
                            StringConv sc_;
                            sc_ = new StringConv();
                            sc_.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
                            sc_.VALUE = GetString_N(ESTRINGTABLE.INPUT, eMAGICID.ToString());
                            sc.MAGIC_A += StringFormattingConv(sc_);
                        }
                        else
                        {
                            sc.MAGIC_A += GetString_N(ESTRINGTABLE.INPUT, eMAGICID.ToString());
                        }
                    }
                    returnStr += StringFormattingConv(sc);
                    returnStr += "\n";
                    break;
                case AMULET.EAMULETYTYPE.MAGIC_CHANGE:
                    sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_AMULET_TYPEs_.ToString() + AMULETVALUE.eAMULETYTYPE.ToString());
                    // The original magic goes to MAGIC_A and its replacement to MAGIC_B.
                    sc.MAGIC_A = GetString_N(ESTRINGTABLE.INPUT, AMULETVALUE.MagicChange.BaseMagic.ToString());
                    sc.MAGIC_B = GetString_N(ESTRINGTABLE.INPUT, AMULETVALUE.MagicChange.ChangeMagic.ToString());
                    returnStr += StringFormattingConv(sc);
                    returnStr += "\n";
                    break;
                case AMULET.EAMULETYTYPE.MAGIC_ENHANCE:
                    // Emits one line per enhanced magic, so an empty list adds nothing for this
                    // entry.
                    foreach (AMULET.EX_MAGVALUE eX_MAGVALUE in AMULETVALUE.eX_MAGVALUE)
                    {
                        sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_AMULET_TYPEs_.ToString() + AMULETVALUE.eAMULETYTYPE.ToString());
                        sc.MAGIC_A = GetString_N(ESTRINGTABLE.INPUT, eX_MAGVALUE.eMAGICID.ToString());
                        sc.VALUE = eX_MAGVALUE.Value.ToString();
                        returnStr += StringFormattingConv(sc);
                        returnStr += "\n";
                    }
                    break;
                case AMULET.EAMULETYTYPE.ITEM_ADD:
                    sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_AMULET_TYPEs_.ToString() + AMULETVALUE.eAMULETYTYPE.ToString());
                    // itemDesc holds a single description, and the counter i decides whether a
                    // comma is needed.
                    string itemDesc = "";
                    int i = 0;
                    foreach (ItemData itemId in AMULETVALUE.EITEMIDs)
                    {
                        // Puts a comma before every name except the first: items X then Y add
                        // "X,Y" to ITEM_NAME.
                        if (i != 0)
                        {
                            sc.ITEM_NAME += ",";
                        }
                        sc.ITEM_NAME += SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, itemId.eITEMID.ToString());
                        // Each pass overwrites itemDesc, so after the loop it holds only the last
                        // item's description.
                        itemDesc = MakeItemDesc(itemId.eITEMID);
                        i++;
                    }
                    returnStr += StringFormattingConv(sc);
                    returnStr += "\n";
                    // After the formatted line this appends an extra platform line break, then the
                    // joined item names, then the kept description.
                    returnStr += System.Environment.NewLine + sc.ITEM_NAME + "\n" + itemDesc;
                    break;
                // Both types use the same template and fill only the integer VALUE.
                case AMULET.EAMULETYTYPE.SKILL_COST:
                case AMULET.EAMULETYTYPE.ITEM_ADD_RANDOM:
                    sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_AMULET_TYPEs_.ToString() + AMULETVALUE.eAMULETYTYPE.ToString());
                    sc.VALUE = AMULETVALUE.VALUE.ToString();
                    returnStr += StringFormattingConv(sc);
                    returnStr += "\n";
                    break;
                case AMULET.EAMULETYTYPE.SKILL_ADD:
                    sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_AMULET_TYPEs_.ToString() + AMULETVALUE.eAMULETYTYPE.ToString());
                    MAGIC.EMAGICID eMAGICID_;
                    // A lost amulet tied to a character shows the enhance magic of the granted
                    // ability with "+" instead of the skill's own name. The lookup must find a
                    // matching ability, because its result is dereferenced directly.
                    if (amulet.LOSTFLG && amulet.eCHARAID != CHAR.ECHARAID.CH_None)
                    {
                        eMAGICID_ = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a => a.ID == AMULETVALUE.ADD_SKILL).ENHANCE_MAGICID;
                        sc.SKILL_NAME = GetString_N(ESTRINGTABLE.INPUT, eMAGICID_.ToString()) + "+";
                    }
                    else
                    {
                        sc.SKILL_NAME = GetString_N(ESTRINGTABLE.INPUT, AMULETVALUE.ADD_SKILL.ToString());
                    }
                    returnStr += StringFormattingConv(sc);
                    // The double break separates the skill header from the ability detail block
                    // that follows.
                    returnStr += "\n\n";
                    // The ability record is looked up again here, and the switch below
                    // dereferences it directly, so a matching ID is required.
                    ABILITY.Ability ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a => a.ID == AMULETVALUE.ADD_SKILL);
                    // The enchant and evasion types listed here show their enhance magic in
                    // brackets, a skip notice and that magic's description. Every other type goes
                    // to default.
                    switch (ability.eVALUTYPE)
                    {
                        case ABILITY.EABILITYTYPE.ADD_ENCHANTATTACK_HOLY:
                        case ABILITY.EABILITYTYPE.ADD_ENCHANTATTACK_DEAD:
                        case ABILITY.EABILITYTYPE.ADD_ENCHANTDEFENSE_LIGHT:
                        case ABILITY.EABILITYTYPE.ADD_EVA_LIGHT:
                        case ABILITY.EABILITYTYPE.ADD_ENCHANTDEFENSE_SHADOW:
                        case ABILITY.EABILITYTYPE.ADD_EVA_SHADOW:
                            //スキップ文言表示
                            MAGIC.MagicSlotData magicSlotData = new MAGIC.MagicSlotData();
                            magicSlotData.EMAGICID = ability.ENHANCE_MAGICID;
                            returnStr += "[" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, ability.ENHANCE_MAGICID.ToString()) + "]" + System.Environment.NewLine;
                            returnStr += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SKIP_MAGIC.ToString()) + System.Environment.NewLine + SingletonMonoBehaviour<UtilityManager>.Ins.GetMagicDiscription(ability.ENHANCE_MAGICID, null, false, null, null, true);
                            break;

                        default:
                            // The bracket header uses the enhance magic name with "+" when one is
                            // set, and otherwise the ability's own name.
                            if (ability.ENHANCE_MAGICID != MAGIC.EMAGICID.NONE)
                            {
                                returnStr += "[" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, ability.ENHANCE_MAGICID.ToString()) + "+]" + System.Environment.NewLine;
                            }
                            else
                            {
                                returnStr += "[" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, ability.ID.ToString()) + "]" + System.Environment.NewLine;
                            }
                            // Two amulet IDs are special-cased. One passes true as the third
                            // AbilityBuffText argument; the other skips AbilityBuffText and
                            // formats only the ability-type text with the ability's VALUE.
                            if (amulet.ID == AMULET.EAMULETID.AM_ACHIVE_19)
                            {//特別対応
                                returnStr += AbilityBuffText(ability, null, true);
                            }
                            else if (amulet.ID == AMULET.EAMULETID.AM_LOST_19)
                            {//特別対応
                                StringConv abilitySc = new StringConv();
                                abilitySc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_TYPEs_.ToString() + ability.eVALUTYPE.ToString());
                                abilitySc.VALUE = ability.VALUE.ToString();
                                returnStr += StringFormattingConv(abilitySc);
                            }
                            else
                            {
                                returnStr += AbilityBuffText(ability, null, false);
                            }
                            break;

                    }
                    // Every ability block ends with one more line break before the next entry.
                    returnStr += "\n";
                    break;
                case AMULET.EAMULETYTYPE.EN_DEBUFF:
                    // The header uses only the type template, and the ability text follows after a
                    // blank line, with a fourth argument of false passed to AbilityBuffText.
                    sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_AMULET_TYPEs_.ToString() + AMULETVALUE.eAMULETYTYPE.ToString());
                    returnStr += StringFormattingConv(sc);
                    returnStr += "\n\n";
                    ABILITY.Ability ability_ = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a => a.ID == AMULETVALUE.ADD_SKILL);
                    returnStr += AbilityBuffText(ability_, null, false, false);
                    returnStr += "\n";
                    break;
                case AMULET.EAMULETYTYPE.EN_MONSTERBUFF:
                    sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_AMULET_TYPEs_.ToString() + AMULETVALUE.eAMULETYTYPE.ToString());
                    // sc_2 builds an inner text that becomes sc.VALUE, while sc.TURN_B is set per
                    // amulet ID. IDs not listed leave sc.VALUE and sc.TURN_B as earlier entries
                    // set them.
                    StringConv sc_2 = new StringConv();
                    switch (amulet.ID)
                    {
                        case AMULET.EAMULETID.AM_DEN_11:
                            // The inner format is the buff name in an orange color tag, followed
                            // by a "^"-delimited "name : description" segment. The regex strips
                            // \r\n, \r and \n so the description stays on one line inside that
                            // segment.
                            sc_2.format = sc_2.format + "<color #EEAA00>" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.FLAME_SHIELD.ToString()) + "</color>";
                            sc_2.format = sc_2.format + "^" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.FLAME_SHIELD.ToString()) + " : " + Regex.Replace(GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_DAMAGE_OVER_TIME_ELEMENT.ToString() + "_ENEMY"), @"\r\n|\r|\n", "") + "^";
                            // The inner template gets a fixed "10%" and 2 turns, and the outer
                            // template also gets 2 turns.
                            sc_2.VALUE_F = (10).ToString() + "%";
                            sc_2.TURN_B = (2).ToString();
                            sc.VALUE = StringFormattingConv(sc_2);
                            sc.TURN_B = (2).ToString();
                            break;
                        case AMULET.EAMULETID.AM_DEN_12:
                            sc_2.format = sc_2.format + "<color #EEAA00>" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.THUNDER_SHIELD.ToString()) + "</color>";
                            sc_2.format = sc_2.format + "^" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.THUNDER_SHIELD.ToString()) + " : " + Regex.Replace(GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.THUNDER_SHIELD.ToString()), @"\r\n|\r|\n", "") + "^";
                            // Thunder and wind shields fill no inner value, only the outer turn
                            // count: 2 for thunder and 3 for wind.
                            sc.VALUE = StringFormattingConv(sc_2);
                            sc.TURN_B = (2).ToString();
                            break;
                        case AMULET.EAMULETID.AM_DEN_13:
                            sc_2.format = sc_2.format + "<color #EEAA00>" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.WIND_SHIELD.ToString()) + "</color>";
                            sc_2.format = sc_2.format + "^" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.WIND_SHIELD.ToString()) + " : " + Regex.Replace(GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.WIND_SHIELD.ToString()), @"\r\n|\r|\n", "") + "^";
                            sc.VALUE = StringFormattingConv(sc_2);
                            sc.TURN_B = (3).ToString();
                            break;
                        case AMULET.EAMULETID.AM_DEN_14:
                            sc_2.format = sc_2.format + "<color #EEAA00>" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.ICE_SHIELD.ToString()) + "</color>";
                            sc_2.format = sc_2.format + "^" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.ICE_SHIELD.ToString()) + " : " + Regex.Replace(GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.ICE_SHIELD.ToString()), @"\r\n|\r|\n", "") + "^";
                            // The ice shield's inner text also gets a turn count of 2, and its
                            // VALUE is the localized frostbite name.
                            sc_2.TURN = (2).ToString();
                            sc_2.VALUE = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.FROSTBITE.ToString());
                            sc.VALUE = StringFormattingConv(sc_2);
                            sc.TURN_B = (3).ToString();
                            break;
                    }
                    // Unlike the other cases, no line break is appended here.
                    returnStr += StringFormattingConv(sc);
                    break;
                case AMULET.EAMULETYTYPE.MAGIC_ENHANCE_ELEMENT:
                    // Emits one line per element entry, with MAGIC_A set to the localized element
                    // name, not a magic name.
                    foreach (AMULET.EX_MAG_ELEMENT_VALUE eX_MAGVALUE in AMULETVALUE.eX_MAG_ELEMENT_VALUEs)
                    {
                        sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_AMULET_TYPEs_.ToString() + AMULETVALUE.eAMULETYTYPE.ToString());
                        sc.MAGIC_A = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + eX_MAGVALUE.eELEMENT.ToString());
                        sc.VALUE = eX_MAGVALUE.Value.ToString();
                        returnStr += StringFormattingConv(sc);
                        returnStr += "\n";
                    }
                    break;
                default:
                    sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_AMULET_TYPEs_.ToString() + AMULETVALUE.eAMULETYTYPE.ToString());
                    // F_VALUE is scaled to a percentage: 0.25 gives "25%". Both VALUE_F and VALUE
                    // are filled for every type that falls through to here.
                    sc.VALUE_F = (AMULETVALUE.F_VALUE * 100).ToString() + "%";
                    // HPMAX gets an explicit plus sign for positive values: 20 gives "+20", -5
                    // gives "-5" and 0 gives "0".
                    if ((AMULETVALUE.eAMULETYTYPE == AMULET.EAMULETYTYPE.HPMAX))
                    {
                        sc.VALUE = "";
                        if (AMULETVALUE.VALUE > 0)
                        {
                            sc.VALUE = "+";
                        }
                        sc.VALUE += AMULETVALUE.VALUE.ToString();
                    }
                    else
                    {
                        sc.VALUE = AMULETVALUE.VALUE.ToString();
                    }
                    returnStr += StringFormattingConv(sc);
                    returnStr += "\n";
                    break;
            }
        }
        return returnStr;
    }
    /// <summary>
    /// Removes the first start marker, the first end marker after it, and everything between them:
    /// "a[x]b" with "[" and "]" gives "ab". If either marker is missing, the input is returned
    /// unchanged.
    /// </summary>
    private static string RemoveTextBetween(string input, string startMarker, string endMarker)
    {
        int startIndex = input.IndexOf(startMarker);
        if (startIndex == -1)
        {
            return input;
        }

        // The search begins after the start marker, so identical markers pair up correctly:
        // "a**x**b" with "**" for both gives "ab".
        int endIndex = input.IndexOf(endMarker, startIndex + startMarker.Length);
        if (endIndex == -1)
        {
            return input;
        }

        return input.Substring(0, startIndex) + input.Substring(endIndex + endMarker.Length);
    }
}
