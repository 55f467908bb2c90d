/*
 * Handles directional room selection, navigation mode and map loading for the dungeon screen.
 * InitInput polls a combined input action once per frame, and CheckDirection turns the dominant
 * axis into a compass connection for SelectRoom, which moves UI focus only onto an OPEN neighbour
 * of the current room. OpenBDUINavigate locks the dungeon screens through
 * DungeonScreenControl(false) and hands control to BDUINavigateManager; its EndEvent calls
 * CloseNaviGate, which undoes each change, rebuilds the shortcuts and refocuses the room at
 * SelectRoomPos. MapLoad replaces _DungeonRoomDatas with clones of a map's rooms and then rewrites
 * room types and terrain from the quest's settings. _InputEnableFlg links the screen control to
 * the input path.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;
using CALBETEC;
using CALBETEC.Option;
using MAPDATA;
using DUN;
using EV;
using QUEST;
using COMDATA;
using CAM;
using CALBETEC.UI;
using NAVI;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Localization;
using UnityEngine.InputSystem;

namespace DUNGEON
{
    public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager>
    {
        //対象ルーム接続先のRoomObjを取得
        List<GameObject> GetRoomObjes(List<ConnectRoom> connectRooms)
        {
            var tmp = new List<GameObject>();

            // The value ReverseRoomDirection gives for eDIRECTION is passed as the excluded
            // connection, so a connection in that direction is left out of the result.
            EROOMCONNECT connect = ReverseRoomDirection(eDIRECTION);
            // Directions are tried in the fixed order W, N, S, E, so the list keeps that order.
            // Excluded or missing directions add nothing, so the list holds zero to four objects;
            // each direction calls GetroomObj twice.
            if (GetroomObj(connectRooms, EROOMCONNECT.W, connect) != null)
            {
                tmp.Add(GetroomObj(connectRooms, EROOMCONNECT.W, connect));
            }
            if (GetroomObj(connectRooms, EROOMCONNECT.N, connect) != null)
            {
                tmp.Add(GetroomObj(connectRooms, EROOMCONNECT.N, connect));
            }
            if (GetroomObj(connectRooms, EROOMCONNECT.S, connect) != null)
            {
                tmp.Add(GetroomObj(connectRooms, EROOMCONNECT.S, connect));
            }
            if (GetroomObj(connectRooms, EROOMCONNECT.E, connect) != null)
            {
                tmp.Add(GetroomObj(connectRooms, EROOMCONNECT.E, connect));
            }

            return tmp;
        }
        //接続先のRoomObjを取得
        GameObject GetroomObj(List<ConnectRoom> connectRooms, EROOMCONNECT eROOMCONNECT, EROOMCONNECT PreeROOMCONNECT)
        {
            GameObject tmp = null;

            // FindIndex confirms a connection in this direction exists before Find is
            // dereferenced; if several connections share a direction, the first one is used.
            if (connectRooms.FindIndex(cr => cr.eROOMCONNECT == eROOMCONNECT) != -1)
            {
                if (connectRooms.Find(cr => cr.eROOMCONNECT == eROOMCONNECT).eROOMCONNECT != PreeROOMCONNECT)
                {
                    // The connection's ConnectRoomid is matched against room Ids, and that room's
                    // RoomObj is returned.
                    tmp = _DungeonRoomDatas.Find(dr => dr.Id == connectRooms.Find(cr => cr.eROOMCONNECT == eROOMCONNECT).ConnectRoomid).RoomObj;
                }
            }

            return tmp;
        }

        void PreRootDirection(EROOMCONNECT eROOMCONNECT)
        {
            switch (eROOMCONNECT)
            {
                case EROOMCONNECT.N:

                    break;
                case EROOMCONNECT.E:

                    break;
                case EROOMCONNECT.W:

                    break;
                case EROOMCONNECT.S:

                    break;
            }
        }

        /// <summary>
        /// Returns the object's own Button when it has one, otherwise the first Button
        /// GetComponentInChildren finds; the result is null if neither exists.
        /// </summary>
        Button GetButton(GameObject obj)
        {
            if (obj.GetComponent<Button>() != null)
            {
                return obj.GetComponent<Button>();
            }
            else
            {
                return obj.GetComponentInChildren<Button>();
            }
        }

        /// <summary>
        /// Always searches with GetComponentInChildren from the room's RoomObj, without GetButton's
        /// check of the object's own component first.
        /// </summary>
        Button GetObjButton(RoomData roomData)
        {
            return roomData.RoomObj.GetComponentInChildren<Button>();
        }

        public void DungeonShortCut()
        {

            Debug.Log("---DungeonShortCut通過");

            // Rebuilds the shortcut set from scratch each call, so calling it again, as
            // CloseNaviGate does, does not pile up entries. The save data is read only for the
            // amulet count.
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

            //各スクリーンに共通なショートカットを再設置する
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();

            //アミュレットがあるときだけショートカット表示を行う
            if (save.currentAmulet.Count != 0)
            {

                // The navigation shortcut is bound to the same object whose Button is rewired
                // below, so the shortcut and a direct click both call OpenBDUINavigate with its
                // default slot of -1.
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_bDUINavigate.GetComponent<BDUINavigateManager>().GetOpenNaviButtonObject(), ESHORTCUTLAYOUT.TOP_L,
                SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_DETAIL.ToString()), false, false, "", false, false, false, 1.0f,
                () =>
                {
                    OpenBDUINavigate(); //ナビゲートモード ※項目選択したらダンジョンへ移動 
                });
            }


            SingletonMonoBehaviour<BDUIManager>.Ins.CreateHelpShortCut();

            // Unlike the navigation entry, the camera pan shortcut is added whether or not any
            // amulet is held.
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_bDUICameraControl.GetComponent<BDUICameraControlManager>().GetPanButtonObject(), ESHORTCUTLAYOUT.BOTTOM_L,
                   SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_CAMERAPAN.ToString()), false, false, "", false, false, false, 1.0f,
                   () =>
                   {
                       //カメラパン
                       StartPanCameraControl();
                   });

            //ナビゲート起動用のボタンのイベントを入れ替える
            GetButton(_bDUINavigate.GetComponent<BDUINavigateManager>().GetOpenNaviButtonObject()).RemoveAllAndAddListener(() =>
            {
                OpenBDUINavigate();
            });

            //オプションボタンを操作できるようにする
            SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(true);

        }

        /// <summary>
        /// ダンジョンシーンとダンジョンで使用するスクリーンの制御
        /// </summary>
        /// 
        public void DungeonScreenControl(bool Flg)
        {
            Debug.Log(" ==> Call DungeonScreenControl()" + Flg);


            //コンテンツ　⇒ダンジョンシーンでのコンテンツは廃止しました。⇒外部表示されている場合もある
            //　・一旦外部制御用のFlgで制御する
            _InputEnableFlg = Flg;

            //ダンジョンシーン
            var obj = SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon();
            // Flg sets both _InputEnableFlg, which SelectRoom checks before acting on directional
            // input, and the CanvasGroup interactable and blocksRaycasts values. Passing false
            // therefore blocks pointer clicks as well as keyboard room selection.
            if (obj != null)
            {
                // An inactive dungeon screen is left as it is, so its CanvasGroup keeps its
                // previous state.
                if (obj.activeSelf == true)
                {
                    obj.GetComponent<CanvasGroup>().interactable = Flg;
                    obj.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
                }
            }

            //詳細画面でアクセスさせたくないScreenBDUIライト
            obj = SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI();
            if (obj != null)
            {
                // Each entry of AccseceUIOBJs is resolved through BDUIManager. Entries that
                // resolve to null are skipped, and changes are made only while the BDUI screen
                // object is active.
                foreach (var bduiobj in AccseceUIOBJs)
                {
                    var tmpobj = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(bduiobj);
                    if (tmpobj != null)
                    {
                        if (obj.activeSelf == true)
                        {
                            tmpobj.GetComponent<CanvasGroup>().interactable = Flg;
                            tmpobj.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
                        }
                    }
                }
            }
        }


        //ナビゲートゲートを開く　入力値　-1がshot
        public void OpenBDUINavigate(int slot = -1)
        {

            // Builds the request for BDUINavigateManager. With slot -1, navigation starts from
            // whatever the EventSystem has selected; any other value targets that slot and passes
            // no starting button.
            var input = new BDUINavigateManager_In();
            input.EndEvent = new UnityEvent();
            input.NaviObjects = new List<GameObject>();
            input.slot = slot;//スロット番号を直接指定する場合は入れる

            var result = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.AMULET).GetComponent<BDUIAmuletManager>().GetAmuletObjects();
            if (result != null)
            {
                // Each amulet object's Button goes through SetCleanNavigation before navigation
                // mode takes over those objects.
                result.Select(GetButton).SetCleanNavigation();
            }

            //シーンコントローラーに処理をさせる
            input.EndEvent.AddListener(() =>
            {
                //前画面に戻る
                CloseNaviGate();
            });

            if (slot == -1)
            {
                input.EventSystemTarget = EventSystem.current.currentSelectedGameObject;
            }
            else
            {
                input.EventSystemTarget = null;//スロットを直接指定した場合は対象ボタンを取らない
            }



            input.NaviObjects = result;

            // With no amulet objects there is nothing to navigate. The method returns before the
            // sound plays or any screen state changes, so the dungeon stays fully interactive.
            if (input.NaviObjects.Count == 0)
            {
                return;
            }

            //操作音
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);

            // _accseceDetailScreenUIOBJs is handed to the navigation manager with the request.
            input.AccseceUIOBJs = _accseceDetailScreenUIOBJs;

            //ダンジョンシーンとダンジョンで使用するスクリーンの制御
            DungeonScreenControl(false);

            // The item and menu panels hidden here are shown again in CloseNaviGate. The two
            // methods undo each other's changes to the panels, the blackout order, amulet access
            // and screen interactivity, so a change to one needs a matching change to the other.
            _bDUiItem.SetActive(false);
            _bDUIMenu.SetActive(false);


            //黒背景の表示優先度を制御
            GetCanvas(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.BLACKOUT)).sortingOrder = _systemVariableMaster.ScreenDungeon.NaviGatePanelOder;
            //アミュレットのアクセスを無効化
            SingletonMonoBehaviour<BDUIAmuletManager>.Ins.SetTouchAmulet();
            //ナビゲートモードを開始
            SingletonMonoBehaviour<BDUINavigateManager>.Ins.OpenNavigateMode(input);//ナビゲートモード ※項目選択したらダンジョンへ移動 
        }

        /// <summary>
        /// The null-conditional operator makes a null object give a null Canvas instead of
        /// throwing.
        /// </summary>
        Canvas GetCanvas(GameObject obj)
        {
            return obj?.GetComponent<Canvas>();
        }

        //ここから続きから再開する
        void CloseNaviGate()
        {
            //要素の表示優先度を社会復帰させる
            //黒背景の表示優先度を制御
            GetCanvas(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.BLACKOUT)).sortingOrder = _systemVariableMaster.ScreenDungeon.DefNaviGatePanelOder;

            //アミュレットのアクセスを解除（+ポインター削除）
            SingletonMonoBehaviour<BDUIAmuletManager>.Ins.SetNavigate();
            //ポインターのリセット
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();

            // These re-show the panels hidden by OpenBDUINavigate, before interactivity is
            // restored.
            _bDUiItem.SetActive(true);
            _bDUIMenu.SetActive(true);

            //ダンジョンシーンとダンジョンで使用するスクリーンの制御
            DungeonScreenControl(true);

            // Rebuilds the shortcut set after navigation mode. DungeonShortCut already rewires the
            // navigation button, and the lines below bind the same listener again.
            DungeonShortCut();

            //ナビゲート起動用のボタンのイベントを入れ替える
            GetButton(_bDUINavigate.GetComponent<BDUINavigateManager>().GetOpenNaviButtonObject()).RemoveAllAndAddListener(() =>
            {
                OpenBDUINavigate();
            });

            //選択中のルームオブジェクトを対象とした場合、移動していないとたよるボタンを見つけさせる
            var room = _DungeonRoomDatas.Find(drd => drd.Id == SelectRoomPos);
            // Puts UI focus back on the room at SelectRoomPos, so directional input and submit
            // have a target again. This step needs that room to be present in _DungeonRoomDatas.
            GetObjButton(room).Select();
        }

        void ConvertUniqueItemRoom()
        {
            var saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

            //相手のIDがリストにある場合
            foreach (var unique in SingletonMonoBehaviour<GameManager>.Ins.uniqueItemMaster.UniquItems)
            {
                // Only unique items tied to the current quest and floor are considered. An item
                // whose ID appears in the save's uniqueItems at least once turns its room, found
                // by Adrees, into a random-update room through SetRanDomRoomUpdate.
                if (unique.UniqueItemData.QuestID == GetQUESTID() && unique.UniqueItemData.Floor == _currentFloor)
                {
                    if (saveData.uniqueItems.Count(u => u == unique.ID) != 0)
                    {
                        var Room = _DungeonRoomDatas.Find(dr => dr.Id == unique.UniqueItemData.Adrees);

                        if (Room == null)
                        {
                            Debug.Log("ユニークアイテムとルーム設定がおかしい");
                            // A missing room ends the whole method, so later unique items on the
                            // same floor are not processed.
                            return;
                        }

                        SetRanDomRoomUpdate(Room.Id);
                    }
                }
            }
        }

        public QUEST.EQUESTID GetQUESTID()
        {
            return eQUESTID;
        }

        public DUN.EDUNGEONID GetDUNGEONID()
        {
            return eDUNGEONID;
        }

        public QUEST.EQUESTTYPE GetQUESTTYPE()
        {
            return _quest.eQUESTTYPE;
        }


        /// <summary>
        /// The parameter defaults to false, so a call with no argument clears the cancel flag.
        /// </summary>
        public void SetCancelStory(bool flg = false)
        {
            _cancelStoryBehaviorFlg = flg;
        }

        public bool IsCancelStory()
        {
            return _cancelStoryBehaviorFlg;
        }

        //スクリーンショットの作成
        private void SetScreenShotData()
        {
            // The floor room type is taken from the E_DUNGEON value carried by the screenshot data
            // in _dungeonManager_In.
            SetFloorRoomType(_dungeonManager_In.ScreenShotData.E_DUNGEON);
        }

        IEnumerator DebgScreenShot(ScreenShotData screenShotData)
        {
            //カメラを再設定
            SingletonMonoBehaviour<GameManager>.Ins.mainCameraObject.GetComponent<Camera>().orthographicSize = _systemVariableMaster.DBGPrm.debugDungeon.CameraSize;

            // Waits the configured delay after changing orthographicSize so the resized view has
            // been drawn before the capture.
            yield return new WaitForSeconds(_systemVariableMaster.DBGPrm.debugDungeon.CameraShotWait);

            ScreenCapture.CaptureScreenshot(screenShotData.FileName);
            // CaptureScreenshot saves the frame at the end of the frame, so the extra half second
            // lets it finish before the overlay is shown again and the next step runs.
            yield return new WaitForSeconds(0.5f);

            //OptionListControllerを再度表示させる
            SingletonMonoBehaviour<OptionListController>.Ins.gameObject.SetActive(true);

            // Passes the same screenshot data on to the debug option screen manager once this
            // capture is done.
            SingletonMonoBehaviour<DbugOptopnScreenManager>.Ins.CoDbgDungeonScreenShotNextShot(screenShotData);
        }

        //キーボード入力関連
        private void InitInput()
        {
            // The subscription below is added to this CompositeDisposable so OnDestroy can dispose
            // it.
            _disposables = new CompositeDisposable();

            CombinedInputAction.action.Enable();

            // Input starts disabled; SelectRoom ignores directions until
            // DungeonScreenControl(true) sets the flag.
            _InputEnableFlg = false;


            // Reads the action every frame, but DistinctUntilChanged lets a held direction through
            // only once. Example: holding right gives (1,0) every frame yet one CheckDirection
            // call; releasing gives (0,0), which is filtered out but resets the distinct check, so
            // pressing right again fires once more.
            Observable.EveryUpdate()
                .Select(_ => CombinedInputAction.action.ReadValue<Vector2>())
                .DistinctUntilChanged()
                .Where(value => value != Vector2.zero)
                .Where(inputVector => inputVector != Vector2.zero)
                .Subscribe(inputVector => CheckDirection("Combined Input", inputVector))
                .AddTo(_disposables);
        }

        // 入力をチェックして方向を判定するメソッド
        void CheckDirection(string inputName, Vector2 inputVector)
        {
            // X軸とY軸の値を比較して方向を判定
            if (Mathf.Abs(inputVector.x) > Mathf.Abs(inputVector.y))
            {
                // Horizontal wins only when |x| is strictly greater than |y|. An exact diagonal
                // such as (0.7, 0.7) therefore falls to the vertical branch and selects N, and
                // (-0.7, -0.7) selects S.
                if (inputVector.x > 0)
                {
                    Debug.Log(inputName + " Right");

                    SelectRoom(EROOMCONNECT.E);
                }
                else
                {
                    Debug.Log(inputName + " Left");

                    SelectRoom(EROOMCONNECT.W);
                }
            }
            else
            {
                // Positive y maps to N; any other y in this branch maps to S.
                if (inputVector.y > 0)
                {
                    Debug.Log(inputName + " Up");

                    SelectRoom(EROOMCONNECT.N);
                }
                else
                {
                    Debug.Log(inputName + " Down");

                    SelectRoom(EROOMCONNECT.S);
                }
            }
        }

        private void SelectRoom(EROOMCONNECT eROOMCONNECT)
        {
            //ボタンイベントが発動しないようにする
            if (_InputEnableFlg == false)
            {
                return;
            }

            // Acts only when the last entry of CURRENT_SCREENs, the topmost screen, is DUGEON, so
            // overlays pushed on top block room selection.
            if (SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs[SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.Count - 1] != COMDATA.ESCREEN.DUGEON)
            {
                return;
            }


            // The lookup goes from the saved current position, to its connection in the requested
            // direction, to the connected room; any missing link ends the call without effect.
            var currentroom = _DungeonRoomDatas.Find(rd => rd.Id == _saveData.currentDungeon.CurrentPos);

            if (currentroom == null)
            {
                return;
            }

            var selectConnectRoom = currentroom.connectRooms.Find(cr => cr.eROOMCONNECT == eROOMCONNECT);
            if (selectConnectRoom == null)
            {
                return;
            }

            var selectRoom = _DungeonRoomDatas.Find(rd => rd.Id == selectConnectRoom.ConnectRoomid);

            if (selectRoom == null)
            {
                return;
            }

            // A neighbour whose DungeonRoomManager condition is anything other than OPEN cannot be
            // selected, so input never moves focus onto it.
            if (selectRoom.RoomObj.GetComponent<DungeonRoomManager>().GetRoomCondition() != EROOM_CONDITION.OPEN)
            {
                return;
            }

            // Button.Select only moves UI focus; the room's click listener runs later, on submit
            // or a click.
            GetButton(selectRoom.RoomObj).Select();
        }

        void OnDestroy()
        {
            // The null check covers an object destroyed before InitInput ran.
            if (_disposables != null)
            {
                // 登録したサブスクリプションを解除
                _disposables.Dispose();
            }
        }


        //ダンジョン用パネルの作成
        private void CreateNeeded(Vector2 PlayerPos, UniTaskCompletionSource completionSource)
        {
            // This path builds the floor through CreateDungeonfloorNeeded instead of loading a map
            // asset. Both this path and LoadingMapDataNeeded end in CreateViewRoomData with the
            // same completion source and a 0.1f argument.
            CreateDungeonfloorNeeded();

            CreateRoomEventFirst(PlayerPos);

            CreateViewRoomData(PlayerPos, completionSource, 0.1f);
        }

        //ダンジョン用パネルの作成
        private void LoadingMapDataNeeded(Vector2 PlayerPos, UniTaskCompletionSource completionSource, MAPDATA.MAPID mAPID)
        {

            MapLoad(mAPID);

            CreateViewRoomData(PlayerPos, completionSource, 0.1f);

        }

        private void MapLoad(MAPDATA.MAPID mAPID)
        {
            // The current rooms are cleared, and each RoomData of the matching map is cloned.
            // Randomization below therefore edits copies, not the map master's entries.
            _DungeonRoomDatas.Clear();

            // Find returns the first map whose ID matches mAPID.
            var mapSet = SingletonMonoBehaviour<GameManager>.Ins.mapDataMaster.MapDatas.Find(md => md.ID == mAPID).roomDatas;
            List<RoomData> roomDatas = new List<RoomData>();
            //ScriptableObjectのコピー
            foreach (var item in mapSet)
            {
                var data = item.Clone();
                roomDatas.Add(data);
            }

            if (roomDatas == null)
            {
                Debug.LogError("Quest Maset-QuestDitaleのMAPIDの指定に誤りがあります。");
                return;
            }

            // A new list replaces the cleared one, so earlier references to the old list are not
            // updated.
            _DungeonRoomDatas = new List<RoomData>(roomDatas);

            // The tutorial map keeps its authored layout; no room or terrain pass runs.
            if (mAPID == MAPDATA.MAPID.MD_TUTORIAL)
            {
                //処理をスキップ
                return;
            }

            // Quests without DUNGEONSELECTPRMs use the per-quest-type passes. The others use the
            // floor-type tables, with room changes applied before terrain, because
            // SetTerrainEffectRoom matches against the room types ChangeRandomRoom leaves behind.
            if (_quest.DUNGEONSELECTPRMs.Count == 0)
            {
                //元ランダム化の仕様を当てはめる
                ChangeRandomRoomMapDataNeeded(_quest);
            }
            else
            {
                ChangeRandomRoom();
                SetTerrainEffectRoom();
            }
        }

        /// <summary>
        /// クエストがムゲンの時のみいまるの部屋かな？
        /// ルームイベントを強制変更
        /// </summary>
        private void ChangeRoomEventForced()
        {
            Debug.Log("=> Call ChangeRoomEventForced");

            // Only MUGEN quests are changed. In them every LACRIMA_RED room becomes LACRIMA, with
            // no exception for the (0,0) room.
            if (_quest.eQUESTTYPE != QUEST.EQUESTTYPE.MUGEN)
            {
                Debug.Log("=> Call ChangeRoomEventForced Not Mugen Quest");

                //何もしない
                return;
            }

            foreach (var rd in _DungeonRoomDatas)
            {
                if (rd.eROOMTYPE == EV.EROOMTYPE.LACRIMA_RED)
                {
                    rd.eROOMTYPE = EV.EROOMTYPE.LACRIMA;
                }
            }
        }

        /// <summary>
        /// クエストのフロアタイプから変更する処理
        /// </summary>
        private void ChangeRandomRoom()
        {
            Debug.Log($"=> Call ChangeRandomRoom {_saveData.tmpQuestData.FLOOR_TYPE}");

            if (_quest.DUNGEONSELECTPRMs.Count == 0)
            {
                Debug.Log("ChangeRandomRoom DUNGEONSELECTPRMs = 0");

                //何もしない
                return;
            }

            // The settings are picked by matching the save's temporary FLOOR_TYPE; the first match
            // is used, and no match means no changes.
            var prm = _quest.DUNGEONSELECTPRMs.Find(dsp => dsp.CURRENT_FLOOR_TYPE == _saveData.tmpQuestData.FLOOR_TYPE);
            if (prm == null)
            {
                Debug.Log("ChangeRandomRoom FLOOR_TYPE null");

                //何もしない
                return;
            }

            // With ENABLE_ORIGINAL_ROOM_CHANGE set, the create type chooses which extra pass runs
            // first. SC_S1F to SC_S3F call ChangeRandomRoomLodingMap, SC_M1F and SC_M2F call
            // ChangeRandomRoomMapDataNeeded, and any other type runs neither.
            if (prm.ENABLE_ORIGINAL_ROOM_CHANGE == true)
            {
                var type = GetEDungeonCreateType();

                if (type == EDungeonCreateType.SC_S1F ||
                    type == EDungeonCreateType.SC_S2F ||
                    type == EDungeonCreateType.SC_S3F)
                {
                    ChangeRandomRoomLodingMap(_quest.eQUESTTYPE);
                }
                else if (type == EDungeonCreateType.SC_M1F ||
                    type == EDungeonCreateType.SC_M2F)
                {
                    ChangeRandomRoomMapDataNeeded(_quest);
                }
            }

            // Entries run in list order against the types left by earlier entries, so one entry
            // can convert rooms that an earlier entry has just produced.
            foreach (var prm2 in prm.FLOOR_ROOM_CHANGE_PRMS)
            {
                var change = prm2;

                // NUM -1 converts every BASETYPE room except the one at (0,0).
                if (change.NUM == -1)
                {
                    //全てを対象にする
                    foreach (var rd in _DungeonRoomDatas)
                    {
                        if (rd.eROOMTYPE == change.BASETYPE && rd.Id != new Vector2(0, 0))
                        {
                            rd.eROOMTYPE = change.CHANGE_TYPE;
                        }
                    }
                }
                else
                {
                    //任意の部屋をピックアップ
                    var rand = new System.Random();

                    // Random sort keys shuffle the matching rooms, and the first NUM of them are
                    // taken. With fewer matches than NUM, all of them convert; NUM 0 or a value
                    // below -1 converts none, since Take treats a negative count as zero. The
                    // (0,0) room is not excluded in this branch.
                    var rooms = _DungeonRoomDatas
                        .Where(rd => rd.eROOMTYPE == change.BASETYPE)
                        .OrderBy(r => rand.Next())
                        .Take(change.NUM)
                        .ToList();

                    foreach (var rd in rooms)
                    {
                        rd.eROOMTYPE = change.CHANGE_TYPE;
                    }
                }
            }
        }

        /// <summary>
        /// クエストのフロアタイプから変更する処理
        /// </summary>
        private void SetTerrainEffectRoom()
        {
            Debug.Log($"=> Call SetTerrainEffectRoom {_saveData.tmpQuestData.FLOOR_TYPE}");

            if (_quest.DUNGEONSELECTPRMs.Count == 0)
            {
                Debug.Log("SetTerrainEffectRoom DUNGEONSELECTPRMs = 0");

                //何もしない
                return;
            }

            var prm = _quest.DUNGEONSELECTPRMs.Find(dsp => dsp.CURRENT_FLOOR_TYPE == _saveData.tmpQuestData.FLOOR_TYPE);
            if (prm == null)
            {
                Debug.Log("SetTerrainEffectRoom null");

                //何もしない
                return;
            }

            //地形制御ルームを決定させる
            foreach (var prm2 in prm.TERRAIN_ROOM_CHANGE_PRMS)
            {
                var change = prm2;

                // Only e_TERRAIN_ID changes here, not the room type. The -1 branch skips (0,0),
                // and both branches affect only rooms whose type IsTerrainEnable accepts.
                if (change.NUM == -1)
                {
                    //全てを対象にする
                    foreach (var rd in _DungeonRoomDatas)
                    {
                        if (rd.eROOMTYPE == change.BASETYPE && rd.Id != new Vector2(0, 0) && _dungeonVariable.IsTerrainEnable(rd.eROOMTYPE) == true)
                        {
                            Debug.Log($"SetTerrainEffectRoom Change e_TERRAIN_ID: {change.e_TERRAIN_ID}");
                            rd.e_TERRAIN_ID = change.e_TERRAIN_ID;
                        }
                    }
                }
                else
                {
                    //任意の部屋をピックアップ
                    var rand = new System.Random();

                    // Rooms are picked before the IsTerrainEnable check, so rejected rooms still
                    // use up NUM. Example: NUM 2 with one rejected pick sets terrain on one room
                    // only.
                    var rooms = _DungeonRoomDatas
                        .Where(rd => rd.eROOMTYPE == change.BASETYPE)
                        .OrderBy(r => rand.Next())
                        .Take(change.NUM)
                        .ToList();

                    foreach (var rd in rooms)
                    {
                        if (_dungeonVariable.IsTerrainEnable(rd.eROOMTYPE) == true)
                        {
                            rd.e_TERRAIN_ID = change.e_TERRAIN_ID;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ランダムな部屋をまとめて作る処理
        /// </summary>
        private void ChangeRandomRoomMapDataNeeded(Quest quest)
        {
            Debug.Log($"ランダムパネル：抽選開始!");

            // Each pass walks the rooms in list order and changes at most one: the first eligible
            // room whose CALBETECRandom draw passes its threshold is converted, and break ends the
            // pass. The (0,0) room is never changed. Later passes see earlier results, so a room
            // turned into ENEMY by the first pass can be taken by the ENEMY to LACRIMA pass.
            switch (quest.eQUESTTYPE)
            {
                case QUEST.EQUESTTYPE.SOLO: //通常
                    {
                        //LACRIMA→ENEMY変換 50%
                        foreach (var roomData in _DungeonRoomDatas)
                        {
                            if (roomData.eROOMTYPE == EV.EROOMTYPE.LACRIMA && roomData.Id != new Vector2(0, 0))
                            {
                                //変更抽選
                                if (CALBETECRandom.Range(0, 10) > 5)
                                {
                                    Debug.Log($"ランダムパネル：LACRIMA→ENEMY 抽選成功");

                                    roomData.eROOMTYPE = EV.EROOMTYPE.ENEMY;
                                    break;
                                }
                            }
                        }

                        //LACRIMA→EVENT変換 83%
                        foreach (var roomData in _DungeonRoomDatas)
                        {
                            if (roomData.eROOMTYPE == EV.EROOMTYPE.LACRIMA && roomData.Id != new Vector2(0, 0))
                            {
                                //変更抽選
                                if (CALBETECRandom.Range(0, 10) > 1)
                                {
                                    Debug.Log($"ランダムパネル：LACRIMA→EVENT 抽選成功");

                                    roomData.eROOMTYPE = EV.EROOMTYPE.EVENT;
                                    break;
                                }
                            }
                        }

                        //ENEMY→LACRIMA変換  50%
                        foreach (var roomData in _DungeonRoomDatas)
                        {
                            if (roomData.eROOMTYPE == EV.EROOMTYPE.ENEMY && roomData.Id != new Vector2(0, 0))
                            {
                                //変更抽選
                                if (CALBETECRandom.Range(0, 10) > 5)
                                {
                                    Debug.Log($"ランダムパネル：ENEMY→LACRIMA 抽選成功");

                                    roomData.eROOMTYPE = EV.EROOMTYPE.LACRIMA;
                                    break;
                                }
                            }
                        }

                        //ENEMY→E.E変換  30%
                        foreach (var roomData in _DungeonRoomDatas)
                        {
                            if (roomData.eROOMTYPE == EV.EROOMTYPE.ENEMY && roomData.Id != new Vector2(0, 0))
                            {
                                //変更抽選
                                if (CALBETECRandom.Range(0, 10) > 7)
                                {
                                    Debug.Log($"ランダムパネル：ENEMY→ENEMY_ELITE 抽選成功");

                                    roomData.eROOMTYPE = EV.EROOMTYPE.ENEMY_ELITE;
                                    break;
                                }
                            }
                        }

                        //LACRIMA→ITEM_SELECT変換 50%
                        foreach (var roomData in _DungeonRoomDatas)
                        {
                            if (roomData.eROOMTYPE == EV.EROOMTYPE.LACRIMA && roomData.Id != new Vector2(0, 0))
                            {
                                //変更抽選
                                if (CALBETECRandom.Range(0, 10) > 5)
                                {
                                    Debug.Log($"ランダムパネル：LACRIMA→ITEM_SELECT 抽選成功");

                                    roomData.eROOMTYPE = EV.EROOMTYPE.ITEM_SELECT;
                                    break;
                                }
                            }
                        }

                        // Only QS_LABYRINTH_EN gets this extra pass, which can convert one more
                        // remaining LACRIMA room to ITEM_SELECT_REPLACE.
                        if (quest.ID == EQUESTID.QS_LABYRINTH_EN)
                        {
                            //ラビリンスの場合は、ITEM_SELECT_REPLACEで置き換え50%
                            foreach (var roomData in _DungeonRoomDatas)
                            {
                                if (roomData.eROOMTYPE == EV.EROOMTYPE.LACRIMA && roomData.Id != new Vector2(0, 0))
                                {
                                    //変更抽選
                                    if (CALBETECRandom.Range(0, 10) > 5)
                                    {
                                        Debug.Log($"ランダムパネル：LACRIMA→ITEM_SELECT 抽選成功");

                                        roomData.eROOMTYPE = EV.EROOMTYPE.ITEM_SELECT_REPLACE;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;

                // MUGEN and MULTRA share the LACRIMA_RED passes; any other quest type reaches
                // default and leaves the rooms unchanged.
                case QUEST.EQUESTTYPE.MUGEN: //ムゲン
                case QUEST.EQUESTTYPE.MULTRA:
                    {
                        //LACRIMA_RED→ENEMY変換 50%
                        foreach (var roomData in _DungeonRoomDatas)
                        {
                            if (roomData.eROOMTYPE == EV.EROOMTYPE.LACRIMA_RED && roomData.Id != new Vector2(0, 0))
                            {
                                //変更抽選
                                if (CALBETECRandom.Range(0, 10) > 5)
                                {
                                    roomData.eROOMTYPE = EV.EROOMTYPE.ENEMY;
                                    break;
                                }
                            }
                        }

                        //ENEMY→LACRIMA_RED変換　50％
                        foreach (var roomData in _DungeonRoomDatas)
                        {
                            if (roomData.eROOMTYPE == EV.EROOMTYPE.ENEMY && roomData.Id != new Vector2(0, 0))
                            {
                                //変更抽選
                                if (CALBETECRandom.Range(0, 10) > 5)
                                {
                                    roomData.eROOMTYPE = EV.EROOMTYPE.LACRIMA_RED;
                                    break;
                                }
                            }
                        }

                        //ENEMY→ENEMY_ELITE　20％
                        foreach (var roomData in _DungeonRoomDatas)
                        {
                            if (roomData.eROOMTYPE == EV.EROOMTYPE.ENEMY && roomData.Id != new Vector2(0, 0))
                            {
                                //変更抽選
                                if (CALBETECRandom.Range(0, 10) > 7)
                                {
                                    roomData.eROOMTYPE = EV.EROOMTYPE.ENEMY_ELITE;
                                    break;
                                }
                            }
                        }

                        //LACRIMA_RED→ITEM_SELECT　50％
                        foreach (var roomData in _DungeonRoomDatas)
                        {
                            if (roomData.eROOMTYPE == EV.EROOMTYPE.LACRIMA_RED && roomData.Id != new Vector2(0, 0))
                            {
                                //変更抽選
                                if (CALBETECRandom.Range(0, 10) > 5)
                                {
                                    roomData.eROOMTYPE = EV.EROOMTYPE.ITEM_SELECT;
                                    break;
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        //全体承認タイプにする
        public void OpenRoomFx(Vector2 RoomPos)
        {
            // OpenRoomFx is called on every room connected to RoomPos, not on the room itself;
            // RoomPos has to name a room in _DungeonRoomDatas.
            var cr = _DungeonRoomDatas.Find(rd => rd.Id == RoomPos);

            foreach (var connect in cr.connectRooms)
            {
                _DungeonRoomDatas.Find(rd => rd.Id == connect.ConnectRoomid).RoomObj.GetComponent<DungeonRoomManager>().OpenRoomFx();
            }
        }

        //全部プレイヤーキャラピース配置
        public void DropPlayerCharaPiece()
        {
            // Piece placement is left entirely to _dungeonCharaPieceManager.
            _dungeonCharaPieceManager.StartCharaPiece();
        }
    }
}
