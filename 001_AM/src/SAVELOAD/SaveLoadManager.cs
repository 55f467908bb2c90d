/*
 * Runs the save/load slot screen: it builds one entry per save slot from stored data, wires each
 * entry's click, select and hover events, and sends a confirmed slot to saving, loading or
 * deleting. Init must run first; it sets the texts, rebuilds the slots through SaveLoadSlotInit,
 * binds their events and shows an error dialog if reading any slot threw. Focusing a slot stores
 * it in _selectsaveLoadSlot and _selectSlotNum and rebuilds the shortcut prompts, including a
 * hold-to-delete prompt for slots that hold data. Every dialog turns off the panel's CanvasGroup,
 * and SubWindowInitialize(false) rebinds the slots and restores focus. The methods ending in
 * _switch and SaveLoadSlotInit_hub do the same work through the async SaveDataManager index and
 * GameManager's switch methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ACH;
using AUDIO;
using CHAR;
using COMDATA;
using Common;
using Common.SaveDataManagement;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DUNGEON;
using CALBETEC;
using CALBETEC.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SAVELOAD
{
	/// <summary>
	/// Several methods read a CanvasGroup on this same object to block or allow input while a
	/// dialog is open, so the object needs one.
	/// </summary>
	public class SaveLoadManager : MonoBehaviour
	{
		//【インスペクター設定が必要な変数　ここから】
		[SerializeField]
		private GameObject _textSaveLoadTitle;
		[SerializeField]
		private GameObject _buttonReturnTitle;
		[SerializeField]
		private GameObject _buttonSubmit;
		[SerializeField]
		private GameObject _slotPleatPrefab;
		[SerializeField]
		private GameObject _gridLayout;
		[SerializeField]
		private GameObject _buttonDelete;
		[SerializeField]
		private ButtonIndicatorController _buttonReturnTitle_C;
		[SerializeField]
		private ButtonIndicatorHoldController _buttonDeleteMode_C;
		[SerializeField]
		private GameObject _textDeleteSelect;
		[SerializeField]
		private GameObject _deleteShortCutButton;
		//【インスペクター設定が必要な変数　ここまで】

		private SaveLoadSlot _selectsaveLoadSlot;
		/// <summary>
		/// 1-based number of the focused slot; DirectDeleteSaveData reads it when the delete hold
		/// completes.
		/// </summary>
		private int _selectSlotNum = 1;
		/// <summary>
		/// Filled in slot order, so the entry for slot n sits at index n-1; CheckDeleteSaveData and
		/// the _prevTarget lookup depend on that.
		/// </summary>
		private List<SaveLoadSlot> _slots = new List<SaveLoadSlot>();
		/// <summary>
		/// 1-based slot whose new object becomes _prevTarget after a rebuild; after slot 3 is
		/// deleted, focus returns to _slots[2].
		/// </summary>
		private int _deleteSelectSlotNum = 1;
		/// <summary>
		/// Loops run from 1 to this value inclusive, so slots are numbered 1, 2 and 3.
		/// </summary>
		private const int SaveSlotNUM = 3;
		private GameManager _gameManager;
        private SaveLoadManager_in _saveLoadManager_In;
		/// <summary>
		/// While true, TouchSlot starts the delete confirmation instead of saving or loading.
		/// </summary>
		private bool _deleteModeFlg;
		/// <summary>
		/// Stays false until DelayTouch has waited 0.25 s after Awake, and TouchSlot ignores input
		/// until then.
		/// </summary>
		private bool _delayFlg;
		/// <summary>
		/// Object to reselect when a dialog closes; SubWindowInitialize(true) sets it to the
		/// current selection and each slot rebuild sets it too.
		/// </summary>
		private GameObject _prevTarget;
		private bool _error;
		/// <summary>
		/// While this is null, SetShortCut clears all shortcuts and adds the back and decide
		/// prompts again on every focus change.
		/// </summary>
		private GameObject _shortCutButton;
		/// <summary>
		/// The one hold-to-delete prompt for the focused slot; it is destroyed and created again on
		/// each focus change.
		/// </summary>
		private GameObject _deleteShortCut;
		[SerializeField]
		private GameObject _loadingIndicator;
		//--------------------------------------------------------------------------------
		// ライフサイクル メソッド
		//--------------------------------------------------------------------------------
		void Awake()
		{
			// Found by object name here; Init later replaces it with GameManager.Ins.
			_gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
			// Starts the input delay at once, so clicks made as the screen opens do nothing.
			StartCoroutine(DelayTouch());
		}
		void Update()
		{
		}
		//--------------------------------------------------------------------------------
		// 更新 メソッド
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 初期化
		/// </summary>
		public void Init(SaveLoadManager_in saveLoadManager_In)
        {
			// Reset on each Init and checked with openerror below to decide whether to show the
			// error dialog.
			_error = false;
			OptionButtonManager.Ins.Initialize();
			// Paired with SwithcDepth(false) in CloseSaveLoad.
			GameManager.Ins.SwithcDepth(true);
			this._saveLoadManager_In = saveLoadManager_In;
			_gameManager = GameManager.Ins;
			//外観の初期化
			_gameManager.CloseTitleScreen();
			// TextInit reads _saveLoadManager_In, so it must come after the assignment above.
			TextInit();
			_buttonReturnTitle_C.SetCallback(() => onTouchReturn());
			// Makes a reopened screen always start out of delete mode.
			onChemgeNomalMode();
			bool openerror = false;
			// Destroys and rebuilds every slot object; returns true if reading any slot threw.
			openerror = SaveLoadSlotInit();
			// Events are bound only after the rebuild, because the rebuild replaces every slot
			// object.
			foreach (var saveLoadSlot in _slots)
			{
				GetSlotButton(saveLoadSlot.obj).RemoveAllAndAddListener(() =>
				{
					// C# 5 and later give each foreach pass its own variable, so each lambda
					// targets its own slot and not the last one.
					TouchSlot(saveLoadSlot);
				});
				GetSlotButton(saveLoadSlot.obj).GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
				{
					Debug.Log("==> Call OnSelect Save Slot SlotNO" + saveLoadSlot.Slot);
					// Updates the focused slot before SetShortCut, so the decide prompt and the
					// delete hold act on this slot.
					_selectsaveLoadSlot = saveLoadSlot;
					_selectSlotNum = saveLoadSlot.Slot;
					SetShortCut(saveLoadSlot);
				});
				// Hovering the pointer over a slot selects its button, which runs the OnSelect
				// handler above.
				UtilityManager.Ins.AddEventListenerOnPointer(saveLoadSlot.obj, (e) =>
				{
					TouchEnter(GetSlotButton(saveLoadSlot.obj));
				});
			}
			// Links the slot buttons for up and down navigation in Repeat wrap mode.
			_slots.Select(GetSlotButton)
				.SetVerticalNavigation(SelectableUtility.SelectionWrapMode.Repeat);

			UtilityManager.Ins.AwayPointer();
			AudioManager.Ins.SetCancelSE(ESE.SELECT);
			// Focus always starts on slot 1, whichever slot was used last.
			_slots[0].obj.GetComponent<Button>().Select();

			if (!GameManager.Ins.IsMobile())
			{
				_buttonDelete.GetComponent<CanvasGroup>().alpha = 0;
				_buttonDelete.GetComponent<CanvasGroup>().interactable = false;
			}

			// Only event2 gets a listener, which makes the panel interactive again and restores
			// focus when the dialog closes.
			if (openerror || _error)
			{
				// Blocks the panel and saves the current selection before the dialog opens.
				SubWindowInitialize(true);
				var event1 = new UnityEvent();
				var event2 = new UnityEvent();
				var event3 = new UnityEvent();
				event2.AddListener(() =>
				{
					SubWindowInitialize(false);
				});
				UtilityManager.Ins.AddEventListenerOnDialog
				(
					UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIALOG_SAVE_ERROR),
					event1,
					false,
					event2,
					null,
					true
				);
			}
		}
		/// <summary>
		/// スロットの初期化
		/// </summary>
		/// 
		private async void SaveLoadSlotInit_hub()
        {
			// Waits for the index-based rebuild; the error flag it returns is dropped, and because
			// this is async void, no caller can await it or see its exceptions.
			Debug.Log("SaveLoadSlotInit_hub in =>before");
			await SaveLoadSlotInit_switch();
			Debug.Log("SaveLoadSlotInit_hub in =>after");
		}
		/// <summary>
		/// This variant reads rank, time and party from the system index stored under "CALBETEC" rather
		/// than from per-slot files. It does not use slot 999.
		/// </summary>
		private async UniTask<bool> SaveLoadSlotInit_switch()
		{
			Debug.Log("SaveLoadSlotInit_switch 01");
			var saveData = new SaveData();
			Debug.Log("SaveLoadSlotInit_switch 02");
			bool openerror = false;
			Debug.Log("SaveLoadSlotInit_switch 03");
			// Destroys last run's slot objects; Unity destroys them at the end of the frame.
			foreach (var s in _slots)
			{
				Destroy(s.obj);
			}
			Debug.Log("SaveLoadSlotInit_switch 04");
			_slots.Clear();
			Debug.Log("SaveLoadSlotInit_switch 05");
			Debug.Log("SaveLoadSlotInit_switch 06");
			// Awaited, so _slots stays empty until the system index has loaded.
			var systemSaveData = await Common.SaveDataManagement.SaveDataManager.Ins.Load<SystemSaveData>("CALBETEC");
			Debug.Log("SaveLoadSlotInit_switch 07");
			// A null result means there is no system data, and every slot is shown as a new game.
			if (systemSaveData != null)
			{
				for (int i = 1; i <= SaveSlotNUM; i++)
				{
					SaveLoadSlot slot = new SaveLoadSlot();
					slot.Slot = i;
					SaveLoadSlotManager_in setting = new SaveLoadSlotManager_in();
					slot.obj = Instantiate(_slotPleatPrefab);
					slot.obj.transform.SetParent(_gridLayout.transform);
					setting.Slot = i;
					try
					{
						// An index that is null or empty also marks every slot as a new game.
						if (systemSaveData.SaveDataIndex == null || systemSaveData.SaveDataIndex.Count == 0)
						{
							setting.NewGameFlg = true;
						}
						else
						{
							// Looks up the index entry for this slot number; a slot with no entry
							// is shown as a new game.
							var index = systemSaveData.SaveDataIndex.Find(ind => ind.Slot == i);
							if (index != null)
							{
								setting.NewGameFlg = false;

								setting.Rank = index.Rank;
								// Casting to int drops the fraction; 125.9 becomes 125.
								setting.PlayTime = (int)index.PlyaTime;

								foreach (var chara in index.eCHARAIDs)
								{
									Sprite getSprite;
									// Uses the character's SLOTIMGFACE if it has one, otherwise
									// IMGFACE.
									if (SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(ca => ca.ID.Equals(chara)).SLOTIMGFACE != null)
									{
										getSprite = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(ca => ca.ID.Equals(chara)).SLOTIMGFACE;
									}
									else
									{
										getSprite = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(ca => ca.ID.Equals(chara)).IMGFACE;
									}
									setting.Sprites.Add(getSprite);
								}

								// More than seven party members switch the slot to the other
								// layout size: eight sets it, seven does not.
								if (index.eCHARAIDs != null && index.eCHARAIDs.Count() > 7)
								{
									setting.SetLayoutSize = true;
								}
							}
							else
							{
								setting.NewGameFlg = true;
							}

						}
					}
					catch (Exception)
					{
						setting.NewGameFlg = true;
						openerror = true;
					}
					slot.obj.GetComponent<SaveLoadSlotManager>().initialized(setting);
					// Adds the slot number to the instance name, for example name plus "2" for
					// slot 2.
					slot.obj.name = slot.obj.name + i.ToString();
					_slots.Add(slot);
				}
			}
			else
			{
				for (int i = 1; i <= SaveSlotNUM; i++)
				{
					SaveLoadSlot slot = new SaveLoadSlot();
					slot.Slot = i;
					SaveLoadSlotManager_in setting = new SaveLoadSlotManager_in();
					slot.obj = Instantiate(_slotPleatPrefab);
					slot.obj.transform.SetParent(_gridLayout.transform);
					setting.Slot = i;
					setting.NewGameFlg = true;

					slot.obj.GetComponent<SaveLoadSlotManager>().initialized(setting);
					slot.obj.name = slot.obj.name + i.ToString();
					_slots.Add(slot);
				}
			}
			// With the default _deleteSelectSlotNum of 1, this is slot 1's object.
			_prevTarget = _slots[_deleteSelectSlotNum - 1].obj;
			return openerror;
		}
		/// <summary>
		/// Synchronous rebuild that reads each slot's own ES3 file and returns true if any read
		/// threw.
		/// </summary>
		private bool SaveLoadSlotInit()
		{
			var saveData = new SaveData();
			bool openerror = false;
			foreach (var s in _slots)
			{
				Destroy(s.obj);
			}
			_slots.Clear();
			// Slot 999 is saved before the per-slot reads, then loaded back and deleted after
			// them, which brackets the reads.
			GameManager.Ins.Save(999);
			for (int i = 1; i <= SaveSlotNUM; i++)
            {
                SaveLoadSlot slot = new SaveLoadSlot();
                slot.Slot = i;
                SaveLoadSlotManager_in setting = new SaveLoadSlotManager_in();
                slot.obj = Instantiate(_slotPleatPrefab);
                slot.obj.transform.SetParent(_gridLayout.transform);
                setting.Slot = i;
				try
				{
					Debug.Log("Save_Error_Check_1:" + i);
					// A slot counts as saved only if both the file and the key exist. For slot 2
					// that means key "2" inside "CALBETEC2.es3". If either is missing, the slot is
					// shown as a new game and no error is raised.
					if (ES3.FileExists("CALBETEC" + i.ToString() + ".es3") && ES3.KeyExists(i.ToString(), "CALBETEC" + i.ToString() + ".es3"))
					{
						Debug.Log("Save_Error_Check_2:" + i);
						// The key inside each slot's file is that slot's number as a string.
						saveData = ES3.Load<SaveData>(i.ToString(), "CALBETEC" + i.ToString() + ".es3");
						Debug.Log("Save_Error_Check_3:" + i);
						setting.NewGameFlg = false;
						setting.Rank = saveData.Rank;
						setting.PlayTime = (int)saveData.archiverecord.PlyaTime;

						// Adds up ACHIVE_LEVEL over the acquired records; levels 1, 2 and 3 give
						// an AchiveCount of 6.
						int achieve_level_sum = saveData.AcquiredAchieveRecods.Sum(acquiredAchieve => acquiredAchieve.ACHIVE_LEVEL);
						int master_sum = _gameManager.achieveMaster.Achieves.Sum(achieve => achieve.RankValue.Count);

						setting.AchiveCount = achieve_level_sum;
						foreach (var chara in saveData.PlayableCharacters)
						{
							Sprite getSprite;
							// Same face choice as the index path: SLOTIMGFACE first, then IMGFACE.
							if (GameManager.Ins.charaMaster.Charas.Find(ca => ca.ID.Equals(chara.PlayerData.eCHARAID)).SLOTIMGFACE != null)
							{
								getSprite = GameManager.Ins.charaMaster.Charas.Find(ca => ca.ID.Equals(chara.PlayerData.eCHARAID)).SLOTIMGFACE;
							}
							else
							{
								getSprite = GameManager.Ins.charaMaster.Charas.Find(ca => ca.ID.Equals(chara.PlayerData.eCHARAID)).IMGFACE;
							}
							setting.Sprites.Add(getSprite);
						}
					}
					else
					{
						setting.NewGameFlg = true;
					}
				}
				catch (Exception)
				{
					setting.NewGameFlg = true;
					openerror = true;
				}
				if (saveData != null && saveData.PlayableCharacters != null && saveData.PlayableCharacters.Count > 7)
				{
					setting.SetLayoutSize = true;
				}

				slot.obj.GetComponent<SaveLoadSlotManager>().initialized(setting);
                slot.obj.name = slot.obj.name + i.ToString();
                _slots.Add(slot);
            }
			_prevTarget = _slots[_deleteSelectSlotNum - 1].obj;
			// Loads slot 999 back and deletes it, ending the bracket started before the reads.
			GameManager.Ins.Load(999);
			GameManager.Ins.DeleteSaveData(999);
			return openerror;
		}

		/// <summary>
		/// Selecting the button runs its OnSelect handler, which moves the focused slot and
		/// rebuilds shortcuts.
		/// </summary>
		public void TouchEnter(Button button)
        {
			button.Select();
		}
		/// <summary>
		/// ショートカットを設定
		/// </summary>
		/// <param name="sd"></param>
		private void SetShortCut(SaveLoadSlot sd)
		{
			// Shows the back and decide prompts, plus a delete prompt that fills while held if the
			// slot has data.
			Debug.Log("==> Call SetShortCut");
			if (_shortCutButton == null)
			{
				// Clears the old shortcuts so the back and decide prompts are not added twice.
				ShortCutUIManager.Ins.ClearShortCut();
				ShortCutUIManager.Ins.SetConsole(_buttonReturnTitle, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1f, () =>
				{
					onTouchReturn();
				});
				ShortCutUIManager.Ins.SetConsole(_buttonSubmit, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString()), false, false, "", false, false, false, 1f, () =>
				{
					// The decide prompt works through onTouchSlot, which uses the slot last stored
					// in _selectsaveLoadSlot.
					onTouchSlot();
				});
			}

			if (!sd.obj.GetComponent<SaveLoadSlotManager>().GetNewGameFlg())
			{
				// Destroys the previous slot's prompt before making a new one, so only one delete
				// prompt exists.
				Destroy(_deleteShortCut);
				_deleteShortCut = null;
				_deleteShortCut = ShortCutUIManager.Ins.SetConsole(sd.obj.GetComponent<SaveLoadSlotManager>().GetDeleteButton(), ESHORTCUTLAYOUT.BOTTOM_L, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_DELETESAVE.ToString()), false, false, "", true, false, false, 1f, null, true, false);
				sd.obj.GetComponent<SaveLoadSlotManager>().GetDeleteButton().GetComponent<ButtonIndicatorHoldController>().Init(_deleteShortCut.GetComponent<ShortCutIconManager>().ProgressImage.gameObject);
				// When the hold completes, onChangeDeleteMode runs; off mobile, that opens the
				// delete confirmation for _selectSlotNum.
				sd.obj.GetComponent<SaveLoadSlotManager>().GetDeleteButton().GetComponent<ButtonIndicatorHoldController>().SetCallback(() =>
				{
					onChangeDeleteMode();
				});
				sd.obj.GetComponent<SaveLoadSlotManager>().GetDeleteButton().GetComponent<ButtonIndicatorHoldController>().Init(_deleteShortCut);
				// Fill is elapsed divided by holdTime; with holdTime 1.5 and elapsed 0.75 the fill
				// is 0.5. It vibrates while the fill is above zero, and at 1 it stops vibrating
				// and fades the fill over 0.2 s.
				sd.obj.GetComponent<SaveLoadSlotManager>().GetDeleteButton().GetComponent<ButtonIndicatorHoldController>().elapsed.Subscribe(x =>
				{
					if (_deleteShortCut != null)
					{
						_deleteShortCut.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<Image>().fillAmount = x / sd.obj.GetComponent<SaveLoadSlotManager>().GetDeleteButton().GetComponent<ButtonIndicatorHoldController>().holdTime;
						if (_deleteShortCut.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<Image>().fillAmount != 0)
						{
							VibrationManager.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString(), default);
						}
						if (_deleteShortCut.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<Image>().fillAmount == 1)
						{
							VibrationManager.Ins.StopVibration();
							_deleteShortCut.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<Image>().DOFade(0, 0.2f).SetEase(DG.Tweening.Ease.OutCirc);
						}
					}
				});
			}
			else
			{
				// A new-game slot has nothing to delete, so its prompt is removed.
				if (_deleteShortCut != null)
				{
					Destroy(_deleteShortCut);
					_deleteShortCut = null;
				}
			}
		}
		/// <summary>
		/// ショートカットのイベントを削除
		/// </summary>
		public void ClearShortCutEvent()
		{
			// Removes the hold-complete callback from each slot's delete button.
			foreach (SaveLoadSlot saveLoadSlot in _slots)
			{
				saveLoadSlot.obj.GetComponent<SaveLoadSlotManager>().GetDeleteButton().
					GetComponent<ButtonIndicatorHoldController>().RemoveCallback();
			}
		}

		/// <summary>
		/// テキスト等を初期化
		/// </summary>
		private void TextInit()
        {
			// Any eSAVELOAD value other than SAVE or LOAD leaves the title text as it was.
			switch (_saveLoadManager_In.eSAVELOAD)
			{
				case ESAVELOAD.SAVE:
					_textSaveLoadTitle.GetComponent<TextMeshProUGUI>().text = 
						UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_E_SAVE_DATA);
					break;
				case ESAVELOAD.LOAD:
					_textSaveLoadTitle.GetComponent<TextMeshProUGUI>().text = 
						UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_E_SELECT_DATA);
					break;
			}

			_textDeleteSelect.GetComponent<TextMeshProUGUI>().text = 
				UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_DELETE_TEXT);
        }
		/// <summary>
		/// 通常モードに移行
		/// </summary>
		private void onChemgeNomalMode()
		{
			// Hides the delete hint, sets the title back to the default color, links navigation
			// again and clears the flag.
			_textDeleteSelect.SetActive(false);
			_textSaveLoadTitle.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult;
			_slots.Select(GetSlotButton)
				.SetVerticalNavigation(SelectableUtility.SelectionWrapMode.Repeat);
			_deleteModeFlg = false;
		}
		/// <summary>
		/// 消去モードに移行
		/// </summary>
		private void onChangeDeleteMode()
        {
			// Off mobile, the hold opens the confirmation straight away; on mobile it turns delete
			// mode on or off, and the title turns red while it is on.
			if (GameManager.Ins.IsMobile() == false)
			{
				DirectDeleteSaveData();
				return;
			}
			else
			{
				if (_deleteModeFlg)
				{
					onChemgeNomalMode();
				}
				else
				{
					_textDeleteSelect.SetActive(true);
					_textSaveLoadTitle.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColor_CheckRed;
					_deleteModeFlg = true;
				}
			}
		}
		/// <summary>
		/// フォーカスしたセーブデータの初期化（拡張用）
		/// </summary>
		/// <param name="slot"></param>
		private async UniTask DeleteSaveSlot_switch(int slot)
        {
			// Only stores the slot number; with no await inside, the returned task is already
			// complete.
			_deleteSelectSlotNum = slot;
		}
		/// <summary>
		/// フォーカスしたセーブデータの初期化
		/// </summary>
		/// <param name="slot"></param>
		private void DeleteSaveSlot(int slot)
		{
			// Set first, so the rebuild below points _prevTarget at the new object for this slot.
			_deleteSelectSlotNum = slot;
			// If the file or the key is missing, nothing is deleted and nothing is rebuilt.
			if (ES3.FileExists("CALBETEC" + slot.ToString() + ".es3"
				) && ES3.KeyExists(slot.ToString(), "CALBETEC" + slot.ToString() + ".es3"))
			{
				AudioManager.Ins.PlaySE(ESE.OK, false, 0, 1);
				GameManager.Ins.DeleteSaveData(slot);
				// The rebuilt slot objects have no listeners until SubWindowInitialize(false)
				// binds them again.
				SaveLoadSlotInit();
				onChemgeNomalMode();
			}
		}
		/// <summary>
		/// サブウィンドウの表示状態を設定
		/// </summary>
		/// <param name="flg"></param>
		private void SubWindowInitialize(bool flg)
		{
			// true blocks the panel and stores the selection; false binds the current slots again,
			// unblocks the panel and restores the stored selection.
			if (flg)
			{
				UtilityManager.Ins.AwayPointer();
				ShortCutUIManager.Ins.ClearShortCut();
				gameObject.GetComponent<CanvasGroup>().interactable = false;
				// Stores whatever is selected now so closing the dialog can return to it.
				_prevTarget = EventSystem.current.currentSelectedGameObject;
			}
			else
			{
				// Binds the events again because the slots may have been rebuilt while the dialog
				// was open, for example after a delete.
				foreach (var saveLoadSlot in _slots)
				{
					GetSlotButton(saveLoadSlot.obj).RemoveAllAndAddListener(() =>
					{
						TouchSlot(saveLoadSlot);
					});
					GetSlotButton(saveLoadSlot.obj).GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
					{
						SetShortCut(saveLoadSlot);
						_selectSlotNum = saveLoadSlot.Slot;
						_selectsaveLoadSlot = saveLoadSlot;
					});
					UtilityManager.Ins.AddEventListenerOnPointer(saveLoadSlot.obj, (e) =>
					{
						TouchEnter(GetSlotButton(saveLoadSlot.obj));
					});
				}
				gameObject.GetComponent<CanvasGroup>().interactable = true;
				// If nothing was selected when the dialog opened, focus is not restored.
				if (_prevTarget != null)
				{
					AudioManager.Ins.SetCancelSE(ESE.SELECT);
					_prevTarget.GetComponent<Button>().Select();
				}
			}
		}
		/// <summary>
		/// スロットにタッチ
		/// </summary>
		private void onTouchSlot()
		{
			// Stays null until a slot has been focused, so a decide press before that does
			// nothing.
			if (_selectsaveLoadSlot != null)
			{
				TouchSlot(_selectsaveLoadSlot);
			}
		}
		/// <summary>
		/// フォーカスしたデータを直接削除する
		/// </summary>
		private void DirectDeleteSaveData()
		{
			// Blocks the panel, then confirms deleting the slot focused right now.
			gameObject.GetComponent<CanvasGroup>().interactable = false;
			var slot = _selectSlotNum;
			DirectDeleteSaveDataConfirm(slot);
		}
		/// <summary>
		/// 直接削除を確認するメソッド（拡張用）
		/// </summary>
		/// <param name="slot"></param>
		private void DirectDeleteSaveDataConfirm_switch(int slot)
		{
			// Same as DirectDeleteSaveDataConfirm, except that yes goes through DeleteSwitch.
			SubWindowInitialize(true);
			var event1 = new UnityEvent();
			event1.AddListener(() =>
			{
				DeleteSwitch(slot);
			});
			var event2 = new UnityEvent();
			event2.AddListener(() =>
			{
				SubWindowInitialize(false);
			});
			UtilityManager.Ins.AddEventListenerOnDialog
			(
				UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_CHECK_DELETE_SLOT),
				event1,
				false,
				event2
			);
		}

		/// <summary>
		/// async void, so the dialog callback cannot await it.
		/// </summary>
		private async void DeleteSwitch(int slot)
        {
			await DeleteSaveSlot_switch(slot);
        }


		/// <summary>
		/// 直接削除を確認するメソッド
		/// </summary>
		/// <param name="slot"></param>
		private void DirectDeleteSaveDataConfirm(int slot)
		{
			// Yes deletes the slot directly, with no second confirmation; no only restores the
			// panel and focus.
			SubWindowInitialize(true);
			var event1 = new UnityEvent();
			event1.AddListener(() =>
			{
				DeleteSaveSlot(slot);
			});
			var event2 = new UnityEvent();
			event2.AddListener(() =>
			{
				SubWindowInitialize(false);
			});
			UtilityManager.Ins.AddEventListenerOnDialog
			(
				UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_CHECK_DELETE_SLOT),
				event1,
				false,
				event2
			);
		}
		/// <summary>
		/// 再確認を行う（拡張用）
		/// </summary>
		/// <param name="slot"></param>
		private void ReCheckDeleteSaveData_switch(int slot)
		{
			// Second confirmation; only yes has a handler.
			var event1 = new UnityEvent();
			event1.AddListener(() =>
			{
				ReCheck_switch(slot);
			});
			UtilityManager.Ins.AddEventListenerOnDialog
			(
				UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_REALLY__WANT_TO_DELETE_THIS),
				event1,
				true
			);
		}
		private async void ReCheck_switch(int slot)
        {
			await DeleteSaveSlot_switch(slot);
        }

		/// <summary>
		/// 再確認を行う
		/// </summary>
		/// <param name="slot"></param>
		private void ReCheckDeleteSaveData(int slot)
		{
			// Second confirmation for mobile delete mode; yes runs DeleteSaveSlot.
			var event1 = new UnityEvent();
			event1.AddListener(() =>
			{
				DeleteSaveSlot(slot);
			});
			UtilityManager.Ins.AddEventListenerOnDialog
			(
				UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_REALLY__WANT_TO_DELETE_THIS),
				event1,
				true
			);
		}

		/// <summary>
		/// 削除前に削除してよいかどうかを確認する
		/// </summary>
		/// <param name="slot"></param>
		private void CheckDeleteSaveData(int slot)
		{
			// First of two mobile confirmations; yes opens ReCheckDeleteSaveData and no runs
			// ReturnInit. For slot 2, ReturnInit selects _slots[1].
			var event1 = new UnityEvent();
			event1.AddListener(() =>
			{
				ReCheckDeleteSaveData(slot);
			});
			var event2 = new UnityEvent();
			event2.AddListener(() =>
			{
				ReturnInit(_slots[slot - 1].obj);
			});
			UtilityManager.Ins.AddEventListenerOnDialog
			(
				UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_CHECK_DELETE_SLOT),
				event1,
				false,
				event2
			);
			// The panel stays blocked until ReturnInit or a later rebind makes it interactive
			// again.
			this.GetComponent<CanvasGroup>().interactable = false;
		}
		/// <summary>
		/// 削除モードから通常画面へ戻る
		/// </summary>
		/// <param name="obj"></param>
		private void ReturnInit(GameObject obj)
		{
			// Selects the given slot and makes the panel interactive again.
			AudioManager.Ins.SetCancelSE(ESE.SELECT);
			obj.GetComponent<Button>().Select();
			this.GetComponent<CanvasGroup>().interactable = true;
		}
		/// <summary>
		/// 選択したスロットのタッチイベント
		/// </summary>
		/// <param name="saveLoadSlot"></param>
		public void TouchSlot(SaveLoadSlot saveLoadSlot)
        {
			// Ignored until 0.25 s after Awake; delete mode takes priority over saving or loading.
			if (_delayFlg)
			{
				AudioManager.Ins.PlaySE(ESE.OK, true, 0, 1);

				if (_deleteModeFlg)
				{
					CheckDeleteSaveData(saveLoadSlot.Slot);
				}
				else
				{
					switch (_saveLoadManager_In.eSAVELOAD)
					{
						case ESAVELOAD.SAVE:
							SaveGameData(saveLoadSlot.Slot);
							break;
						case ESAVELOAD.LOAD:
							LoadGameData(saveLoadSlot.Slot);
							break;
					}
				}
			}
		}
		/// <summary>
		/// 選択したスロットのタッチイベント（拡張用）
		/// </summary>
		/// <param name="saveLoadSlot"></param>
		public async void TouchSlot_switch(SaveLoadSlot saveLoadSlot)
        {
			// Same as TouchSlot, except that loading is awaited through LoadGameData_switch.
			if (_delayFlg)
			{
				AudioManager.Ins.PlaySE(ESE.OK, true, 0, 1);

				if (_deleteModeFlg)
				{
					CheckDeleteSaveData(saveLoadSlot.Slot);
				}
				else
				{
					switch (_saveLoadManager_In.eSAVELOAD)
					{
						case ESAVELOAD.SAVE:
							SaveGameData(saveLoadSlot.Slot);
							break;
						case ESAVELOAD.LOAD:
							Debug.Log("ts01");
							await LoadGameData_switch(saveLoadSlot.Slot);
							Debug.Log("ts02");
							break;
					}
				}
			}
		}
        private IEnumerator DelayTouch()
		{
			// WaitForSeconds uses scaled time, so a timeScale of 0 would hold off input.
			yield return new WaitForSeconds(0.25f);
			_delayFlg = true;
		}
		/// <summary>
		/// ゲームデータのセーブを行う
		/// </summary>
		/// <param name="slot"></param>
		private void SaveGameData(int slot)
		{
			// Stores the play time before Save so the saved data includes the current session,
			// then closes the screen.
			TimerManager.Ins.SavePlayTime();
			GameManager.Ins.Save(slot);
			_gameManager.CloseSaveLoad();
		}

		private async UniTask LoadGameData_switch(int slot)
		{
			Debug.Log("lgd00");
			bool loadflg = false;
			// Uses the data loaded earlier when it is from this slot; otherwise it loads the slot
			// again.
			if (SingletonMonoBehaviour<GameManager>.Ins.IsPreloadSlot() != slot)
			{
				Debug.Log("事前に読み込んだデータと異なる場合に再読み込み");
				loadflg = await SingletonMonoBehaviour<GameManager>.Ins.Load_Switch(slot);
			}
			else
			{
				Debug.Log("事前に読み込んだデータでOK");
				loadflg = true;
			}
			Debug.Log("lgd01");
			// If loading fails, the slot is cleared and a new game starts in it.
			if (!loadflg)
			{
				Debug.Log("lgd02");
				SingletonMonoBehaviour<GameManager>.Ins.DeleteSaveData_switch(slot);
				Debug.Log("lgd03");
				SingletonMonoBehaviour<GameManager>.Ins.NewGame(slot);
				Debug.Log("lgd04");
			}
			var getSystemsaveData = await Common.SaveDataManagement.SaveDataManager.Ins.Load<SystemSaveData>("CALBETEC");
			// A null system file, a null index or no entry for this slot all force a new game.
			if (getSystemsaveData?.SaveDataIndex == null || getSystemsaveData.SaveDataIndex.FindIndex(s => s.Slot == slot) == -1)
            {
				//まだデータがない時は強制読み込み
				SingletonMonoBehaviour<GameManager>.Ins.NewGame(slot);
            }

			Debug.Log("lgd05");
			var saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            //ロード完了で画面の生成物はクリアされる　ロードしたのが中断中のフロアだった場合はそちらに画面を切り替える
			Debug.Log("lgd06");
			// Data left in a dungeon or guild offers to resume: event1 opens the dungeon, event3
			// the guild, and event2 has no listener.
			if (saveData.eRESUME_TYPE != ERESUME_TYPE.NONE)
			{
				SubWindowInitialize(true);
				var event1 = new UnityEvent();
				var event2 = new UnityEvent();
				var event3 = new UnityEvent();
				event1.AddListener(() =>
				{
					OpenDungeon();
				});
				event3.AddListener(() =>
				{
					OpenGuildScreen();
				});
				UtilityManager.Ins.AddEventListenerOnDialog
				(
					UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOAD_RESUME),
					event1,
					false,
					event2,
					event3
				);
			}
			else
			{
				// Without resume data, the game goes straight to the guild.
				OpenGuildScreen();
			}
		}
		/// <summary>
		/// ゲームデータのロードを行う
		/// </summary>
		/// <param name="slot"></param>
		private void LoadGameData(int slot)
		{
			// If loading fails, the slot is cleared and a new game starts, so a broken slot does
			// not block play.
			if (!_gameManager.Load(slot))
			{
				_gameManager.DeleteSaveData(slot);
				_gameManager.NewGame(slot);
			}

            var saveData = _gameManager.GetSaveData();
            //ロード完了で画面の生成物はクリアされる　ロードしたのが中断中のフロアだった場合はそちらに画面を切り替える
            if (saveData.eRESUME_TYPE != ERESUME_TYPE.NONE)
			{
                // Blocks the panel before the resume dialog appears.
                SubWindowInitialize(true);
                var event1 = new UnityEvent();
				var event2 = new UnityEvent();
				var event3 = new UnityEvent();
				event1.AddListener(() =>
				{
					OpenDungeon();
				});
				event3.AddListener(() =>
				{
					OpenGuildScreen();
				});
				UtilityManager.Ins.AddEventListenerOnDialog
				(
					UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOAD_RESUME), 
					event1,
					false,
					event2,
					event3
				);
			}
			else
			{
				// No resume state, so the game goes straight to the guild.
				OpenGuildScreen();
			}
		}
		/// <summary>
		/// ギルドに移動する
		/// </summary>
		private void OpenGuildScreen()
		{
            // Marks the loaded data as out of any dungeon and resuming at the guild before opening
            // the guild screen.
            var saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            saveData.DungeonFlg = false;
			saveData.eRESUME_TYPE = ERESUME_TYPE.GUILD;
            SingletonMonoBehaviour<GameManager>.Ins.OpenGuildScrean();
            SingletonMonoBehaviour<GameManager>.Ins.CloseCutTitleScreen(); ;
            SingletonMonoBehaviour<GameManager>.Ins.CloseSaveLoad();
		}
		/// <summary>
		/// セーブ・ロード画面での戻るボタンをクリック
		/// </summary>
		public void onTouchReturn()
		{
			// Closes first; EndEvent runs afterward, and only if it was given.
			AudioManager.Ins.PlaySE(ESE.CANCEL, true, 0, 1);
			CloseSaveLoad();
			if (_saveLoadManager_In.EndEvent != null)
			{
				_saveLoadManager_In.EndEvent.Invoke();
			}
		}
		/// <summary>
		/// 受取したセーブ・ロードの画面を閉じる
		/// </summary>
		public void CloseSaveLoad()
        {
			// Undoes Init's SwithcDepth(true) and clears the shortcuts before closing.
			GameManager.Ins.SwithcDepth(false);
			ShortCutUIManager.Ins.ClearShortCut();
			SingletonMonoBehaviour<GameManager>.Ins.CloseCutTitleScreen();
			GameManager.Ins.CloseSaveLoad();
		}
		/// <summary>
		/// ボタンコンポーネントを取得
		/// </summary>
		/// <param name="slot"></param>
		/// <returns></returns>
		private Button GetSlotButton(GameObject slot)
		{
			// Returns null when the object is null; otherwise the Button on the root object only.
			return slot?.GetComponent<Button>();
		}
		/// <summary>
		/// ボタンコンポーネントを取得
		/// </summary>
		/// <param name="slot"></param>
		/// <returns></returns>
		private Button GetSlotButton(SaveLoadSlot slot)
		{
			if (slot == null)
			{
				return null;
			}
			// Looks for the Button on the root first and then its children, unlike the GameObject
			// overload.
			return slot.obj.GetComponentInChildren<Button>();
		}
		/// <summary>
		/// ダンジョンページを開く
		/// </summary>
		private void OpenDungeon()
        {
            // Builds the dungeon input from the saved current dungeon with Resume set, closes the
            // title and save/load screens, then opens the BDUI and dungeon screens.
            var saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

            DungeonManager_In inData = new DungeonManager_In();
            inData.eQUESTID = saveData.currentDungeon.qUESTID;
            inData.eDEFFID = saveData.currentDungeon.eDEFFID;
            inData.startfloor = saveData.currentDungeon.CurrentFloor;
            inData.Resume = true;
            ShortCutUIManager.Ins.ClearShortCut();
            SingletonMonoBehaviour<GameManager>.Ins.CloseCutTitleScreen();
            SingletonMonoBehaviour<GameManager>.Ins.CloseSaveLoad();
            UtilityManager.Ins.AwayPointerMain();
            SingletonMonoBehaviour<GameManager>.Ins.CloseCutScreen(null, false, EBGM.NONE);
            SingletonMonoBehaviour<GameManager>.Ins.OpenBDUIScreen();
            SingletonMonoBehaviour<GameManager>.Ins.OpenDungeonScreen(inData);
        }
	}
}
