/*
 * Sets up a dungeon floor, moves the player piece between rooms, and handles the bonfire rest
 * between floors. DungeonFloorStart picks the BGM and a creation mode, then starts the matching
 * generator or map loader with a UniTaskCompletionSource. It awaits that source before it opens
 * the start room, navigation and input. MoveChara accepts only rooms next to the current one,
 * commits the new position, plays the landing effects and spends one lantern before the room event
 * starts. BonFireEvent refills the lantern and plays a cut scene whose end event runs
 * DungeonFloorStart again, then saves the new floor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using System.Security.Cryptography;
using CAM;
using CHAR;
using QUEST;
using MAPDATA;
using CALBETEC;
using CALBETEC.UI;
using EV;
using Cysharp.Threading.Tasks;
using System.Threading.Tasks;
using CUT;
using LANTAN;
using AMULET;
using CINEMA;
using AUDIO;
using SYS;
using COMDATA;
using TUT;
namespace DUNGEON
{
    public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager>
    {

        async Task<Vector2> DungeonFloorStart()
        {

            // Clears the tips shown before the floor is built.
            SingletonMonoBehaviour<UtilityManager>.Ins.ClearTipsd();


            // Vector2 is a struct passed by value, so the builders below cannot change StartPos.
            // Only the LoadingMapTeamNeeded branch reassigns it, so every other mode returns and
            // opens the room at (0,0).
            Vector2 StartPos = new Vector2();

            // Each builder receives this source. The await further down blocks until the chosen
            // builder completes it.
            UniTaskCompletionSource mydunTask = new UniTaskCompletionSource();


            // A quest detail BGM of NONE falls back to the quest-wide BGM. The track chosen is
            // kept in _backUpBGM and in GameManager's KEEPEBGM.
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

            // The mode depends on quest type and on any saved CHANGE_MAPID override; see
            // GetEDungeonCreateType.
            EDungeonCreateType eDungeonCreateType = GetEDungeonCreateType();

            switch (eDungeonCreateType)
            {
                case EDungeonCreateType.CreateRandamall:
                    CreateRandamall(StartPos, mydunTask);
                    break;
                case EDungeonCreateType.CreateNeeded:
                    CreateNeeded(StartPos, mydunTask);
                    break;
                case EDungeonCreateType.LoadingMap:
                case EDungeonCreateType.LoadingMapSolo:
                case EDungeonCreateType.LoadingMapFree:
                    {
                        // The three loading modes share one path. GetMAPID chooses the map and
                        // records _mapIndex, and the LoadingMapData coroutine loads it.
                        MAPDATA.MAPID mAPID = GetMAPID(CurrentQuestDetails.mAPIDs);
                        StartCoroutine(LoadingMapData(StartPos, mydunTask, _quest.eQUESTTYPE, mAPID));
                    }
                    break;
                case EDungeonCreateType.LoadingMapFreeNeeded:
                    {
                        MAPDATA.MAPID mAPID = GetMAPID(CurrentQuestDetails.mAPIDs);
                        MapData mapData = SingletonMonoBehaviour<GameManager>.Ins.mapDataMaster.MapDatas.Find(md => md.ID == mAPID);
                        LoadingMapDataNeeded(StartPos, mydunTask, mAPID);
                        // Rerolls every START room except the one at StartPos.
                        SetRanDomRoomStartEventUpdate(StartPos);
                    }
                    break;
                case EDungeonCreateType.LoadingMapTeamNeeded:
                    {
                        MAPDATA.MAPID mAPID = GetMAPID(CurrentQuestDetails.mAPIDs);
                        MapData mapData = SingletonMonoBehaviour<GameManager>.Ins.mapDataMaster.MapDatas.Find(md => md.ID == mAPID);
                        // Picks a random START room from the master map data before loading, so
                        // the piece begins in a real start room.
                        StartPos = GetRanDomPlayerPos(mapData);
                        LoadingMapDataNeeded(StartPos, mydunTask, mAPID);
                        SetRanDomRoomStartEventUpdate(StartPos);
                    }
                    break;
            }
            // These calls run before the await. A coroutine loader started above may still be
            // running when they execute.
            ConvertUniqueItemRoom();
            _dungeonCharaPieceManager.ResetCharaPice();
            DropPlayerCharaPiece();

            // The start cut-in appears only on the quest's start floor. Floors entered later, for
            // example after a bonfire, skip it.
            if (_currentFloor == _quest.StartFloor)
            {
                switch (_quest.eQUESTTYPE)
                {
                    case EQUESTTYPE.SOLO:
                        // In solo play, a tutorial shows the tutorial cut-in. Otherwise the start
                        // text appears only once TR_DUNGEON_003 has been obtained. MULTI likewise
                        // needs TR_QUEST_006, while MUGEN always shows it.
                        if (IsTutorial())
                        {

                            //アラートを飛ばす
                            SingletonMonoBehaviour<UtilityManager>.Ins.SetCutinText(ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_START_TUTORIAL.ToString());
                        }
                        else if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUTORIALID.TR_DUNGEON_003) == true)
                        {

                            //アラートを飛ばす
                            SingletonMonoBehaviour<UtilityManager>.Ins.SetCutinText(ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_START_DUNGEON.ToString());
                        }

                        break;
                    case EQUESTTYPE.MUGEN:
                        SingletonMonoBehaviour<UtilityManager>.Ins.SetCutinText(ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_START_DUNGEON.ToString());

                        break;
                    case EQUESTTYPE.MULTI:
                        if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUTORIALID.TR_QUEST_006) == true)
                        {
                            //アラートを飛ばす

                            SingletonMonoBehaviour<UtilityManager>.Ins.SetCutinText(ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_START_DUNGEON.ToString());
                        }

                        break;
                }

            }

            // Everything after this line needs the finished room list in _DungeonRoomDatas.
            await mydunTask.Task;



            //開始フロアのダンジョン部屋を開く

            OpenRoomFx(StartPos);

            DungeonScreenControl(true);

            SingletonMonoBehaviour<UtilityManager>.Ins.EnableDungeonPointer(true);

            RoomData roomData = _DungeonRoomDatas.Find(drd => drd.Id == StartPos);
            SetRoomNavigation(roomData);


            ConnectRoomInteractable(StartPos);

            EnableEventListerner(true);

            // The flag is cleared once the floor is interactive. MoveChara also clears it when a
            // room that is not adjacent is chosen.
            _semFlg = false;
            //ダンジョンUIショートカット
            DungeonShortCut();
            //カレントポジション　
            if (eDungeonCreateType == EDungeonCreateType.CreateNeeded)
            {
                // CreateNeeded floors always fade the current panel. Other modes fade it only for
                // MUGEN and MULTI, so solo loaded maps skip the fade.
                CurrentPanelFade(StartPos);
            }
            else
            {
                switch (_quest.eQUESTTYPE)
                {
                    case EQUESTTYPE.SOLO:
                        break;
                    case EQUESTTYPE.MUGEN:
                    case EQUESTTYPE.MULTI:
                        CurrentPanelFade(StartPos);
                        break;
                    default:
                        break;
                }
            }

            return StartPos;

        }


        /// <summary>
        /// Starts from CreateNeeded. A saved CHANGE_MAPID forces LoadingMapSolo for SOLO and
        /// LoadingMapTeamNeeded for MULTI or MUGEN. Without it, the quest detail's own type is
        /// used. Any other quest type keeps CreateNeeded.
        /// </summary>
        EDungeonCreateType GetEDungeonCreateType()
        {
            EDungeonCreateType eDungeonCreateType = EDungeonCreateType.CreateNeeded;
            switch (_quest.eQUESTTYPE)
            {
                case EQUESTTYPE.SOLO:
                    if (_saveData.tmpQuestData.CHANGE_MAPID != MAPDATA.MAPID.NONE)
                    {
                        eDungeonCreateType = EDungeonCreateType.LoadingMapSolo;
                    }
                    else
                    {
                        eDungeonCreateType = CurrentQuestDetails.EDUNGEON_CREATE_TYPE;
                    }
                    break;
                case EQUESTTYPE.MULTI:
                case EQUESTTYPE.MUGEN:
                    if (_saveData.tmpQuestData.CHANGE_MAPID != MAPDATA.MAPID.NONE)
                    {
                        eDungeonCreateType = EDungeonCreateType.LoadingMapTeamNeeded;
                    }
                    else
                    {
                        eDungeonCreateType = CurrentQuestDetails.EDUNGEON_CREATE_TYPE;
                    }
                    break;
            }
            return eDungeonCreateType;
        }

        
        /// <summary>
        /// A saved CHANGE_MAPID is returned directly, and _mapIndex is left unchanged. Otherwise a
        /// map is drawn at random, excluding the previously chosen one. For example, with [A,B,C]
        /// and a last index of 1, the pool is [A,C]. A draw of 1 returns C and sets _mapIndex to 2,
        /// its index in the full list.
        /// </summary>
        public MAPDATA.MAPID GetMAPID(List<MAPID> mAPIDs)
        {
            if (_saveData.tmpQuestData.CHANGE_MAPID != MAPDATA.MAPID.NONE)
            {
                return _saveData.tmpQuestData.CHANGE_MAPID;
            }
            // LoadEntryMapId yields -1 when there is no previous choice, which keeps the whole
            // list in the pool.
            int lastSelectedIndex = LoadEntryMapId(mAPIDs.Count);


            // When a previous choice exists, that map ID is dropped from the pool so the same map
            // is not picked twice in a row. If every entry equals that ID, the full list is used
            // instead.
            List<MAPDATA.MAPID> availableIndexes = lastSelectedIndex != -1
                   ? mAPIDs.Where(mp => mp != mAPIDs[lastSelectedIndex]).ToList()
                   : new List<MAPDATA.MAPID>(mAPIDs);
            // For example, [A,A] with a last index of 0 filters down to nothing, so the full list
            // is restored.
            if (availableIndexes.Count == 0)
            {
                availableIndexes = new List<MAPDATA.MAPID>(mAPIDs);
            }

            // An empty master list logs a data error and returns NONE.
            if (mAPIDs.Count == 0)
            {
                Debug.Log("Quest Master :QuestDetails MAPID 設定ミス");

                return MAPDATA.MAPID.NONE;
            }

            var rnd = CALBETECRandom.Range(0, availableIndexes.Count);

            Debug.Log($"GetMAPID rnd:{rnd}");
            // _mapIndex is the position in the original list, not in the filtered pool.
            // BonFireEvent_EndEvent later saves it as FloorData.mapindex.
            _mapIndex = mAPIDs.FindIndex(mp=>mp == availableIndexes[rnd]);
            return availableIndexes[rnd];
        }



        /// <summary>
        /// Refreshes the player piece to match the main character's CHARAID.
        /// </summary>
        public void PiceUpdate()
        {
            CharaData charaData = _saveData.GetMainCharaData();
            _dungeonCharaPieceManager.UpdatePice(charaData.PlayerData.eCHARAID);
        }

        /// <summary>
        /// Chooses one START room at random from the master map data. If there is none, it logs the
        /// error and returns (0,0).
        /// </summary>
        Vector2 GetRanDomPlayerPos(MapData mapData)
        {
            List<RoomData> roomData = mapData.roomDatas.FindAll(dr => dr.eROOMTYPE == EROOMTYPE.START);
            if (roomData == null || roomData.Count == 0)
            {
                Debug.Log("スタート地点が見つかりません　EROOMTYPE.STARTを一部屋以上作成してください");
                return new Vector2();
            }

            int rnd = CALBETECRandom.Range(0, roomData.Count);
            Debug.Log("GetRanDomPlayerPos Random.Range  rnd" + rnd);

            Debug.Log("スタート地点を決定 :" + rnd + " ID:" + roomData[rnd].Id);

            return roomData[rnd].Id;



        }
        /// <summary>
        /// List.FindAll returns an empty list rather than null. When there are no START rooms, the
        /// message is logged and the loop does nothing. Every START room of the built floor other
        /// than StartPos goes through ReRoomUpdate.
        /// </summary>
        void SetRanDomRoomStartEventUpdate(Vector2 StartPos)
        {

            List<RoomData> roomData = _DungeonRoomDatas.FindAll(dr => dr.eROOMTYPE == EROOMTYPE.START);
            if (roomData == null || roomData.Count == 0)
            {
                Debug.Log("スタート地点が見つかりません　EROOMTYPE.STARTを一部屋以上作成してください");
            }

            int i = 0;
            foreach (var room in roomData)
            {

                if (room.Id != StartPos)
                {
                    ReRoomUpdate(room);
                }
                i++;

            }


        }

        /// <summary>
        /// スタート地点で処理が走った時の処理 再抽選が走る場合がある
        /// </summary>
        /// <param name="pos"></param>
        void SetRanDomRoomUpdate(Vector2 pos)
        {
            // An unknown position returns silently without rerolling anything.
            RoomData roomData = _DungeonRoomDatas.Find(dr => dr.Id == pos);
            if (roomData == null) { return; }

            ReRoomUpdate(roomData);

        }






        /// <summary>
        /// アイテムバックの初期設定
        /// </summary>
        void InitItemBag()
        {
            // Sets the base slot count for the quest type, then applies the difficulty offset. Any
            // other quest type keeps the current itemSlot before the offset.
            switch (_quest.eQUESTTYPE)
            {
                case EQUESTTYPE.SOLO:
                    _saveData.itemSlot = _systemVariableMaster.SystemPrm.DefultItemSlot_Solo;
                    break;
                case EQUESTTYPE.MUGEN:
                    _saveData.itemSlot = _systemVariableMaster.SystemPrm.DefultItemSlot_Mugen;
                    break;
                case EQUESTTYPE.MULTI:
                    _saveData.itemSlot = _systemVariableMaster.SystemPrm.DefultItemSlot_Multi;
                    break;
            }
            DifficultyItemBag();

        }
        /// <summary>
        /// 冒険開始時のランタンの初期化処理
        /// </summary>
        void InitLantan(int LantanNum)
        {

            // The order matters. The base value comes first, then the difficulty offset, the
            // ability ID and the DUNGEON_START_LANTAN amulet effect. The lantern UI is initialised
            // last, so it shows the final value.
            _saveData.currentDungeon.CurrentLantan = LantanNum;

            DifficultyLantan();

            _saveData.ELANTANABILITYID = _quest.lANTANABILITYID;
            SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffect(EEFFECT_TIMING.DUNGEON_START_LANTAN);

            BDUILantanManager.Ins.Init();


        }

        /// <summary>
        /// 難易度によるアイテムバッグの増減
        /// </summary>
        void DifficultyItemBag()
        {
            // The result is clamped at zero. For example, a base of 3 with a difficulty offset of
            // -5 gives -2, which is stored as 0.
            int itembag = _saveData.itemSlot + _saveData.tmpQuestData.Difficulty.ItemBag;
            _saveData.itemSlot = itembag <= 0 ? 0 : itembag;

        }
        /// <summary>
        /// 難易度によるランタン値の増減
        /// </summary>
        void DifficultyLantan()
        {
            // Unlike the item bag, this offset is added with no lower bound.
            _saveData.currentDungeon.CurrentLantan += _saveData.tmpQuestData.Difficulty.Lantern;


        }

        //--------------ダンジョン部分--------------

        public IEnumerator MoveChara(Vector2 newplayerpos, GameObject roomobject)
        {
            Debug.Log("=> Call MoveChara");

            // In a tutorial, the spotlight is hidden and every room's navigation icon is cleared
            // before the move.
            if (IsTutorial())
            {
                SingletonMonoBehaviour<UtilityManager>.Ins.HideSpot(0);
                _DungeonRoomDatas.ForEach(s =>
                {
                    s.RoomObj.GetComponent<DungeonRoomManager>().CleaNaviIcon();

                });
            }

            // The target must be in the current room's connection list. That list also supplies
            // the direction of the move.
            RoomData roomData = _DungeonRoomDatas.Find(drd => drd.Id == _saveData.currentDungeon.CurrentPos);
            ConnectRoom connectRoom = roomData.connectRooms.Find(cr => cr.ConnectRoomid == newplayerpos);

            // A rejected choice clears _semFlg and ends before any state or UI changes.
            if (connectRoom == null)
            {
                Debug.Log("隣接ルーム以外を選択");
                _semFlg = false;
                yield break;
            }

            // Shortcuts, button navigation, the dungeon UI, event listeners and the option button
            // are all disabled before the move. This keeps input from arriving while the piece is
            // moving.
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            SelectableUtility.SetCleanNavigation(GetRoombuttonList(roomData.connectRooms));

            SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false, EUIOBJ.NONE);

            EnableEventListerner(false);

            DungeonScreenControl(false);

            SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);

            eDIRECTION = connectRoom.eROOMCONNECT;

            // The save keeps the first connection direction only while it is still NONE.
            // eDIRECTION is overwritten on every move.
            if (_saveData.currentDungeon.eROOMCONNECT == EROOMCONNECT.NONE)
            {
                _saveData.currentDungeon.eROOMCONNECT = eDIRECTION;
            }

            _saveData.currentDungeon.eDIRECTION = eDIRECTION;


            // The position is committed before any animation, so the room event and saves see the
            // new room.
            _saveData.currentDungeon.CurrentPos = newplayerpos;
            _tmpRoomObject = roomobject;


            SingletonMonoBehaviour<UtilityManager>.Ins.EnableDungeonPointer(false);
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayDungeonPointer();

            // An open reward screen is closed, and its saved resume data is dropped.
            if (GameManager.Ins.GetScreenReward() != null)
            {

                SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(false);
                UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();
                GameManager.Ins.CloseRewardScreen(unityEvent);
                _saveData.currentDungeon.rewardSaveResume = null;
            }
            MoveCharaPiece(eDIRECTION);

            // The effect at room (0,0) plays at once. The target room's effect follows after 0.4s
            // when its Roomlife is 0 or less, and after 0.15s otherwise.
            StartCoroutine(PlayLandingFX(GetRoomObject(new Vector2(0, 0))));

            if (_tmpRoomObject.GetComponent<DungeonRoomManager>().RoomData.Roomlife <= 0)
            {
                StartCoroutine(PlayLandingFX(_tmpRoomObject, 0.4f));
            }
            else
            {
                StartCoroutine(PlayLandingFX(_tmpRoomObject, 0.15f));
            }
            StartCoroutine(_tmpRoomObject.GetComponent<DungeonRoomManager>().ActionPanelAnimeStop(_dungeonVariable.WaitStopAnimation));
            // Waits for the same length as ActionPanelAnimeStop, so the room event starts after
            // the panel animation stops.
            yield return new WaitForSeconds(_dungeonVariable.WaitStopAnimation);


            // ランタンを減らす
            if (0 < _saveData.currentDungeon.CurrentLantan)
            {

                _saveData.currentDungeon.CurrentLantan--;
            }



            // Refreshes the list of drawn rooms before the event of the new room runs.
            _ViewroomDatas = _DungeonRoomDatas.FindAll(drd => drd.DrawFlag);

            StartDungeonRoomEvent();

        }
        /// <summary>
        /// The order is: hide the UI, save as FLOOR_START_NEXT_FLOOR, and refill the lantern to
        /// MAXSTEPS with the difficulty and amulet adjustments. Then the bonfire cut scene opens,
        /// and its end event continues in BonFireEvent_EndEvent.
        /// </summary>
        void BonFireEvent()
        {
            Debug.Log("=> Call BonFireEvent");
            SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false, EUIOBJ.NONE);
            EnableEventListerner(false);
            DungeonScreenControl(false);

            UpdateSaveData(ESAVETYPE.FLOOR_START_NEXT_FLOOR);
            InitLantan(CurrentQuestDetails.MAXSTEPS);
            SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffect(EEFFECT_TIMING.AMULET_GET_AND_FLOOR_START);

            SingletonMonoBehaviour<UtilityManager>.Ins.EnableDungeonPointer(false);
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayDungeonPointer();

            CutSceneManager_in cutSceneManager_In = new CutSceneManager_in();
            cutSceneManager_In.eCUTID1 = ECUTID.BORNFIRE;

            cutSceneManager_In.QUESTTYP = _quest.eQUESTTYPE;
            cutSceneManager_In.FLOORSTART_REST = true;

            UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();
            unityEvent.AddListener(() =>
            {
                BonFireEvent_EndEvent();

            });
            cutSceneManager_In.EndEvent = unityEvent;
            GameManager.Ins.OpenCutScene(cutSceneManager_In);

            switch (_quest.eQUESTTYPE)
            {
                case EQUESTTYPE.MULTI:

                    // Only MULTI hides the lantern UI during the rest.
                    _screenBDUI.GetComponent<BDUIManager>().GetUIObject(EUIOBJ.LANTERN).SetActive(false);
                    break;
                case EQUESTTYPE.SOLO:
                    break;
                case EQUESTTYPE.MUGEN:
                    break;

            }

            // The resume type is BONFIER when this autosave runs. BonFireEvent_EndEvent switches
            // it to DUNGEON after the new floor is built.
            _saveData.eRESUME_TYPE = ERESUME_TYPE.BONFIER;
            GameManager.Ins.AutoSave(message: true);


        }

        /// <summary>
        /// This method is async void, so the cut scene end event that calls it cannot await it. It
        /// restores the camera and the dungeon screen, builds the next floor through
        /// DungeonFloorStart, then saves the turn end at the returned start position.
        /// </summary>
        public async void BonFireEvent_EndEvent()
        {

            SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false, EUIOBJ.NONE);
            SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(false);
            CameraInit();

            _screenBDUI.SetActive(true);

            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIDungeonScreen(_quest.ID);

            //ボンファイアステップを増やした上で、フロアスタートを実行
            Vector2 startPos = await DungeonFloorStart();

            //セーブ
            UpdateSaveData(ESAVETYPE.TURNEND, startPos);

            _bDUICameraControl = _screenBDUI.GetComponent<BDUIManager>().GetUIObject(EUIOBJ.CAMERA);
            // Clears the pan button's listeners and binds the camera pan control to it again.
            GetButton(_bDUICameraControl.GetComponent<BDUICameraControlManager>().GetPanButtonObject()).RemoveAllAndAddListener(() =>
            {
                StartPanCameraControl();
            });


            // The entry data records the current floor and the _mapIndex set by GetMAPID during
            // DungeonFloorStart. With it, the floor's map choice is saved with the quest.
            QuestEntryData questEntryData = new QuestEntryData();
            questEntryData.ID = _quest.ID;
            questEntryData.eDEFFID = _dungeonManager_In.eDEFFID;
            questEntryData.TalkSkip = _dungeonManager_In.talkSkipFlg;

            FloorData floordata = new FloorData();
            floordata.FloorNum = _currentFloor;
            floordata.mapindex = _mapIndex;
            questEntryData.floorDatas.Add(floordata);






            SingletonMonoBehaviour<QuestEntryDataManager>.Ins.SetQuestEntryData(questEntryData);

            //ダンジョン作成の保存部分をオートセーブ

            _saveData.eRESUME_TYPE = ERESUME_TYPE.DUNGEON;

            // Autosaves the newly built dungeon with the DUNGEON resume type.
            GameManager.Ins.AutoSave(true);
        }
        /// <summary>
        /// pos must match a room. Otherwise Find returns null and reading RoomObj throws.
        /// </summary>
        GameObject GetRoom(Vector2 pos)
        {
            return _DungeonRoomDatas.Find(vd => vd.Id == pos).RoomObj;
        }
        /// <summary>
        /// Waits for the delay, then plays the room's landing particle system. A null room is
        /// skipped only after the wait.
        /// </summary>
        IEnumerator PlayLandingFX(GameObject roomobjct, float wait = 0)
        {
            yield return new WaitForSeconds(wait);
            if (roomobjct != null)
            {
                roomobjct.GetComponent<DungeonRoomManager>()._landing_fx.GetComponent<ParticleSystem>().Play();

            }

        }





    }
}
