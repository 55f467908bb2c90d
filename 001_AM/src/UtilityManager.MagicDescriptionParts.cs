/*
 * Builds the localized text pieces that make up a magic or skill description: element label,
 * power, heal, side effects, target scope, guard data and buff/debuff wording. Every label comes
 * from the INPUT string table through GetString. Nearly all pieces are looked up again on each
 * call, and no instance field is written. PowerDiscription and HealPowerDiscription share one
 * flow: pick a format text, compute a power number, split off any bonus as a "(+n)" tag, color the
 * number, then render it through StringConv and StringFormattingConv. The remaining helpers are
 * independent and can be called in any order.
 */
using System;
using System.Linq;
using COMDATA;
using MAGIC;
using UnityEngine;
using UnityEngine.UI;
using BU;
using UnityEngine.Events;
using UniRx;
using Cysharp.Threading.Tasks;

/// <summary>
/// ユーティリティ管理クラス
/// </summary>
public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    /// <summary>
    /// 魔術・スキルの説明文を生成
    /// </summary>
    public string ElementDiscription(Magic magic){
        // msg starts empty. The first switch always appends exactly one element-style label, and
        // the second switch may add a summon label after it, so the result is element text
        // optionally followed by summon text.
        string msg = "";

        switch (magic.ID)
        {
            // These two IDs show the normal-name label instead of any element label.
            case EMAGICID.MG_FEINT:
            case EMAGICID.MG_OFFENSIVE:
                msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NORMAL_NAME.ToString());
                break;
            case EMAGICID.MG_Whitemoon:
                msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_CARLA.ToString());
                break;

            // These summon IDs get one fixed label whatever their ELEMENT is. They are not in the
            // second switch's list, so they get no summon suffix.
            case EMAGICID.MG_SUMMON_TENCOMMANDMENTS:
            case EMAGICID.MG_SUMMON_EXPLOSION:
            case EMAGICID.MG_SUMMON_SILFARION:
            case EMAGICID.MG_SUMMON_BLUECRIMSON:
                msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_MAGE_RAVE.ToString());
                break;
            default:
                // The key is built by joining the prefix key's enum name with the ELEMENT enum
                // name. A new element value therefore needs a string-table key of exactly that
                // joined form.
                msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + magic.ELEMENT.ToString());
                break;
        }

        // 召喚の表示
        switch(magic.ID){
            // Only these IDs get the summon label appended; any other ID adds nothing here.
            case EMAGICID.MG_SummonAries_1:
            case EMAGICID.MG_SummonTaurus_1:
            case EMAGICID.MG_SummonCancer_1:
            case EMAGICID.MG_SummonLeo_1:
            case EMAGICID.MG_SummonBargo_1:
            case EMAGICID.MG_SummonScorpion_1:
            case EMAGICID.MG_SummonSajitarius_1:
            case EMAGICID.MG_SummonCapricorn_1:
            case EMAGICID.MG_SummonAquarius_1:
            case EMAGICID.MG_ThekeytotheSoufinomiya:
            case EMAGICID.MG_L_EX_03:
            case EMAGICID.MG_SUMMON_LIBRA:
            case EMAGICID.MG_SUMMON_KING:
                msg += GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SUMMON.ToString());
                break;

        }
        
        return msg;
    }

    /// <summary>
    /// 魔術・スキルのの威力文を生成
    /// </summary>
    private string PowerDiscription(Magic magic, MAGIC.MagicSlotData magicSlotData, CHAR.CharaData charaData, CHAR.CharaData targetcharaData = null)
    {
        // sc carries the format text and the value text, and both are rendered together by
        // StringFormattingConv at the end of the method.
        StringConv sc = new StringConv();
        // 威力・回復値
        int calcPow = 0;
        // Only DMG and BLOCK set a format here; any other main kind leaves format as StringConv's
        // default.
        switch (magic.MAIN_MAGICKIND)
        {
            case EMAGICKIND.DMG:
                sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DAMAGE);
                break;
            case EMAGICKIND.BLOCK:
                sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BLOCK);
                break;
        }

        string dd = "";


        // With a character, power comes from CalcPower, fed with the slot's Value and ExMagic and
        // the character's Mp. Without one, CalcBasePower uses only the magic data.
        if (charaData != null)
        {
            CalcDamageData calcdata = new CalcDamageData();
            calcdata.charaData = charaData;
            calcdata.magicdata = magic;
            calcdata.exvalue = magicSlotData.Value;
            calcdata.MpCost = charaData.Mp;
            calcdata.exMagic = magicSlotData.ExMagic;

            calcPow = CalcPower(calcdata);
        }
        else
        {
            calcPow = CalcBasePower(magic);
        }

        // With no character there is no bonus breakdown, and the raw number is shown as is.
        if (charaData == null)
        {
            sc.VALUE += calcPow.ToString();
        }
        else
        {
            // A fresh CalcDamageData that only the first two case groups fill. TargetCharaData may
            // be null when the caller omits the target.
            CalcDamageData calcdata = new CalcDamageData();
            switch (magic.EMAGIC_POWER_CALC_KIND)
            {
                // For these target-based kinds the full calcPow is shown, and the
                // CalcMagicKindEffect bonus is shown beside it. Example: calcPow 30 and bonus 8
                // give "30" then "(+8)".
                case MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_BLOCK_VALUE:
                case MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_BLOCK_VALUE_HARF:
                case MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_ATK:
                case MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_DEF:
                case MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_TARGET_SUP:
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_TARGET_ELEC:
                    calcdata.charaData      = charaData;
                    calcdata.TargetCharaData= targetcharaData;
                    calcdata.magicdata      = magic;
                    calcdata.exvalue        = magicSlotData.Value;
                    calcdata.MpCost         = charaData.Mp;
                    calcdata.exMagic        = magicSlotData.ExMagic;

                    // Only this case group tells CalcMagicKindEffect whether a battle screen
                    // currently exists.
                    if(SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle() != null)
                    {
                        calcdata.BattleDamageFlg = true;
                    }

                    int MagicPower   = 0;
                    // MagicPower starts at 0, so after this line it simply equals
                    // CalcMagicKindEffect's return value.
                    MagicPower      += CalcMagicKindEffect(calcdata, MagicPower);
                    

                    sc.VALUE += calcPow.ToString();

                    if (MagicPower > 0)
                    {
                        dd = "<color #CCEE22>(+" + MagicPower.ToString() + ")</color>";
                    }

                    break;
                // Here the bonus is subtracted before display, so the number and the tag add up to
                // calcPow. Example: calcPow 30 and bonus 8 give "22" then "(+8)". BattleDamageFlg
                // is not set for this group.
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT:
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_BLOCKING_DAMAGE_HALF:
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_BLOCKING_DAMAGE:
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_SELFHP_PER:
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_DEBUFF:
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_REDRAW_COUNT:
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_PILE:
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_TEAM_CHARA:
                    calcdata.charaData      = charaData;
                    calcdata.TargetCharaData= targetcharaData;
                    calcdata.magicdata      = magic;
                    calcdata.exvalue        = magicSlotData.Value;
                    calcdata.MpCost         = charaData.Mp;
                    calcdata.exMagic        = magicSlotData.ExMagic;

                    int magicPower = 0;
                    magicPower += CalcMagicKindEffect(calcdata, magicPower);
                    sc.VALUE += (calcPow-magicPower).ToString();

                    if (magicPower > 0)
                    {
                        dd = "<color #CCEE22>(+" + magicPower.ToString() + ")</color>";
                    }

                    break;
                // If the character holds at least one BD_SATANSOUL buff, half the power is shown
                // with an "(x2)" tag. Integer division truncates, so 41 shows "20". The inner
                // break leaves the switch, which skips the full-value line.
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_SATAN_SOUL:
                    if(charaData.BuffDEBuffs != null)
                    {
                        if(charaData.BuffDEBuffs.Count(b => b.ID == BU.EBUFFDEBUFFID.BD_SATANSOUL) > 0)
                        {
                            sc.VALUE += (calcPow/2).ToString();
                            dd = "<color #CCEE22>(x2)</color>";
                            break;
                        }
                    }
                    sc.VALUE += calcPow.ToString();
                    break;
                // The deck-based kinds take their bonus straight from the character and magic,
                // without a CalcDamageData. They use the same subtract-and-tag display: calcPow 50
                // and deck bonus 20 give "30" then "(+20)".
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT_DECK:

                    int magicPower_deck = 0;
                    magicPower_deck += CalcElementDeckPower(charaData, magic);
                    sc.VALUE += (calcPow-magicPower_deck).ToString();

                    if (magicPower_deck > 0)
                    {
                        dd = "<color #CCEE22>(+" + magicPower_deck.ToString() + ")</color>";
                    }

                    break;
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_CARD_COUNT_DECK:

                    int magicPower_deckCard = 0;
                    magicPower_deckCard += CalcDeckBonusPower(charaData, magic);
                    sc.VALUE += (calcPow-magicPower_deckCard).ToString();

                    if (magicPower_deckCard > 0)
                    {
                        dd = "<color #CCEE22>(+" + magicPower_deckCard.ToString() + ")</color>";
                    }
                    break;
                // Any other calc kind shows the full calcPow with no bonus tag.
                default:
                    
                    sc.VALUE += calcPow.ToString();
                    break;
            }
        }

        // 特殊条件
        if( magic.MAGICKINDs.FindIndex( m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIAIR ) != -1 )
        {
            // The sub-kind checks run after the switch and append to dd. The output order is
            // therefore the bonus tag first, then AIR, FROSTBITE, UNDEAD and METAL in that fixed
            // order. Each adds a colored label followed by a StringConv-formatted text whose
            // format is wrapped in ^ marks.
            dd += "(<color #EEAA00>" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ANTIAIR.ToString()) + "</color>)";

            StringConv scM = new StringConv();
            scM.format = "^" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_MAGIC_SUB_KIND_ANTIAIR.ToString()) + "^";
            // This value is the ceiling of 10% of the base power and ignores the character.
            // Example: base 25 gives 2.5, rounded up to 3.
            scM.VALUE = Mathf.CeilToInt(CalcBasePower(magic) * 0.1f).ToString();

            dd += StringFormattingConv(scM, false);
        }

        if( magic.MAGICKINDs.FindIndex( m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIFROSTBITE ) != -1 )
        {
            dd += "(<color #EEAA00>" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ANTIFROSTBITE.ToString()) + "</color>)";

            StringConv scM = new StringConv();
            scM.format = "^" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_MAGIC_SUB_KIND_ANTIFROSTBITE.ToString()) + "^";
            // EX_VALUE_F is read as a fraction, goes into VALUE_F and is shown as a percent.
            // Example: 0.5 becomes "50%".
            scM.VALUE_F = (magic.MAGICKINDs.Find(m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIFROSTBITE).EX_VALUE_F * 100).ToString() + "%";

            dd += StringFormattingConv(scM, false);
        }

        if( magic.MAGICKINDs.FindIndex( m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIUNDEAD ) != -1 )
        {
            dd += "(<color #EEAA00>" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ANTIUNDEAD.ToString()) + "</color>)";

            StringConv scM = new StringConv();
            scM.format = "^" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_MAGIC_SUB_KIND_ANTIUNDEAD.ToString()) + "^";
            // The integer EX_VALUE of the first ANTIUNDEAD entry is shown unchanged, and the
            // ANTIMETAL block below does the same with its own entry.
            scM.VALUE = magic.MAGICKINDs.Find(m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIUNDEAD).EX_VALUE.ToString();

            dd += StringFormattingConv(scM, false);
        }

        if( magic.MAGICKINDs.FindIndex( m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIMETAL ) != -1 )
        {
            dd += "(<color #EEAA00>" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ANTIMETAL.ToString()) + "</color>)";

            StringConv scM = new StringConv();
            scM.format = "^" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_MAGIC_SUB_KIND_ANTIMETAL.ToString()) + "^";
            scM.VALUE = magic.MAGICKINDs.Find(m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIMETAL).EX_VALUE.ToString();

            dd += StringFormattingConv(scM, false);
        }


        /* 属性により<>にて囲み文字のカラー変化を行う */
        switch(magic.MAIN_MAGICKIND)
        {
            case EMAGICKIND.DMG:
                // Coloring runs once VALUE is complete, so only the number is wrapped, never the
                // dd tags. DMG uses SetColorCodePower, BLOCK uses the guard color from the system
                // color master, and other kinds stay uncolored.
                sc.VALUE = SetColorCodePower(sc.VALUE, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Damage);
                break;
            case EMAGICKIND.BLOCK:
                sc.VALUE = SetColorCode(sc.VALUE, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Guard);
                break;
        }


        // The result is the rendered main text followed directly by all the bonus and sub-kind
        // tags.
        return StringFormattingConv(sc, false) + dd;
    }

    /// <summary>
    /// 説明文の所要色コード置き換え
    /// 所要の文字をタグにて囲い、冒頭に色コードくっつける
    /// </summary>
    public string SetColorCode(string txt, Color color){
        // ColorUtility.ToHtmlStringRGB yields six hex digits without alpha, so white becomes
        // "FFFFFF" and the text is wrapped as <color=#FFFFFF>…</color>.
        string color_code = ColorUtility.ToHtmlStringRGB(color);

        return "<color=#" + color_code + ">" + txt + "</color>";
    }

    public string SetColorCodePower(string txt, Color color){
        
        return "<color=#DD3333>" + txt + "</color>";
    }


    /// <summary>
    /// 魔術・スキルのの威力文を生成
    /// </summary>
    private int GetPowerDiscription(Magic magic, MAGIC.MagicSlotData magicSlotData, CHAR.CharaData charaData)
    {
        StringConv sc = new StringConv();
        // 威力・回復値
        int calcPow = 0;
        switch (magic.MAIN_MAGICKIND)
        {
            case EMAGICKIND.DMG:
                sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DAMAGE);
                break;
            case EMAGICKIND.BLOCK:
                sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BLOCK);
                break;
        }


        // Power is chosen exactly as in PowerDiscription: CalcPower when a character is given,
        // otherwise CalcBasePower.
        if (charaData != null)
        {
            CalcDamageData calcdata = new CalcDamageData();
            calcdata.charaData = charaData;
            calcdata.magicdata = magic;
            calcdata.exvalue = magicSlotData.Value;
            calcdata.MpCost = charaData.Mp;
            calcdata.exMagic = magicSlotData.ExMagic;

            calcPow = CalcPower(calcdata);
        }
        else
        {
            calcPow = CalcBasePower(magic);
        }


        // Both branches return calcPow unchanged as an int, with no bonus split.
        if (charaData == null)
        {
            return calcPow;
        }
        else
        {
            switch (magic.EMAGIC_POWER_CALC_KIND)
            {
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT_DECK:

                    int magicPower_deck = 0;
                    magicPower_deck += CalcElementDeckPower(charaData, magic);

                    sc.VALUE += (calcPow-magicPower_deck).ToString();

                    break;
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_CARD_COUNT_DECK:

                    int magicPower_deckCard = 0;
                    magicPower_deckCard += CalcDeckBonusPower(charaData, magic);
                    break;
            }
            return calcPow;

        }
    }

    /// <summary>
    /// 魔術・スキルの回復値を生成
    /// </summary>
    private string HealPowerDiscription(Magic magic, MAGIC.MagicSlotData magicSlotData, CHAR.CharaData charaData)
    {
        StringConv sc = new StringConv();
        // 威力・回復値
        if (magic.MAIN_MAGICKIND != MAGIC.EMAGICKIND.HEAL)
        {
            // Non-heal magic yields an empty string, so adding this result to a description adds
            // nothing for such magic.
            return "";
        }

        int calcPow = 0;
        // HEAL uses its own format text in place of the damage and block formats.
        sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HEAL);

        string dd = "";

        if (charaData != null)
        {
            CalcDamageData calcdata = new CalcDamageData();
            calcdata.charaData = charaData;
            calcdata.magicdata = magic;
            calcdata.exvalue = magicSlotData.Value;
            calcdata.MpCost = charaData.Mp;
            calcdata.exMagic = magicSlotData.ExMagic;

            calcPow = CalcPower(calcdata);
        }
        else
        {
            calcPow = CalcBasePower(magic);
        }

        if (charaData == null)
        {
            sc.VALUE += calcPow.ToString();
        }
        else
        {
            CalcDamageData calcdata = new CalcDamageData();
            switch (magic.EMAGIC_POWER_CALC_KIND)
            {

                // Only these kinds use CalcMagicKindEffect here, and unlike PowerDiscription they
                // set neither TargetCharaData nor BattleDamageFlg. The display subtracts the
                // bonus: calcPow 24 and bonus 4 give "20" then "(+4)".
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT:
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_REDRAW_COUNT:
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_BLOCKING_DAMAGE_HALF:
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_BLOCKING_DAMAGE:
                    calcdata.charaData      = charaData;
                    calcdata.magicdata      = magic;
                    calcdata.exvalue        = magicSlotData.Value;
                    calcdata.MpCost         = charaData.Mp;
                    calcdata.exMagic        = magicSlotData.ExMagic;

                    int magicPower = 0;
                    magicPower += CalcMagicKindEffect(calcdata, magicPower);
                    sc.VALUE += (calcPow-magicPower).ToString();

                    if (magicPower > 0)
                    {
                        dd = "<color #CCEE22>(+" + magicPower.ToString() + ")</color>";
                    }

                    break;

                // The deck kinds follow the same subtract-and-tag pattern, taking the bonus from
                // CalcElementDeckPower or CalcDeckBonusPower.
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT_DECK:

                    int magicPower_deck = 0;
                    magicPower_deck += CalcElementDeckPower(charaData, magic);
                    sc.VALUE += (calcPow-magicPower_deck).ToString();

                    if (magicPower_deck > 0)
                    {
                        dd = "<color #CCEE22>(+" + magicPower_deck.ToString() + ")</color>";
                    }

                    break;
                case MAGIC.EMAGIC_POWER_CALC_KIND.POWER_BY_CARD_COUNT_DECK:

                    int magicPower_deckCard = 0;
                    magicPower_deckCard += CalcDeckBonusPower(charaData, magic);
                    sc.VALUE += (calcPow-magicPower_deckCard).ToString();

                    if (magicPower_deckCard > 0)
                    {
                        dd = "<color #CCEE22>(+" + magicPower_deckCard.ToString() + ")</color>";
                    }
                    break;
                default:
                    
                    sc.VALUE += calcPow.ToString();

                    break;
            }
        }
        if (magic.MAIN_MAGICKIND == MAGIC.EMAGICKIND.HEAL)
        {
            // The heal number is colored with the buff color from the system color master.
            sc.VALUE = SetColorCode(sc.VALUE, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Buff);
        }

        return StringFormattingConv(sc, false) + dd;
    }

    /// <summary>
    /// 魔術の副次効果表示
    /// </summary>
    private string SpDiscription(Magic magic)
    {
        // The output has the form label:name+value/name+value for each buff or debuff sub-kind
        // that lists any IDs. Magic without such sub-kinds returns "".
        string msg = "";
        int index = 0;

        // msg is appended, not reassigned, for each buff or debuff sub-kind, while index keeps
        // counting across sub-kinds.
        foreach(var subMagic in magic.MAGICKINDs)
        {
            switch(subMagic.eMAGIC_SUB_KIND)
            {
                case EMAGIC_SUB_KIND.SELF_BUFFDEBUFF:
                case EMAGIC_SUB_KIND.TARGET_BUFFDEBUFF:
                    if(subMagic.BUFFDEBUFFIDs.Count != 0)
                    {
                        // The special-effects label and colon are written once per qualifying
                        // sub-kind, before its entries.
                        msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SPECIALEFFECTS) + ":";
                        
                        subMagic.BUFFDEBUFFIDs.ForEach( b => {

                            BuffDebuff bd = _buffDebuffMaster.BuffDebuffs.Find( c => ( c.ID == b.EBUFFDEBUFFID ) );
                            // The name comes from GetString_N keyed by the buff's ID enum name,
                            // with VALUE appended with no unit. Example: VALUE 20 gives the name
                            // followed by "20".
                            string ss = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, bd.ID.ToString()) + bd.VALUE.ToString();
                            msg += ss;

                            if(++index != subMagic.BUFFDEBUFFIDs.Count)
                            {
                                msg += "/";
                            }
                        });
                    }
                    break;

                default:
                    break;
            }
        }

        return msg;
    }

    /// <summary>
    /// 対象選択範囲の説明
    /// </summary>
    private string TargetDiscription(Magic magic)
    {
        string msg = "";
        // The result is the target label, a colon, the side text, then the scope text. Example: an
        // enemy single-target magic shows target label, enemy text and single text.
        msg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TARGET.ToString()) + ":";

        // Any eFORCETARGET value not listed falls back to the enemy text, the same as
        // FORCEENEMYTARGET.
        switch (magic.eFORCETARGET)
        {
            case EFORCETARGET.FORCEENEMYTARGET:
                msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ENEMY.ToString());
                break;

            case EFORCETARGET.FORCEPARTYTARGET:
                msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_PARTY.ToString());
                break;
            case EFORCETARGET.FORCESELFTARGET:
                msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SELF.ToString());
                break;

            default:
                msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ENEMY.ToString());
                break;
        }

        // RANGE true shows the all-targets text, and false shows the single-target text.
        if (magic.RANGE)
        {
            msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ALL.ToString());
        }
        else
        {
            msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SINGLE.ToString());
        }

        return msg;
    }

    private string GuardTargetDiscription(Magic magic)
    {
        string msg = "";
        // Guard targets always show the party text. SOLOGUARD adds the single text, and any other
        // EGUARDEFFECTRANGE adds the all text.
        msg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TARGET.ToString()) + ":";

        if (magic.GUARDPARM.EGUARDEFFECTRANGE == COMDATA.EGUARDEFFECTRANGE.SOLOGUARD)
        {
            msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_PARTY.ToString()) + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SINGLE.ToString());
        }
        else
        {
            msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_PARTY.ToString()) + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ALL.ToString());
        }

        return msg;
    }

    private string KindDescription(Magic magic)
    {
        string msg = "";

        // msg is reassigned when a break sub-kind is found. With several matching entries only the
        // last one's text remains, other sub-kinds contribute nothing, and an empty list returns
        // "".
        magic.MAGICKINDs.ForEach(mk => {
            switch(mk.eMAGIC_SUB_KIND)
            {
                case EMAGIC_SUB_KIND.BLOCK_BREAK:
                case EMAGIC_SUB_KIND.BLOCK_BREAK_HALF:
                    msg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ADDEFFECT.ToString());
                    // The key is the prefix's enum name joined with the sub-kind's name, so
                    // BLOCK_BREAK and BLOCK_BREAK_HALF each need a matching string-table key.
                    msg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_MAGIC_SUB_KIND_.ToString() + mk.eMAGIC_SUB_KIND.ToString());
                    break;
            }
        });

        return msg;
    }

    private string AssistDiscription(Magic magic)
    {
        string msg = "";

        return msg;
    }

    /// <summary>
    /// ガード回数の説明
    /// </summary>
    private string GuardNumDiscription(Magic magic)
    {
        string msg = "";
        msg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_GUARDNUM.ToString()) + ":";

        // GUARDCOUNT is followed by the unit suffix. Example: 3 shows "3" and then the unit text.
        msg += magic.GUARDPARM.GUARDCOUNT.ToString() + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UNIT_NUM.ToString());


        return msg;
    }

    /// <summary>
    /// ダメージカットの説明
    /// </summary>
    private string DumageCutDiscription(Magic magic)
    {
        string msg = "";
        msg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DAMAGECUTPROV.ToString()) + ":";

        // MAG is the fraction of damage kept, and the text shows the percent cut. Example: MAG
        // 0.25 shows 75, and MAG 1 shows 0.
        msg += (100 - magic.MAG * 100).ToString();

        return msg;
    }

    /// <summary>
    /// カット属性を除いた説明
    /// </summary>
    private string GetBuffDebuff_str(BuffDebuff buffDebuff)
    {
        // An unlisted vALUTYPE leaves str empty, so the method returns "".
        string str = "";

        switch(buffDebuff.vALUTYPE)
        {
            // The four stat types append a percentage and an up or down word through
            // StetausBuffDebuff_str. LIMITING_ACTION, TURN_SKIP and DAMAGE_OVER_TIME show their
            // label only.
            case EVALUTYPE_BUFFDEBUFF.ATK:
                str = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ATK.ToString());
                StetausBuffDebuff_str(ref str, buffDebuff);
                break;

            case EVALUTYPE_BUFFDEBUFF.DEF:
                str = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DEF.ToString());
                StetausBuffDebuff_str(ref str, buffDebuff);
                break;
            
            case EVALUTYPE_BUFFDEBUFF.SPD:
                str = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SPD.ToString());
                StetausBuffDebuff_str(ref str, buffDebuff);
                break;

            case EVALUTYPE_BUFFDEBUFF.LUC:
                str = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LUC.ToString());
                StetausBuffDebuff_str(ref str, buffDebuff);
                break;

            case EVALUTYPE_BUFFDEBUFF.LIMITING_ACTION:
                str = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_ACTION.ToString());
                break;

            case EVALUTYPE_BUFFDEBUFF.TURN_SKIP:
                str = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TURN_SKIP.ToString());
                break;

            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME:
                str = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DAMAGE_OVER_TIME.ToString());
                break;
        }

        return str;
    }

    private void StetausBuffDebuff_str(ref string RETSTR, BuffDebuff buffDebuff)
    {
        // RETSTR is extended in place as value, "%", then the direction word. Example: ATK with
        // VALUE 20 and category BUFF gives the ATK label, "20%" and the up text.
        RETSTR += buffDebuff.VALUE.ToString();
        RETSTR += "%";

        // Any category other than BUFF gets the down text.
        if(buffDebuff.CATEGORY == EBUFFCATEGORY.BUFF)
        {
            RETSTR += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UP.ToString());
        }
        else
        {
            RETSTR += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DOWN.ToString());
        }
    }

    private int GetTotaDMGlMag(Magic magic)
    {
        // Each of the TOTALHIT hits not covered by an FXEXs entry uses the magic's MAG, and each
        // FXEXs entry adds its own MAG. The sum is truncated to an int.
        float kk = 0.0f;
        kk += magic.MAG * (magic.TOTALHIT - magic.FXEXs.Count);
        // Example: MAG 1.5, TOTALHIT 4 and one FX with MAG 2.0 give 1.5 × 3 + 2.0 = 6.5, which
        // returns 6.
        magic.FXEXs.ForEach(Fx => {
            kk += Fx.MAG;
        }); 
        return (int)kk;
    }
}
