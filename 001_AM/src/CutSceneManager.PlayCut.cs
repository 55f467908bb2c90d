using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using CUT;
using QUEST;
using ENEMY;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using MAGIC;
using UnityEngine.SceneManagement;
using DUN;
using UniRx;
using CHAR;
using EV;
using Cysharp.Threading.Tasks;

using L = UnityEngine.Localization.Settings.LocalizationSettings;
using System;
using UnityEngine.EventSystems;
using CALBETEC;
using CALBETEC.UI;
using TMPro;
using CAM;
using CINEMA;
using AMULET;

/// <summary>
/// 演出処理
/// </summary>
public partial class CutSceneManager : MonoBehaviour
{
    #region public methods

    /// <summary>
    /// 演出開始
    /// </summary>
    /// <param name="b"></param>
    public void PlayCut(CUT.Behavior b)
    {
        // CUTNOW is set before any gate runs, so a behaviour skipped by the clear-cut check below
        // still leaves auto playback flagged. Only the BATTLE and TERMINATE cases set it back to
        // false.
        CUTNOW = true;         // オート演出中
        // One ObjList variable is shared by every spawning case. Each case assigns it a new
        // ObjList before filling it, so no two entries added to OBJLISTs are the same object. In
        // INSTANTIATE_PTALL the lambda captures this variable and reassigns it on every iteration.
        CUT.ObjList objlistdata = null;
        // Holds a custom shadow built from the behaviour's SHADOW_SPRITE. That shadow is parented
        // under the character, so it follows the character with no further code.
        GameObject sh = null;

        int COMPARE = 1;                           //不要

        // Master character entry used for name lookups. INSTANTIATE_MAIN and PLAYERADD fill it
        // through _charaMaster.Charas.Find before they read it.
        CHAR.Chara c;
        bool flg = true;
        UnityEvent ue = new UnityEvent();
        MyEvent m;
        m = new MyEvent();
        List<EMAGICID> emagiclist = new List<EMAGICID>();

         //デバッグ用2
        Debug.Log("PlayCut b.TYPE" + b.TYPE +" BehaviorIndex :"+ BehaviorIndex);

        if ((COMPARE & (flg ? 1 : 0)) != 0)
        {
            // Clear-cut gate. When CLAERCUTID is not NONE, the behaviour runs only if IsCLEARCUT
            // reports that cut as cleared. Otherwise the whole method returns, which also skips
            // the WAITBUTTONDURATION lock at the end. A CLAERCUTID of NONE means the behaviour
            // runs with no condition.
            if (b.CLAERCUTID != CUT.ECUTID.NONE)
            {
                if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(b.CLAERCUTID))
                { 
                    return;
                }
            }

            // An open story panel is hidden as soon as any behaviour other than STORY runs.
            // _storyUI is set to true by the STORY case, so this step is what closes the story
            // once the cut moves on to some other kind of behaviour.
            if (_storyUI && b.TYPE != EBHAVIORTYPE.STORY)
            {
                SingletonMonoBehaviour<CinematicUiManager>.Ins.HideStory();
            }

		        Debug.Log(b.TYPE);
            switch (b.TYPE)
            {

                // 背景出現
                case EBHAVIORTYPE.BACKGROUND:
                    // 背景スプライトのみの差し替え
                    _scrollBackPanel.GetComponent<ParallaxBackgroundManager>().CutSceneInitialized(b.BG,b.ORDER_OFFSET);
                    // The parallax manager swaps the background sprites first, using this
                    // behaviour's BG and ORDER_OFFSET. UpdateEnvCut then processes the same
                    // behaviour with the flags shown.
                    UpdateEnvCut(b, true, false);
                    break;

                //アイテムをもらう演出のStart
                case EBHAVIORTYPE.GETITEM:
                    // Before the chest appears, the current name board and the BD UI are cleared
                    // so they do not overlap the reward presentation.
                    SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard();      //現在出ている名前盤を削除
                    HiddenBDUI();
                    // The reward type selects which pair of sound effects plays. MustSelect
                    // rewards get one pair and every other reward type gets the other. Both sounds
                    // in a pair start on the same frame, and neither loops.
                    if (b.REWARD.eRewardType == eRewardType.MustSelect)
                    {
                        //ここにゲットアイテムセレクトリワードのときの処理
                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomin, false, 0, 1f);
                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_ice_light, false, 0, 1f);
                    }
                    else
                    {
                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_body_metal, false, 0, 1f);
                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl, false, 0, 1f);
                    }

                    // The cut stays on this step until the chest calls ue2. Listeners run in the
                    // order they were added, so this GameObject is active again before RewardEnd
                    // runs. That order matters whenever this object has been deactivated, as the
                    // BATTLE case does.
                    BehaviorWait = true;
                    UnityEvent ue2 = new UnityEvent();
                    ue2.AddListener(() => gameObject.SetActive(true));
                    ue2.AddListener(() => RewardEnd());

                    // Saved character slot 0 is passed to OpenTreasureChest as the player data for
                    // the reward.
                    CHAR.CharaData playerdata = _saveData.GetCharaData(0);
                    EAMULETID amuletid = EAMULETID.AM_NONE;
                    // An amulet override applies only after CLEAR_FLG_M00 is cleared, and only to
                    // the three chapter-3 FM cuts. For example, CHAPTER_3_2_FM gives AM_MULTI_39.
                    // Any other cut keeps AM_NONE.
                    if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_M00))
                    {
                        switch (CUTDATA.ID)
                        {
                            case ECUTID.CHAPTER_3_1_FM:
                                amuletid = EAMULETID.AM_MULTI_38;
                                break;
                            case ECUTID.CHAPTER_3_2_FM:
                                amuletid = EAMULETID.AM_MULTI_39;
                                break;
                            case ECUTID.CHAPTER_3_3_FM:
                                amuletid = EAMULETID.AM_MULTI_40;
                                break;
                            default:
                                break;
                        }
                    }

                    // This flag becomes true only inside quest QS_LABYRINTH_EN and only for the
                    // two CHAPTER_4_ANOTHER_3 cuts. It is passed to OpenTreasureChest as the final
                    // argument.
                    bool _isChestDead = false;
                    if (SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.GetQUESTID() == QUEST.EQUESTID.QS_LABYRINTH_EN)
                    {
                        var mogulcut = CUTDATA.ID;
                        switch (mogulcut)
                        {
                            case ECUTID.CHAPTER_4_ANOTHER_3_1:
                            case ECUTID.CHAPTER_4_ANOTHER_3_2:
                                _isChestDead = true;
                                break;
                            default:
                                break;

                        }
                    }



                    // The case returns rather than breaks, so the trailing WAITBUTTONDURATION lock
                    // never starts for item rewards. The cut resumes through ue2 when the chest
                    // closes.
                    SingletonMonoBehaviour<UtilityManager>.Ins.OpenTreasureChest(b.REWARD, ue2, b.REWARD.eRewardType, true, ECUTID.NONE, playerdata, amuletid, CUTDATA.ONLY_CHARID, false, _isChestDead);
                    return;

                // トリガーを指定してインスタンス生成
                case EBHAVIORTYPE.INSTANTIATE_FX:
                    //リスト内からIDに該当するオブジェクトを取得
                    var fx = _cutFxMaster.CFXs.Find(co => co.ID == b.INSTANTIATE_ID.FXID);

                    // マスターに設定されているか確認
                    if (fx.FXOBJ == null)
                    {
                        // If the FX master has no prefab for this ID, the method returns. Nothing
                        // is spawned or recorded, and the trailing button lock is skipped.
                        Debug.Log("Fxが設定されていません");
                        return;
                    }

                    //マスターから取得したプレハブをＵＩの小要素としてインスタンス化
                    var cf = Instantiate(fx.FXOBJ);
                    // The effect is named "CUT_FX_" followed by its FX ID, which makes it easy to
                    // identify in the scene hierarchy.
                    cf.name = "CUT_FX_" + b.INSTANTIATE_ID.FXID.ToString();
                    // SetParent keeps the world position here, but the localPosition set a few
                    // lines below overrides it, so the final placement is always relative to the
                    // mask window.
                    cf.transform.SetParent(_maskWindow.transform);
                    if (cf.GetComponent<Animator>() != null)
                    {
                        // Keeping the Animator state means the effect resumes where it was when it
                        // is disabled and then re-enabled, instead of resetting.
                        cf.GetComponent<Animator>().keepAnimatorStateOnDisable = true;
                    }

                    // DIRECTPOSFLG chooses between the raw DIRECTPOS vector and a named slot
                    // resolved by PositionManager.GetPOS. The spawn, SETPOS and MOVE cases use
                    // this same pattern.
                    if (b.DIRECTPOSFLG)
                    {
                        cf.transform.localPosition = b.DIRECTPOS;
                    }
                    else
                    {
                        cf.transform.localPosition = PositionManager.GetPOS(b.POS);
                    }

                    //fxを即座に再生したい場合
                    //BSEQの値なし（ゼロ）でオートマートで再生ループキャンセル（演出終わり次第）OnOff
                    if (b.BSEQ == 0)
                    {
                        // An effect with BSEQ 0 plays at once and is never added to OBJLISTs.
                        // Later PLAY, STOP or CHARAFADE steps that search that list therefore
                        // cannot reach it.
                        cf.GetComponent<ParticleSystem>().Play();
                        break;
                    }

                    //それ以外の場合は以下を実行
                    objlistdata = new ObjList();
                    // The recorded entry stores the FX enum as an int ID and the behaviour's
                    // TALKSCRIPT as its NAME. BSEQ is the group key that PLAY and STOP match when
                    // their own BSEQ is non-zero.
                    objlistdata.OBJIDTYPE = b.INSTANTIATE_ID.OBJIDTYPE;
                    objlistdata.ID = (int)b.INSTANTIATE_ID.FXID;//cFXマスター
                    objlistdata.NAME = b.TALKSCRIPT;
                    objlistdata.BSEQ = b.BSEQ;
                    // LOOP decides how the entry is typed: a looping particle becomes PARTICLE,
                    // and anything else becomes PARTICLE_ONESHOT.
                    if (b.LOOP)
                    {
                        objlistdata.OBJTYPE = EOBJTYPE.PARTICLE;
                    }
                    else
                    {
                        objlistdata.OBJTYPE = EOBJTYPE.PARTICLE_ONESHOT;
                    }
                    objlistdata.OBJ = cf;

                    OBJLISTs.Add(objlistdata);
                    break;

                //プレイヤーキャラを出現させる
                case EBHAVIORTYPE.INSTANTIATE_PLAYER:
                    // Player spawning is handled by InstantiatePlayer, which receives the whole
                    // behaviour.
                    InstantiatePlayer(b);
                    break;

                //メインキャラを出現させる
                case EBHAVIORTYPE.INSTANTIATE_MAIN:
                    // The main character comes from the save data. c is that character's master
                    // entry and is used further down to look up the display name.
                    CHAR.CharaData playerData = _saveData.GetMainCharaData();
                    c = _charaMaster.Charas.Find(ch => ch.ID == playerData.PlayerData.eCHARAID);
                    objlistdata = new ObjList();
                    objlistdata.OBJTYPE = EOBJTYPE.SPRITE;
                    objlistdata.BSEQ = b.BSEQ;
                    objlistdata.OBJIDTYPE = EOBJIDTYPE.PLAYER;
                    objlistdata.ID = (int)playerData.PlayerData.eCHARAID;

                    // Players and enemies share the BcharPrefab prefab. The tag is appended with
                    // +=, so the clone keeps Unity's "(Clone)" suffix in front of "CUT_MAIN_" and
                    // the character ID.
                    objlistdata.OBJ = Instantiate(BcharPrefab);
                    objlistdata.OBJ.name += "CUT_MAIN_" + playerData.PlayerData.eCHARAID.ToString();
                    // Init gives the action component this manager and playerData before AwakeCut
                    // runs. The lines after it read and write charaData on the same component.
                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().Init(this, playerData);
                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().AwakeCut();
                    objlistdata.OBJ.GetComponent<Animator>().keepAnimatorStateOnDisable = true;
                    // Passing false keeps the prefab's local transform values, so the character is
                    // laid out relative to the mask window rather than keeping its world
                    // placement.
                    objlistdata.OBJ.GetComponent<Transform>().SetParent(_maskWindow.transform, false);
                    objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER;
                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.eCHARATYPE = COMDATA.ECHARATYPE.PLAYER;
                    // The UI Image is switched off, and the character is drawn only by its
                    // SpriteRenderer, which uses the sortingOrder set above.
                    objlistdata.OBJ.GetComponent<Image>().enabled = false;
                    SetAnimation(objlistdata.OBJ, playerData);


                    // The position is written both to the transform and to charaData.Pos. The
                    // shared-shadow branch below copies charaData.Pos.y into cY.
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
                    // There are two shadow modes. A behaviour with SHADOW_SPRITE gets a child
                    // sprite one sorting step below the character. Without one, a ShadowPrefab
                    // instance under the mask window tracks the character through
                    // CutSceneShadowManager.BChara and is also kept in C_SHADOWs. For example,
                    // SORTINGORDER 10 gives the shadow 9 in either mode.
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
                        var shadow = Instantiate(ShadowPrefab);
                        shadow.transform.SetParent(_maskWindow.transform, false);
                        shadow.GetComponent<CutSceneShadowManager>().BChara = objlistdata.OBJ;
                        // Only the shared-shadow branch stores the starting height in cY, sets
                        // ActionFlg and links ShadowObject back to the character. The
                        // custom-sprite branch does none of these.
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().cY = objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.Pos.y;
                        C_SHADOWs.Add(shadow);
                        shadow.GetComponent<CutSceneShadowManager>().Init();
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().ActionFlg = true;
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().ShadowObject = shadow;
                        shadow.GetComponent<CutSceneShadowManager>().ShadowPosOffset = b.SHADOW_POS_OFFSET;
                        objlistdata.SHADOW = shadow;
                        shadow.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER - 1;
                    }
                    // The entry's NAME is the localized INPUT-table string keyed by the master
                    // character ID.
                    objlistdata.NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, c.ID.ToString());
                    // A non-zero INSTANTIATE_FADE_DURATION sets the start colour and tweens to the
                    // end colour over that duration. A duration of zero leaves the sprite's colour
                    // unchanged.
                    if (b.INSTANTIATE_FADE_DURATION != 0)
                    {
                        objlistdata.OBJ.GetComponent<SpriteRenderer>().color = b.INSTANTIATE_FADE_START_COLOR;
                        objlistdata.OBJ.GetComponent<SpriteRenderer>().DOColor(b.INSTANTIATE_FADE_END_COLOR, b.INSTANTIATE_FADE_DURATION);
                    }
                    // The entry is added before the flip and death settings below. Those settings
                    // change the same referenced GameObject and component, so the stored entry
                    // sees them.
                    OBJLISTs.Add(objlistdata);

                    if (b.INSTANTIATE_FLIP)
                    {
                        // Flipping uses the _quaternion_X_reversal rotation instead of a negative
                        // scale. The FLIP case toggles by comparing the current rotation against
                        // this same value.
                        objlistdata.OBJ.transform.localRotation = _quaternion_X_reversal;
                    }

                    // 2023/9/15 演出で使用した際のデータを変更
                    if (b.TRIGGER == "DEATH")
                    {
                        // DeathFlg follows whether the spawn trigger is exactly "DEATH". Any other
                        // trigger clears the flag, so the flag always matches this spawn.
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.DeathFlg = true;
                    }
                    else
                    {
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.DeathFlg = false;
                    }
                    break;

                //全キャラクタを指定位置にキャラを生成する
                case EBHAVIORTYPE.INSTANTIATE_PTALL:

                    // Each party member gets BSEQ = b.BSEQ plus its position in the saved list.
                    // For example, a BSEQ of 5 with three members gives 5, 6 and 7, so later steps
                    // can address each member separately.
                    int bseqindex = 0;
                    // Every iteration creates a fresh ObjList and GameObject for one saved
                    // character, in save order. The loop adds one OBJLISTs entry per member.
                    _saveData.charaDatas.ForEach(cd =>
                    {
                        var _c = _charaMaster.Charas.Find(ch => ch.ID == cd.PlayerData.eCHARAID);

                        objlistdata = new ObjList();
                        objlistdata.OBJTYPE = EOBJTYPE.SPRITE;
                        objlistdata.BSEQ = b.BSEQ + bseqindex;
                        objlistdata.OBJIDTYPE = EOBJIDTYPE.PLAYER;
                        objlistdata.ID = (int)cd.PlayerData.eCHARAID;


                        objlistdata.OBJ = Instantiate(BcharPrefab);
                        objlistdata.OBJ.name += "CUT_PTALL_" + cd.PlayerData.eCHARAID.ToString();
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().Init(this, cd);
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().AwakeCut();
                        objlistdata.OBJ.GetComponent<Transform>().SetParent(_maskWindow.transform, false);
                        objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER;
                        objlistdata.OBJ.GetComponent<Animator>().keepAnimatorStateOnDisable = true;
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.eCHARATYPE = COMDATA.ECHARATYPE.PLAYER;
                        objlistdata.OBJ.GetComponent<Image>().enabled = false;
                        SetAnimation(objlistdata.OBJ, cd);

                        // Positions come from each character's own ePOS. DIRECTPOS, POS, fade and
                        // flip are not used in this case.
                        objlistdata.OBJ.transform.localPosition = PositionManager.GetPOS(cd.ePOS);
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.Pos = PositionManager.GetPOS(cd.ePOS);
                        objlistdata.OBJ.GetComponent<Animator>().SetTrigger(b.TRIGGER);

                        // The shadow works the same way as in INSTANTIATE_MAIN: a custom child
                        // sprite, or a tracked ShadowPrefab registered in C_SHADOWs.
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
                            var shadow = Instantiate(ShadowPrefab);
                            shadow.transform.SetParent(_maskWindow.transform, false);
                            shadow.GetComponent<CutSceneShadowManager>().BChara = objlistdata.OBJ;
                            objlistdata.OBJ.GetComponent<CutSceneActionManager>().cY = objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.Pos.y;
                            C_SHADOWs.Add(shadow);
                            shadow.GetComponent<CutSceneShadowManager>().Init();
                            objlistdata.OBJ.GetComponent<CutSceneActionManager>().ActionFlg = true;
                            objlistdata.OBJ.GetComponent<CutSceneActionManager>().ShadowObject = shadow;
                            shadow.GetComponent<CutSceneShadowManager>().ShadowPosOffset = b.SHADOW_POS_OFFSET;
                            objlistdata.SHADOW = shadow;
                            shadow.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER - 1;
                        }
                        // The name lookup uses _c, the master entry found for this member at the
                        // start of the iteration.
                        objlistdata.NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _c.ID.ToString());
                        OBJLISTs.Add(objlistdata);
                        bseqindex++;
                    });
                    break;

                // トリガーを指定してインスタンス生成
                case EBHAVIORTYPE.INSTANTIATE_OBJECT:
                    // Generic object spawning is handled by CreateObject.
                    CreateObject(b);
                    break;

                // オブジェクトの色変え
                case EBHAVIORTYPE.OBJECT_SWITCH:
                    // This uses the GetObj overload that takes only the ID. The object that comes
                    // back must carry a CutSceneActionManager, which receives both the FX switch
                    // and the light switch.
                    var obj = GetObj(b.INSTANTIATE_ID);
                    obj.GetComponent<CutSceneActionManager>().SwitchFX(b.OBJECT_FX_SWITCH_FLG);
                    obj.GetComponent<CutSceneActionManager>().SwitchLight(b.OBJECT_LIGHT_SWITCH_LG);
                    break;

                // トリガーを指定してインスタンス生成
                case EBHAVIORTYPE.INSTANTIATE_ENEMY:
                    objlistdata = new ObjList();
                    objlistdata.BSEQ = b.BSEQ;
                    objlistdata.OBJTYPE = EOBJTYPE.SPRITE;
                    objlistdata.OBJIDTYPE = b.INSTANTIATE_ID.OBJIDTYPE;
                    objlistdata.ID = (int)b.INSTANTIATE_ID.ENEMYID;
                    // The behaviour type is stored on the entry. Later steps can then filter by
                    // it; LASTBOSS_BEFORE, for example, filters OBJLISTs by eBHAVIORTYPE.
                    objlistdata.eBHAVIORTYPE = b.TYPE;

                    objlistdata.OBJ = Instantiate(BcharPrefab);
                    objlistdata.OBJ.name += "CUT_ENEMY_" + b.INSTANTIATE_ID.ENEMYID.ToString();
                    objlistdata.OBJ.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER;
                    // The enemy material is applied through the prefab's CutSceneEnemyManager
                    // before the sprite and animator are replaced.
                    objlistdata.OBJ.GetComponent<CutSceneEnemyManager>().SetEnemyMaterial();
                    objlistdata.OBJ.GetComponent<Animator>().keepAnimatorStateOnDisable = true;

                    EENEMYID enemyId = b.INSTANTIATE_ID.ENEMYID;

                    // EN_CUT_01 stands for whichever enemy ENCOUNT or ENCOUNT_ELETE last stored in
                    // CUT_ENEMYID. That ID, and the three boss IDs, then pass through
                    // ChangeEnemyBoss. For example, after ENCOUNT draws a group, EN_CUT_01 spawns
                    // that group's first enemy.
                    if (enemyId == EENEMYID.EN_CUT_01 || enemyId == EENEMYID.EN_LASTBOSS || enemyId == EENEMYID.EN_TRUELASTBOSS || enemyId == EENEMYID.EN_TRUELASTBOSS_S)
                    {
                        if (enemyId == EENEMYID.EN_CUT_01)
                        {
                            enemyId = _cutSceneManager_In.CUT_ENEMYID;
                        }
                        enemyId = SingletonMonoBehaviour<UtilityManager>.Ins.ChangeEnemyBoss(enemyId);
                    }

                    ENEMY.Enemy enemy = _enemyMaster.ENEMYs.Find(en => en.ID == enemyId);

                    // The master SCALE is applied only when it is non-zero. A zero vector means
                    // the prefab's own scale is kept.
                    if (enemy != null && enemy.SCALE != Vector3.zero)
                    {
                        objlistdata.OBJ.GetComponent<Transform>().localScale = enemy.SCALE;
                    }

                    CHAR.CharaData charData = new CHAR.CharaData();
                    // A fresh CharaData is built from the enemy master entry, the behaviour's POS
                    // and its BSEQ, and is handed to the action component before AwakeCut.
                    charData.InitEnemyStatus(enemy, b.POS, b.BSEQ, false);
                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().Init(this, charData);
                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().AwakeCut();
                    // The sprite always comes from the master entry. The animator controller is
                    // replaced only when the master provides AC_ENEMY; otherwise the prefab's
                    // controller stays.
                    objlistdata.OBJ.GetComponent<SpriteRenderer>().sprite = enemy.IMGENEMY;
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

                    //赤目の演出フラグが立っていた場合に赤目にする
                    if (b.RED_EYE)
                    {
                        // Red eyes are enabled with the behaviour's EYE_OFFSET.
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().PlayRedEye(true, b.EYE_OFFSET);
                    }

                    //ボスに予め付与されているvfxがあるならば発動
                    if (enemy.SelfFX != null)
                    {
                        // An effect defined on the enemy master entry is started on spawn.
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().PlayBOSSFX(enemy.SelfFX);
                    }

                    if (b.INSTANTIATE_FLIP)
                    {
                        objlistdata.OBJ.transform.localRotation = _quaternion_X_reversal;
                    }

                    // The character type is set to ENEMY after Init and AwakeCut have run.
                    objlistdata.OBJ.GetComponent<CutSceneActionManager>().charaData.eCHARATYPE = COMDATA.ECHARATYPE.ENEMY;

                    if (b.INSTANTIATE_FADE_DURATION != 0)
                    {
                        objlistdata.OBJ.GetComponent<SpriteRenderer>().color = b.INSTANTIATE_FADE_START_COLOR;
                        // The fade-in works as in INSTANTIATE_MAIN: set the start colour, then
                        // tween to the end colour when the duration is non-zero.
                        objlistdata.OBJ.GetComponent<SpriteRenderer>().DOColor(b.INSTANTIATE_FADE_END_COLOR, b.INSTANTIATE_FADE_DURATION);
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
                        ///////////////////////新しい影
                        var shadow = Instantiate(ShadowPrefab);
                        C_SHADOWs.Add(shadow);
                        shadow.transform.SetParent(_maskWindow.transform, false);
                        shadow.GetComponent<CutSceneShadowManager>().BChara = objlistdata.OBJ;
                        shadow.GetComponent<CutSceneShadowManager>().Init();
                        objlistdata.OBJ.GetComponent<CutSceneActionManager>().ShadowObject = shadow;
                        shadow.GetComponent<SpriteRenderer>().sortingOrder = b.SORTINGORDER - 1;
                        shadow.GetComponent<CutSceneShadowManager>().ShadowPosOffset = b.SHADOW_POS_OFFSET;
                        objlistdata.SHADOW = shadow;
                    }
                    OBJLISTs.Add(objlistdata);

                    break;

                // オブジェクト再生
                case EBHAVIORTYPE.PLAY:
                    // With BSEQ 0, only FX entries whose ID equals STOP_ID.FXID are played. With
                    // any other BSEQ, every entry that shares that BSEQ is played whatever its
                    // type, so each of those entries needs a ParticleSystem.
                    OBJLISTs.ForEach(ef =>
                    {
                        // 0:すでにある場合 1以上:その時間になったら出現して再生
                        if (b.BSEQ == 0)
                        {
                            if (ef.OBJIDTYPE == EOBJIDTYPE.FX && ef.ID == (int)b.STOP_ID.FXID)
                            {
                                ef.OBJ.GetComponent<ParticleSystem>().Play();
                            }
                        }
                        else
                        {
                            if (ef.BSEQ == b.BSEQ)
                            {
                                ef.OBJ.GetComponent<ParticleSystem>().Play();
                            }
                        }
                    });
                    break;
                case EBHAVIORTYPE.STOP:
                    // STOP matches entries exactly as PLAY does, but calls ParticleSystem.Stop on
                    // them.
                    OBJLISTs.ForEach(eg =>
                    {
                        //0:すでにある場合 1以上:その時間になったら出現
                        if (b.BSEQ == 0)
                        {
                            if (eg.OBJIDTYPE == EOBJIDTYPE.FX && eg.ID == (int)b.STOP_ID.FXID)
                            {
                                eg.OBJ.GetComponent<ParticleSystem>().Stop();
                            }
                        }
                        else
                        {
                            if (eg.BSEQ == b.BSEQ)
                            {
                                eg.OBJ.GetComponent<ParticleSystem>().Stop();
                            }
                        } 
                    });
                    break;

                case EBHAVIORTYPE.BACKGROUND_SCROLL_STOP:
                    // Clearing the flag ends scrolling, and the scroll object snaps back to its
                    // local origin.
                    _scrollFlg = false;
                    _scrollObject.transform.localPosition = Vector3.zero;
                    break;

                case EBHAVIORTYPE.BACKGROUND_SCROLL_START:
                    // The vector holds both direction and speed. The speed is |x| + |y|, so (-3,
                    // 0) gives 3 and a horizontal scroll. Any non-zero y selects VERTICAL, even
                    // when x is non-zero as well.
                    _scrollDirectionAndSpeed = b.SCROLL_DIRECTION_AND_SPEED;
                    _scrollSpeed = Mathf.Abs(_scrollDirectionAndSpeed.x) + Mathf.Abs(_scrollDirectionAndSpeed.y);
                    if (_scrollDirectionAndSpeed.y == 0)
                    {
                        _eSCROLLDIRECTION = DUN.ESCROLLDIRECTION.HORIZON;
                    }
                    else
                    {
                        _eSCROLLDIRECTION = DUN.ESCROLLDIRECTION.VERTICAL;
                    }

                    _scrollStartTime = Time.time;
                    // The end marker is the direction scaled by _scrollMoveLength. For example,
                    // (-3, 0) gives (-3 × _scrollMoveLength, 0). The journey length is measured
                    // from _scrollstartMarker.
                    _scrollendMarker = new Vector3(_scrollDirectionAndSpeed.x * _scrollMoveLength, _scrollDirectionAndSpeed.y * _scrollMoveLength);
                    _scrollJourneyLength = Vector3.Distance(_scrollstartMarker, _scrollendMarker);

                    // A non-zero SCROLL_DURATION starts WaitScrollTime. With zero, no timer starts
                    // and scrolling continues until something clears _scrollFlg, such as
                    // BACKGROUND_SCROLL_STOP.
                    if (b.SCROLL_DURATION != 0)
                    {
                        StartCoroutine(WaitScrollTime(b.SCROLL_DURATION));
                    }
                    // The flag is raised only after every scroll parameter has been set.
                    _scrollFlg = true;
                    break;

                // アニメーション再生
                case EBHAVIORTYPE.ANIMATE:
                    // The step is skipped when CheckPlayable rejects the character ID named by the
                    // behaviour.
                    if (CheckPlayable(b.ANIMATE_ID.CHARAID) == false)
                    {
                        break;
                    }

                    var objA = GetObj(b.ANIMATE_ID, b.BSEQ);
                    string animateTrigger = b.ANIMATE_TRIGGER;
                    // A non-empty ANIMATE_TRIGGERs list replaces the single ANIMATE_TRIGGER with
                    // one random entry. For example, with three entries the index comes from
                    // CALBETECRandom.Range(0, 3).
                    if(b.ANIMATE_TRIGGERs != null && b.ANIMATE_TRIGGERs.Count() > 0)
                    {
                        animateTrigger = b.ANIMATE_TRIGGERs[CALBETECRandom.Range(0, b.ANIMATE_TRIGGERs.Count)];
                    }
                    // WaitAnimate receives the object, the chosen trigger and ANIMATE_DURATION.
                    StartCoroutine(WaitAnimate(objA, animateTrigger, b.ANIMATE_DURATION));
                    break;

                // エンカウント
                case EBHAVIORTYPE.ENCOUNT:
                    // A random group is drawn from the current dungeon's ENEMY room type and
                    // stored in _cutSceneManager_In, together with that group's first enemy ID.
                    // BATTLE later uses the stored group, and INSTANTIATE_ENEMY resolves EN_CUT_01
                    // to the stored enemy ID.
                    var max = _saveData.currentDungeon.QuestDetails.eROOMTYPEs.Find(r => r.eROOMTYPE == EV.EROOMTYPE.ENEMY).ENEMYGROUPDATAs.Count;
                    var groupIndex = CALBETECRandom.Range(0, max);
                    _cutSceneManager_In.enemyGroupData = _saveData.currentDungeon.QuestDetails.eROOMTYPEs.Find(r => r.eROOMTYPE == EV.EROOMTYPE.ENEMY).ENEMYGROUPDATAs[groupIndex];
                    _cutSceneManager_In.CUT_ENEMYID = _cutSceneManager_In.enemyGroupData.eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID;
                    break;

                // エンカウント
                case EBHAVIORTYPE.ENCOUNT_ELETE:
                    // This works like ENCOUNT, except the group is drawn from the ENEMY_ELITE room
                    // type.
                    var  maxelete = _saveData.currentDungeon.QuestDetails.eROOMTYPEs.Find(r => r.eROOMTYPE == EV.EROOMTYPE.ENEMY_ELITE).ENEMYGROUPDATAs.Count;
                    var numelete = CALBETECRandom.Range(0, maxelete);
                    _cutSceneManager_In.enemyGroupData = _saveData.currentDungeon.QuestDetails.eROOMTYPEs.Find(r => r.eROOMTYPE == EV.EROOMTYPE.ENEMY_ELITE).ENEMYGROUPDATAs[numelete];
                    _cutSceneManager_In.CUT_ENEMYID = _cutSceneManager_In.enemyGroupData.eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID;
                    break;


                //// 戦闘
                case EBHAVIORTYPE.BATTLE:
                    //ショートカット削除
                    SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();

                    // The cut holds on this step while the battle runs. The Win and Lose events
                    // registered below lead back through BattleWinEnd or BattleLoseEnd.
                    BehaviorWait = true;                                    //ウェイトして先に行かない
                    EnemyGroupData groupEnemyData;                          //変数作る

                    // A non-empty group stored earlier by ENCOUNT takes priority. Otherwise the
                    // behaviour's own ENMEYGROUP is used, and only in that case is the first enemy
                    // ID checked for the last-boss cut-in timing.
                    if (_cutSceneManager_In.enemyGroupData != null && _cutSceneManager_In.enemyGroupData.eNEMYGROUPs.Count > 0)        //初めてクリア報酬エリア→ゴブリン狩りの報酬を渡して入るとゴブリン戦へ移行
                    {
                        groupEnemyData = _cutSceneManager_In.enemyGroupData;
                    }
                    else
                    {
                        //通常はこっち
                        groupEnemyData = b.ENMEYGROUP;
                        EENEMYID enemyID = groupEnemyData.eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID;
                        switch (enemyID)
                        {
                            case EENEMYID.EN_ID024:
                            case EENEMYID._EN_ID024:
                            case EENEMYID.EN_ID101:
                            case EENEMYID._EN_ID101:
                                // Any of the four listed first-enemy IDs selects ENCOUNT_LASTBOSS.
                                // Other IDs leave the stored timing as it is, and a NONE timing
                                // becomes ENCOUNT further down.
                                _cutSceneManager_In.eCUTINTEXTTIMING = SYS.ECUTINTEXTTIMING.ENCOUNT_LASTBOSS;
                                break;
                            default:
                                break;
                        }

                    }

                    // Battle music plays only when BATTLE_AUDIOFLG is set.
                    if (b.BATTLE_AUDIOFLG) SingletonMonoBehaviour<AudioManager>.Ins.PlayBGM(b.BATTLE_EBGM);

                    CUTNOW = false;     // バトル中はオートモードを一時停止

                    // The current behaviour index is saved before control moves to the battle
                    // screen. ShowBattle receives the battle duration, 0.25, and the loop flag.
                    BehaviorIndexBK = BehaviorIndex;        ////◆戦闘演出
                    StartCoroutine(ShowBattle(b.BATTLE_DURATION, 0.25f, b.BATTLE_LOOP)); //余韻演出（敗北時の流用）

                    // WinEvent listeners run in the order added, so BattleWinEnd runs first and
                    // the focus camera objects are reset afterwards. WakeUpObject is this
                    // GameObject, which is deactivated at the end of this case.
                    BattleManager_In battleIn = new BattleManager_In();
                    battleIn.WinEvent.AddListener(() => BattleWinEnd());
                    //間に挟む
                    battleIn.WinEvent.AddListener(() => SingletonMonoBehaviour<BattleCameraManager>.Ins.InitFocasCameraObject(_resetCameraObject, _panCameraTargetR, _panCameraTargetL)); //← 追加　バトル終了時にフォーカスカメラ用のオブジェクトを初期化
                    battleIn.LoseEvent.AddListener(() => BattleLoseEnd());

                    battleIn.WakeUpObject = this.gameObject;
                    battleIn.enemyGroup = groupEnemyData;
                    battleIn.CutSceneFlg = true;
                    battleIn.BossBattleFlg = b.BATTLE_BOSS_BATTLE_FLG;
                    battleIn.OVERIDE_DUNGEONID = b.BATTLE_OVERIDE_DUNGEON_ID;
                    battleIn.eCUTINTEXTTIMING = _cutSceneManager_In.eCUTINTEXTTIMING;
                    battleIn.BattleWaveCountFlg = _cutSceneManager_In.BattleWaveCountFlg;
                    battleIn.ResultSkip = _cutSceneManager_In.SkipBattleLoseResult;
                    battleIn.TMP_ADD_CARD = b.BATTLE_eMAGICID_ADD;
                    
                    
                    // A cut-in timing still NONE at this point falls back to ENCOUNT.
                    if (battleIn.eCUTINTEXTTIMING == SYS.ECUTINTEXTTIMING.NONE) battleIn.eCUTINTEXTTIMING = SYS.ECUTINTEXTTIMING.ENCOUNT;

                    // During the tutorial, the tutorial skip flag is set and the battle is tagged
                    // with the TUTORIAL_10 cut ID.
                    if(SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
                    {
                        SingletonMonoBehaviour<GameManager>.Ins.TutorialSkipFlg = true;
                        battleIn.eCUTID = ECUTID.TUTORIAL_10;
                    }
                    _battleCamera.ReSetCamera(); // カメラ位置の初期化

                    SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(false);
                    SingletonMonoBehaviour<UtilityManager>.Ins.StartBattleSE(0.5f);

                    //バトル前リザルトフラグ、
                    //ゴールドの値のセーブ
                    _saveData.eRESUME_TYPE = ERESUME_TYPE.CUT_BATTLE;
                    // The resume type is set to CUT_BATTLE, and _cutScrreenSave is attached to the
                    // current dungeon before the manager input and battle count are written into
                    // it.
                    _saveData.currentDungeon.cutScrreenSave = _cutScrreenSave;
                    /// <summary>
                    /// カットシーンマネージャー基本システム新設計作成ルール
                    /// ・Cutsceneに登場する変数はすべてカットシーン内で製造し一時保存する
                    /// ・カットシーン再開時に処理を変更したい場合はすべて演出データ事態か演出データ自身が持つ条件を使って判断し処理する
                    /// ・使用した変数に関してはCutSceneManager感に初期化用の関数を製作し、カットシーン起動時に初期化するか再開時に初期化するか選んで初期化する。
                    /// ・CutSceneで生成したオブジェクトは必ずオブジェクトマスターか
                    /// </summary>
                    //ここでカットシーンマネージャー系をセーブ
                    _saveData.currentDungeon.cutScrreenSave.cutSceneManager_In = _cutSceneManager_In;
                    // The count is saved before it is incremented. The first cut battle therefore
                    // stores 0, after which _battleCutCount becomes 1.
                    _saveData.currentDungeon.cutScrreenSave.BattleCutCount = _battleCutCount;
                    _gameManager.OpenBattleScreen(battleIn);
                    _battleCutCount++;
                    // Once the battle screen is open, the dungeon screen is hidden if there is
                    // one, the BD UI is shown, and the cut UI and this manager's GameObject are
                    // switched off.
                    var backScreen = _gameManager.GetScreenDungeon();
                    if(backScreen != null)
                    {
                        backScreen.SetActive(false); // アオフィールド中で入ったときの画面表示。
                    }
                    this._screenBDUI.SetActive(true); // ← 追加　バトル演出中もBD画面の表示・非表示
                    this._cutUiObjectGroup.SetActive(false);  // カットUI非表示
                    this.gameObject.SetActive(false);
                    break;

                // 戦闘終了
                case EBHAVIORTYPE.BATTLE_END:
                    if (!BattleResuleFLG)
                        break;
                    break;

                // フェードイン
                case EBHAVIORTYPE.FADEIN:
                    // A non-zero FADEIN_DURATION waits that long. A duration of zero waits for a
                    // tap instead.
                    if (b.FADEIN_DURATION != 0)
                        StartCoroutine(WaitBehavior(b.FADEIN_DURATION));
                    else
                    {
                        StartCoroutine(Wait_buttonEvent(true));
                    }
                    break;

                // ウェイト
                case EBHAVIORTYPE.WAIT:
                    // Waits for WAIT_DURATION.
                    StartCoroutine(WaitBehavior(b.WAIT_DURATION));
                    break;

                // クレジット再生
                case EBHAVIORTYPE.CREDIT:
                    // Starts the credit coroutine with the whole behaviour.
                    StartCoroutine(ShowCredit(b));
                    break;

                // クレジット再生
                case EBHAVIORTYPE.AUTO_SAVE_MESSAGE:
                    // Starts the auto-save message coroutine.
                    StartCoroutine(ShowAuto());
                    break;

                //エンドクレジットの演出開始
                case EBHAVIORTYPE.END_CREDIT:
                    // The cut holds while the end credits play.
                    BehaviorWait = true;
                    StartCoroutine(ShowEndCredit(b));
                    break;


                //コミックフレーム
                case EBHAVIORTYPE.COMIC_FRAME:
                    // Comic frame setup is handled by SetComicFrame.
                    SetComicFrame(b);
                    break;

                // クリア済みの演出を消す
                case EBHAVIORTYPE.REMOVE_CUTID:
                    // Each listed cut ID is removed from the archive record.
                    b.REMOVECUTIDs.ForEach(rc =>
                    {
                        _saveData.archiverecord.RemoveCUTID(rc);
                    });
                    break;

                // クリア済みの演出を追加
                case EBHAVIORTYPE.ADD_CUTID:
                    // A single cut ID is recorded in the archive record through
                    // UpdateArchiveRecordData, using the CUT_SCENE condition.
                    ACH.UpdateArchiveRecordData_in addd_in = new ACH.UpdateArchiveRecordData_in();
                    addd_in.eCONDITION = ACH.ECONDITION.CUT_SCENE;
                    addd_in.CUTID = b.ADD_CUTID;
                    _saveData.archiverecord.UpdateArchiveRecordData(addd_in);
                    break;

                // タップを待機
                case EBHAVIORTYPE.TAPWAIT:
                    // Waits for the player to tap.
                    StartCoroutine(Wait_buttonEvent(true));
                    break;

                //BGMを鳴らす
                case EBHAVIORTYPE.AUDIO:

                    // The opening cut asking for the looping GUILD track uses PlayOP instead of
                    // the normal BGM path, and the volume, pitch and INITVOLUME settings below are
                    // skipped for it.
                    if (CUTDATA.ID == ECUTID.OPENING_01 && b.EBGM == AUDIO.EBGM.GUILD && b.LOOP)
                    {
                        SingletonMonoBehaviour<AudioManager>.Ins.PlayOP();
                    }
                    else
                    {
                        if (b.AUDIOFLG)
                        {
                            // A looping track or any named BGM is recorded in DUNGEONBGMBK and
                            // played. Looping tracks use PlayBGM(b.EBGM), and others use the
                            // overload with true. When neither applies, the sound-effect branch
                            // runs, and it is skipped while _skipFLG is set.
                            if (b.LOOP || b.EBGM != AUDIO.EBGM.NONE)
                            {
                                DUNGEONBGMBK = b.EBGM;
                                if (b.LOOP)
                                {
                                    SingletonMonoBehaviour<AudioManager>.Ins.PlayBGM(b.EBGM);
                                }
                                else
                                {
                                    SingletonMonoBehaviour<AudioManager>.Ins.PlayBGM(b.EBGM, true);
                                }
                            }
                            else if (!_skipFLG)
                            {
                                // With no ESEs list, the single ESE plays once, or repeats through
                                // CoRepeatSE when SE_LOOP_COUNT is above 0. A non-empty ESEs list
                                // plays every entry at once and ignores ESE and SE_LOOP_COUNT.
                                if (b.ESEs == null || b.ESEs.Count == 0)
                                {
                                    // 2023/08/31 ここだけ上記の記述の指定方法が合わないので両方取得してその後は同じ処理をするように修正
                                    if (b.SE_LOOP_COUNT > 0)
                                    {
                                        StartCoroutine(CoRepeatSE(b));
                                    }
                                    else
                                    {
                                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(b.ESE);
                                    }
                                }
                                else
                                {
                                    foreach (var ese in b.ESEs)
                                    {
                                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ese);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With AUDIOFLG off, nothing is played and DUNGEONBGMBK takes the
                            // AudioManager's backup track.
                            DUNGEONBGMBK = SingletonMonoBehaviour<AudioManager>.Ins.EBGM_backup;  //ダンジョンやガイドの場合はバックアップ
                        }

                        // -1 means "leave unchanged" for both VOLUME and PITCH. These apply
                        // whether or not AUDIOFLG was set.
                        if (b.VOLUME != -1)
                        {
                            SingletonMonoBehaviour<AudioManager>.Ins.SetBGMVolumeCut(b.VOLUME);
                        }

                        if (b.PITCH != -1)
                        {
                            SingletonMonoBehaviour<AudioManager>.Ins.SetBGMPitchCut(b.PITCH);
                        }

                        // INITVOLUME resets BGM volume, passing 2.5 to InitBGMVolume.
                        if (b.INITVOLUME) SingletonMonoBehaviour<AudioManager>.Ins.InitBGMVolume(2.5f);
                    }


                    break;

                // BGM復元
                case EBHAVIORTYPE.AUDIO_DEFAULT:

                    // The kept track is restored only when it is not NONE.
                    if (_gameManager.KEEPEBGM != AUDIO.EBGM.NONE)
                        SingletonMonoBehaviour<AudioManager>.Ins.PlayBGM(_gameManager.KEEPEBGM);
                    break;


                // セリフ
                case EBHAVIORTYPE.TALK:
                    // A talk is skipped in three cases: CheckPlayable rejects the speaker; the
                    // dungeon screen exists in QS_DEEP_LABYRINTH_EN and the talk is
                    // CUTTALK_EVENT_TEAM_MH_01_003; or _abyssTalkSkipFlg is set. A skipped talk
                    // does not set BehaviorWait.
                    if (!CheckPlayable(b.TALK_ID.CHARAID))
                    {
                        break;
                    }

                    // 深層の王子の会話が次へ進むボタンで飛ばされた場合、ここでスキップさせる
                    if ((SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon() != null && SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.GetQUESTID() == QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN && b.eCUTTALK == ECUTTALK.CUTTALK_EVENT_TEAM_MH_01_003) || _abyssTalkSkipFlg)
                    {
                        break;
                    }

                    // The cut holds while StartCinemaTalk shows the line.
                    BehaviorWait = true;
                    StartCinemaTalk(b);
                    break;

                //ストーリー
                case EBHAVIORTYPE.STORY:
                    //画面中央にストーリー表示 
                    if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon() != null)
                    {
                        // Story cancellation inside a dungeon is one-shot. A story with
                        // NEXT_STORY_CANCEL sets the flag, the next STORY step sees it, clears it
                        // and is skipped, and the one after that shows normally. For example, with
                        // stories A (cancel), B and C, B is skipped and C shows.
                        if(SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon().GetComponent<DUNGEON.DungeonManager>().IsCancelStory())
                        {
                            // セーブデータからストーリーが消したかどうかを元に戻す
                            SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon().GetComponent<DUNGEON.DungeonManager>().SetCancelStory(false);
                            break;
                        }
                        else
                        {
                            if (b.NEXT_STORY_CANCEL)
                            {
                                //  セーブデータに入った時点のランダムストーリー(非表示基準データ)を渡す
                                SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon().GetComponent<DUNGEON.DungeonManager>().SetCancelStory(true);
                            }
                        }
                    }

                    // The final message shows only while tutorial TR_QUEST_010 has not been
                    // obtained. Otherwise this step does nothing and does not wait.
                    if(b.STORY.eCUTTALK == ECUTTALK.CUTTALK_END_MESSAGE_001)
                    {
                        Debug.Log("最終メッセージ判定");
                        if(!SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_010))
                        {
                            Debug.Log("アケロンチュートリアルまだなのでメッセージ表示");
                            // Before showing the final message, skipping is turned off, the step
                            // is made to wait, shortcuts are cleared, CUTFADE is hidden, every
                            // object tagged "cr" and the comic frame are destroyed, and cinematic
                            // UI is switched on.
                            _skipFLG = false;
                            _storyUI = true;//ストーリー看過
                            BehaviorWait = true;
                            _endMSG = true;
                            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
                            CUT.ID_DATA idData = new();
                            idData.OBJIDTYPE = EOBJIDTYPE.OBJECT;
                            idData.OBJID = CUTOBJ.EOBJID.BORNFIRE;
                            CUTFADE.SetActive(false);
                            GameObject[] objlist = GameObject.FindGameObjectsWithTag("cr");
                            foreach (var crObj in objlist)
                            {
                                Destroy(crObj);
                            }
                            Destroy(_ComicFrame);
                            SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(true);
                            StartStory(b);
                        }
                        else
                        {
                            Debug.Log("アケロンチュートリアル取得済みなのでスルー");
                        }
                    }
                    else
                    {
                        // Ordinary stories mark the story panel as open, so the next non-STORY
                        // step hides it, and hold the cut while StartStory runs.
                        _storyUI = true;//ストーリー看過
                        BehaviorWait = true;
                        StartStory(b);
                    }
                    break;

                //メインカメラの制御　演出用
                case EBHAVIORTYPE.MAIN_CAMERA_CONTROL:
                    // Camera control receives the behaviour's CAMERACONTROL data and BSEQ.
                    CoCameraControl(b.CAMERACONTROL, b.BSEQ);
                    break;

                // Xスケール反転
                case EBHAVIORTYPE.FLIP:
                    var objF = GetObj(b.FLIP_ID, b.BSEQ);
                    // The rotation toggles between _quaternion_X_reversal and _quaternion_zero.
                    // Any other current rotation becomes the reversal.
                    if (objF.transform.localRotation == _quaternion_X_reversal)
                    {
                        objF.transform.localRotation = _quaternion_zero;
                    }
                    else
                    {
                        objF.transform.localRotation = _quaternion_X_reversal;
                    }
                    break;

                // 位置セット
                case EBHAVIORTYPE.SETPOS:

                    var objS = GetObj(b.SETPOS_ID, b.BSEQ);

                    // A missing object skips the step.
                    if (objS == null)
                    {
                        break;
                    }

                    // The position is set for any object type. Only PLAYER objects go on to
                    // receive an animator trigger.
                    if (b.SETPOS_DIRECTPOSFLG)
                    {
                        objS.transform.localPosition = b.SETPOS_DIRECTPOS;
                    }
                    else
                    {
                        objS.transform.localPosition = PositionManager.GetPOS(b.SETPOS_POS);
                    }

                    if (b.SETPOS_ID.OBJIDTYPE != EOBJIDTYPE.PLAYER)
                    {
                        break;
                    }

                    // An empty SETPOS_TRIGGER falls back to "c_ready".
                    if (b.SETPOS_TRIGGER != "")
                    {
                        objS.GetComponent<Animator>().SetTrigger(b.SETPOS_TRIGGER);
                    }
                    else
                    {
                        objS.GetComponent<Animator>().SetTrigger("c_ready");
                    }

                    break;
                //移動
                case EBHAVIORTYPE.MOVE:
                    // The step is skipped when CheckPlayable rejects the character or no object is
                    // found. Otherwise MOVE_PRE_TRIGGER fires before any tween starts.
                    if (CheckPlayable(b.MOVE_ID.CHARAID) == false) break;

                    var objMove = GetObj(b.MOVE_ID, b.BSEQ);

                    if (objMove == null)
                    {
                        break;
                    }
                    AnimatorTrigger(objMove, b.MOVE_PRE_TRIGGER);

                    // A non-zero z in MOVE_MOVEROTATE adds a rotation tween over MOVE_DURATION.
                    // The position tweens below run alongside it, and each tween calls
                    // PostAnimatorTrigger when it completes.
                    if (b.MOVE_MOVEROTATE.z != 0)
                    {
                        objMove.transform.DORotate(b.MOVE_MOVEROTATE, b.MOVE_DURATION, RotateMode.FastBeyond360).OnComplete(() => PostAnimatorTrigger(objMove, b.MOVE_POST_TRIGGER));
                    }
                    if (b.MOVE_DIRECTPOSFLG)
                    {
                        // With NO_DELAY the object snaps to MOVE_DIRECTPOS, and the position path
                        // fires no post trigger.
                        if (b.NO_DELAY)
                        {
                            objMove.transform.localPosition = b.MOVE_DIRECTPOS;
                        }
                        else
                        {
                            objMove.transform.DOLocalMove(b.MOVE_DIRECTPOS, b.MOVE_DURATION, false).OnComplete(() => PostAnimatorTrigger(objMove, b.MOVE_POST_TRIGGER));
                        }
                    }
                    else
                    {
                        // Without a direct position, the target is the slot resolved from b.POS.
                        objMove.transform.DOLocalMove(PositionManager.GetPOS(b.POS), b.MOVE_DURATION, false).OnComplete(() => PostAnimatorTrigger(objMove, b.MOVE_POST_TRIGGER));
                    }
                    break;

                // カメラの振動
                case EBHAVIORTYPE.CAMERASHAKE:
                    // Camera shake receives the duration, strength and vibration values.
                    ShakeCamera(b.CAMERA_SHAKE_DURATION, b.CAMERA_SHAKE_STRENGTH, b.CAMERA_SHAKE_VIBRATION);
                    break;

                // キャラの振動
                case EBHAVIORTYPE.CHARASHAKE:
                    var objSK = GetObj(b.CHARA_SHAKE_ID, b.BSEQ);
                    if (null == objSK)
                    {
                        break;
                    }
                    // An object carrying a BattleEnemyManager has SDflg set before it shakes.
                    if (objSK.GetComponent<BattleEnemyManager>() != null) objSK.GetComponent<BattleEnemyManager>().SDflg = true;
                    objSK.transform.DOShakePosition(b.CHARA_SHAKE_DURATION, b.CHARA_SHAKE_STRENGTH, b.CHARA_SHAKE_VIBRATION);
                    break;


                // キャラのフェード
                case EBHAVIORTYPE.CHARAFADE:
                    var objCF = GetObj(b.CHARAFADE_ID, b.BSEQ);

                    if (null == objCF)
                    {
                        break;
                    }

                    // The fade depends on the object type. PLAYER objects fade and hide their
                    // shadow if they have one. ENEMY objects pass their shadow from GetObjSh and
                    // call DestroyFade. OBJECT objects fade and hide ShadowObject, which they must
                    // have. FX objects only stop their particles. The duration is cast to int
                    // before DeathFade, so a fraction such as 1.5 would become 1.
                    switch (b.CHARAFADE_ID.OBJIDTYPE)
                    {
                        case EOBJIDTYPE.PLAYER:
                            DeathFade(objCF, (int)b.CHARAFADE_DURATION, b.CHARAFADE_DURATION_SUB, null);
                            if (objCF.GetComponent<CutSceneActionManager>().ShadowObject != null)
                            {
                                objCF.GetComponent<CutSceneActionManager>().ShadowObject.SetActive(false);
                            }
                            break;
                        case EOBJIDTYPE.ENEMY:
                            DeathFade(objCF, (int)b.CHARAFADE_DURATION, b.CHARAFADE_DURATION_SUB, GetObjSh(b.CHARAFADE_ID));
                            objCF.GetComponent<CutSceneActionManager>().DestroyFade();
                            break;
                        case EOBJIDTYPE.OBJECT:
                            DeathFade(objCF, (int)b.CHARAFADE_DURATION, b.CHARAFADE_DURATION_SUB, null);
                            objCF.GetComponent<CutSceneActionManager>().ShadowObject.SetActive(false);
                            break;
                        case EOBJIDTYPE.FX:
                            objCF.GetComponent<ParticleSystem>().Stop();
                            break;
                    }
                    break;

                // オブジェクトのアンテン
                case EBHAVIORTYPE.ANTEN:
                    // ANTEN, MEITEN and their NOBEHAVIOR variants each start their own coroutine
                    // with the same AM_DURATION and AM_DURATION_SUB values.
                    StartCoroutine(CoAnten(b.AM_DURATION, b.AM_DURATION_SUB));
                    break;

                // オブジェクトのアンテン
                case EBHAVIORTYPE.MEITEN:
                    StartCoroutine(CoMeiten(b.AM_DURATION, b.AM_DURATION_SUB));
                    break;

                // オブジェクトのアンテン
                case EBHAVIORTYPE.ANTEN_NOBEHAVIOR:
                    StartCoroutine(CoAntenNoBehavior(b.AM_DURATION, b.AM_DURATION_SUB));
                    break;

                // オブジェクトのアンテン
                case EBHAVIORTYPE.MEITEN_NOBEHAVIOR:
                    StartCoroutine(CoMeitenNoBehavior(b.AM_DURATION, b.AM_DURATION_SUB));
                    break;

                // プレイ終了
                case EBHAVIORTYPE.END_TO_TITLE:
                    // Ends play through Terminate with all three arguments false, without touching
                    // BehaviorWait or CUTNOW.
                    StartCoroutine(Terminate(false, false, false));
                    break;

                // 終わらせる
                case EBHAVIORTYPE.TERMINATE:
                    //回想演出の終了時
                    BehaviorWait = true;

                    // Before Terminate runs, the cinematic UI and auto playback are switched off.
                    // CANCEL_CLERARCUT is passed as Terminate's third argument.
                    SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(false);
                    CUTNOW = false; //オート演出中の停止
                    StartCoroutine(Terminate(false, false, b.CANCEL_CLERARCUT));
                    break;

                // ボリュームを指定する
                case EBHAVIORTYPE.VOLUME:
                    // CoVolume receives the whole behaviour.
                    StartCoroutine(CoVolume(b));
                    break;

                // HPとSPを回復
                case EBHAVIORTYPE.HPSPHEAL:
                    // Every saved character is set back to full HP and has its death flag cleared.
                    _saveData.charaDatas.ForEach(C =>
                    {
                        C.currentHp = C.Hp;
                        C.DeathFlg = false;
                    });
                    break;

                // かがり火
                case EBHAVIORTYPE.BONFIRE:
                    //ネームボードの使い方適当
                    if (_cutSceneManager_In.FLOORSTART_REST)
                    {
                        // When FLOORSTART_REST is set, a name board shows the floor title
                        // formatted with the current floor number, alongside the rest-time text.
                        var boardConv = new StringConv();
                        boardConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLOOR_TITLE);
                        boardConv.VALUE = _saveData.currentDungeon.CurrentFloor.ToString();
                        SingletonMonoBehaviour<UtilityManager>.Ins.SetNameBoard(CHAR.ECHARAID.CH_None, b.NAMEBOARD_POS, EENEMYID.EN_ID000, ENAMEBOARDTYPE.MESSAGE, 0, 0, false, false, SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(boardConv, false), SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REST_TIME));

                    }
                    // The next-cut button is hidden while the bonfire menu is open.
                    SwitchNextCutButton(false);
                    var questdata = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(qm => qm.ID == _saveData.currentDungeon.qUESTID);

                    List<GameObject> buttons = new List<GameObject>();

                    CHAR.CharaData _playerLeaderData = _saveData.GetMainCharaData();

                    //ギルドとソロ用宿の単語を変更
                    _buttonBonfireRestText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BONFIRE_MENU_REST.ToString());
                    // The four bonfire button labels are reloaded from the INPUT string table
                    // every time the menu opens.
                    _buttonBonfireEnhanceText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BONFIRE_MENU_ENCHANT.ToString());
                    _buttonBonfireRemoveText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BONFIRE_MENU_DELETE.ToString());
                    _buttonBonfireTalkText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BONFIRE_MENU_TALK.ToString());

                    //閉じるボタンの表示
                    _buttonClose.SetActive(true);

                    this._bonfireGroup.SetActive(true);

                    //元のコスト値
                    _textBonfireSelectLantanText.SetActive(false);
                    // The lantern text and button start hidden. They are shown below only when the
                    // bonfire-cost cut has been cleared.
                    _buttonBonfirebuttonLantern.gameObject.SetActive(false);
                    // 変動する前のコストをセーブデータ1度だけ保存しておく。
                    SingletonMonoBehaviour<UtilityManager>.Ins.LanatanCostInit();
                    //コストを増減させたり初期化したりした時、モーダル上のコストも更新する
                    _textBonfireSelectCountTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ACTION_NUM.ToString());
                    // The subscription updates the cost text whenever SelectCost changes.
                    // DistinctUntilChanged suppresses repeats, and AddTo ties its lifetime to
                    // _disposables.
                    _saveData.ObserveEveryValueChanged(x => x.currentDungeon.SelectCost).DistinctUntilChanged().Subscribe(_ => BonfierCostTextUpdate()).AddTo(_disposables);
                    // Once BORNFIER_COST_CUT is among the cleared cuts, the title switches to the
                    // only-one-select text and the lantern button appears. That button calls
                    // LantanCost when pressed.
                    if (_saveData.archiverecord.eCLREARCUTIDs.FindIndex(at => at == _systemVariableMaster.SystemPrm.BORNFIER_COST_CUT) != -1)
                    {
                        // 変動する前のコストをセーブデータ1度だけ保存しておく。
                        SingletonMonoBehaviour<UtilityManager>.Ins.LanatanCostInit();
                        //コストを増減させたり初期化したりした時、モーダル上のコストも更新する
                        _textBonfireSelectCountTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ONLY_ONE_SELECT.ToString());
                        _saveData.ObserveEveryValueChanged(x => x.currentDungeon.SelectCost).DistinctUntilChanged().Subscribe(_ => BonfierCostTextUpdate()).AddTo(_disposables);
                        _textBonfireSelectLantanText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ACTION_NUM_CNV.ToString());
                        _buttonBonfirebuttonLantern.gameObject.SetActive(true);
                        // RemoveAllAndAddListener replaces any earlier handler, so reopening the
                        // bonfire does not stack calls.
                        _buttonBonfirebuttonLantern.gameObject.GetComponent<Button>().RemoveAllAndAddListener(() => SingletonMonoBehaviour<UtilityManager>.Ins.LantanCost());

                        // The progress image fills as elapsed / holdTime. For example, 0.5 seconds
                        // held on a 2-second hold gives 0.25.
                        _buttonBonfirebuttonLantern.elapsed.Subscribe(x => _bonfireProgressImage.GetComponent<Image>().fillAmount = x / _buttonBonfirebuttonLantern.holdTime);
                    }
                    //hardUI閉じる
                    _buttonClose.GetComponent<Button>().RemoveAllAndAddListener(() => TouchClose());

                    // Each bonfire button gets its click handler and a fixed name. Rest uses the
                    // BONFIRE screen cut, Enhance and Remove open magic selection in SINGULA and
                    // DEL modes, and Talk runs the sub-cut cost check.
                    GetButton(_buttonBonfireRest).RemoveAllAndAddListener(() => TouchRest(COMDATA.ESCREENCUT.BONFIRE));
                    _buttonBonfireRest.name = "REST";
                    GetButton(_buttonBonfireEnhance).RemoveAllAndAddListener(() => OpenMagicSelectScreenBonfier(MAGICSELECT.ESELECTMAGICMODE.SINGULA));
                    _buttonBonfireEnhance.name = "SINGULA";
                    GetButton(_buttonBonfireRemove).RemoveAllAndAddListener(() => OpenMagicSelectScreenBonfier(MAGICSELECT.ESELECTMAGICMODE.DEL));
                    _buttonBonfireRemove.name = "DEL";
                    GetButton(_buttonBonfireTalk).RemoveAllAndAddListener(() => OpenSubCutScreenCostCheck());
                    _buttonBonfireTalk.name = "TALK";

                    // The quest type decides which buttons join the navigation list. SOLO and
                    // MUGEN get all four. MULTI gets only Rest and Talk, and Enhance, Remove and
                    // the lantern UI are hidden.
                    switch (_saveData.currentDungeon.eQUESTTYPE)
                    {
                        case QUEST.EQUESTTYPE.SOLO:
                        case QUEST.EQUESTTYPE.MUGEN:

                            buttons.Add(_buttonBonfireRest);
                            buttons.Add(_buttonBonfireEnhance);
                            buttons.Add(_buttonBonfireRemove);
                            buttons.Add(_buttonBonfireTalk);

                            break;
                        case QUEST.EQUESTTYPE.MULTI:

					            SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LANTERN).SetActive(false);

                            _buttonBonfireEnhance.SetActive(false);
                            _buttonBonfireRemove.SetActive(false);

                            buttons.Add(_buttonBonfireRest);
                            buttons.Add(_buttonBonfireTalk);
                            break;
                    }

                    // Each listed button keeps its animator state when disabled and becomes
                    // selected when the pointer enters it. Vertical navigation then wraps from the
                    // last button back to the first.
                    foreach (GameObject button in buttons)
                    {
                        button.GetComponent<Animator>().keepAnimatorStateOnDisable = true;

                        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(button, _ =>
                        {
                            GetButton(button).Select();
                        });
                    }
                    SelectableUtility.SetVerticalNavigation(buttons.Select(GetButton), SelectableUtility.SelectionWrapMode.Repeat);

                    // 回復ボタンの条件
                    // ボタンを付けるかキー操作させないように設定する　HPレベル
                    if (SingletonMonoBehaviour<UtilityManager>.Ins.PlayerHpMaxCheck(_saveData.charaDatas) || _saveData.currentDungeon.CurrentLantan < _systemVariableMaster.ScreenCut.BonFireCost)
                    {
                        _buttonRest.GetComponent<Image>().color = _systemVariableMaster.SystemColor.SystemColorDisable;
                        _textRestCost.GetComponent<TextMeshProUGUI>().color = _systemVariableMaster.SystemColor.SystemColorCostShortage;
                    }
                    else
                    {
                        _buttonRest.GetComponent<Button>().RemoveAllAndAddListener(() => TouchRest(COMDATA.ESCREENCUT.BONFIRE));
                    }

                    //ショートカット設定
                    ESHORT_CUT_eBHAVIORTYPE = EBHAVIORTYPE.BONFIRE;
                    // The behaviour type is stored in ESHORT_CUT_eBHAVIORTYPE before
                    // CutSceneShortCut runs, as in the SHOP case.
                    CutSceneShortCut();

                    // キャンセル音
                    SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);

                    //カーソル位置を前回と変えない為
                    buttons[0].GetComponent<Button>().Select();
                    // The first listed button is selected at the end, so the cursor always starts
                    // in the same place.
                    break;

                // サブカットのカウント値を操作する
                case EBHAVIORTYPE.SUBCUTPROB:
                    // The behaviour's SUBCUTPROB value is passed to AddSubCut.
                    AddSubCut(b.SUBCUTPROB);
                    break;

                // カットシーン用のクエスト クエストの遷移先バトルの内容変更
                case EBHAVIORTYPE.QABUTTON:
                    // The shortcut type is recorded before QAButton builds the choice buttons.
                    ESHORT_CUT_eBHAVIORTYPE = EBHAVIORTYPE.QABUTTON;
                    QAButton(b);
                    break;

                //タイミングボタンを出す
                case EBHAVIORTYPE.EVENT_TIMING:
                    // Existing QA buttons are cleared and the cut holds. A timing button is then
                    // created from TTIMINGDATA.
                    BehaviorWait = true;
                    QaButtonClean();
                    var tbutton = Instantiate(_qaButtonTimingPrefab);

                    tbutton.GetComponent<CutButtonManager>().Initialize(b.TTIMINGDATA);
                    // BUTTON_POS_FLG places the button at an explicit position under the cut UI
                    // group. Otherwise EBUTTONPOS picks one of four layout groups, and any other
                    // value leaves the button unparented.
                    if (b.TTIMINGDATA.BUTTON_POS_FLG)
                    {
                        tbutton.transform.SetParent(_cutUiObjectGroup.transform);
                        tbutton.transform.localPosition = b.TTIMINGDATA.BUTTONPOS;
                    }
                    else
                    {
                        switch (b.TTIMINGDATA.EBUTTONPOS)
                        {
                            case CUT.BUTTONPOS.TOP:
                                tbutton.transform.SetParent(_buttonLayoutTop.transform);
                                break;
                            case CUT.BUTTONPOS.RIGHT:
                                tbutton.transform.SetParent(_buttonLayoutRight.transform);
                                break;
                            case CUT.BUTTONPOS.LEFT:
                                tbutton.transform.SetParent(_buttonLayoutLeft.transform);
                                break;
                            case CUT.BUTTONPOS.BOTTOM:
                                tbutton.transform.SetParent(_buttonLayoutBottom.transform);
                                break;
                            default:
                                break;
                        }
                    }

                    // The title text is emptied and the button's click handler is replaced before
                    // the shortcut console is attached to it.
                    _textTitle.GetComponent<TextMeshProUGUI>().text = "";
                    tbutton.GetComponent<Button>().RemoveAllAndAddListener(() => onTouchTimingButton(b.TTIMINGDATA, tbutton));
                    SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();

                    // ショートカット表示
                    SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(tbutton,
                                                                             ESHORTCUTLAYOUT.BOTTOM_R,
                                                                             SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_TIMING.ToString()));

                    // The button is tracked in _timingButtnList.
                    _timingButtnList.Add(tbutton);
                    break;

                //ダンジョンスクリーン内のサブ画面を表示させる
                //BDUIはすでに探索開始以降はオンなので元に戻す処理は不要
                case EBHAVIORTYPE.DISPLAY_BDUI:
                    // Each listed UI object is shown.
                    foreach (EUIOBJ d in b.EUIOBJs)
                    {
                        DisplayBDUi(d);
                    }
                    break;
                //指定した時間分画面を出しておく（指定しなければ即復活）
                case EBHAVIORTYPE.TEMP_DISPLAY_BDUI:
                    // Each listed UI object is shown with TEMP_DISPLAY_DURATION.
                    b.TEMP_DISPLAY_EUIOBJs.ForEach(eo =>
                    {
                        DisplayBDUi(eo, b.TEMP_DISPLAY_DURATION);
                    });
                    break;
                //一旦BDUIすべて消す
                case EBHAVIORTYPE.HIDDEN_BDUI:
                    // The whole BD UI is hidden.
                    this.HIDEN_BDUIP();
                    break;

                // バックグラウンドの表示範囲を設定する
                case EBHAVIORTYPE.BACKGROUND_MASK:
                    // The mask sprite is replaced only when one is given. A zero BGSpriteMaskScale
                    // keeps the current scale.
                    if (b.BGMaskSprite != null)
                    {
                        _spriteMask.GetComponent<SpriteMask>().sprite = b.BGMaskSprite;
                    }

                    if (b.BGSpriteMaskScale == Vector3.zero)
                    {
                        break;
                    }
                    _spriteMask.transform.localScale = b.BGSpriteMaskScale;

                    break;

                // ショップを開く
                case EBHAVIORTYPE.SHOP:
                    // The buy button reaches onTouchBuy both through the pointer listener and
                    // through its onClick handler. The close button routes to TouchClose.
                    ESHORT_CUT_eBHAVIORTYPE = EBHAVIORTYPE.SHOP;
                    _buttonShopBuy.SetActive(true);
                    AddEventListenerOnButton(_buttonShopBuy, _ =>
                    {
                        onTouchBuy();
                    });
                    _buttonShopBuy.GetComponent<Button>().RemoveAllAndAddListener(() => onTouchBuy());
                    //hardUIボタンを表示
                    _buttonShopClose.SetActive(true);
                    //hardUI閉じる
                    _buttonShopClose.GetComponent<Button>().RemoveAllAndAddListener(() => TouchClose());
                    _textTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHOP_E);

                    //ショートカット設定
                    CutSceneShortCut();

                    // The shop opens with _shopData after the title and shortcuts are set.
                    ShopOpen(_shopData);
                    break;

                //回想トピックスの名称
                case EBHAVIORTYPE.CUTTITLE:
                    // The cut title object is shown.
                    _cutTitle.SetActive(true);
                    break;

                // マジック更新
                case EBHAVIORTYPE.MAGIC_UPDATE:
                    // The cut holds while magic selection runs in UPDATE mode.
                    BehaviorWait = true;
                    OpenMagicSelectScreen(MAGICSELECT.ESELECTMAGICMODE.UPDATE);
                    break;

                // マジック削除
                case EBHAVIORTYPE.MAGIC_DELETE:
                    BehaviorWait = true;
                    // The cut holds while magic selection runs in DEL mode, after the local magic
                    // list is cleared.
                    emagiclist.Clear();
                    OpenMagicSelectScreen(MAGICSELECT.ESELECTMAGICMODE.DEL);
                    break;
                case EBHAVIORTYPE.DUNGEON:

                    // The OPENING_02 cut sets the game manager's skip flag before entering the
                    // dungeon.
                    if (CUTDATA.ID == ECUTID.OPENING_02)
                    {
                        SingletonMonoBehaviour<GameManager>.Ins.SkipFlg = true;
                    }

                    //ダンジョンに飛ばす前にショートカット削除
                    SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
                    // A listener opens the dungeon from DUNGEONENTRY once the cut ends, and it is
                    // added alongside any existing listeners. Terminate is then started with true
                    // as its first argument.
                    _cutSceneManager_In.EndEvent.AddListener(() => OpenDungeonScreen(b.DUNGEONENTRY.QUESTID, b.DUNGEONENTRY.CHARAID, b.DUNGEONENTRY.Tutorial));
                    StartCoroutine(Terminate(true, false, false));

                    break;

                // プレイヤー追加
                case EBHAVIORTYPE.PLAYERADD:
                    var addPlayerData = new CHAR.CharaData();
                    // A character that is already playable makes the step end here, with no
                    // information entry and no amulet.
                    c = _charaMaster.Charas.Find(ch => ch.ID == b.ADDPLAYERCHARAID);
                    if (_saveData.PlayableCharacters.FindIndex(pc => pc.PlayerData.eCHARAID == b.ADDPLAYERCHARAID) != -1)
                    {
                        break;
                    }

                    var playerDataAdd = new PlayerData();
                    // The new character is initialized from its master entry and placed at
                    // DF_CENTER. An ADD_CHARA information entry is then added.
                    playerDataAdd.PlayerDataInit(c);
                    addPlayerData.InitPlayerStatus(playerDataAdd, COMDATA.EPOS.DF_CENTER, 0);
                    _saveData.PlayableCharacters.Add(addPlayerData);
                    _saveData.AddInfomation(INFO.EINFO_TYPE.ADD_CHARA, c.ID, EAMULETID.AM_NONE, EQUESTID.QS_NONE, GUILD.EGUILDID.GL_NONE, EMAGICID.NONE, INFO.EINFO_IN_TYPE.NONE);

                    // An amulet is granted, and an ADD_AMULET information entry recorded, only
                    // when ADDPLAYERCHARA_AMULET is not AM_NONE.
                    if (b.ADDPLAYERCHARA_AMULET == EAMULETID.AM_NONE)
                    {
                        break;
                    }
                    _saveData.SetAmulet(b.ADDPLAYERCHARA_AMULET);
                    _saveData.AddInfomation(INFO.EINFO_TYPE.ADD_AMULET, CHAR.ECHARAID.CH_None, b.ADDPLAYERCHARA_AMULET, EQUESTID.QS_NONE, GUILD.EGUILDID.GL_NONE, EMAGICID.NONE, INFO.EINFO_IN_TYPE.NONE);

                    break;
                //ダンジョン内でのプレイヤー追加
                case EBHAVIORTYPE.PLAYERADD_DUNGEON:
                    // Adding a character inside a dungeon is handled by PlayerAddDungeon.
                    PlayerAddDungeon(b);
                    break;

                // ギルドの扉
                case EBHAVIORTYPE.GUILDDOOR:
                    var cfo = _cutObjMaster.CFOBJ.Find(co => co.ID == b.DOOROBJID);	// リスト内からIDに該当するオブジェクトを取得

                    // A missing door object logs a message and returns, which skips the trailing
                    // button lock.
                    if (cfo.OBJ == null)
                    {
                        Debug.Log("オブジェクトが配置されていません");
                        return;
                    }

                    // マスターから取得したプレハブをＵＩの小要素としてインスタンス化
                    var cfob = Instantiate(cfo.OBJ);
                    // The door is parented to this manager's GameObject, not the mask window.
                    // Clicking it opens the door with the stored guild ID and the behaviour's
                    // quest type.
                    cfob.transform.SetParent(gameObject.transform);
                    cfob.transform.localPosition = b.DOORPOS;
                    cfob.GetComponent<SpriteRenderer>().sortingOrder = b.DOOR_SORTINGORDER;
                    SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnButton(cfob, _ =>
                    {
                        OpenDoor(_cutSceneManager_In.EGUILDID, b.EQUESTTYPE);
                    });
                    break;
                case CUT.EBHAVIORTYPE.SETCAMERA:
                    // The cut holds while CoSetTargetCamera runs.
                    BehaviorWait = true;
                    StartCoroutine(CoSetTargetCamera(b));
                    break;

                case EBHAVIORTYPE.CINEMATIC:
                    // Cinematic UI is switched to CINEMA_UI_SWITCH.
                    SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(b.CINEMA_UI_SWITCH);
                    break;

                //ダンジョンを再スタートさせる
                case EBHAVIORTYPE.DUNGEON_RESTART:
                    var ue3 = new UnityEvent();
                    // Every earlier EndEvent listener is removed and replaced with a dungeon
                    // restart. Whichever of DUNGEON_RESTART and DUNGEON_RESULT runs last decides
                    // what happens at the end of the cut.
                    _cutSceneManager_In.EndEvent.RemoveAllListeners();
                    _cutSceneManager_In.EndEvent.AddListener(() => SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.CoRestartDungeonEvent());
                    break;

                //ダンジョンのリザルトに飛ばす    
                case EBHAVIORTYPE.DUNGEON_RESULT:
                    var ue4 = new UnityEvent();
                    // Every earlier EndEvent listener is removed and replaced with
                    // FinishDungeon(true).
                    _cutSceneManager_In.EndEvent.RemoveAllListeners();
                    _cutSceneManager_In.EndEvent.AddListener(() => SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.FinishDungeon(true));
                    break;

                // マジック強化
                case EBHAVIORTYPE.MAGIC_ENHANCE:
                    // The cut holds while magic selection runs in ENHANCE mode.
                    BehaviorWait = true;
                    OpenMagicSelectScreen(MAGICSELECT.ESELECTMAGICMODE.ENHANCE);
                    break;

                // マジック単体強化
                case EBHAVIORTYPE.MAGIC_SINGULAR:
                    // The cut holds while magic selection runs in SINGULA mode. The behaviour is
                    // passed along as well.
                    BehaviorWait = true;
                    OpenMagicSelectScreen(MAGICSELECT.ESELECTMAGICMODE.SINGULA, b);
                    break;

                case EBHAVIORTYPE.TUTORIAL:
                    // The listed tutorials are added.
                    SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(b.TUTORIALIDs);
                    break;

                case EBHAVIORTYPE.TUTORIAL_BOOK:
                    // The whole book is skipped when the first listed tutorial is already saved,
                    // so TUTORIALIDs must not be empty. Otherwise all listed tutorials are added,
                    // the event button's click listeners are removed, and the cut holds while the
                    // book is open.
                    if (SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().tutorials.Count(t => t.ID == b.TUTORIALIDs[0]) != 0)
                    {
                        break;
                    }

                    SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(b.TUTORIALIDs);

                    GetButton(_buttonEvent).onClick.RemoveAllListeners();
                    BehaviorWait = true;
                    OpenTutorialBook(b);
                    break;

                case EBHAVIORTYPE.OPEN_REST_SCREEN:
                    // The cut holds while the rest screen is open.
                    BehaviorWait = true;
                    OpenRestScreen();
                    break;
                // 期間限定宿
                case EBHAVIORTYPE.OPEN_REST_SALE:
                    // The cut holds while the discounted rest screen opens with SALE_RATE.
                    BehaviorWait = true;
                    OpenRestSaleScreen(b.SALE_RATE);
                    break;

                //ダンジョン背景にする（
                case EBHAVIORTYPE.DUNGEON_BACKGROUND:

                    // The current quest and dungeon IDs are the defaults. The listed cut IDs
                    // override the dungeon ID with LABYRINTH_02, LABYRINTH_03 or
                    // DEEP_LABYRINTH_02.
                    var questid = SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.GetQUESTID();
                    var dungeonid = SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.GetDUNGEONID();
                    switch (CUTDATA.ID)
                    {
                        //アケロン
                        case CUT.ECUTID.CHAPTER_6_Gajil_2:
                        case CUT.ECUTID.CHAPTER_6_Jubia_2:
                        case CUT.ECUTID.CHAPTER_7_Mirajane_2:
                        case CUT.ECUTID.CHAPTER_7_Laxus_2:
                        case CUT.ECUTID.CHAPTER_7_Gildarts_2:
                        case CUT.ECUTID.CHAPTER_1_NATSU_02:
                        case CUT.ECUTID.CHAPTER_1_LUCY_02:
                        case CUT.ECUTID.CHAPTER_1_GRAY_02:
                        case CUT.ECUTID.CHAPTER_1_ERZA_02:
                        case CUT.ECUTID.CHAPTER_1_WENDY_02:
                            dungeonid = EDUNGEONID.LABYRINTH_02;
                            break;

                        //遥か彼方
                        case CUT.ECUTID.CHAPTER_6_Gajil_3:
                        case CUT.ECUTID.CHAPTER_6_Jubia_3:
                        case CUT.ECUTID.CHAPTER_7_Mirajane_3:
                        case CUT.ECUTID.CHAPTER_7_Laxus_3:
                        case CUT.ECUTID.CHAPTER_7_Gildarts_3:
                        case CUT.ECUTID.CHAPTER_1_NATSU_03:
                        case CUT.ECUTID.CHAPTER_1_LUCY_03:
                        case CUT.ECUTID.CHAPTER_1_GRAY_03:
                        case CUT.ECUTID.CHAPTER_1_ERZA_03:
                        case CUT.ECUTID.CHAPTER_1_WENDY_03:
                            dungeonid = EDUNGEONID.LABYRINTH_03;
                            break;

                        //ローグハート（ウェンディ）
                        case CUT.ECUTID.CHAPTER_3_SUB_01:
                            dungeonid = EDUNGEONID.DEEP_LABYRINTH_02;
                            break;
                    }

                    var questDetail = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(qm => qm.ID == questid);
                    var dungeonMaster = SingletonMonoBehaviour<GameManager>.Ins.dungeonMaster.DGs.Find(dg => dg.ID == dungeonid);

                    List<Behavior> BgBehaviors = new List<Behavior>();
                    // Setting the BACKGROUND, FX or OBJ flag excludes that type of
                    // battle-background behaviour. Other types always pass, and each kept item has
                    // its ORDER_OFFSET set to SORTING_ORDER_OFFSET.
                    foreach (var item in dungeonMaster.BattleBGs)
                    {
                        if (item.TYPE == EBHAVIORTYPE.BACKGROUND && b.DUNGEON_BACKGROUND.BACKGROUND) continue;
                        if (item.TYPE == EBHAVIORTYPE.INSTANTIATE_FX && b.DUNGEON_BACKGROUND.FX) continue;
                        if (item.TYPE == EBHAVIORTYPE.INSTANTIATE_OBJECT && b.DUNGEON_BACKGROUND.OBJ) continue;

                        item.ORDER_OFFSET = b.DUNGEON_BACKGROUND.SORTING_ORDER_OFFSET;
                        BgBehaviors.Add(item);
                    }



                    // The kept behaviours are inserted right after the current index, so they run
                    // next in master order. For example, at index 7 with three kept items they
                    // take 8, 9 and 10, and the old entry at 8 moves to 11.
                    CUTDATA.BEHAVIORs.InsertRange(BehaviorIndex + 1, BgBehaviors);
                    break;

                // 「？？？？」対策
                case EBHAVIORTYPE.LASTBOSS_BEFORE:
                    // The dungeon pointer and dungeon screen are hidden. A BG-tagged sprite, if
                    // found, is swapped and moved to (-280, 0).
                    SingletonMonoBehaviour<UtilityManager>.Ins.AwayDungeonPointer();
                    SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon().SetActive(false);

                    GameObject bg = GameObject.FindGameObjectWithTag("BG");
                    if (bg != null && bg.GetComponent<SpriteRenderer>() != null)
                    {
                        bg.GetComponent<SpriteRenderer>().sprite = b.LastBossCutBackGround;
                        bg.transform.localPosition = new Vector3(-280f, 0);
                    }
                    // Every INSTANTIATE_OBJECT entry whose ID is not 4 is deactivated.
                    OBJLISTs.ForEach(o =>
                    {
                        if (o.eBHAVIORTYPE == EBHAVIORTYPE.INSTANTIATE_OBJECT && o.ID != 4)
                        {
                            o.OBJ.SetActive(false);
                        }
                    });
                    break;

                // セーブデータに更新
                case EBHAVIORTYPE.SAVE:
                    // The save is marked as out of the dungeon, set to resume in the guild, and
                    // auto-saved.
                    var s = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
                    s.DungeonFlg = false;
                    s.eRESUME_TYPE = ERESUME_TYPE.GUILD;
                    SingletonMonoBehaviour<GameManager>.Ins.AutoSave();
                    break;

                case EBHAVIORTYPE.UNIQUE_ITEM:
                    // The unique-item screen is opened.
                    OpenUniqueItem();
                    break;

                case EBHAVIORTYPE.LOST_ITEM:
                    // The step is skipped, without waiting, when no items are saved. Otherwise the
                    // cut holds while LostItem runs.
                    if (_saveData.itemDatas.Count <= 0)
                    {
                        break;
                    }
                    BehaviorWait = true;
                    LostItem();
                    break;

                case EBHAVIORTYPE.LOST_LACRIMA:
                    // Only the first lacrima entry's Number is checked. Zero or less skips the
                    // step without waiting.
                    if (_saveData.lacrimaDatas[0].Number <= 0)
                    {
                        break;
                    }
                    BehaviorWait = true;
                    LostLacrima(b.LOST_VALUE_F);
                    break;

                case EBHAVIORTYPE.LOST_HP:
                    // The cut holds while HP is reduced by LOST_VALUE_F.
                    BehaviorWait = true;
                    LostHP(b.LOST_VALUE_F);
                    break;

                case EBHAVIORTYPE.LOST_HP_SOLO:
                    // The cut holds while the solo HP loss of LOST_VALUE_F is applied.
                    BehaviorWait = true;
                    LostHP_SOLO(b.LOST_VALUE_F);
                    break;

                case EBHAVIORTYPE.HP_HEAL:
                    // The cut holds while HP is healed by HEAL_VALUE_F.
                    BehaviorWait = true;
                    HealHP(b.HEAL_VALUE_F);
                    break;

                case EBHAVIORTYPE.LOST_MAXHP:
                    // The cut holds while LostMAXHP processes the behaviour.
                    BehaviorWait = true;
                    LostMAXHP(b);
                    break;

                case EBHAVIORTYPE.LOST_MAXHP_GET_MAXMP:
                    // The cut holds while LostMAXHP_GETMP processes the behaviour.
                    BehaviorWait = true;
                    LostMAXHP_GETMP(b);
                    break;

                // Tutorial initialization
                case EBHAVIORTYPE.TUTORIAL_INIT:
                    // The tutorial is initialized.
                    InitTutorial();
                    break;

                case EBHAVIORTYPE.TUTORIAL_SPOT_SHOW:
                    // The spot is shown with SPOT_SHOW. The behaviour is passed by ref.
                    ShowSpot(b.SPOT_SHOW, ref b);
                    break;

                case EBHAVIORTYPE.TUTORIAL_SPOT_HIDE:
                    // The spot with SPOT_SEQ is hidden.
                    HideSpot(b.SPOT_SEQ);
                    break;
                
                case EBHAVIORTYPE.TUTORIAL_TALK:
                    BehaviorWait = true;
                    // The event button and cut UI are made visible, interactable and
                    // raycast-blocking before the tutorial talk starts, so taps can advance it.
                    _buttonEvent.SetActive(true);
                    _cutUiObjectGroup.SetActive(true);
                    GetCanvasGroup(_cutUiObjectGroup).interactable = true;
                    GetCanvasGroup(_cutUiObjectGroup).blocksRaycasts = true;
                    StartTutorialTalk(b.TUTORIAL_TALK);
                    break;

                case EBHAVIORTYPE.TUTORIAL_TALK_HIDE:
                    // The command indicator is switched on only during the tutorial. Cinematic UI
                    // is always switched off.
                    if(SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
                        SwitchCommandCustomIndicator(true);
                    SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(false);
                    break;

                case EBHAVIORTYPE.TUTORIAL_DUNGEON_ACTION_01:
                    BehaviorWait = true;
                    // The event button is hidden while the scripted dungeon action plays, and the
                    // cut holds.
                    _buttonEvent.SetActive(false);
                    PlayDungeonAction(b.TUTORIAL_DUNGEON);
                    break;

                case EBHAVIORTYPE.TUTORIAL_BATTLE_ACTION_01:
                    BehaviorWait = true;
                    // The event button is hidden while the scripted battle action plays, and the
                    // cut holds.
                    _buttonEvent.SetActive(false);
                    PlayBattleAction(b.TUTORIAL_BATTLE);
                    break;

                case EBHAVIORTYPE.TUTORIAL_TERMINATE:
                    // The tutorial is ended.
                    TerminateTutorial();
                    break;

                case EBHAVIORTYPE.SET_SHORTCUT:
                    // The listed shortcut data is applied.
                    SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetShorcut(b.SHORTCUTDATAs);
                    break;

                case EBHAVIORTYPE.DIRECT_GUILD:
                    // The dungeon is finished directly.
                    FinishDungeon();
                    break;

                case EBHAVIORTYPE.CUTIN_TEXT:
                    // The cut-in text is played.
                    PlayCutinText(b.CUTINTEXT);
                    break;

                case EBHAVIORTYPE.NAMEBOARD:
                    // Name boards are skipped while _skipFLG is set. The switch flag takes the
                    // character from cutInData instead of the behaviour.
                    if (_skipFLG) break;
                    if (b.NAMEBOARD_SWICH_CHARAID_FLG)
                    {
                        PlayNameBoard(b, _cutSceneManager_In.cutInData.eCHARAID);
                    }
                    else
                    {
                        PlayNameBoard(b);
                    }
                    break;

                case EBHAVIORTYPE.NAMEBOARD_AWAY:
                    if (_skipFLG) break;
                    // Skipped while _skipFLG is set. Otherwise the name board is removed over
                    // NAMEBOARD_AWAY_DURATION.
                    SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard(b.NAMEBOARD_AWAY_DURATION);
                    break;

                case EBHAVIORTYPE.CUTINFO:
                    //言語追加チュートリアルが終わらないどころか演出が伸びるので、スキップ判定入れる
                    if (_skipFLG) break;
                    //通常の状態で左上の虹ボタンが押せないようにする
                    SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(false);
                    // The cut holds while the information screen is open. Its end event runs in
                    // the order added: cinematic UI on, SetSkip, the wait cleared, the sub screen
                    // reset, and then NextStep. The wait is therefore cleared before the next step
                    // starts.
                    BehaviorWait = true;
                    //演出中UIと手紙コマンドを一緒に使ってはいけないので、ボタンの種類を変更する。
                    _buttonNextCut_C.SetEnable(false);
                    SubScreenInitialize(true, COMDATA.ESCREENCUT.NONE);
                    INFO.InfomationManager_In infomationManager_In = new INFO.InfomationManager_In();
                    infomationManager_In.eAMULETID = EAMULETID.AM_000_01; // メモリーチップチュートリアルは最初のアミュレット用表示
                    infomationManager_In.EndEvent = new UnityEvent();
                    infomationManager_In.EndEvent.AddListener(() => SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(true));//左上の演出中修了ボタンを押せるようになる
                    infomationManager_In.EndEvent.AddListener(() => SetSkip());
                    infomationManager_In.EndEvent.AddListener(() => BehaviorWait = false);
                    infomationManager_In.EndEvent.AddListener(() => SubScreenInitialize(false, COMDATA.ESCREENCUT.NONE));//カットコマンドを使って終わらせたので、それに合わせる。
                    infomationManager_In.EndEvent.AddListener(() => NextStep());
                    SingletonMonoBehaviour<GameManager>.Ins.OpenInfomationScreenCut(infomationManager_In);
                    break;

                //With演出用のダンジョン選択画面を表示
                case EBHAVIORTYPE.SELECT_DUNGEON:
                    // Dungeon selection is handled by SelectDungeon.
                    SelectDungeon(b);
                    break;
                case EBHAVIORTYPE.SELECT_DUNGEON_EX:
                    // The floor room type comes from cutInData's dungeon selection.
                    SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.SetFloorRoomType(_cutSceneManager_In.cutInData.DungeonSelectIF.e_DUNGEON_FLOOR);
                    break;

                case EBHAVIORTYPE.SELECT_DUNGEON_NOMAL:
                    // The floor room type is forced to NORMAL.
                    SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.SetFloorRoomType(DS.E_DUNGEON_FLOOR_TYPE.NORMAL);
                    break;

                case EBHAVIORTYPE.SELECT_DUNGEON_QA:
                    // Dungeon-selection choice buttons are built by SelectDungeonQaButton.
                    SelectDungeonQaButton(b);
                    break;
            }
        }

        // Every path that leaves the switch with break reaches this line, and a non-zero
        // WAITBUTTONDURATION then locks the next button for that time. Paths that return earlier
        // never start the lock.
        if (b.WAITBUTTONDURATION != 0)
        {
            StartCoroutine(WaitNextButtonLock(b.WAITBUTTONDURATION));
        }
    }
    #endregion
}
