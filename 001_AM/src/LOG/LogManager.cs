/*
 * Drives a record log screen: a column of quest buttons, and for the selected quest either a
 * ranked list of solo clear records or a single party record, switchable between a point tab and a
 * time tab and, once unlocked, across difficulty levels. Initialized wires every button and opens
 * in quest mode. The quest buttons' on-select listeners call SetSolo or SetMulti, which rebuild
 * the view from the archived clear records in the save data. Clicking a quest enters book mode,
 * where the record rows take navigation and their book buttons open the rest screen in view mode.
 * The fields _currentID, _tabIndex, _difficulty and _mode are shared state that every rebuild
 * reads, so handlers change them first and then call SetRank to redraw. Shortcut entries and the
 * OK/Cancel listeners are cleared and registered again on every mode change, and
 * SubScreenInitialize saves and restores focus around the rest screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DamageNumbersPro;
using DG.Tweening;
using CALBETEC;
using CALBETEC.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LOG
{
    /// <summary>
    /// Singleton screen controller; SubScreenInitialize toggles the CanvasGroup on this same
    /// GameObject to block input while the rest screen is open, so that component must be present.
    /// </summary>
    public class LogManager : SingletonMonoBehaviour<LogManager>
    {
        /// <summary>
        /// Tab arrows; both call TouchTabChangeButton, which toggles between the two tabs whichever
        /// side is pressed.
        /// </summary>
        [SerializeField] GameObject _button_Right;

        [SerializeField] GameObject _button_Left;
        /// <summary>
        /// Used only as a target for a shortcut console entry for tab switching, with no click
        /// listener of its own.
        /// </summary>
        [SerializeField] GameObject _button_Left_Right_dummy;
        /// <summary>
        /// Shortcut target for difficulty cycling; SetStaticButton also gives it a click listener,
        /// but only when _diffon is set.
        /// </summary>
        [SerializeField] GameObject _button_Diff_Left_Right_dummy;
        [SerializeField] GameObject _button_Cancel;
        [SerializeField] GameObject _button_OK;
        /// <summary>
        /// Difficulty step buttons, wired in SetStaticButton only when difficulty selection is
        /// unlocked; otherwise they keep whatever listeners they had.
        /// </summary>
        [SerializeField] GameObject _button_DPlusl;
        [SerializeField] GameObject _button_DMinus;
        [SerializeField] GameObject _textTotal;
        [SerializeField] GameObject _textTitle;
        [SerializeField] GameObject _tabPoint;
        [SerializeField] GameObject _tabTime;
        [SerializeField] GameObject _tabPointText;
        [SerializeField] GameObject _tabTimeText;
        /// <summary>
        /// Quest buttons S, M, SE, ME and A map to QS_LABYRINTH, QS_DEEP_LABYRINTH,
        /// QS_LABYRINTH_EN, QS_DEEP_LABYRINTH_EN and QS_ABYSS; the first two labyrinth IDs use the
        /// solo list view, the other three use the party view.
        /// </summary>
        [SerializeField] GameObject _button_S;
        [SerializeField] GameObject _button_M;
        [SerializeField] GameObject _button_SE;
        [SerializeField] GameObject _button_ME;
        [SerializeField] GameObject _button_A;
        [SerializeField] GameObject _text_S;
        [SerializeField] GameObject _text_M;
        [SerializeField] GameObject _text_SE;
        [SerializeField] GameObject _text_ME;
        [SerializeField] GameObject _text_A;
        /// <summary>
        /// Parent of the instantiated solo record rows; SetSolo and SetMulti destroy all of its
        /// children before a rebuild.
        /// </summary>
        [SerializeField] GameObject _soloPanel;
        [SerializeField] GameObject _recordPrefab;
        /// <summary>
        /// Party view: _MultiBook is its single book button, _textPointTime shows the score, floor
        /// or time, and _chara1 to _chara3 show up to three party members.
        /// </summary>
        [SerializeField] GameObject _MultiPanel;
        [SerializeField] GameObject _MultiBook;
        [SerializeField] GameObject _textPointTime;
        [SerializeField] GameObject _chara1;
        [SerializeField] GameObject _chara2;
        [SerializeField] GameObject _chara3;
        /// <summary>
        /// Gold, silver and bronze crowns given to ranks 1, 2 and 3 of the solo list.
        /// </summary>
        [SerializeField] Sprite _imageCrown_G;
        [SerializeField] Sprite _imageCrown_S;
        [SerializeField] Sprite _imageCrown_B;
        /// <summary>
        /// Holds the GridLayoutGroup whose vertical spacing SetSolo shrinks as rows are added.
        /// </summary>
        [SerializeField] GameObject _soloContent;
        /// <summary>
        /// Message line that SetTab fills only for QS_ABYSS and empties otherwise.
        /// </summary>
        [SerializeField] GameObject _textAlert;
        /// <summary>
        /// Container that SetDiffStar refills with one star per cleared difficulty.
        /// </summary>
        [SerializeField] GameObject _panelDifficulty;
        /// <summary>
        /// Kept from Initialized so ScreenClose can invoke its EndEvent.
        /// </summary>
        private LogManager_in _log_in;
        /// <summary>
        /// Objects registered for bulk removal by DestroyLibraryObject.
        /// </summary>
        private List<GameObject> _libraryObject = new List<GameObject>();
        private int _tabIndex;//0:point,1:time
        /// <summary>
        /// Range is 0 to _difficultyMax; SetSolo and SetMulti clamp it down when the current quest
        /// has fewer cleared difficulties.
        /// </summary>
        private int _difficulty;  //難易度
        /// <summary>
        /// Count of the current quest's difficulties whose clear cuts are set, recomputed on every
        /// SetSolo and SetMulti.
        /// </summary>
        private int _difficultyMax;  //最大クリア難易度
        /// <summary>
        /// Visible quest buttons, built in SetButtons; in quest mode they carry vertical
        /// navigation, in book mode their navigation is cleared.
        /// </summary>
        private List<UnityEngine.UI.Button> _qbuttons;
        /// <summary>
        /// Book buttons of the current record view: the ranked solo rows, or _MultiBook once per
        /// matching party record. Placeholder rows are never added.
        /// </summary>
        private List<UnityEngine.UI.Button> _buttons;
        private bool _diffon; //難易度選択解放フラグ
        /// <summary>
        /// Selection captured when the rest screen opens, to be selected again when it closes.
        /// </summary>
        private GameObject _menuButtonPrev;
        private bool _mode;//false クエスト選択 true 本の選択
        private GameObject _prevSelectedObj;
        private int _diff = 0; //現在選択している難易度
        [SerializeField] GameObject _loadingIndicator;
        /// <summary>
        /// Quest currently shown; every view, tab and shortcut decision branches on it.
        /// </summary>
        private QUEST.EQUESTID _currentID = QUEST.EQUESTID.QS_LABYRINTH;
        [SerializeField] GameObject _FadePanel;
        /// <summary>
        /// Book button that the OK shortcut clicks in solo book mode; set by OpenBook, by OnBook on
        /// selection and by ChangeBook when book mode starts.
        /// </summary>
        private GameObject _currentBookObject;

        /// <summary>
        /// Entry point for the screen. Order matters: _diffon must be computed before
        /// SetStaticButton, which wires the difficulty buttons only when it is set, and SetButtons
        /// must build _qbuttons before ChangeBook(false) iterates it. No ranking list is built
        /// directly here; SetSolo and SetMulti build it.
        /// </summary>
        public void Initialized(LogManager_in log_In)
        {
            // オン
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(true);
            _log_in = log_In;
            SetText();
            SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
            if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenCharaSelect.DifficultyReleasID))
                _diffon = true;
            SetStaticButton();
            // Clicking any quest button moves focus into its records (book mode); merely selecting
            // one switches the displayed quest through the on-select listeners below.
            GetButton(_button_S).RemoveAllAndAddListener(() => { ChangeBook(true); });
            GetButton(_button_SE).RemoveAllAndAddListener(() => { ChangeBook(true); });
            GetButton(_button_M).RemoveAllAndAddListener(() => { ChangeBook(true); });
            GetButton(_button_ME).RemoveAllAndAddListener(() => { ChangeBook(true); });
            GetButton(_button_A).RemoveAllAndAddListener(() => { ChangeBook(true); });
            _button_S.GetComponent<CustomButton>().AddListenerOnSelect(() => { SetSolo(QUEST.EQUESTID.QS_LABYRINTH); });
            _button_SE.GetComponent<CustomButton>().AddListenerOnSelect(() => { SetSolo(QUEST.EQUESTID.QS_LABYRINTH_EN); });
            _button_M.GetComponent<CustomButton>().AddListenerOnSelect(() => { SetMulti(QUEST.EQUESTID.QS_DEEP_LABYRINTH); });
            _button_ME.GetComponent<CustomButton>().AddListenerOnSelect(() => { SetMulti(QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN); });
            _button_A.GetComponent<CustomButton>().AddListenerOnSelect(() => { SetMulti(QUEST.EQUESTID.QS_ABYSS); });
            // Labels use the quest enum name as the localization key, so renaming an enum member
            // changes the key looked up.
            _text_S.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, QUEST.EQUESTID.QS_LABYRINTH.ToString());
            _text_SE.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, QUEST.EQUESTID.QS_LABYRINTH_EN.ToString());
            _text_M.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, QUEST.EQUESTID.QS_DEEP_LABYRINTH.ToString());
            _text_ME.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN.ToString());
            _text_A.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, QUEST.EQUESTID.QS_ABYSS.ToString());
            _tabPointText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOG_POINT);
            _tabTimeText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOG_TIME);
            GetButton(_tabPoint).RemoveAllAndAddListener(() => { SetRank(0); });
            GetButton(_tabTime).RemoveAllAndAddListener(() => { SetRank(1); });
            // Reset to the solo view on the first quest, point tab, in case the screen was left in
            // another state.
            _MultiPanel.SetActive(false);
            _soloPanel.SetActive(true);
            _currentID = QUEST.EQUESTID.QS_LABYRINTH;
            _tabIndex = 0;
            SetButtons();

            ChangeBook(false);
        }
        /// <summary>
        /// Switches between quest mode (flg false) and book mode (flg true). Book mode gives
        /// navigation to the record buttons, selects the first one, dims every quest button to 0.4
        /// alpha except the current one and highlights solo rows. Quest mode reverses all of this
        /// and selects the current quest's button.
        /// </summary>
        private void ChangeBook(bool flg)
        {
            _mode = flg;
            if (flg)
            {
                // Called here and again at the end: this first call runs before _currentBookObject
                // is set below, so the second call is what registers the OK shortcut with the new
                // book target.
                SetShortCutBook();
                if (_qbuttons != null && _qbuttons.Count > 0)
                {
                    _qbuttons.SetCleanNavigation();
                }
                if (_buttons != null && _buttons.Count > 0)
                {
                    _buttons.SetVerticalNavigation();
                    // Book mode always starts on the top row, that is rank 1 in the solo list or
                    // _MultiBook in the party view.
                    _buttons[0].Select();
                    _currentBookObject = _buttons[0].gameObject;
                }
                GameObject gameObject = null;
                switch (_currentID)
                {
                    case QUEST.EQUESTID.QS_LABYRINTH:
                        gameObject = _button_S;
                        break;
                    case QUEST.EQUESTID.QS_DEEP_LABYRINTH:
                        gameObject = _button_M;
                        break;
                    case QUEST.EQUESTID.QS_LABYRINTH_EN:
                        gameObject = _button_SE;
                        break;
                    case QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN:
                        gameObject = _button_ME;
                        break;
                    case QUEST.EQUESTID.QS_ABYSS:
                        gameObject = _button_A;
                        break;
                }
                // Every visible quest button is assumed to carry a CanvasGroup for this dimming.
                foreach (var item in _qbuttons)
                {
                    item.GetComponent<CanvasGroup>().alpha = 0.4f;
                }
                gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
                // Only the solo views have RecordManager rows to recolor; the party view has none.
                switch (_currentID)
                {
                    case QUEST.EQUESTID.QS_LABYRINTH:
                    case QUEST.EQUESTID.QS_LABYRINTH_EN:
                        if (_buttons != null)
                        {
                            foreach (var item in _buttons)
                            {
                                item.GetComponentInParent<RecordManager>().SetColor(true);
                            }
                        }
                        break;
                }
                SetShortCutBook();
            }
            else
            {
                // Leaving book mode: solo rows lose their highlight and lose navigation so the
                // cursor cannot wander into them from the quest column.
                SetShortCut();
                switch (_currentID)
                {
                    case QUEST.EQUESTID.QS_LABYRINTH:
                    case QUEST.EQUESTID.QS_LABYRINTH_EN:
                        if (_buttons != null)
                        {
                            foreach (var item in _buttons)
                            {
                                item.GetComponentInParent<RecordManager>().SetColor(false);
                            }
                        }
                        break;
                }
                if (_buttons != null && _buttons.Count > 0)
                {
                    _buttons.SetCleanNavigation();
                }
                if (_qbuttons != null && _qbuttons.Count > 0)
                {
                    _qbuttons.SetVerticalNavigation();
                }
                foreach (var item in _qbuttons)
                {
                    item.GetComponent<CanvasGroup>().alpha = 1f;
                }
                // Focus returns to the button of the quest whose records were shown, not to the
                // top of the column.
                switch (_currentID)
                {
                    case QUEST.EQUESTID.QS_LABYRINTH:
                        _button_S.GetComponent<UnityEngine.UI.Button>().Select();
                        break;
                    case QUEST.EQUESTID.QS_DEEP_LABYRINTH:
                        _button_M.GetComponent<UnityEngine.UI.Button>().Select();
                        break;
                    case QUEST.EQUESTID.QS_LABYRINTH_EN:
                        _button_SE.GetComponent<UnityEngine.UI.Button>().Select();
                        break;
                    case QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN:
                        _button_ME.GetComponent<UnityEngine.UI.Button>().Select();
                        break;
                    case QUEST.EQUESTID.QS_ABYSS:
                        _button_A.GetComponent<UnityEngine.UI.Button>().Select();
                        break;
                }
            }
        }
        /// <summary>
        /// Builds _qbuttons in the order S, M, SE, ME, A. S is always present; each other button is
        /// hidden and left out of the list until its clear cut is set. For example, with only
        /// CLEAR_FLG_M00 cleared the list is S, M, and SE, ME and A are deactivated.
        /// </summary>
        private void SetButtons()
        {

            _qbuttons = new List<UnityEngine.UI.Button>();
            _qbuttons.Add(_button_S.GetComponent<UnityEngine.UI.Button>());
            if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_M00))
            {
                _button_M.SetActive(false);
            }
            else
            {
                _qbuttons.Add(_button_M.GetComponent<UnityEngine.UI.Button>());
            }
            if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_DEN00))
            {
                _button_SE.SetActive(false);
            }
            else
            {
                _qbuttons.Add(_button_SE.GetComponent<UnityEngine.UI.Button>());
            }
            if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_MEN00))
            {
                _button_ME.SetActive(false);
            }
            else
            {
                _qbuttons.Add(_button_ME.GetComponent<UnityEngine.UI.Button>());
            }

            if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_A00))
            {
                _button_A.SetActive(false);
            }
            else
            {
                _qbuttons.Add(_button_A.GetComponent<UnityEngine.UI.Button>());
            }

        }
        /// <summary>
        /// Records the tab and redraws the current quest in its solo or party layout. Tab and
        /// difficulty handlers use it as their common redraw path.
        /// </summary>
        private void SetRank(int tabindex)
        {
            _tabIndex = tabindex;
            switch (_currentID)
            {
                case QUEST.EQUESTID.QS_LABYRINTH:
                case QUEST.EQUESTID.QS_LABYRINTH_EN:
                    SetSolo(_currentID);
                    // SetSolo recreates the rows from the prefab, which loses the book-mode
                    // highlight, so it is applied again here.
                    if (_mode)
                    {
                        if (_buttons != null)
                        {
                            foreach (var item in _buttons)
                            {
                                item.GetComponentInParent<RecordManager>().SetColor(true);
                            }
                        }
                    }
                    break;
                case QUEST.EQUESTID.QS_DEEP_LABYRINTH:
                case QUEST.EQUESTID.QS_ABYSS:
                case QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN:
                    SetMulti(_currentID);
                    break;
            }
        }
        /// <summary>
        /// Wires the listeners that stay the same in both modes. Cancel set here is replaced later
        /// by SetShortCut and SetShortCutBook.
        /// </summary>
        private void SetStaticButton()
        {

            GetButton(_button_Cancel).RemoveAllAndAddListener(() => { TouchScreenClose(); });
            GetButton(_button_Left).RemoveAllAndAddListener(() => { TouchTabChangeButton(false); });
            GetButton(_button_Right).RemoveAllAndAddListener(() => { TouchTabChangeButton(true); });
            if (_diffon)
            {
                GetButton(_button_Diff_Left_Right_dummy).RemoveAllAndAddListener(() => { TouchDiffChangeButton(true); });
                GetButton(_button_DPlusl).RemoveAllAndAddListener(() => { TouchDiffChangeButton(true); });
                GetButton(_button_DMinus).RemoveAllAndAddListener(() => { TouchDiffChangeButton(false); });
            }
        }
        /// <summary>
        /// Opens the rest screen in view mode for one record's party. _currentBookObject is updated
        /// before the empty-data check, so even a record with no party data becomes the OK target.
        /// Nothing opens when charaDatas is null or empty.
        /// </summary>
        private void OpenBook(List<CHAR.CharaData> charaDatas, GameObject buttonobj, List<AMULET.EAMULETID> eAMULETIDs = null)
        {
            _currentBookObject = buttonobj;
            if (charaDatas == null || charaDatas.Count == 0) return;
            if (_currentBookObject == null) return;
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
            Debug.Log("OpenGlowRestScreen");
            RestManager.RestViewData restViewData = new RestManager.RestViewData();
            // Input on this screen is disabled and the selection saved before the rest screen
            // opens; the end event below undoes this.
            SubScreenInitialize(true);
            restViewData.ViewMode = RestManager.EVIEW_MODE.VIEWMODE;
            restViewData.PARENTSCREEN = COMDATA.ESCREEN.BOOKSHELF;
            restViewData.ShowStatus = true;
            // Amulets are copied into a new list only when there are some; otherwise aMULETIDs is
            // left as RestViewData sets it.
            if (eAMULETIDs != null && eAMULETIDs.Count > 0)
            {
                restViewData.aMULETIDs = new List<AMULET.EAMULETID>();
                foreach (var item in eAMULETIDs)
                {
                    restViewData.aMULETIDs.Add(item);
                }
            }
            foreach (var item in charaDatas)
            {
                restViewData.CharaDatas.Add(item);
            }
            UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();
            unityEvent.RemoveAllListeners();
            // When the rest screen ends, SubScreenInitialize(false) re-enables this screen and
            // puts back its focus and shortcuts.
            unityEvent.AddListener(() => { SubScreenInitialize(false); });
            restViewData.EndEvent_UI = unityEvent;
            SingletonMonoBehaviour<GameManager>.Ins.OpenRestScreen(restViewData);
        }

        /// <summary>
        /// flg true prepares for a sub screen: clears shortcuts, hides the pointer, blocks input
        /// and raycasts, hides the party panel and remembers the selected object. flg false undoes
        /// that and rebuilds the shortcut set that matches _mode.
        /// </summary>
        public void SubScreenInitialize(bool flg)
        {
            if (flg)
            {
                //キーを返す
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
                //カーソル消す
                SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
                this.GetComponent<CanvasGroup>().interactable = false;
                this.GetComponent<CanvasGroup>().blocksRaycasts = false;
                switch (_currentID)
                {
                    case QUEST.EQUESTID.QS_DEEP_LABYRINTH:
                    case QUEST.EQUESTID.QS_ABYSS:
                    case QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN:
                        _MultiPanel.SetActive(false);
                        break;
                }
                // Read after the shortcuts are cleared; the record button that was clicked is
                // normally still the selected object here.
                _prevSelectedObj = EventSystem.current.currentSelectedGameObject;
            }
            else
            {
                switch (_currentID)
                {
                    case QUEST.EQUESTID.QS_DEEP_LABYRINTH:
                    case QUEST.EQUESTID.QS_ABYSS:
                    case QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN:
                        // The panel and its characters were hidden while the sub screen was open,
                        // so the win trigger is set again on each visible character.
                        _MultiPanel.SetActive(true);
                        if (_chara1.activeSelf) _chara1.GetComponent<Animator>().SetTrigger("win");
                        if (_chara2.activeSelf) _chara2.GetComponent<Animator>().SetTrigger("win");
                        if (_chara3.activeSelf) _chara3.GetComponent<Animator>().SetTrigger("win");
                        break;
                }
                this.GetComponent<CanvasGroup>().interactable = true;
                this.GetComponent<CanvasGroup>().blocksRaycasts = true;
                //オン
                SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(true);

                //キーを返す
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
                // If nothing was selected when the sub screen opened, focus and pointer are not
                // restored.
                if (_prevSelectedObj != null)
                {
                    SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
                    _prevSelectedObj.GetComponent<UnityEngine.UI.Button>().Select();
                    // Pointer offsets of 10 and 10 place the cursor relative to the restored
                    // button.
                    SingletonMonoBehaviour<UtilityManager>.Ins.SetPointer(_prevSelectedObj, 10.0f, 10.0f);
                }
                if (_mode)
                {
                    SetShortCutBook();
                }
                else
                {
                    SetShortCut();
                }
            }
        }
        /// <summary>
        /// Colors the two tab headers so the active one is shown enabled and not clickable. For
        /// QS_ABYSS it then forces the point tab: _tabIndex becomes 0, the time tab turns invisible
        /// and both tabs become non-interactive. The point tab is relabelled from
        /// SYSTEM_MAXIMUM_LEVEL and the alert shows SYSTEM_LOG_HIGHSCORE. Other quests restore the
        /// point label and the time tab alpha and empty the alert.
        /// </summary>
        private void SetTab()
        {
            switch (_tabIndex)
            {
                case 0:
                    _tabPoint.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
                    _tabTime.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
                    _tabPoint.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    _tabTime.GetComponent<UnityEngine.UI.Button>().interactable = true;
                    break;
                case 1:
                    _tabTime.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
                    _tabPoint.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
                    _tabTime.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    _tabPoint.GetComponent<UnityEngine.UI.Button>().interactable = true;
                    break;
            }
            // Runs after the switch, so QS_ABYSS overrides whatever tab was chosen.
            if (_currentID == QUEST.EQUESTID.QS_ABYSS)
            {
                _tabIndex = 0;
                _tabPoint.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
                _tabTime.GetComponent<CanvasGroup>().alpha = 0;
                _tabPoint.GetComponent<UnityEngine.UI.Button>().interactable = false;
                _tabTime.GetComponent<UnityEngine.UI.Button>().interactable = false;
                _tabPointText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAXIMUM_LEVEL);
                _textAlert.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOG_HIGHSCORE);
            }
            else
            {
                _tabPointText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOG_POINT);
                _tabTime.GetComponent<CanvasGroup>().alpha = 1.0f;
                _textAlert.GetComponent<TextMeshProUGUI>().text = "";

            }

        }
        /// <summary>
        /// Draws one star per cleared difficulty, or nothing when difficulty selection is locked or
        /// the quest is QS_ABYSS. Stars with index below _difficulty get one color and the rest
        /// another. Example: _difficultyMax 3 and _difficulty 1 give star 0 in SystemAlphaDefult
        /// and stars 1 and 2 in SystemAbilityOpend.
        /// </summary>
        private void SetDiffStar()//難易度☆描画
        {
            if (!_diffon) return;
            foreach (Transform n in _panelDifficulty.transform)
            {
                // Old stars are cleared even for QS_ABYSS, so that quest always ends with an empty
                // star panel.
                GameObject.Destroy(n.gameObject);
            }
            if (_currentID == QUEST.EQUESTID.QS_ABYSS) return;
            for (int i = 0; i < _difficultyMax; i++)
            {
                GameObject star = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.Star);
                star.transform.SetParent(_panelDifficulty.transform);
                if (i < _difficulty)//クリアはしているが現在選択している難易度じゃない
                {
                    star.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaDefult;
                }
                else
                {
                    star.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAbilityOpend;
                }
            }
        }
        /// <summary>
        /// Builds the solo ranking for qUESTID at the current tab and difficulty. It counts cleared
        /// difficulties and clamps _difficulty, then resolves which difficulty ID has StarNum equal
        /// to _difficulty, then lists up to ten records ranked by point (descending) or clear time
        /// (ascending). Every playable character without a record gets a placeholder row. If no
        /// difficulty ID matches, it returns before the old rows are removed and leaves _buttons
        /// empty.
        /// </summary>
        private void SetSolo(QUEST.EQUESTID qUESTID)
        {
            _soloPanel.SetActive(true);
            _currentID = qUESTID;
            SetTab();
            var quest = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(q => q.ID == _currentID);
            _difficultyMax = 0;
            // Each entry of quest.eDEFFIDs whose CLEAR_CUTs are set adds one to _difficultyMax;
            // for example three IDs with two cleared give 2.
            foreach (var dEFFID in quest.eDEFFIDs)
            {
                var df = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find(df => df.ID == dEFFID);
                if ((SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(df.CLEAR_CUTs)))
                {
                    _difficultyMax++;
                }
            }
            if (_difficulty > _difficultyMax)
                _difficulty = _difficultyMax;
            SetDiffStar();

            DIFF.EDEFFID d = DIFF.EDEFFID.DF_NONE;
            _MultiPanel.SetActive(false);
            // Starts as every playable character in the save; each one that has a ranked row is
            // removed, and the rest become placeholder rows at the end.
            List<CHAR.ECHARAID> CharaIDs = new List<CHAR.ECHARAID>();
            foreach (var r in SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().PlayableCharacters)
            {
                CharaIDs.Add(r.PlayerData.eCHARAID);
            }
            // Vertical grid spacing: starts at 55 and drops by 5 per row added but never below 5.
            // For example, after 3 rows it is 40 and after 10 rows it stays at 5.
            float h = 55;
            if (_buttons != null)
                _buttons.Clear();
            _buttons = new List<UnityEngine.UI.Button>();
            _soloContent.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, h);
            // The quest's DEFAULT_DIFFICULTY is tried first when it has the wanted star count;
            // otherwise the first eDEFFIDs entry with that StarNum wins. For example, with
            // _difficulty 0 and a default difficulty of StarNum 0, the default is used.
            if (SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.FindIndex(d => d.ID == quest.DEFAULT_DIFFICULTY && d.StarNum == _difficulty) != -1)
            {
                d = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find(d => d.ID == quest.DEFAULT_DIFFICULTY && d.StarNum == _difficulty).ID;
            }
            if (d == DIFF.EDEFFID.DF_NONE)
                foreach (var ed in quest.eDEFFIDs)
                {
                    if (SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.FindIndex(d => d.ID == ed && d.StarNum == _difficulty) != -1)
                    {
                        d = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find(d => d.ID == ed && d.StarNum == _difficulty).ID;
                        if (d != DIFF.EDEFFID.DF_NONE)
                            break;
                    }
                }

            if (d == DIFF.EDEFFID.DF_NONE) return;
            SaveData saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (Transform n in _soloPanel.transform)
            {
                GameObject.Destroy(n.gameObject);
            }
            int r1 = 0;
            switch (_tabIndex)
            {
                case 0:
                    // Only records of this quest at difficulty d are ranked. Each iteration has
                    // its own s and g, so each row's book opens its own record.
                    foreach (var s in saveData.archiverecord.clearInfoDatas.Where(c => c.eQUESTID == _currentID && c.eDEFFID == d).OrderByDescending(c => c.ResultPoint))
                    {
                        GameObject g = Instantiate(_recordPrefab);
                        RecordManager.RecordManager_In recordManager_In = new RecordManager.RecordManager_In();
                        recordManager_In.Rank = r1 + 1;
                        recordManager_In.Chara = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(cm => cm.ID == s.eCHARAID).IMGPIECE;
                        // Only ranks 1 to 3 get a crown; lower ranks leave Crown unset.
                        switch (r1)
                        {
                            case 0:
                                recordManager_In.Crown = _imageCrown_G;
                                break;
                            case 1:
                                recordManager_In.Crown = _imageCrown_S;
                                break;
                            case 2:
                                recordManager_In.Crown = _imageCrown_B;
                                break;
                        }
                        recordManager_In.textPointTime = s.ResultPoint.ToString();
                        UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();
                        // Point tab rows open the party stored for the highest score.
                        unityEvent.AddListener(() => { OpenBook(MakeCharadata(s.MaxPointLacrimaData), g, s.MaxPointAmulets); });
                        recordManager_In.Book = unityEvent;
                        g.transform.SetParent(_soloPanel.transform);
                        g.GetComponent<RecordManager>().Init(recordManager_In);
                        // Selecting a row's book makes it the OK target for the book-mode
                        // shortcut.
                        g.GetComponent<RecordManager>().GetBook().GetComponent<CustomButton>().AddListenerOnSelect(() => { OnBook(g.GetComponent<RecordManager>().GetBook()); });
                        r1++;
                        // A character with several records is removed on its first row, and later
                        // records for it still get ranked rows.
                        CharaIDs.RemoveAll(c => c == s.eCHARAID);
                        if (h > 5) h -= 5;
                        _buttons.Add(g.GetComponent<RecordManager>().GetBook().GetComponent<UnityEngine.UI.Button>());
                        _soloContent.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, h);
                        // break here leaves the foreach, not only the switch, so at most 10 ranked
                        // rows are built.
                        if (r1 > 9) break;//キャラ全員記載なら9
                    }
                    break;
                case 1:
                    // Time tab: the fastest clear ranks first.
                    foreach (var s in saveData.archiverecord.clearInfoDatas.Where(c => c.eQUESTID == _currentID && c.eDEFFID == d).OrderBy(c => c.ClearTime))
                    {
                        GameObject g = Instantiate(_recordPrefab);
                        RecordManager.RecordManager_In recordManager_In = new RecordManager.RecordManager_In();
                        recordManager_In.Rank = r1 + 1;
                        recordManager_In.Chara = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(cm => cm.ID == s.eCHARAID).IMGPIECE;
                        switch (r1)
                        {
                            case 0:
                                recordManager_In.Crown = _imageCrown_G;
                                break;
                            case 1:
                                recordManager_In.Crown = _imageCrown_S;
                                break;
                            case 2:
                                recordManager_In.Crown = _imageCrown_B;
                                break;
                        }
                        recordManager_In.textPointTime = s.ResultPoint.ToString();
                        UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();
                        // Time tab rows open the party stored for the fastest clear.
                        unityEvent.AddListener(() => { OpenBook(MakeCharadata(s.FastClearLacrimaData), g, s.FastClearAmulets); });
                        recordManager_In.Book = unityEvent;
                        g.transform.SetParent(_soloPanel.transform);
                        // Replaces the point text assigned above, so the row shows the formatted
                        // clear time.
                        recordManager_In.textPointTime = SingletonMonoBehaviour<TimerManager>.Ins.GetPlayTime(s.ClearTime).ToString();
                        g.GetComponent<RecordManager>().Init(recordManager_In);
                        g.GetComponent<RecordManager>().GetBook().GetComponent<CustomButton>().AddListenerOnSelect(() => { OnBook(g.GetComponent<RecordManager>().GetBook()); });
                        r1++;
                        CharaIDs.RemoveAll(c => c == s.eCHARAID);
                        if (h > 5) h -= 5;
                        _buttons.Add(g.GetComponent<RecordManager>().GetBook().GetComponent<UnityEngine.UI.Button>());
                        _soloContent.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, h);
                        if (r1 > 9) break;//キャラ全員記載なら9
                    }
                    break;
            }
            // Placeholder rows have Rank -1, a zero value and no Book event, and they are not
            // added to _buttons, so book-mode navigation skips them.
            foreach (var cid in CharaIDs)
            {
                GameObject g = Instantiate(_recordPrefab);
                RecordManager.RecordManager_In recordManager_In = new RecordManager.RecordManager_In();
                recordManager_In.Rank = -1;
                recordManager_In.Chara = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(cm => cm.ID == cid).IMGPIECE;
                switch (_tabIndex)
                {
                    case 0:
                        recordManager_In.textPointTime = "0".ToString();
                        break;
                    case 1:
                        recordManager_In.textPointTime = "--:--:--";
                        break;
                }
                g.transform.SetParent(_soloPanel.transform);
                g.GetComponent<RecordManager>().Init(recordManager_In);
                if (h > 5) h -= 5;
                _soloContent.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, h);
            }
            // In book mode the fresh rows take navigation and the first is selected; in quest mode
            // only the shortcut set is rebuilt.
            if (_mode)
            {
                if (_buttons != null && _buttons.Count > 0)
                {
                    _buttons.SetVerticalNavigation();
                    _buttons[0].Select();
                }
            }
            else
                SetShortCut();
        }
        /// <summary>
        /// Turns stored lacryma snapshots into CharaData for the rest screen, one per snapshot, in
        /// order. The character comes from GetChara, falling back to CH_Natsu when none can be
        /// derived. Current HP and MP start at their maximums and the buff list starts empty.
        /// </summary>
        public List<CHAR.CharaData> MakeCharadata(List<MemoryLacryma> memoryLacrymas)
        {
            List<CHAR.CharaData> li = new List<CHAR.CharaData>();
            foreach (var mp in memoryLacrymas)
            {
                CHAR.CharaData cd = new CHAR.CharaData();
                cd.PlayerData = new CHAR.PlayerData();
                CHAR.ECHARAID cid = GetChara(mp);
                if (cid == CHAR.ECHARAID.CH_None)
                    cid = CHAR.ECHARAID.CH_Natsu;
                cd.PlayerData.eCHARAID = cid;
                cd.Hp = mp.Hp;
                cd.currentHp = mp.Hp;
                cd.Mp = mp.Mp;
                cd.currentMp = mp.Mp;
                cd.Atk = mp.Atk;
                cd.Def = mp.Def;
                cd.Luc = mp.Luc;
                cd.PlayerData.currentLacryma = mp;
                cd.BuffDEBuffs = new List<COMDATA.BUFFDEBUFF>();
                li.Add(cd);
            }
            return li;
        }

        /// <summary>
        /// Builds the party view for qUESTID. It uses the same clear counting and difficulty
        /// resolution as SetSolo and shows one value, a book button and up to three characters from
        /// the matching record. QS_ABYSS always uses difficulty 0. Until a record is found, the
        /// text shows "0" or "00:00:00" for the current tab, and the book and characters stay
        /// hidden.
        /// </summary>
        private void SetMulti(QUEST.EQUESTID qUESTID)
        {
            _currentID = qUESTID;
            if (_currentID == QUEST.EQUESTID.QS_ABYSS)
                _difficulty = 0;
            // _buttons is cleared before SetTab, so a rebuild that finds no record leaves book
            // mode with nothing to select.
            _buttons.Clear();
            SetTab();
            switch (_tabIndex)
            {
                case 0:
                    _textPointTime.GetComponent<TextMeshProUGUI>().text = "0";
                    break;
                case 1:
                    _textPointTime.GetComponent<TextMeshProUGUI>().text = "00:00:00";
                    break;
            }

            _MultiBook.SetActive(false);
            _chara1.SetActive(false);
            _chara2.SetActive(false);
            _chara3.SetActive(false);
            _soloPanel.SetActive(false);
            var quest = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(q => q.ID == _currentID);
            _difficultyMax = 0;
            foreach (var dEFFID in quest.eDEFFIDs)
            {
                var df = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find(df => df.ID == dEFFID);
                if ((SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(df.CLEAR_CUTs)))
                {
                    _difficultyMax++;
                }
            }
            if (_difficulty > _difficultyMax)
                _difficulty = _difficultyMax;
            SetDiffStar();
            DIFF.EDEFFID d = DIFF.EDEFFID.DF_NONE;
            if (SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.FindIndex(d => d.ID == quest.DEFAULT_DIFFICULTY && d.StarNum == _difficulty) != -1)
            {
                d = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find(d => d.ID == quest.DEFAULT_DIFFICULTY && d.StarNum == _difficulty).ID;
            }
            if (d == DIFF.EDEFFID.DF_NONE)
                foreach (var ed in quest.eDEFFIDs)
                {
                    if (SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.FindIndex(d => d.ID == ed && d.StarNum == _difficulty) != -1)
                    {
                        d = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find(d => d.ID == ed && d.StarNum == _difficulty).ID;
                        if (d != DIFF.EDEFFID.DF_NONE)
                            break;
                    }
                }
            if (d == DIFF.EDEFFID.DF_NONE) return;
            SaveData saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // Solo rows are removed because the two views share the screen; _soloPanel was already
            // hidden above.
            foreach (Transform n in _soloPanel.transform)
            {
                GameObject.Destroy(n.gameObject);
            }
            _MultiPanel.SetActive(true);
            // Runs once per matching record; each pass writes the same displayed value (the first
            // matching record), and the book listener is replaced, so the last record decides what
            // the book opens.
            foreach (var t in saveData.archiverecord.clearInfoDatas.Where(c => c.eQUESTID == _currentID && c.eDEFFID == d))
            {
                int i = 0;
                switch (_tabIndex)
                {
                    case 0:
                        // QS_ABYSS shows the reached floor count through the SYSTEM_FLOOR_START
                        // format, with both ASCII and full-width colons stripped from the result.
                        if (_currentID == QUEST.EQUESTID.QS_ABYSS)
                        {
                            StringConv l = new StringConv();
                            l.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLOOR_START.ToString());
                            l.VALUE = saveData.archiverecord.clearInfoDatas.Find(c => c.eQUESTID == _currentID && c.eDEFFID == d).FloorCount.ToString();
                            _textPointTime.GetComponent<TextMeshProUGUI>().text =
                             SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(l).Replace(":", "").Replace("：", "");
                        }
                        else
                        {
                            _textPointTime.GetComponent<TextMeshProUGUI>().text = saveData.archiverecord.clearInfoDatas.Find(c => c.eQUESTID == _currentID && c.eDEFFID == d).ResultPoint.ToString();
                        }
                        _MultiBook.SetActive(true);
                        _MultiBook.GetComponent<UnityEngine.UI.Button>().RemoveAllAndAddListener(() => { OpenBook(MakeCharadata(t.MaxPointLacrimaData), _MultiBook, t.MaxPointAmulets); });
                        _MultiBook.GetComponent<CustomButton>().AddListenerOnSelect(() => { OnBook(_MultiBook); });
                        _buttons.Add(_MultiBook.GetComponent<UnityEngine.UI.Button>());
                        // Party slots are filled in lacryma order. i advances even when no
                        // character is found, so that slot stays hidden and later members keep
                        // their positions; at most three entries are read.
                        foreach (var mp in t.MaxPointLacrimaData)
                        {
                            CHAR.Chara c = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == GetChara(mp));
                            if (c != null)
                                switch (i)
                                {
                                    case 0:
                                        _chara1.SetActive(true);
                                        _chara1.GetComponent<Animator>().runtimeAnimatorController = c.ANIMATOR_CONTROLLER;
                                        _chara1.GetComponent<Animator>().SetTrigger("win");
                                        break;
                                    case 1:
                                        _chara2.SetActive(true);
                                        _chara2.GetComponent<Animator>().runtimeAnimatorController = c.ANIMATOR_CONTROLLER;
                                        _chara2.GetComponent<Animator>().SetTrigger("win");
                                        break;
                                    case 2:
                                        _chara3.SetActive(true);
                                        _chara3.GetComponent<Animator>().runtimeAnimatorController = c.ANIMATOR_CONTROLLER;
                                        _chara3.GetComponent<Animator>().SetTrigger("win");
                                        break;
                                }
                            i++;
                            if (i > 2) break;//メンバー全員記載なら3
                        }
                        break;
                    case 1:
                        // Time tab shows the first matching record's clear time, and the book and
                        // characters come from the fastest-clear party.
                        _textPointTime.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<TimerManager>.Ins.GetPlayTime(saveData.archiverecord.clearInfoDatas.Find(c => c.eQUESTID == _currentID && c.eDEFFID == d).ClearTime).ToString();
                        _MultiBook.SetActive(true);
                        _MultiBook.GetComponent<UnityEngine.UI.Button>().RemoveAllAndAddListener(() => { OpenBook(MakeCharadata(t.FastClearLacrimaData), _MultiBook, t.FastClearAmulets); });
                        _MultiBook.GetComponent<CustomButton>().AddListenerOnSelect(() => { OnBook(_MultiBook); });
                        _buttons.Add(_MultiBook.GetComponent<UnityEngine.UI.Button>());
                        foreach (var mp in t.FastClearLacrimaData)
                        {
                            CHAR.Chara c = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == GetChara(mp));
                            if (c != null)
                                switch (i)
                                {
                                    case 0:
                                        _chara1.SetActive(true);
                                        _chara1.GetComponent<Animator>().runtimeAnimatorController = c.ANIMATOR_CONTROLLER;
                                        _chara1.GetComponent<Animator>().SetTrigger("win");
                                        break;
                                    case 1:
                                        _chara2.SetActive(true);
                                        _chara2.GetComponent<Animator>().runtimeAnimatorController = c.ANIMATOR_CONTROLLER;
                                        _chara2.GetComponent<Animator>().SetTrigger("win");
                                        break;
                                    case 2:
                                        _chara3.SetActive(true);
                                        _chara3.GetComponent<Animator>().runtimeAnimatorController = c.ANIMATOR_CONTROLLER;
                                        _chara3.GetComponent<Animator>().SetTrigger("win");
                                        break;
                                }
                            i++;
                            if (i > 2) break;
                        }
                        break;
                }
            }
            if (_mode)
            {
                if (_buttons != null && _buttons.Count > 0)
                {
                    _buttons.SetVerticalNavigation();
                    _buttons[0].Select();
                }
            }
            else
                SetShortCut();
        }

        /// <summary>
        /// Derives the character a lacryma belongs to. It takes the first magic whose owner lies in
        /// CH_Natsu to CH_Gildarts or CH_Jubia to CH_Mirajane; failing that, the first
        /// MAGIC_ENHANCE ability whose enhanced magic has such an owner. Any owner outside both
        /// ranges counts as CH_None, and CH_None is returned when nothing matches.
        /// </summary>
        private CHAR.ECHARAID GetChara(MemoryLacryma lacryma)
        {
            CHAR.ECHARAID s = CHAR.ECHARAID.CH_None;
            foreach (var m in lacryma.MagicList)
            {
                s = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(mg => mg.ID == m.EMAGICID).eCHARAID;
                if ((s < CHAR.ECHARAID.CH_Natsu || s > CHAR.ECHARAID.CH_Gildarts) && (s < CHAR.ECHARAID.CH_Jubia || s > CHAR.ECHARAID.CH_Mirajane))
                {
                    s = CHAR.ECHARAID.CH_None;
                }
                if (s != CHAR.ECHARAID.CH_None) break;
            }
            if (s == CHAR.ECHARAID.CH_None)
            {
                foreach (var a in lacryma.AbilityMatrices)
                {
                    ABILITY.Ability ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(am => am.ID == a.ID);
                    if (ability.eVALUTYPE == ABILITY.EABILITYTYPE.MAGIC_ENHANCE)
                    {
                        s = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(mg => mg.ID == ability.ENHANCE_MAGICID).eCHARAID;
                        if ((s < CHAR.ECHARAID.CH_Natsu || s > CHAR.ECHARAID.CH_Gildarts) && (s < CHAR.ECHARAID.CH_Jubia || s > CHAR.ECHARAID.CH_Mirajane))
                        {
                            s = CHAR.ECHARAID.CH_None;
                        }
                        if (s != CHAR.ECHARAID.CH_None) break;
                    }
                }
            }
            return s;
        }
        private void SetText()
        {
            GetTextMeshProUGUI(_textTitle).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MENU_LOG);
        }
        /// <summary>
        /// Null-conditional helpers: a null GameObject gives null instead of throwing.
        /// </summary>
        private ButtonIndicatorController GetIndicatorController(GameObject obj)
        {
            return obj?.GetComponent<ButtonIndicatorController>();
        }
        private UnityEngine.UI.Button GetButton(GameObject obj)
        {
            return obj?.GetComponent<UnityEngine.UI.Button>();
        }
        private CustomButton GetCustomButton(GameObject obj)
        {
            return obj?.GetComponent<CustomButton>();
        }
        private TextMeshProUGUI GetTextMeshProUGUI(GameObject obj)
        {
            return obj?.GetComponent<TextMeshProUGUI>();
        }
        private Image GetImage(GameObject obj)
        {
            return obj?.GetComponent<Image>();
        }
        /// <summary>
        /// ステータスランキングタブ切り替え
        /// </summary>
        private void TouchTabChangeButton(bool Flg)
        {
            // アビス中の切り替え防止
            if (_currentID == QUEST.EQUESTID.QS_ABYSS) return;
            // Both arrows flip between the two tabs: Flg true picks 1 unless already on 1, Flg
            // false picks 0 unless already on 0. For example, from tab 0 either arrow gives tab 1.
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
            int abilityIndex = 0;
            if (Flg)
            {
                abilityIndex = 1;
                if (abilityIndex == _tabIndex)
                    abilityIndex = 0;
            }
            else
            {
                abilityIndex = 0;
                if (abilityIndex == _tabIndex)
                    abilityIndex = 1;
            }
            // The view is redrawn first so that, in book mode, the shortcut set is rebuilt against
            // the new buttons.
            SetRank(abilityIndex);
            if (_mode)
                SetShortCutBook();
        }

        /// <summary>
        /// 難易度切り替え
        /// </summary>
        private void TouchDiffChangeButton(bool Flg)
        {
            // With no cleared difficulty there is nothing to cycle, and no sound plays.
            if (_difficultyMax == 0) return;
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
            // Cycles inclusively through 0 to _difficultyMax. With a maximum of 2, forward goes 0,
            // 1, 2, 0, and backward from 0 goes to 2.
            int difficulty = _difficulty;
            if (Flg)
            {
                difficulty += 1;
                if (difficulty > _difficultyMax)
                {
                    difficulty = 0;
                }
            }
            else
            {
                difficulty -= 1;
                if (difficulty < 0)
                {
                    difficulty = _difficultyMax;
                }
            }
            _difficulty = difficulty;
            SetRank(_tabIndex);
            if (_mode)
                SetShortCutBook();
        }

        /// <summary>
        /// Coroutine that waits 0.1 seconds and then fades the object's CanvasGroup alpha to 1 over
        /// 0.1 seconds with DOTween; the object must have a CanvasGroup.
        /// </summary>
        public IEnumerator FadeView(GameObject obj)
        {
            yield return new WaitForSeconds(0.1f);
            obj.GetComponent<CanvasGroup>().DOFade(1, 0.1f);
        }
        private void SetLibraryTabColor()
        {
        }
        //UIに表示したオブジェクトを消す
        private void DestroyLibraryObject()
        {
            // Destroys every tracked object and empties the list so they are not destroyed twice.
            foreach (var obj in _libraryObject)
            {
                Destroy(obj);
            }
            _libraryObject.Clear();
        }
        /// <summary>
        ///スクリーン終了
        /// </summary>
        private void TouchScreenClose()
        {
            // Shortcuts are cleared before closing, so none stays registered after the screen is
            // gone.
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            ScreenClose();
        }

        /// <summary>
        /// スクリーン終了
        /// </summary>
        private void ScreenClose()
        {
            // Order: cancel sound, depth switched off (the reverse of Initialized), the caller's
            // end event, then the log is closed through GameManager.
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);
            // オフ
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
            _log_in.EndEvent.Invoke();
            SingletonMonoBehaviour<GameManager>.Ins.CloseLog();
        }
        /// <summary>
        /// Registered as the on-select listener of each book button, so the OK shortcut follows the
        /// highlighted row.
        /// </summary>
        private void OnBook(GameObject obj)
        {
            _currentBookObject = obj;
        }
        /// <summary>
        /// ショートカットサブセット
        /// </summary>
        public void SetShortCutBook()
        {
            // Shortcut set for book mode. For the party quests OK clicks _buttons[0], which is
            // _MultiBook; for solo quests it clicks whatever _currentBookObject holds. Cancel
            // returns to quest mode. Difficulty and tab shortcuts are left out for QS_ABYSS, and
            // the difficulty one only appears when difficulty selection is unlocked.
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            switch (_currentID)
            {
                case QUEST.EQUESTID.QS_DEEP_LABYRINTH:
                case QUEST.EQUESTID.QS_ABYSS:
                case QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN:
                    if (_buttons != null && _buttons.Count > 0)
                    {
                        // Registered only when a book exists, so an empty party view shows no OK
                        // shortcut.
                        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_OK, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BOOK.ToString()), false, false, "", false, false, false, 1, () => { _buttons[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); });
                    }
                    break;
                default:
                    // Solo quests also need a current book target; otherwise the OK entry is
                    // skipped.
                    if (_currentBookObject != null && _buttons != null && _buttons.Count > 0)
                    {
                        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_OK, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BOOK.ToString()), false, false, "", false, false, false, 1, () => { _currentBookObject.GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); });
                    }
                    break;
            }
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RETURN.ToString()), false, false, "", false, false, false, 1, () => { ChangeBook(false); });
            if (_currentID != QUEST.EQUESTID.QS_ABYSS)
            {
                if (_diffon)
                    SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Diff_Left_Right_dummy, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICUTY_SELECT.ToString()), false, false, "", false, false, false, 1, () => { TouchDiffChangeButton(true); });
                // The tab entry has no action of its own; the tab arrows handle the input.
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Left_Right_dummy, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SELECT_TAB.ToString()), false, false, "", false, false, false, 2, null);
            }
            // The on-screen Cancel and OK buttons are rewired to match the shortcuts, replacing
            // the quest-mode listeners from SetShortCut.
            GetButton(_button_Cancel).RemoveAllAndAddListener(() => { ChangeBook(false); });
            if (_buttons != null && _buttons.Count > 0)
                GetButton(_button_OK).RemoveAllAndAddListener(() => { _currentBookObject.GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); });
        }
        /// <summary>
        /// Shortcut set for quest mode: OK enters book mode for the current quest and Cancel closes
        /// the screen. Difficulty and tab entries follow the same rules as in book mode.
        /// </summary>
        public void SetShortCut()
        {
            // ボタンの削除
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_OK, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_LOAD.ToString()), false, false, "", false, false, false, 1, () => { ChangeBook(true); });
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1, () => { TouchScreenClose(); });
            if (_currentID != QUEST.EQUESTID.QS_ABYSS)
            {
                if (_diffon)
                    SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Diff_Left_Right_dummy, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DIFFICUTY_SELECT.ToString()), false, false, "", false, false, false, 1, () => { TouchDiffChangeButton(true); });
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Left_Right_dummy, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SELECT_TAB.ToString()), false, false, "", false, false, false, 2, null);
            }
            // Replaces any book-mode listeners left on the on-screen buttons.
            GetButton(_button_Cancel).RemoveAllAndAddListener(() => { TouchScreenClose(); });
            GetButton(_button_OK).RemoveAllAndAddListener(() => { ChangeBook(true); });
        }
        /// <summary>
        /// Returns a fixed 15.
        /// </summary>
        public float GetViewSize()
        {
            return 15;
        }
    }
}
