/*
 * Plays the visual and audio side of battle hits on one character: its own hit reaction, the
 * effects and damage pop-ups of the magic it casts, enemy multi-hit chains, and a set of small
 * sound-effect coroutines. A caster's Event_Effect_Enemy reads shared state that must be set first
 * (_currentMagic, _fxPos, _eFXTARGETCHARATYPE, _fxSeq). It places the effect, calls CalcDamage,
 * and starts PopDamge on each target's own BattleActionManager. Only a call with next false does
 * the guard-magic bookkeeping and calls Event_NextAction. CoEnemyChain calls Event_Effect_Enemy
 * once per hit and chooses a new target between hits through CheckEnemyChainSEQ.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using DamageNumbersPro;
using TMPro;
using CHAR;
using MAGIC;
using COMDATA;
using AUDIO;
using BU;

///<summary>
///
///各キャラにアタッチして使うスクリプト
///ダメーデザイン
///バトル処理の時に使う事
///全体に影響するのは
///BattleManager2
///
///</summary>
namespace AM
{

    public partial class BattleActionManager : MonoBehaviour
    {
        /// <summary>
        /// Reaction of this character to an incoming hit. Players get an animator trigger and a
        /// tint. Enemies get a knockback punch whose direction, vibrato and duration depend on the
        /// damage type. Setting _blnOnDamageCancelFlg skips everything except the break effect
        /// below.
        /// </summary>
        public void OnDamageEffect(EDAMGETYPE eDAMGETYPE = EDAMGETYPE.NONE, float shakewait = 0.2f, ECRACKTYPE cracktype = ECRACKTYPE.NO)
        {
            // Copied into a local so the switches below read it; shakewait may be shortened by the
            // enemy cases and is then also passed to WaitForIt.
            EDAMGETYPE eDmgType = eDAMGETYPE;

            //ブレイク時状態異常解除
            if (cracktype != ECRACKTYPE.NO)
            {
                // Runs before the cancel check, so the break effect plays even when the rest of
                // the damage reaction is cancelled.
                Event_CrackFX(charaData.eCHARATYPE, cracktype);
            }

            if (!_blnOnDamageCancelFlg)
            {
                _onDamage = true;
                // Vibrato passed to DOPunchPosition; DEBUFF raises it to 40 for a longer shudder.
                int count = 10;

                // Default punch offset. The enemy switch overwrites it for most types; the enemy
                // default case and DEBUFF keep or reuse (-40, 0).
                Vector3 backVec = new Vector3(-40, 0);

                //ブレイク
                if (cracktype != ECRACKTYPE.NO)
                {
                    Event_CrackFX(charaData.eCHARATYPE, cracktype);
                }
                //プレイヤー
                if (charaData.eCHARATYPE == ECHARATYPE.PLAYER)
                {
                    if (!charaData.DeathFlg)
                    {
                        // Clears pending animator triggers so an earlier queued trigger can't fire
                        // after the damage trigger set below.
                        ResetTriggers(GetComponent<Animator>());

                        switch (eDmgType)
                        {
                            case MAGIC.EDAMGETYPE.NONE:
                                Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER, 20f, 40f);
                                break;
                            case MAGIC.EDAMGETYPE.MINI:
                            case MAGIC.EDAMGETYPE.NOMAL:
                                Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER, 20f, 40f);
                                GetComponent<Animator>().SetTrigger("damage_1");
                                break;
                            case MAGIC.EDAMGETYPE.MIDDLE:
                                Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER, 20f, 40f);
                                GetComponent<Animator>().SetTrigger("damage_2");
                                break;
                            case MAGIC.EDAMGETYPE.DOWN:
                                Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER, 20f, 40f);
                                ShakeCamera(0.2f, 20, 20);
                                GetComponent<Animator>().SetTrigger("down");
                                break;
                            case MAGIC.EDAMGETYPE.FUTTOBI:
                                Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER, 20f, 40f);
                                ShakeCamera(0.2f, 20, 20);
                                GetComponent<Animator>().SetTrigger("damage_3");
                                break;
                            case MAGIC.EDAMGETYPE.SHAGAMI:
                                Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER, 20f, 40f);
                                GetComponent<Animator>().SetTrigger("damage_3");
                                break;
                            case MAGIC.EDAMGETYPE.DEBUFF:
                                Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER, 20f, 40f);
                                count = 40;
                                GetComponent<Animator>().SetTrigger("damage_1");
                                break;
                            case MAGIC.EDAMGETYPE.GURD:
                                Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER, 20f, 40f);
                                GetComponent<Animator>().SetTrigger("guard");
                                break;
                            case MAGIC.EDAMGETYPE.DODGE:
                                Debug.Log("回避：回避アニメーションスタート");
                                Event_DashFX(false, COMDATA.EDASHTYPE.M, COMDATA.ECHARATYPE.PLAYER, 20f, 40f);
                                GetComponent<Animator>().SetTrigger("dodge");
                                break;
                            //射撃だった場合スルー
                            case MAGIC.EDAMGETYPE.SHOOTING:
                                break;
                            //何も指定されていない時
                            default:
                                Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER, 20f, 40f);
                                GetComponent<Animator>().SetTrigger("damage_1");
                                break;
                        }

                        // ---- 追加：赤く点滅 ----
                        float alpha = Mathf.Abs(Mathf.Sin(Time.time * 6f)); // 速さ = 6
                        // Searches this object and its parents for the SpriteRenderer; the tint
                        // stays until other code resets the color.
                        GetComponentInParent<SpriteRenderer>().color = new Color(0.8f, 0.5f, 0.5f, alpha);
                    }
                }
                //敵
                else
                {
                    if (!charaData.DeathFlg)
                    {
                        PlayBodySE();

                        //敵のサイズごとにDashFXの位置を調整する
                        float addPosY = GetTargetYAdjust(charaData.enemyData.eSIZE, false);

                        switch (eDmgType)
                        {
                            case MAGIC.EDAMGETYPE.NONE:
                                Event_DashFX(true, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                // A zero vector makes the punch below move nothing while still
                                // running for shakewait.
                                backVec = new Vector3(0, 0);
                                break;
                            case MAGIC.EDAMGETYPE.MINI:
                                Event_DashFX(true, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                backVec = new Vector3(-5, 0);
                                break;
                            case MAGIC.EDAMGETYPE.NOMAL:
                                Event_DashFX(true, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                backVec = new Vector3(-40, 0);
                                break;
                            case MAGIC.EDAMGETYPE.MIDDLE:
                                Event_DashFX(true, COMDATA.EDASHTYPE.M, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                backVec = new Vector3(-60, 0);
                                break;
                            case MAGIC.EDAMGETYPE.DOWN:
                                Event_DashFX(true, COMDATA.EDASHTYPE.M2, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                backVec = new Vector3(-80, 0);
                                break;
                            case MAGIC.EDAMGETYPE.FUTTOBI:
                                Event_DashFX(true, COMDATA.EDASHTYPE.M2, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                backVec = new Vector3(-80, 20);
                                break;
                            case MAGIC.EDAMGETYPE.SHAGAMI:
                                Event_DashFX(true, COMDATA.EDASHTYPE.M2, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                backVec = new Vector3(-60, 0);
                                break;
                            case MAGIC.EDAMGETYPE.DEBUFF:
                                Event_DashFX(true, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                backVec = new Vector3(-40, 0);
                                count = 40;
                                break;
                            case MAGIC.EDAMGETYPE.LOW_UP:
                                Event_DashFX(true, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                backVec = new Vector3(0, 10);
                                // Light hits also shorten the punch and the wait started after it
                                // to 0.05 seconds.
                                shakewait = 0.05f;
                                break;
                            case MAGIC.EDAMGETYPE.LOW:
                                Event_DashFX(true, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                backVec = new Vector3(10, 0);
                                shakewait = 0.05f;
                                break;
                            case MAGIC.EDAMGETYPE.DODGE:
                                Debug.Log("回避：敵 回避アニメーションスタート");
                                Event_DashFX(true, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                // Dodge pushes the enemy forward (+x) instead of back, with the
                                // same short 0.05 second timing.
                                backVec = new Vector3(10, 0);
                                shakewait = 0.05f;
                                break;
                            case MAGIC.EDAMGETYPE.SHOOTING:
                                Event_DashFX(true, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.ENEMY, 0, 40 + addPosY);
                                break;
                            //何も指定されていない時
                            default:
                                break;
                        }
                    }
                }

                // Only enemies are punched, and shooting hits never punch. For example, NOMAL
                // gives DOPunchPosition((-40,0), 0.2, 10) with the default shakewait; DEBUFF gives
                // 40 vibrations over the same time.
                if (charaData.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY && eDmgType != MAGIC.EDAMGETYPE.SHOOTING)
                {
                    gameObject.GetComponent<RectTransform>().DOPunchPosition(backVec, shakewait, count);
                }

                // Started for both players and enemies and for every damage type, with the
                // possibly shortened shakewait.
                StartCoroutine(WaitForIt(shakewait));
            }
            else
            {
                Debug.Log("注意！ダメージエフェクトキャンセルされたよ！");
            }
        }

        public void Event_STARTTRAIL()
        {
            // GetComponent returns null if the SpriteTrail is missing, so setting enabled then
            // throws.
            gameObject.GetComponent<Trail2D.SpriteTrail>().enabled = true;
        }
        public void Event_STOPTRAIL()
        {
            gameObject.GetComponent<Trail2D.SpriteTrail>().enabled = false;
        }

        public void Event_HideShadow()
        {
            ShadowObject.SetActive(false);
        }

        public void Event_ShowShadow()
        {
            ShadowObject.SetActive(true);
        }

        /// <summary>
        /// Only waits and finishes; callers start it without yielding on it, so it does not delay
        /// them.
        /// </summary>
        public IEnumerator CoEffectFinishWait(float wait)
        {
            yield return new WaitForSeconds(wait);
            yield break;
        }

        /// <summary>
        /// Shows one hit of the current magic from this caster. It takes the target from
        /// _eFXTARGETCHARATYPE and _fxSeq, and _fxSeq is used as an index into BCHARs or
        /// BCHARENEMYs. Any positive wait with next false delays Event_NextAction; with next true
        /// the method returns right after the effects.
        /// </summary>
        public IEnumerator Event_Effect_Enemy(float wait, bool next = false, bool first = false)
        {
            GameObject odTmp;
            float rx = 0;
            float ry = 0;
            // odTmp and the rx/ry effect offsets come from the single target at _fxSeq. Player
            // targets have no offset data, so rx and ry stay 0.
            if (_eFXTARGETCHARATYPE == ECHARATYPE.PLAYER)
            {
                odTmp = BattleManager.Ins.BCHARs[_fxSeq];
            }
            else
            {
                odTmp = BattleManager.Ins.BCHARENEMYs[_fxSeq];
                // rx and ry are later added to every position this call computes, including
                // positions taken from the caster and, in the range branch, from every enemy
                // target.
                rx = BattleManager.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.enemyData.FXadjustX;
                ry = BattleManager.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.enemyData.FXadjustY;
            }
            //ガードマジック：終了を待つ
            if (!next)
            {
                // Started without being yielded, so the rest of this method continues at once.
                StartCoroutine(CoEffectFinishWait(_currentMagic.MSGWITEDURATION));
            }
            else
            {
                // A chained hit starts the finish wait only when it is flagged as the first one.
                if (first)
                {
                    StartCoroutine(CoEffectFinishWait(_currentMagic.MSGWITEDURATION));
                }
            }

            // _cosHit counts every call; ChangeEX receives it so an additional effect can be
            // chosen per hit number.
            _cosHit++;
            if (_currentMagic.MAIN_MAGICKIND == EMAGICKIND.NORMAL)
            {
                // Only NORMAL magic counts toward _hitCounter.
                _hitCounter++;
                //collaboEXの追加エフェクトに切り替え
                if (_currentMagic.FXEXs.Count > 0)
                {
                    ChangeEX(_cosHit);
                }
            }

            //発射SE
            if (_currentMagic.SE_DEFAULT == 0)
            {
                // SE_DEFAULT 0 means the magic's own clip is used. _actClipSub is left as it was
                // in this branch.
                _actClip = _currentMagic.SE;
            }
            else
            {
                // Looks up the shared clip table by ID. If the ID is not there, _actClip keeps
                // whatever the previous hit left in it and only the sub clip is cleared.
                if (GameManager.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count(c => c.ID == _currentMagic.SE_DEFAULT) > 0)
                {
                    _actClip = GameManager.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == _currentMagic.SE_DEFAULT).CLIP;

                    if (GameManager.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Count(c => c.ID == _currentMagic.SE_DEFAULT_SUB) > 0)
                    {
                        _actClipSub = GameManager.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == _currentMagic.SE_DEFAULT_SUB).CLIP;
                    }
                    else
                    {
                        _actClipSub = null ;
                    }
                }
                else
                {
                    _actClipSub = null;
                }
            }

            // Single-target path: one effect at the position chosen by _fxPos, then one damage
            // calculation and pop-up.
            if (!_currentMagic.RANGE)
            {
                //メインエフェクト作成
                if (_currentMagic.FX != null)
                {
                    _mainEffect = Instantiate(_currentMagic.FX);
                    // worldPositionStays false keeps the prefab's local values relative to the
                    // battle manager until the switch below sets the position.
                    _mainEffect.transform.SetParent(BattleManager.Ins.gameObject.transform, false);
                }
                else
                {
                    _mainEffect = null;
                }

                GameObject obj = _mainEffect;

                if (obj != null)
                {
                    // Effects with an EffectManager are initialised for enemy use; others are
                    // played as they are.
                    if (obj.GetComponent<EffectManager>() != null)
                    {
                        obj.GetComponent<EffectManager>().EnemyInit();
                    }
                }

                //推奨ないブランチだけど、アイテムエフェクト対応
                if (obj != null)
                switch (_fxPos)
                {
                    case EFXPOS.NEAR:
                        // Caster position plus 100 on x plus the target's adjust values, for
                        // example caster x 300 and rx 10 give x 410.
                        obj.transform.localPosition = new Vector3(GetComponent<Transform>().position.x + 100 + rx, GetComponent<Transform>().position.y + ry, 0);
                        break;
                    case EFXPOS.SELF:
                        obj.transform.localPosition = new Vector3(GetComponent<Transform>().position.x + rx, GetComponent<Transform>().position.y + ry, 0);
                        break;
                    case EFXPOS.SELF_FOOT_STAY:
                        // Moves down by the caster's RectTransform height so the effect sits at
                        // its feet.
                        obj.transform.localPosition = new Vector3(GetComponent<Transform>().position.x + rx, GetComponent<Transform>().position.y - GetComponent<RectTransform>().sizeDelta.y + ry, 0);
                        break;
                    case EFXPOS.TARGET:
                        if (_eFXTARGETCHARATYPE == ECHARATYPE.PLAYER)
                        {
                            obj.transform.localPosition = new Vector3(BattleManager.Ins.BCHARs[_fxSeq].GetComponent<Transform>().position.x, BattleManager.Ins.BCHARs[_fxSeq].GetComponent<Transform>().position.y, 0);
                        }
                        else
                        {
                            obj.transform.localPosition = new Vector3(BattleManager.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>().position.x + rx, BattleManager.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>().position.y + ry, 0);
                            // Enemy-targeted placements reset DamageCount; player-targeted ones
                            // leave it unchanged.
                            DamageCount = 0;
                        }
                        break;
                    case EFXPOS.TARGET_WITH:
                        if (_eFXTARGETCHARATYPE == ECHARATYPE.PLAYER)
                        {
                            obj.transform.localPosition = new Vector3(BattleManager.Ins.BCHARs[_fxSeq].GetComponent<Transform>().position.x, BattleManager.Ins.BCHARs[_fxSeq].GetComponent<Transform>().position.y, 0);
                        }
                        else
                        {
                            obj.transform.localPosition = new Vector3(BattleManager.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>().position.x + rx, BattleManager.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>().position.y + ry, 0);
                            DamageCount = 0;
                        }
                        break;
                    case EFXPOS.TARGET_OVER:
                        if (_eFXTARGETCHARATYPE == ECHARATYPE.PLAYER)
                        {
                            obj.transform.localPosition = new Vector3(BattleManager.Ins.BCHARs[_fxSeq].GetComponent<Transform>().position.x, BattleManager.Ins.BCHARs[_fxSeq].GetComponent<Transform>().position.y + 100, 0);
                        }
                        else
                        {
                            obj.transform.localPosition = new Vector3(BattleManager.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>().position.x + rx, BattleManager.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>().position.y + 100 + ry, 0);
                            DamageCount = 0;
                        }
                        break;
                    case EFXPOS.SELF_WITH:
                        // SetParent keeps world position here, so the local (rx, ry) set next
                        // places the effect on the caster's origin.
                        obj.transform.SetParent(GetComponent<Transform>());
                        obj.transform.localPosition = new Vector3(0 + rx, 0 + ry, 0);
                        break;
                }

                // Every position except TARGET_WITH is re-parented to the battle manager,
                // SELF_WITH included. SetParent with its default keeps the world position, so the
                // object no longer moves with the caster.
                if (_fxPos != EFXPOS.TARGET_WITH && obj != null)
                {
                    obj.transform.SetParent(BattleManager.Ins.transform);
                }

                if (obj != null)
                {
                    // Assumes the effect's root object carries the ParticleSystem.
                    obj.GetComponent<ParticleSystem>().Play();
                }

                StartCoroutine(PlayActionSE());

                // Single-target hits show the guard effect on the target resolved at the start of
                // the method.
                Event_GuardMagicFx(odTmp);

                string bSEQ = "";
                string bCHARAID = "";
                // Seeded with the magic's default type; CalcDamage may replace it through the ref,
                // together with bSEQ and bCHARAID.
                EDAMGETYPE eDamageType = _currentMagic.EDAMGETYPE;
                string damageVal = CalcDamage(_eFXTARGETCHARATYPE, _fxSeq, ref bSEQ, ref bCHARAID, ref eDamageType);
                if (_eFXTARGETCHARATYPE == ECHARATYPE.PLAYER)
                {
                    if (BattleManager.Ins.BCHARs[_fxSeq] != null)
                    {
                        //まず奴を取得する
                        BattleActionManager bg = BattleManager.Ins.BCHARs[_fxSeq].GetComponent<BattleActionManager>();
                        // PopDamge runs on the target's component but is started on this caster,
                        // so it stops if this object is disabled. Its delay is a third of
                        // ENEMYEFFECTWAIT, for example 0.9 seconds gives 0.3.
                        StartCoroutine(bg.PopDamge(_eFXTARGETCHARATYPE, _currentMagic, _fxSeq, damageVal, _currentMagic.ELEMENT, _currentMagic.TYPE
                            , _currentMagic.MAGICKINDs, bSEQ, bCHARAID, 0, eDamageType, _currentMagic.ENEMYEFFECTWAIT / 3, false, _currentMagic.CRACKTYPE));
                    }
                }
                else if (BattleManager.Ins.BCHARENEMYs[_fxSeq] != null)
                {
                    StartCoroutine(BattleManager.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().PopDamge(_eFXTARGETCHARATYPE, _currentMagic,
                        _fxSeq, damageVal, _currentMagic.ELEMENT, _currentMagic.TYPE, _currentMagic.MAGICKINDs, bSEQ, bCHARAID, 0, eDamageType, _currentMagic.ENEMYEFFECTWAIT / 3, false, _currentMagic.CRACKTYPE));
                }
            }
            else
            {
                // Range path: one optional effect at the centre of the target side, then an
                // effect, damage calculation and pop-up for each valid member of that side.
                Vector3 vTmp;

                if (_eFXTARGETCHARATYPE == ECHARATYPE.PLAYER)
                {
                    //範囲攻撃だった時だけ敵の中心で発火させる
                    if (_currentMagic.RANGE && _mainEffectRange != null)
                    {
                        // Local x 200 is used as the centre of the enemy side when the range magic
                        // hits the party; the enemy branch below uses -200.
                        vTmp = new Vector3(200, 0, 0);
                        _mainEffectRange.transform.localPosition = vTmp;
                        StartCoroutine(PlayActionSE());
                        _mainEffectRange.GetComponent<ParticleSystem>().Play();
                    }

                    DamageCount = 0;
                    //範囲エフェクトは動く対象を変更する
                    float addEftCnt = 0;

                    // Iterates every party slot. Dead members are skipped unless the magic is a
                    // resurrection.
                    foreach (GameObject objTarget in BattleManager.Ins.BCHARs)
                    {
                        //1体生成する
                        BattleActionManager bg;
                        //プレイヤー対象

                        //まず奴を取得する
                        bg = objTarget.GetComponent<BattleActionManager>();

                        //生きてる奴だけだ
                        CharaData CD = bg.charaData;
                        if (!CD.DeathFlg || _currentMagic.MAIN_MAGICKIND == EMAGICKIND.RESURRECTION)
                        {
                            //ガードマジックヒット2重表示の防止
                            if (_guardMagicSuccessFlg)
                            {
                                GuardMagic GM = GetBattleActionManager(_guardMagicGameObject).charaData.GuardMagic;

                                //ソロガードの場合対象を絞る
                                if (GM.eGUARDEFFECTRANGE == EGUARDEFFECTRANGE.SOLOGUARD)
                                {
                                    if (GM.GuardSeq == CD.SEQ)
                                    {
                                        Event_GuardMagicFx(objTarget);
                                    }
                                }
                                else if (GM.eGUARDEFFECTRANGE == EGUARDEFFECTRANGE.MULUTGUARD)
                                {
                                    Event_GuardMagicFx(objTarget);
                                }
                            }

                            GameObject obj;
                            obj = Instantiate(_currentMagic.FX);
                            obj.transform.SetParent(BattleManager.Ins.transform, false);
                            // Placed at the target's RectTransform local position, unlike the
                            // enemy branch, which uses world position.
                            obj.transform.localPosition = new Vector3(objTarget.GetComponent<RectTransform>().localPosition.x, objTarget.GetComponent<RectTransform>().localPosition.y, 0);

                            // Each target's effect starts 0.1 seconds after the previous one: the
                            // first at 0, the second at 0.1, the third at 0.2.
                            StartCoroutine(PlayRangeFX(obj, addEftCnt));

                            addEftCnt += 0.1f;

                            string bSEQ = "";
                            string bCHARAID = "";

                            EDAMGETYPE eDamageType = _currentMagic.EDAMGETYPE;
                            // Damage is calculated per member by its SEQ, so each pop-up gets its
                            // own value and possibly its own damage type.
                            string damageVal = CalcDamage(ECHARATYPE.PLAYER, CD.SEQ, ref bSEQ, ref bCHARAID, ref eDamageType);
                            if (objTarget != null)
                            {
                                StartCoroutine(objTarget.GetComponent<BattleActionManager>().PopDamge(ECHARATYPE.PLAYER, _currentMagic, CD.SEQ, damageVal,
                                    _currentMagic.ELEMENT, _currentMagic.TYPE, _currentMagic.MAGICKINDs, bSEQ, bCHARAID, 0, eDamageType, _currentMagic.ENEMYEFFECTWAIT / 3, false, _currentMagic.CRACKTYPE));
                            }
                        }
                    }
                }
                else
                {
                    //範囲攻撃だった時だけ味方の中心で発火させる
                    if (_currentMagic.RANGE && _mainEffectRange != null)
                    {
                        // The rx/ry additions to vTmp happen after it has been assigned to the
                        // range effect, so they do not move that effect.
                        vTmp = new Vector3(-200, 0, 0);
                        _mainEffectRange.transform.localPosition = vTmp;
                        vTmp.x += rx;
                        vTmp.y += ry;
                        StartCoroutine(PlayActionSE());
                        _mainEffectRange.GetComponent<ParticleSystem>().Play();
                    }

                    //範囲エフェクトは動く対象を変更する
                    float addEftCnt = 0;

                    foreach (GameObject objTarget in BattleManager.Ins.BCHARENEMYs)
                    {
                        //1体生成する
                        BattleActionManager bg;
                        //敵対象

                        //まず奴を取得する
                        bg = objTarget.GetComponent<BattleActionManager>();

                        //生きてる奴だけだ
                        CharaData CD = bg.charaData;
                        if (!CD.DeathFlg || _currentMagic.MAIN_MAGICKIND == EMAGICKIND.RESURRECTION)
                        {
                            //ガードマジックヒット2重表示の防止
                            if (_guardMagicSuccessFlg)
                            {
                                GuardMagic GM = _guardMagicGameObject.GetComponent<BattleActionManager>().charaData.GuardMagic;

                                //ソロガードの場合対象を絞る
                                if (GM.eGUARDEFFECTRANGE == EGUARDEFFECTRANGE.SOLOGUARD)
                                {
                                    if (GM.GuardSeq == CD.SEQ)
                                    {
                                        Event_GuardMagicFx(objTarget);
                                    }
                                }
                                else if (GM.eGUARDEFFECTRANGE == EGUARDEFFECTRANGE.MULUTGUARD)
                                {
                                    Event_GuardMagicFx(objTarget);
                                }
                            }

                            GameObject obj = null;
                            // A magic without FX still schedules PlayRangeFX and damage for each
                            // target, with obj left null.
                            if (_currentMagic.FX != null)
                            {
                                obj = Instantiate(_currentMagic.FX);

                                // Not parented, and uses the target's world position plus the
                                // rx/ry of the _fxSeq enemy, not the current target's own offsets.
                                obj.transform.localPosition = new Vector3(objTarget.GetComponent<Transform>().position.x + rx, objTarget.GetComponent<Transform>().position.y + ry, 0);
                            }

                            StartCoroutine(PlayRangeFX(obj, addEftCnt));

                            addEftCnt += 0.1f;

                            string bSEQ = "";
                            string bCHARAID = "";
                            EDAMGETYPE eDamageType = _currentMagic.EDAMGETYPE;
                            // Uses the target's own SEQ from its charaData, the same value as
                            // CD.SEQ.
                            string damageVal = CalcDamage(ECHARATYPE.ENEMY, objTarget.GetComponent<BattleActionManager>().charaData.SEQ, ref bSEQ, ref bCHARAID, ref eDamageType);
                            if (objTarget != null)
                            {
                                StartCoroutine(objTarget.GetComponent<BattleActionManager>().PopDamge(ECHARATYPE.ENEMY, _currentMagic, CD.SEQ, damageVal, 
                                    _currentMagic.ELEMENT, _currentMagic.TYPE, _currentMagic.MAGICKINDs, bSEQ, bCHARAID, 0, eDamageType, _currentMagic.ENEMYEFFECTWAIT / 3, false, _currentMagic.CRACKTYPE));
                            }
                        }
                    }
                }
            }

            //ガードマジック：終了を待つ
            if (!next)
            {
                if (_guardMagicSuccessFlg)
                {
                    //ガードマジック中なら回数を減らす処理とガードマジックの終了を演出しその後料理を出す
                    BattleActionManager guardBCD = _guardMagicGameObject.GetComponent<BattleActionManager>();
                    // One guard use is spent per finished action, whatever the number of hits in
                    // the chain.
                    guardBCD.charaData.GuardMagic.GuardCount--;

                    //BuffDebuff判定
                    BUFFDEBUFF BD = guardBCD.charaData.BuffDEBuffs.Find(x => x.ID == EBUFFDEBUFFID.BD_GUARD);
                    if (BD != null)
                    {
                        // TURN is only lowered while positive, so it never goes below 0.
                        if (0 < BD.TURN)
                        {
                            BD.TURN--;
                        }
                    }

                    //1ターンの処理だったらBuffDebuffから除去する
                    guardBCD.charaData.BuffDEBuffs.RemoveAll(x => x.TURN == 0);

                    guardBCD.BCUIStatus.GetComponent<BDUIStatusManager>().ShowBUFFDEBUFF(false);
                }

                // The guard state is checked and the registered battle effect is fired before the
                // wait, so both show during it.
                CheckGuardMagic();
                //演出が登録されていたら撃つ
                Battle_Effect();

                yield return new WaitForSeconds(wait);
                // Runs after wait seconds; this call hands control to the next action.
                Event_NextAction();
            }
            yield break;
        }


        /// <summary>
        /// Picks the next party target for an enemy chain and writes its SEQ to _fxSeq. That SEQ is
        /// later used as an index into BCHARs. With no living member, _fxSeq keeps its old value.
        /// </summary>
        public void CheckEnemyChainSEQ()
        {
            //最新データに更新

            BattleManager.Ins.UPDLiveSEQ();


            //ターゲットが残ってたら
            if (0 < BattleManager.Ins.LivePartySEQs.Count)
            {
                //生存数を判断し、ランダムで対象を取る
                BattleManager.Ins.LivePartySEQs.Sort((a, b) => b.HATE.CompareTo(a.HATE));

                //ヘイトからランダムで選ぶ
                if (CALBETECRandom.Range(0, 10 + 1) > 10)
                {
                    // When the roll is above 10, the top-hate member is chosen; otherwise any
                    // living member is picked at random.
                    _fxSeq = BattleManager.Ins.LivePartySEQs[0].SEQ;
                }
                else
                {
                    //stateで対象を決める
                    _fxSeq = BattleManager.Ins.LivePartySEQs[CALBETECRandom.Range(0, BattleManager.Ins.LivePartySEQs.Count)].SEQ;
                }
            }
        }

        //ターン攻撃できる数だけ回る
        public IEnumerator CoEnemyChain()
        {
            //チェイン攻撃設定を取得し、最後の一撃の時はメインコールに戻る

            for (int i = 0; i < _currentMagic.TOTALHIT; i++)
            {
                //指定されている数は処理する
                if (_currentMagic.ENEMYA_CTION_OPTIONs != null && i < _currentMagic.ENEMYA_CTION_OPTIONs.Count)
                {
                    // Per-hit options supply next and first. With options, the 0.4 second wait
                    // also follows the last hit.
                    StartCoroutine(Event_Effect_Enemy(_currentMagic.ENEMYEFFECTWAIT, _currentMagic.ENEMYA_CTION_OPTIONs[i].Next, _currentMagic.ENEMYA_CTION_OPTIONs[i].First));
                    CheckEnemyChainSEQ();
                    yield return new WaitForSeconds(0.4f);
                }
                else
                {
                    //指定がなかったらエフェクトのみ処理し終了する
                    StartCoroutine(Event_Effect_Enemy(_currentMagic.ENEMYEFFECTWAIT, i < _currentMagic.TOTALHIT - 1));
                    if (i < _currentMagic.TOTALHIT - 1)
                    {
                        yield return new WaitForSeconds(0.4f);
                    }
                }
            }

            yield return new WaitForSeconds(0);
        }

        //===================================================
        //ボスFXの追加・フェイズ切り替え時に生成
        public void PlayBOSSFX(GameObject fx)
        {
            // Overwrites BFx with the new instance. worldPositionStays false plus a zero local
            // position places it on this character's origin.
            BFx = Instantiate(fx);
            BFx.transform.SetParent(gameObject.transform, false);
            BFx.transform.localPosition = new Vector3(0, 0, 0);
            BFx.GetComponent<ParticleSystem>().Play();
        }

        /// <summary>
        /// Waits one frame, then either sets the guard animator trigger after clearing the pending
        /// ones or calls Event_GURD directly. The sound plays in both cases.
        /// </summary>
        public IEnumerator Gurd(bool anim = false)
        {
            yield return null;

            //ガードモーション
            if (anim)
            {
                ResetTriggers(GetComponent<Animator>());
                gameObject.GetComponent<Animator>().SetTrigger("gurd");
            }
            else
            {
                Event_GURD();
            }
            AudioManager.Ins.PlaySE(AUDIO.ESE.NONE);

        }

        public IEnumerator Event_Jumping_SE()
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.NONE);
            yield return null;
        }

        public IEnumerator Event_Dodge_Landing_SE()
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.NONE);
            yield return null;
        }


        public IEnumerator Event_Down_SE()
        {
            //低めのバス
            AudioManager.Ins.PlaySE(AUDIO.ESE.NONE);
            yield return null;
        }

        /// <summary>
        /// Two sounds 0.3 seconds apart.
        /// </summary>
        public IEnumerator Event_Down_SLIP_SE()
        {
            //武器が当たる
            AudioManager.Ins.PlaySE(AUDIO.ESE.NONE);
            yield return new WaitForSeconds(0.3f);
            //バナる音
            AudioManager.Ins.PlaySE(AUDIO.ESE.NONE);
        }

        public IEnumerator Event_Parry_SE()
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.NONE);
            yield return null;
        }

        /// <summary>
        /// Only waits one frame and plays nothing.
        /// </summary>
        public IEnumerator PlayDeathSE()
        {
            yield return null;
        }

        /// <summary>
        /// Lets a plain void call start the coroutine, which StartCoroutine ties to this object's
        /// lifetime.
        /// </summary>
        public void PlayInSoul()
        {
            StartCoroutine(PlayInSoulC());
        }
        public IEnumerator PlayInSoulC()
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.NONE);
            yield return null;
        }

        public IEnumerator PlayWeakSE()
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.NONE);
            yield return null;
        }

        public IEnumerator PlayRegistSE()
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.NONE);
            yield return null;
        }
        public IEnumerator PlayInvaildSE()
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.NONE);
            yield return null;
        }
    }
}
