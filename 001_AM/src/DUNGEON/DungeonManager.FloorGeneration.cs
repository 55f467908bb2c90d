/*
 * Builds and maintains the dungeon's room graph and the room objects shown around the player.
 * Generation grows _DungeonRoomDatas outward from a position: SetRoomData finds or creates the
 * neighbour in one direction, AddConnect records the link on both rooms, and UpdateRoomData then
 * inserts or replaces each room by Id, while CreateNextRoomLong extends straight corridors and
 * CreateNextRoomCross branches in up to four directions. CreateViewRoomData collects the rooms
 * within two links of the player, turns their Ids into positions relative to the player, removes
 * objects that left that set and passes the rest to CreateViewRoomPrefab, which instantiates
 * prefabs only for rooms whose DrawFlag is false. Room events come from LotteryRoomTyoe, a
 * weighted draw over the current quest's room types that leaves out an NG list. RoomData is a
 * reference type, so an entry in _ViewroomDatas is the same object as the matching entry in
 * _DungeonRoomDatas, and a change made through either list shows in both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DUN;
using EV;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DUNGEON
{
    public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager>
    {
        #region 切りだし
        /// <summary>
        /// ダンジョンの部屋情報を生成(５歩以降)
        /// </summary>
        private void CreateDungeonfloorNeeded()
        {
            // src_room is a fresh RoomData, not the start room added below; SetRoomData measures
            // its neighbours from src_room.Id, and because UpdateRoomData matches by Id, src_room
            // replaces the start room's entry whenever the two Ids are equal.
            RoomData src_room = new RoomData();
            // dst_room stays null: createRoomdata writes the found or new room only into
            // SetRoomData's own parameter through ref, so this variable is never set.
            RoomData dst_room = null;
            ROADTYPE eroadType = ROADTYPE.FIRST;
            // A step count of 0 selects FIRST, an odd count selects EVEN and a nonzero even count
            // selects ODD; for example step 3 extends a straight corridor and step 4 builds
            // crossroads.
            if (_currentPlayerSteps == 0) eroadType = ROADTYPE.FIRST;
            else if (_currentPlayerSteps % 2 != 0) eroadType = ROADTYPE.EVEN;
            else eroadType = ROADTYPE.ODD;

            RoomData createroom;
            Vector2 roomid;
            RoomData ins_room;
            // The S, W, E, N order sets the index that CreateNextRoomCross uses when it skips a
            // direction, and the order in which links are appended to each room.
            EROOMCONNECT[] ECONDITION = { EROOMCONNECT.S, EROOMCONNECT.W, EROOMCONNECT.E, EROOMCONNECT.N };

            switch (eroadType)
            {
                //一歩前
                case ROADTYPE.FIRST:
                    // The first step rebuilds the floor from nothing, so every room from earlier
                    // steps is dropped.
                    _DungeonRoomDatas.Clear();
                    //スタート部屋
                    createroom = new RoomData();
                    createroom.Id = new Vector2(0, 0);
                    _DungeonRoomDatas.Add(createroom);
                    //スタート部屋から部屋をアサイン
                    foreach (var connected in ECONDITION)
                    {
                        // Creates the four neighbours of src_room and links each one both ways;
                        // for example src_room gets an E link to the new room and the new room
                        // gets a W link back.
                        SetRoomData(src_room, dst_room, connected);
                    }

                    roomid = src_room.Id;
                    //スタート部屋から2ルートの部屋を生成

                    foreach (var connected in ECONDITION)
                    {
                        //2ルート先を取得しオブジェクトの中に入れる
                        Vector2 NextRoomID;
                        NextRoomID = roomid;
                        // CreateNextRoomLong gives each neighbour one step out another room
                        // further along the same direction, so the floor now reaches two steps
                        // from roomid in all four directions.
                        createroom = _DungeonRoomDatas.Find((RoomData crd) => crd.Id == NextRoomID);
                        //2歩先に部屋の生成
                        CreateNextRoomLong(ECONDITION, createroom);
                    }//foreach (var connected in ECONDITION)

                    foreach (var connected in ECONDITION)
                    {
                        //3,5歩先(クロス路)部屋の生成
                        var CurrentRoomID = roomid + RoomID(connected) + RoomID(connected);
                        // Targets the room two steps out in each direction, the end of each
                        // corridor built above, and turns it into a crossroads; this room must
                        // exist, since CreateNextRoomCross reads its Id.
                        ins_room = _DungeonRoomDatas.Find((RoomData crd) => crd.Id == CurrentRoomID);
                        CreateNextRoomCross(ECONDITION, ins_room);
                    }//foreach (var connected in ECONDITION)
                    break;

                //クロス路地
                case ROADTYPE.ODD:
                    //現在得た座標から部屋座標を計算(クロス路地の部屋生成)
                    foreach (var connected in ECONDITION)
                    {
                        Vector2 NextRoomID;
                        // Crossroads are built from the rooms two steps away from the player's
                        // saved position; a missing room is skipped.
                        NextRoomID = _saveData.currentDungeon.CurrentPos + RoomID(connected) + RoomID(connected);
                        createroom = _DungeonRoomDatas.Find((RoomData crd) => crd.Id == NextRoomID);

                        if (createroom != null)
                        {
                            CreateNextRoomCross(ECONDITION, createroom);
                        }
                    }//foreach (var connected in ECONDITION)
                    break;

                //偶数→ただし路地
                case ROADTYPE.EVEN:
                    //現在得た座標から部屋座標を計算

                    //次の部屋の座標
                    Vector2 nextroom;
                    // eDIRECTION is passed to RoomID, so it holds an EROOMCONNECT; the room one
                    // step from CurrentPos in that direction must exist, because
                    // CreateNextRoomLong reads its Id without a null check.
                    nextroom = _saveData.currentDungeon.CurrentPos + RoomID(eDIRECTION);
                    createroom = _DungeonRoomDatas.Find(crd => crd.Id == nextroom);
                    CreateNextRoomLong(ECONDITION, createroom);
                    break;
            }// switch (eroadType)
        }

        /// <summary>
        /// 一本道の部屋を作る
        /// </summary>
        /// <param name="NEXT_CONNECTROOM"></param>
        /// <param name="BaseRoom"></param>
        private void CreateNextRoomLong(EROOMCONNECT[] NEXT_CONNECTROOM, RoomData BaseRoom)
        {
            //部屋の作成
            RoomData roomdata;
            RoomData dst_room = null;
            Vector2 ID = BaseRoom.Id;
            foreach (var connected in NEXT_CONNECTROOM)
            {
                // For each direction d, the neighbour at BaseRoom.Id plus the offset for d, if it
                // exists, gets a room one step further in the same direction d, so corridors run
                // straight out from BaseRoom; a missing neighbour is not created here.
                ID = BaseRoom.Id + RoomID(connected);
                roomdata = _DungeonRoomDatas.Find((RoomData crd) => crd.Id == ID);
                //存在したら経路情報だけ
                if (roomdata != null)
                {
                    //ルートの情報
                    SetRoomData(roomdata, dst_room, connected);
                }
            }
        }

        /// <summary>
        /// 十字路地を作る
        /// </summary>
        /// <param name="NEXT_CONNECTROOM"></param>
        /// <param name="BaseRoom"></param>
        private void CreateNextRoomCross(EROOMCONNECT[] NEXT_CONNECTROOM, RoomData BaseRoom)
        {
            RoomData dst_room = null;
            // The roll decides whether this crossroads loses a branch: values below 5 choose one
            // direction to skip, other values keep all four.
            int random = CALBETECRandom.Range(1, 10);
            // -1 never equals directionIndex, so by default no direction is skipped.
            int out_connect = -1;

            //数が入っていたら方角を外す
            if (random < 5)
            {
                // out_connect is a position in NEXT_CONNECTROOM, so with the S, W, E, N order the
                // callers use, 0 skips S and 3 skips N.
                out_connect = CALBETECRandom.Range(0, 4);
            }
            int directionIndex = 0;
            foreach (var connected in NEXT_CONNECTROOM)
            {
                // directionIndex must also advance on the skip path, or every later direction
                // would be compared against the wrong position.
                if (directionIndex == out_connect)
                {
                    directionIndex++;
                    continue;
                }

                //ルートの情報
                SetRoomData(BaseRoom, dst_room, connected);
                directionIndex++;
            }
        }

        /// <summary>
        /// 一歩前のルートに経路情報を追加する
        /// </summary>
        /// <param name="currentRoomData"></param>
        /// <param name="dst_roomData"></param>
        /// <param name="connectdst"></param>
        /// <param name="connectsrc"></param>
        private void AddConnectRoomData(RoomData currentRoomData, RoomData dst_roomData, EROOMCONNECT connectdst, EROOMCONNECT connectsrc)
        {
            // currentRoomData is passed as the source and dst_roomData as the destination, so
            // connectdst is written on currentRoomData and connectsrc on dst_roomData.
            AddConnect(currentRoomData, dst_roomData, connectdst, connectsrc);
        }

        /// <summary>
        /// 次の部屋への座標を取得
        /// </summary>
        /// <param name="eCONDITION"></param>
        private Vector2 RoomID(EROOMCONNECT eCONDITION)
        {
            // Any value other than N, E, W or S returns Vector2.zero, which makes the target Id
            // equal to the base room's own Id.
            Vector2 _ret = Vector2.zero;
            switch (eCONDITION)
            {
                case EROOMCONNECT.N:
                    _ret = COMDATA.CommonData.RoomDataPos_N;
                    break;

                case EROOMCONNECT.E:
                    _ret = COMDATA.CommonData.RoomDataPos_E;
                    break;

                case EROOMCONNECT.W:
                    _ret = COMDATA.CommonData.RoomDataPos_W;
                    break;

                case EROOMCONNECT.S:
                    _ret = COMDATA.CommonData.RoomDataPos_S;
                    break;
            }
            return _ret;
        }

        /// <summary>
        /// 経路情報の保持
        /// </summary>
        /// <param name="src_room">到着元</param>
        /// <param name="dst_room">到着先</param>
        /// <param name="connectdst">到着先の経路情報</param>
        /// <param name="connectsrc">到着元の経路情報</param>
        private void AddConnect(RoomData src_room, RoomData dst_room, EROOMCONNECT connectdst, EROOMCONNECT connectsrc)
        {
            // Each side is recorded on its own; AddConnectData ignores a direction the room
            // already has, so the first room stored for that direction stays even when dst_room
            // differs.
            AddConnectData(ref src_room, connectdst, dst_room.Id);
            AddConnectData(ref dst_room, connectsrc, src_room.Id);

            // This insert or replace is what puts a room made by createRoomdata into
            // _DungeonRoomDatas; before this it exists only as a local object.
            UpdateRoomData(src_room);
            UpdateRoomData(dst_room);
        }

        /// <summary>
        /// 部屋情報を更新する
        /// </summary>
        /// <param name="room"></param>
        private void UpdateRoomData(RoomData room)
        {
            int Index;
            //検索
            Index = _DungeonRoomDatas.FindIndex(drd => drd.Id == room.Id);

            Debug.Log("部屋の追加 or 更新");
            // An Id not yet in the list means a new room, appended at the end; otherwise the entry
            // at Index is replaced by this object, which changes nothing when it is already the
            // stored instance.
            if (Index == -1)
            {
                //追加                 
                _DungeonRoomDatas.Add(room);
                // The lookup after Add returns the room just added, because the Id was absent
                // before and Find returns the first match.
                var findRoomData = _DungeonRoomDatas.Find(drd => drd.Id == room.Id);
                Debug.Log("部屋の追加 ROOMID:" + room.Id.ToString() + "接続されている部屋数" + findRoomData.connectRooms.Count.ToString());
                findRoomData.connectRooms.ForEach(ch =>
                {
                    Debug.Log("接続されて居る部屋の方角：" + ch.eROOMCONNECT.ToString() + " ROOMID：" + ch.ConnectRoomid.ToString());
                });
            }
            else
            {
                //更新
                _DungeonRoomDatas[Index] = room;
                var findRoomData = _DungeonRoomDatas.Find(drd => drd.Id == room.Id);
                Debug.Log("部屋の更新 ROOMID:" + room.Id.ToString() + "接続部屋数" + findRoomData.connectRooms.Count.ToString());
                findRoomData.connectRooms.ForEach(ch =>
                {
                    Debug.Log("接続されて居る部屋の方角：" + ch.eROOMCONNECT.ToString() + " ROOMID：" + ch.ConnectRoomid.ToString());
                });
            }
        }

        /// <summary>
        /// 部屋情報のセット
        /// </summary>
        /// <param name="currentRoomData"></param>
        /// <param name="connectRoomData"></param>
        /// <param name="ESRC"></param>
        private void SetRoomData(RoomData currentRoomData, RoomData connectRoomData, EROOMCONNECT ESRC)
        {
            Vector2 _ID;
            _ID = new Vector2(0, 0);
            // Each case links the current room in direction ESRC and the neighbour in the opposite
            // direction; for ESRC = N the current room gets an N link to the neighbour and the
            // neighbour gets an S link back.
            switch (ESRC)
            {
                case EROOMCONNECT.N:
                    _ID = currentRoomData.Id + COMDATA.CommonData.RoomDataPos_N;
                    // createRoomdata reuses the room already at _ID or builds a new unlisted one,
                    // and writes it into this method's own connectRoomData parameter.
                    createRoomdata(ref connectRoomData, _ID, ESRC);
                    AddConnect(currentRoomData, connectRoomData, ESRC, EROOMCONNECT.S);
                    break;

                case EROOMCONNECT.E:
                    _ID = currentRoomData.Id + COMDATA.CommonData.RoomDataPos_E;
                    createRoomdata(ref connectRoomData, _ID, ESRC);
                    AddConnect(currentRoomData, connectRoomData, ESRC, EROOMCONNECT.W);
                    break;

                case EROOMCONNECT.W:
                    _ID = currentRoomData.Id + COMDATA.CommonData.RoomDataPos_W;
                    createRoomdata(ref connectRoomData, _ID, ESRC);
                    AddConnect(currentRoomData, connectRoomData, ESRC, EROOMCONNECT.E);
                    break;

                case EROOMCONNECT.S:
                    //S
                    _ID = currentRoomData.Id + COMDATA.CommonData.RoomDataPos_S;
                    createRoomdata(ref connectRoomData, _ID, ESRC);
                    AddConnect(currentRoomData, connectRoomData, ESRC, EROOMCONNECT.N);
                    break;

                // Other directions create and link nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// 経路の情報
        /// </summary>
        /// <param name="stack"></param>
        /// <param name="src_room"></param>
        /// <param name="dst_room"></param>
        /// <param name="roomnum"></param>
        /// <param name="maxroomnum"></param>
        /// <param name="connectdst"></param>
        /// <param name="connectsrc"></param>
        void AddConnect(ref Stack<Vector2> stack, RoomData src_room, RoomData dst_room, ref int roomnum, int maxroomnum, EROOMCONNECT connectdst, EROOMCONNECT connectsrc)
        {
            // The limit is checked only before linking; each of the two inserts can add a room, so
            // a call made at roomnum = maxroomnum - 1 can leave roomnum at maxroomnum + 1.
            if (roomnum >= maxroomnum)
            {
                return;
            }

            AddConnectData(ref src_room, connectdst, dst_room.Id);
            AddConnectData(ref dst_room, connectsrc, src_room.Id);

            UpdateRoomData(src_room, ref roomnum);
            UpdateRoomData(dst_room, ref roomnum);
            // Only rooms without RoomPreConfiguredFlg are pushed onto the caller's stack; flagged
            // rooms are still linked and stored.
            if (dst_room.RoomPreConfiguredFlg == false)
            {
                stack.Push(dst_room.Id);
            }
        }

        /// <summary>
        /// 部屋情報
        /// </summary>
        /// <param name="out_room"></param>
        /// <param name="econnect"></param>
        /// <param name="roomid"></param>
        private void AddConnectData(ref RoomData out_room, EROOMCONNECT econnect, Vector2 roomid)
        {
            ConnectRoom connectroom = new ConnectRoom();
            connectroom.eROOMCONNECT = econnect;
            connectroom.ConnectRoomid = roomid;

            // Only the first link per direction is kept: a later call with the same econnect is
            // logged and dropped, even when roomid differs.
            if (out_room.connectRooms.Find((cr) => cr.eROOMCONNECT == econnect) == null)
            {
                out_room.connectRooms.Add(connectroom);
                Debug.Log("接続先情報を作成");
                Debug.Log("接続元のIDROOMID:" + out_room.Id.ToString());
                Debug.Log("接続先の方角:" + econnect.ToString());
                Debug.Log("接続先IDROOMID:" + roomid.ToString());
                Debug.Log("接続済みルート数:" + out_room.connectRooms.Count.ToString());
            }
            else
            {
                Debug.Log("既に経路追加済み");
            }
        }

        /// <summary>
        /// 部屋情報を作る
        /// </summary>
        /// <param name="out_room"></param>
        /// <param name="roomID"></param>
        /// <param name="connected"></param>
        private void createRoomdata(ref RoomData out_room, Vector2 roomID, EROOMCONNECT connected)
        {
            Debug.Log("更新する部屋と接続されている情報の検索");
            Debug.Log("方角" + connected.ToString() + "ROOMID" + roomID.ToString());
            // A missing room is built with only its Id and is not added to _DungeonRoomDatas here;
            // AddConnect's UpdateRoomData adds it after linking. connected is used only for
            // logging.
            var findroomdata = _DungeonRoomDatas.Find(cr => cr.Id == roomID);
            if (findroomdata == null)
            {
                out_room = new RoomData();
                Debug.Log("部屋が存在しないので新規生成");
                out_room.Id = roomID;
            }
            else
            {
                // An existing room comes back as the stored instance, so links added to it later
                // change the entry in _DungeonRoomDatas directly.
                out_room = findroomdata;
                Debug.Log("接続先にすでに部屋が生成済み　ROOMID:" + out_room.Id.ToString());
                Debug.Log("接続先の部屋の接続数:" + out_room.connectRooms.Count.ToString());
                out_room.connectRooms.ForEach(ch =>
                {
                    Debug.Log("その部屋と接続されているROOMID" + ch.ConnectRoomid.ToString());
                });
            }
        }

        /// <summary>
        /// 部屋情報を更新する
        /// </summary>
        /// <param name="room"></param>
        /// <param name="roomnum"></param>
        private void UpdateRoomData(RoomData room, ref int roomnum)
        {
            int Index;
            //検索
            Index = _DungeonRoomDatas.FindIndex(drd => drd.Id == room.Id);

            Debug.Log("部屋の追加 or 更新");
            // Works like the other UpdateRoomData, but roomnum grows by one for each room appended
            // and never on a replacement; for example roomnum 3 becomes 4 when room.Id is not yet
            // listed.
            if (Index == -1)
            {
                //追加                 
                _DungeonRoomDatas.Add(room);
                roomnum = roomnum + 1;
                var findRoomData = _DungeonRoomDatas.Find(drd => drd.Id == room.Id);
                Debug.Log("部屋の追加 ROOMID:" + room.Id.ToString() + "接続されている部屋数" + findRoomData.connectRooms.Count.ToString());
                findRoomData.connectRooms.ForEach(ch =>
                {
                    Debug.Log("接続されて居る部屋の方角：" + ch.eROOMCONNECT.ToString() + " ROOMID：" + ch.ConnectRoomid.ToString());
                });
            }
            else
            {
                //更新
                _DungeonRoomDatas[Index] = room;
                var findRoomData = _DungeonRoomDatas.Find(drd => drd.Id == room.Id);
                Debug.Log("部屋の更新 ROOMID:" + room.Id.ToString() + "接続部屋数" + findRoomData.connectRooms.Count.ToString());
                findRoomData.connectRooms.ForEach(ch =>
                {
                    Debug.Log("接続されて居る部屋の方角：" + ch.eROOMCONNECT.ToString() + " ROOMID：" + ch.ConnectRoomid.ToString());
                });
            }
        }

        /// <summary>
        /// 画面に表示するランダム部屋を作る(初回)
        /// </summary>
        /// <param name="PlayerPos">主人公の現在位置</param>
        /// <param name="completionSource"></param>
        private void CreateRandamall(Vector2 PlayerPos, UniTaskCompletionSource completionSource)
        {
            // The floor must be generated first, because CreateViewRoomData looks up the room at
            // PlayerPos and follows its links in _DungeonRoomDatas.
            CreateDungeonfloor(CurrentQuestDetails);
            CreateViewRoomData(PlayerPos, completionSource);
        }

        /// <summary>
        /// 必要なものを画面に出力
        /// </summary>
        private void CreateViewRoomNeeded()
        {
            // _wait grows by 0.1 for every entry, drawn or not, so the delay follows list
            // position: the entry at index 2 gets about 0.3 even if entries 0 and 1 were already
            // drawn.
            float _wait = 0.1f;
            for (int i = 0; i < _ViewroomDatas.Count; ++i)
            {
                //生成済み
                if (_ViewroomDatas[i].DrawFlag == false)
                {
                    var initparam = new DungeonRoomManager_In();

                    //演出用のアニメーション待機時間(徐々に増える) 
                    initparam.wait = _wait;
                    initparam.eDUNGEONID = eDUNGEONID;
                    initparam.roomData = _ViewroomDatas[i];

                    // RoomObj is set on the shared RoomData instance, so the matching
                    // _DungeonRoomDatas entry sees the same object when the view list was filled
                    // from it.
                    var roomobject = Instantiate(_roomPrefab);
                    _ViewroomDatas[i].RoomObj = roomobject;
                    roomobject.transform.SetParent(gameObject.transform);

                    // Positions are the DrawPos offsets from the player in the parent's local
                    // space, so the player's own room sits at the parent's origin.
                    roomobject.transform.localPosition = new Vector3(_ViewroomDatas[i].DrawPos.x, _ViewroomDatas[i].DrawPos.y, 0);
                    roomobject.transform.localScale = new Vector3(1, 1, 1);  //localScale は初期化

                    //初期化
                    roomobject.GetComponent<DungeonRoomManager>().Init(initparam);
                    // viewroomdata is declared inside the loop, so each listener keeps its own
                    // room and not the last value of i.
                    var viewroomdata = _ViewroomDatas[i];
                    roomobject.GetComponent<DungeonRoomManager>().GetButton().RemoveAllAndAddListener(() =>
                    {
                        // The handler reads viewroomdata.RoomObj at tap time; this method
                        // stores roomobject there.
                        OnRoomTile(viewroomdata.Id, viewroomdata.RoomObj);
                    });

                    //サウンドで使用
                    UtilityManager.Ins.AddEventListenerOnPointer(roomobject, (pointerData) =>
                    {
                        roomobject.GetComponent<DungeonRoomManager>().GetButton().Select();
                    });
                }

                _wait += 0.1f;

                //生成済みとする
                _ViewroomDatas[i].DrawFlag = true;
            }
        }

        /// <summary>
        /// prefabをビューに追加
        /// </summary>
        private void CreateViewRoomPrefab(float wait = 0.1f, UniTaskCompletionSource completionSource = null)
        {
            // _wait keeps the first delay while wait moves on after each new room, so undrawn
            // rooms get wait, 2 * wait, 3 * wait and so on; with wait 0.1 the first three new
            // rooms get 0.1, 0.2 and 0.3, and rooms already drawn do not add to the count.
            float _wait = wait;
            bool workf = true;
            UniTaskCompletionSource workcompletionSource = null;
            // A wait of exactly 0 turns off RoomCreateBgmFlg for every room and gives them all a
            // delay of zero.
            if (wait == 0.0f) workf = false;
            // endnum ends as the index of the last undrawn room and decides which room receives
            // the completion source.
            int endnum = -1;
            for (int i = 0; i < _ViewroomDatas.Count; ++i)
            {
                if (_ViewroomDatas[i].DrawFlag == false)
                {
                    endnum = i;
                }
            }

            // With nothing to draw, the caller's completion source is completed at once so an
            // await on it can finish.
            if (endnum == -1)
            {
                completionSource.TrySetResult();
                return;
            }

            for (int i = 0; i < _ViewroomDatas.Count; ++i)
            {
                // Only the last undrawn room's DungeonRoomManager receives completionSource;
                // earlier rooms get null, so completing the caller's task is left to that room.
                if (i == endnum)
                {
                    workcompletionSource = completionSource;
                }

                if (_ViewroomDatas[i].DrawFlag == false)
                {
                    _ViewroomDatas[i].RoomObj = Instantiate(_roomPrefab);
                    // workrd is the _DungeonRoomDatas entry with the same Id; this Find must
                    // succeed, and storing RoomObj on it keeps the floor data pointing at the live
                    // object.
                    var workrd = _DungeonRoomDatas.Find(rd => rd.Id == _ViewroomDatas[i].Id);
                    workrd.RoomObj = _ViewroomDatas[i].RoomObj;
                    var initparam = new DungeonRoomManager_In();
                    //演出用のアニメーション待機時間(徐々に増える) 
                    initparam.wait = wait;
                    initparam.eDUNGEONID = eDUNGEONID;
                    initparam.roomData = _ViewroomDatas[i];
                    initparam.RoomCreateBgmFlg = workf;
                    initparam.uniTaskCompletion = workcompletionSource;

                    _ViewroomDatas[i].RoomObj.transform.SetParent(gameObject.transform);

                    _ViewroomDatas[i].RoomObj.transform.localPosition = new Vector3(_ViewroomDatas[i].DrawPos.x, _ViewroomDatas[i].DrawPos.y, 0);
                    _ViewroomDatas[i].RoomObj.transform.localScale = new Vector3(1, 1, 1);  //localScale は初期化

                    //初期化
                    _ViewroomDatas[i].RoomObj.GetComponent<DungeonRoomManager>().Init(initparam);
                    // The listener reads workrd when the tile is tapped; workrd is a local of this
                    // pass, so each button reports its own room.
                    _ViewroomDatas[i].RoomObj.GetComponent<DungeonRoomManager>().GetButton().RemoveAllAndAddListener(() =>
                    {
                        OnRoomTile(workrd.Id, workrd.RoomObj);
                    });

                    var room = _ViewroomDatas[i].RoomObj;
                    //サウンドで使用
                    SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(room, (pointerData) =>
                    {
                        room.GetComponent<DungeonRoomManager>().GetButton().Select();
                    });

                    //アニメーションの待機時間を加算
                    wait += _wait;
                    // Marking the room drawn keeps a later call from creating a second object for
                    // it.
                    _ViewroomDatas[i].DrawFlag = true;
                }
            }
        }

        /// <summary>
        /// 画面に表示する部屋情報を作成
        /// </summary>
        /// <param name="PlayerPos"></param>
        /// <param name="uniTaskCompletionSource"></param>
        private void CreateViewRoomData(Vector2 PlayerPos, UniTaskCompletionSource uniTaskCompletionSource, float wait = 0.1f)
        {
            //プレイヤー位置からの部屋表示に必要な情報を取得
            List<Vector2> _ViewroomIds = new List<Vector2>();

            //ビューを表示する情報
            _ViewroomDatas = new List<RoomData>();

            //強制的にオブジェクトを変更する
            this.ChangeRoomEventForced();
            //1つ目の部屋の繋がっている情報を表示
            _DungeonRoomDatas.Find(drd => drd.Id == PlayerPos)
            .connectRooms.ForEach(cr =>
            {
                //ルート情報がある場合
                if (cr != null)
                {
                    // First ring: each room linked from the player's room is added as the instance
                    // held in _DungeonRoomDatas; a room with Id PlayerPos must exist, since its
                    // connectRooms is read without a null check.
                    _ViewroomDatas.Add(_DungeonRoomDatas.Find(drd => drd.Id == cr.ConnectRoomid));
                }
                else
                {
                    Debug.Log("CreateViewRoomData ERROR＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝:");
                }
            });

            //表示する部屋のコネクト情報と重複しないようにIDを収納する
            foreach (var roomdata in _ViewroomDatas)
            {
                // Second ring: the Ids linked from first-ring rooms, with repeats removed only
                // within this Id list; because AddConnect links both ways, the player's own room
                // normally appears here too.
                roomdata.connectRooms.ForEach(cr =>
                {
                    var index = _ViewroomIds.FindIndex(arl => arl == cr.ConnectRoomid);
                    if (-1 == index)
                    {
                        _ViewroomIds.Add(cr.ConnectRoomid);
                    }
                });
            }

            //2つ目以降のIDを表示するグリッド情報に保持する
            foreach (var roomid in _ViewroomIds)
            {
                // Ids with no matching room are logged and left out of the view.
                RoomData finddata = _DungeonRoomDatas.Find(drd => drd.Id == roomid);
                if (finddata != null)
                {
                    _ViewroomDatas.Add(finddata);
                }
                else
                {
                    Debug.Log("CreateViewRoomData ERROR＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝:" + roomid.ToString());
                }
            }

            Debug.Log("描画位置を保持＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝:");
            //各部屋の描画位置を保持
            foreach (var roomdata in _ViewroomDatas)
            {
                Debug.Log("CurrentPos:" + PlayerPos.ToString());
                Debug.Log("RoomID:" + roomdata.Id.ToString());
                // DrawPos is the room Id minus PlayerPos, each part truncated to int: with
                // PlayerPos (2, 4) a room at (3, 4) is drawn at (1, 0) and the player's room at
                // (0, 0).
                int renew_x = (int)PlayerPos.x;
                int renew_y = (int)PlayerPos.y;

                int harse_x = (int)roomdata.Id.x;
                int harse_y = (int)roomdata.Id.y;
                renew_x = harse_x - renew_x;
                renew_y = harse_y - renew_y;
                Debug.Log("newpos_x x:" + renew_x + " newpos_y y:" + renew_y);
                roomdata.DrawPos = new Vector2(renew_x, renew_y);

                Debug.Log("new DrawPos x:" + roomdata.DrawPos.x + " DrawPos y:" + roomdata.DrawPos.y);
            }

            //表示していた部屋を更新した
            foreach (var room in _DungeonRoomDatas)
            {
                int Index;
                //検索
                Index = _ViewroomDatas.FindIndex(vd => vd.Id == room.Id);

                // Rooms that left the view but still have an object lose it and their DrawFlag, so
                // they are rebuilt if they come back; rooms still in view keep their objects,
                // which is why CreateViewRoomPrefab creates only the newcomers.
                if ((Index == -1) && (room.DrawFlag == true))
                {
                    Destroy(room.RoomObj);            //前の丸を削る
                    room.DrawFlag = false;
                }
            }

            //探索
            CreateViewRoomPrefab(wait, uniTaskCompletionSource);
        }

        /// <summary>
        /// 画面に表示する部屋情報を作成(部屋情報を変えない)
        /// </summary>
        /// <param name="PlayerPos"></param>
        /// <param name="uniTaskCompletionSource"></param>
        /// <param name="wait"></param>
        private void CreateViewRoomData_RoomNoDestory(Vector2 PlayerPos, UniTaskCompletionSource uniTaskCompletionSource, float wait = 0.1f)
        {
            //プレイヤー位置からの部屋表示に必要な情報を取得
            List<Vector2> _ViewroomIds = new List<Vector2>();

            //ビューを表示する情報
            _ViewroomDatas = new List<RoomData>();

            //1つ目の部屋の繋がっている情報を表示
            _DungeonRoomDatas.Find(drd => drd.Id == PlayerPos)
            .connectRooms.ForEach(cr =>
            {
                //ルート情報がある場合
                if (cr != null)
                {
                    int Index;
                    //検索
                    Index = _ViewroomDatas.FindIndex(arl => arl.Id == cr.ConnectRoomid);
                    // Repeated first-ring Ids are skipped here; the player's room can list the
                    // same Id twice once CreateRoomEventFirst has added links to it.
                    if (-1 == Index)
                    {
                        _ViewroomDatas.Add(_DungeonRoomDatas.Find(drd => drd.Id == cr.ConnectRoomid));
                    }
                }
                else
                {
                    Debug.Log("CreateViewRoomData ERROR＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝:");
                }
            });

            //表示する部屋のコネクト情報と重複しないようにIDを収納する
            foreach (var roomdata in _ViewroomDatas)
            {
                roomdata.connectRooms.ForEach(cr =>
                {
                    var index = _ViewroomIds.FindIndex(arl => arl == cr.ConnectRoomid);
                    if (-1 == index)
                    {
                        _ViewroomIds.Add(cr.ConnectRoomid);
                    }
                });
            }

            //2つ目以降のIDを表示するグリッド情報に保持する
            foreach (var roomid in _ViewroomIds)
            {
                RoomData finddata = _DungeonRoomDatas.Find(drd => drd.Id == roomid);
                if (finddata != null)
                {
                    _ViewroomDatas.Add(finddata);
                }
                else
                {
                    Debug.Log("CreateViewRoomData ERROR＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝:" + roomid.ToString());
                }
            }

            // No removal pass runs in this variant, so objects of rooms that left the view keep
            // their DrawFlag and stay in the scene.
            Debug.Log("描画位置を保持＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝:");
            //各部屋の描画位置を保持
            foreach (var roomdata in _ViewroomDatas)
            {
                int renew_x = (int)PlayerPos.x;
                int renew_y = (int)PlayerPos.y;

                int harse_x = (int)roomdata.Id.x;
                int harse_y = (int)roomdata.Id.y;
                renew_x = harse_x - renew_x;
                renew_y = harse_y - renew_y;

                roomdata.DrawPos = new Vector2(renew_x, renew_y);
                Debug.Log("RoomID:" + roomdata.Id.ToString() + " DrawPos :" + roomdata.DrawPos.ToString());
            }

            //探索
            CreateViewRoomPrefab(wait, uniTaskCompletionSource);
        }

        /// <summary>
        /// イベント(部屋)を作る
        /// </summary>
        private void CreateRoomEventNext()
        {
            List<Vector2> addroomlist = new List<Vector2>();
            List<RoomData> connectroomlist = new List<RoomData>();

            //現在座標を繋げる部屋情報を保持
            _DungeonRoomDatas.Find(rd => rd.Id == _saveData.currentDungeon.CurrentPos)
                .connectRooms.ForEach(rcd =>
                {
                    // connectroomlist holds the rooms linked from the saved current position; a
                    // room at CurrentPos must exist, since its connectRooms is read without a null
                    // check.
                    var roomdata = _DungeonRoomDatas.Find(rd => rd.Id == rcd.ConnectRoomid);
                    connectroomlist.Add(roomdata);
                });

            //繋げる部屋情報の部屋
            foreach (var connectroomdata in connectroomlist)
            {
                //繋げる部屋の座標
                foreach (var condition in connectroomdata.connectRooms)
                {
                    // addroomlistに重複したidを外す
                    int index = addroomlist.FindIndex(arl => arl == condition.ConnectRoomid);
                    if (-1 == index)
                    {
                        RoomData connectRoomData = _DungeonRoomDatas.Find(rd => rd.Id == condition.ConnectRoomid);

                        // Only rooms two links away that have no object yet get a new event; a
                        // room reached through several first-ring rooms is drawn again each time,
                        // and the last draw stays.
                        if (connectRoomData.DrawFlag == false)
                        {
                            List<NgRoomType> Nglist = new List<NgRoomType>();
                            Nglist.Clear();
                            connectRoomData.connectRooms.ForEach(roomcon =>
                            {
                                //連結リストに追加（重複したら追加しない）
                                var Ngtype = new NgRoomType();
                                // The NG list starts with the room types stored on this room's
                                // links, one entry per type, so a neighbour's type that
                                // CreateRoomEventFirst stored on a link cannot be drawn for this
                                // room.
                                Ngtype.eROOMTYPE = roomcon.eROOMTYPE;
                                if (-1 == Nglist.FindIndex(Ng => Ng.eROOMTYPE == roomcon.eROOMTYPE))
                                {
                                    Nglist.Add(Ngtype);
                                }
                            });
                            // _ngRoomEvent is appended without removing repeats; a repeated type
                            // in the NG list only adds extra lookups in LotteryRoomTyoe.
                            Nglist.AddRange(_ngRoomEvent);
                            //接続先の情報がある場合はNGにして接続部屋のみの設定
                            connectRoomData.eROOMTYPE = LotteryRoomTyoe(Nglist);
                            // The event master must hold an entry for the drawn type, including
                            // NONE when the lottery finds no candidate, or reading ROOMLIFEMAX
                            // throws.
                            connectRoomData.Roomlife = _roomEventMaster.EVENTs.Find(rve => rve.ID == connectRoomData.eROOMTYPE).ROOMLIFEMAX;
                            connectRoomData.LookedFlg = false;
                            // The flag is set once the type and life are assigned; the stack
                            // variant of AddConnect does not push rooms that carry it.
                            connectRoomData.RoomPreConfiguredFlg = true;
                        }
                    }
                }
            }

            this.ProgressRoomEventNGList();

            //ランダムで部屋のイベントを発生する
            ChangeRandomRoom();
        }

        /// <summary>
        /// 前の方角情報を呼び出して部屋にイベントをつける
        /// </summary>
        /// <param name="PlayerPos"></param>
        private void CreateRoomEventFirst(Vector2 PlayerPos)
        {
            List<Vector2> addroomlist = new List<Vector2>();
            List<RoomData> connectroomlist = new List<RoomData>();

            //初期位置を繋げる部屋情報を保持
            _DungeonRoomDatas.Find(rd => rd.Id == PlayerPos)
                .connectRooms.ForEach(rcd =>
                {
                    // connectroomlist holds the rooms linked from PlayerPos, which must exist in
                    // _DungeonRoomDatas.
                    var roomdata = _DungeonRoomDatas.Find(rd => rd.Id == rcd.ConnectRoomid);
                    connectroomlist.Add(roomdata);
                });

            //繋げる部屋情報(繋げて居る部屋とイベント同じ用に変更該当部屋を入れる)
            connectroomlist.ForEach(connectroomdata =>
            {
                var Roomdata = connectroomdata;
                connectroomdata.connectRooms.ForEach(rcd =>
                {
                    // For each first-ring room R and each room T that R links to, T gets a new
                    // link back to R carrying R's room type, which CreateRoomEventNext later puts
                    // on T's NG list.
                    var roomdata = _DungeonRoomDatas.Find(rd => rd.Id == rcd.ConnectRoomid);
                    var connectroom = new ConnectRoom();
                    //＊ここ感覚異なるので注意
                    //該当部屋に繋がる部屋情報
                    connectroom.eROOMCONNECT = rcd.eROOMCONNECT;
                    connectroom.ConnectRoomid = Roomdata.Id;
                    connectroom.eROOMTYPE = Roomdata.eROOMTYPE;
                    // The entry is added directly, without AddConnectData's one-link-per-direction
                    // check, so T can hold two links with the same direction and the player's room
                    // can list a first-ring room twice.
                    roomdata.connectRooms.Add(connectroom);
                });
            });

            //ランダムで部屋のイベントを発生する
            ChangeRandomRoom();
        }

        /// <summary>
        /// 部屋をランダムに抽出
        /// </summary>
        /// <returns></returns>
        private EV.EROOMTYPE LotteryRoomTyoe(List<NgRoomType> NgLists)
        {
            EV.EROOMTYPE rEVENT = EV.EROOMTYPE.NONE;
            // _roomProbMax and _questRoomEvent are fields rebuilt on each call, so after it
            // returns they describe the most recent draw.
            _roomProbMax = 0;

            _questRoomEvent.Clear();

            foreach (var er in CurrentQuestDetails.eROOMTYPEs)
            {
                RoomType roomtypetype = new RoomType();
                // Each allowed type takes the range [min, max) of width ROOMSPROB on a running
                // total; NONE takes its share but is not listed, so a roll inside it returns NONE.
                // With A 30, NONE 20 and B 50 the ranges are A [0,30), NONE [30,50) and B
                // [50,100).
                var work = NgLists.FindIndex(ng => ng.eROOMTYPE == er.eROOMTYPE);

                if (work == -1)
                {
                    roomtypetype.room_prob_min = _roomProbMax;
                    _roomProbMax += er.ROOMSPROB;
                    roomtypetype.room_prob_max = _roomProbMax;
                    roomtypetype.eROOMTYPE = er.eROOMTYPE;
                    if (roomtypetype.eROOMTYPE != EROOMTYPE.NONE)
                    {
                        _questRoomEvent.Add(roomtypetype);
                    }
                }
            }

            // In that example a roll of 40 gives NONE and 70 gives B; with every type excluded the
            // candidate list is empty and the result is NONE whatever the roll.
            var rnd = CALBETECRandom.Range(0, _roomProbMax);

            for (int i = 0; i < _questRoomEvent.Count; i++)
            {
                // A roll outside every stored range leaves rEVENT at NONE.
                if (_questRoomEvent[i].room_prob_min <= rnd && _questRoomEvent[i].room_prob_max > rnd)
                {
                    rEVENT = _questRoomEvent[i].eROOMTYPE;
                    break;
                }
            }
            return rEVENT;
        }
        #endregion 切りだし
    }
}
