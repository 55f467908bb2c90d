/*
 * Debug panel for jumping straight into content and editing the current save. Start lists the cut
 * scenes, enemies and enemy groups in three dropdowns. It also attaches a handler to every button
 * and rebuilds navigation so that, after the reset, only this panel's controls get automatic
 * navigation. The handlers play the selected cut scene or battle, overwrite values in the save
 * data, or run one of two screenshot loops. In each loop the opened screen receives a
 * ScreenShotData whose Action field, when invoked, waits 0.2 seconds and opens the next shot. The
 * dungeon loop counts with ScreenShotIndex and ScreenShotNum, and the battle loop consumes
 * _ScreenShotDatas from the front.
 */
using CUT;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using UnityEngine;
using System.Linq;
using TMPro;
using DUNGEON;
using CALBETEC.Option;

/// <summary>
/// Singleton panel; its handlers reach shared systems through the GameManager, UtilityManager,
/// DungeonManager, OptionListController and OptionButtonManager instances.
/// </summary>
public class DbugOptopnScreenManager : SingletonMonoBehaviour<DbugOptopnScreenManager>
{
    [SerializeField] GameObject _playButton;
    [SerializeField] GameObject _playBattleButton;
    [SerializeField] GameObject _playGroupBattleButton;
    [SerializeField] GameObject _buttonMuteki;
    [SerializeField] GameObject _buttonMuteki_10;
    [SerializeField] GameObject _buttonMuteki_100;
    [SerializeField] GameObject _buttonLantanMin;
    [SerializeField] GameObject _buttonResultCall;
    [SerializeField] GameObject _buttonItemGet;
    [SerializeField] GameObject _buttonScreenShot;
    [SerializeField] GameObject _buttonDungeonScreenShot;
    [SerializeField] GameObject _buttonShortCutHideen;
    [SerializeField] GameObject _buttonGetAllMagic;
    [SerializeField] GameObject _buttonGetAllMagicOrigin;
    [SerializeField] GameObject _buttonGetAllMagicOriginEX;
    [SerializeField] GameObject _buttonGetAllMagicOriginEX_F;
    [SerializeField] GameObject _buttonGetAllMagicOriginEX_C;
    [SerializeField] GameObject _buttonGetAllMagicOriginEX_B;
    [SerializeField] GameObject _buttonGetAllMagicOriginEX_SUMMON;
    [SerializeField] GameObject _buttonGetLacrima;
    [SerializeField] GameObject _buttonGetLostLacrima;

    /// <summary>
    /// Cached in Awake and read only by Start, so the cut-scene master must exist on GameManager
    /// before this object wakes.
    /// </summary>
    CutSceneMaster _cutSceneMaster;//CUTMaster
    SaveData _saveData;

    /// <summary>
    /// Parallel to the options of _dropdow: the option at dropdown index n plays _eCUTIDs[n], so
    /// entries must be added in the same order as the option names.
    /// </summary>
    List<CUT.ECUTID> _eCUTIDs = new List<CUT.ECUTID>();
    /// <summary>
    /// Parallel to the options of _dropdowBattle; onPlayBattleButton indexes it by the dropdown
    /// value.
    /// </summary>
    List<ENEMY.EENEMYID> _eENEMYIDs = new List<ENEMY.EENEMYID>();
    /// <summary>
    /// Parallel to the options of _dropdowGroupBattle; onPlayGroupBattleButton indexes it by the
    /// dropdown value.
    /// </summary>
    List<ENEMY.EENEMYGROUPID> _eENEMYGROUPIDs = new List<ENEMY.EENEMYGROUPID>();
    /// <summary>
    /// Cut IDs that came from the ver_1_1 master; onPlayButton uses membership here to choose which
    /// cut master plays the ID.
    /// </summary>
    List<CUT.ECUTID> eCUTIDs_ver1_1 = new List<CUT.ECUTID>();
    [SerializeField] TMPro.TMP_Dropdown _dropdow;//ForPlaybutton

    [SerializeField] TMPro.TMP_Dropdown _dropdowBattle;//ForPlayBattlebutton
    [SerializeField] TMPro.TMP_Dropdown _dropdowGroupBattle; //ForPlayGroupbutton

    ShopData _shopData;//DebugCollect
    List<GameObject> _buttons = new List<GameObject>();
    const string GeneralCategory = "General";
    /// <summary>
    /// Parent whose child Selectables all lose navigation in Start; if it is left unassigned, Start
    /// stops before setting up navigation or focus.
    /// </summary>
    [SerializeField] GameObject _option;

    /// <summary>
    /// Number of dungeon screenshots requested, copied from the debug dungeon settings when a
    /// dungeon screenshot run starts.
    /// </summary>
    private int ScreenShotNum;
    /// <summary>
    /// Index of the next dungeon shot; it names the output file and is compared with ScreenShotNum
    /// to decide whether another screen opens.
    /// </summary>
    private int ScreenShotIndex;

    /// <summary>
    /// Queue of pending battle screenshots; the head is the entry currently on screen, and NextStep
    /// removes it before opening the next.
    /// </summary>
    List<ScreenShotData> _ScreenShotDatas = new List<ScreenShotData>();
    /// <summary>
    /// The object hides itself right after caching, so Start runs only when the panel is first
    /// activated, and it runs once.
    /// </summary>
    private void Awake()
    {
        _cutSceneMaster = GameManager.Ins.cutSceneMaster;
        _saveData = GameManager.Ins.GetSaveData();
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// The lists are built once, from the screens open at first activation; moving between dungeon
    /// and guild later does not rebuild the cut-scene list.
    /// </summary>
    private void Start()
    {
        // 🔹 CutsceneのIDをドロップダウンに登録する処理
        List<string> optionlist = new List<string>();
        List<string> optionlistEnemy = new List<string>();
        List<string> optionlistEnemyGroup = new List<string>();
        _cutSceneMaster.CSs.ForEach(cs =>
        {
            // LocationCheck keeps only cut scenes whose address matches an open screen.
            if (LocationCheck(cs.eADDRES) && cs.BEHAVIORs.Count() > 10)//件数が10件以下はダミー
            {
                _eCUTIDs.Add(cs.ID);
                optionlist.Add(cs.NAME);
            }
        });
        eCUTIDs_ver1_1.Clear();
        // Entries from the ver_1_1 master skip the behaviour-count filter and are appended after
        // the main master's entries. For example, with 3 matches from the main master and 2 from
        // ver_1_1, dropdown indices 3 and 4 map to the ver_1_1 cuts.
        GameManager.Ins.cutSceneMaster_ver_1_1.CSs.ForEach(cs =>
        {
            if (LocationCheck(cs.eADDRES))
            {
                _eCUTIDs.Add(cs.ID);
                optionlist.Add(cs.NAME);
                eCUTIDs_ver1_1.Add(cs.ID);
            }
        });
        GameManager.Ins.enemyMaster.ENEMYs.ForEach(cs =>
        {
            _eENEMYIDs.Add(cs.ID);
            // Enemy option text is looked up in the INPUT string table, using the enemy ID's enum
            // name as the key.
            optionlistEnemy.Add(UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, cs.ID.ToString()));
        });

        GameManager.Ins.enemyGroupMaster.EnemyGroupSets.ForEach(cs =>
        {
            _eENEMYGROUPIDs.Add(cs.ID);
            optionlistEnemyGroup.Add(cs.NAME);
        });

        _dropdow.ClearOptions();
        _dropdowBattle.ClearOptions();
        _dropdowGroupBattle.ClearOptions();

        _dropdow.AddOptions(optionlist);
        // Each dropdown preselects its last option, so the most recently added entry is ready to
        // play.
        _dropdow.value = optionlist.Count - 1;

        _dropdowBattle.AddOptions(optionlistEnemy);
        _dropdowBattle.value = optionlistEnemy.Count - 1;

        _dropdowGroupBattle.AddOptions(optionlistEnemyGroup);
        _dropdowGroupBattle.value = optionlistEnemyGroup.Count - 1;

        _playButton.GetComponent<Button>().RemoveAllAndAddListener(onPlayButton);

        _playBattleButton.GetComponent<Button>().RemoveAllAndAddListener(onPlayBattleButton);
        _playGroupBattleButton.GetComponent<Button>().RemoveAllAndAddListener(onPlayGroupBattleButton);

        // The parameterless overload sets fixed high stats; the next two buttons use the overload
        // that takes an attack value, passing 3 and 100.
        _buttonMuteki.GetComponent<Button>().RemoveAllAndAddListener(MutekiMode);
        _buttonMuteki_10.GetComponent<Button>().RemoveAllAndAddListener(() => MutekiMode(3));
        _buttonMuteki_100.GetComponent<Button>().RemoveAllAndAddListener(() => MutekiMode(100));

        _buttonLantanMin.GetComponent<Button>().RemoveAllAndAddListener(LantanMin);
        _buttonResultCall.GetComponent<Button>().RemoveAllAndAddListener(DungeonResultCall);
        _buttonItemGet.GetComponent<Button>().RemoveAllAndAddListener(GetItem);
        _buttonScreenShot.GetComponent<Button>().RemoveAllAndAddListener(GetScreenShot);
        _buttonDungeonScreenShot.GetComponent<Button>().RemoveAllAndAddListener(GetDungeonScreenShot);
        _buttonShortCutHideen.GetComponent<Button>().RemoveAllAndAddListener(SetShortCutHidden);
        _buttonGetAllMagic.GetComponent<Button>().RemoveAllAndAddListener(DbgGetAllMagic);
        _buttonGetAllMagicOrigin.GetComponent<Button>().RemoveAllAndAddListener(DbgGetAllMagicOrigin);
        _buttonGetAllMagicOriginEX.GetComponent<Button>().RemoveAllAndAddListener(DbgGetAllMagicOriginEX);
        _buttonGetAllMagicOriginEX_F.GetComponent<Button>().RemoveAllAndAddListener(DbgGetAllMagicOriginEX_F);
        _buttonGetAllMagicOriginEX_C.GetComponent<Button>().RemoveAllAndAddListener(DbgGetAllMagicOriginEX_C);
        _buttonGetAllMagicOriginEX_B.GetComponent<Button>().RemoveAllAndAddListener(DbgGetAllMagicOriginEX_B);
        _buttonGetAllMagicOriginEX_SUMMON.GetComponent<Button>().RemoveAllAndAddListener(DbgGetAllMagicOriginEX_SUMMON);

        _buttonGetLacrima.GetComponent<Button>().RemoveAllAndAddListener(MaxLacrima);
        _buttonGetLostLacrima.GetComponent<Button>().RemoveAllAndAddListener(MaxLostLacrima);

        // Without _option the method returns here, after the listeners are attached but before any
        // navigation change or initial selection.
        if (_option == null)
        {
            Debug.LogError("親オブジェクトが設定されていません。");
            return;
        }

        // Start シーンの侵食防止
        Selectable[] selectables = _option.GetComponentsInChildren<Selectable>();

        // Setting Mode.None on every Selectable under _option removes it from directional
        // navigation, so arrow or stick input cannot move focus onto it.
        foreach (var element in selectables)
        {
            ResetNavigation(element);
        }

        // The same clearing is applied to everything under the sub canvas, so focus cannot drift
        // from this panel onto those controls.
        Selectable[] selectableList = GameManager.Ins.GetSubCanvas().GetComponentsInChildren<Selectable>();

        foreach (var element in selectableList)
        {
            ResetNavigation(element);
        }

        // デバッグオプション画面　選択できるUIを設定
        var uiObjs = new Selectable[] {
            _buttonMuteki.GetComponent<Selectable>(),
            _buttonMuteki_10.GetComponent<Selectable>(),
            _buttonMuteki_100.GetComponent<Selectable>(),
            _buttonLantanMin.GetComponent<Selectable>(),
            _buttonResultCall.GetComponent<Selectable>(),
            _buttonGetLostLacrima.GetComponent<Selectable>(),
            _buttonItemGet.GetComponent<Selectable>(),
            _buttonGetLacrima.GetComponent<Selectable>(),
            _buttonGetAllMagic.GetComponent<Selectable>(),
            _buttonGetAllMagicOrigin.GetComponent<Selectable>(),
            _buttonGetAllMagicOriginEX.GetComponent<Selectable>(),
            _buttonGetAllMagicOriginEX_F.GetComponent<Selectable>(),
            _buttonGetAllMagicOriginEX_C.GetComponent<Selectable>(),
            _buttonGetAllMagicOriginEX_B.GetComponent<Selectable>(),
            _buttonGetAllMagicOriginEX_SUMMON.GetComponent<Selectable>(),
            _buttonScreenShot.GetComponent<Selectable>(),
            _buttonDungeonScreenShot.GetComponent<Selectable>(),
            _buttonShortCutHideen.GetComponent<Selectable>(),
            _dropdow.gameObject.GetComponent<Selectable>(),
            _playButton.GetComponent<Selectable>(),
            _dropdowBattle.gameObject.GetComponent<Selectable>(),
            _playBattleButton.GetComponent<Selectable>(),
            _dropdowGroupBattle.gameObject.GetComponent<Selectable>(),
            _playGroupBattleButton.GetComponent<Selectable>()
        };
        // Selectableに変更、ナビゲーションを「自動」に戻す
        foreach (var element in uiObjs)
        {
            // This runs after both resets. Any of these controls that sit under _option or the sub
            // canvas would otherwise be left with no navigation at all.
            SetNavigation(element);
        }
        // The first entry (the parameterless MutekiMode button) gets initial focus, so directional
        // input has a starting point.
        uiObjs[0].Select();

    }
    // Startからの
    void ResetNavigation(Selectable element)
    {
        // A fresh Navigation with Mode.None leaves no neighbours, so this control is reached only
        // by pointer or by code.
        Navigation nav = new Navigation
        {
            mode = Navigation.Mode.None // ナビゲーションを「なし」に設定
        };
        element.navigation = nav;
    }

    /// <summary>
    /// Automatic mode lets Unity pick neighbours from screen layout, so the order of the array in
    /// Start does not set the move order.
    /// </summary>
    void SetNavigation(Selectable element)
    {
        Navigation nav = new Navigation
        {
            mode = Navigation.Mode.Automatic //「自動」に設定
        };
        element.navigation = nav;
    }


    UnityEngine.UI.Button GetButton(GameObject obj)
    {
        return obj?.GetComponent<UnityEngine.UI.Button>();
    }


    /// <summary>
    /// Needs DBGPrm.debugDungeon to be set; otherwise it only logs. One ScreenShotData is built
    /// here and reused, with its file name rewritten, for every shot of the run.
    /// </summary>
    private void GetDungeonScreenShot()
    {
        if (GameManager.Ins.systemVariableMaster.DBGPrm.debugDungeon == null)
        {
            Debug.Log("GameManager.Ins.systemVariableMaster.DBGPrm.debugDungeon を設定して");
            return;
        }

        QUEST.EQUESTID eQUESTID = GameManager.Ins.systemVariableMaster.DBGPrm.debugDungeon.eQUESTID;
        QUEST.Quest quest = GameManager.Ins.questMaster.Quests.Find(qu => qu.ID == eQUESTID);


        ScreenShotData questSettiongScreenShot = new ScreenShotData();
        questSettiongScreenShot.E_DUNGEON = GameManager.Ins.systemVariableMaster.DBGPrm.debugDungeon.E_DUNGEON;
        questSettiongScreenShot.floorNum = GameManager.Ins.systemVariableMaster.DBGPrm.debugDungeon.Floor;
        questSettiongScreenShot.EQUESTID = eQUESTID;
        questSettiongScreenShot.ShotNum = GameManager.Ins.systemVariableMaster.DBGPrm.debugDungeon.ShotNUm;
        questSettiongScreenShot.eDEFFID = quest.eDEFFIDs[0]; //テスト用

        // The index is reset before the coroutine starts, so each run names its files from index_0
        // and opens up to ShotNum screens.
        ScreenShotIndex = 0;
        ScreenShotNum = GameManager.Ins.systemVariableMaster.DBGPrm.debugDungeon.ShotNUm;
        StartCoroutine(DbgDungeonScreenShotNextShot(questSettiongScreenShot));

    }
    /// <summary>
    /// Public entry point used by the Action callback set in DbgOpenDungeonScreen. A lambda can
    /// then restart the coroutine on this MonoBehaviour for the next shot.
    /// </summary>
    public void CoDbgDungeonScreenShotNextShot(ScreenShotData screenShotData)
    {
        StartCoroutine(DbgDungeonScreenShotNextShot(screenShotData));
    }

    /// <summary>
    /// One step of the dungeon screenshot loop. It closes the previous screen, names the file from
    /// the current index, waits, opens the next screen while shots remain, then advances the index.
    /// </summary>
    private IEnumerator DbgDungeonScreenShotNextShot(ScreenShotData screenShotData)
    {
        Debug.Log("=> Call DbgDungeonScreenShotNextShot");
        //前回のダンジョン画面を消す。
        GameManager.Ins.CloseDungeonScreen();

        // The name is built before the index is incremented, so the screen opened in this pass
        // carries the current index. With ShotNum 2, the passes use index_0 and index_1 and open
        // screens; the third pass sets index_2, opens nothing and ends the loop.
        screenShotData.FileName = "QuestId_" + screenShotData.EQUESTID.ToString() +
            "_floor_" + screenShotData.floorNum.ToString() +
            "_Floortype_" + screenShotData.E_DUNGEON.ToString() +
            "_index_" + ScreenShotIndex.ToString() + ".png";

        yield return new WaitForSeconds(0.2f);   //画像を作成すすのを待つ。　ちょっと雑だけど、動いているからOK
        // Once the index reaches ScreenShotNum nothing more is opened, and nothing calls the
        // Action again, so the loop ends here.
        if (ScreenShotIndex < ScreenShotNum)
        {
            DbgOpenDungeonScreen(screenShotData);
        }

        ScreenShotIndex++;
    }

    /// <summary>
    /// Opens the dungeon for one screenshot in debug mode, starting at the stored floor with the
    /// stored quest and eDEFFID.
    /// </summary>
    private void DbgOpenDungeonScreen(ScreenShotData screenShotData)
    {
        Debug.Log("=> Call DbgOpenDungeonScreen");
        //前回のダンジョン画面を消す。
        GameManager.Ins.CloseDungeonScreen();

        GameManager.Ins.GetSaveData();

        //debug
        DungeonManager_In dungeonManager_In = new DungeonManager_In();
        dungeonManager_In.eQUESTID = screenShotData.EQUESTID;
        dungeonManager_In.startfloor = screenShotData.floorNum;
        dungeonManager_In.talkSkipFlg = false;
        dungeonManager_In.ScreenShotData = screenShotData;
        dungeonManager_In.DbgScreenShotMode = true;
        dungeonManager_In.eDEFFID = screenShotData.eDEFFID;
        // The callback captures the same ScreenShotData, so every later shot reuses it and only
        // FileName changes between passes.
        screenShotData.Action = () => CoDbgDungeonScreenShotNextShot(screenShotData);

        //どっか行ってたポインターを戻す。
        UtilityManager.Ins.AwayDungeonPointer();
        //デバッグメニューを消す。
        OptionListController.Ins.gameObject.SetActive(false);
        //フォントをスクリーンショット用に切り替える。
        GameManager.Ins.OpenBDUIScreen();

        // The option list and the BDUI are switched before the dungeon opens.
        GameManager.Ins.OpenDungeonScreen(dungeonManager_In);


    }

    /// <summary>
    /// Builds one battle screenshot per enemy group in the quest set in DBGPrm.eQUESTID, then shows
    /// the first. Each QuestDetails counts as one floor, and floorNum starts at 0 and increases per
    /// QuestDetails.
    /// </summary>
    private void GetScreenShot()
    {
        int index = 0;
        int floorNum = 0;

        QUEST.EQUESTID eQUESTID = GameManager.Ins.systemVariableMaster.DBGPrm.eQUESTID;

        QUEST.Quest quest = GameManager.Ins.questMaster.Quests.Find(qu => qu.ID == eQUESTID);
        //1．QuestData==>List<enemyGroupData
        //2．その中のListを取る。
        //3－Loop ===> 
        _ScreenShotDatas.Clear();
        // Example: floor 0 has room type A with groups g1 and g2, room type B with g3, and one
        // floor master m1. This gives A_index_0, A_index_1, B_index_2 and FLOORMASTER__index_0.
        foreach (QUEST.QuestDetails questDetails in quest.QUESTDETAILs)
        {
            // The index restarts per floor but not per room type, so room entries on one floor
            // share a single numbering.
            index = 0;

            // Room types with a null or empty group list add no entries.
            foreach (QUEST.QuestRoomTypeDetails roomTypeData in questDetails.eROOMTYPEs)
            {
                if (roomTypeData.ENEMYGROUPDATAs == null) { continue; }
                if (roomTypeData.ENEMYGROUPDATAs.Count == 0) { continue; }

                foreach (EnemyGroupData enemyGroupData in roomTypeData.ENEMYGROUPDATAs)
                {
                    ScreenShotData questSettiongScreenShot = new ScreenShotData();
                    List<EnemyGroupData> NowEnemyGroupDatas = new List<EnemyGroupData>();

                    NowEnemyGroupDatas.Add(enemyGroupData);

                    questSettiongScreenShot.index = index;
                    questSettiongScreenShot.eROOMTYPE = roomTypeData.eROOMTYPE;
                    questSettiongScreenShot.floorNum = floorNum;
                    questSettiongScreenShot.EQUESTID = eQUESTID;
                    // questSettiongScreenShotのプロパティを初期化
                    questSettiongScreenShot.FileName = "QuestId_" + eQUESTID.ToString() +
                        "_floor_" + floorNum.ToString() +
                        "_roomtype_" + roomTypeData.eROOMTYPE.ToString() +
                        "_index_" + index.ToString() + ".png";

                    questSettiongScreenShot.enemyGroupDatas = new List<EnemyGroupData>(NowEnemyGroupDatas);

                    _ScreenShotDatas.Add(questSettiongScreenShot);
                    index++;
                }
            }

            // Floor-master entries restart at 0 and use their own file-name pattern, so their
            // names cannot clash with room entries; eROOMTYPE keeps its default value.
            index = 0;

            foreach (EnemyGroupData enemyGroupData in questDetails.FLOORMASTARs)
            {
                List<EnemyGroupData> NowEnemyGroupDatas = new List<EnemyGroupData>();
                NowEnemyGroupDatas.Add(enemyGroupData);
                ScreenShotData questSettiongScreenShot = new ScreenShotData();
                questSettiongScreenShot.index = index;
                questSettiongScreenShot.floorNum = floorNum;
                questSettiongScreenShot.EQUESTID = eQUESTID;
                // questSettiongScreenShotのプロパティを初期化
                questSettiongScreenShot.FileName = "QuestId_" + eQUESTID.ToString() +
                    "_floor_" + floorNum.ToString() +
                    "_FLOORMASTER__index_" + index.ToString() + ".png";

                questSettiongScreenShot.enemyGroupDatas = NowEnemyGroupDatas;

                _ScreenShotDatas.Add(questSettiongScreenShot);
                index++;
            }
            // The floor counter advances only here, once per QuestDetails.
            floorNum++;
        }
        // A quest with no enemy groups queues nothing, and no screen opens.
        if (_ScreenShotDatas.Count != 0)
        {
            OpenBattleScreen(_ScreenShotDatas[0]);
        }

    }

    /// <summary>
    /// Continues the battle screenshot loop after the 0.2 second wait.
    /// </summary>
    private IEnumerator NextStep()
    {
        yield return new WaitForSeconds(0.2f);   //画像を作成すすのを待つ。　ちょっと雑だけど、動いているからOK
        // The head is the entry just shown, so it is removed before the next is opened; when the
        // queue empties, no further screen is opened and the loop stops.
        _ScreenShotDatas.RemoveAt(0);
        if (_ScreenShotDatas.Count != 0)
        {
            OpenBattleScreen(_ScreenShotDatas[0]);
        }
    }

    /// <summary>
    /// Opens a battle for one queued entry in screenshot mode. Only the first group of the entry's
    /// list is used; entries built by GetScreenShot hold exactly one.
    /// </summary>
    private void OpenBattleScreen(ScreenShotData screenShot)
    {
        UnityEvent eventures = new UnityEvent();
        UtilityManager.Ins.StartBattleSE(0.5f);
        // WakeUpObject is the option list rather than this panel, and BackUpBGM is NONE.
        BattleManager_In battleMangager_In = new BattleManager_In()
        {
            WakeUpObject = OptionListController.Ins.gameObject,
            enemyGroup = screenShot.enemyGroupDatas[0],
            BackUpBGM = AUDIO.EBGM.NONE,
            DebugScreenShotMode = true
        };
        // The callback given to the battle screen is what starts NextStep, so the queue only
        // advances through that callback.
        screenShot.Action = () => StartCoroutine(NextStep());
        battleMangager_In.screenShot = screenShot;
        GameManager.Ins.OpenBattleScreen(battleMangager_In);
        UtilityManager.Ins.AwayDungeonPointer();
        // The dungeon and option list are hidden after the battle opens so they do not appear in
        // the capture.
        DungeonManager.Ins.gameObject.SetActive(false);
        OptionListController.Ins.gameObject.SetActive(false);
    }

    /// <summary>
    /// Replaces any EventTrigger on the object with a new one carrying only this click action.
    /// </summary>
    private void AddEventListenerOnButton(GameObject game, Action<PointerEventData> action)
    {
        if (game.GetComponent<EventTrigger>() != null)
        {
            Destroy(game.GetComponent<EventTrigger>());//コンポーネントが存在する場合は、最初から追加し直す。
        }
        game.AddComponent<EventTrigger>().AddPointerClickListener(action);//ドロップダウンのイベントトリガー追加
    }


    /// <summary>
    /// Plays the cut scene chosen in _dropdow. It does nothing when no cut scene matched at Start.
    /// </summary>
    public void onPlayButton()
    {
        Debug.Log("==> Call onPlayButton");
        CutSceneManager_in cutSceneManager_In = new CutSceneManager_in();

        //CUTMasterのCUTID取り出し
        //ドロップダウンのvalueで指定したキャラ。
        if (_eCUTIDs.Count > 0)
        {
            // The dropdown value indexes the parallel ID list built in Start.
            CUT.ECUTID target = _eCUTIDs[_dropdow.value];

            //デバッグ用ここから
            GameManager.Ins.CloseCutScreen(null, false, AUDIO.EBGM.NONE);

            // Null when no dungeon screen exists; otherwise the dummy shop items from the
            // dungeon's DungeonManager.
            _shopData = SetShopData();//Other
            //デバックで店内セット

            cutSceneManager_In.ShopData = _shopData;
            UnityEvent unityEvent = new UnityEvent();
            // If a dungeon screen is among the current screens, the end event restores the dungeon
            // UI and uses the EVENT_END end type; otherwise it only switches the option button
            // back on.
            if (GameManager.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.DUGEON) != -1)
            {
                unityEvent.AddListener(() => UtilityManager.Ins.DungeonScreenControl(true, EUIOBJ.NONE));
                cutSceneManager_In.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.EVENT_END;
                cutSceneManager_In.EndEvent = unityEvent;
            }
            else
            { //Other
                unityEvent.AddListener(() => OptionButtonManager.Ins.ForceSwitchOptionButton(true));
                cutSceneManager_In.EndEvent = unityEvent;
            }



            //セットした情報をメインカットに流す。
            cutSceneManager_In.eCUTID1 = target;
            // IDs collected from the ver_1_1 master must be played with that master type.
            // PT_ADD_CUT also gets CH_Lucy as its cut-in character.
            if (eCUTIDs_ver1_1.FindIndex(c => c == cutSceneManager_In.eCUTID1) != -1)
            {
                cutSceneManager_In.cUT_MASTER_TYPE = CUT_MASTER_TYPE.CUTID_Var1_1;
                if (cutSceneManager_In.eCUTID1 == CUT.ECUTID.PT_ADD_CUT)
                {
                    cutSceneManager_In.cutInData.eCHARAID = CHAR.ECHARAID.CH_Lucy;
                }
            }
            GameManager.Ins.OpenCutScene(cutSceneManager_In);
            // 再生前にMasterを設定する必要がある。
            GameManager.Ins.CloseOptionScreen();

            UtilityManager.Ins.AwayDungeonPointer();
            //再生するとキャラクター切り替わらないのを修正。Playbackしたからダンジョンに戻った時に、選んだ結果のキャラが表示されていない問題。
            if (GameManager.Ins.GetScreenBDUI() != null)
            {
                GameManager.Ins.GetScreenBDUI().GetComponent<CanvasGroup>().interactable = true;
            }

            // The option button stays hidden while the cut plays; in the non-dungeon case the end
            // event above turns it back on.
            OptionButtonManager.Ins.ForceSwitchOptionButton(false);

            GameManager.Ins.CloseGuildScreen();

        }

    }
    /// <summary>
    /// Starts a battle against a single enemy chosen in _dropdowBattle, placed in a group made of
    /// one EnemyGroup with one EnemyDatas.
    /// </summary>
    public void onPlayBattleButton()
    {
        Debug.Log("==> Call onPlayButton");

        EnemyGroupData eng = new EnemyGroupData();

        eng.eNEMYGROUPs = new List<EnemyGroup>();

        EnemyGroup enemyGroup = new EnemyGroup();
        enemyGroup.eNEMYDATAs = new List<EnemyDatas>();
        EnemyDatas enemyDatas = new EnemyDatas();

        enemyDatas.eNEMYID = _eENEMYIDs[_dropdowBattle.value];

        // The four TRUELASTBOSS variants are placed at LAV; every other enemy is placed at
        // S_CENTER.
        if (enemyDatas.eNEMYID == ENEMY.EENEMYID.EN_TRUELASTBOSS || enemyDatas.eNEMYID == ENEMY.EENEMYID.EN_TRUELASTBOSS_S || enemyDatas.eNEMYID == ENEMY.EENEMYID.EN_TRUELASTBOSS_EX || enemyDatas.eNEMYID == ENEMY.EENEMYID.EN_TRUELASTBOSS_S_EX)
        {
            enemyDatas.ePOS = COMDATA.EPOS.LAV;
        }
        else
        {
            enemyDatas.ePOS = COMDATA.EPOS.S_CENTER;
        }

        enemyGroup.eNEMYDATAs.Add(enemyDatas);
        eng.eNEMYGROUPs.Add(enemyGroup);

        // WakeUpObject is this panel's object, unlike the screenshot battles, which use the option
        // list.
        BattleManager_In battleMangager_In = new BattleManager_In()
        {
            WakeUpObject = this.gameObject,
            enemyGroup = eng
        };

        GameManager.Ins.OpenBattleScreen(battleMangager_In);
        GameManager.Ins.CloseOptionScreen();
        UtilityManager.Ins.AwayDungeonPointer();
        GameManager.Ins.GetScreenDungeon().SetActive(false);
        //どっか行ってたポインターを戻す。
        BDUIManager.Ins.gameObject.GetComponent<CanvasGroup>().interactable = true;
    }


    /// <summary>
    /// Starts a battle against the enemy-group set selected in _dropdowGroupBattle. The ID is read
    /// from the list filled from this same master in Start, so Find returns the first set with that
    /// ID.
    /// </summary>
    public void onPlayGroupBattleButton()
    {
        Debug.Log("==> Call onPlayButton");
        //敵グループ IDからデータを引っ張る。
        EnemyGroupData eng = GameManager.Ins.enemyGroupMaster.EnemyGroupSets.Find(eg => eg.ID == _eENEMYGROUPIDs[_dropdowGroupBattle.value]).ENEMYGROUPDATA;
        BattleManager_In battleMangager_In = new BattleManager_In()
        {
            WakeUpObject = this.gameObject,
            enemyGroup = eng
        };

        GameManager.Ins.OpenBattleScreen(battleMangager_In);
        GameManager.Ins.CloseOptionScreen();
        UtilityManager.Ins.AwayDungeonPointer();
        GameManager.Ins.GetScreenDungeon().SetActive(false);

        //どっか行ってたポインターを戻す。
        BDUIManager.Ins.gameObject.GetComponent<CanvasGroup>().interactable = true;
    }


    /*** 現場所、シーンによって再生するカットシーンを変更する。***/
    private bool LocationCheck(CUT.EADDRES eADDRES)
    {
        // True only when the cut's address matches an open screen: Dungeon with the dungeon
        // screen, or Guild with the guild screen. Any other address gives false; when both screens
        // are open, both addresses pass.
        if (GameManager.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.DUGEON) != -1 && eADDRES == EADDRES.Dungeon) { return true; }
        if (GameManager.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.GUILD) != -1 && eADDRES == EADDRES.Guild) { return true; }
        return false;
    }

    //OpenCutScreen==DUNGEON
    private ShopData SetShopData()
    {
        // Returns null when no dungeon screen object exists, and the cut scene then receives a
        // null ShopData.
        GameObject obj = GameManager.Ins.GetScreenDungeon();
        if (obj == null) { return null; }
        return obj.GetComponent<DungeonManager>().DummyShopItemCreate();
    }

    /// <summary>
    /// Overwrites every character in the save with fixed stats: 999 for the four combat stats, 9999
    /// HP and full MP. An empty character list changes nothing.
    /// </summary>
    public void MutekiMode()
    {
        if (_saveData.charaDatas.Count != 0)
        {
            CHAR.CharaData charaMax = new CHAR.CharaData();
            charaMax.Atk = 10;
            foreach (CHAR.CharaData charaData in _saveData.charaDatas)
            {
                charaData.Atk = 999;
                charaData.Def = 999;
                charaData.Spd = 999;
                charaData.Luc = 999;
                charaData.currentHp = 9999;
                charaData.currentMp = COMDATA.CommonData.MaxMP;
                charaData.MpGain = 20;
                charaData.Mp = COMDATA.CommonData.MaxMP;
                charaData.Hp = 9999;
            }
        }
    }

    /// <summary>
    /// 無敵モードの改善
    /// </summary>
    public void MutekiMode(int atk)
    {
        // Gives each character its own HP from CALBETECRandom.Range(200, 300), sets current HP to
        // match, fixes all MP fields at 4 and sets Atk to the argument. Def, Spd and Luc are left
        // as they are.
        if (_saveData.charaDatas.Count != 0)
        {
            CHAR.CharaData charaMax = new CHAR.CharaData();

            foreach (CHAR.CharaData charaData in _saveData.charaDatas)
            {
                int Hp = CALBETECRandom.Range(200, 300);


                charaData.Atk = atk;
                charaData.currentHp = Hp;
                charaData.Hp = Hp;
                charaData.currentMp = 4;
                charaData.MpGain = 4;
                charaData.Mp = 4;
            }
        }
    }

    /// <summary>
    /// Sets the jewel count in the save directly.
    /// </summary>
    public void MaxJwel()
    {
        _saveData.JEWEL = 99999;
    }

    /// <summary>
    /// Grants 50000 LIFE through the BDUI lacrima manager with the INCREMENT effect instead of
    /// writing the save here; nothing happens unless the BDUI screen exists.
    /// </summary>
    public void MaxLacrima()
    {
        LacrimaData lacrimaData = new LacrimaData();
        lacrimaData.eLACRIMAID = LA.ELACRIMAID.LIFE;
        lacrimaData.Number = 50000;
        var index = _saveData.lacrimaDatas.FindIndex(ld => ld.eLACRIMAID == LA.ELACRIMAID.LIFE);
        if (index != -1)
        {
            _ = _saveData.lacrimaDatas[index].Number;
        }
        if (GameManager.Ins.GetScreenBDUI() != null)
        {
            GameManager.Ins.GetScreenBDUI().GetComponent<BDUIManager>().GetUIObject(EUIOBJ.LACRIMA).GetComponent<BDUILacrimaManager>().GetLacrima(lacrimaData, EFFECTTYPE.INCREMENT);
        }
    }

    /// <summary>
    /// Works only while the BDUI screen exists. The drawn list is always reset to empty, and only
    /// the two labyrinth quests then get a list from SetDrawnLostAmulet(250).
    /// </summary>
    public void MaxLostLacrima()
    {
        if (GameManager.Ins.GetScreenBDUI() != null)
        {
            _saveData.tmpQuestData.AlreadyDrawnLostAmulets = new List<AMULET.EAMULETID>();
            if (_saveData.currentDungeon.qUESTID == QUEST.EQUESTID.QS_LABYRINTH_EN || _saveData.currentDungeon.qUESTID == QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN)
            {
                _saveData.tmpQuestData.AlreadyDrawnLostAmulets = UtilityManager.Ins.SetDrawnLostAmulet(250);
            }
        }
    }

    /// <summary>
    /// Only sets the flag to true; nothing in this class sets it back to false.
    /// </summary>
    public void SetShortCutHidden()
    {
        GameManager.Ins.ShortCutHidden = true;
    }

    /// <summary>
    /// Adds each item listed in the debug parameters to the save through SetItem.
    /// </summary>
    public void GetItem()
    {
        foreach (var item in GameManager.Ins.systemVariableMaster.DBGPrm.itemDatas)
        {
            _saveData.SetItem(item);
        }
    }

    /// <summary>
    /// Writes the lantern count of the current dungeon directly, with no range check.
    /// </summary>
    public void LantanSet(int count)
    {
        _saveData.currentDungeon.CurrentLantan = count;
    }

    /// <summary>
    /// Sets the current dungeon's lantern count to 1.
    /// </summary>
    public void LantanMin()
    {
        _saveData.currentDungeon.CurrentLantan = 1;
    }

    /// <summary>
    /// Forces a cleared-floor result while a dungeon is open. It saves the floor as cleared, opens
    /// a winning result screen, and returns to the dungeon when the result ends.
    /// </summary>
    public void DungeonResultCall()
    {
        // The dungeon screen is found by the object name "ScreenDungeon"; if it is renamed, this
        // always reports that no dungeon is open.
        DungeonManager dangeonManager = GameObject.Find("ScreenDungeon")?.GetComponent<DungeonManager>();
        if (dangeonManager == null)
        {
            Debug.Log("ダンジョン画面が開いてる時に実行してください");
            return;
        }
        // The save is done through the DungeonManager singleton, while the return event below uses
        // the instance found by name.
        DungeonManager.Ins.UpdateSaveData(DUNGEON.DungeonManager.ESAVETYPE.FLOORCLER);

        ResultManager_in resultManager_In = new ResultManager_in();
        UnityEvent beckForwardPageEvent = new UnityEvent();
        beckForwardPageEvent.AddListener(() => dangeonManager.ReturnResultScreen());
        resultManager_In.GameResult = true;
        resultManager_In.EndEvent = beckForwardPageEvent;
        GameManager.Ins.OpenResultScreen(resultManager_In);
        GameManager.Ins.CloseOptionScreen();
    }

    /// <summary>
    /// Grants every instant amulet not hidden in the library that is not already held, then applies
    /// every non-hidden ability of each party character. Calling it again adds the ability values
    /// to the stats again.
    /// </summary>
    private void DbgGetAllAmulet()
    {
        SaveData saveData = GameManager.Ins.GetSaveData();
        foreach (var amulet in GameManager.Ins.amuletMaster.Amulets)
        {
            if (amulet.INSTANT_FLG && amulet.LIBRARY_HIDDEN_FLG == false)
            {
                if (saveData.currentAmulet.FindIndex(a => a.eAMULETID == amulet.ID) == -1)
                {
                    // These three MULTI amulets are never granted here.
                    if (amulet.ID != AMULET.EAMULETID.AM_MULTI_38 && amulet.ID != AMULET.EAMULETID.AM_MULTI_39 && amulet.ID != AMULET.EAMULETID.AM_MULTI_40)// libraryで使用しているもの
                    {
                        AMULET.AmuletEffectManager.Ins.GetAmulet(amulet.ID);
                    }
                }
            }
        }
        // Each save character is matched to its master entry by character ID, and that entry's
        // abilities are applied.
        foreach (var charaData in saveData.charaDatas)
        {
            foreach (var chara in GameManager.Ins.charaMaster.Charas)
            {
                if (charaData.PlayerData.eCHARAID == chara.ID)
                {

                    foreach (var aid in chara.eABILITIEs)
                    {
                        ABILITY.Ability ablity = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == aid);
                        if (ablity.LIBRARY_HIDDEN_FLG == false)
                        {

                            _saveData.SetAbility(charaData.PlayerData.currentLacryma, aid);
                            // Each ability type adds VALUE to particular stats: HP to both HP
                            // fields, MP to the three MP fields, ATTACK to Atk, DEFENSE to Def and
                            // HEAL to Luc; DODGE changes no stat.
                            switch (ablity.eVALUTYPE)
                            {
                                case ABILITY.EABILITYTYPE.DODGE:
                                    break;
                                case ABILITY.EABILITYTYPE.HP:
                                    charaData.currentHp += ablity.VALUE;
                                    charaData.Hp += ablity.VALUE;
                                    break;
                                case ABILITY.EABILITYTYPE.MP:
                                    charaData.Mp += ablity.VALUE;
                                    charaData.currentMp += ablity.VALUE;
                                    charaData.MpGain += ablity.VALUE;
                                    break;
                                case ABILITY.EABILITYTYPE.ATTACK:
                                    charaData.Atk += ablity.VALUE;
                                    break;
                                case ABILITY.EABILITYTYPE.DEFENSE:
                                    charaData.Def += ablity.VALUE;
                                    break;
                                case ABILITY.EABILITYTYPE.HEAL:
                                    charaData.Luc += ablity.VALUE;
                                    break;

                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the first character's magic list with every magic whose eCHARAID is the enum's zero
    /// value, sorted by ID then OUT. It needs at least one character in the save.
    /// </summary>
    private void DbgGetAllMagic()
    {
        CHAR.CharaData charaData = GameManager.Ins.GetSaveData().charaDatas[0];
        charaData.PlayerData.currentLacryma.MagicList.Clear();
        int i = 0;
        foreach (var magic in GameManager.Ins.magicMaster.MAGICs.OrderBy(m => m.ID).ThenBy(m => m.OUT))
        {
            if (magic.eCHARAID != 0)
            {
                Debug.Log("*-----キャラのでもないし、ノンでもないで除外されました" + magic.ID.ToString());
                continue;
            }
            MAGIC.MagicSlotData magicSlotData = new MAGIC.MagicSlotData();

            // Only the first kept magic gets UID 0; each later one gets a UID from GetMagicUid.
            if (i == 0)
            {
                //カースを考慮しないといけない。　UIDは0固定
                magicSlotData.UID = 0;
                i++;
            }
            else
            {
                magicSlotData.UID = charaData.PlayerData.GetMagicUid();
            }
            magicSlotData.ExMagic = new MAGIC.ExMagic();
            magicSlotData.EMAGICID = magic.ID;
            magicSlotData.NewFlg = true;
            _saveData.SetMagic(charaData.PlayerData.currentLacryma, magicSlotData);
        }
    }

    /// <summary>
    /// Same as DbgGetAllMagic, except it keeps only magic belonging to the first character's own
    /// character ID.
    /// </summary>
    private void DbgGetAllMagicOrigin()
    {
        CHAR.CharaData charaData = GameManager.Ins.GetSaveData().charaDatas[0];
        charaData.PlayerData.currentLacryma.MagicList.Clear();
        int i = 0;
        foreach (var magic in GameManager.Ins.magicMaster.MAGICs.OrderBy(m => m.ID).ThenBy(m => m.OUT))
        {
            if (magic.eCHARAID != charaData.PlayerData.eCHARAID)
            {
                Debug.Log("*-----キャラのでもないし、ノンでもないで除外されました" + magic.ID.ToString());
                continue;
            }
            MAGIC.MagicSlotData magicSlotData = new MAGIC.MagicSlotData();

            if (i == 0)
            {
                //カースを考慮しないといけない。　UIDは0固定
                magicSlotData.UID = 0;
                i++;
            }
            else
            {
                magicSlotData.UID = charaData.PlayerData.GetMagicUid();
            }
            magicSlotData.ExMagic = new MAGIC.ExMagic();
            magicSlotData.EMAGICID = magic.ID;
            magicSlotData.NewFlg = true;
            _saveData.SetMagic(charaData.PlayerData.currentLacryma, magicSlotData);
        }
    }

    /// <summary>
    /// Keeps the first character's own magic, sorted by OUT descending then SEQ, and drops any
    /// whose enum name contains "Strike" or "Dance".
    /// </summary>
    private void DbgGetAllMagicOriginEX()
    {
        CHAR.CharaData charaData = GameManager.Ins.GetSaveData().charaDatas[0];
        charaData.PlayerData.currentLacryma.MagicList.Clear();
        int i = 0;
        foreach (var magic in GameManager.Ins.magicMaster.MAGICs.OrderByDescending(m => m.OUT).ThenBy(m => m.SEQ))
        {
            if (magic.eCHARAID != charaData.PlayerData.eCHARAID)
            {
                Debug.Log("*-----キャラのでもないし、ノンでもないで除外されました" + magic.ID.ToString());
                continue;
            }
            // The filter matches the enum member's name and is case-sensitive.
            if (magic.ID.ToString().Contains("Strike") || magic.ID.ToString().Contains("Dance"))
            {
                Debug.Log("*-----キャラのでもないし、ノンでもないで除外されました" + magic.ID.ToString());
                continue;
            }
            MAGIC.MagicSlotData magicSlotData = new MAGIC.MagicSlotData();

            if (i == 0)
            {
                //カースを考慮しないといけない。　UIDは0固定
                magicSlotData.UID = 0;
                i++;
            }
            else
            {
                magicSlotData.UID = charaData.PlayerData.GetMagicUid();
            }
            magicSlotData.ExMagic = new MAGIC.ExMagic();
            magicSlotData.EMAGICID = magic.ID;
            magicSlotData.NewFlg = true;
            _saveData.SetMagic(charaData.PlayerData.currentLacryma, magicSlotData);
        }
    }

    /// <summary>
    /// Same filters as the EX version but sorted by SEQ then OUT, and it keeps only the first 9
    /// survivors, positions 0 to 8.
    /// </summary>
    private void DbgGetAllMagicOriginEX_F()
    {
        CHAR.CharaData charaData = GameManager.Ins.GetSaveData().charaDatas[0];
        charaData.PlayerData.currentLacryma.MagicList.Clear();
        int preUid = 0;
        int i = 0;
        foreach (var magic in GameManager.Ins.magicMaster.MAGICs.OrderBy(m => m.SEQ).ThenBy(m => m.OUT))
        {
            if (magic.eCHARAID != charaData.PlayerData.eCHARAID)
            {
                Debug.Log("*-----キャラのでもないし、ノンでもないで除外されました" + magic.ID.ToString());
                continue;
            }
            if (magic.ID.ToString().Contains("Strike") || magic.ID.ToString().Contains("Dance"))
            {
                Debug.Log("*-----キャラのでもないし、ノンでもないで除外されました" + magic.ID.ToString());
                continue;
            }
            MAGIC.MagicSlotData magicSlotData = new MAGIC.MagicSlotData();

            if (preUid == 0)
            {
                //カースを考慮しないといけない。　UIDは0固定
                magicSlotData.UID = 0;
                preUid++;
            }
            else
            {
                magicSlotData.UID = charaData.PlayerData.GetMagicUid();
            }
            // The limit is checked before adding, so after 9 additions i is 9 and the tenth
            // survivor breaks the loop.
            if (i > 8)
            {
                break;
            }
            i++;
            magicSlotData.ExMagic = new MAGIC.ExMagic();
            magicSlotData.EMAGICID = magic.ID;
            magicSlotData.NewFlg = true;
            _saveData.SetMagic(charaData.PlayerData.currentLacryma, magicSlotData);
        }
    }

    /// <summary>
    /// Takes survivors at positions 9 to 15 of the same SEQ/OUT order, 7 magics, each with its
    /// position as UID.
    /// </summary>
    private void DbgGetAllMagicOriginEX_C()
    {
        CHAR.CharaData charaData = GameManager.Ins.GetSaveData().charaDatas[0];
        charaData.PlayerData.currentLacryma.MagicList.Clear();
        int preUid = 0;
        int i = 0;
        foreach (var magic in GameManager.Ins.magicMaster.MAGICs.OrderBy(m => m.SEQ).ThenBy(m => m.OUT))
        {
            if (magic.eCHARAID != charaData.PlayerData.eCHARAID)
            {
                Debug.Log("*-----キャラのでもないし、ノンでもないで除外されました" + magic.ID.ToString());
                continue;
            }
            if (magic.ID.ToString().Contains("Strike") || magic.ID.ToString().Contains("Dance"))
            {
                Debug.Log("*-----キャラのでもないし、ノンでもないで除外されました" + magic.ID.ToString());
                continue;
            }
            MAGIC.MagicSlotData magicSlotData = new MAGIC.MagicSlotData();

            if (preUid == 0)
            {
                //カースを考慮しないといけない。　UIDは0固定
                magicSlotData.UID = 0;
                preUid++;
            }
            else
            {
                // i equals the survivor's position here, because it advances for every survivor
                // until the break.
                magicSlotData.UID = i;
            }
            // Positions 0 to 8 are skipped. At position 9, i becomes 10 and the magic is added; at
            // position 16, i becomes 17 and the check below stops the loop.
            if (i < 9)
            {
                i++;
                continue;
            }
            else
            {
                i++;
            }
            if (i > 16)
            {
                break;
            }
            magicSlotData.ExMagic = new MAGIC.ExMagic();
            magicSlotData.EMAGICID = magic.ID;
            magicSlotData.NewFlg = true;
            _saveData.SetMagic(charaData.PlayerData.currentLacryma, magicSlotData);
        }
    }

    /// <summary>
    /// Takes every survivor from position 16 onward of the same order, with no upper limit, each
    /// with its position as UID.
    /// </summary>
    private void DbgGetAllMagicOriginEX_B()
    {
        CHAR.CharaData charaData = GameManager.Ins.GetSaveData().charaDatas[0];
        charaData.PlayerData.currentLacryma.MagicList.Clear();
        int preUid = 0;
        int i = 0;
        foreach (var magic in GameManager.Ins.magicMaster.MAGICs.OrderBy(m => m.SEQ).ThenBy(m => m.OUT))
        {
            if (magic.eCHARAID != charaData.PlayerData.eCHARAID)
            {
                Debug.Log("*-----キャラのでもないし、ノンでもないで除外されました" + magic.ID.ToString());
                continue;
            }
            if (magic.ID.ToString().Contains("Strike") || magic.ID.ToString().Contains("Dance"))
            {
                Debug.Log("*-----キャラのでもないし、ノンでもないで除外されました" + magic.ID.ToString());
                continue;
            }
            MAGIC.MagicSlotData magicSlotData = new MAGIC.MagicSlotData();

            if (preUid == 0)
            {
                //カースを考慮しないといけない。　UIDは0固定
                magicSlotData.UID = 0;
                preUid++;
            }
            else
            {
                magicSlotData.UID = i;
            }
            // Positions 0 to 15 are skipped; from 16 onward each magic is added with UID 16, 17,
            // and so on.
            if (i < 16)
            {
                i++;
                continue;
            }
            else
            {
                i++;
            }
            magicSlotData.ExMagic = new MAGIC.ExMagic();
            magicSlotData.EMAGICID = magic.ID;
            magicSlotData.NewFlg = true;
            _saveData.SetMagic(charaData.PlayerData.currentLacryma, magicSlotData);
        }
    }

    /// <summary>
    /// Replaces the first character's list with all CH_Other magic that is not hidden in the
    /// library, sorted by SEQ then OUT.
    /// </summary>
    private void DbgGetAllMagicOriginEX_SUMMON()
    {
        CHAR.CharaData charaData = GameManager.Ins.GetSaveData().charaDatas[0];
        charaData.PlayerData.currentLacryma.MagicList.Clear();
        int i = 0;
        foreach (var magic in GameManager.Ins.magicMaster.MAGICs.Where(m => m.eCHARAID == CHAR.ECHARAID.CH_Other && m.LIBRARY_HIDDEN_FLG == false).OrderBy(m => m.SEQ).ThenBy(m => m.OUT))
        {
            MAGIC.MagicSlotData magicSlotData = new MAGIC.MagicSlotData();

            // UIDs simply count from 0 in sort order. GetMagicUid is not used, so the first entry
            // gets UID 0 the same way as in the other methods.
            magicSlotData.UID = i;
            i++;

            magicSlotData.ExMagic = new MAGIC.ExMagic();
            magicSlotData.EMAGICID = magic.ID;
            magicSlotData.NewFlg = true;
            _saveData.SetMagic(charaData.PlayerData.currentLacryma, magicSlotData);
        }
    }
}
