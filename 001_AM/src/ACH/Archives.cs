/*
 * Builds and runs the achievement list screen, and defines the data records that carry quest clear
 * results and archive-record updates. AchieveManager.Initialized takes an AchieveManager_in and
 * creates one bar per visible achievement under the scroll content, or one per playable character
 * for per-character achievements. It counts achieved bars, wires the back and filter buttons, and
 * sets grid navigation over the active bars. The filter switches between hiding achieved bars and
 * showing all of them, swapping callbacks and shortcut labels each time. Closing invokes the
 * caller's EndEvent and hands the screen back to GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALBETEC.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using COMDATA;
using System;
using static CALBETEC.SelectableUtility;

namespace ACH
{

	[System.Serializable]
	public class ClearInfoData
	{
		public QUEST.EQUESTTYPE EQUESTTYPE;     // 高速討伐:クエスト,マルチシチュー:クエスト,深淵:クエスト
		public QUEST.EQUESTID eQUESTID;         // 高速討伐:クエストID
		public DIFF.EDEFFID eDEFFID;            // 高速討伐,深淵:難易度
		public CHAR.ECHARAID eCHARAID;          // 高速討伐:キャラID,マルチシチュー:キャラID,深淵:キャラID
		public int ClearNum = 0;              //マルチシチュー:討伐数E
		public DateTime ClearTime = new DateTime();           // 高速討伐:時間
		public float ClearTimeFloat = 0;      // 高速討伐:時間 0.25分刻み
		public List<AMULET.EAMULETID> FastClearAmulets;   // マルチシチュー:装備アミュレット, 高速討伐:装備アミュレット
		public List<MemoryLacryma> FastClearLacrimaData = new List<MemoryLacryma>();

		public int ResultPoint = 0;   // マルチシチュー:リザルトスコア, 深淵:撃破数,        
		public List<AMULET.EAMULETID> MaxPointAmulets;    // 深淵:装備アミュレット
		public List<MemoryLacryma> MaxPointLacrimaData = new List<MemoryLacryma>();      // 深淵:リリーカ

		public int WaveCount;      // 深淵:Waveクリア数
		public int FloorCount;     // 深淵:Floor数
	}
    [System.Serializable]
	public class QuestSuccessData
	{
		public QUEST.EQUESTID EQUESTID;
		public QUEST.EQUESTTYPE EQUESTTYPE;
		
		public CHAR.ECHARAID eCHARAID;
		public DIFF.EDEFFID eDEFFID;

		public int  Value = 0;
	}

	/// <summary>
	/// Input bundle for an archive record update; every enum field starts at 0, so callers set only
	/// the fields their ECONDITION needs.
	/// </summary>
	public class UpdateArchiveRecordData_in
	{
		public ECONDITION eCONDITION = 0;

		public CUT.ECUTID CUTID = 0;
		public ITEM.EITEMID eITEMID = 0;
		public MAGIC.EMAGICID eMAGICID = 0;
		public ENEMY.EENEMYID eENEMYID = 0;
		public AMULET.EAMULETID eAMULETID = 0;
		public QUEST.EQUESTID eQUESTID = 0;
		public QUEST.EQUESTRANK eQUESTRANK=0;
		public SSEQ.ESTORYID sTORYID = 0;

		public int Value = 0;
		public float floatValue = 0f;
		public CHAR.ECHARAID eCHARAID = 0;
		public DIFF.EDEFFID eDEFFID = 0;
		public QUEST.EQUESTTYPE EQUESTTYPE = 0;		// クエストタイプ
		public ABILITY.EABILITID eABILITID = 0;		//スキルツリーの取得でつかうよ

		/// <summary>
		/// Created per instance, so a caller can write into ClearInfoData without allocating it
		/// first.
		/// </summary>
		public ClearInfoData ClearInfoData = new ClearInfoData();
	}

	[System.Serializable]
	public class ClearQuestInfo
	{
		public QUEST.EQUESTID eQUESTID;
		public CHAR.ECHARAID eCHARAID;
		public DIFF.EDEFFID eDEFFID;
		public QUEST.EQUESTTYPE EQUESTTYPE = 0;

		public DateTime timestamp;
	}

	public class AchieveManager : SingletonMonoBehaviour<AchieveManager>
	{
	
		/// <summary>
		/// Pairs a spawned bar GameObject with an Achieve field; only obj is read in this class.
		/// </summary>
		private class AchieveObject
		{
			public GameObject obj;
			public Achieve Achieve;
		}

		/// <summary>
		/// Holds the bars in creation order, which is the order used for first-entry selection,
		/// filtering and top-most visible lookup.
		/// </summary>
		private List<AchieveObject> _achieveObjects = new List<AchieveObject>();
		/// <summary>
		/// Running totals for the "success/all" label: all counts created bars and success counts
		/// bars whose Init reported the achievement as met.
		/// </summary>
		private int all = 0;
		private int success = 0;

		[SerializeField]
		private GameObject _fadePanelB;
		[SerializeField]
		private GameObject _image_DialogBody;
		[SerializeField]
		private GameObject _textTitle;
		[SerializeField]
		private GameObject _textTotal;
		
		[SerializeField]
		private GameObject _scrollView;
		[SerializeField]
		private GameObject _scrollViewContent;
		[SerializeField]
		private GameObject _scrollbarVertical;
		
		[SerializeField]
		private GameObject _buttonCancel;
		[SerializeField]
		private GameObject _archivePrefab;
		[SerializeField]
		private GameObject _buttonFiliter;

		private GameManager _gameManager;
		private UtilityManager _utilityManager;
		private SYS.SystemVariableMaster _systemVariableMaster = null;
		private SYS.TextMassage _textMassage = null;
		private SaveData _saveData;
		
		private AchieveManager_in _achieveManager_In;

		private GameObject _prevSelectedObj = null;

		private void Awake()
		{
			// Cached once on Awake, so Initialized and CreateAchieveObject read the save data as
			// it stood when this component woke.
			_saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
			_systemVariableMaster = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster;
			_textMassage = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.TextMassage;
		}
		
		/// <summary>
		/// Passed as the grid parameter each time navigation is rebuilt over the active bars.
		/// </summary>
		private int _verticalOffset = 2;

		public void Initialized(AchieveManager_in archiveManager_In)
		{
			// Clears the list before rebuilding it, so earlier entries are not navigated or
			// filtered again.
			_achieveObjects.Clear();

			// Paired with SwithcDepth(false) in CloseScreen when the screen closes.
			SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(true);
			
			_achieveManager_In = archiveManager_In;
			TextSetting();
			// Higher MAINQUEST values come first, so those bars are created, listed and selected
			// first.
			var achieves = SingletonMonoBehaviour<GameManager>.Ins.achieveMaster.Achieves.OrderByDescending(a => a.MAINQUEST);

			foreach (var achieve in achieves)
			{
				// An achievement is listed only if it has no view condition (NONE) or its
				// condition cut has been cleared.
				if (achieve.eCUTID_VIEW_CONDITION == CUT.ECUTID.NONE || SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(achieve.eCUTID_VIEW_CONDITION))
				{
					if (achieve.CHARACTERFLG)
					{
						foreach (var player in _saveData.PlayableCharacters)
						{
							CreateAchieveObject(achieve, player.PlayerData.eCHARAID);
						}
					}
					else
					{
						CreateAchieveObject(achieve);
					}
				}
			}

            // Written after every bar is created so the counts are final; for example 12 met out
            // of 40 bars shows "12/40".
            _textTotal.GetComponent<TMPro.TextMeshProUGUI>().text = success.ToString() + "/" + all.ToString();

			// ボタンが押された時の挙動を設定
			SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnButton(_buttonCancel, (eventData) => TouchReturn());
			_buttonCancel.GetComponent<ButtonIndicatorController>().SetCallback(() => TouchReturn());

			// ボタンが押された時の挙動を設定
			SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnButton(_buttonFiliter, (eventData) => SetView(true));
			_buttonFiliter.GetComponent<ButtonIndicatorController>().SetCallback(() => SetView(true));
	

			SetShortCut();
			// Starts selection on the scrollbar; a bar is selected afterwards only on the
			// tutorial-already-seen path below.
			EventSystem.current.SetSelectedGameObject(_scrollbarVertical);

			// Only active bars join navigation, so hidden entries cannot be reached by directional
			// input.
			var buttons = _achieveObjects.Select(GetButton).Where(a =>  a.gameObject.activeSelf);

			buttons.SetGridNavigationSideToSide(_verticalOffset, (SelectionWrapMode.Repeat));


			// If the tutorial was already taken, the first bar is selected and its description
			// shown; otherwise the tutorial opens and CloseTutorial selects the first bar once it
			// is dismissed.
			if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_004))
			{
				if (0 != _achieveObjects.Count)
					OnTouch(_achieveObjects[0].obj);
			}
			else
			{
				CheckTutorial();
			}
		
		}
		
		/// <summary>
		/// flg true hides achieved bars and rewires the filter to call SetView(false); false shows
		/// every bar and rewires it back to SetView(true), so each press flips the mode.
		/// </summary>
		private void SetView(bool flg)
		{
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);

			if (flg)
			{
				foreach (var obj in _achieveObjects)
				{
					if (obj.obj.GetComponent<AchivementBarManager>().GetSuccess())
					{
						obj.obj.SetActive(false);
					}
				}
				SetShortCut_Filter();
				SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnButton(_buttonFiliter, (eventData) => SetView(false));
				_buttonFiliter.GetComponent<ButtonIndicatorController>().SetCallback(() => SetView(false));
            }
			else
			{
				foreach (var obj in _achieveObjects)
				{
					obj.obj.SetActive(true);
				}
				SetShortCut();
				SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnButton(_buttonFiliter, (eventData) => SetView(true));
				_buttonFiliter.GetComponent<ButtonIndicatorController>().SetCallback(() => SetView(true));
			}

			// Navigation is rebuilt after the active set changes, so it links only the bars still
			// shown.
			var buttons = _achieveObjects.Select(GetButton).Where(a =>  a.gameObject.activeSelf);

			buttons.SetGridNavigationSideToSide(_verticalOffset, SelectionWrapMode.Repeat);

			StartCoroutine(SetTop());
		}
		/// <summary>
		/// Waits one frame after bars are toggled, then scrolls to the top and selects the first
		/// active bar in list order; if none is active, nothing is selected.
		/// </summary>
		public IEnumerator SetTop()
		{
			yield return null;
			_scrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f; // 上にスクロールさせる

			foreach (var obj in _achieveObjects)
			{
				if (obj.obj.activeSelf)
				{
					GetButton(obj.obj).Select();
					break;
				}
			}
		}

		/// <summary>
		/// サブスクリーンに移行するときの初期化
		/// </summary>
		public void SubScreenInitialize(bool flg)
		{
			// サブウィンドウに移る時はtrue
			// サブウインドウから戻ってきたときはfalse
			if (flg)
			{
				SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
				SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
				SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();

				gameObject.GetComponent<CanvasGroup>().interactable = false;
				gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

				_prevSelectedObj = EventSystem.current.currentSelectedGameObject;
			}
			else
			{
				gameObject.GetComponent<CanvasGroup>().interactable = true;
				gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;

				SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
				SetShortCut();

				if (0 != _achieveObjects.Count)
					OnTouch(_achieveObjects[0].obj);

			}
		}

		private void CreateAchieveObject(Achieve achieve, CHAR.ECHARAID eCHARAID = CHAR.ECHARAID.CH_None)
		{
			AchieveObject obj = new AchieveObject();

			// Each bar is a fresh prefab instance appended under the scroll content, so its
			// position follows creation order.
			obj.obj = Instantiate(_archivePrefab);
			obj.obj.transform.SetParent(_scrollViewContent.transform);

			AchivementBarManager_In achivementBarManager_In = new AchivementBarManager_In
			{
				achieve = achieve,
				RecordData = _saveData.archiverecord,
				eCHARAID = eCHARAID,
			};

			//もし達成していたら達成済みの実績数を増やす

			if (obj.obj.GetComponent<AchivementBarManager>().Init(achivementBarManager_In))
			{
				success += 1;
			}

			// ボタンが押された時の挙動を設定
			GetCustomButton(obj.obj).RemoveAllAndAddListenerOnSelect(() => StartCoroutine(OnArchiveBord(obj.obj)));
			GetButton(obj.obj).RemoveAllAndAddListener(() => OnTouch(obj.obj));

			// all grows once per created entry, as success does for each achieved entry, so a
			// per-character achievement adds one to all for each playable character.
			all += 1;

			_achieveObjects.Add(obj);
		}

		/// <summary>
		/// Waits a frame, clears any existing description board, moves the pointer to this bar,
		/// then shows the bar's own board.
		/// </summary>
		private IEnumerator OnArchiveBord(GameObject @object)
		{
			yield return null;

			SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
			GetCustomButton(@object).SetPointer();
			@object.GetComponent<AchivementBarManager>().ShowDescriptionBoard();
		}
		
		/// <summary>
		/// A second touch on the already-selected bar reopens its description; otherwise selecting
		/// it fires the on-select listener set in CreateAchieveObject.
		/// </summary>
		private void OnTouch(GameObject @object)
		{
			UnityEngine.UI.Button button = GetButton(@object);
			if (EventSystem.current.currentSelectedGameObject == @object)
			{
				StartCoroutine(OnArchiveBord(@object));
			}
			else
			{
				button.Select();
			}
		}

		private CustomButton GetCustomButton(GameObject game)
		{
			return game.GetComponent<CustomButton>();
		}
		
		private Button GetButton(GameObject game)
		{
			return game.GetComponent<Button>();
		}
		
		private Button GetButton(AchieveObject game)
		{
			return GetButton(game.obj);
		}

        /// <summary>
        /// Back and filter shortcuts for the unfiltered view; the filter shortcut is labelled as
        /// showing uncleared missions and calls SetView(true).
        /// </summary>
        public void SetShortCut()
		{
			SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
			var sss = SingletonMonoBehaviour<UtilityManager>.Ins;

			SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(
				_buttonCancel, ESHORTCUTLAYOUT.BOTTOM_R,
				sss.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "",
				false, false, false, 1f, () => TouchReturn()
				);
			SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(
				_buttonFiliter, ESHORTCUTLAYOUT.BOTTOM_R,
				sss.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MISSION_NOT_CLEAR.ToString()), false, false, "",
				false, false, false, 1f, () => SetView(true)
				);
			SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetScreen(ESCREEN.ARCHIV);
        }

		/// <summary>
		/// Same layout as SetShortCut, but the filter shortcut is labelled as showing all missions
		/// and calls SetView(false) to leave the filter.
		/// </summary>
		public void SetShortCut_Filter()
		{
			SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
			var sss = SingletonMonoBehaviour<UtilityManager>.Ins;

			SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(
				_buttonCancel, ESHORTCUTLAYOUT.BOTTOM_R,
				sss.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "",
				false, false, false, 1f, () => TouchReturn()
				);
			SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(
				_buttonFiliter, ESHORTCUTLAYOUT.BOTTOM_R,
				sss.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MISSION_ALL.ToString()), false, false, "",
				false, false, false, 1f, () => SetView(false));
			SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetScreen(ESCREEN.ARCHIV);
		}

		public void SelectedScrollStop()
		{
			SelectTopMostButtonInView();
		}

		/// <summary>
		/// Walks bars in list order and picks the first active one lying fully inside the scroll
		/// view, so a bar clipped at the top is skipped in favour of the next.
		/// </summary>
		private void SelectTopMostButtonInView()
		{
			foreach (var achieveObject in _achieveObjects)
			{
				Button button = GetButton(achieveObject.obj);
				if (achieveObject.obj.activeSelf && IsVisibleToScrollRect(button))
				{
					OnTouch(button.gameObject); // 最上層の表示されているボタンを選択
					break;
				}
			}
		}

		/// <summary>
		/// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 0 and 2
		/// bound the view; with the view spanning y 0 to 500, a button from y 480 to 540 fails
		/// because its top corners exceed 500.
		/// </summary>
		private bool IsVisibleToScrollRect(Button button)
		{
			RectTransform scrollRectTransform = _scrollView.transform as RectTransform;
			RectTransform buttonRectTransform = button.GetComponent<RectTransform>();

			Vector3[] buttonCorners = new Vector3[4];
			Vector3[] scrollCorners = new Vector3[4];

			buttonRectTransform.GetWorldCorners(buttonCorners);
			scrollRectTransform.GetWorldCorners(scrollCorners);

			return buttonCorners.All(corner =>
				corner.x >= scrollCorners[0].x && corner.x <= scrollCorners[2].x &&
				corner.y >= scrollCorners[0].y && corner.y <= scrollCorners[2].y
			);
		}

        private void TextSetting()
        {
            _textTitle.GetComponent<TMPro.TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AM_E_ACHIVEMENT);

			// Adds the ACHIVE_LEVEL of every acquired achievement record in the save data.
			int acquiredLevelSum = _saveData.AcquiredAchieveRecods.Sum(acquiredAchieve => acquiredAchieve.ACHIVE_LEVEL);
			int totalLevelSum = SingletonMonoBehaviour<GameManager>.Ins.achieveMaster.Achieves.Sum(achieve => achieve.RankValue.Count);

			_textTotal.GetComponent<TMPro.TextMeshProUGUI>().text = acquiredLevelSum.ToString() ?? "";
        }

        /// <summary>
        /// Order matters: shortcuts are cleared and the caller's EndEvent runs before the screen is
        /// torn down in CloseScreen.
        /// </summary>
        private void TouchReturn()
		{
			SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();

			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);

			// EndEvent is created by default but may be replaced with null by the caller, hence
			// the check.
			if (_achieveManager_In.EndEvent != null)
				_achieveManager_In.EndEvent.Invoke();

			CloseScreen();
		}

		/// <summary>
		/// スクリーンを非表示にするときの処理
		/// </summary>
		private void CloseScreen()
		{
			SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard(); // 説明文削除
			SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
			SingletonMonoBehaviour<GameManager>.Ins.CloseAchieveScreen();
		}

		private void CheckTutorial()
		{
			// Returns early if the tutorial was already taken.
			if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_004))
				return;

			//チュートリアルを取得してない時、取得時に端切りとかおかしくなってしまうので先に取得
			List<TUT.TUTORIALID> ids = new List<TUT.TUTORIALID>();
			ids.Add(TUT.TUTORIALID.TR_QUEST_004);
			SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(ids);

			OpenTutorial(TUT.TUTORIALID.TR_QUEST_004);
		}

		private void OpenTutorial(TUT.TUTORIALID tUTORIALID)
		{
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, false, 0);

			SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard(); // 説明文削除
			// Disables this screen's input while the tutorial is open; CloseTutorial re-enables it
			// through the registered callback.
			SubScreenInitialize(true);
			UnityEvent unityEvent = new UnityEvent();
			unityEvent.AddListener(() => CloseTutorial());
			SingletonMonoBehaviour<UtilityManager>.Ins.OpenTutorial(tUTORIALID, unityEvent);
		}

		private void CloseTutorial()
		{
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_CLOSE, false, 0);

			SubScreenInitialize(false);

			if(0 != _achieveObjects.Count)
				OnTouch(_achieveObjects[0].obj);
		}
	}

	public class AchieveManager_in
	{
		/// <summary>
		/// Guild emblem id and quest type carried with the request; only EndEvent is read by
		/// AchieveManager here.
		/// </summary>
		public GUILD.EGUILDID		eGUILDID;	// ギルドエンブレムid
		public QUEST.EQUESTTYPE		eQUESTTYPE;	// クエストタイプ
		public UnityEvent EndEvent = new UnityEvent();
	}
}
