/*
 * Builds the localized description text for one buff or debuff ID and returns it as a single
 * string. The master entry is looked up by ID, and its gimmick elements are copied into a local
 * list. For a special-attack charge, the first element may be swapped so that it matches someone
 * in the current battle party. The element names are then joined into the shared StringConv
 * placeholder object, together with the gimmick value. A switch on the entry's value type chooses
 * how that object is filled and formatted. Charge and counter types get turn, value, value-type
 * and cancel-condition text with colours; every other type picks a localization key by value type
 * or by ID. A removal note is appended for one levitation ID whatever branch ran.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Linq;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using GIMMICK;
using ITEM;
using QUEST;
using CHAR;
using SYS;
using UnityEngine;
using Random = UnityEngine.Random;
using CHAR;
using TMPro;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using BU;
using ENEMY;
using MAGIC;
using AM;
using COMDATA;

public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    /// <param name="currentGimmickValue">現状のギミック値</param>
    /// <param name="outturn">残りターンを表示するか</param>
    public string MakeBuffDebuffDesc(EBUFFDEBUFFID id, int currentGimmickValue = 0, bool outturn = false, CharaData charaData = null, bool bdiconflg = false)
    {
        // The master entry found here supplies everything later read: elements, gimmick value,
        // turn count, value type, category, lock type and VALUE.
        BuffDebuff checkBuffDebuff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == id);
        // The save data is read for two things only: the current dungeon's quest type and the size
        // of charaDatas, which decide whether the shortened gimmick turn applies.
        SaveData currentGameManager = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        // This is a separate list filled with the elements one by one. Overwriting its index 0
        // further down therefore changes only the displayed element, never the master entry's
        // battleGimmick.eELEMENTs.
        List<EELEMENT> checkElements = new List<EELEMENT>();
        String returnString = "";
        // Collects the placeholder values (ELEMENT, BATTLE_GIMMICK_V, TURN, VALUE_TYPE, format and
        // so on) that StringFormattingConv later combines into the text. ELEMENT and
        // BATTLE_GIMMICK_V are filled for every value type, even those whose key never uses them.
        StringConv stringConv = new StringConv();

        foreach(EELEMENT element in checkBuffDebuff.battleGimmick.eELEMENTs)
        {
            checkElements.Add(element);
        }

        // The element adjustment runs only for special-attack charges that list at least one
        // element. The Count > 0 check is also what keeps the later writes to checkElements[0] in
        // range.
        if (checkBuffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE && checkElements.Count > 0)
        {
            // Set to true as soon as a party member's element is already in the list, which stops
            // the loop. The same flag is then reused as the "replacement done" marker in the
            // second pass.
            var elexitflag = false;

            // First pass: each battle character is checked against the ten character IDs handled
            // below, each paired with one element. Characters with any other ID fall through the
            // switch and change nothing.
            foreach (var u in SingletonMonoBehaviour<BattleManager>.Ins.BCHARs)
            {
                if(elexitflag == true)
                {
                    break;
                }
                // Every entry in BCHARs is expected to carry a BattleActionManager whose
                // charaData.PlayerData can be read. The switch dereferences it without a check.
                BattleActionManager _battleActionManager = u.GetComponent<BattleActionManager>();

                switch (_battleActionManager.charaData.PlayerData.eCHARAID)
                {
                    case CHAR.ECHARAID.CH_Natsu:
                        if(checkElements.FindIndex(el => el == COMDATA.EELEMENT.DRAGON_FIRE) != -1)
                        {
                            elexitflag = true;
                        }
                        break;
                    case CHAR.ECHARAID.CH_Gray:
                        if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.ICEMAKE) != -1)
                        {
                            elexitflag = true;
                        }
                        break;
                    case CHAR.ECHARAID.CH_Erza:
                        if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.THENIGHT) != -1)
                        {
                            elexitflag = true;
                        }
                        break;
                    case CHAR.ECHARAID.CH_Wendy:
                        if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.DRAGON_ARK) != -1)
                        {
                            elexitflag = true;
                        }
                        break;
                    case CHAR.ECHARAID.CH_Lucy:
                        if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.STAR) != -1)
                        {
                            elexitflag = true;
                        }
                        break;
                    case CHAR.ECHARAID.CH_Gajil:
                        if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.DRAGON_IRON) != -1)
                        {
                            elexitflag = true;
                        }
                        break;
                    case CHAR.ECHARAID.CH_Jubia:
                        if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.WATER) != -1)
                        {
                            elexitflag = true;
                        }
                        break;
                    case CHAR.ECHARAID.CH_Mirajane:
                        if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.TAKEOVER) != -1)
                        {
                            elexitflag = true;
                        }
                        break;
                    case CHAR.ECHARAID.CH_Laxus:
                        if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.DRAGON_THUNDER) != -1)
                        {
                            elexitflag = true;
                        }
                        break;
                    case CHAR.ECHARAID.CH_Gildarts:
                        if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.CRUSH) != -1)
                        {
                            elexitflag = true;
                        }
                        break;
                }
            }

            // Second pass, reached only when no party member's element is listed. It walks the
            // party in the same order and overwrites checkElements[0] with the element of the
            // first character whose ID is one of the ten cases, then stops. For example, if the
            // gimmick lists a single element that nobody in the party owns and the first member
            // has a handled ID, that element is replaced by that member's element. Any other
            // listed elements are kept.
            if (elexitflag == false)
            {
                foreach (var u in SingletonMonoBehaviour<BattleManager>.Ins.BCHARs)
                {
                    if (elexitflag == true)
                    {
                        break;
                    }
                    BattleActionManager _battleActionManager = u.GetComponent<BattleActionManager>();

                    switch (_battleActionManager.charaData.PlayerData.eCHARAID)
                    {
                        case CHAR.ECHARAID.CH_Natsu:
                            // In this pass the "not found" test is always true for the ten handled
                            // IDs, since the first pass already found none of their elements in
                            // the list. So the first handled character is the one whose element is
                            // written.
                            if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.DRAGON_FIRE) == -1)
                            {
                                checkElements[0] = COMDATA.EELEMENT.DRAGON_FIRE;
                                Debug.Log("表示エレメントアジャスト 火に置き換えられました");
                                elexitflag = true;
                            }
                            break;
                        case CHAR.ECHARAID.CH_Gray:
                            if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.ICEMAKE) == -1)
                            {
                                checkElements[0] = COMDATA.EELEMENT.ICEMAKE;
                                Debug.Log("表示エレメントアジャスト 氷に置き換えられました"); ;
                                elexitflag = true;
                            }
                            break;
                        case CHAR.ECHARAID.CH_Erza:
                            if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.THENIGHT) == -1)
                            {
                                checkElements[0] = COMDATA.EELEMENT.THENIGHT;
                                Debug.Log("表示エレメントアジャスト 剣に置き換えられました");
                                elexitflag = true;
                            }
                            break;
                        case CHAR.ECHARAID.CH_Wendy:
                            if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.DRAGON_ARK) == -1)
                            {
                                checkElements[0] = COMDATA.EELEMENT.DRAGON_ARK;
                                Debug.Log("表示エレメントアジャスト 天に置き換えられました");
                                elexitflag = true;
                            }
                            break;
                        case CHAR.ECHARAID.CH_Lucy:
                            if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.STAR) == -1)
                            {
                                checkElements[0] = COMDATA.EELEMENT.STAR;
                                Debug.Log("表示エレメントアジャスト 星に置き換えられました");
                                elexitflag = true;
                            }
                            break;
                        case CHAR.ECHARAID.CH_Gajil:
                            if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.DRAGON_IRON) == -1)
                            {
                                checkElements[0] = COMDATA.EELEMENT.DRAGON_IRON;
                                Debug.Log("表示エレメントアジャスト 鉄に置き換えられました");
                                elexitflag = true;
                            }
                            break;
                        case CHAR.ECHARAID.CH_Jubia:
                            if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.WATER) == -1)
                            {
                                checkElements[0] = COMDATA.EELEMENT.WATER;
                                Debug.Log("表示エレメントアジャスト 水に置き換えられました");
                                elexitflag = true;
                            }
                            break;
                        case CHAR.ECHARAID.CH_Mirajane:
                            if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.TAKEOVER) == -1)
                            {
                                checkElements[0] = COMDATA.EELEMENT.TAKEOVER;
                                Debug.Log("表示エレメントアジャスト 接収に置き換えられました");
                                elexitflag = true;
                            }
                            break;
                        case CHAR.ECHARAID.CH_Laxus:
                            if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.DRAGON_THUNDER) == -1)
                            {
                                checkElements[0] = COMDATA.EELEMENT.DRAGON_THUNDER;
                                Debug.Log("表示エレメントアジャスト 雷に置き換えられました");
                                elexitflag = true;
                            }
                            break;
                        case CHAR.ECHARAID.CH_Gildarts:
                            if (checkElements.FindIndex(el => el == COMDATA.EELEMENT.CRUSH) == -1)
                            {
                                checkElements[0] = COMDATA.EELEMENT.CRUSH;
                                Debug.Log("表示エレメントアジャスト 破に置き換えられました");
                                elexitflag = true;
                            }
                            break;
                    }
                }
            }
            else
            {
                // When a party member's element is already listed, the gimmick's own element list
                // is shown unchanged.
                Debug.Log("表示エレメントアジャスト パーティに誰かいる場合は置き換えない");
            }
        }

        // Joins the element names with "/" between them, each looked up under the element-name key
        // prefix plus the enum name. A separator is added whenever ELEMENT already holds text, so
        // two listed elements give "first/second". NONE entries contribute no name.
        checkElements.ForEach(e => {
            if(stringConv.ELEMENT != "")
            {
                stringConv.ELEMENT += "/";
            }
            if (e != EELEMENT.NONE)
            { 
                stringConv.ELEMENT += GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + e.ToString()); 
            }
        });

        // A non-zero currentGimmickValue is shown as given. Zero, which is also the default, falls
        // back to the master VALUE plus GetDiffGimmikValue at size L. A live value of exactly 0 is
        // therefore displayed as the master-based value.
        if(currentGimmickValue != 0)
        {
            stringConv.BATTLE_GIMMICK_V = currentGimmickValue.ToString();
        }
        else
        { 
            stringConv.BATTLE_GIMMICK_V = (checkBuffDebuff.battleGimmick.VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.GetDiffGimmikValue(checkBuffDebuff.battleGimmick, ESIZE.L)).ToString();
        }

        switch (checkBuffDebuff.vALUTYPE)
        {
            case EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE:

                // With bdiconflg, a general special-attack-charge explanation line goes before the
                // formatted gimmick text.
                if (bdiconflg == true)
                {
                    returnString += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SPATTACK_CHARGE_DESC.ToString()) + Environment.NewLine;
                }

                // The displayed turn is one less than the master TURN, so a TURN of 3 shows 2.
                // Only the quest-type cases below can replace it.
                stringConv.TURN = (checkBuffDebuff.TURN - 1).ToString();

                // The shortened gimmick turn applies in MUGEN quests only when a chara is given
                // and the save holds at least two charaDatas. In MULTI quests it needs only a
                // given chara. Both cases also require the enemy's master entry to have
                // GIMMICK_SHORT_FLG set. All other quest types keep TURN minus one.
                switch (currentGameManager.currentDungeon.eQUESTTYPE)
                {
                    case QUEST.EQUESTTYPE.MUGEN:

                        if (charaData != null)
                        {
                            if (2 <= currentGameManager.charaDatas.Count)
                            {
                                // The enemy master is searched by charaData.enemyData.eENEMYID,
                                // and the flag is read straight from the result. A chara passed
                                // here must therefore have enemy data whose ID exists in the enemy
                                // master.
                                if (SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(e => e.ID == charaData.enemyData.eENEMYID).GIMMICK_SHORT_FLG)
                                {
                                    // The shortened turn also shows one less than its configured
                                    // value, matching the default TURN minus one.
                                    stringConv.TURN = (_systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.GimmickShortTurn - 1).ToString();
                                }
                            }
                        }
                        break;
                    case QUEST.EQUESTTYPE.MULTI:
                        if (charaData != null)
                        {
                            if (SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(e => e.ID == charaData.enemyData.eENEMYID).GIMMICK_SHORT_FLG)
                            {
                                stringConv.TURN = (_systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.GimmickShortTurn - 1).ToString();
                            }
                        }
                        break;
                }

                stringConv.VALUE_TYPE = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_VALUE_TYPE_SPATTACK.ToString());

                // The cancel condition's template is appended to format. Cancel types not listed
                // here add nothing, so format keeps whatever it held before.
                switch (checkBuffDebuff.battleGimmick.eSPATTACK_CANCELE_TYPE)
                {
                    case ESPATTACK_CANCELE_TYPE.DAMAGE:
                        stringConv.format += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_GIMMIK_SPATTACK_DAMAGE.ToString());
                        break;
                    case ESPATTACK_CANCELE_TYPE.CARD_NUM:
                        stringConv.format += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_GIMMIK_SPATTACK_CARD.ToString());
                        break;
                    case ESPATTACK_CANCELE_TYPE.MAGIC_CHAIN:
                        stringConv.format += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_GIMMIK_SPATTACK_MAGICCHAIN.ToString());
                        break;
                    case ESPATTACK_CANCELE_TYPE.HIT_NUM:
                        stringConv.format += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_GIMMIK_SPATTACK_HIT.ToString());
                        break;
                    case ESPATTACK_CANCELE_TYPE.ELEMENT:
                        stringConv.format += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_GIMMIK_SPATTACK_ELEMENT.ToString());
                        break;
                }

                // An INVALID gimmick changes both parts of the text. VALUE_TYPE becomes the forced
                // special-attack label wrapped in a fixed colour tag. format is assigned rather
                // than appended, which discards the cancel-condition template chosen just above.
                // Shield bash gets a block-damage template, the two listed crush gimmicks share a
                // no-block stun template, and every other ID gets the generic invalid template.
                if (checkBuffDebuff.battleGimmick.INVALID)
                {
                    stringConv.VALUE_TYPE = "<color #FF0044>" + GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_VALUE_TYPE_SPATTACK_FORCE.ToString()) + "</color>";
                    switch (checkBuffDebuff.battleGimmick.eGIMICKID)
                    {
                        case EGIMICKID.GIMMICK_SHIELD_BASH_GIMMIK:

                            stringConv.format = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_GIMMIK_SPATTACK_BLOCKDAMAGE.ToString());

                            break;
                        case EGIMICKID.GIMMICK_DIMENSION_CRUSH_GIMMIK:
                        case EGIMICKID.GIMMICK_AUSE_GORDON_GIMMIK:
                            stringConv.format = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_GIMMIK_SPATTACK_NOBLOCK_STUN.ToString());
                            break;
                        default:
                            stringConv.format = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_GIMMIK_SPATTACK_INVALID.ToString());
                            break;
                    }
                }

                // Colouring happens after the INVALID override. In that case VALUE_TYPE already
                // carries a colour tag, and SetColorCode wraps it once more in the damage colour.
                stringConv.BATTLE_GIMMICK_V = SetColorCode(stringConv.BATTLE_GIMMICK_V, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Damage);
                stringConv.VALUE_TYPE = SetColorCode(stringConv.VALUE_TYPE, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Damage);

                // outturn is passed on so the formatter decides whether the remaining turn is
                // included. The result is appended after the optional explanation line.
                returnString += StringFormattingConv(stringConv, outturn);

                break;
            case EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK:

                // Mirrors the charge branch, with a counter explanation line added only when
                // bdiconflg is set.
                if (bdiconflg == true)
                {
                    returnString += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SPATTACK_COUNTER_DESC.ToString()) + Environment.NewLine;
                }

                // The value is recomputed from the master VALUE plus the size-L difference. For
                // counters, currentGimmickValue has no effect on the displayed number.
                stringConv.BATTLE_GIMMICK_V = (checkBuffDebuff.battleGimmick.VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.GetDiffGimmikValue(checkBuffDebuff.battleGimmick, ESIZE.L)).ToString();
                stringConv.TURN = (checkBuffDebuff.TURN - 1).ToString();

                // Same turn rules as the charge branch: TURN minus one by default, or the
                // shortened turn minus one for flagged enemies in MUGEN (two or more charaDatas)
                // or MULTI quests.
                switch (currentGameManager.currentDungeon.eQUESTTYPE)
                {
                    case QUEST.EQUESTTYPE.MUGEN:

                        if (charaData != null)
                        {
                            if (2 <= currentGameManager.charaDatas.Count)
                            {
                                if (SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(e => e.ID == charaData.enemyData.eENEMYID).GIMMICK_SHORT_FLG)
                                {
                                    stringConv.TURN = (_systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.GimmickShortTurn - 1).ToString();
                                }
                            }
                        }
                        break;
                    case QUEST.EQUESTTYPE.MULTI:
                        if (charaData != null)
                        {
                            if (SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(e => e.ID == charaData.enemyData.eENEMYID).GIMMICK_SHORT_FLG)
                            {
                                stringConv.TURN = (_systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.GimmickShortTurn - 1).ToString();
                            }
                        }
                        break;
                }

                stringConv.VALUE_TYPE = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_VALUE_TYPE_COUNTER.ToString());

                // Only these three cancel types have counter templates. Any other type leaves
                // format as it was.
                switch (checkBuffDebuff.battleGimmick.eSPATTACK_CANCELE_TYPE)
                {
                    case ESPATTACK_CANCELE_TYPE.MAX_CARD_DAMAGE:
                        stringConv.format += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_GIMMIK_COUNTER_MAX_CARD_DAMAGE.ToString());
                        break;
                    case ESPATTACK_CANCELE_TYPE.ELEMENT:
                        stringConv.format += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_GIMMIK_COUNTER_ELEMENT.ToString());
                        break;
                    case ESPATTACK_CANCELE_TYPE.MAX_MP_COST:
                        stringConv.format += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFDEBUFF_GIMMIK_COUNTER_MP.ToString());
                        break;
                }

                // Counter values and labels are coloured with the block colour, where charges use
                // the damage colour.
                stringConv.BATTLE_GIMMICK_V = SetColorCode(stringConv.BATTLE_GIMMICK_V, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColor_Block);
                stringConv.VALUE_TYPE = SetColorCode(stringConv.VALUE_TYPE, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColor_Block);

                returnString += StringFormattingConv(stringConv, outturn);

                break;
            default:
                // Holds a "D" suffix for ATK and DEF debuffs only. It is used solely by the
                // innermost default key lookup, so a DEBUFF category on ATK or DEF selects a
                // separate text key from the buff.
                string debuffchara = "";

                switch (checkBuffDebuff.vALUTYPE)
                {
                    case EVALUTYPE_BUFFDEBUFF.ATK:
                    case EVALUTYPE_BUFFDEBUFF.DEF:

                        if (checkBuffDebuff.CATEGORY == EBUFFCATEGORY.DEBUFF)
                        {
                            debuffchara = "D";
                        }

                        break;
                }

                switch (checkBuffDebuff.vALUTYPE)
                {
                    // The damage-over-time element types share one description. bdiconflg switches
                    // between two keys: the "ELEMENTS" variant when set, and the "ELEMENT" variant
                    // otherwise.
                    case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN:
                    case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_STARQUAKE:
                    case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_FREEZE:
                    case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_GASH:
                    case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_WHIRLWIND:
                    case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER:

                        if (bdiconflg == true)
                        {
                            returnString += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_DAMAGE_OVER_TIME_ELEMENTS.ToString());
                        }
                        else
                        {
                            returnString += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_DAMAGE_OVER_TIME_ELEMENT.ToString());
                        }

                        // For player charas, exactly two character IDs get an extra line, each
                        // only for its matching burn or thunder type. The line fills the
                        // invalid-chara template with the character's name from GetString_N.
                        if (charaData != null)
                        {
                            if (charaData.eCHARATYPE == ECHARATYPE.PLAYER)
                            {
                                switch (charaData.PlayerData.eCHARAID)
                                {
                                    case CHAR.ECHARAID.CH_Natsu:

                                        if (checkBuffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN)
                                        {
                                            StringConv TENTE = new StringConv();
                                            TENTE.format = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INVALID_CHARA.ToString());
                                            TENTE.VALUE = GetString_N(ESTRINGTABLE.INPUT, charaData.PlayerData.eCHARAID.ToString());
                                            returnString += Environment.NewLine + StringFormattingConv(TENTE);
                                        }
                                        break;
                                    case CHAR.ECHARAID.CH_Laxus:
                                        if (checkBuffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER)
                                        {
                                            StringConv TENTE = new StringConv();
                                            TENTE.format = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INVALID_CHARA.ToString());
                                            TENTE.VALUE = GetString_N(ESTRINGTABLE.INPUT, charaData.PlayerData.eCHARAID.ToString());
                                            returnString += Environment.NewLine + StringFormattingConv(TENTE);
                                        }
                                        break;
                                }
                            }
                        }

                        break;
                    // All listed sword and gemini extra attacks share the same sword description
                    // key, with no placeholders filled here.
                    case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_ICE:
                    case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_TENRIN:
                    case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_YUZETSU:
                    case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_NAKAGAMI:
                    case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_RED:
                    case EVALUTYPE_BUFFDEBUFF.EXATTACK_SWORD_BLACK:
                    case EVALUTYPE_BUFFDEBUFF.EXATTACK_GEMINI:

                        returnString += GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_EXATTACK_SWORD.ToString());
                        break;
                    case EVALUTYPE_BUFFDEBUFF.CARD_TYPE_LOCK:
                        // The description key is built from the value type, and VALUE is the
                        // magic-type text for LOCK_TYPE. returnString is assigned rather than
                        // appended, and is empty at this point in this branch.
                        StringConv cardType = new StringConv();
                        cardType.format = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + checkBuffDebuff.vALUTYPE.ToString());
                        cardType.VALUE = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_MAGICTYPEs_.ToString() + checkBuffDebuff.LOCK_TYPE.ToString());
                        returnString = StringFormattingConv(cardType);
                        // The "[TURN_B]" token is appended after formatting, so it is left in the
                        // returned text as a literal token.
                        returnString += "[TURN_B]";
                        break;
                    case EVALUTYPE_BUFFDEBUFF.UNDEAD:

                        StringConv VALUE_F = new StringConv();
                        VALUE_F.format = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + checkBuffDebuff.vALUTYPE.ToString());
                        // The percentage shown is this fixed literal range, not a value read from
                        // the master entry.
                        VALUE_F.VALUE_F = "20%~30%";
                        returnString = StringFormattingConv(VALUE_F);

                        break;
                    case EVALUTYPE_BUFFDEBUFF.GRIMOREHEART:

                        StringConv HU = new StringConv();
                        HU.format = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + checkBuffDebuff.vALUTYPE.ToString());
                        // This branch shows the full master TURN. The charge and counter branches
                        // show TURN minus one.
                        HU.TURN_B = checkBuffDebuff.TURN.ToString();
                        HU.VALUE_F = "70%~80%";
                        returnString = StringFormattingConv(HU);

                        break;
                    case EVALUTYPE_BUFFDEBUFF.REBELLION:

                        StringConv IOU = new StringConv();
                        IOU.format = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + checkBuffDebuff.vALUTYPE.ToString());
                        // IOU.VALUE starts as the master VALUE. When a chara is given, the
                        // formatted current-value text is appended to that same field, so both
                        // appear wherever the VALUE placeholder sits in the description.
                        IOU.VALUE = checkBuffDebuff.VALUE.ToString();

                        StringConv CV = new StringConv();
                        CV.format = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CURRENT_VALUE.ToString());
                        // The current value is shown only when charaData is given, like the
                        // other cases. The current value is the number of hits received
                        // times VALUE; for example, 4 hits at a VALUE of 5 shows 20.
                        if (charaData != null)
                        {
                            CV.VALUE = (charaData.prevReciveAttackCount * checkBuffDebuff.VALUE).ToString();
                            IOU.VALUE += StringFormattingConv(CV);
                        }
                        returnString = StringFormattingConv(IOU);

                        break;
                    case EVALUTYPE_BUFFDEBUFF.SATANSOUL:
                        StringConv SANA = new StringConv();
                        SANA.format = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + checkBuffDebuff.vALUTYPE.ToString());
                        // VALUE is multiplied by 100 for the percentage text, so a VALUE of 0.25
                        // shows "25%".
                        SANA.VALUE_F = (checkBuffDebuff.VALUE * 100) + "%";

                        if (charaData != null)
                        {
                            int SATANHP = 0;
                            // The HP amount is the chara's current Hp times VALUE, rounded up by
                            // Ceiling. A product of 250.25, for instance, becomes 251, shown in
                            // parentheses through the VALUE placeholder.
                            SATANHP = (int)MathF.Ceiling(charaData.Hp * checkBuffDebuff.VALUE);
                            SANA.VALUE = "(" + SATANHP.ToString() + ")";
                        }

                        returnString = StringFormattingConv(SANA);

                        break;
                    default:

                        // Value types without their own handling use a plain text lookup. The
                        // listed magic-stone IDs take their key from the buff ID itself; every
                        // other entry's key is the value type plus the ATK/DEF debuff suffix.
                        switch (checkBuffDebuff.ID)
                        {
                            case EBUFFDEBUFFID.BD_SWORD_THE_MAGIC_STONE_4:
                            case EBUFFDEBUFFID.BD_SWORD_THE_MAGIC_STONE_5:
                            case EBUFFDEBUFFID.BD_SWORD_THE_MAGIC_STONE_6:
                            case EBUFFDEBUFFID.BD_SWORD_THE_MAGIC_STONE_7:
                            case EBUFFDEBUFFID.BD_SWORD_THE_MAGIC_STONE_8:
                                returnString = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + checkBuffDebuff.ID.ToString());
                                break;
                            default:
                                returnString = GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_DESC_.ToString() + checkBuffDebuff.vALUTYPE.ToString() + debuffchara);
                                break;
                        }

                        break;
                }

                break;
        }

        // Applied after every branch, so this levitation entry always ends with the removal note
        // on its own line, appended to whatever text was built.
        if (checkBuffDebuff.ID == EBUFFDEBUFFID.BD_LEVITATION_B)
        {
            returnString = returnString + Environment.NewLine + GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REMOVE_LEVITATION_DESC.ToString());
        }

        // Returns the accumulated text. Its layout depends on the branch: explanation line plus
        // formatted gimmick text, a single formatted template, or a raw localized string.
        return returnString;
    }
}
