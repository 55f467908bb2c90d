/*
 * Handles the dungeon side of play: moving the party between rooms, firing story cutscenes and
 * writing progress into the save data. The direction helpers turn an EROOMCONNECT value into a
 * grid offset, the opposite direction or the room behind the current position. MoveCharaPiece
 * slides the player piece by a fixed screen vector, and MoveRoom scrolls every drawn room and the
 * piece by the negated vector. CloseRoom and DisableRootDirection lock rows of rooms beside the
 * travel line. EventScence scans the story master and opens the first cutscene whose conditions
 * pass. UpdateSaveData, SaveEntryData, RoomEventDPcount and InitDungeonPint fill _saveData, the
 * object ReadSaveData takes from GameManager, according to the current phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using CUT;
using EV;
using QUEST;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace DUNGEON {
    public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager> {
        //UnityEventを稼働　もしくはシーンを遷移 イベントのリターン情報を保持
        //とりあえず保持バッファはクエストから受け取るか一つでいいかな
        //固定と通常では別れる

        public void OpenGuildScreen() {
            // Leaving for the guild resets the tutorial flag and turns the cinematic frame off
            // before any screen changes.
            _tutorialFlg = false;
            CINEMA.CinematicUiManager.Ins.SetChinematic(false);
            // Removes every onClick listener from the button the navigate manager reports, so no
            // handler added in the dungeon stays on it after the switch.
            GetButton(_bDUINavigate.GetComponent<NAVI.BDUINavigateManager>().GetOpenNaviButtonObject())
                .onClick.RemoveAllListeners();
            GameManager.Ins.CloseBattleScreenForce();
            GameManager.Ins.CloseCutScreen(); // 誰もいないカットシーンを一時的に閉じる 再開はしていない

            // ギルド シネマチック開始 黒枠の穴位置とかの最初の値入力
            GameManager.Ins.OpenGuildScrean();
            // The guild screen is opened before the dungeon screen is closed.
            GameManager.Ins.CloseDungeonScreen();
        }


        #region ダンジョンメイン

        //引数にて指示された部屋への往路:ルームを破棄する
        private void DisableRootDirection(EROOMCONNECT eROOMCONNECT, Vector2 roomid) {
            // Closes the rooms on both sides of the travel line. A north or south move locks the
            // east and west rows starting from roomid, and an east or west move locks the north
            // and south rows. NONE, or any other value, matches no case and closes nothing.
            switch (eROOMCONNECT) {
                case EROOMCONNECT.N:
                case EROOMCONNECT.S:
                    CloseRoom(EROOMCONNECT.E, roomid);
                    CloseRoom(EROOMCONNECT.W, roomid);
                    break;
                case EROOMCONNECT.E:
                case EROOMCONNECT.W:
                    CloseRoom(EROOMCONNECT.N, roomid);
                    CloseRoom(EROOMCONNECT.S, roomid);
                    break;
            }
        }

        //引数にて指示された部屋への往路:{roomid}から 指定方向へ十部屋情報を破棄する
        private void CloseRoom(EROOMCONNECT eROOMCONNECT, Vector2 roomid) {
            // pos is advanced before each lookup, so roomid itself is never closed. Only the
            // _roomMax positions beyond it in the given direction are checked. For example, with
            // _roomMax 3 and E, it checks roomid+E, roomid+2E and roomid+3E.
            var pos = roomid;
            //施錠作業
            for (int i = 0; i < _roomMax; i++) {
                pos += GetId(eROOMCONNECT);
                // Matches on DrawPos, while the other lookups in this class match on Id. Positions
                // with no room are skipped without error.
                RoomData rd = _DungeonRoomDatas.Find(rd => rd.DrawPos == pos);
                if (rd != null) {
                    // The room is closed through its DungeonRoomManager first, and then the event
                    // listeners on the room object are disabled.
                    rd.RoomObj.GetComponent<DungeonRoomManager>().CloseRoom();
                    UtilityManager.Ins.DisableEventListener(rd.RoomObj);
                }
            }
        }

        //指示された方向の対象方位をVector2で返す
        private Vector2 GetId(EROOMCONNECT eROOMCONNECT) {
            // Returns the unit grid offset for a direction from CommonData. NONE, or an unlisted
            // value, gives Vector2.zero. In CloseRoom that would leave pos at roomid on every
            // pass.
            var pos = Vector2.zero;
            switch (eROOMCONNECT) {
                case EROOMCONNECT.N:
                    pos = COMDATA.CommonData.RoomDataPos_N;
                    break;
                case EROOMCONNECT.E:
                    pos = COMDATA.CommonData.RoomDataPos_E;
                    break;
                case EROOMCONNECT.W:
                    pos = COMDATA.CommonData.RoomDataPos_W;
                    break;
                case EROOMCONNECT.S:
                    pos = COMDATA.CommonData.RoomDataPos_S;
                    break;
            }

            return pos;
        }

        //移動先の座標を入力すると、駒をスライドさせる
        private void MoveCharaPiece(EROOMCONNECT eROOMCONNECT, bool wait = false) {
            //擬似北座標
            var WalkPiece_N = new Vector2(60, 30);
            //擬似東座標
            var WalkPiece_E = new Vector2(60, -30);
            //擬似西座標
            var WalkPiece_W = new Vector2(-60, 30);
            //擬似南座標
            var WalkPiece_S = new Vector2(-60, -30);

            // Walk vectors form an isometric diamond: N (60,30), E (60,-30), W (-60,30), S
            // (-60,-30). The direction and the wait flag are passed through to the piece manager.
            // NONE matches no case and does not move the piece.
            switch (eROOMCONNECT) {
                case EROOMCONNECT.N:
                    _dungeonCharaPieceManager.MovePiece(WalkPiece_N, eROOMCONNECT, wait);
                    break;
                case EROOMCONNECT.E:
                    _dungeonCharaPieceManager.MovePiece(WalkPiece_E, eROOMCONNECT, wait);
                    break;
                case EROOMCONNECT.W:
                    _dungeonCharaPieceManager.MovePiece(WalkPiece_W, eROOMCONNECT, wait);
                    break;
                case EROOMCONNECT.S:
                    _dungeonCharaPieceManager.MovePiece(WalkPiece_S, eROOMCONNECT, wait);
                    break;
            }
        }

        //引数にて指示された方向の部屋情報を返す
        private RoomData ReverseRoomData(EROOMCONNECT eROOMCONNECT) {
            // Finds the room behind the current position, on the side opposite the given
            // direction, matching by Id. For example, N looks up CurrentPos + RoomDataPos_S. The
            // result is null when no room has that Id, or when the direction is NONE.
            RoomData rd = null;

            switch (eROOMCONNECT) {
                case EROOMCONNECT.N:
                    rd = _DungeonRoomDatas.Find(dr => dr.Id == (_saveData.currentDungeon.CurrentPos +
                                                                COMDATA.CommonData.RoomDataPos_S));

                    break;
                case EROOMCONNECT.E:
                    rd = _DungeonRoomDatas.Find(dr => dr.Id == (_saveData.currentDungeon.CurrentPos +
                                                                COMDATA.CommonData.RoomDataPos_W));
                    break;
                case EROOMCONNECT.W:
                    rd = _DungeonRoomDatas.Find(dr => dr.Id == (_saveData.currentDungeon.CurrentPos +
                                                                COMDATA.CommonData.RoomDataPos_E));
                    break;
                case EROOMCONNECT.S:
                    rd = _DungeonRoomDatas.Find(dr => dr.Id == (_saveData.currentDungeon.CurrentPos +
                                                                COMDATA.CommonData.RoomDataPos_N));
                    break;
                default:
                    break;
            }

            return rd;
        }

        //引数にて指示された方向の逆方向を返す
        private EROOMCONNECT ReverseRoomDirection(EROOMCONNECT eROOMCONNECT) {
            // Maps each compass direction to its opposite. Any other value, NONE included, returns
            // NONE.
            EROOMCONNECT dir = EROOMCONNECT.NONE;

            switch (eROOMCONNECT) {
                case EROOMCONNECT.N:
                    dir = EROOMCONNECT.S;
                    break;
                case EROOMCONNECT.E:
                    dir = EROOMCONNECT.W;
                    break;
                case EROOMCONNECT.W:
                    dir = EROOMCONNECT.E;
                    break;
                case EROOMCONNECT.S:
                    dir = EROOMCONNECT.N;
                    break;
            }

            return dir;
        }

        /// <summary>
        /// Each scroll vector is the exact negation of the walk vector MoveCharaPiece uses for the
        /// same direction. For example, N walks (60,30) and scrolls (-60,-30), so the map shifts
        /// back by as much as the piece stepped.
        /// </summary>
        private void MoveRoom(EROOMCONNECT eROOMCONNECT, float movespeed) {
            Vector2 roomDataScreenPosition_N = new Vector2(-60, -30);
            Vector2 roomDataScreenPosition_E = new Vector2(-60, 30);
            Vector2 roomDataScreenPosition_W = new Vector2(60, -30);
            Vector2 roomDataScreenPosition_S = new Vector2(60, 30);

            // Goes through every room data entry but moves only those with DrawFlag set. Each
            // receives the same vector and speed.
            foreach (RoomData rd in _DungeonRoomDatas) {
                //起点に隣接する8部屋を叩く
                if (rd.DrawFlag) {
                    switch (eROOMCONNECT) {
                        case EROOMCONNECT.N:
                            rd.RoomObj.gameObject.GetComponent<DungeonRoomManager>()
                                .MoveRoom(roomDataScreenPosition_N, movespeed);
                            break;
                        case EROOMCONNECT.E:
                            rd.RoomObj.gameObject.GetComponent<DungeonRoomManager>()
                                .MoveRoom(roomDataScreenPosition_E, movespeed);
                            break;
                        case EROOMCONNECT.W:
                            rd.RoomObj.gameObject.GetComponent<DungeonRoomManager>()
                                .MoveRoom(roomDataScreenPosition_W, movespeed);
                            break;
                        case EROOMCONNECT.S:
                            rd.RoomObj.gameObject.GetComponent<DungeonRoomManager>()
                                .MoveRoom(roomDataScreenPosition_S, movespeed);
                            break;
                    }
                }
            }

            // After the rooms, the piece gets the same vector and speed, so it stays aligned with
            // the scrolled map. NONE moves nothing here or in the loop above.
            switch (eROOMCONNECT) {
                case EROOMCONNECT.N:
                    _dungeonCharaPieceManager.MovePieceRoom(roomDataScreenPosition_N, movespeed);
                    break;
                case EROOMCONNECT.E:
                    _dungeonCharaPieceManager.MovePieceRoom(roomDataScreenPosition_E, movespeed);
                    break;
                case EROOMCONNECT.W:
                    _dungeonCharaPieceManager.MovePieceRoom(roomDataScreenPosition_W, movespeed);
                    break;
                case EROOMCONNECT.S:
                    _dungeonCharaPieceManager.MovePieceRoom(roomDataScreenPosition_S, movespeed);
                    break;
            }
        }

        /// <summary>
        /// Walks STORYSEQS in master order and stops at the first sequence that qualifies. The
        /// sequence must be addressed to Dungeon and match the quest: QS_NONE matches any quest,
        /// and QS_LABYRINTH_EN also accepts QS_LABYRINTH entries. Its eCUTID must also be absent
        /// from the cleared cut list. It returns false when none qualifies.
        /// </summary>
        private bool EventScence() {
            Debug.Log("test_IN EventScence()");
            //ストーリー内容を読み解く　チェック箇所

            foreach (SSEQ.StorySeq ss in GameManager.Ins.storySeqMaster.STORYSEQS) {
                if (ss.eADDRES == CUT.EADDRES.Dungeon) {
                    //カットシーン記録用
                    if (ss.QUESTID == QUEST.EQUESTID.QS_NONE
                        || _quest.ID == ss.QUESTID
                        ||
                        _quest.ID == QUEST.EQUESTID.QS_LABYRINTH_EN && ss.QUESTID == QUEST.EQUESTID.QS_LABYRINTH
                       ) {
                        if (_saveData.archiverecord.eCLREARCUTIDs.FindIndex(
                            ec => ec == ss.eCUTID) == -1) {
                            // Starts true, and any failed condition sets it false. A null
                            // CONDITIONs list therefore passes, and true here means every listed
                            // condition held. Condition types not handled by the switch have no
                            // effect.
                            bool questmissmatch = true;
                            if (ss.CONDITIONs != null) {
                                foreach (SSEQ.StoryCondition condition in ss.CONDITIONs) {
                                    SSEQ.ECONDITION_TYPE type = condition.eCONDITION;
                                    switch (type) {
                                        case SSEQ.ECONDITION_TYPE.CUTID: {
                                            // A CUTID condition fails when its required cut is not
                                            // in the cleared list. When it also names a character,
                                            // it fails if this sequence's own cut already counts
                                            // as cleared or if the main character differs.
                                            var matchcheck = _saveData.archiverecord.eCLREARCUTIDs
                                                .Where(ec => ec == condition.eCUTID).Count();

                                            if (matchcheck == 0) {
                                                questmissmatch = false;
                                            }

                                            if (condition.eCHARAID != CHAR.ECHARAID.CH_None) {
                                                if (UtilityManager.Ins.IsCLEARCUT(ss.eCUTID)) {
                                                    questmissmatch = false;
                                                }

                                                if (condition.eCHARAID !=
                                                    _saveData.GetMainCharaData().PlayerData.eCHARAID) {
                                                    questmissmatch = false;
                                                }
                                            }
                                        }
                                            break;
                                        case SSEQ.ECONDITION_TYPE.ALLBOOK: {
                                            //すべてのキャラのメモリア解放済みフラグをチェック
                                            foreach (var item in _saveData.PlayableCharacters) {
                                                // ALLBOOK fails as soon as any playable character
                                                // has an empty memoryLacrymas list.
                                                if (item.PlayerData.memoryLacrymas.Count == 0) {
                                                    questmissmatch = false;
                                                }
                                            }
                                        }
                                            break;
                                        case SSEQ.ECONDITION_TYPE.QUEST: {
                                            // A QUEST condition needs at least one clear record
                                            // for the quest. When a character is named, a single
                                            // record must match both the quest and that character.
                                            if (condition.eCHARAID == CHAR.ECHARAID.CH_None) {
                                                //ギルドクエストクリア条件　ここで解放　
                                                if (_saveData.archiverecord.clearInfoDatas
                                                    .Count(cq => cq.eQUESTID == condition.eQUEST) == 0) {
                                                    questmissmatch = false;
                                                }
                                            } else {
                                                //ギルドクエストクリア条件+キャラ条件　ここで解放　
                                                if (_saveData.archiverecord.clearInfoDatas
                                                    .Count(cq => cq.eQUESTID == condition.eQUEST
                                                                 && cq.eCHARAID == condition.eCHARAID
                                                    ) == 0) {
                                                    questmissmatch = false;
                                                }
                                            }
                                        }
                                            break;
                                    }
                                }
                            }

                            //  条件がそろっているかのチェックゾーン
                            if (questmissmatch) {
                                // Builds the cutscene request for this sequence's cut. When it
                                // ends, the camera is reset first and the story check runs again,
                                // in the order the listeners were added.
                                CutSceneManager_in cutSceneManager_In = new CutSceneManager_in();
                                Debug.Log("test_" + ss.ID.ToString() + ss.eCUTID.ToString());
                                cutSceneManager_In.eCUTID1 = ss.eCUTID;

                                cutSceneManager_In.eADDRES =
                                    CUT.EADDRES.Dungeon; //カットシーンのシーン条件で分類している

                                UnityEvent cutSceneEndEvent = new UnityEvent();
                                cutSceneEndEvent.AddListener(() => { CameraInit(); });
                                cutSceneEndEvent.AddListener(() => ReCheckStoryCut());
                                cutSceneManager_In.EndEvent = cutSceneEndEvent;

                                GameManager.Ins.OpenCutScene(cutSceneManager_In);

                                //ストーリー解析
                                ACH.UpdateArchiveRecordData_in up_in1 = new ACH.UpdateArchiveRecordData_in();
                                up_in1.eCONDITION = ACH.ECONDITION.STORY_RECODE;
                                up_in1.sTORYID = ss.ID;
                                _saveData.archiverecord.UpdateArchiveRecordData(up_in1);
                                return true; //カットシーンが開始したのでtrueを返しています
                            }
                        }
                    }
                }
            }

            return false;
        }

        //解錠作業　三角形
        private void CreateRoom2block() {
            //一ブロック描画
            List<Vector2> roompos = new List<Vector2>();

            // Thirteen screen offsets around the current position. Each is added to CurrentPos and
            // the room is looked up by Id. The return inside the lambda ends only that element's
            // callback, and ForEach goes on to the next offset.
            roompos.Add(new Vector2(0, 0));
            roompos.Add(new Vector2(60, 30));
            roompos.Add(new Vector2(120, 60));
            roompos.Add(new Vector2(120, 0));
            roompos.Add(new Vector2(60, -30));
            roompos.Add(new Vector2(120, -60));
            roompos.Add(new Vector2(0, -60));
            roompos.Add(new Vector2(-60, -30));
            roompos.Add(new Vector2(-120, -30));
            roompos.Add(new Vector2(-120, 0));
            roompos.Add(new Vector2(-60, 30));
            roompos.Add(new Vector2(-120, 60));
            roompos.Add(new Vector2(0, 60));
            roompos.ForEach(rp => {
                Vector2 cpos = new Vector2();
                cpos = _saveData.currentDungeon.CurrentPos + rp;
                RoomData rd = _DungeonRoomDatas.Find(drd => drd.Id == cpos);
                if (rd == null) {
                    Debug.Log("部屋が存在しないので描画しない");
                    return;
                }
            });
        }
        #endregion

        /// <summary>
        /// Writes save data for the given phase. StartPos is read only by FLOORSTART,
        /// FLOOR_START_NEXT_FLOOR and TURNEND. RESUME_DUNGEONSTART and unlisted values do nothing.
        /// </summary>
        public void UpdateSaveData(ESAVETYPE eSAVETYPE, Vector2? StartPos = null) {
            DungeonData dungeonData = null;

            switch (eSAVETYPE) {
                case ESAVETYPE.DUNGEONSTART:
                    // DUNGEONSTART marks the save as resumable in the dungeon and empties the
                    // per-floor result list. It then rebuilds tmpQuestData from scratch.
                    _saveData.eRESUME_TYPE = ERESUME_TYPE.DUNGEON;

                    //クリア時の結果表示用データのクリア
                    _saveData.CleraDungeonDatas.Clear();

                    {
                        //クエストの基本データの記録　コンソールないだけ
                        _saveData.tmpQuestData = new TempQuestData();
                        _saveData.tmpQuestData.Initialize();
                        // Find returns null when no difficulty entry has the requested ID, and
                        // that null is stored as-is.
                        _saveData.tmpQuestData.Difficulty = GameManager.Ins.difficultyMaster.Difficultys.Find(
                            df => df.ID == _dungeonManager_In.eDEFFID);
                        _saveData.tmpQuestData.eDEFFID = _dungeonManager_In.eDEFFID;
                        UnityEngine.Debug.Log(" UpdateSaveData => 難易度:" + _dungeonManager_In.eDEFFID.ToString());
                        // The seed is the millisecond part of the clock, 0 to 999. It is stored in
                        // tmpQuestData before CALBETECRandom is seeded, so the value used is kept
                        // with the save.
                        _saveData.tmpQuestData.RandomSeed = System.DateTime.Now.Millisecond;
                        UnityEngine.Debug.Log("GetRanDomPlayerPos Random.Range  Seed値" +
                                              _saveData.tmpQuestData.RandomSeed.ToString());
                        CALBETECRandom.SetSeed(_saveData.tmpQuestData.RandomSeed);
                        // A lost amulet is recorded only when exactly one current amulet has
                        // LostFlg set. Zero, or two or more, give AM_NONE.
                        if (_saveData.currentAmulet.Count(s => s.LostFlg == true) == 1) {
                            _saveData.tmpQuestData.EquipmentLostAmulet = _saveData.currentAmulet
                                .Find(s => s.LostFlg == true).eAMULETID;
                        } else {
                            _saveData.tmpQuestData.EquipmentLostAmulet = AMULET.EAMULETID.AM_NONE;
                        }

                        // For QS_LABYRINTH_EN, DF_DEN_Default through DF_DEN_4 give lostindex 1 to
                        // 5. For QS_DEEP_LABYRINTH_EN, DF_MEN_Default through DF_MEN_4 give 3 to
                        // 7. A difficulty outside these keeps 0, and SetDrawnLostAmulet is still
                        // called with 0. Other quests keep the empty list.
                        int lostindex = 0;
                        _saveData.tmpQuestData.AlreadyDrawnLostAmulets = new List<AMULET.EAMULETID>();
                        if (_quest.ID == QUEST.EQUESTID.QS_LABYRINTH_EN) {
                            //迷宮のみクエストで出た消失アミュレットを消失処理
                            switch (_saveData.tmpQuestData.eDEFFID) {
                                case DIFF.EDEFFID.DF_DEN_Default:
                                    lostindex = 1;
                                    break;
                                case DIFF.EDEFFID.DF_DEN_1:
                                    lostindex = 2;
                                    break;
                                case DIFF.EDEFFID.DF_DEN_2:
                                    lostindex = 3;
                                    break;
                                case DIFF.EDEFFID.DF_DEN_3:
                                    lostindex = 4;
                                    break;
                                case DIFF.EDEFFID.DF_DEN_4:
                                    lostindex = 5;
                                    break;
                            }

                            _saveData.tmpQuestData.AlreadyDrawnLostAmulets =
                                UtilityManager.Ins.SetDrawnLostAmulet(lostindex);
                        }
                        else if (_quest.ID == QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN) {
                            //深層クエストで出た消失アミュレットを消失処理
                            switch (_saveData.tmpQuestData.eDEFFID) {
                                case DIFF.EDEFFID.DF_MEN_Default:
                                    lostindex = 3;
                                    break;
                                case DIFF.EDEFFID.DF_MEN_1:
                                    lostindex = 4;
                                    break;
                                case DIFF.EDEFFID.DF_MEN_2:
                                    lostindex = 5;
                                    break;
                                case DIFF.EDEFFID.DF_MEN_3:
                                    lostindex = 6;
                                    break;
                                case DIFF.EDEFFID.DF_MEN_4:
                                    lostindex = 7;
                                    break;
                            }
                            _saveData.tmpQuestData.AlreadyDrawnLostAmulets =
                                UtilityManager.Ins.SetDrawnLostAmulet(lostindex);
                        }

                        // Clears each current amulet's AmuletObject reference.
                        foreach (var amulet in _saveData.currentAmulet) {
                            amulet.AmuletObject = null;
                        }

                        // Adds the ID of every character in charaDatas to MUGEN_CHARA_LISTs,
                        // whatever the quest type.
                        foreach (var charaData in _saveData.charaDatas) {
                            _saveData.tmpQuestData.MUGEN_CHARA_LISTs.Add(charaData.PlayerData.eCHARAID);
                        }

                        // Snapshots the archive play time as this quest's start time.
                        var time = _saveData.archiverecord.PlyaTime;
                        _saveData.tmpQuestData.PlayStartTime = time;

                        //クエスト進捗状態を記録
                        SaveEntryData();
                    }
                    break;

                // A floor resume only logs the difficulty and changes no data.
                case ESAVETYPE.RESUME_FLOORSTART:
                    UnityEngine.Debug.Log(" UpdateSaveData => 難易度:" + _dungeonManager_In.eDEFFID.ToString());
                    break;

                case ESAVETYPE.FLOORSTART:
                    // InitDungeonPint must follow the new DungeonData, because it clears and fills
                    // dPoints on whatever currentDungeon holds at that moment.
                    _saveData.currentDungeon = new DungeonData();
                    InitDungeonPint();

                    _saveData.currentDungeon.QuestDetails = CurrentQuestDetails;
                    _saveData.currentDungeon.eDUNGEONID = eDUNGEONID; //今のところ使う予定無し
                    _saveData.DungeonFlg = true;
                    // Assigns the same list reference as _DungeonRoomDatas. Later changes to that
                    // list show up in the save data without another assignment.
                    _saveData.currentDungeon.RoomDatas = _DungeonRoomDatas;
                    _saveData.currentDungeon.CurrentFloor = _currentFloor;
                    //フロア開始は意味ないかも
                    _saveData.currentDungeon.StepCount = 0;
                    _saveData.currentDungeon.qUESTID = eQUESTID;
                    //迷宮での敵レベルの算出や他の処理に使う
                    _saveData.currentDungeon.eQUESTTYPE = _quest.eQUESTTYPE;

                    // With no StartPos the floor starts at (0,0); otherwise it starts at the given
                    // grid position.
                    if (!StartPos.HasValue) {
                        _saveData.currentDungeon.CurrentPos = new Vector2(0, 0); //START部屋の場合書き換える必要なし。
                    } else {
                        //特殊な移動のためにフロア開始で固有位置から移動できるように調整
                        _saveData.currentDungeon.CurrentPos = StartPos.Value;
                    }

                    // History, trail and room-type lists are emptied. Only the start position is
                    // then seeded into HistoryPos, and TrailPos starts empty.
                    _saveData.currentDungeon.HistoryPos.Clear();
                    _saveData.currentDungeon.TrailPos.Clear();
                    _saveData.currentDungeon.eROOMTYPEs.Clear();

                    _saveData.currentDungeon.HistoryPos.Add(_saveData.currentDungeon.CurrentPos);
                    _saveData.currentDungeon.eROOMCONNECT = EROOMCONNECT.NONE;
                    _saveData.currentDungeon.eDEFFID = _dungeonManager_In.eDEFFID;

                    //entryのみ、最初にダンジョン入って、再開できるように生成。

                    QuestEntryData entryData = new QuestEntryData();
                    entryData.ID = _quest.ID;
                    entryData.eDEFFID = _dungeonManager_In.eDEFFID;
                    entryData.TalkSkip = _dungeonManager_In.talkSkipFlg;
                    FloorData floorData = new FloorData();
                    floorData.FloorNum = _currentFloor;
                    floorData.mapindex = _mapIndex;

                    entryData.floorDatas.Add(floorData);
                    SingletonMonoBehaviour<QuestEntryDataManager>.Ins.SetQuestEntryData(entryData);

                    break;
                case ESAVETYPE.FLOOR_START_NEXT_FLOOR:
                    // Same reset as FLOORSTART, including the same StartPos handling, but no
                    // QuestEntryData is created.
                    _saveData.currentDungeon = new DungeonData();
                    InitDungeonPint();

                    _saveData.currentDungeon.QuestDetails = CurrentQuestDetails;
                    _saveData.currentDungeon.eDUNGEONID = eDUNGEONID; //今のところ使う予定無し
                    _saveData.DungeonFlg = true;
                    _saveData.currentDungeon.RoomDatas = _DungeonRoomDatas;
                    _saveData.currentDungeon.CurrentFloor = _currentFloor;
                    //フロア開始は意味ないかも
                    _saveData.currentDungeon.StepCount = 0;
                    _saveData.currentDungeon.qUESTID = eQUESTID;
                    //迷宮での敵レベルの算出や他の処理に使う
                    _saveData.currentDungeon.eQUESTTYPE = _quest.eQUESTTYPE;

                    if (!StartPos.HasValue) {
                        _saveData.currentDungeon.CurrentPos = new Vector2(0, 0); //START部屋の場合書き換える必要なし。
                    }
                    else
                    {
                        //特殊な移動のためにフロア開始で固有位置から移動できるように調整
                        _saveData.currentDungeon.CurrentPos = StartPos.Value;
                    }

                    _saveData.currentDungeon.HistoryPos.Clear();
                    _saveData.currentDungeon.TrailPos.Clear();
                    _saveData.currentDungeon.eROOMTYPEs.Clear();

                    _saveData.currentDungeon.HistoryPos.Add(_saveData.currentDungeon.CurrentPos);
                    _saveData.currentDungeon.eROOMCONNECT = EROOMCONNECT.NONE;
                    _saveData.currentDungeon.eDEFFID = _dungeonManager_In.eDEFFID;
                    break;

                case ESAVETYPE.TURNEND:
                    Debug.Log("TURNEND CurrentPos : " + _saveData.currentDungeon.CurrentPos);
                    // For a Nullable, comparing with null is the same test as HasValue. The
                    // position is overwritten only when a value is given.
                    if (StartPos != null) {
                        _saveData.currentDungeon.CurrentPos = StartPos.Value;
                    }

                    _saveData.currentDungeon.CurrentFloor = _currentFloor;
                    _saveData.currentDungeon.StepCount = _currentPlayerSteps;
                    _saveData.currentDungeon.RoomDatas = _DungeonRoomDatas;
                    // HistoryPos and eROOMTYPEs grow by one entry on every TURNEND, revisits
                    // included, while TrailPos keeps each position once. For example, starting at
                    // (0,0) and ending turns at (1,0) then (0,0), HistoryPos holds
                    // (0,0),(1,0),(0,0) and TrailPos holds (1,0),(0,0).
                    _saveData.currentDungeon.eROOMTYPEs.Add(_currenteROOMTYPE);
                    _saveData.currentDungeon.eDIRECTION = eDIRECTION;
                    _saveData.currentDungeon.HistoryPos.Add(_saveData.currentDungeon.CurrentPos);
                    //踏破済みチェックがされているので1部屋に一度だけ登録処理をされる
                    if (_saveData.currentDungeon
                            .TrailPos
                            .Count(tpos => tpos == _saveData.currentDungeon.CurrentPos) == 0) {
                        _saveData.currentDungeon.TrailPos.Add(_saveData.currentDungeon.CurrentPos);
                    }

                    //一歩移動でSTEP_DUNGEON　のカウント 歩数　散策ランクのデータは非引継
                    _saveData.DPCountAdd(DUNRANK.EGUNGEONPOINTID.DR_STEP_DUNGEON, 1);

                    //戦いで結果が出る課
                    RoomEventDPcount();
                    _saveData.currentDungeon.ProhibitConsecutive = _prohibitConsecutive;
                    break;

                // A floor clear adds one traverse level before the snapshot, so the copied dPoints
                // already include it.
                case ESAVETYPE.FLOORCLER:
                    {
                        //ダンジョンをクリアデータとして保存する
                        //↓今はやってるはずよね　フロアの｜クリアカウント　を記録してて
                        _saveData.DPCountAdd(DUNRANK.EGUNGEONPOINTID.DR_TRAVERSE_LEVEL, 1);

                        dungeonData = new DungeonData();
                        // new List copies the list itself, so later Clear or Add calls on
                        // currentDungeon.dPoints do not change the stored snapshot's list.
                        dungeonData.dPoints = new List<DUNRANK.DPointCountr>(_saveData.currentDungeon.dPoints);
                        _saveData.CleraDungeonDatas.Add(dungeonData);
                    }
                    break;
                case ESAVETYPE.GAMEOVER:
                    {
                        //ダンジョンをクリアデータとして保存する
                        dungeonData = new DungeonData();
                        // A game over stores the same kind of snapshot as a floor clear, but
                        // without the traverse increment.
                        dungeonData.dPoints = new List<DUNRANK.DPointCountr>(_saveData.currentDungeon.dPoints);
                        _saveData.CleraDungeonDatas.Add(dungeonData); }
                    break;
                case ESAVETYPE.RESUME_DUNGEONSTART:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the entry record for the current quest and difficulty. Quest types not listed in
        /// the switch store only those two fields.
        /// </summary>
        private void SaveEntryData() {
            EntryDungeonData entryDungeonData = new EntryDungeonData();
            entryDungeonData.qUESTID = _quest.ID;
            entryDungeonData.eDEFFID = _dungeonManager_In.eDEFFID;
            int index = 0;

            switch (_quest.eQUESTTYPE) {
                case QUEST.EQUESTTYPE.SOLO:
                case QUEST.EQUESTTYPE.MUGEN:
                    foreach (var charaData in _saveData.charaDatas) {
                        // For SOLO and MUGEN, eCHARAID is overwritten on each pass, so it ends as
                        // the last character in charaDatas. Book selections carry IDs only, with
                        // no BookUID.
                        entryDungeonData.eCHARAID = charaData.PlayerData.eCHARAID;
                        BookSelectData bsd = new BookSelectData();
                        bsd.eCHARAID = charaData.PlayerData.eCHARAID;
                        entryDungeonData.bookSelectDatas.Add(bsd);
                    }

                    foreach (var aud in _saveData.currentAmulet) {
                        entryDungeonData.eAMULETIDs.Add(aud.eAMULETID);
                    }

                    break;
                case QUEST.EQUESTTYPE.MULTI:
                    // MULTI stores CH_None as the character and saves each character's current
                    // lacryma UID. No amulet IDs are stored.
                    entryDungeonData.eCHARAID = CHAR.ECHARAID.CH_None;

                    foreach (var charaData in _saveData.charaDatas) {
                        BookSelectData bsd = new BookSelectData();
                        bsd.eCHARAID = charaData.PlayerData.eCHARAID;
                        bsd.BookUID = charaData.PlayerData.currentLacryma.UID;
                        entryDungeonData.bookSelectDatas.Add(bsd);
                    }

                    break;
                default:
                    break;
            }

            // Records are keyed by quest ID and eCHARAID. A match is removed and the new record
            // appended, so it moves to the end. For example, with [A, B, C] and a new B, the list
            // becomes [A, C, B].
            index = _saveData.EntryDungeonDatas.FindIndex(ed =>
                ed.qUESTID == _quest.ID && ed.eCHARAID == entryDungeonData.eCHARAID);

            if (index == -1) {
                _saveData.EntryDungeonDatas.Add(entryDungeonData);
            } else {
                _saveData.EntryDungeonDatas.RemoveAt(index); //一旦削除
                _saveData.EntryDungeonDatas.Add(entryDungeonData);  //更新ではなく再登録
            }
        }

        /// <summary>
        /// Adds kill points from the room type of the finished turn. ENEMY counts a normal kill,
        /// and ENEMY_ELITE an elite kill. Other room types add nothing.
        /// </summary>
        private void RoomEventDPcount() {
            //戦いで結果が出たものをカウント
            switch (_currenteROOMTYPE) {
                case EV.EROOMTYPE.ENEMY:
                    //討伐情報だけ　カウント
                    _saveData.DPCountAdd(DUNRANK.EGUNGEONPOINTID.DR_KILL_ENEMY, 1);

                    break;
                case EV.EROOMTYPE.ENEMY_ELITE:
                    _saveData.DPCountAdd(DUNRANK.EGUNGEONPOINTID.DR_KILL_ELITE_ENEMY, 1);
                    break;

                case EV.EROOMTYPE.RANDOM:
                    // A RANDOM room counts an elite kill only when _randomBattleDefeat is set, and
                    // the flag is cleared so the same battle is not counted on a later turn.
                    if (_randomBattleDefeat) {
                        _saveData.DPCountAdd(DUNRANK.EGUNGEONPOINTID.DR_KILL_ELITE_ENEMY, 1);
                        _randomBattleDefeat = false;
                    }

                    break;
            }
        }

        /// <summary>
        /// Disables zoom-to-fit and ProCamera2D on both cameras, then applies the dungeon sizes
        /// from the system variable master. Only the main camera's position is reset; the UI camera
        /// keeps its position.
        /// </summary>
        private void CameraInit() {
            _mainCameraObject.GetComponent<ProCamera2DZoomToFitTargets>().enabled = false;
            _mainCameraObject.transform.position = _systemVariableMaster.MainCameraPrm.CameraPosOffset;
            _mainCameraObject.GetComponent<Camera>().orthographicSize =
                _systemVariableMaster.MainCameraPrm.DungeonCameraSize;
            _mainCameraObject.GetComponent<ProCamera2D>().enabled = false;

            _uiCameraObject.GetComponent<ProCamera2DZoomToFitTargets>().enabled = false;
            _uiCameraObject.GetComponent<Camera>().orthographicSize =
                _systemVariableMaster.UICameraPrm.DungeonCameraSize;
            _uiCameraObject.GetComponent<ProCamera2D>().enabled = false;
        }


        /// <summary>
        /// Caches references to the character list and option data held by the current save object.
        /// </summary>
        private void ReadSaveData() {
            _saveData = GameManager.Ins.GetSaveData();
            _playerDatas = _saveData.charaDatas;
            _optionData = _saveData.optionData;
        }


        //ダミのショップデータを生成（これまで部屋情報でニュアンス生成されていたものを）
        //他のシーンから手動呼び出しがある処理なので、
        public ShopData DummyShopItemCreate() {
            //現在のインスタンス内部のディクショナリから指示データを読み込む
            RoomData roomData = _DungeonRoomDatas.Find(dr => dr.Id == _saveData.currentDungeon.CurrentPos);
            // Needs a room whose Id equals CurrentPos. If Find returns null, the RoomObj access
            // throws. The shop itself is built by that room's DungeonRoomManager.
            ShopData shopData = roomData.RoomObj.GetComponent<DungeonRoomManager>().CreateShop();

            return shopData;
        }

        //セーブデータのダンジョンスコアのリストを初期化してデータを作成する
        private void InitDungeonPint() {
            // Rebuilds dPoints with one counter per entry in the rank table master, in master
            // order. Existing counts are discarded first.
            _saveData.currentDungeon.dPoints.Clear();

            foreach (var dt in GameManager.Ins.dungeonRankTableMaster.dPointTables) {
                _saveData.currentDungeon.dPoints.Add(dt.DCounterInit(dt));
            }
        }

        /// <summary>
        /// Returns one button per connection, in the same order as connectRooms. Each ConnectRoomid
        /// must match a room Id, because the Find result is used without a null check.
        /// </summary>
        private List<UnityEngine.UI.Button> GetRoombuttonList(List<ConnectRoom> connectRooms) {
            List<UnityEngine.UI.Button> roombutton = new List<UnityEngine.UI.Button>();

            foreach (var conne in connectRooms) {
                //ボタンオブジェクトの生成
                UnityEngine.UI.Button rb = _DungeonRoomDatas.
                    Find(drd =>
                        drd.Id == conne.ConnectRoomid)
                    .RoomObj.GetComponent<DungeonRoomManager>()
                    .GetButton();
                roombutton.Add(rb);
            }

            return roombutton;
        }
    }
}
