/*
 * Runs the rest-screen book that shows one party member's magic deck, ability matrix, deck bonuses
 * and amulets, and lets the player page between the members passed in. Initialized takes a
 * RestViewData, keeps the chosen character, builds the magic list and ability matrix through
 * OpenStatus, then wires buttons, shortcuts and focus according to the view mode. NextChara swaps
 * the shown character and rebuilds the same parts. A two-step flex-chain picker starts with
 * SetFlexMode, moves through SetFlexA and SetFlexB (validated by CheckFlexA, CheckFlexB and
 * CheckHad), then shows a confirm dialog; on confirm it appends a FlexChain to the character's
 * current lacrima and returns through SetNormalMode. CloseScreen disposes the hold subscriptions,
 * shows the shared status panels again, fires the caller's end events and asks GameManager to
 * close the screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CALBETEC;
using CALBETEC.UI;
using COMDATA;
using System.Linq;
using DG.Tweening;
using MAGIC;
using UnityEngine.EventSystems;
using TMPro;
using UniRx;

/// <summary>
/// Scene component reached by other code through its singleton base; one instance serves every
/// opening of the rest screen, so all state below is overwritten by each Initialized call.
/// </summary>
public class RestManager : SingletonMonoBehaviour<RestManager>
{
    /// <summary>
    /// Inspector-assigned scene objects; the tab and page buttons are relabelled by SetText and
    /// hidden or masked by OpenStatus.
    /// </summary>
    [SerializeField] GameObject _textSutatusLabel;
    [SerializeField] GameObject _buttonStatusTabMask;
    [SerializeField] GameObject _buttonStatusTab;
    [SerializeField] GameObject _textButtonStatusTab;
    [SerializeField] GameObject _buttonAbilityTabMask;
    [SerializeField] GameObject _buttonAbilityTab;
    [SerializeField] GameObject _textButtonAbilityTab;

    [SerializeField] GameObject _buttonClose;
    [SerializeField] GameObject _textButtonClose;
    [SerializeField] GameObject _buttonRest;
    [SerializeField] GameObject _textButtonRest;
    [SerializeField] GameObject _buttonCommit;
    [SerializeField] GameObject _textButtonCommit;
    [SerializeField] GameObject _buttonSelected;
    [SerializeField] GameObject _textbuttonSelected;
    [SerializeField] GameObject _buttonNextPage;
    [SerializeField] GameObject _textButtonNextPage;
    [SerializeField] GameObject _buttonPreviousPage;
    [SerializeField] GameObject _textPreviousPage;
    [SerializeField] GameObject _panelAbility;
    [SerializeField] GameObject _textAbilityPage;

    [SerializeField] GameObject _panelAbilityRefuge;
    [SerializeField] GameObject _panelStatus;
    [SerializeField] GameObject _panelStatusLeft;

    [SerializeField] GameObject _restStatusUPPrefab;
    [SerializeField] GameObject _fadePanel;

    [SerializeField] GameObject _panelBook;
    [SerializeField] GameObject _calbetec_book_animation;


    [SerializeField] GameObject _abilityPrefab;

    [SerializeField] GameObject _MagicList;
    [SerializeField] GameObject _abilityMatrix;

    [SerializeField] GameObject _panelCharaSelectButton;
    [SerializeField] GameObject _nextCharaButton;
    [SerializeField] GameObject _prevCharaButton;

    List<GameObject> _restStatusUPs = new List<GameObject>();
    List<GameObject> _abilitys = new List<GameObject>();

    /// <summary>
    /// Six stat counters, zeroed on every Initialized.
    /// </summary>
    StatusUpValue _statusUpValue = new StatusUpValue();


    SYS.SystemVariableMaster _systemVariableMaster;
    /// <summary>
    /// Everything the caller supplies when opening the screen; Initialized stores it and most later
    /// methods read its mode, character list and flags from here.
    /// </summary>
    public class RestViewData
    {
        /// <summary>
        /// Picks the initial focus (ability matrix for EDITMODE and SALEMODE, magic list for
        /// VIEWMODE and SELECTED_MODE) and is passed to the ability matrix.
        /// </summary>
        public EVIEW_MODE ViewMode;
        /// <summary>
        /// Start index into CharaDatas; it must be in range, because Initialized indexes the list
        /// with it directly.
        /// </summary>
        public int CharaIndex;
        public List<CHAR.CharaData> CharaDatas = new List<CHAR.CharaData>();
        /// <summary>
        /// Invoked once by CloseScreen, which then removes all its listeners, so a RestViewData
        /// reused later does not fire the old handlers again.
        /// </summary>
        public UnityEngine.Events.UnityEvent EndEvent;
        /// <summary>
        /// Invoked by CloseScreen after the shortcut bar is cleared; its listeners are not removed.
        /// </summary>
        public UnityEngine.Events.UnityEvent EndEvent_UI = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent SelectedEvent = new UnityEngine.Events.UnityEvent();
        /// <summary>
        /// Any value other than NONE makes Initialized play that tutorial cut scene.
        /// </summary>
        public CUT.ECUTID TUTORIAL_CUTID;
        /// <summary>
        /// True builds the magic list from the temporary battle deck and dims cards that are not in
        /// the current deck.
        /// </summary>
        public bool Battle;
        /// <summary>
        /// Only MULTI changes anything: it resets the lacrima canvas to its default sorting order
        /// in ShowBDUICharaStatsu.
        /// </summary>
        public QUEST.EQUESTTYPE qUESTTYPE;
        /// <summary>
        /// Used only when no shared battle UI exists; it then makes ShowBDUICharaStatsu create a
        /// standalone status panel.
        /// </summary>
        public bool ShowStatus;
        /// <summary>
        /// CHARASELECT turns on the magic list's charaselect flag; BOOKSHELF switches the page
        /// shortcuts to the book labels.
        /// </summary>
        public COMDATA.ESCREEN PARENTSCREEN = COMDATA.ESCREEN.CHARASELECT;
        /// <summary>
        /// Defaults to 1 and is passed unchanged to AbilityMatrixManager.Init.
        /// </summary>
        public float sale = 1f;
        /// <summary>
        /// A non-null, non-empty list makes Initialized rebuild the amulet panel with one icon per
        /// ID.
        /// </summary>
        public List<AMULET.EAMULETID> aMULETIDs;
    }
    /// <summary>
    /// Pairs each character in the view data with a battle UI object; Initialized builds one entry
    /// per character.
    /// </summary>
    public class BDUICharadeta
    {
        public CHAR.CharaData CharaData;
        public GameObject BDUIobj;
    }


    SYS.RestVariable _restVariable;
    /// <summary>
    /// The character object currently shown; the flex chain code and SetMagicList write to it
    /// directly, so those changes land on the caller's data.
    /// </summary>
    CHAR.CharaData _charaData_ORG;
    /// <summary>
    /// Clone of the starting character, taken in Initialized.
    /// </summary>
    CHAR.CharaData _charaData_TMP;
    GameObject _screenBDUI;
    GameObject _bDUiCharaStatus;
    /// <summary>
    /// Holds whether the shared status object was active before ShowBDUICharaStatsu forced it on.
    /// </summary>
    bool BackUp_bDUiCharaStatusAcrive;
    BDUIManager _bDUIManager;

    STATUSTABLE.StatusTableMaster _statusTableMaster;
    STATUSTABLE.StatusTable _statusTable;

    LA.LacrimaMaster _lacrimaMaster;
    GameObject _lacrimaObject;
    BDUILacrimaManager _lacrimaManager;
    List<UnityEngine.GameObject> _bDUIStatusPrefabs;

    ABILITYTABLE.AbilityTableMaster _abirityTableMaster;
    SaveData _saveData;
    ABILITY.AbilityMaster _abilityMaster;
    MagicMaster _magicMaster;

    List<LacrimaData> totalLacrimaCosts = new List<LacrimaData>();
    UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();

    List<BDUICharadeta> bDUICharadetas = new List<BDUICharadeta>();

    /// <summary>
    /// Index into _restViewData.CharaDatas of the shown character; Initialized and NextChara keep
    /// _currentPage equal to it.
    /// </summary>
    int _charaIndex { get; set; }

    public EVIEW_MODE ViewMode { get; set; }

    /// <summary>
    /// View mode; the switches in Initialized, NextChara, SetShortCut and CloseScreen act only on
    /// the four non-NONE values.
    /// </summary>
    public enum EVIEW_MODE
    {
        NONE,
        EDITMODE,
        VIEWMODE,
        SELECTED_MODE,
        SALEMODE,
    }

    public enum REST_SCREEN_STATUS
    {
        NONE,
        STATUS,
        ABILITY,
    }
    REST_SCREEN_STATUS rEST_SCREEN_STATUS;

    /// <summary>
    /// Highest valid page, CharaDatas.Count - 1. For example, 3 characters give 2, so the next-page
    /// shortcut is left out when _currentPage reaches 2; -1 until Initialized runs.
    /// </summary>
    int _pageMaxNum = -1;
    int _currentPage = -1;

    UnityEngine.Events.UnityEvent _unityEvent;

    bool bkLacrimaSelfacriv;
    GameObject _bDUISystemMessage;
    BDUISystemMessage _systemMessage;
    /// <summary>
    /// Holds the hold-progress subscriptions made by SetShortCut; SetShortCut, OpenStatus and
    /// CloseScreen dispose every entry before new ones are added or the screen closes.
    /// </summary>
    UniRx.CompositeDisposable _disposables = new UniRx.CompositeDisposable();
    Tweener _bookTween;
    EBOOKPOS _bookPos;

    /// <summary>
    /// Caches the master tables and save data from GameManager once, then runs Reset so the screen
    /// starts with its optional panels hidden before any Initialized call.
    /// </summary>
    private void Awake()
    {
        _systemVariableMaster = GameManager.Ins.systemVariableMaster;
        _restVariable = GameManager.Ins.systemVariableMaster.ScreenRest.restVariable;

        _statusTableMaster = GameManager.Ins.statusTableMaster;
        _lacrimaMaster = GameManager.Ins.lacrimaMaster;
        _abilityMaster = GameManager.Ins.abilityMaster;
        _abirityTableMaster = GameManager.Ins.abilityTableMaster;
        _magicMaster = GameManager.Ins.magicMaster;
        _saveData = GameManager.Ins.GetSaveData();

        Reset();
    }

    /// <summary>
    /// Called from Awake and at the start of every Initialized: it clears the shared book position,
    /// zeroes the alpha of the character-switch and selected buttons, and turns off the deck bonus
    /// and flex chain panels, which later steps turn on again only when needed.
    /// </summary>
    private void Reset()
    {
        UtilityManager.Ins.BookPos = EBOOKPOS.NONE;
        _panelCharaSelectButton.GetComponent<CanvasGroup>().alpha = 0;
        _buttonSelected.GetComponent<CanvasGroup>().alpha = 0;
        _deckBonusPanel.SetActive(false);
        _flexChainPanel.SetActive(false);
    }


    RestViewData _restViewData;
    /// <summary>
    /// Opens the screen for restViewData. The order matters: old listeners and amulet icons are
    /// removed first, then state is taken from the view data, the lists are built by OpenStatus,
    /// and only then are buttons focused, because FocusAbility and FocusMagic select icons those
    /// lists create. The tutorial, cut scene and amulet steps come last.
    /// </summary>
    public void Initialized(RestViewData restViewData)
    {
        UtilityManager.Ins.AwayTips();
        UtilityManager.Ins.DungeonScreenControl(false);
        Reset();

        // Listeners are removed here and added again further down, so calling Initialized several
        // times does not stack callbacks on these buttons.
        GetButton(_nextCharaButton).RemoveListener();
        GetButton(_prevCharaButton).RemoveListener();
        GetButton(_buttonSelected).RemoveListener();

        // Old amulet icons are destroyed and the panel hidden; SetAmulet turns it back on only
        // when amulet IDs are supplied.
        _panelAmulet.SetActive(false);
        foreach (Transform value in _panelAmulet.transform)
        {
            Destroy(value.gameObject);
        }

        Destroy(_status);
        _status = null;

        _restViewData = restViewData;

        // Example: CharaIndex 1 with three characters gives _currentPage 1 and _pageMaxNum 2, so
        // both page shortcuts appear.
        _charaIndex = restViewData.CharaIndex;
        _currentPage = _charaIndex;
        _pageMaxNum = restViewData.CharaDatas.Count - 1;

        ViewMode = restViewData.ViewMode;
        _charaData_ORG = restViewData.CharaDatas[_charaIndex];
        // Find returns null when no status table has the character's table ID.
        _statusTable = _statusTableMaster.STATUSTABLES.Find(ST => ST.ID == _charaData_ORG.PlayerData.ESTATUSTABLEID);

        // Rebuilt from scratch so the list always matches the current CharaDatas one to one.
        bDUICharadetas.Clear();
        restViewData.CharaDatas.ForEach(ca =>
        {
            BDUICharadeta bDUICharadeta = new BDUICharadeta();
            bDUICharadeta.CharaData = ca;
            bDUICharadetas.Add(bDUICharadeta);
        });


        _screenBDUI = GameManager.Ins.GetScreenBDUI();

        // The shared battle UI can be absent; ShowBDUICharaStatsu then falls back to a standalone
        // status panel if the view data asks for one.
        if (_screenBDUI != null)
        {
            _bDUiCharaStatus = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS);
        }

        // With a single character there is nothing to page to, so the switch panel is turned off.
        if (restViewData.CharaDatas.Count == 1)
        {
            _panelCharaSelectButton.SetActive(false);
        }
        else
        {
            _panelCharaSelectButton.SetActive(true);
        }

        // During the tutorial the deck bonus panel stays hidden, as Reset left it.
        if (!UtilityManager.Ins.IsTutorial())
        {
            SetDeckBonus();
        }

        SetText();

        _unityEvent = restViewData.EndEvent;
        _unityEvent_UI = restViewData.EndEvent_UI;

        // The clone is taken after _charaData_ORG is set from the view data, so it copies the
        // starting character.
        _charaData_TMP = _charaData_ORG.Clone();
        _statusUpValue.Init();

        GetButton(_nextCharaButton).RemoveAllAndAddListener(() => NextChara(true));
        GetButton(_prevCharaButton).RemoveAllAndAddListener(() => NextChara(false));
        GetButton(_buttonSelected).RemoveAllAndAddListener(() => TouchSelected());

        // Builds the magic list and ability matrix before the status panels are shown and before
        // the focus switch below selects their icons.
        OpenStatus();
        AudioManager.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN);
        ShowBDUICharaStatsu();
        _MagicList.GetComponent<MagicListManager>().InitTextLabel(UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TITLE_REST_MAGIC_LIST_TITLE), LeftLable: true);

        _textRightTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SELECTABILITY);
        _buttonFocusMagic.GetComponent<ButtonIndicatorController>().SetCallback(()=>FocusMagic());
        _buttonFocusAbility.GetComponent<ButtonIndicatorController>().SetCallback(() => FocusAbility());
        _buttonClose.GetComponent<ButtonIndicatorController>().SetCallback(() => CloseScreen());

        UtilityManager.Ins.AwayPointer();

        // Chooses the starting panel by mode; NONE leaves nothing focused.
        switch (ViewMode)
        {
            case EVIEW_MODE.EDITMODE:
                FocusAbility();

                break;
            case EVIEW_MODE.SELECTED_MODE:
                FocusMagic();
                break;
            case EVIEW_MODE.VIEWMODE:
                FocusMagic();
                break;
            case EVIEW_MODE.SALEMODE:
                FocusAbility();
                break;

        }

        // Tutorial prompts are checked only in edit mode.
        if (ViewMode == EVIEW_MODE.EDITMODE)
        {
            CheckTutorial();
        }

        if (restViewData.TUTORIAL_CUTID != CUT.ECUTID.NONE)
        {
            OpenTutorialCut();
        }

        if (restViewData.aMULETIDs != null && restViewData.aMULETIDs.Count > 0)
        {
            SetAmulet(restViewData.aMULETIDs);
        }

    }


    /// <summary>
    /// Rebuilds the amulet panel from a list of IDs; each ID becomes a fresh AmuletData and one
    /// icon, so a repeated ID shows twice.
    /// </summary>
    void SetAmulet(List<AMULET.EAMULETID> eAMULETIDs)
    {
        _panelAmulet.SetActive(true);
        foreach (Transform value in _panelAmulet.transform)
        {
            Destroy(value.gameObject);
        }

        foreach (AMULET.EAMULETID eAMULETID in eAMULETIDs)
        {
            var amuletData = new AmuletData();
            amuletData.eAMULETID = eAMULETID;
            AddAmulet(amuletData);
        }
    }

    [SerializeField] GameObject _amuletPrefab;
    /// <summary>
    /// Creates one read-only amulet icon under the amulet panel. Scale is reset to 1 after
    /// parenting because SetParent keeps world space by default, which can change local scale under
    /// a scaled canvas. The long-press component is removed, and hover and description events are
    /// bound to TouchAmulet and ExitAmulet.
    /// </summary>
    public void AddAmulet(AmuletData amuletData)
    {
        var go = Instantiate(_amuletPrefab);
        go.transform.SetParent(_panelAmulet.transform);
        go.transform.localScale = new Vector3(1, 1, 1);

        var amuletIconViewData = new AMURETICON.AmuletIconViewData();
        amuletIconViewData.No = amuletData.Slot;
        // Display data comes from the amulet master by ID; the icon is always in VIEWMODE here,
        // whatever the screen's mode.
        amuletIconViewData.AmuletData = GameManager.Ins.amuletMaster.Amulets.Find(amu => amu.ID == amuletData.eAMULETID);
        amuletIconViewData.eVIEW_MODE = EVIEW_MODE.VIEWMODE;
        
        var amulet = GameManager.Ins.amuletMaster.Amulets.Find(a => a.ID == amuletData.eAMULETID);
        go.GetComponent<AMURETICON.AmuletIconManager>().Init(amuletIconViewData, null);
        go.GetComponent<AMURETICON.AmuletIconManager>().EarnedView(true);
        go.GetComponent<AMURETICON.AmuletIconManager>().SetRestSorting();
        Destroy(go.GetComponent<LongPressButtonManager>());

        // The description-board events call TouchAmulet with showPointer false, so hovering does
        // not move the pointer graphic.
        UtilityManager.Ins.AddEventListenerOnDescription(go,
            (_) => TouchAmulet(go, false),
            (_) => UtilityManager.Ins.DelDescriptionBoard());
        go.GetComponent<AMURETICON.AmuletIconManager>().HideBase();
        UtilityManager.Ins.AddEventListenerOnPointer(go, (_) => TouchAmulet(go, false));
        UtilityManager.Ins.AddEventListenerOnPointerExit(go, (_) => ExitAmulet());
    }
    /// <summary>
    /// Hides the pointer and the description board when the cursor leaves an amulet icon.
    /// </summary>
    public void ExitAmulet()
    {
        UtilityManager.Ins.AwayPointer();
        UtilityManager.Ins.DelDescriptionBoard();
    }

    /// <summary>
    /// Fills and shows the amulet description board for the icon obj. Only the first entry of
    /// AMULETVALUES is inspected, and each later rule overwrites kind. Example: an instant
    /// RESURRECTION amulet ends with the "done" text whatever was set before; an amulet with an
    /// empty value list keeps kind empty.
    /// </summary>
    public void TouchAmulet(GameObject obj, bool showPointer = true)
    {
        AudioManager.Ins.PlaySE(AUDIO.ESE.SELECT, true);

        // The pointer is drawn only when the caller asks; the hover bindings from AddAmulet pass
        // false.
        if (showPointer)
        {
            UtilityManager.Ins.AwayPointerMain();
            UtilityManager.Ins.AwayPointer();
            UtilityManager.Ins.SetPointer(obj, 20, 20, false, false, false, true);
        }

        var amuletData = obj.GetComponent<AMURETICON.AmuletIconManager>().AmuletIconView.AmuletData;

        var name = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, amuletData.ID.ToString());

        Debug.Log("Call TouchAmulet" + name);

        var kind = "";

        if (amuletData.AMULETVALUES.Count > 0)
        {
            // A lost amulet that adds a skill and belongs to a character is shown under the shared
            // lost-amulet name, with the enhanced magic's name plus "+" as its kind.
            if (amuletData.LOSTFLG && (amuletData.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.SKILL_ADD && amuletData.AMULETVALUES[0].ADD_SKILL != ABILITY.EABILITID.AB_NONE && amuletData.eCHARAID != CHAR.ECHARAID.CH_None))
            {
                name = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, AMULET.EAMULETID.AM_LOST_16.ToString());
                if (amuletData.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.SKILL_ADD)
                {
                    var ability = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == amuletData.AMULETVALUES[0].ADD_SKILL);
                    kind = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, ability.ENHANCE_MAGICID.ToString()) + "+";
                }
            }
            // A MAGIC_CHANGE amulet shows the name of the changed magic between hyphens as its
            // kind.
            if (amuletData.AMULETVALUES.Count > 0 && amuletData.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.MAGIC_CHANGE)
            {
                kind = "-" + UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, amuletData.AMULETVALUES[0].MagicChange.ChangeMagic.ToString()) + "-";
            }
            if (amuletData.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.MAGIC_CHANGE)
            {
                kind = "-" + UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, amuletData.AMULETVALUES[0].MagicChange.ChangeMagic.ToString()) + "-";
            }

            // Instant amulets show a state instead: resurrection and percent heal read as done,
            // every other type as active.
            if (amuletData.INSTANT_FLG)
            {
                switch (amuletData.AMULETVALUES[0].eAMULETYTYPE)
                {
                    case AMULET.EAMULETYTYPE.RESURRECTION:
                    case AMULET.EAMULETYTYPE.HPHEAL_PER:
                        kind = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_DONE.ToString());
                        break;
                    default:
                        kind = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_ACTIVE.ToString());
                        break;
                }
            }
        }

        var description = UtilityManager.Ins.MakeAmuletEffect(amuletData);
        var episode = UtilityManager.Ins.MakeVolumeAndEpisode(amuletData.SOURCE_VOLUME,amuletData.SOURCE_OTHER_FLG , amuletData.SOURCE_EPISODE, amuletData.SOURCE_EPISODE_STRING);

        DBOARD.DescriptionBoardViewData descriptionBoardViewData = new DBOARD.DescriptionBoardViewData();
        descriptionBoardViewData.Type = COMDATA.EBOARD.AMULET_MULTI;
        descriptionBoardViewData.Name = name;
        descriptionBoardViewData.Desc = kind;
        // Two forms of the same effect text are made: GetStringRegex output with each "*" turned
        // into a line break feeds the sub-effect, and GetStringRegexMain output becomes the main
        // effect.
        var rectText = UtilityManager.Ins.GetStringRegex(description).Replace("*", Environment.NewLine);
        description = UtilityManager.Ins.GetStringRegexMain(description);
        descriptionBoardViewData.Effect = description;
        descriptionBoardViewData.Effect_sub = UtilityManager.Ins.MakeDescriptionSubAmulet(rectText, amuletData.ID);
        descriptionBoardViewData.EffectColor = UtilityManager.Ins.MakeAmuletEffectColor(amuletData);
        descriptionBoardViewData.Episode = episode;
        descriptionBoardViewData.Amulet = amuletData;

        // The board is anchored to this screen's root at the bottom-left position from the system
        // variables.
        UtilityManager.Ins.SetDescriptionBoard(descriptionBoardViewData, gameObject, GameManager.Ins.systemVariableMaster.Utility.BOARD_BOTTOMLEFT);
    }
    /// <summary>
    /// Enters flex-chain mode. unityEventCommit is stored and runs only after the player confirms
    /// both picks in CommitFlexB's dialog. The ability matrix and _fusen are hidden until
    /// SetNormalMode shows them again.
    /// </summary>
    public void SetFlexMode(UnityEngine.Events.UnityEvent unityEventCommit)
    {
        AudioManager.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN);
        _abilityMatrix.SetActive(false);
        _flexEventCommit = unityEventCommit;
        _flexChainPanel.SetActive(true);
        _fusen.SetActive(false);

        SetFlexA();

    }

    /// <summary>
    /// Step one of the flex chain: choose the first magic. flg false is used when coming back from
    /// step two and plays the error sound. The step index and both card previews are reset, prompt
    /// and condition texts are rebuilt, every magic command is rebound to this step, and icons
    /// passing CheckFlexA are enabled.
    /// </summary>
    public void SetFlexA(bool flg = true)
    {
        if (flg == false)
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.ERROR);

        }

        _flexindex = 0;
        ShortCutUIManager.Ins.ClearShortCut();
        _flexChainCardA.SetActive(false);

        _flexChainCardB.SetActive(false);

        StringConv stringConv = new StringConv();
        stringConv.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_CHAIN_PROMPT);
        // The ordinal suffix depends on the language: "1st" in English, "1re" in French, and a
        // bare "1" elsewhere.
        stringConv.VALUE = 1.ToString();
        switch (GameManager.Ins.LANG)
        {
            case ELANG.ENGLISH:
                stringConv.VALUE += "st";
                break;
            case ELANG.FRENCH:
                stringConv.VALUE += "re";
                break;
            default:
                break;
        }
        _flexChainPromptText.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.StringFormattingConv(stringConv);

        stringConv.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_CHAIN_CONDITION_A);
        stringConv.ELEMENT = GetElementString();
        _flexChainConditionText.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.StringFormattingConv(stringConv);

        // If any card in the current deck has its ex flag set, a red warning line is appended to
        // the condition text.
        if (_charaData_ORG.PlayerData.currentLacryma.MagicList.FindIndex(m => m.ex == true) != -1)
        {
            _flexChainConditionText.GetComponent<TextMeshProUGUI>().text
                += $"{Environment.NewLine}<color #CC0000>{UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD_FLEX)}</color>";
        }

        _flexChainEffectText.GetComponent<TextMeshProUGUI>().text = "";


        _buttonCommit.SetActive(true);

        _buttonCommit.GetComponent<ButtonIndicatorController>().SetCallback(() => CommitFlexA());

        // Back from step one leaves flex mode without saving, through SetNormalMode(false).
        ShortCutUIManager.Ins.SetConsole(_buttonClose, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), onTouch: () => SetNormalMode(false));
        ShortCutUIManager.Ins.SetConsole(_buttonCommit, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString()), onTouch: () => CommitFlexA());
        _buttonClose.GetComponent<ButtonIndicatorController>().SetCallback(() => SetNormalMode(false));

        // Clicking any command, eligible or not, tries to commit; selecting one previews it
        // through OnSelectFlex, which sends it to step A or B by _flexindex.
        foreach (GameObject mc in _MagicList.GetComponent<MagicListManager>().GetMagicComandList())
        {
            mc.GetComponent<UnityEngine.UI.Button>().RemoveAllAndAddListener(() => CommitFlexA());
            mc.GetComponent<CustomButton>().AddListenerOnSelect(() => OnSelectFlex(mc));
        }
        // The first eligible command is selected and previewed; Select is called before
        // OnSelectFlexA so the preview matches the selected icon.
        bool selected = false;
        foreach (var icons in _MagicList.GetComponent<MagicListManager>().GetMagicComandList())
        {
            if (CheckFlexA(icons.GetComponent<MagicCommandManager>().ViewData.Magic.ID))
            {
                icons.GetComponent<MagicCommandManager>().SetMagicIconEnable();
                if (!selected)
                {
                    icons.GetComponent<UnityEngine.UI.Button>().Select();

                    OnSelectFlexA(icons);
                    selected = true;
                }
            }
            else
            {
                icons.GetComponent<MagicCommandManager>().SetMagicIconDisable();
            }

        }
        // With no eligible command, the first command still gets focus so controller navigation
        // works; CommitFlexA checks the stored ID again before moving on.
        if (!selected)
        {
            _MagicList.GetComponent<MagicListManager>().GetMagicComandList()[0].GetComponent<UnityEngine.UI.Button>().Select();
        }
    }

    /// <summary>
    /// Builds the localized element label for the condition texts. The key is SYSTEM_EELEMENT_
    /// followed by the element's name. Five character IDs get a second element after "/"; that
    /// second label matches the extra elements CheckFlex accepts for the same character, so both
    /// places need to change together.
    /// </summary>
    private string GetElementString()
    {
        string result = "";
        EELEMENT eELEMENT = EELEMENT.NONE;
        // A character ID with no entry in the character master throws here.
        eELEMENT = GameManager.Ins.charaMaster.Charas.Find(c => c.ID == _charaData_ORG.PlayerData.eCHARAID).ELEMENT;
        switch (_charaData_ORG.PlayerData.eCHARAID)
        {
            case CHAR.ECHARAID.CH_Gajil:
                result = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + eELEMENT.ToString()) 
                         + "/" + 
                         UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + EELEMENT.MAGE_LEVY.ToString());
                break;
            case CHAR.ECHARAID.CH_Jubia:
                result = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + eELEMENT.ToString()) 
                         + "/" + 
                         UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + EELEMENT.MAGE_GRAY.ToString());
                break;
            case CHAR.ECHARAID.CH_Mirajane:
                result = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + eELEMENT.ToString())
                         + "/" +
                         UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + EELEMENT.MAGE_TAKEOVER.ToString());
                break;
            case CHAR.ECHARAID.CH_Laxus:
                result = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + eELEMENT.ToString())
                         + "/" +
                         UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + EELEMENT.MAGE_THUNDERREGION.ToString());
                break;
            case CHAR.ECHARAID.CH_Gildarts:
                result = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + eELEMENT.ToString())
                         + "/" +
                         UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + EELEMENT.MAGE_CANA.ToString());
                break;

            default:
                result = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + eELEMENT.ToString());
                break;
        }

        return result;
    }

    /// <summary>
    /// Step two: choose the second magic. It sets _flexindex to 1 and rebuilds the prompt ("2nd" in
    /// English, "2e" in French) and the condition. Back returns to step one with the error sound.
    /// It enables only icons passing CheckFlexB, which leaves out the step-one pick. The step-one
    /// card preview stays visible.
    /// </summary>
    public void SetFlexB()
    {
        _flexindex = 1;
        ShortCutUIManager.Ins.ClearShortCut();

        StringConv stringConv = new StringConv();
        stringConv.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_CHAIN_PROMPT);
        stringConv.VALUE = 2.ToString();
        switch (GameManager.Ins.LANG)
        {
            case ELANG.ENGLISH:
                stringConv.VALUE += "nd";
                break;
            case ELANG.FRENCH:
                stringConv.VALUE += "e";
                break;
            default:
                break;
        }
        _flexChainPromptText.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.StringFormattingConv(stringConv);

        stringConv.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_CHAIN_CONDITION_B);
        stringConv.ELEMENT = stringConv.ELEMENT = GetElementString();
        _flexChainConditionText.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.StringFormattingConv(stringConv);


        _flexChainEffectText.GetComponent<TextMeshProUGUI>().text = "";

        _buttonCommit.SetActive(true);
        _buttonCommit.GetComponent<ButtonIndicatorController>().SetCallback(() => CommitFlexB());

        ShortCutUIManager.Ins.SetConsole(_buttonClose
      , ESHORTCUTLAYOUT.BOTTOM_R
      , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString())
      , onTouch: () => SetFlexA(false)
      );

        ShortCutUIManager.Ins.SetConsole(_buttonCommit
      , ESHORTCUTLAYOUT.BOTTOM_R
      , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString())
      , onTouch: () => CommitFlexB()
      );
        _buttonClose.GetComponent<ButtonIndicatorController>().SetCallback(() => SetFlexA(false));

        // Commands are rebound so a click now commits step two instead of step one.
        foreach (GameObject mc in _MagicList.GetComponent<MagicListManager>().GetMagicComandList())
        {
            mc.GetComponent<UnityEngine.UI.Button>().RemoveAllAndAddListener(() => CommitFlexB());
            mc.GetComponent<CustomButton>().AddListenerOnSelect(() => OnSelectFlex(mc));
        }

        // Same selection rule as step one: preview the first eligible icon, otherwise focus the
        // first command.
        bool selected = false;
        foreach (var icons in _MagicList.GetComponent<MagicListManager>().GetMagicComandList())
        {
            if (CheckFlexB(icons.GetComponent<MagicCommandManager>().ViewData.Magic.ID))
            {
                icons.GetComponent<MagicCommandManager>().SetMagicIconEnable();
                if (!selected)
                {
                    icons.GetComponent<UnityEngine.UI.Button>().Select();

                    OnSelectFlexB(icons);
                    selected = true;
                }
            }
            else
            {
                icons.GetComponent<MagicCommandManager>().SetMagicIconDisable();
            }

        }

        if (!selected)
        {
            _MagicList.GetComponent<MagicListManager>().GetMagicComandList()[0].GetComponent<UnityEngine.UI.Button>().Select();
        }
    }

    /// <summary>
    /// One selection listener is shared by both steps; _flexindex (0 or 1) decides which preview is
    /// updated.
    /// </summary>
    public void OnSelectFlex(GameObject obj)
    {
        if (_flexindex == 0)
        {
            OnSelectFlexA(obj);
        }
        else
        {
            OnSelectFlexB(obj);
        }
    }


    /// <summary>
    /// IDs of the magic picked in each step; CheckFlexB, CheckHad, SetMemoryFlex and the confirm
    /// text all read them.
    /// </summary>
    MAGIC.EMAGICID _selectFlexA_ID;
    MAGIC.EMAGICID _selectFlexB_ID;

    /// <summary>
    /// Ability icon that started flex mode; it has to be set before CheckHad, SetMemoryFlex or
    /// SetNormalMode run, because all three read it directly.
    /// </summary>
    public GameObject PrevSelectedFlexSkill;
    UnityEngine.Events.UnityEvent _flexEventCommit;
    /// <summary>
    /// Records the step-one pick and shows its icon sprite on card A; a magic ID not found in the
    /// master throws here.
    /// </summary>
    public void OnSelectFlexA(GameObject obj)
    {
        _selectFlexA_ID = obj.GetComponent<MagicCommandManager>().ViewData.Magic.ID;
        SelectedFlexCard = obj;
        _flexChainCardA.SetActive(true);
        Magic m = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == _selectFlexA_ID);
        _flexChainCardA.GetComponent<UnityEngine.UI.Image>().sprite = m.SPRITE_ICONA;
    }

    /// <summary>
    /// SelectedFlexCardB is kept so that cancelling the confirm dialog can select the same step-two
    /// command again.
    /// </summary>
    GameObject SelectedFlexCard;
    GameObject SelectedFlexCardB;
    /// <summary>
    /// Commits step one. The check runs again because the click listener is on every command,
    /// including disabled ones. A rejected pick shows a warning and stays on step one.
    /// </summary>
    public void CommitFlexA()
    {
        if (CheckFlexA(_selectFlexA_ID) == false)
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.CANCEL);
            UtilityManager.Ins.SetSystemMessagePop(UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_CHAIN_MSG), COMDATA.ETEXTTYPE.WARNING, 2, GameManager.Ins.systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST);
            return;
        }

        _flexChainCardA.SetActive(true);
        AudioManager.Ins.PlaySE(AUDIO.ESE.DECISION);
        AudioManager.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl);


        // The star effect is centred on card A by zeroing its local position, then reparented to
        // the screen root; SetParent keeps its world position, so the effect stays there without
        // being tied to the card.
        GameObject starFxPrefab = Instantiate(_starFxPrefab);
        starFxPrefab.transform.SetParent(_flexChainCardA.transform);
        starFxPrefab.transform.localScale = new Vector3(1F, 1F, 1F);
        starFxPrefab.transform.localPosition = new Vector3(0, 0, 0);
        starFxPrefab.transform.SetParent(gameObject.transform);
        starFxPrefab.GetComponent<ParticleSystem>().Play();


        SetFlexB();
    }

    public void OnSelectFlexB(GameObject obj)
    {
        _selectFlexB_ID = obj.GetComponent<MagicCommandManager>().ViewData.Magic.ID;
        SelectedFlexCard = obj;
        SelectedFlexCardB = obj;
        SetFlexEffect(_selectFlexA_ID, _selectFlexB_ID);

        _flexChainCardB.SetActive(true);
        Magic m = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == _selectFlexB_ID);
        _flexChainCardB.GetComponent<UnityEngine.UI.Image>().sprite = m.SPRITE_ICONA;
    }

    /// <summary>
    /// Base eligibility for both steps. Magic marked NOT_ENHANCE or of SPCIAL type is rejected. A
    /// magic with the character's own element passes; a different element passes only for the five
    /// listed character IDs and only for their listed extra elements. Every other character rejects
    /// it. All checks run and can only clear result; none returns early.
    /// </summary>
    public bool CheckFlex(MAGIC.EMAGICID eMAGICID)
    {
        bool result = true;
        Magic tmpMagic = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == eMAGICID);


        if (tmpMagic.NOT_ENHANCE == true)
        {
            result = false;
        }

        if (tmpMagic.TYPE == EMAGICTYPE.SPCIAL)
        {
            result = false;
        }

        var eELEMENT = GameManager.Ins.charaMaster.Charas.Find(c => c.ID == _charaData_ORG.PlayerData.eCHARAID).ELEMENT;
        if (tmpMagic.ELEMENT != eELEMENT)
        {
            switch (_charaData_ORG.PlayerData.eCHARAID)
            {
                case CHAR.ECHARAID.CH_Gajil:
                    if (tmpMagic.ELEMENT != EELEMENT.MAGE_LEVY)
                    {
                        result = false;
                    }
                    break;
                case CHAR.ECHARAID.CH_Jubia:
                    if (tmpMagic.ELEMENT != EELEMENT.MAGE_GRAY)
                    {
                        result = false;
                    }
                    break;
                case CHAR.ECHARAID.CH_Mirajane:
                    if (tmpMagic.ELEMENT != EELEMENT.MAGE_ELFMAN &&
                        tmpMagic.ELEMENT != EELEMENT.MAGE_LISANNA)
                    {
                        result = false;
                    }
                    break;
                case CHAR.ECHARAID.CH_Laxus:
                    if (tmpMagic.ELEMENT != EELEMENT.MAGE_BICKSLOW &&
                        tmpMagic.ELEMENT != EELEMENT.MAGE_FRIED &&
                        tmpMagic.ELEMENT != EELEMENT.MAGE_EVERGREEN)
                    {
                        result = false;
                    }
                    break;
                case CHAR.ECHARAID.CH_Gildarts:
                    if (tmpMagic.ELEMENT != EELEMENT.MAGE_CANA)
                    {
                        result = false;
                    }
                    break;
                default:
                    result = false;
                    break;
            }

        }
        return result;
    }

    /// <summary>
    /// Step-one rules: the base rules, plus not powered by MP value, an MP cost of exactly 1, and
    /// no special calculation type. Example: an otherwise valid magic with MPCOST 2 fails.
    /// </summary>
    public bool CheckFlexA(MAGIC.EMAGICID eMAGICID)
    {
        bool result = true;
        result = CheckFlex(eMAGICID);

        Magic tmpMagic = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == eMAGICID);

        if (tmpMagic.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
        {
            result = false;
        }
        if (tmpMagic.MPCOST != 1)
        {
            result = false;
        }

        if (tmpMagic.specialMagic != null && tmpMagic.specialMagic.cALCTYPE != ECALCTYPE.None)
        {
            result = false;
        }

        return result;
    }
    /// <summary>
    /// Step-two rules: the base rules, plus a magic different from the step-one pick, not powered
    /// by MP value, and a main kind of DMG or BLOCK. There is no MP-cost limit in this step.
    /// </summary>
    public bool CheckFlexB(MAGIC.EMAGICID eMAGICID)
    {
        bool result = true;
        result = CheckFlex(eMAGICID);

        if (_selectFlexA_ID == eMAGICID)
        {
            result = false;
        }

        Magic tmpMagic = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == eMAGICID);
        if (tmpMagic.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
        {
            result = false;
        }

        switch (tmpMagic.MAIN_MAGICKIND)
        {
            case EMAGICKIND.DMG:
                break;
            case EMAGICKIND.BLOCK:
                break;
            default:
                result = false;
                break;
        }



        return result;
    }

    /// <summary>
    /// Confirms step two. After both checks pass, it plays the star effect, locks this screen's
    /// input, and opens a dialog naming both magics. Confirm unlocks the screen, records the chain,
    /// returns to normal mode and runs the caller's commit event. Cancel unlocks and rebuilds step
    /// two with the previous pick selected again.
    /// </summary>
    public void CommitFlexB()
    {

        if (CheckFlexB(_selectFlexB_ID) == false)
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.CANCEL);
            UtilityManager.Ins.SetSystemMessagePop(UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_CHAIN_MSG), COMDATA.ETEXTTYPE.WARNING, 2, GameManager.Ins.systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST);
            return;
        }

        // A pair already known, from a combo ability or an earlier flex chain in either order, is
        // refused with its own message.
        if (CheckHad() == false)
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.CANCEL);
            UtilityManager.Ins.SetSystemMessagePop(UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_CHAIN_MSG_HAD), COMDATA.ETEXTTYPE.WARNING, 2, GameManager.Ins.systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST);
            return;
        }

        GameObject starFxPrefab = Instantiate(_starFxPrefab);
        starFxPrefab.transform.SetParent(_flexChainCardB.transform);
        starFxPrefab.transform.localScale = new Vector3(1F, 1F, 1F);
        starFxPrefab.transform.localPosition = new Vector3(0, 0, 0);
        starFxPrefab.transform.SetParent(gameObject.transform);
        starFxPrefab.GetComponent<ParticleSystem>().Play();


        // Input stays off while the dialog is open; both dialog paths start by turning it back on.
        FlexSubInitialize(false);

        UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();
        unityEvent.AddListener(() => FlexSubInitialize(true));
        // The chain is saved before _flexEventCommit runs, so the caller's handler already sees
        // the new entry.
        unityEvent.AddListener(() => SetMemoryFlex());
        unityEvent.AddListener(() => SetNormalMode(true));
        unityEvent.AddListener(() => AudioManager.Ins.PlaySE(AUDIO.ESE.DECISION));
        unityEvent.AddListener(() => _flexEventCommit.Invoke());




        UnityEngine.Events.UnityEvent unityEvent2 = new UnityEngine.Events.UnityEvent();
        AudioManager.Ins.PlaySE(AUDIO.ESE.DECISION);
        AudioManager.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl);
        unityEvent2.AddListener(() => FlexSubInitialize(true));
        unityEvent2.AddListener(() => SetFlexB());
        // SetFlexB selects the first eligible icon, so the player's earlier step-two choice is
        // selected again after it.
        unityEvent2.AddListener(() => SelectedFlexCardB.GetComponent<UnityEngine.UI.Button>().Select());
        unityEvent2.AddListener(() => AudioManager.Ins.PlaySE(AUDIO.ESE.CANCEL));


        StringConv sc = new StringConv();
        sc.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_CHAIN_CONFIRM);
        sc.VALUE = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _selectFlexA_ID.ToString());
        sc.CARD = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _selectFlexB_ID.ToString());

        UtilityManager.Ins.AddEventListenerOnDialog(UtilityManager.Ins.StringFormattingConv(sc), unityEvent, cancelEvent: unityEvent2);

    }

    /// <summary>
    /// Returns false if the chosen pair already exists in the current lacrima, either as a
    /// COMBO_PLUS ability whose first two CONBOs entries match it or as a flex chain, in either
    /// order. Example: picks X then Y when a chain (Y, X) exists give false. A null flexChains list
    /// counts as no chains.
    /// </summary>
    public bool CheckHad()
    {
        bool result = true;
        foreach (var ai in _charaData_ORG.PlayerData.currentLacryma.AbilityIds)
        {
            ABILITY.Ability ability = GameManager.Ins.abilityMaster.ABILITIES.Find(a => a.ID == ai);
            if (ability.eVALUTYPE == ABILITY.EABILITYTYPE.COMBO_PLUS)
            {
                if (ability.CONBOs[0] == _selectFlexA_ID && ability.CONBOs[1] == _selectFlexB_ID)
                {
                    result = false;
                    break;
                }

                if (ability.CONBOs[1] == _selectFlexA_ID && ability.CONBOs[0] == _selectFlexB_ID)
                {
                    result = false;
                    break;
                }

            }
        }

        var baseAbilityID = PrevSelectedFlexSkill.GetComponent<ABILITYICON.AbilityIconManager>().AbiViewData.AbilityData.ID;
        if ((_charaData_ORG.PlayerData.currentLacryma.flexChains?.FindIndex(fc => fc.magicId_A == _selectFlexA_ID && fc.magicId_B == _selectFlexB_ID) ?? -1) != -1)
        {
            result = false;
        }

        if ((_charaData_ORG.PlayerData.currentLacryma.flexChains?.FindIndex(fc => fc.magicId_A == _selectFlexB_ID && fc.magicId_B == _selectFlexA_ID) ?? -1) != -1)
        {
            result = false;
        }


        return result;
    }

    /// <summary>
    /// Appends the confirmed pair to the shown character's current lacrima, tagged with the ability
    /// ID of the icon that started flex mode; the chain list is created on first use.
    /// </summary>
    public void SetMemoryFlex()
    {
        FlexChain flexChain = new FlexChain();
        flexChain.eABILITID = PrevSelectedFlexSkill.GetComponent<ABILITYICON.AbilityIconManager>().AbiViewData.AbilityData.ID;
        flexChain.magicId_A = _selectFlexA_ID;
        flexChain.magicId_B = _selectFlexB_ID;

        if (_charaData_ORG.PlayerData.currentLacryma.flexChains == null)
            _charaData_ORG.PlayerData.currentLacryma.flexChains = new List<FlexChain>();
        _charaData_ORG.PlayerData.currentLacryma.flexChains.Add(flexChain);
    }

    /// <summary>
    /// Clears shortcuts, pointer and description board, and sets this screen's CanvasGroup input on
    /// or off; false locks the screen while a dialog is up.
    /// </summary>
    public void FlexSubInitialize(bool flg)
    {
        ShortCutUIManager.Ins.ClearShortCut();
        UtilityManager.Ins.AwayPointer();
        UtilityManager.Ins.DelDescriptionBoard();
        gameObject.GetComponent<CanvasGroup>().interactable = flg;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = flg;
    }

    public void SetFlexIcon(GameObject obj, Sprite sprite)
    {
        obj.SetActive(true);
        obj.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
    }

    /// <summary>
    /// Panel hidden during flex mode and shown again by SetNormalMode.
    /// </summary>
    [SerializeField] GameObject _fusen;
    [SerializeField] GameObject _starFxPrefab;
    /// <summary>
    /// Current flex step: 0 for the first pick, 1 for the second.
    /// </summary>
    int _flexindex;
    /// <summary>
    /// Shows the chain value that UtilityManager.GetChainValue computes for magic A, magic B and
    /// the shown character; it is refreshed on every step-two preview.
    /// </summary>
    public void SetFlexEffect(MAGIC.EMAGICID A, MAGIC.EMAGICID B)
    {
        StringConv stringConv = new StringConv();
        stringConv.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLEX_CHAIN_EFFECT);
        stringConv.VALUE = UtilityManager.Ins.GetChainValue(A, B, _charaData_ORG).ToString();

        _flexChainEffectText.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.StringFormattingConv(stringConv);
    }

    /// <summary>
    /// Leaves flex mode. get is true after a saved chain and false when backing out; false also
    /// plays the error sound and passes PrevSelectedFlexSkill to the matrix's SetReturnFlex. The
    /// close button goes back to CloseScreen, and focus returns to the ability icon that started
    /// flex mode.
    /// </summary>
    public void SetNormalMode(bool get)
    {
        _fusen.SetActive(true);
        _abilityMatrix.SetActive(true);

        _buttonCommit.SetActive(false);
        _flexChainPanel.SetActive(false);
        _buttonClose.GetComponent<ButtonIndicatorController>().SetCallback(() => CloseScreen());

        _MagicList.GetComponent<MagicListManager>().ResetFlexReturn();
        if (get == false)
        {
            AudioManager.Ins.PlaySE(AUDIO.ESE.ERROR);

            _abilityMatrix.GetComponent<AbilityMatrixManager>().SetReturnFlex(PrevSelectedFlexSkill);
        }
        PrevSelectedFlexSkill.GetComponent<UnityEngine.UI.Button>().Select();
    }

    /// <summary>
    /// Standalone status panel made by ShowBDUICharaStatsu when there is no shared battle UI; it is
    /// destroyed and recreated on each refresh.
    /// </summary>
    UnityEngine.GameObject _status;
    [SerializeField] GameObject _statusPrefab;
    /// <summary>
    /// Returns the currently shown character, which changes on NextChara.
    /// </summary>
    public CHAR.CharaData GetCharaData()
    {
        return _charaData_ORG;
    }
    [SerializeField] GameObject _panelAmulet;
    [SerializeField] GameObject _textRightTitle;
    [SerializeField] GameObject _textBattlDeck;
    [SerializeField] GameObject _darkCard;
    [SerializeField] GameObject _deckBonusPanel;
    [SerializeField] GameObject _deckBonusIconPanel;
    [SerializeField] GameObject _deckBonusIconPrefab;
    [SerializeField] GameObject _textDeckBonus;
    [SerializeField] List<GameObject> _deckBonusIcons;
    [SerializeField] GameObject _flexChainPanel;
    [SerializeField] GameObject _flexChainPromptText;
    [SerializeField] GameObject _flexChainEffectText;
    [SerializeField] GameObject _flexChainConditionText;
    [SerializeField] GameObject _flexChainCardA;
    [SerializeField] GameObject _flexChainCardB;
    [SerializeField] GameObject _flexChainArrow;
    /// <summary>
    /// Fills one serialized deck bonus icon per bonus entry of the character, in order, so a
    /// character with more entries than _deckBonusIcons throws. A bonus is active when its
    /// CardCount is at most the current deck size. Example: a 12-card deck activates an entry
    /// needing 10 but not one needing 15.
    /// </summary>
    void SetDeckBonus()
    {
        _deckBonusPanel.SetActive(true);

        _textDeckBonus.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECK_BONUS);

        var count = _charaData_ORG.PlayerData.currentLacryma.MagicList.Count();
        var chara = GameManager.Ins.charaMaster.Charas.Find(c => c.ID == _charaData_ORG.PlayerData.eCHARAID);
        var index = 0;

        foreach (CHAR.DeckBosnuTable db in chara.DECKBONUSs)
        {
            var icon = _deckBonusIcons[index];
            var deckBonus = GameManager.Ins.deckBonusMaster.DBs.Find(de => de.ID == db.eDECKBONUSID);
            var deckBonusIcon_In = new DeckBonusIconManager.DeckBonusIcon_In();
            deckBonusIcon_In.lv = db.Lv;
            deckBonusIcon_In.Icon = deckBonus.ICON;

            if (db.CardCount <= count)
            {
                deckBonusIcon_In.Active = true;
            }

            icon.GetComponent<DeckBonusIconManager>().Initialize(deckBonusIcon_In);

            // Hovering selects the icon, and selecting it opens its board, so mouse and controller
            // reach the same description.
            UtilityManager.Ins.AddEventListenerOnPointer(icon, (_) => icon.GetComponent<UnityEngine.UI.Button>().Select());

            // The lambda captures this iteration's db and deckBonusIcon_In, so each icon shows its
            // own bonus and active state.
            icon.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
                    TouchRankBonus(deckBonus, db.CardCount, deckBonusIcon_In.Active));

            index++;
        }
    }

    /// <summary>
    /// Builds the deck bonus board: name, active text only when active, the card-count condition,
    /// then the effect after a blank line. RELOAD and CHAIN values are shown as percentages, so
    /// 0.25 becomes "25%"; other types show the raw value. POWER instead uses an element title and
    /// derives three numbers: for VALUE 3 these are 2 (VALUE), 3 (VALUE_F) and 5 (TURN).
    /// </summary>
    private void TouchRankBonus(DECK.DeckBonus deckBonus, int CardCount, bool active= false)
    {
        DBOARD.DescriptionBoardViewData descriptionBoardViewData = new DBOARD.DescriptionBoardViewData();
        descriptionBoardViewData.Type = COMDATA.EBOARD.MAGIC;
        descriptionBoardViewData.Name = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, deckBonus.ID.ToString());

        var status = "";
        if (active)
         status = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECK_BONUS_ACTIVE);
        descriptionBoardViewData.Desc = status;

        StringConv SConv = new StringConv();
        StringConv tSConv = new StringConv();
        SConv.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECK_BONUS_CONDITION);
        SConv.VALUE = CardCount.ToString();
        var c = UtilityManager.Ins.StringFormattingConv(SConv);

        SConv.format = UtilityManager.Ins.GetString_D(COMDATA.ESTRINGTABLE.INPUT, deckBonus.ID.ToString());
        if (deckBonus.TYPE == DECK.EDECKBONUSTYPE.RELOAD || deckBonus.TYPE == DECK.EDECKBONUSTYPE.CHAIN)
        {
            SConv.VALUE_F = (deckBonus.VALUE * 100).ToString()+"%";
        }
        else
        {
            SConv.VALUE = (deckBonus.VALUE).ToString();
        }


        if (deckBonus.TYPE == DECK.EDECKBONUSTYPE.POWER)
        {
            tSConv.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BONUS_ELEMENT_TITLE);
            tSConv.ELEMENT = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + deckBonus.EELEMENT.ToString());

            descriptionBoardViewData.Name = UtilityManager.Ins.StringFormattingConv(tSConv);
            SConv.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BONUS_ELEMENT);
            SConv.ELEMENT = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_EELEMENT_.ToString() + deckBonus.EELEMENT.ToString());
            SConv.VALUE = ((deckBonus.VALUE - 1)).ToString();
            SConv.VALUE_F = ((deckBonus.VALUE)).ToString();
            SConv.TURN = ((deckBonus.VALUE + 2)).ToString();
        }

        var td = UtilityManager.Ins.StringFormattingConv(SConv);

        descriptionBoardViewData.Effect = c + Environment.NewLine +Environment.NewLine + td;
        descriptionBoardViewData.EffectColor = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult;
        descriptionBoardViewData.Episode = "";
        UtilityManager.Ins.SetDescriptionBoard(descriptionBoardViewData, _MagicList, GameManager.Ins.systemVariableMaster.Utility.BOARD_LEFT);
    }

    /// <summary>
    /// Locks navigation for the tutorial, closes any cut screen already open, and opens the
    /// tutorial cut given in the view data with an empty end event.
    /// </summary>
    void OpenTutorialCut()
    {
        Tutorial_Open();
        GameManager.Ins.CloseCutScreen();
        CutSceneManager_in cutSceneManager_In = new CutSceneManager_in();
        cutSceneManager_In.eCUTID1 = _restViewData.TUTORIAL_CUTID;
        cutSceneManager_In.cUT_MASTER_TYPE = CUT_MASTER_TYPE.TUTORIAL;
        UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();
        cutSceneManager_In.EndEvent = unityEvent;

        GameManager.Ins.OpenCutScene(cutSceneManager_In);
    }

    /// <summary>
    /// Callback set by Tutorial_Step04(Action) and Tutorial_SetBookClose; CloseScreen calls it, and
    /// TutorialCloseAction clears it first so it runs only once.
    /// </summary>
    Action _tutorialClose;

    /// <summary>
    /// Rebuilds the bottom shortcut bar. Back always closes the screen. Every ability icon's
    /// progress fill is reset and the old hold subscriptions are disposed. In edit and sale modes
    /// with getabi, a "release" hold shortcut is made and the hold timer of abihold drives both its
    /// fill and the fill of abiicon. Each mode also disables the selected button and refreshes page
    /// shortcuts.
    /// </summary>
    public void SetShortCut(bool getabi = false, bool setStar = false, ButtonIndicatorHoldController abihold = null, GameObject abiicon = null, ButtonIndicatorControllerCustom starHold = null, GameObject magicon = null)
    {
        ShortCutUIManager.Ins.ClearShortCut();

        ShortCutUIManager.Ins.SetConsole(_buttonClose
                                                    , ESHORTCUTLAYOUT.BOTTOM_R
                                                    , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString())
                                                    , onTouch: () => CloseScreen());
        foreach (var ai in _abilityMatrix.GetComponent<AbilityMatrixManager>().GetIcons())
        {
            ai.gameObject.GetComponent<ABILITYICON.AbilityIconManager>().GetProgressImage().fillAmount = 0;
        }
        foreach (var d in _disposables)
        {
            d.Dispose();
        }

        switch (_restViewData.ViewMode)
        {
            case EVIEW_MODE.EDITMODE:
            case EVIEW_MODE.SALEMODE:
                if (getabi)
                {
                    // The previous release shortcut is destroyed first so only one hold button
                    // exists at a time.
                    Destroy(_shortcutHoldButton);
                    _shortcutHoldButton = null;
                    _shortcutHoldButton = ShortCutUIManager.Ins.SetConsole(_buttonGetAbi
                                                , ESHORTCUTLAYOUT.BOTTOM_R
                                                , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_RELEASE.ToString())
                                                , _is_K_B_M: true
                                                , _is_UI: true
                                                , _is_H_L: false
                                                );
                    if (_shortcutHoldButton != null)
                    {
                        if (abihold != null)
                        {
                            abihold.Init(_shortcutHoldButton);
                            abihold.RestElpsed();
                            // Fill = elapsed / holdTime; with holdTime 1 and 0.5 s held the bars
                            // are half full. Vibration runs while the fill is above zero, and the
                            // finishing punch and fade run only when the ratio equals exactly 1.
                            abihold.elapsed.Subscribe(x =>
                            {
                                // Checked on every tick because later calls replace or clear this
                                // field while the subscription can still fire.
                                if (_shortcutHoldButton != null)
                                {
                                    var hold = _shortcutHoldButton.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<UnityEngine.UI.Image>();
                                    hold.fillAmount = x / abihold.holdTime;

                                    if (hold.fillAmount != 0)
                                    {
                                        Common.VibrationManager.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString());

                                    }

                                    var AbilityIconManager = abiicon.GetComponent<ABILITYICON.AbilityIconManager>();
                                    var progressImage = AbilityIconManager.GetProgressImage();
                                    progressImage.fillAmount = x / abihold.holdTime;

                                    if (hold.fillAmount == 1)
                                    {
                                        Common.VibrationManager.Ins.StopVibration();


                                        _shortcutHoldButton.GetComponent<ShortCutIconManager>().ProgressImage.transform.DOPunchScale(new Vector3(1.2f, 1.2f), 0.2f, 10).SetEase(Ease.OutBack);
                                        _shortcutHoldButton.GetComponent<ShortCutIconManager>().ProgressImage.DOFade(0, 0.2f).SetEase(Ease.OutBack);


                                        progressImage.transform.DOPunchScale(new Vector3(1.2f, 1.2f), 0.2f, 10).SetEase(Ease.OutBack);
                                        progressImage.DOFade(0, 0.2f).SetEase(Ease.OutBack);
                                    }
                                }

                            }).AddTo(_disposables);
                        }

                    }
                }
                // Only edit and sale modes call SetBDUI, so the lacrima object and status prefab
                // list that CloseScreen and UpdateMagicList use are set only after this path.
                SetBDUI();
                _buttonSelected.GetComponent<CanvasGroup>().interactable = false;

                UpdatePaginationButton();
                break;
            case EVIEW_MODE.SELECTED_MODE:
                _buttonSelected.GetComponent<CanvasGroup>().interactable = false;

                UpdatePaginationButton();
                break;
            case EVIEW_MODE.VIEWMODE:
                _buttonSelected.GetComponent<CanvasGroup>().interactable = false;
                UpdatePaginationButton();
                break;
        }


        ShortCutUIManager.Ins.SetConsole(_buttonFocusMagic
                                                    , ESHORTCUTLAYOUT.BOTTOM_L
                                                    , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SELECTMAGIC.ToString()));

        ShortCutUIManager.Ins.SetConsole(_buttonFocusAbility
                                                    , ESHORTCUTLAYOUT.BOTTOM_L
                                                    , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SELECTABILITY.ToString()));

        ShortCutUIManager.Ins.SetScreen(ESCREEN.REST);

    }

    void SetStar()
    {

    }


    [SerializeField] GameObject _buttonGetAbi;
    [SerializeField] GameObject _buttonSetStar;
    [SerializeField] GameObject _buttonFocusMagic;
    [SerializeField] GameObject _buttonFocusAbility;

    /// <summary>
    /// Goes back to the bookshelf with the shown character's index, hides the page shortcuts and
    /// closes the rest screen; unlike CloseScreen it does not fire the end events.
    /// </summary>
    private void TouchSelected()
    {
        AudioManager.Ins.PlaySE(AUDIO.ESE.OK, true);
        GameManager.Ins.GetBookShelfManager().SetActive(true);
        BookShelfManager.Ins.LoadSelect(_charaIndex);
        ShortCutUIManager.Ins.SetRestNP(false);
        GameManager.Ins.CloseRestScreen();
    }
    private GameObject _prevSelectedObj;

    /// <summary>
    /// Moves focus to the ability matrix: clears both panels' shortcut events, refreshes page
    /// shortcuts, then selects and touches the icon at index 12, so the matrix needs at least 13
    /// icons.
    /// </summary>
    void FocusAbility()
    {
        _currentPanel = ESELECTPANEL.ABILITY;

        _abilityMatrix.GetComponent<AbilityMatrixManager>().ClearShortCutEvent();
        _MagicList.GetComponent<MagicListManager>().ClearShortCutEvent();

        UpdatePaginationButton();
        _abilityMatrix.GetComponent<AbilityMatrixManager>().GetIcons()[12].GetComponent<UnityEngine.UI.Button>().Select();
        _abilityMatrix.GetComponent<AbilityMatrixManager>().Touch(_abilityMatrix.GetComponent<AbilityMatrixManager>().GetIcons()[12]);
    }

    /// <summary>
    /// Moves focus to the magic list by selecting its first icon, which has to exist, then rebuilds
    /// the shortcut bar with default arguments, so no hold button.
    /// </summary>
    void FocusMagic()
    {
        _currentPanel = ESELECTPANEL.MAGIC;

        _MagicList.GetComponent<MagicListManager>().ClearShortCutEvent();
        _abilityMatrix.GetComponent<AbilityMatrixManager>().ClearShortCutEvent();

        _MagicList.GetComponent<MagicListManager>().GetIcons()[0].GetComponent<UnityEngine.UI.Button>().Select();
        SetShortCut();
    }

    enum ESELECTPANEL
    {
        NONE,
        ABILITY,
        MAGIC,
    }
    /// <summary>
    /// Last focused side, set by FocusAbility and FocusMagic.
    /// </summary>
    ESELECTPANEL _currentPanel;

    /// <summary>
    /// Returns null for a null object; used with LINQ Select to turn icon lists into button lists
    /// for navigation setup.
    /// </summary>
    UnityEngine.UI.Button GetButton(GameObject obj)
    {
        return obj?.GetComponent<UnityEngine.UI.Button>();
    }


    /// <summary>
    /// Shows status for the current character. With the shared battle UI, it saves and forces on
    /// the status object, applies this screen's sorting order, and hides each status panel whose
    /// CharaSEQ is not the shown character's. Without it, and only when ShowStatus is set, it
    /// builds a standalone panel that cannot be interacted with and fades in over 0.25 s.
    /// </summary>
    void ShowBDUICharaStatsu()
    {
        Debug.Log("ShowBDUICharaStatsu ");
        if (_screenBDUI != null && _bDUiCharaStatus != null)
        {
            BackUp_bDUiCharaStatusAcrive = _bDUiCharaStatus.activeSelf;
            _bDUiCharaStatus.SetActive(true);

            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIOrderInLayer(_restVariable.customOrderInLayerPrm);
            switch (_restViewData.qUESTTYPE)
            {
                case QUEST.EQUESTTYPE.MULTI:
                    SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LACRIMA).GetComponent<Canvas>().sortingOrder = GameManager.Ins.systemVariableMaster.ScreenBDUI.DefaultOrderInLayerPrm.BDUILacrima;
                    Debug.Log("ShowBDUICharaStatsu sortingOrder " + $"{GameManager.Ins.systemVariableMaster.ScreenBDUI.DefaultOrderInLayerPrm.BDUILacrima}");
                    break;
                case QUEST.EQUESTTYPE.SOLO:
                    break;
                case QUEST.EQUESTTYPE.MUGEN:
                    break;
            }



            // GetComponentInChildren<Transform> returns the object's own transform first, so the
            // loop walks its direct children.
            Transform BDUIStatus = _bDUiCharaStatus.GetComponentInChildren<Transform>();
            foreach (Transform b in BDUIStatus)
            {
                if (b.gameObject.gameObject.GetComponent<BDUIStatusManager>() != null)
                {
                    // Panels for the shown character are left as they are; NextChara calls
                    // ShowBDUICharaStatsuRest first so they are already active again.
                    if (b.gameObject.GetComponent<BDUIStatusManager>().CharaSEQ != _charaData_ORG.SEQ)
                    {
                        b.gameObject.SetActive(false);
                    }
                }
                else
                {
                    b.gameObject.SetActive(true);
                }
            }


        }
        else if (_restViewData.ShowStatus)
        {
            Destroy(_status);
            _status = null;
            // overrideSorting with order 60 makes the panel sort apart from its parent canvas, and
            // turning raycasts off keeps it from taking clicks.
            _status = Instantiate(_statusPrefab);
            var chara = _restViewData.CharaDatas[_charaIndex];
            _status.GetComponent<BDUIStatusManager>().Init(QUEST.EQUESTTYPE.SOLO, chara, false, true);
            _status.transform.SetParent(gameObject.transform);
            _status.transform.localPosition = new Vector3(55, -250, 0);
            _status.GetComponent<Canvas>().overrideSorting = true;
            _status.GetComponent<CanvasGroup>().blocksRaycasts = false;
            _status.GetComponent<CanvasGroup>().interactable = false;
            _status.GetComponent<CanvasGroup>().alpha = 0;
            _status.GetComponent<CanvasGroup>().DOFade(1f, 0.25f).SetEase(Ease.InCubic);
            _status.GetComponent<Canvas>().sortingOrder = 60;

        }
    }


    /// <summary>
    /// Turns every direct child of the shared status object back on, undoing the per-character
    /// filtering; used before refiltering in NextChara and when closing.
    /// </summary>
    void ShowBDUICharaStatsuRest()
    {
        if (_screenBDUI != null && _bDUiCharaStatus != null)
        {
            Transform BDUIStatus = _bDUiCharaStatus.GetComponentInChildren<Transform>();
            foreach (Transform b in BDUIStatus)
            {
                b.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Caches the shared battle UI manager, its system message, lacrima object and status prefabs,
    /// turns the lacrima object on and applies this screen's sorting order; GetScreenBDUI has to
    /// return an object here.
    /// </summary>
    void SetBDUI()
    {
        _screenBDUI = GameManager.Ins.GetScreenBDUI();
        _bDUIManager = _screenBDUI.GetComponent<BDUIManager>();
        _bDUISystemMessage = _bDUIManager.GetUIObject(EUIOBJ.SYSTEMMESSAGE);
        _systemMessage = _bDUISystemMessage.GetComponent<BDUISystemMessage>();
        _bDUIManager.SetBDUIOrderInLayer(_restVariable.customOrderInLayerPrm);
        _lacrimaObject = _bDUIManager.GetUIObject(EUIOBJ.LACRIMA);
        _lacrimaObject.SetActive(true);
        _lacrimaManager = _lacrimaObject.GetComponent<BDUILacrimaManager>();
        _bDUIStatusPrefabs = _bDUIManager.GetBDUIStatusPrefabs();

    }


    /// <summary>
    /// Pages to the next (Flg true) or previous character. An index outside CharaDatas or a null
    /// entry only logs and returns. Example: with three characters at index 2, forward gives 3 and
    /// nothing changes. Otherwise it plays the page animation, switches the shown character, then
    /// rebuilds status, deck bonus, lists, shortcuts and focus in the same order Initialized uses.
    /// </summary>
    void NextChara(bool Flg)
    {
        int tempindex = _charaIndex;
        if (Flg)
        {
            tempindex++;

        }
        else
        {
            tempindex--;
        }

        if (tempindex < 0 || tempindex >= _restViewData.CharaDatas.Count)
        {
            Debug.Log("Index Over tempindex: " + tempindex);
            return;
        }

        var chara = _restViewData.CharaDatas[tempindex];

        if (chara == null)
        {
            Debug.Log("Index none");
            return;
        }

        if (Flg == true)
        {
            // Triggers are reset first so an unused opposite trigger cannot play after this page
            // turn.
            UtilityManager.Ins.ResetTriggers(_calbetec_book_animation.GetComponent<Animator>());
            _calbetec_book_animation.GetComponent<Animator>().SetTrigger("next");
            AudioManager.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, true);
        }
        else
        {
            UtilityManager.Ins.ResetTriggers(_calbetec_book_animation.GetComponent<Animator>());
            _calbetec_book_animation.GetComponent<Animator>().SetTrigger("prev");
            AudioManager.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, true);
        }



        _charaData_ORG = chara;
        _charaIndex = tempindex;
        _currentPage = tempindex;


        ShowBDUICharaStatsuRest();
        ShowBDUICharaStatsu();

        AudioManager.Ins.PlaySE(AUDIO.ESE.SELECT, true);

        SetDeckBonus();

        OpenStatus();


        SetShortCut();
        switch (ViewMode)
        {
            case EVIEW_MODE.EDITMODE:
                FocusAbility();

                break;
            case EVIEW_MODE.SELECTED_MODE:
                FocusMagic();
                break;
            case EVIEW_MODE.VIEWMODE:
                FocusMagic();
                break;

            case EVIEW_MODE.SALEMODE:
                FocusAbility();

                break;

        }
    }


    public void MoveBook(EBOOKPOS eBOOKPOSTION)
    {
        UtilityManager.Ins.MoveBookPosition(_panelBook, eBOOKPOSTION);
    }
    /// <summary>
    /// Builds the magic list from the current lacrima's deck. Each slot's master magic is cloned
    /// with its ex data, its power comes from CalcPower with the character's MP, and the slot UID
    /// is used as both SEQ and UID. Navigation then runs across magic icons followed by deck bonus
    /// icons, four per row.
    /// </summary>
    public void SetMagicList()
    {
        List<MagicCommandManager.MagicViewData> magicViewDatas = new List<MagicCommandManager.MagicViewData>();
        _charaData_ORG.PlayerData.currentLacryma.MagicList.ForEach(ml =>
        {
            var mcv = new MagicCommandManager.MagicViewData();
            var mg = _magicMaster.MAGICs.Find(mg => mg.ID == ml.EMAGICID).CloneMagic(ml.ExMagic, ml.ex);
            mcv.MagicPosition = COMDATA.COMMANDID.NONE;
            mcv.Magic = mg;
            mcv.Value = UtilityManager.Ins.CalcPower(new CalcDamageData
            {
                charaData = _charaData_ORG,
                magicdata = mg,
                exvalue = ml.Value,
                MpCost = _charaData_ORG.Mp,
                exMagic = ml.ExMagic,

            });
            mcv.Cost = mg.MPCOST;
            mcv.CurrentMaxMp = _charaData_ORG.Mp;
            mcv.SEQ = ml.UID;
            mcv.UID = ml.UID;
            mcv.SortingOder = gameObject.GetComponent<Canvas>().sortingOrder;
            mcv.magicSlotData = ml;
            magicViewDatas.Add(mcv);
            mcv.NewFlg = ml.NewFlg;
            // The new flag is copied to the view and then cleared on the slot itself, so a card is
            // marked new only the first time it is listed.
            ml.NewFlg = false;
        });

        bool flg = false;
        if(_restViewData.PARENTSCREEN == COMDATA.ESCREEN.CHARASELECT)
        {
            flg = true;
        }
        _MagicList.GetComponent<MagicListManager>().Init(magicViewDatas, _charaData_ORG, _panelBook, COMDATA.EBOOKPOS.LEFT, charaselect: flg, COMDATA.ESCREEN.REST, gameObject);

        List<GameObject> gameObjects = new List<GameObject>();
        foreach (GameObject m in _MagicList.GetComponent<MagicListManager>().GetIcons())
        {
            gameObjects.Add(m);
        }
        foreach (GameObject m in _deckBonusIcons)
        {
            gameObjects.Add(m);
        }
        gameObjects.Select(GetButton).SetGridNavigationSideToSide(4);
    }

    /// <summary>
    /// Same as SetMagicList but built from the temporary battle deck. Any card whose UID and magic
    /// ID are not both found in CurrentDeck is shown disabled, and the dark card overlay and battle
    /// deck text are shown.
    /// </summary>
    public void SetMagicListBattle()
    {
        List<MagicCommandManager.MagicViewData> magicViewDatas = new List<MagicCommandManager.MagicViewData>();

        foreach (MAGIC.MagicSlotData ml in _charaData_ORG.PlayerData.TmpDeck)
        {
            var mcv = new MagicCommandManager.MagicViewData();
            var mg = _magicMaster.MAGICs.Find(mg => mg.ID == ml.EMAGICID).CloneMagic(ml.ExMagic, ml.ex);
            mcv.MagicPosition = COMDATA.COMMANDID.NONE;
            mcv.Magic = mg;
            mcv.Value = UtilityManager.Ins.CalcPower(new CalcDamageData
            {
                charaData = _charaData_ORG,
                magicdata = mg,
                exvalue = ml.Value,
                MpCost = _charaData_ORG.Mp,
                exMagic = ml.ExMagic,
            });
            mcv.Cost = mg.MPCOST;
            mcv.CurrentMaxMp = _charaData_ORG.Mp;
            mcv.SEQ = ml.UID;
            mcv.UID = ml.UID;
            mcv.SortingOder = gameObject.GetComponent<Canvas>().sortingOrder;
            mcv.magicSlotData = ml;
            magicViewDatas.Add(mcv);
            mcv.NewFlg = ml.NewFlg;
            ml.NewFlg = false;
        }
        bool flg = false;
        if (_restViewData.PARENTSCREEN == COMDATA.ESCREEN.CHARASELECT)
        {
            flg = true;
        }
        _MagicList.GetComponent<MagicListManager>().Init(magicViewDatas, _charaData_ORG, _panelBook, COMDATA.EBOOKPOS.LEFT, charaselect: flg, COMDATA.ESCREEN.REST, gameObject);
        foreach (GameObject m in _MagicList.GetComponent<MagicListManager>().GetIcons())
        {
            var cmots = m.GetComponent<MagicCommandManager>().ViewData;
            if (_charaData_ORG.PlayerData.CurrentDeck.FindIndex(c => c.UID == cmots.UID && c.EMAGICID == cmots.Magic.ID) == -1)
            {
                m.GetComponent<MagicCommandManager>().SetMagicIconDisable();
            }
        }
        List<GameObject> gameObjects = new List<GameObject>();
        foreach (GameObject m in _MagicList.GetComponent<MagicListManager>().GetIcons())
        {
            gameObjects.Add(m);
        }
        foreach (GameObject m in _deckBonusIcons)
        {
            gameObjects.Add(m);
        }
        gameObjects.Select(GetButton).SetGridNavigationSideToSide(4);
        _darkCard.SetActive(true);

        _textBattlDeck.SetActive(true);
        _textBattlDeck.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CARD_DARK);
    }


    /// <summary>
    /// Highlights the commands affected by abi and, on request, the HP or MP display of the shown
    /// character. The status prefab list is indexed by the character's SEQ, and it has to have been
    /// filled by SetBDUI first.
    /// </summary>
    public void UpdateMagicList(bool hp, bool mp, ABILITY.Ability abi)
    {
        _MagicList.GetComponent<MagicListManager>().GlowCommand(abi);

        if (hp)
        {
            _bDUIStatusPrefabs[_charaData_ORG.SEQ].GetComponent<BDUIStatusManager>().GlowHp();
        }

        if (mp)
        {
            _bDUIStatusPrefabs[_charaData_ORG.SEQ].GetComponent<BDUIStatusManager>().GlowMp();
        }
    }

    /// <summary>
    /// Builds the ability matrix hidden (alpha 0); SetFade shows it once the fade ends. Navigation
    /// is five icons per row.
    /// </summary>
    void SetAbilityMatrix()
    {

        _abilityMatrix.GetComponent<CanvasGroup>().alpha = 0;
        _abilityMatrix.GetComponent<AbilityMatrixManager>().Init(_charaData_ORG, gameObject, _restViewData.ViewMode, _restViewData.sale);

        _abilityMatrix.GetComponent<AbilityMatrixManager>().GetIcons().Select(GetButton).SetGridNavigationSideToSide(5);
    }


    /// <summary>
    /// Sets the page shortcuts only when there is more than one character. Previous is left out on
    /// page 0 and next on the last page; example: three characters on page 0 show only next. A
    /// bookshelf parent gets the book wording.
    /// </summary>
    void UpdatePaginationButton()
    {
        if (_restViewData.CharaDatas.Count != 1)
        {
            if (_restViewData.PARENTSCREEN != COMDATA.ESCREEN.BOOKSHELF)
            {
                if (_currentPage != 0)
                {
                    ShortCutUIManager.Ins.SetConsole(_prevCharaButton
                                , ESHORTCUTLAYOUT.TOP_L
                                , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_PREVIOUSPAGE.ToString())
                                , onTouch: () => NextChara(false));
                }

                if (_currentPage != _pageMaxNum)
                {
                    ShortCutUIManager.Ins.SetConsole(_nextCharaButton
                                , ESHORTCUTLAYOUT.TOP_R
                                , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NEXTPAGE.ToString())
                                , onTouch: () => NextChara(true));
                }

            }
            else
            {
                if (_currentPage != 0)
                {
                    ShortCutUIManager.Ins.SetConsole(_prevCharaButton
                                , ESHORTCUTLAYOUT.TOP_L
                                , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_PREVIOUSPAGE_BOOK.ToString())
                                , onTouch: () => NextChara(false));
                }

                if (_currentPage != _pageMaxNum)
                {
                    ShortCutUIManager.Ins.SetConsole(_nextCharaButton
                                , ESHORTCUTLAYOUT.TOP_R
                                , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NEXTPAGE_BOOK.ToString())
                                , onTouch: () => NextChara(true));
                }
            }
            ShortCutUIManager.Ins.SetRestNP(true);

        }

    }

    /// <summary>
    /// Resets and rebuilds both panels for the shown character: disposes hold subscriptions and the
    /// matrix's own disposables, hides the page and rest controls, builds the magic list by the
    /// Battle flag, rebuilds the matrix, then starts the fade that shows it.
    /// </summary>
    void OpenStatus()
    {
        foreach (var d in _disposables)
        {
            d.Dispose();
        }

        _abilityMatrix.GetComponent<AbilityMatrixManager>().ClearDispose();



        _buttonStatusTab.GetComponent<UnityEngine.UI.Image>().maskable = false;
        _buttonAbilityTab.GetComponent<UnityEngine.UI.Image>().maskable = true;


        _buttonRest.SetActive(false);
        _buttonClose.SetActive(true);
        _buttonCommit.SetActive(false);

        _buttonNextPage.SetActive(false);
        _buttonPreviousPage.SetActive(false);
        _textAbilityPage.SetActive(false);

        _panelAbility.SetActive(false);
        _panelStatus.SetActive(false);
        _panelStatusLeft.SetActive(true);


        _MagicList.SetActive(true);
        _abilityMatrix.SetActive(true);

        if( _restViewData.Battle)
        {
            SetMagicListBattle();
        }
        else
        {
            SetMagicList();
        }
        SetAbilityMatrix();


        SetFade();

        AudioManager.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, true);
    }
    /// <summary>
    /// Fades the fade panel from 0 to 1 over FadeTime; the ability matrix becomes visible only when
    /// that tween completes.
    /// </summary>
    private void SetFade()
    {
        _fadePanel.GetComponent<CanvasGroup>().alpha = 0;
        _fadePanel.GetComponent<CanvasGroup>().DOFade(1.0f, _restVariable.FadeTime).SetEase(Ease.OutCubic).OnComplete(() => ShowAbilityMatrix());
    }
    void ShowAbilityMatrix()
    {
        _abilityMatrix.GetComponent<CanvasGroup>().alpha = 1;
    }
    void SetText()
    {
        _textButtonStatusTab.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_STATUS);
        _textButtonAbilityTab.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ABIRITY);

        _textButtonClose.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RETURN);
        _textButtonRest.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RESET);
        _textButtonCommit.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_STATUS_COMMIT);
        _textButtonNextPage.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NEXTPAGE);
        _textPreviousPage.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_PREVIOUSPAGE);
    }

    /// <summary>
    /// Closes the screen in a set order: dispose holds, run and drop the tutorial callback, restore
    /// depth and every shared status panel, hide the lacrima object in edit and sale modes, fire
    /// and clear EndEvent, clear shortcuts, fire EndEvent_UI, then close.
    /// </summary>
    public void CloseScreen()
    {
        foreach (var d in _disposables)
        {
            d.Dispose();
        }
        Debug.Log("==> CloseScreen");
        _tutorialClose?.Invoke();
        GameManager.Ins.SwithcDepth(false);

        AudioManager.Ins.PlaySE(AUDIO.ESE.CANCEL, true);
        ShowBDUICharaStatsuRest();

        switch (_restViewData.ViewMode)
        {
            case EVIEW_MODE.EDITMODE:
            case EVIEW_MODE.SALEMODE:
                // In these modes SetBDUI turned the lacrima object on, so it is turned off again
                // here.
                _lacrimaObject.SetActive(false);

                break;
        }
        if (_unityEvent != null)
        {
            _unityEvent.Invoke();
            _unityEvent.RemoveAllListeners();
        }
        ShortCutUIManager.Ins.ClearShortCut();
        // EndEvent_UI runs after ClearShortCut, so its listeners can set the next screen's
        // shortcuts without them being wiped.
        if (_unityEvent_UI != null)
        {
            _unityEvent_UI.Invoke();
        }
        ShortCutUIManager.Ins.SetRestNP(false);


        GameManager.Ins.CloseRestScreen();
    }

    /// <summary>
    /// Queues the dungeon tutorials 007 and 010 that the player has not yet seen; 010 is added only
    /// when CheckEventSkill passes for the shown character. The first one queued is opened. Nothing
    /// happens when both have been seen, when there is no dungeon screen, or during the tutorial.
    /// Example: 007 seen and 010 eligible opens 010 and queues only it.
    /// </summary>
    private void CheckTutorial()
    {
        if (UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_DUNGEON_007) && UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_DUNGEON_010))
            return;

        if (GameManager.Ins.GetScreenDungeon() == null)
            return;

        List<TUT.TUTORIALID> pushtut = new List<TUT.TUTORIALID>();


        if (!UtilityManager.Ins.IsTutorial())
        {
            TUT.TUTORIALID tutorial = TUT.TUTORIALID.TR_NONE;
            if (!UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_DUNGEON_007))
            {
                tutorial = TUT.TUTORIALID.TR_DUNGEON_007;
                pushtut.Add(TUT.TUTORIALID.TR_DUNGEON_007);
            }
            if (!UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_DUNGEON_010))
            {
                if (UtilityManager.Ins.CheckEventSkill(_charaData_ORG))
                {
                    if (tutorial == TUT.TUTORIALID.TR_NONE)
                    {
                        tutorial = TUT.TUTORIALID.TR_DUNGEON_010;
                    }
                    pushtut.Add(TUT.TUTORIALID.TR_DUNGEON_010);
                }

            }



            if (tutorial != TUT.TUTORIALID.TR_NONE)
            {
                if (pushtut.Count > 0)
                {
                    UtilityManager.Ins.AddTutorial(pushtut);
                }
                OpenTutorial(tutorial);
            }

        }
    }



    /// <summary>
    /// Opens a tutorial over the screen: hides the character status, remembers the selected UI
    /// object, locks interaction, and sets CloseTutorial as the close callback.
    /// </summary>
    private void OpenTutorial(TUT.TUTORIALID tUTORIALID)
    {
        AudioManager.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN);
        UtilityManager.Ins.AwayPointer();
        UtilityManager.Ins.DelDescriptionBoard();
        ShortCutUIManager.Ins.ClearShortCut();
        GameManager.Ins.GetScreenBDUI().GetComponent<BDUIManager>().GetUIObject(EUIOBJ.CHARASTATUS).SetActive(false);

        _prevSelectedObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        gameObject.GetComponent<CanvasGroup>().interactable = false;
        UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();
        unityEvent.AddListener(() => CloseTutorial());
        UtilityManager.Ins.OpenTutorial(tUTORIALID, unityEvent);

    }

    /// <summary>
    /// Reverses OpenTutorial, selects the remembered object again if there was one, and rebuilds
    /// the default shortcut bar.
    /// </summary>
    private void CloseTutorial()
    {
        AudioManager.Ins.PlaySE(AUDIO.ESE.BOOK_CLOSE);
        UtilityManager.Ins.AwayPointer();
        GameManager.Ins.GetScreenBDUI().GetComponent<BDUIManager>().GetUIObject(EUIOBJ.CHARASTATUS).SetActive(true);
        gameObject.GetComponent<CanvasGroup>().interactable = true;


        if (_prevSelectedObj != null)
        {
            AudioManager.Ins.SetCancelSE(AUDIO.ESE.SELECT);
            _prevSelectedObj.GetComponent<UnityEngine.UI.Button>().Select();
        }

        SetShortCut();

    }
    #region チュートリアル

    /// <summary>
    /// Null-safe CanvasGroup lookup; callers set properties on the result straight away, so the
    /// object has to carry a CanvasGroup.
    /// </summary>
    CanvasGroup GetCanvasGroup(GameObject @object)
    {
        return @object?.GetComponent<CanvasGroup>();
    }
    /// <summary>
    /// Enables the sub canvas, locks the screen buttons and magic list, and clears navigation on
    /// the matrix icons so directional input cannot move the selection during the cut scene.
    /// </summary>
    private void Tutorial_Open()
    {
        GetCanvasGroup(GameManager.Ins.GetSubCanvas()).interactable = true;
        GetCanvasGroup(GameManager.Ins.GetSubCanvas()).blocksRaycasts = true;

        TutorialCleanNavi(false);
        _abilityMatrix.GetComponent<AbilityMatrixManager>().GetIcons().Select(GetButton).SetCleanNavigation();
    }

    /// <summary>
    /// false makes the close, focus and page buttons and the magic list non-interactive; true turns
    /// them back on.
    /// </summary>
    void TutorialCleanNavi(bool Flg)
    {
        GetButton(_buttonClose).interactable = Flg;
        GetButton(_buttonFocusAbility).interactable = Flg;
        GetButton(_buttonFocusMagic).interactable = Flg;
        GetButton(_buttonNextPage).interactable = Flg;
        GetButton(_buttonPreviousPage).interactable = Flg;
        GetCanvasGroup(_MagicList).blocksRaycasts = Flg;
        GetCanvasGroup(_MagicList).interactable = Flg;


    }

    UnityEngine.Events.UnityEvent _tutorial_Step03;
    public void Tutorial_Step03(UnityEngine.Events.UnityEvent @event)
    {
        _tutorial_Step03 = @event;
        GetCanvasGroup(GameManager.Ins.GetSubCanvas()).interactable = true;
        GetCanvasGroup(GameManager.Ins.GetSubCanvas()).blocksRaycasts = true;

        TutorialCleanNavi(false);
        _abilityMatrix.GetComponent<AbilityMatrixManager>().GetIcons().Select(GetButton).SetCleanNavigation();
        var Icons = _abilityMatrix.GetComponent<AbilityMatrixManager>().GetIcons();
        foreach (var d in Icons)
        {
            GetCanvasGroup(d).blocksRaycasts = false;
            GetCanvasGroup(d).interactable = false;

        }
        GetCanvasGroup(Icons[7]).blocksRaycasts = true;
        GetCanvasGroup(Icons[7]).interactable = true;



        _abilityMatrix.GetComponent<AbilityMatrixManager>().GetIcons().Select(GetButton).SetCleanNavigation();


        GetButton(Icons[7]).Select();
        Icons[7].GetComponent<CustomButton>().RemoveAllListenerOnSelect();
        var bc = Icons[7].GetComponent<ButtonIndicatorControllerCustomClick>();
        bc.Init(Icons[7]);
        bc.RegisterHoldAction(() =>
        {
            _abilityMatrix.GetComponent<AbilityMatrixManager>().TouchCommit(Icons[7]);
        },
        false);

        bc.elapsed.Subscribe(x =>
        {
            var hold = Icons[7].gameObject.GetComponent<ABILITYICON.AbilityIconManager>().GetProgressImage();
            hold.fillAmount = x / bc.holdTime;

            if (hold.fillAmount != 1)
            {
                Common.VibrationManager.Ins.StartVibration(AudioManager.EVIBERATION.SUPER_LOW.ToString());

            }
            if (hold.fillAmount == 1)
            {
                _tutorial_Step03.Invoke();
                Common.VibrationManager.Ins.StopVibration();

                hold.DOFade(0, 0.2f).SetEase(Ease.OutBack);
            }

        });

        Step03ShortCut(Icons[7].GetComponent<ABILITYICON.AbilityIconManager>().GetAbiIndicatorHold());



    }

    /// <summary>
    /// Sets up the release shortcut as the only shortcut and mirrors abihold's timer onto its fill;
    /// at full it plays the punch and fade and invokes the step-3 event.
    /// </summary>
    void Step03ShortCut(ButtonIndicatorHoldController abihold)
    {
        ShortCutUIManager.Ins.ClearShortCut();

        _shortcutHoldButton = ShortCutUIManager.Ins.SetConsole(_buttonGetAbi
                                                    , ESHORTCUTLAYOUT.BOTTOM_R
                                                    , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_RELEASE.ToString())
                                                    , _is_K_B_M: true
                                                    , _is_UI: true
                                                    , _is_H_L: false);
        if (abihold != null)
        {
            abihold.Init(_shortcutHoldButton);

            abihold.elapsed.Subscribe(x =>
            {
                if (_shortcutHoldButton != null)
                {
                    var hold = _shortcutHoldButton.GetComponent<ShortCutIconManager>().ProgressImage.GetComponent<UnityEngine.UI.Image>();
                    hold.fillAmount = x / abihold.holdTime;
                    if (hold.fillAmount == 1)
                    {
                        _shortcutHoldButton.GetComponent<ShortCutIconManager>().ProgressImage.transform.DOPunchScale(new Vector3(1.2f, 1.2f), 0.2f, 10).SetEase(Ease.OutBack);
                        _shortcutHoldButton.GetComponent<ShortCutIconManager>().ProgressImage.DOFade(0, 0.2f).SetEase(Ease.OutBack);

                        _tutorial_Step03?.Invoke();
                    }

                }
            });
        }
    }



    /// <summary>
    /// Re-enables the sub canvas and restores the default shortcut bar.
    /// </summary>
    public void Tutorial_Step04(UnityEngine.Events.UnityEvent @event)
    {
        GetCanvasGroup(GameManager.Ins.GetSubCanvas()).interactable = true;
        GetCanvasGroup(GameManager.Ins.GetSubCanvas()).blocksRaycasts = true;

        SetShortCut();
    }

    public void Tutorial_Step04(System.Action @event)
    {
        GetCanvasGroup(GameManager.Ins.GetSubCanvas()).interactable = true;
        GetCanvasGroup(GameManager.Ins.GetSubCanvas()).blocksRaycasts = true;


        ShortCutUIManager.Ins.ClearShortCut();
        ShortCutUIManager.Ins.SetConsole(_buttonClose
                                                    , ESHORTCUTLAYOUT.BOTTOM_R
                                                    , UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString())
                                                    , onTouch: () => CloseScreen());

        _tutorialClose = () => TutorialCloseAction(@event);

    }
    #endregion

    /// <summary>
    /// Clears the stored callback before running action, so a second CloseScreen does not run it
    /// again.
    /// </summary>
    private void TutorialCloseAction(System.Action action)
    {
        _tutorialClose = null;
        action();
    }

    #region

    public void Tutorial_SetBookClose(System.Action @event)
    {
        GetCanvasGroup(GameManager.Ins.GetSubCanvas()).interactable = true;
        GetCanvasGroup(GameManager.Ins.GetSubCanvas()).blocksRaycasts = true;

        SetShortCut();
        TutorialCleanNavi(true);

        GetButton(_buttonFocusAbility).interactable = false;
        foreach (var d in _abilityMatrix.GetComponent<AbilityMatrixManager>().GetIcons())
        {
            GetCanvasGroup(d).blocksRaycasts = false;
            GetCanvasGroup(d).interactable = false;

        }
        _tutorialClose = () => TutorialCloseAction(@event);
    }
    #endregion

    /// <summary>
    /// Six stat counters; Init sets them all back to zero.
    /// </summary>
    public class StatusUpValue
    {
        public int Hp;
        public int Mp;
        public int Atk;
        public int Def;
        public int Spd;
        public int Luc;
        public void Init()
        {
            Hp = 0;
            Mp = 0;
            Atk = 0;
            Def = 0;
            Spd = 0;
            Luc = 0;
        }
    }

    /// <summary>
    /// Copy of the view data's EndEvent_UI, invoked by CloseScreen.
    /// </summary>
    UnityEngine.Events.UnityEvent _unityEvent_UI;

    /// <summary>
    /// Current release hold shortcut, made by SetShortCut or Step03ShortCut; the hold subscriptions
    /// read it on every tick.
    /// </summary>
    GameObject _shortcutHoldButton;
}
