/*
 * Runs the magic-book screen. The player picks a magic from a character's list, and the screen
 * then adds, replaces, deletes, levels up, enhances or enchants it, depending on the mode in
 * MagicSelectManager_In. Initialize wires the buttons, backs up and rearranges the battle UI, and
 * then calls SetMagicBook, which fills the reward or prompt side (MagicSetting, SetRewardMagic)
 * and the list (SetCurrentMagic). Icon clicks, the change button and the decision shortcut all go
 * to TouchChange. TouchChange checks the choice and opens a confirmation dialog whose yes-handler
 * starts a Commit method. Each Commit method edits the character's current slot list in place,
 * plays DOTween moves and particle effects, and usually ends in CloseScreen, which restores the
 * backed-up UI and passes EndEvent to the game manager. The enchant mode adds a two-choice picker
 * with paid rerolls, and two amulet checks can run a second round by calling Initialize again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using CALBETEC;
using CALBETEC.UI;

using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MAGICSELECT
{
    /// <summary>
    /// There is one instance per scene through SingletonMonoBehaviour. Initialize sets or re-reads
    /// most fields below. The counters _rerollCnt, _deletecount and _enchantcount are only ever
    /// increased in this class, so their values carry over between openings while this component
    /// lives.
    /// </summary>
    public class MagicSelectManager : SingletonMonoBehaviour<MagicSelectManager>
    {
        [SerializeField] GameObject _textTitleLeft;

        /// <summary>
        /// Reward panel. _rewardMagicIcon carries a MagicCommandManager that SetRewardMagic
        /// initialises. It is also the object that the add, change and delete animations move along
        /// their paths.
        /// </summary>
        [SerializeField] GameObject _rewardMagicIcon;
        [SerializeField] GameObject _textRewardMagicDescription;
        [SerializeField] GameObject _textRewardMagicTextName;

        [SerializeField] GameObject _buttonClose;
        [SerializeField] GameObject _textClose;
        [SerializeField] GameObject _buttonChange;
        [SerializeField] GameObject _textChange;

        /// <summary>
        /// _magicIconPrefab is instantiated once per MP point of the reward magic under
        /// _rewardMPLayout. _magicGetFXPrefab is the particle effect spawned on a slot when a
        /// commit lands.
        /// </summary>
        [SerializeField] GameObject _magicIconPrefab;
        [SerializeField] GameObject _rewardMPLayout;
        [SerializeField] GameObject _magicGetFXPrefab;
        /// <summary>
        /// _MagicList holds the MagicListManager that owns the icon list, the current selection and
        /// its UID. The direct children of _currentMagicIconBaseDesigne are the empty slot targets
        /// that Awake collects.
        /// </summary>
        [SerializeField] GameObject _MagicList;
        [SerializeField] GameObject _panelBook;
        [SerializeField] GameObject _currentMagicIconBaseDesigne;
        [SerializeField] GameObject _magicRewardPanel;

        /// <summary>
        /// In the DEL, ENHANCE and SINGULA modes the customize panel replaces the reward panel and
        /// shows the prompt text that MagicSetting builds.
        /// </summary>
        [SerializeField] GameObject _custmizePanel;
        [SerializeField] GameObject _custmizePromptText;

        [SerializeField] GameObject _enhancePanel;
        [SerializeField] GameObject _imageCurrentMagicDescription;
        [SerializeField] GameObject _textEnhanceValue;

        [SerializeField] GameObject _imageCost;
        [SerializeField] GameObject _textCost;
        [SerializeField] GameObject _textCostData;

        /// <summary>
        /// Page buttons for stepping between characters. Initialize wires their click handlers only
        /// outside ENHANCE mode. UpdatePaginationButton registers their shortcuts only outside ADD
        /// mode.
        /// </summary>
        [SerializeField] GameObject _nextCharaButton;
        [SerializeField] GameObject _prevCharaButton;

        /// <summary>
        /// Overwrite toggle for ENHANCE mode. It is shown only when the reward slot already carries
        /// an enchant. SetOWEnchat flips _oWcheck and dims or brightens _oWCheckImage to match.
        /// </summary>
        [SerializeField] GameObject _oWEnchantButton;
        [SerializeField] GameObject _oWCheckImage;
        [SerializeField] GameObject _oWText;
        [SerializeField] GameObject _oWEnchantNameText;


        /// <summary>
        /// Cached from _MagicList in Initialize. The touch and commit methods read its
        /// SelectedMagicCommand, SelectedMagic, SelectMagicSlotData and SelectMagicUID, so
        /// Initialize must have run before any of them is triggered.
        /// </summary>
        MagicListManager _magicListManager;
        MagicSelectManager_In _magicSelectManager_In;

        SaveData _saveData;

        /// <summary>
        /// Icon instances created by CreMagicIcon. DelMagicIcon destroys them and empties this list
        /// before each rebuild, so it only ever holds the current reward's MP icons.
        /// </summary>
        List<GameObject> _rewardMagicIcons = new List<GameObject>();
        /// <summary>
        /// Empty slot targets, collected once in Awake in child order. GetEmptySlot indexes this
        /// list by the number of magics the character currently has.
        /// </summary>
        List<GameObject> _EmptyCmdObjPoint = new List<GameObject>();

        GameObject _screenBDUI;
        BDUIManager _bDUIManager;
        GameObject _bDUISystemMessage;
        BDUISystemMessage _systemMessage;
        SYS.SystemVariableMaster _systemVariableMaster;
        SYS.ScreenSelectMagicVariable _selectMagicVariable;
        SYS.TextMassage _textMassage;

        BU.BuffDebuffMaster _buffDebuffMaster;
        MAGIC.MagicMaster _magicMaster;
        /// <summary>
        /// In ENHANCE mode this is a one-element list holding only the target character. In every
        /// other mode it is the whole save-data list, so NextChara can page over every character.
        /// </summary>
        List<CHAR.CharaData> _charaDatas;
        CHAR.CharaData _selectCharaData;

        GameObject _selectedMagicCommand;
        MAGIC.Magic _selectedMagic;

        int _selectCommandSeq;

        /// <summary>
        /// In ADD and UPDATE this is the clone built by SetRewardMagic. In ENHANCE it is the
        /// uncloned master entry that matches the reward ID. AddMagic, the TouchChange dialogs and
        /// the enhance highlight in SetCurrentMagic all read its ID.
        /// </summary>
        MAGIC.Magic _rewardMagic;

        /// <summary>
        /// One dialog event shared by every confirmation. Each TouchChange branch clears its
        /// listeners before adding its own commit, so on yes only the commit for the latest choice
        /// runs.
        /// </summary>
        UnityEvent _unityEvent_dialog = new UnityEvent();

        /// <summary>
        /// Enhance effect text built in MagicSetting. TouchChange appends it to the ENHANCE
        /// confirmation dialog. It is reset to empty at the start of every MagicSetting call.
        /// </summary>
        string _msg = "";

        GameObject _bDUiCharaStatus;
        GameObject _bDUiItem;
        GameObject _bDUiMenu;

        /// <summary>
        /// Position of _selectCharaData in _charaDatas. UpdatePaginationButton reads it to decide
        /// which page shortcuts exist, and NextChara writes it when the page changes.
        /// </summary>
        int _charaIndex;
        /// <summary>
        /// Gate for the UPDATE-mode decision. TouchChange shows a warning and refuses the level-up
        /// while this flag is false.
        /// </summary>
        bool _updateFlg;

        [SerializeField]
        GameObject _fadePanel;

        /// <summary>
        /// Mode copied from the input in Initialize. It picks the branch taken in Update,
        /// SetShortCut, MagicSetting, SetCurrentMagic, TouchChange and TouchReturn.
        /// </summary>
        ESELECTMAGICMODE _eSELECTMAGICMODE;

        /// <summary>
        /// Last selection UID seen by Update in ADD mode. It starts at 0, so the first frame on
        /// which the list reports any other UID triggers UpdateCheck.
        /// </summary>
        int _selectUID = 0;
        /// <summary>
        /// Selection saved when a dialog or tutorial locks this screen. SubScreenInitialize(false)
        /// selects it again when the screen unlocks.
        /// </summary>
        GameObject _prevSelectedObj;

        /// <summary>
        /// activeInHierarchy of the status, item and menu UI, recorded before this screen changed
        /// them. CloseScreen writes these values back with SetActive.
        /// </summary>
        bool _backupBduiActie_Status;
        bool _backupBduiActie_Item;
        bool _backupBduiActie_Menu;
        /// <summary>
        /// Set to true by the first Initialize of an opening and cleared by CloseScreen. Later
        /// Initialize calls in the same opening (amulet rounds) therefore keep the original backup
        /// instead of recording this screen's own layout.
        /// </summary>
        bool _backupBduiTaken;

        /// <summary>
        /// Overwrite choice from the toggle. CommitEnhanceMagic applies the reward's enchant to the
        /// upgraded slot only while this is true.
        /// </summary>
        bool _oWcheck;

        /// <summary>
        /// Two-choice enchant picker: a left and a right icon, text, button and particle effect,
        /// all filled by SetSelectEnchant, plus a prompt text.
        /// </summary>
        [SerializeField] GameObject _enPanel;
        [SerializeField] GameObject _enIcon_L;
        [SerializeField] GameObject _enText_L;
        [SerializeField] GameObject _enIcon_R;
        [SerializeField] GameObject _enText_R;
        [SerializeField] GameObject _enBotton_L;
        [SerializeField] GameObject _enBotton_R;
        [SerializeField] GameObject _enFX_L;
        [SerializeField] GameObject _enFX_R;
        [SerializeField] GameObject _enPrompt;
        /// <summary>
        /// Although serialized, this field is overwritten by CommitSingulaMagicSelect with the
        /// confirmed character. Reroll then looks the selected slot up on that character.
        /// </summary>
        [SerializeField] CHAR.CharaData _charaData;

        [SerializeField]
        GameObject _rerollButton;
        [SerializeField]
        GameObject _rerollTitleText;
        [SerializeField]
        GameObject _rerollCostText;
        [SerializeField]
        GameObject _rerollImageIcon;

        [SerializeField]
        GameObject _rerollCostIcon;
        /// <summary>
        /// The reroll price is _rerollCnt * _rerollCost. The first reroll costs 1*2 = 2, then 4,
        /// then 6, because Reroll adds one to _rerollCnt after each paid reroll.
        /// </summary>
        int _rerollCnt = 1;
        int _rerollCost = 2;

        /// <summary>
        /// _prevSingular is the pair of choices currently on screen, copied by SetSelectEnchant and
        /// passed to SelectSingular on the next reroll. _rerollSingulars is the working candidate
        /// list that each reroll rebuilds.
        /// </summary>
        List<DIFF.Singular> _prevSingular;
        List<DIFF.Singular> _rerollSingulars;
        /// <summary>
        /// Copy of the enchant candidates, holding eSINGULAR and Prob only.
        /// CommitSingulaMagicSelect takes it before the first selection, and every reroll starts
        /// from it.
        /// </summary>
        List<DIFF.Singular> _singularPool;

        /// <summary>
        /// Picker button last reported by OnSelectEnchant. The list overload of TouchEnchant
        /// branches on this object's GameObject name.
        /// </summary>
        GameObject _currentEnchant;
        /// <summary>
        /// Count the rounds already run with the delete-card amulet and the double-enchant amulet.
        /// A nonzero count makes the next commit close the screen, and makes TouchReturn close
        /// without invoking the cancel event.
        /// </summary>
        int _deletecount = 0;
        int _enchantcount = 0;
        /// <summary>
        /// Collects the empty slot targets once, before Initialize can run. The list is not rebuilt
        /// afterwards.
        /// </summary>
        void Awake()
        {
            SetEmptySlot();
        }

        void SetEmptySlot()
        {
            // GetComponentInChildren<Transform>() returns the object's own Transform first, so
            // emptyCmds is the base design's transform. The loop below therefore visits its direct
            // children only, not grandchildren.
            var emptyCmds = _currentMagicIconBaseDesigne.GetComponentInChildren<Transform>();
            // When there are no children the list stays empty, and any later GetEmptySlot lookup
            // is out of range.
            if (emptyCmds.childCount == 0) { return; }
            {
                foreach (Transform cmd in emptyCmds)
                {
                    _EmptyCmdObjPoint.Add(cmd.gameObject);
                }
            }
        }

        /// <summary>
        /// Polls once per frame, in ADD mode only. UpdateCheck runs on the frame the list's
        /// selected UID changes, and _selectUID is updated afterwards so each change is handled
        /// once.
        /// </summary>
        private void Update()
        {
            if (_eSELECTMAGICMODE == ESELECTMAGICMODE.ADD)
            {
                if (_magicListManager.SelectMagicUID != _selectUID)
                {
                    UpdateCheck(_selectCharaData);
                    _selectUID = _magicListManager.SelectMagicUID;
                }
            }
        }

        void UpdateCheck(CHAR.CharaData charaData)
        {
        }
        /// <summary>
        /// Entry point, called by the opener and again for the amulet second rounds from CommitFx,
        /// EnchantDouble and CommitDeleteMagic. It reads the masters from GameManager, picks the
        /// character list and current character by mode, rearranges the battle UI, sets texts and
        /// handlers, builds the book and, in SINGULA mode, may open a tutorial.
        /// </summary>
        public void Initialize(MagicSelectManager_In magicSelectManager_In)
        {
            // Depth is switched on here and off again in CloseScreen, so every opening must end
            // through CloseScreen.
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(true);

            // The page button listeners are stripped first. ENHANCE mode skips rewiring them
            // below, so in that mode the buttons do nothing.
            GetButton(_nextCharaButton).RemoveListener();
            GetButton(_prevCharaButton).RemoveListener();

            _magicSelectManager_In = magicSelectManager_In;
            _systemVariableMaster = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster;
            _selectMagicVariable = _systemVariableMaster.ScreenSelectMagic;
            _magicMaster = SingletonMonoBehaviour<GameManager>.Ins.magicMaster;
            _screenBDUI = SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI();

            _saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            _bDUIManager = _screenBDUI.GetComponent<BDUIManager>();
            _bDUISystemMessage = _bDUIManager.GetUIObject(EUIOBJ.SYSTEMMESSAGE);
            _systemMessage = _bDUISystemMessage.GetComponent<BDUISystemMessage>();
            _buffDebuffMaster = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster;
            _textMassage = _systemVariableMaster.TextMassage;
            // ENHANCE works on the character at SEQ only. It gets a fresh one-element list, so
            // paging has nowhere to go and index 0 addresses that character.
            if (_magicSelectManager_In.eSELECTMAGICMODE != ESELECTMAGICMODE.ENHANCE)
            {
                _charaDatas = _saveData.charaDatas;
            }
            else
            {
                _charaDatas = new List<CHAR.CharaData>();
                _charaDatas.Add(_saveData.charaDatas[_magicSelectManager_In.SEQ]);
            }
            _selectedMagicCommand = null;
            _selectedMagic = null;
            _magicListManager = _MagicList.GetComponent<MagicListManager>();
            _eSELECTMAGICMODE = _magicSelectManager_In.eSELECTMAGICMODE;
            // The status, item and menu objects come from the BDUIManager singleton. The backup
            // and the filtering below work on these three objects.
            _bDUiCharaStatus = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS);
            _bDUiItem = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.ITEM);
            _bDUiMenu = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.MENU);
            // ADD opens on the character at SEQ in the full list. Every other mode starts on the
            // first entry, which in ENHANCE is the SEQ character itself.
            if (_eSELECTMAGICMODE == ESELECTMAGICMODE.ADD)
            {
                _selectCharaData = _charaDatas[_magicSelectManager_In.SEQ];
                _charaIndex = _magicSelectManager_In.SEQ;
            }
            else
            {
                _selectCharaData = _charaDatas[0];
                _charaIndex = 0;
            }
            // Turns all status children back on first so that the hiding from a previous session
            // or page does not linger. The backup is then taken once per opening, and
            // ShowBDUICharaStatsu hides the other characters.
            ShowBDUICharaStatsuRest();
            if (!_backupBduiTaken)
            {
                BackUPBDUIStatus();
                _backupBduiTaken = true;
            }
            // Runs after the backup so that the hiding of other characters is not recorded as the
            // saved state.
            ShowBDUICharaStatsu();
            TextInitialize();

            //CloseButton
            _buttonClose.GetComponent<Button>().RemoveAllAndAddListener(() =>
            {
                TouchReturn();
            });
            _textChange.GetComponent<TextMeshProUGUI>().color = Color.grey;

            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN);
            // Fades the screen in from alpha 0 to 1 over 0.6 seconds with DOTween.
            _fadePanel.GetComponent<CanvasGroup>().alpha = 0f;
            _fadePanel.GetComponent<CanvasGroup>().DOFade(1f, 0.6f);
            _textTitleLeft.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                       COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                             SYSTEM_TITLE_SELECT_REWARD_MAGIC);
            _magicListManager.InitTextLabel(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                 COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                       SYSTEM_TITLE_SELECT_MAGIC_LIST_TITLE));
            if (_eSELECTMAGICMODE != ESELECTMAGICMODE.ENHANCE)
            {
                GetButton(_nextCharaButton).RemoveAllAndAddListener(() => { NextChara(true); });
                GetButton(_prevCharaButton).RemoveAllAndAddListener(() => { NextChara(false); });
            }

            _buttonChange.GetComponent<Button>().RemoveAllAndAddListener(() =>
            {
                TouchChange();
            });
            // SetMagicBook fills both sides and picks the first selection. In ENHANCE mode it
            // depends on _rewardMagic, which MagicSetting sets inside it.
            SetMagicBook();

            // The enchant tutorial is considered only in SINGULA mode, and CheckTutorial opens it
            // only once.
            if (_eSELECTMAGICMODE == ESELECTMAGICMODE.SINGULA)
            {
                CheckTutorial(TUT.TUTORIALID.TR_DUNGEON_008);
            }
        }

        /// <summary>
        /// Rebuilds the reward side and the list for _selectCharaData, registers the shortcuts and
        /// the grid navigation over the list's buttons, and then selects an icon. Initialize and
        /// each page change call it.
        /// </summary>
        void SetMagicBook()
        {
            MagicSetting(_magicSelectManager_In.magicReward, _selectCharaData);
            SetShortCut();
            _MagicList.GetComponent<MagicListManager>().GetIcons().Select(GetButton).SetGridNavigationSideToSide(4);
            // In ENHANCE mode the first icon whose magic ID equals the reward ID is selected, so
            // focus lands on a copy that can be upgraded. With no match, or in any other mode, the
            // first icon is chosen. Both paths read index 0, so the list needs at least one icon.
            if (_eSELECTMAGICMODE == ESELECTMAGICMODE.ENHANCE)
            {
                bool check = false;
                foreach (GameObject icon in _MagicList.GetComponent<MagicListManager>().GetIcons())
                {
                    if (icon.GetComponent<MagicCommandManager>().ViewData.Magic.ID == _rewardMagic.ID)
                    {
                        icon.GetComponent<Button>().Select();
                        check = true;
                        break;
                    }
                }
                if (!check)
                {
                    _MagicList.GetComponent<MagicListManager>().GetIcons()[0].GetComponent<Button>().Select();
                }
            }
            else
            {
                _MagicList.GetComponent<MagicListManager>().GetIcons()[0].GetComponent<Button>().Select();
            }
        }

        /// <summary>
        /// Moves one page forward (Flg true) or back within _charaDatas. The starting position is
        /// found by the current character's SEQ, not by _charaIndex. ADD mode never pages.
        /// </summary>
        void NextChara(bool Flg)
        {
            if (_eSELECTMAGICMODE == ESELECTMAGICMODE.ADD) { return; }

            int tempindex = _charaDatas.FindIndex(cd => cd.SEQ == _selectCharaData.SEQ);
            if (Flg)
            {
                tempindex++;
            }
            else
            {
                tempindex--;
            }
            // Out-of-range targets log and return with nothing changed. For example, with three
            // characters, moving forward from index 2 gives 3 and stops here.
            if (tempindex < 0 || _charaDatas.Count <= tempindex)
            {
                Debug.Log("Index Over tempindex: " + tempindex);
                return;
            }
            var chara = _charaDatas[tempindex];
            _charaIndex = tempindex;
            if (chara == null)
            {
                Debug.Log("Index none");
                return;
            }
            if (Flg)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, true);
            }
            else
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, true);
            }
            // After the switch, the status UI is reset and filtered for the new character and the
            // book is rebuilt. The shortcuts are then registered again so the page buttons match
            // the new index.
            _selectCharaData = chara;
            ShowBDUICharaStatsuRest();
            ShowBDUICharaStatsu();
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true);
            SetMagicBook();
            if (_MagicList.GetComponent<MagicListManager>().GetIcons()[0] != null)
            {
                _MagicList.GetComponent<MagicListManager>().GetIcons()[0].GetComponent<Button>().Select();
            }
            SetShortCut();
        }

        /// <summary>
        /// Turns every direct child of the status UI back on, undoing the filtering of
        /// ShowBDUICharaStatsu. Initialize, page changes and CloseScreen call it before filtering
        /// again or restoring.
        /// </summary>
        void ShowBDUICharaStatsuRest()
        {
            foreach (Transform obj in _bDUiCharaStatus.GetComponentInChildren<Transform>())
            {
                obj.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Records whether the status, item and menu UI are active, then forces status on and item
        /// and menu off for this screen. It must run once per opening, before this screen changes
        /// those objects; otherwise CloseScreen would restore this screen's own layout.
        /// </summary>
        void BackUPBDUIStatus()
        {
            _backupBduiActie_Status = _bDUiCharaStatus.activeInHierarchy;
            _backupBduiActie_Item = _bDUiItem.activeInHierarchy;
            _backupBduiActie_Menu = _bDUiMenu.activeInHierarchy;
            if (!_backupBduiActie_Status)
            {
                _bDUiCharaStatus.SetActive(true);
            }
            if (_backupBduiActie_Item)
            {
                _bDUiItem.SetActive(false);
            }
            if (_backupBduiActie_Menu)
            {
                _bDUiMenu.SetActive(false);
            }
        }

        /// <summary>
        /// Raises the status canvas to sorting order 90. Among its direct children, it hides each
        /// BDUIStatusManager whose CharaSEQ differs from the current character and shows every
        /// child without that component. TouchReturn lowers the order to 54 while a reward screen
        /// exists.
        /// </summary>
        void ShowBDUICharaStatsu()
        {
            _bDUiCharaStatus.GetComponent<Canvas>().sortingOrder = 90;
            foreach (Transform obj in _bDUiCharaStatus.GetComponentInChildren<Transform>())
            {
                if (obj.gameObject.gameObject.GetComponent<BDUIStatusManager>() != null)
                {
                    if (obj.gameObject.GetComponent<BDUIStatusManager>().CharaSEQ != _selectCharaData.SEQ)
                    {
                        obj.gameObject.SetActive(false);
                    }
                }
                else
                {
                    obj.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Returns the Button on obj, or null when obj is null. The LINQ Select calls over the icon
        /// lists also use it as their selector.
        /// </summary>
        Button GetButton(GameObject obj)
        {
            return obj?.GetComponent<Button>();
        }

        /// <summary>
        /// Locks (true) or unlocks (false) this screen around dialogs and tutorials. Locking clears
        /// the shortcuts, hides the pointer and the description board, disables interaction and
        /// raycasts, and saves the selection. Unlocking re-enables them, registers the shortcuts
        /// again and reselects the saved object. Each dialog's no-handler calls it with false, so
        /// the two calls stay paired.
        /// </summary>
        public void SubScreenInitialize(bool flg)
        {

            if (flg)
            {
                ShortCutUIManager.Ins.ClearShortCut();
                SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
                SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
                gameObject.GetComponent<CanvasGroup>().interactable = false;
                gameObject.GetComponent<GraphicRaycaster>().SetEnable(false);
                // Saved last, after the pointer was sent away, so the selection restored later is
                // the one the player had before the lock.
                _prevSelectedObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            }
            else
            {
                gameObject.GetComponent<CanvasGroup>().interactable = true;
                gameObject.GetComponent<GraphicRaycaster>().SetEnable(true);
                SetShortCut();
                // Skipped when nothing was selected. The saved object must carry a Button, because
                // Select is called through it.
                if (_prevSelectedObj != null)
                {
                    _prevSelectedObj.GetComponent<Button>().Select();
                }
            }
        }

        /// <summary>
        /// Registers controller shortcuts: back on the close button, then a decision shortcut on
        /// _buttonChange whose label depends on the mode, then the page shortcuts. Clearing first
        /// stops each call from stacking on the previous set.
        /// </summary>
        public void SetShortCut()
        {
            ShortCutUIManager.Ins.ClearShortCut();

            ShortCutUIManager.Ins.SetConsole(_buttonClose, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                          COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                                SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1f, () =>
                                                                                                                                          {
                                                                                                                                              TouchReturn();
                                                                                                                                          }, false, false, false);
            // ENHANCE and SINGULA share the plain decision label, while ADD, DEL and UPDATE get
            // their own labels. Every branch calls TouchChange, the same handler used by icon
            // clicks and the change button.
            switch (_eSELECTMAGICMODE)
            {
                case ESELECTMAGICMODE.ADD:
                    ShortCutUIManager.Ins.SetConsole(_buttonChange, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                   COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_MAGICREPLACE.
                                                                                                                                                         ToString()), false, false, "", false,
                                                                                                                                                   false, false, 1f, () =>
                                                                                                                                                   {
                                                                                                                                                       TouchChange();
                                                                                                                                                   }, false, false, false);
                    break;
                case ESELECTMAGICMODE.DEL:
                    ShortCutUIManager.Ins.SetConsole(_buttonChange, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                   COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_MAGICDEL.
                                                                                                                                                         ToString()), false, false, "", false,
                                                                                                                                                   false, false, 1f, () =>
                                                                                                                                                   {
                                                                                                                                                       TouchChange();
                                                                                                                                                   }, false, false, false);
                    break;
                case ESELECTMAGICMODE.ENHANCE:
                    ShortCutUIManager.Ins.SetConsole(_buttonChange, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                   COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString()),
                                                                                                                                                   false, false, "", false, false, false, 1f, () =>
                                                                                                                                                   {
                                                                                                                                                       TouchChange();
                                                                                                                                                   }, false, false, false);
                    break;
                case ESELECTMAGICMODE.UPDATE:
                    ShortCutUIManager.Ins.SetConsole(_buttonChange, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                   COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_MAGICUPDATE.
                                                                                                                                                         ToString()), false, false, "", false,
                                                                                                                                                   false, false, 1f, () =>
                                                                                                                                                   {
                                                                                                                                                       TouchChange();
                                                                                                                                                   }, false, false, false);
                    break;
                case ESELECTMAGICMODE.SINGULA:
                    ShortCutUIManager.Ins.SetConsole(_buttonChange, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                   COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString()),
                                                                                                                                                   false, false, "", false, false, false, 1f, () =>
                                                                                                                                                   {
                                                                                                                                                       TouchChange();
                                                                                                                                                   }, false, false, false);
                    break;
            }
            UpdatePaginationButton();
        }

        /// <summary>
        /// Adds page shortcuts only where a neighbour exists. With three characters, index 0 gets
        /// only next, index 1 gets both, and index 2 gets only previous. A single character, or ADD
        /// mode, gets none, and SetRestNP is not called.
        /// </summary>
        void UpdatePaginationButton()
        {
            if (_eSELECTMAGICMODE == ESELECTMAGICMODE.ADD) { return; }
            if (_charaDatas.Count != 1)
            {
                if (_charaIndex != 0)
                {
                    ShortCutUIManager.Ins.SetConsole(_prevCharaButton, ESHORTCUTLAYOUT.TOP_L, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                    COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_PREVIOUSPAGE.ToString()),
                                                                                                                                                    false, false, "", false, false, false, 1f, () =>
                                                                                                                                                    {
                                                                                                                                                        NextChara(false);
                                                                                                                                                    }, false, false, false);
                }
                if ((_charaIndex + 1) != _charaDatas.Count)
                {
                    ShortCutUIManager.Ins.SetConsole(_nextCharaButton, ESHORTCUTLAYOUT.TOP_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NEXTPAGE.ToString()),
                                                                                                                                                false, false, "", false, false, false, 1f, () =>
                                                                                                                                                {
                                                                                                                                                    NextChara(true);
                                                                                                                                                }, false, false, false);
                }
                ShortCutUIManager.Ins.SetRestNP(true);
            }
        }

        /// <summary>
        /// Fills the reward or customize side for the mode, then builds the list through
        /// SetCurrentMagic. In ENHANCE it also sets _rewardMagic and writes the effect text into
        /// _msg. TouchChange and SetCurrentMagic read both later, so this method must run before
        /// them.
        /// </summary>
        void MagicSetting(MagicReward magicReward, CHAR.CharaData charaData)
        {
            _msg = "";
            Debug.Log("新規魔法");
            //新規魔法
            switch (_eSELECTMAGICMODE)
            {
                // UPDATE and DEL clear the reward display. DEL also swaps to the customize panel
                // and shows a delete prompt.
                case ESELECTMAGICMODE.UPDATE:
                    SetRewardMagic(charaData, null, false);
                    break;

                case ESELECTMAGICMODE.DEL:
                    SetRewardMagic(charaData, null, false);
                    _magicRewardPanel.SetActive(false);
                    _custmizePanel.SetActive(true);
                    _custmizePromptText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                      COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SELECT_MAGIC_DELETE);
                    break;

                case ESELECTMAGICMODE.ADD:

                    SetRewardMagic(charaData, magicReward);
                    break;

                case ESELECTMAGICMODE.ENHANCE:

                    _imageCurrentMagicDescription.SetActive(false);
                    _rewardMagicIcon.SetActive(false);
                    _enhancePanel.SetActive(true);
                    _enhancePanel.SetActive(false);
                    _magicRewardPanel.SetActive(false);
                    _custmizePanel.SetActive(true);
                    // The reward screen's own panel is hidden while this screen sits over it.
                    // TouchReturn in ENHANCE and ADD mode, and CommitAddMagic, show it again.
                    if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null)
                    {
                        SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward().GetComponent<RewardManager>().SwitchRewardPanelView(false);
                    }
                    // Looks the reward ID up in the master without cloning. The text below reads
                    // its TYPE, MAIN_MAGICKIND, special calculation type, ID and buff links.
                    _rewardMagic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == magicReward.magicSlotData.EMAGICID);
                    // The effect text is built in three passes that overwrite each other: by magic
                    // type, then by special calculation type, then by specific magic ID. The last
                    // matching pass decides the format and values. For example, an ATTACK magic
                    // with no matching calculation type and no listed ID keeps the damage format
                    // with VALUE "1".
                    StringConv stringConv = new StringConv();
                    switch (_rewardMagic.TYPE)
                    {
                        case MAGIC.EMAGICTYPE.ATTACK:
                            stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_EFFECT_DAMAGE);
                            break;
                        case MAGIC.EMAGICTYPE.SUPPORT:
                        case MAGIC.EMAGICTYPE.SPCIAL:
                            if (_rewardMagic.MAIN_MAGICKIND == MAGIC.EMAGICKIND.HEAL)
                            {
                                stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                          COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_EFFECT_HEAL);
                            }
                            break;
                        case MAGIC.EMAGICTYPE.DEFFENSE:
                            if (_rewardMagic.MAIN_MAGICKIND == MAGIC.EMAGICKIND.BLOCK)
                            {
                                stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                          COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_EFFECT_BLOCK);
                            }
                            break;
                    }
                    // VALUE is set to "1" after the type pass in every case, so the later passes
                    // only need to change it when their wording differs.
                    stringConv.VALUE = "1";
                    // PowerAddition and PowerDoubling both switch to the buff/debuff format with
                    // the power-up name. They differ only in VALUE_F: "1" versus "0.2".
                    switch (_rewardMagic.specialMagic.cALCTYPE)
                    {
                        case MAGIC.ECALCTYPE.PowerAddition:
                            stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_EFFECT_BUFF_DEBUFF);
                            stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                     COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_POWER_UP);
                            stringConv.VALUE_F = "1";
                            break;
                        case MAGIC.ECALCTYPE.PowerDoubling:
                            stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_EFFECT_BUFF_DEBUFF);
                            stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                     COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_POWER_UP);
                            stringConv.VALUE_F = "0.2";
                            break;
                    }
                    BU.BuffDebuff buffDebuff = null;
                    string ValueTypeName;

                    // The listed IDs take their wording from a linked buff/debuff. Reading
                    // MAGICKINDs[0].BUFFDEBUFFIDs[0] requires the first kind to have at least one
                    // link, and the Find to succeed before vALUTYPE is read.
                    switch (_rewardMagic.ID)
                    {
                        case MAGIC.EMAGICID.MG_DODGE_1:
                        case MAGIC.EMAGICID.MG_Provok:
                        case MAGIC.EMAGICID.MG_vernier:
                        case MAGIC.EMAGICID.MG_Ilbernia:
                        case MAGIC.EMAGICID.MG_STARLIGHT:
                        case MAGIC.EMAGICID.MG_WARCRY:
                        case MAGIC.EMAGICID.MG_W_EX_03:
                        case MAGIC.EMAGICID.MG_GJ_LEVI_SILENT:
                        case MAGIC.EMAGICID.MG_GJ_LEVI_AIR:
                        case MAGIC.EMAGICID.MG_LX_BIG_FIGUAR_EYES:
                        case MAGIC.EMAGICID.MG_GI_GANKO:
                        case MAGIC.EMAGICID.MG_GI_CANA_SLEEP:
                        case MAGIC.EMAGICID.MG_GI_CANA_LOVE:
                        case MAGIC.EMAGICID.MG_GI_CANA_GEKIREI:

                            buffDebuff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == _rewardMagic.MAGICKINDs[0].BUFFDEBUFFIDs[0].EBUFFDEBUFFID);
                            stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_EFFECT_BUFF_DEBUFF);
                            // The localized type name is a template that contains value
                            // placeholders. The Replace chain strips "+[VALUE]", "-[VALUE]",
                            // "+[VALUE_F]" and "+[VALUE_F_G]", so only the name remains in VALUE.
                            stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                     COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_ + buffDebuff.vALUTYPE.ToString()).
                                                                      Replace("+[VALUE]", "").Replace("-[VALUE]", "").Replace("+[VALUE_F]", "").Replace("+[VALUE_F_G]", "");
                            stringConv.VALUE_F = "5%";
                            break;

                        // These four IDs use a fixed status-effect-damage name with VALUE_F "5%"
                        // and no buff lookup. buffDebuff stays null, so no sign swap happens
                        // below.
                        case MAGIC.EMAGICID.MG_FLAME_EXTENSION_01:
                        case MAGIC.EMAGICID.MG_SWORD_EXTENSION_01:
                        case MAGIC.EMAGICID.MG_WIND_EXTENSION_01:
                        case MAGIC.EMAGICID.MG_LX_HOUDEN:

                            stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_EFFECT_BUFF_DEBUFF);
                            stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                     COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_STATUS_EFFECT_DAMAGE);
                            stringConv.VALUE_F = "5%";
                            break;

                        case MAGIC.EMAGICID.MG_W_EX_01:
                        case MAGIC.EMAGICID.MG_Conviction:
                        case MAGIC.EMAGICID.MG_Watch:
                        case MAGIC.EMAGICID.MG_Gale:
                        case MAGIC.EMAGICID.MG_Concentration:
                        case MAGIC.EMAGICID.MG_NEW_SECONDORIGIN:
                        case MAGIC.EMAGICID.MG_FireDash_1:
                        case MAGIC.EMAGICID.MG_Arms:
                        case MAGIC.EMAGICID.MG_armor:
                        case MAGIC.EMAGICID.MG_Irumerer:
                        case MAGIC.EMAGICID.MG_KnightofGod:
                        case MAGIC.EMAGICID.MG_Godscrown:
                        case MAGIC.EMAGICID.MG_KnightofGod_Range:
                        case MAGIC.EMAGICID.MG_Godscrown_Range:
                        case MAGIC.EMAGICID.MG_GodBless:
                        case MAGIC.EMAGICID.MG_ASSULT:
                        case MAGIC.EMAGICID.MG_OUTCROTH:
                        case MAGIC.EMAGICID.MG_IDOLDANCE:
                        case MAGIC.EMAGICID.MG_ORDER:
                        case MAGIC.EMAGICID.MG_MJ_FUNNU:
                        case MAGIC.EMAGICID.MG_MJ_SUIMA:
                        case MAGIC.EMAGICID.MG_MJ_KAIHOU:
                        case MAGIC.EMAGICID.MG_MJ_SEILA:
                        case MAGIC.EMAGICID.MG_GJ_KUROGANE:
                        case MAGIC.EMAGICID.MG_JV_SIERA:
                        case MAGIC.EMAGICID.MG_JV_SHITTO:
                        case MAGIC.EMAGICID.MG_JV_AIZOU:
                        case MAGIC.EMAGICID.MG_LX_IATSU:
                        case MAGIC.EMAGICID.MG_LX_DOKI:
                        case MAGIC.EMAGICID.MG_LX_EVA_STONE_EYES:
                        case MAGIC.EMAGICID.MG_GI_IFU:
                        case MAGIC.EMAGICID.MG_GI_CRUSH_ZETSU:
                        case MAGIC.EMAGICID.MG_GI_CANA_SAIHAI:

                            buffDebuff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == _rewardMagic.MAGICKINDs[0].BUFFDEBUFFIDs[0].EBUFFDEBUFFID);

                            // ATK and DEF debuffs use a key with a D suffix, which selects a
                            // separate name entry for the lowered version. Every other type keeps
                            // the plain key.
                            ValueTypeName = "";
                            switch (buffDebuff.vALUTYPE)
                            {
                                case BU.EVALUTYPE_BUFFDEBUFF.ATK:
                                case BU.EVALUTYPE_BUFFDEBUFF.DEF:
                                    if (buffDebuff.CATEGORY == BU.EBUFFCATEGORY.DEBUFF)
                                    {
                                        ValueTypeName = "D";
                                    }
                                    break;
                            }

                            stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_EFFECT_BUFF_DEBUFF);
                            stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                     COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_ + buffDebuff.vALUTYPE.ToString() + ValueTypeName)
                                                                      .Replace("+[VALUE]", "").Replace("-[VALUE]", "").Replace("+[VALUE_F]", "").Replace("+[VALUE_F_G]", "");
                            stringConv.VALUE_F = "1";
                            break;

                        // These mode magics read their link from the second kind, MAGICKINDs[1],
                        // so their master data needs at least two kinds.
                        case MAGIC.EMAGICID.MG_ModeRaienryu_1:
                        case MAGIC.EMAGICID.MG_ModeEnryuou_1:
                        case MAGIC.EMAGICID.MG_GJ_MODE_TETSURYUEI:
                            buffDebuff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == _rewardMagic.MAGICKINDs[1].BUFFDEBUFFIDs[0].EBUFFDEBUFFID);
                            stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_EFFECT_BUFF_DEBUFF);
                            stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                     COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_ + buffDebuff.vALUTYPE.ToString()).
                                                                      Replace("+[VALUE]", "").Replace("-[VALUE]", "").Replace("+[VALUE_F]", "").Replace("+[VALUE_F_G]", "");
                            stringConv.VALUE_F = "1";
                            break;
                        // This ID uses the count variant of the format and keeps the type name
                        // without stripping its placeholders.
                        case MAGIC.EMAGICID.MG_MJ_SATAN_SOUL:

                            buffDebuff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == _rewardMagic.MAGICKINDs[0].BUFFDEBUFFIDs[0].EBUFFDEBUFFID);
                            stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_EFFECT_BUFF_DEBUFF_COUNT);
                            stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                     COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_ +
                                                                                                           buffDebuff.vALUTYPE.ToString());
                            stringConv.VALUE_F = "1";
                            break;
                    }
                    // _msg takes the text as it is at this point. The +/- swap below changes only
                    // the prompt shown on the customize panel.
                    string enMsg = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
                    _msg = enMsg;
                    // For ATK or DEF debuffs every + in the text becomes -, so a lowered stat
                    // reads as a negative change.
                    if (buffDebuff != null)
                    {
                        switch (buffDebuff.vALUTYPE)
                        {
                            case BU.EVALUTYPE_BUFFDEBUFF.ATK:
                            case BU.EVALUTYPE_BUFFDEBUFF.DEF:
                                if (buffDebuff.CATEGORY == BU.EBUFFCATEGORY.DEBUFF)
                                {
                                    enMsg = enMsg.Replace("+", "-");
                                }
                                break;
                        }
                    }
                    // The prompt is followed by three line breaks, then a TextMeshPro colour tag
                    // wrapping the effect title, two more line breaks and the effect text.
                    _custmizePromptText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                     COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_PROMPT) +
                                                                               System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine +
                                                                               "<color #AA5555>" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                         COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_EFFECT_TITLE) + System.Environment.NewLine +
                                                                               System.Environment.NewLine + enMsg + "</color>";

                    // The overwrite toggle appears only when the reward carries an enchant. Its
                    // label is that enchant's localized name in brackets.
                    if (magicReward.magicSlotData.ExMagic.eSINGULAR != MAGIC.ESINGULAR.NONE)
                    {
                        _oWEnchantButton.SetActive(true);
                        _oWEnchantButton.GetComponent<Button>().RemoveAllAndAddListener(SetOWEnchat);
                        _oWText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                             COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ENCHANT_OVERWRTITE);
                        _oWEnchantNameText.GetComponent<TextMeshProUGUI>().text = "(" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                            COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.
                                                                                                                                                  SYSTEM_ESINGULAR_ + magicReward.magicSlotData.ExMagic.eSINGULAR.ToString()) + ")";
                    }

                    break;
                // Hides the reward side and shows the enchant prompt. The marking of candidate
                // slots happens later in SetCurrentMagic through UpdateSingulaIcon.
                case ESELECTMAGICMODE.SINGULA:
                    _imageCurrentMagicDescription.SetActive(false);
                    _rewardMagicIcon.SetActive(false);
                    _enhancePanel.SetActive(true);
                    _enhancePanel.SetActive(false);
                    _magicRewardPanel.SetActive(false);
                    _custmizePanel.SetActive(true);
                    _custmizePromptText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                     COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SELECT_MAGIC_ENHANCE);
                    break;
            }
            // Runs for every mode after the side panel is set, so every page change also rebuilds
            // the list.
            SetCurrentMagic(charaData);
        }

        /// <summary>
        /// Toggles the overwrite choice and plays a matching sound. The check image at alpha 1
        /// means on, and at 0.2 means off.
        /// </summary>
        void SetOWEnchat()
        {
            if (_oWcheck)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);
                _oWcheck = false;
                _oWCheckImage.GetComponent<Image>().SetAlpha(0.2f);
            }
            else
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
                _oWcheck = true;
                _oWCheckImage.GetComponent<Image>().SetAlpha(1f);
            }
        }
        /// <summary>
        /// Sets the button labels and blanks the reward name and description, so text from an
        /// earlier opening does not show before SetRewardMagic fills them.
        /// </summary>
        void TextInitialize()
        {
            _textChange.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                    COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION);
            _textClose.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                   COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RETURN);

            _textRewardMagicTextName.GetComponent<TextMeshProUGUI>().text = "";
            _textRewardMagicDescription.GetComponent<TextMeshProUGUI>().text = "";
        }

        /// <summary>
        /// With viewFlg true, shows magicReward as the reward: MP icons, localized name,
        /// description, and a MagicCommandManager view with calculated power. With viewFlg false it
        /// clears all of that. A missing reward or master entry logs and recurses once with viewFlg
        /// false, which ends up clearing.
        /// </summary>
        void SetRewardMagic(CHAR.CharaData charaData, MagicReward magicReward = null, bool viewFlg = true)
        {
            if (viewFlg)
            {
                if (magicReward == null)
                {
                    SetRewardMagic(charaData, null, false);
                    Debug.Log("MagicMaster 設定エラー: IDに指定されたMagicが登録されていません ID");
                    return;
                }
                // The master entry is cloned with the reward's enchant data, so name, description
                // and power reflect the enchanted version. The ?. operator yields null for an
                // unknown ID, which the next check handles.
                MAGIC.Magic newMagic = _magicMaster.MAGICs.Find(mg => mg.ID == magicReward.magicSlotData.EMAGICID)?.CloneMagic(magicReward.magicSlotData.ExMagic);

                if (newMagic == null)
                {
                    SetRewardMagic(charaData, null, false);
                    Debug.Log("MagicMaster 設定エラー: IDに指定されたMagicが登録されていません ID" + magicReward.magicSlotData.EMAGICID);
                    return;
                }
                _rewardMagicIcon.SetActive(true);
                if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null)
                {
                    SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward().GetComponent<RewardManager>().SwitchRewardPanelView(false);
                }
                // Creates one MP icon per point of cost, so MPCOST 3 gives three icons. The
                // earlier icons are destroyed first.
                CreMagicIcon(_rewardMagicIcons, _rewardMPLayout, newMagic);


                _textRewardMagicTextName.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                       newMagic.ID.ToString());
                _textRewardMagicDescription.GetComponent<TextMeshProUGUI>().text =
                 SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(SingletonMonoBehaviour<UtilityManager>.Ins.GetMagicDiscription(newMagic.ID, magicReward.magicSlotData, false, charaData, null, false));
                // Stored so that AddMagic and the confirmation texts use this clone's ID.
                _rewardMagic = newMagic;
                MagicCommandManager.MagicViewData magicViewData = new MagicCommandManager.MagicViewData();
                magicViewData.MagicPosition = COMDATA.COMMANDID.NONE;
                magicViewData.Magic = newMagic;
                // The view takes this screen's canvas sorting order, so the icon draws in this
                // screen's layer.
                magicViewData.SortingOder = gameObject.GetComponent<Canvas>().sortingOrder;
                CalcDamageData calcDamageData = new CalcDamageData();
                calcDamageData.charaData = charaData;
                calcDamageData.magicdata = newMagic;
                // CalcPower receives the character's Mp as MpCost plus the reward's enchant and
                // value. SetCurrentMagic uses the same inputs for list entries, so the reward
                // figure and the list figures are comparable.
                calcDamageData.MpCost = charaData.Mp;
                calcDamageData.exMagic = magicReward.magicSlotData.ExMagic;
                calcDamageData.exvalue = magicReward.magicSlotData.Value;
                magicViewData.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPower(calcDamageData);
                magicViewData.Cost = newMagic.MPCOST;
                magicViewData.CurrentMaxMp = charaData.Mp;
                magicViewData.magicSlotData = magicReward.magicSlotData;
                // The reward icon is display only and is made non-interactable before Init.
                _rewardMagicIcon.GetComponent<CanvasGroup>().interactable = false;
                _rewardMagicIcon.GetComponent<MagicCommandManager>().Init(magicViewData);
            }
            else
            {
                DelMagicIcon(_rewardMagicIcons);
                _rewardMagicIcon.SetActive(false);
                _textRewardMagicTextName.GetComponent<TextMeshProUGUI>().text = "";
                _textRewardMagicDescription.GetComponent<TextMeshProUGUI>().text = "";
            }
        }

        /// <summary>
        /// Destroys each instance and empties the list. Unity completes Destroy at the end of the
        /// frame, but the list is cleared at once, so the next build never sees the old entries.
        /// </summary>
        void DelMagicIcon(List<GameObject> icons)
        {
            icons.ForEach(rm =>
            {
                Destroy(rm);
            });
            icons.Clear();
        }

        /// <summary>
        /// Clears the previous icons, then instantiates magic.MPCOST icons under the parent. A cost
        /// of 0 or less leaves the layout empty.
        /// </summary>
        void CreMagicIcon(List<GameObject> icons, GameObject pearent, MAGIC.Magic magic)
        {
            DelMagicIcon(icons);
            for (int i = 0; i < magic.MPCOST; i++)
            {
                GameObject icon = Instantiate(_magicIconPrefab);
                icon.transform.SetParent(pearent.transform);
                icons.Add(icon);
            }
        }
        /// <summary>
        /// Takes 110% of the base power, rounds it up, divides by ten and raises the result to at
        /// least 1. Base 45 gives 49.5, ceiling 50, then 5. Base 21 gives 23.1, ceiling 24, then
        /// 2.4, which the int cast truncates to 2. Base 5 gives 6, then 0.6, which is raised to 1.
        /// </summary>
        int GetEnhanceValue(MAGIC.Magic magic)
        {
            float VALUE = Mathf.Ceil(
             SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower(magic) * 1.1f
            ) / 10;

            if (1 >= VALUE)
            {
                VALUE = 1;
            }
            return (int)VALUE;
        }

        /// <summary>
        /// For magics flagged NOT_ENHANCE it shows the not-enhance text. Otherwise it shows the
        /// effect label followed by +1.
        /// </summary>
        void UpdateEnhanceValue(MAGIC.Magic magic)
        {
            if (magic.NOT_ENHANCE)
            {
                _textEnhanceValue.GetComponent<TextMeshProUGUI>().text =
                        SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NOT_ENHANCE);
                return;
            }
            int value = 1;
            Debug.Log(magic.ID.ToString() + "VALUE " + value);
            _textEnhanceValue.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                          COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                SYSTEM_SELECTMAGIC_EFFECT_VALUE) + "+" +
                                                                     value.ToString();
        }

        /// <summary>
        /// Collects up to three master magics that share the ID's prefix. The enum name is cut
        /// after its first underscore and the digits 1, 2 and 3 are appended. For an ID named AB_2
        /// the prefix is AB_ and the lookups are AB_1, AB_2 and AB_3. Missing ones are skipped, so
        /// the result holds 0 to 3 IDs in level order.
        /// </summary>
        List<MAGIC.EMAGICID> GetAllLevelMagic(MAGIC.EMAGICID eMAGICID)
        {
            List<MAGIC.EMAGICID> eMAGICIDs = new List<MAGIC.EMAGICID>();
            _magicMaster.MAGICs.Find(mg => mg.ID == eMAGICID);

            string strMagicID = eMAGICID.ToString();
            int underscoreIndex = strMagicID.IndexOf("_");

            string idPrefix = strMagicID.Substring(0, underscoreIndex + 1);
            Debug.Log("抽出Magic ID" + idPrefix);
            MAGIC.Magic targetMagic = GetMagic(idPrefix, "1");
            if (targetMagic != null)
            {
                eMAGICIDs.Add(targetMagic.ID);
            }

            targetMagic = GetMagic(idPrefix, "2");
            if (targetMagic != null)
            {
                eMAGICIDs.Add(targetMagic.ID);
            }

            targetMagic = GetMagic(idPrefix, "3");
            if (targetMagic != null)
            {
                eMAGICIDs.Add(targetMagic.ID);
            }
            Debug.Log("対象魔法検索結果" + eMAGICIDs.Count.ToString());

            return eMAGICIDs;
        }

        /// <summary>
        /// Matches the enum name as text, so it finds only IDs whose names are exactly the prefix
        /// followed by the level digit.
        /// </summary>
        MAGIC.Magic GetMagic(string strmagic, string lv)
        {
            return _magicMaster.MAGICs.Find(mg => mg.ID.ToString() == strmagic + lv);
        }
        /// <summary>
        /// Builds one view entry per slot in the character's current slot list, each from a master
        /// clone carrying the slot's enchant data and ex flag, with power from CalcPower. It passes
        /// them to MagicListManager.Init, binds every icon to TouchChange, and adds the decoration
        /// for the mode. CommitFx passes noRaritySort true when it rebuilds after an enchant.
        /// </summary>
        void SetCurrentMagic(CHAR.CharaData charaData, bool noRaritySort = false)
        {
            List<MagicCommandManager.MagicViewData> magicViewDatas = new List<MagicCommandManager.MagicViewData>();
            foreach (MAGIC.MagicSlotData ml in charaData.PlayerData.currentLacryma.MagicList)
            {
                MagicCommandManager.MagicViewData magicViewData = new MagicCommandManager.MagicViewData();
                MAGIC.Magic magic = _magicMaster.MAGICs.Find(mg => mg.ID == ml.EMAGICID).CloneMagic(ml.ExMagic, ml.ex);
                magicViewData.MagicPosition = COMDATA.COMMANDID.NONE;
                magicViewData.Magic = magic;
                CalcDamageData calcDamageData = new CalcDamageData();
                calcDamageData.charaData = charaData;
                calcDamageData.magicdata = magic;
                calcDamageData.exvalue = ml.Value;
                calcDamageData.MpCost = charaData.Mp;
                calcDamageData.exMagic = ml.ExMagic;
                magicViewData.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcPower(calcDamageData);
                magicViewData.Cost = magic.MPCOST;
                magicViewData.CurrentMaxMp = charaData.Mp;
                magicViewData.SortingOder = gameObject.GetComponent<Canvas>().sortingOrder;
                magicViewData.magicSlotData = ml;
                magicViewDatas.Add(magicViewData);
                // SEQ and UID both take the slot UID. The list later reports the selection through
                // SelectMagicUID, and the commit methods use that value to find the slot again in
                // the save data.
                magicViewData.SEQ = ml.UID;
                magicViewData.UID = ml.UID;
            }

            _MagicList.GetComponent<MagicListManager>().Init(magicViewDatas, charaData, _panelBook, COMDATA.EBOOKPOS.LEFT, false, COMDATA.ESCREEN.SELECTMAGIC, gameObject, noRaritySort);
            foreach (GameObject obj in _MagicList.GetComponent<MagicListManager>().GetIcons())
            {
                // Clicking an icon runs TouchChange, which reads the list's current selection, so
                // the confirmation targets the icon in focus.
                GetButton(obj).RemoveAllAndAddListener(() =>
                 {
                     TouchChange();
                 });
            }
            // Decoration per mode: UPDATE runs the list's effect refresh, ENHANCE highlights by
            // _rewardMagic.ID, and SINGULA marks icons from the input's enchant list, sub mode,
            // rarity and type.
            switch (_eSELECTMAGICMODE)
            {
                case ESELECTMAGICMODE.UPDATE:
                    _MagicList.GetComponent<MagicListManager>().UpdateFx();
                    break;

                case ESELECTMAGICMODE.ENHANCE:
                    _MagicList.GetComponent<MagicListManager>().UpdateEnhance(_rewardMagic.ID);
                    break;

                case ESELECTMAGICMODE.SINGULA:
                    _MagicList.GetComponent<MagicListManager>().UpdateSingulaIcon(_magicSelectManager_In.Singulars, _magicSelectManager_In.eSELECTMAGICMODE_SUB, _magicSelectManager_In.eRARITY, _magicSelectManager_In.eMAGICTYPE);
                    break;
            }
        }
        /// <summary>
        /// Checks the current choice for the mode. On failure it shows a warning pop-up and
        /// returns; on success it locks the screen and opens a confirmation dialog. Yes runs the
        /// commit bound to _unityEvent_dialog, and no runs noEvent, which unlocks the screen.
        /// charaData is captured now, so the commit acts on the character shown when the dialog
        /// opened.
        /// </summary>
        public void TouchChange()
        {
            string tmpMsg = "";
            CHAR.CharaData charaData = _selectCharaData;
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true);
            Debug.Log("==> Call TouchChange");
            StringConv stringConv = new StringConv();
            UnityEvent noEvent = new UnityEvent();
            noEvent.AddListener(() =>
             {
                 SubScreenInitialize(false);
             });
            switch (_eSELECTMAGICMODE)
            {
                case ESELECTMAGICMODE.UPDATE:
                    // Without the gate a warning appears and the screen stays unlocked, since
                    // SubScreenInitialize(true) has not run yet.
                    if (!_updateFlg)
                    {
                        SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                            COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                                  SYSTEM_SYSTEM_MSG_SELECT_MAGIC_DONT_UPDATE),
                                                                                                                                            COMDATA.ETEXTTYPE.WARNING);
                        return;
                    }
                    SubScreenInitialize(true);
                    // The level-up text is the reward's localized name, a newline, then the
                    // level-up message.
                    tmpMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _rewardMagic.ID.ToString()) + "\n" +
                            SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                  COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_SELECT_MAGIC_LEVELUP);
                    _unityEvent_dialog.RemoveAllListeners();
                    _unityEvent_dialog.AddListener(() =>
                    {
                        StartCoroutine(CommitChangeMagic(charaData));
                    });
                    SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(tmpMsg, _unityEvent_dialog, false, null, noEvent);
                    break;

                case ESELECTMAGICMODE.DEL:
                    // Deletion needs a selected command, and the slot list must stay above
                    // MagicDelMin. With MagicDelMin 10, a list of 10 warns and a list of 11 may
                    // delete.
                    if (_magicListManager.SelectedMagicCommand == null)
                    {
                        SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                            COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                                  SYSTEM_SYSTEM_MSG_SELECT_MAGIC_DONT_SELECT),
                                                                                                                                            COMDATA.ETEXTTYPE.WARNING);
                        return;
                    }
                    else
                    {
                        if (charaData.PlayerData.currentLacryma.MagicList.Count <= _systemVariableMaster.ScreenSelectMagic.MagicDelMin)
                        {
                            // The warning inserts the minimum itself as VALUE, so the text tells
                            // the player the limit.
                            stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MSG_SELECT_MAGIC_DEL_MIN);
                            stringConv.VALUE = _systemVariableMaster.ScreenSelectMagic.MagicDelMin.ToString();
                            string add_message = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
                            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(add_message, COMDATA.ETEXTTYPE.WARNING);
                            return;
                        }
                        SubScreenInitialize(true);
                        _unityEvent_dialog.RemoveAllListeners();
                        _unityEvent_dialog.AddListener(() =>
                        {
                            StartCoroutine(CommitDeleteMagic(charaData));
                        });
                        stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                  COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_SELECT_MAGIC_DEL);
                        // CARD fills the delete text with the selected magic's localized name.
                        stringConv.CARD = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _magicListManager.SelectedMagic.ID.ToString());
                        tmpMsg = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
                        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(tmpMsg, _unityEvent_dialog, false, null, noEvent);
                    }
                    break;

                case ESELECTMAGICMODE.ADD:
                    // A list of exactly 20, or a forced ReplaceCard, replaces the selected magic,
                    // and a shorter list adds. A list above 20 with ReplaceCard false matches
                    // neither branch, so only the OK sound plays.
                    if (charaData.PlayerData.currentLacryma.MagicList.Count == 20 || _magicSelectManager_In.ReplaceCard)
                    {
                        if (_magicListManager.SelectedMagic == null)
                        {
                            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                                      SYSTEM_SYSTEM_MSG_SELECT_MAGIC_DONT_SELECT),
                                                                                                                                                COMDATA.ETEXTTYPE.WARNING);
                            return;
                        }
                        SubScreenInitialize(true);
                        stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                  COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CHANGECONFIRMATION);
                        // VALUE names the magic being replaced and CARD names the incoming reward.
                        stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _magicListManager.SelectedMagic.ID.ToString());
                        stringConv.CARD = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _rewardMagic.ID.ToString());
                        tmpMsg = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
                        _unityEvent_dialog.RemoveAllListeners();
                        _unityEvent_dialog.AddListener(() =>
                        {
                            StartCoroutine(CommitChangeMagic(charaData));
                        });
                        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(tmpMsg, _unityEvent_dialog, false, null, noEvent);
                        return;
                    }
                    else if (charaData.PlayerData.currentLacryma.MagicList.Count < 20)
                    {
                        SubScreenInitialize(true);
                        stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                  COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_SELECT_MAGIC_ADD);
                        stringConv.CARD = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _rewardMagic.ID.ToString());
                        tmpMsg = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
                        _unityEvent_dialog.RemoveAllListeners();
                        _unityEvent_dialog.AddListener(() =>
                        {
                            StartCoroutine(CommitAddMagic(charaData));
                        });
                        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(tmpMsg, _unityEvent_dialog, false, null, noEvent);
                    }

                    break;

                case ESELECTMAGICMODE.ENHANCE:
                    {
                        // Enhancing needs a selection whose slot ID equals the reward ID and whose
                        // Count is below MaxGrade for that magic, character and ex flag. With
                        // MaxGrade 3, Count 3 warns and Count 2 proceeds.
                        if (_magicListManager.SelectedMagic == null)
                        {
                            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                                      SYSTEM_SYSTEM_MSG_SELECT_MAGIC_DONT_SELECT),
                                                                                                                                                COMDATA.ETEXTTYPE.WARNING);
                            return;
                        }
                        // The slot is found by UID in the current slot list, because Count and the
                        // stored magic ID are kept on the slot data.
                        int UID = _MagicList.GetComponent<MagicListManager>().SelectMagicUID;
                        MAGIC.MagicSlotData magicData = charaData.PlayerData.currentLacryma.MagicList.Find(mg => mg.UID == UID);
                        if (_rewardMagic.ID != magicData.EMAGICID)
                        {
                            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop((SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                                      SYSTEM_UPGRADE_ERROR_01)), COMDATA.ETEXTTYPE.WARNING);
                            return;
                        }
                        if (magicData.Count >= SingletonMonoBehaviour<UtilityManager>.Ins.MaxGrade(magicData.EMAGICID, charaData, magicData.ex))
                        {
                            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                                      SYSTEM_UPGRADE_ERROR_02), COMDATA.ETEXTTYPE.WARNING);

                            return;
                        }
                        SubScreenInitialize(true);
                        stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                  COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_MSG_QA);
                        stringConv.CARD = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _magicListManager.SelectedMagic.ID.ToString());
                        tmpMsg = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
                        // Appends the effect title and _msg from MagicSetting inside a colour tag,
                        // so the player sees what the upgrade adds.
                        tmpMsg += System.Environment.NewLine + "<color #AA5555>" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                        COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                              SYSTEM_UPGRADE_MSG_EFFECT_TITLE) +
                                " : " + _msg + "</color>";

                        _unityEvent_dialog.RemoveAllListeners();
                        _unityEvent_dialog.AddListener(() =>
                        {
                            StartCoroutine(CommitEnhanceMagic(charaData));
                        });
                        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(tmpMsg, _unityEvent_dialog, false, null, noEvent);
                    }
                    break;

                case ESELECTMAGICMODE.SINGULA:
                    // The checks run in order: a selection exists; the rarity or type required by
                    // the sub mode matches; CheckSelectSingular accepts the candidates for the
                    // slot; and the magic is not NOT_ENHANCE. The first failure warns and returns
                    // before the screen is locked.
                    if (_magicListManager.SelectedMagic == null)
                    {
                        SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                            COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                                  SYSTEM_SYSTEM_MSG_SELECT_MAGIC_DONT_SELECT),
                                                                                                                                            COMDATA.ETEXTTYPE.WARNING);
                        return;
                    }
                    switch (_magicSelectManager_In.eSELECTMAGICMODE_SUB)
                    {
                        case ESELECTMAGICMODE_SUB.RARITY:
                            if (_magicListManager.SelectedMagic.RARITY != _magicSelectManager_In.eRARITY)
                            {
                                SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                    COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                                          SYSTEM_NOT_ENHANCE),
                                                                                                                                                    COMDATA.ETEXTTYPE.WARNING);
                                return;
                            }
                            break;

                        case ESELECTMAGICMODE_SUB.CARDTYPE:
                            if (_magicListManager.SelectedMagic.TYPE != _magicSelectManager_In.eMAGICTYPE)
                            {
                                SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                                    COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.
                                                                                                                                                          SYSTEM_NOT_ENHANCE),
                                                                                                                                                    COMDATA.ETEXTTYPE.WARNING);
                                return;
                            }
                            break;

                    }

                    if (!SingletonMonoBehaviour<UtilityManager>.Ins.CheckSelectSingular(_magicSelectManager_In.Singulars, _magicListManager.SelectedMagic, true, _magicListManager.SelectMagicSlotData.ex))
                    {
                        SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                            COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NOT_ENHANCE),
                                                                                                                                            COMDATA.ETEXTTYPE.WARNING);
                        return;
                    }
                    if (_magicListManager.SelectedMagic.NOT_ENHANCE)
                    {
                        SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                            COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NOT_ENHANCE),
                                                                                                                                            COMDATA.ETEXTTYPE.WARNING);
                        return;
                    }

                    // If the slot already has an enchant, the dialog uses the overwrite wording;
                    // otherwise it uses the plain enchant wording. Both confirm into
                    // CommitSingulaMagicSelect, called directly rather than as a coroutine.
                    if (_magicListManager.SelectMagicSlotData.ExMagic.eSINGULAR != MAGIC.ESINGULAR.NONE)
                    {
                        SubScreenInitialize(true);
                        stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                  COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_SELECT_ENCHANT_OVER);
                        // Ex slots show their name wrapped in the EXCARD format, and other slots
                        // show the plain localized name.
                        if (_magicListManager.SelectMagicSlotData.ex)
                        {
                            StringConv stringConv2 = new StringConv();
                            stringConv2.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
                            stringConv2.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _magicListManager.SelectedMagic.ID.ToString());
                            stringConv.CARD = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv2);
                        }
                        else
                        {
                            stringConv.CARD = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _magicListManager.SelectedMagic.ID.ToString());
                        }
                        tmpMsg = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
                        _unityEvent_dialog.RemoveAllListeners();
                        _unityEvent_dialog.AddListener(() =>
                        {
                            CommitSingulaMagicSelect(charaData);
                        });
                        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(tmpMsg, _unityEvent_dialog, false, null, noEvent);
                    }
                    else
                    {
                        SubScreenInitialize(true);
                        stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                  COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_SELECT_MAGIC_ENHANCE);
                        if (_magicListManager.SelectMagicSlotData.ex)
                        {
                            StringConv stringConv2 = new StringConv();
                            stringConv2.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
                            stringConv2.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _magicListManager.SelectedMagic.ID.ToString());
                            stringConv.CARD = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv2);
                        }
                        else
                        {
                            stringConv.CARD = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _magicListManager.SelectedMagic.ID.ToString());
                        }
                        tmpMsg = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
                        _unityEvent_dialog.RemoveAllListeners();
                        _unityEvent_dialog.AddListener(() =>
                        {
                            CommitSingulaMagicSelect(charaData);
                        });
                        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(tmpMsg, _unityEvent_dialog, false, null, noEvent);
                    }
                    break;
            }
        }

        /// <summary>
        /// Locks input, picks the empty slot target, adds the slot data, then moves the reward icon
        /// to that target while fading the target out. When the path ends, an insert sound and
        /// particle effect play at the target. After 2 x EffectWait the reward panel is shown again
        /// and the screen closes.
        /// </summary>
        IEnumerator CommitAddMagic(CHAR.CharaData charaData)
        {
            Debug.Log("=> Call CommitAddMagic()");
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true);
            // Raycasts are cut, the change button's listeners removed and the shortcuts cleared
            // before the animation, so no second press can start another commit.
            gameObject.GetComponent<GraphicRaycaster>().SetEnable(false);
            _buttonChange.GetComponent<Button>().onClick.RemoveAllListeners();
            ShortCutUIManager.Ins.ClearShortCut();
            StopControl();
            _MagicList.GetComponent<MagicListManager>().GetIcons().Select(GetButton).SetCleanNavigation();
            // GetEmptySlot indexes by the slot count, so it must run before AddMagic. With 5 slots
            // it returns target 5, the sixth child, which is where the new magic will sit.
            GameObject cmd = GetEmptySlot(charaData);
            Debug.Log("■移動ポジション" + cmd.transform.position);
            AddMagic(charaData);


            // Two-point CatmullRom path from the reward icon to the target slot. 10 is the DOTween
            // path resolution argument.
            Vector3[] path = { _rewardMagicIcon.transform.position, cmd.transform.position };
            cmd.GetComponent<CanvasGroup>().DOFade(0, _selectMagicVariable.EffectWait);
            _rewardMagicIcon.transform.DOScale(new Vector3(0.98f, 0.98f), _selectMagicVariable.EffectWait);

            _rewardMagicIcon.transform.DOPath(path, _selectMagicVariable.EffectWait, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(_selectMagicVariable.MoveIconEase).OnComplete(() =>
                {
                    Debug.Log(_rewardMagicIcon.transform.position);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.MAGIC_INSERT, true);
                    GameObject fx = Instantiate(_magicGetFXPrefab);
                    fx.transform.SetParent(cmd.transform);
                    fx.transform.localPosition = Vector3.zero;
                    fx.GetComponent<ParticleSystem>().Play();
                });
            // Waits twice the move time. The OnComplete callback fires during this wait, so the
            // insert effect starts before the screen closes.
            yield return new WaitForSeconds(_selectMagicVariable.EffectWait * 2f);
            if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null)
            {
                SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward().GetComponent<RewardManager>().SwitchRewardPanelView(true);
            }

            CloseScreen();
        }

        /// <summary>
        /// The index equals the current slot count. A count at or beyond the number of collected
        /// targets is out of range.
        /// </summary>
        GameObject GetEmptySlot(CHAR.CharaData charaData)
        {
            Debug.Log(_EmptyCmdObjPoint[charaData.PlayerData.currentLacryma.MagicList.Count].name);
            return _EmptyCmdObjPoint[charaData.PlayerData.currentLacryma.MagicList.Count];
        }

        /// <summary>
        /// Raises the selected slot's Value and Count by one in place. When _oWcheck is on, it also
        /// overwrites the slot's enchant with the reward's enchant. It then plays the effect on the
        /// selected command and closes after 0.2 seconds.
        /// </summary>
        IEnumerator CommitEnhanceMagic(CHAR.CharaData charaData)
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true);
            gameObject.GetComponent<GraphicRaycaster>().SetEnable(false);
            _buttonChange.GetComponent<Button>().onClick.RemoveAllListeners();
            ShortCutUIManager.Ins.ClearShortCut();
            StopControl();
            _MagicList.GetComponent<MagicListManager>().GetIcons().Select(GetButton).SetCleanNavigation();
            GameObject cmd = _magicListManager.SelectedMagicCommand;
            int UID = _MagicList.GetComponent<MagicListManager>().SelectMagicUID;
            MAGIC.MagicSlotData magicData = charaData.PlayerData.currentLacryma.MagicList.Find(mg => mg.UID == UID);
            // Uncloned master entry, used only as the base passed to SetExMagicOne.
            MAGIC.Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == magicData.EMAGICID);

            magicData.Value++;
            magicData.Count++;
            if (_oWcheck)
            {
                // A new Singular carrying only the reward's eSINGULAR is applied; its other fields
                // keep their defaults.
                DIFF.Singular singular = new DIFF.Singular();
                singular.eSINGULAR = _magicSelectManager_In.magicReward.magicSlotData.ExMagic.eSINGULAR;
                SingletonMonoBehaviour<UtilityManager>.Ins.SetExMagicOne(singular, magicData, magic);
            }
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.MAGIC_INSERT, true);
            GameObject fx = Instantiate(_magicGetFXPrefab);
            fx.transform.SetParent(cmd.transform);
            fx.transform.localPosition = Vector3.zero;
            fx.GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.2f);

            CloseScreen();
        }

        /// <summary>
        /// Applies enchants without a picker. SelectSingular works on the input's candidates for
        /// the slot's magic, SetExMagic writes the result into the slot, and CommitFx shows it. If
        /// the candidate list is empty afterwards, it logs an error and stops.
        /// </summary>
        void CommitSingulaMagic(CHAR.CharaData charaData)
        {
            Debug.Log("=> Call CommitSingulaMagic()");
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true);
            _buttonChange.GetComponent<Button>().onClick.RemoveAllListeners();
            ShortCutUIManager.Ins.ClearShortCut();
            _MagicList.GetComponent<MagicListManager>().GetIcons().Select(GetButton).SetCleanNavigation();
            StopControl();
            GameObject cmd = _magicListManager.SelectedMagicCommand;
            int UID = _MagicList.GetComponent<MagicListManager>().SelectMagicUID;
            MAGIC.MagicSlotData magicData = charaData.PlayerData.currentLacryma.MagicList.Find(mg => mg.UID == UID);
            // Cloned with the slot's current enchant data, so the selection sees the magic as it
            // is now.
            MAGIC.Magic magic = _magicMaster.MAGICs.Find(mg => mg.ID == magicData.EMAGICID).CloneMagic(magicData.ExMagic);

            SingletonMonoBehaviour<UtilityManager>.Ins.SelectSingular(_magicSelectManager_In.Singulars, magic);
            Debug.Log(string.Format("=> Call CommitSingulaMagic() charaID {0} MagicID {1} UID {2}", charaData.PlayerData.eCHARAID, magic.ID, UID));
            if (_magicSelectManager_In.Singulars.Count == 0)
            {
                Debug.LogError("特性が一つも選ばれなかった。マスターの設定ミス");
                return;
            }
            int value = 0;
            value = SingletonMonoBehaviour<UtilityManager>.Ins.SetExMagic(_magicSelectManager_In.Singulars, magicData, magic);
            StartCoroutine(CommitFx(charaData, 0.3f, value));
        }

        /// <summary>
        /// Confirmed enchant flow. It stores the character for Reroll, locks input, saves a copy of
        /// the candidate pool and filters the candidates with SelectSingular for the slot. A single
        /// remaining candidate is applied at once; two or more open the two-choice picker.
        /// </summary>
        void CommitSingulaMagicSelect(CHAR.CharaData charaData)
        {
            _charaData = charaData;
            Debug.Log("=> Call CommitSingulaMagic()");
            _buttonChange.GetComponent<Button>().onClick.RemoveAllListeners();
            ShortCutUIManager.Ins.ClearShortCut();
            _MagicList.GetComponent<MagicListManager>().GetIcons().Select(GetButton).SetCleanNavigation();
            StopControl();
            int UID = _MagicList.GetComponent<MagicListManager>().SelectMagicUID;
            MAGIC.MagicSlotData magicData = charaData.PlayerData.currentLacryma.MagicList.Find(mg => mg.UID == UID);
            MAGIC.Magic magic = _magicMaster.MAGICs.Find(mg => mg.ID == magicData.EMAGICID).CloneMagic(magicData.ExMagic, magicData.ex);

            // The copy is taken before SelectSingular, because the count is read back from the
            // same Singulars list afterwards and rerolls need the unfiltered candidates.
            _singularPool = new List<DIFF.Singular>();
            foreach (var sin in _magicSelectManager_In.Singulars)
            {
                DIFF.Singular poolsn = new DIFF.Singular();
                poolsn.eSINGULAR = sin.eSINGULAR;
                poolsn.Prob = sin.Prob;
                _singularPool.Add(poolsn);
            }
            SingletonMonoBehaviour<UtilityManager>.Ins.SelectSingular(_magicSelectManager_In.Singulars, magic, true, null, magicData.ex);
            Debug.Log(string.Format("=> Call CommitSingulaMagic() charaID {0} MagicID {1} UID {2}", charaData.PlayerData.eCHARAID, magic.ID, UID));
            if (_magicSelectManager_In.Singulars.Count == 0)
            {
                Debug.LogError("特性が一つも選ばれなかった。マスターの設定ミス");
                return;
            }

            int value = 0;
            // With one candidate the picker is skipped, and SetExMagic's return value is forwarded
            // to CommitFx.
            if (_magicSelectManager_In.Singulars.Count == 1)
            {
                value = SingletonMonoBehaviour<UtilityManager>.Ins.SetExMagic(_magicSelectManager_In.Singulars, magicData, magic);
                StartCoroutine(CommitFx(charaData, 0.3f, value));
                return;
            }

            string testMsg = magic.ID.ToString() + "にエンチャント候補が選ばれました:";
            foreach (DIFF.Singular si in _magicSelectManager_In.Singulars)
            {
                testMsg += si.eSINGULAR.ToString() + "/";
            }
            Debug.Log(testMsg);
            // GetSinglars with false builds the picker's choices from the filtered candidates and
            // the slot's current enchant. SetSelectEnchant reads indexes 0 and 1 of the result.
            SetSelectEnchant(SingletonMonoBehaviour<UtilityManager>.Ins.GetSinglars(_magicSelectManager_In.Singulars, magicData.ExMagic.eSINGULAR, false), magicData, magic, charaData);
        }

        /// <summary>
        /// Paid redraw of the two choices. When the LIFE lacrima count is below _rerollCnt *
        /// _rerollCost it warns and plays the cancel sound. Otherwise it reports the spend to the
        /// lacrima UI, raises the price step, rebuilds the candidates from _singularPool, filters
        /// them with the previous pair passed in, and reopens the picker.
        /// </summary>
        public void Reroll()
        {
            // After one reroll _rerollCnt is 2, so the next reroll needs at least 4 LIFE; holding
            // 3 shows the warning.
            if (_saveData.lacrimaDatas.Find(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE).Number < _rerollCnt * _rerollCost)
            {
                SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_SHOP_WARN_LEAK_OF_MONEY),
                                                                                                                               COMDATA.ETEXTTYPE.WARNING, 2f, new Vector3(0f, 90f, 0f));
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);
                return;
            }
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
            // The spend is passed to the lacrima UI manager as a LacrimaData whose Number is
            // lowered by the price, with the DECREMENT effect type.
            LacrimaData lacrimaData = new LacrimaData();
            lacrimaData.eLACRIMAID = LA.ELACRIMAID.LIFE;
            lacrimaData.Number -= _rerollCnt * _rerollCost;
            SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LACRIMA).GetComponent<BDUILacrimaManager>().GetLacrima(lacrimaData, EFFECTTYPE.DECREMENT);

            // The price step rises before the new picker is drawn, so SetSelectEnchant already
            // shows the next price.
            _rerollCnt += 1;
            GameObject cmd = _magicListManager.SelectedMagicCommand;
            int UID = _MagicList.GetComponent<MagicListManager>().SelectMagicUID;
            // Reads the slot from _charaData, which CommitSingulaMagicSelect set, using the
            // selection UID the list still holds.
            MAGIC.MagicSlotData magicData = _charaData.PlayerData.currentLacryma.MagicList.Find(mg => mg.UID == UID);
            MAGIC.Magic magic = _magicMaster.MAGICs.Find(mg => mg.ID == magicData.EMAGICID).CloneMagic(magicData.ExMagic, magicData.ex);

            //Initialize
            _rerollSingulars = new List<DIFF.Singular>();
            // Each reroll starts from a new copy of the original pool, carrying only eSINGULAR and
            // Prob. The selection work on _rerollSingulars therefore never changes
            // _singularPool, the copy taken before the first selection, and the next reroll
            // starts from the full pool again.
            foreach (var sin in _singularPool)
            {
                DIFF.Singular newsn = new DIFF.Singular();
                newsn.eSINGULAR = sin.eSINGULAR;
                newsn.Prob = sin.Prob;
                _rerollSingulars.Add(newsn);
            }
            // _prevSingular, the pair on screen before this reroll, is passed to SelectSingular
            // together with the slot's ex flag.
            SingletonMonoBehaviour<UtilityManager>.Ins.SelectSingular(_rerollSingulars, magic, true, _prevSingular, magicData.ex);
            // GetSinglars is called with true here, whereas the first draw in
            // CommitSingulaMagicSelect passes false.
            SetSelectEnchant(SingletonMonoBehaviour<UtilityManager>.Ins.GetSinglars(_rerollSingulars, magicData.ExMagic.eSINGULAR, true), magicData, magic, _charaData);
            // Focus returns to the reroll button, so the player can reroll again with the same
            // input.
            _rerollButton.GetComponent<Button>().Select();
        }

        /// <summary>
        /// After half a second, binds the decision shortcut to the list overload of TouchEnchant
        /// and makes the three picker buttons interactable again. SetSelectEnchant disables them
        /// just before starting this coroutine, so nothing can be confirmed during the opening
        /// animation.
        /// </summary>
        IEnumerator CoReroll(List<DIFF.Singular> singulars, MAGIC.MagicSlotData magicData, MAGIC.Magic magic, CHAR.CharaData charaData)
        {
            yield return new WaitForSeconds(0.5f);
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(_buttonChange, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString()), false, false, "", false, false, false, 1f, () =>
            {
                TouchEnchant(singulars, magicData, magic, charaData);
            }, false, false, false);
            _enBotton_L.GetComponent<CanvasGroup>().interactable = true;
            _enBotton_R.GetComponent<CanvasGroup>().interactable = true;
            _rerollButton.GetComponent<CanvasGroup>().interactable = true;
        }
        /// <summary>
        /// Opens the picker for the first two entries of singulars, so at least two entries are
        /// needed. It re-enables this screen, records the pair, sets the reroll texts, colours and
        /// handlers, fills both sides through GetEnMsg, binds the buttons, selects the left one,
        /// links the buttons in a wrapping horizontal navigation, and disables them until CoReroll
        /// runs.
        /// </summary>
        public void SetSelectEnchant(List<DIFF.Singular> singulars, MAGIC.MagicSlotData magicData, MAGIC.Magic magic, CHAR.CharaData charaData)
        {
            // The commit path turned interaction and raycasts off through StopControl and
            // SubScreenInitialize, so they are turned back on for the picker.
            gameObject.GetComponent<CanvasGroup>().interactable = true;
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
            gameObject.GetComponent<GraphicRaycaster>().SetEnable(true);

            // Stores copies carrying eSINGULAR and Prob only, so later changes to the singulars
            // list do not alter the remembered pair.
            _prevSingular = new List<DIFF.Singular>();
            DIFF.Singular defaultsing0 = new DIFF.Singular();
            defaultsing0.eSINGULAR = singulars[0].eSINGULAR;
            defaultsing0.Prob = singulars[0].Prob;
            _prevSingular.Add(defaultsing0);

            DIFF.Singular defaultsing1 = new DIFF.Singular();
            defaultsing1.eSINGULAR = singulars[1].eSINGULAR;
            defaultsing1.Prob = singulars[1].Prob;
            _prevSingular.Add(defaultsing1);

            //Init
            _rerollButton.GetComponent<Button>().RemoveAllAndAddListener(() =>
            {
                Reroll();
            });
            _rerollButton.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
              {
                  OnSelectEnchant(_rerollButton);
              });
            _rerollTitleText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REROLL);
            // Shows the current price, which is 2 before any reroll. When LIFE is below the price,
            // the cost text turns red and the title and icon take the disabled colour.
            _rerollCostText.GetComponent<TextMeshProUGUI>().text = (_rerollCnt * _rerollCost).ToString();
            if (_saveData.lacrimaDatas.Find(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE).Number < (_rerollCnt * _rerollCost))
            {
                _rerollCostText.GetComponent<TextMeshProUGUI>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColor_CheckRed;
                _rerollTitleText.GetComponent<TextMeshProUGUI>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
                _rerollImageIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
            }

            // Punch-scales both choice buttons by 0.1 over 0.3 seconds.
            _enBotton_L.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.3f, 3, 1f); _enBotton_R.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.3f, 3, 1f);

            _enPrompt.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                   COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_SELECT_ENCHANT);
            // The panel is activated before the particle effects play on its children.
            _enPanel.SetActive(true);
            _enFX_L.GetComponent<ParticleSystem>().Play();
            _enFX_R.GetComponent<ParticleSystem>().Play();
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.REWARD, true);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_ice_light, false);

            // Icons come from the SingularImages table by eSINGULAR. The text is the localized
            // name in a colour tag, two line breaks, then GetEnMsg with before true, so the
            // descriptive cases produce text.
            _enIcon_L.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.SingularImages.Find(s => s.ID == singulars[0].eSINGULAR).
                                                                                   ICONIMAGE;
            _enText_L.GetComponent<TextMeshProUGUI>().text = "<color #FFFF00>" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                      COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ESINGULAR_ + singulars[0].eSINGULAR.ToString()) + "</color>" +
                                                             System.Environment.NewLine + System.Environment.NewLine + GetEnMsg(singulars[0].eSINGULAR, magic, true, charaData);

            _enIcon_R.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.SingularImages.Find(s => s.ID == singulars[1].eSINGULAR).
                                                                                   ICONIMAGE;
            _enText_R.GetComponent<TextMeshProUGUI>().text = "<color #FFFF00>" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                                                      COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ESINGULAR_ + singulars[1].eSINGULAR.ToString()) + "</color>" +
                                                             System.Environment.NewLine + System.Environment.NewLine + GetEnMsg(singulars[1].eSINGULAR, magic, true, charaData);

            // Click handlers call the single-Singular TouchEnchant overload directly. The shortcut
            // bound in CoReroll uses the list overload, which relies on the focused button.
            _enBotton_L.GetComponent<Button>().RemoveAllAndAddListener(() =>
            {
                TouchEnchant(singulars[0], magicData, magic, charaData);
            });
            // On-select handlers record the focused button in _currentEnchant and raise it. The
            // names matched in OnSelectEnchant and TouchEnchant must equal these objects' names.
            _enBotton_L.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
            {
                OnSelectEnchant(_enBotton_L);
            });
            _enBotton_R.GetComponent<Button>().RemoveAllAndAddListener(() =>
            {
                TouchEnchant(singulars[1], magicData, magic, charaData);
            });
            _enBotton_R.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
            {
                OnSelectEnchant(_enBotton_R);
            });

            // The left button is selected before the buttons are made non-interactable below.
            _enBotton_L.GetComponent<Button>().Select();
            List<GameObject> interactList = new List<GameObject>();
            interactList.Add(_enBotton_L);
            interactList.Add(_enBotton_R);
            interactList.Add(_rerollButton);
            // The three buttons are linked in list order L, R, reroll, with Repeat wrapping at
            // both ends.
            interactList.Select(GetButton).SetHorizontalNavigation(SelectableUtility.SelectionWrapMode.Repeat, 1);

            _enBotton_L.GetComponent<CanvasGroup>().interactable = false;
            _enBotton_R.GetComponent<CanvasGroup>().interactable = false;
            _rerollButton.GetComponent<CanvasGroup>().interactable = false;
            StartCoroutine(CoReroll(singulars, magicData, magic, charaData));
        }

        /// <summary>
        /// Shortcut path that acts on _currentEnchant by its GameObject name. RerollButton rerolls
        /// and keeps the picker open. SelectEnchantButton_L or _R applies singulars[0] or [1]
        /// through SetExMagicOne and runs CommitFx. Any other name closes the picker and runs
        /// CommitFx with value 0 and no enchant applied.
        /// </summary>
        void TouchEnchant(List<DIFF.Singular> singulars, MAGIC.MagicSlotData magicData, MAGIC.Magic magic, CHAR.CharaData charaData)
        {
            if (_currentEnchant.name == "RerollButton")
            {
                Reroll();
                return;
            }
            _enPanel.SetActive(false);
            int value = 0;
            switch (_currentEnchant.name)
            {
                case "SelectEnchantButton_L":
                    value = SingletonMonoBehaviour<UtilityManager>.Ins.SetExMagicOne(singulars[0], magicData, magic);
                    break;
                case "SelectEnchantButton_R":
                    value = SingletonMonoBehaviour<UtilityManager>.Ins.SetExMagicOne(singulars[1], magicData, magic);
                    break;
            }
            ShortCutUIManager.Ins.ClearShortCut();
            StartCoroutine(CommitFx(charaData, 0.3f, value));
        }

        /// <summary>
        /// Click path: closes the picker, applies the given Singular to the slot through
        /// SetExMagicOne, clears the shortcuts and plays the commit effect.
        /// </summary>
        void TouchEnchant(DIFF.Singular singular, MAGIC.MagicSlotData magicData, MAGIC.Magic magic, CHAR.CharaData charaData)
        {
            _enPanel.SetActive(false);
            int value = 0;
            value = SingletonMonoBehaviour<UtilityManager>.Ins.SetExMagicOne(singular, magicData, magic);
            ShortCutUIManager.Ins.ClearShortCut();
            StartCoroutine(CommitFx(charaData, 0.3f, value));
        }

        /// <summary>
        /// Moves the pointer to obj, remembers it, and highlights it with EnSelectView while
        /// dimming the other two buttons. A name outside the three cases only updates
        /// _currentEnchant.
        /// </summary>
        void OnSelectEnchant(GameObject obj)
        {
            obj.GetComponent<CustomButton>().SetPointer();
            _currentEnchant = obj;
            switch (_currentEnchant.name)
            {
                case "SelectEnchantButton_L":
                    EnSelectView(_enBotton_L, true);
                    EnSelectView(_enBotton_R, false);
                    EnSelectView(_rerollButton, false);
                    break;
                case "SelectEnchantButton_R":
                    EnSelectView(_enBotton_L, false);
                    EnSelectView(_enBotton_R, true);
                    EnSelectView(_rerollButton, false);
                    break;
                case "RerollButton":
                    EnSelectView(_enBotton_R, false);
                    EnSelectView(_enBotton_L, false);
                    EnSelectView(_rerollButton, true);
                    break;
            }
        }

        /// <summary>
        /// Selected buttons sit at local y 35 with the selected background colour; others sit at y
        /// 30 with the disabled colour. x is kept in both cases.
        /// </summary>
        void EnSelectView(GameObject obj, bool flg)
        {
            if (flg)
            {
                obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 35);
                obj.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorItemSelect_BG;
            }
            else
            {
                obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 30);
                obj.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
            }
        }

        /// <summary>
        /// Final step of every enchant. It plays the effect on the selected command, waits
        /// EffectWait, rebuilds the list with noRaritySort true, waits the given time, re-reads the
        /// slot by UID, and then shows a result dialog naming the magic and its new enchant.
        /// </summary>
        IEnumerator CommitFx(CHAR.CharaData charaData, float wait = 0f, int value = 0)
        {
            Debug.Log("=> Call CommitFx()");

            // The pointer is sent away before and after the rebuild, so it does not sit on icons
            // that are being replaced.
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            GameObject cmd = _magicListManager.SelectedMagicCommand;
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.MAGIC_INSERT, true);
            GameObject fx = Instantiate(_magicGetFXPrefab);
            fx.transform.SetParent(cmd.transform);
            fx.transform.localPosition = Vector3.zero;
            fx.GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(_selectMagicVariable.EffectWait * 1f);
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            // The rebuild replaces the icons, so the slot and magic are read again below from the
            // save data by UID.
            SetCurrentMagic(charaData, true);
            yield return new WaitForSeconds(wait);
            int UID = _MagicList.GetComponent<MagicListManager>().SelectMagicUID;
            var magicData = charaData.PlayerData.currentLacryma.MagicList.Find(mg => mg.UID == UID);
            var magic = _magicMaster.MAGICs.Find(mg => mg.ID == magicData.EMAGICID).CloneMagic(magicData.ExMagic, magicData.ex);
            UnityEvent noEvent = new UnityEvent();
            UnityEvent yesEvent = new UnityEvent();

            // This branch runs on the first completed enchant while the double-enchant amulet is
            // active. The counter becomes 1, controls are re-enabled, the candidates are replaced
            // with copies of BornFierSingulars including Min/MaxExValue, and Initialize rebuilds
            // the screen at once. Yes on the dialog then runs EnchantDouble. In every other case,
            // yes closes the screen.
            if (SingletonMonoBehaviour<UtilityManager>.Ins.IsDoubleEnchantAmulet() != 0 && _enchantcount == 0)
            {
                _enchantcount++;
                _magicListManager.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
                _magicListManager.gameObject.GetComponent<CanvasGroup>().interactable = true;
                GetComponent<CanvasGroup>().blocksRaycasts = true;
                GetComponent<CanvasGroup>().interactable = true;
                _magicSelectManager_In.Singulars = new List<DIFF.Singular>();
                foreach (DIFF.Singular sin in _systemVariableMaster.SystemPrm.BornFierSingulars)
                {
                    DIFF.Singular bornIn = new DIFF.Singular();
                    bornIn.eSINGULAR = sin.eSINGULAR;
                    bornIn.Prob = sin.Prob;
                    bornIn.MaxExValue = sin.MaxExValue;
                    bornIn.MinExValue = sin.MinExValue;
                    _magicSelectManager_In.Singulars.Add(bornIn);
                }
                Initialize(_magicSelectManager_In);
                yesEvent.AddListener(() => { EnchantDouble(); });
            }
            else
            {
                yesEvent.AddListener(() =>
                 {
                     CloseScreen();
                 });
            }

            // MAGIC_A is the magic's name, wrapped in EXCARD for ex slots. MAGIC_B is the
            // localized name of the enchant now on the slot.
            StringConv stringConv = new StringConv();
            stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SELECT_MAIGC_GET_SINGULAR);
            if (_magicListManager.SelectMagicSlotData.ex)
            {
                StringConv stringConv2 = new StringConv();
                stringConv2.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
                stringConv2.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, magic.ID.ToString());
                stringConv.MAGIC_A = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv2);
            }
            else
            {
                stringConv.MAGIC_A = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, magic.ID.ToString());
            }
            stringConv.MAGIC_B = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                      COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ESINGULAR_ + magicData.ExMagic.eSINGULAR.ToString());

            string msg = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);
            // The screen is locked under the dialog. yesEvent carries the next step, and noEvent
            // has no listeners.
            SubScreenInitialize(true);
            SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(msg, noEvent, false, yesEvent, null, true);
        }

        /// <summary>
        /// Second enchant round. It raises _enchantcount to 2, re-enables raycasts and both canvas
        /// groups, and runs Initialize again with the input that CommitFx prepared. From here
        /// TouchReturn closes without the cancel event, and the next CommitFx closes on yes.
        /// </summary>
        void EnchantDouble()
        {
            _enchantcount++;
            gameObject.GetComponent<GraphicRaycaster>().SetEnable(true);
            _magicListManager.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
            _magicListManager.gameObject.GetComponent<CanvasGroup>().interactable = true;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            GetComponent<CanvasGroup>().interactable = true;
            Initialize(_magicSelectManager_In);

        }

        /// <summary>
        /// Builds the description shown under an enchant choice for eSINGULAR on magic. Most
        /// descriptive cases write text only when before is true. MP, POWER, the turn cases,
        /// CRITICAL and the value/probability cases always produce a figure. Enchants not listed
        /// return an empty string.
        /// </summary>
        string GetEnMsg(MAGIC.ESINGULAR eSINGULAR, MAGIC.Magic magic, bool before = false, CHAR.CharaData charaData = null)
        {
            string enMsg = "";
            bool bufflv4 = false;
            // bufflv4 marks these five IDs. For them, the turn bonus below leaves out the
            // cost-based extra.
            switch (magic.ID)
            {
                case MAGIC.EMAGICID.MG_GodBless:
                case MAGIC.EMAGICID.MG_ASSULT:
                case MAGIC.EMAGICID.MG_OUTCROTH:
                case MAGIC.EMAGICID.MG_IDOLDANCE:
                case MAGIC.EMAGICID.MG_ORDER:
                    bufflv4 = true;
                    break;

                default:
                    break;
            }

            switch (eSINGULAR)
            {
                case MAGIC.ESINGULAR.INVALID_BLOCK_BREAK:
                    if (before)
                    {
                        StringConv invalid_a = new StringConv();
                        invalid_a.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ESINGULAR_DESC_NULLIFIE.ToString());
                        invalid_a.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ +
                                                                                                       MAGIC.EMAGIC_SUB_KIND.BLOCK_BREAK.ToString());
                        enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(invalid_a);
                    }
                    break;

                case MAGIC.ESINGULAR.INVALID_BLOCK_BREAK_HALF:
                    if (before)
                    {
                        StringConv invalid_h = new StringConv();
                        invalid_h.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                 COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ESINGULAR_DESC_NULLIFIE.ToString());
                        invalid_h.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ +
                                                                                                       MAGIC.EMAGIC_SUB_KIND.BLOCK_BREAK_HALF.ToString());
                        enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(invalid_h);
                    }
                    break;

                case MAGIC.ESINGULAR.GAIN:
                    if (before)
                    {
                        enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ESINGULAR_DESC_GAIN.ToString());
                    }
                    break;

                case MAGIC.ESINGULAR.STATUS_EFFECT_DAMAGE_PLUS:
                    if (before)
                    {
                        enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_STATUS_EFFECT_DAMAGE_PLUS.ToString());
                    }
                    break;

                case MAGIC.ESINGULAR.EXATTACK_SWORD_ICE:
                case MAGIC.ESINGULAR.EXATTACK_SWORD_ERZA:
                    if (before)
                    {
                        StringConv ATSword = new StringConv();
                        ATSword.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXATTACK_PLUS.ToString());
                        // VALUE is set only for these three magic IDs. For any other ID the format
                        // is converted with VALUE unset.
                        switch (magic.ID)
                        {
                            case MAGIC.EMAGICID.MG_SwordofTeningu:
                                ATSword.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.
                                                                                                            SYSTEM_BUFFDEBUFF_TYPE_NAME_EXATTACK_SWORD_ICE.ToString());
                                break;

                            case MAGIC.EMAGICID.MG_SwordofTeningu_Ryoran:
                                ATSword.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.
                                                                                                            SYSTEM_BUFFDEBUFF_TYPE_NAME_EXATTACK_SWORD_TENRIN.ToString());
                                break;

                            case MAGIC.EMAGICID.MG_Bulkarmor:
                                ATSword.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                      COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.
                                                                                                            SYSTEM_BUFFDEBUFF_TYPE_NAME_EXATTACK_SWORD_YUZETSU.ToString());
                                break;
                        }
                        enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(ATSword);
                    }
                    break;

                case MAGIC.ESINGULAR.PRELAOD:
                    if (before)
                    {
                        enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ESINGULAR_DESC_PRELOAD.ToString());
                    }
                    break;

                case MAGIC.ESINGULAR.BUFF_CLEAR:
                    if (before)
                    {
                        enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                       COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ +
                                                                                             MAGIC.EMAGIC_SUB_KIND.BUFF_CLEAR.ToString());
                    }
                    break;

                case MAGIC.ESINGULAR.DEBUFF_CLEAR:
                    if (before)
                    {
                        enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                       COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ +
                                                                                             MAGIC.EMAGIC_SUB_KIND.DEBUFF_CLEAR.ToString());
                    }
                    break;

                case MAGIC.ESINGULAR.BUFF_DODGE:
                case MAGIC.ESINGULAR.BUFF_HEAL:
                case MAGIC.ESINGULAR.BUFF_CRITICAL:
                case MAGIC.ESINGULAR.DEBUFF_BLOCK:
                    if (before)
                    {
                        int turn = 0;
                        float value = 0;

                        // Buff parameters are looked up by enchant and by the magic's MP cost. A
                        // Turn or Value of -1 means the linked buff's own TURN or VALUE is used
                        // instead.
                        MAGIC.MagicMaster.SingularBuffCOST singularBuff = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFsC.Find(sb => sb.eSINGULAR == eSINGULAR && sb.MP == magic.MPCOST);
                        BU.BuffDebuff buff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(bm => bm.ID == singularBuff.eBUFFDEBUFFID);

                        if (singularBuff.Turn == -1)
                        {
                            turn = buff.TURN;
                        }
                        else
                        {
                            turn = singularBuff.Turn;
                        }
                        if (singularBuff.Value == -1f)
                        {
                            value = buff.VALUE;
                        }
                        else
                        {
                            value = singularBuff.Value;
                        }
                        // Ability turns are added only when a character is passed. For example,
                        // Turn -1 with a buff TURN of 3 gives 3, plus GetAbilityBuffTurn for that
                        // character.
                        if (charaData != null)
                        {
                            turn += SingletonMonoBehaviour<UtilityManager>.Ins.GetAbilityBuffTurn(charaData);
                        }

                        // Formatting happens in two stages. The first pass fills the buff name and
                        // turn count into the sub-kind template. Its output becomes the format of
                        // the second pass, which fills VALUE and any percentage placeholders still
                        // present.
                        StringConv buffdebuff_a = new StringConv();
                        buffdebuff_a.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                    COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_SUB_KIND_ +
                                                                                                          MAGIC.EMAGIC_SUB_KIND.BUFF.ToString());

                        string ValueTypeName = "";
                        // As in MagicSetting, ATK and DEF debuffs take the D-suffixed name key.
                        switch (buff.vALUTYPE)
                        {
                            case BU.EVALUTYPE_BUFFDEBUFF.ATK:
                            case BU.EVALUTYPE_BUFFDEBUFF.DEF:
                                if (buff.CATEGORY == BU.EBUFFCATEGORY.DEBUFF)
                                {
                                    ValueTypeName = "D";
                                }
                                break;
                        }
                        buffdebuff_a.BUFFDEBUFF_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                             COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.
                                                                                                                   SYSTEM_BUFFDEBUFF_TYPE_NAME_ + buff.vALUTYPE.ToString() + ValueTypeName);

                        buffdebuff_a.TURN_B = turn.ToString();
                        StringConv buffdebuff_b = new StringConv();
                        buffdebuff_b.format = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(buffdebuff_a);
                        buffdebuff_b.VALUE = value.ToString();

                        // VALUE_F is value x 100, so 0.15 becomes "15%". VALUE_F_G is the absolute
                        // value without scaling, so -20 becomes "20%".
                        if (buffdebuff_b.format.Contains("[VALUE_F]"))
                        {
                            float vale_percent = value * 100;
                            buffdebuff_b.VALUE_F = vale_percent.ToString() + "%";
                        }
                        if (buffdebuff_b.format.Contains("[VALUE_F_G]"))
                        {
                            buffdebuff_b.VALUE_F_G = (Math.Abs(value)).ToString() + "%";
                        }
                        enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(buffdebuff_b);
                    }
                    break;

                case MAGIC.ESINGULAR.EX_ACTION_NORMAL:
                    if (before)
                    {
                        enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                       COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EEXACTION_NORMAL.ToString());
                    }
                    break;

                case MAGIC.ESINGULAR.EX_ACTION_MAGIC:
                    if (before)
                    {
                        enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                       COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EEXACTION_MAGIC.ToString());
                    }
                    break;

                case MAGIC.ESINGULAR.MP:
                    // MP shows the fixed master reduction as a negative figure.
                    enMsg = "-" + SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_MP.ToString();
                    break;

                // The POWER bonus is the ceiling of base power x (0.2 + cost extra), where the
                // extra is 0.1 at MP cost 2, 0.2 at cost 3 and 0 otherwise. Base 33 at cost 3
                // gives 13.2, rounded up to 14 and shown as "+14". At cost 1, 6.6 rounds up to 7.
                // MG_N_EX_01 adds one more.
                case MAGIC.ESINGULAR.POWER:
                    float basePower = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower(magic);
                    float magnitude = 0f;
                    switch (magic.MPCOST)
                    {
                        case 2:
                            magnitude = 0.1f;
                            break;

                        case 3:
                            magnitude = 0.2f;
                            break;
                    }

                    float fixmagnitude = 0.2f + magnitude;
                    int powerValue = (int)Math.Ceiling(basePower * fixmagnitude);
                    Debug.Log("==> Call Singular POWER Value + " + powerValue);
                    if (magic.ID == MAGIC.EMAGICID.MG_N_EX_01)
                    {
                        powerValue += 1;
                    }
                    enMsg = "+" + powerValue.ToString();
                    break;

                // The turn bonus is the master turn value, plus CalcCostSingular for DEBUFF_TURN
                // at the magic's cost unless bufflv4 is set. BUFF_TURN and DEBUFF_TURN both use
                // the DEBUFF_TURN cost.
                case MAGIC.ESINGULAR.BUFF_TURN:
                case MAGIC.ESINGULAR.DEBUFF_TURN:
                    if (bufflv4)
                    {
                        enMsg = "+" + SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN.ToString();
                    }
                    else
                    {
                        enMsg = "+" + (SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN +
                                                      SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(MAGIC.ESINGULAR.DEBUFF_TURN, magic.MPCOST)).ToString();
                    }
                    break;

                // Critical shows (master probability + cost extra) x 100 followed by a percent
                // sign, so a sum of 0.1 shows 10%.
                case MAGIC.ESINGULAR.CRITICAL:
                    enMsg = "+" + ((SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_CRITICAL_PROB +
                                                  SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(MAGIC.ESINGULAR.CRITICAL, magic.MPCOST)) * 100f).ToString() +
                                  "%";
                    break;

                case MAGIC.ESINGULAR.BUFF_VALUE:
                case MAGIC.ESINGULAR.DEBUFF_VALUE:
                case MAGIC.ESINGULAR.DEBUFF_PROB:

                    // Works on the uncloned master entry, so it lists the magic's base links
                    // whatever the enchant. Each buff/debuff link goes through a chain of filters
                    // and, if kept, adds one formatted entry; entries are joined with /.
                    MAGIC.Magic lv4magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(mg => mg.ID == magic.ID);
                    enMsg = "";
                    int consets = 0;
                    foreach (var sub in lv4magic.MAGICKINDs)
                    {
                        foreach (var buffy in sub.BUFFDEBUFFIDs)
                        {
                            var buffe = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(bd => bd.ID == buffy.EBUFFDEBUFFID);
                            // A continue inside these switches continues the inner foreach and
                            // skips this link entirely. BUFF_VALUE skips the element NP types and
                            // EXATTACK_GEMINI. DEBUFF_VALUE skips regeneration, block and the two
                            // FX types.
                            switch (eSINGULAR)
                            {
                                case MAGIC.ESINGULAR.BUFF_VALUE:
                                    switch (buffe.vALUTYPE)
                                    {
                                        case BU.EVALUTYPE_BUFFDEBUFF.NP_ICE:
                                        case BU.EVALUTYPE_BUFFDEBUFF.NP_FIRE:
                                        case BU.EVALUTYPE_BUFFDEBUFF.NP_WIND:
                                        case BU.EVALUTYPE_BUFFDEBUFF.NP_EARTH:
                                        case BU.EVALUTYPE_BUFFDEBUFF.NP_METAL:
                                        case BU.EVALUTYPE_BUFFDEBUFF.NP_WATER:
                                        case BU.EVALUTYPE_BUFFDEBUFF.NP_LIGHT:
                                        case BU.EVALUTYPE_BUFFDEBUFF.NP_DARK:
                                        case BU.EVALUTYPE_BUFFDEBUFF.EXATTACK_GEMINI:
                                            continue;
                                    }
                                    break;

                                case MAGIC.ESINGULAR.DEBUFF_VALUE:
                                    switch (buffe.vALUTYPE)
                                    {
                                        case BU.EVALUTYPE_BUFFDEBUFF.REGENE_HP:
                                        case BU.EVALUTYPE_BUFFDEBUFF.REGENE_SP:
                                        case BU.EVALUTYPE_BUFFDEBUFF.BLOCK:
                                        case BU.EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                        case BU.EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                            continue;
                                    }
                                    break;
                            }

                            // Category filter. BUFF links are skipped for DEBUFF_VALUE and
                            // DEBUFF_PROB. DEBUFF links are skipped for BUFF_VALUE, kept for
                            // DEBUFF_PROB only when the ID is in the probability list, and skipped
                            // for DEBUFF_VALUE when the ID is a probability or stun entry.
                            switch (buffe.CATEGORY)
                            {
                                case BU.EBUFFCATEGORY.BUFF:
                                    switch (eSINGULAR)
                                    {
                                        case MAGIC.ESINGULAR.DEBUFF_VALUE:
                                            continue;

                                        case MAGIC.ESINGULAR.DEBUFF_PROB:
                                            continue;
                                    }

                                    break;

                                case BU.EBUFFCATEGORY.DEBUFF:
                                    switch (eSINGULAR)
                                    {
                                        case MAGIC.ESINGULAR.BUFF_VALUE:
                                            continue;

                                        case MAGIC.ESINGULAR.DEBUFF_PROB:
                                            switch (buffe.ID)
                                            {
                                                case BU.EBUFFDEBUFFID.BD_STUN_PROB:
                                                case BU.EBUFFDEBUFFID.BD_DEAD_PROB:
                                                case BU.EBUFFDEBUFFID.BD_CONFU_PROB:
                                                case BU.EBUFFDEBUFFID.BD_SUP_CONFU_PROB:
                                                case BU.EBUFFDEBUFFID.BD_ATK_DODGE_PROB:
                                                case BU.EBUFFDEBUFFID.BD_DEF_ATK_DOWN_75PARSENT:
                                                case BU.EBUFFDEBUFFID.BD_DEF_DEF_DOWN_75PARSENT:
                                                    break;

                                                default:
                                                    continue;
                                            }
                                            break;
                                    }
                                    switch (eSINGULAR)
                                    {
                                        case MAGIC.ESINGULAR.DEBUFF_VALUE:
                                            switch (buffe.ID)
                                            {
                                                case BU.EBUFFDEBUFFID.BD_ATK_DODGE_PROB:
                                                case BU.EBUFFDEBUFFID.BD_STUN_PROB:
                                                case BU.EBUFFDEBUFFID.BD_DEAD_PROB:
                                                case BU.EBUFFDEBUFFID.BD_CONFU_PROB:
                                                case BU.EBUFFDEBUFFID.BD_SUP_CONFU_PROB:
                                                case BU.EBUFFDEBUFFID.BD_ATK_STUN_100:
                                                case BU.EBUFFDEBUFFID.BD_DEF_STUN_100:
                                                case BU.EBUFFDEBUFFID.BD_ATK_STUN_70:
                                                case BU.EBUFFDEBUFFID.BD_DEF_STUN_70:
                                                case BU.EBUFFDEBUFFID.BD_SUP_STUN_70:
                                                case BU.EBUFFDEBUFFID.BD_SUP_STUN_100:
                                                    continue;
                                            }
                                            break;
                                    }
                                    break;
                            }

                            string ValueTypeName = "";
                            switch (buffe.vALUTYPE)
                            {
                                case BU.EVALUTYPE_BUFFDEBUFF.ATK:
                                case BU.EVALUTYPE_BUFFDEBUFF.DEF:
                                    if (buffe.CATEGORY == BU.EBUFFCATEGORY.DEBUFF)
                                    {
                                        ValueTypeName = "D";
                                    }
                                    break;
                            }

                            // magnitude2 is declared once per link, so each += below starts from
                            // 0.
                            float magnitude2 = 0f;

                            // The separator goes before an entry once an earlier entry has raised
                            // consets. A magic with an ATK buff and a DEF buff under BUFF_VALUE
                            // yields "ATK text/DEF text".
                            if (consets > 0)
                            {
                                enMsg += "/";
                            }

                            StringConv buffc = new StringConv();
                            // The type-name template is the format here, so its own placeholders
                            // receive the values set below.
                            buffc.format += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
                                                                                                  COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_ + buffe.vALUTYPE.ToString() +
                                                                                                        ValueTypeName);
                            string stmsg = "";
                            switch (buffe.CATEGORY)
                            {
                                case BU.EBUFFCATEGORY.BUFF:
                                    switch (buffe.vALUTYPE)
                                    {
                                        case BU.EVALUTYPE_BUFFDEBUFF.HP:
                                        case BU.EVALUTYPE_BUFFDEBUFF.ATK:
                                        case BU.EVALUTYPE_BUFFDEBUFF.DEF:
                                        case BU.EVALUTYPE_BUFFDEBUFF.BLOCK:
                                            // HP, ATK, DEF and BLOCK buffs take the master value
                                            // plus CalcCostSingular, as a plain number in VALUE.
                                            consets++;
                                            magnitude2 += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE +
                                                          SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(MAGIC.ESINGULAR.BUFF_VALUE, magic.MPCOST);
                                            buffc.VALUE = magnitude2.ToString();
                                            break;

                                        // RELOAD_DOWN shows the master reload value as a rounded
                                        // percentage, so 0.25 becomes 25%.
                                        case BU.EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN:
                                            consets++;
                                            magnitude2 = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_R;
                                            buffc.VALUE_F = Mathf.RoundToInt(magnitude2 * 100).ToString() + "%";
                                            break;

                                        // Chain and critical effects take the float master value
                                        // plus the cost extra, rounded to a percentage.
                                        case BU.EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                        case BU.EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                            consets++;
                                            magnitude2 = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_F +
                                                         SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(MAGIC.ESINGULAR.BUFF_VALUE, magic.MPCOST);
                                            buffc.VALUE_F = Mathf.RoundToInt(magnitude2 * 100).ToString() + "%";
                                            break;

                                        case BU.EVALUTYPE_BUFFDEBUFF.CRITICAL:
                                        case BU.EVALUTYPE_BUFFDEBUFF.DODGE:
                                            consets++;
                                            magnitude2 += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_PROB +
                                                          SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(MAGIC.ESINGULAR.CRITICAL, magic.MPCOST);
                                            buffc.VALUE_F = Mathf.RoundToInt(magnitude2 * 100).ToString() + "%";
                                            break;

                                        default:
                                            break;
                                    }
                                    break;

                                case BU.EBUFFCATEGORY.DEBUFF:
                                    switch (buffe.vALUTYPE)
                                    {
                                        case BU.EVALUTYPE_BUFFDEBUFF.ATK:
                                        case BU.EVALUTYPE_BUFFDEBUFF.DEF:
                                            consets++;
                                            magnitude2 += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE +
                                                          SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(MAGIC.ESINGULAR.BUFF_VALUE, magic.MPCOST);
                                            buffc.VALUE = magnitude2.ToString();
                                            break;

                                        // DAMAGE_RATE uses the damage master value plus a
                                        // DAMAGE_RATE-specific cost. It is shown as an absolute
                                        // value with % and no x100 scaling.
                                        case BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE:
                                            consets++;
                                            magnitude2 += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_DAMAGE +
                                                          SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(MAGIC.ESINGULAR.DEBUFF_VALUE, magic.MPCOST,
                                                                                                                       BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE);
                                            buffc.VALUE_F_G = Mathf.Abs(magnitude2) + "%";
                                            break;

                                        // For these five probability IDs the figure goes after the
                                        // formatted name as +NN% rather than into a placeholder,
                                        // so a total of 0.1 gives +10%.
                                        case BU.EVALUTYPE_BUFFDEBUFF.STUN_PROB:
                                            switch (buffe.ID)
                                            {
                                                case BU.EBUFFDEBUFFID.BD_STUN_PROB:
                                                case BU.EBUFFDEBUFFID.BD_DEAD_PROB:
                                                case BU.EBUFFDEBUFFID.BD_CONFU_PROB:
                                                case BU.EBUFFDEBUFFID.BD_SUP_CONFU_PROB:
                                                case BU.EBUFFDEBUFFID.BD_ATK_DODGE_PROB:
                                                    stmsg += "+";
                                                    consets++;
                                                    magnitude2 += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_PROB +
                                                                  SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(MAGIC.ESINGULAR.DEBUFF_PROB, magic.MPCOST);
                                                    stmsg += Mathf.RoundToInt(magnitude2 * 100).ToString() + "%";
                                                    break;

                                                default:
                                                    break;
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                    break;

                                default:
                                    break;
                            }
                            // Entries whose type falls to a default branch still add the formatted
                            // type name, but with no figure and without raising consets.
                            enMsg += SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(buffc) + stmsg;
                        }
                    }
                    enMsg = enMsg ?? "";

                    break;

                default:
                    break;
            }

            return enMsg;
        }
        /// <summary>
        /// Replace flow. It locks input, captures the selected command, swaps the slot data in
        /// place through ChangeMagic, and moves the reward icon to that command's position while
        /// fading the command out. After 2 x EffectWait it hides the dialog container and closes.
        /// </summary>
        IEnumerator CommitChangeMagic(CHAR.CharaData charaData)
        {
            Debug.Log("=> Call CommitChangeMagic()");
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true);
            gameObject.GetComponent<GraphicRaycaster>().SetEnable(false);
            _buttonChange.GetComponent<Button>().onClick.RemoveAllListeners();
            ShortCutUIManager.Ins.ClearShortCut();
            _MagicList.GetComponent<MagicListManager>().GetIcons().Select(GetButton).SetCleanNavigation();

            StopControl();
            // cmd is captured before ChangeMagic, so the animation targets the command that was
            // selected on screen.
            GameObject cmd = _magicListManager.SelectedMagicCommand;
            ChangeMagic(charaData);
            _magicListManager.SelectedMagicCommand.GetComponent<MagicCommandManager>().SelectImgage();

            Vector3[] path = { _rewardMagicIcon.transform.position, cmd.transform.position };
            Debug.Log("CommitChangeMagic path[0]:" + path[0]);
            Debug.Log("CommitChangeMagic path[1]:" + path[1]);
            Debug.Log("CommitChangeMagic cmd:" + cmd.transform.position);
            cmd.GetComponent<CanvasGroup>().DOFade(0, _selectMagicVariable.EffectWait);
            // Reparented with worldPositionStays true, so the icon keeps its world position and
            // the path start still matches it.
            _rewardMagicIcon.transform.SetParent(cmd.transform.parent.transform, true);
            _rewardMagicIcon.transform.DOScale(new Vector3(0.98f, 0.98f), _selectMagicVariable.EffectWait);


            _rewardMagicIcon.transform.DOPath(path, _selectMagicVariable.EffectWait, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(_selectMagicVariable.MoveIconEase).OnComplete(() =>
                {
                    Debug.Log("CommitChangeMagic rwd:" + _rewardMagicIcon.transform.position);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.MAGIC_INSERT, true);
                    GameObject fx = Instantiate(_magicGetFXPrefab);
                    fx.transform.SetParent(cmd.transform);
                    fx.transform.localPosition = Vector3.zero;
                    fx.GetComponent<ParticleSystem>().Play();
                });
            yield return new WaitForSeconds(_selectMagicVariable.EffectWait * 2f);
            SingletonMonoBehaviour<GameManager>.Ins.DialogContainer.SetActive(false);
            CloseScreen();
        }

        /// <summary>
        /// Turns off raycasts and interaction on both the list and this screen. Every commit calls
        /// it before animating.
        /// </summary>
        void StopControl()
        {
            _magicListManager.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
            _magicListManager.gameObject.GetComponent<CanvasGroup>().interactable = false;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            GetComponent<CanvasGroup>().interactable = false;
        }

        /// <summary>
        /// Removes the selected slot and its deck bonus status, using the status prefab at index
        /// charaData.SEQ, then animates. After 2 x EffectWait, a first round with the delete-card
        /// amulet re-enables input and calls Initialize for another deletion; otherwise the screen
        /// closes.
        /// </summary>
        IEnumerator CommitDeleteMagic(CHAR.CharaData charaData)
        {
            Debug.Log("=> Call CommitDeleteMagic()");
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true);
            gameObject.GetComponent<GraphicRaycaster>().SetEnable(false);
            _buttonChange.GetComponent<Button>().onClick.RemoveAllListeners();
            ShortCutUIManager.Ins.ClearShortCut();
            StopControl();
            _MagicList.GetComponent<MagicListManager>().GetIcons().Select(GetButton).SetCleanNavigation();
            GameObject cmd = _magicListManager.SelectedMagicCommand;
            Debug.Log(cmd.transform.position);
            DelMagic(charaData);
            SingletonMonoBehaviour<UtilityManager>.Ins.DelDeckBonusStatus(charaData, _screenBDUI.GetComponent<BDUIManager>().GetBDUIStatusPrefabs()[charaData.SEQ]);
            cmd.GetComponent<MagicCommandManager>().SelectImgage();
            // Subtracting (0,-1000) adds 1000 to y, so a command at (200,300) gives a path ending
            // at (200,1300).
            Vector3[] path = { cmd.transform.position, cmd.transform.position - new Vector3(0, -1000) };
            cmd.GetComponent<CanvasGroup>().DOFade(0, _selectMagicVariable.EffectWait);
            _rewardMagicIcon.transform.DOPath(path, _selectMagicVariable.EffectWait, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(_selectMagicVariable.MoveIconEase).OnComplete(() =>
                {
                    Debug.Log(_rewardMagicIcon.transform.position);
                    // Reparenting happens in the move's completion callback and keeps the world
                    // position.
                    _rewardMagicIcon.transform.SetParent(cmd.transform.parent.transform, true);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.MAGIC_INSERT, true);
                    GameObject fx = Instantiate(_magicGetFXPrefab);
                    fx.transform.SetParent(cmd.transform);
                    fx.transform.localPosition = Vector3.zero;
                    fx.GetComponent<ParticleSystem>().Play();
                });
            yield return new WaitForSeconds(_selectMagicVariable.EffectWait * 2f);
            // Only the first deletion gets a repeat. _deletecount then stays 1, so the second
            // deletion closes the screen.
            if (SingletonMonoBehaviour<UtilityManager>.Ins.IsDeleteCardAmulet() != 0 && _deletecount == 0)
            {
                _deletecount++;
                gameObject.GetComponent<GraphicRaycaster>().SetEnable(true);
                _magicListManager.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
                _magicListManager.gameObject.GetComponent<CanvasGroup>().interactable = true;
                GetComponent<CanvasGroup>().blocksRaycasts = true;
                GetComponent<CanvasGroup>().interactable = true;
                Initialize(_magicSelectManager_In);
            }
            else
            {
                CloseScreen();
            }
        }

        /// <summary>
        /// Deletes the selected slot and inserts the reward at the same index with NewFlg set. If
        /// the UID is not found, DelMagic returns -1 and AddMagic appends instead.
        /// </summary>
        void ChangeMagic(CHAR.CharaData charaData)
        {
            int index = DelMagic(charaData);
            AddMagic(charaData, index);
        }

        /// <summary>
        /// Creates slot data for _rewardMagic with a fresh UID from the character. When the reward
        /// carries enchant data, that enchant and its VALUE are carried over. An index of -1
        /// appends via SetMagic; any other index inserts via SetMagicInsart with NewFlg true.
        /// </summary>
        void AddMagic(CHAR.CharaData charaData, int index = -1)
        {
            Debug.Log("=> Call AddMagic()");
            MAGIC.MagicSlotData magicData = new MAGIC.MagicSlotData();
            magicData.EMAGICID = _rewardMagic.ID;
            magicData.UID = charaData.PlayerData.GetMagicUid();
            if (_magicSelectManager_In.magicReward.magicSlotData != null)
            {
                if (_magicSelectManager_In.magicReward.magicSlotData.ExMagic != null)
                {
                    magicData.ExMagic = _magicSelectManager_In.magicReward.magicSlotData.ExMagic;
                    magicData.Value = _magicSelectManager_In.magicReward.magicSlotData.ExMagic.VALUE;
                }
            }
            if (index == -1)
            {
                SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().SetMagic(charaData.PlayerData.currentLacryma, magicData);
            }
            else
            {
                magicData.NewFlg = true;
                SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().SetMagicInsart(charaData.PlayerData.currentLacryma, magicData, index);
            }
        }

        /// <summary>
        /// Returns the index of the first slot with the selected UID, or -1 if there is none.
        /// RemoveAll then drops every slot with that UID.
        /// </summary>
        int DelMagic(CHAR.CharaData charaData)
        {
            Debug.Log("=> Call DelMagic()");
            int UID = _MagicList.GetComponent<MagicListManager>().SelectMagicUID;
            int index = charaData.PlayerData.currentLacryma.MagicList.FindIndex(mg => mg.UID == UID);
            charaData.PlayerData.currentLacryma.MagicList.RemoveAll(mg => mg.UID == UID);
            return index;
        }

        /// <summary>
        /// Back/close handler. It lowers the status canvas to 54 when a reward screen is open, then
        /// acts by mode. DEL and SINGULA close without the cancel event once an amulet round has
        /// run; otherwise they and the default branch invoke CancelEvent. ENHANCE and ADD show the
        /// reward panel again.
        /// </summary>
        void TouchReturn()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL, true);
            if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null && SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS) != null)
            {
                SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS).GetComponent<Canvas>().sortingOrder = 54;
            }

            switch (_eSELECTMAGICMODE)
            {
                case ESELECTMAGICMODE.DEL:
                    if (SingletonMonoBehaviour<UtilityManager>.Ins.IsDeleteCardAmulet() != 0 && _deletecount != 0)
                    {
                        CloseScreen();
                    }
                    else
                    {
                        if (_magicSelectManager_In.CancelEvent != null)
                        {
                            _magicSelectManager_In.CancelEvent.Invoke();
                        }
                        // Removing the EndEvent listeners before CloseScreen means cancelling does
                        // not run the completion callbacks. The amulet paths above keep them, so a
                        // finished first round still completes.
                        _magicSelectManager_In.EndEvent.RemoveAllListeners();
                        CloseScreen();
                    }
                    break;
                case ESELECTMAGICMODE.SINGULA:
                    if (SingletonMonoBehaviour<UtilityManager>.Ins.IsDoubleEnchantAmulet() != 0 && _enchantcount != 0)
                    {
                        CloseScreen();
                    }
                    else { 
                        if (_magicSelectManager_In.CancelEvent != null)
                        {
                            _magicSelectManager_In.CancelEvent.Invoke();
                        }
                        _magicSelectManager_In.EndEvent.RemoveAllListeners();
                        CloseScreen();
                    }
                    break;
                case ESELECTMAGICMODE.ENHANCE:
                    if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null)
                    {
                        SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward().GetComponent<RewardManager>().SwitchRewardPanelView(true);
                    }
                    _magicSelectManager_In.EndEvent.RemoveAllListeners();
                    CloseScreen();
                    break;
                case ESELECTMAGICMODE.ADD:
                    if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null)
                    {
                        SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward().GetComponent<RewardManager>().SwitchRewardPanelView(true);
                    }
                    _magicSelectManager_In.EndEvent.RemoveAllListeners();
                    CloseScreen();
                    break;
                default:
                    if (_magicSelectManager_In.CancelEvent != null)
                    {
                        _magicSelectManager_In.CancelEvent.Invoke();
                    }
                    _magicSelectManager_In.EndEvent.RemoveAllListeners();
                    CloseScreen();
                    break;
            }
        }

        /// <summary>
        /// Restores the UI in a fixed order: status children on, then the backed-up active states,
        /// then _backupBduiTaken cleared so the next opening takes a fresh backup. It then resets
        /// the page flag and depth and asks GameManager to close this screen with EndEvent and
        /// EndEvent_UI.
        /// </summary>
        void CloseScreen()
        {
            ShowBDUICharaStatsuRest();
            _bDUiCharaStatus.SetActive(_backupBduiActie_Status);
            _bDUiMenu.SetActive(_backupBduiActie_Menu);
            _bDUiItem.SetActive(_backupBduiActie_Item);
            _backupBduiTaken = false;
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetRestNP(false);
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
            SingletonMonoBehaviour<GameManager>.Ins.CloseSelectMagicScreen(_magicSelectManager_In.EndEvent, _magicSelectManager_In.EndEvent_UI);
        }

        GameObject GetCommand(COMDATA.COMMANDID cOMMANDID)
        {
            return null;
        }

        /// <summary>
        /// Moves the book panel to the given position through UtilityManager.
        /// </summary>
        public void MoveBook(COMDATA.EBOOKPOS eBOOKPOSTION)
        {
            SingletonMonoBehaviour<UtilityManager>.Ins.MoveBookPosition(_panelBook, eBOOKPOSTION);
        }

        /// <summary>
        /// Records and opens a tutorial only when it has not been recorded yet, so it appears once.
        /// </summary>
        void CheckTutorial(TUT.TUTORIALID tUTORIALID)
        {
            if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(tUTORIALID))
            {
                return;
            }

            List<TUT.TUTORIALID> tUTORIALIDs = new List<TUT.TUTORIALID>();
            tUTORIALIDs.Add(tUTORIALID);
            SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(tUTORIALIDs);
            OpenTutorial(tUTORIALID);
        }

        /// <summary>
        /// Hides the battle UI through the cut-scene manager and locks this screen. The tutorial's
        /// end event calls CloseTutorial.
        /// </summary>
        void OpenTutorial(TUT.TUTORIALID tUTORIALID)
        {
            SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
            SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen().GetComponent<CutSceneManager>().HIDEN_BDUIP();
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN);
            SubScreenInitialize(true);
            UnityEvent endEvent = new UnityEvent();

            endEvent.AddListener(() => { CloseTutorial(); });
            SingletonMonoBehaviour<UtilityManager>.Ins.OpenTutorial(tUTORIALID, endEvent, false);
        }

        /// <summary>
        /// Shows the status and lantern UI again and unlocks the screen, which restores the saved
        /// selection and the shortcuts.
        /// </summary>
        void CloseTutorial()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_CLOSE);
            SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen().GetComponent<CutSceneManager>().DisplayBDUi(EUIOBJ.CHARASTATUS);
            SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen().GetComponent<CutSceneManager>().DisplayBDUi(EUIOBJ.LANTERN);
            SubScreenInitialize(false);
        }
    }
}
