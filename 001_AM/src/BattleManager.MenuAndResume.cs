/*
 * Runs the battle screen's in-fight menu, the spawning of cut-scene effects and objects, the
 * player's choice of which party member acts next, terrain effects, and the rebuilding of a battle
 * from saved temporary data. OpenMenu hides the battle UI, remembers the selected UI object and
 * passes a RestViewData to the rest screen, whose EndEvent_UI calls CloseMenu to restore the UI
 * and that selection. Resuming goes ResumuInit, then ResumuStartBattle (sound, fade, 0.5 s wait),
 * then ResumuBattle, which replays background cuts through PlayCut, recreates enemies and party
 * members, and starts SelectAction. Both ActionCharaChange methods rotate the consecutive player
 * entries from TurnEndCharCount in LiveOrderSEQs, then restart SelectAction. Spawned cut objects
 * collect in _bGOBJLISTs and terrain effects in _terrainEffects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{
    /// <summary>
    /// ResumuBattle reads this object's CanvasGroup and BUIWaveCountManager, so it must be assigned
    /// before a resume runs.
    /// </summary>
    GameObject _waveCounter { get; set; } = null;


    GameObject _hitCounter { get; set; } = null;



    /// <summary>
    /// ResumuBattle sets this back to false before enemy actions are chosen again.
    /// </summary>
    public bool StartActionFlg { get; set; } = false;
    public bool ShakeFLG { get; set; } = false;

    public GameObject LastHit{get; set;} = null;

    public bool WINFLG { get; set; } = false;
    bool _loseFlg { get; set; } = false;
    public GameObject CurrentTargetEffect { get; set; } = null;


    /// <summary>
	/// 背景スクロール
	/// </summary>
    bool _scrollFlg { get; set; } = false;
    /// <summary>
    /// 背景スクロールの速さ
    /// </summary>
    public float _scrollSpeed{get; set;} = 2.2f;

    #region Tutorial_Flg

    /// <summary>
    /// While true, OpenMenu and both character-change methods return without doing anything.
    /// </summary>
    public bool OpenNavigateMode{get;set;} = false;

    public bool TutorialFirstMagicChainSignFlg{get;set;} = false;

    public bool TutorialFirstBossFlg{get;set;} = false;

    #endregion


    /// <summary>
    /// 退避行動を封じるフラグ junction用
    /// </summary>
    public bool NotEscapeBattleFlg{get;set;} = false;




    /// <summary>
    /// メニュー
    /// </summary>
    public void OpenMenu()
    {

        // The menu cannot open during navigation mode, so no sound plays and no UI is torn down.
        if(OpenNavigateMode)
        {
            return;
        }
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN);
        DelCommandPrefab();
        DelCharacterChangePanel();
        CleanOnSelectEnemyTarget();
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointerMain();
        BattleScreenControl(false);
        _bDUiItem.SetActive(false);
        _bDUiCharaStatus.SetActive(false);
        // Stored so that CloseMenu can put keyboard or pad focus back on the same UI element.
        _prevSelectedObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, true);

        RestManager.RestViewData restViewData = new RestManager.RestViewData();
        QUEST.Quest quest = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(qa => qa.ID == _saveData.currentDungeon.qUESTID);
        restViewData.CharaDatas = _saveData.charaDatas;
        // The rest screen opens on the character whose order entry sits at TurnEndCharCount, which
        // is the member about to act.
        restViewData.CharaIndex = _saveData.tmpBattleData.LiveOrderSEQs[TempBattleData.TurnEndCharCount].Seq;
        restViewData.ViewMode = RestManager.EVIEW_MODE.VIEWMODE;
        restViewData.PARENTSCREEN = COMDATA.ESCREEN.BATTLE;
        restViewData.Battle = true;
        // restEvent is handed over with no listeners; only restEvent_UI carries the CloseMenu
        // callback.
        UnityEvent restEvent = new UnityEvent();
        UnityEvent restEvent_UI = new UnityEvent();
        restEvent_UI.AddListener(() =>
        {
            CloseMenu();
        });
        restViewData.EndEvent = restEvent;
        restViewData.EndEvent_UI = restEvent_UI;
        SingletonMonoBehaviour<GameManager>.Ins.OpenRestScreen(restViewData);

    }

    /// <summary>
    /// Undoes OpenMenu: it shows the panels again and re-attaches the enemy click listeners that
    /// CleanOnSelectEnemyTarget removed. It then refreshes commands and restores the saved
    /// selection.
    /// </summary>
    void CloseMenu()
    {

        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_CLOSE);

        BattleShortCut();
        _bDUiItem.SetActive(true);
        _bDUiCharaStatus.SetActive(true);
        OnSelectEnemyTarget();
        EnemyButtonNavi();
        SwitchItemFLG(true);
        UpdateCommand(false, true);
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();

        // If nothing was selected when the menu opened, this passes null and leaves nothing
        // selected.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_prevSelectedObj);

    }



    #region 戦闘中ターゲット

    /// <summary>
    /// ターゲットを消す
    /// </summary>
    void CleanOnSelectEnemyTarget()
    {

        // Every enemy button loses all its onClick listeners, so enemies cannot be clicked while
        // the menu is open until OnSelectEnemyTarget adds them back.
        foreach (var bc in TempBattleData.EnemyDatas)
        {
            GetObjButton(bc.BCHARENEMY).onClick.RemoveAllListeners();

        }

    }
    #endregion



    #region 敵パーツ

    public List<EnemyDataGroup> GetEnemyDatas()
    {
        return TempBattleData.EnemyDatas;
    }


    /// <summary>
    /// Returns null rather than throwing when Seq is at or beyond the end of BCHARENEMYs.
    /// </summary>
    public GameObject GetBCHARENEMY(int Seq)
    {

        GameObject ret = null;
        if(Seq < BCHARENEMYs.Count)
        {
            ret = BCHARENEMYs[Seq];
        }
        return ret;

    }

    #endregion


    public void BattleNaviGateEnemy(bool Flg)
    {
        TempBattleData.EnemyDatas.ForEach(e =>
        {
            // Turns the button indicator on or off on every enemy's BattleActionManager, whether
            // the enemy is alive or dead.
            e.BCHARENEMY.GetComponent<AM.BattleActionManager>().EnableButtonIndicator(Flg);
        });
    }


    /// <summary>
    /// Destroys every object spawned by PlayCut and empties the list, so the list never holds
    /// destroyed objects afterwards.
    /// </summary>
    void DestroyBGObj()
    {
        foreach (var bg in _bGOBJLISTs)
        {
            Destroy(bg.OBJ);
        }
        _bGOBJLISTs.Clear();

    }

    /// <summary>
    /// 各シーンでBehiviorTreeから実行
    /// </summary>
    public void PlayCut(CUT.Behavior B)
    {
        CUT.ObjList _ObjList = null;

        GameObject _shadow = null;
        // Only background, effect and object behaviours are handled; any other type falls through
        // and does nothing.
        switch (B.TYPE)
        {
            case CUT.EBHAVIORTYPE.BACKGROUND:
                _scrollBackPanel.GetComponent<ParallaxBackgroundManager>().CutSceneInitialized(B.BG);
                break;
            case CUT.EBHAVIORTYPE.INSTANTIATE_FX:

                CUTFX.CutFx _fx = SingletonMonoBehaviour<GameManager>.Ins.cutFxMaster.CFXs.Find(co => co.ID == B.INSTANTIATE_ID.FXID);

                // A missing effect prefab only logs and returns, so nothing is spawned or recorded
                // for this behaviour.
                if (_fx.FXOBJ == null)
                {
                    Debug.Log("Fxが設定されていません");
                    return;
                }
                GameObject _FX = Instantiate(_fx.FXOBJ);
                _FX.name = "CUT_FX_" + B.INSTANTIATE_ID.FXID.ToString();
                _FX.transform.SetParent(_fieldObjects.transform);
                if (B.DIRECTPOSFLG)
                {
                    _FX.transform.localPosition = B.DIRECTPOS;
                }
                else
                {
                    _FX.transform.localPosition = PositionManager.GetPOS(B.POS);
                }
                // With BSEQ 0 the particle plays at once and is not added to _bGOBJLISTs, so
                // DestroyBGObj will not remove it. A non-zero BSEQ records it instead; for example
                // LOOP true stores it as PARTICLE and LOOP false as PARTICLE_ONESHOT.
                if (B.BSEQ == 0)
                {
                    _FX.GetComponent<ParticleSystem>().Play();
                }
                else
                {
                    _ObjList = new CUT.ObjList();
                    _ObjList.OBJIDTYPE = B.INSTANTIATE_ID.OBJIDTYPE;
                    _ObjList.ID = (int)B.INSTANTIATE_ID.FXID;
                    _ObjList.NAME = B.TALKSCRIPT;
                    _ObjList.BSEQ = B.BSEQ;
                    if (B.LOOP)
                    {
                        _ObjList.OBJTYPE = CUT.EOBJTYPE.PARTICLE;
                    }
                    else
                    {
                        _ObjList.OBJTYPE = CUT.EOBJTYPE.PARTICLE_ONESHOT;
                    }
                    _ObjList.OBJ = _FX;
                    _bGOBJLISTs.Add(_ObjList);
                }
                break;
            case CUT.EBHAVIORTYPE.INSTANTIATE_OBJECT:
                CUTOBJ.CutObj _cutObj = SingletonMonoBehaviour<GameManager>.Ins.cutObjMaster.CFOBJ.Find(co => co.ID == B.INSTANTIATE_ID.OBJID);

                if (_cutObj.OBJ == null)
                {
                    Debug.Log("オブジェクトが配置されていません");
                    return;
                }
                _ObjList = new CUT.ObjList();
                _ObjList.BSEQ = B.BSEQ;
                _ObjList.OBJTYPE = CUT.EOBJTYPE.SPRITE;
                _ObjList.OBJIDTYPE = B.INSTANTIATE_ID.OBJIDTYPE;
                _ObjList.ID = (int)B.INSTANTIATE_ID.OBJID;
                _ObjList.eBHAVIORTYPE = B.TYPE;


                _ObjList.OBJ = Instantiate(_cutObj.OBJ);
                _ObjList.OBJ.name = "CUT_OBJECT_" + B.INSTANTIATE_ID.OBJID.ToString();

                // The spawned object's CutSceneActionManager component is switched off, and its
                // placement comes from this method.
                _ObjList.OBJ.GetComponent<CAM.CutSceneActionManager>().enabled = false;
                _ObjList.OBJ.GetComponent<SpriteRenderer>().sortingOrder = B.SORTINGORDER;
                // GetComponentInChildren<Transform> returns the root's own Transform, and
                // enumerating a Transform visits its direct children. Each direct child's sprite
                // or particle renderer therefore gets the same sorting order as the root; deeper
                // descendants are untouched.
                foreach (Transform objTr in _ObjList.OBJ.GetComponentInChildren<Transform>())
                {
                    if (objTr.gameObject.GetComponent<SpriteRenderer>() != null)
                    {
                        objTr.GetComponent<SpriteRenderer>().sortingOrder = B.SORTINGORDER;
                    }
                    if (objTr.gameObject.GetComponent<ParticleSystemRenderer>() != null)
                    {
                        objTr.GetComponent<ParticleSystemRenderer>().sortingOrder = B.SORTINGORDER;
                    }
                }
                // worldPositionStays is false, so the localPosition set below is measured from
                // _fieldObjects.
                _ObjList.OBJ.GetComponent<Transform>().SetParent(_fieldObjects.transform, false);
                // A zero duration skips the fade entirely; otherwise the sprite starts at the
                // start colour and DOTween animates it to the end colour over that many seconds.
                if (B.INSTANTIATE_FADE_DURATION != 0)
                {
                    _ObjList.OBJ.GetComponent<SpriteRenderer>().color = B.INSTANTIATE_FADE_START_COLOR;
                    _ObjList.OBJ.GetComponent<SpriteRenderer>().DOColor(B.INSTANTIATE_FADE_END_COLOR, B.INSTANTIATE_FADE_DURATION);
                }
                if (B.DIRECTPOSFLG)
                {
                    _ObjList.OBJ.transform.localPosition = B.DIRECTPOS;
                }
                else
                {
                    _ObjList.OBJ.transform.localPosition = PositionManager.GetPOS(B.POS);
                }

                // A behaviour with its own shadow sprite builds a plain sprite shadow; otherwise
                // the ShadowPrefab is used and sized through ShadowManager.Init. In both cases the
                // shadow sorts one below its owner, for example 9 under an object with sorting
                // order 10.
                if (B.SHADOW_SPRITE != null)
                {
                    _shadow = new GameObject();

                    _shadow.AddComponent<SpriteRenderer>();

                    _shadow.GetComponent<SpriteRenderer>().sprite = B.SHADOW_SPRITE;
                    _shadow.GetComponent<SpriteRenderer>().color = B.SHADOW_COLOR;
                    _shadow.GetComponent<Transform>().localScale = B.SHADOW_SIZE;
                    _shadow.transform.SetParent(_ObjList.OBJ.transform, false);
                    _shadow.GetComponent<SpriteRenderer>().sortingOrder = _ObjList.OBJ.GetComponent<SpriteRenderer>().sortingOrder - 1;
                    _shadow.transform.localPosition = B.SHADOW_POS;

                    _ObjList.SHADOW = _shadow;

                }
                else
                {
                    _shadow = Instantiate(ShadowPrefab);
                    _shadow.transform.SetParent(_ObjList.OBJ.transform, false);
                    _shadow.transform.localPosition = B.SHADOW_POS;
                    _shadow.GetComponent<ShadowManager>().BChara = _ObjList.OBJ;
                    _shadow.GetComponent<SpriteRenderer>().sortingOrder = _ObjList.OBJ.GetComponent<SpriteRenderer>().sortingOrder - 1;
                    _shadow.GetComponent<ShadowManager>().Init(false, true, B.SHADOW_SIZE.x, B.SHADOW_SIZE.y);

                    _ObjList.SHADOW = _shadow;
                }

                // The flip replaces the object's local rotation with the stored X-reversal
                // quaternion.
                if (B.INSTANTIATE_FLIP)
                {
                    _ObjList.OBJ.transform.localRotation = _quaternion_X_reversal;
                }
                _bGOBJLISTs.Add(_ObjList);
                // The animator trigger is set only for a non-empty trigger name, after the object
                // has been registered.
                if (B.TRIGGER != "")
                {
                    _ObjList.OBJ.GetComponent<Animator>().SetTrigger(B.TRIGGER);
                }
                break;
        }
    }

    /// <summary>
    /// Collects the run of living, non-skipping player entries from TurnEndCharCount up to the
    /// first non-player entry, then rotates them so the one whose Seq equals specifiedIndex comes
    /// first. For example, A(seq 0), B(seq 2) and C(seq 3) in slots 4, 5 and 7 (slot 6 dead) with
    /// specifiedIndex 3 gives a = 2. Skip(2)+Take(2) yields C, A, B, written back to slots 4, 5 and
    /// 7.
    /// </summary>
    void ActionCharaChangeWithSpecifiedIndex(int specifiedIndex)
    {

        int TurnEndCharCountDummy = TempBattleData.TurnEndCharCount;

        // The navigation-mode check comes before any state is read or changed, so a blocked call
        // has no side effects.
        if(OpenNavigateMode)
        {
            return;
        }

        List<COMDATA.OrderList> liveChara = new List<COMDATA.OrderList>();
        List<int> liveSlots = new List<int>();

        ////charcountの段階で、行動不能な人間をカットしている。
        for (; TurnEndCharCountDummy < _saveData.tmpBattleData.LiveOrderSEQs.Count; TurnEndCharCountDummy++)
        {


            if (_saveData.tmpBattleData.LiveOrderSEQs[TurnEndCharCountDummy].eCHARATYPE != COMDATA.ECHARATYPE.PLAYER)
            {
                break;
            }

            AM.BattleActionManager CBAM = BCHARs[_saveData.tmpBattleData.LiveOrderSEQs[TurnEndCharCountDummy].Seq].GetComponent<AM.BattleActionManager>();
            // Dead or turn-skipping members are left out of the rotation but do not end the run;
            // their slots are never written.
            if (CBAM.charaData.DeathFlg || CBAM.charaData.TurnSkipFlg)
            {

                continue; //死亡による調整
            }
            liveChara.Add(_saveData.tmpBattleData.LiveOrderSEQs[TurnEndCharCountDummy]);
            liveSlots.Add(TurnEndCharCountDummy);
        }

        // With one or zero movable members there is no one to swap with, so the method returns
        // before any sound or UI change.
        if (liveChara.Count <= 1)
        {
            Debug.Log("ActionCharaChange: 入れ替え先なし");
            return;
        }

        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_back);


        SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs().ForEach(bc => bc.GetComponent<BDUIStatusManager>().SwitchSelected(_systemVariableMaster.SystemColor.SystemColorCharaStatus_Default));
        DelCommandPrefab();
        // Planned MP is cleared on the member at TurnEndCharCount, the one losing the turn, before
        // the order is rewritten.
        GetBattleActionManager(BCHARs[_saveData.tmpBattleData.LiveOrderSEQs[TempBattleData.TurnEndCharCount].Seq]).BCUIStatus.GetComponent<BDUIStatusManager>().ClearPlannedMp();
        // With -1, or with a Seq that is not among the living members, the order stays as
        // collected, but the UI is still reset and SelectAction restarted.
        if (specifiedIndex != -1) //整え直し
        {
            int a = liveChara.FindIndex(order => order.Seq == specifiedIndex);

            if (a != -1)
            {
                int x = a;

                liveChara = liveChara.Skip(x).Concat(liveChara.Take(x)).ToList();
            }
        }
        TurnEndCharCountDummy = TempBattleData.TurnEndCharCount;
        // The live members go back into the slots they came from; dead or skipping members keep
        // their own slots.
        for (int i = 0; i < liveChara.Count; i++)
        {
            _saveData.tmpBattleData.LiveOrderSEQs[liveSlots[i]] = liveChara[i];
        }


        // SelectAction restarts so the member now at the front of the run gets the command input.
        StartCoroutine(SelectAction());

    }

    /// <summary>
    /// Moves the acting turn among the same set of members as ActionCharaChangeWithSpecifiedIndex.
    /// Right moves the first entry to the end (A, B, C becomes B, C, A); any other direction moves
    /// the last entry to the front (A, B, C becomes C, A, B).
    /// </summary>
    public void ActionCharaChange(E_S_DIRECTION eDIRECTION)
    {

        int TurnEndCharCountDummy = TempBattleData.TurnEndCharCount;
        // Tips are hidden before the navigation-mode check, so they disappear even when the change
        // itself is blocked.
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayTips(2f);
        if(OpenNavigateMode)
        {
            return;
        }

        List<COMDATA.OrderList> liveChara = new List<COMDATA.OrderList>();
        List<int> liveSlots = new List<int>();

        ////charcountの段階で、行動不能な人間をカットしている。
        for (; TurnEndCharCountDummy < _saveData.tmpBattleData.LiveOrderSEQs.Count; TurnEndCharCountDummy++)
        {


            if (_saveData.tmpBattleData.LiveOrderSEQs[TurnEndCharCountDummy].eCHARATYPE != COMDATA.ECHARATYPE.PLAYER)
            {
                break;
            }

            AM.BattleActionManager CBAM = BCHARs[_saveData.tmpBattleData.LiveOrderSEQs[TurnEndCharCountDummy].Seq].GetComponent<AM.BattleActionManager>();
            if (CBAM.charaData.DeathFlg || CBAM.charaData.TurnSkipFlg)
            {

                continue; //死亡による調整
            }
            liveChara.Add(_saveData.tmpBattleData.LiveOrderSEQs[TurnEndCharCountDummy]);
            liveSlots.Add(TurnEndCharCountDummy);
        }

        if (liveChara.Count <= 1)
        {
            Debug.Log("ActionCharaChange: 入れ替え先なし");
            return;
        }

        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_back);


        SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs().ForEach(bc => bc.GetComponent<BDUIStatusManager>().SwitchSelected(_systemVariableMaster.SystemColor.SystemColorCharaStatus_Default));
        DelCommandPrefab();
        GetBattleActionManager(BCHARs[_saveData.tmpBattleData.LiveOrderSEQs[TempBattleData.TurnEndCharCount].Seq]).BCUIStatus.GetComponent<BDUIStatusManager>().ClearPlannedMp();
        if (eDIRECTION == E_S_DIRECTION.Right)
        {
            COMDATA.OrderList a = liveChara[0];
            liveChara.RemoveAt(0);
            liveChara.Add(a);

            TurnEndCharCountDummy = TempBattleData.TurnEndCharCount;
            for (int i = 0; i < liveChara.Count; i++)
            {
                _saveData.tmpBattleData.LiveOrderSEQs[liveSlots[i]] = liveChara[i];
            }


        }
        else
        {

            COMDATA.OrderList a = liveChara[liveChara.Count() - 1];
            liveChara.RemoveAt(liveChara.Count() - 1);
            liveChara.Insert(0, a);
            TurnEndCharCountDummy = TempBattleData.TurnEndCharCount;
            for (int i = 0; i < liveChara.Count; i++)
            {
                _saveData.tmpBattleData.LiveOrderSEQs[liveSlots[i]] = liveChara[i];
            }

        }

        StartCoroutine(SelectAction());

    }


    public void SwitchBlackOutPanel(bool flg = true)
    {
        _panelBlackOut.SetActive(flg);
    }

    public GameObject GetLastHitObj()
    {
        return LastHit;
    }

    /// <summary>
    /// バトル地形
    /// </summary>
    void SetTerrainEffect()
    {
        Debug.Log("==> Call SetTerrainEffect");

        // null_terrain means the battle has no terrain, so no effects, objects or popup are
        // created.
        if (_battleManager_In.E_TERRAIN_ID != TE.E_TERRAIN_ID.null_terrain)
        {
            TE.TerrainEffect terrainEffect = SingletonMonoBehaviour<GameManager>.Ins.terrainEffectMaster.TEs.Find(te => te.ID == _battleManager_In.E_TERRAIN_ID);
            // An ID with no master entry logs and stops; a single missing effect or object in the
            // lists below only skips that entry.
            if (terrainEffect == null)
            {
                Debug.Log("SetTerrainEffect null");
                return;
            }
            for (int i = 0; i < terrainEffect.BattleTerrainFxs.Count; i++)
            {
                TE.TerrainViewFx dungeonViewEffect = terrainEffect.BattleTerrainFxs[i];
                CUTFX.CutFx cutFx = SingletonMonoBehaviour<GameManager>.Ins.cutFxMaster.CFXs.Find(fx => fx.ID == dungeonViewEffect.EFXID);
                if (cutFx == null)
                {
                    Debug.Log("SetTerrainEffect cutFx null");
                    continue;
                }
                TE.TerrainEffectData terrainEffectData = new TE.TerrainEffectData();
                // Each created effect and object is recorded in _terrainEffects under the terrain
                // panel, giving one list of all terrain visuals.
                GameObject fxObj = SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(cutFx.FXOBJ, _terrainEffectPanel.transform, dungeonViewEffect.POS);
                terrainEffectData.Obj = fxObj;
                _terrainEffects.Add(terrainEffectData);
            }

            for (int i = 0; i < terrainEffect.BattleTerrainObjs.Count; i++)
            {
                TE.TerrainViewObj terrainViewObj = terrainEffect.BattleTerrainObjs[i];
                CUTOBJ.CutObj cutObj = SingletonMonoBehaviour<GameManager>.Ins.cutObjMaster.CFOBJ.Find(co => co.ID == terrainViewObj.EOBJID);
                if (cutObj == null)
                {
                    Debug.Log("SetTerrainEffect cutFx null");
                    continue;
                }
                TE.TerrainEffectData terrainEffectData = new TE.TerrainEffectData();
                GameObject fxObj = SingletonMonoBehaviour<UtilityManager>.Ins.CreObj(cutObj.OBJ, _terrainEffectPanel.transform, terrainViewObj.POS);
                terrainEffectData.Obj = fxObj;
                _terrainEffects.Add(terrainEffectData);
            }
            // The terrain name and description popup is skipped when CheckTutorial_Terrain returns
            // true. The string keys are formed by appending the terrain ID's enum name to the name
            // and description key prefixes.
            if (!CheckTutorial_Terrain())
            {
                SingletonMonoBehaviour<GIMMICK.BattleGimmickManager>.Ins.GimmickTextPop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TERRAIN_NAME_.ToString() + _battleManager_In.E_TERRAIN_ID.ToString()), SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TERRAIN_DESC_.ToString() + _battleManager_In.E_TERRAIN_ID.ToString()));
            }

        }
    }
    /// <summary>
    /// エネミーの状態異常表示
    /// </summary>
    /// <param name="SEQ"></param>
    public void UpdateEnemyBuffDebuff(int SEQ)
    {
        Debug.Log($"=> Call UpdateEnemyBuffDebuff SEQ {SEQ}");
        // An enemy is matched by its charaData.SEQ; with no match the method returns without
        // changing any display.
        EnemyDataGroup edg = TempBattleData.EnemyDatas.Find(en => en.charaData.SEQ == SEQ);

        if (edg == null)
        {
            
            return;

        }

        edg.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().ShowBUFFDEBUFF(false);
        

    }

    /// <summary>
    /// Captures the screen, waits half a second, activates WakeUpObject and invokes the data's
    /// action. It then closes the battle with a WIN result.
    /// </summary>
    IEnumerator DebgScreenShot(ScreenShotData screenShotData)
    {
        ScreenCapture.CaptureScreenshot(screenShotData.FileName);
        yield return new WaitForSeconds(0.5f);
        _battleManager_In.WakeUpObject.SetActive(true);

        screenShotData.Action.Invoke();
        SingletonMonoBehaviour<GameManager>.Ins.CloseBattleScreen(_battleManager_In, GameManager.EBUTTLE_RESULT.WIN);
    }

    void ResumuInit(BattleManager_In battleManager_In)
    {
        // All battle state, including the BattleManager_In used from here on, is taken from the
        // saved temporary battle data.
        TempBattleData = _saveData.tmpBattleData;
        _battleManager_In = TempBattleData.battleManager_In;
        StartCoroutine(ResumuStartBattle());
    }

    IEnumerator ResumuStartBattle()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BATTLE_START);
        // ResumuBattle runs 0.5 seconds after the battle-in fade starts.
        StartFade(FadeManager.EFADETYPE.BATTLEIN, false, 0.2f, false);
        yield return new WaitForSeconds(0.5f);
        ResumuBattle();
    }

    void ResumuBattle()
    {
        _battleCamera.SwitchVolume(true);
        _battleCamera.SetVolume(_systemVariableMaster.ScreenBattle.BattleProfile);
        _bUIActionOrderList = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.OUDERLIST);
        _bUIActionOrderList.SetActive(true);
        _bUIActionOrderList.GetComponent<BUIActionOrderList>().Init();

        // A boss battle turns cinematic mode off and starts the boss lantern only when the lantern
        // ability check passes. A boss battle without it leaves the cinematic setting as it was.
        if (_battleManager_In.BossBattleFlg)
        {
            if (SingletonMonoBehaviour<UtilityManager>.Ins.CheckLanternAbility())
            {
                SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(false);
                SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LANTERN).GetComponent<LANTAN.BDUILantanManager>().StartBossLantan();
            }
        }
        else
        {
            SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(true);
        }

        // A default override ID uses the current dungeon's battle backgrounds; any other value
        // looks up that dungeon in the master and replays its backgrounds instead.
        if (_battleManager_In.OVERIDE_DUNGEONID == default)
        {
            foreach (CUT.Behavior bg in _dungeon.BattleBGs)
            {
                PlayCut(bg);
            }
        }
        else
        {
            foreach (CUT.Behavior bg in _dungeonMaster.DGs.Find(dg => dg.ID == _battleManager_In.OVERIDE_DUNGEONID).BattleBGs)
            {
                PlayCut(bg);
            }
        }

        _saveData.currentDungeon.BattleLantanUseFlg = false;

        // Old shadows and enemy status panels are destroyed and their references cleared before
        // the enemies and party are initialised again below.
        B_SHADOWs.ForEach(s => Destroy(s));
        B_SHADOWs.Clear();

        foreach (var enemy in TempBattleData.EnemyDatas)
        {
            if (enemy.B_STATUS != null)
            {
                Destroy(enemy.B_STATUS);
                enemy.B_STATUS = null;
            }
        }

        ResumeCharaInitEnemy();
        OnSelectEnemyTarget();
        ResumeCharaInit();
        UPDLiveSEQ();

        // UniRx checks CTEnemySEQ each frame and recalculates magic damage only when the targeted
        // enemy changes. The subscription ends when _disposables is disposed.
        this.ObserveEveryValueChanged(_ => TempBattleData.CTEnemySEQ)
            .DistinctUntilChanged()
            .Subscribe(_ => UpdateMagicCalcDamage())
            .AddTo(_disposables);

        // Target setup runs only when the entry about to act belongs to the player side.
        if (_saveData.tmpBattleData.LiveOrderSEQs[TempBattleData.TurnEndCharCount].eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
        {
            StartCoroutine(InitTarget());
        }

        // The wave counter stays in the hierarchy either way; visibility is only its alpha, and
        // its numbers are updated in both cases.
        if (_battleManager_In.BattleWaveCountFlg)
        {
            _waveCounter.GetComponent<CanvasGroup>().alpha = 1f;
        }
        else
        {
            _waveCounter.GetComponent<CanvasGroup>().alpha = 0f;
        }
        _waveCounter.GetComponent<BUIWaveCountManager>().UpdateWavecounter(TempBattleData.WaveAll, TempBattleData.WaveCount, TempBattleData.TurnCount);

        StartActionFlg = false;
        ResumeEnemyActionSelect();
        SingletonMonoBehaviour<GIMMICK.BattleGimmickManager>.Ins.SetBattleGimmickEffect();
        _bUIActionOrderList.GetComponent<BUIActionOrderList>().NewOrderList(_saveData.tmpBattleData.LiveOrderSEQs);

        if (SingletonMonoBehaviour<UtilityManager>.Ins.CheckLanternAbility())
        {
            SingletonMonoBehaviour<LANTAN.BDUILantanManager>.Ins.LantanAbilityEnable(true);
        }

        _actionList.Clear();

        foreach (GameObject bchar in BCHARs)
        {
            GetBattleActionManager(bchar).BCUIStatus.GetComponent<BDUIStatusManager>().ShowBUFFDEBUFF(false);
        }
        // Only living enemies refresh their buff and debuff display.
        foreach (var enemy in TempBattleData.EnemyDatas)
        {
            if (!enemy.charaData.DeathFlg)
            {
                enemy.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().ShowBUFFDEBUFF(false);
            }
        }

        // Colours are reset first, then dead or turn-ended members are recoloured with the
        // cost-done colour, so the resumed screen matches each member's state.
        FaceColorReset();
        ResumeFaceColorSet();
        BattleNaviGateEnemy(false);
        SetTerrainEffect();
        StartCoroutine(SelectAction());
        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_All(true);
        CheckItemLock();
    }

    void ResumeFaceColorSet()
    {
        foreach (GameObject bchar in BCHARs)
        {
            AM.BattleActionManager bam = bchar.GetComponent<AM.BattleActionManager>();
            CHAR.CharaData charaData = bam.charaData;
            if (charaData.DeathFlg || charaData.TurnEndFlg)
            {
                bam.BCUIStatus.GetComponent<BDUIStatusManager>().FaceColorChange(_systemVariableMaster.SystemColor.SystemColorCostDone);
            }
        }
    }

    /// <summary>
    /// Adds one character object per entry in _playerDatas and addresses it as BCHARs[i]. BCHARs
    /// must therefore be empty on entry for each index to match its new object.
    /// </summary>
    void ResumeCharaInit()
    {
        int i = 0;
        foreach (CHAR.CharaData charaData in _playerDatas)
        {
            BCHARs.Add(Instantiate(BcharPrefab));
            BCHARs[i].GetComponent<AM.BattleActionManager>().Init(DateTime.Parse("2998/12/31"), SingletonMonoBehaviour<GameManager>.Ins, charaData, _optionData);
            ResumeSetChara(BCHARs[i], charaData, i);
            i++;
        }
    }

    public void ResumeSetChara(GameObject BChara, CHAR.CharaData charaData, int i)
    {
        AM.BattleActionManager bam = BChara.GetComponent<AM.BattleActionManager>();
        // Direct children of the status panel are searched for the BDUIStatusManager whose
        // CharaSEQ equals this character's SEQ. Each match is bound to the character and added to
        // _bDUIStatusPrefabs.
        foreach (Transform tr in _bDUiCharaStatus.GetComponentInChildren<Transform>())
        {
            if (tr.gameObject.GetComponent<BDUIStatusManager>() != null && bam.charaData.SEQ == tr.gameObject.GetComponent<BDUIStatusManager>().CharaSEQ)
            {
                bam.SetBCUI(tr.gameObject);
                _bDUIStatusPrefabs.Add(tr.gameObject);
            }
        }

        BChara.GetComponent<CanvasGroup>().interactable = false;
        bam.BUIHitCounter = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.HITCOUNTER);
        BChara.GetComponent<Image>().enabled = false;
        BChara.GetComponent<BattleEnemyManager>().enabled = false;
        BChara.GetComponent<Transform>().SetParent(gameObject.transform, false);
        bam.battlePOS = charaData.Pos;
        bam.rect = BChara.GetComponent<RectTransform>();
        setAnimation(BChara, charaData);
        BCHARs[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 255f);
        ResumeWakeParty(BChara);

        // With the PlayerHpMax setting on, HP is set to 9999, MP to the common maximum and MP gain
        // to 20. This overwrites the restored values.
        if (_systemVariableMaster.DBGPrm.PlayerHpMax)
        {
            charaData.Hp = 9999;
            charaData.currentHp = 9999;
            charaData.Mp = COMDATA.CommonData.MaxMP;
            charaData.currentMp = COMDATA.CommonData.MaxMP;
            charaData.MpGain = 20;
        }

        // Characters flagged with SubAnimatorFlg get the configured particle effect parented at
        // their origin and playing, plus the sub animation, with animator triggers reset.
        if (bam.charaData.SubAnimatorFlg)
        {
            bam.Satanfx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.SatanFx);
            bam.Satanfx.transform.SetParent(bam.gameObject.transform);
            bam.Satanfx.transform.localPosition = Vector3.zero;
            bam.Satanfx.GetComponent<ParticleSystem>().Play();
            setAnimationSub(bam.gameObject, bam.charaData);
            ResetTriggers(bam.gameObject.GetComponent<Animator>());
        }

        // AllCharCount goes up once per character set up through this method.
        TempBattleData.AllCharCount++;
    }
}
