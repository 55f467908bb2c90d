/*
 * Runs an enemy's attack turn and the buff, effect and positioning helpers around it on the shared
 * BattleActionManager. DoEnemyAction shows the skill message and picks the target from
 * _ePREVCHARATYPE and _prevSEQ. It then starts BattleManager.SpecialFade and animates the enemy by
 * the skill's action type: a fixed jump, a DOTween sequence built from ENEMY_ACTION_SEQs, a short
 * sway, or a dash to the target. Only the sway and dash paths start WaitAction. PlayEnemySubFX and
 * SetPost place and move particle effects relative to this enemy, the target or the home position.
 * The remaining methods tick buff/debuff turns, give size-based offsets, play dash and step cues,
 * restore stance and brightness, and hand the turn back through BattleManager.TurnEndProgress.
 */
using BU;
using CHAR;
using COMDATA;
using DamageNumbersPro;
using DG.Tweening;
using ENEMY;
using CALBETEC;
using GIMMICK;
using MAGIC;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static UnityEngine.ParticleSystem;

namespace AM
{
    //BattleActionManager
    //バトルでのアクションをつかさどる処理
    public partial class BattleActionManager : MonoBehaviour
    {
        /// <summary>
        /// Reads _currentMagic, charaData, _ePREVCHARATYPE and _prevSEQ, so these must already hold
        /// the acting enemy, its skill and its chosen target when this is called.
        /// </summary>
        private void DoEnemyAction()
        {
            // The message is looked up in the INPUT string table by the skill ID, and the banner
            // is shown only when the lookup returns a non-empty string.
            var message = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, _currentMagic.ID.ToString());

            if (message != "")
            {
                SingletonMonoBehaviour<BattleManager>.Ins.ShowActionMessageEnemy(message);
            }
            //エネミーのプレイヤーを攻撃
            //R_FLGを見て敵が単体か全体

            var forcePartyFlg = false;
            var forceEnemyFlg = false;

            // The force flags are set only for RANGE skills. A non-range skill passes both flags
            // as false to SpecialFade, even when eFORCETARGET is set.
            if (_currentMagic.RANGE)
            {
                switch (_currentMagic.eFORCETARGET)
                {
                    case EFORCETARGET.FORCEPARTYTARGET:
                        forcePartyFlg = true;
                        break;
                    case EFORCETARGET.FORCEENEMYTARGET:
                        forceEnemyFlg = true;
                        break;
                }
            }
            Debug.Log("@" + charaData.enemyData.eENEMYID + "の攻撃" + _currentMagic.ID);

            GameObject target = null;
            // The target comes from the party list when the previous character type is PLAYER and
            // from the enemy list for any other type. The Count check leaves target null when
            // _prevSEQ is past the end of the list.
            if (_ePREVCHARATYPE == ECHARATYPE.PLAYER)
            {
                if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARs.Count > _prevSEQ)
                    target = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_prevSEQ];
            }
            else if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.Count > _prevSEQ)
            {
                target = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_prevSEQ];
            }

            // SpecialFade runs as a separate coroutine and is not awaited, so the movement below
            // starts in the same frame as the fade.
            StartCoroutine(SingletonMonoBehaviour<BattleManager>.Ins.SpecialFade(charaData.SEQ, _prevSEQ, forcePartyFlg, forceEnemyFlg, _currentMagic.MSGWITEDURATION, _currentMagic.eFORCETARGET, _currentMagic.EFADEEFFECT, gameObject, ECHARATYPE.ENEMY));
            // The target type, index and effect position go into the _fx fields before any branch
            // below returns, so every action type leaves them set to this action's target.
            _eFXTARGETCHARATYPE = _ePREVCHARATYPE;
            _fxSeq = _prevSEQ;
            _fxPos = _currentMagic.EFXPOS;


            //　かばう用
            switch (_currentMagic.eFORCETARGET)
            {
                // FORCEPARTYTARGET and FORCESELFTARGET call SwitchCharaStatus(false). Every other
                // target mode, including no forced target, calls it with true.
                case EFORCETARGET.FORCEPARTYTARGET:
                case EFORCETARGET.FORCESELFTARGET:
                    SingletonMonoBehaviour<BattleManager>.Ins.SwitchCharaStatus(false);
                    break;
                default:
                    SingletonMonoBehaviour<BattleManager>.Ins.SwitchCharaStatus(true);
                    break;
            }

            // Marks this enemy's BattleEnemyManager as acting for the rest of the action.
            gameObject.GetComponent<BattleEnemyManager>().blnAction = true;

            // The Animator is switched off only when a controller is assigned, so it stops driving
            // the object while the tweens below move the RectTransform.
            if (gameObject.GetComponent<Animator>().runtimeAnimatorController != null)
                gameObject.GetComponent<Animator>().enabled = false;

            var _MoveSpeed = 10f;
            var EnemyEffectWait = 0.5f;
            // The current local y is kept in cY before any branch moves the enemy.
            cY = GetComponent<RectTransform>().localPosition.y;

            switch (_currentMagic.EENMYACTIONTYPE)
            {
                // JUMP scales ENEMYEFFECTWAIT by 0.8 and splits the result. For example, 1.5
                // becomes 1.2, which gives a 0.4 s jump to 20 units below the target (one unit
                // nearer in z) and a 0.6 s jump home.
                case EENEMYACTIONTYPE.JUMP:
                    ActionFlg = true;
                    EnemyEffectWait = _currentMagic.ENEMYEFFECTWAIT * 0.8f;
                    StartCoroutine(CoWaitFade(gameObject, 0, 0.2f, EnemyEffectWait / 3));
                    Event_DashFX(true, EDASHTYPE.L, ECHARATYPE.ENEMY, 0, 100f);
                    // The target jump plays first and lands there with Landing, then the home jump
                    // follows. The target jump reads target directly, so the JUMP type
                    // throws when no target was found.
                    DOTween.Sequence()
                        .Append(rect.DOLocalJump(new Vector3(target.transform.localPosition.x, target.transform.localPosition.y - 20f, target.transform.localPosition.z - 1), 240f, 3, EnemyEffectWait / 3).SetEase(Ease.InOutCirc))
                        .AppendCallback(Landing)
                        .Append(rect.DOLocalJump(charaData.Pos, 240f, 1, EnemyEffectWait / 2).SetEase(Ease.OutCirc));
                    // JUMP returns here, so it never reaches the WaitAction calls at the end of
                    // the method.
                    return;
                case EENEMYACTIONTYPE.CUSTOM:

                    // All CUSTOM steps are appended to one sequence, in list order. The zoom local
                    // is captured by the callbacks, so a later RETURN step can see whether an
                    // earlier step zoomed the camera.
                    var _seq = DOTween.Sequence();
                    bool zoom = false;
                    foreach (var eac in _currentMagic.ENEMY_ACTION_SEQs)
                    {
                        // The sprite is swapped while the sequence is being built, not when its
                        // step plays. When several steps carry CHANGE_IMAGE, the last non-null one
                        // is the sprite shown.
                        if (eac.CHANGE_IMAGE != null)
                        {
                            gameObject.GetComponent<SpriteRenderer>().sprite = eac.CHANGE_IMAGE;
                        }
                        // ActionFlg takes each step's ACTION_FLG at the moment that step is
                        // reached during playback.
                        _seq.AppendCallback(() =>
                        {
                            ActionFlg = eac.ACTION_FLG;
                        });


                        // The path points are sampled now, at build time, not when the step plays.
                        // For example, SELF at (100,0,0) with MOVE_TO_POS (-50,20,0) gives
                        // (50,20,0). DEFAULT uses the home position and ignores MOVE_TO_POS, and
                        // NONE adds no point.
                        List<Vector3> path = new List<Vector3>();
                        var pos = Vector3.zero;
                        if (eac.enemyTargetPOS != null)
                        {
                            foreach (var etp in eac.enemyTargetPOS)
                            {
                                switch (etp.eENEMYACTION_OFFSETPOS)
                                {

                                    case EENEMYACTION_OFFSETPOS.SELF:
                                        pos = gameObject.transform.localPosition;
                                        pos += etp.MOVE_TO_POS;
                                        path.Add(pos);
                                        break;
                                    case EENEMYACTION_OFFSETPOS.TARGET:
                                        pos = target.transform.localPosition;
                                        pos += etp.MOVE_TO_POS;
                                        path.Add(pos);
                                        break;
                                    case EENEMYACTION_OFFSETPOS.DEFAULT:
                                        pos = new Vector3(charaData.Pos.x, charaData.Pos.y, charaData.Pos.z);
                                        path.Add(pos);
                                        break;
                                    case EENEMYACTION_OFFSETPOS.NONE:
                                        break;
                                }
                            }
                        }
                        //カメラズーム

                        if (eac.ZOOM && eac.PROCAMERADATA != null && SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BattleCamera)
                        {
                            _seq.AppendCallback(() =>
                            {
                                zoom = true;
                                SingletonMonoBehaviour<BattleManager>.Ins.ResetEnemyCamera();
                                SingletonMonoBehaviour<BattleManager>.Ins.ZoomCameraSelf(this.gameObject, eac.PROCAMERADATA, charaData.enemyData.eSIZE);
                            });
                        }

                        switch (eac.TYPE)
                        {
                            // MAIN calls ActionSEQ and then holds for DURATION. With ZOOM_CHANGE
                            // and the camera option on, the camera is then re-zoomed onto the
                            // target at size M with the same camera data.
                            case EENEMYACTIONSEQTYPE.MAIN:
                                _seq.AppendCallback(() =>
                                {
                                    ActionSEQ();
                                });
                                _seq.AppendInterval(eac.DURATION);

                                if (eac.ZOOM_CHANGE && SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BattleCamera)
                                {
                                    _seq.AppendCallback(() =>
                                    {
                                        SingletonMonoBehaviour<BattleManager>.Ins.ZoomCameraSelf(
                                        target,
                                        eac.PROCAMERADATA,
                                        ESIZE.M);
                                    });
                                }

                                break;
                            // SUB_JUMP jumps only to the first path point, waits FX_DURATION,
                            // plays the effect, shakes optionally, then waits DURATION. For
                            // example, jump 0.5, FX 0.1 and DURATION 0.3 fire the effect at 0.6 s
                            // and end the step at 0.9 s.
                            case EENEMYACTIONSEQTYPE.SUB_JUMP:
                                if (path != null)
                                {
                                    _seq.Append(rect.DOLocalJump(path[0], eac.JUMP_POWER, eac.JUMP_COUNT, eac.JUMP_DURATION)
                                    .SetEase(eac.MOVE_TO_EASE));
                                }

                                _seq.AppendInterval(eac.FX_DURATION);

                                _seq.AppendCallback(() =>
                                {
                                    // With FX_MOVE, the effect gets the FXTargetPOS route and the
                                    // target so it travels. Without it, the effect is attached to
                                    // this enemy.
                                    if (eac.FX_MOVE)
                                    {
                                        PlayEnemySubFX(eac.FX, eac.SE, eac.FXTargetPOS, target, eac.SE_DEFAULT);
                                    }
                                    else
                                    {
                                        PlayEnemySubFX(eac.FX, eac.SE, null, null, eac.SE_DEFAULT);
                                    }
                                });

                                if (eac.CAMERA_SHAKE)
                                {
                                    _seq.AppendCallback(() =>
                                    {
                                        ShakeCamera(eac.CAMERA_SHAKE_DURATION, eac.CAMERA_SHAKE_STRENGTH, eac.CAMERA_SHAKE_VIBERATION);
                                    });
                                }
                                _seq.AppendInterval(eac.DURATION);


                                break;
                            case EENEMYACTIONSEQTYPE.SUB:
                                if (path != null)
                                {
                                    // A single point is reached with a straight move. Two or more
                                    // points are traversed as a CatmullRom curve. Both use
                                    // MOVE_DURATION and MOVE_TO_EASE.
                                    if (path.Count == 1)
                                    {
                                        _seq.Append(rect.DOLocalMove(path[0], eac.MOVE_DURATION)
                                        .SetEase(eac.MOVE_TO_EASE));
                                    }
                                    else
                                    {
                                        _seq.Append(rect.DOLocalPath(path.ToArray(), eac.MOVE_DURATION, PathType.CatmullRom)
                                        .SetEase(eac.MOVE_TO_EASE));
                                    }

                                }

                                _seq.AppendInterval(eac.FX_DURATION);

                                _seq.AppendCallback(() =>
                                {
                                    if (eac.FX_MOVE)
                                    {
                                        PlayEnemySubFX(eac.FX, eac.SE, eac.FXTargetPOS, target, eac.SE_DEFAULT);
                                    }
                                    else
                                    {
                                        PlayEnemySubFX(eac.FX, eac.SE, null, null, eac.SE_DEFAULT);
                                    }
                                });

                                if (eac.CAMERA_SHAKE)
                                {
                                    _seq.AppendCallback(() =>
                                    {
                                        ShakeCamera(eac.CAMERA_SHAKE_DURATION, eac.CAMERA_SHAKE_STRENGTH, eac.CAMERA_SHAKE_VIBERATION);
                                    });
                                }
                                _seq.AppendInterval(eac.DURATION);


                                break;
                            case EENEMYACTIONSEQTYPE.RETURN:
                                {
                                    // RETURN moves back to charaData.Pos and then waits another
                                    // MOVE_DURATION, so the step lasts twice MOVE_DURATION. The
                                    // zoom is reset only if an earlier step of this sequence
                                    // zoomed in.
                                    _seq.Append(rect.DOLocalMove(charaData.Pos, eac.MOVE_DURATION)
                                    .SetEase(eac.MOVE_TO_EASE));

                                    _seq.AppendInterval(eac.MOVE_DURATION);

                                    _seq.AppendCallback(() =>
                                    {
                                        if (zoom)
                                        {
                                            _cameraManager.ResetZoomRate(charaData.enemyData.eSIZE);
                                        }
                                    });
                                }
                                break;
                        }
                    }
                    // Unlike the sway and dash branches below, CUSTOM starts no WaitAction here.
                    _seq.Play();
                    return;


            }

            // The remaining action types scale ENEMYEFFECTWAIT by 0.8 again.
            EnemyEffectWait = _currentMagic.ENEMYEFFECTWAIT * 0.8f;
            // OUT sways 20 units right of home and back over half the wait, and skips the camera
            // reset. For example, ENEMYEFFECTWAIT 1 gives a 0.4 s path and WaitAction(0.4).
            if (_currentMagic.OUT)
            {
                _MoveSpeed = 20f;
                Vector3[] path =
                    {
                                new Vector3(charaData.Pos.x + _MoveSpeed, charaData.Pos.y, charaData.Pos.z),
                                new Vector3(charaData.Pos.x, charaData.Pos.y, charaData.Pos.z)
                            };
                rect.DOLocalPath(path, EnemyEffectWait / 2, PathType.CatmullRom).SetEase(Ease.OutCirc);
                StartCoroutine(WaitAction(EnemyEffectWait / 2));
                return;
            }

            //カメラ
            if (SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BattleCamera)
            {
                SingletonMonoBehaviour<BattleManager>.Ins.ResetEnemyCamera();
            }

            // The dash runs to 80 units left of the target's home position (its charaData.Pos, not
            // where it currently stands) and then back home, over the full wait.
            _MoveSpeed = 80f;
            if (target != null)
            {
                var pos = target.transform.localPosition;
                Vector3[] path =
                {
                        new Vector3(target.GetComponent<BattleActionManager>().charaData.Pos.x - _MoveSpeed, target.GetComponent<BattleActionManager>().charaData.Pos.y, target.GetComponent<BattleActionManager>().charaData.Pos.z),
                        new Vector3(charaData.Pos.x, charaData.Pos.y, charaData.Pos.z)
                        };

                rect.DOLocalPath(path, EnemyEffectWait, PathType.CatmullRom).SetEase(Ease.InOutCirc);
            }

            // WaitAction starts at half the wait, while the dash is still moving, and it also runs
            // when no target was found and the enemy stays still.
            StartCoroutine(WaitAction(EnemyEffectWait / 2));
        }

        /// <summary>
        /// Instantiates the effect and either routes it along a FROM, optional CENTER and TO path
        /// under BattleManager, or attaches it to this enemy. The sound is handled after that and
        /// plays even when fx is null.
        /// </summary>
        public void PlayEnemySubFX(GameObject fx, AudioClip se, EnemyFXTargetPOS enemyFXTargetPOS = null, GameObject targetobj = null, AUDIO.ESE se_default = AUDIO.ESE.NONE)
        {
            if (fx != null)
            {
                var effect = Instantiate(fx);
                //敵エフェクトの場合          

                if (enemyFXTargetPOS != null)
                {
                    effect.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.transform);

                    List<Vector3> path = new();
                    SetPost(ref path, targetobj, enemyFXTargetPOS.FX_OFFSETPOS_FROM, enemyFXTargetPOS.MOVE_FROM_POS);
                    // The start position is read from path[0], so FX_OFFSETPOS_FROM has to be a
                    // mode that adds a point (not NONE).
                    effect.GetComponent<Transform>().localPosition = path[0];
                    if (enemyFXTargetPOS.FX_OFFSETPOS_CENTER != EENEMYACTION_OFFSETPOS.NONE)
                    {
                        SetPost(ref path, targetobj, enemyFXTargetPOS.FX_OFFSETPOS_CENTER, enemyFXTargetPOS.MOVE_CENTER_POS, enemyFXTargetPOS.MOVE_CENTER_RANDOM);
                    }
                    SetPost(ref path, targetobj, enemyFXTargetPOS.FX_OFFSETPOS_TO, enemyFXTargetPOS.MOVE_TO_POS);
                    // The tween path still contains the start point as its first entry and runs
                    // over DURATION with MOVE_TO_EASE.
                    effect.GetComponent<Transform>().DOLocalPath(path.ToArray(), enemyFXTargetPOS.DURATION, PathType.CatmullRom).SetEase(enemyFXTargetPOS.MOVE_TO_EASE);
                }
                else
                {
                    effect.transform.SetParent(gameObject.transform);
                    float sizex = 0f;
                    float sizey = 0f;
                    // Only XLL enemies shift an attached effect, by a third of FXadjust. For
                    // example, FXadjustX 90 gives x = 30. Every other size places it at the local
                    // origin.
                    if (charaData.enemyData.eSIZE == ESIZE.XLL)
                    {
                        sizex = charaData.enemyData.FXadjustX / 3;
                        sizey = charaData.enemyData.FXadjustY / 3;
                    }
                    effect.transform.localPosition = new Vector3(sizex, sizey);
                }
                effect.GetComponent<ParticleSystem>().Play();
            }
            // With no default ID, the given clip is played. Otherwise the clip is looked up by ID
            // in the audio master, and nothing plays when no entry matches.
            if (se_default == AUDIO.ESE.NONE)
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(se);
            else
            {
                if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count(c => c.ID == se_default) > 0)
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == se_default).CLIP);
            }
        }

        /// <summary>
        /// Appends at most one point to path, relative to this enemy, the target or the home
        /// position. NONE adds nothing. The offset's z is dropped, so the base position's z is
        /// kept.
        /// </summary>
        public void SetPost(ref List<Vector3> path, GameObject target, EENEMYACTION_OFFSETPOS eENEMYACTION_OFFSETPOS, Vector3 offset, float centerrondam = 0)
        {
            var pos = Vector3.zero;



            switch (eENEMYACTION_OFFSETPOS)
            {
                case EENEMYACTION_OFFSETPOS.SELF:
                    pos = gameObject.transform.localPosition;
                    var sizex = 0f;
                    var sizey = 0f;
                    if (charaData.enemyData.eSIZE == ESIZE.XLL)
                    {
                        // For XLL this adds FXadjust divided by 1.5. For example, FXadjust
                        // (150,60) with offset (10,20) gives this enemy's position plus (110,60)
                        // before jitter.
                        sizex = charaData.enemyData.FXadjustX / 1.5f;
                        sizey = charaData.enemyData.FXadjustY / 1.5f;
                    }
                    // The random jitter is applied only to y. Its bounds are
                    // Mathf.Abs(centerrondam) and centerrondam, so the default of 0 makes both
                    // bounds zero.
                    pos += new Vector3(offset.x + sizex, offset.y + sizey + CALBETECRandom.Range(Mathf.Abs(centerrondam), centerrondam));
                    path.Add(pos);
                    break;
                case EENEMYACTION_OFFSETPOS.TARGET:
                    // The TARGET mode reads target's transform, so a caller using it must supply a
                    // target object.
                    pos = target.transform.localPosition;
                    pos += new Vector3(offset.x, offset.y + CALBETECRandom.Range(Mathf.Abs(centerrondam), centerrondam));
                    path.Add(pos);
                    break;
                case EENEMYACTION_OFFSETPOS.DEFAULT:
                    pos = new Vector3(charaData.Pos.x, charaData.Pos.y, charaData.Pos.z);
                    pos += new Vector3(offset.x, offset.y + CALBETECRandom.Range(Mathf.Abs(centerrondam), centerrondam));
                    path.Add(pos);
                    break;
                case EENEMYACTION_OFFSETPOS.NONE:
                    break;
            }

        }


        //　バフデバフのターン進行
        public void ProgressBuffDebuff(EENDTYPE eENDTYPE, bool gainprogress = false)
        {
            Debug.Log($"=>Call ProgressBuffDebuff eENDTYPE {eENDTYPE}");

            //全滅していたら通さない
            if (GetComponentInParent<BattleManager>().LivePartySEQs.Count == 0)
            {
                Debug.Log($"ProgressBuffDebuff 全滅");
                return;
            }

            foreach (var bd in charaData.BuffDEBuffs)
            {
                if (bd.ENDTYPE == eENDTYPE)
                {
                    // TURNSTARTCLEAR entries go straight to zero turns. Other timed entries lose
                    // one turn only while TURN is above zero, so it never goes negative.
                    if (bd.ENDTYPE == EENDTYPE.TURNSTARTCLEAR)
                    {
                        bd.TURN = 0;
                    }
                    else if (bd.ENDTYPE != EENDTYPE.NONE)
                    {
                        if (bd.TURN > 0)//ターンがゼロにならないように
                        {
                            bd.TURN--;
                            int value;

                            switch (bd.ID)
                            {
                                // Critical gain multiplies Value by the master VALUE_GAIN and caps
                                // it at 1. For example, 0.3 with gain 2 becomes 0.6, then 1.2,
                                // which is capped to 1.
                                case EBUFFDEBUFFID.BD_CRT_GAIN:
                                    value = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == bd.ID).VALUE_GAIN;

                                    if (value > 0)
                                    {
                                        bd.Value = bd.Value * value;
                                        if (bd.Value > 1f)
                                        {
                                            bd.Value = 1f;
                                        }
                                    }
                                    break;
                                case EBUFFDEBUFFID.BD_ATK_GAIN:
                                case EBUFFDEBUFFID.BD_DEF_GAIN:
                                case EBUFFDEBUFFID.BD_CRTFX_GAIN:
                                case EBUFFDEBUFFID.BD_CHAINFX_GAIN:
                                    // These gains multiply without a cap, and a VALUE_GAIN of zero
                                    // or less leaves Value unchanged.
                                    value = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == bd.ID).VALUE_GAIN;
                                    if (value > 0)
                                    {
                                        bd.Value = bd.Value * value;
                                    }
                                    break;
                            }
                        }
                        // The gimmick counter is called for every matching timed entry, including
                        // ones whose TURN was already zero.
                        SingletonMonoBehaviour<BattleGimmickManager>.Ins.GimmickTurnCount(bd, charaData);
                    }
                }
            }
            // Every entry at zero turns ends its side effect here, including entries not matched
            // in this call. TURN_SKIP clears the skip flag, and TAKE_AWAY calls StopTakeAwasy.
            foreach (var bd in charaData.BuffDEBuffs)
            {
                if (bd.TURN == 0)
                {
                    switch (bd.vALUTYPE)
                    {
                        case EVALUTYPE_BUFFDEBUFF.TURN_SKIP:
                            charaData.TurnSkipFlg = false;
                            break;
                        case EVALUTYPE_BUFFDEBUFF.TAKE_AWAY:
                            StopTakeAwasy(gameObject);
                            break;
                    }
                }
            }
            // Entries at zero turns are removed unless PermanenceFlg or GimickFinish keeps them in
            // the list.
            charaData.BuffDEBuffs.RemoveAll(bd => bd.TURN == 0 && bd.PermanenceFlg == false && bd.GimickFinish == false);
        }

        /// <summary>
        /// Gives a y offset per size. With movepos, OBJ and XL are treated as L (5). Without it, XL
        /// falls to the default 0 and OBJ gives 5. SS gives -80, S and M give 30, LL gives -13, XLL
        /// gives 280 and LAV gives 500.
        /// </summary>
        public float GetTargetYAdjust(ESIZE eSIZE, bool movepos = false)
        {
            var pos = 0f;
            ESIZE targetsize = eSIZE;
            if (movepos)
            {
                switch (eSIZE)
                {
                    case ESIZE.OBJ:
                    case ESIZE.XL:
                        targetsize = ESIZE.L;
                        break;
                }
            }
            switch (targetsize)
            {
                case ESIZE.SS:
                    pos = -80;
                    break;
                case ESIZE.S:
                case ESIZE.M:
                    pos = 30;
                    break;
                case ESIZE.L:
                case ESIZE.OBJ:
                    pos = 5;
                    break;
                case ESIZE.LL:
                    pos = -13;
                    break;
                case ESIZE.XLL:
                    pos = 280;
                    break;
                case ESIZE.LAV:
                    pos = 500;
                    break;
                default:
                    pos = 0;
                    break;
            }
            return pos;
        }

        /// <summary>
        /// Gives an x offset per size: L 10, LL 20, XLL 225, LAV 150, and 0 for the rest.
        /// </summary>
        public float GetTargetXAdjust(ESIZE eSIZE, bool movepos = false)
        {
            var pos = 0f;
            ESIZE targetsize = eSIZE;
            switch (targetsize)
            {

                case ESIZE.L:
                    pos = 10;
                    break;
                case ESIZE.XLL:
                    pos = 225;
                    break;
                case ESIZE.LL:
                    pos = 20;
                    break;
                case ESIZE.LAV:
                    pos = 150f;
                    break;
                default:
                    pos = 0;
                    break;
            }
            return pos;
        }
        //走り込みモーション
        public IEnumerator GoDash()
        {
            // The short waits around the trigger give a frame-scale gap. ResetTriggers first
            // clears leftover triggers so only "dash" is pending.
            yield return new WaitForSeconds(0.02f);
            ResetTriggers(GetComponent<Animator>());
            gameObject.GetComponent<Animator>().SetTrigger("dash");
            yield return new WaitForSeconds(0.02f);
        }
    

        //歩行
        public IEnumerator CoSteps(int count = 2, float wait = 0.2f)
        {
            // For CH_Mirajane with the sub animator, a single dash sound plays with no wait.
            // Otherwise count step sounds play, spaced by wait; the defaults give two steps over
            // 0.4 s.
            if (charaData.PlayerData.eCHARAID == ECHARAID.CH_Mirajane && charaData.SubAnimatorFlg)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_dash);
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.STEP_A);
                    yield return new WaitForSeconds(wait);
                }
            }
        }
        // 今の立ち位置に戻る
        public void Back()
        {
            Debug.Log("Call Back");
            // Only a player returning restores the enemies' brightness, undoing any dimming from
            // SetEnemyHalfFade.
            if (charaData.eCHARATYPE == ECHARATYPE.PLAYER)
            {
                SetEnemyFade();
            }
            BackFlg = true;
            ActionFlg = false;
            // A guarding character returns to its guard pose. Otherwise triggers are reset and
            // "ready" is set only for a living character, so a dead one gets no new trigger.
            if (charaData.GuardFlg)
            {
                ResetTriggers(GetComponent<Animator>());
                GetComponent<Animator>().SetTrigger("guard_n");
            }
            else
            {
                ResetTriggers(GetComponent<Animator>());
                if (!charaData.DeathFlg)
                {
                    Debug.Log("Call Ready");
                    GetComponent<Animator>().SetTrigger("ready");
                }
            }

            ActionFlg_DODGE = false;
        }
        // 走り込むとき背景を半暗く
        private void SetEnemyHalfFade()
        {
            // Runs only during a dash. The enemy at _prevSEQ stays fully lit, and every enemy
            // whose home y is lower than it is dimmed to half gray at 0.2 alpha. For example,
            // target y 0 dims an enemy at -50; enemies at or above the target's y keep their
            // color.
            if (!_goDashFlg) return;

            var currentenemy = GetBattleActionManager(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_prevSEQ]).charaData;

            foreach (var be in SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs)
            {
                var checkenemy = GetBattleActionManager(be).charaData;

                if (currentenemy.SEQ == checkenemy.SEQ)
                {
                    be.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                    be.GetComponent<BattleActionManager>().FadeHalf_FLG = false;
                }
                else if (currentenemy.Pos.y > checkenemy.Pos.y)
                {
                    be.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 0.2f);
                    be.GetComponent<BattleActionManager>().FadeHalf_FLG = true;
                }
            }
        }

        private void SetEnemyFade()
        {
            // Every enemy's half-fade flag is cleared, but only living enemies get their color
            // back, so dead ones keep theirs.
            foreach (var be in SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs)
            {

                be.GetComponent<BattleActionManager>().FadeHalf_FLG = false;

                if (!GetBattleActionManager(be).charaData.DeathFlg)
                {
                    be.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                }
            }
        }
        // アクション終了
        public void ActionEnd()
        {
            Debug.Log("=> Call ActionEnd ");
            // BattleManager.TurnEndProgress is given this object first, and the cancel flag is
            // cleared only after that call returns.
            SingletonMonoBehaviour<BattleManager>.Ins.TurnEndProgress(gameObject);
            _blnCancelFlgEnd = false;
        }
    }
}
