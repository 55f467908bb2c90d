/*
 * Runs the reward screen: it builds one panel per reward entry, animates the panels in, and
 * applies a reward to the save data when its panel is pressed. Initialize (or ResumeInit, when the
 * screen is restored) caches the masters and save data from GameManager, builds the panels, then
 * sets the title, buttons, navigation and input. Each panel's click goes through CommonRewardGet
 * into a type-specific GetReward overload. That overload ends in EndEvent, which marks the entry
 * taken, lowers RewardNum through CloseButtonUpdate and decides when the screen closes. The reward
 * type chooses the rules: Nomal lets every entry be taken, while Select and MustSelect end the
 * screen after one pick. Closing early stores the panel list in the save data so ResumeInit and
 * RewardOpen can show the screen again later; the public tutorial methods lock and unlock single
 * panels from outside.
 */
using DamageNumbersPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq.Expressions;
using UniRx;
using Application = UnityEngine.Application;
using CALBETEC;
using CALBETEC.UI;
using UnityEngine.EventSystems;

public class RewardManager : SingletonMonoBehaviour<RewardManager>
{
    #region <Parameter>

    /// <summary>
    /// Holds the UniRx subscription made in SelectCost; OnDestroy disposes every entry so the
    /// SelectCost observer stops when the screen object is destroyed.
    /// </summary>
    private CompositeDisposable _disposables = new CompositeDisposable();

    [SerializeField]
    private GameObject _textTitle;
    [SerializeField]
    private GameObject _textButtonClose;
    [SerializeField]
    private GameObject _ButtonClose;
    [SerializeField]
    private GameObject _ButtonAllGet;
    [SerializeField]
    private GameObject _ButtonGet;
    [SerializeField]
    private GameObject _ButtonUpGrade;
    [SerializeField]
    private GameObject _textButtonUpgrade;

    [SerializeField]
    private GameObject _rewardPabelPrefab;
    [SerializeField]
    private GameObject _lacrimaPanelPrefab;
    [SerializeField]
    private GameObject _layoutReward;
    [SerializeField]
    private Sprite _imageJewelIcon;
    [SerializeField]
    private Sprite _imageMagicIcon;

    [SerializeField]
    private GameObject _TresureFX;

    [SerializeField]
    private GameObject _imageTitleBase_L_Select;
    [SerializeField]
    private GameObject _imageTitleBase_L_Select_B;
    [SerializeField]
    private GameObject _imageTitleBase_R_Select;
    [SerializeField]
    private GameObject _imageTitleBase_R_Select_B;

    [SerializeField]
    private GameObject _rewardTwinkleFXPrefab;

    //MagicCardPrefab
    [SerializeField]
    private GameObject _magicCommandPrefab;
    //SkillPrefab
    [SerializeField]
    private GameObject _skillPrefab;

	//ドロップダウンGroup
	[SerializeField]
	private GameObject _selectGroup;

    //ボヌフィアコスト
    [SerializeField]
	private Image _progressImage; // 進捗を示すImageコンポーネント
    [SerializeField]
    private ButtonIndicatorHoldController _buttonLantern;

    [SerializeField]
    private GameObject _textSelectCountTitle;
    [SerializeField]
    private GameObject _textSelectLantanText;
    [SerializeField]
    private GameObject _textSelectCount;

    [SerializeField]
    private GameObject _LantanMenu;

    /// <summary>
    /// BDUI objects whose canvas groups RewardScreenControl switches on and off together with this
    /// screen, so the surrounding HUD accepts input only while the reward screen does.
    /// </summary>
    [SerializeField]
    private List<EUIOBJ> AccseceUIOBJs;

    private SaveData _saveData;
    private GameObject _screenBDUI;
    private BDUIManager _bDUIManager;
    private GameObject _bDUILacrima;
    private GameObject _bDUISystemMessage;
    private BDUISystemMessage _systemMessage;
    private SYS.SystemVariableMaster _systemVariableMaster;
    private LA.LacrimaMaster _lacrimaMaster;
    private ITEM.ItemMaster _itemMaster;
    private AMULET.AmuletMaster _amuletMaster;
    private MAGIC.MagicMaster _magicMaster;
    /// <summary>
    /// Count of rewards still to take. It is set from the reward entry count, and CloseButtonUpdate
    /// lowers it by one per taken entry; when it reaches zero, GetRewardNext starts the close.
    /// Example: three entries give 3, and after three takes it is 0.
    /// </summary>
    private int RewardNum;
    private CHAR.CharaData _charaData;
    private RewardManager_In _rewardManager_In;
    private List<GameObject> _bDUIStatusPrefabs;
    private GameObject _prevSelectedObj;
    /// <summary>
    /// First set to the previous RewardNum, then overwritten after the panels are built with the
    /// loop counter minus one, e.g. three built panels leave 2.
    /// </summary>
    private int _totalRewardNum;
    /// <summary>
    /// The take-all shortcut object returned by SetConsole; SetShortCut hides it when fewer than
    /// two rewards remain.
    /// </summary>
    private GameObject _takeAllShortCut;
    /// <summary>
    /// Entry that currently has focus; OnSelectReward sets it, and Upgrade, onTouchSubmit and
    /// RewardScreenControl read it, so it must be set before any of those run.
    /// </summary>
    private RewardSave _selectRewardSave;
    /// <summary>
    /// True only while AllGet is invoking its listener chain; the magic GetReward overload reads it
    /// to add the card straight to the deck instead of opening the magic select screen.
    /// </summary>
    private bool _allget;
    /// <summary>
    /// Object handed in by RewardOpen; RewardClose and CloseScreen give it the selection back after
    /// this screen goes away.
    /// </summary>
    private GameObject _prevPanel;
    /// <summary>
    /// Stored by SetOpenTutorial and invoked at the end of Initialize, after the panels and buttons
    /// exist.
    /// </summary>
    private Action _openRewardTutorial;
    /// <summary>
    /// Set by TutorialSelectItem and invoked by EndEvent in Select and MustSelect mode; GetItem
    /// clears it before running the action, so it fires once.
    /// </summary>
    private Action _getRewardTutorial;

    /// <summary>
    /// One RewardSave per built panel, in build order. Its index field comes from the loop counter,
    /// and ShowGetView and the tutorial methods address panels by list position.
    /// </summary>
    private List<RewardSave> _rewardPanelObjects = new List<RewardSave>();
    /// <summary>
    /// Reused by AllGet as a one-shot chain of take actions; it is cleared at the start of each
    /// AllGet call.
    /// </summary>
    private UnityEvent _unityEvent = new UnityEvent();
    /// <summary>
    /// BDUI objects that react to the rewards on screen; AddCheckBDUI keeps it free of duplicates,
    /// and ShowBDUI shows each one through the cut scene.
    /// </summary>
    private List<EUIOBJ> _eEUIOBJs = new List<EUIOBJ>();

	#endregion <Parameter>

	#region <Action>

	/// <summary>
	/// Builds the screen for a fresh reward. When ResumeFlg is set, ResumeInit does all the work
	/// instead, and none of the steps below run.
	/// </summary>
	public void Initialize(RewardManager_In rewardManager_In)
    {
        if(rewardManager_In.ResumeFlg)
		{
            ResumeInit(rewardManager_In);
            return;
        }

		_rewardManager_In = rewardManager_In;

        // The masters and UI references are cached first, because CreateRewardPanelPrefab and the
        // GetReward overloads read these fields.
        _systemVariableMaster = GameManager.Ins.systemVariableMaster;
        _itemMaster = GameManager.Ins.itemMaster;
        _lacrimaMaster = GameManager.Ins.lacrimaMaster;
        _amuletMaster = GameManager.Ins.amuletMaster;
        _magicMaster = GameManager.Ins.magicMaster;
        _screenBDUI = GameManager.Ins.GetScreenBDUI();
        _saveData = GameManager.Ins.GetSaveData();
        _bDUIManager = _screenBDUI.GetComponent<BDUIManager>();
        _bDUISystemMessage = _bDUIManager.GetUIObject(EUIOBJ.SYSTEMMESSAGE);
        _bDUILacrima = _bDUIManager.GetUIObject(EUIOBJ.LACRIMA);

		// Blocks the item HUD while the screen is being built; SetShortCut turns it back on once
		// the first panel gets focus.
		SetItem(false);

		_systemMessage = _bDUISystemMessage.GetComponent<BDUISystemMessage>();
        // The tutorial reward list is put in place before the count and the panels are built.
        if(_rewardManager_In.TUTORIAL_CUTID == CUT.ECUTID.TUTORIAL_05)
		{
            _rewardManager_In.rewardDatas = new List<QUEST.RewardData>(_systemVariableMaster.tutorialVariable.rewardDatas);
        }
        // Keeps the count left over from before, and only then is RewardNum recounted from the
        // current entries.
        _totalRewardNum = RewardNum;


		// Counts reward entries, not built panels. This value is what CloseButtonUpdate counts
		// down to zero.
		RewardNum = _rewardManager_In.rewardDatas.Count;

        _charaData = _saveData.GetMainCharaData();

        // Raises the BDUI sorting so the reward screen draws over the HUD; ResetBDUIOrderInLayer
        // in the close paths undoes it.
        _bDUIManager.SetBDUIOrderInLayer(_systemVariableMaster.ScreenReward.customOrderInLayerPrm);

        // The lantern (select-cost) controls start hidden and non-interactive; only SelectCost
        // shows them again.
        _buttonLantern.gameObject.SetActive(false);
        _textSelectLantanText.SetActive(false);
        _textSelectCount.SetActive(false);
        _buttonLantern.gameObject.GetComponent<Button>().interactable = false;
        _ButtonUpGrade.SetActive(false);

        // RemoveAllAndAddListener replaces any earlier handler, so calling Initialize again on the
        // same object does not stack close handlers.
        _ButtonClose.GetComponent<Button>().RemoveAllAndAddListener(() =>
        {
            RewardClose();
        });

        // Panels must exist before the take-all and upgrade handlers, SetText and navigation run,
        // because those read _rewardPanelObjects.
        CreateRewardPanelPrefab(_rewardManager_In.rewardDatas);

        _ButtonAllGet.GetComponent<Button>().RemoveAllAndAddListener(() =>
        {
            AllGet();
        });

        _ButtonUpGrade.GetComponent<Button>().RemoveAllAndAddListener(() =>
        {
            Upgrade();
        });

        SetText();
	    // Links the panel buttons left to right in list order, so a controller moves between
	    // neighbouring rewards.
	    _rewardPanelObjects.Select(GetSlotButton).SetHorizontalNavigation();

		// ButtonInit moves and hides the close and take-all buttons according to the reward type.
		ButtonInit();
        // Opens input on this screen and on the HUD objects listed in AccseceUIOBJs.
        RewardScreenControl(true);

		UtilityManager.Ins.LanatanCostInit();

		// For a tutorial cut, the opener is only stored here and run below, once the rest of the
		// setup is done.
		if(_rewardManager_In.TUTORIAL_CUTID != CUT.ECUTID.NONE)
		{
			SetOpenTutorial(_rewardManager_In.TUTORIAL_CUTID);
        }

		_openRewardTutorial?.Invoke();


    }

    /// <summary>
    /// Turns raycasts and interaction of the item HUD canvas group on or off together.
    /// </summary>
    private void SetItem(bool Flg)
	{
        var item = GetCanvasGroup(BDUIManager.Ins.GetUIObject(EUIOBJ.ITEM));
        item.blocksRaycasts = Flg;
        item.interactable = Flg;
    }

    /// <summary>
    /// Prepares the select-cost (lantern) UI, but only when the reward type is Select; every other
    /// type gets the lantern controls hidden.
    /// </summary>
    private void SelectCost()
	{
        if(_rewardManager_In.eRewardType == eRewardType.Select)
        {
            //ボヌフィアコストの取得
            UtilityManager.Ins.LanatanCostInit();
            // Fills the lantern label from the localized string table.
            _textSelectLantanText.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString
                (COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ACTION_NUM_CNV.ToString());

			//ボヌフィアが変更されたときコストテキストのみ更新
			_saveData.ObserveEveryValueChanged(x => x.currentDungeon.SelectCost)
                .DistinctUntilChanged()
                .Subscribe( _ => SelectCostTextUpdate())
                .AddTo(_disposables);

            //チュートリアル中は機能封印
            if (_saveData.archiverecord.eCLREARCUTIDs.FindIndex(at => at == _systemVariableMaster.SystemPrm.BORNFIER_COST_CUT) != -1)
            {
				//ボヌフィアUI
				_buttonLantern.gameObject.GetComponent<Button>().RemoveAllAndAddListener(() =>
				{
					UtilityManager.Ins.LantanCost();
				});
                // Drives the hold-progress image from the hold button's elapsed time. Example: 0.5
                // s held of a 2 s holdTime gives a fill of 0.25.
                _buttonLantern.elapsed
                    .Subscribe(x =>
                    {
                        _progressImage.GetComponent<Image>().fillAmount = x / _buttonLantern.holdTime;
                    });
                // The lantern menu becomes visible only once the configured tutorial cut is in the
                // cleared list.
                _LantanMenu.GetComponent<CanvasGroup>().alpha = 1;
            }
            else
			{
                // The configured cut is not cleared yet, so the hold button stays hidden and
                // disabled.
                _buttonLantern.gameObject.SetActive(false);
                _textSelectLantanText.SetActive(false);
                _buttonLantern.gameObject.GetComponent<Button>().interactable = false;
            }
        }
        else
		{
			// Non-select rewards use no cost, so the whole lantern group is hidden.
			_buttonLantern.gameObject.SetActive(false);
			_textSelectLantanText.SetActive(false);
            _textSelectCount.SetActive(false);
			_buttonLantern.gameObject.GetComponent<Button>().interactable = false;
		}
    }

    /// <summary>
    /// Rewrites only the count text; SelectCost's observer calls this each time SelectCost changes.
    /// </summary>
    private void SelectCostTextUpdate()
    {
        _textSelectCount.GetComponent<TextMeshProUGUI>().text = _saveData.currentDungeon.SelectCost.ToString();
    }

    /// <summary>
    /// Both helpers return the component of the given type from the object itself, not from its
    /// children.
    /// </summary>
    private CustomButton GetCustomButton(GameObject obj) => obj.GetComponent<CustomButton>();
    private Button GetButton(GameObject obj) => obj.GetComponent<Button>();

    /// <summary>
    /// A null entry maps to a null button, so the navigation helpers receive one element per entry.
    /// </summary>
    private Button GetSlotButton(RewardSave reward)
    => reward == null? null: reward.obj.GetComponent<Button>();

    /// <summary>
    /// Pass true to lock this screen before a child screen (magic select) opens; the current
    /// selection is remembered. Pass false to unlock it and move the cursor back to that remembered
    /// selection.
    /// </summary>
    public void SubScreenInitialize(bool flg,bool magicselsct = false)
	{
        if(flg)
		{
            ShortCutUIManager.Ins.ClearShortCut();
            UtilityManager.Ins.AwayPointer();
            gameObject.GetComponent<CanvasGroup>().interactable = false;
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

            // Saved so the false branch can restore the cursor when the child screen returns.
            _prevSelectedObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        }
        else
		{
            // The false branch can run from a callback after the screen is gone, so the object and
            // its CanvasGroup are checked first.
            if (gameObject != null)
            {
                if (gameObject.GetComponent<CanvasGroup>())
                {
                    gameObject.GetComponent<CanvasGroup>().interactable = true;
                    gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    // Plays the select sound through SetCancelSE right before Select, which moves
                    // the cursor back.
                    if (_prevSelectedObj != null)
                    {
                        AudioManager.Ins.SetCancelSE(AUDIO.ESE.SELECT);
                        _prevSelectedObj.GetComponent<Button>().Select();
                    }
                }
            }
        }
    }

    /// <summary>
    /// ショートカットの設定をする
    /// </summary>
    /// <param name="takeall"></param>
    /// <param name="take"></param>
    private void SetShortCut(bool takeall, bool take, bool upgrade = false)
    {
        // Rebuilds the bottom shortcut bar for the focused entry. takeall adds the take-all
        // shortcut, take tells whether the focused entry is already taken (which hides "get"), and
        // upgrade adds the upgrade shortcut. Every call starts from an empty bar and ends by
        // unlocking the item HUD.
        ShortCutUIManager.Ins.ClearShortCut();

        //閉じる
        if (_rewardManager_In.eRewardType != eRewardType.MustSelect)
        {
            // MustSelect gets no close shortcut, because the player must pick one reward.
            ShortCutUIManager.Ins.SetConsole(_ButtonClose, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_CLOSE.ToString())
                   , false, false, "", false, false, false, 1,
                       () =>
                       {
                           RewardClose();
                       }, false, false);
        }

        // During a tutorial cut without take-all, the bar is cleared again, which also removes the
        // close shortcut added above.
        if (_rewardManager_In.TUTORIAL_CUTID != CUT.ECUTID.NONE && takeall == false)
		{
            ShortCutUIManager.Ins.ClearShortCut();
        }

        // With nothing left to take, only the close shortcut can remain.
        if (RewardNum != 0)
        {
            //取得
            if (!take)
            {
				// The get shortcut runs onTouchSubmit, which clicks the focused panel just as a
				// direct press would.
				ShortCutUIManager.Ins.SetConsole(_ButtonGet, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_GETREWARD.ToString())
                   , false, false, "", false, false, false, 1,
                       () =>
                       {
                           onTouchSubmit();
                       }, false, false);
			}

            //一括取得
            if (takeall)
            {
                // Take-all is registered and then hidden when fewer than two rewards remain.
                // Example: RewardNum 1 hides it, RewardNum 2 keeps it.
                _takeAllShortCut = ShortCutUIManager.Ins.SetConsole(_ButtonAllGet, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_TAKEALL.ToString())
                    , false, false, "", false, false, false, 1,
                        () =>
                        {
                            AllGet();
                        }, false, false);

                if (RewardNum < 2)
                    _takeAllShortCut.SetActive(false);
            }

            // The upgrade shortcut sits bottom-left and also shows a tip. The first time, the
            // upgrade tutorial id is queued, if it has not been seen yet.
            if (upgrade)
            {
                ShortCutUIManager.Ins.SetConsole(_ButtonUpGrade, ESHORTCUTLAYOUT.BOTTOM_L, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_BUTTON.ToString())
                    , false, false, "", false, false, false, 1,
                        () =>
                        {
                            Upgrade();
                        }, false, false, true);

                UtilityManager.Ins.ShowTips(gameObject, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_30);

                //TutoialCheck
                if (!UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_041))
                {
                    var tutorialids = new List<TUT.TUTORIALID>();
                    tutorialids.Add(TUT.TUTORIALID.TR_QUEST_041);
                    UtilityManager.Ins.AddTutorial(tutorialids);
                }
            }
        }

		// Re-enables the item HUD that Initialize blocked with SetItem(false).
		SetItem(true);
	}

	/// <summary>
	/// Sets up the header for the reward type. All three cases run the same animation: the front
	/// plates scale x from 0 to 0.5 in 0.17 s and the back plates in 0.2 s, then the back plates
	/// ease out to fixed positions. The cases differ only in colours and texts.
	/// </summary>
	private void SetText()
    {
        _imageTitleBase_L_Select.SetActive(true);
        _imageTitleBase_R_Select.SetActive(true);
        _imageTitleBase_L_Select_B.SetActive(true);
        _imageTitleBase_R_Select_B.SetActive(true);
        _textButtonUpgrade.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_BUTTON);

        // Nomal uses the normal palette and labels the count title with the take-all string.
        // Select uses the replace or select palette, depending on ReplaceFlg. MustSelect uses its
        // own palette and the dungeon-reward label.
        switch (_rewardManager_In.eRewardType)
        {
            case eRewardType.Nomal:
                // The scale x is set to 0 right before the tween, so the plates grow from nothing
                // each time the screen opens.
                _imageTitleBase_L_Select.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_R_Select.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_L_Select.GetComponent<RectTransform>().DOScaleX(0.5f, 0.17f).SetEase(Ease.InCubic);
                _imageTitleBase_R_Select.GetComponent<RectTransform>().DOScaleX(0.5f, 0.17f).SetEase(Ease.InCubic);

                _imageTitleBase_L_Select_B.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_R_Select_B.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_L_Select_B.GetComponent<RectTransform>().DOScaleX(0.5f, 0.2f).SetEase(Ease.InCubic);
                _imageTitleBase_R_Select_B.GetComponent<RectTransform>().DOScaleX(0.5f, 0.2f).SetEase(Ease.InCubic);

                _imageTitleBase_L_Select_B.GetComponent<RectTransform>().DOLocalMove(new Vector3(-132, 207), 0.32f, false).SetEase(Ease.OutBack);
                _imageTitleBase_R_Select_B.GetComponent<RectTransform>().DOLocalMove(new Vector3(137, 207), 0.32f, false).SetEase(Ease.OutBack);

                _textTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE);
                _textButtonClose.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_SKIP);
                _textSelectCountTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ALL_GET);

                _imageTitleBase_L_Select.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase;
                _imageTitleBase_R_Select.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase;
   
                _imageTitleBase_L_Select_B.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_dark;
                _imageTitleBase_R_Select_B.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_dark;

                _textSelectCountTitle.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardText;

                _textSelectCountTitle.SetActive(true);
                break;

            case eRewardType.Select:
                _imageTitleBase_L_Select.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_R_Select.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_L_Select.GetComponent<RectTransform>().DOScaleX(0.5f, 0.17f).SetEase(Ease.InCubic);
                _imageTitleBase_R_Select.GetComponent<RectTransform>().DOScaleX(0.5f, 0.17f).SetEase(Ease.InCubic);

                _imageTitleBase_L_Select_B.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_R_Select_B.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_L_Select_B.GetComponent<RectTransform>().DOScaleX(0.5f, 0.2f).SetEase(Ease.InCubic);
                _imageTitleBase_R_Select_B.GetComponent<RectTransform>().DOScaleX(0.5f, 0.2f).SetEase(Ease.InCubic);
               
                _imageTitleBase_L_Select_B.GetComponent<RectTransform>().DOLocalMove(new Vector3(-132, 207), 0.32f, false).SetEase(Ease.OutBack);
                _imageTitleBase_R_Select_B.GetComponent<RectTransform>().DOLocalMove(new Vector3(137, 207), 0.32f, false).SetEase(Ease.OutBack);
                _textButtonClose.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_SKIP);
				// The replace variant shows its tip only when no cut screen is open, so it does
				// not cover a running cut scene.
				if (_rewardManager_In.ReplaceFlg)
				{
                    if(GameManager.Ins.GetCutScreen() == null)
					{
						UtilityManager.Ins.ShowTips(gameObject, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_31);
					}
                    _imageTitleBase_L_Select.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Replace;
                    _imageTitleBase_R_Select.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Replace;

                    _imageTitleBase_L_Select_B.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Replace_dark;
                    _imageTitleBase_R_Select_B.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Replace_dark;

                    _textSelectCountTitle.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardText_Replace;

                    _textSelectCountTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REPLACE_CARD);

                }
				else
				{

                    _imageTitleBase_L_Select.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Select;
                    _imageTitleBase_R_Select.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Select;
                    
                    _imageTitleBase_L_Select_B.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Select_dark;
                    _imageTitleBase_R_Select_B.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Select_dark;

                    _textSelectCountTitle.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardText_Select;

                    _textSelectCountTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_SELECT_ITEM);
                }

                break;

            case eRewardType.MustSelect:
                _imageTitleBase_L_Select.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_R_Select.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_L_Select.GetComponent<RectTransform>().DOScaleX(0.5f, 0.17f).SetEase(Ease.InCubic);
                _imageTitleBase_R_Select.GetComponent<RectTransform>().DOScaleX(0.5f, 0.17f).SetEase(Ease.InCubic);

                _imageTitleBase_L_Select_B.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_R_Select_B.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
                _imageTitleBase_L_Select_B.GetComponent<RectTransform>().DOScaleX(0.5f, 0.2f).SetEase(Ease.InCubic);
                _imageTitleBase_R_Select_B.GetComponent<RectTransform>().DOScaleX(0.5f, 0.2f).SetEase(Ease.InCubic);
               
                _imageTitleBase_L_Select_B.GetComponent<RectTransform>().DOLocalMove(new Vector3(-132, 207), 0.32f, false).SetEase(Ease.OutBack);
                _imageTitleBase_R_Select_B.GetComponent<RectTransform>().DOLocalMove(new Vector3(137, 207), 0.32f, false).SetEase(Ease.OutBack);

                _imageTitleBase_L_Select.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Select_must;
                _imageTitleBase_R_Select.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Select_must;

                _imageTitleBase_L_Select_B.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Select_dark_must;
                _imageTitleBase_R_Select_B.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardBase_Select_dark_must;

                _textSelectCountTitle.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorRewardText_Select;

                _textSelectCountTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EN_DUNGEON_REWARD);

                break;
        }

    }

    /// <summary>
    /// Nomal keeps the default layout. Select centres the close button and hides take-all, since
    /// only one reward may be picked. MustSelect hides both buttons, leaving a panel press as the
    /// only way forward.
    /// </summary>
    private void ButtonInit()
    {
        switch (_rewardManager_In.eRewardType)
        {
            case eRewardType.Nomal:
                break;
            case eRewardType.Select:
                {
                    // Only the x of the local position changes; y and z keep their prefab values.
                    var trans_x = _ButtonClose.transform.localPosition;
                    trans_x.x = 0;
                    _ButtonClose.transform.localPosition = trans_x;
                    _ButtonAllGet.SetActive(false);
                    break;
                }

			case eRewardType.MustSelect:
                _ButtonAllGet.SetActive(false);
				_ButtonClose.SetActive(false);
                break;
		}
    }

    /// <summary>
    /// Opens the magic select screen in ENHANCE mode for the focused magic reward. When MaxGrade
    /// reports 0, it plays the cancel sound and shows a warning instead, and nothing opens.
    /// </summary>
    private void Upgrade()
    {
        // Reads only the first magic id of the focused entry; magic panels store exactly one id in
        // MAGICIDs.
        var grade = UtilityManager.Ins.MaxGrade(_selectRewardSave.MAGICIDs[0], null);
        if (grade == 0)
        {
			AudioManager.Ins.PlaySE(AUDIO.ESE.CANCEL);
			UtilityManager.Ins.SetSystemMessagePop
                (UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_ERROR_01),
                COMDATA.ETEXTTYPE.WARNING, 2.0f, null);
            return;
        }
        // Clears tips before the child screen opens.
        UtilityManager.Ins.AwayTips();
        // CallEvent runs when the enhance finishes and marks this reward taken through EndEvent.
        // ReturnEvent_UI runs when the child screen hands control back and unlocks this screen.
        UnityEvent CallEvent = new UnityEvent();
        CallEvent.AddListener(() =>
        {
            EndEvent(_selectRewardSave);
        });

        UnityEvent ReturnEvent_UI = new UnityEvent();

        var magicreward = new MAGICSELECT.MagicReward();
        magicreward.magicSlotData = new MAGIC.MagicSlotData();

        // The reward slot is rebuilt from the entry's id and extra-magic data; no stored slot
        // object is used here.
        magicreward.magicSlotData.EMAGICID = _selectRewardSave.MAGICIDs[0];

        //報酬が復帰用であったら、復帰用データより拡張マジックデータ取得
        if(_rewardManager_In.ResumeFlg)
		{
            // The index of the focused entry is used as the position in the saved resume list, so
            // both lists must be in the same order.
            int index = _selectRewardSave.index;
            // The extra magic data is read from the saved resume entry at the same index.
            magicreward.magicSlotData.ExMagic.eSINGULAR = _saveData.currentDungeon.rewardSaveResume.rewardSaves[index].exMagic.eSINGULAR;
		}
        else
		{
            // On a fresh screen, the extra-magic data comes from the entry built by
            // CreateRewardPanelPrefab.
            magicreward.magicSlotData.ExMagic.eSINGULAR = _selectRewardSave.exMagic.eSINGULAR;
        }

        ReturnEvent_UI.AddListener(() =>
        {
            SubScreenInitialize(false);
        });

        MAGICSELECT.MagicSelectManager_In magicSelectManager_In = new MAGICSELECT.MagicSelectManager_In();
        magicSelectManager_In.eSELECTMAGICMODE = MAGICSELECT.ESELECTMAGICMODE.ENHANCE;

        

        // An entry that was already taken does not open the enhance screen.
        if (!_selectRewardSave.GetFlg)
        {
			CHAR.CharaData charaData;
            //Mugenモードの場合は対象のキャラデータに追加
            if (_selectRewardSave.eCHARAID != CHAR.ECHARAID.CH_None)
            {
                // A reward tied to a character goes to that character; otherwise it goes to the
                // main character.
                charaData = _saveData.charaDatas.Find(cd => cd.PlayerData.eCHARAID == _selectRewardSave.eCHARAID);
            }
            else
            {
                charaData = _charaData;
            }
            magicSelectManager_In.SEQ = charaData.SEQ;
            magicSelectManager_In.magicReward = magicreward;
            magicSelectManager_In.EndEvent = CallEvent;
            magicSelectManager_In.EndEvent_UI = ReturnEvent_UI;

            // ReplaceCard is false, so the child screen enhances a card and does not swap one.
            magicSelectManager_In.ReplaceCard = false;

            // Locks this screen and remembers its focus before the child screen takes over.
            SubScreenInitialize(true,false);
            GameManager.Ins.OpenSelectMagicScreen(magicSelectManager_In);
        }
    }

    //一括取得
    private void AllGet()
	{
        // Takes every untaken entry in one pass. One action per entry is queued on _unityEvent, a
        // final AutoCloseScreen is added, and all of them run in list order in a single Invoke.
        UtilityManager.Ins.AwayTips();
        // Raised for the whole chain so the magic overload adds cards directly; it is lowered
        // again after Invoke returns.
        _allget = true;

        // Clears listeners left over from an earlier AllGet.
        _unityEvent.RemoveAllListeners();
		//報酬ポップアップにしてから追加する
		foreach (var reward in _rewardPanelObjects)
        {
            // Entries already taken are skipped, so pressing take-all twice does not grant
            // anything twice.
            if (!reward.GetFlg)
            {
                // Most types call their GetReward overload directly, which skips the SelectCost
                // check in CommonRewardGet.
                switch (reward.rEWARDTYPE)
                {
                    case QUEST.EREWARDTYPE.LACRIMA:
						_unityEvent.AddListener(() =>
                        {
							GetReward(reward, reward.lacrimaData);
                        });
                        break;

					case QUEST.EREWARDTYPE.ITEM:
                        _unityEvent.AddListener(() =>
                        {
							GetReward(reward, reward.itemData);
                        });
                        break;

                    case QUEST.EREWARDTYPE.JEWEL:
                        _unityEvent.AddListener(() =>
                        {
                            GetReward(reward, reward.NUM);
                        });
                        break;

                    case QUEST.EREWARDTYPE.MAGIC:
                        _unityEvent.AddListener(() =>
                        {
                            // Magic goes through the panel's own click handler, so it takes the
                            // same CommonRewardGet path as a manual press, with _allget still
                            // raised.
                            reward.obj.GetComponent<Button>().onClick.Invoke();
                        });
                        break;

                    case QUEST.EREWARDTYPE.AMULET:
                        _unityEvent.AddListener(() =>
                        {
                            GetReward(reward, reward.eAMULETID);
                        });
                        break;

                    case QUEST.EREWARDTYPE.SKILL:
                        _unityEvent.AddListener(() =>
                        {
                            GetReward(reward, reward.eABILITID);
                        });
                        break;
                    case QUEST.EREWARDTYPE.LANTAN:
                        _unityEvent.AddListener(() =>
                        {
                            GetRewardLantan(reward, reward.NUM);
                        });
                        break;
                    case QUEST.EREWARDTYPE.STATUS:
                        _unityEvent.AddListener(() =>
                        {
                            GetRewardStatus(reward, reward.STATUS, reward.NUM);
                        });
                        break;
                }
            }
        }
		// Added last, so it checks the flags only after every take above has run.
		_unityEvent.AddListener(() =>
        {
            AutoCloseScreen();
        });
        _unityEvent.Invoke();
        // Lowered here because every queued action has already run synchronously inside Invoke.
        _allget = false;
    }

    /// <summary>
    /// Closes after a take-all only when every panel is flagged taken. If a take failed (for
    /// example a full item bag), that entry stays untaken and the screen stays open.
    /// </summary>
    private void AutoCloseScreen()
	{
		var allget = true;
		foreach (var r in _rewardPanelObjects)
		{
			if (!r.GetFlg)
				allget = false;
		}
		// When the counter already reached zero, GetRewardNext has started the close.
		if(allget && RewardNum != 0)
		{
            StartCoroutine(CoCloseScreen());
		}
	}

    /// <summary>
    /// Locks every panel and the screen, waits WaitCloseScreen seconds so the last effect can play,
    /// then closes through RewardClose.
    /// </summary>
    private IEnumerator CoCloseScreen()
    {
        //ポインターを大げさに消違しているのは、子ポップアップの時に対象のアイテムにPointerがかぶってしまするため
		UtilityManager.Ins.AwayPointer();

		// Both Button and CustomButton are disabled as well as the canvas group, so neither clicks
		// nor select events reach a panel during the wait.
		foreach (var reward in _rewardPanelObjects)
        {
            reward.obj.GetComponent<CanvasGroup>().interactable = false;
            reward.obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            reward.obj.GetComponent<Button>().enabled = false;
            reward.obj.GetComponent<CustomButton>().enabled = false;
        }

        RewardScreenControl(false);
        //ショートカットを消す
        ShortCutUIManager.Ins.ClearShortCut();
        gameObject.GetComponent<CanvasGroup>().interactable = false;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
        // Turns off the event listener on this object for the wait, so no input reaches the
        // screen.
        UtilityManager.Ins.EnableEventListener(this.gameObject, false);
        yield return new WaitForSeconds(_systemVariableMaster.ScreenReward.WaitCloseScreen);

        // RewardClose decides between a full close and a resumable close, using CheckRewardNum.
        RewardClose();
    }

    /// <summary>
    /// Simulates a press of the focused panel; it does nothing when no panel has had focus yet.
    /// </summary>
    private void onTouchSubmit()
    {
        if (_selectRewardSave != null)
		{
            GetButton(_selectRewardSave.obj).onClick.Invoke();
        }
	}

    /// <summary>
    /// Runs when a panel gains focus. It records the entry, works out whether the upgrade button
    /// should show, rebuilds the shortcuts, and in the select modes raises the focused panel.
    /// </summary>
    private void OnSelectReward(RewardSave rs)
    {
	    _selectRewardSave = rs;
        // Starts hidden for every entry; the checks below show the button again only for an
        // eligible magic reward.
        var UpgradeFlg = false;
        _ButtonUpGrade.SetActive(false);
        switch (_rewardManager_In.eRewardType)
        {
            // Nomal allows upgrade only outside tutorials, without ReplaceFlg, for an untaken
            // magic reward.
            case eRewardType.Nomal:
                //魔法はチュートリアルには出ない事と、被りが有り、グレードアップが可能な場合
                if (!UtilityManager.Ins.IsTutorial() && !_rewardManager_In.ReplaceFlg && !rs.GetFlg && rs.rEWARDTYPE == QUEST.EREWARDTYPE.MAGIC)
                {
                    // Counts copies of this magic already in decks: only the target character's
                    // deck when the reward has one, otherwise every character's deck. Example: no
                    // target and two characters each holding one copy gives 2.
                    var count = 0;
                    foreach (var chara in _saveData.charaDatas)
                    {
                        if (rs.eCHARAID != CHAR.ECHARAID.CH_None)
                        {
                            if (chara.PlayerData.eCHARAID == rs.eCHARAID)
                                count += chara.PlayerData.currentLacryma.MagicList.Count(m => m.EMAGICID == rs.MAGICIDs[0]);
                        }
                        else
                        {
                            count += chara.PlayerData.currentLacryma.MagicList.Count(m => m.EMAGICID == rs.MAGICIDs[0]);
                        }
                    }
                    // Upgrade needs at least one copy owned and a MaxGrade above 0; any other
                    // result leaves the button hidden.
                    if (count > 0)
                    {
                        if (UtilityManager.Ins.MaxGrade(rs.MAGICIDs[0], null) > 0)
                        {
                            UpgradeFlg = true;
                            _ButtonUpGrade.SetActive(true);
                        }
                        else
                        {
                            _ButtonUpGrade.SetActive(false);
                        }
                    }
                    else
                    {
                        _ButtonUpGrade.SetActive(false);
                    }
                }

                // Nomal passes takeall true, so take-all can be offered.
                SetShortCut(true, rs.GetFlg, UpgradeFlg);
                break;

            // Select runs the same checks but does not require the entry to be untaken.
            case eRewardType.Select:
                //魔法はチュートリアルには出ない事と、被りが有り、グレードアップが可能な場合
                if (!UtilityManager.Ins.IsTutorial() && !_rewardManager_In.ReplaceFlg && rs.rEWARDTYPE == QUEST.EREWARDTYPE.MAGIC)
                {
                    var count = 0;
                    foreach (var chara in _saveData.charaDatas)
                    {
                        if (rs.eCHARAID != CHAR.ECHARAID.CH_None)
                        {
                            if (chara.PlayerData.eCHARAID == rs.eCHARAID)
                                count += chara.PlayerData.currentLacryma.MagicList.Count(m => m.EMAGICID == rs.MAGICIDs[0]);
                        }
                        else
                        {
                            count += chara.PlayerData.currentLacryma.MagicList.Count(m => m.EMAGICID == rs.MAGICIDs[0]);
                        }
                    }
                    if (count > 0)
                    {
                        if (UtilityManager.Ins.MaxGrade(rs.MAGICIDs[0], null) > 0)
                        {
                            UpgradeFlg = true;
                            _ButtonUpGrade.SetActive(true);
                        }
                        else
                        {
                            _ButtonUpGrade.SetActive(false);
                        }
                    }
                    else
                    {
                        _ButtonUpGrade.SetActive(false);
                    }
                }

                // Select passes takeall false, since only one reward may be taken.
                SetShortCut(false, rs.GetFlg, UpgradeFlg);
                break;

            // MustSelect never offers upgrade.
            case eRewardType.MustSelect:
                SetShortCut(false, rs.GetFlg);
                break;
        }

        // The focused panel sits at y -5 and the others at -10, the same offsets CoRewardAnimation
        // tweens to, so a focus change only moves panels between those two heights.
        if (_rewardManager_In.eRewardType == eRewardType.Select || _rewardManager_In.eRewardType == eRewardType.MustSelect)
        {
			foreach (var reward in _rewardPanelObjects)
			{
				if (rs.index != reward.index)
				{
					reward.obj.GetComponent<RewardPanelManager>().NotSelect();
					reward.obj.transform.localPosition = new Vector3(reward.obj.transform.localPosition.x, -10);
				}
				else
				{
					reward.obj.GetComponent<RewardPanelManager>().SetSelectColor();
					reward.obj.transform.localPosition = new Vector3(reward.obj.transform.localPosition.x, -5);
				}
			}
        }
    }

    //報酬プレハブの生成
    private void CreateRewardPanelPrefab(List<QUEST.RewardData> rewardDatas)
    {
        // Title is declared outside the loop, so a case that does not set it (such as JEWEL) keeps
        // the value left by the previous entry.
        string Title = "";
        int i = 0;
        string ItemName, ItemDesc;

        // Magic ids already placed on this screen; CheckMagicList receives them so a random magic
        // is not repeated among the panels.
        List<MAGIC.EMAGICID> craetedMagic = new();
        CHAR.CharaData charaData = null;

        // The BDUI reaction list is rebuilt from scratch for this set of rewards.
        _eEUIOBJs.Clear();
        //Popup作成

        foreach (var reward in rewardDatas)
        {
            // Each entry gets a fresh panel under the layout object, named after the prefab plus
            // its loop index, and is added to the list before its content is filled in.
            RewardSave rewardSave = new RewardSave();
            rewardSave.obj = Instantiate(_rewardPabelPrefab);
            rewardSave.obj.transform.SetParent(_layoutReward.transform);
            rewardSave.GetFlg = false;
            rewardSave.rEWARDTYPE = reward.eREWARDTYPE;
            rewardSave.index = i;
            rewardSave.obj.name = _rewardPabelPrefab.name + i.ToString();
            _rewardPanelObjects.Add(rewardSave);

            //先に入れておく
            var GetEvent = new UnityEvent();
            var rewardpanel = rewardSave.obj.GetComponent<RewardPanelManager>();

            // Focus on any panel routes to OnSelectReward with that panel's own RewardSave,
            // captured per iteration.
            rewardSave.obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
            {
                OnSelectReward(rewardSave);
            });

			// Skill rewards choose their character first, because the duplicate check below needs
			// that character's deck.
			CHAR.ECHARAID skillcid = CHAR.ECHARAID.CH_None;
            if (reward.eREWARDTYPE == QUEST.EREWARDTYPE.SKILL)
            {
                skillcid = GetCharaID(reward.eABILITID, i);
                var cd = _saveData.charaDatas.Find(c => c.PlayerData.eCHARAID == skillcid);

                if (cd != null)
                {
                    //このキャラが使えるすべてのスキルを取得
                    var count = 0;
                    // Counts the event skills the character already holds by looking up each held
                    // ability in the ability master.
                    foreach (var aid in cd.PlayerData.currentLacryma.AbilityIds)
                    {
                        var ab = GameManager.Ins.abilityMaster.ABILITIES.Find(a => a.ID == aid);
                        if (ab.EVENT_SKILL)
                            count++;
                    }


                    // A skill the character already knows, or a character already at
                    // Event_SKILL_MAX event skills, has the reward entry itself rewritten into a
                    // single item.
                    if (cd.PlayerData.currentLacryma.AbilityIds.FindIndex(ids => ids == reward.eABILITID) != -1 || _systemVariableMaster.SystemPrm.Event_SKILL_MAX <= count)
                    {
                        //既に覚えているスキルが出たらアイテムに置き換える
                        int Ran = CALBETECRandom.Range(0, 10);
                        // The item depends on the draw: 9 gives the first item; 7 or 8 the second;
                        // 5 or 6 the third; 4 the fourth; 3 the fifth; 2 the sixth; any lower
                        // value the last.
                        if (Ran > 8)
                        {
                            reward.eITEMID = ITEM.EITEMID.IT_goldenlabyrinthfish;
                        }
                        else if (Ran > 6)
                        {
                            reward.eITEMID = ITEM.EITEMID.IT_Meet_B;
                        }
                        else if (Ran > 4)
                        {
                            reward.eITEMID = ITEM.EITEMID.IT_goldenlabyrinthmushroom;
                        }
                        else if (Ran > 3)
                        {
                            reward.eITEMID = ITEM.EITEMID.IT_Exball;
                        }
                        else if (Ran > 2)
                        {
                            reward.eITEMID = ITEM.EITEMID.IT_Hotaru;
                        }
                        else if (Ran > 1)
                        {
                            reward.eITEMID = ITEM.EITEMID.IT_Water;
                        }
                        else
                        {
                            reward.eITEMID = ITEM.EITEMID.IT_NetherApple;
                        }

                        // Both the data entry and the RewardSave are switched to ITEM, so the ITEM
                        // case below builds the panel.
                        reward.eREWARDTYPE = QUEST.EREWARDTYPE.ITEM;
                        reward.NUM = 1;
                        rewardSave.rEWARDTYPE = QUEST.EREWARDTYPE.ITEM;
                    }
                }
            }

            switch (reward.eREWARDTYPE)
            {
                // The lacrima amount passes through the amulet effect for lacrima gains, then
                // through CheckGetLaclimaNum. The result is written back to the entry, so the
                // panel shows the amount that will actually be given.
                case QUEST.EREWARDTYPE.LACRIMA:
                    Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_LACRIMA.ToString());
                    LA.Lacrima lacrima = _lacrimaMaster.Lacrimas.Find(lm => lm.ID == reward.eLACRIMAID);
                    var lacrimaData = new LacrimaData();
                    rewardSave.lacrimaData = lacrimaData;
                    rewardSave.NUM = reward.NUM;
                    lacrimaData.eLACRIMAID = reward.eLACRIMAID;
                    lacrimaData.Number = reward.NUM;

                    var r = new AMULET.AmuletEffect_return();
                    r.eFFECTTIMING = AMULET.EEFFECT_TIMING.DUNGEON_LACRIMA_GET;
                    r.GetNum = lacrimaData.Number;
                    lacrimaData.Number = AMULET.AmuletEffectManager.Ins.AmuletEffect_return_Get(r);
                    lacrimaData.Number = UtilityManager.Ins.CheckGetLaclimaNum(lacrimaData);
                    reward.NUM = lacrimaData.Number;

                    ItemName = lacrima.NAME + "x" + reward.NUM.ToString();
                    ItemName = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_LACRIMA.ToString()) + lacrimaData.Number.ToString();
                    ItemDesc = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DESCRIPTION_LACRIMA);

                    // MULTI quests swap in the red lacrima icon; SOLO and MUGEN keep the master
                    // icon.
                    var sprite = lacrima.ICON;
                    //魔界と霊界の専用リプライスメント
                    switch (_saveData.currentDungeon.eQUESTTYPE)
                    {
                        case QUEST.EQUESTTYPE.MULTI:
                            sprite = GameManager.Ins.systemVariableMaster.SystemImage.ImageLacrimaREDIcon;
                            break;
                        case QUEST.EQUESTTYPE.SOLO:
                            break;
                        case QUEST.EQUESTTYPE.MUGEN:
                            break;
                    }
                    rewardpanel.SetPanel(sprite
                            , ItemName, ItemDesc, Title, "");

					// The take action is put on GetEvent, and the button runs it through
					// CommonRewardGet, so every type passes the select-cost check on a manual
					// press.
					GetEvent.AddListener(() =>
					{
						GetReward(rewardSave, lacrimaData);
					});
                    rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
						CommonRewardGet(GetEvent);
                    });

					//BDUI反応リストの作成
					AddCheckBDUI(EUIOBJ.LACRIMA);
                    break;

                case QUEST.EREWARDTYPE.ITEM:
                    Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_ITEM.ToString());
                    // The item lookup assumes the id exists in the item master; the name,
                    // description and sub-description all come from it.
                    ITEM.Item item = _itemMaster.Items.Find(im => im.ID == reward.eITEMID);
                    ItemName = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, item.ID.ToString());
                    ItemDesc = UtilityManager.Ins.MakeItemDesc(item.ID);
					string ItemDescSub = UtilityManager.Ins.MakeDescriptionSubItem(item.ID);
					// Battle-only items get an extra note line under the description.
					if (item.eITEMTYPE == ITEM.EITEMTYPE.BATTLE_ONLY)
                    {
                        ItemDesc += "\n" + UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ITEM_NOTE);
                    }

                    rewardpanel.SetPanel(item.ITEMICON, ItemName, ItemDesc, Title, ItemDescSub);

                    // The item count handed to the save data is the entry's NUM, while the
                    // RewardSave's own NUM is set to 1.
                    var itemData = new ItemData();
                    itemData.eITEMID = reward.eITEMID;
                    itemData.Number = reward.NUM;
                    rewardSave.itemData = itemData;
                    rewardSave.NUM = 1;
                    GetEvent.AddListener(() =>
                    {
                        GetReward(rewardSave, itemData);
                    });
                    rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
                    {
						CommonRewardGet(GetEvent);
                    });

                    //BDUI反応リストの作成
                    AddCheckBDUI(EUIOBJ.ITEM);
                    AddCheckBDUI(EUIOBJ.CHARASTATUS);
                    break;

                case QUEST.EREWARDTYPE.JEWEL:
					// The jewel amount is the panel name; the shared jewel icon is used.
					ItemName = reward.NUM.ToString();
                    ItemDesc = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DESCRIPTION_JEWEL);
                    rewardpanel.SetPanel(_imageJewelIcon, ItemName, ItemDesc, Title, "");
                    rewardSave.NUM = reward.NUM;
					GetEvent.AddListener(() =>
					{
						GetReward(rewardSave, reward.NUM);
                    });
					rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);

                    });
					break;

                case QUEST.EREWARDTYPE.MAGIC:
                    Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_MAGIC.ToString());
                    MAGIC.Magic magic = null;

                    MAGIC.MagicSlotData magicSlotData = null;

                    // An entry without magic ids gets a magic drawn from the character's slot
                    // rules; an entry with ids uses its first id.
                    if (reward.eMAGICIDs == null || reward.eMAGICIDs.Count() == 0)
                    {
                        //マジックスロットから取得
                        if (_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
                        {
                            // In MUGEN quests, the receiving character is drawn at random from the
                            // party and its face is shown on the panel.
                            var index = CALBETECRandom.Range(0, _saveData.charaDatas.Count);

                            charaData = _saveData.charaDatas[index];

                            rewardpanel.SetFace(charaData.PlayerData.eCHARAID);
                            rewardSave.eCHARAID = charaData.PlayerData.eCHARAID;
                        }
                        else
                        {
                            charaData = _charaData;
                        }

						//現在のマジックリストと演出済みリストから出てこないマジックを取得
						var room = _saveData.currentDungeon.QuestDetails.eROOMTYPEs.Find(er=> er.eROOMTYPE == _saveData.currentDungeon.CURRENT_ROOMTYPE);
						// The current room's magic-difference settings, when the quest defines
						// that room type, are passed into the draw; otherwise null is passed.
						QUEST.RewardMagicDiff rewardMagicDiff = null;
						if(room != null)
						{
							rewardMagicDiff = room.rewardMagicDiff;
						}
						magicSlotData = UtilityManager.Ins.CheckMagicList(charaData, _saveData.currentDungeon.qUESTID,rewardMagicDiff, craetedMagic,_saveData.tmpQuestData.Difficulty);

						// The drawn id is looked up in the master and cloned with the drawn
						// extra-magic data.
						magic = _magicMaster.MAGICs.Find(mg => mg.ID == magicSlotData.EMAGICID).CloneMagic(magicSlotData.ExMagic,magicSlotData.ex);
                        // A null magic removes the panel again. The continue skips the counter
                        // step at the loop end, so the next entry is built with the same index.
                        if(magic == null)
						{
                            Destroy(rewardSave.obj);
                            _rewardPanelObjects.RemoveAll(rp => rp.index == i);
                            continue;

                        }
                        else
						{
                            craetedMagic.Add(magic.ID);
						}
                    }
                    else
                    {
                        //指定マジックIDから生成

                        magic = _magicMaster.MAGICs.Find(mg => mg.ID == reward.eMAGICIDs[0]);
                        // A slot holding only the id is built, so this path carries no extra-magic
                        // data.
                        magicSlotData = new MAGIC.MagicSlotData();
                        magicSlotData.EMAGICID = magic.ID;


                        //Mugenモードの場合は対象のキャラの画像に変える
                        if (_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
                        {
                            // In MUGEN quests the character comes from GetCharaID with this
                            // entry's loop index.
                            var eCHARAID = GetCharaID(magicSlotData.EMAGICID, i);

                            charaData = _saveData.charaDatas.Find(cd => cd.PlayerData.eCHARAID == eCHARAID);

                            rewardpanel.SetFace(charaData.PlayerData.eCHARAID);
                            rewardSave.eCHARAID = charaData.PlayerData.eCHARAID;
                        }
                        else
                        {
                            charaData = _charaData;
                        }
                    }

                    ItemName = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, magic.ID.ToString());
                    ItemDesc = UtilityManager.Ins.GetMagicDiscription(magic.ID, magicSlotData,false,charaData);
                    var ElementDesc = "";
                    if (magic.ELEMENT != COMDATA.EELEMENT.NONE)
                    {
                        ElementDesc
                            = UtilityManager.Ins.ElementDiscription(magic); ;
                    }

                    // The single id stored on the RewardSave is what Upgrade and OnSelectReward
                    // read back as MAGICIDs[0].
                    List<MAGIC.EMAGICID> createMagicid = new List<MAGIC.EMAGICID>();
                    createMagicid.Add(magic.ID);

                    // A magic command card is instantiated in its reward view and later placed
                    // inside the panel.
                    rewardSave.magicicon = Instantiate(_magicCommandPrefab);
                    rewardSave.magicicon.GetComponent<MagicCommandManager>().SetRewardView();

					var exvalue_ = magicSlotData.Value;
					var exmagic = magicSlotData.ExMagic;

					ItemDescSub = "";
					// The description is split in two: the part GetStringRegex extracts becomes
					// the sub-text with * turned into line breaks, and the remaining text stays
					// the main description.
					ItemDesc = UtilityManager.Ins.GetMagicDiscription(magic.ID, magicSlotData,false,charaData);
					string ItemDescArray = UtilityManager.Ins.GetStringRegex(ItemDesc).Replace("*", Environment.NewLine);
					ItemDesc = UtilityManager.Ins.GetStringRegexMain(ItemDesc);
                    ItemDescSub = UtilityManager.Ins.MakeDescriptionSub(ItemDescArray, magic.MAGICKINDs, magicSlotData.ExMagic.eSINGULAR, magic);
                    // Auto-drop magic appends its note to the sub-text, on a new line when the
                    // sub-text is not empty.
                    if(magic.AUTO_DROP)
					{
						if (ItemDescSub != "")
						{
							ItemDescSub += System.Environment.NewLine;
						}
						ItemDescSub = ItemDescSub + UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AUTO_DROP_DESC_DESC.ToString());
					}

					// The panel's singular marker is shown for a non-default singular value or for
					// the one id checked below.
					var singularFlg = false;
					if (magicSlotData.ExMagic.eSINGULAR != default)
					{
						singularFlg = true;
					}
					if (magicSlotData.EMAGICID == MAGIC.EMAGICID.MG_MJ_AREGRIA)
					{
						singularFlg = true;
					}

					// The panel also receives MaxGrade for this magic and character.
					rewardpanel.NotSetPanel(magic.SPRITE_ICONA
                            , ItemName, ItemDesc, Title, ElementDesc, ItemDescSub, UtilityManager.Ins.MaxGrade(magic.ID, charaData), singularFlg);

                    // The card is anchored to the panel centre, placed at y 18 and set as the
                    // second child, so it draws above the panel background.
                    rewardSave.magicicon.transform.SetParent(rewardSave.obj.transform);
                    rewardSave.magicicon.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    rewardSave.magicicon.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    rewardSave.magicicon.GetComponent<RectTransform>().localPosition = new Vector3(0, 18);
                    rewardSave.magicicon.transform.SetSiblingIndex(1);


					// Thai text needs the card raised to y 25.
					if (GameManager.Ins.LANG == COMDATA.ELANG.THAI)
                    {
                        rewardSave.magicicon.GetComponent<RectTransform>().localPosition = new Vector3(0, 25);
                    }

                    var magicdata = new MagicCommandManager.MagicViewData();
                    magicdata.MagicPosition = COMDATA.COMMANDID.NONE;
                    magicdata.Magic = magic;

					// The card's displayed value is the power calculated for the receiving
					// character, with the character's max MP as the MP cost input and the drawn
					// extra data applied.
					CalcDamageData calcDamageData = new CalcDamageData();
					calcDamageData.charaData = charaData;
					calcDamageData.magicdata = magic;
					calcDamageData.MpCost = charaData.Mp;
                    calcDamageData.exMagic = exmagic;
                    calcDamageData.exvalue = exvalue_;

					magicdata.Value = UtilityManager.Ins.CalcPower(calcDamageData);
					magicdata.Cost = magic.MPCOST;
                    magicdata.CurrentMaxMp = charaData.Mp;
                    magicdata.SEQ = 0;
                    // The card uses this screen's canvas sorting order, so it draws at the same
                    // layer as the panel.
                    magicdata.SortingOder = gameObject.GetComponent<Canvas>().sortingOrder;

                    magicSlotData.ExMagic = exmagic;
					magicdata.magicSlotData = magicSlotData;

                    rewardSave.magicicon.GetComponent<MagicCommandManager>().Init(magicdata);
                    // The card ignores raycasts, so clicks reach the panel button underneath.
                    rewardSave.magicicon.GetComponent<CanvasGroup>().blocksRaycasts = false;

                    rewardSave.MAGICIDs = createMagicid;
                    rewardSave.exMagic = magicSlotData.ExMagic;

                    // The same slot object is shown on the card and handed to GetReward, so the
                    // card shows exactly the magic the player receives.
                    var magicReward = new MAGICSELECT.MagicReward();
                    magicReward.magicSlotData = magicSlotData;

                    GetEvent.AddListener(() =>
                    {
                        GetReward(rewardSave, magicReward);
                    });

                    rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);
                    });

                    //魔法はチュートリアルには出ない事と、被りが有り、グレードアップが可能な場合
                    if (!UtilityManager.Ins.IsTutorial() && !_rewardManager_In.ReplaceFlg)
                    {
                        // The same duplicate count as OnSelectReward. With copies owned and
                        // MaxGrade above 0, the panel's right-side input also opens Upgrade.
                        var count = 0;
                        foreach (var chara in _saveData.charaDatas)
                        {
                            if (rewardSave.eCHARAID != CHAR.ECHARAID.CH_None)
                            {
                                if (chara.PlayerData.eCHARAID == rewardSave.eCHARAID)
                                    count += chara.PlayerData.currentLacryma.MagicList.Count(m => m.EMAGICID == rewardSave.MAGICIDs[0]);
                            }
                            else
                            {
                                count += chara.PlayerData.currentLacryma.MagicList.Count(m => m.EMAGICID == rewardSave.MAGICIDs[0]);
                            }
                        }
                        if(count > 0 && UtilityManager.Ins.MaxGrade(rewardSave.MAGICIDs[0], null) > 0)
    					{
    					    rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListenerRight(() =>
                            {
                                Upgrade();
                            });
                        }
                    }

					// Only the menu HUD reacts to magic rewards.
					AddCheckBDUI(EUIOBJ.MENU);
					break;

                case QUEST.EREWARDTYPE.AMULET:
                    Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_AMULET.ToString());
                    AMULET.Amulet amulet = _amuletMaster.Amulets.Find(am => am.ID == reward.eAMULETID);
                    ItemName = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, amulet.ID.ToString());
                    
                    // As with magic, the amulet effect text is split into a sub-text with line
                    // breaks and a main description.
                    string explanationSp = UtilityManager.Ins.GetStringRegex(UtilityManager.Ins.MakeAmuletEffect(amulet)).Replace("*", Environment.NewLine);
                    ItemDesc = UtilityManager.Ins.GetStringRegexMain(UtilityManager.Ins.MakeAmuletEffect(amulet));
                    ItemDescSub = UtilityManager.Ins.MakeDescriptionSubAmulet(explanationSp, reward.eAMULETID);

                    rewardSave.eAMULETID = reward.eAMULETID;
                    rewardpanel.SetPanel(amulet.ICON
                            , ItemName, ItemDesc, Title, ItemDescSub);

                    GetEvent.AddListener(() =>
                    {
                        GetReward(rewardSave, reward.eAMULETID);
                    });
                    rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);
                    });

                    //BDUI反応リストの作成
                    AddCheckBDUI(EUIOBJ.AMULET);
                    AddCheckBDUI(EUIOBJ.CHARASTATUS);
                    AddCheckBDUI(EUIOBJ.MENU);
                    AddCheckBDUI(EUIOBJ.LACRIMA);
                    AddCheckBDUI(EUIOBJ.ITEM);

                    break;

                // Skill panels get an empty title and an ability icon in place of a sprite.
                case QUEST.EREWARDTYPE.SKILL:
                    Title = "";
                    var eABILITID = reward.eABILITID;

                    if (_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
                    {
                        // In MUGEN quests, the character chosen before the duplicate check also
                        // receives the skill and shows its face.
                        rewardSave.eCHARAID = skillcid;
                        charaData = _saveData.charaDatas.Find(cd => cd.PlayerData.eCHARAID == rewardSave.eCHARAID);

                        rewardpanel.SetFace(rewardSave.eCHARAID);
                    }
                    else
                    {
                        charaData = _charaData;
                    }

                    ABILITY.Ability ability = GameManager.Ins.abilityMaster.ABILITIES.Find(am => am.ID == eABILITID);
                    ItemName = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, ability.ID.ToString());
                    ItemDesc = UtilityManager.Ins.MakeAbilityEffect(ability, charaData);
                    rewardSave.eABILITID = reward.eABILITID;

                    //スキルアイコンの生成
                    rewardSave.skillicon = Instantiate(_skillPrefab);
                    // The icon is shown in its earned state at this screen's sorting order.
                    ABILITYICON.AbilityIconViewData abilityIconViewData = new ABILITYICON.AbilityIconViewData();
                    abilityIconViewData.AbilityData = ability;
                    abilityIconViewData.Status = ABILITYICON.EABILITYICONSTATUS.EARNED;
                    abilityIconViewData.SortingOrder = gameObject.GetComponent<Canvas>().sortingOrder;
                    rewardSave.skillicon.GetComponent<ABILITYICON.AbilityIconManager>().Init(abilityIconViewData);
                    rewardSave.skillicon.GetComponent<ABILITYICON.AbilityIconManager>().EarnedView();

                    rewardSave.skillicon.transform.SetParent(rewardSave.obj.transform);
                    rewardSave.skillicon.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    rewardSave.skillicon.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    rewardSave.skillicon.GetComponent<RectTransform>().localPosition = new Vector3(0, 0);
                    rewardSave.skillicon.transform.SetSiblingIndex(1);

                    // The icon ignores raycasts, so the panel button stays clickable.
                    rewardSave.skillicon.GetComponent<CanvasGroup>().blocksRaycasts = false;

                    rewardpanel.SetPanel(rewardSave.skillicon
                            , ItemName, ItemDesc, Title, 25);

                    GetEvent.AddListener(() =>
                    {
                        GetReward(rewardSave, reward.eABILITID);
                    });
                    rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);
                    });

                    //BDUI反応リストの作成
                    AddCheckBDUI(EUIOBJ.MENU);
                    AddCheckBDUI(EUIOBJ.CHARASTATUS);
                    break;

                // Lantern panels show the amount with a leading plus sign.
                case QUEST.EREWARDTYPE.LANTAN:
					Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_LANTERN.ToString());
					ItemName = "+" + reward.NUM.ToString();
                    ItemDesc = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DESCRIPTION_LANTAN);
					rewardpanel.SetPanel(_systemVariableMaster.SystemImage.ImageLantanIcon, ItemName, ItemDesc, Title, "");
					rewardSave.NUM = reward.NUM;
					GetEvent.AddListener(() =>
					{
						GetRewardLantan(rewardSave, reward.NUM);
                    });
					rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);

                    });

					//BDUI反応リストの作成
					AddCheckBDUI(EUIOBJ.LANTERN);

					break;

				// The status panel's name line always uses the HP max label followed by the
				// amount, whichever status is raised; the icon follows the status.
				case QUEST.EREWARDTYPE.STATUS:
                    Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_STATUS.ToString());
					COMDATA.EVALUTYPE_STATUS eVALUTYPE_STATUS = reward.EVALUTYPE_STATUS;
                    ItemName = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_HPMAX.ToString()) + reward.NUM.ToString();
					ItemDesc = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DESCRIPTION_HP);
					rewardpanel.SetPanel(GetStatusSprite(eVALUTYPE_STATUS), ItemName, ItemDesc, Title, "");
					rewardSave.NUM = reward.NUM;
					rewardSave.STATUS = eVALUTYPE_STATUS;
					// In MUGEN quests the status target is drawn by GetCharaID(int), which can
					// return CH_None; GetRewardStatus then raises every character.
					if (_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
					{
						rewardSave.eCHARAID = GetCharaID(i);
						rewardpanel.SetFace(rewardSave.eCHARAID);
					}
					GetEvent.AddListener(() =>
					{
						GetRewardStatus(rewardSave, eVALUTYPE_STATUS, rewardSave.NUM);
                    });
					rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);

                    });

					//BDUI反応リストの作成
					AddCheckBDUI(EUIOBJ.CHARASTATUS);
					break;

                default:
                    break;
            }

            i++;
            // The select modes colour every panel as selectable from the start.
            if (_rewardManager_In.eRewardType == eRewardType.Select || _rewardManager_In.eRewardType == eRewardType.MustSelect)
            {
                rewardpanel.SetSelectColor();
            }
        }
        _totalRewardNum = i - 1;

		// Shows the reacting BDUI objects only when a cut scene opened this screen.
		ShowBDUI();

        // Panels stay locked until CoRewardAnimation has finished bringing them in.
        foreach (var r in _rewardPanelObjects)
        {
            r.obj.GetComponent<CanvasGroup>().interactable = false;
			r.obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
		}
        StartCoroutine(CoRewardAnimation());
    }

    /// <summary>
    /// Picks the status target for an entry. MugenIncrease maps the loop index straight to a party
    /// slot. Otherwise a draw over the party count plus one is made, and a draw equal to the count
    /// means no single character.
    /// </summary>
    private CHAR.ECHARAID GetCharaID(int index)
    {
        //魔界で一括で更新する場合
        if (_rewardManager_In.MugenIncrease)
        {
            return _saveData.charaDatas[index].PlayerData.eCHARAID;
        }
        else
        {
            var r = CALBETECRandom.Range(0, _saveData.charaDatas.Count + 1);
            if (_saveData.charaDatas.Count == r)
                return CHAR.ECHARAID.CH_None;

            return _saveData.charaDatas[r].PlayerData.eCHARAID;
        }
    }

    /// <summary>
    /// Resolution order: MugenIncrease uses the party slot at index, or a random member once the
    /// index passes the party size. Next comes the MugenCHRAID override. A magic with no owner or
    /// CH_Other then goes to its priority character when that character is in the party, and to a
    /// random member otherwise. A magic that names its own owner goes to that owner.
    /// </summary>
    private CHAR.ECHARAID GetCharaID(MAGIC.EMAGICID eMAGICID, int index)
    {
        var magic = GameManager.Ins.magicMaster.MAGICs.Find(mg => mg.ID == eMAGICID);
        //魔界で一括で更新する場合
        if (_rewardManager_In.MugenIncrease)
        {
            if (_saveData.charaDatas.Count > index)
            {
                return _saveData.charaDatas[index].PlayerData.eCHARAID;
            }
            else
            {
                var r = CALBETECRandom.Range(0, _saveData.charaDatas.Count);

                return _saveData.charaDatas[r].PlayerData.eCHARAID;
            }
        }
        if (_rewardManager_In.MugenCHRAID != CHAR.ECHARAID.CH_None)
        {
            //指定がある場合、指定されたキャラデータを取得
            return _rewardManager_In.MugenCHRAID;
        }

        if (magic.eCHARAID == CHAR.ECHARAID.CH_None
           || magic.eCHARAID == CHAR.ECHARAID.CH_Other)
        {
            if (magic.mUGEN_PRIORITY_ECHARAID != CHAR.ECHARAID.CH_None && _saveData.charaDatas.FindIndex(cd => cd.PlayerData.eCHARAID == magic.mUGEN_PRIORITY_ECHARAID) != -1)
            {
                return magic.mUGEN_PRIORITY_ECHARAID;
            }


            //総合優先度のないマジックで魔界の場合は、ランダム抽選
            var r = CALBETECRandom.Range(0, _saveData.charaDatas.Count);

            return _saveData.charaDatas[r].PlayerData.eCHARAID;
        }

        return magic.eCHARAID;

    }

    /// <summary>
    /// Same order as the magic version, but without an owner step, and with MugenIncrease indexing
    /// the party directly.
    /// </summary>
    private CHAR.ECHARAID GetCharaID(ABILITY.EABILITID eABILITID, int index)
    {
        var ab = GameManager.Ins.abilityMaster.ABILITIES.Find(mg => mg.ID == eABILITID);

        //魔界で一括で更新する場合
        if (_rewardManager_In.MugenIncrease)
        {
            return _saveData.charaDatas[index].PlayerData.eCHARAID;
        }

        if (_rewardManager_In.MugenCHRAID != CHAR.ECHARAID.CH_None)
        {
            //指定がある場合、指定されたキャラデータを取得
            return _rewardManager_In.MugenCHRAID;
        }

        if (ab.mUGEN_PRIORITY_ECHARAID != CHAR.ECHARAID.CH_None && _saveData.charaDatas.FindIndex(cd => cd.PlayerData.eCHARAID == ab.mUGEN_PRIORITY_ECHARAID) != -1)
        {
            return ab.mUGEN_PRIORITY_ECHARAID;
        }


        //総合優先度のないマジックで魔界の場合は、ランダム抽選
        var r = CALBETECRandom.Range(0, _saveData.charaDatas.Count);

        return _saveData.charaDatas[r].PlayerData.eCHARAID;
    }

    /// <summary>
    /// Brings the panels in one after another: each is hidden, given a twinkle effect, placed at a
    /// fixed x for one to three panels, then slid and faded in. Input opens only after the last
    /// panel.
    /// </summary>
    private IEnumerator CoRewardAnimation()
    {
        var i = 0;
        foreach (var rewardpanel in _rewardPanelObjects)
        {
            // Every panel starts invisible so the staggered fade-in below shows them one by one.
            rewardpanel.obj.GetComponent<CanvasGroup>().alpha = 0;

            //エフェクトの生成
            rewardpanel.FX = Instantiate(_rewardTwinkleFXPrefab);
            // The effect is parented to the panel and sits at y -255 under it.
            rewardpanel.FX.transform.SetParent(rewardpanel.obj.transform);
            //レイアウトの座標を保持しておく
            //報酬が1つの場合
            rewardpanel.GridPOS = new Vector3(0, -450);
            rewardpanel.FX.transform.localPosition = new Vector3(0, -255);


			// Chooses x by panel count: one panel sits at x 0; two at -100 and 110; three at -205,
			// 5 and 215. With more than three, each keeps the default x 0.
			switch ((_rewardPanelObjects.Count() - 1))
            {
                //報酬が1つの場合
                case 0:
                    {
                        rewardpanel.GridPOS = new Vector3(0, -450);
                        break;
                    }

                //報酬が2つの場合
                case 1:
                    switch (i)
                    {
                        case 0:
                            rewardpanel.GridPOS = new Vector3(-100, -450);
                            break;
                        case 1:
                            rewardpanel.GridPOS = new Vector3(110, -450);
                            break;
                    }
                    break;
                //報酬が3つの場合
                case 2:
                    switch (i)
                    {
                        case 0:
                            rewardpanel.GridPOS = new Vector3(-205, -450);
                            break;
                        case 1:
                            rewardpanel.GridPOS = new Vector3(5, -450);
                            break;
                        case 2:
                            rewardpanel.GridPOS = new Vector3(215, -450);
                            break;

                    }
                    break;
            }
            // i is the panel's position within this layout pass.
            i++;
            
        }

        //レイアウトグループの無効化
        _layoutReward.GetComponent<GridLayoutGroup>().enabled = false;
        // The grid layout was turned off just above, so these hand-set positions are not
        // overwritten by the layout.
        foreach (var rewardpanel in _rewardPanelObjects)
        {
            rewardpanel.obj.transform.localPosition
                = new Vector3(rewardpanel.GridPOS.x, rewardpanel.GridPOS.y);
            // In the select modes the first panel settles at y -5, raised like the focused panel
            // in OnSelectReward; all other panels settle at -10.
            if (_rewardManager_In.eRewardType == eRewardType.Select || _rewardManager_In.eRewardType == eRewardType.MustSelect)
            {
                if (rewardpanel.index == 0)
                    rewardpanel.obj.transform.DOLocalMoveY(-5, 0.25f).SetEase(Ease.OutElastic, 1.3f, 2);
                else
                    rewardpanel.obj.transform.DOLocalMoveY(-10, 0.25f).SetEase(Ease.OutElastic, 1.3f, 2);
            }
            else
            {
                rewardpanel.obj.transform.DOLocalMoveY(-10, 0.25f).SetEase(Ease.OutElastic, 1.3f, 2);
            }

            rewardpanel.obj.GetComponent<CanvasGroup>().DOFade(1, 0.05f).SetEase(Ease.OutQuint);

            // MustSelect panels come in without the twinkle effect.
            if (_rewardManager_In.eRewardType != eRewardType.MustSelect)
            {
			    rewardpanel.FX.GetComponent<ParticleSystem>().Play();
            }

            // Waits 0.1 s between panels, then another 0.28 s after the last, before input opens.
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.28f );

        foreach (var r in _rewardPanelObjects)
        {
            r.obj.GetComponent<CanvasGroup>().interactable = true;
            r.obj.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        // On non-mobile platforms the first panel is given focus, with the select sound set first,
        // so a controller can start at once.
        if (!GameManager.Ins.IsMobile())
		{
            if(_rewardPanelObjects.Count != 0)
			{
                AudioManager.Ins.SetCancelSE(AUDIO.ESE.SELECT);

                GetButton(_rewardPanelObjects[0].obj).Select();
            }
		}
    }

	/// <summary>
	/// BDUI反応リストの作成
	/// </summary>
	/// <param name="eUIOBJ"></param>
	private void AddCheckBDUI(EUIOBJ eUIOBJ)
    {
        // Adds each HUD object once; a repeat for another entry is dropped.
        if (_eEUIOBJs.Count(e => e == eUIOBJ) > 0)
            return;
        _eEUIOBJs.Add(eUIOBJ);
    }

    //報酬用BDUIの表示
    private void ShowBDUI()
	{
        //報酬画面がBDUI表示をするかどうかのチェック
        if (!_rewardManager_In.CutSceneFlg) return;
        //報酬画面の呼び主がカットシーンか
        var cutscene = GameManager.Ins.GetCutScreen();
        // Without an open cut screen, nothing is shown.
        if (cutscene == null) return;

        // Each collected HUD object is shown through the cut scene manager.
        _eEUIOBJs.ForEach(eo =>
        {
            cutscene.GetComponent<CutSceneManager>().DisplayBDUi(eo);
        });
    }

	//報酬取得後　後処理
	private void GetRewardNext(RewardSave rs)
	{
        // Starts the delayed close once no rewards remain; while any remain, nothing happens here.
        if (RewardNum == 0)
        {
            StartCoroutine(CoCloseScreen());
        }
    }

    //取得報酬が存在するかどうかのチェック
    private bool IsReward()
	{
        // True when any panel is still untaken; an empty list gives false.
        var ret = false;
        _rewardPanelObjects.ForEach(r =>
        {
            if (!r.GetFlg)
                ret = true;
        });
        return ret;
    }

	/// <summary>
	/// Linear search on the index field, returning null when no panel has that index.
	/// </summary>
	private RewardSave GetRewardIndex(int Index)
	{
		foreach (var item in _rewardPanelObjects)
		{
			if (item.index == Index)
			{
				return item;
			}
		}
		return null;

	}

	//取得処理　カスタムコールバック　指定数制限数のチェック
	private void CommonRewardGet(UnityEvent rewartGet)
	{
		// In Select mode a take needs SelectCost above 0. At 0 the warning shows and the take is
		// dropped; for example, a cost of 1 allows one take, which EndEvent then lowers to 0.
		if (_rewardManager_In.eRewardType == eRewardType.Select)
		{
			if (_saveData.currentDungeon.SelectCost <= 0)
			{
				UtilityManager.Ins.SetSystemMessagePop(UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_WARN_BRONFIER_COST)
					, COMDATA.ETEXTTYPE.WARNING, 2.0f, _systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST);
				return;
			}
		}

		// Other modes, or enough cost, run the type-specific take.
		rewartGet.Invoke();
	}

    /// <summary>
    /// Each GetReward overload first returns when the entry is already taken, so double presses and
    /// take-all repeats are ignored.
    /// </summary>
    private void GetReward(RewardSave game, ItemData itemData)
	{
        if (game.GetFlg)
            return;

        // With the bag full, only the warning shows: the entry stays untaken, EndEvent does not
        // run, and the screen stays open.
        if (_saveData.itemDatas.Count >= _saveData.itemSlot)
        {
            Debug.Log("アイテム所持数限界");
            UtilityManager.Ins.SetSystemMessagePop(UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_REWARD_WARN_REWARDITEMMAX), COMDATA.ETEXTTYPE.WARNING, 2.0f, null);
        }
        else
        {
            _saveData.SetItem(itemData);
            EndEvent(game);
        }

    }

    private void GetReward(RewardSave game, int Jewel)
    {
        if (game.GetFlg)
            return;
        // Jewels are clamped to JwelMAX. Example: with a cap of 100, holding 95 and receiving 10
        // leaves 100.
        if (_saveData.JEWEL + Jewel > COMDATA.CommonData.JwelMAX)
        {
            Debug.Log("所持数限界");
            _saveData.JEWEL = COMDATA.CommonData.JwelMAX;
        }
        else
        {
            _saveData.JEWEL += Jewel;
        }
        // The jewel take reaches EndEvent even when the amount was clamped.
        EndEvent(game);
    }

    private void GetRewardLantan(RewardSave game, int lantan)
	{
        if (game.GetFlg)
            return;
        // Lantern count is clamped to LantanMax the same way as jewels.
        if (_saveData.currentDungeon.CurrentLantan + lantan > COMDATA.CommonData.LantanMax)
        {
            Debug.Log("所持数限界");
            _saveData.currentDungeon.CurrentLantan = COMDATA.CommonData.LantanMax;
        }
        else
        {
            _saveData.currentDungeon.CurrentLantan += lantan;
        }
        EndEvent(game);
    }

    private void GetReward(RewardSave game, LacrimaData lacrimaData)
    {
        if (game.GetFlg)
            return;
        // Reads how much of this lacrima is held; nothing held counts as 0.
        var index = _saveData.lacrimaDatas.FindIndex(ld => ld.eLACRIMAID == lacrimaData.eLACRIMAID);
        var max = 0;
        if (index != -1)
        {
            max = _saveData.lacrimaDatas[index].Number;
        }

        // Cuts the reward to the room left under LacrimaMAX. Example: a cap of 99 with 95 held
        // turns a reward of 10 into 4.
        if (max + lacrimaData.Number > COMDATA.CommonData.LacrimaMAX)
        {
            Debug.Log("所持数限界");
            lacrimaData.Number = COMDATA.CommonData.LacrimaMAX - max;
        }

        // The adjusted amount is handed to the lacrima HUD with an increment effect.
        _bDUILacrima.GetComponent<BDUILacrimaManager>().GetLacrima(lacrimaData, EFFECTTYPE.INCREMENT);

        EndEvent(game);
    }


	private void GetReward(RewardSave game, MAGICSELECT.MagicReward magicReward)
    {
        // Tips are cleared before anything else, even for an entry already taken.
        UtilityManager.Ins.AwayTips();
        if (game.GetFlg)
            return;

        // A reward tied to a character goes to that character; otherwise to the main character.
        CHAR.CharaData charaData;
        if (game.eCHARAID != CHAR.ECHARAID.CH_None)
        {
            charaData = _saveData.charaDatas.Find(cd => cd.PlayerData.eCHARAID == game.eCHARAID);
        }
        else
        {
            charaData = _charaData;
        }

		// During take-all, a full deck only warns and leaves the entry untaken, so no select
		// screen opens mid-chain.
		if (_allget)
		{
            if(charaData.PlayerData.currentLacryma.MagicList.Count == COMDATA.CommonData.MagicSlotMax)
			{
                UtilityManager.Ins.SetSystemMessagePop(UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_REWARD_WARN_REWARDMAGIC_MAX), COMDATA.ETEXTTYPE.WARNING, 2.0f, null);
            }
			else
			{
                // A new card gets a fresh uid from the character and is flagged new before it goes
                // into the deck; the deck bonus is then recalculated.
                magicReward.magicSlotData.UID = charaData.PlayerData.GetMagicUid();
                magicReward.magicSlotData.NewFlg = true;
                _saveData.SetMagic(charaData.PlayerData.currentLacryma, magicReward.magicSlotData);
                UtilityManager.Ins.SetDeckBonusStatus(charaData);
                EndEvent(game);
            }
            return;
		}

        // A full deck, or a replace reward, opens the magic select screen in ADD mode so the
        // player chooses what to swap. The entry is finished only when that screen calls back.
        if (charaData.PlayerData.currentLacryma.MagicList.Count == COMDATA.CommonData.MagicSlotMax || _rewardManager_In.ReplaceFlg)
        {
            //20件存在したら入れ替え
            UnityEvent endEvent = new UnityEvent();
            // endEvent completes the reward after the select screen finishes; returnEvent unlocks
            // this screen.
            endEvent.AddListener(() =>
            {
                EndEvent(game);
            });

            UnityEvent returnEvent = new UnityEvent();
            returnEvent.AddListener(() =>
            {
                SubScreenInitialize(false);

            });

            MAGICSELECT.MagicSelectManager_In magicSelectManager_In = new MAGICSELECT.MagicSelectManager_In();
            magicSelectManager_In.eSELECTMAGICMODE = MAGICSELECT.ESELECTMAGICMODE.ADD;
            magicSelectManager_In.SEQ = charaData.SEQ;
            magicSelectManager_In.magicReward = magicReward;
            magicSelectManager_In.EndEvent = endEvent;
            magicSelectManager_In.EndEvent_UI = returnEvent;

            // ReplaceCard carries the replace flag, so the child screen knows this is a swap
            // reward.
            magicSelectManager_In.ReplaceCard = _rewardManager_In.ReplaceFlg;

            // Locks this screen and saves focus before the child opens.
            SubScreenInitialize(true);
            GameManager.Ins.OpenSelectMagicScreen(magicSelectManager_In);
        }
        else
        {
            // With room in the deck and no replace, the card is added at once, the same way as the
            // take-all branch.
            magicReward.magicSlotData.UID = charaData.PlayerData.GetMagicUid();
            magicReward.magicSlotData.NewFlg = true;
            _saveData.SetMagic(charaData.PlayerData.currentLacryma, magicReward.magicSlotData);
            UtilityManager.Ins.SetDeckBonusStatus(charaData);
            EndEvent(game);
        }

    }

    /// <summary>
    /// With no target character the status goes up for every party member; otherwise only for the
    /// one with the matching id.
    /// </summary>
    private void GetRewardStatus(RewardSave game, COMDATA.EVALUTYPE_STATUS eVALUTYPE_STATUS, int Num)
    {
        if (game.GetFlg)
            return;

        // This local event is created but gets no listeners in this method.
        UnityEvent unityEvent = new()
        { };

        if (game.eCHARAID == CHAR.ECHARAID.CH_None)
        {
            foreach (var item in _saveData.charaDatas)
            {
                StatusUp(item, Num, eVALUTYPE_STATUS);
            }
        }
        else
        {
            CHAR.CharaData charaData = _saveData.charaDatas.Find(cd => cd.PlayerData.eCHARAID == game.eCHARAID);
            StatusUp(charaData, Num, eVALUTYPE_STATUS);
        }
        EndEvent(game);
    }

    /// <summary>
    /// Adds Num to the chosen stat of one character; an unknown status changes nothing.
    /// </summary>
    private void StatusUp(CHAR.CharaData charaData, int Num, COMDATA.EVALUTYPE_STATUS eVALUTYPE_STATUS)
    {
        switch (eVALUTYPE_STATUS)
        {
            case COMDATA.EVALUTYPE_STATUS.HP:
                // HP raises the max, and raises current HP only for a character without DeathFlg.
                // The HUD status entry at the character's SEQ then glows.
                charaData.Hp += Num;

				//蘇生キャラでない場合は合わせて加算
				if (!charaData.DeathFlg)
					charaData.currentHp += Num;

				//アイコン発行(ここできませんでした)
				_bDUIStatusPrefabs = _screenBDUI.GetComponent<BDUIManager>().GetBDUIStatusPrefabs();
                _bDUIStatusPrefabs[charaData.SEQ].GetComponent<BDUIStatusManager>().GlowHp();
                break;

            // MP raises both the max and the current value.
            case COMDATA.EVALUTYPE_STATUS.MP:
                charaData.Mp += Num;
                charaData.currentMp += Num;
                break;

            case COMDATA.EVALUTYPE_STATUS.MPGAIN:
                charaData.MpGain += Num;
                break;

            case COMDATA.EVALUTYPE_STATUS.ATK:
                charaData.Atk += Num;
                break;

            case COMDATA.EVALUTYPE_STATUS.DEF:
                charaData.Def += Num;
                break;

            case COMDATA.EVALUTYPE_STATUS.SPD:
                charaData.Spd += Num;
                break;

            case COMDATA.EVALUTYPE_STATUS.LUC:
                charaData.Luc += Num;
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Looks up the status icon in the system image list; an unmatched status returns null.
    /// </summary>
    private Sprite GetStatusSprite(COMDATA.EVALUTYPE_STATUS eVALUTYPE_STATUS)
    {
        Sprite sprite = null;

        SYS.SystemImage systemImage = GameManager.Ins.systemVariableMaster.SystemImage;
        switch (eVALUTYPE_STATUS)
        {
            case COMDATA.EVALUTYPE_STATUS.HP:
                sprite = systemImage.SystemStatusIcons.Find(ss => ss.ID == COMDATA.EVALUTYPE.HP).ICONIMAGE;
                break;

            case COMDATA.EVALUTYPE_STATUS.MP:
                sprite = systemImage.SystemStatusIcons.Find(ss => ss.ID == COMDATA.EVALUTYPE.MP).ICONIMAGE;
                break;

            case COMDATA.EVALUTYPE_STATUS.MPGAIN:
                sprite = systemImage.SystemStatusIcons.Find(ss => ss.ID == COMDATA.EVALUTYPE.MPGAIN).ICONIMAGE;
                break;

            case COMDATA.EVALUTYPE_STATUS.ATK:
                sprite = systemImage.SystemStatusIcons.Find(ss => ss.ID == COMDATA.EVALUTYPE.ATK).ICONIMAGE;
                break;

            case COMDATA.EVALUTYPE_STATUS.DEF:
                sprite = systemImage.SystemStatusIcons.Find(ss => ss.ID == COMDATA.EVALUTYPE.DEF).ICONIMAGE;
                break;

            case COMDATA.EVALUTYPE_STATUS.SPD:
                sprite = systemImage.SystemStatusIcons.Find(ss => ss.ID == COMDATA.EVALUTYPE.SPD).ICONIMAGE;
                break;

            case COMDATA.EVALUTYPE_STATUS.LUC:
                sprite = systemImage.SystemStatusIcons.Find(ss => ss.ID == COMDATA.EVALUTYPE.LUC).ICONIMAGE;
                break;

            default:
                break;
        }
        return sprite;

    }


	/// <summary>
	/// Adds a magic card with no select screen: a full deck only shows the warning; otherwise the
	/// card gets a new uid and flag, goes into the deck, and the entry is finished.
	/// </summary>
	private void GetReward_AUTO(RewardSave game, MAGICSELECT.MagicReward magicReward)
	{
        if (game.GetFlg)
            return;

        CHAR.CharaData charaData;
        if (game.eCHARAID != CHAR.ECHARAID.CH_None)
        {
            charaData = _saveData.charaDatas.Find(cd => cd.PlayerData.eCHARAID == game.eCHARAID);
        }
        else
        {
            charaData = _charaData;
        }
        if (charaData.PlayerData.currentLacryma.MagicList.Count == COMDATA.CommonData.MagicSlotMax)
        {
            UtilityManager.Ins.SetSystemMessagePop(UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_REWARD_WARN_REWARDMAGIC_MAX), COMDATA.ETEXTTYPE.WARNING, 2.0f, null);
        }
        else
        {
            magicReward.magicSlotData.UID = charaData.PlayerData.GetMagicUid();
            magicReward.magicSlotData.NewFlg = true;
            _saveData.SetMagic(charaData.PlayerData.currentLacryma, magicReward.magicSlotData);
            UtilityManager.Ins.SetDeckBonusStatus(charaData);
            EndEvent(game);
        }
    }

    private void GetReward(RewardSave game, AMULET.EAMULETID eAMULETID)
    {
        if (game.GetFlg)
            return;
        // The amulet is handed to the amulet effect manager, which applies it.
        AMULET.AmuletEffectManager.Ins.GetAmulet(eAMULETID);
        EndEvent(game);
    }

    private void GetReward(RewardSave game, ABILITY.EABILITID eABILITID)
    {
        if (game.GetFlg)
            return;

        CHAR.CharaData charaData;
        if (game.eCHARAID != CHAR.ECHARAID.CH_None)
        {
            charaData = _saveData.charaDatas.Find(cd => cd.PlayerData.eCHARAID == game.eCHARAID);
        }
        else
        {
            charaData = _charaData;
        }

        // The ability goes into the character's current deck and into this quest's list of new
        // abilities, and then its stat effect is applied once here.
        _saveData.SetAbility(charaData.PlayerData.currentLacryma, eABILITID);

        //ステータスに反映する
        ABILITY.Ability ability = GameManager.Ins.abilityMaster.ABILITIES.Find(eb => eb.ID == eABILITID);
        _saveData.tmpQuestData.NewAbiliids.Add(eABILITID);
        // HP adds the value to current and max HP and glows the HUD. MP adds it to max, current
        // and MP gain and glows the HUD. ATTACK, DEFENSE and HEAL add to Atk, Def and Luc. DODGE
        // and other types change no stat here.
        switch (ability.eVALUTYPE)
        {
            case ABILITY.EABILITYTYPE.HP:
                {
                    charaData.currentHp += ability.VALUE;
                    charaData.Hp += ability.VALUE;

					//アイコン発行(ここできませんでした)
					_bDUIStatusPrefabs = _screenBDUI.GetComponent<BDUIManager>().GetBDUIStatusPrefabs();
                    _bDUIStatusPrefabs[charaData.SEQ].GetComponent<BDUIStatusManager>().GlowHp();
                    break;
                }
            case ABILITY.EABILITYTYPE.MP:
                {
                    charaData.Mp += ability.VALUE;
                    charaData.currentMp += ability.VALUE;
                    charaData.MpGain += ability.VALUE;
                    //アイコン発行(ここできませんでした)
                    _bDUIStatusPrefabs = _screenBDUI.GetComponent<BDUIManager>().GetBDUIStatusPrefabs();
                    _bDUIStatusPrefabs[charaData.SEQ].GetComponent<BDUIStatusManager>().GlowMp();
                    break;
                }
            case ABILITY.EABILITYTYPE.ATTACK:
                charaData.Atk += ability.VALUE;
                break;
            case ABILITY.EABILITYTYPE.DEFENSE:
                charaData.Def += ability.VALUE;
                break;
            case ABILITY.EABILITYTYPE.HEAL:
                charaData.Luc += ability.VALUE;
                break;
            case ABILITY.EABILITYTYPE.DODGE:
                break;
            default:
                break;
        }

        EndEvent(game);
    }

    public void CallBackEvent(UnityEvent unityEvent)
	{
        

	}

    /// <summary>
    /// 処理終了
    /// </summary>
    /// <param name="game"></param>
    private void EndEvent(RewardSave game)
    {
        // Finishes a take. Nomal marks the entry and keeps the screen open for the rest. Select
        // and MustSelect fade out every other panel and close after one take.
        switch (_rewardManager_In.eRewardType)
        {
            case eRewardType.Nomal:
                // The flag is set first, so the take-all checks and the shortcut rebuild below see
                // this entry as taken.
                game.GetFlg = true;

				AudioManager.Ins.PlaySE(AUDIO.ESE.REWARD, true);
				game.obj.GetComponent<RewardPanelManager>().Earned();
                // Counts the entry down; at zero the close text changes and the chest effect is
                // destroyed.
                CloseButtonUpdate();
                SubScreenInitialize(false);
                // Inside the Nomal case only the Nomal branch can match, so take-all stays
                // offered.
                switch (_rewardManager_In.eRewardType)
                {
                    case eRewardType.Nomal:
                        SetShortCut(true, game.GetFlg);
                        break;
                    case eRewardType.Select:
                    case eRewardType.MustSelect:
                        SetShortCut(false, game.GetFlg);
                        break;
                }

                // Closes once the count has reached zero.
                GetRewardNext(game);
                break;

            case eRewardType.Select:
            case eRewardType.MustSelect:
				//選択されていない物を消失させる
				foreach (var reward in _rewardPanelObjects)
				{
					if (game.index != reward.index)
					{
						// Every other panel fades out over 0.2 s and drops to y -160.
						DOTweenModuleUI.DOFade(reward.obj.GetComponent<CanvasGroup>(), 0, 0.2f);
						reward.obj.transform.DOLocalMoveY(-160, 0.25f).SetEase(Ease.OutCirc);
					}
				}
                // The tutorial hook runs before the flag is set.
                _getRewardTutorial?.Invoke();
                game.GetFlg = true;
                // One pick spends one unit of SelectCost; CommonRewardGet blocks further takes at
                // 0.
                GameManager.Ins.GetSaveData().currentDungeon.SelectCost--;
                // Both select modes play the reward sound, and MustSelect adds the debuff sound on
                // top.
                if (_rewardManager_In.eRewardType != eRewardType.MustSelect)
                    AudioManager.Ins.PlaySE(AUDIO.ESE.REWARD, true);
                else
				{
                    AudioManager.Ins.PlaySE(AUDIO.ESE.REWARD, true);
                    AudioManager.Ins.PlaySE(AUDIO.ESE.se_btl_debuff, true);
                }

                game.obj.GetComponent<RewardPanelManager>().Earned();
                CloseButtonUpdate();
                SubScreenInitialize(false);
                // The select modes close after this single take, without waiting for RewardNum to
                // reach zero.
                StartCoroutine(CoCloseScreen());
                break;
        }
    }

    /// <summary>
    /// Lowers RewardNum. At zero the chest effect is destroyed, the close button text switches to
    /// the end label, and take-all is greyed.
    /// </summary>
    private void CloseButtonUpdate()
    {
        RewardNum--;
        if (RewardNum == 0)
        {
            //宝箱エフェクト消去
            Destroy(_TresureFX);

            _textButtonClose.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_END);

            _ButtonAllGet.GetComponent<Image>().color = _systemVariableMaster.SystemColor.SystemColorDisable;

        }
    }

    /// <summary>
    /// Shows a screen that was closed in resumable form. It stores the caller's object and end
    /// event, reopens input, and on non-mobile platforms focuses the first panel and runs
    /// OnSelectReward for it, because Select does not raise the focus callback.
    /// </summary>
    public void RewardOpen(UnityEvent unityEvent,GameObject gameObject)
    {
        _prevPanel = gameObject;
        // The new end event replaces the one from the first opening; RewardClose invokes it.
        _rewardManager_In.EndEvent = unityEvent;
        RewardScreenControl(true);

        if (!GameManager.Ins.IsMobile()
            && _rewardPanelObjects.Count != 0)
        {
            AudioManager.Ins.SetCancelSE(AUDIO.ESE.SELECT);

            _rewardPanelObjects[0].obj.GetComponent<Button>().Select();
            OnSelectReward(_rewardPanelObjects[0]);
        }
        AudioManager.Ins.PlaySE(AUDIO.ESE.OK, true);
        //UI反応リセット
        _bDUIManager.SetBDUIOrderInLayer(_systemVariableMaster.ScreenReward.customOrderInLayerPrm);

    }

    //報酬獲得済みのチェック　UIを維持するかどうか
    private bool CheckRewardNum()
	{
        // True means the screen should be kept for resuming rather than closed. Nomal keeps it
        // while any panel is untaken. The select modes keep it only while nothing is taken.
        // Example: Nomal with 3 panels and 2 taken keeps it; Select with 1 taken does not.
        bool ret = false;
        var getNum = 0;

        foreach (var item in _rewardPanelObjects)
        {
            if (item.GetFlg)
            {
                getNum++;
            }
        }
        switch (_rewardManager_In.eRewardType)
        {
            case eRewardType.Nomal:
				// Compares taken panels with all built panels.
				if (getNum != System.Linq.Enumerable.Count(_rewardPanelObjects))
				{
					ret = true;
				}
                break;
            case eRewardType.Select:
            case eRewardType.MustSelect:
                if (getNum == 0)
                {
                    ret = true;
                }
                break;
        }

        return ret;
	}

    //「とじる」押下時
    private void RewardClose()
    {
        // Runs for the close button, the close shortcut and after the delayed close.
        UtilityManager.Ins.AwayTips();
        // When nothing is left worth keeping, the HUD reward button is hidden and the screen
        // closes for good.
        if(!CheckRewardNum())
		{
            //UI反応の開始
            BDUIManager.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(false);

            

			CloseScreen();
        }
		else
		{
            // Otherwise the entries are saved so the screen can be reopened through the HUD later.
            SaveResumeRewardData();
            if(UtilityManager.Ins.IsTutorial())
			{
                UtilityManager.Ins.HideSpot(0);
            }
            RewardScreenControl(false);
            AudioManager.Ins.PlaySE(AUDIO.ESE.CANCEL, true);


			//UI反応リセット
			_bDUIManager.ResetBDUIOrderInLayer();
			// The screen is closed only temporarily, so it can come back.
			GameManager.Ins.CloseScreenTemp(COMDATA.ESCREEN.REWARD);

			// The caller's end event runs once and its listeners are cleared; a later RewardOpen
			// must supply a new one.
			_rewardManager_In.EndEvent.Invoke();
            _rewardManager_In.EndEvent.RemoveAllListeners();
            UtilityManager.Ins.AwayPointer();

            if(_prevPanel != null)
			{
                EventSystem.current.SetSelectedGameObject(_prevPanel);
            }

            // The object is only deactivated, keeping the built panels for RewardOpen.
            this.gameObject.SetActive(false);
		}
    }

    //閉じる
    private void CloseScreen()
	{
		// Full close: input and layer order are reset, focus goes back to the caller's object, and
		// GameManager receives the end event to finish the reward screen.
		UtilityManager.Ins.AwayTips();
        if (UtilityManager.Ins.IsTutorial())
        {
            UtilityManager.Ins.HideSpot(0);
        }
        RewardScreenControl(false);
        AudioManager.Ins.PlaySE(AUDIO.ESE.CANCEL, true);

        //UI反応リセット
        _bDUIManager.ResetBDUIOrderInLayer();
        GameManager.Ins.CloseScreenTemp(COMDATA.ESCREEN.REWARD);

        UtilityManager.Ins.AwayPointer();

		if (_prevPanel != null)
		{
			EventSystem.current.SetSelectedGameObject(_prevPanel);
		}

		GameManager.Ins.CloseRewardScreen(_rewardManager_In.EndEvent);
    }

    /// <summary>
    /// Disposes each subscription held in _disposables.
    /// </summary>
    public void OnDestroy()
    {
        foreach(var disposable in _disposables)
		{
            disposable.Dispose();
		}
    }

    //報酬の排他制御（部分的に）
    public void RewardScreenControl(bool Flg)
    {
        // Switches this screen's input. The BDUI layer order is reapplied in both directions.
        GetComponent<CanvasGroup>().interactable = Flg;
        GetComponent<CanvasGroup>().blocksRaycasts = Flg;

        //部分的開放
        _bDUIManager.SetBDUIOrderInLayer(_systemVariableMaster.ScreenReward.customOrderInLayerPrm);

        //以下はBDUIの制御
        GameObject ScreenBDUI = GameManager.Ins.GetScreenBDUI();
        // HUD objects in AccseceUIOBJs follow the same switch, but only while the HUD screen is
        // active.
        if (ScreenBDUI != null)
        {
            foreach (var eUI in AccseceUIOBJs)
            {
                var o = BDUIManager.Ins.GetUIObject(eUI);
                if (o != null)
                {
                    if (ScreenBDUI.activeSelf)
                    {
                        o.GetComponent<CanvasGroup>().interactable = Flg;
                        o.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
                    }
                }
            }
        }

		//カーソルオブジェクトの再設定
		if (_selectRewardSave != null)
		{
            // Focus returns to the remembered panel, so the cursor lands back where it was after a
            // lock and unlock.
            GetButton(_selectRewardSave.obj).Select();
        }
	}

    //サブステータスUIの反映
    public void SwitchRewardPanelView(bool flg)
	{
        // Forwards the flag to every panel's sub-text switch.
        foreach(var r in _rewardPanelObjects)
		{
            r.obj.GetComponent<RewardPanelManager>().SwitchSubText(flg);
		}
    }

    //復帰
    public void ResumeInit(RewardManager_In rewardManager_In)
	{
        // Rebuilds the screen from the resume data in the save instead of from the passed input;
        // without resume data it returns and sets nothing up.
        var saveData = GameManager.Ins.GetSaveData();
        if (saveData.currentDungeon.rewardSaveResume == null)
            return;
        // The saved input replaces the one passed in, so the reward type and flags match the
        // screen as it was left.
        _rewardManager_In = saveData.currentDungeon.rewardSaveResume.rewardManager_In;

        _systemVariableMaster = GameManager.Ins.systemVariableMaster;
        _itemMaster = GameManager.Ins.itemMaster;
        _lacrimaMaster = GameManager.Ins.lacrimaMaster;
        _amuletMaster = GameManager.Ins.amuletMaster;
        _magicMaster = GameManager.Ins.magicMaster;
        _screenBDUI = GameManager.Ins.GetScreenBDUI();
        _saveData = GameManager.Ins.GetSaveData();
        _bDUIManager = _screenBDUI.GetComponent<BDUIManager>();
        _bDUISystemMessage = _bDUIManager.GetUIObject(EUIOBJ.SYSTEMMESSAGE);
        _bDUILacrima = _bDUIManager.GetUIObject(EUIOBJ.LACRIMA);
        _systemMessage = _bDUISystemMessage.GetComponent<BDUISystemMessage>();
        // Same setup order as Initialize: masters, count, layer order and close handler come
        // before the panels are built.
        _totalRewardNum = RewardNum;


        // The count comes from the saved input's reward entries.
        RewardNum = _rewardManager_In.rewardDatas.Count;

        _charaData = _saveData.GetMainCharaData();

        _bDUIManager.SetBDUIOrderInLayer(_systemVariableMaster.ScreenReward.customOrderInLayerPrm);

        _ButtonClose.GetComponent<Button>().RemoveAllAndAddListener(() =>
        {
            RewardClose();
        });

        //報酬プレハブの生成
        ResumeCreateRewardPanelPrefab(saveData.currentDungeon.rewardSaveResume);

        // Take-all and upgrade are bound after the panels exist, just as in Initialize.
        _ButtonAllGet.GetComponent<Button>().RemoveAllAndAddListener(() =>
        {
            AllGet();
        });

        _ButtonUpGrade.GetComponent<Button>().RemoveAllAndAddListener(() =>
        {
            Upgrade();
        });

        SetText();
	    _rewardPanelObjects.Select(GetSlotButton).SetHorizontalNavigation();

		ButtonInit();
        RewardScreenControl(true);

        UtilityManager.Ins.LanatanCostInit();

        // Marks the panels that were already taken.
        ShowGetView(saveData.currentDungeon.rewardSaveResume);

        // The screen is rebuilt hidden; RewardOpen shows it when the player returns.
        ResumeRewardClose();
    }

    //戦利品画面復帰時の表示制御(再度アニメーションを実行しない)
    private void ResumeRewardClose()
	{
        //戦利品演出UIの制御
        RewardScreenControl(false);
        //UI反応リセット
        _bDUIManager.ResetBDUIOrderInLayer();
        // The HUD reward button shows again only while CheckRewardNum says something is left.
        if(CheckRewardNum())
		{
            BDUIManager.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(true);
        }
        GameManager.Ins.CloseScreenTemp(COMDATA.ESCREEN.REWARD);
        // Deactivated right after building, so the entry animation does not run on resume.
        gameObject.SetActive(false);
    }

    //戦利品復帰用データの保存
    private void SaveResumeRewardData()
	{
        // Stores the current input and the live panel list into the dungeon save; ResumeInit reads
        // both back.
        var saveData = GameManager.Ins.GetSaveData();
        saveData.currentDungeon.rewardSaveResume = new();
        saveData.currentDungeon.rewardSaveResume.rewardManager_In = _rewardManager_In;
        // The list is assigned, not copied, so any later change to _rewardPanelObjects shows in
        // the saved data too.
        saveData.currentDungeon.rewardSaveResume.rewardSaves = _rewardPanelObjects;

    }

    /// <summary>
    /// Saved and rebuilt panels are paired by position: the i-th saved entry marks the i-th rebuilt
    /// panel, so both lists must have the same order.
    /// </summary>
    private void ShowGetView(RewardSaveResume rewardSaveResume)
	{
        var i = 0;

        foreach (var rs in rewardSaveResume.rewardSaves)
        {
            if(rs.GetFlg)
			{
                // Taken panels get the earned look and their flag, without calling EndEvent again.
                _rewardPanelObjects[i].obj.GetComponent<RewardPanelManager>().Earned();
                _rewardPanelObjects[i].GetFlg = true;
            }
            i++;
        }
    }

    //報酬プレハブの生成
    private void ResumeCreateRewardPanelPrefab(RewardSaveResume rewardSaveResume)
    {
        // Rebuilds panels from the saved RewardSave list, mostly mirroring
        // CreateRewardPanelPrefab. The ids for lacrima and items come from the saved input's
        // reward entries by position, and magic, skill and character data come from the saved
        // entries.
        CHAR.CharaData charaData;
        string Title = "";
        string ItemName, ItemDesc;
        var i = 0;
        List<MAGIC.EMAGICID> CreateMagic = new List<MAGIC.EMAGICID>();
        foreach (var reward in rewardSaveResume.rewardSaves)
        {
            RewardSave rewardSave = new RewardSave();
            rewardSave.obj = Instantiate(_rewardPabelPrefab);
            rewardSave.obj.transform.SetParent(_layoutReward.transform);
            // Every rebuilt panel starts untaken; ShowGetView sets the flags afterwards.
            rewardSave.GetFlg = false;
            rewardSave.rEWARDTYPE = reward.rEWARDTYPE;
            rewardSave.index = i;
            _rewardPanelObjects.Add(rewardSave);

            //先に入れておく
            var GetEvent = new UnityEvent();
            var rewardpanel = rewardSave.obj.GetComponent<RewardPanelManager>();

            rewardSave.obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
            {
                OnSelectReward(rewardSave);

            }
            );

			// The reaction list is cleared on every pass through the loop.
			_eEUIOBJs.Clear();
            switch (reward.rEWARDTYPE)
            {
                case QUEST.EREWARDTYPE.LACRIMA:
                    Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_LACRIMA.ToString());
                    // The lacrima id is read from the input's entry at the same position as this
                    // saved entry.
                    LA.ELACRIMAID eLACRIMAID = _rewardManager_In.rewardDatas[i].eLACRIMAID;
                    LA.Lacrima lacrima = _lacrimaMaster.Lacrimas.Find(lm => lm.ID == eLACRIMAID);
                    var lacrimaData = new LacrimaData();
                    rewardSave.lacrimaData = lacrimaData;
                    rewardSave.NUM = reward.NUM;
                    lacrimaData.eLACRIMAID = eLACRIMAID;
                    lacrimaData.Number = reward.NUM;
                    var r = new AMULET.AmuletEffect_return();
                    r.eFFECTTIMING = AMULET.EEFFECT_TIMING.DUNGEON_LACRIMA_GET;
                    r.GetNum = lacrimaData.Number;
                    // The amulet effect and the cap check run again on the saved amount, and the
                    // result is written back into the saved entry.
                    lacrimaData.Number = AMULET.AmuletEffectManager.Ins.AmuletEffect_return_Get(r);
                    lacrimaData.Number = UtilityManager.Ins.CheckGetLaclimaNum(lacrimaData);
                    reward.NUM = lacrimaData.Number;
					ItemName = lacrima.NAME + "x" + reward.NUM.ToString();
					ItemName = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_LACRIMA.ToString()) + lacrimaData.Number.ToString();
					ItemDesc = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DESCRIPTION_LACRIMA);
					var sprite = lacrima.ICON;
					//魔界と霊界の専用リプライスメント
					switch (_saveData.currentDungeon.eQUESTTYPE)
					{
						case QUEST.EQUESTTYPE.MULTI:
							sprite = GameManager.Ins.systemVariableMaster.SystemImage.ImageLacrimaREDIcon;
							break;
						case QUEST.EQUESTTYPE.SOLO:
							break;
						case QUEST.EQUESTTYPE.MUGEN:
							break;
					}
					rewardpanel.SetPanel(sprite
							, ItemName, ItemDesc, Title, "");

					GetEvent.AddListener(() =>
					{
						GetReward(rewardSave, lacrimaData);
					});
					rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);
                    });

					//BDUI反応リストの作成
					AddCheckBDUI(EUIOBJ.LACRIMA);
					break;

                case QUEST.EREWARDTYPE.ITEM:
                    Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_ITEM.ToString());
                    // The item id also comes from the input entry at this position; the item count
                    // comes from the saved NUM.
                    ITEM.EITEMID eITEMID = _rewardManager_In.rewardDatas[i].eITEMID;
                    ITEM.Item item = _itemMaster.Items.Find(im => im.ID == eITEMID);
                    ItemName = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, item.ID.ToString());
                    ItemDesc = UtilityManager.Ins.MakeItemDesc(item.ID);
                    rewardpanel.SetPanel(item.ITEMICON, ItemName, ItemDesc, Title, "");

                    var itemData = new ItemData();
                    itemData.eITEMID = eITEMID;
                    itemData.Number = reward.NUM;
                    rewardSave.itemData = itemData;
                    rewardSave.NUM = 1;
                    GetEvent.AddListener(() =>
                    {
                        GetReward(rewardSave, itemData);
                    });
                    rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);
                    });

                    //BDUI反応リストの作成
                    AddCheckBDUI(EUIOBJ.ITEM);
                    AddCheckBDUI(EUIOBJ.CHARASTATUS);
                    break;

                case QUEST.EREWARDTYPE.JEWEL:
                    ItemName = reward.NUM.ToString();
                    ItemDesc = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DESCRIPTION_JEWEL);
                    rewardpanel.SetPanel(_imageJewelIcon, ItemName, ItemDesc, Title, "");
                    rewardSave.NUM = reward.NUM;
                    GetEvent.AddListener(() =>
                    {
                        GetReward(rewardSave, reward.NUM);
                    });
                    rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);

                    });
                    break;

                case QUEST.EREWARDTYPE.MAGIC:
                    Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_MAGIC.ToString());
					// The saved magic id, value and extra data rebuild the same card that was
					// offered before.
					MAGIC.EMAGICID eMAGICIDs = reward.MAGICIDs[0];
					//Mugenモードの場合は対象のキャラの画像に変える
					if (_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
                    {
                        // In MUGEN quests the saved character id picks the deck and face.
                        var eCHARAID = reward.eCHARAID;

                        charaData = _saveData.charaDatas.Find(cd => cd.PlayerData.eCHARAID == eCHARAID);

                        rewardpanel.SetFace(charaData.PlayerData.eCHARAID);
                        rewardSave.eCHARAID = charaData.PlayerData.eCHARAID;
                    }
                    else
                    {
                        charaData = _charaData;
                    }

                    MAGIC.Magic magic = null;

                    var magicSlotData = new MAGIC.MagicSlotData();
                    magicSlotData.EMAGICID = eMAGICIDs;
					magicSlotData.Value = reward.exMagic.VALUE;
					magicSlotData.ExMagic = reward.exMagic;

					// Cloned with the saved extra data, so the rebuilt card matches the one first
					// shown.
					magic = _magicMaster.MAGICs.Find(mg => mg.ID == magicSlotData.EMAGICID).CloneMagic(magicSlotData.ExMagic, magicSlotData.ex);

                    ItemName = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, magic.ID.ToString());
                    // The description here is written for the main character, while the power
                    // below uses the chosen character.
                    ItemDesc = UtilityManager.Ins.GetMagicDiscription(magic.ID, magicSlotData,false,_charaData);
                    var ElementDesc = "";
                    if (magic.ELEMENT != COMDATA.EELEMENT.NONE)
                    {
                        ElementDesc
                            = UtilityManager.Ins.ElementDiscription(magic); ;
                    }

                    List<MAGIC.EMAGICID> createMagicid = new List<MAGIC.EMAGICID>();
                    createMagicid.Add(magic.ID);

                    rewardSave.magicicon = Instantiate(_magicCommandPrefab);
                    rewardSave.magicicon.GetComponent<MagicCommandManager>().SetRewardView();
					magicSlotData.Value = reward.exMagic.VALUE;
					magicSlotData.ExMagic = reward.exMagic;

					var ItemDescSub = "";
					var exvalue_ = magicSlotData.Value;
					var exmagic = magicSlotData.ExMagic;
					ItemDesc = UtilityManager.Ins.GetMagicDiscription(magic.ID, magicSlotData,false,_charaData);
					string ItemDescArray = UtilityManager.Ins.GetStringRegex(ItemDesc).Replace("*", Environment.NewLine);
					ItemDesc = UtilityManager.Ins.GetStringRegexMain(ItemDesc);
					ItemDescSub = UtilityManager.Ins.MakeDescriptionSub(ItemDescArray, magic.MAGICKINDs, magicSlotData.ExMagic.eSINGULAR, magic);
					if (magic.AUTO_DROP)
					{
						if (ItemDescSub != "")
						{
							ItemDescSub += System.Environment.NewLine;
						}
						ItemDescSub = ItemDescSub + UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AUTO_DROP_DESC_DESC.ToString());
					}

					// The singular marker is passed as true for every rebuilt magic card.
					rewardpanel.NotSetPanel(magic.SPRITE_ICONA
                            , ItemName, ItemDesc, Title, ElementDesc, ItemDescSub, UtilityManager.Ins.MaxGrade(magic.ID, null), true);

                    rewardSave.magicicon.transform.SetParent(rewardSave.obj.transform);
                    rewardSave.magicicon.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    rewardSave.magicicon.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    rewardSave.magicicon.GetComponent<RectTransform>().localPosition = new Vector3(0, 18);
                    rewardSave.magicicon.transform.SetSiblingIndex(1);

                    // The same Thai offset as in the fresh build.
                    if (GameManager.Ins.LANG == COMDATA.ELANG.THAI)
                    {
                        rewardSave.magicicon.GetComponent<RectTransform>().localPosition = new Vector3(0, 25);

                    }
					
                    var magicdata = new MagicCommandManager.MagicViewData();
                    magicdata.MagicPosition = COMDATA.COMMANDID.NONE;
                    magicdata.Magic = magic;
					CalcDamageData calcDamageData = new CalcDamageData();
					calcDamageData.charaData = charaData;
					calcDamageData.magicdata = magic;
					calcDamageData.MpCost = charaData.Mp;
					calcDamageData.exMagic = reward.exMagic;
                    calcDamageData.exvalue = magicSlotData.Value;
					// The card's value is calculated from the saved extra value.
					magicdata.Value = UtilityManager.Ins.CalcPower(calcDamageData);
					magicdata.Cost = magic.MPCOST;
                    magicdata.CurrentMaxMp = charaData.Mp;
                    magicdata.SEQ = 0;
                    magicdata.SortingOder = gameObject.GetComponent<Canvas>().sortingOrder;

                    magicSlotData.ExMagic = reward.exMagic;
					magicdata.magicSlotData = magicSlotData;

					rewardSave.magicicon.GetComponent<MagicCommandManager>().Init(magicdata);

                    rewardSave.MAGICIDs = createMagicid;
                    rewardSave.exMagic = reward.exMagic;
                    var magicReward = new MAGICSELECT.MagicReward();
                    magicReward.magicSlotData = magicSlotData;

                    // Taking the rebuilt card goes through the same magic overload and
                    // select-screen rules as a fresh one.
                    GetEvent.AddListener(() =>
                    {
                        GetReward(rewardSave, magicReward);
                    });

                    rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);
                    });

					//魔法はチュートリアルには出ない事と、被りが有り、グレードアップが可能な場合
					if (!UtilityManager.Ins.IsTutorial() && !_rewardManager_In.ReplaceFlg)
					{
						// The same duplicate check as the fresh build decides whether the
						// right-side input opens Upgrade.
						var count = 0;
						foreach (var chara in _saveData.charaDatas)
						{
							if (rewardSave.eCHARAID != CHAR.ECHARAID.CH_None)
							{
								if (chara.PlayerData.eCHARAID == rewardSave.eCHARAID)
									count += chara.PlayerData.currentLacryma.MagicList.Count(m => m.EMAGICID == rewardSave.MAGICIDs[0]);
							}
							else
							{
								count += chara.PlayerData.currentLacryma.MagicList.Count(m => m.EMAGICID == rewardSave.MAGICIDs[0]);
							}
						}
						if (count > 0 && UtilityManager.Ins.MaxGrade(rewardSave.MAGICIDs[0], null) > 0)
						{
							rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListenerRight(() =>
							{
								Upgrade();
							});
						}
					}

					//BDUI反応リストの作成
					AddCheckBDUI(EUIOBJ.MENU);
                    break;

                case QUEST.EREWARDTYPE.AMULET:
                    Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_AMULET.ToString());
                    // The amulet id is taken from the saved entry.
                    AMULET.EAMULETID eAMULETIDs = reward.eAMULETID;
                    AMULET.Amulet amulet = _amuletMaster.Amulets.Find(am => am.ID == eAMULETIDs);
                    ItemName = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, amulet.ID.ToString());
					string explanationSp = UtilityManager.Ins.GetStringRegex(
                        UtilityManager.Ins.MakeAmuletEffect(amulet)).Replace("*", Environment.NewLine);
					ItemDesc = UtilityManager.Ins.GetStringRegexMain(UtilityManager.Ins.MakeAmuletEffect(amulet));
					ItemDescSub = UtilityManager.Ins.MakeDescriptionSubAmulet(explanationSp, eAMULETIDs);

					rewardSave.eAMULETID = eAMULETIDs;
                    rewardpanel.SetPanel(amulet.ICON
                            , ItemName, ItemDesc, Title, ItemDescSub);

                    GetEvent.AddListener(() =>
                    {
                        GetReward(rewardSave, eAMULETIDs);
                    });
                    rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);
                    });

                    //BDUI反応リストの作成
                    AddCheckBDUI(EUIOBJ.AMULET);
                    AddCheckBDUI(EUIOBJ.CHARASTATUS);
                    AddCheckBDUI(EUIOBJ.MENU);
                    AddCheckBDUI(EUIOBJ.LACRIMA);
                    AddCheckBDUI(EUIOBJ.ITEM);
                    break;

                case QUEST.EREWARDTYPE.SKILL:
                    Title = "";

                    var eABILITID = reward.eABILITID;

                    if (_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
                    {
                        // The saved character id is restored for the skill reward.
                        rewardSave.eCHARAID = reward.eCHARAID;
                        charaData = _saveData.charaDatas.Find(cd => cd.PlayerData.eCHARAID == rewardSave.eCHARAID);

                        rewardpanel.SetFace(rewardSave.eCHARAID);
                    }
                    else
                    {
                        charaData = _charaData;
                    }

                    ABILITY.Ability ability = GameManager.Ins.abilityMaster.ABILITIES.Find(am => am.ID == eABILITID);
                    ItemName = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, ability.ID.ToString());
                    ItemDesc = UtilityManager.Ins.MakeAbilityEffect(ability, charaData);
                    rewardSave.eABILITID = reward.eABILITID;

                    //スキルアイコンの生成
                    rewardSave.skillicon = Instantiate(_skillPrefab);
                    ABILITYICON.AbilityIconViewData abilityIconViewData = new ABILITYICON.AbilityIconViewData();
                    abilityIconViewData.AbilityData = ability;
                    abilityIconViewData.Status = ABILITYICON.EABILITYICONSTATUS.EARNED;
                    abilityIconViewData.SortingOrder = gameObject.GetComponent<Canvas>().sortingOrder;
                    rewardSave.skillicon.GetComponent<ABILITYICON.AbilityIconManager>().Init(abilityIconViewData);
                    rewardSave.skillicon.GetComponent<ABILITYICON.AbilityIconManager>().EarnedView();

                    rewardSave.skillicon.transform.SetParent(rewardSave.obj.transform);
                    rewardSave.skillicon.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    rewardSave.skillicon.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    rewardSave.skillicon.GetComponent<RectTransform>().localPosition = new Vector3(0, 0);
                    rewardSave.skillicon.transform.SetSiblingIndex(1);
                    rewardpanel.SetPanel(rewardSave.skillicon
                            , ItemName, ItemDesc, Title, 25f);

                    GetEvent.AddListener(() =>
                    {
                        GetReward(rewardSave, reward.eABILITID);
                    });
                    rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);
                    });

                    //BDUI反応リストの作成
                    AddCheckBDUI(EUIOBJ.CHARASTATUS);
                    break;

                case QUEST.EREWARDTYPE.LANTAN:
					Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_LANTERN.ToString());
					// Unlike the fresh build, the resumed lantern name has no plus sign.
					ItemName = reward.NUM.ToString();
                    ItemDesc = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DESCRIPTION_LANTAN);
					rewardpanel.SetPanel(_systemVariableMaster.SystemImage.ImageLantanIcon, ItemName, ItemDesc, Title, "");
					rewardSave.NUM = reward.NUM;
					GetEvent.AddListener(() =>
					{
						GetRewardLantan(rewardSave, reward.NUM);
					});
					rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);

                    });

					//BDUI反応リストの作成
					AddCheckBDUI(EUIOBJ.LANTERN);

					break;

				case QUEST.EREWARDTYPE.STATUS:
                    Title = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_STATUS.ToString());
					// The status type and amount come from the saved entry.
					COMDATA.EVALUTYPE_STATUS eVALUTYPE_STATUS = reward.STATUS;
                    ItemName = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_HPMAX.ToString()) + reward.NUM.ToString();
					ItemDesc = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DESCRIPTION_HP);
					rewardpanel.SetPanel(GetStatusSprite(eVALUTYPE_STATUS), ItemName, ItemDesc, Title, "");
					rewardSave.NUM = reward.NUM;
					rewardSave.STATUS = eVALUTYPE_STATUS;
					GetEvent.AddListener(() =>
					{
						GetRewardStatus(rewardSave, eVALUTYPE_STATUS, rewardSave.NUM);
					});
					rewardSave.obj.GetComponent<Button>().RemoveAllAndAddListener(() =>
					{
                        CommonRewardGet(GetEvent);
                    });

					//BDUI反応リストの作成
					AddCheckBDUI(EUIOBJ.CHARASTATUS);

					break;

                default:
                    break;
            }

            i++;
        }
        // As in the fresh build, the counter minus one is kept.
        _totalRewardNum = i - 1;

        // Shows the reacting HUD objects through the cut scene, when this screen was opened from
        // one.
        ShowBDUI();
    }

    /// <summary>
    /// Stores the opener so Initialize can run it at the end of setup.
    /// </summary>
    public void SetOpenTutorial(CUT.ECUTID eCUTID)
    {
        // The cut id is captured in the closure for later use.
        _openRewardTutorial = () => { OpenTutorial(eCUTID); };
    }

    /// <summary>
    /// Opens the tutorial cut, then locks every panel and the item HUD so the cut can guide the
    /// player.
    /// </summary>
    private void OpenTutorial(CUT.ECUTID eCUTID)
	{
        GameManager.Ins.OpenTutorialCutScreen(eCUTID);
        TutorialAccessControl();
    }

    /// <summary>
    /// A null object gives a null group, and setting a property on that would throw, so callers
    /// pass objects that exist.
    /// </summary>
    private CanvasGroup GetCanvasGroup(GameObject obj) => obj?.GetComponent<CanvasGroup>();
    /// <summary>
    /// Locks every panel: select listeners are removed, the buttons and CustomButton are disabled,
    /// and the canvas groups are closed. The item HUD is locked too, and panel navigation is
    /// cleared.
    /// </summary>
    public void TutorialAccessControl()
    {
        Debug.Log("=> Call TutorialAccessControl");

        //ショートカットを消す
        ShortCutUIManager.Ins.ClearShortCut();

        foreach (var rewad in _rewardPanelObjects)
        {
            //全部触れないように
            rewad.obj.GetComponent<CustomButton>().RemoveAllListenerOnSelect();
            rewad.obj.GetComponent<CustomButton>().enabled = false;

            // Both interaction and raycasts are closed, so neither pointer nor controller reaches
            // the panel.
            GetCanvasGroup(rewad.obj).interactable = false;
            GetCanvasGroup(rewad.obj).blocksRaycasts = false;
            //以上CustomButton

            GetCustomButton(rewad.obj).EnableIndividualOnSelect(false);
            GetButton(rewad.obj).enabled = false;
        }

        //アイテムも触れないように
        GetCanvasGroup(BDUIManager.Ins.GetUIObject(EUIOBJ.ITEM)).interactable = false;
        GetCanvasGroup(BDUIManager.Ins.GetUIObject(EUIOBJ.ITEM)).blocksRaycasts = false;
        // Navigation is cleared so a controller cannot move between locked panels.
        _rewardPanelObjects.Select(GetSlotButton).SetCleanNavigation();

    }


    //特定の報酬オブジェクトのみ選択可
    public void TutorialAccessControlEnable(int Seq, Action action)
    {
        // Leaves only panel Seq open, adds the tutorial action to its click, and gives it focus
        // with only the get shortcut shown.
        Debug.Log("=> Call TutorialAccessControlEnable");

        //一旦全部触れないように
        var seq = 0;
        // seq counts list positions, so Seq is a position in _rewardPanelObjects, not a RewardSave
        // index.
        foreach (var rewad in _rewardPanelObjects)
        {
            // Only the chosen position gets an open canvas group; every other panel is locked.
            if (seq == Seq)
            {
                GetCanvasGroup(rewad.obj).interactable = true;
                GetCanvasGroup(rewad.obj).blocksRaycasts = true;
            }
            else
            {
                GetCanvasGroup(rewad.obj).interactable = false;
                GetCanvasGroup(rewad.obj).blocksRaycasts = false;
            }
            seq++;
        }

        //アイテムも触れないように
        GetCanvasGroup(BDUIManager.Ins.GetUIObject(EUIOBJ.ITEM)).interactable = false;
        GetCanvasGroup(BDUIManager.Ins.GetUIObject(EUIOBJ.ITEM)).blocksRaycasts = false;

        //全てを選択可にする
        GameManager.Ins.FoceScreenControl_Main_Sub(true);



        //選択可にしたい報酬オブジェクトのみ地彼は可に戻す
        var obj = _rewardPanelObjects[Seq].obj;

        // Select events are re-enabled only for this panel.
        GetCustomButton(obj).EnableIndividualOnSelect(true);


        GetButton(obj).enabled = true;
        // AddListener keeps the reward handler already bound, so a press both takes the reward and
        // runs TouchAction.
        GetButton(obj).onClick.AddListener(() =>
        {
            TouchAction(Seq, action);
        });
        obj.GetComponent<CustomButton>().enabled = true;
        obj.GetComponent<CustomButton>().SetPointer();
        // Recorded as focused so onTouchSubmit from the shortcut presses this panel.
        _selectRewardSave = _rewardPanelObjects[Seq];

        //特定のショートカットのみを表示
        ShortCutUIManager.Ins.ClearShortCut();


        // Only the get shortcut is shown, which calls onTouchSubmit.
        ShortCutUIManager.Ins.SetConsole(_ButtonGet, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_GETREWARD.ToString())
                   , false, false, "", false, false, false, 1,
                       () =>
                       {
                           onTouchSubmit();
                       }
                   , false, false);

        // Focus is moved to the unlocked panel.
        GetButton(obj).Select();
    }

    //押下
    private void TouchAction(int Seq, Action action)
    {
        // Runs the tutorial action, then locks the pressed panel again so it cannot be pressed
        // twice.
        Debug.Log("==> Call TouchAction");
        var obj = _rewardPanelObjects[Seq].obj;
        action.Invoke();
        GetCanvasGroup(obj).interactable = false;
        GetCanvasGroup(obj).blocksRaycasts = false;
        GetCustomButton(obj).EnableIndividualOnSelect(false);
        GetButton(obj).enabled = false;

	}

	/// <summary>
	/// 一括取得無し＆閉じるボタン無し
	/// </summary>
	/// <param name="action"></param>
	public void TutorialSelectItem(Action action)
    {
        // Unlocks every panel for a free choice, rebinds focus to OnSelectReward, restores
        // navigation, and sets the hook EndEvent calls after a pick.
        Debug.Log("=> Call TutorialSelectItem");
        //全てを選択可にする
        GameManager.Ins.FoceScreenControl_Main_Sub(true);

        // Each panel regains its canvas group, buttons and select listener.
        foreach (var rewad in _rewardPanelObjects)
        {
            GetCanvasGroup(rewad.obj).interactable = true;
            GetCanvasGroup(rewad.obj).blocksRaycasts = true;

            //選択可、に戻す　以下CustomButton
            GetCustomButton(rewad.obj).enabled = true;
            GetCustomButton(rewad.obj).EnableIndividualOnSelect(true);
            GetButton(rewad.obj).enabled = true;
            GetCustomButton(rewad.obj).RemoveAllAndAddListenerOnSelect(() =>
            {
                OnSelectReward(rewad);
            });
        }
        // The left-to-right navigation removed by TutorialAccessControl is restored.
        _rewardPanelObjects.Select(GetSlotButton).SetHorizontalNavigation();

        // EndEvent fires this hook in the select modes after a pick.
        _getRewardTutorial = () => { GetItem(action); };

        //ショートカットを消す
        ShortCutUIManager.Ins.ClearShortCut();
        // The shortcut bar switches to the reward screen's default set.
        ShortCutUIManager.Ins.SetScreen(COMDATA.ESCREEN.REWARD);

    }

    /// <summary>
    /// Clears the hook first, so a second EndEvent does nothing, then runs the tutorial action.
    /// </summary>
    private void GetItem(Action action)
	{
        _getRewardTutorial = null;
        Debug.Log("==> Call TouchAction");
        action.Invoke();
    }

    /// <summary>
    /// とじるボタンのみ制御
    /// </summary>
    public void TutorialCloseButton()
	{
        //ショートカットを消す
        ShortCutUIManager.Ins.ClearShortCut();

        //閉じるボタンのみ登録
        ShortCutUIManager.Ins.SetConsole(_ButtonClose, ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString())
                   , false, false, "", false, false, false, 1,
                       () =>
                       {
                           // The only shortcut left is close, labelled with the back text, and it
                           // runs RewardClose.
                           RewardClose();
                       }, false, false);
    }

    //特定の報酬オブジェクトのみ選択可だけど、ショートカットは何もないケース
    public void TutorialAccessControlEnable(int Seq)
    {
        //特定のショートカットを非表示に
        ShortCutUIManager.Ins.ClearShortCut();

        //特定のショートカットのみ選択可にする
        var obj = _rewardPanelObjects[Seq].obj;
        // Opens only the canvas group of panel Seq, by list position; its buttons and listeners
        // are left as they were.
        GetCanvasGroup(obj).interactable = true;
        GetCanvasGroup(obj).blocksRaycasts = true;
    }


	#endregion <Action>
}
