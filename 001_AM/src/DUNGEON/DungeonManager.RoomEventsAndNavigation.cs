/*
 * Runs the dungeon's per-room events and the turn-end step that moves the party and rewires room
 * buttons. RoomEvent_Default filters a room type's event cuts against save data, amulets and party
 * members, picks one by weighted chance and opens it as a cut scene whose end event starts
 * Event_End. Lacrima pickups and treasure chests also finish through Event_End, directly or via
 * CoEndEvent. Event_End counts a step, moves the room view, rebuilds or reconnects rooms by the
 * dungeon create type, saves, and then either runs the lantern event or restores input and calls
 * SetRoomNavigation. Room lookups go through _DungeonRoomDatas by Vector2 Id, and eDIRECTION
 * decides which neighbour counts as the room just left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AMULET;
using Cysharp.Threading.Tasks;
using CAM;
using CHAR;
using CINEMA;
using CUT;
using EV;
using CALBETEC;
using CALBETEC.UI;
using GUILD;
using LA;
using QUEST;
using SYS;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DUNGEON
{
	public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager>
	{
        #region RoomEvent

        #region RoomEvent_Default

        /// <summary>
        /// RoomEvent_Default
        ///
        /// デフォルトのルームイベントの処理
        /// </summary>
        /// <param name="questRoomType"></param>
        private void RoomEvent_Default(QuestRoomTypeDetails questRoomType, RoomData roomData)
		{
			// Event selection runs only when the room type has at least one event cut; otherwise
			// the else branch ends the turn at once.
			if (questRoomType != null && questRoomType.EventCuts != null && questRoomType.EventCuts.Count != 0)
			{
				var eventProbList = new List<float>();
				int eventNumber = 0;

				// defNode holds fresh EventCut copies with their own CONDITIONs lists, so the prob
				// boosts below change only this call's candidates and not the source entries.
				var defNode = new List<EventCut>();
				var replaceNode = new List<EventCut>();

				// Mugen quests draw from the quest's MugenEventCuts pool instead of the room
				// type's list; both branches build the same kind of copy.
				if (_saveData.currentDungeon.eQUESTTYPE == EQUESTTYPE.MUGEN)
				{
					foreach (var room in _quest.MugenEventCuts)
					{
						EventCut tmp = new EventCut();
						tmp.CLEARCUT = room.CLEARCUT;
						tmp.CONDITIONs = new List<ECUTID>();
						foreach (var con in room.CONDITIONs)
						{
							tmp.CONDITIONs.Add(con);
						}

						tmp.eCUTID = room.eCUTID;
						tmp.prob = room.prob;

						defNode.Add(tmp);
					}
				}
				else
				{
					foreach (var room in questRoomType.EventCuts)
					{
						EventCut tmp = new EventCut();
						tmp.CLEARCUT = room.CLEARCUT;
						tmp.CONDITIONs = new List<ECUTID>();
						foreach (var con in room.CONDITIONs)
						{
							tmp.CONDITIONs.Add(con);
						}

						tmp.eCUTID = room.eCUTID;
						tmp.prob = room.prob;

						defNode.Add(tmp);
					}
				}

				// A candidate enters replaceNode only if con is still true after every filter
				// below; a continue drops it outright.
				foreach (var room in defNode)
				{
					bool con = true;
					//CLEARCUTなし＆CLEARCUTあり
					if (room.CLEARCUT == ECUTID.NONE ||
					    SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(room.CLEARCUT))
					{
						// Cuts flagged by IsRankBonusGuildEventCheck are dropped before any other
						// check.
						if (SingletonMonoBehaviour<UtilityManager>.Ins.IsRankBonusGuildEventCheck(room.eCUTID))
						{
							Debug.Log("ギルドクエスト未解放な為対象外" + room.eCUTID.ToString());
							continue;
						}

						//CUTONCE_TEMPの中に含まれているか
						if (SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster.CSs.Find(x => x.ID == room.eCUTID).ONCE == true &&
						    _saveData.tmpQuestData.TEMP_CLEAR_CUTIDs.Count(c => c == room.eCUTID) > 0)
						{
							// A cut marked ONCE in the cut scene master that is already recorded
							// in TEMP_CLEAR_CUTIDs for this run is not offered again.
							continue;
						}
						else
						{
							//CONDITIONやプロバビリティーを変更する場合
							if (room.CONDITIONs != null && room.CONDITIONs.Count != 0)
							{
								// Every listed condition cut must already be in TEMP_CLEAR_CUTIDs;
								// the first missing one rejects the candidate. Each satisfied
								// condition adds 5 plus 10 times IsLinkAmulet() to prob, e.g. a
								// base of 20 with two conditions met and IsLinkAmulet() returning
								// 1 becomes 20 + 15 + 15 = 50.
								foreach (var con2 in room.CONDITIONs)
								{
									if (_saveData.tmpQuestData.TEMP_CLEAR_CUTIDs.Count(tc => tc == con2) == 0)
									{
										con = false;
										break;
									}

                                    //条件を満たせていた場合プロバビリティー加算
                                    room.prob += 5f;
                                    room.prob += SingletonMonoBehaviour<UtilityManager>.Ins.IsLinkAmulet() * 10;
								}
							}

							//ミラ様予知チェック
							if (con == true && room.eCUTID.ToString().Contains("INCOMING"))
							{
								// Cuts whose ID name contains INCOMING gain 10 prob when
								// IsMageAmulet() is positive, after any condition boosts.
								if (SingletonMonoBehaviour<UtilityManager>.Ins.IsMageAmulet() > 0)
								{
									room.prob += 10f;
								}
							}

							//CUTIDを含むCUTにメインキャラがいるとき
							if (con == true)
							{
								// ONLY_CHARID requires that character to be in charaDatas and
								// OUT_CHARID requires it to be absent; CH_None turns either check
								// off.
								var ID = room.eCUTID;
								CUT.CutScene cs = SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster.CSs.Find(x => x.ID == ID);
								if (cs.ONLY_CHARID != CHAR.ECHARAID.CH_None)
								{
									if (_saveData.charaDatas.FindIndex(cd => cd.PlayerData.eCHARAID == cs.ONLY_CHARID) == -1)
									{
										con = false;
									}
								}

								if (cs.OUT_CHARID != CHAR.ECHARAID.CH_None)
								{
									if (_saveData.charaDatas.FindIndex(cd => cd.PlayerData.eCHARAID == cs.OUT_CHARID) != -1)
									{
										con = false;
									}
								}

								//マスターが存在しているかどうか
								switch (room.eCUTID)
								{
									// Each group of INCOMING cuts is rejected when its linked
									// character is already in charaDatas; the empty if branches
									// leave con unchanged.
									case ECUTID.EVENT_INCOMING_Cana_01:
									case ECUTID.EVENT_INCOMING_Cana_02:
									case ECUTID.EVENT_INCOMING_Cana_03:
										if (_saveData.charaDatas.FindIndex(cd=>cd.PlayerData.eCHARAID == ECHARAID.CH_Gildarts) == -1)
										{
											//なにもしない
										}
										else
										{
											con = false;
										}

										break;
									case ECUTID.EVENT_INCOMING_Gajil_01:
									case ECUTID.EVENT_INCOMING_Gajil_02:
									case ECUTID.EVENT_INCOMING_Gajil_03:
									case ECUTID.EVENT_INCOMING_Levy_01:
									case ECUTID.EVENT_INCOMING_Levy_02:
									case ECUTID.EVENT_INCOMING_Levy_03:
									case ECUTID.EVENT_INCOMING_Gajil_04:
									case ECUTID.EVENT_INCOMING_Gajil_05:
										if (_saveData.charaDatas.FindIndex(cd=>cd.PlayerData.eCHARAID == ECHARAID.CH_Gajil) == -1)
										{
											//なにもしない
										}
										else
										{
											con = false;
										}

										break;
									case ECUTID.EVENT_INCOMING_Jubia_01:
									case ECUTID.EVENT_INCOMING_Jubia_02:
									case ECUTID.EVENT_INCOMING_Jubia_03:
									case ECUTID.EVENT_INCOMING_Jubia_04:
									case ECUTID.EVENT_INCOMING_Jubia_05:
										if (_saveData.charaDatas.FindIndex(cd=>cd.PlayerData.eCHARAID == ECHARAID.CH_Jubia) == -1)
										{
											//なにもしない
										}
										else
										{
											con = false;
										}

										break;
									case ECUTID.EVENT_INCOMING_Mirajane_01:
									case ECUTID.EVENT_INCOMING_Mirajane_02:
									case ECUTID.EVENT_INCOMING_Mirajane_03:
									case ECUTID.EVENT_INCOMING_Mirajane_04:
									case ECUTID.EVENT_INCOMING_Elfman_01:
									case ECUTID.EVENT_INCOMING_Lissana_01:
									case ECUTID.EVENT_INCOMING_Mirajane_05:
										if (_saveData.charaDatas.FindIndex(cd=>cd.PlayerData.eCHARAID == ECHARAID.CH_Mirajane) == -1)
										{
											//なにもしない
										}
										else
										{
											con = false;
										}

										break;
									case ECUTID.EVENT_INCOMING_Laxus_01:
									case ECUTID.EVENT_INCOMING_Laxus_02:
									case ECUTID.EVENT_INCOMING_Laxus_03:
									case ECUTID.EVENT_INCOMING_Laxus_04:
									case ECUTID.EVENT_INCOMING_Laxus_05:
										if (_saveData.charaDatas.FindIndex(cd=>cd.PlayerData.eCHARAID == ECHARAID.CH_Laxus) == -1)
										{
											//なにもしない
										}
										else
										{
											con = false;
										}

										break;
									// The FT group is rejected when any one of three characters is
									// in charaDatas.
									case ECUTID.EVENT_INCOMING_FT_01:
									case ECUTID.EVENT_INCOMING_FT_02:
									case ECUTID.EVENT_INCOMING_FT_03:
									case ECUTID.EVENT_INCOMING_FT_04:
									case ECUTID.EVENT_INCOMING_FT_05:
										//ＤＧ中にパーティーにラクサスチャーリャウツバメがいたら
										//予知出ない
										if (_saveData.charaDatas.FindIndex(cd => cd.PlayerData.eCHARAID == ECHARAID.CH_Laxus ||
										                                         cd.PlayerData.eCHARAID == ECHARAID.CH_Gajil ||
										                                         cd.PlayerData.eCHARAID == ECHARAID.CH_Mirajane) == -1)
										{
										}
										else
										{
											con = false;
										}
										break;
								}
							}

							//このCUTに特定のアイテムが必要= CheckTrue
							if (con == true)
							{
								// ItemData==0の場合はCUTスルー
								var itemData = SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster.CSs.Find(x => x.ID == room.eCUTID).ITEM_CHECK;
								// With ITEM_CHECK set, a save holding no items rejects the cut.
								if (itemData == true)
								{
									if (_saveData.itemDatas.Count() == 0)
									{
										con = false;
									}
								}

								// With LACRIMA_CHECK set, the cut needs the first lacrimaDatas
								// entry to have a nonzero Number; the empty-list test comes first
								// so indexing [0] is reached only on a non-empty list.
								var lacrimaData = SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster.CSs.Find(x => x.ID == room.eCUTID).LACRIMA_CHECK;
								if (lacrimaData == true)
								{
									//ラクリマ数は個数は１個だけなソート不要
									if (_saveData.lacrimaDatas.Count == 0)
									{
										con = false;
										Debug.Log("ラクリマ未所持スルー:" + room.eCUTID.ToString());
									}
									
									//ラクリマ数は個数は１個だけなソート不要
									else if (_saveData.lacrimaDatas[0].Number == 0)
									{
										con = false;
										Debug.Log("ラクリマ未所持スルー:" + room.eCUTID.ToString());
									}
								}

                            }

						}

						if (con == true)
						{
							replaceNode.Add(room);
						}
					}
				}

                //アミュレット効果のENMERATORがおいつかないからここで返還
                replaceNode = SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffectSelectEventCut(replaceNode);

				// Weights are read in replaceNode order after the amulet step has returned its
				// list, so the index from Choose maps straight back into replaceNode.
				foreach (EventCut f in replaceNode)
				{
                    eventProbList.Add(f.prob);
				}

				// Choose is given only the prob values; eventNumber is used as an index into
				// replaceNode.
				eventNumber = SingletonMonoBehaviour<UtilityManager>.Ins.Choose(eventProbList);

				CutSceneManager_in c = new CutSceneManager_in();
				c.eCUTID1 = replaceNode[eventNumber].eCUTID;

				//ショップは特別な処理を行う
				c.ShopData = roomData.ShopData;

				// The cut scene's end event starts Event_End, so the turn advances only once the
				// chosen cut finishes.
				UnityEvent ActiveEvent = new UnityEvent();
				ActiveEvent.AddListener(() => { StartCoroutine(Event_End()); });

				c.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.EVENT_END;
				c.EndEvent = ActiveEvent;

				SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(c);
			}
			else
			{
                // A room type with no event cuts ends the turn directly.
                StartCoroutine(Event_End());
            }
		}

		/// <summary>
		/// Grants a lacrima pickup, shows it on the lacrima panel, waits the panel delay and then
		/// ends the turn; the count passes through random roll, holding-limit check, labyrinth
		/// bonus and amulet effect in that order.
		/// </summary>
		private IEnumerator RoomEventGetLacrima(ELACRIMAID eLACRIMAID, int value, int lvl = 1)
		{
			LacrimaData tmpLacrimaData = new LacrimaData();
			tmpLacrimaData.eLACRIMAID = eLACRIMAID;
			
			if (SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
			{
				tmpLacrimaData.Number = value;
			}
			else
			{
				// Outside the tutorial the count is drawn from value*lvl/2 to value*lvl with
				// integer division, e.g. value 5 and lvl 1 give Range(2, 5); the tutorial uses
				// value exactly.
				tmpLacrimaData.Number = CALBETECRandom.Range(value * lvl / 2, value * lvl);
			}

			Debug.Log("RoomEventGetLacrima Random.Range  rnd" + tmpLacrimaData.Number);
			
			//所持上限チェック
			tmpLacrimaData.Number = SingletonMonoBehaviour<UtilityManager>.Ins.CheckGetLaclimaNum(tmpLacrimaData);
			
			//ラベリンスの場合もらえる数+2
			if (_quest.ID == EQUESTID.QS_LABYRINTH || _quest.ID == EQUESTID.QS_LABYRINTH_EN)
			{
				// The labyrinth bonus is added after the holding-limit check, so it sits on top of
				// the checked count, and the amulet step then sees the raised number.
				tmpLacrimaData.Number += 2;
			}

			// アミュレット効果
			{
				AmuletEffect_return ef = new AmuletEffect_return
				{
					eFFECTTIMING = EEFFECT_TIMING.DUNGEON_LACRIMA_GET,
					GetNum = tmpLacrimaData.Number
				};
				// AmuletEffect_return_Get receives the count with the DUNGEON_LACRIMA_GET timing
				// and its return value becomes the final count.
				tmpLacrimaData.Number = SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffect_return_Get(ef);
			}

			_bDUILacrima.GetComponent<BDUILacrimaManager>().GetLacrima(tmpLacrimaData);
			
			// The wait lets the lacrima panel show before Event_End moves the party on.
			yield return new WaitForSeconds(_dungeonVariable.WaitLacrimaPanelEvent);
			
			StartCoroutine(Event_End());
		}

		/// <summary>
		/// Opens the drop reward of the quest room type entry matching eROOMTYPE; closing it calls
		/// CoEndEvent, which ends the turn.
		/// </summary>
		private void OpenTreasureChest(EROOMTYPE eROOMTYPE, ECUTID TUTORIAL_CUTID = ECUTID.NONE)
		{
			var replaceNode = _saveData.currentDungeon.QuestDetails.eROOMTYPEs.Find(qrt => qrt.eROOMTYPE == eROOMTYPE);

			UnityEvent selectEvent = new UnityEvent();
			selectEvent.AddListener(() => { CoEndEvent(); });

			bool dicreaseFlg = false;

            // Only the two ITEM_SELECT_REPLACE room types pass true as the last OpenTreasureChest
            // argument.
            if (eROOMTYPE == EROOMTYPE.ITEM_SELECT_REPLACE || eROOMTYPE == EROOMTYPE.ITEM_SELECT_REPLACE_RARE) dicreaseFlg = true;

            SingletonMonoBehaviour<UtilityManager>.Ins.OpenTreasureChest(replaceNode.DROPREWARD, selectEvent, replaceNode.DROPREWARD.eRewardType, false, TUTORIAL_CUTID, null, EAMULETID.AM_NONE, ECHARAID.CH_None, dicreaseFlg);

		}
        #endregion

		#region CoEndEvent
		/// <summary>
		/// ドロップ報酬表示後に呼び出される
		/// </summary>
		public void CoEndEvent()
		{
			StartCoroutine(Event_End());
		}
		#endregion

		#region Event_End
		/// <summary>
		/// Finishes a room's turn: clears shortcuts and cinematic mode, resets the camera and
		/// dungeon UI, and fades the previous room's action panel when _tmpRoomObject is set.
		/// </summary>
		public IEnumerator Event_End()
		{
			Debug.Log("=> Call Event_End");
			UniTaskCompletionSource ucs = null;
			
			//ショートカットの消去
			SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
			//チネマティックの切り替え
			SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(false);

			CameraInit();

			_screenBDUI.SetActive(true);

			SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIDungeonScreen(_quest.ID);

			if (_tmpRoomObject != null)
				StartCoroutine(_tmpRoomObject.GetComponent<DungeonRoomManager>().ActionPanelAnimeFade(_dungeonVariable.WaitFadeAnimation));
			
			// The step counter rises once per call, then the view moves along eDIRECTION with a
			// _moveRoomSpeed wait before and after the move.
			_currentPlayerSteps++;
			yield return new WaitForSeconds(_moveRoomSpeed);
			
			MoveRoom(eDIRECTION, _moveRoomSpeed);

            yield return new WaitForSeconds(_moveRoomSpeed);

            bool free = false; //フリークエストによる壁抜け
			
			// The create type decides whether rooms are generated and drawn, only drawn, or just
			// reconnected; the Needed cases pass a UniTaskCompletionSource to the view builder and
			// wait on it so room buttons are wired only after the view is ready.
			switch (GetEDungeonCreateType())
			{
				case EDungeonCreateType.CreateNeeded:

					ucs = new UniTaskCompletionSource();

					// Floor and next room events are generated before the view is built from them.
					CreateDungeonfloorNeeded();
					CreateRoomEventNext();
					CreateViewRoomData(_saveData.currentDungeon.CurrentPos, ucs, 0.1f);

					yield return ucs.Task.ToCoroutine();

					ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
					DisableRoomEvent(_saveData.currentDungeon.CurrentPos);
					break;

				case EDungeonCreateType.CreateRandamall:

					ucs = new UniTaskCompletionSource();

					CreateViewRoomData(_saveData.currentDungeon.CurrentPos, ucs, 0.1f);

					yield return ucs.Task.ToCoroutine();

					ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
					DisableRoomEvent(_saveData.currentDungeon.CurrentPos);
					break;

				// The free variants set free, which later lets SetRoomNavigation keep the room
				// just left as a target.
				case EDungeonCreateType.LoadingMapFree:
				{
					ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
					DisableRoomEventTeamFree();
					free = true;
				}
					break;

				case EDungeonCreateType.LoadingMap:
				{
					ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
					DisableRoomEventTeam();
				}
					break;

				case EDungeonCreateType.LoadingMapSolo:
				{
					ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
					DisableRoomEventSolo();
				}
					break;

				case EDungeonCreateType.LoadingMapTeamNeeded:

					ucs = new UniTaskCompletionSource();

					CreateViewRoomData_RoomNoDestory(_saveData.currentDungeon.CurrentPos, ucs, 0.1f);

					yield return ucs.Task.ToCoroutine();
					
					//ConnectRoom Active
					
					ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
					DisableRoomEventSolo();
					break;

				case EDungeonCreateType.LoadingMapFreeNeeded:

					ucs = new UniTaskCompletionSource();
					
					CreateViewRoomData_RoomNoDestory(_saveData.currentDungeon.CurrentPos, ucs, 0.1f);
					
					yield return ucs.Task.ToCoroutine();
					
					//ConnectRoom Active
					
					ConnectRoomInteractable(_saveData.currentDungeon.CurrentPos);
					DisableRoomEventTeamFree();
					free = true;
					break;
			}

			// アミュレット効果 TRUNEND
			SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffect(EEFFECT_TIMING.DUNGEON_TRUNEND);

			// Save data is updated and the resume type set to DUNGEON before AutoSave, so the save
			// written here records the finished turn.
			UpdateSaveData(ESAVETYPE.TURNEND);
			_saveData.eRESUME_TYPE = ERESUME_TYPE.DUNGEON;

			SingletonMonoBehaviour<GameManager>.Ins.AutoSave(true, true);

			//使うとしたらここしかない
			if (_saveData.currentDungeon.CurrentLantan <= 0)
			{
				//ランタン時空内
				LantanEvent();
			}
			else
			{
				// With lantern left, the reward screen object is shown if present, then
				// navigation, screen control, listeners and the pan button are restored.
				if (SingletonMonoBehaviour<GameManager>.Ins.GetRewardScreen() != null)
				{
					SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(true);
				}

				//ConnectRoomの座標によって行動できない部分を作ったり、カメラワークができなかったりするのでここで動かす
				var tmpRoomData = _tmpRoomObject.GetComponent<DungeonRoomManager>().RoomData;

				// _tmpRoomObject is read here without the null test used earlier, so this branch
				// expects it to be set.
				SetRoomNavigation(tmpRoomData,free);

				SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(true);

				DungeonScreenControl(true);

				//エンター、ショートカットのイベントリスナーを有効にします。
				EnableEventListerner(true);

				_bDUICameraControl = _screenBDUI.GetComponent<BDUIManager>().GetUIObject(EUIOBJ.CAMERA);
				GetButton(_bDUICameraControl.GetComponent<BDUICameraControlManager>().GetPanButtonObject()).RemoveAllAndAddListener(() => { StartPanCameraControl(); });

				_semFlg = false;
				
				DungeonShortCut();
				CheckTutorialSub();
			}

			// _tutorialEndEvent runs on both branches, after the lantern event or after the UI
			// restore.
			_tutorialEndEvent?.Invoke();
		}
		#endregion

		#region GetRoomData
		/// <summary>
		/// Returns the room with the given Id, or null when none matches, as List.Find does.
		/// </summary>
		public RoomData GetRoomData(Vector2 ID)
        {
			return _DungeonRoomDatas.Find(vd => vd.Id == ID);
        }
        #endregion

        #region EventClicked
        /// <summary>
        /// EventClicked
        /// CurrentRoomDataをベースに他のルームのオブジェクトとリンクさせる
        /// </summary>
        /// <param name="CurrentRoomData"></param>
        private void SetRoomNavigation(RoomData CurrentRoomData, bool free = false)
		{
			// Each connected room's button gets explicit navigation built from the current room's
			// links, then SelectRoomInteractable runs for the current room.
			foreach (var connect in CurrentRoomData.connectRooms)
			{
				var connectRoom = _DungeonRoomDatas.Find(drd => drd.Id == connect.ConnectRoomid);

				SetRoomNavigation(CurrentRoomData, connectRoom, free);
			}

			SelectRoomInteractable(CurrentRoomData);
		}

		/// <summary>
		/// Runs SelectRoomInteractable for the room at the saved CurrentPos without rebuilding any
		/// navigation.
		/// </summary>
		public void SetCurrentRoomNavigate()
		{
			RoomData currentRoomData = _DungeonRoomDatas.Find(drd => drd.Id == _saveData.currentDungeon.CurrentPos);
			
			SelectRoomInteractable(currentRoomData);
		}

		/// <summary>
		/// SetRoomNavigation
		///
		/// connectRoomDataのナビゲーションを設計して、CurrentRoomDataから移動可能な状態にする
		/// </summary>
		/// <param name="CurrentRoomData"></param>
		/// <param name="connectRoomData"></param>
		private void SetRoomNavigation(RoomData CurrentRoomData, RoomData connectRoomData, bool free = false)
		{
			//ボタンで処理
			var CRButton = GetButton(connectRoomData.RoomObj);
			// Navigation is a struct, so edits to this copy take effect only when assigned back to
			// CRButton at the end.
			var navigation = CRButton.navigation;
			navigation.mode = Navigation.Mode.Explicit;
			
			// Each other neighbour of the current room becomes an arrow target from
			// connectRoomData's button by its direction: N up, E right, S down, W left;
			// connectRoomData itself is skipped.
			foreach (var connect in CurrentRoomData.connectRooms)
			{
				var connectRoom = _DungeonRoomDatas.Find(drd => drd.Id == connect.ConnectRoomid);

				var button = GetButton(connectRoom.RoomObj);

				//アクセスルームではない場合とフリークエストでない場合
				//connectRoomDataのナビゲーションを設計
				if (connect.ConnectRoomid != connectRoomData.Id)
				{
					//現在地にいるとき
					if (eDIRECTION != EROOMCONNECT.NONE)
					{
						// Unless free, the room on the reverse side of eDIRECTION is left out so
						// the player cannot step back; with eDIRECTION NONE nothing is excluded.
						RoomData RoomData = ReverseRoomData(eDIRECTION);
						//自分がより後退できないように
						if (connect.ConnectRoomid == RoomData.Id && !free)
						{
							continue;
						}
					}

					switch (connect.eROOMCONNECT)
					{
						case EROOMCONNECT.N:
							navigation.selectOnUp = button;
							break;
						case EROOMCONNECT.E:
							navigation.selectOnRight = button;
							break;
						case EROOMCONNECT.S:
							navigation.selectOnDown = button;
							break;
						case EROOMCONNECT.W:
							navigation.selectOnLeft = button;
							break;
					}
				}
			}

			CRButton.navigation = navigation;
		}

        #endregion

        #region DisableRoomEventTeamFree
        /// <summary>
        /// Used on free-quest turns: clears the event type of the current room and of the room on
        /// the reverse side of eDIRECTION, shuts that room's other neighbours, and opens the
        /// current room's neighbours.
        /// </summary>
        private void DisableRoomEventTeamFree()
        {
	        // With no movement direction there is no previous room to work from, so nothing
	        // changes.
	        if (eDIRECTION == EROOMCONNECT.NONE)
	        {
		        return;
	        }
	        var CRdata = ReverseRoomData(eDIRECTION);
			
	        var backroom = ReverseRoomData(_saveData.currentDungeon.eROOMCONNECT);
			
	        var tmpRoomData = _DungeonRoomDatas.Find(rd => rd.Id == _saveData.currentDungeon.CurrentPos);
			
			//アクセスルームではない場合(進んだ部屋)
			tmpRoomData.RoomObj.GetComponent<DungeonRoomManager>().StopOpenRoomFx();
			//Interaction
			tmpRoomData.eROOMTYPE = EROOMTYPE.NONE;
			CRdata.RoomObj.GetComponent<DungeonRoomManager>().UpdateRoomEvent(EROOMTYPE.NONE);

			//後退した部屋(CurrentRoomData)以外を死にボタンにします。

			//進んできた部屋の全部屋
			foreach (var connect in CRdata.connectRooms)
			{


				//アクセスルームではない場合(進んだ部屋)
				if (_saveData.currentDungeon.CurrentPos != connect.ConnectRoomid)
				{
					// Neighbours of the previous room other than the current one lose their open
					// effect and stop taking clicks and raycasts.
					var CRdata2 = _DungeonRoomDatas.Find(rd => rd.Id == connect.ConnectRoomid);
					
					CRdata2.RoomObj.GetComponent<DungeonRoomManager>().StopOpenRoomFx();
					CRdata2.RoomObj.GetComponent<CanvasGroup>().interactable = false;
					CRdata2.RoomObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
				}

			}
			
			//連れてきた部屋を選択可能にする
			foreach (var connect in tmpRoomData.connectRooms)
			{
				// Every neighbour of the current room, the previous one included, gets the open
				// effect and takes input again.
				var tmpCRData = _DungeonRoomDatas.Find(rd => rd.Id == connect.ConnectRoomid);
				
				tmpCRData.RoomObj.GetComponent<DungeonRoomManager>().OpenRoomFx();
				tmpCRData.RoomObj.GetComponent<CanvasGroup>().interactable = true;
				tmpCRData.RoomObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
			}
        }
        #endregion

        #endregion
    }
}
