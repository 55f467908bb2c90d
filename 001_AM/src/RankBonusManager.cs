/*
 * Shows the rank-bonus screen: a slider for progress toward the next rank, the reward image for
 * the next rank, and a scrollable grid with one icon per rank that has an entry in the rank reward
 * table. Awake caches save data and master tables from GameManager and fills the static labels.
 * Initialized, called by whoever opens the screen, builds everything through OpenResult and wires
 * the OK button, its indicator and the shortcut to FinishResultScreen. Clicking or selecting an
 * icon opens a description board through TouchIcon. A first-time tutorial suspends the screen with
 * SubScreenInitialize(true) and its end event restores it with SubScreenInitialize(false).
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Singleton screen controller. The serialized references are dereferenced without null checks, so
/// each one used below must be assigned in the inspector.
/// </summary>
public class RankBonusManager : SingletonMonoBehaviour<RankBonusManager>
{
    [SerializeField] private GameObject _loadingIndicator;
    [SerializeField] private GameObject _FadePanel;
    [SerializeField] private GameObject _fadePanelB;
    [SerializeField] private GameObject _image_DialogBody;
    [SerializeField] private GameObject _textPointName;
    [SerializeField] private GameObject _scrollView;
    [SerializeField] private GameObject _scrollViewContent;

    [SerializeField] private GameObject _textRankLabel;
    [SerializeField] private GameObject _textRank;
    [SerializeField] private GameObject _textTitle;
    [SerializeField] private GameObject _button_OK;
    /// <summary>
    /// Progress within the current rank only: maxValue is the point gap between the previous and
    /// next thresholds, and value is the points earned past the previous threshold.
    /// </summary>
    [SerializeField] private Slider _uiDPSlider;

    // 報酬品
    [SerializeField] private GameObject _imageRankReward;
    /// <summary>
    /// The sub and magic decoration images stay hidden unless SetRankRewardImage is called with
    /// magi set to true.
    /// </summary>
    [SerializeField] private GameObject _imageRankReward_Sub;
    [SerializeField] private GameObject _imageRankReward_Magi;
    [SerializeField] private GameObject _imageRankReward_Magi_Back;
    [SerializeField] private GameObject _textNext;
    [SerializeField] private GameObject _textNextRankPintLabel;
    [SerializeField] private GameObject _textNextRankPoint;
    /// <summary>
    /// Instantiated once per reward-table rank in OpenResult. The prefab must carry
    /// ICON.IconManager, Button and CustomButton components, because each of them is fetched from
    /// the instance.
    /// </summary>
    [SerializeField] private GameObject _RankBonusIconPrefab;
    /// <summary>
    /// Its CanvasGroup alpha is set to 0 when there is no reward to show for the next rank.
    /// </summary>
    [SerializeField] private GameObject _imageRewartFlame;
    [SerializeField] private GameObject _imageLine;
    [SerializeField] private GameObject _bG;
    [SerializeField] private GameObject _viewPort;
    [SerializeField] private GameObject _verticalBar;

    GameManager       _gameManager       ;
    UtilityManager    _utilityManager    ;
    /// <summary>
    /// The master tables and the save data are cached in Awake from the GameManager singleton and
    /// are read by every builder method below.
    /// </summary>
    SYS.SystemVariableMaster _systemVariableMaster;
    DUNRANK.DungeonRankTableMaster _dungeonRankTableMaster;
    SYS.TextMassage _textMassage;
    SaveData _saveData;
    QUEST.QuestMaster _questMaster;

    //　現在の形勢報酬ポイント数
    int _currentDPoint;
    
    //  全体のポイント数
    int _totalPoint;

    /// <summary>
    /// Set by Initialized. Only its EndEvent is read, and it is invoked when the screen closes.
    /// </summary>
    RankBonusManager_In _rankBonusManager_In;

    /// <summary>
    /// The selection captured when a tutorial covers this screen, reselected when the screen is
    /// restored. When it is null, nothing is reselected.
    /// </summary>
    GameObject _prevSelectedObj;

    /* Initialize */
    void Awake()
    {
        // Awake runs before Initialized, so these caches are filled before OpenResult reads them.
        // The GameManager singleton must already exist at this point.
        _saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        _systemVariableMaster = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster;
        _textMassage                    = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.TextMassage;
        _questMaster                    = SingletonMonoBehaviour<GameManager>.Ins.questMaster;
        _dungeonRankTableMaster = SingletonMonoBehaviour<GameManager>.Ins.dungeonRankTableMaster;

        // The reward image stays hidden until OpenResult activates it and SetRankRewardImage fills
        // it.
        _imageRankReward.SetActive(false);
        setText();
    }

    /// <summary>
    /// Fills the title and the next-rank label once from the localized input string table. It runs
    /// from Awake and does not depend on save data.
    /// </summary>
    void setText()
    {

        // ランクボーナス
        _textTitle.GetComponent<TMPro.TextMeshProUGUI>().text                = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RB_RANKBONUS);                 
        _textNextRankPintLabel.GetComponent<TMPro.TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NEXT_RANK);
    }

    /// <summary>
    /// Entry point for opening the screen. The input is stored before any handler can close the
    /// screen and invoke its EndEvent. OpenResult appends icons to _rewardObjects without clearing
    /// it, so this is meant to run once per instance.
    /// </summary>
    public void Initialized(RankBonusManager_In rankBonusManager_In)
    {
        // Paired with SwithcDepth(false) in FinishResultScreen.
        SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(true);
        _rankBonusManager_In = rankBonusManager_In;
       OpenResult();

        // 選択&SHOタグ設定＆イベントセット
        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnButton(_button_OK, (_) =>
        {
            // The click listener, the button indicator callback and the shortcut in SetShortCut
            // all end in FinishResultScreen, so any of the three closes the screen.
            FinishResultScreen();
        });

        _button_OK.GetComponent<CALBETEC.UI.ButtonIndicatorController>().SetCallback(()=>
        {
            FinishResultScreen();
        });

        // Shortcuts are set before the tutorial check because opening the tutorial clears them
        // through SubScreenInitialize(true), and closing it rebuilds them through SetShortCut.
        SetShortCut();

        // ランクボーナスチュートリアルが出ていない場合出す、ランクボーナスで１回チュートリアルが出るタイミングがあったがそれだと読み込みの関係で出ないことで直らない
        CheckTutorial(TUT.TUTORIALID.TR_QUEST_002);
    }


    /// <summary>
    /// 読み込み-元のスクリーンが戻ってくる場合
    /// </summary>
    /// <param name="flg"></param>
    public void SubScreenInitialize(bool flg)
    {
        // true means another screen now covers this one: shortcuts, pointer and description board
        // are removed, and input is blocked through the CanvasGroup. false re-enables input and
        // restores the shortcuts and the selection.
        if (flg)
        {
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();

            this.gameObject.GetComponent<CanvasGroup>().interactable = false;
            // Captured after interactable is turned off but before the covering screen moves
            // focus, so the icon that was selected can be restored later.
            _prevSelectedObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        }
        else
        {
            // Shortcuts are cleared and then rebuilt here, so the covering screen's bindings do
            // not linger.
            this.gameObject.GetComponent<CanvasGroup>().interactable = true;
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
            SetShortCut();
            if (_prevSelectedObj != null)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
                // Assumes the stored object has a Button, which holds for the reward icons and the
                // OK button on this screen.
                _prevSelectedObj.GetComponent<Button>().Select();
            }
        }

    }

    /// <summary>
    /// ショートカットセット
    /// </summary>
    public void SetShortCut()
    {
        // Cleared first so that the console holds only this screen's single back binding on the OK
        // button.
        SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();

        //「戻る」派遣
        SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
        _button_OK, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R,
        SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), 
        false, false, "", false, false, false, 1f,
        () =>
        {
            FinishResultScreen();
        });
        // Tells the shortcut manager that the active screen is the rank bonus screen.
        SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetScreen(COMDATA.ESCREEN.RANKBONUS);
    }


    /// <summary>
    /// Asynchronous form of the opening sequence. It shows the loading indicator, makes the fade
    /// panel transparent, builds after a delay, restores the panel and then wires the same close
    /// handlers, shortcut and tutorial check as Initialized.
    /// </summary>
    async Cysharp.Threading.Tasks.UniTaskVoid OpenResultAsynch()
    {
        _loadingIndicator.SetActive(true);
        _FadePanel.GetComponent<CanvasGroup>().alpha      = 0;

        await OpenResult_switch();

        _FadePanel.GetComponent<CanvasGroup>().alpha      = 1;

        _loadingIndicator.SetActive(false);

        

        // 選択&SHOタグ設定＆イベントセット
        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnButton(_button_OK, (_) =>
        {
            FinishResultScreen();
        });

        _button_OK.GetComponent<CALBETEC.UI.ButtonIndicatorController>().SetCallback(()=>
        {
            FinishResultScreen();
        });

        SetShortCut();

        // ランクボーナスチュートリアルが出ていない場合出す、ランクボーナスで１回チュートリアルが出るタイミングがあったがそれだと読み込みの関係で出ないことで直らない
        CheckTutorial(TUT.TUTORIALID.TR_QUEST_002);

    }

    /// <summary>
    /// UniTask.Delay takes milliseconds, so the view is built about a quarter second after the
    /// call.
    /// </summary>
    async Cysharp.Threading.Tasks.UniTask OpenResult_switch()
    {
        await Cysharp.Threading.Tasks.UniTask.Delay(250);

        OpenResult();
        
    }


    /// <summary>
    /// Builds the whole view from save data: the next-reward image, the slider and the
    /// remaining-points text, and then one icon per reward rank, followed by the initial selection.
    /// </summary>
    void OpenResult()
    {
        _button_OK.SetActive(true);


        _fadePanelB.SetActive(true);
        _imageRankReward.SetActive(true);

        // Passes the current rank; SetRankRewardSprite adds one to it, so the large image shows
        // the reward for the rank still to be reached.
        SetRankRewardSprite(_saveData.Rank);

        //現在のポイントと次のポイント数を設定する
        //  １個前からの次の数値
        int nextPoint    = _dungeonRankTableMaster.RankCostCheck(_saveData.Rank);
        // RankCostCheck is read as the point threshold for a rank, and rank 1 has no lower
        // threshold. Example: at rank 3, if RankCostCheck(3)=300, RankCostCheck(2)=180 and
        // RankPoint=220, the slider gets max 120 and value 40, and the remaining-points text shows
        // 80.
        int preNextPoint = _saveData.Rank == 1 ? 0 : _dungeonRankTableMaster.RankCostCheck(_saveData.Rank - 1);
        //  ランク１２０が一番大きい場合
        if (_saveData.Rank == COMDATA.CommonData.RankMax_)
        {
            preNextPoint = 120;
            // At the top rank there is no next threshold, so the slider is set to 1 of 1 to show
            // it full, and the remaining-points text shows 0.
            _uiDPSlider.maxValue = 1;
            _uiDPSlider.value    = 1;
            _textNextRankPoint.GetComponent<TMPro.TextMeshProUGUI>().text = "0";
            _textRank                 .GetComponent<TMPro.TextMeshProUGUI>().text = "120";
        }
        else
        {
            // Kept in a field as well as shown on the slider, and measured from the previous
            // threshold rather than from zero.
            _currentDPoint = _saveData.RankPoint - preNextPoint;
            _uiDPSlider.maxValue = nextPoint - preNextPoint;
            _uiDPSlider.value    = _currentDPoint;
            //  ポイント差分数の設定
            var textDifferentPoint = (nextPoint - _saveData.RankPoint);
            

            // The remaining-points text shows the points still needed to reach nextPoint.
            _textNextRankPoint.GetComponent<TMPro.TextMeshProUGUI>().text = textDifferentPoint.ToString();           
            _textRank         .GetComponent<TMPro.TextMeshProUGUI>().text = _saveData.Rank.ToString();
        }

        //  報酬欄の作成
        for (int i = 2; i <= COMDATA.CommonData.RankMax; i++)
        {
            // Declared inside the loop body, so each iteration's click and select lambdas capture
            // their own icon rather than the last one built.
            RewardObject rewardObject;

            // Ranks from 2 up to RankMax that have no table entry are skipped. _rewardObjects
            // therefore holds only rewarded ranks, in ascending order.
            var rankTable = _dungeonRankTableMaster.RewadTable.Find((rt) => rt.RANK == i);
            if (rankTable != null)
            {
                rewardObject = new RewardObject();
                rewardObject.RANK_REWARD_TYPE = rankTable.rANK_REWARD_TYPEl;
                rewardObject.Rank = i;
                // Each instance is a new GameObject parented under the scroll content. Nothing in
                // this class destroys them.
                rewardObject.RankObject = Instantiate(_RankBonusIconPrefab);

                // マスクスクロールビューの子要素として親を設定
                rewardObject.RankObject.transform.SetParent(_scrollViewContent.transform);

                // ICONを設定
                ICON.IconViewData data = new ICON.IconViewData();
                data.No = i;
                data.eVIEW_MODE = RestManager.EVIEW_MODE.VIEWMODE;
                // GetRankRewardSprite also hides the reward frame and clears the large image when
                // a rank has no entry. That cannot happen here, because the loop only calls it for
                // ranks found in the table.
                data.IconSprite = GetRankRewardSprite(i);

                // あみゅれっとの場合妖怪取得
                if (rankTable.rANK_REWARD_TYPEl == DUNRANK.RANK_REWARD_TYPE.AMULET)
                {
                    // The amulet is attached only for AMULET rewards, so the icon can show
                    // amulet-specific details.
                    data.amulet = GetRankRewardAmulet(i);
                }
                
                // Example at rank 5: ranks 2 to 5 are OPEND, rank 6 is EARNED (the next reward),
                // and rank 7 and above are LOCKED.
                if (i <= _saveData.Rank)
                    data.Status = ICON.EICONSTATUS.OPEND;
                else if (i == _saveData.Rank + 1)
                    data.Status = ICON.EICONSTATUS.EARNED;
                else
                    data.Status = ICON.EICONSTATUS.LOCKED;


                // The icon reads the status back later, and both TouchIcon and the initial
                // selection depend on it.
                rewardObject.RankObject.GetComponent<ICON.IconManager>().Initialized(data, true);

                // A mouse click goes to TouchIcon through the utility listener.
                SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnButton(rewardObject.RankObject, (_) =>
                {
                    TouchIcon(rewardObject);
                });

                // Gamepad or keyboard selection also goes to TouchIcon, so moving the selection
                // updates the description board without a click.
                rewardObject.RankObject.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(()=>
                {
                    TouchIcon(rewardObject);
                });

                // Grid navigation and the initial selection below both use this list order.
                _rewardObjects.Add(rewardObject);
            }
        }

        // セレクタブル登録
        CALBETEC.SelectableUtility.SetGridNavigationSideToSide(_rewardObjects.Select(GetButton), 13, CALBETEC.SelectableUtility.SelectionWrapMode.Repeat);

        // Set just before the first programmatic Select of the screen; SubScreenInitialize makes
        // the same call before it reselects.
        SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);

        // 最初の選択オブジェクトになるものの選択
        var flg = false;
        // The icon for rank+1 is selected first. At the top rank, or when rank+1 has no table
        // entry, no icon is EARNED and the fallback below applies.
        foreach (var obj in _rewardObjects)
        {
            if (obj.RankObject.GetComponent<ICON.IconManager>().IconViewData.Status == ICON.EICONSTATUS.EARNED)
            {
                obj.RankObject.GetComponent<UnityEngine.UI.Button>().Select();
                flg = true;
                break;
            }
        }
        
        // ０番目
        if (!flg)
        {
            // The fallback takes the first icon, which requires at least one reward-table rank at
            // or above 2.
            _rewardObjects[0].RankObject.GetComponent<UnityEngine.UI.Button>().Select();  
        }

        //  見切れ対応
        _scrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(535.35f, 324);
    }

    /// <summary>
    /// Turns a reward entry into its Button for the navigation helper and returns null for a null
    /// entry.
    /// </summary>
    private Button GetButton(RewardObject obj)
    {
        if (obj == null)
        {
            return null;
        }

        return obj.RankObject.GetComponent<Button>();
    }

    /// <summary>
    /// Locked ranks get the generic locked text. Opened and earned ranks get the real reward
    /// description.
    /// </summary>
    private void TouchIcon(RewardObject obj)
    {
        if (obj.RankObject.GetComponent<ICON.IconManager>().IconViewData.Status == ICON.EICONSTATUS.LOCKED)
        {
            GetLockedRankRewardDiscription(obj.Rank, obj.RankObject);
        }
        else
        {
            GetRankRewardDiscription(obj.Rank, obj.RankObject);
        }
    }

    /// <summary>
    /// Shortcuts are cleared, the cancel sound plays and the caller's EndEvent runs; only then is
    /// the depth restored and the screen closed. EndEvent is optional through ?., but
    /// _rankBonusManager_In must have been set by Initialized.
    /// </summary>
    void FinishResultScreen()
    {

        SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();

        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL, true);
        
        _rankBonusManager_In.EndEvent?.Invoke();
        SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
        SingletonMonoBehaviour<GameManager>.Ins.CloseRanBonusScreen();
    }

    /// <summary>
    /// Builds the description board for an opened or earned reward. For AMULET, MAGIC and GUILD the
    /// Name is the localized type title, and the Effect is a per-type localized format filled by
    /// StringFormattingConv with the localized name of the reward ID.
    /// </summary>
    void GetRankRewardDiscription(int Rank, GameObject obj)
    {
        var rankTable = _dungeonRankTableMaster.RewadTable.Find((rt) => rt.RANK == Rank);

        DBOARD.DescriptionBoardViewData _descriptionBoardViewData = new DBOARD.DescriptionBoardViewData();
        Sprite ret = null;

        // Without a table entry no board is shown; only the large reward image is cleared.
        if (rankTable == null)
        {
            _imageRankReward.GetComponent<Image>().sprite = ret;
            return;
        }

        var descriptionType = "";

        var description = "";

        var descriptionEffect = "";

        StringConv stringConv = new StringConv();

        descriptionType = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_TITLE_ + rankTable.rANK_REWARD_TYPEl.ToString());

        switch (rankTable.rANK_REWARD_TYPEl)
        {
            case DUNRANK.RANK_REWARD_TYPE.AMULET:
                var am = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((am) => am.ID == rankTable.eAMULETID);

                description = "";
                // The first assignment to format is overwritten on the next line. Its lasting
                // effect is that descriptionType holds the title used as Name.
                stringConv.format = descriptionType = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_TITLE_ + rankTable.rANK_REWARD_TYPEl.ToString());
                stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_ + rankTable.rANK_REWARD_TYPEl.ToString());

                stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, am.ID.ToString());
                descriptionEffect = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);

                _descriptionBoardViewData.Type   = COMDATA.EBOARD.OTHER;
                _descriptionBoardViewData.Name   = descriptionType;
                _descriptionBoardViewData.Desc   = description;
                _descriptionBoardViewData.Effect = descriptionEffect;
                // Only amulets get a computed effect color and the Amulet reference on the board.
                // The other types use the default text color.
                _descriptionBoardViewData.EffectColor = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffectColor(am);
                _descriptionBoardViewData.Episode = "";
                _descriptionBoardViewData.Amulet = am;
                break;
            // A null result from any of these Find calls is dereferenced, so each reward ID must
            // exist in its master table.
            case DUNRANK.RANK_REWARD_TYPE.MAGIC:

                var mgi = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find((am) => am.ID == rankTable.eMAGICID);
                stringConv.format = descriptionType = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_TITLE_ + rankTable.rANK_REWARD_TYPEl.ToString());
                description = "";
                stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_ + rankTable.rANK_REWARD_TYPEl.ToString());
                stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, mgi.ID.ToString());
                descriptionEffect = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);

                _descriptionBoardViewData.Type   = COMDATA.EBOARD.OTHER;
                _descriptionBoardViewData.Name   = descriptionType;
                _descriptionBoardViewData.Desc   = description;
                _descriptionBoardViewData.Effect = descriptionEffect;
                _descriptionBoardViewData.EffectColor = _systemVariableMaster.SystemColor.SystemColorTextDefult;
                _descriptionBoardViewData.Episode = "";
                break;

            case DUNRANK.RANK_REWARD_TYPE.GUILD:
                var guild = SingletonMonoBehaviour<GameManager>.Ins.guildMaster.Guilds.Find((am) => am.ID == rankTable.eGUILDID);
                stringConv.format = descriptionType = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_TITLE_ + rankTable.rANK_REWARD_TYPEl.ToString());
                description = "";
                stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_ + rankTable.rANK_REWARD_TYPEl.ToString());
                stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, guild.ID.ToString());
                descriptionEffect = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv);

                _descriptionBoardViewData.Type   = COMDATA.EBOARD.OTHER;
                _descriptionBoardViewData.Name   = descriptionType;
                _descriptionBoardViewData.Desc   = description;
                _descriptionBoardViewData.Effect = descriptionEffect;
                _descriptionBoardViewData.EffectColor = _systemVariableMaster.SystemColor.SystemColorTextDefult;
                _descriptionBoardViewData.Episode = "";
                break;

            // Slot rewards use two fixed localized strings and no formatting. A type that no case
            // handles still opens a board with default field values.
            case DUNRANK.RANK_REWARD_TYPE.SLOT:
                descriptionType = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_SLOT_ADD);
                description = "";

                descriptionEffect = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_SLOT_ADD_DESC);
                
                _descriptionBoardViewData.Type   = COMDATA.EBOARD.OTHER;
                _descriptionBoardViewData.Name   = descriptionType;
                _descriptionBoardViewData.Desc   = description;
                _descriptionBoardViewData.Effect = descriptionEffect;
                _descriptionBoardViewData.EffectColor = _systemVariableMaster.SystemColor.SystemColorTextDefult;
                _descriptionBoardViewData.Episode = "";
                break;
        }

        Vector3 pos = new Vector3();

        // Every board from this screen opens at the bottom-right board position from the system
        // variables.
        pos = _systemVariableMaster.Utility.BOARD_BOTTOMRIGHT;
        
        SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(_descriptionBoardViewData, this.gameObject, pos, 1, false);
    }
    
    /// <summary>
    /// Shown for LOCKED icons. It reveals nothing about the reward: the same locked string goes
    /// into both Name and Effect, and the text color is the default.
    /// </summary>
    void GetLockedRankRewardDiscription(int Rank, GameObject obj)
    {
        var rankTable = _dungeonRankTableMaster.RewadTable.Find((rt) => rt.RANK == Rank);

        DBOARD.DescriptionBoardViewData _descriptionBoardViewData = new DBOARD.DescriptionBoardViewData();
        Sprite ret = null;

        if (rankTable == null)
        {
            _imageRankReward.GetComponent<Image>().sprite = ret;
            return;
        }

        _descriptionBoardViewData.Type   = COMDATA.EBOARD.AMULET;
        _descriptionBoardViewData.Name   = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOCKD_DESCRIPTION);
        _descriptionBoardViewData.Desc   = "";
        _descriptionBoardViewData.Effect = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOCKD_DESCRIPTION);
        _descriptionBoardViewData.EffectColor = _systemVariableMaster.SystemColor.SystemColorTextDefult;
        _descriptionBoardViewData.Episode = "";


        Vector3 pos = new Vector3();

        pos = _systemVariableMaster.Utility.BOARD_BOTTOMRIGHT;

        SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(_descriptionBoardViewData, this.gameObject, pos, 1, false);
    }



    /// <summary>
    ///  ランクごとの報酬画像を変更
    /// </summary>
    /// <param name="Rank"></param>
    /// <returns></returns>
    Sprite GetRankRewardSprite(int Rank)
    {
        // Icon sprite for one rank, used by the grid. CHARA rewards and types with no case return
        // null. The no-entry branch also changes the large header image and the frame as a side
        // effect.
        var rankTable = _dungeonRankTableMaster.RewadTable.Find((rt) => rt.RANK == Rank);

        Sprite ret = null;

        if (rankTable == null)
        {
            _imageRewartFlame.GetComponent<CanvasGroup>().alpha = 0;
            
            _imageRankReward.GetComponent<Image>().sprite = ret;
            return ret;
        }


        switch (rankTable.rANK_REWARD_TYPEl)
        {
            case DUNRANK.RANK_REWARD_TYPE.AMULET:
                var am = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((am) => am.ID == rankTable.eAMULETID);
                ret = am.ICON;
                break;
            case DUNRANK.RANK_REWARD_TYPE.SLOT:
                ret = _systemVariableMaster.SystemImage.ImageAmuletSlot;
                break;
            case DUNRANK.RANK_REWARD_TYPE.MAGIC:
                var mgi = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find((am) => am.ID == rankTable.eMAGICID);
                ret = mgi.SPRITE_ICONA;
                break;
            case DUNRANK.RANK_REWARD_TYPE.GUILD:
                var guild = SingletonMonoBehaviour<GameManager>.Ins.guildMaster.Guilds.Find((am) => am.ID == rankTable.eGUILDID);
                ret = guild.RANKBONUS_ICON;
                break;
        }

        return ret;
    }

    /// <summary>
    ///  ランクごとの報酬を取得
    /// </summary>
    /// <param name="Rank"></param>
    /// <returns></returns>
    AMULET.Amulet GetRankRewardAmulet(int Rank)
    {
        // Returns the amulet for AMULET rewards and null for every other type. The rank must have
        // a table entry, because rankTable is dereferenced without a check.
        var rankTable = _dungeonRankTableMaster.RewadTable.Find((rt) => rt.RANK == Rank);

        AMULET.Amulet ret = null;



        switch (rankTable.rANK_REWARD_TYPEl)
        {
            case DUNRANK.RANK_REWARD_TYPE.AMULET:
                var am = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((am) => am.ID == rankTable.eAMULETID);
                ret = am;
                break;
            case DUNRANK.RANK_REWARD_TYPE.CHARA:
                break;
            case DUNRANK.RANK_REWARD_TYPE.SLOT:
                break;
            case DUNRANK.RANK_REWARD_TYPE.MAGIC:
                break;
            case DUNRANK.RANK_REWARD_TYPE.GUILD:
                break;
        }

        return ret;
    }
    
    /// <summary>
    /// Sets the large header image for the reward at Rank+1. Example: at rank 5 it shows rank 6's
    /// reward. At the top rank there is no entry, so the image is cleared and the frame hidden.
    /// </summary>
    void SetRankRewardSprite(int Rank)
    {
        //次の報酬の値を設定しているのであたり１つ足す
        var rankTable = _dungeonRankTableMaster.RewadTable.Find((rt) => rt.RANK == Rank+1);

        bool _MagiFlg = false;
        Sprite ret = null;

        if (rankTable == null)
        {
            _imageRankReward.GetComponent<Image>().sprite = ret;
            _imageRewartFlame.GetComponent<CanvasGroup>().alpha = 0;
            return;
        }

        switch (rankTable.rANK_REWARD_TYPEl)
        {


            case DUNRANK.RANK_REWARD_TYPE.AMULET:
                var am = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((am) => am.ID == rankTable.eAMULETID);
                ret = am.ICON;

                // An amulet with no icon of its own whose first value is MAGIC_CHANGE is shown
                // with the icon of the magic it changes into, and is given the magic decoration.
                if (am.AMULETVALUES != null && am.ICON == null)
                {
                    // 変化
                    if (am.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.MAGIC_CHANGE)
                    {
                        _MagiFlg = true;
                       
                        var ch = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find((am) => am.ID == rankTable.eAMULETID).AMULETVALUES[0].MagicChange.ChangeMagic;
                        ret = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find((m) => (m.ID == ch)).SPRITE_ICONA;
                        var amulet_Sub = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find((m) => (m.ID == ch)).SPRITE_ICONB;
                    }
                }
                break;
            case DUNRANK.RANK_REWARD_TYPE.SLOT:
                ret = _systemVariableMaster.SystemImage.ImageAmuletSlot;
                break;
            case DUNRANK.RANK_REWARD_TYPE.MAGIC:
                ret = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find((am) => am.ID == rankTable.eMAGICID).SPRITE_ICONA;
                break;
            case DUNRANK.RANK_REWARD_TYPE.GUILD:
                ret = SingletonMonoBehaviour<GameManager>.Ins.guildMaster.Guilds.Find((am) => am.ID == rankTable.eGUILDID).RANKBONUS_ICON;
                break;
            default:
                break;
        }
        // The same sprite is passed as both main and sub image, so in magic mode the sub image
        // repeats the main icon.
        SetRankRewardImage(ret, _MagiFlg, ret);
    }

    /// <summary>
    /// RankBonus把握　
    /// 画像セット
    /// </summary>
    /// <param name="retsprite"></param>
    public void SetRankRewardImage(Sprite retsprite, bool magi = false, Sprite retspritesub = null)
    {
        // The three decoration objects are hidden on every call and only re-shown in magic mode.
        // Color and scale are changed only inside that branch.
        _imageRankReward.GetComponent<Image>().sprite = retsprite;

        _imageRankReward_Sub .SetActive(false);
        _imageRankReward_Magi.SetActive(false);
        _imageRankReward_Magi_Back.SetActive(false);
        if (magi)
        {
            //特技シンボルの場合の装飾
            _imageRankReward_Magi.SetActive(true);
            _imageRankReward_Magi_Back.SetActive(true);

            _imageRankReward.GetComponent<Image>().sprite = retsprite;
            _imageRankReward.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemMgaiColor;
            _imageRankReward.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f, 0);

            if (retspritesub != null)
            {
                _imageRankReward_Sub.SetActive(true);
                _imageRankReward_Sub.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemMgaiColor;
                _imageRankReward_Sub.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f, 0);

                _imageRankReward_Sub.GetComponent<Image>().sprite = retspritesub;
            }
        }
    }

    /// <summary>
    /// The tutorial is recorded as seen before it opens, so it appears only on the first visit that
    /// reaches this check.
    /// </summary>
    void CheckTutorial(TUT.TUTORIALID tUTORIALID)
    {
        if(SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(tUTORIALID) == false)
        {
            List<TUT.TUTORIALID> _ = new List<TUT.TUTORIALID>();
            _.Add(tUTORIALID);
            
            SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(_);
            
            OpenTutorial(tUTORIALID);
        }
            
    }

    /// <summary>
    /// Removes the description board and suspends this screen before the tutorial opens. The
    /// tutorial's end event calls CloseTutorial to resume it.
    /// </summary>
    void OpenTutorial(TUT.TUTORIALID tUTORIALID)
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN);
        SubScreenInitialize(true);

        var endEvent = new UnityEngine.Events.UnityEvent();
        endEvent.AddListener(() =>
        {
            CloseTutorial();
        });

        SingletonMonoBehaviour<UtilityManager>.Ins.OpenTutorial(tUTORIALID, endEvent);
    }

    /// <summary>
    /// Plays the closing sound and calls SubScreenInitialize(false), which restores input,
    /// shortcuts and the remembered selection.
    /// </summary>
    void CloseTutorial()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_CLOSE);
        //パネルを戻す
        SubScreenInitialize(false);
    }

    /// <summary>
    /// Filled in ascending rank order by OpenResult and never cleared. Its first element is the
    /// fallback selection.
    /// </summary>
    private List<RewardObject> _rewardObjects = new List<RewardObject>();
    
    /// <summary>
    /// Links one rank to its instantiated icon and its reward type. The icon status itself lives on
    /// the icon's IconManager.
    /// </summary>
    public class RewardObject
    {
        public int Rank;
        public GameObject RankObject;
        public DUNRANK.RANK_REWARD_TYPE RANK_REWARD_TYPE;
    }
}
