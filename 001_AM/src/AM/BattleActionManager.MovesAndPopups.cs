/*
 * Moves a battler into position for its queued action, brings it back afterwards and hands the
 * turn back to BattleManager. Go (party side), GoE (enemy side) and GoAssist (which ends in Go)
 * read ActionCoSEQ.ASEQ, pick a living target, tween toward it and continue in Event_NextAction.
 * Return leads to WaitBack or WaitBackEnemy, which call TurnEndProgress. _blnCancelFlgEnd, set
 * when the sequence is empty, makes WaitBack skip its return animation, and _doAssistFlg separates
 * assist turns from normal turns. ChangeEX swaps in a hit-count variant of the current magic, and
 * the Pop methods spawn floating battle text, either at once or through a timed queue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AUDIO;
using BU;
using COMDATA;
using DamageNumbersPro;
using CALBETEC;
using DG.Tweening;
using MAGIC;
using SYS;
using Trail2D;
using UnityEngine;

namespace AM
{
    public partial class BattleActionManager : MonoBehaviour
    {
        /// <summary>
        /// Ends a party member's action and returns it to battlePOS. Each exit path either calls
        /// ActionEnd or finishes the tween with Back() and then TurnEndProgress, in that order, so
        /// the turn moves on only after the battler is home.
        /// </summary>
        public void WaitBack()
        {
            Debug.Log("=> Call WaitBack");
            this.MG_AB_SKIP_DEBUFFCLEAR_FLG = false;
            //sortingOrder 再設定
            this.gameObject.GetComponent<SpriteRenderer>().sortingOrder = _systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.PlayersortingOrderDef;
            // A dead actor skips the return tween and the turn-end call here; ActionEnd handles
            // the rest.
            if (charaData.DeathFlg)
            {
                this._blnCancelFlgEnd = false;
                ActionEnd();
                return;
            }

            if (_doAssistFlg)
            {
                _doAssistFlg = false;
            }

            //敵全滅ならアクション終了
            if (SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Count == 0 && SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.WaveCount == SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.WaveAll)
            {
                this._blnCancelFlgEnd = false;
                ActionEnd();
                return;
            }

            // This flag is set by Go when there was no action to run, so the battler snaps back in
            // 0.01s with no back trigger and no sound.
            if (this._blnCancelFlgEnd)
            {
                this._blnCancelFlgEnd = false;
                // Every branch clears the cancel flag first so the next action starts with a clean
                // value.
                rect.DOLocalMove(battlePOS, 0.01f).SetEase(Ease.InSine).OnComplete(() =>
                {
                    Back();
                    SingletonMonoBehaviour<BattleManager>.Ins.TurnEndProgress(gameObject);
                });
            }
            else
            {
                this._blnCancelFlgEnd = false;
                // Old triggers are cleared so a stale trigger cannot fire after "back".
                ResetTriggers(GetComponent<Animator>());
                this.gameObject.GetComponent<Animator>().SetTrigger("back");
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.BACK_SWISH);
                if (_doAssistFlg)
                {
                    rect.DOLocalMove(battlePOS, 0.01f).SetEase(Ease.InQuad).OnComplete(() =>
                    {
                        Back();
                        SingletonMonoBehaviour<BattleManager>.Ins.TurnEndProgress(gameObject);
                    });
                }
                else
                {
                    // The normal return: a 0.5s InQuad tween that runs while the back animation
                    // and swish sound play.
                    rect.DOLocalMove(battlePOS, 0.5f).SetEase(Ease.InQuad).OnComplete(() =>
                    {
                        Back();
                        SingletonMonoBehaviour<BattleManager>.Ins.TurnEndProgress(gameObject);
                    });
                }
            }
        }

        /// <summary>
        /// On an assist turn this only clears the assist flag and does not report a turn end;
        /// otherwise it tells BattleManager the enemy's turn is over. In both cases ActionFlg and
        /// the sprite trail are switched off.
        /// </summary>
        public void WaitBackEnemy()
        {
            Debug.Log("=> Call WaitBackEnemy");
            if (_doAssistFlg)
            {
                _doAssistFlg = false;
            }
            else
            {
                SingletonMonoBehaviour<BattleManager>.Ins.TurnEndProgress(gameObject);
            }
            ActionFlg = false;
            gameObject.GetComponent<SpriteTrail>().enabled = false;
        }

        /// <summary>
        /// Coroutine for an assist attack. It switches ActionCoSEQ to AssistActionCoSEQ so that the
        /// Go call at the end reads the assist sequence. The effect is parented under BattleManager
        /// at charaData.Pos, its particles start after 0.4s, and the focus effect stops 0.1s later.
        /// </summary>
        public IEnumerator GoAssist()
        {
            _doAssistFlg = true;
            ActionCoSEQ = AssistActionCoSEQ;

            GameObject de = Instantiate(_assistEffect);
            // Passing false keeps the effect's local values, so the localPosition set next is
            // relative to BattleManager.
            de.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.transform, false);
            de.transform.localPosition = charaData.Pos;

            ResetTriggers(this.GetComponent<Animator>());
            this.gameObject.GetComponent<Animator>().SetTrigger("start_3");

            _gameManager.PlayFocusFX(true);
            _gameManager.SetProcessing(_assistVolume, GameManager.ECAMERATYPE.EMAINCAMERA, false);

            // The zoom first frames only this battler during the start animation. ReSetCamera then
            // clears it before the wider frame is set.
            _cameraManager.AddZoomCameraTargetOne(gameObject);

            yield return new WaitForSeconds(0.4f);
            de.GetComponent<ParticleSystem>().Play();

            yield return new WaitForSeconds(0.1f);
            _gameManager.PlayFocusFX(false);
            Debug.Log("Call Ready");

            ResetTriggers(this.GetComponent<Animator>());
            this.gameObject.GetComponent<Animator>().SetTrigger("ready");

            StartCoroutine(SingletonMonoBehaviour<BattleManager>.Ins.WaitSlow(0.1f));

            _cameraManager.ReSetCamera();

            // The second zoom frames the assisting battler plus every living enemy, so the shot
            // includes all possible targets.
            List<GameObject> targets = new List<GameObject>();
            targets.Add(gameObject);
            foreach (GameObject enemy in SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs)
            {
                if (!enemy.GetComponent<BattleActionManager>().charaData.DeathFlg)
                {
                    targets.Add(enemy);
                }
            }
            _cameraManager.AddZoomCameraTarget(targets);

            Go();
        }

        /// <summary>
        /// Starts a party member's action. It resets the per-action counters and flags and
        /// refreshes the live lists with UPDLiveSEQ, because the retargeting below reads them. It
        /// then resolves the first ASEQ entry's target, moves the battler toward it, and continues
        /// in Event_NextAction when the tween completes.
        /// </summary>
        public void Go()
        {
            this.BackFlg = false;
            _releaseflg = false;
            _cosHit = 0;
            _hitCounter = 0;
            _totalDmg = 0;

            // Must run before the LivePartySEQs and LiveEnemySEQs lookups below so that they
            // reflect the latest deaths.
            SingletonMonoBehaviour<BattleManager>.Ins.UPDLiveSEQ();

            fxI = 0;
            this._actionControllCount = 0;
            this._goDashFlg = false;
            this._partyAttackFlg = false;
            this._targetChangeFlg = false;


            Debug.Log("Call Ready");

            ResetTriggers(this.GetComponent<Animator>());
            this.GetComponent<Animator>().ResetTrigger("ready");

            //パーティ入替のため、いない場合終了
            if (ActionCoSEQ.ASEQ.Count == 0)
            {
                this._blnCancelFlgEnd = true;
                Event_NextAction(false);
                return;
            }

            // _exORMag starts at 1 for every action; only ChangeEX changes it.
            this._currentMagic = ActionCoSEQ.ASEQ[this._actionControllCount].magic;
            _exORMag = 1;
            this._ePREVCHARATYPE = ActionCoSEQ.ASEQ[this._actionControllCount].currentTarget;

            if (this._ePREVCHARATYPE == ECHARATYPE.PLAYER)
            {
                this._prevSEQ = ActionCoSEQ.ASEQ[this._actionControllCount].CTPartySEQ;
                //アクター死亡時は生存してるパーティにアクションを変更
                if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[this._prevSEQ].GetComponent<BattleActionManager>().charaData.DeathFlg)
                {
                    // 残りHP%の降順に。
                    if (SingletonMonoBehaviour<BattleManager>.Ins.LivePartySEQs.Count > 0)
                    {

                        // The comparison sorts in ascending order of HPper, so index 0 is the
                        // living member with the lowest HP percentage. For example, HPper values
                        // 80, 25 and 60 make the member at 25 the new target.
                        SingletonMonoBehaviour<BattleManager>.Ins.LivePartySEQs.Sort((x, y) => x.HPper.CompareTo(y.HPper));
                        this._prevSEQ = SingletonMonoBehaviour<BattleManager>.Ins.LivePartySEQs[0].SEQ;
                    }
                }
            }
            else
            {
                this._prevSEQ = ActionCoSEQ.ASEQ[this._actionControllCount].CTEnemySEQ;
                // An index beyond the enemy list falls back to 0 so the lookups below stay in
                // range.
                if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.Count <= this._prevSEQ)
                {
                    //不正SEQがあるので対処できるまでの応急処置
                    Debug.Log("不正ターゲット:" + this._prevSEQ);
                    this._prevSEQ = 0;
                }
                //アクター死亡時は生存してるパーティにアクションを変更
                if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._prevSEQ].GetComponent<BattleActionManager>().charaData.DeathFlg)
                {
                    //ソートで左から一番右端
                    if (SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Count > 0)
                    {
                        // The comparison sorts in descending order of POSX, so index 0 is the
                        // living enemy with the largest X position.
                        SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Sort((x, y) => y.POSX.CompareTo(x.POSX));
                        this._prevSEQ = SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs[0].SEQ;
                    }
                }
            }

            ActionFlg = false;

            //射程攻撃は毎回もどる
            if (this._ePREVCHARATYPE == ECHARATYPE.PLAYER && !_currentMagic.OUT)
            {
                if (charaData.SEQ != _prevSEQ)
                {
                    ResetTriggers(this.GetComponent<Animator>());
                    this.gameObject.GetComponent<Animator>().SetTrigger("PARTYMOVE");
                }
            }

            //ターゲット以外のENEMYはタイムスケール変更できるように
            //isPlayingに変更
            SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.ForEach((C) =>
            {
                C.GetComponent<BattleActionManager>().cY = C.GetComponent<RectTransform>().localPosition.y;
                C.GetComponent<BattleActionManager>().ActionFlg = true;
            });


            //Enemyに切替、１フレーム目は大きくいどうさせない
            {
                if (this._ePREVCHARATYPE == ECHARATYPE.PLAYER)
                {
                    // When the target is a party member, the battler stops 60 units to its right
                    // and 5 units nearer on Z.
                    this._nextTargetPOS = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[this._prevSEQ].GetComponent<BattleActionManager>().charaData.Pos;
                    this._nextTargetWidth = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[this._prevSEQ].GetComponent<RectTransform>().sizeDelta.x;
                    this._nextTargetHight = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[this._prevSEQ].GetComponent<RectTransform>().sizeDelta.y;
                    this.targetPOS = new Vector3(this._nextTargetPOS.x + 60f, this._nextTargetPOS.y, this._nextTargetPOS.z - 5);

                }
                else
                {
                    this._nextTargetPOS = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._prevSEQ].GetComponent<BattleActionManager>().charaData.Pos;
                    this._nextTargetWidth = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._prevSEQ].GetComponent<RectTransform>().sizeDelta.x;
                    this._nextTargetHight = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._prevSEQ].GetComponent<RectTransform>().sizeDelta.y;
                    // When the target is an enemy, the stop point is its x + width/4 + 40 + the
                    // size-based X adjust. For example, x 100 and width 200 with a zero adjust
                    // give 190. Y gets the size-based Y adjust, and Z is pulled 1 unit nearer.
                    this.targetPOS = new Vector3(this._nextTargetPOS.x + this._nextTargetWidth / 4 + 40f + GetTargetXAdjust(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._prevSEQ].GetComponent<BattleActionManager>().charaData.enemyData.eSIZE, false), this._nextTargetPOS.y + GetTargetYAdjust(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._prevSEQ].GetComponent<BattleActionManager>().charaData.enemyData.eSIZE, true), this._nextTargetPOS.z - 1);
                }

                // _actionStartPos keeps the spot where the action begins, whichever branch below
                // moves the battler.
                _actionStartPos = this.targetPOS;
                ResetTriggers(this.GetComponent<Animator>());
                float moveTime;
                // Three movement cases follow. A non-ranged action on an enemy dashes. A
                // non-ranged action on another party member makes a short 0.15s move. Anything
                // else (ranged, or aimed at itself) steps back 60 units over 0.1s. Each one ends
                // in Event_NextAction.
                if (_ePREVCHARATYPE == ECHARATYPE.ENEMY && !_currentMagic.OUT)
                {
                    this.ActionFlg = false;
                    this._goDashFlg = true;
                    StartCoroutine(GoDash());
                    moveTime = 0.45f;
                    // Dash time grows with distance: (|targetPOS.x| + world X) × 0.0012 ×
                    // DashMoveTime. For example, |targetPOS.x| 300 and world X 200 give 0.6 ×
                    // DashMoveTime seconds.
                    moveTime = (Mathf.Abs(this.targetPOS.x) + gameObject.GetComponent<RectTransform>().position.x) * 0.0012f;
                    moveTime = moveTime * _battleActionManagerVariable.DashMoveTime;
                    
                    // The step coroutine runs alongside the tween; it is called with 3 and 0.15s
                    // here and with 1 and 0.2s in the step-back case.
                    StartCoroutine(CoSteps(3, 0.15f));

                    if (_doAssistFlg)
                    {
                        rect.DOLocalMove(targetPOS, moveTime).SetEase(Ease.InSine).OnComplete(() =>
                        {
                            Event_NextAction();
                        });
                    }
                    else
                    {
                        rect.DOLocalMove(targetPOS, moveTime).SetEase(Ease.InSine).OnComplete(() =>
                        {
                            Event_NextAction();
                        });
                    }
                }
                else if (this._ePREVCHARATYPE == ECHARATYPE.PLAYER && !_currentMagic.OUT && charaData.SEQ != _prevSEQ)
                {
                    //射程攻撃
                    float moveTimePartyMove = 0.15f;
                    _partyAttackFlg = true;
                    rect.DOLocalMove(this.targetPOS, moveTimePartyMove).SetEase(Ease.InSine).OnComplete(() =>
                    {
                        Event_NextAction();
                    });
                }
                else
                {
                    moveTime = 0.1f;

                    StartCoroutine(CoSteps(1, 0.2f));

                    // The step back is relative to the battler's current local position, not to
                    // targetPOS.
                    rect.DOLocalMove(new Vector3(this.gameObject.transform.localPosition.x - 60, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z), moveTime).SetEase(Ease.InSine).OnComplete(() =>
                    {
                        Event_NextAction();
                    });
                }
            }
        }

        /// <summary>
        /// Finishes an action for either side. It expects a BattleEnemyManager on this object and
        /// clears ASEQ so a later Go or GoE finds it empty unless it is filled again.
        /// </summary>
        public void Return()
        {
            this.gameObject.GetComponent<BattleEnemyManager>().blnAction = false;

            SingletonMonoBehaviour<BattleManager>.Ins.UPDLiveSEQ();
            ActionFlg = false;
            ActionCoSEQ.ASEQ.Clear();

            //パーティの場合
            if (charaData.eCHARATYPE == ECHARATYPE.PLAYER)
            {
                SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.ForEach((C) =>
                {
                    C.GetComponent<BattleActionManager>().ActionFlg = false;

                });
                WaitBack();
                return;
            }

            //エネミーの場合
            if (this.gameObject.GetComponent<Animator>().runtimeAnimatorController != null)
            {
                this.gameObject.GetComponent<Animator>().enabled = true;


            }

            WaitBackEnemy();
        }

        /// <summary>
        /// Starts an enemy's action. It resets the counters like Go, but there is no movement
        /// tween; the first ASEQ entry starts directly through Event_NextAction. An empty sequence
        /// sets the cancel flag and goes straight to Return.
        /// </summary>
        public void GoE()
        {
            this.BackFlg = false;
            this._hitCounter = 0;
            this._totalDmg = 0;

            SingletonMonoBehaviour<BattleManager>.Ins.UPDLiveSEQ();
            fxI = 0;
            this._actionControllCount = 0;
            this._goDashFlg = false;

            if (ActionCoSEQ.ASEQ.Count == 0)
            {
                this._blnCancelFlgEnd = true;
                Return();
                return;
            }

            this._exORMag = 1;

            Debug.Log(charaData.enemyData.Name + "がおそいかかる！");
            this.ActionFlg = false;
            Debug.Log("GoE()敵初回ActionSEQ実行");
            if (ActionCoSEQ.ASEQ.Count != 0)
            {
                Event_NextAction();
            }
            else
            {
                Return();
            }
        }

        /// <summary>
        /// Swaps _currentMagic for a clone whose fields come from the first FXEXs entry whose
        /// ExHitNumber equals the given hit count. Later matches are ignored because of MacthFLG.
        /// With no match, the clone is unchanged, _exORMag stays 1 and _mainEffect is the base
        /// magic's FX. The parameter hides the _cosHit field, so only the argument is compared.
        /// </summary>
        public void ChangeEX(int _cosHit)
        {
            var ExMagic = _currentMagic.Clone();
            _exORMag = 1;
            this._mainEffect = Instantiate(_currentMagic.FX);
            bool MacthFLG = false;
            _currentMagic.FXEXs.ForEach((MAGIC.FXEX ex) =>
            {
                if (!MacthFLG && ex.ExHitNumber == _cosHit)
                {
                    MacthFLG = true;
                    ExMagic.TYPE = _currentMagic.TYPE;
                    ExMagic.ELEMENT = _currentMagic.ELEMENT;
                    // Type, element, status, crush, crack, damage type and range stay those of the
                    // base magic; the variant supplies OUT, the effect, the sound, the motion
                    // settings and the multiplier.
                    ExMagic.STATUSCOMMITs = _currentMagic.STATUSCOMMITs;
                    ExMagic.CRUSH = _currentMagic.CRUSH;
                    ExMagic.CRACKTYPE = _currentMagic.CRACKTYPE;
                    ExMagic.EDAMGETYPE = _currentMagic.EDAMGETYPE;
                    ExMagic.RANGE = _currentMagic.RANGE;
                    ExMagic.OUT = ex.OUT;
                    //MAGICKIND
                    if (ex.MAGICKINDs != null && ex.MAGICKINDs.Count > 0)
                    {
                        ExMagic.MAGICKINDs = ex.MAGICKINDs;
                    }

                    //エフェクト
                    Destroy(this._mainEffect);
                    this._mainEffect = Instantiate(ex.FX);
                    //サウンド
                    if (ex.SE_DEFAULT == 0)
                    {
                        ExMagic.SE = ex.SE;
                        this._actClip = ex.SE;
                    }
                    else
                    {
                        ExMagic.SE_DEFAULT = ex.SE_DEFAULT;
                        ExMagic.SE_DEFAULT_SUB = ex.SE_DEFAULT_SUB;

                        // Otherwise the IDs are looked up in the audio master's clip list. A
                        // missing main ID clears both clips, and a missing sub ID clears only the
                        // sub clip.
                        if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count(c => c.ID == ex.SE_DEFAULT) > 0)
                        {
                            this._actClip = SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == ex.SE_DEFAULT).CLIP;
                            if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count(c => c.ID == ex.SE_DEFAULT_SUB) > 0)
                            {
                                this._actClipSub = SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == ex.SE_DEFAULT_SUB).CLIP;
                            }
                            else
                            {
                                this._actClipSub = null;
                            }
                        }
                        else
                        {
                            this._actClip = null;
                            this._actClipSub = null; ;
                        }
                    }

                    ExMagic.EFXPOS = ex.EFXPOS;


                    ExMagic.HITSTOPFLG = ex.HITSTOPFLG;
                    //じたばた
                    ExMagic.EJUMPFLG = ex.EJUMPFLG;
                    ExMagic.EJUMPY = ex.EJUMPY;
                    ExMagic.EJUMPDURATION = ex.EJUMPDURATION;
                    //くるくると回転攻撃
                    ExMagic.EROTEFLG = ex.EROTEFLG;
                    ExMagic.EROTEZ = ex.EROTEZ;
                    ExMagic.EROTEDURATION = ex.EROTEDURATION;

                    //ふるえる
                    ExMagic.ESHAKEFLG = ex.ESHAKEFLG;
                    ExMagic.ESHAKEDURATION = ex.ESHAKEDURATION;
                    ExMagic.ESHAKESTRENTGH = ex.ESHAKESTRENTGH;
                    ExMagic.ESHAKEVIBRATION = ex.ESHAKEVIBRATION;


                    // The variant's multiplier replaces the reset value of 1 only when a match was
                    // found.
                    _exORMag = ex.ExORMag;
                }
            });

            _currentMagic = ExMagic;
        }

        #region 鳴らす
        /// <summary>
        /// Plays the action's main and sub clips. It does nothing when there is no main clip. When
        /// range is true, both calls pass -0.1f as the extra argument.
        /// </summary>
        public IEnumerator PlayActionSE(bool range = false)
        {

            if (this._actClip == null)
            {
                yield break;
            }
            if (range)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(this._actClip, -0.1f);
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(this._actClipSub, -0.1f);
            }
            else
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(this._actClip);
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(this._actClipSub);
            }
            yield return null;
        }
        #endregion

        /// <summary>
        /// After the given wait, spawns one text popup at once above the target given by side and
        /// SEQ. The text color comes from the magic kind unless subkind overrides it. The shared
        /// TextPrefab's color is set before Spawn and put back to the default afterwards.
        /// </summary>
        public IEnumerator PopOther(ECHARATYPE eCHARATYPE, int SEQ, string Dmg, EMAGICKIND tYPE = EMAGICKIND.NONE, float wait = 0.2f, float posy = 0.0f, float scale = 1.8f, float textwidth = 26f, float popupspeed = 0.05f, GameObject sbbonus = null, Vector3? PopOffset = null, bool addcard = false, bool subkind = false)
        {
            yield return new WaitForSeconds(wait);
            Color color = _systemVariableMaster.SystemColor.SystemColorTextDefult;
            Vector3 pos = new Vector3();

            color = SingletonMonoBehaviour<UtilityManager>.Ins.GetBattleTextFontColor(tYPE);

            if (subkind)
            {
                //カード封印
                color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_SUBKIND;
            }

            float FXY;
            if (eCHARATYPE == ECHARATYPE.PLAYER)
            {
                //パーティターゲットはy位置修正
                FXY = 0f;
                // Party popups go 40 units below the member, plus posy, plus DamageCount × 18. For
                // example, DamageCount 2 and posy 0 give y − 4. The count is then reset to 0.
                pos = new Vector3(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ].GetComponent<RectTransform>().localPosition.x, gameObject.GetComponentInParent<BattleManager>().BCHARs[SEQ].GetComponent<RectTransform>().localPosition.y - 40f + posy + DamageCount * 18, 1);
                DamageCount = 0;
                GameObject go = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ];
            }
            else
            {
                FXY = 0f;

                GameObject go = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ];
                // Enemy popups use the enemy's battlePOS X and current local Y, each shifted by
                // the enemy data's FX adjust.
                pos = new Vector3(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].GetComponent<BattleActionManager>().battlePOS.x + SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].GetComponent<BattleActionManager>().charaData.enemyData.FXadjustX, SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].transform.localPosition.y - 40f + posy + FXY + SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].GetComponent<BattleActionManager>().charaData.enemyData.FXadjustY, 1);
            }


            // A bonus object replaces the computed position with its world position plus (80, 40).
            if (sbbonus != null)
            {
                pos = new Vector3(sbbonus.transform.position.x + 80, sbbonus.transform.position.y + 40, 1);
            }

            if (addcard)
            {
                //追加カード配置
                SingletonMonoBehaviour<BattleManager>.Ins.TextPrefab.SetColor(_systemVariableMaster.SystemColor.SystemAddCard);
            }
            else
            {
                //事前に色を変更しておかないと個別の色が消える
                SingletonMonoBehaviour<BattleManager>.Ins.TextPrefab.SetColor(color);
            }
            // The offset is added last, so it also shifts the bonus position.
            if (PopOffset.HasValue)
            {
                pos += PopOffset.Value;
            }

            BattleMassageData data = new BattleMassageData();
            data.ETEXT_PREFAB_TYPE = ETEXT_PREFAB_TYPE.BATTLE;
            data.PopPos = pos;
            data.PopTextColor = color;
            data.PopText = Dmg;
            SingletonMonoBehaviour<BattleManager>.Ins.TextPrefab.SetFontMaterial(SingletonMonoBehaviour<FontManager>.Ins.currentMainFont);
            SingletonMonoBehaviour<BattleManager>.Ins.TextPrefab.Spawn(pos, Dmg);
            SingletonMonoBehaviour<BattleManager>.Ins.TextPrefab.SetColor(_systemVariableMaster.SystemColor.SystemColorTextDefult);
        }

        /// <summary>
        /// Like PopOther, but the text is queued through PopBattleextMessage instead of being
        /// spawned at once. Buff and debuff popups take their category's color in place of the kind
        /// color. The popup is tied to the target object and placed at adjustPos, or at the default
        /// adjustPOS when none is given.
        /// </summary>
        public IEnumerator PopOther_wait(ECHARATYPE eCHARATYPE, int SEQ, string Dmg, EMAGICKIND tYPE = EMAGICKIND.NONE, float wait = 0.2f, float posy = 0.0f, float textwidth = 26, GameObject sbbonus = null, Vector3? PopOffset = null, Vector3? adjustPos = null, bool buffdebuff = false, EBUFFCATEGORY eBUFFCATEGORY = EBUFFCATEGORY.BUFF)
        {
            yield return new WaitForSeconds(wait);
            GameObject go = null;
            Color color = _systemVariableMaster.SystemColor.SystemColorTextDefult;
            Vector3 pos = new Vector3();

            color = SingletonMonoBehaviour<UtilityManager>.Ins.GetBattleTextFontColor(tYPE);

            if (buffdebuff)
            {
                switch (eBUFFCATEGORY)
                {
                    case EBUFFCATEGORY.BUFF:
                        color = _systemVariableMaster.SystemColor.SystemBUFF;
                        break;
                    case EBUFFCATEGORY.DEBUFF:
                        color = _systemVariableMaster.SystemColor.SystemDEBUFF_pop;
                        break;
                }
            }

            if (eCHARATYPE == ECHARATYPE.PLAYER)
            {
                go = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ];
                // Party popups use the same DamageCount × 18 lift as PopOther and reset the count
                // in the same way.
                pos = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y - 40f + posy + DamageCount * 18, 1);
                DamageCount = 0;
            }
            else
            {
                float FXY = 0f;

                go = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ];
                pos = new Vector3(go.GetComponent<BattleActionManager>().battlePOS.x + go.GetComponent<BattleActionManager>().charaData.enemyData.FXadjustX, go.transform.localPosition.y - 40f + posy + FXY + go.GetComponent<BattleActionManager>().charaData.enemyData.FXadjustY, 1);
            }
            //事前に色を変更しておかないと個別の色が消える
            SingletonMonoBehaviour<BattleManager>.Ins.TextPrefab.SetColor(color);

            if (PopOffset.HasValue)
            {
                pos += PopOffset.Value;
            }

            BattleMassageData data = new BattleMassageData();
            data.ETEXT_PREFAB_TYPE = ETEXT_PREFAB_TYPE.BATTLE;
            data.PopPos = pos;
            data.PopTextColor = color;
            data.PopText = Dmg;
            data.PopObj = go;

            if (adjustPos != null)
            {
                data.adjustPOS = adjustPos.Value;
            }

            PopBattleextMessage(data);
        }


        /// <summary>
        /// Queues a message. The processor starts only when none is running; ProcessMessageQueue
        /// sets isShowingMessage before its first yield, so calls made right after this one only
        /// enqueue.
        /// </summary>
        public void PopBattleextMessage(BattleMassageData data)
        {
            messageQueue.Enqueue(data);

            if (!isShowingMessage)
            {
                messageRoutine = StartCoroutine(ProcessMessageQueue());
            }
        }

        /// <summary>
        /// Shows the queued messages one at a time, messageInterval apart. Messages queued during a
        /// wait are picked up by the same loop. Both flags are cleared only after the queue is
        /// empty.
        /// </summary>
        private IEnumerator ProcessMessageQueue()
        {
            isShowingMessage = true;

            while (messageQueue.Count > 0)
            {
                //バトル中のメッセージ表示の場合
                while (!SingletonMonoBehaviour<GameManager>.Ins.isTopScreenBattle()) { yield return new WaitForSeconds(0.2f); }

                var message = messageQueue.Dequeue();

                DamageNumber tp = SingletonMonoBehaviour<BattleManager>.Ins.TextPrefab;

                tp.SetFontMaterial(SingletonMonoBehaviour<FontManager>.Ins.currentMainFont);

                // Each message is spawned at the origin and then parented to its target, so
                // adjustPOS becomes a position relative to that object.
                DamageNumber toptionals = tp.Spawn(Vector3.zero, message.PopText, message.PopTextColor);
                toptionals.transform.SetParent(message.PopObj.transform);
                toptionals.transform.localPosition = message.adjustPOS;

                yield return new WaitForSeconds(messageInterval);
            }

            isShowingMessage = false;
            messageRoutine = null;
        }

        /// <summary>
        /// Queues ability data in a separate queue and starts ShowAbilityMessage only while
        /// isShowingMessage_ability is false; this method does not set that flag.
        /// </summary>
        public void PopAbilityMessage(ShowAbiltyData showAbiltyData)
        {
            messageQueue_ability.Enqueue(showAbiltyData);
            if (!isShowingMessage_ability)
            {
                StartCoroutine(ShowAbilityMessage());
            }
        }

    }
}
