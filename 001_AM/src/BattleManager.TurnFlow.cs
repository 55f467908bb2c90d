/*
 * Runs the battle's turn cycle. AllTurnProgress opens each round: it resets counters, ticks
 * turn-start effects for both sides, then checks for a cleared wave or hands the first actor to
 * SelectAction. SelectAction either builds the command UI for a player or queues an enemy's
 * planned action. Either way, ActionStart copies TempBattleData.TOTALSEQs into _actionList. IGO
 * then runs the entry at TurnEndCharCount, and TurnEndProgress and NextCharaAction move to the
 * next actor or back to AllTurnProgress when everyone has acted. TurnEndCharCount is the shared
 * cursor into both LiveOrderSEQs and _actionList, so every step here depends on it being advanced
 * in step with those lists.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CALBETEC;

/// <summary>
/// バトルシーンを管理するクラス
/// </summary>
public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{
    /// <summary>
    /// 攻撃対象の初期化
    /// </summary>
    public IEnumerator InitTarget()
    {
        // The short wait gives the enemy objects time to settle into place before their
        // localPosition is read.
        yield return new WaitForSeconds(0.3f);
        // RUX holds the largest x found so far, and 0 doubles as "nothing found yet". A living
        // enemy standing exactly at x 0 therefore leaves RUX at 0, and the next living enemy is
        // taken regardless of where it stands.
        float RUX = 0;
        int L = 0;
        int i = 0;
        foreach (GameObject G in BCHARENEMYs)
        {
            CHAR.CharaData C = GetBattleActionManager(G).charaData;
            if (!C.DeathFlg)
            {
                // Picks the rightmost living enemy. For example, living enemies at x 120, 300 and
                // 210 end with RUX 300 and L set to that enemy's SEQ.
                if (RUX == 0)
                {
                    RUX = G.transform.localPosition.x;
                    // L stores the SEQ but is later used as an index into BCHARENEMYs, which
                    // relies on each enemy's SEQ matching its list position. If no enemy is alive,
                    // L stays 0 and enemy 0 is targeted.
                    L = C.SEQ;
                }
                else
                {
                    if (G.transform.localPosition.x > RUX)
                    {
                        RUX = G.transform.localPosition.x;
                        L = C.SEQ;
                    }
                }
                i++;
            }
        }
        // The target component and the target board are both pointed at the same chosen enemy.
        BCHARENEMYs[L].GetComponent<BattleTargetManager>().SetTarget(false);
        SetTargetBoard(BCHARENEMYs[L], false);
    }
    /// <summary>
    /// 味方の整列
    /// </summary>
    public void Aligment()
    {
        // Tweens each living ally back to its stored home position charaData.Pos over 0.1 seconds
        // without snapping. Dead allies are left where they are.
        BCHARs.ForEach(c =>
        {
            if (!c.GetComponent<AM.BattleActionManager>().charaData.DeathFlg)
            {
                c.transform.DOLocalMove
                (
                     c.GetComponent<AM.BattleActionManager>().charaData.Pos,
                     0.1f,
                     false
                );
            }
        });
    }
    /// <summary>
    /// 敵の整列
    /// </summary>
    public void Aligment_E()
    {
        // Mirrors Aligment for the enemy side: only living enemies are tweened back to
        // charaData.Pos.
        BCHARENEMYs.ForEach(c =>
        {
            if (!c.GetComponent<AM.BattleActionManager>().charaData.DeathFlg)
            {
                c.transform.DOLocalMove
                (
                     c.GetComponent<AM.BattleActionManager>().charaData.Pos,
                     0.1f,
                     false
                );
            }
        });
    }
    /// <summary>
    /// 1ターンの進行
    /// </summary>
    public IEnumerator AllTurnProgress()
    {
        // Clearing AbilityMessageWait, the counters, the action list and TOTALSEQs means no state
        // from the previous round reaches this round's action selection.
        AbilityMessageWait = false;
        Debug.Log($"=> Call AllTurnProgress()  at {DateTime.Now.ToString("HH:mm:ss.fff")}");
        // TurnCount is bumped before the wave counter UI is redrawn, so the UI shows the new turn
        // number.
        TempBattleData.TurnCount++;
        _waveCounter.GetComponent<BUIWaveCountManager>().UpdateWavecounter
        (
            TempBattleData.WaveAll,
            TempBattleData.WaveCount,
            TempBattleData.TurnCount
        );
        TempBattleData.TurnEndCharCount = 0;
        TempBattleData.CosCount = 0;
        StartActionFlg = false;
        _actionList.Clear();
        TempBattleData.TOTALSEQs.Clear();
        UPDLiveSEQ();

        _saveData.tmpBattleData.eRELOADs.Clear();
        yield return new WaitForSeconds(0.25f);
        // ALL_TURN_END abilities fire for every party object, dead or alive, before MP and hate
        // are recalculated.
        foreach (var BC in BCHARs)
        {
            AM.BattleActionManager BAM = BC.GetComponent<AM.BattleActionManager>();
            ABILITY.AbilityEffectManager.Ins.AbilityEffect(BAM, ABILITY.EBATTLE_TIMING.ALL_TURN_END, BC, false);
        }
        _playerDatas.ForEach(ch =>
        {
            ch.RedrawPlus = false;
            if (!ch.DeathFlg)
            {
                // MP is replaced, not added to. For example, MpGain 3 with a buff bonus of 1 sets
                // currentMp to 4 whatever was left over, and a result above MaxMP is clamped back
                // to MaxMP.
                ch.currentMp = ch.MpGain + UtilityManager.Ins.CalcBuffDebuff(ch, BU.EVALUTYPE_BUFFDEBUFF.MPGAIN);
                if (ch.currentMp > COMDATA.CommonData.MaxMP)
                {
                    ch.currentMp = COMDATA.CommonData.MaxMP;
                }
            }
            //ターゲット取りヘイト
            if (0 < ch.Hate)
            {
                // Hate decays by half each round and is only touched when it is positive.
                ch.Hate /= 2;
            }
        });

        UPDLiveSEQ();
        foreach (var BC in BCHARs)
        {
            AM.BattleActionManager BAM = BC.GetComponent<AM.BattleActionManager>();
            BAM.BackFlg = true;
            BAM.blnCancelFlg = false;
            // Turn-start upkeep runs only while enemies remain alive or further waves are still to
            // come. Once the final wave is cleared, only the flags above and TurnEndFlg are reset.
            if (LiveEnemySEQs.Count != 0 || TempBattleData.WaveAll != TempBattleData.WaveCount)
            {
                // BlockAttenuation returns early for dead characters, so calling it without a
                // death check here is harmless.
                BlockAttenuation(BAM.charaData);
                // Every party member's StandByTime is pushed to a far-future date, the same value
                // CharaInit uses at setup.
                BAM.StandByTime = DateTime.Parse("2998/12/31");
                BurstSkillCoolDown(BAM.charaData);
                BAM.CheckPoison();
                ABILITY.AbilityEffectManager.Ins.AbilityEffect(BAM,
                ABILITY.EBATTLE_TIMING.ALL_TURN_START, BC, false);
                // The visual buff/debuff effect coroutine is awaited before ProgressBuffDebuff for
                // the same timing is applied, so effects play for entries that may expire in that
                // progress step.
                yield return StartCoroutine(BAM.BuffDebuffEffect(BU.EENDTYPE.ALLTURNSTART));
                BAM.ProgressBuffDebuff(BU.EENDTYPE.ALLTURNSTART, true);
                BAM.CancelGuardAction();
                BAM.charaData.GuardMagic.initializeGuardMagic();
                yield return StartCoroutine(BAM.BuffDebuffEffect(BU.EENDTYPE.TURNSTART));
                BAM.ProgressBuffDebuff(BU.EENDTYPE.TURNSTART, false);
                BAM.ProgressBuffDebuff(BU.EENDTYPE.TURNSTARTCLEAR, false);
                BAM.BCUIStatus.GetComponent<BDUIStatusManager>().ShowBUFFDEBUFF(false);
            }
            // TurnEndFlg is cleared for every party member, dead ones included.
            BAM.charaData.TurnEndFlg = false;
        }

        foreach (var EC in BCHARENEMYs)
        {
            AM.BattleActionManager BAM = EC.GetComponent<AM.BattleActionManager>();
            BAM.BackFlg = true;
            BAM.blnCancelFlg = false;
            // Enemies get upkeep only while alive, and their TurnEndFlg is reset only inside this
            // branch. Unlike the party loop, TURNSTARTCLEAR is processed before the TURNSTART
            // effect plays.
            if (!BAM.charaData.DeathFlg)
            {
                BAM.StandByTime = DateTime.Parse("2998/12/31");
                yield return StartCoroutine(BAM.BuffDebuffEffect(BU.EENDTYPE.ALLTURNSTART));
                BAM.ProgressBuffDebuff(BU.EENDTYPE.ALLTURNSTART, true);
                BAM.charaData.GuardMagic.initializeGuardMagic();
                BAM.CancelGuardAction();
                BAM.ProgressBuffDebuff(BU.EENDTYPE.TURNSTARTCLEAR, false);
                yield return StartCoroutine(BAM.BuffDebuffEffect(BU.EENDTYPE.TURNSTART));
                BAM.ProgressBuffDebuff(BU.EENDTYPE.TURNSTART, false);
                BAM.charaData.TurnEndFlg = false;
            }
        }
        // The magic chain count starts from zero each round.
        SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.magicChainCounter.ClearCounter();
        yield return new WaitForSeconds(0.5f);
        ChangeEnemyStatsuView(true);
        Aligment();
        // Live and action-order lists are rebuilt after all upkeep. Poison or other effects above
        // may have killed characters, and the checks below must see that.
        UPDLiveSEQ();
        UPDActionSEQ();

        // No enemy survived upkeep, so the wave ends here. LastHit becomes the first living party
        // member, and ReStart() is called with the character counters reset.
        if (LiveEnemySEQs.Count == 0)
        {
            // This assumes at least one party member is alive; LivePartySEQs[0] is read without a
            // count check.
            this.LastHit = BCHARs[this.LivePartySEQs[0].SEQ];
            this.TempBattleData.RestartFLG = false;
            this.ReStart();
            this.TempBattleData.AllCharCount = BCHARs.Count + BCHARENEMYs.Count;
            this.TempBattleData.TurnEndCharCount = 0;
            this.TempBattleData.CosCount = 0;
            this.StartActionFlg = false;
        }
        else
        {
            Debug.Log($"AllTurnProgress() Finish at {DateTime.Now.ToString("HH:mm:ss.fff")}");
            // If the whole party died during upkeep, neither branch continues the flow and no
            // SelectAction is started from here.
            if (this.LivePartySEQs.Count != 0)
            {
                // Enemies choose their plans before the order list UI is rebuilt from
                // LiveOrderSEQs, and the autosave happens before the first actor is prompted.
                EnemyActionSelect();
                FaceColorReset();

                SingletonMonoBehaviour<GameManager>.Ins.AutoSave(true, true, false, true);
                _bUIActionOrderList.GetComponent<BUIActionOrderList>().TerminateOrder();
                _bUIActionOrderList.GetComponent<BUIActionOrderList>().NewOrderList(_saveData.tmpBattleData.LiveOrderSEQs);
                StartCoroutine(this.SelectAction());
            }
        }
    }
    //BLOCK減衰
    private void BlockAttenuation(CHAR.CharaData C)
    {
        // Dead characters and characters with no block are left untouched.
        if (C.DeathFlg)
        {
            return;
        }
        if (C.blockPrm.BlockValue == 0)
        {
            return;
        }
        // A block of 1 is zeroed explicitly. With the ceiling rounding below, 1 × (1 −
        // attenuation) rounds back up to 1 for any attenuation between 0 and 1. BlockValuePrev is
        // not updated on this path.
        if (C.blockPrm.BlockValue == 1)
        {
            C.blockPrm.BlockValue = 0;
            return;
        }
        // While the ASSULT buff is present, the block keeps its value for this round and
        // ClearFastBuff is called on that character instead. The lookup uses C.SEQ as an index
        // into BCHARs.
        if (-1 != C.BuffDEBuffs.FindIndex(bd => bd.ID == BU.EBUFFDEBUFFID.BD_ASSULT))
        {
            BCHARs[C.SEQ].GetComponent<AM.BattleActionManager>().ClearFastBuff(BU.EVALUTYPE_BUFFDEBUFF.ASSULT, C);
            return;
        }
        float blockAttenuation = _systemVariableMaster.SystemPrm.BlockAttenuation;
        C.blockPrm.BlockValuePrev = C.blockPrm.BlockValue;
        // Rounds up. For example, block 10 with attenuation 0.5 becomes 5, and block 3 becomes
        // ceil(1.5) = 2.
        C.blockPrm.BlockValue = Mathf.CeilToInt(C.blockPrm.BlockValue * (1.0f - blockAttenuation));
    }
    /// <summary>
    /// ターン終了の進行処理
    /// </summary>
    /// <param name="game"></param>
    public void TurnEndProgress(GameObject game)
    {
        Debug.Log("=> Call TurnEndProgress()");
        // Rush mode ends the turn through BursRashEnd; otherwise status-effect damage is checked
        // first through CoSubNextAction.
        if (Is_RushMode())
        {
            StartCoroutine(this.BursRashEnd(game));
        }
        else
        {
            StartCoroutine(this.CoSubNextAction(game));
        }
    }

    /// <summary>
    /// Both branches hand off to TurnEndProgressNomal as a new coroutine that is not awaited. When
    /// CheckStatusEffectDamage returns true, a 0.3-second pause leaves room for that damage to be
    /// shown; otherwise only one frame passes.
    /// </summary>
    public IEnumerator CoSubNextAction(GameObject game)
    {
        if (game.GetComponent<AM.BattleActionManager>().CheckStatusEffectDamage(BU.EVALUTYPE_BUFFDEBUFF.NONE, true))
        {
            yield return new WaitForSeconds(0.3f);
            StartCoroutine(this.TurnEndProgressNomal(game));
        }
        else
        {
            yield return null;
            StartCoroutine(this.TurnEndProgressNomal(game));
        }
    }

    private void BattleGimmickCheck(AM.BattleActionManager bam)
    {
        // Iterates over a ToList copy, so removing an expired gimmick at the end of the loop body
        // does not break the enumeration.
        foreach (var GID in this.TempBattleData.GimmickData.ToList())
        {
            // On the start turn, only the gimmick message is shown here.
            if (GID.StartTurn == this.TempBattleData.TurnCount)
            {
                Debug.Log($"ギミック起動 Turn {GID.StartTurn}");
                _bUiBattleCommand.GetComponent<BUICommandManager>().CreatGimickMessage();
            }
            // When StartTurn + EffectTime reaches the current turn, the changed stat is restored
            // from PrmChangeValueMemory. For example, StartTurn 3 and EffectTime 2 shows the
            // message on turn 3 and restores on turn 5. With EffectTime 0, both happen in the same
            // call.
            if (GID.StartTurn + GID.EffectTime == this.TempBattleData.TurnCount)
            {
                Debug.Log($"ギミックステータス元に戻す Turn {GID.StartTurn + GID.EffectTime}");
                // With PrmRisingFlg set, the stat is chosen by PrmRisingPRM, and only the six
                // stats from ATK to MAGL are handled. Any other value restores nothing.
                if (GID.PrmRisingFlg)
                {
                    switch (GID.PrmRisingPRM)
                    {
                        case COMDATA.ETARGETPRM.ATK:
                            {
                                bam.charaData.Str = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.TEC:
                            {
                                bam.charaData.Tec = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.AGL:
                            {
                                bam.charaData.Agl = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.MATK:
                            {
                                bam.charaData.Int = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.MTEC:
                            {
                                bam.charaData.Mnd = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.MAGL:
                            {
                                bam.charaData.Luk = GID.PrmChangeValueMemory;
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Without PrmRisingFlg, the stat is chosen by PrmChangeTarget, which also
                    // covers max HP/MP and the crit and COV values. EXP and unlisted targets
                    // change nothing.
                    switch (GID.PrmChangeTarget)
                    {
                        case COMDATA.ETARGETPRM.HP:
                            {
                                bam.charaData.MaxHp = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.MP:
                            {
                                bam.charaData.MaxMp = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.ATK:
                            {
                                bam.charaData.Str = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.TEC:
                            {
                                bam.charaData.Tec = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.AGL:
                            {
                                bam.charaData.Agl = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.MATK:
                            {
                                bam.charaData.Int = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.MTEC:
                            {
                                bam.charaData.Mnd = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.MAGL:
                            {
                                bam.charaData.Luk = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.CRI:
                            {
                                bam.charaData.Cri = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.COV:
                            {
                                bam.charaData.Cov = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.MCRI:
                            {
                                bam.charaData.MCri = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.MCOV:
                            {
                                bam.charaData.MCov = GID.PrmChangeValueMemory;
                            }
                            break;
                        case COMDATA.ETARGETPRM.EXP:
                            {
                            }
                            break;
                        default:
                            break;
                    }
                }
                // The gimmick is removed whether or not any stat was restored, so each gimmick
                // reverts at most once.
                this.TempBattleData.GimmickData.Remove(GID);
            }
        }
    }

    /// <summary>
    /// 次キャラの行動
    /// </summary>
    /// <param name="bam"></param>
    private IEnumerator NextCharaAction(AM.BattleActionManager bam)
    {
        Debug.Log($"=> Call NextCharaAction() " +
            $"LiveOrderSEQs {_saveData.tmpBattleData.LiveOrderSEQs.Count}" +
            $"TurnEndCharCount {TempBattleData.TurnEndCharCount}");
        // Every entry in the order list has acted once TurnEndCharCount passes the last index. For
        // example, with 4 entries, a count of 4 starts a new round through AllTurnProgress.
        if ((_saveData.tmpBattleData.LiveOrderSEQs.Count - 1) < TempBattleData.TurnEndCharCount)
        {
            StartCoroutine(AllTurnProgress());
        }
        else
        {
            if (_saveData.tmpBattleData.LiveOrderSEQs[TempBattleData.TurnEndCharCount].eCHARATYPE
                == COMDATA.ECHARATYPE.PLAYER)
            {
                // Only a player's turn waits for the camera to focus before SelectAction runs;
                // enemy turns start at once.
                yield return new WaitForSeconds(_battleManagerVariable.NextCharaFocusCameraDuration);
            }
            StartCoroutine(SelectAction());
        }
    }
    /// <summary>
    /// キャラ選択・キャラ別に攻撃準備
    /// </summary>
    public IEnumerator SelectAction()
    {
        Debug.Log($"==> Call SelectAction TurnEndCharCount {TempBattleData.TurnEndCharCount}");
        _bUIActionOrderList.GetComponent<BUIActionOrderList>().UpdateOrderList(_saveData.tmpBattleData.LiveOrderSEQs);
        // A lost battle or a wiped enemy side stops action selection. In the enemy case,
        // StartActionFlg is raised so the action-running side can proceed.
        if (_loseFlg)
        {
            yield break;
        }
        if (LiveEnemySEQs.Count == 0)
        {
            Debug.Log("=>SelectAction  行動予定キャラ死亡済み");
            StartActionFlg = true;
            yield break;
        }

        // The actor is read from TempBattleData.LiveOrderSEQs at TurnEndCharCount, and its Seq
        // indexes BCHARs or BCHARENEMYs directly.
        COMDATA.OrderList C = TempBattleData.LiveOrderSEQs[TempBattleData.TurnEndCharCount];
        if (C.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
        {
            //? 複数キャラいたら選択枠を表示
            if (BCHARs.Count > 1)
            {
                // The selection frame is only drawn when there is more than one party member.
                int I = C.Seq;
                Color selectColor = _systemVariableMaster.SystemColor.SystemColorCharaStatus_Selected;
                BDUIManager.Ins.GetBDUIStatusPrefabs()[I].GetComponent<BDUIStatusManager>().SwitchSelected(selectColor);
            }
            AM.BattleActionManager bam = BCHARs[C.Seq].GetComponent<AM.BattleActionManager>();

            //? 一番後ろのキャラがターン開始した時にエネミーのステータスポジションを上に移動
            if (bam.charaData.SEQ == 2)
            {
                // The enemy status panels move up only when the party member with SEQ 2 starts its
                // turn; every other actor resets them.
                AdjustEnemyStatusPos(true);
            }
            else
            {
                AdjustEnemyStatusPos(false);
            }

            // Action data is initialised before the death and skip checks. A dead or skipped actor
            // goes through SkipTrun, which ends its turn without building any command UI.
            bam.charaData.actionData.ActionStartInit();
            if (bam.charaData.DeathFlg)
            {
                SkipTrun(BCHARs[C.Seq]);
                yield break;
            }
            if (bam.charaData.TurnSkipFlg)
            {
                SkipTrun(BCHARs[C.Seq]);
                yield break;
            }

            createBattleInfoMessage();

            //? キャラのカメラセット
            _battleCamera.MoveCameraPos(BCHARs[0].GetComponent<AM.BattleActionManager>().charaData.ePOS, bam.charaData.ePOS);

            //? オプションボタン表示
            SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(true);

            DisplayBDUI(true);

            Common.EventSystemCheckerManager.Ins.SetInhibit(false);
            // Target selection focuses the current target CTEnemySEQ when that enemy is alive.
            // Otherwise it falls back to the first living enemy.
            if (BCHARENEMYs.Count != 0)
            {
                //? ターゲット選択の有効化
                UPDLiveSEQ();
                BattleNaviGateEnemy(true);
                if (!BCHARENEMYs[TempBattleData.CTEnemySEQ].GetComponent<AM.BattleActionManager>().charaData.DeathFlg)
                {
                    GetObjButton(BCHARENEMYs[TempBattleData.CTEnemySEQ]).Select();
                }
                else
                {
                    GetObjButton(BCHARENEMYs[LiveEnemySEQs[0].SEQ]).Select();
                }
            }
            //? チャージ表示
            ChangeEnemyStatsuView(true);

            //? スタン判定 スタンが入っていたらコマンド入力を省略
            bam.PStunFlg = false;
            // Stun is consumed on use: every PSTUN entry is removed and PStunFlg records it for
            // this turn only.
            if (bam.charaData.BuffDEBuffs.FindIndex(bf => bf.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.PSTUN) != -1)
            {
                bam.charaData.BuffDEBuffs.RemoveAll(b => b.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.PSTUN);
                bam.PStunFlg = true;
            }
            // In navigate mode, only the navigate UI is opened, and the stun and command handling
            // below is not reached.
            if (OpenNavigateMode)
            {
                OpenBDUINavigate(null);
            }
            else
            {
                if (bam.PStunFlg)
                {
                    AudioManager.Ins.PlaySE(AUDIO.ESE.se_btl_thunder_m, false, 0, 1f);
                    SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(
                        SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.StunFx,
                        bam.gameObject.transform,
                        Vector3.zero);
                    //? 回復とかも含まれるから計算する必要がないので入力受付処理
                    this.CreateBattleCommand(C.Seq, FastFxFlg: true, ResumeFlg: false);
                    GameManager.Ins.SkipFlg = false;
                    // The planned MP preview is cleared because the stunned turn spends nothing.
                    bam.BCUIStatus.GetComponent<BDUIStatusManager>().ClearPlannedMp();
                    List<COMDATA.SelectMagic> selectMagics = new();

                    String text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BU.EVALUTYPE_BUFFDEBUFF.PSTUN.ToString());
                    StartCoroutine(bam.PopOther_wait(
                            COMDATA.ECHARATYPE.PLAYER, bam.charaData.SEQ, text,
                            MAGIC.EMAGICKIND.NONE, 0f, 0f,
                            26f, null, null, null, true, BU.EBUFFCATEGORY.DEBUFF));
                    yield return null;
                    TouchAction(selectMagics, C.Seq, true);
                    
                }
                else
                {
                    //? 回復とかも含まれるから計算する必要がないので入力受付処理
                    this.CreateBattleCommand(C.Seq, FastFxFlg: true, ResumeFlg: false);
                    // Shortcut keys are bound only for a normal, unstunned command turn.
                    BattleShortCut(); //? ショートカットキー設定
                }

            }
            _tutorialAction?.Invoke();
        }
        else
        {
            AM.BattleActionManager bam = BCHARENEMYs[C.Seq].GetComponent<AM.BattleActionManager>();
            if (bam.charaData.DeathFlg)
            {
                SkipTrun(BCHARENEMYs[C.Seq]);
                yield break;
            }
            if (bam.charaData.TurnSkipFlg)
            {
                SkipTrun(BCHARENEMYs[C.Seq]);
                yield break;
            }
            // The enemy's old TOTALSEQs entry is replaced by its planned NextCoSEQ, so each enemy
            // appears at most once. The Find expects an EnemyDatas entry whose SEQ equals C.Seq;
            // if none exists, .NextCoSEQ throws.
            TempBattleData.TOTALSEQs.RemoveAll(ts => (ts.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY)
            && ts.SEQ == bam.charaData.SEQ);
            //? AI思考ルーチン
            this.TempBattleData.TOTALSEQs.Add(
                TempBattleData.EnemyDatas
                .Find(ed => ed.charaData.SEQ == C.Seq).NextCoSEQ
                );
            // Hiding the enemy's status panel and calling ActionStart immediately means enemies
            // need no input step.
            TempBattleData.EnemyDatas.Find(ed => ed.charaData.SEQ == C.Seq).B_STATUS.SetActive(false);
            this.ActionStart();
        }
        // Tutorial checks run only on player turns that got this far; dead or skipped actors
        // returned earlier. The boss check runs only once, because TutorialFirstBossFlg is cleared
        // right after.
        if(_battleManager_In.eCUTID == CUT.ECUTID.ETutorial && C.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
            {
            if (TutorialFirstBossFlg)
            {
                CheckTutorial_Boss();
            }
            TutorialFirstBossFlg = false;
            CheckTutorial();
        }
        //? BDUIメッセージのチェック
        if (C.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
        {
            SingletonMonoBehaviour<UtilityManager>.Ins
                .ShowTips(this.gameObject, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_EVALUTYPEs_NONE);
        }
    }

    private void DisplayBDUI(bool EnableFlg)
    {
        // The menu is toggled only when it is not hidden, and the wave counter only when the
        // battle shows waves; the other panels always follow EnableFlg.
        _bDUAmulet.SetActive(EnableFlg);
        _bDUiItem.SetActive(EnableFlg);
        SwitchCharaStatus(EnableFlg);
        if (!_hiddenMenuFlg)
        {
            _bDUIMenu.SetActive(EnableFlg);
        }
        if (_battleManager_In.BattleWaveCountFlg)
        {
            _waveCounter.SetActive(EnableFlg);
        }
    }

    /// <summary>
    /// ターンを見ている4キャラを左から順に行動させる。
    /// </summary>
    /// <returns></returns>
    private IEnumerator IGO()
    {
        Debug.Log($"=> Call IGO _actionList.cout {_actionList.Count} TurnEndCharCount {TempBattleData.TurnEndCharCount}");
        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);
        // Ba is read before the bounds check below and stays null when _actionList holds no entry
        // at TurnEndCharCount.
        AM.BattleActionManager Ba = _actionList.Count > TempBattleData.TurnEndCharCount
            ? _actionList[TempBattleData.TurnEndCharCount].GetComponent<AM.BattleActionManager>()
            : null;

        // Only the first actor of a round gets this short extra delay.
        if (TempBattleData.TurnEndCharCount == 0)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // When TurnEndCharCount is outside _actionList, the coroutine ends without running anyone.
        if (_actionList.Count > TempBattleData.TurnEndCharCount && _actionList.Count != 0)
        {
            this.terminateActionMessege();
            this.terminateBattleInfo();

            if (Ba.charaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
            {
                Ba.SetPlayerStun(false);
                // A single check: if any party member has not finished returning (BackFlg false),
                // one 0.2-second wait is taken, without re-checking afterwards.
                bool waitback = false;
                BCHARs.ForEach(bc =>
                {
                    if (!bc.GetComponent<AM.BattleActionManager>().BackFlg)
                    {
                        waitback = true;
                    }
                });
                if (waitback)
                {
                    yield return new WaitForSeconds(0.2f);
                }
                // If the player is alive but no enemies remain, the turn is counted as done
                // without acting and StartActionFlg is raised. A dead player with no enemies falls
                // to the else branch instead.
                if ((!Ba.charaData.DeathFlg) && LiveEnemySEQs.Count == 0)
                {
                    Debug.Log($"IGO TurnEndCharCount 敵が全滅したケース");
                    TempBattleData.TurnEndCharCount++;
                    StartActionFlg = true;
                }
                else
                {
                    // The camera is moved only when the action carries steps. It follows the
                    // option setting: tracking the targets, or resetting to the first party
                    // member's position.
                    if (0 != Ba.ActionCoSEQ.ASEQ.Count)
                    {
                        //? 設定が完了したら攻撃アクションを実行
                        if (SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BattleCamera)
                        {
                            _battleCamera.ReSetCamera();
                            AddCameraTargetObjs();
                        }
                        else
                        {
                            _battleCamera.MoveCameraPos(BCHARs[0].GetComponent<AM.BattleActionManager>().charaData.ePOS, BCHARs[0].GetComponent<AM.BattleActionManager>().charaData.ePOS);
                        }
                    }
                    ShowActionMessage(ref Ba.ActionCoSEQ.ASEQ);
                    yield return new WaitForSeconds(0.2f);
                    ChangeEnemyStatsuView(false);
                    // The action message and enemy charge-view switch-off happen before Go()
                    // starts the player's action.
                    Ba.Go();
                }
            }
            else
            {
                FaceColorReset();
                // With no living enemies, an enemy turn is counted as done without acting, the
                // same way as the player case above.
                if (LiveEnemySEQs.Count == 0)
                {
                    Debug.Log($"IGO TurnEndCharCount ");
                    TempBattleData.TurnEndCharCount++;
                    StartActionFlg = true;
                }
                else
                {
                    bool waitback = false;
                    BCHARs.ForEach(bc =>
                    {
                        if (!bc.GetComponent<AM.BattleActionManager>().BackFlg)
                        {
                            waitback = true;
                        }
                    });
                    if (waitback)
                    {
                        yield return new WaitForSeconds(0.2f);
                    }
                    // The standby effect plays only for enemy actions that were not cancelled.
                    if (!Ba.blnCancelFlg)
                    {
                        //? エネミーステータス予約
                        if (Ba.EnemyStandbyReadyFx != null)
                        {
                            var particleEffect = Instantiate(Ba.EnemyStandbyReadyFx);
                            // The particle is parented to the actor only to place it at the
                            // actor's origin. It is then reparented to the manager, keeping its
                            // world position, so it stays put if the actor moves.
                            particleEffect.transform.SetParent
                            (
                                 _actionList[TempBattleData.TurnEndCharCount].transform
                            );
                            particleEffect.transform.localPosition = new Vector3(0f, 0f, 0f);
                            particleEffect.transform.SetParent(this.gameObject.transform);
                            particleEffect.GetComponent<ParticleSystem>().Play();
                        }
                    }
                    //? 攻撃アクションを実行
                    yield return new WaitForSeconds(0.2f);
                    Ba.GoE();
                }
            }
        }
    }

    /// <summary>
    /// バトル中にエネミーステータスのチャージを見やすくする
    /// </summary>
    /// <param name="ViewFlg"></param>
    private void ChangeEnemyStatsuView(bool ViewFlg)
    {
        foreach (var ED in TempBattleData.EnemyDatas)
        {
            // Only living enemies' panels are switched, so dead enemies' panels keep their last
            // state.
            if (!ED.charaData.DeathFlg)
            {
                ED.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().ActionView(ViewFlg);
            }
        }
    }
    /// <summary>
    /// ターンスキップ
    /// </summary>
    /// <param name="C"></param>
    private void SkipTrun(GameObject C)
    {
        Debug.Log("=> Call SkipTrun ");
        // The order entry is marked finished, and a default-constructed CoSEQ is added to
        // TOTALSEQs. The turn then ends through the same TurnEndProgress path as a real action.
        this._saveData.tmpBattleData.LiveOrderSEQs[TempBattleData.TurnEndCharCount].TurnEndFlg = true;
        // カウント操作
        COMDATA.CoSEQ _coSEQ = new COMDATA.CoSEQ();
        TempBattleData.TOTALSEQs.Add(_coSEQ);
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointerMain();
        this.TurnEndProgress(C);
    }

    /// <summary>
    /// TOTALSEQに登録したキャラクターSEQ通りに行動させる（複数選択可能）
    /// </summary>
    public void ActionStart()
    {
        Debug.Log("=> Call ActionStart()");
        HideTargetBoard();
        // Every party status frame returns to the default colour, clearing the highlight that
        // SelectAction set.
        SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs().ForEach(bc =>
        {
            bc.GetComponent<BDUIStatusManager>().SwitchSelected(_systemVariableMaster.SystemColor.SystemColorCharaStatus_Default);
        });
        // Input is inhibited and selection is cleared on both sides of AwayPointerMain, so no UI
        // element stays selected while actions play out.
        Common.EventSystemCheckerManager.Ins.SetInhibit(true);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointerMain();
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        // _actionList is rebuilt in TOTALSEQs order, and IGO indexes it by TurnEndCharCount, so
        // both lists must stay aligned.
        _actionList.Clear();
        foreach (COMDATA.CoSEQ coSEQ in TempBattleData.TOTALSEQs)
        {
            Debug.Log($"ActionStart() eCHARATYPE  {coSEQ.eCHARATYPE}");
            if (coSEQ.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
            {
                AM.BattleActionManager BAM = BCHARs[coSEQ.SEQ].GetComponent<AM.BattleActionManager>();
                BAM.ActionCoSEQ = coSEQ;
                _actionList.Add(BCHARs[coSEQ.SEQ]);
            }
            else
            {
                // Enemies also capture their current home position and RectTransform before
                // acting.
                BCHARENEMYs[coSEQ.SEQ].GetComponent<AM.BattleActionManager>().battlePOS
                    = BCHARENEMYs[coSEQ.SEQ].GetComponent<AM.BattleActionManager>().charaData.Pos;
                BCHARENEMYs[coSEQ.SEQ].GetComponent<AM.BattleActionManager>().rect
                    = BCHARENEMYs[coSEQ.SEQ].GetComponent<RectTransform>();
                BCHARENEMYs[coSEQ.SEQ]
                    .GetComponent<AM.BattleActionManager>().ActionCoSEQ = coSEQ;
                _actionList.Add(BCHARENEMYs[coSEQ.SEQ]);
            }
            // Set inside the loop, so an empty TOTALSEQs leaves StartActionFlg unchanged.
            StartActionFlg = true;
        }
    }

    /// <summary>
    /// コマンドの更新
    /// </summary>
    /// <param name="FastFxFlg">対象選択のエフェクトを変えるかどうか(true:変える false:変えない)</param>
    /// <param name="ResumeFlg">前回選んだコマンドを引き継ぐかどうか(true:引き継ぐ false:引き継がない)</param>
    public void UpdateCommand(bool FastFxFlg = false, bool ResumeFlg = true, bool redraw = false)
    {
        // No command UI is built once the battle is won, lost, restarting, or has no enemies left.
        if (WINFLG || _loseFlg || this.TempBattleData.RestartFLG
            || LiveEnemySEQs.Count == 0)
        {
            return;
        }
        if (_bUiBattleCommand != null)
        {
            this.terminateBattleInfo();
            this.terminateActionMessege();
            // The old command object is destroyed here and replaced by CreateBattleCommand below.
            GameObject.Destroy(_bUiBattleCommand);
        }
        // The option button is shown when the saved resume command belongs to the current actor
        // and has no selected magic. Otherwise it is shown only for a redraw outside the tutorial.
        if (_saveData.tmpBattleData.resumeCommand.SEQ == _saveData.tmpBattleData.LiveOrderSEQs[TempBattleData.TurnEndCharCount].Seq
            && (_saveData.tmpBattleData.resumeCommand.selectMagics.Count == 0))
        {
            SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(true);
        }
        else
        {
            if (redraw
                && true != SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
            {
                SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(true);
            }
            else
            {
                SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);
            }
        }
        createBattleInfoMessage();
        // The command is rebuilt for the actor at TurnEndCharCount in
        // _saveData.tmpBattleData.LiveOrderSEQs.
        CreateBattleCommand(_saveData.tmpBattleData.LiveOrderSEQs[TempBattleData.TurnEndCharCount].Seq, FastFxFlg, ResumeFlg);
    }

    private static AM.BattleActionManager GetBattleActionManager(GameObject obj)
    {
        return obj.GetComponent<AM.BattleActionManager>();
    }

    private void UpdateMagicCalcDamage()
    {
        // An out-of-range CTEnemySEQ throws inside the try; the error is logged and no damage
        // preview update happens. A dead target also skips the update.
        try
        {
            if (GetBattleActionManager(BCHARENEMYs[TempBattleData.CTEnemySEQ]).charaData.DeathFlg)
            {
                return;
            }
        }
        catch (Exception e)
        {
            Debug.Log($"エラーが発生しました: {e.Message}");
            return;
        }
        if (_bUiBattleCommand != null)
        {
            _bUiBattleCommand.GetComponent<BUICommandManager>().UpdateMagicCalcDamage();
        }
    }
    /// <summary>
    /// コマンドの生成
    /// </summary>
    /// <param name="SEQ"></param>
    /// <param name="FastFxFlg"></param>
    private void CreateBattleCommand(int SEQ, bool FastFxFlg = false, bool ResumeFlg = false)
    {
        // The hand reload runs before the command UI exists, and its result is kept so the reload
        // effect can play once the UI has been initialised.
        bool reloadHand_flg = HandSlotReload(_playerDatas[SEQ].PlayerData.HandCard, _playerDatas[SEQ].PlayerData.CurrentDeck, SEQ);
        _bUiBattleCommand = Instantiate(_bUiBattleCommandPrefab);
        // The command UI is placed relative to the first party member's ePOS plus a fixed offset,
        // whichever SEQ is acting.
        _bUiBattleCommand.transform.SetParent(BDUIManager.Ins.transform, true);
        _bUiBattleCommand.transform.localPosition = PositionManager.GetPOS(
            this.BCHARs[0].GetComponent<AM.BattleActionManager>().charaData.ePOS)
            + _systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustPOS;
        _bUiBattleCommand.GetComponent<RectTransform>()
            .sizeDelta = _systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustSIZE;
        _bUiBattleCommand.GetComponent<BUICommandManager>()
            .Init(_playerDatas[SEQ], FastFxFlg, ResumeFlg);
        // BDUIManager is given the same instance so other UI code reaches the current command.
        BDUIManager.Ins.BUiBattleCommand = _bUiBattleCommand;
        if (reloadHand_flg)
        {
            _bUiBattleCommand.GetComponent<BUICommandManager>().PlayDeckReloadFX();
        }
    }
    /// <summary>
    /// コマンドの削除
    /// </summary>
    public void DelCommandPrefab()
    {
        // Unlike UpdateCommand, the field is also set to null, so later null checks see no command
        // UI.
        if (_bUiBattleCommand != null)
        {
            this.terminateBattleInfo();
            this.terminateActionMessege();
            GameObject.Destroy(_bUiBattleCommand);
            _bUiBattleCommand = null;
        }
    }

    /// <summary>
    /// コマンドのオンオフ
    /// </summary>
    /// <param name="Flg"></param>
    public void CommandPrefabSetActive(bool Flg)
    {
        if (_bUiBattleCommand != null)
        {
            _bUiBattleCommand.SetActive(Flg);
        }
    }
    /// <summary>
    /// キャラ初期化
    /// </summary>
    private void CharaInit()
    {

        // CharaSEQ indexes BCHARs from 0, so this expects BCHARs to start empty; each character's
        // index then matches its position in _playerDatas.
        int CharaSEQ = 0;

        //? キャラクター生成
        foreach (var player in this._playerDatas)
        {
            BCHARs.Add(Instantiate(BcharPrefab));
            BCHARs[CharaSEQ].GetComponent<AM.BattleActionManager>()
                .Init(DateTime.Parse("2998/12/31"),SingletonMonoBehaviour<GameManager>.Ins, player, _optionData);
            SetChara(BCHARs[CharaSEQ], player, CharaSEQ);
            CharaSEQ += 1;
        }
    }

}
