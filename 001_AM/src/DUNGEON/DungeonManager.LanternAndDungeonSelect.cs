/*
 * Updates the room map after each move and runs the lantern (floor-master) event flow for the
 * current floor. After a move, one of three DisableRoomEvent variants locks the room just left. It
 * closes, locks or rerolls that room's other neighbours through their DungeonRoomManager, and
 * starts the open effect on rooms connected to the current position. ConnectRoomInteractable and
 * SelectRoomInteractable then decide which room buttons take input and which one gets UI focus.
 * LantanEvent clears any open reward screen and hands off by quest type to a solo, multi or mugen
 * routine; DungeonSelect, after a chain of guards, opens a dungeon-select cut scene. All of these
 * share eDIRECTION, _saveData.currentDungeon, _DungeonRoomDatas, _eventNum, _dungeonCenarioFlg and
 * _dungeonSelectFlg, so they depend on those being set for the current move.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DUNGEON
{
    public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager>
    {
        /// <summary>
        /// 前回ルームの選択をはずす
        /// </summary>
        void DisableRoomEventTeam()
        {
            //開始時(次のルームはまだない）
            if (eDIRECTION == EROOMCONNECT.NONE) return;

            //前回ルームを操作できなくする
            RoomData PreRoomData = ReverseRoomData(eDIRECTION);
            // Team variant. PreRoomData is resolved from eDIRECTION, the direction of the last
            // move. Turning off both interactable and blocksRaycasts stops the room reacting and
            // stops it catching pointer hits meant for rooms behind it.
            PreRoomData.RoomObj.GetComponent<CanvasGroup>().interactable = false;
            PreRoomData.RoomObj.GetComponent<CanvasGroup>().blocksRaycasts = false;

            // StartDirRoom is resolved from the direction saved on the current dungeon and may be
            // null; every later use checks for null first.
            RoomData StartDirRoom = ReverseRoomData(_saveData.currentDungeon.eROOMCONNECT);
            var preDungeonRoomManager = PreRoomData.RoomObj.GetComponent<DungeonRoomManager>();
            // The room just left only gets PreCloseRoom, while its other neighbours below get the
            // full CloseRoom.
            preDungeonRoomManager.PreCloseRoom();

            // Each neighbour of the previous room that is not the current position is closed and
            // stripped of all input: utility event listeners, button click listeners, interactable
            // and raycasts. The neighbour that is the current position goes to the else branch
            // instead.
            for (int i = 0; i < PreRoomData.connectRooms.Count; i++)
            {
                if (_saveData.currentDungeon.CurrentPos != PreRoomData.connectRooms[i].ConnectRoomid)
                {
                    // Find returns null when no room has the id, and the result is dereferenced at
                    // once, so every ConnectRoomid must exist in _DungeonRoomDatas.
                    RoomData roomdata = _DungeonRoomDatas.Find(
                        rd => rd.Id == PreRoomData.connectRooms[i].ConnectRoomid);

                    roomdata.RoomObj.GetComponent<DungeonRoomManager>().CloseRoom();
                    SingletonMonoBehaviour<UtilityManager>.Ins.DisableEventListener(roomdata.RoomObj);
                    roomdata.RoomObj.GetComponent<Button>().onClick.RemoveAllListeners();
                    roomdata.RoomObj.GetComponent<CanvasGroup>().interactable = false;
                    roomdata.RoomObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
                }
                else 
                {
                    // Runs only when the last move direction differs from the saved dungeon
                    // direction and a start-direction room exists. That room then loses its open
                    // effect, is pre-closed and is locked like the closed neighbours. When the two
                    // directions match, DisableRootDirection further down handles the case
                    // instead.
                    if ((eDIRECTION != _saveData.currentDungeon.eROOMCONNECT) && !(StartDirRoom is null))
                    {
                        RoomData roomdata = _DungeonRoomDatas.Find(
                        rd => rd.Id == StartDirRoom.Id);

                        roomdata.RoomObj.GetComponent<DungeonRoomManager>().StopOpenRoomFx();

                        roomdata.RoomObj.GetComponent<DungeonRoomManager>().PreCloseRoom();
                        SingletonMonoBehaviour<UtilityManager>.Ins.DisableEventListener(roomdata.RoomObj);
                        roomdata.RoomObj.GetComponent<Button>().onClick.RemoveAllListeners();
                        roomdata.RoomObj.GetComponent<CanvasGroup>().interactable = false;
                        roomdata.RoomObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    }
                }
            }

            RoomData CurrentRoomData = _DungeonRoomDatas.Find(
                    rd => rd.Id == _saveData.currentDungeon.CurrentPos);

            // Stops the current room's own open effect before its neighbours start theirs.
            CurrentRoomData.RoomObj.GetComponent<DungeonRoomManager>().StopOpenRoomFx();

            //現在ルームの挙動を開始
            for (int i = 0; i < CurrentRoomData.connectRooms.Count; i++)
            {
                // Neighbours of the current room get OpenRoomFx except the room just left and,
                // when present, StartDirRoom, which was locked above.
                if (PreRoomData.Id != CurrentRoomData.connectRooms[i].ConnectRoomid)
                {
                    if (!(StartDirRoom is null))
                    {
                        if (StartDirRoom.Id == CurrentRoomData.connectRooms[i].ConnectRoomid)
                        {
                            continue;
                        }
                    }

                    RoomData roomdata = _DungeonRoomDatas.Find(
                    rd => rd.Id == CurrentRoomData.connectRooms[i].ConnectRoomid);

                    roomdata.RoomObj.GetComponent<DungeonRoomManager>().OpenRoomFx();
                }
            }

            // Only when the move continued in the saved direction is DisableRootDirection called,
            // with the previous room's draw position.
            if (eDIRECTION == _saveData.currentDungeon.eROOMCONNECT)
            {
                DisableRootDirection(eDIRECTION, PreRoomData.DrawPos);
            }

            var currentRoomData = _DungeonRoomDatas.Find(
                rd => rd.Id == _saveData.currentDungeon.CurrentPos);
            // Vector2.zero here means no waiting-type neighbour was found.
            var waitId = Vector2.zero;
            foreach (var connect in currentRoomData.connectRooms)
            {
                var connectRoomData = _DungeonRoomDatas.Find(rd => rd.Id == connect.ConnectRoomid);
                // The range test relies on the enum order of R_007 through R_009, inclusive at
                // both ends. If several neighbours match, the last one in connectRooms wins.
                if (connectRoomData.eROOMTYPE >= EV.EROOMTYPE.R_007 && connectRoomData.eROOMTYPE <= EV.EROOMTYPE.R_009)
                {
                    waitId = connectRoomData.Id;
                }
            }
            // When such a room exists, every other neighbour of the current room stops its effect,
            // is pre-closed and has all input removed. This leaves the waiting-type room as the
            // only reachable connection.
            if (waitId != Vector2.zero)
            {
                foreach (var connect in currentRoomData.connectRooms)
                {
                    RoomData connectRoomData = _DungeonRoomDatas.Find(rd => rd.Id == connect.ConnectRoomid);
                    if (connectRoomData.Id != waitId)
                    {
                        var dungeonRoomManager = connectRoomData.RoomObj.GetComponent<DungeonRoomManager>();
                        dungeonRoomManager.StopOpenRoomFx();

                        dungeonRoomManager.PreCloseRoom();
                        SingletonMonoBehaviour<UtilityManager>.Ins.DisableEventListener(connectRoomData.RoomObj);
                        connectRoomData.RoomObj.GetComponent<Button>().onClick.RemoveAllListeners();
                        connectRoomData.RoomObj.GetComponent<CanvasGroup>().interactable = false;
                        connectRoomData.RoomObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    }
                }
            }
        }
        void DisableRoomEventSolo()
        {
            //開始時(次のルームはまだない）
            if (eDIRECTION == EROOMCONNECT.NONE) return;

            //前回ルームを操作できなくする
            RoomData PreRoomData = ReverseRoomData(eDIRECTION);
            // Solo variant: the previous room is locked the same way as in the team variant, but
            // nothing here removes click or event listeners. Neighbours in PRECLOSE state are
            // rerolled, and the current room's neighbours are reopened with input enabled.
            PreRoomData.RoomObj.GetComponent<CanvasGroup>().interactable = false;
            PreRoomData.RoomObj.GetComponent<CanvasGroup>().blocksRaycasts = false;

            RoomData StartDirRoom = ReverseRoomData(_saveData.currentDungeon.eROOMCONNECT);
            PreRoomData.RoomObj.GetComponent<DungeonRoomManager>().PreCloseRoom();

            RoomData CurrentRoomData = _DungeonRoomDatas.Find(
                    rd => rd.Id == _saveData.currentDungeon.CurrentPos);

            // The current room stops its open effect before its neighbours are processed.
            CurrentRoomData.RoomObj.GetComponent<DungeonRoomManager>().StopOpenRoomFx();

            for (int i = 0; i < PreRoomData.connectRooms.Count; i++)
            {
                //現ルームに隣接するドアを閉じる
                if (PreRoomData.connectRooms[i].ConnectRoomid != PreRoomData.Id)
                {
                    //再抽選を行うルーム
                    RoomData ReRoomData = _DungeonRoomDatas.Find(
                    rd => rd.Id == PreRoomData.connectRooms[i].ConnectRoomid);

                    // Rooms that have data but no spawned object are skipped.
                    if(ReRoomData.RoomObj == null) continue;
                    // Only rooms left in PRECLOSE get a new event. ReRoomUpdate runs first so the
                    // new room type is set before StopPreCloseRoom changes the room's display.
                    if (ReRoomData.RoomObj.GetComponent<DungeonRoomManager>().GetRoomCondition() == EROOM_CONDITION.PRECLOSE)
                    {
                        ReRoomUpdate(ReRoomData);
                        ReRoomData.RoomObj.GetComponent<DungeonRoomManager>().StopPreCloseRoom();
                    }
                }
            }

            //共通で通過できなくする
            for (int i = 0; i < PreRoomData.connectRooms.Count; i++)
            {
                // Second pass over the previous room's neighbours, excluding the current position:
                // stops their effect and blocks input, but keeps their listeners and room state.
                if (_saveData.currentDungeon.CurrentPos != PreRoomData.connectRooms[i].ConnectRoomid)
                {
                    RoomData roomdata = _DungeonRoomDatas.Find(
                        rd => rd.Id == PreRoomData.connectRooms[i].ConnectRoomid);

                    roomdata.RoomObj.GetComponent<DungeonRoomManager>().StopOpenRoomFx();

                    roomdata.RoomObj.GetComponent<CanvasGroup>().interactable = false;
                    roomdata.RoomObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
                }
            }

            //現在ルームの挙動を開始
            for (int i = 0; i < CurrentRoomData.connectRooms.Count; i++)
            {
                // Each neighbour of the current room except the one just left gets the open effect
                // and full input. The previous room is not reopened, so it stays locked from the
                // top of the method.
                if (PreRoomData.Id != CurrentRoomData.connectRooms[i].ConnectRoomid)
                {
                    RoomData roomdata = _DungeonRoomDatas.Find(
                    rd => rd.Id == CurrentRoomData.connectRooms[i].ConnectRoomid);

                    roomdata.RoomObj.GetComponent<DungeonRoomManager>().OpenRoomFx();
                    roomdata.RoomObj.GetComponent<CanvasGroup>().interactable = true;
                    roomdata.RoomObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
            }
        }

        void ReRoomUpdate(RoomData UpdateRoom)
        {
            // Uses the first FLOOR_CNVs entry whose eROOMTYPE matches the room. With no match or
            // an empty roomEvents list, the room is left unchanged.
            var floorCNV = _quest.FLOOR_CNVs.Find(fc => fc.eROOMTYPE == UpdateRoom.eROOMTYPE);
            if (floorCNV is not null && floorCNV.roomEvents.Count > 0)
            {
                // rnd is used directly as an index into roomEvents. For example, with three events
                // and rnd 2, the room becomes roomEvents[2].
                int rnd = CALBETECRandom.Range(0, floorCNV.roomEvents.Count);
                Debug.Log("ReRoomUpdate Random.Range  rnd" + rnd.ToString());
                // The data's room type changes even when no RoomObj exists; only the visual update
                // waits for an object.
                UpdateRoom.eROOMTYPE = floorCNV.roomEvents[rnd];
                if (UpdateRoom.RoomObj != null)
                {
                    UpdateRoom.RoomObj.GetComponent<DungeonRoomManager>().UpdateRoomEvent(floorCNV.roomEvents[rnd]);
                }
            }
        }

        void DisableRoomEvent(Vector2 currentPos)
        {
            //開始時(次のルームはまだない）
            if (eDIRECTION == EROOMCONNECT.NONE) return;

            //前回ルームを操作できなくする
            RoomData PreRoomData = ReverseRoomData(eDIRECTION);
            // Position-driven variant. The previous room loses its listeners and interactable
            // flag, but blocksRaycasts is left as it was.
            SingletonMonoBehaviour<UtilityManager>.Ins.DisableEventListener(PreRoomData.RoomObj);
            PreRoomData.RoomObj.GetComponent<Button>().onClick.RemoveAllListeners();
            PreRoomData.RoomObj.GetComponent<CanvasGroup>().interactable = false;

            PreRoomData.RoomObj.GetComponent<DungeonRoomManager>().PreCloseRoom();

            for (int i = 0; i < PreRoomData.connectRooms.Count; i++)
            {
                // Each neighbour of the previous room other than currentPos is closed, has its
                // click listeners cleared and becomes non-interactable. Its utility event
                // listeners and raycast blocking are not changed here.
                if (currentPos != PreRoomData.connectRooms[i].ConnectRoomid)
                {
                    RoomData roomdata = _DungeonRoomDatas.Find(
                        rd => rd.Id == PreRoomData.connectRooms[i].ConnectRoomid);


                    roomdata.RoomObj.GetComponent<DungeonRoomManager>().CloseRoom();
                    roomdata.RoomObj.GetComponent<Button>().onClick.RemoveAllListeners();
                    roomdata.RoomObj.GetComponent<CanvasGroup>().interactable = false;
                }
            }

            //現在ルームの挙動を開始
            RoomData CurrentRoomData = _DungeonRoomDatas.Find(
                    rd => rd.Id == currentPos);
            // Stops the current room's effect, then starts OpenRoomFx on every neighbour except
            // the room just left. Input on those neighbours is not changed here.
            CurrentRoomData.RoomObj.GetComponent<DungeonRoomManager>().StopOpenRoomFx();
            for (int i = 0; i < CurrentRoomData.connectRooms.Count; i++)
            {
                if (PreRoomData.Id != CurrentRoomData.connectRooms[i].ConnectRoomid)
                {
                    RoomData roomdata = _DungeonRoomDatas.Find(
                    rd => rd.Id == CurrentRoomData.connectRooms[i].ConnectRoomid);

                    roomdata.RoomObj.GetComponent<DungeonRoomManager>().OpenRoomFx();
                }
            }
        }

        void ConnectRoomInteractable(Vector2 roomPos)
        {
            // Works in two passes, and the order matters: first every spawned room is locked, then
            // only the neighbours of roomPos are unlocked. Reversing the passes would lock the
            // neighbours again. roomPos must exist in _DungeonRoomDatas.
            RoomData currentRoom = _DungeonRoomDatas.Find(rd => rd.Id == roomPos);
            foreach (var room in _DungeonRoomDatas)
            {
                //本来ありえないが抜けがあるかもしれないので安全策
                if (room.RoomObj != null)
                {
                    // Locks every room that has an object, including the room at roomPos itself.
                    room.RoomObj.GetComponent<CanvasGroup>().interactable = false;
                    room.RoomObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
                }
            }
            foreach (var connct in currentRoom.connectRooms)
            {
                RoomData connectRoom = _DungeonRoomDatas.Find(rd => rd.Id == connct.ConnectRoomid);
                if (connectRoom.RoomObj != null)
                {
                    connectRoom.RoomObj.GetComponent<CanvasGroup>().interactable = true;
                    connectRoom.RoomObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
            }
        }

        void SelectRoomInteractable(RoomData RoomData)
        {
            // Picks which neighbour button gets UI focus. An unknown room id returns early, and in
            // that case the dungeon pointer is not enabled.
            var currentRoomData = _DungeonRoomDatas.Find(rd => rd.Id == RoomData.Id);
            if (currentRoomData is null) return;

            if (eDIRECTION == EROOMCONNECT.NONE)
            {
                // At the start of a dungeon (no direction yet), focus goes to the first
                // connection, so connectRooms must have at least one entry.
                var rid = currentRoomData.connectRooms[0].ConnectRoomid;

                var room = _DungeonRoomDatas.Find(
                             rd => rd.Id == rid);

                GetButton(room.RoomObj).Select();
                return;
            }

            // If a connection continues in the same direction as the last move, that room gets
            // focus (else branch at the end). Otherwise the choice depends on the dungeon create
            // type.
            var connectroom = currentRoomData.connectRooms.Find(cr => cr.eROOMCONNECT == eDIRECTION);
            if (connectroom is null)
            {
                //単独チームの場合、戻る方向も選択できる
                if (GetEDungeonCreateType() == QUEST.EDungeonCreateType.LoadingMapFree)
                {
                    //Select順Queue用リストにセット
                    var first_flg = false;
                    // Free-map rule: focus the first neighbour whose id never appears in TrailPos,
                    // that is, a room not yet visited on this dungeon's trail.
                    foreach (var connectroom2 in currentRoomData.connectRooms)
                    {
                        var count = _saveData.currentDungeon.TrailPos.Count(tp => tp == connectroom2.ConnectRoomid);
                        if (count == 0)
                        {
                            var room = _DungeonRoomDatas.Find(
                            rd => rd.Id == connectroom2.ConnectRoomid);
                            GetButton(room.RoomObj).Select();
                            first_flg = true;

                            break;
                        }
                    }
                    if (!first_flg)
                    {
                        //戻るも含めて選択しなければならない場合は、
                        //最初に自動選択したものじゃない方になる

                        //基本的には方向なし選択を行うことはないが最悪の場合最初に戻る方向を選ぶ
                        EROOMCONNECT eROOMCONNECT = EROOMCONNECT.NONE;
                        // Every neighbour is on the trail, so take the first connection that does
                        // not lead back along the reverse of the last move. Example: with
                        // connections {back, north} both visited, north is chosen.
                        foreach (var cr in currentRoomData.connectRooms)
                        {
                            var RDir = ReverseRoomDirection(eDIRECTION);
                            if (RDir != cr.eROOMCONNECT)
                            {
                                eROOMCONNECT = cr.eROOMCONNECT;
                                break;
                            }
                        }

                        // 方向なし選択
                        if (eROOMCONNECT == EROOMCONNECT.NONE)
                        {
                            // Only if every connection leads back, as with a dead end holding a
                            // single connection, does focus go back the way the party came.
                            eROOMCONNECT = ReverseRoomDirection(eDIRECTION);
                        }

                        // eROOMCONNECTに従って、Selecが必要なroomを選択する
                        var rid = currentRoomData.connectRooms.Find(
                            cr => cr.eROOMCONNECT == eROOMCONNECT).ConnectRoomid;

                        var room = _DungeonRoomDatas.Find(
                        rd => rd.Id == rid);
                        GetButton(room.RoomObj).Select();
                    }
                }
                else
                {
                    // Other create types never offer the way back: focus goes to the first
                    // connection not in the reverse direction. If every connection is reverse,
                    // nothing gets focus, but the pointer is still enabled below.
                    foreach (var connectroom2 in currentRoomData.connectRooms)
                    {
                        if (ReverseRoomDirection(eDIRECTION) != connectroom2.eROOMCONNECT)
                        {
                            var room = _DungeonRoomDatas.Find(
                            rd => rd.Id == connectroom2.ConnectRoomid);
                            GetButton(room.RoomObj).Select();

                            break;
                        }
                    }
                }
            }
            else
            {
                // Continuing straight: the connection in eDIRECTION is known to exist from the
                // check above.
                var rid = currentRoomData.connectRooms.Find(
                            cr => cr.eROOMCONNECT == eDIRECTION).ConnectRoomid;
                var room = _DungeonRoomDatas.Find(
                    rd => rd.Id == rid);
                GetButton(room.RoomObj).Select();
            }


            // Reached on every path except the unknown-room early return.
            SingletonMonoBehaviour<UtilityManager>.Ins.EnableDungeonPointer(true);
        }


        void LantanEvent()
        {
            // An open reward screen is hidden and closed with an empty callback, and its saved
            // resume data is cleared before the lantern event starts.
            if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null)
            {
                SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(false);
                UnityEvent un = new UnityEvent();
                SingletonMonoBehaviour<GameManager>.Ins.CloseRewardScreen(un);
                _saveData.currentDungeon.rewardSaveResume = null;
            }
            // NONE and any unlisted quest type do nothing. MULTI quests built with
            // LoadingMapTeamNeeded use the solo flow; other listed create types use the multi
            // flow; unlisted create types do nothing.
            switch (_quest.eQUESTTYPE)
            {
                case QUEST.EQUESTTYPE.NONE:
                    break;
                case QUEST.EQUESTTYPE.SOLO:
                    LantanEvent_SOLO();
                    break;
                case QUEST.EQUESTTYPE.MULTI:
                    switch (GetEDungeonCreateType())
                    {
                        case QUEST.EDungeonCreateType.CreateRandamall:
                        case QUEST.EDungeonCreateType.CreateNeeded:
                        case QUEST.EDungeonCreateType.LoadingMap:
                        case QUEST.EDungeonCreateType.LoadingMapSolo:
                        case QUEST.EDungeonCreateType.LoadingMapFree:
                        case QUEST.EDungeonCreateType.LoadingMapFreeNeeded:
                            LantanEvent_MULTI();
                            break;
                        case QUEST.EDungeonCreateType.LoadingMapTeamNeeded:
                            LantanEvent_SOLO();
                            break;
                    }
                    break;
                case QUEST.EQUESTTYPE.MUGEN:
                    LantanEvent_MUGEN();
                    break;
                default:
                    break;
            }
        }

        void LantanEvent_MULTI()
        {
            // Multi flow sets only the cut-in timing and end event. It picks no enemy and sets no
            // eCUTID1.
            CutSceneManager_in CutSceneIN = new CutSceneManager_in();
            UnityEvent unEvent = new UnityEvent();

            // NEXTEVENTs must be non-empty, and _eventNum must be a valid index into it.
            if (CurrentQuestDetails.NEXTEVENTs.Count == 0)
            {
                Debug.Log("Quest Maseter NEXTEVENTsの設定して下さい");
                return;
            }


            //階層に関わるフラグの設定
            if (CurrentQuestDetails.FloorNumber == _quest.MaxFloor)
            {
                //ボス
                CutSceneIN.eCUTINTEXTTIMING = SYS.ECUTINTEXTTIMING.ENCOUNT_BOSS;
            }
            else
            {
                //フロアマスター
                CutSceneIN.eCUTINTEXTTIMING = SYS.ECUTINTEXTTIMING.ENCOUNT_FLOORMASTER;
            }

            // When there is no first-time cut, or it is already cleared, LantanEvent_End runs at
            // once. In that case no cut scene opens and the manager's CanvasGroup stays
            // interactable.
            if (CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST == CUT.ECUTID.NONE)
            {
                LantanEvent_End();
            }
            else
            {
                if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST))
                {
                    if (CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST_SUB == CUT.ECUTID.NONE)
                    {
                        // The lambda reads _eventNum when the cut scene ends, not when the
                        // listener is added, because C# captures the field through this.
                        unEvent.AddListener(() => SetFirstEndEvent(CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST));
                    }
                    else
                    {
                        unEvent.AddListener(() => SetFirstEndEventSub(CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST, CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST_SUB));
                    }
                    CutSceneIN.EndEvent = unEvent;
                    CutSceneIN.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.SET_FIRSTEND_EVENT;
                    SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(CutSceneIN);

                    // Blocks input on the manager while the cut scene plays; turning it back on
                    // happens outside this method.
                    GetComponent<CanvasGroup>().interactable = false;
                }
                else
                {
                    LantanEvent_End();
                }
            }
        }

        void LantanEvent_MUGEN()
        {
            // Mugen flow: the cut scene always opens here, with a random floor master and
            // SetPTAddEvent as the end callback. No cut-in timing is set.
            var cutSceneIN = new CutSceneManager_in();
            var unEvent = new UnityEvent();

            if (CurrentQuestDetails.NEXTEVENTs.Count == 0)
            {
                Debug.LogError("Quest Maseter NEXTEVENTsの設定して下さい");
                return;
            }

            cutSceneIN.eCUTID1 = CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID;

            if (CurrentQuestDetails.FLOORMASTARs.Count == 0)
            {
                Debug.LogError("Quest Maseter:FLOORMASTARsを設定してね");
                return;
            }

            //エネミーガチャ
            cutSceneIN.enemyGroupData = GetRandomFloorMaster(CurrentQuestDetails.FLOORMASTARs);
            // The cut's enemy id comes from the first enemy of the first group, so the chosen
            // group must have at least one group holding at least one enemy.
            cutSceneIN.CUT_ENEMYID = cutSceneIN.enemyGroupData.eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID;
            cutSceneIN.cUT_MASTER_TYPE = CUT_MASTER_TYPE.CUTID_Var1_1;

            unEvent.AddListener(() => SetPTAddEvent());
            cutSceneIN.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.DUNGEON_MUGEN_EVENT;

            cutSceneIN.EndEvent = unEvent;
            SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(cutSceneIN);
            GetComponent<CanvasGroup>().interactable = false;
        }

        void LantanEvent_SOLO()
        {
            // Solo flow: sets the event cut, the cut-in timing and the floor-master enemy, then
            // picks the end callback. It always opens the cut scene unless one of the two data
            // checks returns early.
            var cutSceneIN = new CutSceneManager_in();
            UnityEvent unEvent = new UnityEvent();

            if (CurrentQuestDetails.NEXTEVENTs.Count == 0)
            {
                Debug.Log("Quest Maseter NEXTEVENTsの設定して下さい");
                return;
            }

            cutSceneIN.eCUTID1 = CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID;

            if (CurrentQuestDetails.FLOORMASTARs.Count == 0)
            {
                Debug.Log("Quest Maseter:FLOORMASTARsを設定してね");
                return;
            }

            //階層に関わるフラグの設定
            if (CurrentQuestDetails.FloorNumber == _quest.MaxFloor)
            {
                //ボス
                cutSceneIN.eCUTINTEXTTIMING = SYS.ECUTINTEXTTIMING.ENCOUNT_BOSS;
            }
            else
            {
                //フロアマスター
                cutSceneIN.eCUTINTEXTTIMING = SYS.ECUTINTEXTTIMING.ENCOUNT_FLOORMASTER;
            }

            //エネミーガチャ
            if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CHAPTER_1_1_FM) || IsTutorial())
            {
                // Random floor masters apply once CHAPTER_1_1_FM is cleared or in the tutorial.
                // CHAPTER_4_2 is the exception: it picks no enemy here.
                if (cutSceneIN.eCUTID1 != CUT.ECUTID.CHAPTER_4_2)
                {
                    //ランダム出現の敵のみ「ルナの進行2」進行後フロアマスター出現リストを変更。
                    //「追加」ではなく、「置き換え」となるので注意。（雑魚含め全ここにしか出現しなくなる）
                    if (_saveData.currentDungeon.qUESTID == QUEST.EQUESTID.QS_LABYRINTH && _saveData.tmpQuestData.Difficulty.StarNum > 3)
                    {
                        // Labyrinth above three stars widens the pool with QS_LABYRINTH_EN's
                        // detail for the same floor number. Find returns null if that quest or
                        // floor is missing, and the result is dereferenced.
                        QUEST.QuestDetails WideMap = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests
                            .Find(q => q.ID == QUEST.EQUESTID.QS_LABYRINTH_EN).QUESTDETAILs
                            .Find(qd => qd.FloorNumber == GetQuestDetaleIndex());

                        cutSceneIN.enemyGroupData = GetRandomFloorMasterWide(CurrentQuestDetails.FLOORMASTARs, WideMap.FLOORMASTARs);//ガチャの範囲をこっちのリストのランダム内容にしますよ、、な関数。
                        cutSceneIN.CUT_ENEMYID = cutSceneIN.enemyGroupData.eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID;
                    }
                    else
                    {
                        //通常、ランダム出現の敵はすべてのフロアマスターの候補から抽出する
                        cutSceneIN.enemyGroupData = GetRandomFloorMaster(CurrentQuestDetails.FLOORMASTARs);
                        cutSceneIN.CUT_ENEMYID = cutSceneIN.enemyGroupData.eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID;
                    }
                }
                else
                {
                    //出現敵
                    if (SingletonMonoBehaviour<UtilityManager>.Ins.IsKeyAmulet())
                    {
                        // With the key amulet, the CHAPTER_4_2 cut is replaced by CHAPTER_4_3
                        // before opening.
                        cutSceneIN.eCUTID1 = CUT.ECUTID.CHAPTER_4_3;
                    }
                }
            }
            else
            {
                // Before the unlock, floor masters are fixed by event index, so FLOORMASTARs needs
                // at least _eventNum + 1 entries. The chosen index is also saved as the boss
                // entry.
                cutSceneIN.enemyGroupData = CurrentQuestDetails.FLOORMASTARs[_eventNum];
                cutSceneIN.CUT_ENEMYID =  CurrentQuestDetails.FLOORMASTARs[_eventNum].eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID;
                SaveEntryBossId(_eventNum);
            }


            // With no first-time cut, a pending character first event takes priority. It sets
            // _dungeonCenarioFlg, which later makes DungeonSelect return false for this floor.
            if (CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST == CUT.ECUTID.NONE)
            {
                if (CheckFirstCharaEvent(CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_CHARA_FIRSTs))
                {
                    _dungeonCenarioFlg = true;
                    // GetFirstCharaEvent is evaluated when the cut scene ends, not now.
                    unEvent.AddListener(() => SetFirstEndEvent(GetFirstCharaEvent()));
                    cutSceneIN.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.SET_FIRSTEND_EVENT_CHARA;
                }
                else
                {
                    unEvent.AddListener(() => LantanEvent_End());
                    cutSceneIN.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.LANTAN_END_EVENT;
                }
            }
            else
            {
                // In the tutorial, the first-time cut always goes to SetTutorialEndEvent, whether
                // or not it was cleared before; only the listener is added on this path.
                if (IsTutorial())
                {
                    unEvent.AddListener(() => SetTutorialEndEvent(CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST));

                }
                else
                {
                    // Outside the tutorial, an uncleared first-time cut leads to the first-end
                    // handler, or its sub variant when a sub cut is set. An already cleared one
                    // goes straight to LantanEvent_End.
                    if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST))
                    {
                        if (CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST_SUB == CUT.ECUTID.NONE)
                        {
                            unEvent.AddListener(() => SetFirstEndEvent(CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST));
                            cutSceneIN.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.SET_FIRSTEND_EVENT;
                        }
                        else
                        {
                            unEvent.AddListener(() => SetFirstEndEventSub(CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST, CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_FIRST_SUB));
                            cutSceneIN.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.SET_FIRSTEND_EVENT_SUB;
                        }
                    }
                    else
                    {
                        cutSceneIN.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.LANTAN_END_EVENT;
                        unEvent.AddListener(() => LantanEvent_End());
                    }
                }
            }

            // The end event is attached last so it carries whichever listener the branches above
            // added.
            cutSceneIN.EndEvent = unEvent;
            SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(cutSceneIN);
            GetComponent<CanvasGroup>().interactable = false;
        }

        /// <summary>
        /// ダンジョンの選択が可能なモードかどうか
        /// </summary>
        /// <returns></returns>
        bool IsEnableModeDungeonSelect()
        {
            // FindIndex returns -1 when the quest type is absent, so an empty
            // DUNGEON_SELECT_ENABLE_QUEST_TYPE list disables the mode for every quest.
            if (_dungeonVariable.DUNGEON_SELECT_ENABLE_QUEST_TYPE.FindIndex(
                ds => ds == _quest.eQUESTTYPE) == -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ダンジョンセレクト（エキストラ階層マスターがいるかどうか）
        /// </summary>
        /// <returns></returns>
        bool DungeonSelect()
        {
            // Returns true only when the select cut scene was opened; the caller must carry on by
            // itself on false. The guards run in order: a scenario already pending, selection
            // already done, feature not unlocked, mode not allowed, last floor, and finally a
            // random floor-type roll. Example: on floor 5 of a 5-floor quest it returns false
            // before any roll.
            Debug.Log("=> Call DungeonSelect");
            // すでにDungeonSelectからのCutが発生している
            if (_dungeonCenarioFlg)
            {
                //DungeonSelect シナリオ発生
                Debug.Log("DungeonSelect シナリオ発生");
                return false;
            }

            if (_dungeonSelectFlg)
            {
                //DungeonSelect 実施済み
                Debug.Log("DungeonSelect 実施済み");
                return false;
            }

            if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(_dungeonVariable.DungeonSelectReleasID))
            {
                //DungeonSelect 未解放
                Debug.Log("DungeonSelect 未解放");
                return false;
            }

            if (!IsEnableModeDungeonSelect())
            {
                //DungeonSelect 無効なモード
                Debug.Log("DungeonSelect 無効なモード");
                return false;
            }

            if (CurrentQuestDetails.FloorNumber == _quest.MaxFloor)
            {
                //DungeonSelect 最終階層なので無効
                Debug.Log("DungeonSelect 最終階層なので無効");
                return false;
            }

            //EXフロアチェック
            DS.E_DUNGEON_FLOOR_TYPE dungeonSelct_Floor = GetRandomDungeonFloorType(_saveData.tmpQuestData.FLOOR_TYPE);
            if (dungeonSelct_Floor == DS.E_DUNGEON_FLOOR_TYPE.NONE)
            {
                Debug.Log("DungeonSelect EX_FLOOR なし");
                // The only rejection with a side effect: a NONE roll sets the floor's room type to
                // NORMAL.
                SetFloorRoomType(DS.E_DUNGEON_FLOOR_TYPE.NORMAL);
                return false;
            }

            //EXフロアが登録されている
            CutSceneManager_in data = new CutSceneManager_in();
            data.cutInData.DungeonSelectIF.EnableDungeonSelect = true;
            data.cutInData.DungeonSelectIF.e_DUNGEON_FLOOR = dungeonSelct_Floor;
            data.cUT_MASTER_TYPE = CUT_MASTER_TYPE.CUTID_Var1_1;

            UnityEvent un = new UnityEvent();
            un.AddListener(() =>
            {
                // The done flag is set only when the cut scene finishes, then the lantern event is
                // ended from inside the callback.
                _dungeonSelectFlg = true;
                //Cut_End→
                LantanEvent_End();
            });

            data.EndEvent = un;
            data.eCUTID1 = CUT.ECUTID.DUNGEON_SELECT;
            // Input on the manager is blocked before the cut scene opens, matching the lantern
            // routines.
            GetComponent<CanvasGroup>().interactable = false;

            SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(data);
            return true;
        }
    }
}
