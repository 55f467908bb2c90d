/*
 * Runs a bookshelf screen that lists one character's saved memory slots (memoryLacrymas), with one
 * prefab per storage slot. Initialized takes a BookShelfManager_in whose EBook mode (SAVE, LOAD,
 * VIEWMODE or BOOKMARK) decides, through SetMode, SlotEventRegister and SetShortCut, what the slot
 * buttons, OK, Cancel and shortcut entries do. Selecting a slot stores _selectBookShelfSlot and
 * _selectBookShelfObj, which the save, commit, cover, bookmark and detail paths all read, and
 * fills the detail panel. Saving copies the main character's current lacryma into that slot and
 * then closes the screen. Cover mode stars one magic as the book cover and sets _changeCover,
 * which triggers an autosave when VIEWMODE closes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using ABILITY;
using ABILITYICON;
using BU;
using CHAR;
using COMDATA;
using CALBETEC;
using CALBETEC.UI;
using MAGIC;
using QUEST;
using SYS;
using TUT;
using TMPro;
using AUDIO;
using DUNRANK;

/// <summary>
/// メモリーラクリマ、本棚
/// </summary>
public class BookShelfManager : SingletonMonoBehaviour<BookShelfManager>
{
    #region "クラス"

    /// <summary>
    /// 本棚のスロットと情報、のクラス
    /// 
    /// obj	GameObject	本棚のオブジェクト
    /// slot	int	スロット番号
    /// </summary>
    public class BookShelf
    {
        /// <summary>
        /// Slot number, from 0 up to StorageLacryma - 1. MemorySave looks up a shelf entry by this
        /// value.
        /// </summary>
        public int slot;
        /// <summary>
        /// The instantiated shelf prefab for this slot. Later code reads its Button, CustomButton,
        /// BookShelfMemoryManager and CanvasGroup components.
        /// </summary>
        public GameObject obj;
    }

    #endregion "クラス"

    #region "変数"
    /// <summary>
    /// The slot to reselect after BackShelf rebuilds the shelf. It is copied from
    /// _selectBookShelfSlot just before the rebuild.
    /// </summary>
    private int bkindex = 0;
    //選択したメモリーラクリマのスロット
    private List<GameObject> _bookObjes = new List<GameObject>();
    /// <summary>
    /// -1 means that no slot is selected. SetCoverView, SelectedMemoryCommit and
    /// TouchMemorySaveLoad all check for -1 before acting.
    /// </summary>
    private int _selectBookShelfSlot = -1;      //選択中の本棚

    /// <summary>
    /// A single end event that both rest-screen openers reuse. Its listeners are removed before
    /// each reuse, so an earlier opening's callbacks never fire twice.
    /// </summary>
    private UnityEvent _unityEvent = new UnityEvent();

    /// <summary>
    /// Filled only by SlotEventRegister, which appends one entry per slot in all four handled
    /// modes. Because slots are created from 0 upward, an entry's list index equals its slot
    /// number.
    /// </summary>
    private List<BookShelf> bookShelves = new List<BookShelf>();

    /// <summary>
    /// The magic command that has focus in cover mode. SetCover reads its ViewData to choose the
    /// cover.
    /// </summary>
    private GameObject _currentCoverIcon;

    /// <summary>
    /// Set by SetCover and ClearCover. When it is true in VIEWMODE, FinishResultScreen requests an
    /// autosave.
    /// </summary>
    private bool _changeCover = false;

    [SerializeField]
    private GameObject _fadePanelA;
    [SerializeField]
    private GameObject _audioSE;
    [SerializeField]
    private GameObject _textTitle;
    [SerializeField]
    private GameObject _textPrompt;

    /// <summary>
    /// A fixed pool of magic display objects. Magics beyond the pool's count are not shown in the
    /// detail panel.
    /// </summary>
    [SerializeField]
    private List<GameObject> _magicCommands = new List<GameObject>();
    [SerializeField]
    private GameObject _scroll_View_sAVE_LOAD;
    [SerializeField]
    private GameObject _content;

    /// <summary>
    /// A fixed pool of ability icon objects, used the same way as _magicCommands.
    /// </summary>
    [SerializeField]
    private List<GameObject> _abilityLists = new List<GameObject>();
    [SerializeField]
    private GameObject _imageAbilityPanel;
    [SerializeField]
    private GameObject _imageDetail;
    [SerializeField]
    private GameObject _textDetailTitle;

    [SerializeField]
    private GameObject _iconHp;
    [SerializeField]
    private GameObject _textHP;
    [SerializeField]
    private GameObject _iconMp;
    [SerializeField]
    private GameObject _textMp;
    [SerializeField]
    private GameObject _imageMagicPanel;
    [SerializeField]
    private GameObject _imageAbiltyPanel;

    /// <summary>
    /// Made non-interactable while a save is in progress.
    /// </summary>
    [SerializeField]
    private GameObject _fadePanelB;
    [SerializeField]
    private GameObject _button_Cancel;
    [SerializeField]
    private GameObject _button_OK;
    /// <summary>
    /// Reset hides this button by setting its CanvasGroup alpha to 0. Its active state is left as
    /// it is.
    /// </summary>
    [SerializeField]
    private GameObject _button_NewDetail;
    [SerializeField]
    private GameObject _button_Cover;
    [SerializeField]
    private GameObject _button_CoverCancel;
    [SerializeField]
    private GameObject _button_CoverSet;
    [SerializeField]
    private GameObject _button_CoverClear;

    [SerializeField]
    private GameObject _text_Cover;

    /// <summary>
    /// Shown while cover mode is open and hidden again by BackShelf.
    /// </summary>
    [SerializeField]
    private GameObject _panel_Cover;

    [SerializeField]
    private GameObject _magicCommandPrefab;
    [SerializeField]
    private GameObject _abilityIconPrefab;
    [SerializeField]
    private GameObject _bookShelfPrefab;

    /// <summary>
    /// Only its gameObject is used, as the console target for the detail shortcut entry.
    /// </summary>
    [SerializeField]
    private ButtonIndicatorController _buttonDetail_C;

    private GameManager _gameManager;   //ゲームマスター
    private UtilityManager _utilityManager; //ユーティリティマスター

    private SystemVariableMaster _systemVariableMaster;     //システム定数
    private DungeonRankTableMaster _dungeonRankTableMaster; //ランク計算テーブル
    private TextMassage _textMassage;   //データベース：メッセージ
    private SaveData _saveData; //セーブデータ
    private BuffDebuffMaster _buffDebuffMaster; //バフデバフ
    private MagicMaster _magicMaster;
    private CharaData _charaData;
    private QuestMaster _questMaster;
    private CharaMaster _charaMaster;

    /// <summary>
    /// The quest whose ID matches the current dungeon's quest ID. It is null if no quest matches.
    /// </summary>
    private Quest _questdata;
    private ScreenResultVariable _resultVariable;
    /// <summary>
    /// The input for the current opening: mode, growing character, starting slot, bookmark flags
    /// and end events.
    /// </summary>
    private BookShelfManager_in _bookShelfManager_In;
    /// <summary>
    /// The shelf object of the selected slot. Cover changes are drawn on this object.
    /// </summary>
    private GameObject _selectBookShelfObj;
    /// <summary>
    /// Stored by SubScreenInitialize(true) and reselected by SubScreenInitialize(false), so focus
    /// returns to where it was before a dialog or sub-screen.
    /// </summary>
    private GameObject _prevSelectedObj;
    #endregion "変数"

    #region "初期化"

    /// <summary>
    /// Caches the masters and the save data from GameManager.Ins. Initialized relies on these being
    /// set, so they must be ready before it is called.
    /// </summary>
    private void Awake()
    {
        //セーブデーターを作るマスターを取得
        _saveData = GameManager.Ins.GetSaveData();
        //システム変数定数マスターを取得
        _systemVariableMaster = GameManager.Ins.systemVariableMaster;
        //リザルト定数
        _resultVariable = _systemVariableMaster.ScreenResult;
        _textMassage = GameManager.Ins.systemVariableMaster.TextMassage;
        _buffDebuffMaster = GameManager.Ins.buffDebuffMaster;
        _magicMaster = GameManager.Ins.magicMaster;
        _questMaster = GameManager.Ins.questMaster;
        _dungeonRankTableMaster = GameManager.Ins.dungeonRankTableMaster;
        _questdata = _questMaster.Quests.Find((qu) => qu.ID == _saveData.currentDungeon.qUESTID);
        _charaMaster = GameManager.Ins.charaMaster;
        Reset();
    }

    /// <summary>
    /// Hides the new-detail button by alpha only. Initialized calls this again, so each opening
    /// starts with the button invisible.
    /// </summary>
    private void Reset()
    {
        _button_NewDetail.GetComponent<CanvasGroup>().alpha = 0;
    }
    #endregion "初期化"

    /// <summary>
    /// Entry point for each opening. It turns off dungeon-screen input and turns on this screen's
    /// input, then resolves _charaData before SetMode, because SetMode and slot creation read
    /// _charaData's memoryLacrymas.
    /// </summary>
    public void Initialized(BookShelfManager_in bookShelfManager_In)
    {
        Reset();
        UtilityManager.Ins.DungeonScreenControl(false);
        BookShelfScreenControl(true);

        _bookShelfManager_In = bookShelfManager_In;
        // The save-data entry with the same character ID as GrowCharaData. Changes made through
        // it, such as cover UIDs and bookmark index, land in _saveData's objects.
        _charaData = _saveData.PlayableCharacters.Find((cd) => cd.PlayerData.eCHARAID == _bookShelfManager_In.GrowCharaData.PlayerData.eCHARAID);

        SetMode(_bookShelfManager_In.EBook);

        // Left and right navigation over the slot buttons, wrapping from the last slot back to the
        // first.
        SelectableUtility.SetHorizontalNavigation(bookShelves.Select(GetButton), SelectableUtility.SelectionWrapMode.Repeat, 1);

        if (bookShelves.Count() > 0)
        {
            // Slot 0 gets focus unless the input names a slot. For example, slot 2 gives index 2,
            // which is bookShelves[2] because list index equals slot number.
            var index = 0;  // 選択中のメモリー
            if (bookShelfManager_In.slot != -1)
            {
                index = bookShelfManager_In.slot;
                SetSelectBook(index);
            }
            // The same SetCancelSE(SELECT) call comes before each programmatic Select in this
            // class: here, in BackShelf and in SubScreenInitialize.
            AudioManager.Ins.SetCancelSE(ESE.SELECT);
            bookShelves[index].obj.GetComponent<Button>().Select();
        }
        
        // Runs after the shelf is built, so the tutorial opens over a ready screen. CheckTutorial
        // shows it only once.
        CheckTutorial(TUTORIALID.TR_QUEST_001);
    }

    /// <summary>
    /// 選択した本棚のカラーを変更する
    /// </summary>
    /// <param name="index"></param>
    private void SetSelectBook(int index)
    {
        // Expects index to be within bookShelves. Initialized passes the slot given by the caller.
        bookShelves[index].obj.GetComponent<BookShelfMemoryManager>().SetSelectBook();
    }

    /// <summary>
    /// 各モードのメインからきたショートカットごとのボタンのダイアログ
    /// </summary>
    /// <param name="eBook"></param>
    public void SetShortCut(EBookShelfMode eBook)
    {
        // Registers the console shortcut entries for the mode. Callers clear the console first
        // (SetDetailButton, SubScreenInitialize), so the entries are not added twice.
        switch (eBook)
        {
            case EBookShelfMode.SAVE:
                // In SAVE, the cancel shortcut appears only when the character has at least one
                // saved slot. This matches the Cancel button visibility set in SetMode.
                if (_charaData.PlayerData.memoryLacrymas.Count != 0)
                {
                    SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_NEXT.ToString()), false, false, "", false, false, false, 1, () =>
                    {
                        CanselDaialog();
                        return;
                    });
                }
                // Goes through TouchMemorySaveLoad, which does nothing until a slot is selected.
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_OK, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BOOKSAVE.ToString()), false, false, "", false, false, false, 1, () =>
                {
                    TouchMemorySaveLoad();
                    return;
                });
                break;

            // In LOAD, back closes the screen and set commits the selected slot for loading.
            case EBookShelfMode.LOAD:
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1, () =>
                {
                    FinishResultScreen();
                    return;
                });
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_OK, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SET.ToString()), false, false, "", false, false, false, 1, () =>
                {
                    SelectedMemoryCommit();
                    return;
                });
                break;

            // VIEWMODE has no OK entry. Its left entry opens cover mode for the selected slot.
            case EBookShelfMode.VIEWMODE:
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1, () =>
                {
                    FinishResultScreen();
                    return;
                });
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cover, ESHORTCUTLAYOUT.BOTTOM_L, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_SET_BADGE.ToString()), false, false, "", false, false, false, 1, () =>
                {
                    SetCoverView();
                    return;
                });
                break;

            // In BOOKMARK, OK writes the selected slot as the character's bookmark and closes the
            // screen.
            case EBookShelfMode.BOOKMARK:
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1, () =>
                {
                    FinishResultScreen();
                    return;
                });
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_OK, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_OK.ToString()), false, false, "", false, false, false, 1, () =>
                {
                    FinishResultScreen_bookmark();
                    return;
                });
                break;

        }
    }

    /// <summary>
    /// Returns null for a null entry. This overload is used to build navigation over bookShelves.
    /// </summary>
    private Button GetButton(BookShelf obj) => obj?.obj.GetComponent<Button>();

    private CanvasGroup GetCanvasGroup(GameObject obj) => obj.GetComponent<CanvasGroup>();

    /// <summary>
    /// モードを初期設定する
    /// 全てにセットするのはテキストだけで後は状況によって判断する
    /// </summary>
    /// <param name="eBook">ショップやオプションから実行するのか</param>
    private void SetMode(EBookShelfMode eBook)
    {
        // Detail contents are cleared first. CreateMemoryLacrimaSlot rebuilds all slots at the
        // end, after the buttons below are wired, because SlotEventRegister also reads the mode.
        ClearBookDetail();
        switch (eBook)
        {
            case EBookShelfMode.SAVE:
                // In SAVE, this raises the BD UI menu plate above the shelf.
                BDUISetUp();

                // Every mode blanks the title and sets only its own prompt.
                _textTitle.GetComponent<TextMeshProUGUI>().text = "";
                _textPrompt.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BS_SAVE_SLOT_SELECT);
                // In SAVE, OK is hidden because clicking a slot starts the save.
                _button_OK.SetActive(false);
                _button_NewDetail.SetActive(true);

                _imageDetail.SetActive(true);
                _button_Cover.SetActive(false);
                _button_CoverSet.SetActive(false);
                _button_CoverClear.SetActive(false);

                // The menu plate's button opens the growing character's current data in a
                // view-only rest screen.
                SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.MENU).GetComponent<Button>().RemoveAllAndAddListener(() =>
                {
                    OpenGlowRestScreen();
                    return;
                });

                UtilityManager.Ins.AddEventListenerOnButton(_button_OK, (_) =>
                {
                    SelectedMemoryCommit();
                    return;
                });

                // スロット設定している時だけキャンセルボタンを表示
                if (_charaData.PlayerData.memoryLacrymas.Count == 0)
                {
                    // Cancel is shown only when at least one slot is already filled. In that case
                    // it asks for confirmation through CanselDaialog before closing without
                    // saving.
                    _button_Cancel.SetActive(false);
                }
                else
                {
                    _button_Cancel.SetActive(true);
                    _button_Cancel.GetComponent<Button>().RemoveAllAndAddListener(() =>
                    {
                        CanselDaialog();
                        return;
                    });
                }
                // SAVE ends with the detail panel hidden. SetBookDetail turns it on again when a
                // filled slot is selected.
                _imageDetail.SetActive(false);
                break;

            // In LOAD, OK and slot clicks commit the selection, and Cancel closes the screen.
            case EBookShelfMode.LOAD:
                _textTitle.GetComponent<TextMeshProUGUI>().text = "";
                _textPrompt.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BS_LOAD_SLOT_SELECT);
                _imageDetail.SetActive(true);
                _button_OK.SetActive(true);
                _button_Cancel.SetActive(true);
                _button_NewDetail.SetActive(false);
                _button_Cover.SetActive(true);
                _button_CoverSet.SetActive(false);
                _button_CoverClear.SetActive(false);

                UtilityManager.Ins.AddEventListenerOnButton(_button_OK, (_) =>
                {
                    SelectedMemoryCommit();
                    return;
                });

                UtilityManager.Ins.AddEventListenerOnButton(_button_Cancel, (_) =>
                {
                    FinishResultScreen();
                    return;
                });
                _button_Cancel.GetComponent<Button>().RemoveAllAndAddListener(() =>
                {
                    FinishResultScreen();
                    return;
                });

                _imageDetail.SetActive(true);
                break;

            // In VIEWMODE, OK is hidden and the Cover button enters cover mode for the selected
            // slot.
            case EBookShelfMode.VIEWMODE:
                _textTitle.GetComponent<TextMeshProUGUI>().text = "";
                _textPrompt.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BS_LOAD_SLOT_SELECT);
                _imageDetail.SetActive(true);
                _button_OK.SetActive(false);
                _button_Cancel.SetActive(true);
                _button_NewDetail.SetActive(false);
                _button_Cover.SetActive(true);
                _button_CoverSet.SetActive(false);
                _button_CoverClear.SetActive(false);

                _button_Cover.GetComponent<Button>().RemoveAllAndAddListener(() =>
                {
                    SetCoverView();
                    return;
                });

                _button_Cancel.GetComponent<Button>().RemoveAllAndAddListener(() =>
                {
                    FinishResultScreen();
                    return;
                });
                _imageDetail.SetActive(true);
                break;

            case EBookShelfMode.BOOKMARK:
                _textTitle.GetComponent<TextMeshProUGUI>().text = "";
                // The prompt depends on the bookmark flags: both set gives the double message, and
                // one set gives the skill or card message. With neither flag set, the prompt text
                // is left unchanged.
                if (_bookShelfManager_In.BM_skill && _bookShelfManager_In.BM_card)
                {
                    _textPrompt.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BOOKMARK_MESSAGE_DOUBLE);
                }
                else if (_bookShelfManager_In.BM_skill)
                {
                    _textPrompt.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BOOKMARK_MESSAGE);
                }
                else if (_bookShelfManager_In.BM_card)
                {
                    _textPrompt.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BOOKMARK_MESSAGE_CARD);
                }
                _imageDetail.SetActive(true);
                _button_OK.SetActive(true);
                _button_Cancel.SetActive(true);
                _button_NewDetail.SetActive(false);
                _button_Cover.SetActive(false);
                _button_CoverSet.SetActive(false);
                _button_CoverClear.SetActive(false);

                // OK stores the selected slot index as the bookmark, even when it is still -1.
                _button_OK.GetComponent<Button>().RemoveAllAndAddListener(() =>
                {
                    FinishResultScreen_bookmark();
                    return;
                });

                _button_Cancel.GetComponent<Button>().RemoveAllAndAddListener(() =>
                {
                    FinishResultScreen();
                    return;
                });
                _imageDetail.SetActive(true);
                break;

        }
        // Rebuilt on every SetMode call, which includes BackShelf.
        CreateMemoryLacrimaSlot();
    }

    /// <summary>
    /// 戻るボタンを押した際、保存に戻っていいかの再確認
    /// 
    /// OKの場合、本棚画面を閉じる
    /// CANCELの場合、何もせず確認を閉じる
    /// </summary>
    private void CanselDaialog()
    {
        // Disables this screen and clears shortcuts while the dialog is up. OK closes the shelf
        // without saving, and Cancel restores input, shortcuts and focus.
        SubScreenInitialize(true);

        UnityEvent unityEventOK = new UnityEvent();
        unityEventOK.AddListener(() =>
        {
            // 本魔導書画面から拠点に戻る時の処理をする
            FinishResultScreen();
            return;
        });

        UnityEvent unityEventCancel = new UnityEvent();
        unityEventCancel.AddListener(() =>
        {
            SubScreenInitialize(false);
            return;
        });
        UtilityManager.Ins.AddEventListenerOnDialog(UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BS_DONT_SAVE_SLOT), unityEventOK, false, null, unityEventCancel, false);
    }


    /// <summary>
    /// プレハブを使ってオブジェクトを作成する
    /// </summary>
    private void CreateMemoryLacrimaSlot()
    {
        //値初期化
        bookShelves.Clear();

        // Unity's Destroy takes effect at the end of the frame, so old children still exist in
        // _content while the new ones are added.
        foreach (Transform child in _content.transform)
        {
            Destroy(child.gameObject);
        }
        _bookObjes.Clear();

        {
            // Creates one slot per StorageLacryma, and each slot is filled if a saved memory has
            // that slotNo. With StorageLacryma 3 and saves in slots 0 and 2, slot 1 shows empty.
            // Saves numbered at or above StorageLacryma are not shown.
            for (int i = 0; i < _charaData.PlayerData.StorageLacryma; i++)
            {
                var ml = _charaData.PlayerData.memoryLacrymas.Find(ms => ms.slotNo == i);
                var g = Instantiate(_bookShelfPrefab);
                g.transform.SetParent(_content.transform);
                // SetParent keeps world transforms by default, so the scale is reset to 1 after
                // parenting under the UI content.
                g.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

                var ins = new BookShelfMemoryManager.BookShelfMemory_In();
                ins.slotno = i;
                ins.eBOOKTYPE = BookShelfMemoryManager.EBOOKTYPE.BOOKSHELF;
                if (ml == null)
                {
                    ins.EmptyFlg = true;
                }
                else
                {
                    ins.EmptyFlg = false;
                    ins.bookCover = ml.bookCover;
                }
                g.GetComponent<BookShelfMemoryManager>().Initialized(ins);

                // Wires this slot's select, pointer and click behaviour, and appends it to
                // bookShelves.
                SlotEventRegister(g, i);

                // Draws the saved cover icon on the slot, if the slot has a valid cover.
                InitCover(g, ml);

                _bookObjes.Add(g);

            }
        }
    }

    /// <summary>
    /// 選択したメモリーラクリマの情報を表示する
    /// </summary>
    /// <param name="memoryLacryma"></param>
    private void SetBookDetail(MemoryLacryma memoryLacryma)
    {
        // Resets the whole command pool first, so leftover listeners and stars from an earlier
        // cover session or slot do not carry over.
        foreach (var item in _magicCommands)
        {
            item.GetComponent<MagicCommandManager>().SetStar(false);
            item.GetComponent<CanvasGroup>().interactable = false;
            item.GetComponent<CanvasGroup>().blocksRaycasts = false;
            item.GetComponent<Canvas>().overrideSorting = false;
            item.GetComponent<EventTrigger>().triggers.Clear();
            item.GetComponent<CustomButton>().RemoveAllListenerOnSelect();
            item.SetActive(false);
        }

        foreach (var item in _abilityLists)
        {
            item.SetActive(false);
        }
        _imageDetail.SetActive(true);
        _textDetailTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BS_DETAILE);

        _iconHp.SetActive(true);
        _textHP.SetActive(true);
        _iconMp.SetActive(true);
        _textMp.SetActive(true);


        // Hp表示
        _textHP.GetComponent<TextMeshProUGUI>().text = memoryLacryma.Hp.ToString();

        //MP設定
        _textMp.GetComponent<TextMeshProUGUI>().text = memoryLacryma.Mp.ToString();

        // Builds a standalone character from this slot. Its Mp feeds the cost and power
        // calculations below.
        var charadata = CreateCharaData(memoryLacryma.slotNo);

        var magicViewList = new List<MagicCommandManager.MagicViewData>();

        foreach (var magicData in memoryLacryma.MagicList)
        {
            var viewVar = new MagicCommandManager.MagicViewData();

            // Clones the master magic with this slot's ex data, so the displayed values reflect
            // the saved variant.
            viewVar.Magic = GameManager.Ins.magicMaster.MAGICs.Find((mg) => mg.ID == magicData.EMAGICID).CloneMagic(magicData.ExMagic, magicData.ex);

            viewVar.MagicPosition = COMMANDID.NONE;

            viewVar.Cost = viewVar.Magic.MPCOST;
            // CurrentMaxMp and the power calculation's MpCost both come from the rebuilt
            // character's Mp, not from memoryLacryma.Mp.
            viewVar.CurrentMaxMp = charadata.Mp;
            viewVar.magicSlotData = magicData;
            viewVar.SortingOder = base.gameObject.GetComponent<Canvas>().sortingOrder;

            CalcDamageData calcDamageData = new CalcDamageData();

            calcDamageData.charaData = charadata;
            calcDamageData.magicdata = viewVar.Magic;
            calcDamageData.exvalue = magicData.Value;
            calcDamageData.MpCost = charadata.Mp;
            calcDamageData.exMagic = magicData.ExMagic;

            viewVar.Value = UtilityManager.Ins.CalcPower(calcDamageData);

            viewVar.UID = magicData.UID;
            //魔導書詳細を表示するときに使う
            if (memoryLacryma.bookCover.UID != -1)
            {
                if (viewVar.UID == memoryLacryma.bookCover.UID)
                {
                    viewVar.Star = true;
                }
            }
            magicViewList.Add(viewVar);
        }
        var i = 0;
        // Ordered by TYPE, then SEQ, then RARITY. Only the first _magicCommands.Count entries are
        // shown. For example, a pool of 10 with 12 magics leaves the last two in this order
        // hidden.
        foreach (var item in magicViewList
            .OrderBy(v => v.Magic.TYPE)
            .ThenBy(v => v.Magic.SEQ)
            .ThenBy(v => v.Magic.RARITY))
        {
            if (_magicCommands.Count > i)
            {
                var g = _magicCommands[i];
                g.SetActive(true);
                g.GetComponent<MagicCommandManager>().Init(item);
                g.GetComponent<MagicCommandManager>().SetCoverView();
            }
            ++i;
        }

        i = 0;
        var _abilities = new List<ABILITY.Ability>();
        // Resolves each saved ability ID against the ability master.
        foreach (var data in memoryLacryma.AbilityIds)
        {
            var a = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == data);
            _abilities.Add(a);
        }

        i = 0;
        // Ordered by EVENT_SKILL, then ID. i increases only when an icon is shown, so MatrixID is
        // the icon's display position.
        foreach (var item in _abilities.OrderBy(a => a.EVENT_SKILL).ThenBy(a => a.ID))
        {
            if (_abilityLists.Count > i)
            {
                var _a = _abilityLists[i];
                _a.SetActive(true);

                var avd = new AbilityIconViewData();

                avd.AbilityData = GameManager.Ins.abilityMaster.ABILITIES.Find(abi => abi.ID == item.ID);
                avd.MatrixID = i;
                avd.charaData = charadata;
                avd.eVIEW_MODE = RestManager.EVIEW_MODE.VIEWMODE;

                _a.GetComponent<AbilityIconManager>().Init(avd);
                i++;
                _a.GetComponent<AbilityIconManager>().SetCoverView();

            }
        }
    }

    /// <summary>
    /// 選択した魔導書の情報を消す
    /// </summary>
    private void ClearBookDetail()
    {
        // Empties the HP and MP texts and hides their icons, then deactivates and unwires every
        // pooled command and ability icon. The screen then shows no slot data.
        _imageDetail.SetActive(true);
        _textDetailTitle.GetComponent<TextMeshProUGUI>().text = "";

        _textHP.SetActive(true);
        _textMp.SetActive(true);

        _textHP.GetComponent<TextMeshProUGUI>().text = "";
        _textMp.GetComponent<TextMeshProUGUI>().text = "";

        _iconHp.SetActive(false);
        _textHP.SetActive(false);
        _iconMp.SetActive(false);
        _textMp.SetActive(false);

        foreach (var item in _magicCommands)
        {
            item.GetComponent<MagicCommandManager>().SetStar(false);
            item.GetComponent<CanvasGroup>().interactable = false;
            item.GetComponent<CanvasGroup>().blocksRaycasts = false;
            item.GetComponent<Canvas>().overrideSorting = false;
            item.GetComponent<EventTrigger>().triggers.Clear();
            item.GetComponent<CustomButton>().RemoveAllListenerOnSelect();
            item.SetActive(false);
        }

        foreach (var item in _magicCommands)
        {
            item.SetActive(false);
        }

        foreach (var item in _abilityLists)
        {
            item.SetActive(false);
        }
    }

    #region "魔導書選択後の行動"

    /// <summary>
    /// ボタンに登録されているイベント
    ///スロットを選択した時、どの機能を遊ぶためにシーン遷移を開始するのかリスナーで登録する
    /// </summary>
    /// <param name="obj">スロットのオブジェクト</param>
    /// <param name="slot">選択したスロット番号</param>
    private void SlotEventRegister(GameObject obj, int slot)
    {
        // Navigation selection of a slot routes to SelectMemory. A pointer event on the slot calls
        // Select on its Button, so pointer use ends in the same selected state.
        obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
        {
            SelectMemory(slot, obj);
            return;
        });
        UtilityManager.Ins.AddEventListenerOnPointer(obj, (_) =>
        {
            obj.GetComponent<Button>().Select();
            return;
        });
        // What a click on the slot does depends on the mode. VIEWMODE adds no click listener to
        // the slot itself. Each case appends one BookShelf, which keeps list index equal to slot
        // number.
        switch (_bookShelfManager_In.EBook)
        {
            case EBookShelfMode.SAVE:
                obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
                {
                    MemorySaveLoad(slot);
                    return;
                });

                BookShelf bookShelf = new BookShelf();
                bookShelf.slot = slot;
                bookShelf.obj = obj;
                bookShelves.Add(bookShelf);

                break;

            case EBookShelfMode.LOAD:
                obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
                {
                    SelectedMemoryCommit();
                    return;
                });

                // OK is rewired for every slot with the same handler. RemoveAll leaves exactly one
                // listener on it.
                _button_OK.GetComponent<Button>().RemoveAllAndAddListener(() =>
                {
                    SelectedMemoryCommit();
                    return;
                });

                bookShelf = new BookShelf();
                bookShelf.slot = slot;
                bookShelf.obj = obj;
                bookShelves.Add(bookShelf);

                break;

            case EBookShelfMode.VIEWMODE:

                _button_OK.GetComponent<Button>().RemoveAllAndAddListener(() =>
                {
                    SelectedMemoryCommit();
                    return;
                });

                bookShelf = new BookShelf();
                bookShelf.slot = slot;
                bookShelf.obj = obj;
                bookShelves.Add(bookShelf);
                break;

            case EBookShelfMode.BOOKMARK:
                obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
                {
                    FinishResultScreen_bookmark();
                    return;
                });

                bookShelf = new BookShelf();
                bookShelf.slot = slot;
                bookShelf.obj = obj;
                bookShelves.Add(bookShelf);
                break;
        }
    }

    /// <summary>
    /// 本棚のスロットが選択されたときの処理
    /// </summary>
    /// <param name="slot">選択した本棚</param>
    private void SelectMemory(int slot, GameObject selectobj)
    {
        // Stores the selected slot and object. An empty slot clears the detail and drops the
        // detail shortcut. A filled slot shows its data and adds a detail shortcut.
        _selectBookShelfSlot = slot;
        _selectBookShelfObj = selectobj;
        var ml = _charaData.PlayerData.memoryLacrymas.Find((ml) => ml.slotNo == _selectBookShelfSlot);
        if (ml == null)
        {
            ClearBookDetail();
            SetDetailButton(false);
            return;
        }
        SetDetailButton(true);
        ClearBookDetail();
        SetBookDetail(ml);
    }

    private void SetDetailButton(bool enableFlg)
    {
        // Rebuilds the console from scratch in both branches. The true branch adds a detail entry
        // that opens the rest screen for the selected slot.
        if (enableFlg)
        {
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            SetShortCut(_bookShelfManager_In.EBook);
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonDetail_C.gameObject, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_DETAIL.ToString()), false, false, "", false, false, false, 1, () =>
            {
                OpenRestScreen();
                return;
            });
        }
        else
        {
            ClearBookDetail();
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            SetShortCut(_bookShelfManager_In.EBook);
        }
    }

    /// <summary>
    /// スロット選択からスロット一覧画面に戻る時
    /// </summary>
    private void BackShelf()
    {
        // Leaves cover mode by rebuilding the whole shelf. This undoes the dimming and the cover
        // listeners, and turns shelf input back on after SetCoverView disabled it.
        AudioManager.Ins.SetCancelSE(ESE.CANCEL);
        UtilityManager.Ins.AwayPointer();
        bkindex = _selectBookShelfSlot;
        // The shelf objects are destroyed here, and SetMode creates new ones below, which
        // repopulates _bookObjes and bookShelves.
        _bookObjes.ForEach(bo => Destroy(bo));
        _bookObjes.Clear();
        bookShelves.Clear();
        BookShelfScreenControl(true);
        _panel_Cover.SetActive(false);
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SetMode(_bookShelfManager_In.EBook);

        SelectableUtility.SetHorizontalNavigation(_bookObjes.Select(GetButton), SelectableUtility.SelectionWrapMode.Repeat, 1);

        // 本棚の選択状態を戻す
        if (bookShelves.Count() > 0)
        {
            AudioManager.Ins.SetCancelSE(ESE.SELECT);
            // bkindex is a slot number, and it is valid as a list index because index equals slot.
            bookShelves[bkindex].obj.GetComponent<Button>().Select();
        }
    }

    private void SetCoverView()
    {
        // スロット未選択、データなし（念のため）
        if (_selectBookShelfSlot == -1)
        {
            return;
        }

        if (_charaData.PlayerData.memoryLacrymas.Find(ml => ml.slotNo == _selectBookShelfSlot) == null)
        {
            return;
        }

        if (_magicCommands.Count == 0)
        {
            return;
        }

        // 初期化・・・キャラリストダイアログと同じようにするよ
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_OPTIONFINISH.ToString()), false, false, "", false, false, false, 1, () =>
        {
            BackShelf();
            return;
        });
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_CoverSet, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString()), false, false, "", false, false, false, 1, () =>
        {
            SetCover();
            return;
        });
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_CoverClear, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_BADGE_CLEAR.ToString()), false, false, "", false, false, false, 1, () =>
        {
            ClearCover();
            return;
        });

        // Turns off shelf input while the cover panel is open. BackShelf turns it back on.
        BookShelfScreenControl(false);

        _panel_Cover.SetActive(true);
        _text_Cover.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_SET_BADGE_MSG.ToString());

        // 全魔導書のセットボタン有効化、セット時に表示を行うメソッド登録も行う
        foreach (var cm in _magicCommands)
        {
            if (cm.activeSelf)
            {
                cm.GetComponent<CanvasGroup>().interactable = true;
                cm.GetComponent<CanvasGroup>().blocksRaycasts = true;
                cm.GetComponent<Canvas>().overrideSorting = true;

                EventTrigger eventTrigger = cm.GetComponent<EventTrigger>();
                eventTrigger.AddPointerEnterListener((_) =>
                {
                    OnCover(cm);
                });

                eventTrigger.AddPointerDownListener((_) =>
                {
                    SetCover();
                });

                cm.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
                {
                    OnCover(cm);
                    return;
                });
            }
        }

        // Grid navigation over the command pool, 10 per row, wrapping.
        SelectableUtility.SetGridNavigationSideToSide(_magicCommands.Select(GetButton), 10, SelectableUtility.SelectionWrapMode.Repeat);

        // Dims every other slot to 0.2 and the ability icons to 0.3, so the selected book's magics
        // stand out.
        foreach (var BO in _bookObjes)
        {
            if (_selectBookShelfSlot != BO.GetComponent<BookShelfMemoryManager>().GetSlotNo())
            {
                BO.GetComponent<CanvasGroup>().alpha = 0.2f;
            }
        }

        foreach (var AL in _abilityLists)
        {
            AL.GetComponent<CanvasGroup>().alpha = 0.3f;
        }

        // Focus starts on the first pooled command.
        _currentCoverIcon = _magicCommands[0];
        _magicCommands[0].GetComponent<Button>().Select();
        _magicCommands[0].GetComponent<CustomButton>().SetPointer();
    }
    private Button GetButton(GameObject obj) => obj?.GetComponent<Button>();

    private void OnCover(GameObject cm)
    {
        // Records the focused command and mirrors it into selection and pointer, so the decide
        // shortcut acts on it.
        _currentCoverIcon = cm;
        cm.GetComponent<Button>().Select();
        cm.GetComponent<CustomButton>().SetPointer();
    }

    /// <summary>
    /// Shows a cover icon only when the slot is filled, its cover UID is not -1, and that UID
    /// matches one of its magics. Otherwise the slot keeps its default look.
    /// </summary>
    private void InitCover(GameObject obj, MemoryLacryma memoryLacryma)
    {
        if (memoryLacryma == null)
        {
            return;
        }
        if (memoryLacryma.bookCover.UID == -1)
        {
            return;
        }
        if (memoryLacryma.MagicList.FindIndex(m => m.UID == memoryLacryma.bookCover.UID) == -1)
        {
            return;
        }
        var eMagicId = memoryLacryma.MagicList.Find(m => m.UID == memoryLacryma.bookCover.UID).EMAGICID;
        var eSinguler = memoryLacryma.MagicList.Find(m => m.UID == memoryLacryma.bookCover.UID).ExMagic.eSINGULAR;

        // The base icon comes from the magic master. An extra singular image is added only when
        // the magic's eSINGULAR is not NONE.
        var spriteIcon = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == eMagicId).SPRITE_ICONA;
        Sprite spriteCHR = null;
        if (eSinguler != ESINGULAR.NONE)
        {
            spriteCHR = GameManager.Ins.systemVariableMaster.SystemImage.SingularImages.Find(s => s.ID == eSinguler).ICONIMAGE;
        }

        obj.GetComponent<BookShelfMemoryManager>().SetCover(true, spriteIcon, spriteCHR, false);
    }

    private void SetCover()
    {
        // Does nothing for an empty slot, or when the focused magic is already the cover.
        var ml = _charaData.PlayerData.memoryLacrymas.Find((ml) => ml.slotNo == _selectBookShelfSlot);
        if (ml == null)
        {
            return;
        }
        if (ml.bookCover.UID == _currentCoverIcon.GetComponent<MagicCommandManager>().ViewData.UID)
        {
            return;
        }

        AudioManager.Ins.PlaySE(ESE.OK);
        AudioManager.Ins.PlaySE(ESE.REWARD);

        foreach (var cm in _magicCommands)
        {
            cm.GetComponent<MagicCommandManager>().SetStar(false);
        }
        // ml is the save-data object, so the new cover UID is held in the save and written out by
        // the autosave in FinishResultScreen.
        ml.bookCover.UID = _currentCoverIcon.GetComponent<MagicCommandManager>().ViewData.UID;
        // Every star is cleared first, so only one command carries the star at a time.
        _currentCoverIcon.GetComponent<MagicCommandManager>().SetStar(true);

        var spriteIcon = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == _currentCoverIcon.GetComponent<MagicCommandManager>().ViewData.Magic.ID).SPRITE_ICONA;
        Sprite spriteCHR = null;
        if (_currentCoverIcon.GetComponent<MagicCommandManager>().ViewData.magicSlotData.ExMagic.eSINGULAR != ESINGULAR.NONE)
        {
            spriteCHR = GameManager.Ins.systemVariableMaster.SystemImage.SingularImages.Find(s => s.ID == _currentCoverIcon.GetComponent<MagicCommandManager>().ViewData.magicSlotData.ExMagic.eSINGULAR).ICONIMAGE;
        }

        _selectBookShelfObj.GetComponent<BookShelfMemoryManager>().SetCover(true, spriteIcon, spriteCHR, true);
        // Marks the session as changed so that closing in VIEWMODE autosaves.
        _changeCover = true;
    }
    private void ClearCover()
    {
        // Does nothing for an empty slot or when no cover is set (UID -1).
        var ml = _charaData.PlayerData.memoryLacrymas.Find((ml) => ml.slotNo == _selectBookShelfSlot);
        if (ml == null)
        {
            return;
        }
        if (ml.bookCover.UID == -1)
        {
            return;
        }

        AudioManager.Ins.PlaySE(ESE.CANCEL);

        foreach (var cm in _magicCommands)
        {
            cm.GetComponent<MagicCommandManager>().SetStar(false);
        }

        // -1 is the no-cover value that InitCover, SetBookDetail and this method check.
        ml.bookCover.UID = -1;
        _selectBookShelfObj.GetComponent<BookShelfMemoryManager>().SetCover(false, null, null, true);
        _changeCover = true;
    }

    /// <summary>
    /// 本棚のスロットが決定されたときの処理
    /// </summary>
    private void SelectedMemoryCommit()
    {
        // Shows a warning and an error sound when no slot is selected or the selected slot is
        // empty. Otherwise it disables the shelf and hands the slot to LoadSelect.
        if (_selectBookShelfSlot == -1)
        {
            UtilityManager.Ins.SetSystemMessagePop(UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BS_LOAD_SLOT_EMPTY), ETEXTTYPE.WARNING, 2f, _systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST);
            AudioManager.Ins.PlaySE(ESE.ERROR);
            return;
        }

        if (_charaData.PlayerData.memoryLacrymas.Find(ml => ml.slotNo == _selectBookShelfSlot) == null)
        {
            UtilityManager.Ins.SetSystemMessagePop(UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BS_LOAD_SLOT_EMPTY), ETEXTTYPE.WARNING, 2f, _systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST);
            AudioManager.Ins.PlaySE(ESE.ERROR);
            return;
        }

        BookShelfScreenControl(false);
        LoadSelect(_selectBookShelfSlot);
    }
    // 魔導書を押下時の処理
    private void TouchMemorySaveLoad()
    {
        // Used by the save shortcut. It does nothing until a slot is selected.
        if (_selectBookShelfSlot != -1)
        {
            MemorySaveLoad(_selectBookShelfSlot);
            return;
        }
    }

    /// <summary>
    /// メモリーのオブジェクトを押した際のセーブ、ロードの処理
    /// </summary>
    /// <param name="slot"></param>
    private void MemorySaveLoad(int slot)
    {
        // Acts only in SAVE. An empty slot is saved at once. A filled slot first asks for
        // confirmation to overwrite, and the dialog shows the slot 1-based, so slot 0 appears as
        // 1.
        Debug.Log("MemorySaveLoad" + slot);
        UnityEvent unityEventYES = new UnityEvent();
        if (_bookShelfManager_In.EBook == EBookShelfMode.SAVE)
        {
            // Input is locked here. The NO path restores it through SubScreenInitialize(false),
            // which calls BookShelfScreenControl(true).
            base.gameObject.GetComponent<CanvasGroup>().interactable = false;

            var ml = _charaData.PlayerData.memoryLacrymas.Find((ml) => ml.slotNo == slot);

            AudioManager.Ins.PlaySE(ESE.DECISION);

            // スロット情報が空っぽならばそのままセーブ
            if (ml == null)
            {
                Debug.Log("スロット" + slot + "へそのまま保存 ");
                StartCoroutine(MemorySave(slot));
                return;
            }

            // 誤操作防止
            SubScreenInitialize(true);
            UnityEvent unityEventNO = new UnityEvent();
            unityEventNO.AddListener(() =>
            {
                SubScreenInitialize(false);
                return;
            });

            unityEventYES.AddListener(() =>
           {
               MemorySaveOverride(slot);
               return;
           });

            // 空っぽでないため上書き保存
            UtilityManager.Ins.AddEventListenerOnDialog(UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BS_SELECT_SLOT) + (slot + 1).ToString() + "\n" + UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BS_SAVESLOT_OVERRIDE), unityEventYES, false, null, unityEventNO, false);
        }
    }

    /// <summary>
    /// Removes every existing memory with this slot number before saving, so the new save is the
    /// only entry for the slot.
    /// </summary>
    private void MemorySaveOverride(int slot)
    {
        // 上書き前にスロット情報を削除してからセーブする処理へ
        _charaData.PlayerData.memoryLacrymas.RemoveAll(ml => ml.slotNo == slot);
        StartCoroutine(MemorySave(slot));
    }

    #endregion "魔導書選択後の行動"
    #region "本棚同士で情報を擦り合わせる"

    /// <summary>
    /// 実際にセーブする処理
    /// </summary>
    /// <param name="slot"></param>
    /// <returns></returns>
    private IEnumerator MemorySave(int slot)
    {
        // Locks the screen for the rest of the save. Select listeners are removed so the saved
        // book's detail stays shown, and the menu, shortcuts and all inputs are disabled.
        foreach (var item in _bookObjes)
        {
            item.GetComponent<CustomButton>().RemoveAllListenerOnSelect();
        }
        SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.MENU).SetActive(false);
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        BookShelfScreenControl(false);

        GetCanvasGroup(_fadePanelB).interactable = false;
        foreach (Transform child in _content.transform)
        {
            child.gameObject.GetComponent<CanvasGroup>().interactable = false;
        }

        //基底オブジェクトへのイベントトリガーを無効化して、掴み続けるのを防止
        UtilityManager.Ins.EnableEventListener(gameObject, false);

        // 新しいのを格納
        var memoryLacryma = new MemoryLacryma();

        // The save source is the main character from the save data, not _charaData.
        CharaData currentCharaData = _saveData.GetMainCharaData();

        memoryLacryma.slotNo = slot;
        memoryLacryma.Hp = currentCharaData.Hp;
        memoryLacryma.Mp = currentCharaData.Mp;
        memoryLacryma.MpGain = currentCharaData.MpGain;
        memoryLacryma.Atk = currentCharaData.Atk;
        memoryLacryma.Def = currentCharaData.Def;
        memoryLacryma.Spd = currentCharaData.Spd;
        memoryLacryma.Luc = currentCharaData.Luc;

        // Each list is copied element by element into the new memory's own lists, so later edits
        // to the current lacryma's lists do not change the save.
        foreach (var eid in currentCharaData.PlayerData.currentLacryma.AbilityIds)
        {
            memoryLacryma.AbilityIds.Add(eid);
        }

        foreach (var matrix in currentCharaData.PlayerData.currentLacryma.AbilityMatrices)
        {
            memoryLacryma.AbilityMatrices.Add(matrix);
        }
        // Setting NewFlg inside the foreach compiles only because the entries are reference types.
        // The same magic objects are therefore cleared and shared by both lists.
        foreach (var magic in currentCharaData.PlayerData.currentLacryma.MagicList)
        {
            magic.NewFlg = false;
            memoryLacryma.MagicList.Add(magic);
        }
        // Only the cover's two ID lists are copied. The new memory's cover UID is whatever a new
        // MemoryLacryma starts with.
        foreach (var skill in currentCharaData.PlayerData.currentLacryma.bookCover.eMAGICIDs)
        {
            memoryLacryma.bookCover.eMAGICIDs.Add(skill);
        }
        foreach (var skill in currentCharaData.PlayerData.currentLacryma.bookCover.EABILITIDs)
        {
            memoryLacryma.bookCover.EABILITIDs.Add(skill);
        }

        foreach (var skill in currentCharaData.PlayerData.currentLacryma.flexChains)
        {
            memoryLacryma.flexChains.Add(skill);
        }

        // The memory goes to the playable character whose ID matches the main character, with a
        // fresh UID from that character's data.
        var currentdata = _saveData.PlayableCharacters.Find(cd => cd.PlayerData.eCHARAID == currentCharaData.PlayerData.eCHARAID);
        memoryLacryma.UID = currentdata.PlayerData.GetMemoryLacrymaUid();
        currentdata.PlayerData.memoryLacrymas.Add(memoryLacryma);

        // Finds the shelf entry by slot number and redraws it as filled, then clears its cover
        // icon.
        var bookShelf = bookShelves.Find(bs => bs.slot == slot);
        //保存を行った本棚のオブジェクトにセーブを反映させる
        var ins = new BookShelfMemoryManager.BookShelfMemory_In();
        ins.bookCover = _charaData.PlayerData.currentLacryma.bookCover;
        ins.EmptyFlg = false;
        ins.eBOOKTYPE = BookShelfMemoryManager.EBOOKTYPE.BOOKSHELF;
        bookShelf.obj.GetComponent<BookShelfMemoryManager>().Initialized(ins);
        bookShelf.obj.GetComponent<BookShelfMemoryManager>().SetCover(false, null, null, true);

        UtilityManager.Ins.SetSystemMessagePop(UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BS_SYSTEM_MSG_SAVE_BOOK_SHELF), ETEXTTYPE.NOMAL, 2f, _systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST);
        AudioManager.Ins.PlaySE(ESE.se_btl_twinkl);
        AudioManager.Ins.PlaySE(ESE.se_btl_ice_burst_s, false);
        AudioManager.Ins.PlaySE(ESE.se_btl_lantern_s, false);

        //セーブしたメモリーラクリマの情報を更新する
        ClearBookDetail();
        SetBookDetail(memoryLacryma);

        gameObject.GetComponent<CanvasGroup>().interactable = false;
        // Waits END_WAIT seconds from the result variables, then closes the shelf.
        yield return new WaitForSeconds(_resultVariable.END_WAIT);
        FinishResultScreen();
    }
    #endregion "本棚同士で情報を擦り合わせる"

    /// <summary>
    /// subScreen使用時のイベント初期化
    /// </summary>
    /// <param name="flg"></param>
    public void SubScreenInitialize(bool flg)
    {
        // Calls must be paired. true clears shortcuts and input and remembers the current
        // selection. false restores input, rebuilds only the mode's shortcuts, and reselects the
        // remembered object.
        if (flg)
        {
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            UtilityManager.Ins.AwayPointer();
            BookShelfScreenControl(false);
            _prevSelectedObj = EventSystem.current.currentSelectedGameObject;
        }
        else
        {
            BookShelfScreenControl(true);
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            SetShortCut(_bookShelfManager_In.EBook);
            if (_prevSelectedObj != null)
            {
                AudioManager.Ins.SetCancelSE(ESE.SELECT);
                _prevSelectedObj.GetComponent<Button>().Select();
            }
        }
    }

    /// <summary>
    /// 魔導書本閲覧画面を開く
    /// </summary>
    private void OpenGlowRestScreen()
    {
        // Opens the growing character's current data in a view-only rest screen and hides this
        // object. EndEvent_UI restores shelf input, and EndEvent reactivates this object and
        // re-raises the menu plate.
        AudioManager.Ins.PlaySE(ESE.OK);
        Debug.Log("OpenGlowRestScreen");

        RestManager.RestViewData restViewData = new RestManager.RestViewData();

        SubScreenInitialize(true);
        restViewData.EndEvent_UI.AddListener(() =>
        {
            SubScreenInitialize(false);
            return;
        });
        restViewData.ViewMode = RestManager.EVIEW_MODE.VIEWMODE;
        restViewData.PARENTSCREEN = ESCREEN.BOOKSHELF;
        restViewData.CharaDatas.Add(_bookShelfManager_In.GrowCharaData);

        // The shared end event is cleared first so listeners from an earlier opening do not stack
        // up.
        _unityEvent.RemoveAllListeners();
        _unityEvent.AddListener(() =>
        {
            CloseRestScreen();
            return;
        });
        _unityEvent.AddListener(() =>
        {
            BDUISetUp();
            return;
        });
        restViewData.EndEvent = _unityEvent;

        GameManager.Ins.OpenRestScreen(restViewData);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 魔導書本閲覧画面を開く
    /// </summary>
    private void OpenRestScreen()
    {
        // In SAVE, only the selected slot's character is shown. In the other modes, every filled
        // slot is listed, and choosing one in the rest screen calls LoadSelect with the slot
        // chosen here.
        AudioManager.Ins.PlaySE(ESE.OK);
        Debug.Log("OpenRestScreen" + _selectBookShelfSlot);

        // 魔導書画面の本での閲覧で使用するので格納
        var index = _selectBookShelfSlot;

        RestManager.RestViewData restViewData = new RestManager.RestViewData();

        SubScreenInitialize(true);
        restViewData.EndEvent_UI.AddListener(() =>
        {
            SubScreenInitialize(false);
            return;
        });

        if (_bookShelfManager_In.EBook == EBookShelfMode.SAVE)
        {
            var charaData = CreateCharaData(index);
            restViewData.ViewMode = RestManager.EVIEW_MODE.VIEWMODE;
            restViewData.PARENTSCREEN = ESCREEN.BOOKSHELF;    // つじつま合わせに本棚を入れてるだけの状態、拠点には戻らない
            if (charaData != null)
            {
                restViewData.CharaDatas.Add(charaData);
            }
        }
        else
        {
            UnityEvent unityEvent = new UnityEvent();
            unityEvent.AddListener(() =>
                {
                    // 選択中の魔導書を受け渡し
                    LoadSelect(index);
                    return;
                });
            restViewData.SelectedEvent = unityEvent;
            if (_bookShelfManager_In.EBook == EBookShelfMode.VIEWMODE)
            {
                restViewData.ViewMode = RestManager.EVIEW_MODE.VIEWMODE;
            }
            else
            {
                restViewData.ViewMode = RestManager.EVIEW_MODE.SELECTED_MODE;
            }
            restViewData.PARENTSCREEN = ESCREEN.BOOKSHELF;

            // CharaIndex is the selected slot's position among filled slots only. With slots 0, 2
            // and 3 filled and slot 2 selected, the list is [0, 2, 3] and CharaIndex is 1.
            var charaindex = 0;
            for (int i = 0; i < _charaData.PlayerData.StorageLacryma; i++)
            {
                var charaData = CreateCharaData(i);

                if (i == index)
                {
                    restViewData.CharaIndex = charaindex;
                }
                if (charaData != null)
                {
                    restViewData.CharaDatas.Add(charaData);
                    charaindex++;
                }
            }
        }
        // Returns without opening the rest screen when no slot has data.
        if (restViewData.CharaDatas.Count == 0)
        {
            Debug.Log("キャラ情報が設定された魔導書が存在しない");
            return;
        }

        _unityEvent.RemoveAllListeners();
        _unityEvent.AddListener(() =>
        {
            CloseRestScreen();
            return;
        });
        _unityEvent.AddListener(() =>
        {
            BDUISetUp();
            return;
        });
        restViewData.EndEvent = _unityEvent;

        GameManager.Ins.OpenRestScreen(restViewData);
        gameObject.SetActive(false);
    }

    private void BDUISetUp()
    {
        // Only SAVE uses the BD UI menu plate. It sets the save layer order, turns off the dungeon
        // screen and makes the plate active and clickable.
        if (_bookShelfManager_In.EBook == EBookShelfMode.SAVE)
        {
            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIOrderInLayer(_systemVariableMaster.ScreenBookShelf.customOrderSave);
            UtilityManager.Ins.DungeonScreenControl(false);
            GameObject plate = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.MENU);
            plate.SetActive(true);
            plate.GetComponent<CanvasGroup>().interactable = true;
            plate.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

    }
    /// <summary>
    /// ロード選択時の処理
    /// </summary>
    /// <param name="slot"></param>
    public void LoadSelect(int slot)
    {
        // Reactivates this object, which may have been hidden by the rest screen, before passing
        // the slot to CharaSelectManager and closing.
        gameObject.SetActive(true);
        SingletonMonoBehaviour<CharaSelectManager>.Ins.ReturnBookShelf(slot);
        FinishResultScreen();
    }

    private void CloseRestScreen()
    {
        // Reactivates this object after the rest screen ends.
        gameObject.SetActive(true);
    }

    private CharaData CreateCharaData(int slot)
    {
        // Builds a standalone CharaData from the slot's memory as currentLacryma, using the
        // character master's ability and status tables. Position and sequence come from
        // _charaData. An empty slot returns null.
        MemoryLacryma memoryLacryma = _charaData.PlayerData.memoryLacrymas.Find(ml => ml.slotNo == slot);
        if (memoryLacryma == null)
        {
            Debug.Log("Empty Slot " + slot);
            return null;
        }

        var charaData = new CharaData(); //キャラ情報を格納するクラス
        var chara = _charaMaster.Charas.Find((ch) => ch.ID == _bookShelfManager_In.GrowCharaData.PlayerData.eCHARAID); //キャラマスタからキャラIDを元に使用するキャラクター情報を取得

        PlayerData playerData = new PlayerData(); //キャラ情報をプレイヤーデータとして加工して格納
        playerData.eCHARAID = chara.ID;

        playerData.currentLacryma = memoryLacryma;

        //指定したスロットの数値とかを持たせます。
        playerData.EABILITYTABLEID = chara.EABILITYTABLEID;
        playerData.ESTATUSTABLEID = chara.ESTATUSTABLEID;

        charaData.InitPlayerStatus(playerData, _charaData.ePOS, _charaData.SEQ);

        return charaData;
    }

    /// <summary>
    /// しおり登録時の動作
    /// 本魔導書画面を開いたキャラに選択した魔導書を登録し、本棚画面を閉じる
    /// </summary>
    private void FinishResultScreen_bookmark()
    {
        // Stores the selected slot on the character as its bookmark index, then closes without the
        // EndEventUI or autosave steps of FinishResultScreen.
        _charaData.bookmarkindex = _selectBookShelfSlot;
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        AudioManager.Ins.PlaySE(ESE.BOOK_CLOSE);
        GameManager.Ins.CloseBookShelfScreen(_bookShelfManager_In);
    }

    /// <summary>
    /// 魔導書保管画面を閉じる
    /// </summary>
    private void FinishResultScreen()
    {
        // okイベント破棄
        _bookShelfManager_In.okEvent = null;

        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        if (_bookShelfManager_In.EndEventUI != null)
        {
            _bookShelfManager_In.EndEventUI.Invoke();
        }
        if (_changeCover && _bookShelfManager_In.EBook == EBookShelfMode.VIEWMODE)
        {
            GameManager.Ins.AutoSave(true, false, true, true);
        }
        AudioManager.Ins.PlaySE(ESE.BOOK_CLOSE);
        GameManager.Ins.CloseBookShelfScreen(_bookShelfManager_In);
    }

    public void BookShelfScreenControl(bool Flg)
    {
        // Turns this screen's input and raycasts on or off together.
        GetComponent<CanvasGroup>().interactable = Flg;
        GetComponent<CanvasGroup>().blocksRaycasts = Flg;
    }

    /// <summary>
    /// チュートリアル出現判断
    /// </summary>
    /// <param name="tUTORIALID"></param>
    private void CheckTutorial(TUTORIALID tUTORIALID)
    {
        // Shows the tutorial only if it was not recorded before. The ID is recorded before
        // opening, so it appears once.
        if (UtilityManager.Ins.IsGotTutorial(tUTORIALID))
        {
            return;
        }

        List<TUTORIALID> idList = new List<TUTORIALID>();
        idList.Add(tUTORIALID);
        UtilityManager.Ins.AddTutorial(idList);
        OpenTutorial(tUTORIALID);
    }

    private void OpenTutorial(TUTORIALID tUTORIALID)
    {
        // Locks the shelf while the tutorial is open. CloseTutorial unlocks it through
        // SubScreenInitialize(false).
        AudioManager.Ins.PlaySE(ESE.BOOK_OPEN, false);
        SubScreenInitialize(true);
        UnityEvent unityEvent = new UnityEvent();
        unityEvent.AddListener(() =>
        {
            CloseTutorial();
            return;
        });
        UtilityManager.Ins.OpenTutorial(tUTORIALID, unityEvent, false);
    }

    private void CloseTutorial()
    {
        AudioManager.Ins.PlaySE(ESE.BOOK_CLOSE, false);
        SubScreenInitialize(false);
    }
}
