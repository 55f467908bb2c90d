/*
 * Restores a saved dungeon run and rebuilds the dungeon map from master data. ResumeInit reads the
 * save, caches masters and UI objects, reseeds CALBETECRandom and replays its draw count. It then
 * branches on the saved resume type into the dungeon view, a battle, a cut scene or a bonfire. The
 * battle and cut-scene paths await a UniTaskCompletionSource that they pass to
 * ResumeBattleDungeonInit. The win, escape, lose and cut-scene end events are rebuilt here so that
 * they lead back into the resume handlers. LoadingMapData copies a master map's rooms, changes
 * some room types at random, and then positions the rooms relative to the player through
 * CreateAllViewRoomData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using CHAR;
using QUEST;
using DUNGEON;
using BDUI;
using TMPro;
using CUT;
using AUDIO;
using DIFF;
using EV;
using UnityEngine.Events;
using Controller;

using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UniRx;
using DG.Tweening;

namespace DUNGEON
{
    public partial class DungeonManager
    {
        /// <summary>
        /// Puts every room into _ViewroomDatas, sets each room's DrawPos relative to the player,
        /// clears its DrawFlag, and then hands off to CreateViewRoomPrefab with the same wait and
        /// completion source.
        /// </summary>
        private void CreateAllViewRoomData(Vector2 PlayerPos, float wait = 0f, UniTaskCompletionSource completionSource = null)
        {
            // Clearing before AddRange keeps a repeat call from appending a second copy of every
            // room.
            _ViewroomDatas.Clear();
            _ViewroomDatas.AddRange(_DungeonRoomDatas);
            _ViewroomDatas.ForEach(vrd =>
            {
                Debug.Log("currentPlayerPos:" + PlayerPos.ToString());
                Debug.Log("RoomID:" + vrd.Id.ToString());
                // The int casts truncate toward zero before subtracting. For example, room Id
                // (3,1) with the player at (2.7,4) gives (3-2, 1-4) = (1,-3).
                int newPosX = (int)vrd.Id.x - (int)PlayerPos.x;
                int newPosY = (int)vrd.Id.y - (int)PlayerPos.y;
                Debug.Log("newpos_x x:" + newPosX + " newpos_y y:" + newPosY);
                vrd.DrawPos = new Vector2(newPosX, newPosY);
                Debug.Log("new DrawPos x:" + vrd.DrawPos.x + " DrawPos y:" + vrd.DrawPos.y);
                vrd.DrawFlag = false;
            });
            CreateViewRoomPrefab(wait, completionSource);
        }

        /// <summary>
        /// Coroutine that rebuilds _DungeonRoomDatas from the master map chosen by mAPID, changes
        /// room types at random, and then draws the view.
        /// </summary>
        private IEnumerator LoadingMapData(Vector2 PlayerPos, UniTaskCompletionSource completionSource, EQUESTTYPE eQUESTTYPE, MAPDATA.MAPID mAPID)
        {
            _DungeonRoomDatas.Clear();
            MAPDATA.MapData masterMapData = GameManager.Ins.mapDataMaster.MapDatas.Find(md => md.ID == mAPID);
            // With no master map for mAPID, it logs and ends before CreateAllViewRoomData runs, so
            // _DungeonRoomDatas stays empty from the Clear above.
            if (masterMapData == null)
            {
                Debug.LogError("Quest Maset-QuestDitaleのMAPIDの指定に誤りがあります。");
                yield break;
            }

            // A new MapData and list are built from Clone results, so the list given to
            // _DungeonRoomDatas is not the master's list object.
            MAPDATA.MapData mapData = new MAPDATA.MapData();
            mapData.roomDatas = new List<RoomData>();
            mapData.ID = masterMapData.ID;
            foreach (RoomData roomData in masterMapData.roomDatas)
            {
                mapData.roomDatas.Add(roomData.Clone());
            }

            _DungeonRoomDatas = new List<RoomData>(mapData.roomDatas);
            // With no DUNGEONSELECTPRMs, the quest-type passes in ChangeRandomRoomLodingMap decide
            // room types; otherwise ChangeRandomRoom and SetTerrainEffectRoom do.
            // ChangeRoomEventForced runs after either branch.
            if (_quest.DUNGEONSELECTPRMs.Count == 0)
            {
                ChangeRandomRoomLodingMap(eQUESTTYPE);
            }
            else
            {
                ChangeRandomRoom();
                SetTerrainEffectRoom();
            }
            ChangeRoomEventForced();
            CreateAllViewRoomData(PlayerPos, _systemVariableMaster.ScreenDungeon.WaitDropMapWait_LoadingMapSolo, completionSource);
        }

        /// <summary>
        /// Each pass converts at most one room and then breaks. The room at Id (0,0) is never
        /// converted. CALBETECRandom.Range(0, 10) &gt; 5 succeeds on 6 to 9 (4 in 10), and &gt; 7
        /// succeeds on 8 or 9 (2 in 10). The passes run in order, so a room converted by one pass
        /// can match a later pass. For example, an ENEMY created from LACRIMA can become LACRIMA
        /// again or ENEMY_ELITE.
        /// </summary>
        private void ChangeRandomRoomLodingMap(EQUESTTYPE eQUESTTYPE)
        {
            // The tutorial returns before any CALBETECRandom draw, so none of this method's draws
            // count toward the saved RandomCount.
            if (IsTutorial())
            {
                return;
            }

            foreach (RoomData roomData in _DungeonRoomDatas)
            {
                // Because && short-circuits, Range is drawn only for non-origin LACRIMA rooms
                // reached before a success. The number of draws therefore depends on room order
                // and types.
                if (roomData.eROOMTYPE == EROOMTYPE.LACRIMA && roomData.Id != Vector2.zero && CALBETECRandom.Range(0, 10) > 5)
                {
                    roomData.eROOMTYPE = EROOMTYPE.ENEMY;
                    break;
                }
            }
            foreach (RoomData roomData in _DungeonRoomDatas)
            {
                if (roomData.eROOMTYPE == EROOMTYPE.ENEMY && roomData.Id != Vector2.zero && CALBETECRandom.Range(0, 10) > 5)
                {
                    roomData.eROOMTYPE = EROOMTYPE.LACRIMA;
                    break;
                }
            }
            foreach (RoomData roomData in _DungeonRoomDatas)
            {
                if (roomData.eROOMTYPE == EROOMTYPE.ENEMY && roomData.Id != Vector2.zero && CALBETECRandom.Range(0, 10) > 7)
                {
                    roomData.eROOMTYPE = EROOMTYPE.ENEMY_ELITE;
                    break;
                }
            }
            // No chance gates entry here, so the first non-origin LACRIMA left always converts: to
            // EVENT on a roll of 6 to 9, otherwise to ITEM_SELECT.
            foreach (RoomData roomData in _DungeonRoomDatas)
            {
                if (roomData.eROOMTYPE == EROOMTYPE.LACRIMA && roomData.Id != Vector2.zero)
                {
                    Debug.Log("ランダムパネル：LACRIMA→ITEM_SELECT 抽選成功");
                    if (CALBETECRandom.Range(0, 10) > 5)
                    {
                        roomData.eROOMTYPE = EROOMTYPE.EVENT;
                    }
                    else
                    {
                        roomData.eROOMTYPE = EROOMTYPE.ITEM_SELECT;
                    }
                    break;
                }
            }

            // Extra passes run for QS_LABYRINTH_EN, or for QS_LABYRINTH above three stars. A
            // StarNum of 4 qualifies; 3 takes the else branch.
            if (_quest.ID == EQUESTID.QS_LABYRINTH_EN
                || (_quest.ID == EQUESTID.QS_LABYRINTH && _saveData.tmpQuestData.Difficulty.StarNum > 3))
            {
                foreach (RoomData roomData in _DungeonRoomDatas)
                {
                    if (roomData.eROOMTYPE == EROOMTYPE.LACRIMA && roomData.Id != Vector2.zero && CALBETECRandom.Range(0, 10) > 5)
                    {
                        Debug.Log("ランダムパネル：LACRIMA→ITEM_SELECT 抽選成功");
                        roomData.eROOMTYPE = EROOMTYPE.ITEM_SELECT;
                        break;
                    }
                }
                foreach (RoomData roomData in _DungeonRoomDatas)
                {
                    if (roomData.eROOMTYPE == EROOMTYPE.LACRIMA && roomData.Id != Vector2.zero && CALBETECRandom.Range(0, 10) > 5)
                    {
                        Debug.Log("ランダムパネル：LACRIMA→ITEM_SELECT 抽選成功");
                        roomData.eROOMTYPE = EROOMTYPE.ITEM_SELECT_REPLACE;
                        break;
                    }
                }
                // No roll here: the first non-origin ITEM_SELECT, including one just made by the
                // pass at 135, becomes ITEM_SELECT_REPLACE.
                foreach (RoomData roomData in _DungeonRoomDatas)
                {
                    if (roomData.eROOMTYPE == EROOMTYPE.ITEM_SELECT && roomData.Id != Vector2.zero)
                    {
                        Debug.Log("ランダムパネル：LACRIMA→ITEM_SELECT 抽選成功");
                        roomData.eROOMTYPE = EROOMTYPE.ITEM_SELECT_REPLACE;
                        break;
                    }
                }
                foreach (RoomData roomData in _DungeonRoomDatas)
                {
                    // _currentFloor >= 2 is checked before the roll, so on floor 1 no draw is made
                    // in this pass.
                    if (roomData.eROOMTYPE == EROOMTYPE.LACRIMA && roomData.Id != Vector2.zero && _currentFloor >= 2 && CALBETECRandom.Range(0, 10) > 7)
                    {
                        Debug.Log("ランダムパネル：LACRIMA→ITEM_SELECT 抽選成功");
                        roomData.eROOMTYPE = EROOMTYPE.EVENT_LACRIMA_CRUSH_TIMING;
                        return;
                    }
                }
            }
            else
            {
                // Other quests get one more 4-in-10 chance of turning a non-origin LACRIMA into
                // ITEM_SELECT.
                foreach (RoomData roomData in _DungeonRoomDatas)
                {
                    if (roomData.eROOMTYPE == EROOMTYPE.LACRIMA && roomData.Id != Vector2.zero && CALBETECRandom.Range(0, 10) > 5)
                    {
                        Debug.Log("ランダムパネル：LACRIMA→ITEM_SELECT 抽選成功");
                        roomData.eROOMTYPE = EROOMTYPE.ITEM_SELECT;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Counts every NG entry down one step and drops those that reach exactly 0. An entry at 1
        /// is removed after one call. An entry already at 0 or below goes negative and stays in the
        /// list.
        /// </summary>
        public void ProgressRoomEventNGList()
        {
            foreach (NgRoomType ngRoomType in _ngRoomEvent)
            {
                ngRoomType.steps--;
            }
            _ngRoomEvent.RemoveAll(ev => ev.steps == 0);
        }

        /// <summary>
        /// Entry point for resuming. ReadSaveData must run first because every field set below
        /// comes from _saveData. Being async void, it returns to its caller at the first await, in
        /// the battle and cut-scene cases.
        /// </summary>
        public async void ResumeInit(DungeonManager_In dungeonManager_In)
        {
            GameManager.Ins.SwithcDepth(false);
            ReadSaveData();
            _dungeonManager_In = dungeonManager_In;
            _currentFloor = _saveData.currentDungeon.CurrentFloor;

            eQUESTID = _saveData.currentDungeon.qUESTID;

            _quest = GameManager.Ins.questMaster.Quests.Find(qu => qu.ID == eQUESTID);
            // Runs after _quest is set, since it searches _quest's details for the entry whose
            // FloorNumber equals GetQuestDetaleIndex().
            CurrentQuestDetails = _quest.QUESTDETAILs.Find(qd => qd.FloorNumber == GetQuestDetaleIndex());

            eDIRECTION = _saveData.currentDungeon.eDIRECTION;


            _currentPlayerSteps = _saveData.currentDungeon.StepCount;
            _DungeonRoomDatas = _saveData.currentDungeon.RoomDatas;
            _currenteROOMTYPE = _saveData.currentDungeon.CURRENT_ROOMTYPE;
            // A null ProhibitConsecutive in the save leaves the current _prohibitConsecutive as it
            // is.
            if (_saveData.currentDungeon.ProhibitConsecutive != null)
            {
                _prohibitConsecutive = _saveData.currentDungeon.ProhibitConsecutive;
            }

            eDUNGEONID = _saveData.currentDungeon.eDUNGEONID;

            _systemVariableMaster = GameManager.Ins.systemVariableMaster;
            _dungeonVariable = _systemVariableMaster.ScreenDungeon;
            _mainCameraObject = GameManager.Ins.mainCameraObject;
            _uiCameraObject = GameManager.Ins.uiCameraObject;
            _roomEventMaster = GameManager.Ins.roomEventMaster;
            _screenBDUI = BDUIManager.Ins.gameObject;
            _bDUiCharaStatus = BDUIManager.Ins.GetUIObject(EUIOBJ.CHARASTATUS);
            _bDUiItem = BDUIManager.Ins.GetUIObject(EUIOBJ.ITEM);
            _bDUILacrima = BDUIManager.Ins.GetUIObject(EUIOBJ.LACRIMA);
            _bDUINavigate = BDUIManager.Ins.GetUIObject(EUIOBJ.NAVI);
            _bDUIMenu = BDUIManager.Ins.GetUIObject(EUIOBJ.MENU);
            _bDUIINFO = BDUIManager.Ins.GetUIObject(EUIOBJ.DUNGEONINFO);
            _bDUILantern = BDUIManager.Ins.GetUIObject(EUIOBJ.LANTERN);
            _bDUIAmulet = BDUIManager.Ins.GetUIObject(EUIOBJ.AMULET);
            _bDUIItemManager = BDUIItemManager.Ins;
            _bDUICameraControl = BDUIManager.Ins.GetUIObject(EUIOBJ.CAMERA);

            _bDUINavigate.GetComponent<NAVI.BDUINavigateManager>().GetOpenNaviButtonObject().GetButton().RemoveAllAndAddListener(() => OpenBDUINavigate(-1));

            _bDUICameraControl.GetComponent<CAM.BDUICameraControlManager>().GetPanButtonObject().GetButton().RemoveAllAndAddListener(() => StartPanCameraControl());
            CameraInit();
            ResumeIniCharaInit();
            InitInput();

            Debug.Log("GetRanDomPlayerPos Random.Range  Seed値" + _saveData.tmpQuestData.RandomSeed);
            // Reseeding and then replaying the saved draw count puts CALBETECRandom back at the
            // position it had when the run was saved, so later room and battle draws repeat the
            // saved sequence. Both steps must run before anything below calls CALBETECRandom, or the
            // replayed sequence shifts.
            CALBETECRandom.SetSeed(_saveData.tmpQuestData.RandomSeed);
            Debug.Log("GetRanDomPlayerPos Random.Range  RandomCount" + _saveData.tmpQuestData.RandomCount);
            // RandomCount has to match the number of CALBETECRandom calls made since the seed was set.
            // Any added or removed draw before a save changes every draw after a resume.
            CALBETECRandom.ReproduceRandom(_saveData.tmpQuestData.RandomCount);

            // ダンジョンマップ表示のギミック無効
            UtilityManager.Ins.EnableDungeonPointer(false);
            UtilityManager.Ins.AwayPointer();

            // Shared by the BATTLE and CUT_BATTLE cases. ResumeBattleDungeonInit receives it, and
            // the case waits on its Task before opening the battle or cut scene.
            UniTaskCompletionSource completionSource = new UniTaskCompletionSource();

            //最後のデータによって再開の方法を変える。
            switch (_saveData.eRESUME_TYPE)
            {
                // The DUNGEON case returns, so TimerManager.SetStart below is not reached on this
                // path. The reward screen is resumed only when CurrentLantan is nonzero.
                case ERESUME_TYPE.DUNGEON:
                    ResumeDungeonInit();
                    if (_saveData.currentDungeon.CurrentLantan != 0)
                    {
                        ResumeReward();
                    }
                    return;
                // The cover stays on while the dungeon is rebuilt, and ResumeBattleInit turns it
                // off after opening the battle.
                case ERESUME_TYPE.BATTLE:
                    SetCover(true);
                    ResumeBattleDungeonInit(completionSource);

                    await completionSource.Task;
                    ResumeBattleInit();

                    break;
                // Same rebuild as BATTLE, but the REWARD UI is hidden before the saved cut scene
                // is reopened.
                case ERESUME_TYPE.CUT_BATTLE:
                    SetCover(true);
                    ResumeBattleDungeonInit(completionSource);
                    await completionSource.Task;

                    BDUIManager.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(false);
                    ResumeCutBattleInit();


                    break;

                case ERESUME_TYPE.BONFIER:
                    ResumeMinimumInit();
                    BonFireEvent();


                    break;

            }
            // Reached by the BATTLE, CUT_BATTLE and BONFIER cases, and by any resume type that no
            // case matches.
            TimerManager.Ins.SetStart();


        }


        /// <summary>
        /// Rebuilds the cut scene's end event from the saved end-event type and reopens the saved
        /// cut scene in resume mode. A type matched by no case leaves the event with no listeners.
        /// </summary>
        private void ResumeCutBattleInit()
        {
            CutSceneManager_in cutSceneManager_In = _saveData.currentDungeon.cutScrreenSave.cutSceneManager_In;
            UnityEvent cutEndEvent = new UnityEvent();

            switch (cutSceneManager_In.cUT_ENDEVENT_TYPE)
            {
                case CUT_ENDEVENT_TYPE.EVENT_END:
                    // The lambdas read fields such as _eventNum and CurrentQuestDetails when the
                    // event fires, not when the listener is added.
                    cutEndEvent.AddListener(() => ResumeEvent_End());
                    break;

                case CUT_ENDEVENT_TYPE.SET_FIRSTEND_EVENT_CHARA:
                    _dungeonCenarioFlg = true;
                    cutEndEvent.AddListener(() => SetFirstEndEvent(GetFirstCharaEvent()));
                    break;

                case CUT_ENDEVENT_TYPE.SET_FIRSTEND_EVENT_SUB:
                    cutEndEvent.AddListener(() => SetFirstEndEventSub(CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST, CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST_SUB));
                    break;
                case CUT_ENDEVENT_TYPE.SET_FIRSTEND_EVENT:
                    cutEndEvent.AddListener(() => SetFirstEndEvent(CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST));
                    break;

                case CUT_ENDEVENT_TYPE.LANTAN_END_EVENT:
                    cutEndEvent.AddListener(() => LantanEvent_End());
                    break;
                case CUT_ENDEVENT_TYPE.DUNGEON_QUEST_EVENT:
                    // Four listeners are added in this order: clear cut, result record, camera
                    // reset, guild screen.
                    cutEndEvent.AddListener(() => SetDiffiCultyClearCut());
                    cutEndEvent.AddListener(() => SetResultRecode(true));
                    cutEndEvent.AddListener(() => CameraInit());
                    cutEndEvent.AddListener(() => OpenGuildScreen());

                    break;
                case CUT_ENDEVENT_TYPE.DUNGEON_MUGEN_EVENT:
                    cutEndEvent.AddListener(() => SetPTAddEvent());

                    break;
            }

            // Replaces whatever EndEvent the saved input held with the event built above.
            cutSceneManager_In.EndEvent = cutEndEvent;
            cutSceneManager_In.ResumeFlg = true;
            // Input to this object's CanvasGroup is turned off before the cut scene opens.
            gameObject.GetComponent<CanvasGroup>().interactable = false;
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
            GameManager.Ins.OpenCutScene(cutSceneManager_In);
            SetCover(false);

        }

        /// <summary>
        /// Win handler for a resumed battle. It clears BattleResumeFlg, turns off the cinematic
        /// view, resets the camera, plays two sounds and opens the room's treasure chest.
        /// </summary>
        public void ResumeBattleWin(EROOMTYPE eROOMTYPE)
        {
            _saveData.BattleResumeFlg = false;
            CINEMA.CinematicUiManager.Ins.SetChinematic(false);
            CameraInit();
            AudioManager.Ins.PlaySE(AUDIO.ESE.se_btl_body_metal);
            AudioManager.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl);
            ResumeOpenTreasureChest(eROOMTYPE);
        }
        private void ResumeOpenTreasureChest(EROOMTYPE eROOMTYPE)
        {
            // The saved QuestDetails must hold an entry for eROOMTYPE, because DROPREWARD is read
            // from the Find result without a null check.
            QuestRoomTypeDetails tmpquestRoomTypeDetails = _saveData.currentDungeon.QuestDetails.eROOMTYPEs.Find(qrt => qrt.eROOMTYPE == eROOMTYPE);
            UnityEvent end = new UnityEvent();

            end.AddListener(() => ResumeEvent_End());
            bool suppliedFlg = false;
            // suppliedFlg is true only for the two ITEM_SELECT_REPLACE room types.
            if (eROOMTYPE == EROOMTYPE.ITEM_SELECT_REPLACE
                || eROOMTYPE == EROOMTYPE.ITEM_SELECT_REPLACE_RARE)
            {
                suppliedFlg = true;
            }
            UtilityManager.Ins.OpenTreasureChest(tmpquestRoomTypeDetails.DROPREWARD, end, tmpquestRoomTypeDetails.DROPREWARD.eRewardType, false, ECUTID.NONE, null, AMULET.EAMULETID.AM_NONE, ECHARAID.CH_None, suppliedFlg, false);
        }
        /// <summary>
        /// Reopens the saved battle in resume mode. Fresh UnityEvents replace any saved ones so
        /// that only the handlers below run.
        /// </summary>
        private void ResumeBattleInit()
        {
            BattleManager_In tmpbattleManager_In = _saveData.tmpBattleData.battleManager_In;

            tmpbattleManager_In.ResumeFlg = true;

            tmpbattleManager_In.WakeUpObject = gameObject;
            tmpbattleManager_In.WinEvent = new UnityEvent();
            tmpbattleManager_In.LoseEvent = new UnityEvent();
            tmpbattleManager_In.EscapeEvent = new UnityEvent();

            // _currenteROOMTYPE is read when the battle is won and decides which chest
            // ResumeOpenTreasureChest opens.
            tmpbattleManager_In.WinEvent.AddListener(() => ResumeBattleWin(_currenteROOMTYPE));
            tmpbattleManager_In.EscapeEvent.AddListener(() => ResumeBattleEscape());

            tmpbattleManager_In.LoseEvent.AddListener(() => FinishDungeon(false));

            GameManager.Ins.OpenBattleScreen(tmpbattleManager_In);

            // The dungeon object is deactivated once the battle screen is open.
            SetCover(false);
            gameObject.SetActive(false);

        }
        /// <summary>
        /// Escape does the same reset as a win but opens no chest and goes straight to
        /// ResumeEvent_End.
        /// </summary>
        private void ResumeBattleEscape()
        {
            _saveData.BattleResumeFlg = false;
            CINEMA.CinematicUiManager.Ins.SetChinematic(false);
            CameraInit();
            ResumeEvent_End();
        }

        /// <summary>
        /// Reopens a saved reward screen only when a resume record exists with at least one reward
        /// save.
        /// </summary>
        private void ResumeReward()
        {
            if (_saveData.currentDungeon.rewardSaveResume != null && _saveData.currentDungeon.rewardSaveResume.rewardSaves.Count > 0)
            {
                // The saved EndEvent is emptied, or created if null, so no saved listener fires
                // when the reward ends.
                if (_saveData.currentDungeon.rewardSaveResume.rewardManager_In.EndEvent != null)
                {
                    _saveData.currentDungeon.rewardSaveResume.rewardManager_In.EndEvent.RemoveAllListeners();
                }
                else
                {
                    _saveData.currentDungeon.rewardSaveResume.rewardManager_In.EndEvent = new UnityEvent();
                }


                _saveData.currentDungeon.rewardSaveResume.rewardManager_In.ResumeFlg = true;

                GameManager.Ins.OpenReward(_saveData.currentDungeon.rewardSaveResume.rewardManager_In);
            }

            // Checked separately from the block above, so the REWARD UI is shown whenever a reward
            // screen exists, even if this call did not open it.
            if (GameManager.Ins.GetRewardScreen() != null)
            {
                BDUIManager.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(true);
            }
        }

        /// <summary>
        /// Minimal setup used for the bonfire resume. It applies the battle post-processing
        /// profile, builds the UI, sets the title, restores lantern state and shortcuts, and resets
        /// the camera.
        /// </summary>
        private async void ResumeMinimumInit()
        {
            UpdateSaveData(ESAVETYPE.RESUME_DUNGEONSTART);
            _mainCameraObject.GetComponent<Volume>().enabled = true;
            GameManager.Ins.mainCameraObject.GetComponent<Volume>().profile = _systemVariableMaster.ScreenBattle.BattleProfile;

            GameManager.Ins.SwithcDepth(false);
            BDUIManager.Ins.SetBDUIDungeonScreen(_quest.ID);
            // One status canvas per saved character, by index. For example, three charaDatas build
            // canvases 0, 1 and 2.
            int tmpCharaNum = 0;
            foreach (CharaData chara in _saveData.charaDatas)
            {
                InitBcUICharaStatusCanvas(tmpCharaNum);
                tmpCharaNum++;
            }

            UpdateSaveData(ESAVETYPE.RESUME_DUNGEONSTART);

            BDUILacrimaManager.Ins.Init();
            BDUIItemManager.Ins.Init();

            BDUIDungeonInfoManager_in bDUIDungeonInfoManager_In = new BDUIDungeonInfoManager_in()
            {
                quest = _quest,
                floor = _currentFloor,
                difficulty = GameManager.Ins.difficultyMaster.Difficultys.Find(df => df.ID == _dungeonManager_In.eDEFFID).StarNum
            };

            BDUIDungeonInfoManager.Ins.SetTitle(bDUIDungeonInfoManager_In);

            ResumeInitLantan();

            DungeonShortCut();

            var cameraSize = GameManager.Ins.systemVariableMaster.MainCameraPrm.DungeonCameraSize;
            var cameraPosOffset = GameManager.Ins.systemVariableMaster.MainCameraPrm.CameraPosOffset;
            float tmp = _systemVariableMaster.ScreenDungeon.ResetWait;
            // The camera reset uses the ScreenDungeon ResetWait with the dungeon camera size and
            // position offset.
            BattleCameraManager.Ins.CameraReset(tmp, cameraSize, cameraPosOffset);
        }
    }
}
