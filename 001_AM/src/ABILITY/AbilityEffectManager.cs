/*
 * Decides which passive abilities fire for a battle character at a given battle timing, and
 * applies their buff or debuff entries through BattleActionManager. EnAbilityEffect takes ability
 * IDs from the amulets equipped in the save data. AbilityEffect takes them from the character's
 * current lacryma, and it also grants a deck-bonus ability at wave start. Both run each ability
 * through the same activation-condition switch, which compares the passed timing with HP, MP and
 * the flags in charaData.actionData. A fired ability shows a banner through PopAbilityMessage,
 * using the BCUIStatus of the bchar object, and then sets each listed buff on its owner or on the
 * objects in BattleManager.Ins.BCHARENEMYs; GetBurstSkill scans the same lacryma IDs for a
 * summon-animation ability.
 */
using System.Collections.Generic;
using UnityEngine;
using CHAR;
using AM;
using DECK;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;
using BU;
using ABILITY;
using COMDATA;

namespace ABILITY
{
    /// <summary>
    /// アビリティ効果の管理（雑）
    /// </summary>
    public class AbilityEffectManager : SingletonMonoBehaviour<AbilityEffectManager>
    {
        /// <summary>
        /// 英俊状態異常アビリティ発動
        /// </summary>
        /// <param name="battleAction"></param>
        /// <param name="eBATTLE_TIMING"></param>
        /// <param name="bchar"></param>
        /// <param name="lasteffect"></param>
        public void EnAbilityEffect(BattleActionManager battleAction, EBATTLE_TIMING eBATTLE_TIMING, GameObject bchar = null, bool lasteffect = false)
        {
            // Everything below reads this character's HP, MP and per-turn action flags, and a dead
            // character returns before any amulet is read.
            CharaData charaData = battleAction.charaData;

            // 死んでたらなにもしない
            if (charaData.DeathFlg)
                return;

            // デバフ時間（0ならすぐに消滅）
            int n = 0;


            // The amulet list comes from the current save, so the abilities considered are
            // whatever amulets are equipped in it when this is called.
            SaveData saveData = GameManager.Ins.GetSaveData();

            //まずはアビリティアミュレットを纏める
            List<EABILITID> ls_ABI = new List<EABILITID>();
          
            // Only the first AMULETVALUES entry of each amulet is examined. An amulet qualifies
            // when ENFLG is set and that entry's type is EN_DEBUFF or EN_MONSTERBUFF, and its
            // ADD_SKILL joins the list. Two equipped copies of one amulet add the same ability
            // twice, so it is checked and can fire twice.
            foreach (AmuletData amuletData in saveData.currentAmulet)
            {
        
                AMULET.Amulet amulet = GameManager.Ins.amuletMaster.Amulets.Find(am=>am.ID == amuletData.eAMULETID);
                if (amulet.ENFLG)
                {
                    if (amulet.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.EN_DEBUFF || amulet.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.EN_MONSTERBUFF)
                    {
                        ls_ABI.Add(amulet.AMULETVALUES[0].ADD_SKILL);
                    }
               
                }
            }


            // アミュレットのアビスキルIDでループ
            foreach (EABILITID aBILITID in ls_ABI)
            {
                // アビリティデータ取得
                Ability ability = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == aBILITID);

                // 効果対象のタイミングでなければスキップ
                switch (ability.ABILITY_BUFF_DATAS.eABILITY_ACTIVATION_CONDITION)
                {
                    // マナリソース
                    case EABILITY_ACTIVATION_CONDITION.REDRAW:
                        // REDRAW abilities never fire here, whatever the timing. A continue inside
                        // the switch moves on to the next ability in the foreach, not just out of
                        // the switch.
                        continue;

                    // 背水の陣
                    case EABILITY_ACTIVATION_CONDITION.CRISIS:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        // The float casts make this a percentage instead of an integer division.
                        // Example: currentHp 30 of Hp 120 gives 25, and a CONDITION_VALLUE of 30
                        // passes because 30 <= 25 is false. With currentHp 40 the rate is 33.33,
                        // truncated to 33, and 30 <= 33 skips the ability. The ability therefore
                        // fires only while the truncated HP percentage is below the value.
                        float rate = (float)charaData.currentHp / (float)charaData.Hp * 100;
                        Debug.Log("rate:" + rate + "% VALUE:" + ability.ABILITY_BUFF_DATAS.CONDITION_VALLUE + "%");

                        if (ability.ABILITY_BUFF_DATAS.CONDITION_VALLUE <= (int)rate)
                            continue;

                        break;

                    // ウェーブスタート
                    case EABILITY_ACTIVATION_CONDITION.WAVE_START:
                        // WAVE_START abilities need the WAVE_START timing. Every other listed
                        // condition except MP_SAVE needs ALL_TURN_START plus its own true flag in
                        // actionData.
                        if (eBATTLE_TIMING != EBATTLE_TIMING.WAVE_START)
                            continue;
                        break;

                    // ブロック時
                    case EABILITY_ACTIVATION_CONDITION.BLOCK:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.BlockFlg == false)
                            continue;
                        break;

                    // 発動時
                    case EABILITY_ACTIVATION_CONDITION.DODGE:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.DodgeFlg == false)
                            continue;
                        break;

                    // クリティカル成功時
                    case EABILITY_ACTIVATION_CONDITION.CRITICAL:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.CriticalFlg == false)
                            continue;
                        break;

                    // ブロック防御無視攻撃時
                    case EABILITY_ACTIVATION_CONDITION.BLOCK_BREAK:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.BlockBreakFlg == false)
                            continue;
                        break;

                    // マジックチェインの発動時
                    case EABILITY_ACTIVATION_CONDITION.MAGIC_CHAIN:

                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.CombChainFlg == false)
                            continue;
                        break;

                    // MP未消費時
                    case EABILITY_ACTIVATION_CONDITION.MP_SAVE:
                        // MP_SAVE is the one condition checked at ALL_TURN_END. It fires when any
                        // MP is left: currentMp 2 passes and 0 skips.
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_END)
                            continue;

                        if (charaData.currentMp == 0)
                            continue;
                        break;

                    // 毒化攻撃時
                    case EABILITY_ACTIVATION_CONDITION.POISON:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.PoisonFlg == false)
                            continue;
                        break;

                    // 召喚されたら発動
                    case EABILITY_ACTIVATION_CONDITION.SUMMON:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.SummonFlg == false)
                            continue;
                        break;

                    // エゼキエル発動時
                    case EABILITY_ACTIVATION_CONDITION.EX_ACTION:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START || charaData.actionData.ExActionFlg == false)
                            continue;
                        break;
                }

                // An activation condition with no case in the switch reaches this point at every
                // timing, as does any case that ended in break.
                Debug.Log("アビリティ発動" + ability.ABILITY_BUFF_DATAS.eABILITY_ACTIVATION_CONDITION.ToString());

                var bcharactionmanagervariable = GameManager.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable;

                string resultText = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, ability.ID.ToString());

                // アビリティバナー表示
                AM.ShowAbiltyData showAbiltyData = new AM.ShowAbiltyData();
                showAbiltyData.eABILITID = ability.ID;


                // bchar must carry a BattleActionManager component whenever an ability gets this
                // far, because its BCUIStatus decides where the banner appears.
                showAbiltyData.bcuistatus = bchar.GetComponent<AM.BattleActionManager>().BCUIStatus;

                // 敵全体に付与するアビリティ
                int abilityNo = (int)ability.ID;
                // Abilities whose ID has an integer value from 10006 to 10008 inclusive go to
                // every object in BCHARENEMYs instead of to the owner. The continue at the end
                // skips both the banner and the self-targeted loop below.
                if (abilityNo >= 10006 && abilityNo <= 10008)
                {
                    foreach (BuffDebuffIndividualData buf in ability.ABILITY_BUFF_DATAS.eBUFFDEBUFFIDs)
                    {
                        if (GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == buf.EBUFFDEBUFFID).ENDTYPE == BU.EENDTYPE.EN_DEBUFF)
                        {
                            // n is recomputed for each buff from the buff master's ENDTYPE. It is
                            // 1 for EN_DEBUFF entries and 0 otherwise, and it is passed as the
                            // last argument of SetBuffDebuff, with a fixed 20 as the third
                            // argument.
                            n = 1;
                        }
                        else
                        {
                            n = 0;
                        }

                        foreach (GameObject enemy in BattleManager.Ins.BCHARENEMYs)
                        {
                            // Each enemy object in the list receives the same buff entry with the
                            // n chosen above, and the enemy object itself is passed as the target.
                            enemy.GetComponent<AM.BattleActionManager>().SetBuffDebuff(buf, enemy, 20, null, n);
                        }
                    }
                    continue;
                }

                // The banner is queued on the acting character before any of this ability's buffs
                // are set.
                battleAction.PopAbilityMessage(showAbiltyData);

                foreach (BuffDebuffIndividualData buf in ability.ABILITY_BUFF_DATAS.eBUFFDEBUFFIDs)
                {
                    if (GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == buf.EBUFFDEBUFFID).ENDTYPE == BU.EENDTYPE.EN_DEBUFF)
                    {
                        //おけのけ
                        n = 1;
                    }
                    else
                    {
                        //せいいき
                        n = 0;
                    }
                    // Self-targeted buffs go onto the acting character's own GameObject, with n
                    // chosen per buff as above.
                    battleAction.SetBuffDebuff(buf, battleAction.gameObject, 20, null, n);
                }
            }

        }

        /// <summary>
        /// アビリティ効果一括対象
        /// </summary>
        /// <param name="battleAction"></param>
        /// <param name="eBATTLE_TIMING"></param>
        /// <param name="bchar"></param>
        /// <param name="lasteffect"></param>
        public void AbilityEffect(BattleActionManager battleAction, EBATTLE_TIMING eBATTLE_TIMING, GameObject bchar = null, bool lasteffect = false)
        {
            // Same entry check as EnAbilityEffect: a dead character gets no deck bonus and no
            // lacryma abilities.
            CharaData charaData = battleAction.charaData;

            // 死んでたらなにもしない
            if (charaData.DeathFlg)
                return;

            // デバフ時間（0ならすぐに消滅）
            int n = 0;


            //マジック
            if (eBATTLE_TIMING == EBATTLE_TIMING.WAVE_START)
            {
                // At wave start the character's master entry supplies its deck bonuses. Each bonus
                // whose CardCount is at most the number of magic cards in the current lacryma, and
                // whose deck-bonus type is MP, fires AB_MAGE_DECKBONUS: CardCount 5 with 6 magic
                // cards qualifies, but with 4 magic cards it does not. Each qualifying entry fires
                // on its own, so two such entries show two banners and apply the buffs twice.
                foreach (DeckBosnuTable d in GameManager.Ins.charaMaster.Charas.Find(c => c.ID == charaData.PlayerData.eCHARAID).DECKBONUSs)
                {
                    if (d.CardCount <= charaData.PlayerData.currentLacryma.MagicList.Count &&
                        GameManager.Ins.deckBonusMaster.DBs.Find(de => de.ID == d.eDECKBONUSID).TYPE == EDECKBONUSTYPE.MP)
                    {
                        Debug.Log("デッキボーナススキル発動");

                        // アビリティデータ取得
                        Ability ability = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == EABILITID.AB_MAGE_DECKBONUS);

                        var bcharactionmanagervariable = GameManager.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable;

                        string resultText = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, EABILITID.AB_MAGE_DECKBONUS.ToString());

                        // アビリティバナー表示
                        AM.ShowAbiltyData showAbiltyData = new AM.ShowAbiltyData();
                        showAbiltyData.eABILITID = EABILITID.AB_MAGE_DECKBONUS;
                        showAbiltyData.bcuistatus = bchar.GetComponent<AM.BattleActionManager>().BCUIStatus;
                        battleAction.PopAbilityMessage(showAbiltyData);

                        // 発動アビリティ
                        if (ability.eVALUTYPE == EABILITYTYPE.BUFF)
                        {
                            foreach (BuffDebuffIndividualData buf in ability.ABILITY_BUFF_DATAS.eBUFFDEBUFFIDs)
                            {
                                // Nothing before this loop changes n, so deck-bonus buffs are
                                // always set with 0 as the last argument, whatever their ENDTYPE.
                                battleAction.SetBuffDebuff(buf, battleAction.gameObject, 20, null, n);
                            }
                        }
                    }
                }
            }


            // ラクリマに入っているアビスキルIDでループ
            foreach (EABILITID aBILITID in charaData.PlayerData.currentLacryma.AbilityIds)
            {
                // アビリティデータ取得
                Ability ability = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == aBILITID);

                // バフとエネミージャマー以外はスルー
                if (ability.eVALUTYPE != EABILITYTYPE.BUFF && ability.eVALUTYPE != EABILITYTYPE.ENEMY_DEBUFF_ALL)
                    continue;

                // ラスト判定
                if (lasteffect)
                {
                    // Abilities that reach this point are already limited to the BUFF and
                    // ENEMY_DEBUFF_ALL types. lasteffect then splits them: a true call handles
                    // only abilities with LAST set, and a false call handles only the rest. An
                    // ability can therefore fire in only one of the two kinds of call.
                    if (ability.LAST == false)
                        continue;
                }
                else
                {
                    if (ability.LAST)
                        continue;
                }

                // 効果対象のタイミングでなければスキップ
                switch (ability.ABILITY_BUFF_DATAS.eABILITY_ACTIVATION_CONDITION)
                {
                    // マナリソース
                    case EABILITY_ACTIVATION_CONDITION.REDRAW:
                        continue;

                    // 背水の陣
                    case EABILITY_ACTIVATION_CONDITION.CRISIS:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        // This is the same HP-percentage test as in EnAbilityEffect: the ability
                        // fires while the truncated percentage is below CONDITION_VALLUE, for
                        // example 25 against 30.
                        float rate = (float)charaData.currentHp / (float)charaData.Hp * 100;
                        Debug.Log("rate:" + rate + "% VALUE:" + ability.ABILITY_BUFF_DATAS.CONDITION_VALLUE + "%");

                        if (ability.ABILITY_BUFF_DATAS.CONDITION_VALLUE <= (int)rate)
                            continue;

                        break;

                    // ウェーブスタート
                    case EABILITY_ACTIVATION_CONDITION.WAVE_START:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.WAVE_START)
                            continue;
                        break;

                    // ブロック時
                    case EABILITY_ACTIVATION_CONDITION.BLOCK:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.BlockFlg == false)
                            continue;
                        break;

                    // 発動時
                    case EABILITY_ACTIVATION_CONDITION.DODGE:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.DodgeFlg == false)
                            continue;
                        break;

                    // クリティカル成功時
                    case EABILITY_ACTIVATION_CONDITION.CRITICAL:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.CriticalFlg == false)
                            continue;
                        break;

                    // ブロック防御無視攻撃時
                    case EABILITY_ACTIVATION_CONDITION.BLOCK_BREAK:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.BlockBreakFlg == false)
                            continue;
                        break;

                    // マジックチェインの発動時
                    case EABILITY_ACTIVATION_CONDITION.MAGIC_CHAIN:

                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.CombChainFlg == false)
                            continue;
                        break;

                    // MP未消費時
                    case EABILITY_ACTIVATION_CONDITION.MP_SAVE:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_END)
                            continue;

                        if (charaData.currentMp == 0)
                            continue;
                        break;

                    // 毒化攻撃時
                    case EABILITY_ACTIVATION_CONDITION.POISON:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.PoisonFlg == false)
                            continue;
                        break;

                    // サマりーされたら発動
                    case EABILITY_ACTIVATION_CONDITION.SUMMON:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START)
                            continue;

                        if (charaData.actionData.SummonFlg == false)
                            continue;
                        break;

                    // エゼキエル発動時
                    case EABILITY_ACTIVATION_CONDITION.EX_ACTION:
                        if (eBATTLE_TIMING != EBATTLE_TIMING.ALL_TURN_START || charaData.actionData.ExActionFlg == false)
                            continue;
                        break;
                }

                Debug.Log("アビリティ発動" + ability.ABILITY_BUFF_DATAS.eABILITY_ACTIVATION_CONDITION.ToString());

                // From here the flow matches the amulet path, except that every fired lacryma
                // ability shows its banner, including enemy-wide ones. The buff target then
                // depends on the ability's value type instead of on its ID.
                var bcharactionmanagervariable = GameManager.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable;

                string resultText = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, ability.ID.ToString());

                // アビリティバナー表示
                AM.ShowAbiltyData showAbiltyData = new AM.ShowAbiltyData();
                showAbiltyData.eABILITID = ability.ID;


                showAbiltyData.bcuistatus = bchar.GetComponent<AM.BattleActionManager>().BCUIStatus;
                battleAction.PopAbilityMessage(showAbiltyData);

                switch (ability.eVALUTYPE)
                {
                    case EABILITYTYPE.BUFF:

                        foreach (BuffDebuffIndividualData buf in ability.ABILITY_BUFF_DATAS.eBUFFDEBUFFIDs)
                        {
                            // The n choice is the same as in EnAbilityEffect: 1 when the buff
                            // master marks the entry EN_DEBUFF, 0 otherwise.
                            if (GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == buf.EBUFFDEBUFFID).ENDTYPE == BU.EENDTYPE.EN_DEBUFF)
                            {
                                //おけのけ
                                n = 1;
                            }
                            else
                            {
                                //せいいき
                                n = 0;
                            }
                            // The buff goes onto the acting character, with 20 as the third
                            // argument and the per-buff n as the last.
                            battleAction.SetBuffDebuff(buf, battleAction.gameObject, 20, null, n);
                        }

                        break;

                    case EABILITYTYPE.ENEMY_DEBUFF_ALL:

                        foreach (BuffDebuffIndividualData buf in ability.ABILITY_BUFF_DATAS.eBUFFDEBUFFIDs)
                        {
                            // Each buff entry is applied to every enemy in turn, so an ability
                            // with two entries touches each living enemy twice.
                            foreach (GameObject b in BattleManager.Ins.BCHARENEMYs)
                            {
                                // Only enemies whose DeathFlg is false are given the debuff.
                                if(b.GetComponent<AM.BattleActionManager>().charaData.DeathFlg == false)
                                {
                                    // This call passes only the buff and the target, without the
                                    // 20 and the n used for self-targeted buffs.
                                    b.GetComponent<AM.BattleActionManager>().SetBuffDebuff(buf, b);
                                }
                            }
                            
                        }

                        break;
                }
            }
        }


        /// <summary>
        /// バーストスキルを探す bchar
        /// </summary>
        /// <param name="charaData"></param>
        /// <returns></returns>
        public Ability GetBurstSkill(CharaData charaData)
        {
            // This stays null when no lacryma ability has one of the summon animation types, and
            // callers then get null back.
            Ability ability = null;
            // ラクリマに入っているアビスキルIDでループ
            foreach (EABILITID aBILITID in charaData.PlayerData.currentLacryma.AbilityIds)
            {
                // IDs missing from the ability master give null and are skipped by the check
                // below.
                Ability ab = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == aBILITID);

                if (ab != null)
                {
                    // The type switch works on the Clone result, and that object is what gets
                    // returned, not the master list entry.
                    Ability tempAbi = ab.Clone();

                    switch (tempAbi.eVALUTYPE)
                    {
                        // 召喚なら
                        case EABILITYTYPE.SUMMON_ATTACK_ANIM:
                        case EABILITYTYPE.SUMMON_SEQUENCE_ANIM:
                        case EABILITYTYPE.SUMMON_SEQUENCE_SMALL_ANIM:
                        case EABILITYTYPE.SUMMON_IMAGE_SWAP_GRAD_ANIM:
                        case EABILITYTYPE.SUMMON_IMAGE_SWAP_FIVESHOT_GRAD_ANIM:
                            // The foreach does not stop at a match. When several summon-type
                            // abilities are in AbilityIds, the last one in the list is the one
                            // returned.
                            ability = tempAbi;
                            break;
                    }
                }
            }

            return ability;
        }
    }
}
