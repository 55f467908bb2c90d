/*
 * Applies one cut-scene Behavior record to the running scene by switching on its TYPE. Spawn
 * branches instantiate characters, enemies, props and effects under _maskWindow and register them
 * as ObjList entries in OBJLISTs, with extra shadows in C_SHADOWs. Later behaviors (PLAY, STOP,
 * ANIMATE, TALK, MOVE, CHARAFADE and others) find those objects again by ID and BSEQ, so a spawn
 * behavior must run before any behavior that targets its object. Other branches change audio, UI,
 * archive records and save data, or splice extra behaviors into CUTDATA.BEHAVIORs just after
 * BehaviorIndex. Several timed types (FADEIN, WAIT, GETITEM) do nothing here, and moves set
 * positions directly.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UnityEngine.EventSystems;
using TMPro;
using static UnityEngine.UI.CanvasScaler;
using CALBETEC;
using CALBETEC.UI;
using CUT;
using CHAR;
using CAM;
using COMDATA;

public partial class CutSceneManager : MonoBehaviour
{
    /// <summary>
    /// Handles a single behavior and returns; the caller is expected to advance BehaviorIndex.
    /// CUTNOW and the SE mute flag are set before the null check, so even a null or gated behavior
    /// leaves them true.
    /// </summary>
    public void ResumePlayCut(Behavior b)
    {
        Debug.Log("PlayCut b.TYPE" + b.TYPE.ToString() + " BehaviorIndex :" + BehaviorIndex.ToString());

        // Mutes event-action sound effects for the cut; within this method only the BATTLE branch
        // sets the flag back to false.
        _eventActionSE_MuteFLG = true;
        CUTNOW = true;
        ObjList objlistdata = null;
        GameObject sh = null;
        _eventActionSE_MuteFLG = true;

        // The bitwise expression is just a null test on b: a null behavior skips the whole switch.
        if ((1 & (b == null ? 0 : 1)) != 0)
        {
            // Gates the behavior on a prerequisite cut. When CLAERCUTID names a cut that
            // UtilityManager does not report as cleared, the method returns with nothing applied,
            // though CUTNOW is already true.
            if (b.CLAERCUTID != CUT.ECUTID.NONE && !SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(b.CLAERCUTID))
            {
                return;
            }

            // Any behavior other than STORY closes the story panel first, so story text does not
            // stay on screen over other actions.
            if (_storyUI && b.TYPE != EBHAVIORTYPE.STORY)
            {
                CINEMA.CinematicUiManager.Ins.HideStory();
            }

            switch (b.TYPE)
            {
                case EBHAVIORTYPE.BACKGROUND:
                    // Hands the background set and its sorting offset to the parallax manager,
                    // which builds the backdrop itself.
                    _scrollBackPanel.GetComponent<ParallaxBackgroundManager>().CutSceneInitialized(b.BG, b.ORDER_OFFSET);
                    break;
                // These types have no effect when handled here.
                case EBHAVIORTYPE.FADEIN:
                    break;
                case EBHAVIORTYPE.WAIT:
                    break;
                case EBHAVIORTYPE.GETITEM:
                    break;
                case EBHAVIORTYPE.INSTANTIATE_FX:
                    {
                        // Looks up the effect definition by the FXID held in the behavior's
                        // INSTANTIATE_ID.
                        CUTFX.CutFx Fxdata = _cutFxMaster.CFXs.Find(co => co.ID == b.INSTANTIATE_ID.FXID);

                        if (Fxdata.FXOBJ == null)
                        {
                            Debug.Log("Fxが設定されていません");
                            break;
                        }

                        // Only looping particle systems are recreated; a non-looping effect is
                        // skipped entirely. Fxdata.FXOBJ must carry a ParticleSystem for this
                        // read.
                        if (!Fxdata.FXOBJ.GetComponent<ParticleSystem>().main.loop)
                        {
                            break;
                        }

                        // The clone's name is replaced outright, so it reads CUT_FX_ plus the
                        // effect ID rather than the prefab name.
                        GameObject FXOBJ = Instantiate(Fxdata.FXOBJ);
                        FXOBJ.name = "CUT_FX_" + b.INSTANTIATE_ID.FXID.ToString();
                        // Parented without passing false, so world position is kept here;
                        // localPosition is overwritten just below anyway.
                        FXOBJ.transform.SetParent(_maskWindow.transform);

                        if (FXOBJ.GetComponent<Animator>() != null)
                        {
                            // Keeps animator state when the object is deactivated and re-enabled,
                            // for example by CHARAFADE.
                            FXOBJ.GetComponent<Animator>().keepAnimatorStateOnDisable = true;
                        }

                        // DIRECTPOSFLG chooses a raw vector from the behavior; otherwise the named
                        // slot in b.POS is turned into a position by PositionManager. The same
                        // pattern recurs in the spawn, SETPOS and MOVE branches.
                        if (b.DIRECTPOSFLG)
                        {
                            FXOBJ.transform.localPosition = b.DIRECTPOS;
                        }
                        else
                        {
                            FXOBJ.transform.localPosition = PositionManager.GetPOS(b.POS);
                        }

                        // With BSEQ 0 the effect plays at once and is not added to OBJLISTs, so
                        // the PLAY and STOP branches below, which scan that list, will not reach
                        // it.
                        if (b.BSEQ == 0)
                        {
                            FXOBJ.GetComponent<ParticleSystem>().Play();
                        }
                        else
                        {
                            // With a nonzero BSEQ the effect is registered but not started; a
                            // later PLAY behavior with the same BSEQ starts it.
                            objlistdata = new ObjList();
                            objlistdata.OBJIDTYPE = b.INSTANTIATE_ID.OBJIDTYPE;
                            objlistdata.ID = (int)b.INSTANTIATE_ID.FXID;
                            objlistdata.NAME = b.TALKSCRIPT;
                            objlistdata.BSEQ = b.BSEQ;
                            // LOOP picks the entry type PARTICLE, otherwise PARTICLE_ONESHOT.
                            if (b.LOOP)
                            {
                                objlistdata.OBJTYPE = EOBJTYPE.PARTICLE;
                            }
                            else
                            {
                                objlistdata.OBJTYPE = EOBJTYPE.PARTICLE_ONESHOT;
                            }
                            objlistdata.OBJ = FXOBJ;
                            OBJLISTs.Add(objlistdata);
                        }
                    }

                    break;
                case EBHAVIORTYPE.INSTANTIATE_PLAYER:
                    InstantiatePlayer(b);
                    break;
                case EBHAVIORTYPE.INSTANTIATE_MAIN:
                    // Spawns the main character from save data using the shared character prefab.
                    // Init must run before AwakeCut and before any charaData access below, since
                    // those read state that Init receives.
                    var PlayerData = _saveData.GetMainCharaData();
                    var playerChar = _charaMaster.Charas.Find(ch => ch.ID == PlayerData.PlayerData.eCHARAID);
                    objlistdata = new ObjList();
                    objlistdata.OBJTYPE = EOBJTYPE.SPRITE;

                    objlistdata.BSEQ = b.BSEQ;
                    objlistdata.OBJIDTYPE = EOBJIDTYPE.PLAYER;
                    objlistdata.ID = (int)(PlayerData.PlayerData.eCHARAID);

                    objlistdata.OBJ = Instantiate(BcharPrefab);
                    // Appends to the name Instantiate gave the clone instead of replacing it.
                    objlistdata.OBJ.name += "CUT_MAIN_" + PlayerData.PlayerData.eCHARAID.ToString();
                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().Init(this, PlayerData);
                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().AwakeCut();
                    objlistdata.OBJ.GetComponent<Animator>().keepAnimatorStateOnDisable = true;
                    objlistdata.OBJ.GetComponent<Transform>().SetParent(_maskWindow.transform, false);
                    objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER;
                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.eCHARATYPE = ECHARATYPE.PLAYER;
                    // The prefab's UI Image is switched off; the character is drawn by its
                    // SpriteRenderer, whose sortingOrder was just set.
                    objlistdata.OBJ.GetComponent<Image>().enabled = false;
                    SetAnimation(objlistdata.OBJ, PlayerData);

                    // The position is written both to the transform and to charaData.Pos. The
                    // shadow-prefab branch below reads charaData.Pos.y into cY, so this must come
                    // before it.
                    if (b.DIRECTPOSFLG)
                    {
                        objlistdata.OBJ.transform.localPosition = b.DIRECTPOS;
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.Pos = b.DIRECTPOS;
                    }
                    else
                    {
                        objlistdata.OBJ.transform.localPosition = PositionManager.GetPOS(b.POS);
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.Pos = PositionManager.GetPOS(b.POS);

                    }
                    objlistdata.OBJ.GetComponent<Animator>().SetTrigger(b.TRIGGER);

                    // A custom SHADOW_SPRITE becomes a plain sprite child of the character, so it
                    // follows the character's transform with offset SHADOW_POS.
                    if (b.SHADOW_SPRITE != null)
                    {
                        sh = new GameObject();
                        sh.AddComponent<SpriteRenderer>();
                        sh.GetComponent<SpriteRenderer>().sprite = b.SHADOW_SPRITE;
                        sh.GetComponent<SpriteRenderer>().color = b.SHADOW_COLOR;
                        sh.GetComponent<Transform>().localScale = b.SHADOW_SIZE;
                        sh.transform.SetParent(objlistdata.OBJ.transform, false);
                        // One below the character's order draws the shadow behind it: SORTINGORDER
                        // 10 gives the shadow 9.
                        sh.GetComponent<SpriteRenderer>().sortingOrder = objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder - 1;
                        sh.transform.localPosition = b.SHADOW_POS;
                        objlistdata.SHADOW = sh;
                    }
                    else
                    {
                        // Without a custom sprite, a shadow prefab is made as a sibling under
                        // _maskWindow rather than as a child. CutSceneShadowManager is linked back
                        // through BChara, the character gets the shadow through ShadowObject, and
                        // the shadow is tracked in C_SHADOWs.
                        GameObject shw = Instantiate(ShadowPrefab);
                        shw.transform.SetParent(_maskWindow.transform, false);
                        shw.GetComponent<CutSceneShadowManager>().BChara = objlistdata.OBJ;
                        // cY records the character's starting height for CutSceneActionManager,
                        // taken from charaData.Pos set above.
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().cY = objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.Pos.y;
                        C_SHADOWs.Add(shw);
                        shw.GetComponent<CutSceneShadowManager>().Init(false, false, 100f, 25f);
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().ActionFlg = true;
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().ShadowObject = shw;
                        shw.GetComponent<CutSceneShadowManager>().ShadowPosOffset = b.SHADOW_POS_OFFSET;
                        objlistdata.SHADOW = shw;
                        shw.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER - 1;

                    }

                    // A nonzero fade duration sets the start color, then tweens to the end color
                    // with a DOTween duration of 0 rather than INSTANTIATE_FADE_DURATION, so no
                    // gradual fade is shown.
                    if (b.INSTANTIATE_FADE_DURATION != 0)
                    {
                        objlistdata.OBJ.GetComponent<SpriteRenderer>().color = b.INSTANTIATE_FADE_START_COLOR;
                        objlistdata.OBJ.GetComponent<SpriteRenderer>().DOColor(b.INSTANTIATE_FADE_END_COLOR, 0);
                    }

                    // The display name comes from the INPUT string table, keyed by the character's
                    // ID as text.
                    objlistdata.NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, playerChar.ID.ToString());
                    OBJLISTs.Add(objlistdata);

                    // Flipping uses the stored reversal rotation; FLIP later compares against this
                    // same quaternion to toggle.
                    if (b.INSTANTIATE_FLIP)
                    {
                        objlistdata.OBJ.transform.localRotation = _quaternion_X_reversal;
                    }

                    // Only the exact trigger text DEATH marks the character dead; any other
                    // trigger clears DeathFlg.
                    if (b.TRIGGER == "DEATH")
                    {
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.DeathFlg = true;
                    }
                    else
                    {
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.DeathFlg = false;

                    }
                    break;
                case EBHAVIORTYPE.INSTANTIATE_PTALL:
                    // Spawns every party member held in save data. Each gets a consecutive BSEQ so
                    // later behaviors can target them one by one: b.BSEQ 5 with three members
                    // gives 5, 6 and 7.
                    int bseqindex = 0;
                    // objlistdata and sh are outer locals captured by the lambda; each pass makes
                    // a new entry and adds it to OBJLISTs before the next pass reassigns them.
                    _saveData.charaDatas.ForEach(cd =>
                    {
                        var playchar = _charaMaster.Charas.Find(ch => ch.ID == cd.PlayerData.eCHARAID);
                        objlistdata = new ObjList();
                        objlistdata.OBJTYPE = EOBJTYPE.SPRITE;

                        objlistdata.BSEQ = b.BSEQ + bseqindex;
                        objlistdata.OBJIDTYPE = EOBJIDTYPE.PLAYER;
                        objlistdata.ID = (int)(cd.PlayerData.eCHARAID);

                        objlistdata.OBJ = Instantiate(BcharPrefab);
                        objlistdata.OBJ.name += "CUT_PTALL_" + cd.PlayerData.eCHARAID.ToString();
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().Init(this, cd);
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().AwakeCut();
                        objlistdata.OBJ.GetComponent<Transform>().SetParent(_maskWindow.transform, false);
                        objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER;
                        objlistdata.OBJ.GetComponent<Animator>().keepAnimatorStateOnDisable = true;
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.eCHARATYPE = ECHARATYPE.PLAYER;
                        objlistdata.OBJ.GetComponent<Image>().enabled = false;
                        SetAnimation(objlistdata.OBJ, cd);
                        // Positions come from each member's saved ePOS, so DIRECTPOS, the fade
                        // settings and INSTANTIATE_FLIP on the behavior are not applied in this
                        // branch.
                        objlistdata.OBJ.transform.localPosition = PositionManager.GetPOS(cd.ePOS);
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.Pos = PositionManager.GetPOS(cd.ePOS);
                        objlistdata.OBJ.GetComponent<Animator>().SetTrigger(b.TRIGGER);

                        if (b.SHADOW_SPRITE != null)
                        {
                            sh = new GameObject();
                            sh.AddComponent<SpriteRenderer>();
                            sh.GetComponent<SpriteRenderer>().sprite = b.SHADOW_SPRITE;
                            sh.GetComponent<SpriteRenderer>().color = b.SHADOW_COLOR;
                            sh.GetComponent<Transform>().localScale = b.SHADOW_SIZE;
                            sh.transform.SetParent(objlistdata.OBJ.transform, false);
                            sh.GetComponent<SpriteRenderer>().sortingOrder = objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder - 1;
                            sh.transform.localPosition = b.SHADOW_POS;
                            objlistdata.SHADOW = sh;
                        }
                        else
                        {
                            GameObject shw = Instantiate(ShadowPrefab);
                            shw.transform.SetParent(_maskWindow.transform, false);
                            shw.GetComponent<CutSceneShadowManager>().BChara = objlistdata.OBJ;
                            objlistdata.OBJ.GetComponent<CutSceneActionManager>().cY = objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.Pos.y;
                            C_SHADOWs.Add(shw);
                            shw.GetComponent<CutSceneShadowManager>().Init(false, false, 100f, 25f);
                            objlistdata.OBJ.GetComponent<CutSceneActionManager>().ActionFlg = true;
                            objlistdata.OBJ.GetComponent<CutSceneActionManager>().ShadowObject = shw;
                            shw.GetComponent<CutSceneShadowManager>().ShadowPosOffset = b.SHADOW_POS_OFFSET;
                            objlistdata.SHADOW = shw;
                            shw.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER - 1;

                        }

                        objlistdata.NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, playchar.ID.ToString());
                        OBJLISTs.Add(objlistdata);

                        bseqindex++;
                    });
                    break;
                case EBHAVIORTYPE.INSTANTIATE_OBJECT:
                    {
                        // Props come from the cut-object master, looked up by OBJID; a definition
                        // with no OBJ logs a message and nothing is spawned.
                        CUTOBJ.CutObj objdata = _cutObjMaster.CFOBJ.Find(co => co.ID == b.INSTANTIATE_ID.OBJID);

                        if (objdata.OBJ == null)
                        {
                            Debug.Log("オブジェクトが配置されていません");
                            break;
                        }
                        objlistdata = new ObjList();
                        objlistdata.BSEQ = b.BSEQ;

                        objlistdata.OBJTYPE = EOBJTYPE.SPRITE;
                        objlistdata.OBJIDTYPE = b.INSTANTIATE_ID.OBJIDTYPE;
                        objlistdata.ID = (int)(b.INSTANTIATE_ID.OBJID);
                        // Recording the behavior type lets LASTBOSS_BEFORE later find props
                        // spawned here.
                        objlistdata.eBHAVIORTYPE = b.TYPE;

                        objlistdata.OBJ = Instantiate(objdata.OBJ);
                        objlistdata.OBJ.name = "CUT_OBJECT_" + b.INSTANTIATE_ID.OBJID.ToString();
                        // The object's CutSceneActionManager is disabled, yet SwitchFX and
                        // SwitchLight are still called on it at the end of this branch.
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().enabled = false;
                        // ORDER_OFFSET shifts the layer: SORTINGORDER 10 with offset 5 gives 15.
                        // Behaviors inserted by DUNGEON_BACKGROUND carry the offset written there.
                        objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER + b.ORDER_OFFSET;
                        objlistdata.OBJ.GetComponent<Transform>().SetParent(_maskWindow.transform, false);

                        if (b.INSTANTIATE_FADE_DURATION != 0)
                        {
                            objlistdata.OBJ.GetComponent<SpriteRenderer>().color = b.INSTANTIATE_FADE_START_COLOR;
                            objlistdata.OBJ.GetComponent<SpriteRenderer>().DOColor(b.INSTANTIATE_FADE_END_COLOR, 0);
                        }

                        if (b.DIRECTPOSFLG)
                        {
                            objlistdata.OBJ.transform.localPosition = b.DIRECTPOS;
                        }
                        else
                        {
                            objlistdata.OBJ.transform.localPosition = PositionManager.GetPOS(b.POS);
                        }

                        if (b.SHADOW_SPRITE != null)
                        {
                            sh = new GameObject();
                            sh.AddComponent<SpriteRenderer>();
                            sh.GetComponent<SpriteRenderer>().sprite = b.SHADOW_SPRITE;
                            sh.GetComponent<SpriteRenderer>().color = b.SHADOW_COLOR;
                            sh.GetComponent<Transform>().localScale = b.SHADOW_SIZE;
                            sh.transform.SetParent(objlistdata.OBJ.transform, false);
                            sh.GetComponent<SpriteRenderer>().sortingOrder = objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder - 1;
                            sh.transform.localPosition = b.SHADOW_POS;
                            objlistdata.SHADOW = sh;
                        }
                        else
                        {
                            // Unlike character shadows, the prop's shadow prefab is a child of the
                            // prop at SHADOW_POS, sorted one below the prop's final order.
                            // SHADOW_SIZE x and y are passed into its Init.
                            GameObject shw = Instantiate(ShadowPrefab);
                            C_SHADOWs.Add(shw);
                            shw.transform.SetParent(objlistdata.OBJ.transform, false);
                            shw.transform.localPosition = b.SHADOW_POS;
                            shw.GetComponent<CutSceneShadowManager>().BChara = objlistdata.OBJ;
                            shw.GetComponent<SpriteRenderer>().sortingOrder = objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder - 1;
                            shw.GetComponent<CutSceneShadowManager>().Init(false, true, b.SHADOW_SIZE.x, b.SHADOW_SIZE.y);
                            shw.GetComponent<CutSceneShadowManager>().ShadowPosOffset = b.SHADOW_POS_OFFSET;
                            objlistdata.OBJ.GetComponent<CutSceneActionManager>().ShadowObject = shw;
                            objlistdata.SHADOW = shw;
                        }

                        if (b.INSTANTIATE_FLIP)
                        {
                            objlistdata.OBJ.transform.localRotation = _quaternion_X_reversal;
                        }

                        OBJLISTs.Add(objlistdata);

                        // An empty TRIGGER leaves the prop's animator alone.
                        if (b.TRIGGER != "")
                        {
                            objlistdata.OBJ.GetComponent<Animator>().SetTrigger(b.TRIGGER);

                        }
                        // Sets the prop's initial effect and light switches from the behavior.
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().SwitchFX(b.OBJECT_INIT_FX_SWITCH);
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().SwitchLight(b.OBJECT_INIT_LIGHT_SWITCH);
                    }

                    break;
                case EBHAVIORTYPE.OBJECT_SWITCH:
                    {
                        // Looks up the object with BSEQ 0 and flips its effect and light switches.
                        GameObject changeobj = GetObj(b.INSTANTIATE_ID, 0);
                        changeobj.GetComponent<CutSceneActionManager>().SwitchFX(b.OBJECT_FX_SWITCH_FLG);
                        changeobj.GetComponent<CutSceneActionManager>().SwitchLight(b.OBJECT_LIGHT_SWITCH_LG);
                    }

                    break;
                case EBHAVIORTYPE.INSTANTIATE_ENEMY:
                    objlistdata = new ObjList();
                    objlistdata.BSEQ = b.BSEQ;

                    objlistdata.OBJTYPE = EOBJTYPE.SPRITE;
                    objlistdata.OBJIDTYPE = b.INSTANTIATE_ID.OBJIDTYPE;
                    objlistdata.ID = (int)(b.INSTANTIATE_ID.ENEMYID);
                    objlistdata.eBHAVIORTYPE = b.TYPE;

                    // Enemies reuse the character prefab; SetEnemyMaterial runs before the enemy
                    // is initialised.
                    objlistdata.OBJ = Instantiate(BcharPrefab);
                    objlistdata.OBJ.name += "CUT_ENEMY_" + b.INSTANTIATE_ID.ENEMYID.ToString();
                    objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER;
                    objlistdata.OBJ.GetComponent<CutSceneEnemyManager>().SetEnemyMaterial();
                    objlistdata.OBJ.GetComponent<Animator>().keepAnimatorStateOnDisable = true;
                    ENEMY.EENEMYID enemyId = b.INSTANTIATE_ID.ENEMYID;
                    // When the behavior names EN_CUT_01, the enemy spawned is taken from
                    // _cutSceneManager_In.CUT_ENEMYID and passed through ChangeEnemyBoss.
                    if (enemyId == ENEMY.EENEMYID.EN_CUT_01)
                    {
                        enemyId = _cutSceneManager_In.CUT_ENEMYID;
                        enemyId = SingletonMonoBehaviour<UtilityManager>.Ins.ChangeEnemyBoss(enemyId);
                    }
                    var enemy = _enemyMaster.ENEMYs.Find(en => en.ID == enemyId);
                    // A fresh CharaData is built from the master entry with the behavior's POS and
                    // BSEQ, then handed to the action manager through Init.
                    CharaData ced = new CharaData();
                    ced.InitEnemyStatus(enemy, b.POS, b.BSEQ, false);

                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().Init(this, ced);
                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().AwakeCut();
                    objlistdata.OBJ.GetComponent<SpriteRenderer>().sprite = enemy.IMGENEMY;
                    // The prefab's animator controller is replaced only when the enemy defines
                    // one.
                    if (enemy.AC_ENEMY != null)
                    {
                        objlistdata.OBJ.GetComponent<Animator>().runtimeAnimatorController = enemy.AC_ENEMY;
                    }
                    objlistdata.OBJ.GetComponent<Transform>().SetParent(_maskWindow.transform, false);
                    if (b.DIRECTPOSFLG)
                    {
                        objlistdata.OBJ.transform.localPosition = b.DIRECTPOS;
                    }
                    else
                    {
                        objlistdata.OBJ.transform.localPosition = PositionManager.GetPOS(b.POS);

                    }

                    // Red eyes are turned on only when RED_EYE is set, offset by EYE_OFFSET.
                    if (b.RED_EYE)
                    {
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().PlayRedEye(true, b.EYE_OFFSET);
                    }

                    if (b.INSTANTIATE_FLIP)
                    {
                        objlistdata.OBJ.transform.localRotation = _quaternion_X_reversal;
                    }

                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.eCHARATYPE = ECHARATYPE.ENEMY;


                    if (b.INSTANTIATE_FADE_DURATION != 0)
                    {
                        objlistdata.OBJ.GetComponent<SpriteRenderer>().color = b.INSTANTIATE_FADE_START_COLOR;
                        objlistdata.OBJ.GetComponent<SpriteRenderer>().DOColor(b.INSTANTIATE_FADE_END_COLOR, 0);
                    }

                    if (b.SHADOW_SPRITE != null)
                    {
                        sh = new GameObject();
                        sh.AddComponent<SpriteRenderer>();
                        sh.GetComponent<SpriteRenderer>().sprite = b.SHADOW_SPRITE;
                        sh.GetComponent<SpriteRenderer>().color = b.SHADOW_COLOR;
                        sh.GetComponent<Transform>().localScale = b.SHADOW_SIZE;
                        sh.transform.SetParent(objlistdata.OBJ.transform, false);
                        sh.GetComponent<SpriteRenderer>().sortingOrder = objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder - 1;
                        sh.transform.localPosition = b.SHADOW_POS;
                        objlistdata.SHADOW = sh;
                    }
                    else
                    {
                        // The enemy's shadow prefab sits under _maskWindow and follows the enemy
                        // through BChara. Unlike the player branches, cY and ActionFlg are not set
                        // here.
                        GameObject shw = Instantiate(ShadowPrefab);
                        C_SHADOWs.Add(shw);
                        shw.transform.SetParent(_maskWindow.transform, false);
                        shw.GetComponent<CutSceneShadowManager>().BChara = objlistdata.OBJ;
                        shw.GetComponent<CutSceneShadowManager>().Init(false, false, 100f, 25f);
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().ShadowObject = shw;
                        shw.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER - 1;
                        shw.GetComponent<CutSceneShadowManager>().ShadowPosOffset = b.SHADOW_POS_OFFSET;
                        objlistdata.SHADOW = shw;
                    }

                    OBJLISTs.Add(objlistdata);
                    break;
                case EBHAVIORTYPE.PLAY:
                    // BSEQ 0 starts every registered FX entry whose ID equals STOP_ID's FXID. Any
                    // other BSEQ starts every entry with that BSEQ whatever its type, so each such
                    // entry needs a ParticleSystem. Example: an effect registered with BSEQ 3
                    // starts on PLAY with BSEQ 3.
                    OBJLISTs.ForEach(bc =>
                    {
                        if (b.BSEQ == 0)
                        {
                            if (bc.OBJIDTYPE == EOBJIDTYPE.FX)
                            {
                                if (bc.ID == (int)b.STOP_ID.FXID)
                                {
                                    bc.OBJ.GetComponent<ParticleSystem>().Play();
                                }
                            }
                        }
                        else
                        {
                            if (bc.BSEQ == b.BSEQ)
                            {
                                bc.OBJ.GetComponent<ParticleSystem>().Play();

                            }
                        }

                    }
                    );
                    break;
                case EBHAVIORTYPE.STOP:
                    // Same matching as PLAY, but stops the particle systems.
                    OBJLISTs.ForEach(bc =>
                    {
                        if (b.BSEQ == 0)
                        {
                            if (bc.OBJIDTYPE == EOBJIDTYPE.FX)
                            {
                                if (bc.ID == (int)b.STOP_ID.FXID)
                                {
                                    bc.OBJ.GetComponent<ParticleSystem>().Stop();
                                }
                            }
                        }
                        else
                        {
                            if (bc.BSEQ == b.BSEQ)
                            {
                                bc.OBJ.GetComponent<ParticleSystem>().Stop();

                            }
                        }
                    }
                    );
                    break;

                case EBHAVIORTYPE.ANIMATE:
                    // CheckPlayable decides from the character ID whether the animation applies at
                    // all.
                    if (CheckPlayable(b.ANIMATE_ID.CHARAID))
                    {
                        GameObject targetobj = GetObj(b.ANIMATE_ID, b.BSEQ);
                        var trigger = b.ANIMATE_TRIGGER;
                        // A non-empty ANIMATE_TRIGGERs list overrides ANIMATE_TRIGGER with an
                        // entry chosen by CALBETECRandom.Range(0, Count).
                        if (b.ANIMATE_TRIGGERs != null && b.ANIMATE_TRIGGERs.Count() > 0)
                        {
                            trigger = b.ANIMATE_TRIGGERs[CALBETECRandom.Range(0, b.ANIMATE_TRIGGERs.Count)];
                        }
                        // The trigger is applied by the WaitAnimeSkip coroutine rather than
                        // immediately.
                        StartCoroutine(WaitAnimeSkip(targetobj, trigger));
                    }
                    break;

                case EBHAVIORTYPE.BATTLE:
                    // Only the BATTLE behavior whose position among battles equals the saved
                    // BattleCutCount takes effect, and the counter advances either way. With a
                    // saved count of 1, the first battle is passed over (0 then 1) and the second
                    // fires.
                    if (_battleCutCount == _saveData.currentDungeon.cutScrreenSave.BattleCutCount)
                    {
                        // Entering battle unmutes event sound, clears shortcuts and sets
                        // BehaviorWait.
                        _eventActionSE_MuteFLG = false;
                        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
                        BehaviorWait = true;
                        var inEnemyID = _cutSceneManager_In.enemyGroupData;
                        var enemyGroup = inEnemyID != null ? inEnemyID : b.ENMEYGROUP;
                        if (b.BATTLE_AUDIOFLG)
                        {
                            AudioManager.Ins.PlayBGM(b.BATTLE_EBGM, false);
                        }
                        // Ends the cut, saves the current index to BehaviorIndexBK, and starts
                        // WaitAndDeactivate with 1.0 seconds.
                        CUTNOW = false;
                        BehaviorIndexBK = BehaviorIndex;
                        StartCoroutine(WaitAndDeactivate(1.0f));
                    }
                    _battleCutCount++;
                    break;

                case EBHAVIORTYPE.COMIC_FRAME:
                    SetComicFrame(b);
                    break;
                case EBHAVIORTYPE.REMOVE_CUTID:
                    // Removes each listed cut ID from the archive record in save data.
                    b.REMOVECUTIDs.ForEach(rc =>
                    {
                        _saveData.archiverecord.RemoveCUTID(rc);
                    });
                    break;
                case EBHAVIORTYPE.ADD_CUTID:
                    // Records ADD_CUTID in the archive as a CUT_SCENE condition.
                    ACH.UpdateArchiveRecordData_in archiveData = new ACH.UpdateArchiveRecordData_in();
                    archiveData.eCONDITION = ACH.ECONDITION.CUT_SCENE;
                    archiveData.CUTID = b.ADD_CUTID;
                    _saveData.archiverecord.UpdateArchiveRecordData(archiveData);
                    break;

                case EBHAVIORTYPE.AUDIO:
                    // With AUDIOFLG set, music changes only if LOOP is on or a track is named. The
                    // chosen track goes to DUNGEONBGMBK; a non-looping track is played with true
                    // as PlayBGM's second argument. With AUDIOFLG off, DUNGEONBGMBK is restored
                    // from the AudioManager backup and the music itself is left alone.
                    if (b.AUDIOFLG)
                    {
                        if (b.LOOP || b.EBGM != AUDIO.EBGM.NONE)
                        {
                            DUNGEONBGMBK = b.EBGM;

                            if (b.LOOP)
                            {
                                AudioManager.Ins.PlayBGM(b.EBGM);
                            }
                            else
                            {
                                AudioManager.Ins.PlayBGM(b.EBGM, true);
                            }
                        }
                    }
                    else
                    {
                        DUNGEONBGMBK = AudioManager.Ins.EBGM_backup;
                    }
                    // -1 means leave the value unchanged, for both VOLUME and PITCH.
                    if (b.VOLUME != -1)
                    {
                        AudioManager.Ins.SetBGMVolumeCut(b.VOLUME);
                    }
                    if (b.PITCH != -1)
                    {
                        AudioManager.Ins.SetBGMPitchCut(b.PITCH);
                    }
                    // INITVOLUME resets BGM volume with an argument of 2.5.
                    if (b.INITVOLUME)
                    {
                        AudioManager.Ins.InitBGMVolume(2.5f);
                    }
                    break;

                case EBHAVIORTYPE.TALK:

                    {
                        if (CheckPlayable(b.TALK_ID.CHARAID))
                        {
                            var obj = GetObj(b.TALK_ID, b.BSEQ);

                            // Pending animator triggers are reset first so an earlier trigger does
                            // not fire alongside the talk trigger; an empty TALK_TRIGGER changes
                            // nothing.
                            if (b.TALK_TRIGGER != "")
                            {
                                ResetTriggers(obj.GetComponent<Animator>());
                                obj.GetComponent<Animator>().SetTrigger(b.TALK_TRIGGER);
                            }
                        }
                    }
                    break;

                case EBHAVIORTYPE.FLIP:
                    GameObject targetObj = GetObj(b.FLIP_ID, b.BSEQ);
                    // Toggles facing: the reversal rotation becomes _quaternion_zero, and any
                    // other rotation becomes the reversal.
                    if (targetObj.transform.localRotation == _quaternion_X_reversal)
                    {
                        targetObj.transform.localRotation = _quaternion_zero;
                    }
                    else
                    {
                        targetObj.transform.localRotation = _quaternion_X_reversal;
                    }
                    break;

                case EBHAVIORTYPE.SETPOS:
                    {
                        // A missing target is skipped. Players then get SETPOS_TRIGGER, or the
                        // c_ready trigger when it is empty; other object types get no trigger.
                        GameObject targetobj = GetObj(b.SETPOS_ID, b.BSEQ);
                        if (targetobj != null)
                        {
                            if (b.SETPOS_DIRECTPOSFLG)
                            {
                                targetobj.transform.localPosition = b.SETPOS_DIRECTPOS;
                            }
                            else
                            {
                                targetobj.transform.localPosition = PositionManager.GetPOS(b.SETPOS_POS);
                            }
                            if (b.SETPOS_ID.OBJIDTYPE == EOBJIDTYPE.PLAYER)
                            {
                                if (b.SETPOS_TRIGGER != "")
                                {
                                    targetobj.GetComponent<Animator>().SetTrigger(b.SETPOS_TRIGGER);
                                }
                                else
                                {
                                    targetobj.GetComponent<Animator>().SetTrigger("c_ready");
                                }
                            }
                        }
                    }

                    break;

                case EBHAVIORTYPE.MOVE:
                    if (CheckPlayable(b.MOVE_ID.CHARAID))
                    {
                        GameObject targetobj = GetObj(b.MOVE_ID, b.BSEQ);
                        if (targetobj != null)
                        {
                            // The pre-move trigger fires first, then the object is placed directly
                            // with no tween.
                            AnimatorTrigger(targetobj, b.MOVE_PRE_TRIGGER);
                            // A nonzero z in MOVE_MOVEROTATE places the object at that vector and
                            // fires the post trigger. The direct or POS placement below still runs
                            // afterwards, so the final position comes from it.
                            if (b.MOVE_MOVEROTATE.z != 0)
                            {
                                targetobj.transform.localPosition = b.MOVE_MOVEROTATE;
                                PostAnimatorTrigger(targetobj, b.MOVE_POST_TRIGGER);
                            }
                            if (b.MOVE_DIRECTPOSFLG)
                            {
                                // NO_DELAY places the object without firing MOVE_POST_TRIGGER.
                                if (b.NO_DELAY)
                                {
                                    targetobj.transform.localPosition = b.MOVE_DIRECTPOS;

                                }
                                else
                                {
                                    targetobj.transform.localPosition = b.MOVE_DIRECTPOS;
                                    PostAnimatorTrigger(targetobj, b.MOVE_POST_TRIGGER);

                                }
                            }
                            else
                            {
                                // The non-direct case reads the shared b.POS field, not a
                                // MOVE-specific one.
                                targetobj.transform.localPosition = PositionManager.GetPOS(b.POS);
                                PostAnimatorTrigger(targetobj, b.MOVE_POST_TRIGGER);

                            }
                        }
                    }
                    break;

                case EBHAVIORTYPE.CHARAFADE:
                    {
                        // Hides the target by deactivating it, and what else is hidden depends on
                        // the ID type. Players also hide their shadow if one is set, props always
                        // hide their ShadowObject, and effects stop their particles before
                        // deactivation.
                        GameObject targetobj = GetObj(b.CHARAFADE_ID, b.BSEQ);
                        if (null != targetobj)
                        {
                            if (b.CHARAFADE_ID.OBJIDTYPE == EOBJIDTYPE.PLAYER)
                            {
                                if (targetobj.GetComponent<CutSceneActionManager>().ShadowObject != null)
                                {
                                    targetobj.GetComponent<CutSceneActionManager>().ShadowObject.SetActive(false);
                                }
                                targetobj.SetActive(false);
                            }
                            if (b.CHARAFADE_ID.OBJIDTYPE == EOBJIDTYPE.ENEMY)
                            {
                                targetobj.SetActive(false);
                            }
                            if (b.CHARAFADE_ID.OBJIDTYPE == EOBJIDTYPE.OBJECT)
                            {
                                targetobj.GetComponent<CutSceneActionManager>().ShadowObject.SetActive(false);
                                targetobj.SetActive(false);
                            }
                            if (b.CHARAFADE_ID.OBJIDTYPE == EOBJIDTYPE.FX)
                            {
                                targetobj.GetComponent<ParticleSystem>().Stop();
                                targetobj.SetActive(false);
                            }
                        }
                    }
                    break;

                case EBHAVIORTYPE.DISPLAY_BDUI:
                    // Shows each listed UI element; the TEMP variant below passes 0 as a second
                    // argument to DisplayBDUi.
                    b.EUIOBJs.ForEach(eo =>
                    {
                        DisplayBDUi(eo);
                    });
                    break;

                case EBHAVIORTYPE.TEMP_DISPLAY_BDUI:
                    b.TEMP_DISPLAY_EUIOBJs.ForEach(eo =>
                    {
                        DisplayBDUi(eo, 0);
                    });
                    break;

                case EBHAVIORTYPE.HIDDEN_BDUI:
                    HIDEN_BDUIP();
                    break;

                case EBHAVIORTYPE.BACKGROUND_MASK:
                    // A null sprite or a zero scale leaves the current mask setting unchanged, so
                    // either can be changed alone.
                    if (b.BGMaskSprite != null)
                    {
                        _spriteMask.GetComponent<SpriteMask>().sprite = b.BGMaskSprite;
                    }

                    if (b.BGSpriteMaskScale != Vector3.zero)
                    {
                        _spriteMask.transform.localScale = b.BGSpriteMaskScale;
                    }
                    break;

                case EBHAVIORTYPE.CUTTITLE:
                    _cutTitle.SetActive(true);
                    break;

                case EBHAVIORTYPE.CINEMATIC:
                    CINEMA.CinematicUiManager.Ins.SetChinematic(b.CINEMA_UI_SWITCH);
                    break;

                case EBHAVIORTYPE.DUNGEON_BACKGROUND:
                    // Collects the current dungeon's battle-background behaviors to run inside the
                    // cut. A set flag in DUNGEON_BACKGROUND excludes the matching type
                    // (BACKGROUND, FX or OBJ), and every other behavior is kept with
                    // SORTING_ORDER_OFFSET written into its ORDER_OFFSET.
                    var quest = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(qm => qm.ID == _saveData.currentDungeon.qUESTID);
                    var dgData = SingletonMonoBehaviour<GameManager>.Ins.dungeonMaster.DGs.Find(dg => dg.ID == _saveData.currentDungeon.eDUNGEONID);
                    List<Behavior> bList = new List<Behavior>();
                    foreach (Behavior bhv in dgData.BattleBGs)
                    {
                        if (!(bhv.TYPE == EBHAVIORTYPE.BACKGROUND && b.DUNGEON_BACKGROUND.BACKGROUND ||
                            bhv.TYPE == EBHAVIORTYPE.INSTANTIATE_FX && b.DUNGEON_BACKGROUND.FX ||
                            bhv.TYPE == EBHAVIORTYPE.INSTANTIATE_OBJECT && b.DUNGEON_BACKGROUND.OBJ))
                        {
                            bhv.ORDER_OFFSET = b.DUNGEON_BACKGROUND.SORTING_ORDER_OFFSET;
                            bList.Add(bhv);
                        }

                    }
                    // Inserting after BehaviorIndex makes the collected behaviors run next. With
                    // BehaviorIndex 4 and two kept, they sit at 5 and 6, and the old entry 5 moves
                    // to 7.
                    CUTDATA.BEHAVIORs.InsertRange(BehaviorIndex + 1, bList);
                    break;

                case EBHAVIORTYPE.LASTBOSS_BEFORE:
                    // Moves the dungeon pointer away, hides the dungeon screen and swaps the
                    // sprite of the object tagged BG, when one exists with a SpriteRenderer.
                    SingletonMonoBehaviour<UtilityManager>.Ins.AwayDungeonPointer();
                    GameManager.Ins.GetScreenDungeon().SetActive(false);
                    GameObject bg = GameObject.FindGameObjectWithTag("BG");
                    if (bg != null && bg.GetComponent<SpriteRenderer>() != null)
                    {
                        bg.GetComponent<SpriteRenderer>().sprite = b.LastBossCutBackGround;
                        bg.transform.localPosition = new Vector3(-280, 0);
                    }
                    // Deactivates props spawned by INSTANTIATE_OBJECT, matched through the type
                    // recorded at spawn, except the one with ID 4.
                    OBJLISTs.ForEach(o =>
                    {
                        if (o.eBHAVIORTYPE == EBHAVIORTYPE.INSTANTIATE_OBJECT)
                        {
                            if (o.ID != 4)
                            {
                                o.OBJ.SetActive(false);
                            }
                        }
                    });

                    break;

                case EBHAVIORTYPE.END_TO_TITLE:
                    break;

                case EBHAVIORTYPE.OPENING:
                    break;
                case EBHAVIORTYPE.ENDING:
                    break;
                case EBHAVIORTYPE.SAVE:
                    // Triggers the GameManager auto-save at this point in the cut.
                    SingletonMonoBehaviour<GameManager>.Ins.AutoSave();
                    break;
                default:
                    break;
            }
        }
    }
}
