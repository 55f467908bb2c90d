/*
 * Runs the event for the dungeon room held in _tmpRoomObject, and records in the save data which
 * room type and which enemy group were used. StartDungeonRoomEvent reads that room's data and
 * looks up the room event master entry and the quest's room type details. It then switches on the
 * room type and, depending on the case, opens a battle screen, opens a cut scene, starts a reward
 * or end-of-event coroutine, or opens a treasure chest. Battle rooms avoid repeating the previous
 * enemy group: ordinary rooms store that choice per room type in _saveData, and floor masters
 * store it per quest floor through QuestEntryDataManager. After any case, SaveRandomRoomCondition
 * updates the _ngRoomEvent and _prohibitConsecutive state from the room event's regeneration and
 * consecutive-limit settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Cysharp.Threading.Tasks;
using DamageNumbersPro;
using QUEST;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace DUNGEON
{
    public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager>
    {

        //全表示を開始して呼ぶ処理。
        //再開時に呼ばれるのはこれのみ
        public void StartDungeonRoomEvent()
        {
            Debug.Log("=> Call StartDungeonRoomEvent");
            
            // Requires _tmpRoomObject to carry a DungeonRoomManager; its RoomData drives every
            // case below.
            var roomData = _tmpRoomObject.GetComponent<DungeonRoomManager>().RoomData;

            // roomEvent is the master entry whose ID equals the room type; it supplies VALUE and
            // CUTID for some cases and the regeneration and consecutive settings read at the end
            // of the method.
            var roomEvent = SingletonMonoBehaviour<GameManager>.Ins.roomEventMaster.EVENTs.Find((EV.RoomEvent ev) => ev.ID == roomData.eROOMTYPE);
            _currenteROOMTYPE = _tmpRoomObject.GetComponent<DungeonRoomManager>().RoomData.eROOMTYPE;
            // roomTypeDetail is the current quest's entry for this room type and supplies the
            // enemy group lists and event cuts used by the battle and result cases.
            QuestRoomTypeDetails roomTypeDetail = CurrentQuestDetails.eROOMTYPEs.Find((QUEST.QuestRoomTypeDetails rd) => rd.eROOMTYPE == _currenteROOMTYPE);
            CutSceneManager_in csmIn;
            // One UnityEvent is shared by the cut scene cases, and each case adds only its own
            // listeners because only one case runs per call.
            UnityEvent finishEvent = new UnityEvent();
            // The room type is written to the save data before any screen is opened.
            _saveData.currentDungeon.CURRENT_ROOMTYPE = _currenteROOMTYPE;
            int roomlevel = _tmpRoomObject.GetComponent<DungeonRoomManager>()._roomLevel;
            BattleManager_In BattleM;
            switch (_currenteROOMTYPE)
            {

                // NONE rooms have no event of their own and go straight to the end-of-event
                // coroutine.
                case EV.EROOMTYPE.NONE:
                    StartCoroutine(Event_End());
                    break;
                case EV.EROOMTYPE.RANDOM:
                    RoomEvent_RANDOM(roomTypeDetail);
                    break;
                case EV.EROOMTYPE.TUTORIAL_LACRIMA: //初回エントリーチュートリアル用のライフラ
                    // The tutorial room grants a fixed amount of 30 LIFE lacrima at this room's
                    // level, instead of the master VALUE used by the ordinary lacrima rooms.
                    StartCoroutine(RoomEventGetLacrima(LA.ELACRIMAID.LIFE, 30, roomlevel));
                    break;
                case EV.EROOMTYPE.TUTORIAL_ENEMY:
                    // The tutorial battle draws its group index with bounds 0 and the group count
                    // and never consults the previously used index.
                    int indexTU = CALBETECRandom.Range(0, roomTypeDetail.ENEMYGROUPDATAs.Count);
                    UnityEngine.Debug.Log("StartDungeonRoomEvent Random.Range  rnd" + indexTU);

                    SingletonMonoBehaviour<UtilityManager>.Ins.StartBattleSE(0.5f);

                    // The battle input bundles the outcome callbacks: a win calls BattleWin with
                    // this room type, an escape calls BattleEscape, and a loss ends the dungeon
                    // with FinishDungeon(false).
                    BattleM = new BattleManager_In();
                    BattleM.WinEvent.AddListener(() =>
                    {
                        BattleWin(_currenteROOMTYPE);
                    });
                    BattleM.EscapeEvent.AddListener(() =>
                    {
                        BattleEscape();
                    });
                    
                    BattleM.LoseEvent.AddListener(() =>
                    {
                        FinishDungeon(false);
                    });
                    // The dungeon's own GameObject is handed over as WakeUpObject and is then
                    // deactivated at the end of this case, once the battle screen is open.
                    BattleM.WakeUpObject = this.gameObject;
                    BattleM.enemyGroup = roomTypeDetail.ENEMYGROUPDATAs[indexTU];
                    BattleM.BackUpBGM = _backUpBGM;
                    BattleM.TutorialFlg = true;
                    BattleM.eCUTINTEXTTIMING = SYS.ECUTINTEXTTIMING.ENCOUNT;
                    BattleM.eCUTID = CUT.ECUTID.TUTORIAL_04;

                    // The resume type is set to BATTLE before the battle screen opens.
                    _saveData.eRESUME_TYPE = ERESUME_TYPE.BATTLE;                    
                    
                    // バトル画面に切り替え
                    SingletonMonoBehaviour<GameManager>.Ins.OpenBattleScreen(BattleM);
                    gameObject.SetActive(false);
                    break;
                case EV.EROOMTYPE.ENEMY:
                case EV.EROOMTYPE.ENEMY_ELITE:
                    // Returns -1 when this room type has no saved entry yet, and in that case no
                    // group is excluded.
                    var lastSelectedIndex = LoadRoomEventIndex(_currenteROOMTYPE); // 前回選択したインデックスを取得

// 前回のインデックスが有効であることを確認して、利用可能なインデックスを作成
                    var availableIndexes = lastSelectedIndex != -1 ?
                        roomTypeDetail.ENEMYGROUPDATAs.Where(index => !index.eNEMYGROUPs.SequenceEqual(roomTypeDetail.ENEMYGROUPDATAs[lastSelectedIndex].eNEMYGROUPs)).ToList() :
                        new List<EnemyGroupData>(roomTypeDetail.ENEMYGROUPDATAs);
                    // Groups are compared by the content of eNEMYGROUPs, so every group equal to
                    // the last one is excluded. If that removes all of them, for example when the
                    // list holds one group, the full list is used again.
                    if (availableIndexes.Count == 0)
                    {
                        availableIndexes = new List<EnemyGroupData>(roomTypeDetail.ENEMYGROUPDATAs);
                    }

// Random.Range を使用して新しいインデックスを選択（利用可能なリストの範囲内で）
                    var rnd = CALBETECRandom.Range(0, availableIndexes.Count);

                    // Maps the chosen group back to its position in the full list. FindIndex
                    // returns the first match, so groups with equal content map to the earliest
                    // one. Example: groups A, B, C with the last index 1 give the available list
                    // [A, C], and rnd 1 picks C, which is index 2.
                    var indexforMaster = roomTypeDetail.ENEMYGROUPDATAs.FindIndex(index => index.eNEMYGROUPs.SequenceEqual(availableIndexes[rnd].eNEMYGROUPs)); // 選択したインデックスを保存

                    UnityEngine.Debug.Log("StartDungeonRoomEvent Random.Range  rnd" + rnd);

                    SingletonMonoBehaviour<UtilityManager>.Ins.StartBattleSE(0.5f);

                    BattleM = new BattleManager_In();
                    BattleM.WinEvent.AddListener(() =>
                    {
                        BattleWin(_currenteROOMTYPE);
                    });
                    BattleM.EscapeEvent.AddListener(() =>
                    {
                        BattleEscape();
                    });

                    BattleM.LoseEvent.AddListener(() =>
                    {
                        FinishDungeon(false);
                    });
                    BattleM.WakeUpObject = this.gameObject;
                    
                    // When the CLEAR_FLG_M00 cut is cleared and the index is in range, the group
                    // is taken from the full list by indexforMaster; otherwise the available list
                    // entry is used. Both hold the same eNEMYGROUPs content.
                    if (roomTypeDetail.ENEMYGROUPDATAs.Count>indexforMaster && SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_M00)) {
                        UnityEngine.Debug.Log("魔物ランダム抽選処理成功！");
                        BattleM.enemyGroup = roomTypeDetail.ENEMYGROUPDATAs[indexforMaster];
                    }
                    else{
                        UnityEngine.Debug.Log("魔物ランダム抽選処理失敗！既存の処理");
                        BattleM.enemyGroup = availableIndexes[rnd];

                    }

                    BattleM.BackUpBGM = _backUpBGM;
                    // Only the ENEMY and ENEMY_ELITE battles pass the room's terrain to the
                    // battle.
                    BattleM.E_TERRAIN_ID = roomData.e_TERRAIN_ID;

                    // The saved index is read back by LoadRoomEventIndex the next time a room of
                    // this type starts. ENEMY and ENEMY_ELITE each keep their own entry.
                    SaveRoomEventIndex(_currenteROOMTYPE, indexforMaster); // 選択したインデックスを保存
                    // Elite rooms get their own encounter cut-in timing, and every other case
                    // leaves the timing at its default.
                    switch (_currenteROOMTYPE)
                    {
                        case EV.EROOMTYPE.ENEMY:
                            BattleM.eCUTINTEXTTIMING = SYS.ECUTINTEXTTIMING.ENCOUNT;
                            break;

                        case EV.EROOMTYPE.ENEMY_ELITE:
                            BattleM.eCUTINTEXTTIMING = SYS.ECUTINTEXTTIMING.ENCOUNT_ELETE;
                            break;
                    }
                    _saveData.eRESUME_TYPE = ERESUME_TYPE.BATTLE;                    
                    // バトル画面に切り替え
                    SingletonMonoBehaviour<GameManager>.Ins.OpenBattleScreen(BattleM);
                    gameObject.SetActive(false);
                    break;
                case EV.EROOMTYPE.LACRIMA:
                case EV.EROOMTYPE.LACRIMA_RED:
                    // Both lacrima room types grant LIFE lacrima, and the amount comes from the
                    // master entry's VALUE.
                    StartCoroutine(RoomEventGetLacrima(LA.ELACRIMAID.LIFE, roomEvent.VALUE, roomlevel));
                    break;

                case EV.EROOMTYPE.EVENT_LACRIMA_CRUSH: //初回ライフラ破壊イベントカットイン挿入
                case EV.EROOMTYPE.EVENT_LACRIMA_CRUSH_TIMING:
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomin, false, 0, 1f);

                    // The cut to play comes from the room event master, so both crush variants
                    // share this code.
                    csmIn = new CutSceneManager_in();
                    csmIn.eCUTID1 = roomEvent.CUTID;
                    // The listeners are registered in this order: the dungeon screen is switched
                    // off first, and then the end-of-event coroutine starts.
                    finishEvent.AddListener(() =>
                    {
                        DungeonScreenControl(false);
                    });
                    finishEvent.AddListener(() =>
                    {
                        StartCoroutine(Event_End());
                    });
                    csmIn.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.EVENT_END;
                    csmIn.EndEvent = finishEvent;
                    csmIn.BackUpBGM = _backUpBGM;

                    SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(csmIn);
                    break;
                case EV.EROOMTYPE.REST: //焚火カットイン挿入
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomin, false, 0, 1f);

                    csmIn = new CutSceneManager_in();
                    // Rest rooms always play the BORNFIRE cut, whatever the master entry holds.
                    csmIn.eCUTID1 = CUT.ECUTID.BORNFIRE;
                    finishEvent.AddListener(() =>
                    {
                        DungeonScreenControl(false);
                    });
                    finishEvent.AddListener(() =>
                    {
                        StartCoroutine(Event_End());
                    });
                    csmIn.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.EVENT_END;
                    csmIn.EndEvent = finishEvent;
                    csmIn.BackUpBGM = _backUpBGM;

                    SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(csmIn);

                    break;
                case EV.EROOMTYPE.SHOP: //ショップカットイン挿入
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomin, false, 0, 1f);

                    csmIn = new CutSceneManager_in();
                    csmIn.eCUTID1 = CUT.ECUTID.SHOP;
                    csmIn.BackUpBGM = _backUpBGM;
                    // 初回のみショップ情報を乱数登録
                    if (roomData.ShopData == null)
                    {
                        // The shop stock is generated only while roomData.ShopData is null, so
                        // later calls that see the stored stock reuse it instead of generating a
                        // new one.
                        roomData.ShopData=_tmpRoomObject.GetComponent<DungeonRoomManager>().CreateShop();
                    }
                    csmIn.ShopData = roomData.ShopData;

                    // Unlike the other cut scene cases, the shop's end event only starts Event_End
                    // and does not call DungeonScreenControl(false).
                    finishEvent.AddListener(() =>
                    {
                        StartCoroutine(Event_End());
                    });
                    csmIn.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.EVENT_END;
                    csmIn.EndEvent = finishEvent;
                    SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(csmIn);
                    break;
                case EV.EROOMTYPE.ITEM: //宝箱のような選択肢イベント
                case EV.EROOMTYPE.ITEM_SELECT: //宝箱のような選択肢イベント
                case EV.EROOMTYPE.ITEM_SELECT_MAGIC:
                case EV.EROOMTYPE.ITEM_SELECT_AMULET:
                case EV.EROOMTYPE.ITEM_SELECT_ITEM:
                case EV.EROOMTYPE.ITEM_SELECT_REPLACE:
                case EV.EROOMTYPE.ITEM_SELECT_REPLACE_RARE:
                    // All chest-style room types play the same two sound effects and open the
                    // chest without a cut; OpenTreasureChest receives the room type so it can tell
                    // the variants apart.
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_body_metal, false, 0, 1f);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl, false, 0, 1f);
                    OpenTreasureChest(_currenteROOMTYPE, CUT.ECUTID.NONE);
                    break;
                case EV.EROOMTYPE.TUTORIAL_ITEM_SELECT: //宝箱のような選択肢イベント
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_body_metal, false, 0, 1f);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl, false, 0, 1f);
                    // The tutorial chest differs only in passing the TUTORIAL_08 cut.
                    OpenTreasureChest(_currenteROOMTYPE, CUT.ECUTID.TUTORIAL_08);
                    break;
                case EV.EROOMTYPE.START:
                    StartCoroutine(Event_End());
                    break;
                case EV.EROOMTYPE.GOLE_EVENT_RESULT:
                    // The result room builds a cut scene that may carry a floor master enemy
                    // group; see RoomEvent_GOLE_EVENT_RESULT below.
                    RoomEvent_GOLE_EVENT_RESULT(roomTypeDetail, roomData);
                    break;
                default:
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomin, false, 0, 1f);
                    // Every room type not listed above plays the zoom-in sound effect and is
                    // handled by RoomEvent_Default.
                    RoomEvent_Default(roomTypeDetail, roomData);
                    break;
            }

            // Runs after whichever case was taken, including the battle cases, whose screen has
            // already been opened and whose GameObject has already been deactivated by this point.
            SaveRandomRoomCondition(roomEvent);
        }

        /// <summary>
        /// Keeps one entry per room type: an existing entry has its PreIndex overwritten, and a new
        /// entry is added only when none matches, so this method never adds a duplicate.
        /// </summary>
        private void SaveRoomEventIndex(EV.EROOMTYPE eROOMTYPE, int index)
        {
            Debug.Log($"SaveRoomEventIndex Saving Room Event Index: Room Type = {eROOMTYPE}, Index = {index}");

            // 既存のSaveRoomEventオブジェクトを検索
            var existingRoomEvent = _saveData.currentDungeon.SaveRoomEvents.Find(cs => cs.eROOMTYPE == eROOMTYPE);

            if (existingRoomEvent == null)
            {
                // 新しいSaveRoomEventオブジェクトを作成
                SaveRoomEvent newRoomEvent = new SaveRoomEvent
                {
                    eROOMTYPE = eROOMTYPE,
                    PreIndex = index,
                };

                // SaveDataに追加
                _saveData.currentDungeon.SaveRoomEvents.Add(newRoomEvent);
            }
            else
            {
                // 既存のオブジェクトのPreIndexを更新
                existingRoomEvent.PreIndex = index;
            }

            Debug.Log("SaveRoomEventIndex Room Event Index saved successfully.");
        }
        
        /// <summary>
        /// Returns the PreIndex saved for the room type, or -1 when there is no entry, and the
        /// ENEMY case treats -1 as nothing to exclude.
        /// </summary>
        private int LoadRoomEventIndex(EV.EROOMTYPE eROOMTYPE)
        {
            Debug.Log($"=> Call LoadRoomEventIndex ()  Room Type: {eROOMTYPE}");

            var roomEvent = _saveData.currentDungeon.SaveRoomEvents.Find(se => se.eROOMTYPE == eROOMTYPE);

            if (roomEvent == null)
            {
                Debug.Log("LoadRoomEventIndex No saved room event found for this room type.");
                return -1; // 存在しない場合
            }

            Debug.Log($"LoadRoomEventIndex Loaded Room Event Index: {roomEvent.PreIndex}");
            return roomEvent.PreIndex;
        }


        private void SaveEntryBossId(int index)
        {
            Debug.Log($"SaveEntryMapId Index = {index}");
            // Writes BossIndex on the floor entry whose FloorNum equals _currentFloor within the
            // current quest's entry data.
            SingletonMonoBehaviour<QuestEntryDataManager>.Ins.GetQuestEntryData(_quest.ID).floorDatas.Find((FloorData FD) => FD.FloorNum == _currentFloor).BossIndex = index;
        }

        /// <summary>
        /// count is used only in the first check. With fewer than two candidates, or without a
        /// quest or floor entry, the method returns -1; otherwise it returns the floor's mapindex.
        /// </summary>
        int LoadEntryMapId(int count)
        {
            Debug.Log($"=> Call LoadEntryMapId {count}");

            if (count < 2)
            {
                Debug.Log("LoadEntryMapId MAPデータが１つ以上存在しない");
                return -1;
            }

            QuestEntryData questEntryData = SingletonMonoBehaviour<QuestEntryDataManager>.Ins.GetQuestEntryData(_quest.ID);
            if (questEntryData == null)
            {
                Debug.Log("LoadEntryMapId No questEntryData.");
                return -1;
            }
            var flordata = (questEntryData.floorDatas.Find((FloorData FD) => FD.FloorNum == _currentFloor));
            if (flordata == null)
            {
                Debug.Log("LoadEntryMapId No floorData.");
                return -1;
            }
            Debug.Log($"LoadEntryMapId {flordata.mapindex}");
            return flordata.mapindex;
        }

        /// <summary>
        /// Works like LoadEntryMapId but returns the floor's BossIndex. GetRandomFloorMaster passes
        /// its list size, so a single floor master is never excluded.
        /// </summary>
        int LoadEntryBossId(int count)
        {
            Debug.Log($"=> Call LoadEntryBossId {count}");

            if (count < 2)
            {
                Debug.Log("LoadEntryBossId .");
                return -1;
            }

            QuestEntryData questEntryData = SingletonMonoBehaviour<QuestEntryDataManager>.Ins.GetQuestEntryData(_quest.ID);
            if (questEntryData == null)
            {
                Debug.Log("LoadEntryBossId No questEntryData.");
                return -1;
            }
            var flordata = (questEntryData.floorDatas.Find((FloorData FD) => FD.FloorNum == _currentFloor));
            if (flordata == null)
            {
                Debug.Log("LoadEntryBossId No floorData.");
                return -1;
            }
            Debug.Log($"LoadEntryBossId {flordata.BossIndex}");
            return flordata.BossIndex;
        }

        private void SaveRandomRoomCondition(EV.RoomEvent roomEvent)
        {
            Debug.Log("=> Call SaveRandomRoomCondition");
            // A nonzero REGENERATIVETURN adds an _ngRoomEvent entry with one step fewer than that
            // value; for example, 3 gives steps 2.
            if (roomEvent.REGENERATIVETURN != 0)
            {
                NgRoomType NGData = new NgRoomType();
                NGData.eROOMTYPE = roomEvent.ID;
                NGData.steps = roomEvent.REGENERATIVETURN - 1;

                _ngRoomEvent.Add(NGData);
            }

            if (roomEvent.PROHIBIT_CONSECUTIVE != 0)
            {
                // _prohibitConsecutive tracks a run of rooms of the same type. Example with a
                // limit of 2: the first room of the type sets steps to 1, the second consecutive
                // one raises it to 2, and the third adds a one-step NG entry because 2 <= 2.
                if (_prohibitConsecutive.eROOMTYPE == roomEvent.ID)
                {
                    if (roomEvent.PROHIBIT_CONSECUTIVE <= _prohibitConsecutive.steps)
                    {
                        NgRoomType NGData = new NgRoomType();
                        NGData.eROOMTYPE = roomEvent.ID;
                        NGData.steps = 1;

                        _ngRoomEvent.Add(NGData);
                    }
                    else
                    {
                        _prohibitConsecutive.steps++;
                    }
                }
                else
                {
                    // With a limit of 1, the one-step NG entry is added on the first room of the
                    // run, since no increment step comes before it.
                    if (roomEvent.PROHIBIT_CONSECUTIVE == 1)
                    {
                        NgRoomType NGData = new NgRoomType();
                        NGData.eROOMTYPE = roomEvent.ID;
                        NGData.steps = 1;

                        _ngRoomEvent.Add(NGData);
                    }
                    _prohibitConsecutive.eROOMTYPE = roomEvent.ID;
                    _prohibitConsecutive.steps = 1;
                }
            }
            else
            {
                // A room type without a consecutive limit clears the tracker, so any run of
                // another type stops being counted.
                _prohibitConsecutive.eROOMTYPE = EV.EROOMTYPE.NONE;
                _prohibitConsecutive.steps = 0;
            }
        }

        private void RoomEvent_RANDOM(QUEST.QuestRoomTypeDetails questRoomType)
        {
            // A battle starts only when the draw is above 4 and the cooldown in _prevRandomBattle
            // is 0; every other draw just ends the event.
            var ram = CALBETECRandom.Range(0, 10);
            if (ram > 4 && _prevRandomBattle == 0)
            {
                _randomBattleDefeat = true;

                // The cooldown is drawn with bounds 2 and 5 and is decremented at the end of this
                // same call. Example: a draw of 3 becomes 2 here, and after two further calls it
                // reaches 0, so a battle is possible again.
                _prevRandomBattle = CALBETECRandom.Range(2, 5);
                var index = CALBETECRandom.Range(0, questRoomType.ENEMYGROUPDATAs.Count);

                var BattleM = new BattleManager_In();
                BattleM.WinEvent.AddListener(() =>
                {
                    BattleWin(_currenteROOMTYPE);
                });
                BattleM.EscapeEvent.AddListener(() =>
                {
                    BattleEscape();
                });
                BattleM.LoseEvent.AddListener(() =>
                {
                    FinishDungeon(false);
                });

                BattleM.WakeUpObject = this.gameObject;
                BattleM.enemyGroup = questRoomType.ENEMYGROUPDATAs[index];
                BattleM.BackUpBGM = _backUpBGM;

                _saveData.eRESUME_TYPE = ERESUME_TYPE.BATTLE;                    
                
                // バトル画面に切り替え
                SingletonMonoBehaviour<GameManager>.Ins.OpenBattleScreen(BattleM);
                gameObject.SetActive(false);
            }
            else if (ram < 1)
            {
                StartCoroutine(Event_End());
            }
            else
            {
                StartCoroutine(Event_End());
            }

            // The decrement runs on every call, whichever branch was taken, and stops at zero.
            if (_prevRandomBattle > 0)
            {
                _prevRandomBattle--;
            }
        }

        /// <summary>
        /// FloorMasterを内部データを参照して、指定されたEROOMTYPEにリストアップしたFloorMasterから出力する
        /// </summary>
        private EnemyGroupData GetRandomFloorMaster(List<EnemyGroupData> enemyGroupDatas)
        {
            // Uses the same exclusion of the previous group as the ENEMY case, but the previous
            // choice is kept per quest floor in QuestEntryDataManager instead of in the dungeon
            // save data.
            Debug.Log("=> Call GetRandomFloorMaster ");
            // Returns -1 when there are fewer than two groups or no stored floor entry, and then
            // no group is excluded.
            var lastSelectedIndex = LoadEntryBossId(enemyGroupDatas.Count); // 前回選択したインデックスを取得

// 前回のインデックスが有効であることを確認して、利用可能なインデックスを作成
            var availableIndexes = lastSelectedIndex != -1 ?
                enemyGroupDatas.Where(index => !index.eNEMYGROUPs.SequenceEqual(enemyGroupDatas[lastSelectedIndex].eNEMYGROUPs)).ToList() :
                new List<EnemyGroupData>(enemyGroupDatas);
            if (availableIndexes.Count == 0)
            {
                availableIndexes = new List<EnemyGroupData>(enemyGroupDatas);
            }

// Random.Range を使用して新しいインデックスを選択（利用可能なリストの範囲内で）
            var rnd = CALBETECRandom.Range(0, availableIndexes.Count);
            UnityEngine.Debug.Log($"GetRandomFloorMaster rnd: {rnd} Count :{availableIndexes.Count}");

            var indexBoss = enemyGroupDatas.FindIndex(index => index.eNEMYGROUPs.SequenceEqual(availableIndexes[rnd].eNEMYGROUPs)); // 選択したインデックスを保存
            // The chosen index is stored for this floor before returning, so the next call on the
            // same floor excludes that group.
            SaveEntryBossId(indexBoss);
            
            // When CLEAR_FLG_M00 is cleared and the index is in range, the group is returned by
            // its index in the full list; otherwise the method returns enemyGroupDatas[rnd], where
            // rnd is a position in the available list.
            if (enemyGroupDatas.Count>indexBoss && SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_M00)) {
                UnityEngine.Debug.Log("ボスランダム抽選処理成功！");
                return enemyGroupDatas[indexBoss];
            }
            else{
                UnityEngine.Debug.Log("ボスランダム抽選処理失敗！既存の処理");
                return enemyGroupDatas[rnd];

            }
        }

        /// <summary>
        /// Returns a random group from one of two lists and stores nothing, so consecutive calls
        /// may return the same group.
        /// </summary>
        private EnemyGroupData GetRandomFloorMasterWide(List<EnemyGroupData> enemyGroupDatas, List<EnemyGroupData> enemyGroupDatassub)
        {
            var rnd = 0;
            // Draws above 5 take the main list, and the rest take the sub list.
            if (CALBETECRandom.Range(0, 10) > 5) //ミニゴーレム横並びに対応するべくメイン２つ目に対してダンジョンリンクが複数に対応
            {
                rnd = CALBETECRandom.Range(0, enemyGroupDatas.Count());
                return enemyGroupDatas[rnd];
            }
            else
            {
                rnd = CALBETECRandom.Range(0, enemyGroupDatassub.Count());
                return enemyGroupDatassub[rnd];
            }
        }


        #region EventObject


        private void RoomEvent_GOLE_EVENT_RESULT(QuestRoomTypeDetails questRoomType, RoomData roomData)
        {
            CutSceneManager_in csmIn;
            UnityEvent finishEvent = new UnityEvent();
            csmIn = new CutSceneManager_in();
            // The cut always comes from the first entry of EventCuts, so this room type needs at
            // least one event cut configured.
            csmIn.eCUTID1 = questRoomType.EventCuts[0].eCUTID;
            csmIn.ShopData =roomData.ShopData;

            finishEvent.AddListener(() =>
            {
                StartCoroutine(Event_End());
            });

            csmIn.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.EVENT_END;
            csmIn.EndEvent = finishEvent;
            // enemyGroupData stays null when the quest defines no floor masters.
            csmIn.enemyGroupData = null;
            if (CurrentQuestDetails.FLOORMASTARs != null && CurrentQuestDetails.FLOORMASTARs.Count > 0)
            {
                // After the CHAPTER_3_1_FM cut is cleared, the floor master is drawn through
                // GetRandomFloorMaster, and the cut's enemy ID is the first enemy of that group's
                // first entry.
                if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CHAPTER_3_1_FM)) {
                    // This rnd is only written to the log, because the group is selected by
                    // GetRandomFloorMaster.
                    int rnd = CALBETECRandom.Range(0, CurrentQuestDetails.FLOORMASTARs.Count);
                    UnityEngine.Debug.Log("RoomEvent_GOLE_EVENT_RESULT Random.Range  rnd" + rnd);
                    //Eventで使用する敵の敵IＤ取得
                    csmIn.enemyGroupData = GetRandomFloorMaster(CurrentQuestDetails.FLOORMASTARs);
                    csmIn.CUT_ENEMYID = csmIn.enemyGroupData.eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID;
                }
                else{
                    // Before that cut is cleared, the first floor master is used, the enemy ID is
                    // read from the entry at _eventNum, and BossIndex 0 is stored for the floor.
                    csmIn.enemyGroupData = CurrentQuestDetails.FLOORMASTARs[0];
                    csmIn.CUT_ENEMYID = CurrentQuestDetails.FLOORMASTARs[_eventNum].eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID;
                    SaveEntryBossId(0);
                }
            }
            //ランタン取り返し
            _saveData.currentDungeon.CurrentLantan = 0;
            // The lantern count in the save data is set to 0 before the cut scene opens, whichever
            // floor master branch ran.
            SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(csmIn);
        }
        #endregion
    }
}
