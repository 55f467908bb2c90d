/*
 * Chooses the target of a battle action, lets a guard skill take over that target, and moves the
 * acting character into place before the action sequence runs. TargetCheckEnemy and
 * TargetCheckPlayer set _prevSEQ and _ePREVCHARATYPE from the scripted entry
 * ActionCoSEQ.ASEQ[_actionControllCount - 1]. Where that entry is out of range or has fallen, they
 * substitute a live character from BattleManager's lists. CheckGuardMagic and DoPlayerAction then
 * read those two fields. DoPlayerAction computes a spot beside the target, then either tweens the
 * character there with DOTween and calls ActionSEQ on completion, or calls ActionSEQ at once.
 * _goDashFlg, _partyAttackFlg and _targetChangeFlg carry movement state from one action to the
 * next.
 */
using System;
using System.Linq;
using UnityEngine;
using MAGIC;
using SYS;
using TMPro;
using DG.Tweening;

namespace AM
{
    /// <summary>
    /// バトルはここに全て書かれている、責務があまりに大きいのでここから分岐させていきたい。
    /// 
    /// </summary>
    public partial class BattleActionManager : MonoBehaviour
    {
        #region ガードスキルによる強制的なターゲッティング処理
        /// <summary>
        /// Returns true when a live guard on the attacked side covers _prevSEQ. It also leaves that
        /// guard in _guardMagicGameObject. It reads _prevSEQ, so a target check must already have
        /// run for this action.
        /// </summary>
        private bool CheckGuardMagic()
        {
            // Both results are cleared on every call, so a guard found for an earlier action never
            // carries over, including on the early returns below.
            _guardMagicSuccessFlg = false;
            _guardMagicGameObject = null;
            // Only attacks can be guarded. Heals, buffs and the like return false straight away.
            if (_currentMagic.MAIN_MAGICKIND != MAGIC.EMAGICKIND.ATTACK)
            {
                return _guardMagicSuccessFlg;
            }
            //物理無効化攻撃の場合はスルーする
            if (_currentMagic.IGNORE_GUARD_DODGE)
            {
                return _guardMagicSuccessFlg;
            }

            // Guards belong to the side being hit. An enemy actor scans the party list, and a
            // player actor scans the enemy list.
            if (charaData.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY)
            {
                // The loop does not stop at the first match. When several guards qualify, the last
                // one in list order ends up in _guardMagicGameObject.
                BattleManager.Ins.BCHARs.ForEach(bc =>
                {
                    // Validation is given the intended target _prevSEQ together with the guard's
                    // own data, and decides whether this guard covers that target.
                    if (bc.GetComponent<BattleActionManager>().charaData.GuardMagic.Validation(_prevSEQ, bc.GetComponent<BattleActionManager>().charaData.GuardMagic))
                    {
                        //生きている場合はガードに成功
                        if(bc.GetComponent<BattleActionManager>().charaData.DeathFlg == false)
                        {
                            var magicdata = _magicMaster.MAGICs.Find(mg => mg.ID == bc.GetComponent<BattleActionManager>().charaData.GuardMagic.ID);

                            _guardMagicSuccessFlg = true;
                            _guardMagicGameObject = bc;
                            // A SOLOGUARD protects the weakest live ally. The live list is
                            // refreshed and sorted by HPper ascending, and entry 0 is taken. For
                            // example, with HPper 0.9, 0.25 and 0.6, the 0.25 member's SEQ becomes
                            // GuardSeq. The sort reorders BattleManager's shared list, so later
                            // readers see it in HP order.
                            if (bc.GetComponent<BattleActionManager>().charaData.GuardMagic.eGUARDEFFECTRANGE == COMDATA.EGUARDEFFECTRANGE.SOLOGUARD)
                            {
                                BattleManager.Ins.UPDLiveSEQ();
                                //HPパーセンテージで並び替え
                                if (BattleManager.Ins.LivePartySEQs.Count > 0)
                                {
                                    BattleManager.Ins.LivePartySEQs.Sort((a, b) => a.HPper.CompareTo(b.HPper));
                                    _guardMagicGameObject.GetComponent<BattleActionManager>().charaData.GuardMagic.GuardSeq = BattleManager.Ins.LivePartySEQs[0].SEQ;
                                }
                            }
                        }
                    }
                });
            }
            else
            {
                // Mirror of the branch above for a player actor: enemy guards, with GuardSeq taken
                // from the enemy live list.
                BattleManager.Ins.BCHARENEMYs.ForEach(bc =>
                {
                    if (bc.GetComponent<BattleActionManager>().charaData.GuardMagic.Validation(_prevSEQ, bc.GetComponent<BattleActionManager>().charaData.GuardMagic))
                    {

                        //生きている場合はガードに成功
                        if (bc.GetComponent<BattleActionManager>().charaData.DeathFlg == false)
                        {
                            var magicdata = _magicMaster.MAGICs.Find(mg => mg.ID == bc.GetComponent<BattleActionManager>().charaData.GuardMagic.ID);
                            _guardMagicSuccessFlg = true;
                            _guardMagicGameObject = bc;

                            if (bc.GetComponent<BattleActionManager>().charaData.GuardMagic.eGUARDEFFECTRANGE == COMDATA.EGUARDEFFECTRANGE.SOLOGUARD)
                            {
                                BattleManager.Ins.UPDLiveSEQ();
                                //HPパーセンテージで並び替え
                                if (BattleManager.Ins.LiveEnemySEQs.Count > 0)
                                {
                                    BattleManager.Ins.LiveEnemySEQs.Sort((a, b) => a.HPper.CompareTo(b.HPper));
                                    _guardMagicGameObject.GetComponent<BattleActionManager>().charaData.GuardMagic.GuardSeq = BattleManager.Ins.LiveEnemySEQs[0].SEQ;
                                }
                            }

                        }

                    }
                });
            }

            return _guardMagicSuccessFlg;
        }

        #endregion

        #region ガードによるキャラクター動作

        /// <summary>
        /// Enters the guard stance by setting GuardFlg and returning the character to its home
        /// position charaData.Pos.
        /// </summary>
        public void DoGuardAction()
        {
            charaData.GuardFlg = true;
            this.gameObject.transform.localPosition = charaData.Pos;
            Debug.Log("キャラID：" + charaData.PlayerData.eCHARAID.ToString() + "実行アクション　: ガード" );
        }

        /// <summary>
        /// Leaves the guard stance and returns the animator to its "ready" state. When GuardFlg is
        /// already false it does nothing, so repeated calls are harmless.
        /// </summary>
        public void CancelGuardAction()
        {
            if(charaData.GuardFlg == false)
            {
              return;
            }

            charaData.GuardFlg = false;
            this.gameObject.transform.localPosition = charaData.Pos;
            // Pending triggers are cleared before "ready" is set, so a trigger queued earlier
            // cannot fire after the guard ends.
            ResetTriggers(this.GetComponent<Animator>());
            Debug.Log("Call Ready");
            this.GetComponent<Animator>().SetTrigger("ready");
            Debug.Log("キャラID：" + charaData.PlayerData.eCHARAID.ToString() + "ガード解除");
        }

        #endregion

        #region ターゲットを選択するための処理

        /// <summary>
        /// 攻撃強制条件があるなら挙動を変える。
        /// </summary>
        private void TargetCheckEnemy()
        {
            // The cases are seen from the enemy's side. FORCEENEMYTARGET aims at players, while
            // party and self targets aim at the enemy's own side. Any other value falls back to
            // targeting players.
            switch (_currentMagic.eFORCETARGET)
            {
                case MAGIC.EFORCETARGET.FORCEENEMYTARGET:
                    _ePREVCHARATYPE = COMDATA.ECHARATYPE.PLAYER;
                    break;
                case MAGIC.EFORCETARGET.FORCEPARTYTARGET:
                    _ePREVCHARATYPE = COMDATA.ECHARATYPE.ENEMY;
                    break;
                case MAGIC.EFORCETARGET.FORCESELFTARGET:
                    _ePREVCHARATYPE = COMDATA.ECHARATYPE.ENEMY;
                    break;
                default:
                    Debug.Log("missing FORCE Setting");
                    _ePREVCHARATYPE = COMDATA.ECHARATYPE.PLAYER;
                    break;
            }

            //敵が本来ターゲットすべきプレイヤーの場合

            if (_ePREVCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
            {
                BattleManager.Ins.UPDLiveSEQ();
                // With no live party member, _prevSEQ is left untouched and keeps the value from
                // the previous action.
                if(BattleManager.Ins.LivePartySEQs.Count > 0)
                {
                    // The scripted party slot is kept unless it falls outside the party or
                    // points at a fallen member; either way a random live member replaces it.
                    _prevSEQ = ActionCoSEQ.ASEQ[_actionControllCount - 1].CTPartySEQ;
                    // The slot is bounds-checked against the full party list, not the live list. A
                    // random live member is then drawn with CALBETECRandom.Range over the
                    // live-list indices.
                    if (BattleManager.Ins.BCHARs.Count <= _prevSEQ)
                    {
                        _prevSEQ = BattleManager.Ins.LivePartySEQs[CALBETECRandom.Range(0, BattleManager.Ins.LivePartySEQs.Count)].SEQ;                     
                    }
                    else
                    {
                        if (BattleManager.Ins.BCHARs[_prevSEQ].GetComponent<BattleActionManager>().charaData.DeathFlg == true)
                        {
                            _prevSEQ = BattleManager.Ins.LivePartySEQs[CALBETECRandom.Range(0, BattleManager.Ins.LivePartySEQs.Count)].SEQ;
                        }
                    }
                }                
            }
            else //味方を対象としていた場合で、味方を対象とする場合
            {
                // FORCESELFTARGET points at the acting enemy itself. FORCEPARTYTARGET chooses the
                // live enemy with the lowest HPper; for example, with 0.8 and 0.3 the 0.3 enemy is
                // chosen.
                switch (_currentMagic.eFORCETARGET)
                {
                    case MAGIC.EFORCETARGET.FORCESELFTARGET:
                         _prevSEQ = charaData.SEQ;
                        break;
                    default:      
                        BattleManager.Ins.UPDLiveSEQ();
                         if (BattleManager.Ins.LiveEnemySEQs.Count > 0)
                         {
                             BattleManager.Ins.LiveEnemySEQs.Sort((a, b) => a.HPper.CompareTo(b.HPper));
                             _prevSEQ = BattleManager.Ins.LiveEnemySEQs[0].SEQ;
                         }   
                        break;
                }
     
            }
        }

        /// <summary>
        /// 攻撃強制条件があるなら挙動を変える。
        /// </summary>
        private void TargetCheckPlayer()
        {
            // For a player actor this sets _prevSEQ from the scripted entry. CTPartySEQ is used
            // for ally targets and CTEnemySEQ for enemy targets. Enemy actors only get
            // _ePREVCHARATYPE set here.
            _ePREVCHARATYPE = ActionCoSEQ.ASEQ[_actionControllCount - 1].currentTarget;
            //プレイヤーが攻撃する場合
            if (charaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
            {

                _prevSEQ = ActionCoSEQ.ASEQ[_actionControllCount - 1].CTPartySEQ;

                if (_ePREVCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                {
                    // A fallen ally target is kept for resurrection. Other heals re-pick it, and
                    // the weakest live member is chosen.
                    if (BattleManager.Ins.BCHARs[_prevSEQ].GetComponent<BattleActionManager>().charaData.DeathFlg == true)
                    {
                        // Only HEAL actually re-picks. RESURRECTION keeps the fallen target, and
                        // any other skill kind aimed at a fallen ally keeps it as well.
                        var MAGIC_EMAGICKIND = _currentMagic.MAIN_MAGICKIND;
                        if (MAGIC_EMAGICKIND == MAGIC.EMAGICKIND.HEAL || MAGIC_EMAGICKIND == MAGIC.EMAGICKIND.RESURRECTION)
                        {
                            //回復するのかであれば蘇生対象を選ばなくてはならない。
                            if (_currentMagic.MAIN_MAGICKIND != MAGIC.EMAGICKIND.RESURRECTION)
                            {
                                //生きている場合は何もしない。死んでいる場合復活させる。
                                BattleManager.Ins.UPDLiveSEQ();
                                if (BattleManager.Ins.LivePartySEQs.Count > 0)
                                {
                                    BattleManager.Ins.LivePartySEQs.Sort((a, b) => a.HPper.CompareTo(b.HPper));
                                    _prevSEQ = BattleManager.Ins.LivePartySEQs[0].SEQ;
                                }
                            }

                        }
                    }
                }
                else
                {
                    _prevSEQ = ActionCoSEQ.ASEQ[_actionControllCount - 1].CTEnemySEQ;
                    // An enemy slot past the end of BCHARENEMYs is logged and reset to 0. Slot 0
                    // then goes through the same death check as any other slot.
                    if (BattleManager.Ins.BCHARENEMYs.Count <= _prevSEQ)
                    {
                        Debug.Log("不正ターゲット:" + _prevSEQ.ToString());
                        _prevSEQ = 0;
                    }
                    //念のため
                    if (BattleManager.Ins.BCHARENEMYs[_prevSEQ].GetComponent<BattleActionManager>().charaData.DeathFlg == true)
                    {
                        BattleManager.Ins.UPDLiveSEQ();
                        //次のターゲットを取得（生きているリストから取得)
                        if (BattleManager.Ins.LiveEnemySEQs.Count > 0)
                        {
                            // This takes the first live enemy as UPDLiveSEQ leaves the list, with
                            // no HP sort. _targetChangeFlg tells DoPlayerAction that a character
                            // already at the front must move to the new target.
                            _prevSEQ = BattleManager.Ins.LiveEnemySEQs[0].SEQ;
                            _targetChangeFlg = true;
                        }
                    }
                }
            }

        }
    /// <summary>
    /// Places the acting character for its action and starts ActionSEQ. It either tweens to the
    /// target first and starts ActionSEQ on completion, or starts it at once. The branches are
    /// tested in order, so their order decides which movement applies.
    /// </summary>
    　　private void DoPlayerAction()
        {
            //敵が0=倒された
            if (BattleManager.Ins.LiveEnemySEQs.Count == 0)
            {
                ResetTriggers(this.GetComponent<Animator>());
                this.GetComponent<Animator>().SetTrigger("end");
                return;
            }

            if (_ePREVCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
            {
               _nextTargetPOS = BattleManager.Ins.BCHARs[_prevSEQ].GetComponent<BattleActionManager>().charaData.Pos;
               _nextTargetWidth = BattleManager.Ins.BCHARs[_prevSEQ].GetComponent<RectTransform>().sizeDelta.x;
               _nextTargetHight = BattleManager.Ins.BCHARs[_prevSEQ].GetComponent<RectTransform>().sizeDelta.y;
                // An ally target is approached to a point 60 units right of the ally's home
                // position.
                this.targetPOS = new Vector3(_nextTargetPOS.x + 60, _nextTargetPOS.y, _nextTargetPOS.z);
            }
            else
            {

                _nextTargetPOS = BattleManager.Ins.BCHARENEMYs[_prevSEQ].GetComponent<BattleActionManager>().charaData.Pos;
                _nextTargetWidth = BattleManager.Ins.BCHARENEMYs[_prevSEQ].GetComponent<RectTransform>().sizeDelta.x;
                _nextTargetHight = BattleManager.Ins.BCHARENEMYs[_prevSEQ].GetComponent<RectTransform>().sizeDelta.y;
                // The stop point is a quarter of the enemy's width plus 40 to the right of its
                // position, adjusted by its size class; z is 0. For example, Pos.x -300 and width
                // 200 give -300 + 50 + 40 = -210 before the adjustment.
                this.targetPOS = new Vector3(
                _nextTargetPOS.x + _nextTargetWidth / 4 + 40 + GetTargetXAdjust(BattleManager.Ins.BCHARENEMYs[_prevSEQ].GetComponent<BattleActionManager>().charaData.enemyData.eSIZE,false),
                _nextTargetPOS.y + GetTargetYAdjust(BattleManager.Ins.BCHARENEMYs[_prevSEQ].GetComponent<BattleActionManager>().charaData.enemyData.eSIZE,true)
                );
                SetEnemyHalfFade();
            }

            // The effect target is recorded here, before any movement, so effects use the final
            // _prevSEQ.
            _eFXTARGETCHARATYPE = _ePREVCHARATYPE;
            _fxSeq = _prevSEQ;
            _fxPos = _currentMagic.EFXPOS;

            //スキルが完全補助バフかつ、奥に行かないタイプの場合。
            if (_currentMagic.OUT && !_goDashFlg)
            {
                // A skill with OUT set, used by a character that has not dashed, is performed from
                // where it stands.
                ActionSEQ();
            }
            else if ((_goDashFlg == true) && (_targetChangeFlg == true) && (_ePREVCHARATYPE == COMDATA.ECHARATYPE.ENEMY))
            {
                // The character has already dashed and its enemy target changed. It takes a short
                // 0.2 s step to the new enemy instead of a full dash.
                _partyAttackFlg = false;
                _targetChangeFlg = false;
                ActionFlg = false;
                float targetPlayerAdj = 0.2f;
                StartCoroutine(CoSteps(1, 0.2f));
                rect.DOLocalMove(targetPOS, targetPlayerAdj, false).SetEase(Ease.InSine).OnComplete(ActionSEQ);
            }
            else if ((_goDashFlg == true) && (_currentMagic.OUT == true))
            {
                //1スキル目に移動があり、2スキル以降で移動のないARROWスキルを使用する場合対象を変えない
                _targetChangeFlg = false;
                // The character has dashed before and now uses an OUT skill, so it stays at the
                // enemy and keeps the same target.
                ActionSEQ();
            }
            else if ((_ePREVCHARATYPE == COMDATA.ECHARATYPE.PLAYER) && (_currentMagic.OUT == false) && (charaData.SEQ != _prevSEQ))
            {
                // This moves to another ally for a support action. _partyAttackFlg records the
                // trip so that a later self-targeted action returns the character home.
                float targetPlayerAdj = 0.15f;

                _targetChangeFlg = false;
                ActionFlg = false;
                //※処理中は値が変わると困るのでここでクリア
                _goDashFlg = false;

                _partyAttackFlg = true;
                ResetTriggers(this.GetComponent<Animator>());
                this.GetComponent<Animator>().SetTrigger("partymove");
                rect.DOLocalMove(targetPOS, targetPlayerAdj, false).SetEase(Ease.InSine).OnComplete(ActionSEQ);
            }
            else if ((_ePREVCHARATYPE == COMDATA.ECHARATYPE.PLAYER) && (_currentMagic.OUT == false) && (charaData.SEQ == _prevSEQ)&&(_partyAttackFlg == true))
            {
                float targetPlayerAdj = 0.15f;

                _targetChangeFlg = false;
                ActionFlg = false;
                //※処理中は値が変わると困るのでここでクリア
                _goDashFlg = false;
                _partyAttackFlg = false;
                // This returns to 20 units left of home after a party trip, and clears
                // _partyAttackFlg so the return happens only once.
                rect.DOLocalMove(new Vector3( charaData.Pos.x -20, charaData.Pos.y, charaData.Pos.z), targetPlayerAdj, false).SetEase(Ease.InSine).OnComplete(ActionSEQ);
            }
            else if ((_goDashFlg == false) && (_ePREVCHARATYPE == COMDATA.ECHARATYPE.ENEMY) && (_currentMagic.OUT == false))
            {
                // This is the first dash toward an enemy. Setting _goDashFlg stops later actions
                // from dashing again until a party move clears it.
                _targetChangeFlg = false;
                ActionFlg = false;
                _goDashFlg = true;
                ResetTriggers(this.GetComponent<Animator>());
                this.GetComponent<Animator>().SetTrigger("go");
                this.GetComponent<Animator>().SetTrigger("dash");
                float targetPlayerAdj = 0.45f;
                if (_partyAttackFlg)
                {
                    // Dash time grows with distance: (|targetPOS.x| + world position x) times
                    // 0.0014, or 0.0008 when starting from a party trip. For example, targetPOS.x
                    // -210 and position.x 300 give 510 × 0.0014 = 0.714 s before scaling by
                    // DashMoveTime.
                    targetPlayerAdj = (Mathf.Abs(targetPOS.x) + this.gameObject.GetComponent<RectTransform>().position.x) * 0.0008f;
                }
                else
                {
                    targetPlayerAdj = (Mathf.Abs(targetPOS.x) + this.gameObject.GetComponent<RectTransform>().position.x) * 0.0014f;
                }

                targetPlayerAdj = targetPlayerAdj * _battleActionManagerVariable.DashMoveTime;
                //docapectタゲ後に実行されるため先にここで移動
                StartCoroutine(CoSteps(3, 0.15f));
                // The dash effect and step coroutine start before the tween begins, so they play
                // during the movement.
                this.gameObject.GetComponent<BattleActionManager>().Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER, 0, 40);
                _partyAttackFlg = false;
                if (_doAssistFlg)
                {
                    rect.DOLocalMove(targetPOS, targetPlayerAdj, false).SetEase(Ease.InSine).OnComplete(ActionSEQ);
                }
                else
                {
                    rect.DOLocalMove(targetPOS, targetPlayerAdj, false).SetEase(Ease.InSine).OnComplete(ActionSEQ);
                }
            }
            else
            {
                // No movement is needed, for example for a repeat action at an enemy already
                // reached, so the action starts in place.
                _targetChangeFlg = false;
                ActionSEQ();
            }
            // This runs after whichever branch was taken, so an enemy target's fade is set again
            // once the move or action has started.
            if (_ePREVCHARATYPE == COMDATA.ECHARATYPE.ENEMY)
            {
                SetEnemyHalfFade();
            }
        }
        #endregion
    }
}
