/*
 * Applies one hit of the current magic to a single target, which is picked by side and SEQ from
 * BattleManager's character lists, and branches on the magic kind: damage, HP heal, MP heal,
 * resurrection, block grant, text-only or gimmick. The damage path runs guard magic, the halving
 * buffs, block absorption, HP subtraction, counters, animation and camera shake in that order.
 * After the switch, the amount feeds the attacker's Hate, and a target left at 0 HP goes through
 * DoDeath, a live-list refresh and possibly the final-wave ending. The method reads per-action
 * state set elsewhere, such as _currentMagic, _cosHit, _criticalFlg and the guard fields.
 * CheckDodgeAction is a separate roll of a random value against the target's summed dodge buffs.
 */
using AUDIO;
using BU;
using CHAR;
using COMDATA;
using DamageNumbersPro;
using DG.Tweening;
using GIMMICK;
using MAGIC;
using SYS;
using TMPro;
using UnityEngine;

namespace AM
{
    public partial class BattleActionManager : MonoBehaviour
    {
        /// <summary>  
        /// ダメージ適応処理  
        /// </summary>  
        private string ApplyMagicKind(ECHARATYPE TARGETCHARATYPE, int SEQ, ref string WR, ref string DEBUFF_STR, ref EDAMGETYPE eDAMGETYPE, float iret, EMAGICKIND eMAGICKIND)
        {

            Debug.Log(string.Format("=> Call ApplyMagicKind() eMAGICKIND {0} TARGETCHARATYPE {1}", eMAGICKIND, TARGETCHARATYPE));
            int restMp = 0;
            // Stays empty unless a DMG, HEAL, HEAL_MP or BLOCK branch runs on a living target, so
            // RESURRECTION, TEXT_ONLY, GIMMICK and dead targets return "".
            string retInt = "";


            // restMp is not changed before this line, so the acting character's BreakTurn is set
            // to 0 on every call.
            charaData.BreakTurn = restMp;

            // ガード魔法の倍率
            float guardMagnification = -1f;

            CharaData targetCharaData;
            GameObject targetGameObject;

            // PLAYER targets come from BCHARs and every other side from BCHARENEMYs, both indexed
            // by SEQ, so SEQ must be a valid index into the chosen list.
            if (TARGETCHARATYPE == ECHARATYPE.PLAYER)
            {
                targetCharaData = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ].GetComponent<BattleActionManager>().charaData;
                targetGameObject = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ];
            }
            else
            {
                targetCharaData = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].GetComponent<BattleActionManager>().charaData;
                targetGameObject = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ];
            }

            BattleActionManager battleActionManager;
            string retStr;

            // DM側 ダメージ計算
            switch (eMAGICKIND)
            {
                //--------------------------------------------------------
                //ダメージ系
                case EMAGICKIND.DMG:
                    // A dead target skips the whole damage branch, but iret keeps its incoming
                    // value and is still added to Hate after the switch.
                    if (targetCharaData.DeathFlg == false)
                    {
                        // The damage type starts from the magic's own type, and the guard logic
                        // below may replace it with GURD.
                        eDAMGETYPE = _currentMagic.EDAMGETYPE;

                        //ガード魔法発動

                        // is guard ?
                        if (_guardMagicSuccessFlg == true)
                        {
                            // 防御側の
                            var guardmagic = _guardMagicGameObject.GetComponent<BattleActionManager>().charaData.GuardMagic;

                            // カウンターのエフェクト表示とサウンド
                            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.ParryFx, _guardMagicGameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
                            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_sword_hit_m);
                            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_twinkl);
                            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_body_metal);

                            // Parry_1 also gives the guarding character a BD_ATTACK_S buff (value
                            // 3, turn 1) and pops the parry name on the PLAYER side at that
                            // character's SEQ.
                            if (guardmagic.ID == EMAGICID.MG_Parry_1)
                            {
                                BuffDebuffIndividualData bf = new BuffDebuffIndividualData();
                                var BuffTurn = SingletonMonoBehaviour<UtilityManager>.Ins.GetAbilityBuffTurn(_guardMagicGameObject.GetComponent<BattleActionManager>().charaData);
                                bf.EBUFFDEBUFFID = EBUFFDEBUFFID.BD_ATTACK_S;
                                bf.VALUE = 3;
                                bf.TURN = 1;

                                SetBuffDebuff(bf, _guardMagicGameObject, 0, null, BuffTurn, 0);
                                StartCoroutine(PopOther(ECHARATYPE.PLAYER, _guardMagicGameObject.GetComponent<BattleActionManager>().charaData.SEQ, SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, EMAGICID.MG_Parry_1.ToString()), EMAGICKIND.NONE, 0.2f, 5f));
                            }
                            // SOLOGUARD covers every target of a single-target magic, but covers
                            // only the target whose SEQ equals GuardSeq when the magic is ranged;
                            // MULUTGUARD covers any target. The guard's ID must exist in
                            // _magicMaster, because the Find result is dereferenced.
                            if (guardmagic.eGUARDEFFECTRANGE == EGUARDEFFECTRANGE.SOLOGUARD)
                            {
                                if (_currentMagic.RANGE == true)
                                {
                                    if (guardmagic.GuardSeq == SEQ)
                                    {
                                        eDAMGETYPE = EDAMGETYPE.GURD;
                                        guardMagnification = _magicMaster.MAGICs.Find(mg => mg.ID == guardmagic.ID).MAG;
                                    }
                                }
                                else
                                {
                                    eDAMGETYPE = EDAMGETYPE.GURD;
                                    guardMagnification = _magicMaster.MAGICs.Find(mg => mg.ID == guardmagic.ID).MAG;
                                }
                            }
                            else if (guardmagic.eGUARDEFFECTRANGE == EGUARDEFFECTRANGE.MULUTGUARD)
                            {
                                eDAMGETYPE = EDAMGETYPE.GURD;
                                guardMagnification = _magicMaster.MAGICs.Find(mg => mg.ID == guardmagic.ID).MAG;
                            }
                            // ダメージ減算
                            if (guardMagnification != -1f)
                            {
                                iret /= 2;
                            }
                        }


                        // バリア・ウォーターカーテン
                        if (targetCharaData.BuffDEBuffs.FindIndex(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.AEGISHRLF_ONCE) != -1)
                        {
                            iret /= 2;
                            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_body_metal);
                            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.AEGISHRLF_ONCEFx, targetGameObject.transform);
                            ClearFastBuff(BU.EVALUTYPE_BUFFDEBUFF.AEGISHRLF_ONCE, targetCharaData);
                        }
                        if (targetCharaData.BuffDEBuffs.FindIndex(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.WATERHRLF_ONCE) != -1)
                        {
                            iret /= 2;
                            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_vanish);
                            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.WATERHRLF_ONCEFx, targetGameObject.transform);
                            ClearFastBuff(BU.EVALUTYPE_BUFFDEBUFF.WATERHRLF_ONCE, targetCharaData);
                        }
                        if (targetCharaData.BuffDEBuffs.FindIndex(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.WATERHRLF) != -1)
                        {
                            iret /= 2;
                            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_vanish);
                            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.WATERHRLFFx, targetGameObject.transform);
                        }

                        //ダメージを適応させる前に防御アップシールドを減らす
                        if (!_currentMagic.BLOCK_PENETRATION_FLG && targetCharaData.blockPrm.BlockValue != 0)
                        {
                            int save = targetCharaData.blockPrm.BlockValue;
                            // Casting to int drops the fraction, so 12.5 damage takes 12 from the
                            // block.
                            targetCharaData.blockPrm.BlockValue -= (int)iret;

                            // prevReciveBlockDamage records what the block actually absorbed: with
                            // block 30 and 50 damage it gains 30, and with block 30 and 10 damage
                            // it gains 10.
                            if (targetCharaData.blockPrm.BlockValue <= 0)
                            {
                                targetCharaData.prevReciveBlockDamage += save;
                            }
                            else
                            {
                                targetCharaData.prevReciveBlockDamage += (int)iret;
                            }
                            targetCharaData.blockPrm.BlockValueFlg = true;
                            // The original block value is subtracted, so block 30 against 50
                            // damage leaves 20 for HP, and block 30 against 10 damage gives -20,
                            // which is clamped to 0.
                            iret -= save;
                            if (iret < 0)
                            {
                                iret = 0;
                            }

                            // ブロック値が0になったら
                            if (targetCharaData.blockPrm.BlockValue <= 0)
                            {
                                // プレイヤーかエネミーかで変える
                                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.BATTLE_GUARD_BREAK);
                                // The break effect prefab depends on the target's side and is
                                // parented to the target at its local origin.
                                GameObject b;
                                if (targetCharaData.eCHARATYPE == ECHARATYPE.ENEMY)
                                {
                                    b = Instantiate(_blockBreakFxPrefabE);
                                }
                                else
                                {
                                    b = Instantiate(_blockBreakFxPrefab);
                                }
                                b.transform.SetParent(targetGameObject.transform);
                                b.transform.localPosition = Vector3.zero;
                                b.GetComponent<ParticleSystem>().Play();

                                // 初期化
                                targetCharaData.blockPrm.BlockValue = 0;
                            }
                            else
                            {

                                // 相手側にGUARD表示
                                StartCoroutine(targetGameObject.GetComponent<BattleActionManager>().PopOther(TARGETCHARATYPE, SEQ, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_BLCOK), EMAGICKIND.BLOCK, 0.0f, _battleActionManagerVariable.PopTextAjustY));
                                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.BATTLE_GUARD);

                                // 戦闘者を後ろに動かして、SEを鳴らす
                                targetGameObject.GetComponent<BattleActionManager>().Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER, 20, 40);

                                // 防御側の時、防御イベント
                                // 防御SEを鳴らすのも兼ねて、
                                GameObject a = Instantiate(_blockFxPrefab);
                                a.transform.SetParent(targetGameObject.transform);
                                a.transform.localPosition = Vector3.zero;
                                a.GetComponent<ParticleSystem>().Play();
                            }
                        }

                        // The returned string is the truncated final damage after guard, halving
                        // and block.
                        retStr = ((int)iret).ToString();

                        retInt = retStr;

                        // blockを得る場合
                        if (_currentMagic.MAGICKINDs.FindIndex(m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ATK_GET_BLOCK) != -1 && iret > 0)
                        {
                            charaData.blockPrm.BlockValue += (int)iret;
                            charaData.blockPrm.BlockFlg = true;
                            string strss = "+" + iret.ToString();
                            StartCoroutine(PopOther(charaData.eCHARATYPE, charaData.SEQ, strss, EMAGICKIND.BLOCK, 0, (_battleActionManagerVariable.PopTextAjustY - 5.0f)));

                            // ブロック表示
                            strss = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_BLCOK);
                            StartCoroutine(PopOther(charaData.eCHARATYPE, charaData.SEQ, strss, EMAGICKIND.BLOCK, 0, _battleActionManagerVariable.PopTextAjustY + _battleActionManagerVariable.PopTextAjustYNext));
                        }

                        // _totalDmg accumulates across every hit of the action.
                        _totalDmg += (int)iret;
                        // ヒットカウンターの更新
                        if (charaData.eCHARATYPE == ECHARATYPE.PLAYER && BUIHitCounter != null)
                        {
                            bool IsMagicChain = SingletonMonoBehaviour<BattleManager>
                                .Ins
                                .TempBattleData
                                .magicChainCounter
                                .HasOtherCounts(charaData.PlayerData.eCHARAID);

                            BUIHitCounter.GetComponent<BUIHitCounterManager>().UpdateHitcounter((int)iret, ActionCoSEQ.ASEQ[_actionControllCount - 1].ComboSuccessFlag, _criticalFlg, IsMagicChain);
                        }

                        // A single-target magic animates only if the target still has HP before
                        // this hit is subtracted; a ranged magic animates every time.
                        if (_currentMagic.RANGE == false)
                        {
                            if (targetCharaData.currentHp != 0)
                            {
                                DamageAnimation(targetCharaData, targetGameObject);
                            }
                        }
                        else
                        {
                            DamageAnimation(targetCharaData, targetGameObject);
                        }

                        //画面揺れ設定
                        if (TARGETCHARATYPE == ECHARATYPE.PLAYER && iret > 0)
                        {
                            if (targetCharaData.currentHp <= iret)
                            {
                                ShakeCamera(0.6f, 70, 60);
                            }
                            else if (((float)iret / (float)targetCharaData.Hp) > 0.3f)
                            {
                                ShakeCamera(0.5f, 80, 50);
                                ShakeCamera(0.5f, 50, 30);
                            }
                        }

                        //HP計算
                        if (_currentMagic.TOTALHIT > _cosHit)
                        {
                            if (targetCharaData.currentHp > iret)
                            {
                                targetCharaData.currentHp -= (int)iret;
                            }
                            else
                            {
                                targetGameObject.GetComponent<BattleActionManager>().DEATHFLG = true;
                                targetCharaData.currentHp = 1;
                                Debug.Log("オーバーキル！");
                            }
                        }
                        else
                        {
                            if (targetCharaData.currentHp > iret)
                            {
                                targetCharaData.currentHp -= (int)iret;
                            }
                            else
                            {
                                targetCharaData.currentHp = 0;
                            }
                        }

                        // Gimmick counters receive one hit and the truncated damage for this
                        // target.
                        BattleGimmickManager.Ins.GimmickCount(ESPATTACK_CANCELE_TYPE.HIT_NUM, 1, targetCharaData, EELEMENT.NONE);
                        BattleGimmickManager.Ins.GimmickCount(ESPATTACK_CANCELE_TYPE.DAMAGE, (int)iret, targetCharaData, EELEMENT.NONE);

                        // On the final hit, a target marked by an earlier lethal hit is forced to
                        // 0 HP even if this hit was small.
                        if (targetGameObject.GetComponent<BattleActionManager>().DEATHFLG && _currentMagic.TOTALHIT == _cosHit)
                        {
                            targetCharaData.currentHp = 0;
                        }

                        targetCharaData.prevReciveAttackCount += 1;
                        if (targetCharaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                        {
                            Debug.Log("攻撃されたキャラ :" + targetCharaData.PlayerData.eCHARAID.ToString() + " ダメージ量" + retStr.ToString() + "ヒット数" + _cosHit.ToString());
                        }
                        else
                        {
                            Debug.Log("攻撃されたキャラ :" + targetCharaData.enemyData.eENEMYID.ToString() + " ダメージ量" + retStr.ToString() + "ヒット数" + _cosHit.ToString());
                        }

                        // 蘇生無効のアクションで倒したとき
                        if (targetCharaData.currentHp == 0)
                        {
                            if (_currentMagic.MAGICKINDs.FindIndex(k => k.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.ANTIUNDEAD) != -1)
                            {
                                if (targetCharaData.BuffDEBuffs.FindIndex(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.UNDEAD) != -1)
                                {
                                    // 蘇生を消す
                                    targetCharaData.BuffDEBuffs.RemoveAll(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.UNDEAD);
                                }
                            }
                        }
                    }
                    break;
                //--------------------------------------------------------
                //回復系
                case EMAGICKIND.HEAL:
                    if (targetCharaData.DeathFlg == false)
                    {
                        //回復処理
                        if (targetCharaData.Hp > targetCharaData.currentHp + (int)iret)
                        {
                            targetCharaData.currentHp += (int)iret;
                        }
                        else
                        {
                            iret = targetCharaData.Hp - targetCharaData.currentHp;
                            targetCharaData.currentHp = targetCharaData.Hp;
                        }
                        retStr = ((int)iret).ToString();
                        retInt = retStr;
                    }
                    break;

                case EMAGICKIND.HEAL_MP:
                    if (targetCharaData.DeathFlg == false)
                    {
                        //回復処理
                        if (CommonData.MaxMP > targetCharaData.currentMp + (int)iret)
                        {
                            targetCharaData.currentMp += (int)iret;
                        }
                        else
                        {
                            iret = CommonData.MaxMP - targetCharaData.currentMp;
                            targetCharaData.currentMp = CommonData.MaxMP;
                        }
                        retStr = ((int)iret).ToString();
                        retInt = retStr;
                    }
                    break;
                //--------------------------------------------------------
                //蘇生
                case EMAGICKIND.RESURRECTION:
                    // Resurrection clamps the amount to 0..9999 and does not check DeathFlg first;
                    // it clears the flag, plays the ready trigger and adds HP up to max.
                    if (iret < 0.0f)
                    {
                        iret = 0.0f;
                    }

                    if (iret > 9999.0f)
                    {
                        iret = 9999.0f;
                    }
                    targetCharaData.DeathFlg = false;
                    targetGameObject.GetComponent<Animator>().SetTrigger("ready");
                    if (targetCharaData.Hp > targetCharaData.currentHp + (int)iret)
                    {
                        targetCharaData.currentHp += (int)iret;
                    }
                    else
                    {
                        targetCharaData.currentHp = targetCharaData.Hp;
                    }
                    // CancelGuardAction runs on this caster's instance, while the terrain effect
                    // is applied again to the revived target's manager.
                    CancelGuardAction();
                    battleActionManager = GetBattleActionManager(targetGameObject);
                    SingletonMonoBehaviour<BattleManager>.Ins.ApplyTerrainEffect(battleActionManager);
                    break;

                //--------------------------------------------------------
                //防御効果付与
                case EMAGICKIND.BLOCK:
                    // Block is added to the target, and the pops are tagged with the magic's
                    // MAIN_MAGICKIND rather than BLOCK, which the pop routine receives as its
                    // kind.
                    if (targetCharaData.DeathFlg == false)
                    {
                        targetCharaData.blockPrm.BlockValue += (int)iret;
                        targetCharaData.blockPrm.BlockFlg = true;

                        // dmg表示-ver2
                        var strss = "+" + iret.ToString();
                        StartCoroutine(PopOther(targetCharaData.eCHARATYPE, targetCharaData.SEQ, strss, _currentMagic.MAIN_MAGICKIND, 0, (_battleActionManagerVariable.PopTextAjustY - 5.0f)));

                        strss = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_BLCOK);
                        StartCoroutine(PopOther(targetCharaData.eCHARATYPE, targetCharaData.SEQ, strss, _currentMagic.MAIN_MAGICKIND, 0, _battleActionManagerVariable.PopTextAjustY + _battleActionManagerVariable.PopTextAjustYNext - 12));
                        retStr = ((int)iret).ToString();
                        retInt = retStr;

                        // For player casters, the block amount counts on the hit counter only when
                        // the current action step succeeded as a combo; the last argument marks it
                        // as a block entry.
                        if (charaData.eCHARATYPE == ECHARATYPE.PLAYER)
                        {
                            bool IsMagicChain = ActionCoSEQ.ASEQ[_actionControllCount - 1].ComboSuccessFlag;
                            if (IsMagicChain)
                            {
                                bool IsOtherMagicChain = SingletonMonoBehaviour<BattleManager>
                               .Ins
                               .TempBattleData
                               .magicChainCounter
                               .HasOtherCounts(charaData.PlayerData.eCHARAID);

                                BUIHitCounter.GetComponent<BUIHitCounterManager>().UpdateHitcounter((int)iret, IsMagicChain, false, IsOtherMagicChain, true);
                            }
                        }
                    }
                    break;
                //--------------------------------------------------
                //TEXTのみ表示（通常魔法で演出的に行いたいときはこっち）
                case EMAGICKIND.TEXT_ONLY:
                    // The screen shakes only when an enemy uses the magic on a player, and only if
                    // the magic enables shaking.
                    if (charaData.eCHARATYPE == ECHARATYPE.ENEMY && TARGETCHARATYPE == ECHARATYPE.PLAYER)
                    {
                        if (_currentMagic.ESHAKEFLG == true)
                        {
                            ShakeCamera(_currentMagic.ESHAKEDURATION, _currentMagic.ESHAKESTRENTGH, _currentMagic.ESHAKEVIBRATION);
                        }
                    }
                    if (_currentMagic.TEXT_ONLY_POP_TEXT_FLG == true)
                    {
                        // The magic's name is popped over the target with the magic's configured
                        // offset, raised by 13 on Y.
                        string strNameKey = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, _currentMagic.ID.ToString());
                        StartCoroutine(targetGameObject.GetComponent<BattleActionManager>().PopOther(TARGETCHARATYPE, SEQ, strNameKey, EMAGICKIND.NONE, 0.0f, 0.0f, 1.8f, 26.0f, 0.05f, null, new Vector3(_currentMagic.TEXT_ONLY_POP_OFFSET.x, _currentMagic.TEXT_ONLY_POP_OFFSET.y + 13.0f)));
                    }
                    break;
                //ギミック魔法
                case EMAGICKIND.GIMMICK:

                    //ギミックマスターがnullや空なら何もしない
                    if (SingletonMonoBehaviour<GameManager>.Ins.gimmickMaster.GIMICKS.Find(g => g.ID == _currentMagic.eGIMICKID) != null)
                    {
                        EBUFFDEBUFFID eBUFFDEBUFFID = GetBUFFDEBUFFID(_currentMagic);
                        // buffDebuff is used for its vALUTYPE below, so a non-NONE ID must exist
                        // in the buff/debuff master.
                        BuffDebuff buffDebuff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(bd => bd.ID == eBUFFDEBUFFID);

                        if (eBUFFDEBUFFID != EBUFFDEBUFFID.BD_NONE)
                        {
                            // Any previous charge effect is destroyed before a new one is created,
                            // so at most one _gimmikFX stays attached to this character.
                            Destroy(_gimmikFX);
                            charaData.GimmikFireFLG = false;
                            _gimmikFX = Instantiate(
                                SingletonMonoBehaviour<GameManager>.Ins
                                .systemVariableMaster.ScreenBattle.BCHARA
                                .BattleActionManagerVariable.GimmickChargeFx
                                );
                            _gimmikFX.transform.SetParent(gameObject.transform);
                            // The height comes from charaData.enemyData, so this branch expects
                            // the caster to be an enemy.
                            _gimmikFX.transform.localPosition = new Vector3(0, charaData.enemyData.FXadjustY / 2);
                            _gimmikFX.GetComponent<ParticleSystem>().Play();

                            string str = "";
                            // SP_ATTACK_CHARGE gets TextMeshPro sprite 1 as its prefix and every
                            // other buff gets sprite 0, followed by the buff's localized name.
                            if (buffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE)
                            {
                                str = "<sprite=1>";
                            }
                            else
                            {
                                str = "<sprite=0>";
                            }
                            str += SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, eBUFFDEBUFFID.ToString());

                            SingletonMonoBehaviour<BattleGimmickManager>.Ins.GimmickTextPop(str,SingletonMonoBehaviour<UtilityManager>.Ins.MakeBuffDebuffDesc(eBUFFDEBUFFID, 0, false, charaData, false));
                            SingletonMonoBehaviour<BattleManager>.Ins.TutorialFirstBossFlg = true;
                        }
                        else
                        {
                            Debug.Log("ギミック魔法のサブカインドにバフデバフ未設定");
                        }
                    }

                    break;
            }

            //ヘイト値
            if (0 < (int)iret)
            {
                charaData.Hate += (int)iret;
            }

            //死亡フラグが経っていなくてターゲットのHPが0
            if (!targetCharaData.DeathFlg && targetCharaData.currentHp == 0)
            {
                if (targetCharaData.eCHARATYPE == ECHARATYPE.PLAYER)
                {
                    Debug.Log(targetCharaData.PlayerData.eCHARAID.ToString() + "はちからつきた！");
                }
                else
                {
                    Debug.Log(targetCharaData.enemyData.Name + "をたおした！");
                    // Defeating an enemy sets _targetChangeFlg.
                    _targetChangeFlg = true;
                }

                bool TARGETALL_FLG = false;

                // The flag passed to DoDeath is true only when the target is the acting character
                // itself.
                if (targetCharaData == charaData)
                {
                    TARGETALL_FLG = true;
                }

                targetGameObject.GetComponent<BattleActionManager>().DoDeath(TARGETALL_FLG, false, false);
                // The live lists are refreshed after DoDeath, so the empty check below sees this
                // death.
                SingletonMonoBehaviour<BattleManager>.Ins.UPDLiveSEQ();

                //全滅していないか
                if (SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Count == 0)
                {
                    // When no enemies are left on the last wave, slow motion starts and the
                    // caster's triggers are reset before its ready trigger, so no queued trigger
                    // overrides it.
                    if (SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.WaveCount == SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.WaveAll)
                    {
                        Debug.Log("Call Ready");
                        StartCoroutine(SingletonMonoBehaviour<BattleManager>.Ins.WaitSlow(true, 0.1f, 0.2f, 0.1f));
                        ResetTriggers(GetComponent<Animator>());
                        gameObject.GetComponent<Animator>().SetTrigger("ready");
                    }
                }
            }
            return retInt;
        }

        /// <summary>
        /// Returns the first buff ID of the first BUFF sub-kind, or BD_NONE when the sub-kind lists
        /// or the buff list are null or empty.
        /// </summary>
        private EBUFFDEBUFFID GetBUFFDEBUFFID(Magic magic)
        {
            EBUFFDEBUFFID eBUFFDEBUFFID = EBUFFDEBUFFID.BD_NONE;
            if (magic.MAGICKINDs != null && magic.MAGICKINDs.Count > 0)
            {
                MagicSubKindData magicSubKindData = magic.MAGICKINDs.Find(m => m.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BUFF);
                if (magicSubKindData != null && magicSubKindData.BUFFDEBUFFIDs != null && magicSubKindData.BUFFDEBUFFIDs.Count > 0)
                {
                    eBUFFDEBUFFID = magicSubKindData.BUFFDEBUFFIDs[0].EBUFFDEBUFFID;
                }
            }

            return eBUFFDEBUFFID;
        }

        /// <summary>
        /// Enemy targets get a hit stop that lasts 0.1 seconds longer than the jump. They can also
        /// jump back to Pos, with _blnOnDamageCancelFlg held until the tween's OnComplete calls
        /// SetOnDamageCancel, and they can rotate on Z. Camera shake then applies to any target.
        /// </summary>
        private void DamageAnimation(
            CharaData targetCharaData,
            GameObject targetGameObject)
        {
            // 敵にダメージを与える場合
            if (targetCharaData.eCHARATYPE == ECHARATYPE.ENEMY)
            {
                StartCoroutine(HitStop(targetGameObject, _currentMagic.EJUMPDURATION + 0.1f));
                if (_currentMagic.EJUMPFLG == true)
                {
                    GetBattleActionManager(targetGameObject)._blnOnDamageCancelFlg = true;
                    targetGameObject.GetComponent<RectTransform>().DOLocalJump(targetCharaData.Pos, _currentMagic.EJUMPY, 1, _currentMagic.EJUMPDURATION)
                        .SetEase(Ease.Linear)
                        .OnComplete(targetGameObject.GetComponent<BattleActionManager>().SetOnDamageCancel);
                }
                if (_currentMagic.EROTEFLG == true)
                {
                    targetGameObject.GetComponent<RectTransform>().DORotate(new Vector3(0, 0, _currentMagic.EROTEZ), _currentMagic.EROTEDURATION, RotateMode.FastBeyond360);
                }
            }



            //画面揺れ設定
            float shakeStrength = _currentMagic.ESHAKESTRENTGH;
            if (_criticalFlg == true)
            {
                // A critical hit adds 20 to the shake strength, so 30 becomes 50.
                shakeStrength += 20; //クリティカルの時だけ展開ちょい大きくする
            }

            if (_currentMagic.ESHAKEFLG == true)
            {
                ShakeCamera(_currentMagic.ESHAKEDURATION, shakeStrength, _currentMagic.ESHAKEVIBRATION);
            }
        }

        /// <summary>
        /// Returns false when the magic ignores guard or dodge, when attacker and target are on the
        /// same side, or when the target's DODGE buffs sum to 0.
        /// </summary>
        private bool CheckDodgeAction(
            CharaData targetCharaData,
            bool IGNORE_GUARD_DODGE)
        {
            bool IsDodge = false;

            // 魔法がガードでは回避不能ならここで終了
            if (IGNORE_GUARD_DODGE)
            {
                Debug.Log("回避：対象の魔法ではない:");
                return IsDodge;
            }

            // 敵→敵 or 味方→味方のアクションなので回避の対象ではないなら終了
            if (charaData.eCHARATYPE == targetCharaData.eCHARATYPE)
            {
                Debug.Log("回避：敵→敵 or 味方→味方のアクションなので回避の対象ではない:");
                return IsDodge;
            }

            // 回避バフはあるか
            float total_dodge_val = 0;
            // Every DODGE buff is summed, so values of 0.2 and 0.15 give 0.35.
            foreach (BUFFDEBUFF bd in targetCharaData.BuffDEBuffs)
            {
                if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DODGE)
                {
                    total_dodge_val += bd.Value;
                }
            }
            // 回避バフがなければ終了
            if (total_dodge_val == 0)
            {
                Debug.Log("回避：回避バフなし:");
                return IsDodge;
            }

            // 会避バフによる回避率判定
            var result = CALBETECRandom.Range(0.0f, 1.0f);
            if (result <= total_dodge_val)
            {
                IsDodge = true;
            }

            Debug.Log("回避結果:" + IsDodge.ToString());

            return IsDodge;
        }

    }
}
