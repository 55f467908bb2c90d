/*
 * Builds localized description text for amulets, items, abilities, magic sub-effects, buffs, MP
 * cost, singular effects and magic type, mostly as "label : detail" strings or placeholder
 * templates. Each label comes from GetString with a key made by joining a prefix enum name and a
 * value name: SYSTEM_BUFFDEBUFF_TYPE_NAME_ plus PARALYZE gives the key
 * SYSTEM_BUFFDEBUFF_TYPE_NAME_PARALYZE. Master data for items, abilities and buffs is looked up by
 * ID through GameManager. Templates go into a StringConv and are filled by StringFormattingConv,
 * sometimes in two passes. The switch-based sub-text builders return an empty string when the ID
 * matches no case.
 */
using COMDATA;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ユーティリティなんでも
/// </summary>
public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    ///=============================================
    /// <summary>
    /// お守りのサブ文章を作る
    /// </summary>
    public string MakeDescriptionSubAmulet(string effect_sub, AMULET.EAMULETID eAMULETID)
    {
        // Stays empty for any amulet ID not listed below, so callers get "" for amulets without a
        // sub line.
        var subAmuletDesc = "";
        switch (eAMULETID)
        {
            // These six amulets all share the DECK_RELOAD_DAMAGE label, giving "label :
            // effect_sub" whatever their own effect is.
            case AMULET.EAMULETID.AM_ACHIVE_14_1:
            case AMULET.EAMULETID.AM_GATE_VERY_HARD_04:
            case AMULET.EAMULETID.AM_GATE_VERY_HARD_05:
            case AMULET.EAMULETID.AM_GATE_VERY_HARD_06:
            case AMULET.EAMULETID.AM_GATE_VERY_HARD_07:
            case AMULET.EAMULETID.AM_DEN_09:
                subAmuletDesc =
                    Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE.ToString()) + " : " + effect_sub;
                break;
            case AMULET.EAMULETID.AM_DEN_06:
                subAmuletDesc =   
                    Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.ITEM_LOCK.ToString()) + " : " + effect_sub;
                break;
            case AMULET.EAMULETID.AM_DEN_07:
                subAmuletDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.COMMAND_DISABLED.ToString()) + " : " + effect_sub;
                break;
            case AMULET.EAMULETID.AM_DEN_08:
                subAmuletDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.MBP.ToString()) + " : " + effect_sub;
                break;
            case AMULET.EAMULETID.AM_DEN_10:
                subAmuletDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.PARALYZE.ToString()) + " : " + effect_sub;
                break;
            case AMULET.EAMULETID.AM_AUGUST_LACRIMA:
                // This case ignores effect_sub; the detail after the colon is the COPY description
                // text from the SYSTEM_BUFFDEBUFF_TYPE_DESC_ key family.
                subAmuletDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.COPY.ToString()) + " : " + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.COPY.ToString());
                break;
            case AMULET.EAMULETID.AM_DEN_11:
            case AMULET.EAMULETID.AM_DEN_12:
            case AMULET.EAMULETID.AM_DEN_13:
            case AMULET.EAMULETID.AM_DEN_14:
                // These four IDs pass effect_sub through unchanged, with no label prefix.
                subAmuletDesc = effect_sub;
                break;
        }
        return subAmuletDesc;
    }
    ///=============================================
    /// <summary>
    /// アイテムのサブ文章を作る
    /// </summary>
    public string MakeDescriptionSubItem(ITEM.EITEMID itemid)
    {
        var subItemuDesc = "";
        // Only the Maso and Noroi cases use this StringConv, to fill a percentage into their
        // description template.
        StringConv stringConv = new StringConv();
        switch (itemid)
        {
            case ITEM.EITEMID.IT_Mahidake:
            case ITEM.EITEMID.IT_ShibirePotion:
                // The description template contains a [TURN_B] placeholder; it is removed rather
                // than filled, because no turn count is shown for items here.
                subItemuDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.PARALYZE.ToString())
                 + " : " + Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.PARALYZE.ToString()).Replace("[TURN_B]", "");
                break;
            case ITEM.EITEMID.IT_Masodake:
            case ITEM.EITEMID.IT_MasoPotion:
                subItemuDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.MBP.ToString())
                 + " : " ;
                stringConv.format = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.MBP.ToString()).Replace("[TURN_B]", "");
                // The percentage is fixed in code ("2%" here, "5%" for the curse items), not read
                // from item data, and fills the VALUE_F slot of the template.
                stringConv.VALUE_F = "2%";
                subItemuDesc += StringFormattingConv(stringConv);                 
                break;
            case ITEM.EITEMID.IT_Noroidake:
            case ITEM.EITEMID.IT_NoroiPotion:
                subItemuDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE.ToString()) + " : ";

                stringConv.format = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE.ToString()).Replace("[TURN_B]", "");
                 stringConv.VALUE_F = "5%";
                subItemuDesc += StringFormattingConv(stringConv);
                
                break;
            case ITEM.EITEMID.IT_Koridake:
                // Koridake is labelled as COMMAND_DISABLED, while KoriPotion below uses FROSTBITE,
                // so the two ice items get different sub text.
                subItemuDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.COMMAND_DISABLED.ToString())
                 + " : " + Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.COMMAND_DISABLED.ToString()).Replace("[TURN_B]", "");
                break;
            case ITEM.EITEMID.IT_KoriPotion:
                subItemuDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.FROSTBITE.ToString())
                 + " : " + Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.FROSTBITE.ToString()).Replace("[TURN_B]", "");
                break;
        }
        return subItemuDesc;
    }
    ///=============================================
    /// <summary>
    /// アビリティのサブ文章を作る
    /// </summary>
    public string MakeDescriptionSubAbility(string effect_sub, ABILITY.EABILITID eABILITID)
    {
        var subAIDesc = "";
        switch (eABILITID)
        {
            // These four abilities all get the DECK_RELOAD_DAMAGE label in front of effect_sub,
            // not a label tied to the ability itself.
            case ABILITY.EABILITID.AI_KARMA_EX ://呪い耐性の付与(大)
            case ABILITY.EABILITID.AI_POISON_EX://毒耐性の付与(大)
            case ABILITY.EABILITID.AI_ONKORU://オンコール（大）
            case ABILITY.EABILITID.AI_REATTACK:
                subAIDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE.ToString()) + " : " + effect_sub;
                break;
            case ABILITY.EABILITID.AI_POP_LUCK_LOCK_SELF:
            case ABILITY.EABILITID.AI_ACT_HP_GET_SELF:
            case ABILITY.EABILITID.AI_ACT_MP_GET_SELF:
            case ABILITY.EABILITID.AI_SK_PT_GET_SELF:
            case ABILITY.EABILITID.AI_FT_ARS_GET_SELF:
            case ABILITY.EABILITID.AI_FT_SHIBIRE://マヒ付加時
            case ABILITY.EABILITID.AI_FT_KORI://氷結付加時
            case ABILITY.EABILITID.AI_FT_MASO://魔侵付加時
            case ABILITY.EABILITID.AI_FT_NOROI://呪い付加時
                // The ability is looked up in the master list by ID. Its label comes from the
                // first entry of its buff list, so each ability in this group needs at least one
                // buff entry.
                ABILITY.Ability ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find((ABILITY.Ability a) => a.ID == eABILITID);
                subAIDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + ability.ABILITY_BUFF_DATAS.eBUFFDEBUFFIDs[0].EBUFFDEBUFFID.ToString()) + " : " + effect_sub;
                break;
        }
        return subAIDesc;
    }
    /// <summary>
    /// 2行目以降の文章を作成する
    /// </summary>
    ///============================
    public string MakeDescriptionSub(string effect_sub, List<MAGIC.MagicSubKindData> magicSubKindDatas, MAGIC.ESINGULAR esingular ,MAGIC.Magic magic = null)
    {
        var subDesc = "";
        var downF = false;
        // Each matching entry assigns subDesc, so when several sub-kind entries match, the later
        // one decides the text. The burn-type debuffs below are the exception: they append.
        foreach (var magicSubdata in magicSubKindDatas)
        {
            switch (magicSubdata.eMAGIC_SUB_KIND)
            {
                case MAGIC.EMAGIC_SUB_KIND.ANTIAIR:
                case MAGIC.EMAGIC_SUB_KIND.ANTIUNDEAD:
                case MAGIC.EMAGIC_SUB_KIND.ANTIFROSTBITE:
                case MAGIC.EMAGIC_SUB_KIND.ANTIMETAL:
                    // Builds the key from the sub kind name, e.g.
                    // SYSTEM_MAGIC_DESC_SUB_KIND_ANTIAIR, and puts effect_sub after the label.
                    subDesc = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + magicSubdata.eMAGIC_SUB_KIND.ToString()) + " : " + effect_sub;
                    break;
                case MAGIC.EMAGIC_SUB_KIND.STATUS_EFFECT_DAMAGE_EXE:
                    // Only the first element of EXE_EVALUTYPE_BUFFDEBUFF is used for the label.
                    subDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + magicSubdata.EXE_EVALUTYPE_BUFFDEBUFF[0].ToString()) + " : " + effect_sub;
                    break;
                case MAGIC.EMAGIC_SUB_KIND.DEBUFF:
                    foreach (BU.BuffDebuffIndividualData buff in magicSubdata.BUFFDEBUFFIDs)
                    {
                        switch (buff.EBUFFDEBUFFID)
                        {
                            case BU.EBUFFDEBUFFID.BD_BURN://着火
                            case BU.EBUFFDEBUFFID.BD_STARQUAKE://スタークエイク
                            case BU.EBUFFDEBUFFID.BD_FREEZE://フリーズ
                            case BU.EBUFFDEBUFFID.BD_GASH://ガッシュ
                            case BU.EBUFFDEBUFFID.BD_WHIRLWIND://旋風
                            case BU.EBUFFDEBUFFID.BD_THUNDER://サンダー
                            case BU.EBUFFDEBUFFID.BD_FROSTBITE ://凍傷
                                // Sets a flag so that " : effect_sub" is added once after the
                                // loop, and not after each name. With BD_BURN and BD_THUNDER the
                                // result is "BurnName,ThunderName : effect_sub".
                                downF = true;
                                BU.BuffDebuff buffdebuffdate = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == buff.EBUFFDEBUFFID);
                                if (subDesc != "")
                                    subDesc = subDesc + "," ;
                                // The label key uses the master entry's vALUTYPE, not the buff ID,
                                // so different buff IDs with the same value type show the same
                                // name.
                                subDesc = subDesc + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffdebuffdate.vALUTYPE.ToString());
                                break;
                            case BU.EBUFFDEBUFFID.BD_DECK_RELOAD_DAMAGE://魔侵ドロー
                            case BU.EBUFFDEBUFFID.BD_DEN_DEBUFF_ITEMLOCK://アイテムロック
                            case BU.EBUFFDEBUFFID.BD_DEN_DEBUFF_CARDICELOCK://カードロック
                            case BU.EBUFFDEBUFFID.BD_DEN_DEBUFF_ACTIONDAMAGE://行動ダメージ
                            case BU.EBUFFDEBUFFID.BD_DEN_DEBUFF_CURS://呪縛
                            case BU.EBUFFDEBUFFID.BD_DEN_DEBUFF_PARALIZE://封印
                                BU.BuffDebuff buffdebuffdate2 = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == buff.EBUFFDEBUFFID);
                                // Replaces whatever was built so far with a single "label :
                                // effect_sub", again keyed by the master entry's vALUTYPE.
                                subDesc = Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffdebuffdate2.vALUTYPE.ToString()) + " : " + effect_sub;
                                break;                             
                        }
                    }
                    break;
                case MAGIC.EMAGIC_SUB_KIND.BUFF:
                case MAGIC.EMAGIC_SUB_KIND.SELF_BUFF:
                case MAGIC.EMAGIC_SUB_KIND.SELF_BUFF_ALL:
                    foreach (BU.BuffDebuffIndividualData buff in magicSubdata.BUFFDEBUFFIDs)
                    {
                        // The master entry is fetched before the switch because the second case
                        // group needs its vALUTYPE.
                        BU.BuffDebuff buffdebuffdate3 = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == buff.EBUFFDEBUFFID);
                        switch (buff.EBUFFDEBUFFID)
                        {
                            case BU.EBUFFDEBUFFID.BD_ATK_GAIN:
                            case BU.EBUFFDEBUFFID.BD_DEF_GAIN:
                            case BU.EBUFFDEBUFFID.BD_CRT_GAIN:
                            case BU.EBUFFDEBUFFID.BD_CRTFX_GAIN:
                            case BU.EBUFFDEBUFFID.BD_CHAINFX_GAIN:
                                // Stat-gain buffs are keyed by the buff ID name itself, e.g.
                                // SYSTEM_BUFFDEBUFF_TYPE_NAME_BD_ATK_GAIN, while the group below
                                // is keyed by value type.
                                subDesc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffdebuffdate3.ID.ToString())
                                    + " : " + effect_sub;                                
                                break;                           
                            case BU.EBUFFDEBUFFID.BD_LUCK:
                            case BU.EBUFFDEBUFFID.BD_FOCUS:
                            case BU.EBUFFDEBUFFID.BD_STAR_CHANT:
                            case BU.EBUFFDEBUFFID.BD_CRITICAL_NEXT:
                            case BU.EBUFFDEBUFFID.BD_EXATTACK_SWORD_ICE:
                            case BU.EBUFFDEBUFFID.BD_EXATTACK_SWORD_TENRIN:
                            case BU.EBUFFDEBUFFID.BD_EXATTACK_SWORD_YUZETSU:
                            case BU.EBUFFDEBUFFID.BD_EXATTACK_SWORD_NAKAGAMI:
                            case BU.EBUFFDEBUFFID.BD_ASSULT:
                            case BU.EBUFFDEBUFFID.BD_OUTCLOTH:
                            case BU.EBUFFDEBUFFID.BD_EXATTACK_GEMINI:
                            case BU.EBUFFDEBUFFID.BD_SATANSOUL:
                            case BU.EBUFFDEBUFFID.BD_REBELLION:
                            case BU.EBUFFDEBUFFID.BD_WATERBODY:
                            case BU.EBUFFDEBUFFID.BD_WATERBUBBLE:
                            case BU.EBUFFDEBUFFID.BD_ELECCHARGE:
                            case BU.EBUFFDEBUFFID.BD_EXATTACK_ELFMAN:
                            case BU.EBUFFDEBUFFID.BD_EXATTACK_THUNDER:
                            case BU.EBUFFDEBUFFID.BD_EXATTACK_CANA:
                            case BU.EBUFFDEBUFFID.BD_DODGE_STAY:
                            case BU.EBUFFDEBUFFID.BD_AEGISHARLF:
                                // Buffs not listed in either group leave subDesc as it was.
                                subDesc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + buffdebuffdate3.vALUTYPE.ToString())
                                    + " : " + effect_sub;
                                break;
                        }
                    }
                    break;
            }            
        }
        // The optional magic argument allows overrides based on the specific magic, applied after
        // the sub-kind loop so that they win over it.
        if (magic != null)
        {
            if (magic.ID == MAGIC.EMAGICID.MG_MJ_SEILA)
            {
                // For MG_MJ_SEILA the loop result is discarded, and a fixed EXATTACK_ELFMAN label
                // is used with effect_sub.
                subDesc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_EXATTACK_ELFMAN.ToString()) + " : " + effect_sub;
            }
        }
        if (esingular == MAGIC.ESINGULAR.DEBUFF_BURN)
        {
            subDesc = subDesc ?? "";
        }
        // Adds the shared suffix for the comma-joined burn-type names gathered in the DEBUFF
        // branch.
        if (downF)
        {
            subDesc += " : " + effect_sub;
        }

        // Runs last, so for these calc types it overrides everything above, including the SEILA
        // text and the downF suffix. The check only applies when the special magic has at least
        // one command condition.
        if (magic != null
            && magic.specialMagic.sPCommandConditions != null
            && magic.specialMagic.sPCommandConditions.Count > 0)//文章のみの烙印なのでこれだけは専用
        {
            switch (magic.specialMagic.cALCTYPE)
            {
                case MAGIC.ECALCTYPE.BURN:
                case MAGIC.ECALCTYPE.SAVIOR_STAR1:
                case MAGIC.ECALCTYPE.SAVIOR_STAR2:
                case MAGIC.ECALCTYPE.SAVIOR_STAR3:
                    // The result becomes effect_sub alone, with no label.
                    subDesc = effect_sub;
                    break;
                default:
                    break;
            }
        }


        return subDesc;
    }
    /// <summary>
    /// アイテムの説明を作成
    /// </summary>
    ///============================
    public string MakeItemDesc(ITEM.EITEMID eITEMID)
    {
        var resultDesc = "";
        // Finds the item master entry by ID; every branch below reads its ITEMVALUE or ITEMMAGIC.
        ITEM.Item item = SingletonMonoBehaviour<GameManager>.Ins.itemMaster.Items.Find(i => i.ID == eITEMID);
        StringConv input = new StringConv();
        // Default template chosen by category name, e.g. SYSTEM_ITEM_TYPE_MP_HEAL. Categories with
        // no case below are formatted with this template and no values filled.
        input.format = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ITEM_TYPE_.ToString() + item.ITEMVALUE.EITEM_CATEGORY.ToString());

        string f;
        switch (item.ITEMVALUE.EITEM_CATEGORY)
        {
            case EITEM_CATEGORY.HP_HEAL:
                // A fixed-value heal shows the raw number. Otherwise the "_F" template variant
                // (e.g. SYSTEM_ITEM_TYPE_HP_HEAL_F) is used, and the value is shown as a rate: 0.5
                // becomes "50%".
                if (item.ITEMVALUE.FIXED_VALUE_FLG)
                {
                    input.VALUE = item.ITEMVALUE.VALUE.ToString();
                }
                else
                {
                    input.format = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ITEM_TYPE_.ToString() + item.ITEMVALUE.EITEM_CATEGORY.ToString() + "_F");
                    input.VALUE_F = (item.ITEMVALUE.VALUE * 100).ToString() + "%";

                }
                break;
            case EITEM_CATEGORY.RESET_SKIL:
                // Unlike HP_HEAL, VALUE is shown with "%" appended without scaling, so 10 shows as
                // "10%"; VALUE_SUB fills the VALUE_F slot.
                input.VALUE = (item.ITEMVALUE.VALUE).ToString() + "%";
                input.VALUE_F = item.ITEMVALUE.VALUE_SUB.ToString();
                break;
            case EITEM_CATEGORY.HPMINUS_ATK:
            case EITEM_CATEGORY.HPMINUS_DEF:
            case EITEM_CATEGORY.HPMINUS_LUC:
            case EITEM_CATEGORY.HPMINUS_MP:
                input.VALUE = (item.ITEMVALUE.VALUE).ToString() + "%";
                input.VALUE_F = item.ITEMVALUE.VALUE_SUB.ToString();
                break;
            case EITEM_CATEGORY.LANTERN:
            case EITEM_CATEGORY.MP_HEAL:
            case EITEM_CATEGORY.BUFF_TURNUP:
                input.VALUE = (item.ITEMVALUE.VALUE).ToString();
                break;
            case EITEM_CATEGORY.RESURRECTION:
                // Resurrection stores a fraction, so it is scaled by 100 before "%" is appended:
                // 0.25 becomes "25%".
                input.VALUE_F = (item.ITEMVALUE.VALUE * 100).ToString() + "%";
                break;
            case EITEM_CATEGORY.BUFF_DEBUFF:
                f = "";
                // Only the first magic kind is checked. If it clears debuffs, the ANTI category
                // template is used instead of the per-buff lines.
                if (item.ITEMMAGIC.eMAGICKINDs[0].eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.DEBUFF_CLEAR)
                {
                    input.format = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ITEM_TYPE_.ToString() + EITEM_CATEGORY.ANTI.ToString());
                }
                else
                {
                    foreach (var ma in item.ITEMMAGIC.eMAGICKINDs)
                    {
                        foreach (var bd in ma.BUFFDEBUFFIDs)
                        {
                            // Joins one line per buff with a newline, so the text grows as
                            // "line1\nline2".
                            if (f != "")
                                f = f + Environment.NewLine;
                            int tern = 0;
                            float value = 0;
                            BU.BuffDebuff apbuff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == bd.EBUFFDEBUFFID);
                            // A TURN of -1 means "use the master default", so the turn count falls
                            // back to the buff master entry's TURN.
                            if (bd.TURN == -1)
                            {
                                tern = apbuff.TURN;
                            }
                            else
                            {
                                tern = bd.TURN;
                            }
                            // The same -1 rule applies to the value: the master entry's VALUE is
                            // used when the item does not set its own.
                            if (bd.VALUE == -1)
                            {
                                value = apbuff.VALUE;
                            }
                            else
                            {
                                value = bd.VALUE;
                            }
                            StringConv input2 = new StringConv();
                            // The template is picked from the first magic kind's sub kind for
                            // every buff line, including buffs listed under later kinds.
                            input2.format = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_.ToString() + item.ITEMMAGIC.eMAGICKINDs[0].eMAGIC_SUB_KIND.ToString());
                            input2.BUFFDEBUFF_NAME = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + apbuff.vALUTYPE.ToString());
                            input2.TURN_B = tern.ToString();
                            StringConv output1 = new StringConv();
                            // First formatting pass: fills the buff name and [TURN_B] into the
                            // template. The result becomes the template for a second pass that
                            // fills the value slots.
                            output1.format = StringFormattingConv(input2);
                            output1.VALUE = value.ToString();
                            // Each value slot is filled only if its placeholder is present.
                            // VALUE_F scales by 100 (0.2 becomes "20%"), while VALUE_F_G takes the
                            // absolute value unscaled (-3 becomes "3%").
                            if (output1.format.Contains("[VALUE_F]"))
                            {
                                output1.VALUE_F = (value * 100).ToString() + "%";
                            }
                            if (output1.format.Contains("[VALUE_F_G]"))
                            {
                                output1.VALUE_F_G = (Math.Abs(value)).ToString() + "%";
                            }
                            if (output1.format.Contains("[VALUE_I]"))
                            {
                                output1.VALUE_I = value.ToString();
                            }
                            f = f + StringFormattingConv(output1);
                        }
                    }
                    // The joined per-buff lines replace the category template, so the final
                    // formatting below leaves them as they are apart from any placeholders still
                    // in them.
                    input.format = f;
                }
                break;
        }
            // Every category, including ones no case matched, is formatted once here from input.
            resultDesc = resultDesc + StringFormattingConv(input);       
        // Area items get a localized "all" label in parentheses appended after the description.
        if (item.RANGE)
        {
            resultDesc = resultDesc + "(" + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ALL) + ")";
        }
        return resultDesc;
    }

    ////説明作成ここから！
    private string MakeBuffDebuffConv(BU.BuffDebuffIndividualData buff)
    {
        var resultDesc = "";      
        // Fetches the buff master entry for its defaults and for its ID, which selects the
        // template.
        BU.BuffDebuff apbuff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == buff.EBUFFDEBUFFID);
        StringConv input = new StringConv();  
        var tern = 0;
        float value = 0;
        // -1 in the individual data means "inherit the master value", for both the turn count and
        // the value.
        if (buff.TURN == -1)
            tern = apbuff.TURN;
        else
            tern = buff.TURN;
        if (buff.VALUE == -1)
            value = apbuff.VALUE;
        else
            value = buff.VALUE;
        // The template comes from MakeBuffDebuffDesc for this buff ID. Unlike MakeItemDesc, it
        // fills the TURN slot, not TURN_B, and VALUE_I is not filled here.
        input.format = MakeBuffDebuffDesc(apbuff.ID, 0, false);
        input.TURN = tern.ToString();
        input.VALUE = value.ToString();
        // Scaled and absolute percentages are only computed when the template asks for them. With
        // value -0.5, VALUE_F is "-50%" and VALUE_F_G is "0.5%".
        if (input.format.Contains("[VALUE_F]"))
        {
            input.VALUE_F = (value * 100).ToString() + "%";
        }
        if (input.format.Contains("[VALUE_F_G]"))
        {
            input.VALUE_F_G = (Math.Abs(value)).ToString() + "%";
        }
        resultDesc = resultDesc + StringFormattingConv(input);
        return resultDesc;
    }
    ////MPコスト一目瞭然文章ここから！
    private string MpDiscription(MAGIC.Magic magic)
    {
        var resDesc = "";
        // Always starts with the MP cost label and a colon; the cost part is appended below.
        resDesc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MP_COST_DESC) + ":";//MP消費量：
        // Magic whose damage depends on MP shows the "ALL" label plus a second line explaining the
        // all-MP damage, instead of a number.
        if (magic.EMAGIC_POWER_CALC_KIND == MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
        {
            resDesc += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MP_COST_ALLMP);//ALL,
            resDesc = resDesc + Environment.NewLine + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MP_DAMAGE_DESC);//ALL消費ダメージ
        }
        else
        {
            // Plain cost: an MPCOST of 12 gives "label:12".
            resDesc += magic.MPCOST.ToString();
        }
        return resDesc;
    }
    ////呪文の特殊文章ここから！
    private string SingularDiscription(MAGIC.ExMagic exMagic)
    {
        // Logs the singular type on every call.
        Debug.Log("==>Call SingularDiscription" + exMagic.eSINGULAR.ToString());
        // Wraps the singular-effect label and the localized eSINGULAR name in one color tag, so
        // the whole line shares the same color.
        return ("<color #FFFF00>" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SINGULAR_EFFECT) + ":")//特殊効果：
             + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ESINGULAR_.ToString() + exMagic.eSINGULAR.ToString()) + "</color>";
    }
    ////属性と範囲に関する文章ここから！
    private string TypeDiscription(MAGIC.Magic magic)
    {
        var resultDesc = "";
        // The type label is keyed by the magic TYPE name under the SYSTEM_TEXTINDEX_MAGICTYPEs_
        // prefix.
        resultDesc += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_MAGICTYPEs_.ToString() + magic.TYPE.ToString());
        if (magic.RANGE)
        {
            // Area magic gets the localized "all" label in parentheses, as in MakeItemDesc.
            resultDesc = resultDesc + "(" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ALL) + ")";//範囲が全域だったら
        }
        // Ends with a newline so the next description part starts on its own line.
        return resultDesc + Environment.NewLine;
    }

}
