/*
 * Rebuilds the dungeon screen when a saved run resumes, either on the map (ResumeDungeonInit) or
 * on return from a battle (ResumeBattleDungeonInit), and holds the dungeon tutorial hooks. Both
 * resume paths set up the camera Volume, HUD, lantern UI and title. They then call
 * ResumeDungeonFloorStart, which picks a room builder by GetEDungeonCreateType and completes a
 * UniTaskCompletionSource once that builder signals. Only after that await do they wire room
 * buttons, highlights and navigation, because those steps read RoomObj from the room data the
 * builders fill in. The tutorial methods rewire specific room buttons and open tutorial pages,
 * hiding the HUD while a page is open and restoring the previous UI selection when it closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using CHAR;
using QUEST;
using SYS;
using DIFF;
using DUN;
using CALBETEC.UI;
using ITEM;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.UI;
using TUT;
using static GameManager;
using static UtilityManager;
using CAM;
using AUDIO;
using BDUI;
using COMDATA;
using CALBETEC;
using static COMDATA.CommonData;
using LANTAN;

namespace DUNGEON
{
    public partial class DungeonManager:SingletonMonoBehaviour<DungeonManager>
    {
        #region ダンジョン中の再開処理

        /// <summary>
        /// Resumes a run on the dungeon map. Because it is async void, callers cannot await it and
        /// regain control at the first await while room wiring continues later.
        /// UpdateSaveData(RESUME_FLOORSTART) at the end therefore runs at once when CurrentLantan
        /// is zero or below, but only after the full room wiring otherwise.
        /// </summary>
        async void ResumeDungeonInit()
        {
            // Enables the Volume on _mainCameraObject; the next statement sets the battle profile
            // on the Volume of GameManager's mainCameraObject.
            _mainCameraObject.GetComponent<Volume>().enabled = true;
            SingletonMonoBehaviour<GameManager>.Ins.mainCameraObject.GetComponent<Volume>().profile =
                _systemVariableMaster.ScreenBattle.BattleProfile;
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);

            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIDungeonScreen(_quest.ID);

            // i counts the entries of _saveData.charaDatas so that one status canvas is built per
            // saved character; the loop variable itself is never read. Example: three saved
            // characters give InitBcUICharaStatusCanvas(0), (1) and (2).
            int i = 0;
            // 仲間の数だけ表示用UIオブジェクトを生成する
            foreach (var charaData in _saveData.charaDatas)
            {
                InitBcUICharaStatusCanvas(i);
                i++;
            }
            
            //保存データ更新
            UpdateSaveData(ESAVETYPE.RESUME_DUNGEONSTART);
            
            //ランタンSetActive
            SingletonMonoBehaviour<BDUILacrimaManager>.Ins.Init();
            
            // アイテム
            SingletonMonoBehaviour<BDUIItemManager>.Ins.Init();
            
            // difficulty is the StarNum of the difficulty master entry whose ID equals
            // _dungeonManager_In.eDEFFID, so a matching entry must exist for this lookup.
            var data = new BDUIDungeonInfoManager_in()
            {
                quest = _quest,
                floor = _currentFloor,
                difficulty = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find(df => df.ID == _dungeonManager_In.eDEFFID).StarNum,
            };
            SingletonMonoBehaviour<BDUIDungeonInfoManager>.Ins.SetTitle(data);
            
            ResumeInitLantan();
            
            // Size and offset come from GameManager's system variable master and the wait from
            // _systemVariableMaster.ScreenDungeon; CameraReset takes them in the order wait, size,
            // offset.
            float size = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.MainCameraPrm.DungeonCameraSize;
            Vector3 posOffset = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.MainCameraPrm.CameraPosOffset;
            float cameraResetWait = _systemVariableMaster.ScreenDungeon.ResetWait;
            SingletonMonoBehaviour<BattleCameraManager>.Ins.CameraReset(cameraResetWait, size, posOffset);

            // A CurrentLantan of zero or below skips rebuilding the room map here: the reward UI
            // is hidden and LantanEvent takes over. Any positive value rebuilds and rewires the
            // floor first.
            if (_saveData.currentDungeon.CurrentLantan <= 0)
            {
                // 遷移中に戦闘中だったら、再開のみ行う。
                SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(false);
                
                LantanEvent();
            }
            else
            {
                // ResumeDungeonFloorStart completes this source only after its room builder
                // signals. Awaiting it ensures RoomObj is set on the room data before
                // ConnectRoomInteractable and the room lookups below use it.
                UniTaskCompletionSource WaitcompletionSource = new UniTaskCompletionSource();
                //データ作成
                ResumeDungeonFloorStart(WaitcompletionSource);
                //ダンジョンビュー用
                await WaitcompletionSource.Task;

                // Runs after the await, so the room views exist when the player piece is dropped.
                DropPlayerCharaPiece();
                
                //ルーム移動に関するもの
                bool freeMoveFlg = false;
                // Every type except CreateRandamall calls ConnectRoomInteractable on CurrentPos
                // before a DisableRoomEvent variant. LoadingMapFree and LoadingMapFreeNeeded also
                // set freeMoveFlg, which SetRoomNavigation receives below. LoadingMapTeamNeeded
                // uses DisableRoomEventSolo, the same call as LoadingMapSolo.
                switch (GetEDungeonCreateType())
                {
                    //特定の進路のみ生成必要
                    case EDungeonCreateType.CreateNeeded:
                        
                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEvent(_saveData.currentDungeon.CurrentPos);
                        
                        break;
                    case EDungeonCreateType.LoadingMapFree:
                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEventTeamFree();
                        freeMoveFlg = true;
                        break;
                    case EDungeonCreateType.LoadingMap:
                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEventTeam();
                        break;
                    case EDungeonCreateType.LoadingMapSolo:
                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEventSolo();
                        break;
                    case EDungeonCreateType.LoadingMapTeamNeeded:
                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEventSolo();
                        break;
                    case EDungeonCreateType.LoadingMapFreeNeeded:
                        ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                        DisableRoomEventTeamFree();
                        freeMoveFlg = true;
                        break;
                    case EDungeonCreateType.CreateRandamall:
                        //移動方向がない為作成なし
                        break;
                }

                //前回の位置に光らせるもの--------
                if (eDIRECTION == EROOMCONNECT.NONE)
                {
                    // When eDIRECTION is NONE, the saved position itself gets OpenRoomFx. Any
                    // other direction skips this step.
                    OpenRoomFx(_saveData.currentDungeon.CurrentPos);
                }
             
                //画面側の制御
                SingletonMonoBehaviour<UtilityManager>.Ins.EnableDungeonPointer(true);
                // UtilityManager's DungeonScreenControl and this class's own DungeonScreenControl
                // are separate calls, and both are enabled here.
                SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(true);
                DungeonScreenControl(true);
                //EventSystemを有効化(iboolではボタンがすべて非活性
                EnableEventListerner(true);
                
                // The camera UI object is taken from the BDUIManager on _screenBDUI, and its pan
                // button is rebound to StartPanCameraControl.
                _bDUICameraControl = _screenBDUI.GetComponent<BDUIManager>().GetUIObject(EUIOBJ.CAMERA);
                
                GetButton(_bDUICameraControl.GetComponent<BDUICameraControlManager>().GetPanButtonObject()).
                    RemoveAllAndAddListener(() =>
                    {
                        StartPanCameraControl();
                    });
                _semFlg = false;
                
                //前回位置を中央に

                RoomData _TmpRoomdata = _DungeonRoomDatas.Find(dr => dr.Id == _saveData.currentDungeon.CurrentPos);
                
                // The room at CurrentPos must exist in _DungeonRoomDatas, because its Id is read
                // again by CurrentPanelFade below.
                SetRoomNavigation(_TmpRoomdata,freeMoveFlg);

                DungeonShortCut();

                //位置情報から上下左右の表示可能なmapUIすべて探してきて、表示を切る
                CurrentPanelFade(_TmpRoomdata.Id);

            }
            // Reached on both branches, so the floor-start save happens whether the map was
            // rebuilt or LantanEvent was called.
            UpdateSaveData(ESAVETYPE.RESUME_FLOORSTART);
        }

        /// <summary>
        /// Calls SetRanDomRoomUpdate on the second-to-last saved history position, but only when
        /// eDIRECTION is not NONE and HistoryPos holds at least two entries.
        /// </summary>
        void ResumeRoomEventUpdate()
        {
            //前回の位置に光らせるもの--------
            if (eDIRECTION == EROOMCONNECT.NONE)
            {
                return;
            };

            if (_saveData.currentDungeon.HistoryPos.Count < 2)
            {
                return;
            }
            
            // Example: HistoryPos [A, B, C] gives index 3 - 2 = 1, so room B is updated. With only
            // [A], the guard above returns first.
            int hisindex = _saveData.currentDungeon.HistoryPos.Count - 2;
            
            RoomData _TmpRoomdata = _DungeonRoomDatas.Find(dr => dr.Id == _saveData.currentDungeon.HistoryPos[hisindex]);
            
            SetRanDomRoomUpdate(_TmpRoomdata.Id);
        }

        /// <summary>
        /// Treats the second-to-last history room as the previous room. It closes that room and
        /// each of its neighbours except currentPos, then stops currentPos's own effect and lights
        /// each neighbour of currentPos other than the previous room. The guards match
        /// ResumeRoomEventUpdate. When called from ResumeBattleDungeonInit, currentPos is
        /// ReverseRoomData(eDIRECTION).Id rather than the saved CurrentPos.
        /// </summary>
        void ResumeDisableRoomEvent(Vector2 currentPos)
        {
            //前回光らせるを消すもの
            
            //前回の位置に光らせるもの--------
            if (eDIRECTION == EROOMCONNECT.NONE)
            {
                return;
            };

            if (_saveData.currentDungeon.HistoryPos.Count < 2)
            {
                return;
            }
            
            int hisindex = _saveData.currentDungeon.HistoryPos.Count - 2;
            
            // A room with the history Id must exist, because its RoomObj is used right away.
            RoomData _TmpRoomdata = _DungeonRoomDatas.Find(dr => dr.Id == _saveData.currentDungeon.HistoryPos[hisindex]);
            
            // 使用したオブジェクトを探してくる。
            SingletonMonoBehaviour<UtilityManager>.Ins.DisableEventListener(_TmpRoomdata.RoomObj);
            //ゴールにしたマスに対して
            _TmpRoomdata.RoomObj.GetComponent<Button>().onClick.RemoveAllListeners();
            // Click listeners are removed and CanvasGroup.interactable is set false before
            // PreCloseRoom, so the previous room no longer responds to clicks.
            _TmpRoomdata.RoomObj.GetComponent<CanvasGroup>().interactable = false;
            _TmpRoomdata.RoomObj.GetComponent<DungeonRoomManager>().PreCloseRoom();
            
            // Neighbours equal to currentPos are skipped, so that room keeps its state. Example:
            // if the previous room links to X, Y and currentPos, only X and Y are closed, cleared
            // and made non-interactable.
            foreach (var connect in _TmpRoomdata.connectRooms)
            {
                //ゴールに繋がっている部屋かつ、CurrentPosに繋がっている部屋と同じものでない場合に
                if(currentPos != connect.ConnectRoomid)
                {
                    RoomData _connectRoom = _DungeonRoomDatas.Find(rd => rd.Id == connect.ConnectRoomid);
                
                    //使用不可にする
                    _connectRoom.RoomObj.GetComponent<DungeonRoomManager>().CloseRoom();
                
                    _connectRoom.RoomObj.GetComponent<Button>().onClick.RemoveAllListeners();
                    _connectRoom.RoomObj.GetComponent<CanvasGroup>().interactable = false;
                }
            }
            
            //光らせるを消す処理----------
            RoomData _CurrenPosRoom = _DungeonRoomDatas.Find(rd => rd.Id == currentPos);
            _CurrenPosRoom.RoomObj.GetComponent<DungeonRoomManager>().StopOpenRoomFx();
            
            //CurrentPosに繋がっていて戻る為のデータのものを解除
            foreach (ConnectRoom connect in _CurrenPosRoom.connectRooms)
            {
                // Skipping the previous room's Id keeps it from being lit again. Every other
                // neighbour of currentPos gets OpenRoomFx.
                if (_TmpRoomdata.Id != connect.ConnectRoomid)
                {
                    RoomData _connectRoom = _DungeonRoomDatas.Find(rd => rd.Id == connect.ConnectRoomid);
                    _connectRoom.RoomObj.GetComponent<DungeonRoomManager>().OpenRoomFx();
                }
            }
        }
        
        /// <summary>
        /// Resumes after a battle. It completes uniTaskCompletion on every exit, including the
        /// early return when there is no room data. The setup matches ResumeDungeonInit, but it
        /// passes true to ResumeDungeonFloorStart and then replays the pending room shift.
        /// </summary>
        async void ResumeBattleDungeonInit(UniTaskCompletionSource uniTaskCompletion)
        {
            _mainCameraObject.GetComponent<Volume>().enabled = true;
            SingletonMonoBehaviour<GameManager>.Ins.mainCameraObject.GetComponent<Volume>().profile =
                _systemVariableMaster.ScreenBattle.BattleProfile;
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
            
            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIDungeonScreen(_quest.ID);
            
            int i = 0;
            // 仲間の数だけ表示用UIオブジェクトを生成する
            foreach (var charaData in _saveData.charaDatas)
            {
                InitBcUICharaStatusCanvas(i);
                i++;
            }
            
            //保存データ更新
            UpdateSaveData(ESAVETYPE.RESUME_DUNGEONSTART);
            
            //ランタンSetActive
            SingletonMonoBehaviour<BDUILacrimaManager>.Ins.Init();
            
            // アイテム
            SingletonMonoBehaviour<BDUIItemManager>.Ins.Init();

            var data = new BDUIDungeonInfoManager_in()
            {
                quest = _quest,
                floor = _currentFloor,
                difficulty = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find(df => df.ID == _dungeonManager_In.eDEFFID).StarNum,
            };
            SingletonMonoBehaviour<BDUIDungeonInfoManager>.Ins.SetTitle(data);
            
            ResumeInitLantan();
            
            float size = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.MainCameraPrm.DungeonCameraSize;
            Vector3 posOffset = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.MainCameraPrm.CameraPosOffset;
            float cameraResetWait = _systemVariableMaster.ScreenDungeon.ResetWait;

            SingletonMonoBehaviour<BattleCameraManager>.Ins.CameraReset(cameraResetWait,size, posOffset);

            //初期生成Flg
            if (_DungeonRoomDatas == null || _DungeonRoomDatas.Count == 0)
            {
                // With no room data there is nothing to draw. It signals and returns before
                // ResumeDungeonFloorStart, so RESUME_FLOORSTART is not saved and _tmpRoomObject is
                // left unchanged, although RESUME_DUNGEONSTART has already been saved above.
                uniTaskCompletion.TrySetResult();
                return;
            }
            
            // The true argument reaches only ResumeCreateNeeded, which then starts the view from
            // the room reverse of eDIRECTION.
            UniTaskCompletionSource WaitcompletionSource = new UniTaskCompletionSource();
            //データ作成
            ResumeDungeonFloorStart(WaitcompletionSource, true);
            
            //ビュー生成の確認
            await WaitcompletionSource.Task;

            // Runs after the awaited build, so the room views exist when the player piece is
            // dropped.
            DropPlayerCharaPiece();
                
            // CreateNeeded, LoadingMapTeamNeeded and LoadingMapFreeNeeded share one body through
            // empty case labels. All drawn rooms are shifted once in eDIRECTION with speed 0, and
            // BattleResumeFlg is set, so a later pass with the flag already true skips the shift.
            // LoadingMap, LoadingMapSolo and LoadingMapFree have no label here and do nothing.
            switch (GetEDungeonCreateType())
            {
                //開始地点特殊ルートが生成される場合ルートを作成
                case EDungeonCreateType.CreateNeeded:
                    //対象が見えてかつクリックすると・・・　リターンのみとする
                case EDungeonCreateType.LoadingMapTeamNeeded:
                    //マルチプレイ対象が見えるが、クリックは問題ないのでその対応  
                case EDungeonCreateType.LoadingMapFreeNeeded:
                    //必須の道があるFREE移動
                    if (!_saveData.BattleResumeFlg)
                    {
                        MoveRoomResume(eDIRECTION, 0f);
                        _saveData.BattleResumeFlg = true;
                    }
                    break;
                case EDungeonCreateType.CreateRandamall:
                    //特定の進路が存在しない場合
                    break;
            }


            // For CreateNeeded, the current room's links are connected, and ResumeDisableRoomEvent
            // then closes the previous room and moves the highlight around the room reverse of
            // eDIRECTION. Every LoadingMap type only refreshes the previous room through
            // ResumeRoomEventUpdate.
            switch (GetEDungeonCreateType())
            {
                    
                //特定の進路のみ生成必要
                case EDungeonCreateType.CreateNeeded:
                    Vector2 reverseRoomData = ReverseRoomData(eDIRECTION).Id;
                    ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
                    ResumeDisableRoomEvent(reverseRoomData);
                    break;
                //クリア済みだが同じ処理を踏む
                case EDungeonCreateType.LoadingMap:
                case EDungeonCreateType.LoadingMapSolo:
                case EDungeonCreateType.LoadingMapFree:
                case EDungeonCreateType.LoadingMapTeamNeeded:
                case EDungeonCreateType.LoadingMapFreeNeeded:
                    //ランダムの場所があったら更新する。
                    ResumeRoomEventUpdate();
                    break;
                case EDungeonCreateType.CreateRandamall:
                    //移動方向がない為作成なし
                    break;
            }

            // _tmpRoomObject becomes the RoomObj of the saved CurrentPos room, which is set only
            // after the awaited build.
            _tmpRoomObject =  _DungeonRoomDatas.Find(dr => dr.Id == _saveData.currentDungeon.CurrentPos).RoomObj;
            
            UpdateSaveData(ESAVETYPE.RESUME_FLOORSTART);
            
            // TrySetResult returns false instead of throwing if the source was already completed.
            uniTaskCompletion.TrySetResult();
        }
        
        //--------------------------

        void MoveRoomResume(EROOMCONNECT eROOMCONNECT,float movespeed)
        {
            // Shifts every room with DrawFlag set by a fixed offset for the direction; N and S are
            // opposites, as are E and W. Example: N moves each drawn room by (-60, -30) and S by
            // (60, 30). NONE, or any value without a case, moves nothing.
            Vector2 North = new Vector2(-60, -30);
            Vector2 East = new Vector2(-60, 30);
            Vector2 West = new Vector2(60, -30);
            Vector2 South = new Vector2(60, 30);

            foreach (RoomData data in _DungeonRoomDatas)
            {
                if (data.DrawFlag)
                {
                    switch (eROOMCONNECT)
                    {
                        case EROOMCONNECT.N:
                            data.RoomObj.gameObject.GetComponent<DungeonRoomManager>().MoveRoom(North,movespeed);
                            break;
                        case EROOMCONNECT.E:
                            data.RoomObj.gameObject.GetComponent<DungeonRoomManager>().MoveRoom(East,movespeed);
                            break;
                        case EROOMCONNECT.W:
                            data.RoomObj.gameObject.GetComponent<DungeonRoomManager>().MoveRoom(West,movespeed);
                            break;
                        case EROOMCONNECT.S:
                            data.RoomObj.gameObject.GetComponent<DungeonRoomManager>().MoveRoom(South,movespeed);
                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Logs, waits the given number of milliseconds with Task.Delay from
        /// System.Threading.Tasks, and logs again. A value of -1 waits indefinitely, and any other
        /// negative value throws.
        /// </summary>
        async Task Wait(int wait)
        {
            Debug.Log("Dungeon floor start");
            
            await Task.Delay(wait);
            Debug.Log("Dungeon floor complete");
        }

        void ResumeInitLantan()
        {
            SingletonMonoBehaviour<BDUILantanManager>.Ins.Init();
        }

        /// <summary>
        /// Adds each saved amulet to the amulet UI in saved order; an empty currentAmulet adds
        /// nothing.
        /// </summary>
        void ResumeIniCharaInit()
        {
            foreach (var item in _saveData.currentAmulet)
            {
                SingletonMonoBehaviour<BDUIAmuletManager>.Ins.AddAmulet(item);
            }
        }

        
//①初期処理--------------------------------------------------
        async void ResumeDungeonFloorStart(UniTaskCompletionSource uniTaskCompletion,bool BattleFlg = false)
        {
            // Plays the floor BGM and starts the room builder chosen by the create type. The
            // caller's source completes only after the builder completes _CreatecompletionSource,
            // so the caller's await depends on that builder signalling.
            UniTaskCompletionSource _CreatecompletionSource = new UniTaskCompletionSource();

            // A quest-detail BGM of NONE falls back to the quest's own BGM. In both cases the
            // chosen track is kept in _backUpBGM and GameManager.KEEPEBGM.
            if (CurrentQuestDetails.BGM == EBGM.NONE)
            {
                _backUpBGM = _quest.BGM;
                SingletonMonoBehaviour<AudioManager>.Ins.PlayBGM(_quest.BGM);
                GameManager.Ins.KEEPEBGM = _quest.BGM;
            }
            else
            {
                _backUpBGM = CurrentQuestDetails.BGM;
                SingletonMonoBehaviour<AudioManager>.Ins.PlayBGM(CurrentQuestDetails.BGM);
                GameManager.Ins.KEEPEBGM = _backUpBGM;
            }
            
            //プレイヤーの位置の取得
            Vector2 PlayerPos = _saveData.currentDungeon.CurrentPos;
            
            //ランダム
            switch (GetEDungeonCreateType())
            {
                // CreateRandamall and the two Needed loading types draw only the rooms whose
                // DrawFlag is already set in the current _DungeonRoomDatas. CreateNeeded reloads
                // the saved rooms and rebuilds the drawn set from PlayerPos. LoadingMap,
                // LoadingMapSolo and LoadingMapFree reload the saved rooms and draw them all
                // through CreateAllViewRoomData.
                case EDungeonCreateType.CreateRandamall:
                    ResumeCreateViewRoomData(PlayerPos, _CreatecompletionSource);
                    break;
                
                case EDungeonCreateType.CreateNeeded:
                    ResumeCreateNeeded(PlayerPos, _CreatecompletionSource,BattleFlg);
                    break;
                case EDungeonCreateType.LoadingMapTeamNeeded:
                    //LoadingMap使用
                    ResumeCreateViewRoomData(PlayerPos, _CreatecompletionSource);
                    break;
                case EDungeonCreateType.LoadingMapFreeNeeded:
                    //LoadingMap使用
                    ResumeCreateViewRoomData(PlayerPos, _CreatecompletionSource);
                    break;
                case EDungeonCreateType.LoadingMap:
                case EDungeonCreateType.LoadingMapSolo:
                case EDungeonCreateType.LoadingMapFree:
                    ResumeLoadingMapData(PlayerPos, _CreatecompletionSource);
                    break;
            }

            //ビュー作成待機
            await _CreatecompletionSource.Task;
            // Runs only after the builder's source completes, so the resume callers see fully
            // built room views.
            uniTaskCompletion.TrySetResult();
        }

        void ResumeCreateViewRoomData(Vector2 PlayerPos,UniTaskCompletionSource uniTaskCompletionSource, float wait=0.1f)
        {
            List<Vector2> RandomList = new List<Vector2>();

            // FindAll returns a new list holding the same RoomData objects; RoomData is a
            // reference type, since a member is assigned through the list indexer. RoomObj
            // assigned through _ViewroomDatas is therefore also seen by later lookups in
            // _DungeonRoomDatas.
            _ViewroomDatas = _DungeonRoomDatas.FindAll(drd => drd.DrawFlag);
            
            ResumeCreateViewRoomPrefab(uniTaskCompletionSource);
        }

        /// <summary>
        /// Instantiates a room prefab for each entry of _ViewroomDatas with DrawFlag set. Each one
        /// is placed under this object at DrawPos with unit scale, initialised, and given click and
        /// pointer handlers. Only the last drawn room's DungeonRoomManager_In carries
        /// completionSource; earlier rooms get null.
        /// </summary>
        void ResumeCreateViewRoomPrefab(UniTaskCompletionSource completionSource = null)
        {
            bool RoomCreateBgmFlg = false;

            UniTaskCompletionSource CallBackGenerator = null;
            
            //最後に発動するものを探す
            int lastEvent = -1;
            // lastEvent ends as the index of the last entry with DrawFlag set. Example: flags T,
            // T, F, T, F give 3. With no flagged entry it stays -1, and the source is passed to no
            // room.
            for (int i = 0; i < _ViewroomDatas.Count; i++)
            {
                if (_ViewroomDatas[i].DrawFlag)
                {
                    lastEvent = i;
                }
            }
                
            // 初期化
            for(int i = 0; i < _ViewroomDatas.Count;i++)
            {
                // CallBackGenerator is never reset, but entries after lastEvent have DrawFlag
                // false and are skipped, so exactly one Init receives the source.
                if (i == lastEvent)
                {
                    CallBackGenerator = completionSource;
                }

                if (_ViewroomDatas[i].DrawFlag)
                {
                    _ViewroomDatas[i].RoomObj = Instantiate(_roomPrefab);
                    // roomData, and roomobject below, are per-iteration locals so each lambda
                    // captures its own room. A lambda that read the for-loop variable i would see
                    // its value at click time, not the value of that iteration.
                    RoomData roomData = _ViewroomDatas[i];
                    roomData.RoomObj = _ViewroomDatas[i].RoomObj;

                    DungeonRoomManager_In dungeonRoomManager_In = new DungeonRoomManager_In()
                    {
                        wait = 0f,
                        eDUNGEONID = eDUNGEONID,
                        roomData = _ViewroomDatas[i],
                        RoomCreateBgmFlg = RoomCreateBgmFlg,
                        uniTaskCompletion = CallBackGenerator,
                    };
                    
                    // 親を設定してローカル座標を設定することで他の子オブジェクトとの間隔が調整される。
                    _ViewroomDatas[i].RoomObj.transform.SetParent(this.gameObject.transform);
                    // DrawPos converts to a Vector3 with z 0. It is applied as localPosition after
                    // SetParent, so it is relative to this object.
                    _ViewroomDatas[i].RoomObj.transform.localPosition = _ViewroomDatas[i].DrawPos;
                    _ViewroomDatas[i].RoomObj.transform.localScale = new Vector3(1,1,1);
                    _ViewroomDatas[i].RoomObj.GetComponent<DungeonRoomManager>().Init(dungeonRoomManager_In);
                    
                    _ViewroomDatas[i].RoomObj.GetComponent<DungeonRoomManager>().GetButton().RemoveAllAndAddListener(
                        () =>
                    {
                        OnRoomTile(roomData.Id,roomData.RoomObj);
                    });

                    GameObject roomobject = _ViewroomDatas[i].RoomObj;
                    
                    // Pointer entry selects this room's button in the EventSystem.
                    SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(roomobject,
                        _ =>
                        {
                            roomobject.GetComponent<DungeonRoomManager>().GetButton().Select();
                        });
                }
            }
        }

        /// <summary>
        /// Replaces _DungeonRoomDatas with the saved room list and draws the whole map with
        /// ResumeWaitDropMapWait. Note that CreateAllViewRoomData takes the wait before the
        /// completion source, whereas CreateViewRoomData takes it after.
        /// </summary>
        void ResumeLoadingMapData(Vector2 PlayerPos,UniTaskCompletionSource completionSource)
        {
            _DungeonRoomDatas = _saveData.currentDungeon.RoomDatas;

            // 全ての部屋が確定している為、演出を入れる
            CreateAllViewRoomData(PlayerPos,
                _systemVariableMaster.ScreenDungeon.ResumeWaitDropMapWait,
                completionSource);

        }

        /// <summary>
        /// Rebuilds the drawn rooms from a start position, using the saved room list.
        /// </summary>
        void ResumeCreateNeeded(Vector2 PlayerPos,UniTaskCompletionSource completionSource, bool Battle)
        {
            // On a battle return, the start becomes the room reverse of eDIRECTION instead of the
            // passed PlayerPos.
            if (Battle)
            {
                //戦闘から戻ってきた場合は、移動方向が逆
                PlayerPos = ReverseRoomData(eDIRECTION).Id;
            }

            _DungeonRoomDatas = _saveData.currentDungeon.RoomDatas;
            
            RoomData _TmpRoomdata = _DungeonRoomDatas.Find(dr => dr.Id == _saveData.currentDungeon.CurrentPos);

            // DrawFlag is cleared on every saved room first, so only the rooms CreateViewRoomData
            // marks are drawn.
            foreach (var destroyRooms in _DungeonRoomDatas)
            {
                destroyRooms.DrawFlag = false;
            }

            //通り道
                CreateViewRoomData(PlayerPos, completionSource,
                    _systemVariableMaster.ScreenDungeon.ResumeWaitDropMapWait);
                
        }

        /// <summary>
        /// Performs the same reload, DrawFlag reset and CreateViewRoomData call as
        /// ResumeCreateNeeded, without the battle reversal.
        /// </summary>
        void ResumeCreateRandamall(Vector2 PlayerPos,UniTaskCompletionSource completionSource)
        {
            _DungeonRoomDatas = _saveData.currentDungeon.RoomDatas;

            foreach (var destroyRooms in _DungeonRoomDatas)
            {
                destroyRooms.DrawFlag = false;
            }

            CreateViewRoomData(PlayerPos, completionSource,
                _systemVariableMaster.ScreenDungeon.ResumeWaitDropMapWait);
        }
       
        /// <summary>
        /// Called with no argument, it hides _cover.
        /// </summary>
        void SetCover(bool flg = false)
        {
            _cover.SetActive(flg);
        }
        
        public bool IsTutorial() => _tutorialFlg;
        /// <summary>
        /// Stores a wrapper in _tutorialEndEvent, and a second call replaces the first. When the
        /// wrapper is invoked, ActionInvoke runs the action and then clears the field, so each
        /// stored event runs at most once.
        /// </summary>
        public void SetTutorialActionEndEvent(Action action)
        {
            _tutorialEndEvent = () => ActionInvoke(action);
        }

        void ActionInvoke(Action action)
        {
            // A null action is skipped. The field is cleared after the action returns, so an end
            // event set from inside the action is cleared as well, and an action that throws
            // leaves the field set.
            action?.Invoke();
            _tutorialEndEvent = null;
        }
        
        /// <summary>
        /// Uses the CommonData positions as absolute room Ids. The E, W and S rooms lose their
        /// click listeners and get a navi icon. N gets a navi icon and keeps its listeners, and E
        /// gets a second SetNaviIcon call and is selected. All four rooms must exist.
        /// </summary>
        public void Tutorial_Step01()
        {
            Debug.Log("==> Call Tutorial_Step01");
            RoomData _roomData = _DungeonRoomDatas.Find(r => r.Id == COMDATA.CommonData.RoomDataPos_E);
            var obj = _roomData.RoomObj;
            obj.GetComponent<DungeonRoomManager>().GetButton().onClick.RemoveAllListeners();
            obj.GetComponent<DungeonRoomManager>().SetNaviIcon();
            
            _roomData = _DungeonRoomDatas.Find(r => r.Id == COMDATA.CommonData.RoomDataPos_W);
            obj = _roomData.RoomObj;
            obj.GetComponent<DungeonRoomManager>().GetButton().onClick.RemoveAllListeners();
            obj.GetComponent<DungeonRoomManager>().SetNaviIcon();
            
            _roomData = _DungeonRoomDatas.Find(r => r.Id == COMDATA.CommonData.RoomDataPos_S);
            obj = _roomData.RoomObj;
            obj.GetComponent<DungeonRoomManager>().GetButton().onClick.RemoveAllListeners();
            obj.GetComponent<DungeonRoomManager>().SetNaviIcon();
            
        
            // Both interactable and blocksRaycasts on the main canvas are turned on, so the rooms
            // can receive input again.
            SingletonMonoBehaviour<GameManager>.Ins.GetMainCanvas().GetComponent<CanvasGroup>().interactable = true;
            SingletonMonoBehaviour<GameManager>.Ins.GetMainCanvas().GetComponent<CanvasGroup>().blocksRaycasts = true;
            
            //次にさせたいPanel
            _roomData = _DungeonRoomDatas.Find(r => r.Id == COMDATA.CommonData.RoomDataPos_N);
            obj = _roomData.RoomObj;
            obj.GetComponent<DungeonRoomManager>().SetNaviIcon();
            
            _roomData = _DungeonRoomDatas.Find(r => r.Id == COMDATA.CommonData.RoomDataPos_E);
            obj = _roomData.RoomObj;
            obj.GetComponent<DungeonRoomManager>().SetNaviIcon();
            obj.GetComponent<DungeonRoomManager>().GetButton().Select();
        }

        /// <summary>
        /// Here the RoomDataPos constants are offsets added to CurrentPos. The south neighbour
        /// loses its click listeners, and the east neighbour keeps its listeners and is selected.
        /// Both neighbours must exist.
        /// </summary>
        public void Tutorial_Step16(){
            Debug.Log("==> Call Tutorial_Step16");
            
            RoomData _roomData = _DungeonRoomDatas.Find(r => r.Id == _saveData.currentDungeon.CurrentPos + RoomDataPos_S);
            var obj = _roomData.RoomObj;
            obj.GetComponent<DungeonRoomManager>().GetButton().onClick.RemoveAllListeners();

            SingletonMonoBehaviour<GameManager>.Ins.GetMainCanvas().GetComponent<CanvasGroup>().interactable = true;
            SingletonMonoBehaviour<GameManager>.Ins.GetMainCanvas().GetComponent<CanvasGroup>().blocksRaycasts = true;

            //次にさせたいPanel
            _roomData = _DungeonRoomDatas.Find(r => r.Id == _saveData.currentDungeon.CurrentPos + RoomDataPos_E);
            obj = _roomData.RoomObj;
            obj.GetComponent<DungeonRoomManager>().GetButton().Select();
        }
        
        /// <summary>
        /// Both tutorial end hooks only clear the shortcut UI.
        /// </summary>
        public void Tutorial_Step01_End()
        {
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        }

        public void Tutorial_Step16_End()
        {   
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        }

        /// <summary>
        /// Returns null for a null obj instead of throwing.
        /// </summary>
        CanvasGroup GetCanvasGroup(GameObject obj)
        {
            return obj?.GetComponent<CanvasGroup>();
        }
        /// <summary>
        /// Passes action on to BDUIItemManager.TutorialOpenBag.
        /// </summary>
        public void Tutorial_OpenItemBag(Action action)
        {
            Debug.Log("==> Call Tutorial_OpenItemBag");

            SingletonMonoBehaviour<BDUIItemManager>.Ins.TutorialOpenBag(action);
        }


        /// <summary>
        /// For solo quests, it queues the dungeon set TR_DUNGEON_003, 004, 006 and 006_01 and opens
        /// 003; other quest types queue and open TR_QUEST_006. Only the first Id of each set is
        /// checked with IsGotTutorial. Nothing is queued while this manager's _tutorialFlg is true.
        /// </summary>
        void CheckTutorial()
        {
            List<TUTORIALID> mList = new List<TUTORIALID> ();
            
            //ソロ
            if (_quest.eQUESTTYPE == EQUESTTYPE.SOLO)
            {
                if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUTORIALID.TR_DUNGEON_003))
                {
                   //ソロだがチュートリアル終了済み
                    return;
                }        
                
                if (!IsTutorial())
                {
                    mList.Add(TUTORIALID.TR_DUNGEON_003);
                    mList.Add(TUTORIALID.TR_DUNGEON_004);
                    mList.Add(TUTORIALID.TR_DUNGEON_006);
                    mList.Add(TUTORIALID.TR_DUNGEON_006_01);
                    
                    SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(mList);
                    OpenTutorial(TUTORIALID.TR_DUNGEON_003);
                }
            }
            else
            // ソロ以外
            {
                if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUTORIALID.TR_QUEST_006))
                {
                    //ソロ以外だがチュートリアル終了済み
                    return;
                }        
                if (!IsTutorial())
                {
                    mList.Add(TUTORIALID.TR_QUEST_006);
                    
                    SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(mList);
                    OpenTutorial(TUTORIALID.TR_QUEST_006);
                }
            }
        }
        
        /// <summary>
        /// Runs only for solo quests, and only while UtilityManager reports that no tutorial is
        /// active.
        /// </summary>
        void CheckTutorialSub()
        {
            //サブも含んでいる為、ここで。
            if (_quest.eQUESTTYPE != EQUESTTYPE.SOLO)
            {
                return;
            }
            
            if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
            {
                List<TUTORIALID> mList = new List<TUTORIALID> ();
                
                TUTORIALID tutorialid = TUTORIALID.TR_NONE;
                // Each of TR_DUNGEON_009 (deck bonus check) and TR_DUNGEON_010 (event skill check)
                // is queued if it has not been got and its check on the main character passes; the
                // first one queued is opened. Example: both pass gives [009, 010] and opens 009;
                // only 010 passing gives [010] and opens 010; neither passing opens nothing.
                if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUTORIALID.TR_DUNGEON_009)
                    && SingletonMonoBehaviour<UtilityManager>.Ins.CheckDeckBonus(_saveData.GetMainCharaData()))
                {
                    if (tutorialid == TUTORIALID.TR_NONE)
                    {
                        tutorialid = TUTORIALID.TR_DUNGEON_009;
                    }
                    mList.Add(TUTORIALID.TR_DUNGEON_009);
                }
                
                if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUTORIALID.TR_DUNGEON_010)
                    && SingletonMonoBehaviour<UtilityManager>.Ins.CheckEventSkill(_saveData.GetMainCharaData()))
                {
                    if (tutorialid == TUTORIALID.TR_NONE)
                    {
                        tutorialid = TUTORIALID.TR_DUNGEON_010;
                    }
                    mList.Add(TUTORIALID.TR_DUNGEON_010);
                }
                
                if(tutorialid != TUTORIALID.TR_NONE)
                {
                    if (0 < mList.Count)
                    {
                        SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(mList);
                    }
                    OpenTutorialSub(tutorialid);
                }
            }
        }

        /// <summary>
        /// Saves the current EventSystem selection, plays the open sound, disables dungeon screen
        /// control and hides the item, menu and status HUD. It then opens the page with a
        /// UnityEvent that runs CloseTutorial. Opening again before closing overwrites the saved
        /// selection.
        /// </summary>
        void OpenTutorial(TUTORIALID tUTORIALID)
        {
            _tutrialUI_prevSelectedObj = EventSystem.current.currentSelectedGameObject;
            // 音
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.BOOK_OPEN);

            DungeonScreenControl(false);

            _bDUiItem.SetActive(false);
            _bDUIMenu.SetActive(false);
            _bDUiCharaStatus.SetActive(false);
            
            
            var events = new UnityEvent();
            events.AddListener(() =>
            {
                CloseTutorial();
            });
            
            SingletonMonoBehaviour<UtilityManager>.Ins.OpenTutorial(tUTORIALID,events);
        }
        /// <summary>
        /// Reverses OpenTutorial: it plays the close sound, calls AwayPointer, shows the HUD again,
        /// re-enables screen control and shortcuts, and shows the start-dungeon cut-in text by its
        /// key name.
        /// </summary>
        void CloseTutorial()
        {
            // 音
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.BOOK_CLOSE);

            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            _bDUiItem.SetActive(true);
            _bDUIMenu.SetActive(true);
            _bDUiCharaStatus.SetActive(true);
            
            DungeonScreenControl(true);
            DungeonShortCut();
            
            SingletonMonoBehaviour<UtilityManager>.Ins.SetCutinText(ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_START_DUNGEON.ToString(), true);
            // Restoring the saved selection comes last, after the HUD and screen control are back.
            EventSystem.current.SetSelectedGameObject(_tutrialUI_prevSelectedObj);
        }
        
        /// <summary>
        /// Follows the same steps as OpenTutorial but closes through CloseTutorialSub, and it
        /// shares _tutrialUI_prevSelectedObj with OpenTutorial.
        /// </summary>
        void OpenTutorialSub(TUTORIALID tUTORIALID)
        {
            _tutrialUI_prevSelectedObj = EventSystem.current.currentSelectedGameObject;
            // 音
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.BOOK_OPEN);

            DungeonScreenControl(false);

            _bDUiItem.SetActive(false);
            _bDUIMenu.SetActive(false);
            _bDUiCharaStatus.SetActive(false);
            
            
            var events = new UnityEvent();
            events.AddListener(() =>
            {
                CloseTutorialSub();
            });
            SingletonMonoBehaviour<UtilityManager>.Ins.OpenTutorial(tUTORIALID,events);
        }
        #endregion
    }
}
