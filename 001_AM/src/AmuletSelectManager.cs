/*
 * Shows the amulet picker for one equipment slot and equips or removes the amulet the player
 * confirms. Initialized takes the request object, sets up the shortcut buttons, and rebuilds the
 * icon grid in AmuletViewInit. The grid always starts with a "none" entry and then lists amulets
 * chosen by mode: special dungeon, lost amulet, or normal. Selecting an icon records it in
 * SelectedAmulet and shows its description board. TouchCommit or LongTouchCansel then writes the
 * choice to CharaSelectManager's slot. CloseScreen runs the caller's EndEvent and asks GameManager
 * to close the screen.
 */
using System.Linq;
using DBOARD;
using COMDATA;
using CALBETEC.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using AUDIO;
using ABILITY;
using AMULET;
using CHAR;
using System.Collections.Generic;
using AMURETICON;
using System;
using SYS;
using TMPro;
using UnityEngine.Events;
using CALBETEC;
using DG.Tweening;

public class AmuletSelectManager : SingletonMonoBehaviour<AmuletSelectManager>
{
    /// <summary>
    /// The "none" icon that AmuletViewInit always creates first. TouchCommit compares
    /// SelectedAmulet against it to turn a confirm into an unequip.
    /// </summary>
    private GameObject _canselObj = null;
    [SerializeField]
    private GameObject _imageBackGround;
    [SerializeField]
    private GameObject _audioSE;
    [SerializeField]
    private GameObject _buttonBack;
    [SerializeField]
    private GameObject _textTitleRight;
    [SerializeField]
    private GameObject _buttonSubmit;
    [SerializeField]
    private GameObject _textTitle;
    [SerializeField]
    private GameObject _amluletScrollView;
    [SerializeField]
    private GameObject _amluletScrollContent;
    [SerializeField]
    private GameObject _scrollbarVertical;
    [SerializeField]
    private GameObject _amuletIconPrefab;
    [SerializeField]
    private GameObject _descriptionFukidashiPrefab;
    [SerializeField]
    private GameObject _descriptionBoardPrefab;
    [SerializeField]
    private GameObject _selectIconPrefab;
    [SerializeField]
    private GameObject _buttonFilter;
    [SerializeField]
    private GameObject _bgSpdungeonLabel;
    [SerializeField]
    private GameObject _bgSpdungeonBG;
    [SerializeField]
    private GameObject _bgSpdungeonBGLine;

    GameManager _gameManager;
    SaveData _savedata;

    UtilityManager _utilityManager;
    CharaData _charaData;
    MemoryLacryma _memoryLacryma;
    /// <summary>
    ///   マスタ参照
    /// </summary>
    private SYS.SystemVariableMaster _systemVariable;
    GameObject _restManager;
    GameObject _descriptionFukidashi;
    GameObject _selectIcon;
    AmuletSelectManager_In _amuletSelectManager_In;
    /// <summary>
    /// Icons currently in the grid. Index 0 is always _canselObj after AmuletViewInit, so
    /// ButtonSetting skips it and Initialized falls back to it.
    /// </summary>
    List<GameObject> _amuletIcons = new List<GameObject>();
    bool boxFlag = true;
    /// <summary>
    ///   選ばれているアミュレット
    /// </summary>
    public GameObject SelectedAmulet { get; set; }

    Tweener _selectIconTweener;

    void Awake()
    {
        // Both values are read from the GameManager singleton in Awake, so GameManager must
        // already exist when this component wakes.
        _savedata = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        _systemVariable = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster;
    }

    /// <summary>
    ///  ショートカット設定
    /// </summary>
    private void SetShourtCut()
    {
        // The label names the action the button will perform: while the filter is on, the button
        // shows the FILTER_OFF key, and the reverse.
        var stf = "";
        if (_savedata.ScreenData.ScreenAmuletSelected.SelectedFilter)
        {
            stf = ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_FILTER_OFF.ToString();
        }
        else
        {
            stf = ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_FILTER_ON.ToString();
        }

        // リセット
        ShortCutUIManager.Ins.ClearShortCut();
        // キャンセル系
        ShortCutUIManager.Ins.SetConsole(_buttonBack, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1, () => { TouchReturn(); });
        // 決定系
        ShortCutUIManager.Ins.SetConsole(_buttonSubmit, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SET.ToString()), false, false, "", false, false, false, 1, () => { TouchCommit(); });

        // Reads the request object, so Initialized must assign _amuletSelectManager_In before
        // calling this. In special-dungeon mode the filter button is hidden and no filter shortcut
        // is registered.
        if (_amuletSelectManager_In.Spflg)
        {
            _buttonFilter.SetActive(false);
        }
        else
        {
            // フィルターボタン
            ShortCutUIManager.Ins.SetConsole(_buttonFilter, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, stf), false, false, "", false, false, false, 1, () => { TouchFilterButton(); });
        }
    }

    /// <summary>
    ///   Initialized
    /// </summary>
    public void Initialized(AmuletSelectManager_In amuletSelectManager_In)
    {
        // Order matters here: the request is stored first because SetShourtCut and AmuletViewInit
        // both read it, and the icons must exist before one of them can be selected.
        _amuletSelectManager_In = amuletSelectManager_In;
        SetShourtCut();
        AmuletViewInit();

        // The cancel sound is set to the select sound, so the Select calls below play that sound.
        AudioManager.Ins.SetCancelSE(ESE.SELECT);
        if (amuletSelectManager_In.AmuletID == EAMULETID.AM_NONE)
        {
            // 「無し」を選択
            _amuletIcons[0].GetComponent<Button>().Select();
        }
        else
        {

            var selectflg = false;
            // ForEach does not stop at the first match, so if several icons shared the requested
            // ID, the last one selected would keep focus.
            _amuletIcons.ForEach(ai =>
            {
                if (ai.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.ID == amuletSelectManager_In.AmuletID)
                {
                    ai.GetComponent<Button>().Select();
                    selectflg = true;
                }
            });
            // 万が一の時「無し」を選択
            if (selectflg == false)
                _amuletIcons[0].GetComponent<Button>().Select();
        }

        SetText();
    }
    /// <summary>
    /// Picks the title from the mode flags. Spflg is checked before LostFlg, so a request with both
    /// flags set gets the special-dungeon title.
    /// </summary>
    void SetText()
    {
        // SPダンジョンのアミュレット選択?
        if (_amuletSelectManager_In.Spflg)
        {
            _textTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EN_DUNGEON_SELECT_TITLE);
        }
        else
        {
            // ロストアミュレットのスロット選択?
            if (_amuletSelectManager_In.LostFlg)
            {
                _textTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOSTAMULET_SELECT);
            }
            else
            {
                _textTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULETSELECT_LIST_TITLE);
            }

        }
    }

    /// <summary>
    ///   アビリティ抽出ボタンのイベント
    /// </summary>
    void TouchFilterButton()
    {
        AudioManager.Ins.PlaySE(ESE.OK, false);

        Debug.Log("Filter設定" + _savedata.ScreenData.ScreenAmuletSelected.SelectedFilter);
        // The flag lives in save data, so the filter state carries over to the next time the
        // screen opens.
        _savedata.ScreenData.ScreenAmuletSelected.SelectedFilter = !_savedata.ScreenData.ScreenAmuletSelected.SelectedFilter;

        SetShourtCut();
        // The shortcut label and the icon list are both rebuilt so they match the new filter
        // state. Focus then goes to index 0, the "none" icon.
        AmuletViewInit();
        // After AmuletViewInit the list holds at least the "none" icon, so this check does not
        // fail on the first element.
        if (_amuletIcons.Count != 0)
        {
            AudioManager.Ins.SetCancelSE(ESE.SELECT);
            GetButton(_amuletIcons[0]).Select();
        }
    }

    /// <summary>
    ///   アミュレットを表示する
    /// </summary>
    void AmuletViewInit()
    {
        // Tears down icons from any earlier build. Unity's Destroy takes effect at the end of the
        // frame, but the list is cleared at once, so later lookups only see the new icons.
        _amuletIcons.ForEach(ai =>
        {
            Destroy(ai);
        });
        _amuletIcons.Clear();

        _canselObj = Instantiate(_amuletIconPrefab);
        _canselObj.transform.SetParent(_amluletScrollContent.transform);
        _amuletIcons.Add(_canselObj);

        // No = -1 and a blank Amulet mark this entry as "none"; the real amulets below are
        // numbered from 0.
        AmuletIconViewData cuiv = new AmuletIconViewData()
        {
            No = -1,
            AmuletData = new Amulet(),
            eVIEW_MODE = _amuletSelectManager_In.eVIEW_MODE,
        };
        // A click and a selection both route to TouchCansel, so merely moving focus onto "none"
        // already sets it as SelectedAmulet.
        _canselObj.GetComponent<Button>().RemoveAllAndAddListener(() => TouchCansel(_canselObj));
        _canselObj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => TouchCansel(_canselObj));
        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(_canselObj, (_) => TouchTarget(_canselObj));
        _canselObj.transform.SetParent(_amluletScrollContent.transform);
        _canselObj.transform.localScale = new Vector3(1, 1, 1);
        _canselObj.GetComponent<AmuletIconManager>().CanselInit(cuiv);
        _canselObj.GetComponent<AmuletIconManager>().OpendView();
        // A copy of the save's acquired list is used in the Contains checks below.
        var AcquiredAmulets = new List<EAMULETID>(_savedata.AcquiredAmulets);
        List<EAMULETID> lea = new List<EAMULETID>();

        int no = 0;

        // Builds the candidate ID list by mode. Special dungeon lists amulets with ENFLG set,
        // ordered by ID, minus the four IDs in the switch. Lost mode lists acquired amulets with
        // LOSTFLG, ordered by character. Normal mode lists acquired amulets without LOSTFLG, also
        // ordered by character.
        if (_amuletSelectManager_In.Spflg)
        {
            foreach (var amu in
                        SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets
                        .Where(amu => amu.ENFLG)
                        .OrderBy(amu => (int)amu.ID)
                        .ToList())
            {
                switch (amu.ID)
                {
                    case EAMULETID.AM_FUTURE_M21:
                    case EAMULETID.AM_FUTURE_M22:
                    case EAMULETID.AM_FUTURE_M28:
                    case EAMULETID.AM_FUTURE_M43:
                        break;
                    default:
                        lea.Add(amu.ID);
                        break;
                }
            }
        }
        else if (_amuletSelectManager_In.LostFlg)
        {
            foreach (var amu in
                       SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets
                       .Where(amu => AcquiredAmulets.Contains(amu.ID) && amu.LOSTFLG)
                       .OrderBy(amu => (int)amu.eCHARAID)
                       .ToList())
            {
                lea.Add(amu.ID);
            }
        }
        else
        {
            foreach (var amu in
                        SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets
                        .Where(amu => AcquiredAmulets.Contains(amu.ID) && !amu.LOSTFLG)
                        .OrderBy(amu => (int)amu.eCHARAID)
                        .ToList())
            {
                lea.Add(amu.ID);
            }
        }
        // The candidates are checked again against the flags. Special-dungeon mode needs ENFLG,
        // and other modes drop ENFLG amulets. Lost mode needs LOSTFLG, and other modes drop
        // LOSTFLG amulets. So a special-dungeon amulet that also has LOSTFLG is dropped unless
        // LostFlg is set too.
        foreach (var a in lea)
        {

            Amulet amuletData = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(amu => amu.ID == a);

            if (_amuletSelectManager_In.Spflg)
            {
                // SPダンジョンアミュレットの場合、有効化されているものだけ表示
                if (!amuletData.ENFLG)
                {
                    continue;
                }
            }
            else
            {
                // 非表示
                if (amuletData.ENFLG)
                {
                    continue;
                }
            }
            // ロストアミュレットの選択
            if (_amuletSelectManager_In.LostFlg)
            {
                if (!amuletData.LOSTFLG)
                {
                    continue;
                }
            }
            else
            {
                // ロストアミュレットは表示しない
                if (amuletData.LOSTFLG)
                {
                    continue;
                }
            }

            // フィルタがONかつ、キャラアミュレット意外(今使っているキャラのアミュレット以外）
            if ((_savedata.ScreenData.ScreenAmuletSelected.SelectedFilter) &&
                _amuletSelectManager_In.SelectedCharaDatas.Count != 0 &&
                !_amuletSelectManager_In.Spflg &&
                (_amuletSelectManager_In.eCHARAID != amuletData.eCHARAID) &&
                (amuletData.eCHARAID != ECHARAID.CH_None))
            {
                Debug.Log("フィルタにより除外" + amuletData.ID);
                continue;
            }


            GameObject obj = Instantiate(_amuletIconPrefab);
            _amuletIcons.Add(obj);
            obj.transform.SetParent(_amluletScrollContent.transform);
            obj.transform.localScale = new Vector3(1, 1, 1);
            AmuletIconViewData auiv = new AmuletIconViewData()
            {
                No = no,
                eVIEW_MODE = _amuletSelectManager_In.eVIEW_MODE,
                AmuletData = amuletData,
                sorting = false,
                OnMouseEvent = new UnityEvent()
            };
            // Hovering the icon with the mouse shows its description through Touch.
            auiv.OnMouseEvent.AddListener(() => Touch(obj));
            auiv.amount = 0;
            obj.GetComponent<AmuletIconManager>().Init(auiv);
            no++;
        }
        // Listeners and open or closed views are assigned after every icon exists, because
        // ButtonSetting also walks the whole list to place stars.
        ButtonSetting();

        _amuletIcons.Select(GetButton).SetCleanNavigation();

        // 横並びのフラッシュナビゲーション
        _amuletIcons.Select(GetButton).SetGridNavigationSideToSide(15, SelectableUtility.SelectionWrapMode.Repeat);

        // もし、SPダンジョンのアミュレット選択の場合、アミュレットの配置を変える。
        if (_amuletSelectManager_In.Spflg)
        {
            // Special-dungeon mode reshapes the grid: 140 units of top padding, vertical fill
            // order and centered children. The background and label take the special-dungeon
            // colors from the system master.
            _amluletScrollContent.GetComponent<GridLayoutGroup>().padding.top = 140;
            _amluletScrollContent.GetComponent<GridLayoutGroup>().startAxis = GridLayoutGroup.Axis.Vertical;
            _amluletScrollContent.GetComponent<GridLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;

            _bgSpdungeonBG.GetComponent<Image>().color = _systemVariable.SystemColor.SystemColorSpdungeonBackGround;
            _bgSpdungeonLabel.GetComponent<Image>().color = _systemVariable.SystemColor.SystemColorSpdungeonLabel;
        }
    }

    /// <summary>
    ///   Select
    /// </summary>
    private void TouchTarget(GameObject obj)
    {
        // Hovering with the pointer moves focus to the icon, which fires the select listeners that
        // ButtonSetting registered.
        GetButton(obj).Select();
    }

    /// <summary>
    ///   ボタンに動作を登録
    /// </summary>
    public void ButtonSetting()
    {
        var count = 0;
        foreach (var obj in _amuletIcons)
        {
            // Index 0 is the "none" icon; its listeners were already set in AmuletViewInit.
            if (count == 0)
            {
                count++;
                continue;
            }
            // SPダンジョンアミュレット選択中の場合
            if (_amuletSelectManager_In.SelectedCharaDatas.Count == 0)
            {
                //パーティが選ばれていない
                GetButton(obj).RemoveAllAndAddListener(() => TouchCommit());
                obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => Touch(obj));
                SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(obj, (_) => TouchTarget(obj));
                obj.GetComponent<AmuletIconManager>().OpendView();
            }
            else
            {
                CHAR.ECHARAID eCHARAID = _amuletSelectManager_In.SelectedCharaDatas[0].PlayerData.eCHARAID;
                Amulet amuletData = obj.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData;
                // An amulet can be equipped when it belongs to the first selected character or to
                // no character. Even then, it stays closed when eCHARAID_OUT names that character.
                if (eCHARAID == amuletData.eCHARAID || (amuletData.eCHARAID == ECHARAID.CH_None))
                {
                    //パーティが選ばれている状態なので装備可能
                    //イベントの無いアミュレット
                    //切り替え不可
                    if (eCHARAID == amuletData.eCHARAID_OUT)
                    {
                        // Closed icons lose their click listeners but keep the select listener, so
                        // their description can still be read.
                        obj.GetComponent<AmuletIconManager>().ClosedView();
                        obj.GetComponent<Button>().onClick.RemoveAllListeners();
                        obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => Touch(obj));
                        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(obj, (_) => TouchTarget(obj));
                    }
                    else
                    {
                        obj.GetComponent<AmuletIconManager>().OpendView();
                        obj.GetComponent<Button>().RemoveAllAndAddListener(() => TouchCommit());
                        obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => Touch(obj));
                        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(obj, (_) => TouchTarget(obj));
                    }
                }
                else
                {
                    //切り替え不可
                    obj.GetComponent<AmuletIconManager>().ClosedView();
                    obj.GetComponent<Button>().onClick.RemoveAllListeners();
                    obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => Touch(obj));
                    SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(obj, (_) => TouchTarget(obj));
                }
            }
            obj.GetComponent<AmuletIconManager>().ClearStar();
            count++;
        }

        // Puts a star on each icon whose amulet sits in one of CharaSelectManager's slots. Count
        // is checked first so Find is only called when a match exists.
        foreach (var amulet in SingletonMonoBehaviour<CharaSelectManager>.Ins.AmuletSlots)
        {
            if (_amuletIcons.Count(obj => obj.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.ID == amulet.eAMULETID) > 0)
            {
                _amuletIcons.Find(obj => obj.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.ID == amulet.eAMULETID).GetComponent<AmuletIconManager>().SetStar(_amuletSelectManager_In.Spflg);
            }
        }
        // ★のClear
        _amuletIcons[0].GetComponent<AmuletIconManager>().ClearStar();
    }

    /// <summary>
    ///   ツールバーボタンのGetオブジェクト
    /// </summary>
    private Button GetButton(GameObject obj)
    {
        // Returns null for a null object instead of throwing.
        return obj?.GetComponent<Button>();
    }

    /// <summary>
    ///   アミュレットクリック
    /// </summary>
    public void TouchCansel(GameObject Amuleticon)
    {
        this.SelectedAmulet = Amuleticon;
        // In SELECTED_MODE, a click on "none" is rerouted to LongTouchCansel, so confirming it
        // removes the slot's current amulet.
        if (_amuletSelectManager_In.eVIEW_MODE == RestManager.EVIEW_MODE.SELECTED_MODE)
        {
            this.SelectedAmulet.GetComponent<Button>().RemoveAllAndAddListener(() => LongTouchCansel(Amuleticon));
        }
        // "None" has no description, so any open board is removed.
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
    }

    /// <summary>
    /// Records the icon as SelectedAmulet and fills the description board for its amulet.
    /// TouchCommit later equips this selection.
    /// </summary>
    public void Touch(GameObject Amuleticon)
    {
        SelectedAmulet = Amuleticon;
        Amulet amuletData = SelectedAmulet.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData;
        DescriptionBoardViewData cdv;
        // By default the name comes from the string table, keyed by the amulet ID.
        string name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, amuletData.ID.ToString());
        string desc = "";

        //ロストアミュレットのスキルアミュレット
        if (amuletData.LOSTFLG && amuletData.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.SKILL_ADD && amuletData.AMULETVALUES[0].ADD_SKILL != EABILITID.AB_NONE && amuletData.eCHARAID != ECHARAID.CH_None)
        {
            // 特定のアミュレットの説明文を変える
            name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, EAMULETID.AM_LOST_16.ToString());
            if (amuletData.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.SKILL_ADD)
            {
                Ability ab = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == amuletData.AMULETVALUES[0].ADD_SKILL);
                desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, ab.ENHANCE_MAGICID.ToString()) + "+";
            }
        }

        // A lost amulet with EXCard also shows AM_LOST_16's name. Its description is the EXCARD
        // format filled with the first entry of the EX magic list.
        if (amuletData.LOSTFLG && amuletData.AMULETVALUES[0].EXCard)
        {
            name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, EAMULETID.AM_LOST_16.ToString());
            var strData = new StringConv();
            strData.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
            strData.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, amuletData.AMULETVALUES[0].eX_MAGIC_LIST[0].ToString());

            desc = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(strData);
        }

        // This check comes last, so for MAGIC_CHANGE amulets the "-name-" text replaces any
        // description set above.
        if (amuletData.AMULETVALUES.Count > 0 && amuletData.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.MAGIC_CHANGE)
        {
            desc = "-" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, amuletData.AMULETVALUES[0].MagicChange.ChangeMagic.ToString()) + "-";
        }

        string effect = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(amuletData);
        string episode = SingletonMonoBehaviour<UtilityManager>.Ins.MakeVolumeAndEpisode(SelectedAmulet.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.SOURCE_VOLUME, SelectedAmulet.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.SOURCE_OTHER_FLG, SelectedAmulet.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.SOURCE_EPISODE, SelectedAmulet.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.SOURCE_EPISODE_STRING);

        // The effect text is split in two: the part GetStringRegex extracts, with "*" turned into
        // line breaks, goes to the sub line, and GetStringRegexMain keeps the main text.
        string effectSub = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegex(effect).Replace("*", Environment.NewLine);
        effect = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(effect);

        cdv = new DescriptionBoardViewData
        {
            Type = EBOARD.AMULET,

            Name = name,
            Desc = desc,
            Effect = effect,
            Effect_sub = SingletonMonoBehaviour<UtilityManager>.Ins.MakeDescriptionSubAmulet(effectSub, amuletData.ID),
            EffectColor = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffectColor(SelectedAmulet.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData),
            Episode = episode,
            Amulet = SelectedAmulet.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData,
            lost = SelectedAmulet.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.LOSTFLG,
        };

        Vector3 descriptionmasu = default;

        // The board is always placed at the bottom-right position the system master defines for
        // this screen.
        descriptionmasu = _systemVariable.Utility.BOARD_BOTTOMRIGHT_SELECT_AMULET;

        // 説明文を表示する
        SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(cdv, this.gameObject, descriptionmasu);
    }

    /// <summary>
    ///  星消去
    /// </summary>
    public void ClearStar()
    {
        foreach (Transform tr in _amluletScrollContent.transform)
        {
            // Only icons whose status is EARNED are cleared here; the others keep their stars.
            if (tr.gameObject.GetComponent<AmuletIconManager>().AmuletIconView.Status != EABILITYICONSTATUS.EARNED) { continue; }

            tr.gameObject.GetComponent<AmuletIconManager>().ClearStar();

        }
    }

    /// <summary>
    ///   アミュレットクリック
    /// </summary>
    public void TouchCommit()
    {
        // Nothing happens until some icon has been selected or hovered.
        if (this.SelectedAmulet == null) { return; }


        // Confirming "none" runs TouchCansel and then LongTouchCansel, which removes the slot's
        // current amulet and closes the screen.
        if (_canselObj == this.SelectedAmulet)
        {
            TouchCansel(this.SelectedAmulet);

            LongTouchCansel(this.SelectedAmulet);
            return;
        }

        // Icons with status EARNED are not equipped.
        if (this.SelectedAmulet.GetComponent<AmuletIconManager>().AmuletIconView.Status == EABILITYICONSTATUS.EARNED) { return; }

        Amulet ObjAmulet = this.SelectedAmulet.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData;

        if (ObjAmulet == null)
        {
            Debug.Log("amulet Null");

            return;
        }

        // Amulets tied to a character can only be equipped for the character in the request.
        if (ObjAmulet.eCHARAID != ECHARAID.CH_None)
        {
            if (_amuletSelectManager_In.eCHARAID != ObjAmulet.eCHARAID)
            {
                Debug.Log("対象外アミュレット");

                return;
            }
        }

        // The two memory amulets need the requesting character to have at least one memory
        // lacryma. Otherwise an error sound plays and a warning naming the character shows for 3.5
        // seconds, and nothing is equipped.
        if (ObjAmulet.ID == EAMULETID.AM_MEMORY_BM || ObjAmulet.ID == EAMULETID.AM_MEMORY_BM_CARD)
        {
            _charaData = _savedata.PlayableCharacters.Find(p => p.PlayerData.eCHARAID == _amuletSelectManager_In.eCHARAID);
            // メモリーラクリマー?
            if (_charaData.PlayerData.memoryLacrymas == null || _charaData.PlayerData.memoryLacrymas.Count == 0)
            {

                AudioManager.Ins.PlaySE(ESE.ERROR, false);


                var strData = new StringConv();
                strData.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BOOKMARK_MESSAGE_ERROR);
                strData.CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, _charaData.PlayerData.eCHARAID.ToString());

                string str = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(strData);

                SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(str, COMDATA.ETEXTTYPE.WARNING, 3.5f, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST, true);
                return;
            }
        }

        // The slot's current contents are read so the star on the amulet being replaced can be
        // cleared first.
        AmuletData ad = SingletonMonoBehaviour<CharaSelectManager>.Ins.GetAmuletData(_amuletSelectManager_In.slot);

        if (ad == null)
        {
            Debug.Log("System Error ありえないルート");
            return;
        }

        if (ad.eAMULETID != EAMULETID.AM_NONE)
        {
            foreach (var ob in _amuletIcons)
            {
                if (ob.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData == null)
                {
                    continue;
                }
                if (ob.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.ID == ad.eAMULETID)
                {
                    ob.GetComponent<AmuletIconManager>().ClearStar();
                }
            }
        }

        //装備する
        SingletonMonoBehaviour<CharaSelectManager>.Ins.SetAmuletSlot(_amuletSelectManager_In.slot, this.SelectedAmulet.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData, false, _amuletSelectManager_In.eCHARAID);

        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.AMULET_EQUIP, true);

        // The new amulet gets its star before the screen closes.
        this.SelectedAmulet.GetComponent<AmuletIconManager>().SetStar(false);
        CloseScreen();
    }

    public void LongTouchCansel(GameObject Amuleticon)
    {
        if (Amuleticon.GetComponent<AmuletIconManager>().AmuletIconView.Status == EABILITYICONSTATUS.EARNED) { return; }

        Debug.Log("タッチコミット");
        if (Amuleticon == null) { return; }

        // Looks up what the slot holds now. With nothing to remove, the screen stays open.
        AmuletData ad = SingletonMonoBehaviour<CharaSelectManager>.Ins.GetAmuletData(_amuletSelectManager_In.slot);
        if (ad == null)
        {
            Debug.Log("キャンセル対象なし");
            return;
        }

        // The master entry for the slot's current amulet is what gets passed to SetAmuletSlot
        // below.
        Amulet amulet = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(
                                am => am.ID == ad.eAMULETID
                                );

        if (ad.eAMULETID != EAMULETID.AM_NONE)
        {
            // Clears the star on the icon of the amulet being removed.
            foreach (var ob in _amuletIcons)
            {
                if (ob.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData == null)
                {
                    continue;
                }
                if (ob.GetComponent<AmuletIconManager>().AmuletIconView.AmuletData.ID == ad.eAMULETID)
                {
                    ob.GetComponent<AmuletIconManager>().ClearStar();
                }
            }
        }


        //装備を外した場合
        SingletonMonoBehaviour<CharaSelectManager>.Ins.SetAmuletSlot(_amuletSelectManager_In.slot, amulet, true, _amuletSelectManager_In.eCHARAID);
        CloseScreen();
    }

    /// <summary>
    ///   戻るボタンのイベント
    /// </summary>
    void TouchReturn()
    {
        // Backing out plays the cancel sound and closes without changing any slot.
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.CANCEL, true);
        CloseScreen();
    }

    /// <summary>
    ///   アミュレット選択を閉じる
    /// </summary>
    private void CloseScreen()
    {
        // ショートカットをクリアして
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();

        // 終了Eventを呼び出す
        if (_amuletSelectManager_In.EndEvent != null)
        {
            // The caller's EndEvent runs before GameManager closes the screen.
            _amuletSelectManager_In.EndEvent.Invoke();
        }

        // アミュレット選択画面を閉じる
        SingletonMonoBehaviour<GameManager>.Ins.CloseAmuletSelectScreen();
    }
}
