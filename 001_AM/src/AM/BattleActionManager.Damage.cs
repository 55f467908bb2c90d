/*
 * Works out and applies the damage of one hit from this battle character to a target chosen by
 * side and index. CalcDamage builds a CalcDamageData from the attacker, the current magic and the
 * current action-sequence entry. It gets the power from UtilityManager and adds a critical bonus
 * from CalcDamageCritical on the last hit. It then checks copy and dodge on the first hit and
 * hands the final damage to ApplyMagicKind. On the last hit it applies sub kinds, injury damage
 * and special debuffs, and ApplyInjury may trigger the target's death and the end-of-battle
 * animation. State shared between the methods includes _cosHit (current hit number),
 * _currentMagic, _criticalFlg, _intAttackDamage and charaData.
 */
namespace AM
{
    using AUDIO;
    using BU;
    using CHAR;
    using COMDATA;
    using MAGIC;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using GIMMICK;

    public partial class BattleActionManager : MonoBehaviour
    {
        /// <summary>
        /// Returns ApplyMagicKind's result string, or an empty string when the hit is copied or
        /// dodged. WR, DEBUFF_STR and eDAMGETYPE are passed on to ApplyMagicKind and
        /// ApplyMagicKindSub, and eDAMGETYPE is also set to DODGE here on a dodge.
        /// </summary>
        public string CalcDamage(ECHARATYPE TARGETCHARATYPE, int SEQ, ref string WR, ref string DEBUFF_STR, ref EDAMGETYPE eDAMGETYPE)
        {
            // delay is reset to -1 on every call, before any early return.
            delay = -1;
            Debug.Log(string.Format("=> Call {0}() ECHARATYPE {1} SEQ {2}", System.Reflection.MethodInfo.GetCurrentMethod().Name, TARGETCHARATYPE, SEQ));

            var calcBaseDamage = 0;
            var fDamage = 0.0f;
            string ret = "";

            // calcBaseDamage is still 0 at this point, so the attacker's BreakTurn is reset to 0
            // on every call.
            charaData.BreakTurn = calcBaseDamage;
            List<CmdFieldMagicData> calcDamageCmdFieldData = null;

            var weakCrushList = new List<WeakCrush>();
            var weakElementList = new List<WeakElement>();

            // 対象キャラ取得
            CharaData targetCharaData;
            GameObject targetCharaObj;
            // SEQ indexes BCHARs for players and BCHARENEMYs otherwise, so it must be a valid
            // index in the list that matches TARGETCHARATYPE.
            if (TARGETCHARATYPE == ECHARATYPE.PLAYER)
            {
                targetCharaData = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ].GetComponent<BattleActionManager>().charaData;
                targetCharaObj = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ];

            }
            else
            {
                targetCharaData = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].GetComponent<BattleActionManager>().charaData;
                targetCharaObj = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ];
            }

            // cddata carries every input to the UtilityManager power calls and is also passed to
            // CalcDamageCritical, ActionCheck, ApplyMagicKindSub and GetSpecialDebuff. Players and
            // non-players fill different fields.
            var cddata = new CalcDamageData();

            if (charaData.eCHARATYPE == ECHARATYPE.PLAYER)
            {
                int exValue = 0;
                if (_magicSlotData != null)
                    exValue = _magicSlotData.Value;
                List<SpecialMagicEx> specialMagicIces = null;
                int combovalue = 0;
                int Turn = 0;
                int mpCost = 0;
                int battleDamageValue = 0;
                int selectNum = 0;
                int totalSelectNum = 0;
                ExMagic exmagic = new();
                // With an empty ASEQ the defaults above stay (zeros, null lists and a new
                // ExMagic). Otherwise entry _actionControllCount - 1 is read, so
                // _actionControllCount must be between 1 and ASEQ.Count.
                if (ActionCoSEQ.ASEQ.Count != 0)
                {
                    specialMagicIces = ActionCoSEQ.ASEQ[_actionControllCount - 1].specialMagicIces;
                    combovalue = ActionCoSEQ.ASEQ[_actionControllCount - 1].ComboValue;
                    Turn = ActionCoSEQ.ASEQ[_actionControllCount - 1].ElapsedTurn;
                    battleDamageValue = ActionCoSEQ.ASEQ[_actionControllCount - 1].BattleValue;
                    calcDamageCmdFieldData = ActionCoSEQ.ASEQ[_actionControllCount - 1].cmdFieldMagicDatas;
                    mpCost = ActionCoSEQ.ASEQ[_actionControllCount - 1].MpCost;
                    selectNum = ActionCoSEQ.ASEQ[_actionControllCount - 1].SelectNum;
                    totalSelectNum = ActionCoSEQ.ASEQ[_actionControllCount - 1].TotalSelectNum;
                    exmagic = ActionCoSEQ.ASEQ[_actionControllCount - 1].exMagic;
                }

                cddata.charaData = charaData;
                cddata.magicdata = _currentMagic;
                cddata.exvalue = exValue;
                cddata.combovalue = combovalue;
                cddata.specialMagicIces = specialMagicIces;
                cddata.Trun = Turn;
                cddata.MpCost = mpCost;
                cddata.BattleDamageValue = battleDamageValue;
                cddata.BattleDamageFlg = true;
                cddata.CmdFieldMagicDatas = calcDamageCmdFieldData;
                cddata.TotalSelectNum = totalSelectNum;
                cddata.SelectNum = selectNum;
                cddata.TargetCharaData = targetCharaData;
                cddata.exMagic = exmagic;

                // MG_Item00 takes its base power alone, with no battle modifiers. All other magic
                // goes through CalcPowerBattle for the current hit number.
                if (_currentMagic.ID == EMAGICID.MG_Item00)
                {
                    fDamage = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower(_currentMagic);
                }
                else
                {
                    fDamage = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPowerBattle(cddata, _cosHit);
                }

                // The hit-independent overload gives calcBaseDamage. That value, not fDamage,
                // becomes _intAttackDamage and is reported to the gimmick max-card-damage counter.
                calcBaseDamage = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPowerBattle(cddata);

                // The critical check runs only on the last hit of a DAMAGE magic and never for
                // MG_MAGIC_SELF_HARM. For example, with TOTALHIT 3 it runs when _cosHit is 3. The
                // bonus is added to both damage values.
                if (_currentMagic.TOTALHIT == _cosHit && _currentMagic.MAIN_MAGICKIND == EMAGICKIND.DAMAGE && _currentMagic.ID != EMAGICID.MG_MAGIC_SELF_HARM)
                {
                    int critCalcDmg = CalcDamageCritical(cddata, targetCharaObj);
                    fDamage += critCalcDmg;
                    calcBaseDamage += critCalcDmg;
                }
                    
                _intAttackDamage = calcBaseDamage;

                //最大ダメージのカード数をカウント
                SingletonMonoBehaviour<GIMMICK.BattleGimmickManager>.Ins.GimmickCount(GIMMICK.ESPATTACK_CANCELE_TYPE.MAX_CARD_DAMAGE, calcBaseDamage, targetCharaData, COMDATA.EELEMENT.NONE);
            }
            else
            {
                // For non-player attackers only the combo (0), the attacker, the magic, the target
                // and the previous block value are set. Here _intAttackDamage is fDamage truncated
                // to int.
                cddata.combovalue = 0;
                cddata.charaData = charaData;
                cddata.magicdata = _currentMagic;
                cddata.TargetCharaData = targetCharaData;
                cddata.TotalBlockValue = charaData.blockPrm.BlockValuePrev;

                fDamage = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPowerBattle(cddata, _cosHit);

                if (_currentMagic.TOTALHIT == _cosHit && _currentMagic.MAIN_MAGICKIND == EMAGICKIND.DAMAGE)
                {
                    fDamage += CalcDamageCritical(cddata, targetCharaObj);
                }
                _intAttackDamage = (int)fDamage;
            }

            // 割合ダメージ魔法は対象のHPから算出
            if (_currentMagic.PER_FLG)
            {
                // Percentage magic replaces the computed damage, critical bonus included, with a
                // share of the target's Hp. For example, Hp 2000 and base power 15 give 300.
                // _intAttackDamage keeps the earlier value.
                int basePower = 0;
                basePower = _utilityManager.CalcBasePower(_currentMagic);
                fDamage = targetCharaData.Hp * (float)basePower / 100;
            }

            // ///////////////////////////
            // 以下ダメージ計計算後
            // ///////////////////////////

            // ///////////////////////////
            // ダメージ攻撃を回避する判定
            // ///////////////////////////

            if (_cosHit == 1)
            {
                //コピー判定
                if (targetCharaData.BuffDEBuffs.FindIndex(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.COPY) != -1)
                {
                    // Copy and dodge are checked only when _cosHit is 1. A COPY buff cancels an
                    // ATTACK-type magic from the other side: the first COPY entry's TURN is
                    // zeroed, and every entry whose TURN is 0 is removed. The target is then
                    // flagged as dodged and an empty string is returned, so no damage is applied.
                    if (charaData.eCHARATYPE != targetCharaData.eCHARATYPE && _currentMagic.TYPE == EMAGICTYPE.ATTACK)
                    {
                        StartCoroutine(CoHitStop(0.025f));
                        Battle_Effect_Mikiri(targetCharaObj, targetCharaData);

                        foreach (var bd in targetCharaData.BuffDEBuffs)
                        {
                            if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.COPY)
                            {
                                bd.TURN = 0;
                                break;
                            }
                        }
                        targetCharaData.BuffDEBuffs.RemoveAll(bd => bd.TURN == 0);
                        targetCharaData.dodgePrm.DodgeFlg = true;
                        return ret;
                    }
                }

                // The dodge result is stored on the target. Later hits of the same magic do not
                // recompute it here and read the flag as the first hit left it.
                targetCharaData.dodgePrm.DodgeFlg = CheckDodgeAction(targetCharaData, _currentMagic.IGNORE_GUARD_DODGE);
                if (targetCharaData.dodgePrm.DodgeFlg)
                {
                    eDAMGETYPE = EDAMGETYPE.DODGE;

                    // 回避演出
                    StartCoroutine(CoHitStop(0.025f));
                    Battle_Effect_Dodge(targetCharaObj, targetCharaData);

                    // The largest DODGE_STAY value is the chance to keep one DODGE buff. check is
                    // the largest TURN among DODGE entries.
                    if (targetCharaData.BuffDEBuffs.FindIndex(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DODGE_STAY) != -1)
                    {
                        var rate = targetCharaData.BuffDEBuffs.Where(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DODGE_STAY).Max(b => b.Value);
                        var check = targetCharaData.BuffDEBuffs.Where(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DODGE).Max(b => b.TURN);

                        // The roll needs check above 1. For example, with rate 0.3 and check 2, a
                        // roll below 0.3 keeps the DODGE entry with TURN 2. A check of 1, or a
                        // failed roll, zeroes every DODGE entry.
                        if (check > 1 && CALBETECRandom.Range(0f, 1f) < rate)
                        {
                            var check2 = false;
                            foreach (var bd in targetCharaData.BuffDEBuffs.Where(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DODGE))
                            {
                                if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DODGE)
                                {
                                    if (check2)
                                    {
                                        bd.TURN = 0;
                                    }
                                    else
                                    {
                                        // check2 keeps only the first entry with the largest TURN,
                                        // even when several DODGE entries share it. Every other
                                        // DODGE entry is zeroed.
                                        if (bd.TURN == check)
                                        {
                                            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_twinkl);
                                            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.FocusFx, targetCharaObj.transform, _battleActionManagerVariable.CriticalFxPosOffset);

                                            // Shows the DODGE_STAY buff name as a popup over the
                                            // target through the target's own BattleActionManager.
                                            StartCoroutine(
                                                targetCharaObj.GetComponent<BattleActionManager>().PopOther(
                                                    TARGETCHARATYPE,
                                                    SEQ,
                                                    SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + EVALUTYPE_BUFFDEBUFF.DODGE_STAY),
                                                    EMAGICKIND.NONE,
                                                    0,
                                                    _battleActionManagerVariable.PopTextAjustY,
                                                    1.8f,
                                                    26,
                                                    0.05f
                                                )
                                            );

                                            check2 = true;
                                        }
                                        else
                                        {
                                            bd.TURN = 0;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (var bd in targetCharaData.BuffDEBuffs)
                            {
                                if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DODGE)
                                {
                                    bd.TURN = 0;
                                }
                            }
                        }
                    }
                    //「ストーンフォーム」の条件に合致しない場合、状態異常「回避」を除去
                    else
                    {
                        // Without DODGE_STAY, a dodge consumes every DODGE entry.
                        foreach (var bd in targetCharaData.BuffDEBuffs)
                        {
                            if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DODGE)
                            {
                                bd.TURN = 0;
                            }
                        }
                    }

                    // Entries are marked with TURN 0 inside the loops and removed only here,
                    // because removing from a List while a foreach runs over it throws.
                    targetCharaData.BuffDEBuffs.RemoveAll(bd => bd.TURN == 0);

                    // actionData.DodgeFlg is set next to dodgePrm.DodgeFlg, which the early return
                    // below reads.
                    targetCharaData.actionData.DodgeFlg = true;

                }
            }

            // ////////////////////
            // 回避被弾判定終了
            // ////////////////////

            if (targetCharaData.dodgePrm.DodgeFlg)
            {
                // The empty string skips ApplyMagicKind, effects, sub kinds, injury and special
                // debuffs.
                return ret;
            }

            // The main magic kind is applied with the final fDamage. Its result goes to
            // ApplyInjury, which does nothing when the result is "0".
            ret = ApplyMagicKind(TARGETCHARATYPE, SEQ, ref WR, ref DEBUFF_STR, ref eDAMGETYPE, fDamage, _currentMagic.MAIN_MAGICKIND);

            // CalcDamageCritical sets _criticalFlg. This method only reads it to play the critical
            // effect.
            if (_criticalFlg)
            {
                Battle_Effect_Critical(targetCharaObj);
            }

            // Follow-up effects run on the last hit, or on every call when TOTALHIT is 0.
            if (_cosHit == _currentMagic.TOTALHIT || _currentMagic.TOTALHIT == 0)
            {

                if (_currentMagic.SUB_KIND_SELF_FX.Fx != null)
                {
                    SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(
                        _currentMagic.SUB_KIND_SELF_FX.Fx,
                        gameObject.transform,
                        _currentMagic.SUB_KIND_SELF_FX.Vector3
                        );
                }

                // ActionCheck gets the combo value, which is always 0 for non-player attackers.
                ActionCheck(targetCharaData, cddata.combovalue);

                // 魔法種別の一部だけ敵に対してかける ice
                ApplyMagicKindSub(TARGETCHARATYPE, SEQ, ref WR, ref DEBUFF_STR, ref eDAMGETYPE, fDamage, _currentMagic.MAGICKINDs, cddata);

                ApplyInjury(targetCharaData, targetCharaObj, ret);

                // 特殊魔法効果を付与 ice
                if (cddata.specialMagicIces != null && cddata.specialMagicIces.Count > 0)
                {
                    // GetSpecialDebuff picks a debuff from cddata and _intAttackDamage. It is
                    // applied only when an actual debuff ID comes back and the main kind is
                    // DAMAGE, and it lasts the number of turns given by GetAbilityDebuffTurn.
                    BuffDebuffIndividualData spbd = SingletonMonoBehaviour<UtilityManager>.Ins.GetSpecialDebuff(cddata, _intAttackDamage);
                    if(spbd.EBUFFDEBUFFID != EBUFFDEBUFFID.BD_NONE && _currentMagic.MAIN_MAGICKIND == EMAGICKIND.DAMAGE)
                    {
                        int at = SingletonMonoBehaviour<UtilityManager>.Ins.GetAbilityDebuffTurn(charaData);

                        //スキルを付与
                        SetBuffDebuff(spbd, targetCharaObj, turn: at);

                        //ライオンハートの効果
                        if (spbd.EBUFFDEBUFFID == EBUFFDEBUFFID.BD_THUNDER && IsELECCHARGE())
                        {
                            // Because && short-circuits, IsELECCHARGE runs, and the charge is
                            // consumed, only for BD_THUNDER. When a charge is found, the same
                            // debuff is applied a second time.
                            SetBuffDebuff(spbd, targetCharaObj, turn: at);
                        }

                        // Enemy targets offset the effect by half their FX adjust values. Player
                        // targets use a zero offset.
                        var aryY = 0f;
                        var arxX = 0f;
                        if (targetCharaData.eCHARATYPE == ECHARATYPE.ENEMY)
                        {
                            aryY = targetCharaData.enemyData.FXadjustY;
                            arxX = targetCharaData.enemyData.FXadjustX;
                        }

                        // The master entry with the same ID supplies the reflect effect and sound.
                        var bd = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == spbd.EBUFFDEBUFFID);

                        SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(bd.EFFECT_REFLECT, targetCharaObj.transform, new Vector3(arxX / 2, aryY / 2));

                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(bd.SE_REFLECT);
                    }
                }

            }

            if (charaData.eCHARATYPE == ECHARATYPE.PLAYER)
            {
                Debug.Log("ヘイト値更新: キャラ:" + charaData.PlayerData.eCHARAID.ToString() + "ヘイト値:" + charaData.Hate.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Looks up the attacker's own buffs by BD_ELECCHARGE. When one is found it is consumed
        /// through ClearFastBuff with the ELECCHARGE value type, an effect and sound play, and true
        /// is returned. Otherwise nothing changes and false is returned.
        /// </summary>
        private bool IsELECCHARGE()
        {
            if (charaData.BuffDEBuffs.Count(b => b.ID == EBUFFDEBUFFID.BD_ELECCHARGE) > 0)
            {
                ClearFastBuff(EVALUTYPE_BUFFDEBUFF.ELECCHARGE, charaData);

                SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.ElecChargeFx, gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_thunder_m);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Does nothing when the target is the attacker itself, when the target dodged, or when the
        /// main kind returned "0". Otherwise every INJURY buff subtracts its Value from currentHp.
        /// The value type comes from the master entry with the buff's ID, not from the buff itself.
        /// </summary>
        private void ApplyInjury(CharaData targetCharaData, GameObject targetCharaObj, string ret)
        {
            Debug.Log(string.Format("=> Call {0}() eCHARATYPE {1} ret {2}", System.Reflection.MethodInfo.GetCurrentMethod().Name, targetCharaData.eCHARATYPE, ret));

            if (targetCharaData == charaData)
            {
                return;
            }

            if (targetCharaData.dodgePrm.DodgeFlg)
            { 
                return;
            }

            if (ret == "0")
            { 
                return;
            }

            targetCharaData.BuffDEBuffs.ForEach(bd =>
            {
                if (SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == bd.ID).vALUTYPE == EVALUTYPE_BUFFDEBUFF.INJURY)
                {
                    // HP is floored at 0. For example, currentHp 50 with INJURY buffs of 20 and 40
                    // goes to 30 and then to 0, and both values pop up.
                    if (targetCharaData.currentHp > (int)bd.Value)
                    {
                        targetCharaData.currentHp -= (int)bd.Value;
                    }
                    else
                    {
                        targetCharaData.currentHp = 0;
                    }

                    StartCoroutine(WaitPopDamage(targetCharaObj, bd.Value.ToString(), EMAGICKIND.DMG_INJURY, 0.15f));
                    SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.InjuryFX, targetCharaObj.transform, _battleActionManagerVariable.DebuffBlockPosOffset);
                }
            });

            // 死ぬ
            if (!targetCharaData.DeathFlg)
            {
                // Death handling runs only for a target not yet marked dead whose HP is exactly 0.
                // This includes a target brought to 0 by the main hit when it has no injury buffs.
                if (targetCharaData.currentHp == 0)
                {
                    if (targetCharaData.eCHARATYPE == ECHARATYPE.ENEMY)
                    {
                        // An enemy death sets _targetChangeFlg on the attacker.
                        _targetChangeFlg = true;
                    }

                    targetCharaObj.GetComponent<BattleActionManager>().DoDeath();

                    // The live lists are refreshed before LiveEnemySEQs is counted, so the kill
                    // just made is taken into account.
                    SingletonMonoBehaviour<BattleManager>.Ins.UPDLiveSEQ();

                    if (SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Count == 0)
                    {
                        // When no enemies remain on the last wave, slow motion starts and the
                        // attacker's animator is reset and sent the "ready" trigger.
                        if (SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.WaveCount == SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.WaveAll)
                        {
                            Debug.Log("Call Ready");
                            StartCoroutine(SingletonMonoBehaviour<BattleManager>.Ins.WaitSlow(true, 0.1f, 0.2f, 0.1f));

                            ResetTriggers(GetComponent<Animator>());

                            gameObject.GetComponent<Animator>().SetTrigger("ready");
                        }
                    }
                }
            }
        }


        // クリティカル判定を行う
        // 回避判定とは別に行うため、引き数としてCalcDamageDataを渡す
        private int CalcDamageCritical(CalcDamageData calcDamageData, GameObject targetobj)
        {
            // Returns only the extra damage a critical adds, not the total, and 0 when there is no
            // critical. It also consumes the buffs that force or boost it.
            int criticalVal = 0;        //クリティカル値を0と定義
            int DamageCritical = 0;     //クリティカル計算の元になるダメージ

            // 基礎値 * (クリティカル率 , クリティカル保証)
            float CriticalBuffProb = _currentMagic.CRITICAL_PROB + charaData.GetCriticalProb();    // 基礎クリティカル確率とステータスの合算値
            float StarChantRate = 1f;   // 祈りによる値

            if (_currentMagic.ID == EMAGICID.MG_SummonSajitarius_1)      //ゾディアークカードの場合のみ、祈りバフの有無により確率を変動させる
            {
                if (charaData.BuffDEBuffs.FindIndex(bd => bd.ID == BU.EBUFFDEBUFFID.BD_STAR_CHANT) != -1)
                {
                    // The STAR_CHANT buff's Value, converted to int, becomes the multiplier and
                    // the buff is consumed. For example, a probability of 0.1 with value 3 becomes
                    // 0.3.
                    StarChantRate = (int)charaData.BuffDEBuffs.Find(bd => bd.ID == EBUFFDEBUFFID.BD_STAR_CHANT).Value;       //祈りによる影響値を参照
                    ClearFastBuff(EVALUTYPE_BUFFDEBUFF.STAR_CHANT, charaData);
                    SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.StarChantFx, gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl);
                }
            }

            if (StarChantRate != 1f)
            {
                CriticalBuffProb = CriticalBuffProb * StarChantRate;     //クリティカル確率にバフを乗算
                Debug.Log("祈りによってクリティカル確率上昇！:" + CriticalBuffProb);
            } 

            // The roll is drawn before the forced-critical checks and is used only in the
            // probability part of the condition below.
            float rnd = CALBETECRandom.Range(0f, 1f);
            Debug.Log("クリティカル CriticalBuffProb " + CriticalBuffProb + "rnd :" + rnd + " GetCriticalProb :" + charaData.GetCriticalProb() + "CRITICAL_PROB " + _currentMagic.CRITICAL_PROB);

            var frostbiteCritical = false;
            var critWithDivordCry = false;

            // 凍結クリティカル
            if (calcDamageData.TargetCharaData.BuffDEBuffs.FindIndex(b => b.ID == BU.EBUFFDEBUFFID.BD_FROSTBITE) != -1)
            {
                // A FROSTBITE debuff on the target forces a critical and is consumed. The ice
                // effect is offset by half the enemy's FX adjust values.
                var aryY = 0f;
                var arxX = 0f;
                if (calcDamageData.TargetCharaData.eCHARATYPE == ECHARATYPE.ENEMY)
                {
                    aryY = calcDamageData.TargetCharaData.enemyData.FXadjustY;
                    arxX = calcDamageData.TargetCharaData.enemyData.FXadjustX;
                }
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_ice_burst_m);
                SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.FrostBiteFx, targetobj.transform, new Vector3(arxX / 2, aryY / 2));

                frostbiteCritical = true;
                ClearFastBuff(EVALUTYPE_BUFFDEBUFF.FROSTBITE, calcDamageData.TargetCharaData);
            }

            // 必ずクリティカル
            if (calcDamageData.charaData.BuffDEBuffs.FindIndex(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.CRITICAL_NEXT) != -1)
            {
                // A CRITICAL_NEXT buff on the attacker also forces a critical and is consumed.
                // Both forcing checks run and consume their buffs even when the other one already
                // applies.
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl);
                SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.CritNextFx, gameObject.transform);
                critWithDivordCry = true;
                ClearFastBuff(EVALUTYPE_BUFFDEBUFF.CRITICAL_NEXT, charaData);
            }

            // && binds tighter than ||, so a critical needs a nonzero probability with a roll at
            // or below it, or either forced flag. A probability of 0 never gives a critical by the
            // roll.
            if (CriticalBuffProb != 0 && rnd <= CriticalBuffProb || frostbiteCritical || critWithDivordCry)
            {

                DamageCritical = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPower(calcDamageData);

                // When CheckMaxBlock holds, the critical flags are set but criticalVal stays 0, so
                // no damage is added.
                if (SingletonMonoBehaviour<UtilityManager>.Ins.CheckMaxBlock(calcDamageData))
                {
                    _criticalFlg = true;
                    charaData.actionData.CriticalFlg = true;
                    
                }
                else
                {
                    //	クリティカルダメージ：(与ダメージ * クリティカルの定数)
                    float _CritVal = SingletonMonoBehaviour<UtilityManager>.Ins.CalcCriticalUp(_systemVariableMaster.SystemPrm.CriticalDamageMultiplier, charaData);

                    // A frostbite critical adds the magic's ANTIFROSTBITE EX_VALUE_F to the
                    // multiplier.
                    if (frostbiteCritical)
                    {
                        //凍結耐性の乗算エフェクトがあったら
                        var bmfb = _currentMagic.MAGICKINDs.FindIndex(mk => mk.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIFROSTBITE);
                        if (bmfb != -1)
                        {
                            _CritVal += _currentMagic.MAGICKINDs.Find(mk => mk.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIFROSTBITE).EX_VALUE_F;
                           
                        }
                    }

                    // 切り上げ処理
                    criticalVal = (int)System.Math.Ceiling(DamageCritical * _CritVal);

                    // 全体ダメージから元ダメージ分を引くことで、クリティカル加算分のみを取り出す。
                    criticalVal -= DamageCritical;

                    // For example, a base of 100 with multiplier 1.5 gives ceil(150) - 100 = 50.
                    // With an extra 0.5 from frostbite it gives 200 - 100 = 100.
                    Debug.Log("クリティカルダメージ :" + criticalVal + " 元ダメージ:" + DamageCritical);
                    // The critical flags are set only when the bonus is nonzero, so a multiplier
                    // of exactly 1 gives neither damage nor flags.
                    if (criticalVal != 0)
                    {
                        _criticalFlg = true;
                        charaData.actionData.CriticalFlg = true;
                        
                    }
                }
            }

            // The caller adds this bonus to the hit's damage.
            return criticalVal;
        }
    }
}
