/*
 * Runs the screen where the player picks a quest from a guild board, then characters, then
 * amulets, and finally starts a dungeon. Initialized stores the input, shows the board and builds
 * one icon per quest through QuestUpdate. Focusing an icon (TouchQuestInfo) works out the
 * difficulty state, and clicking it (CharaSelectInit) builds character panels on the cut screen.
 * Solo and MUGEN quests continue to amulet slots through SelectCharacter and ShowAmulet, while
 * MULTI quests gather a party through the book shelf screen. DungeonEntry checks the choices and
 * Entry writes them to the save data and opens the dungeon. Other screens opened from here are
 * bracketed by SubScreenInitialize(true) and SubScreenInitialize(false, screen), and these steps
 * share _selectQuest, _selectCharaData, _selectedCharaDatas, AmuletSlots and the difficulty
 * counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharaSelectManager : SingletonMonoBehaviour<CharaSelectManager>
{
	/// <summary>
	/// Decides what OpenDeck opens. CHARA means the character row has focus, and AMULET means the
	/// amulet window does; FocusChara and FocusAmulet set it.
	/// </summary>
	private enum ESELECTPANEL
	{
		NONE,
		CHARA,
		AMULET
	}

	/// <summary>
	/// Pairs a quest-board icon with its quest. QuestUpdate creates one per selectable quest, in
	/// board order, and _selectQuest holds the one that has focus.
	/// </summary>
	private class SelectQuest
	{
		public GameObject Iconobj;

		public QUEST.Quest quest;
	}

	/// <summary>
	/// Links a character object on the cut screen to its character ID. CreateChara fills the list,
	/// and CharaSelectInit sorts it by x position so that horizontal navigation follows the
	/// on-screen order.
	/// </summary>
	private class CharaPanel
	{
		public CHAR.ECHARAID ECHARAID;

		public GameObject Object;
	}

	/// <summary>
	/// A board decoration set up in the inspector. ShowDungeonInfo activates Object only once the
	/// cut CrearCUTID has been cleared.
	/// </summary>
	[Serializable]
	private class ShowObject
	{
		[SerializeField]
		public GameObject Object;

		[SerializeField]
		public CUT.ECUTID CrearCUTID;
	}

	[SerializeField]
	private GameObject _characterSelect;

	[SerializeField]
	private GameObject _imageBackGround;

	[SerializeField]
	private GameObject _audioSE;

	[SerializeField]
	private GameObject _textTitle;

	[SerializeField]
	private GameObject _dungeonInfo;

	[SerializeField]
	private GameObject _dungeonSelectPanel;

	[SerializeField]
	private GameObject _dungeonSelectR;

	[SerializeField]
	private GameObject _dungeonSelectL;

	[SerializeField]
	private GameObject _panelDungeonIcon;

	[SerializeField]
	private GameObject _dungeonIconPrefab;

	[SerializeField]
	private GameObject _modePanel;

	[SerializeField]
	private GameObject _textMode;

	[SerializeField]
	private GameObject _imageDoor;

	[SerializeField]
	private GameObject _dungeonModeSelectR;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _dungeonModeSelectR_C;

	[SerializeField]
	private GameObject _dungeonModeSelectL;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _dungeonModeSelectL_C;

	[SerializeField]
	private GameObject _textInfo;

	[SerializeField]
	private GameObject _buttonBack;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _buttonBack_C;

	[SerializeField]
	private GameObject _buttonSubmit;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _buttonSubmit_C;

	[SerializeField]
	private GameObject _buttonAmuletMode;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _buttonAmuletMode_C;

	[SerializeField]
	private GameObject _scrollViewChara;

	[SerializeField]
	private GameObject _charaContent;

	[SerializeField]
	private GameObject _textAmuletTitle;

	[SerializeField]
	private GameObject _amuletPanel;

	[SerializeField]
	private GameObject _buttonDungeonStart;

	/// <summary>
	/// Hold-to-start control. ShowAmulet and CharaSelectInit subscribe to its elapsed stream to
	/// drive the fill of the shortcut's progress image.
	/// </summary>
	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorHoldController _buttonDungeonStart_C;

	/// <summary>
	/// Replaced by SetShortCutCharaSelect and SetShortCutAmulet with the object that SetConsole
	/// returns. The progress subscriptions read this field on every tick, so they always drive the
	/// newest shortcut.
	/// </summary>
	[SerializeField]
	private GameObject _DungeonStart_Shortcut;

	[SerializeField]
	private GameObject _textButtonDungeonStart;

	[SerializeField]
	private GameObject _amuletButtonPrefab;

	[SerializeField]
	private GameObject _characterSelectPanelPrefab;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _buttonCharaArea_C;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _buttonAmuletArea_C;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _buttonCharaDetail_C;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _buttonDifficultyRight;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _buttonDifficultyLeft;

	[SerializeField]
	private GameObject _buttonCharaSelectCancel;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _buttonCharaSelectCancel_C;

	/// <summary>
	/// Only serves as the anchor for the difficulty shortcut that SetShortCutQuestSelect registers.
	/// </summary>
	[SerializeField]
	private GameObject _dummyButtonLeftStick;

	[SerializeField]
	private CALBETEC.UI.ButtonIndicatorController _buttonCutScreenTalkSkip;

	[SerializeField]
	private List<ShowObject> _showObjects;

	[SerializeField]
	private GameObject _amuletWindow;

	[SerializeField]
	private TextMeshProUGUI _textTitleLabel;

	[SerializeField]
	private TextMeshProUGUI _textCharaSelect;

	[SerializeField]
	private TextMeshProUGUI _textAmuletTitle_;

	public object ProgressImage { get; private set; }

	/// <summary>
	/// One AmuletData per amulet button, rebuilt by CreateAmuletSlot. Slot numbers run from 0 to
	/// n-1, and the extra lost slot takes _saveData.AmuletSlot. Entry renumbers the filled slots
	/// when it copies them into the save data.
	/// </summary>
	public List<AmuletData> AmuletSlots { get; set; } = new List<AmuletData>();
	/// <summary>
	/// Set by DungeonEntry from the slot contents and passed to the book shelf by SelectBookMark,
	/// to say which bookmark amulets are equipped.
	/// </summary>
	private bool bmskill;

	private bool bmcard;

	/// <summary>
	/// Holds the subscriptions to the hold button's elapsed stream. They are disposed when leaving
	/// the amulet window, when returning to the board, and in OnDestroy.
	/// </summary>
	private List<IDisposable> _disposables = new List<IDisposable>();

	private UnityEvent _unityEvent = new UnityEvent();

	/// <summary>
	/// The party in pick order. Index 0 is the lead character that the amulet, bookmark and
	/// amulet-select code read. CharaPopPush drops the last pick when the party is full, so solo
	/// and MUGEN quests, with a maximum of 1, hold a single character.
	/// </summary>
	public List<CHAR.CharaData> _selectedCharaDatas = new List<CHAR.CharaData>();

	private List<CharaPanel> _charaPanel = new List<CharaPanel>();

	private List<GameObject> _amuretPanels = new List<GameObject>();

	private List<SelectQuest> _selectQuests = new List<SelectQuest>();

	/// <summary>
	/// Current focus area, read by OpenDeck.
	/// </summary>
	private ESELECTPANEL CURRENTPANEL = ESELECTPANEL.CHARA;

	/// <summary>
	/// Per-quest difficulty and talk-skip settings for the board's quests, fetched or created in
	/// QuestUpdate. MakeMessage writes eDEFFID here, TouchTalkSkipButton toggles TalkSkip, and
	/// Entry reads both.
	/// </summary>
	private List<QuestEntryData> _questEntryDatas = new List<QuestEntryData>();

	private GameManager _gameManager;

	private UtilityManager _utilityManager;

	private SYS.SystemVariableMaster _systemVariableMaster;

	private DUNRANK.DungeonRankTableMaster _dungeonRankTableMaster;

	private SYS.TextMassage _textMassage;

	private SaveData _saveData;

	private BU.BuffDebuffMaster _buffDebuffMaster;

	private CHAR.CharaData _charaData;

	private QUEST.QuestMaster _questMaster;

	private CHAR.CharaMaster _charaMaster;

	private GUILD.GuildMaster _guildMaster;

	private GUILD.Guild _guild;

	private List<QUEST.EQUESTID> EQUESTIDs;

	private SYS.ScreenCharaSelectVariable _charaSelecVariable;

	private CharaSelectManager_in _charaSelectManager_In;

	/// <summary>
	/// Index into _selectQuests that NextQuest steps through.
	/// </summary>
	private int _questIndex;

	/// <summary>
	/// Party size allowed by the current quest: 1 for solo and MUGEN, and quest.MUlTI_ENTRY_NUM for
	/// MULTI.
	/// </summary>
	private int _entryMaxNum;

	/// <summary>
	/// Number of characters currently in _selectedCharaDatas. CharaPopPush, SelectCharacter and
	/// CharaSelectCansel keep it in step with the list.
	/// </summary>
	private int _entryNum;

	private int _currentifficulty;

	/// <summary>
	/// Upper bound that ChangeDifficulty checks; ModePanelView sets it.
	/// </summary>
	private int _maxDifficulty;

	private SelectQuest _selectQuest;

	private CHAR.CharaData _selectCharaData;

	/// <summary>
	/// Index of _selectCharaData in _saveData.PlayableCharacters, which is also its creation index
	/// in CreateChara.
	/// </summary>
	private int _selectCharaIndex;

	/// <summary>
	/// Slot number of the focused amulet button, set by OnSelectAmulet. TouchAmulet treats -1 as no
	/// selection.
	/// </summary>
	private int _selectAmuletSlot;

	/// <summary>
	/// Captured by SubScreenInitialize(true) so that focus can return to the same control after a
	/// sub screen closes.
	/// </summary>
	private GameObject _prevSelectedObj;

	/// <summary>
	/// Running move tween of the info panel. TouchQuestInfo kills it before starting a new one so
	/// that moves do not overlap.
	/// </summary>
	private Tweener _dungeonInfoMovetweener;

	/// <summary>
	/// Local position of the info panel at Awake. TouchQuestInfo offsets from it on every focus, so
	/// the moves never accumulate.
	/// </summary>
	private Vector3 _dungeonInfoPosBK;

	/// <summary>
	/// Last focused or opened character button, reselected when returning to the character row.
	/// </summary>
	private Button _selectedChara;

	/// <summary>
	/// Number of the quest's difficulties whose clear cuts have been met; 0 disables the difficulty
	/// controls.
	/// </summary>
	private int _questDifficultyTotal;

	/// <summary>
	/// Difficulty position: 0 is the quest default, and k selects quest.eDEFFIDs[k-1] in
	/// MakeMessage. For example, with three difficulties and 2 unlocked, the value runs from 0 to
	/// 2.
	/// </summary>
	private int _questDifficultyCurrent;

	[SerializeField]
	private CUT.Tutorial_SpotShow _dungeonEntrySpot;

	[SerializeField]
	private GameObject _bgBaseImage;

	[SerializeField]
	private GameObject _bgMenuLabel;

	[SerializeField]
	private GameObject _bgAmuletInfo;

	/// <summary>
	/// Caches the masters and save data from GameManager that Initialized and the later steps read.
	/// It also hides the character and board panels and records the info panel's base position
	/// before any tween moves it.
	/// </summary>
	private void Awake()
	{
		_gameManager = SingletonMonoBehaviour<GameManager>.Ins;
		_saveData = _gameManager.GetSaveData();
		_systemVariableMaster = _gameManager.systemVariableMaster;
		_charaSelecVariable = _systemVariableMaster.ScreenCharaSelect;
		_textMassage = _gameManager.systemVariableMaster.TextMassage;
		_buffDebuffMaster = _gameManager.buffDebuffMaster;
		_questMaster = _gameManager.questMaster;
		_charaMaster = _gameManager.charaMaster;
		_dungeonRankTableMaster = _gameManager.dungeonRankTableMaster;
		_guildMaster = _gameManager.guildMaster;
		_characterSelect.SetActive(value: false);
		_dungeonInfoPosBK = _dungeonInfo.transform.localPosition;
		_dungeonSelectPanel.SetActive(value: false);
	}

	private void SetQuestText()
	{
		_textTitleLabel.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_QUEST_TITLE);
	}

	/// <summary>
	/// With back set, this returns from character select: it lowers the books of every party
	/// member, refocuses the current quest icon and rebinds back to TouchBack, then stops before
	/// the decoration pass. Without it, this is the first show: it tints the board for Spflg and
	/// applies the ShowObject visibility.
	/// </summary>
	private void ShowDungeonInfo(bool back = false)
	{
		SetQuestText();
		// Clears the book state on each party member's cut-scene object. The party list itself is
		// only cleared later, by CharaSelectInit.
		_selectedCharaDatas.ForEach(delegate(CHAR.CharaData c)
		{
			SetBook(c.PlayerData.eCHARAID, flg: false);
		});
		_dungeonInfo.SetActive(value: true);
		SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: true);
		if (back)
		{
			SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
			// Needs _selectQuest to be set, which holds once any quest icon has taken focus.
			GetButton(_selectQuest).Select();
			_buttonBack_C.SetCallback(delegate
			{
				TouchBack();
			});
			SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointerMain();
			return;
		}
		int shownCount = 0;
		if (_charaSelectManager_In.Spflg)
		{
			// Recolors every direct child of the base image, not the base image itself;
			// Initialized colors that one separately.
			foreach (Transform item in _bgBaseImage.transform)
			{
				item.gameObject.GetComponent<Image>().color = _systemVariableMaster.SystemColor.SystemColorSpdungeonObject;
			}
		}
		// Objects whose cut is not cleared are hidden and not counted. In special mode the shown
		// count is capped: shownCount ≤ 12 lets 13 through once CLEAR_FLG_GEN00 is cleared, and
		// shownCount ≤ 9 lets 10 through otherwise. In normal mode every cleared object is shown.
		foreach (ShowObject showObject in _showObjects)
		{
			if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(showObject.CrearCUTID))
			{
				showObject.Object.SetActive(value: false);
			}
			else if (_charaSelectManager_In.Spflg)
			{
				if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_GEN00))
				{
					if (shownCount <= 12)
					{
						shownCount++;
						showObject.Object.SetActive(value: true);
					}
					else
					{
						showObject.Object.SetActive(value: false);
					}
				}
				else if (shownCount <= 9)
				{
					shownCount++;
					showObject.Object.SetActive(value: true);
				}
				else
				{
					showObject.Object.SetActive(value: false);
				}
			}
			else
			{
				showObject.Object.SetActive(value: true);
			}
		}
	}

	/// <summary>
	/// Returns from the amulet window to the character row. It gives pointer input to the cut
	/// screen's character buttons by enabling that canvas and turning raycasts off on this one,
	/// then rebinds the back, start and cancel callbacks for the quest type.
	/// </summary>
	private void ShowCharaInfo()
	{
		CutScreenCanvasContolor(true);
		GetCanvasGroup(base.gameObject).blocksRaycasts = false;
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL, false, 0, 1f);
		CURRENTPANEL = ESELECTPANEL.CHARA;
		_amuletWindow.SetActive(value: false);
		_characterSelect.SetActive(value: true);
		SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: false);
		_buttonBack_C.RemoveCallback();
		_buttonBack_C.SetCallback(delegate
		{
			TouchQuestSelectBack();
		});
		_buttonCharaDetail_C.RemoveCallback();
		_buttonDungeonStart_C.RemoveCallback();
		_buttonCharaSelectCancel_C.RemoveCallback();
		// On solo and MUGEN quests starting happens only from the amulet window, so the start
		// button's listeners are stripped. On MULTI quests, start and cancel are rebound.
		switch (_selectQuest.quest.eQUESTTYPE)
		{
		case QUEST.EQUESTTYPE.SOLO:
		case QUEST.EQUESTTYPE.MUGEN:
			_buttonDungeonStart_C.button.onClick.RemoveAllListeners();
			_buttonCharaSelectCancel_C.RemoveCallback();
			SetCharaSoloText();
			break;
		case QUEST.EQUESTTYPE.MULTI:
			_buttonDungeonStart_C.SetCallback(delegate
			{
				DungeonEntry();
			});
			_buttonCharaSelectCancel_C.SetCallback(delegate
			{
				CharaSelectCansel();
			});
			SetCharaMultiText();
			TextDungeonEntry();
			break;
		}
		SetShortCutCharaSelect();
		// Ends the progress subscriptions made by ShowAmulet, so that holding start here no longer
		// drives the amulet window's progress image.
		foreach (IDisposable disposable in _disposables)
		{
			disposable.Dispose();
		}
		SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
		SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
		_selectedChara.Select();
	}

	/// <summary>
	/// Opens the amulet window, the reverse of ShowCharaInfo: cut-screen input is turned off and
	/// this canvas takes raycasts. Back returns to the character row, and start runs DungeonEntry.
	/// </summary>
	private void ShowAmulet()
	{
		CutScreenCanvasContolor(false);
		GetCanvasGroup(base.gameObject).blocksRaycasts = true;
		SetAmuletText();
		_amuletWindow.SetActive(value: true);
		_characterSelect.SetActive(value: false);
		SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: true);
		_buttonBack_C.SetCallback(delegate
		{
			ShowCharaInfo();
		});
		_buttonDungeonStart_C.SetCallback(delegate
		{
			DungeonEntry();
		});
		SetShortCutAmulet();
		// Resets the elapsed count first, so a new hold starts at zero and not from a previous
		// partial hold.
		_buttonDungeonStart_C.RestElpsed();
		// Fill = elapsed / holdTime; for example, 0.5 s of a 1 s hold fills half. The controller
		// vibrates while the fill is nonzero, then stops and fades the image out once it reaches
		// 1.
		_buttonDungeonStart_C.elapsed.Subscribe(delegate(float x)
		{
			GetShortCutIconManager(_DungeonStart_Shortcut).ProgressImage.GetComponent<Image>().fillAmount = x / _buttonDungeonStart_C.holdTime;
			if (GetShortCutIconManager(_DungeonStart_Shortcut).ProgressImage.GetComponent<Image>().fillAmount != 0f)
			{
				SingletonMonoBehaviour<Common.VibrationManager>.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString());
			}
			if (GetShortCutIconManager(_DungeonStart_Shortcut).ProgressImage.GetComponent<Image>().fillAmount == 1f)
			{
				SingletonMonoBehaviour<Common.VibrationManager>.Ins.StopVibration();
				GetShortCutIconManager(_DungeonStart_Shortcut).ProgressImage.GetComponent<Image>().DOFade(0f, 0.2f).SetEase(Ease.OutCirc);
			}
		}).AddTo(_disposables);
		// The amulet flag makes closing this tutorial return to the amulet slots through
		// CloseTutorial_amulet.
		CheckTutorial(TUT.TUTORIALID.TR_QUEST_003, amulet: true);
	}

	/// <summary>
	/// Entry point after Awake. The input must be stored first because ShowDungeonInfo and
	/// QuestUpdate read Spflg. The guild must be resolved before QuestUpdate reads its quest lists,
	/// and its ID must exist in the guild master.
	/// </summary>
	public void Initialized(CharaSelectManager_in charaSelectManager_In)
	{
		_charaSelectManager_In = charaSelectManager_In;
		ShowDungeonInfo();
		_guild = _guildMaster.Guilds.Find((GUILD.Guild gi) => gi.ID == _charaSelectManager_In.eGUILDID);
		QuestUpdate();
		_buttonBack_C.SetCallback(delegate
		{
			TouchBack();
		});
		if (!_charaSelectManager_In.Spflg)
		{
			if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CHAPTER_3_3_FM) && !CheckTutorial_Difficulty())
			{
				if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CHAPTER_4_3))
				{
					CheckTutorial(TUT.TUTORIALID.TR_QUEST_011);
				}
				if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_A00))
				{
					CheckTutorial(TUT.TUTORIALID.TR_QUEST_013);
				}
			}
			if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_S00))
			{
				CheckTutorial(TUT.TUTORIALID.TR_QUEST_005_0);
			}
			if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_G00))
			{
				CheckTutorial(TUT.TUTORIALID.TR_QUEST_005);
			}
		}
		// Spflg changes the board colors and runs a separate tutorial chain.
		if (_charaSelectManager_In.Spflg)
		{
			_bgBaseImage.GetComponent<Image>().color = _systemVariableMaster.SystemColor.SystemColorSpdungeonBackGround_Light;
			_bgMenuLabel.GetComponent<Image>().color = _systemVariableMaster.SystemColor.SystemColorSpdungeonLabel;
			_bgAmuletInfo.GetComponent<Image>().color = _systemVariableMaster.SystemColor.SystemColorSpdungeonBackGround_Light;
			if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_M00))
			{
				CheckTutorial(TUT.TUTORIALID.TR_QUEST_031);
			}
			// The GEN00 tutorial takes priority only while TR_QUEST_034 is unseen; after that, the
			// DEN00 tutorial is checked instead.
			if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_GEN00) && !SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_034))
			{
				CheckTutorial(TUT.TUTORIALID.TR_QUEST_034);
			}
			else if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_DEN00))
			{
				CheckTutorial(TUT.TUTORIALID.TR_QUEST_033);
			}
		}
	}

	/// <summary>
	/// Gathers the guild's solo quest IDs, then its multi quest IDs, and narrows them with
	/// UtilityManager.GetSelectedQuest. It creates an icon per quest at its board position, then
	/// makes sure every quest has a QuestEntryData. If nothing is selected, it logs and leaves the
	/// board empty.
	/// </summary>
	private void QuestUpdate()
	{
		EQUESTIDs = new List<QUEST.EQUESTID>();
		_guild.SOLOQUEST.ForEach(delegate(QUEST.EQUESTID sq)
		{
			EQUESTIDs.Add(sq);
		});
		_guild.MULTIQUEST.ForEach(delegate(QUEST.EQUESTID mq)
		{
			EQUESTIDs.Add(mq);
		});
		_questIndex = 0;
		List<QUEST.EQUESTID> selectedQuest = SingletonMonoBehaviour<UtilityManager>.Ins.GetSelectedQuest(EQUESTIDs, _saveData, _charaSelectManager_In.Spflg, allflg: false);
		if (selectedQuest.Count == 0)
		{
			Debug.Log("Guild Master Misss Setting No setting QuestID");
			return;
		}
		// Each selected ID must exist in questMaster, because the quest is read right after the
		// lookup.
		foreach (QUEST.EQUESTID q in selectedQuest)
		{
			QUEST.Quest quest = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find((QUEST.Quest qes) => qes.ID == q);
			SelectQuest selectQuest = new SelectQuest();
			selectQuest.Iconobj = UnityEngine.Object.Instantiate(_dungeonIconPrefab);
			selectQuest.quest = quest;
			selectQuest.Iconobj.transform.SetParent(_panelDungeonIcon.transform);
			selectQuest.Iconobj.transform.localPosition = quest.QUEST_BOARD_POS;
			// Clicking an icon opens character select for it; focusing it updates the info panel
			// and difficulty state through TouchQuestInfo.
			selectQuest.Iconobj.GetComponent<Button>().RemoveAllAndAddListener(delegate
			{
				CharaSelectInit(selectQuest);
			});
			selectQuest.Iconobj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(delegate
			{
				TouchQuestInfo(selectQuest);
			});
			DungeonIconManager_in dungeonIconManager_in = new DungeonIconManager_in();
			dungeonIconManager_in.UiIconImage = quest.QUESTPAPER;
			if (quest.QuestIcon != null)
			{
				dungeonIconManager_in.IconImage = quest.QuestIcon;
			}
			if (quest.QuestAC != null)
			{
				dungeonIconManager_in.animatorController = quest.QuestAC;
			}
			selectQuest.Iconobj.GetComponent<DungeonIconManager>().Initialize(dungeonIconManager_in);
			_selectQuests.Add(selectQuest);
		}
		// Settings that are not stored yet start at the quest's default difficulty with talk skip
		// off. They are registered with QuestEntryDataManager so later visits find them.
		_questEntryDatas.Clear();
		foreach (QUEST.EQUESTID q2 in selectedQuest)
		{
			QUEST.Quest quest = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find((QUEST.Quest qes) => qes.ID == q2);
			QuestEntryData questEntryData = SingletonMonoBehaviour<QuestEntryDataManager>.Ins.GetQuestEntryData(quest.ID);
			if (questEntryData == null)
			{
				questEntryData = new QuestEntryData();
				questEntryData.ID = quest.ID;
				questEntryData.TalkSkip = false;
				questEntryData.eDEFFID = quest.DEFAULT_DIFFICULTY;
				SingletonMonoBehaviour<QuestEntryDataManager>.Ins.SetQuestEntryData(questEntryData);
			}
			_questEntryDatas.Add(questEntryData);
		}
		// Up and down navigation over the icons wraps from the last icon to the first.
		CALBETEC.SelectableUtility.SetVerticalNavigation(from obj in _selectQuests
			select GetButton(obj), CALBETEC.SelectableUtility.SelectionWrapMode.Repeat);
		SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
		// The board opens with the first quest focused. Indexing [0] needs at least one icon,
		// which the empty-list return above guarantees.
		_selectQuests[0].Iconobj.GetComponent<Button>().Select();
	}

	/// <summary>
	/// Runs when a quest icon takes focus. It moves the info panel beside the icon, counts the
	/// unlocked difficulties, builds the description board with the difficulty text, and rebuilds
	/// the board shortcuts.
	/// </summary>
	private void TouchQuestInfo(SelectQuest selectQuest)
	{
		QUEST.Quest quest = selectQuest.quest;
		_selectQuest = selectQuest;
		if (_dungeonInfoMovetweener != null)
		{
			_dungeonInfoMovetweener.Kill();
		}
		// Target y = base y − icon y − 50. For example, base y 0 and icon y 200 give −250, so the
		// panel tracks the icon's height.
		Vector3 endValue = new Vector3(_dungeonInfoPosBK.x, _dungeonInfoPosBK.y - selectQuest.Iconobj.transform.localPosition.y - 50f);
		_dungeonInfoMovetweener = _dungeonInfo.transform.DOLocalMove(endValue, 0.03f).SetEase(Ease.OutQuad).OnComplete(delegate
		{
			SingletonMonoBehaviour<UtilityManager>.Ins.SetPointer(selectQuest.Iconobj, 20f, 20f, fromSelf: true, selectSE: true, selectVibe: true, selfparent: false);
		});
		_dungeonInfoMovetweener.Play();
		DBOARD.DescriptionBoardViewData payload = new DBOARD.DescriptionBoardViewData
		{
			Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, quest.ID.ToString()),
			Effect = GetDungeonInfo(quest),
			EffectColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult,
			Type = COMDATA.EBOARD.QUEST
		};
		Vector3 dungeonInfoPosition = _systemVariableMaster.ScreenCharaSelect.DescriptionBoardPos;
		dungeonInfoPosition = new Vector3(290f, 50f);
		// Both counters are reset before the recount, so a quest with no unlocked difficulty
		// leaves them at 0.
		_questDifficultyCurrent = 0;
		_questDifficultyTotal = 0;
		QuestEntryData questEntryData = _questEntryDatas.Find((QuestEntryData qe) => qe.ID == quest.ID);
		CUT.ECUTID difficultyReleasID = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenCharaSelect.DifficultyReleasID;
		if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(difficultyReleasID))
		{
			// Counts the difficulties whose CLEAR_CUTs have been cleared. Current becomes the
			// 1-based position of the stored difficulty among them. For example, eDEFFIDs [E, N,
			// H] with E and N unlocked and N stored gives current 2 and total 2. If the stored
			// difficulty is not among them, current stays 0.
			foreach (DIFF.EDEFFID eDEFFID in quest.eDEFFIDs)
			{
				DIFF.Difficulty difficulty = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find((DIFF.Difficulty df) => df.ID == eDEFFID);
				if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(difficulty.CLEAR_CUTs))
				{
					if (eDEFFID == questEntryData.eDEFFID)
					{
						_questDifficultyCurrent = _questDifficultyTotal + 1;
					}
					_questDifficultyTotal++;
				}
			}
			// With nothing unlocked, the stored difficulty falls back to the default and both
			// arrows stop taking input.
			if (_questDifficultyTotal == 0)
			{
				questEntryData.eDEFFID = quest.DEFAULT_DIFFICULTY;
				GetCanvasGroup(_buttonDifficultyRight.gameObject).interactable = false;
				GetCanvasGroup(_buttonDifficultyLeft.gameObject).interactable = false;
			}
			else
			{
				// A stored difficulty that is not among the unlocked ones falls back to the quest
				// default.
				if (_questDifficultyCurrent == 0)
				{
					questEntryData.eDEFFID = quest.DEFAULT_DIFFICULTY;
				}
				GetCanvasGroup(_buttonDifficultyRight.gameObject).interactable = true;
				GetCanvasGroup(_buttonDifficultyLeft.gameObject).interactable = true;
				payload.DifficultyCurrent = _questDifficultyCurrent;
				payload.DifficultyTotal = _questDifficultyTotal;
				_buttonDifficultyRight.SetCallback(delegate
				{
					SetDifficulty(Flg: true, quest);
				});
				_buttonDifficultyLeft.SetCallback(delegate
				{
					SetDifficulty(Flg: false, quest);
				});
			}
		}
		// MakeMessage also writes the chosen difficulty into the quest's entry data, so the text
		// and the stored difficulty stay in step. It reads _selectQuest, which was set at the top
		// of this method.
		payload.Effect += MakeMessage();
		SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(payload, base.gameObject, dungeonInfoPosition);
		SetShortCutQuestSelect(quest);
		// The talk-skip button is bound only after the cut TalkSkipReleasID has been cleared.
		CUT.ECUTID talkSkipReleasID = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenCharaSelect.TalkSkipReleasID;
		if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(talkSkipReleasID))
		{
			_buttonCutScreenTalkSkip.SetCallback(delegate
			{
				TouchTalkSkipButton(quest);
			});
		}
	}

	/// <summary>
	/// Returns the FloorCount of the first clear record for this quest and difficulty, or 0 when
	/// there is none. MakeMessage shows it as the maximum level for MUGEN quests.
	/// </summary>
	private int GetDungeonLevel(QUEST.Quest quest, DIFF.EDEFFID eDEFFID)
	{
		int result = 0;
		ACH.ClearInfoData clearInfoData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().archiverecord.clearInfoDatas.Find((ACH.ClearInfoData ci) => ci.eQUESTID == quest.ID && ci.eDEFFID == eDEFFID);
		if (clearInfoData != null)
		{
			result = clearInfoData.FloorCount;
		}
		return result;
	}

	/// <summary>
	/// Arrow-button step. Flg moves up, to at most the total; otherwise it moves down, to at least
	/// 0. At the top the board is refreshed with the same value; at 0, a down step returns without
	/// a refresh.
	/// </summary>
	private void SetDifficulty(bool Flg, QUEST.Quest quest)
	{
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
		QuestEntryData questEntryData = _questEntryDatas.Find((QuestEntryData qe) => qe.ID == quest.ID);
		// With nothing unlocked, the only allowed choice is the default difficulty.
		if (_questDifficultyTotal == 0)
		{
			questEntryData.eDEFFID = quest.DEFAULT_DIFFICULTY;
			return;
		}
		if (Flg)
		{
			if (_questDifficultyCurrent < _questDifficultyTotal)
			{
				_questDifficultyCurrent++;
			}
		}
		else
		{
			if (0 >= _questDifficultyCurrent)
			{
				return;
			}
			_questDifficultyCurrent--;
		}
		string text = GetDungeonInfo(quest);
		text += MakeMessage();
		SingletonMonoBehaviour<UtilityManager>.Ins.UpdateDescriptionBoardDifficulty(_questDifficultyTotal, _questDifficultyCurrent, text);
	}

	/// <summary>
	/// Returns the difficulty of the first saved entry for the quest, or the quest default when
	/// there is none.
	/// </summary>
	private DIFF.EDEFFID LoadPreDungeonDataDifficulty(QUEST.Quest quest)
	{
		DIFF.EDEFFID result = quest.DEFAULT_DIFFICULTY;
		EntryDungeonData entryDungeonData = _saveData.EntryDungeonDatas.Find((EntryDungeonData ed) => ed.qUESTID == quest.ID);
		if (entryDungeonData != null)
		{
			result = entryDungeonData.eDEFFID;
		}
		return result;
	}

	/// <summary>
	/// Moves from the board to character select for the clicked quest. It sets the party size,
	/// clears the party and amulets, builds character panels from the playable characters, binds
	/// the start and cancel controls for MULTI, and restores the last saved entry for this quest.
	/// </summary>
	private void CharaSelectInit(SelectQuest selectQuest)
	{
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
		SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
		_characterSelect.SetActive(value: true);
		_dungeonInfo.SetActive(value: false);
		SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: false);
		QUEST.Quest quest = selectQuest.quest;
		GetCanvasGroup(_buttonDifficultyRight.gameObject).interactable = false;
		GetCanvasGroup(_buttonDifficultyLeft.gameObject).interactable = false;
		CutScreenCanvasContolor(true);
		GetCanvasGroup(base.gameObject).blocksRaycasts = false;
		// This switch reads _selectQuest as TouchQuestInfo left it for the focused icon; the
		// clicked quest is assigned just below.
		switch (_selectQuest.quest.eQUESTTYPE)
		{
		case QUEST.EQUESTTYPE.SOLO:
		case QUEST.EQUESTTYPE.MUGEN:
			SetCharaSoloText();
			_entryMaxNum = 1;
			break;
		case QUEST.EQUESTTYPE.MULTI:
			SetCharaMultiText();
			_entryMaxNum = quest.MUlTI_ENTRY_NUM;
			break;
		}
		_entryNum = 0;
		_selectQuest = selectQuest;
		AmuletSlots.Clear();
		_selectedCharaDatas.Clear();
		// Creates panels in PlayableCharacters order. FocusChara selects the first one created
		// before the list is sorted by position.
		CreateChara(_saveData.PlayableCharacters);
		FocusChara();
		// The sort runs after focus, so only the navigation order follows the left-to-right
		// layout.
		_charaPanel.Sort((CharaPanel a, CharaPanel b) => a.Object.transform.localPosition.x.CompareTo(b.Object.transform.localPosition.x));
		CALBETEC.SelectableUtility.SetHorizontalNavigation(from obj in _charaPanel
			select GetCharaPanelButton(obj), CALBETEC.SelectableUtility.SelectionWrapMode.Repeat);
		_buttonBack_C.SetCallback(delegate
		{
			TouchQuestSelectBack();
		});
		_buttonCharaDetail_C.button.onClick.RemoveAllListeners();
		SetShortCutCharaSelect();
		// Only MULTI quests start from this row; solo and MUGEN quests start from the amulet
		// window.
		if (_selectQuest.quest.eQUESTTYPE == QUEST.EQUESTTYPE.MULTI)
		{
			_buttonDungeonStart_C.SetCallback(delegate
			{
				DungeonEntry();
			});
			_buttonCharaSelectCancel_C.SetCallback(delegate
			{
				CharaSelectCansel();
			});
			_buttonDungeonStart_C.RestElpsed();
			_buttonDungeonStart_C.elapsed.Subscribe(delegate(float x)
			{
				GetShortCutIconManager(_DungeonStart_Shortcut).ProgressImage.GetComponent<Image>().fillAmount = x / _buttonDungeonStart_C.holdTime;
				if (GetShortCutIconManager(_DungeonStart_Shortcut).ProgressImage.GetComponent<Image>().fillAmount != 0f)
				{
					SingletonMonoBehaviour<Common.VibrationManager>.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString());
				}
				if (GetShortCutIconManager(_DungeonStart_Shortcut).ProgressImage.GetComponent<Image>().fillAmount == 1f)
				{
					SingletonMonoBehaviour<Common.VibrationManager>.Ins.StopVibration();
					GetShortCutIconManager(_DungeonStart_Shortcut).ProgressImage.GetComponent<Image>().DOFade(0f, 0.2f).SetEase(Ease.OutCirc);
				}
			}).AddTo(_disposables);
		}
		SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
		TextDungeonEntry();
		// Uses the last saved entry for the quest, while the other lookups in this class take the
		// first match.
		EntryDungeonData entryDungeonData = _saveData.EntryDungeonDatas.LastOrDefault((EntryDungeonData ed) => ed.qUESTID == quest.ID);
		if (entryDungeonData != null)
		{
			LoadPreDungeonData(entryDungeonData);
		}
	}

	/// <summary>
	/// Flips the quest's talk-skip setting, then rebuilds the board shortcuts so their labels
	/// reflect the new value.
	/// </summary>
	private void TouchTalkSkipButton(QUEST.Quest quest)
	{
		QuestEntryData questEntryData = _questEntryDatas.Find((QuestEntryData qe) => qe.ID == quest.ID);
		questEntryData.TalkSkip = !questEntryData.TalkSkip;
		SetShortCutQuestSelect(quest);
	}

	/// <summary>
	/// Registers the talk-skip shortcut with an ON or OFF label taken from the quest's current
	/// TalkSkip setting.
	/// </summary>
	private void LoadTalkSkipButton(QUEST.Quest quest)
	{
		QuestEntryData questEntryData = _questEntryDatas.Find((QuestEntryData qe) => qe.ID == quest.ID);
		Debug.Log("Skipボタン設定" + questEntryData.TalkSkip);
		string empty = string.Empty;
		empty = (questEntryData.TalkSkip ? COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DUNGEON_TALK_SELECT_ON.ToString() : COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DUNGEON_TALK_SELECT_OFF.ToString());
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonCutScreenTalkSkip.gameObject, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_L, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, empty), _isHold: false, _is_Firework: false, "", _is_K_B_M: false, _is_Quick: false, _is_New: false, 1f, delegate
		{
			TouchTalkSkipButton(quest);
		}, _is_UI: false, _is_H_M: false, _is_H_L: false);
	}

	/// <summary>
	/// Returns null for a null object. Callers dereference the result straight away, so the object
	/// must exist.
	/// </summary>
	private ShortCutIconManager GetShortCutIconManager(GameObject obj)
	{
		return obj?.GetComponent<ShortCutIconManager>();
	}

	private CanvasGroup GetCanvasGroup(GameObject obj)
	{
		return obj?.GetComponent<CanvasGroup>();
	}

	/// <summary>
	/// Restores a saved entry for the current quest. Solo and MUGEN quests only move focus. MULTI
	/// quests rebuild the party from the saved books.
	/// </summary>
	private void LoadPreDungeonData(EntryDungeonData entryDungeonData)
	{
		if (entryDungeonData == null || entryDungeonData.bookSelectDatas.Count == 0)
		{
			return;
		}
		foreach (BookSelectData bookSelectDatum in entryDungeonData.bookSelectDatas)
		{
			CHAR.ECHARAID eCHARAID = bookSelectDatum.eCHARAID;
			// The switch runs once per saved book. For solo and MUGEN this only moves focus, so
			// repeating it has no further effect.
			switch (_selectQuest.quest.eQUESTTYPE)
			{
			case QUEST.EQUESTTYPE.SOLO:
			case QUEST.EQUESTTYPE.MUGEN:
			{
				// Focuses the saved character's panel, or the first panel if that character has no
				// panel.
				CharaPanel charaPanel = _charaPanel.Find((CharaPanel cp) => cp.ECHARAID == entryDungeonData.eCHARAID);
				if (charaPanel != null)
				{
					SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
					charaPanel.Object.GetComponent<Button>().Select();
				}
				else
				{
					_charaPanel[0].Object.GetComponent<Button>().Select();
				}
				break;
			}
			case QUEST.EQUESTTYPE.MULTI:
			{
				SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.OK);
				CHAR.CharaData charaData = _saveData.PlayableCharacters.Find((CHAR.CharaData ml) => ml.PlayerData.eCHARAID == eCHARAID);
				// A book whose memory UID is no longer on the character is skipped. The saved
				// character must still be in PlayableCharacters, or the lookup above gives null.
				MemoryLacryma memoryLacryma = charaData.PlayerData.memoryLacrymas.Find((MemoryLacryma ml) => ml.UID == bookSelectDatum.BookUID);
				if (memoryLacryma != null)
				{
					_selectCharaData = charaData;
					_selectCharaIndex = _saveData.PlayableCharacters.FindIndex((CHAR.CharaData ml) => ml.PlayerData.eCHARAID == eCHARAID);
					// ReturnBookShelf loads that memory slot into the character and adds it to the
					// party through SelectCharacter, just as a book shelf choice would.
					ReturnBookShelf(memoryLacryma.slotNo);
					CharaPanel charaPanel2 = _charaPanel.Find((CharaPanel cp) => cp.ECHARAID == _selectCharaData.PlayerData.eCHARAID);
					if (charaPanel2 != null)
					{
						charaPanel2.Object.GetComponent<Button>().Select();
					}
				}
				break;
			}
			}
		}
	}

	/// <summary>
	/// Submit shortcut on the board; opens character select for the focused quest.
	/// </summary>
	private void TouchQuest()
	{
		Debug.Log("==>Call TouchQuest");
		CharaSelectInit(_selectQuest);
	}

	/// <summary>
	/// Clears and rebuilds the board shortcuts: back, decide, and a difficulty-cycle shortcut. The
	/// difficulty shortcut appears only after the difficulty cut is cleared and at least one of the
	/// quest's difficulties is unlocked.
	/// </summary>
	public void SetShortCutQuestSelect(QUEST.Quest quest)
	{
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonBack, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), _isHold: false, _is_Firework: false, "", _is_K_B_M: false, _is_Quick: false, _is_New: false, 1f, TouchBack, _is_UI: false, _is_H_M: false, _is_H_L: false);
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonSubmit, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString()), _isHold: false, _is_Firework: false, "", _is_K_B_M: false, _is_Quick: false, _is_New: false, 1f, TouchQuest, _is_UI: false, _is_H_M: false, _is_H_L: false);
		CUT.ECUTID difficultyReleasID = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenCharaSelect.DifficultyReleasID;
		if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(difficultyReleasID))
		{
			bool anyDifficultyUnlocked = false;
			foreach (DIFF.EDEFFID eDEFFID in quest.eDEFFIDs)
			{
				DIFF.Difficulty difficulty = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find((DIFF.Difficulty df) => df.ID == eDEFFID);
				if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(difficulty.CLEAR_CUTs))
				{
					anyDifficultyUnlocked = true;
				}
			}
			if (anyDifficultyUnlocked)
			{
				SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_dummyButtonLeftStick, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICUTY_SELECT.ToString()), _isHold: false, _is_Firework: false, "", _is_K_B_M: false, _is_Quick: false, _is_New: false, 1f, delegate
				{
					SerialChaangeDifficulty();
				}, _is_UI: false, _is_H_M: false, _is_H_L: false);
			}
		}
	}

	/// <summary>
	/// Clears and rebuilds the character-row shortcuts. The talk-skip button is disabled here so
	/// that it ignores input on this row.
	/// </summary>
	public void SetShortCutCharaSelect()
	{
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
		GetButton(_buttonCutScreenTalkSkip.gameObject).enabled = false;
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonBack, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), _isHold: false, _is_Firework: false, "", _is_K_B_M: false, _is_Quick: false, _is_New: false, 1f, delegate
		{
			TouchQuestSelectBack();
		}, _is_UI: false, _is_H_M: false, _is_H_L: false);
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonSubmit, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString()), _isHold: false, _is_Firework: false, "", _is_K_B_M: false, _is_Quick: false, _is_New: false, 1f, delegate
		{
			TouchCharaSelect();
		}, _is_UI: false, _is_H_M: false, _is_H_L: false);
		if (_selectQuest.quest.eQUESTTYPE == QUEST.EQUESTTYPE.MULTI)
		{
			// The cancel shortcut appears only when the focused character is already in the party.
			// On MULTI quests this needs _selectCharaData to be set.
			if (_selectedCharaDatas.FindIndex((CHAR.CharaData ch) => ch.PlayerData.eCHARAID == _selectCharaData.PlayerData.eCHARAID) != -1)
			{
				SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonCharaSelectCancel, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BOOK_OFF.ToString()), _isHold: false, _is_Firework: false, "", _is_K_B_M: false, _is_Quick: false, _is_New: false, 1f, delegate
				{
					CharaSelectCansel();
				}, _is_UI: false, _is_H_M: false, _is_H_L: false);
			}
			// The returned shortcut object is stored and handed to the hold controller, so hold
			// progress shows on this shortcut.
			_DungeonStart_Shortcut = SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonDungeonStart, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_DUNGEONENTRYSOLO.ToString()), _isHold: false, _is_Firework: false, "", _is_K_B_M: true, _is_Quick: false, _is_New: true, 1f, null, _is_UI: false, _is_H_M: true, _is_H_L: false);
			_buttonDungeonStart.GetComponent<CALBETEC.UI.ButtonIndicatorHoldController>().Init(_DungeonStart_Shortcut);
		}
	}

	/// <summary>
	/// Clears and rebuilds the amulet-window shortcuts: back to the character row, open the focused
	/// slot, deck detail, and the hold-to-start shortcut.
	/// </summary>
	public void SetShortCutAmulet()
	{
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonBack, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), _isHold: false, _is_Firework: false, "", _is_K_B_M: false, _is_Quick: false, _is_New: false, 1f, delegate
		{
			ShowCharaInfo();
		}, _is_UI: false, _is_H_M: false, _is_H_L: false);
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonSubmit, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString()), _isHold: false, _is_Firework: false, "", _is_K_B_M: false, _is_Quick: false, _is_New: false, 1f, delegate
		{
			TouchAmulet();
		}, _is_UI: false, _is_H_M: false, _is_H_L: false);
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonCharaDetail_C.gameObject, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECK_DETEAIL.ToString()), _isHold: false, _is_Firework: false, "", _is_K_B_M: false, _is_Quick: false, _is_New: false, 1f, delegate
		{
			OpenDeck();
		}, _is_UI: false, _is_H_M: false, _is_H_L: false);
		_DungeonStart_Shortcut = SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonDungeonStart, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_DUNGEONENTRYSOLO.ToString()), _isHold: false, _is_Firework: false, "", _is_K_B_M: true, _is_Quick: false, _is_New: true, 1f, null, _is_UI: false, _is_H_M: true, _is_H_L: false);
		_buttonDungeonStart.GetComponent<CALBETEC.UI.ButtonIndicatorHoldController>().Init(_DungeonStart_Shortcut);
		// EntrySpot is set by CheckTutorial for TR_QUEST_003 and cleared by DungeonEntry, so the
		// start tip spotlight shows until the first entry attempt.
		if (SingletonMonoBehaviour<GameManager>.Ins.EntrySpot)
		{
			SingletonMonoBehaviour<UtilityManager>.Ins.ShowSpot(_dungeonEntrySpot, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TIPS_START_DUNGEON), _DungeonStart_Shortcut);
		}
	}

	/// <summary>
	/// With flg set, this prepares for a sub screen: it blocks input, clears the shortcuts and
	/// remembers the focused control. With flg clear, it restores input and then restores the
	/// shortcuts, focus and texts for the screen named by eSCREEN. Every opener here pairs one call
	/// of each kind.
	/// </summary>
	public void SubScreenInitialize(bool flg, COMDATA.ESCREEN eSCREEN = COMDATA.ESCREEN.CHARASELECT, bool tutorialflg = false, bool selectedlost = false)
	{
		if (flg)
		{
			SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: true);
			SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
			SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
			base.gameObject.GetComponent<CanvasGroup>().interactable = false;
			// Saved so that the CHARA_AMULET and CHARA_MULTI branches can give focus back to the
			// same control.
			_prevSelectedObj = EventSystem.current.currentSelectedGameObject;
			_textButtonDungeonStart.GetComponent<TextMeshProUGUI>().text = "";
			SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard();
			return;
		}
		SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: false);
		base.gameObject.GetComponent<CanvasGroup>().interactable = true;
		switch (eSCREEN)
		{
		// Returning to the amulet window: depth is switched back on after the general reset above,
		// and deck detail is rebound to OpenDeck.
		case COMDATA.ESCREEN.CHARA_AMULET:
			SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: true);
			SetShortCutAmulet();
			_buttonCharaDetail_C.SetCallback(delegate
			{
				OpenDeck();
			});
			// After a tutorial, focus is picked again by FocusAmulet one frame later instead of
			// reusing the saved control.
			if (tutorialflg)
			{
				StartCoroutine(FocusAmulet());
			}
			else if (_prevSelectedObj != null)
			{
				SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
				_prevSelectedObj.GetComponent<Button>().Select();
			}
			SetAmuletText();
			// After a lost slot was edited on QS_ABYSS, a warning pops up if any lost slot holds
			// an amulet.
			if (selectedlost && _selectQuest.quest.ID == QUEST.EQUESTID.QS_ABYSS && AmuletSlots.Count((AmuletData amus) => amus.LostFlg && amus.eAMULETID != AMULET.EAMULETID.AM_NONE) > 0)
			{
				SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOSTAMULET_MESSAGE), COMDATA.ETEXTTYPE.WARNING, 2f, _systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST, true, 5f);
			}
			break;
		// Returning to the character row on solo and MUGEN quests reselects the last focused
		// character.
		case COMDATA.ESCREEN.CHARASELECT:
			_buttonCharaDetail_C.button.onClick.RemoveAllListeners();
			SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard();
			SetShortCutCharaSelect();
			SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
			_selectedChara.Select();
			SetCharaSoloText();
			break;
		// Returning from the book shelf or a dialog on MULTI quests: the cut screen gets input
		// back and the previous control is refocused.
		case COMDATA.ESCREEN.CHARA_MULTI:
			SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard();
			SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: false);
			SetShortCutCharaSelect();
			if (_prevSelectedObj != null)
			{
				SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
				_prevSelectedObj.GetComponent<Button>().Select();
			}
			CutScreenCanvasContolor(true);
			SetCharaMultiText();
			break;
		}
	}

	/// <summary>
	/// Opens the focused character's details; without a focused character it does nothing. From the
	/// row, solo and MUGEN quests open the rest screen and MULTI quests open the book shelf. From
	/// the amulet window, it opens the rest screen on a preview built by PreCharaData.
	/// </summary>
	private void OpenDeck()
	{
		if (_selectCharaData == null)
		{
			return;
		}
		CharaSelectManager_recv charaSelectManager_recv = null;
		switch (CURRENTPANEL)
		{
		case ESELECTPANEL.CHARA:
		{
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, false, 0, 1f);
			SubScreenInitialize(flg: true);
			_ = EventSystem.current.currentSelectedGameObject;
			int index = _saveData.PlayableCharacters.FindIndex((CHAR.CharaData pc) => pc.PlayerData.eCHARAID == _selectCharaData.PlayerData.eCHARAID);
			switch (_selectQuest.quest.eQUESTTYPE)
			{
			case QUEST.EQUESTTYPE.SOLO:
			case QUEST.EQUESTTYPE.MUGEN:
				charaSelectManager_recv = new CharaSelectManager_recv
				{
					CharaData = _selectCharaData
				};
				OpenRest(_selectCharaData, index, delegate
				{
					SubScreenInitialize(flg: false);
				});
				break;
			case QUEST.EQUESTTYPE.MULTI:
			{
				// The book shelf is given the character's cut-scene object, which OpenBookShelf
				// stores as the button to reselect later.
				GameObject obj = SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen().GetComponent<CutSceneManager>().GetObj(_selectCharaData.PlayerData.eCHARAID);
				OpenBookShelf(_selectCharaData, index, obj);
				break;
			}
			}
			break;
		}
		case ESELECTPANEL.AMULET:
		{
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, false, 0, 1f);
			SubScreenInitialize(flg: true);
			_ = EventSystem.current.currentSelectedGameObject;
			int index = _saveData.PlayableCharacters.FindIndex((CHAR.CharaData pc) => pc.PlayerData.eCHARAID == _selectCharaData.PlayerData.eCHARAID);
			// Previews the amulet effects on a fresh copy of the character, so the rest screen
			// shows the result without changing the saved character.
			charaSelectManager_recv = new CharaSelectManager_recv
			{
				CharaData = PreCharaData(_selectCharaData)
			};
			OpenRest(charaSelectManager_recv.CharaData, index, delegate
			{
				SubScreenInitialize(flg: false, COMDATA.ESCREEN.CHARA_AMULET);
			});
			break;
		}
		}
	}

	/// <summary>
	/// Builds a fresh CharaData from the character master, applies the equipped amulets' preview
	/// effects, and then applies the first equipped amulet that carries a default ability. The
	/// ability IDs whose characters 3 and 4 are "MA" (for example "AB_MA01") are kept and added
	/// back after the swap.
	/// </summary>
	private CHAR.CharaData PreCharaData(CHAR.CharaData charaData)
	{
		bool slotcheck = false;
		CHAR.CharaData c = new CHAR.CharaData();
		CHAR.Chara chara = _charaMaster.Charas.Find((CHAR.Chara ch) => ch.ID == charaData.PlayerData.eCHARAID);
		CHAR.PlayerData playerData = new CHAR.PlayerData();
		playerData.PlayerDataInit(chara);
		c.InitPlayerStatus(playerData, charaData.ePOS, charaData.SEQ);
		InitCurrentLacrima(c);
		// The ref argument lets the amulet effect manager act on this local copy.
		SingletonMonoBehaviour<AMULET.AmuletEffectManager>.Ins.AmuletEffectPre(AmuletSlots, ref c);
		AmuletSlots.ForEach(delegate(AmuletData a)
		{
			if (a.eAMULETID != AMULET.EAMULETID.AM_NONE)
			{
				slotcheck = true;
			}
		});
		List<ABILITY.EABILITID> list = new List<ABILITY.EABILITID>();
		foreach (ABILITY.EABILITID abilityId in c.PlayerData.currentLacryma.AbilityIds)
		{
			// Substring(3, 2) needs ability enum names of at least five characters.
			if (abilityId.ToString().Substring(3, 2) == "MA")
			{
				list.Add(abilityId);
			}
		}
		if (slotcheck)
		{
			ABILITY.EABILITID eABILITID = ABILITY.EABILITID.AB_NONE;
			foreach (AmuletData item in AmuletSlots)
			{
				if (item.eAMULETID == AMULET.EAMULETID.AM_NONE)
				{
					continue;
				}
				AMULET.Amulet amulet = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((AMULET.Amulet a) => a.ID == item.eAMULETID);
				// Only the first equipped amulet with a default ability is applied, because of the
				// break at the end of this block.
				if (amulet.DEFAULT_ABILITY != ABILITY.EABILITID.AB_NONE)
				{
					c.PlayerData.currentLacryma.AbilityIds.Clear();
					SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().SetAbility(c.PlayerData.currentLacryma, amulet.DEFAULT_ABILITY);
					eABILITID = amulet.DEFAULT_ABILITY;
					int index = 0;
					ABILITY.EABILITID eABILITID2 = ABILITY.EABILITID.AB_NONE;
					// Swaps the default ability into the default matrix position. The previous
					// default's ID moves to whichever matrix held the new ability. For example,
					// default X with Y at matrix 3 becomes Y in the default position and X at
					// matrix 3. The list is then sorted by MATRIX_ID.
					for (int i = 0; i < c.PlayerData.currentLacryma.AbilityMatrices.Count; i++)
					{
						if (c.PlayerData.currentLacryma.AbilityMatrices[i].MATRIX_ID == COMDATA.CommonData.ABILITY_MATRIX_DEFAULT)
						{
							eABILITID2 = c.PlayerData.currentLacryma.AbilityMatrices[i].ID;
							index = i;
							break;
						}
					}
					c.PlayerData.currentLacryma.AbilityMatrices.RemoveAt(index);
					for (int j = 0; j < c.PlayerData.currentLacryma.AbilityMatrices.Count; j++)
					{
						if (c.PlayerData.currentLacryma.AbilityMatrices[j].ID == eABILITID)
						{
							Debug.Log("--初期アビリティ置き換え発生！:" + c.PlayerData.currentLacryma.AbilityMatrices[j].ID.ToString() + "/matrixindex = " + c.PlayerData.currentLacryma.AbilityMatrices[j].MATRIX_ID.ToString());
							c.PlayerData.currentLacryma.AbilityMatrices[j].ID = eABILITID2;
							break;
						}
					}
					ABILITY.AbilityMatrix defaultMatrix = new ABILITY.AbilityMatrix
					{
						ID = eABILITID,
						MATRIX_ID = COMDATA.CommonData.ABILITY_MATRIX_DEFAULT
					};
					c.PlayerData.currentLacryma.AbilityMatrices.Add(defaultMatrix);
					c.PlayerData.currentLacryma.AbilityMatrices.Sort((ABILITY.AbilityMatrix a, ABILITY.AbilityMatrix b) => a.MATRIX_ID - b.MATRIX_ID);
					foreach (ABILITY.EABILITID item3 in list)
					{
						c.PlayerData.currentLacryma.AbilityIds.Add(item3);
					}
					break;
				}
			}
		}
		return c;
	}

	private Button GetCharaPanelButton(CharaPanel obj)
	{
		return obj.Object.GetComponent<Button>();
	}

	/// <summary>
	/// Null-conditional lookups: a null argument gives a null Button, and callers then call Select
	/// on it.
	/// </summary>
	private Button GetButton(GameObject obj)
	{
		return obj?.GetComponent<Button>();
	}

	private Button GetButton(SelectQuest obj)
	{
		return obj?.Iconobj.GetComponent<Button>();
	}

	private Button GetButton(AmuletData slot)
	{
		return slot?.AmuletObject.GetComponent<Button>();
	}

	/// <summary>
	/// Waits 0.1 s, then, on solo and MUGEN quests, selects the first playable character as if it
	/// had been clicked.
	/// </summary>
	private IEnumerator Cocharaselect()
	{
		yield return new WaitForSeconds(0.1f);
		if (_selectQuest.quest.eQUESTTYPE == QUEST.EQUESTTYPE.SOLO || _selectQuest.quest.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
		{
			CharaSelectManager_recv charaSelectManager_recv = new CharaSelectManager_recv();
			charaSelectManager_recv.CharaData = _saveData.PlayableCharacters[0];
			charaSelectManager_recv.index = 0;
			SelectCharacter(charaSelectManager_recv);
		}
	}

	/// <summary>
	/// Needs at least one character panel.
	/// </summary>
	public void FocusChara()
	{
		CURRENTPANEL = ESELECTPANEL.CHARA;
		_charaPanel[0].Object.GetComponent<Button>().Select();
	}

	/// <summary>
	/// Waits one frame before selecting, then focuses the last slot when _selectAmuletSlot is
	/// greater than the slot count and the first slot otherwise. For example, 3 slots with
	/// _selectAmuletSlot 5 selects the slot at index 2.
	/// </summary>
	public IEnumerator FocusAmulet()
	{
		yield return null;
		CURRENTPANEL = ESELECTPANEL.AMULET;
		if (AmuletSlots.Count < _selectAmuletSlot)
		{
			AmuletSlots[AmuletSlots.Count - 1].AmuletObject.GetComponent<Button>().Select();
		}
		else
		{
			AmuletSlots[0].AmuletObject.GetComponent<Button>().Select();
		}
	}

	/// <summary>
	/// Sets the character-select texts for MULTI quests, including the amulet title, then refreshes
	/// the entry counter.
	/// </summary>
	private void SetCharaMultiText()
	{
		_textCharaSelect.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CHARASELECT_PROMPT);
		if (_charaSelectManager_In.Spflg)
		{
			_textTitleLabel.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EN_DUNGEON);
		}
		else
		{
			_textTitleLabel.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CHARASELECT_TITLE);
		}
		_textTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CS_CHARA_SELECTTITLE);
		_textAmuletTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CS_AMULET);
		TextDungeonEntry();
	}

	private void SetCharaSoloText()
	{
		_textCharaSelect.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CHARASELECT_PROMPT);
		if (_charaSelectManager_In.Spflg)
		{
			_textTitleLabel.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EN_DUNGEON);
		}
		else
		{
			_textTitleLabel.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CHARASELECT_TITLE);
		}
		_textTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CS_CHARA_SELECTTITLE);
		TextDungeonEntry();
	}

	/// <summary>
	/// With Spflg, the prompt shows the difficulty position plus one in a colored tag, which
	/// matches the slot count CreateAmuletSlot makes. For example, position 2 shows 3.
	/// </summary>
	private void SetAmuletText()
	{
		if (_charaSelectManager_In.Spflg)
		{
			StringConv stringConv = new StringConv();
			stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EN_DUNGEON_PROMPTMSG);
			stringConv.VALUE = "<color #FF0088>" + (_questDifficultyCurrent + 1) + "</color>";
			_textAmuletTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
			_textTitleLabel.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EN_DUNGEON_SELECT_TITLE);
		}
		else
		{
			_textAmuletTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULETSELECT_PROMPT);
			_textTitleLabel.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULETSELECT_TITLE);
		}
		TextDungeonEntry();
	}

	/// <summary>
	/// Shows "label n/max" only on MULTI quests, for example "… 2/3" with two of three picked;
	/// other quest types show an empty label.
	/// </summary>
	private void TextDungeonEntry()
	{
		_textButtonDungeonStart.GetComponent<TextMeshProUGUI>().text = "";
		if (_selectQuest.quest.eQUESTTYPE == QUEST.EQUESTTYPE.MULTI)
		{
			_textButtonDungeonStart.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CS_NUMBER_OF_ENTRIES) + " " + _entryNum + "/" + _entryMaxNum;
		}
	}

	/// <summary>
	/// Moves _questIndex one step forward or back. Steps outside 0 to Count−1 are logged and
	/// ignored, and the index changes only after the info panel updates.
	/// </summary>
	private void NextQuest(bool Flg)
	{
		int nextIndex = _questIndex;
		if (Flg)
		{
			nextIndex++;
		}
		else
		{
			nextIndex--;
		}
		if (nextIndex < 0 || _selectQuests.Count <= nextIndex)
		{
			Debug.Log("Index Over tempindex: " + nextIndex);
			return;
		}
		QUEST.Quest quest = _selectQuests[nextIndex].quest;
		if (quest == null)
		{
			Debug.Log("Index none");
		}
		else
		{
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true, 0, 1f);
			QuestInfoUpdate(quest);
			_questIndex = nextIndex;
		}
	}

	/// <summary>
	/// Builds the board description: the quest's description text, a blank line, then the entry
	/// count. Solo and MUGEN show 1, MULTI shows MUlTI_ENTRY_NUM, and the two HAMSTAR quests show a
	/// range such as "1-3".
	/// </summary>
	private string GetDungeonInfo(QUEST.Quest quest)
	{
		string text = "";
		text = text + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_D(COMDATA.ESTRINGTABLE.INPUT, quest.ID.ToString()) + "\n\n";
		switch (quest.eQUESTTYPE)
		{
		case QUEST.EQUESTTYPE.SOLO:
		case QUEST.EQUESTTYPE.MUGEN:
			text = text + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CS_NUMBER_OF_ENTRIES) + ": " + 1;
			break;
		case QUEST.EQUESTTYPE.MULTI:
			switch (quest.ID)
			{
			case QUEST.EQUESTID.QS_HAMSTAR_TURRO:
			case QUEST.EQUESTID.QS_HAMSTAR_GENSYU:
				text = text + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CS_NUMBER_OF_ENTRIES) + ": 1-" + quest.MUlTI_ENTRY_NUM;
				break;
			default:
				text = text + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CS_NUMBER_OF_ENTRIES) + ": " + quest.MUlTI_ENTRY_NUM;
				break;
			}
			break;
		}
		return text;
	}

	/// <summary>
	/// Lists the labels of the fields that differ between two difficulties, separated by "/", after
	/// a newline and the adjust label. For example, only HP and ATK differing gives
	/// "\nLabel:HP/ATK". It returns "" when nothing differs, and both IDs must exist in the
	/// difficulty master.
	/// </summary>
	private string GetDungeonDifficultyText(DIFF.EDEFFID DefultID, DIFF.EDEFFID CurrentID)
	{
		string result = "";
		string text = "";
		DIFF.Difficulty difficulty = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find((DIFF.Difficulty df) => df.ID == DefultID);
		DIFF.Difficulty difficulty2 = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find((DIFF.Difficulty df) => df.ID == CurrentID);
		text = "\n";
		text = text + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_ADJUST.ToString()) + ":";
		result = text;
		if (difficulty.EnemyHP != difficulty2.EnemyHP)
		{
			result = result + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_ENEMY_HP.ToString()) + "/";
		}
		if (difficulty.EnemyATK != difficulty2.EnemyATK)
		{
			result = result + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_ENEMY_ATK.ToString()) + "/";
		}
		if (difficulty.EnemyDEF != difficulty2.EnemyDEF)
		{
			result = result + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_ENEMY_DEF.ToString()) + "/";
		}
		if (difficulty.ItemBag != difficulty2.ItemBag)
		{
			result = result + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_ITEM_BAG.ToString()) + "/";
		}
		if (difficulty.Lantern != difficulty2.Lantern)
		{
			result = result + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DESCRIPTION_LANTAN.ToString()) + "/";
		}
		if (difficulty.Rest != difficulty2.Rest)
		{
			result = result + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_REST.ToString()) + "/";
		}
		if (!AreSingularListsEqual(difficulty.Singular, difficulty2.Singular))
		{
			result = result + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_SINGULAR.ToString()) + "/";
		}
		if (difficulty.ResuluBonus != difficulty2.ResuluBonus)
		{
			result = result + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_RESULUBONUS.ToString()) + "/";
		}
		// Strips the separator left by the last appended label.
		if (result.EndsWith("/"))
		{
			result = result.Substring(0, result.Length - 1);
		}
		if (result == text)
		{
			return "";
		}
		return result;
	}

	/// <summary>
	/// The comparison depends on order: the same singulars in a different order count as different.
	/// </summary>
	private bool AreSingularListsEqual(List<DIFF.Singular> list1, List<DIFF.Singular> list2)
	{
		if (list1.Count != list2.Count)
		{
			return false;
		}
		for (int i = 0; i < list1.Count; i++)
		{
			if (!AreSingularsEqual(list1[i], list2[i]))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Type and probability are always compared; the Ex value range is compared only for POWER.
	/// </summary>
	private bool AreSingularsEqual(DIFF.Singular singular1, DIFF.Singular singular2)
	{
		if (singular1.eSINGULAR != singular2.eSINGULAR)
		{
			return false;
		}
		if (singular1.Prob != singular2.Prob)
		{
			return false;
		}
		if (singular1.eSINGULAR == MAGIC.ESINGULAR.POWER)
		{
			if (singular1.MaxExValue != singular2.MaxExValue)
			{
				return false;
			}
			if (singular1.MinExValue != singular2.MinExValue)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Writes the quest's name, entry count and description into _textInfo, with fixed entry counts
	/// of 1 for solo and MUGEN and 3 for MULTI. It shows the mode panel only once the difficulty
	/// cut is in the clear record.
	/// </summary>
	private void QuestInfoUpdate(QUEST.Quest quest)
	{
		_currentifficulty = 0;
		string text = "";
		text = text + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, quest.ID.ToString()) + "\n";
		switch (quest.eQUESTTYPE)
		{
		case QUEST.EQUESTTYPE.SOLO:
		case QUEST.EQUESTTYPE.MUGEN:
			text = text + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CS_NUMBER_OF_ENTRIES) + ":" + 1 + "\n";
			break;
		case QUEST.EQUESTTYPE.MULTI:
			text = text + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CS_NUMBER_OF_ENTRIES) + ":" + 3 + "\n";
			break;
		}
		text += SingletonMonoBehaviour<UtilityManager>.Ins.GetString_D(COMDATA.ESTRINGTABLE.INPUT, quest.ID.ToString());
		_textInfo.GetComponent<TextMeshProUGUI>().text = text;
		if (_saveData.archiverecord.eCLREARCUTIDs.FindIndex((CUT.ECUTID ec) => ec == _systemVariableMaster.ScreenCharaSelect.DifficultyReleasID) != -1)
		{
			ModePanelView(quest);
		}
		else
		{
			_modePanel.SetActive(value: false);
		}
	}

	/// <summary>
	/// Returns the stored settings, or an unregistered placeholder with DF_NONE and talk skip off
	/// when none exists.
	/// </summary>
	public QuestEntryData GetquestEntryData(QUEST.EQUESTID eQUESTID)
	{
		QuestEntryData questEntryData = SingletonMonoBehaviour<QuestEntryDataManager>.Ins.GetQuestEntryData(eQUESTID);
		if (questEntryData == null)
		{
			questEntryData = new QuestEntryData();
			questEntryData.eDEFFID = DIFF.EDEFFID.DF_NONE;
			questEntryData.TalkSkip = false;
		}
		return questEntryData;
	}

	/// <summary>
	/// Shows the mode panel only if the save has a clear record for this quest, then binds its
	/// arrows to ChangeDifficulty.
	/// </summary>
	private void ModePanelView(QUEST.Quest quest)
	{
		List<ACH.ClearInfoData> list = _saveData.archiverecord.clearInfoDatas.FindAll((ACH.ClearInfoData cq) => cq.eQUESTID == quest.ID);
		if (list == null || list.Count == 0)
		{
			_modePanel.SetActive(value: false);
			return;
		}
		_modePanel.SetActive(value: true);
		_maxDifficulty = (int)list.Max((ACH.ClearInfoData cq) => cq.eDEFFID);
		_maxDifficulty = 1;
		// Caps the bound at the number of EQUESTRANK values.
		if (Enum.GetValues(typeof(QUEST.EQUESTRANK)).Length < _maxDifficulty)
		{
			_maxDifficulty = Enum.GetValues(typeof(QUEST.EQUESTRANK)).Length;
		}
		SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnButton(_dungeonModeSelectR, delegate
		{
			ChangeDifficulty(Flg: true);
		});
		SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnButton(_dungeonModeSelectL, delegate
		{
			ChangeDifficulty(Flg: false);
		});
	}

	/// <summary>
	/// One-button cycle: 0, 1, …, total, then back to 0. For example, a total of 2 steps 0→1→2→0.
	/// With nothing unlocked it only resets to the default.
	/// </summary>
	private void SerialChaangeDifficulty()
	{
		QUEST.Quest quest = _selectQuest.quest;
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
		QuestEntryData questEntryData = _questEntryDatas.Find((QuestEntryData qe) => qe.ID == quest.ID);
		if (_questDifficultyTotal == 0)
		{
			questEntryData.eDEFFID = quest.DEFAULT_DIFFICULTY;
			return;
		}
		if (_questDifficultyCurrent < _questDifficultyTotal)
		{
			_questDifficultyCurrent++;
		}
		else
		{
			_questDifficultyCurrent = 0;
		}
		string text = GetDungeonInfo(quest);
		text += MakeMessage();
		SingletonMonoBehaviour<UtilityManager>.Ins.UpdateDescriptionBoardDifficulty(_questDifficultyTotal, _questDifficultyCurrent, text);
	}

	/// <summary>
	/// Builds the difficulty part of the description and, as a side effect, stores the chosen
	/// difficulty in the quest's entry data. Position 0 stores the default and k stores
	/// quest.eDEFFIDs[k-1], so the position must not exceed that list's length.
	/// </summary>
	private string MakeMessage()
	{
		string text = "";
		QUEST.Quest quest = _selectQuest.quest;
		QuestEntryData questEntryData = _questEntryDatas.Find((QuestEntryData qe) => qe.ID == quest.ID);
		if (_questDifficultyCurrent == 0)
		{
			questEntryData.eDEFFID = quest.DEFAULT_DIFFICULTY;
		}
		else
		{
			questEntryData.eDEFFID = quest.eDEFFIDs[_questDifficultyCurrent - 1];
		}
		DIFF.EDEFFID eDEFFID = questEntryData.eDEFFID;
		// Only the description key changes here. Except on QS_LABYRINTH and QS_LABYRINTH_EN,
		// position 1 uses DF_G_EASY's text, 2 uses DF_G_NOMAL's, 3 and above use DF_G_HARD's, and
		// 0 keeps the stored difficulty.
		switch (questEntryData.ID)
		{
		default:
			switch (_questDifficultyCurrent)
			{
			case 1:
				eDEFFID = DIFF.EDEFFID.DF_G_EASY;
				break;
			case 2:
				eDEFFID = DIFF.EDEFFID.DF_G_NOMAL;
				break;
			case 0:
				break;
			default:
				eDEFFID = DIFF.EDEFFID.DF_G_HARD;
				break;
			}
			break;
		case QUEST.EQUESTID.QS_LABYRINTH:
		case QUEST.EQUESTID.QS_LABYRINTH_EN:
			break;
		}
		// The difficulty text is appended only when its string is non-empty.
		if (SingletonMonoBehaviour<UtilityManager>.Ins.GetString_D(COMDATA.ESTRINGTABLE.INPUT, eDEFFID.ToString()) != "")
		{
			text = text + Environment.NewLine + Environment.NewLine + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_D(COMDATA.ESTRINGTABLE.INPUT, eDEFFID.ToString());
		}
		switch (quest.ID)
		{
		case QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN:
			text += "\n\n<color #FF0044>";
			text = text + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_RECOMMEND_RANK.ToString()) + "</color>";
			break;
		case QUEST.EQUESTID.QS_LABYRINTH:
		case QUEST.EQUESTID.QS_GATE:
		case QUEST.EQUESTID.QS_DEEP_LABYRINTH:
		case QUEST.EQUESTID.QS_GATE_EN:
			// These four quests add the recommendation line from position 4 upward, while
			// QS_DEEP_LABYRINTH_EN, QS_ABYSS and QS_BOSSRUSH always add it.
			if (_questDifficultyCurrent >= 4)
			{
				text += "\n\n<color #FF0044>";
				text = text + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_RECOMMEND_RANK.ToString()) + "</color>";
			}
			break;
		case QUEST.EQUESTID.QS_ABYSS:
		case QUEST.EQUESTID.QS_BOSSRUSH:
			text += "\n\n<color #FF0044>";
			text = text + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_RECOMMEND_RANK.ToString()) + "</color>";
			break;
		// Shows the position plus one through the quest's format string; for example, position 0
		// shows 1.
		case QUEST.EQUESTID.QS_LABYRINTH_EN:
		{
			StringConv stringConv = new StringConv();
			stringConv.format += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EN_DUNGEON_QUEST_SUB.ToString());
			stringConv.VALUE = (_questDifficultyCurrent + 1).ToString();
			text = text + "\n\n" + SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
			break;
		}
		}
		// MUGEN quests also show the deepest floor reached on the stored difficulty.
		if (quest.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
		{
			text += "\n\n";
			text += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAXIMUM_LEVEL.ToString());
			text = text + ": " + GetDungeonLevel(quest, questEntryData.eDEFFID);
		}
		return text;
	}

	/// <summary>
	/// Bound to the mode panel arrows by ModePanelView. Steps outside 0 to _maxDifficulty are
	/// logged and the refresh is skipped.
	/// </summary>
	private void ChangeDifficulty(bool Flg)
	{
		if (Flg)
		{
			_questDifficultyCurrent++;
		}
		else
		{
			_questDifficultyCurrent--;
		}
		if (_questDifficultyCurrent < 0 || _maxDifficulty < _questDifficultyCurrent)
		{
			Debug.Log("Index Over tempindex: " + _questDifficultyCurrent);
			return;
		}
		QUEST.Quest quest = _selectQuest.quest;
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
		QuestEntryData questEntryData = _questEntryDatas.Find((QuestEntryData qe) => qe.ID == quest.ID);
		if (_questDifficultyTotal == 0)
		{
			questEntryData.eDEFFID = quest.DEFAULT_DIFFICULTY;
			return;
		}
		if (_questDifficultyCurrent < _questDifficultyTotal)
		{
			_questDifficultyCurrent++;
		}
		else
		{
			_questDifficultyCurrent = 0;
		}
		string text = GetDungeonInfo(quest);
		text += MakeMessage();
		SingletonMonoBehaviour<UtilityManager>.Ins.UpdateDescriptionBoardDifficulty(_questDifficultyTotal, _questDifficultyCurrent, text);
	}

	/// <summary>
	/// Rebuilds the amulet buttons from scratch. With Spflg there is one slot per difficulty
	/// position plus one, for example 3 slots at position 2. Otherwise there are the saved
	/// AmuletSlot slots, plus a lost slot when any acquired amulet has LOSTFLG.
	/// </summary>
	private void CreateAmuletSlot()
	{
		// Old buttons are destroyed both as panel children and through the tracked list, and
		// AmuletSlots is emptied, because SetAmuletButton appends to it.
		AmuletSlots.Clear();
		foreach (Transform item in _amuletPanel.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		foreach (GameObject amuretPanel in _amuretPanels)
		{
			UnityEngine.Object.Destroy(amuretPanel);
		}
		_amuretPanels.Clear();
		if (_charaSelectManager_In.Spflg)
		{
			for (int i = 0; i < _questDifficultyCurrent + 1; i++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(_amuletButtonPrefab);
				gameObject.transform.SetParent(_amuletPanel.transform);
				SetAmuletButton(gameObject, i);
				_amuretPanels.Add(gameObject);
			}
		}
		else
		{
			for (int j = 0; j < _saveData.AmuletSlot; j++)
			{
				GameObject amuletButton = UnityEngine.Object.Instantiate(_amuletButtonPrefab);
				amuletButton.transform.SetParent(_amuletPanel.transform);
				SetAmuletButton(amuletButton, j);
				_amuretPanels.Add(amuletButton);
			}
			// The transparent spacer only separates the lost slot visually. It is neither tracked
			// nor added to AmuletSlots, so navigation skips it.
			if (SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Count((AMULET.Amulet a) => a.LOSTFLG && _saveData.AcquiredAmulets.Contains(a.ID)) > 0)
			{
				GameObject spacer = new GameObject();
				spacer.AddComponent<Image>();
				spacer.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
				spacer.transform.SetParent(_amuletPanel.transform);
				GameObject lostAmuletButton = UnityEngine.Object.Instantiate(_amuletButtonPrefab);
				lostAmuletButton.transform.SetParent(_amuletPanel.transform);
				SetAmuletButton(lostAmuletButton, _saveData.AmuletSlot, lost: true);
				_amuretPanels.Add(lostAmuletButton);
			}
		}
		// Left and right navigation across all slots, including the lost one, wraps around.
		CALBETEC.SelectableUtility.SetHorizontalNavigation(from obj in AmuletSlots
			select GetButton(obj), CALBETEC.SelectableUtility.SelectionWrapMode.Repeat);
	}

	/// <summary>
	/// Wires a slot button: focus records the slot, click opens the amulet picker, and pointer
	/// contact selects the button. The slot number and the lost flag are captured per button.
	/// </summary>
	private void SetAmuletButton(GameObject obj, int slot, bool lost = false)
	{
		obj.GetComponent<CharaSelectAmuletSlotManager>().Initialized(slot, lost);
		obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(delegate
		{
			OnSelectAmulet(slot);
		});
		obj.GetComponent<Button>().RemoveAllAndAddListener(delegate
		{
			OpenSelectAmulet(slot, obj, lost);
		});
		SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(obj, delegate
		{
			TouchTargetAmuletSlot(obj);
		});
		// Slot numbers match list indexes, including the lost slot at AmuletSlot, which
		// SetAmuletSlot's range check relies on.
		AmuletData amuletData = new AmuletData();
		amuletData.AmuletObject = obj;
		amuletData.Slot = slot;
		amuletData.LostFlg = lost;
		AmuletSlots.Add(amuletData);
	}

	/// <summary>
	/// Needs a slot with this number in AmuletSlots.
	/// </summary>
	private void OnSelectAmulet(int slot)
	{
		_selectAmuletSlot = slot;
		GetCustomButton(AmuletSlots.Find((AmuletData am) => am.Slot == _selectAmuletSlot).AmuletObject).SetPointer();
	}

	private void TouchTargetAmuletSlot(GameObject obj)
	{
		GetButton(obj).Select();
	}

	/// <summary>
	/// Submit shortcut; opens the picker for the focused slot.
	/// </summary>
	private void TouchAmulet()
	{
		if (_selectAmuletSlot == -1)
		{
			Debug.Log("アミュレットが未選択");
			return;
		}
		OpenSelectAmulet(_selectAmuletSlot, AmuletSlots.Find((AmuletData am) => am.Slot == _selectAmuletSlot).AmuletObject);
	}

	/// <summary>
	/// Opens the amulet picker for one slot. It passes the slot's current amulet, the party, the
	/// lead character and the quest type, and returns to the amulet window when the picker ends.
	/// </summary>
	private void OpenSelectAmulet(int slot, GameObject obj, bool lost = false)
	{
		SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
		AmuletSelectManager_In amuletSelectManager_In = new AmuletSelectManager_In();
		amuletSelectManager_In.eVIEW_MODE = RestManager.EVIEW_MODE.SELECTED_MODE;
		amuletSelectManager_In.AmuletID = obj.GetComponent<CharaSelectAmuletSlotManager>().ID;
		amuletSelectManager_In.slot = slot;
		amuletSelectManager_In.SelectedCharaDatas = _selectedCharaDatas;
		// Needs a non-empty party. On solo and MUGEN quests, focusing a character already added it
		// through CharaPopPush.
		amuletSelectManager_In.eCHARAID = _selectedCharaDatas[0].PlayerData.eCHARAID;
		amuletSelectManager_In.eQUESTTYPE = _selectQuest.quest.eQUESTTYPE;
		amuletSelectManager_In.Spflg = _charaSelectManager_In.Spflg;
		amuletSelectManager_In.LostFlg = lost;
		_buttonCharaDetail_C.SetCallback(delegate
		{
			OpenDeck();
		});
		SubScreenInitialize(flg: true);
		// Passing the lost flag lets SubScreenInitialize show the lost-amulet warning after a lost
		// slot was edited.
		amuletSelectManager_In.EndEvent.AddListener(delegate
		{
			SubScreenInitialize(flg: false, COMDATA.ESCREEN.CHARA_AMULET, tutorialflg: false, lost);
		});
		_gameManager.OpenmuletSelectScreen(amuletSelectManager_In);
	}

	/// <summary>
	/// Empties every slot, then fills them from the saved entry for this quest and character.
	/// Without a saved entry, Spflg leaves the slots empty, and otherwise the character's default
	/// amulets from the master are placed in order.
	/// </summary>
	private void LoadAmuletSlot(CHAR.PlayerData playerData)
	{
		CleanAmuletSlot();
		EntryDungeonData entryDungeonData = _saveData.EntryDungeonDatas.Find((EntryDungeonData et) => et.qUESTID == _selectQuest.quest.ID && et.eCHARAID == playerData.eCHARAID);
		if (entryDungeonData == null)
		{
			if (_charaSelectManager_In.Spflg)
			{
				return;
			}
			// Defaults beyond the last slot are rejected by SetAmuletSlot's range check and
			// logged.
			int defaultSlot = 0;
			foreach (AMULET.EAMULETID eAMULETID in _charaMaster.Charas.Find((CHAR.Chara ch) => ch.ID == playerData.eCHARAID).EAMULETIDs)
			{
				AMULET.EAMULETID playerAmulet = eAMULETID;
				AMULET.Amulet aMULET = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((AMULET.Amulet am) => am.ID == playerAmulet);
				SetAmuletSlot(defaultSlot, aMULET, removeFlg: false);
				defaultSlot++;
			}
			return;
		}
		int savedSlot = 0;
		foreach (AMULET.EAMULETID eAMULETID2 in new List<AMULET.EAMULETID>(entryDungeonData.eAMULETIDs))
		{
			AMULET.EAMULETID playerAmulet = eAMULETID2;
			AMULET.Amulet aMULET2 = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((AMULET.Amulet am) => am.ID == playerAmulet);
			// ENFLG amulets are restored only for QS_LABYRINTH_EN, and only they are restored
			// there. Lost amulets are never restored. savedSlot counts placed amulets only, so the rest
			// close up: saved [A, lost L, B] fills slots 0 and 1.
			if (_selectQuest.quest.ID == QUEST.EQUESTID.QS_LABYRINTH_EN)
			{
				if (!aMULET2.ENFLG)
				{
					continue;
				}
			}
			else if (aMULET2.ENFLG)
			{
				continue;
			}
			if (!aMULET2.LOSTFLG)
			{
				SetAmuletSlot(savedSlot, aMULET2, removeFlg: false);
				savedSlot++;
			}
		}
	}

	/// <summary>
	/// Empties every slot. No character is passed, so the saved amulet lists are left untouched.
	/// </summary>
	private void CleanAmuletSlot()
	{
		foreach (AmuletData amuletSlot in AmuletSlots)
		{
			AmuletData amulet = AmuletSlots.Find((AmuletData am) => am.eAMULETID == amuletSlot.eAMULETID);
			AMULET.Amulet amulet2 = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((AMULET.Amulet am) => am.ID == amuletSlot.eAMULETID);
			SetAmuletSlot(amulet.Slot, amulet2, removeFlg: true);
		}
	}

	/// <summary>
	/// Places an amulet into a slot, or empties the slot when removeFlg is set. It first empties
	/// the target slot and any other slot holding the same amulet, so each amulet occupies at most
	/// one slot. With a character ID, the saved character's amulet list gains or loses the amulet
	/// as well.
	/// </summary>
	public void SetAmuletSlot(int slot, AMULET.Amulet amulet, bool removeFlg, CHAR.ECHARAID eCHARAID = CHAR.ECHARAID.CH_None)
	{
		// Valid slots run from 0 to Count−1; anything else is logged and ignored.
		if (slot < 0 || AmuletSlots.Count < slot + 1)
		{
			Debug.Log("System Error: " + slot);
			return;
		}
		AmuletData am = AmuletSlots.Find((AmuletData amus) => amus.Slot == slot);
		string formatted = "";
		if (removeFlg)
		{
			if (eCHARAID != CHAR.ECHARAID.CH_None)
			{
				_saveData.PlayableCharacters.Find((CHAR.CharaData cd) => cd.PlayerData.eCHARAID == eCHARAID).PlayerData.EAMULETIDs.RemoveAll((AMULET.EAMULETID em) => em == am.eAMULETID);
			}
			am.eAMULETID = AMULET.EAMULETID.AM_NONE;
			am.AmuletObject.GetComponent<CharaSelectAmuletSlotManager>().SetAmulet(null, AMULET.EAMULETID.AM_NONE, formatted);
			return;
		}
		// The recursive calls use removeFlg, which returns before this point, so the recursion is
		// one level deep.
		if (AmuletSlots.FindIndex((AmuletData a) => a.Slot == slot) != -1)
		{
			AmuletData amuletData2 = AmuletSlots.Find((AmuletData l) => l.Slot == slot);
			SetAmuletSlot(amuletData2.Slot, amulet, removeFlg: true, eCHARAID);
		}
		if (AmuletSlots.FindIndex((AmuletData n) => n.eAMULETID == amulet.ID) != -1)
		{
			AmuletData amuletData3 = AmuletSlots.Find((AmuletData o) => o.eAMULETID == amulet.ID);
			SetAmuletSlot(amuletData3.Slot, amulet, removeFlg: true, eCHARAID);
		}
		formatted = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(amulet);
		am.Slot = slot;
		am.eAMULETID = amulet.ID;
		bool MagicChangeFlg = false;
		Sprite SPRITE_ICONMagicChangeA = null;
		Sprite SPRITE_ICONMagicChangeB = null;
		Sprite ICON = amulet.ICON;
		// A magic-change amulet without its own icon takes the icons of the magic it changes to,
		// with icon B only when that magic has one.
		if (amulet.AMULETVALUES != null && amulet.ICON == null && amulet.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.MAGIC_CHANGE && amulet.AMULETVALUES[0].MagicChange != null)
		{
			MagicChangeFlg = true;
			SPRITE_ICONMagicChangeA = (ICON = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find((MAGIC.Magic m) => m.ID == amulet.AMULETVALUES[0].MagicChange.ChangeMagic).SPRITE_ICONA);
			if (SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find((MAGIC.Magic m) => m.ID == amulet.AMULETVALUES[0].MagicChange.ChangeMagic).SPRITE_ICONB != null)
			{
				SPRITE_ICONMagicChangeB = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find((MAGIC.Magic m) => m.ID == amulet.AMULETVALUES[0].MagicChange.ChangeMagic).SPRITE_ICONB;
			}
		}
		bool smallobj = false;
		// && binds tighter than ||, so this reads as (SKILL_ADD and LOSTFLG and no icon) or
		// EXCard. It needs AMULETVALUES to have at least one entry.
		if (amulet.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.SKILL_ADD && amulet.LOSTFLG && amulet.ICON == null || amulet.AMULETVALUES[0].EXCard)
		{
			smallobj = true;
		}
		am.AmuletObject.GetComponent<CharaSelectAmuletSlotManager>().SetAmulet(ICON, amulet.ID, formatted, MagicChangeFlg, SPRITE_ICONMagicChangeA, SPRITE_ICONMagicChangeB, smallobj);
		if (eCHARAID != CHAR.ECHARAID.CH_None)
		{
			_saveData.PlayableCharacters.Find((CHAR.CharaData cd) => cd.PlayerData.eCHARAID == eCHARAID).PlayerData.EAMULETIDs.Add(am.eAMULETID);
		}
	}

	/// <summary>
	/// Returns null when no slot has that number.
	/// </summary>
	public AmuletData GetAmuletData(int slot)
	{
		return AmuletSlots.Find((AmuletData amus) => amus.Slot == slot);
	}

	/// <summary>
	/// Prepares each playable character's current data and wires its cut-scene object as a
	/// selectable panel. The index passed is the position in the list, which OpenRest,
	/// OpenBookShelf and ReturnBookShelf use.
	/// </summary>
	private void CreateChara(List<CHAR.CharaData> charaDatas)
	{
		_charaPanel.Clear();
		GameObject cutScreen = SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen();
		int index = 0;
		foreach (CHAR.CharaData charaData in charaDatas)
		{
			InitCurrentLacrima(charaData);
			GameObject cObject = cutScreen.GetComponent<CutSceneManager>().GetObj(charaData.PlayerData.eCHARAID);
			SetCharaButton(cObject, charaData, index);
			CharaPanel item = new CharaPanel
			{
				Object = cObject,
				ECHARAID = charaData.PlayerData.eCHARAID
			};
			index++;
			_charaPanel.Add(item);
		}
	}

	private CustomButton GetCustomButton(GameObject obj)
	{
		return obj.GetComponent<CustomButton>();
	}

	private Button GetButton(Button obj)
	{
		return obj.GetComponent<Button>();
	}

	/// <summary>
	/// Focus updates the selection through TouchChara. A click on solo and MUGEN quests goes to the
	/// amulet window through SelectCharacter, and on MULTI quests it opens the book shelf.
	/// </summary>
	private void SetCharaButton(GameObject obj, CHAR.CharaData C, int index)
	{
		GetButton(obj).enabled = true;
		GameObject cutScreen = SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen();
		GameObject chara = cutScreen.GetComponent<CutSceneManager>().GetObj(C.PlayerData.eCHARAID);
		obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(delegate
		{
			TouchChara(chara, C, obj);
		});
		// Reads _selectQuest, so CharaSelectInit must set it before CreateChara runs.
		switch (_selectQuest.quest.eQUESTTYPE)
		{
		case QUEST.EQUESTTYPE.SOLO:
		case QUEST.EQUESTTYPE.MUGEN:
		{
			CharaSelectManager_recv selectManager_Recv = new CharaSelectManager_recv
			{
				CharaData = C,
				index = index
			};
			selectManager_Recv.EndEvent.AddListener(delegate
			{
				SubScreenInitialize(flg: false);
			});
			obj.GetComponent<Button>().RemoveAllAndAddListener(delegate
			{
				SelectCharacter(selectManager_Recv);
			});
			break;
		}
		case QUEST.EQUESTTYPE.MULTI:
			obj.GetComponent<Button>().RemoveAllAndAddListener(delegate
			{
				OpenBookShelf(C, index, obj);
			});
			break;
		}
	}

	/// <summary>
	/// Submit shortcut on the character row: does the same thing as clicking the focused character;
	/// without a focused character it logs and returns.
	/// </summary>
	private void TouchCharaSelect()
	{
		if (_selectCharaData == null)
		{
			Debug.Log("キャラが選択されていません");
			return;
		}
		switch (_selectQuest.quest.eQUESTTYPE)
		{
		case QUEST.EQUESTTYPE.SOLO:
		case QUEST.EQUESTTYPE.MUGEN:
		{
			CharaSelectManager_recv charaSelectManager_recv = new CharaSelectManager_recv();
			charaSelectManager_recv.CharaData = _selectCharaData;
			charaSelectManager_recv.index = _selectCharaIndex;
			charaSelectManager_recv.EndEvent.AddListener(delegate
			{
				SubScreenInitialize(flg: false);
			});
			SelectCharacter(charaSelectManager_recv);
			break;
		}
		case QUEST.EQUESTTYPE.MULTI:
			OpenBookShelf(_selectCharaData, _selectCharaIndex, _charaPanel.Find((CharaPanel cp) => cp.ECHARAID == _selectCharaData.PlayerData.eCHARAID).Object);
			break;
		}
	}

	/// <summary>
	/// Returns the world position of the object tagged with the character ID's name, or
	/// Vector3.zero when none exists.
	/// </summary>
	private Vector3 GetCharaPos(CHAR.ECHARAID eCHARAID)
	{
		Vector3 result = Vector3.zero;
		if (GameObject.FindWithTag(eCHARAID.ToString()) != null)
		{
			result = GameObject.FindWithTag(eCHARAID.ToString()).GetComponent<Transform>().position;
		}
		return result;
	}

	/// <summary>
	/// Rebuilds a character's current data from the master before selection. It removes a lost-flag
	/// amulet from both this data and the saved character, keeps the remaining amulets across
	/// PlayerDataInit, rebuilds the ability matrix, sets the first level-0 ability when Spflg is
	/// clear, and recomputes the status.
	/// </summary>
	private void InitCurrentLacrima(CHAR.CharaData charaData)
	{
		CHAR.ECHARAID eCHARAID = charaData.PlayerData.eCHARAID;
		CHAR.Chara chara = _charaMaster.Charas.Find((CHAR.Chara ch) => ch.ID == eCHARAID);
		AMULET.EAMULETID clearlost = AMULET.EAMULETID.AM_NONE;
		// For example, amulets [A, L] where L has LOSTFLG leave [A] here and in the saved
		// character.
		foreach (AMULET.EAMULETID eAMULETID in charaData.PlayerData.EAMULETIDs)
		{
			AMULET.EAMULETID playerAmulet = eAMULETID;
			if (SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Count((AMULET.Amulet a) => a.ID == playerAmulet && a.LOSTFLG) > 0)
			{
				clearlost = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((AMULET.Amulet a) => a.ID == playerAmulet && a.LOSTFLG).ID;
			}
		}
		if (clearlost != AMULET.EAMULETID.AM_NONE)
		{
			charaData.PlayerData.EAMULETIDs.RemoveAll((AMULET.EAMULETID e) => e == clearlost);
			_saveData.PlayableCharacters.Find((CHAR.CharaData p) => p.PlayerData.eCHARAID == charaData.PlayerData.eCHARAID).PlayerData.EAMULETIDs.RemoveAll((AMULET.EAMULETID ea) => ea == clearlost);
		}
		// The amulet list is copied before PlayerDataInit and written back after it, so the reinit
		// does not change it.
		List<AMULET.EAMULETID> list = new List<AMULET.EAMULETID>(charaData.PlayerData.EAMULETIDs);
		charaData.PlayerData.currentLacryma = new MemoryLacryma();
		charaData.PlayerData.PlayerDataInit(chara);
		charaData.PlayerData.EAMULETIDs.Clear();
		charaData.PlayerData.EAMULETIDs.AddRange(list);
		charaData.PlayerData.MakeAbilityMatrix(chara, _charaSelectManager_In.Spflg);
		ABILITY.EABILITID eABILITID = ABILITY.EABILITID.AB_NONE;
		// Picks the first of the character's master abilities whose level is 0; each ID must exist
		// in the ability master.
		foreach (ABILITY.EABILITID aid in SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find((CHAR.Chara c) => c.ID == charaData.PlayerData.eCHARAID).eABILITIEs)
		{
			if (SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find((ABILITY.Ability ab) => ab.ID == aid).LV == 0)
			{
				eABILITID = aid;
				break;
			}
		}
		if (eABILITID != ABILITY.EABILITID.AB_NONE && !_charaSelectManager_In.Spflg)
		{
			SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().SetAbility(charaData.PlayerData.currentLacryma, eABILITID);
		}
		charaData.InitPlayerStatus(charaData.PlayerData, charaData.ePOS, charaData.SEQ);
	}

	/// <summary>
	/// Checks the choices in order before entering: an empty party shows a warning; with Spflg, any
	/// empty slot shows an error; a MULTI party below its maximum shows a dialog, except on the two
	/// HAMSTAR quests. Otherwise bookmark amulets send the flow through SelectBookMark, and all
	/// other cases go straight to Entry.
	/// </summary>
	private void DungeonEntry()
	{
		Debug.Log("test_call DungeonEntry()");
		// Cleared first, so the start-tip spotlight does not return even when a check below fails.
		SingletonMonoBehaviour<GameManager>.Ins.EntrySpot = false;
		if (_entryNum == 0)
		{
			SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CS_SYSTEM_MSG_WARNING_NO_ENTRY), COMDATA.ETEXTTYPE.WARNING, 2f, _systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST, true, 0f);
			return;
		}
		if (_charaSelectManager_In.Spflg)
		{
			bool hasEmptySlot = false;
			foreach (AmuletData amuletSlot in AmuletSlots)
			{
				if (amuletSlot.eAMULETID == AMULET.EAMULETID.AM_NONE)
				{
					hasEmptySlot = true;
					break;
				}
			}
			if (hasEmptySlot)
			{
				SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EN_DUNGEON_ERROR_MSG), COMDATA.ETEXTTYPE.WARNING, 2f, _systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST, true, 0f);
				return;
			}
		}
		if (_selectQuest.quest.eQUESTTYPE == QUEST.EQUESTTYPE.MULTI && _selectQuest.quest.ID != QUEST.EQUESTID.QS_HAMSTAR_TURRO && _selectQuest.quest.ID != QUEST.EQUESTID.QS_HAMSTAR_GENSYU && _entryNum < _entryMaxNum)
		{
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ERROR, true, 0, 1f);
			SubScreenInitialize(flg: true);
			UnityEvent unityEvent = new UnityEvent();
			UnityEvent unityEvent2 = new UnityEvent();
			unityEvent2.AddListener(delegate
			{
				SubScreenInitialize(flg: false, COMDATA.ESCREEN.CHARA_MULTI, tutorialflg: true);
			});
			StringConv stringConv = new StringConv();
			stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MESSAGE_ENTRY_NUM);
			// Number still missing; for example, a maximum of 3 with 1 entered shows 2. Closing
			// the dialog returns to the character row.
			stringConv.VALUE = (_entryMaxNum - _entryNum).ToString();
			string msg = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
			SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(msg, unityEvent, ReverseFlg: false, unityEvent2);
			return;
		}
		bmskill = false;
		bmcard = false;
		if (AmuletSlots.FindIndex((AmuletData ams) => ams.eAMULETID == AMULET.EAMULETID.AM_MEMORY_BM) != -1)
		{
			bmskill = true;
		}
		if (AmuletSlots.FindIndex((AmuletData ams) => ams.eAMULETID == AMULET.EAMULETID.AM_MEMORY_BM_CARD) != -1)
		{
			bmcard = true;
		}
		if (bmskill || bmcard)
		{
			SelectBookMark();
		}
		else
		{
			Entry();
		}
	}

	/// <summary>
	/// Opens the book shelf in bookmark mode for the lead character. bookmarkindex is reset to -1
	/// first, so ApplyAmuletEffect copies from a memory only if the shelf sets an index. OK
	/// continues to Entry, and ending returns to the amulet window.
	/// </summary>
	private void SelectBookMark()
	{
		_selectedCharaDatas[0].bookmarkindex = -1;
		UnityEvent unityEvent = new UnityEvent();
		unityEvent.AddListener(delegate
		{
			SubScreenInitialize(flg: false, COMDATA.ESCREEN.CHARA_AMULET);
		});
		UnityEvent unityEvent2 = new UnityEvent();
		unityEvent2.AddListener(delegate
		{
			Entry();
		});
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
		BookShelfManager_in bookShelfManager_in = new BookShelfManager_in();
		bookShelfManager_in.BM_skill = bmskill;
		bookShelfManager_in.BM_card = bmcard;
		new CharaSelectManager_recv().CharaData = _selectedCharaDatas[0];
		bookShelfManager_in.EBook = EBookShelfMode.BOOKMARK;
		bookShelfManager_in.endEvent = unityEvent;
		bookShelfManager_in.okEvent = unityEvent2;
		bookShelfManager_in.GrowCharaData = _selectedCharaDatas[0];
		bookShelfManager_in.charaSelectManager = base.gameObject.GetComponent<CharaSelectManager>();
		SubScreenInitialize(flg: true);
		SingletonMonoBehaviour<GameManager>.Ins.OpenBookShelfScreen(bookShelfManager_in);
	}

	/// <summary>
	/// Commits the choices and switches to the dungeon. It applies amulet effects on solo and MUGEN
	/// quests, copies lacryma data on MULTI quests, saves the filled amulets and the party, builds
	/// the dungeon input from the quest's entry data, and swaps the screens.
	/// </summary>
	private void Entry()
	{
		SingletonMonoBehaviour<GameManager>.Ins.ClearPoolScreen();
		SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: false);
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.DUNGEON_ENTRY, true, 0, 1f);
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.DUNGEON_ENTRY, false, 0, 1f);
		SingletonMonoBehaviour<UtilityManager>.Ins.CharaInit(_selectedCharaDatas);
		switch (_selectQuest.quest.eQUESTTYPE)
		{
		case QUEST.EQUESTTYPE.SOLO:
		case QUEST.EQUESTTYPE.MUGEN:
			ApplyAmuletEffect();
			break;
		case QUEST.EQUESTTYPE.MULTI:
			// Each member's current lacryma, magic list and magic ID list are replaced by the
			// results of their Clone methods before the party is saved.
			foreach (CHAR.CharaData selectedCharaData in _selectedCharaDatas)
			{
				selectedCharaData.PlayerData.currentLacryma = selectedCharaData.PlayerData.currentLacryma.Clone();
				selectedCharaData.PlayerData.currentLacryma.MagicList = selectedCharaData.PlayerData.currentLacryma.MagicSlotDataClone();
				selectedCharaData.PlayerData.currentLacryma.EMAGICIDs = selectedCharaData.PlayerData.currentLacryma.EMAGICIDClone();
			}
			break;
		}
		_saveData.currentAmulet.Clear();
		// Filled slots are renumbered without gaps as they are saved. For example, [A, empty, B]
		// saves A as slot 0 and B as slot 1, which also changes those AmuletData objects.
		int slotno = 0;
		AmuletSlots.ForEach(delegate(AmuletData am)
		{
			if (am.eAMULETID != AMULET.EAMULETID.AM_NONE)
			{
				am.Slot = slotno;
				_saveData.currentAmulet.Add(am);
				slotno++;
			}
		});
		_saveData.charaDatas = _selectedCharaDatas;
		QUEST.Quest quest = _selectQuest.quest;
		QuestEntryData questEntryData = _questEntryDatas.Find((QuestEntryData qe) => qe.ID == _selectQuest.quest.ID);
		// Difficulty and talk skip come from the quest's entry data, as last written by
		// MakeMessage and TouchTalkSkipButton.
		DUNGEON.DungeonManager_In dungeonManager_In = new DUNGEON.DungeonManager_In();
		dungeonManager_In.eQUESTID = _selectQuest.quest.ID;
		dungeonManager_In.eDEFFID = questEntryData.eDEFFID;
		dungeonManager_In.startfloor = quest.StartFloor;
		dungeonManager_In.talkSkipFlg = questEntryData.TalkSkip;
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
		SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointerMain();
		SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard();
		_gameManager.CloseCutScreen();
		_gameManager.OpenBDUIScreen();
		_gameManager.OpenDungeonScreen(dungeonManager_In);
		_gameManager.CloseCharaSelectScreen();
	}

	/// <summary>
	/// Final amulet processing for the solo lead. A bookmark amulet replaces the ability matrices
	/// with copies from the bookmarked memory; a bookmark card amulet replaces the non-ex magic and
	/// the magic IDs. If any amulet is equipped and AM_MEMORY_BM is not, the first amulet with a
	/// default ability is swapped in the same way as in PreCharaData.
	/// </summary>
	private void ApplyAmuletEffect()
	{
		bool slotcheck = false;
		bool bookmark = false;
		bool bookmark_card = false;
		AmuletSlots.ForEach(delegate(AmuletData a)
		{
			if (a.eAMULETID != AMULET.EAMULETID.AM_NONE)
			{
				slotcheck = true;
			}
			if (a.eAMULETID == AMULET.EAMULETID.AM_MEMORY_BM)
			{
				bookmark = true;
			}
			if (a.eAMULETID == AMULET.EAMULETID.AM_MEMORY_BM_CARD)
			{
				bookmark_card = true;
			}
		});
		if (bookmark && _selectedCharaDatas[0].bookmarkindex != -1)
		{
			_selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices.Clear();
			if (_selectedCharaDatas[0].PlayerData.memoryLacrymas.Find((MemoryLacryma l) => l.slotNo == _selectedCharaDatas[0].bookmarkindex) != null)
			{
				foreach (ABILITY.AbilityMatrix abilityMatrix in _selectedCharaDatas[0].PlayerData.memoryLacrymas.Find((MemoryLacryma l) => l.slotNo == _selectedCharaDatas[0].bookmarkindex).AbilityMatrices)
				{
					ABILITY.AbilityMatrix item = new ABILITY.AbilityMatrix
					{
						ID = abilityMatrix.ID,
						MATRIX_ID = abilityMatrix.MATRIX_ID
					};
					_selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices.Add(item);
				}
			}
		}
		if (bookmark_card && _selectedCharaDatas[0].bookmarkindex != -1)
		{
			_selectedCharaDatas[0].PlayerData.currentLacryma.MagicList.Clear();
			_selectedCharaDatas[0].PlayerData.currentLacryma.EMAGICIDs.Clear();
			if (_selectedCharaDatas[0].PlayerData.memoryLacrymas.Find((MemoryLacryma l) => l.slotNo == _selectedCharaDatas[0].bookmarkindex) != null)
			{
				foreach (MAGIC.MagicSlotData magic in _selectedCharaDatas[0].PlayerData.memoryLacrymas.Find((MemoryLacryma l) => l.slotNo == _selectedCharaDatas[0].bookmarkindex).MagicList)
				{
					// Ex magic is left out, and each copied slot gets a new ExMagic.
					if (!magic.ex)
					{
						MAGIC.MagicSlotData magicSlot = new MAGIC.MagicSlotData
						{
							EMAGICID = magic.EMAGICID,
							ExMagic = new MAGIC.ExMagic(),
							UID = magic.UID
						};
						_selectedCharaDatas[0].PlayerData.currentLacryma.MagicList.Add(magicSlot);
					}
				}
				foreach (MAGIC.EMAGICID emagicid in _selectedCharaDatas[0].PlayerData.memoryLacrymas.Find((MemoryLacryma l) => l.slotNo == _selectedCharaDatas[0].bookmarkindex).EMAGICIDs)
				{
					_selectedCharaDatas[0].PlayerData.currentLacryma.EMAGICIDs.Add(emagicid);
				}
			}
		}
		if (!slotcheck || bookmark)
		{
			return;
		}
		ABILITY.EABILITID eABILITID = ABILITY.EABILITID.AB_NONE;
		foreach (AmuletData item3 in AmuletSlots)
		{
			AMULET.Amulet amulet = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((AMULET.Amulet a) => a.ID == item3.eAMULETID);
			// The AM_NONE check comes first, so the master lookup result is read only for real
			// amulets, which must exist in the master.
			if (item3.eAMULETID == AMULET.EAMULETID.AM_NONE || amulet.DEFAULT_ABILITY == ABILITY.EABILITID.AB_NONE)
			{
				continue;
			}
			_selectedCharaDatas[0].PlayerData.currentLacryma.AbilityIds.Clear();
			SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().SetAbility(_selectedCharaDatas[0].PlayerData.currentLacryma, amulet.DEFAULT_ABILITY);
			eABILITID = amulet.DEFAULT_ABILITY;
			int index = 0;
			ABILITY.EABILITID eABILITID2 = ABILITY.EABILITID.AB_NONE;
			for (int i = 0; i < _selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices.Count; i++)
			{
				if (_selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices[i].MATRIX_ID == COMDATA.CommonData.ABILITY_MATRIX_DEFAULT)
				{
					eABILITID2 = _selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices[i].ID;
					index = i;
					break;
				}
			}
			// Same swap as PreCharaData: the previous default ID moves to the matrix that held the
			// new ability, and the new ability takes the default position.
			_selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices.RemoveAt(index);
			for (int j = 0; j < _selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices.Count; j++)
			{
				if (_selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices[j].ID == eABILITID)
				{
					Debug.Log("--初期アビリティ置き換え発生！:" + _selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices[j].ID.ToString() + "/matrixindex = " + _selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices[j].MATRIX_ID.ToString());
					_selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices[j].ID = eABILITID2;
					break;
				}
			}
			ABILITY.AbilityMatrix defaultMatrix = new ABILITY.AbilityMatrix
			{
				ID = eABILITID,
				MATRIX_ID = COMDATA.CommonData.ABILITY_MATRIX_DEFAULT
			};
			_selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices.Add(defaultMatrix);
			_selectedCharaDatas[0].PlayerData.currentLacryma.AbilityMatrices.Sort((ABILITY.AbilityMatrix a, ABILITY.AbilityMatrix b) => a.MATRIX_ID - b.MATRIX_ID);
			break;
		}
	}

	/// <summary>
	/// Turns interaction and raycasts on the cut-screen canvas on or off together.
	/// </summary>
	private void CutScreenCanvasContolor(bool Flg)
	{
		GameObject cutScreen = SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen();
		GetCanvasGroup(cutScreen).interactable = Flg;
		GetCanvasGroup(cutScreen).blocksRaycasts = Flg;
	}

	/// <summary>
	/// Back from the character row to the board: this canvas takes input again, the progress
	/// subscriptions and shortcuts are dropped, both difficulty arrows work again, and
	/// ShowDungeonInfo(back) refocuses the quest.
	/// </summary>
	private void TouchQuestSelectBack()
	{
		SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard();
		CutScreenCanvasContolor(false);
		GetCanvasGroup(base.gameObject).blocksRaycasts = true;
		_textButtonDungeonStart.GetComponent<TextMeshProUGUI>().text = "";
		foreach (IDisposable disposable in _disposables)
		{
			disposable.Dispose();
		}
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL, true, 0, 1f);
		GetCanvasGroup(_buttonDifficultyRight.gameObject).interactable = true;
		GetCanvasGroup(_buttonDifficultyLeft.gameObject).interactable = true;
		_characterSelect.SetActive(value: false);
		ShowDungeonInfo(back: true);
	}

	/// <summary>
	/// Leaves the screen. The caller's EndEvent runs before the camera returns to the guild and the
	/// screen closes.
	/// </summary>
	private void TouchBack()
	{
		SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard();
		SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: false);
		SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL, true, 0, 1f);
		if (_charaSelectManager_In.EndEvent != null)
		{
			_charaSelectManager_In.EndEvent.Invoke();
		}
		SingletonMonoBehaviour<BattleCameraManager>.Ins.BackGuild();
		SingletonMonoBehaviour<GameManager>.Ins.CloseCharaSelectScreen();
	}

	/// <summary>
	/// RIGHT by default; only the five IDs in the second case group get LEFT.
	/// </summary>
	private ENAMEBOARD GetNameboardLR(CHAR.ECHARAID eCHARAID)
	{
		ENAMEBOARD result = ENAMEBOARD.RIGHT;
		switch (eCHARAID)
		{
		case CHAR.ECHARAID.CH_Natsu:
		case CHAR.ECHARAID.CH_Erza:
		case CHAR.ECHARAID.CH_Wendy:
		case CHAR.ECHARAID.CH_Laxus:
		case CHAR.ECHARAID.CH_Mirajane:
			result = ENAMEBOARD.RIGHT;
			break;
		case CHAR.ECHARAID.CH_Lucy:
		case CHAR.ECHARAID.CH_Gray:
		case CHAR.ECHARAID.CH_Gildarts:
		case CHAR.ECHARAID.CH_Jubia:
		case CHAR.ECHARAID.CH_Gajil:
			result = ENAMEBOARD.LEFT;
			break;
		}
		return result;
	}

	/// <summary>
	/// Runs when a character panel takes focus. On solo and MUGEN quests, focusing alone replaces
	/// the single party member through CharaPopPush; for example, focusing A then B leaves [B]. It
	/// then zooms the camera, rebuilds the shortcuts and briefly locks the panels.
	/// </summary>
	private void TouchChara(GameObject obj, CHAR.CharaData C, GameObject btn)
	{
		_selectedChara = btn.GetComponent<Button>();
		GetCustomButton(obj).SetPointer();
		_selectCharaData = C;
		SingletonMonoBehaviour<UtilityManager>.Ins.SetNameBoard(C.PlayerData.eCHARAID, GetNameboardLR(C.PlayerData.eCHARAID), ENEMY.EENEMYID.EN_ID000, ENAMEBOARDTYPE.CHARA, 0f, 0f);
		Debug.Log("キャラ選択解除:" + _selectCharaData.PlayerData.eCHARAID);
		switch (_selectQuest.quest.eQUESTTYPE)
		{
		case QUEST.EQUESTTYPE.SOLO:
		case QUEST.EQUESTTYPE.MUGEN:
			CharaPopPush(C);
			break;
		}
		SingletonMonoBehaviour<BattleCameraManager>.Ins.AddZoomCameraTargetOne(obj, new CUT.ProCameraData
		{
			ZoomDuration = 0.1f,
			ZoomOffsetY = 0.125f,
			ZoomRate = 148f
		});
		SetShortCutCharaSelect();
		// Every panel stops taking input for 0.1 s and is then re-enabled.
		StartCoroutine(CoAccessControl());
	}

	private IEnumerator CoAccessControl()
	{
		foreach (CharaPanel item in _charaPanel)
		{
			GetCanvasGroup(item.Object).interactable = false;
		}
		yield return new WaitForSeconds(0.1f);
		foreach (CharaPanel item2 in _charaPanel)
		{
			GetCanvasGroup(item2.Object).interactable = true;
		}
	}

	/// <summary>
	/// Opens the rest screen in view mode with status shown, for the one character passed. The
	/// given action is bound to EndEvent_UI and runs when the rest screen ends.
	/// </summary>
	private void OpenRest(CHAR.CharaData charaData, int index, UnityAction action)
	{
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
		RestManager.RestViewData restViewData = new RestManager.RestViewData();
		UnityEvent unityEvent = new UnityEvent();
		List<CHAR.CharaData> list = new List<CHAR.CharaData>();
		SubScreenInitialize(flg: true);
		restViewData.EndEvent = unityEvent;
		restViewData.EndEvent_UI.AddListener(action);
		restViewData.ViewMode = RestManager.EVIEW_MODE.VIEWMODE;
		restViewData.ShowStatus = true;
		restViewData.PARENTSCREEN = COMDATA.ESCREEN.CHARASELECT;
		list.Add(charaData);
		restViewData.CharaDatas = list;
		restViewData.CharaIndex = 0;
		restViewData.EndEvent = unityEvent;
		_gameManager.OpenRestScreen(restViewData);
	}

	/// <summary>
	/// On solo and MUGEN quests, this builds the amulet slots, fills them for the character, opens
	/// the amulet window and removes amulets bound to other characters. On MULTI quests, a
	/// character already in the party is removed and added again, which raises its book with the
	/// newly chosen data.
	/// </summary>
	private void SelectCharacter(CharaSelectManager_recv charaSelectManager_Recv)
	{
		CHAR.CharaData C = charaSelectManager_Recv.CharaData;
		_ = _charaPanel.Find((CharaPanel cp) => cp.ECHARAID == C.PlayerData.eCHARAID).Object;
		CHAR.CharaData selectChara = _selectedCharaDatas.Find((CHAR.CharaData cd) => cd.PlayerData.eCHARAID == C.PlayerData.eCHARAID);
		SingletonMonoBehaviour<UtilityManager>.Ins.SetNameBoard(C.PlayerData.eCHARAID, GetNameboardLR(C.PlayerData.eCHARAID), ENEMY.EENEMYID.EN_ID000, ENAMEBOARDTYPE.CHARA, 0f, 0f);
		switch (_selectQuest.quest.eQUESTTYPE)
		{
		case QUEST.EQUESTTYPE.SOLO:
		case QUEST.EQUESTTYPE.MUGEN:
			SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard();
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
			// Order matters: slots must exist before LoadAmuletSlot fills them, and CheckAmulet
			// reads the filled slots.
			CreateAmuletSlot();
			LoadAmuletSlot(charaSelectManager_Recv.CharaData.PlayerData);
			ShowAmulet();
			StartCoroutine(FocusAmulet());
			CheckAmulet();
			break;
		case QUEST.EQUESTTYPE.MULTI:
			// If the party is full, CharaPopPush then drops the last member; for example, a
			// maximum of 3 with [A, B, C] and D picked gives [A, B, D].
			if (selectChara != null)
			{
				Debug.Log("キャラ選択解除:" + C.PlayerData.eCHARAID);
				_selectedCharaDatas.RemoveAll((CHAR.CharaData cd) => cd.PlayerData.eCHARAID == selectChara.PlayerData.eCHARAID);
				_entryNum--;
				BookShelfMemoryManager.BookShelfMemory_In bookShelfMemory_In = new BookShelfMemoryManager.BookShelfMemory_In();
				bookShelfMemory_In.EmptyFlg = true;
				bookShelfMemory_In.eBOOKTYPE = BookShelfMemoryManager.EBOOKTYPE.CHARA_SELECT;
				SetBook(C.PlayerData.eCHARAID, flg: false);
			}
			Debug.Log("キャラ選択:" + C.PlayerData.eCHARAID);
			SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
			SetBook(C.PlayerData.eCHARAID, flg: true, C);
			CharaPopPush(C);
			break;
		}
	}

	/// <summary>
	/// Removes the focused character from the MULTI party, lowers its book and rebuilds the
	/// shortcuts. If that character is not in the party, it logs and returns.
	/// </summary>
	private void CharaSelectCansel()
	{
		if (_selectedCharaDatas.FindIndex((CHAR.CharaData cd) => cd.PlayerData.eCHARAID == _selectCharaData.PlayerData.eCHARAID) == -1)
		{
			Debug.Log("キャラ選択解除失敗:" + _selectCharaData.PlayerData.eCHARAID);
			return;
		}
		Debug.Log("キャラ選択解除:" + _selectCharaData.PlayerData.eCHARAID);
		_selectedCharaDatas.RemoveAll((CHAR.CharaData cd) => cd.PlayerData.eCHARAID == _selectCharaData.PlayerData.eCHARAID);
		_entryNum--;
		TextDungeonEntry();
		BookShelfMemoryManager.BookShelfMemory_In bookShelfMemory_In = new BookShelfMemoryManager.BookShelfMemory_In();
		bookShelfMemory_In.EmptyFlg = true;
		bookShelfMemory_In.eBOOKTYPE = BookShelfMemoryManager.EBOOKTYPE.CHARA_SELECT;
		_ = _charaPanel.Find((CharaPanel cp) => cp.ECHARAID == _selectCharaData.PlayerData.eCHARAID).Object;
		SetBook(_selectCharaData.PlayerData.eCHARAID, flg: false);
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL, true, 0, 1f);
		SetShortCutCharaSelect();
	}

	/// <summary>
	/// Acts only if an object tagged with the character ID's name exists.
	/// </summary>
	private void SetBook(CHAR.ECHARAID eCHARAID, bool flg, CHAR.CharaData glowcharadata = null)
	{
		if (GameObject.FindWithTag(eCHARAID.ToString()) != null)
		{
			GameObject.FindWithTag(eCHARAID.ToString()).GetComponent<CAM.CutSceneActionManager>().SetBook(flg, glowcharadata);
		}
	}

	/// <summary>
	/// On solo and MUGEN quests, this empties slots holding amulets bound to a character other than
	/// the lead, and removes them from the lead's saved list too. Amulets bound to CH_None stay.
	/// </summary>
	private void CheckAmulet()
	{
		switch (_selectQuest.quest.eQUESTTYPE)
		{
		case QUEST.EQUESTTYPE.SOLO:
		case QUEST.EQUESTTYPE.MUGEN:
			if (_selectedCharaDatas.Count == 0)
			{
				break;
			}
			foreach (AmuletData AmuletSlot in AmuletSlots)
			{
				AmuletData amuletdata = AmuletSlot;
				AMULET.Amulet amulet = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((AMULET.Amulet am) => am.ID == amuletdata.eAMULETID);
				if (amulet == null)
				{
					continue;
				}
				CHAR.ECHARAID eCHARAID = _selectedCharaDatas[0].PlayerData.eCHARAID;
				if (eCHARAID != amulet.eCHARAID && amulet.eCHARAID != CHAR.ECHARAID.CH_None)
				{
					SetAmuletSlot(amuletdata.Slot, amulet, removeFlg: true, eCHARAID);
				}
			}
			break;
		}
	}

	/// <summary>
	/// When the party is full, this drops the last member, lowers its book and plays that object's
	/// PrevTrigger animation. It then appends the new character and refreshes the counter, so the
	/// party never grows past _entryMaxNum.
	/// </summary>
	private void CharaPopPush(CHAR.CharaData SelectChara)
	{
		if (_entryMaxNum == _entryNum)
		{
			CHAR.CharaData C = _selectedCharaDatas[_selectedCharaDatas.Count - 1];
			_selectedCharaDatas.RemoveAt(_selectedCharaDatas.Count - 1);
			_entryNum--;
			_ = _charaPanel.Find((CharaPanel cp) => cp.ECHARAID == C.PlayerData.eCHARAID).Object;
			BookShelfMemoryManager.BookShelfMemory_In bookShelfMemory_In = new BookShelfMemoryManager.BookShelfMemory_In();
			bookShelfMemory_In.EmptyFlg = true;
			bookShelfMemory_In.eBOOKTYPE = BookShelfMemoryManager.EBOOKTYPE.CHARA_SELECT;
			SetBook(C.PlayerData.eCHARAID, flg: false);
			if (GameObject.FindWithTag(C.PlayerData.eCHARAID.ToString()) != null)
			{
				GameObject.FindWithTag(C.PlayerData.eCHARAID.ToString()).GetComponent<Animator>().SetTrigger(GameObject.FindWithTag(C.PlayerData.eCHARAID.ToString()).GetComponent<CAM.CutSceneActionManager>().PrevTrigger);
			}
		}
		if (GameObject.FindWithTag(SelectChara.PlayerData.eCHARAID.ToString()) != null)
		{
			GameObject gameObject = GameObject.FindWithTag(SelectChara.PlayerData.eCHARAID.ToString());
			string text = "ready";
			if (gameObject.GetComponent<RectTransform>().position.x < 0f)
			{
				text += "_r";
			}
		}
		_ = _charaPanel.Find((CharaPanel cp) => cp.ECHARAID == SelectChara.PlayerData.eCHARAID).Object;
		BookShelfMemoryManager.BookShelfMemory_In bookShelfMemory_In2 = new BookShelfMemoryManager.BookShelfMemory_In();
		bookShelfMemory_In2.EmptyFlg = false;
		bookShelfMemory_In2.eBOOKTYPE = BookShelfMemoryManager.EBOOKTYPE.CHARA_SELECT;
		bookShelfMemory_In2.bookCover = SelectChara.PlayerData.currentLacryma.bookCover;
		_selectedCharaDatas.Add(SelectChara);
		_entryNum++;
		TextDungeonEntry();
	}

	/// <summary>
	/// Opens the book shelf in load mode for a character. It preselects the memory slot already in
	/// use when the character is in the party, and returns to the MULTI row when the shelf ends.
	/// </summary>
	private void OpenBookShelf(CHAR.CharaData charaData, int index, GameObject obj)
	{
		SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: true);
		_selectedChara = obj.GetComponent<Button>();
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
		BookShelfManager_in bookShelfManager_in = new BookShelfManager_in();
		UnityEvent unityEvent = new UnityEvent();
		CharaSelectManager_recv charaSelectManager_recv = new CharaSelectManager_recv();
		charaSelectManager_recv.CharaData = charaData;
		charaSelectManager_recv.index = index;
		CHAR.CharaData charaData2 = _selectedCharaDatas.Find((CHAR.CharaData cd) => cd.PlayerData.eCHARAID == charaData.PlayerData.eCHARAID);
		if (charaData2 != null)
		{
			bookShelfManager_in.slot = charaData2.PlayerData.currentLacryma.slotNo;
		}
		bookShelfManager_in.EBook = EBookShelfMode.LOAD;
		bookShelfManager_in.endEvent = unityEvent;
		SubScreenInitialize(flg: true);
		bookShelfManager_in.EndEventUI.AddListener(delegate
		{
			SubScreenInitialize(flg: false, COMDATA.ESCREEN.CHARA_MULTI);
		});
		bookShelfManager_in.GrowCharaData = charaData;
		bookShelfManager_in.charaSelectManager = base.gameObject.GetComponent<CharaSelectManager>();
		SingletonMonoBehaviour<GameManager>.Ins.OpenBookShelfScreen(bookShelfManager_in);
		// Set after the shelf opens; ReturnBookShelf reads them when a book is chosen.
		_selectCharaData = charaData;
		_selectCharaIndex = index;
	}

	/// <summary>
	/// Loads the chosen memory slot into the focused character, recomputes its status and runs
	/// SelectCharacter with it. Needs _selectCharaData and _selectCharaIndex set, as OpenBookShelf
	/// and LoadPreDungeonData do.
	/// </summary>
	public void ReturnBookShelf(int LacrimaIndex)
	{
		CharaSelectManager_recv charaSelectManager_recv = new CharaSelectManager_recv();
		_selectCharaData.PlayerData.LoadMemoryLacryma(LacrimaIndex);
		_selectCharaData.InitPlayerStatus(_selectCharaData.PlayerData, _selectCharaData.ePOS, _selectCharaData.SEQ);
		charaSelectManager_recv.CharaData = _selectCharaData;
		charaSelectManager_recv.index = _selectCharaIndex;
		SelectCharacter(charaSelectManager_recv);
	}

	/// <summary>
	/// Drops the progress subscriptions and the amulet buttons this screen created.
	/// </summary>
	private void OnDestroy()
	{
		foreach (IDisposable disposable in _disposables)
		{
			disposable.Dispose();
		}
		foreach (GameObject amuretPanel in _amuretPanels)
		{
			UnityEngine.Object.Destroy(amuretPanel);
		}
	}

	/// <summary>
	/// Opens a tutorial only if it has not been seen, after recording it. Without Spflg,
	/// TR_QUEST_003 also turns on the start spotlight, and the amulet flag picks the close path
	/// that returns to the slots. With Spflg, TR_QUEST_031 also records TR_QUEST_032.
	/// </summary>
	private void CheckTutorial(TUT.TUTORIALID tUTORIALID, bool amulet = false)
	{
		List<TUT.TUTORIALID> list = new List<TUT.TUTORIALID>();
		if (!_charaSelectManager_In.Spflg)
		{
			if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(tUTORIALID))
			{
				return;
			}
			if (tUTORIALID == TUT.TUTORIALID.TR_QUEST_003)
			{
				SingletonMonoBehaviour<GameManager>.Ins.EntrySpot = true;
			}
			list.Add(tUTORIALID);
			SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(list);
			if (amulet)
			{
				OpenTutorial_amulet(tUTORIALID);
			}
			else
			{
				OpenTutorial(tUTORIALID);
			}
		}
		else
		{
			if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(tUTORIALID))
			{
				return;
			}
			list.Add(tUTORIALID);
			if (tUTORIALID == TUT.TUTORIALID.TR_QUEST_031)
			{
				list.Add(TUT.TUTORIALID.TR_QUEST_032);
			}
			SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(list);
			OpenTutorial(tUTORIALID);
		}
	}

	/// <summary>
	/// Records TR_QUEST_009 if unseen, and TR_QUEST_010 if M00 is cleared and it is unseen. It
	/// opens 009, or else 010 while CHAPTER_4_3 is not cleared, and returns whether it opened one.
	/// With Spflg, it records nothing and returns false.
	/// </summary>
	private bool CheckTutorial_Difficulty()
	{
		bool result = false;
		TUT.TUTORIALID tUTORIALID = TUT.TUTORIALID.TR_NONE;
		List<TUT.TUTORIALID> list = new List<TUT.TUTORIALID>();
		if (!_charaSelectManager_In.Spflg)
		{
			if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_009))
			{
				list.Add(TUT.TUTORIALID.TR_QUEST_009);
				tUTORIALID = TUT.TUTORIALID.TR_QUEST_009;
			}
			if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_M00) && !SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_010))
			{
				list.Add(TUT.TUTORIALID.TR_QUEST_010);
				if (tUTORIALID == TUT.TUTORIALID.TR_NONE && !SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CHAPTER_4_3))
				{
					tUTORIALID = TUT.TUTORIALID.TR_QUEST_010;
				}
			}
		}
		if (list.Count > 0)
		{
			SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(list);
		}
		if (tUTORIALID != TUT.TUTORIALID.TR_NONE)
		{
			OpenTutorial(tUTORIALID);
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Blocks screen input and removes the description board before opening; closing runs
	/// CloseTutorial.
	/// </summary>
	private void OpenTutorial(TUT.TUTORIALID tUTORIALID)
	{
		SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, false, 0, 1f);
		SubScreenInitialize(flg: true);
		UnityEvent unityEvent = new UnityEvent();
		unityEvent.AddListener(delegate
		{
			CloseTutorial();
		});
		SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
		SingletonMonoBehaviour<UtilityManager>.Ins.OpenTutorial(tUTORIALID, unityEvent);
	}

	/// <summary>
	/// Same as OpenTutorial, but closing returns to the amulet window.
	/// </summary>
	private void OpenTutorial_amulet(TUT.TUTORIALID tUTORIALID)
	{
		SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, false, 0, 1f);
		SubScreenInitialize(flg: true);
		UnityEvent unityEvent = new UnityEvent();
		unityEvent.AddListener(delegate
		{
			CloseTutorial_amulet();
		});
		SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
		SingletonMonoBehaviour<UtilityManager>.Ins.OpenTutorial(tUTORIALID, unityEvent);
	}

	private void CloseTutorial()
	{
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_CLOSE, false, 0, 1f);
		// On the quest board, closing restores its input, board and shortcuts; elsewhere it
		// restores the screen through the CHARA_MULTI branch with tutorialflg set.
		if (_dungeonInfo.activeSelf)
		{
			SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(flg: true);
			base.gameObject.GetComponent<CanvasGroup>().interactable = true;
			if (_selectQuest != null)
			{
				TouchQuestInfo(_selectQuest);
				SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
				GetButton(_selectQuest).Select();
			}
			return;
		}
		SubScreenInitialize(flg: false, COMDATA.ESCREEN.CHARA_MULTI, tutorialflg: true);
	}

	/// <summary>
	/// tutorialflg makes SubScreenInitialize pick amulet focus again through FocusAmulet.
	/// </summary>
	private void CloseTutorial_amulet()
	{
		SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_CLOSE, false, 0, 1f);
		SubScreenInitialize(flg: false, COMDATA.ESCREEN.CHARA_AMULET, tutorialflg: true);
	}
}
