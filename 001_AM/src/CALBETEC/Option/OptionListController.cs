/*
 * Drives the options menu. Setup collects the active option rows in on-screen order, wires each
 * one to the saved option data in SystemSaveDataManager, and tracks the highlighted row in
 * _currentIndex. The up/down indicators and pointer hover change that index, and a subscription
 * deselects the old row and selects the new one. ObserveEveryValueChanged subscriptions apply the
 * saved fps and vsync to the engine, and per-frame observers push the actual screen mode and
 * resolution back into their widgets without firing callbacks. Restore-default and return-to-title
 * lock the list, then open a confirmation dialog whose listeners re-enable input and reselect the
 * first row.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using CALBETEC.Option.Element;
using CALBETEC.UI;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using static AUDIO.ESE;
using static COMDATA.ESLIDER;

#endregion

#nullable disable
namespace CALBETEC.Option
{
  /// <summary>
  /// Singleton, so other scripts reach the list through the SingletonMonoBehaviour instance. Setup
  /// must run before navigation, because _elements stays null until then unless the editor Reset
  /// has filled it.
  /// </summary>
  public class OptionListController : SingletonMonoBehaviour<OptionListController>
  {
    // ボタンのインジケータのオブジェクト
    [SerializeField]
    private ButtonIndicatorController _upButton;
    [SerializeField]
    private ButtonIndicatorController _downButton;
    [SerializeField]
    private ButtonIndicatorController _restoreDefaultButton;
    [SerializeField]
    private ButtonIndicatorController _backButton;

    [SerializeField]
    private OptionSliderController _BGMSoundSliderSlider;
    [SerializeField]
    private OptionSliderController _SESoundSliderSlider;

    [SerializeField]
    private OptionSwitchController _vibrationSwitch;
    [SerializeField]
    private OptionSwitchController _battleCameraSwitch;
    [SerializeField]
    private OptionSwitchController _windowSizeSwitch;
    [SerializeField]
    private OptionWindowSizeDropdownController _displayDropdown;
    [SerializeField]
    private OptionSwitchController _vsyncSwitch;
    [SerializeField]
    private OptionSwitchController _fpsSwitch;
    [SerializeField]
    private OptionSwitchController _casualSwitch;
    [SerializeField]
    private OptionSwitchController _tipsSwitch;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private OptionButtonController _languageButton;

    [SerializeField]
    private OptionSwitchController.OptionData[] _languageOptions;
    /// <summary>
    /// Labels for every on/off switch. Index 0 means on and index 1 means off, matching
    /// ConvIndexToOnOffOption.
    /// </summary>
    [SerializeField]
    private OptionSwitchController.OptionData[] _onOffOptions;
    /// <summary>
    /// Index 0 is fullscreen and index 1 is windowed, as the callback and initIndex in
    /// SetupWindowSizeOption assume.
    /// </summary>
    [SerializeField]
    private OptionSwitchController.OptionData[] _windowSizeOptions;
    /// <summary>
    /// Frame-rate choices. The fps switch shows them as text and stores the chosen entry in
    /// optionData.fps, which SetupOnValueChanged applies as Application.targetFrameRate.
    /// </summary>
    [SerializeField]
    private int[] _fpsOptions;

    [SerializeField]
    private TextMeshProUGUI _optionTitle;
    [SerializeField]
    private TextMeshProUGUI _buttonIndicator_Default;
    [SerializeField]
    private TextMeshProUGUI _buttonIndicator_Back;
    [SerializeField]
    private TextMeshProUGUI _buttonIndicator_returnTitle;

    /// <summary>
    /// Navigable rows, built in Setup from the active controllers sorted by sibling index, so array
    /// order equals on-screen order. _currentIndex indexes into this array.
    /// </summary>
    private OptionElementControllerBase[] _elements;

    private Context _context;

    /// <summary>
    /// Selected object saved when SubWindowInitialize(true) locks the list, and reselected by
    /// SubWindowInitialize(false) when it holds a Button or Slider.
    /// </summary>
    private GameObject _prevTarget;

    /// <summary>
    /// Highlighted row. MoveIndex keeps it within 0..Length-1, and the Setup subscription wraps it
    /// again before indexing.
    /// </summary>
    private readonly IntReactiveProperty _currentIndex       = new IntReactiveProperty();
    /// <summary>
    /// Set true at the end of Setup and by the restore dialog's finish listeners. Exposed read-only
    /// through interactable.
    /// </summary>
    private readonly BoolReactiveProperty _interactable      = new BoolReactiveProperty();

    [SerializeField]
    private GameObject _content;

    private GameObject _prevSelectedObj;
    /// <summary>
    /// Set once ReturnTitle starts the fade-out coroutine, so later calls return immediately
    /// instead of starting it again.
    /// </summary>
    private bool       isFin = false;

    /// <summary>
    /// Loading overlay shown by FadeOut before the scene reload. The TextMeshProUGUI on
    /// FinLoadPaneltext receives the localized loading text.
    /// </summary>
    public GameObject FinLoadPanel;
    public GameObject FinLoadPaneltext;

    /// <summary>
    /// Reports only the resolution dropdown's busy flag. MoveIndex checks the busy state of
    /// whichever row is current.
    /// </summary>
    public bool IsBusy()
    {
      return this._displayDropdown.isBusy;
    }

    public ScrollRect scrollRect => this._scrollRect;

    /// <summary>
    /// ElementAtOrDefault returns null when the index is outside the array, for example index 5
    /// with 3 rows.
    /// </summary>
    public OptionElementControllerBase currentElement => this._elements.ElementAtOrDefault(this._currentIndex.Value);

    public IObservable<bool> interactable => this._interactable;

    /// <summary>
    /// Awake runs before Setup. Hiding these rows here means Setup's activeSelf filter leaves them
    /// out of _elements.
    /// </summary>
    private void Awake()
    {
      if(IsSteamDeck())
      {
        _content.GetComponent<VerticalLayoutGroup>().spacing = 5f;

        _windowSizeSwitch.gameObject.SetActive(false);
        _displayDropdown.gameObject.SetActive(false);
        _vsyncSwitch.gameObject.SetActive(false);

      }
    }

    /// <summary>
    /// Checks SteamManager.Initialized first, so the Steamworks query is made only after the API is
    /// initialised. Returns false otherwise.
    /// </summary>
    private bool IsSteamDeck()
    {
      if (!SteamManager.Initialized)
      {
        return false;
      }

      return SteamManager.Initialized && Steamworks.SteamUtils.IsSteamRunningOnSteamDeck();
    }

    /// <summary>
    /// Clears the up/down callbacks. If this runs before Setup, Setup registers them again.
    /// </summary>
    public void DebugMode()
    {
      _upButton.RemoveCallback();
      _downButton.RemoveCallback();
    }

    /// <summary>
    /// casual shows the casual switch. casuladisable greys it out through its CanvasGroup (alpha
    /// 0.5, not interactable), but it stays in _elements because the filter checks only activeSelf.
    /// Spacing is -13 with casual and -10 without; when IsSteamDeck is true these become 0 and 5.
    /// </summary>
    public void Setup(Context context, bool casual = false, bool casuladisable = false)
    {
      this._context = context;
      if (casual)
      {
        _casualSwitch.gameObject.SetActive(true);
        if(casuladisable)
        {
        _casualSwitch.gameObject.GetComponent<CanvasGroup>().interactable = false;
        _casualSwitch.gameObject.GetComponent<CanvasGroup>().alpha = 0.5f;
        }
        _content.GetComponent<VerticalLayoutGroup>().spacing = -13f;
        if (IsSteamDeck())
        {
          _content.GetComponent<VerticalLayoutGroup>().spacing = 0f;
        }
      }
      else
      {
        _casualSwitch.gameObject.SetActive(false);
        _content.GetComponent<VerticalLayoutGroup>().spacing = -10f;
        if (IsSteamDeck())
        {
          _content.GetComponent<VerticalLayoutGroup>().spacing = 5f;
        }
      }
      // Filtering on activeSelf drops the rows hidden in Awake or above. Ordering by sibling index
      // makes up/down follow the visual layout rather than the order of this array literal.
      this._elements = new OptionElementControllerBase[]
      {
        this._BGMSoundSliderSlider,
        this._SESoundSliderSlider,
        this._vibrationSwitch,
        this._battleCameraSwitch,
        this._windowSizeSwitch,
        this._displayDropdown,
        this._vsyncSwitch,
        this._fpsSwitch,
        this._languageButton,
        this._tipsSwitch,
        this._casualSwitch
      }.Where(x => x.gameObject.activeSelf).OrderBy(x => x.transform.GetSiblingIndex()).ToArray();
      // Gives each row a back reference to this controller.
      this._elements.ForEach(x => x.optionListController = this);
      this._upButton.SetCallback(() => this.MoveIndex(-1));
      this._downButton.SetCallback(() => this.MoveIndex(1));
      this._restoreDefaultButton.SetCallback(() => this.OnRestoreDefaultButton());
      // Sets the cancel sound effect to SELECT while the options list is open.
      SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);

      // AsOldAndNew emits (previous, current) pairs, so each index change deselects the old row
      // and selects the new one. Wrap keeps both indices inside 0..Length-1.
      this._currentIndex.AsOldAndNew().Subscribe(x =>
      {
        int index1 = MathfUtils.Wrap(x.Item1, 0, this._elements.Length);
        int index2 = MathfUtils.Wrap(x.Item2, 0, this._elements.Length);
        this._elements[index1].Deselect();
        this._elements[index2].Select();
      });
      // Hovering a row with the pointer makes it current; i is the row's position in the sorted
      // array. Each Setup call adds a new EventTrigger component to every row.
      this._elements.ForEach((x, i) => x.gameObject.AddComponent<EventTrigger>().AddCallback(EventTriggerType.PointerEnter, _ => this._currentIndex.Value = i));
      // Fps and vsync listeners are attached before the widgets receive their values and
      // callbacks.
      this.SetupOnValueChanged();
      this.SetupOptionView();
      // FirstOrDefault guards an empty list, in which case nothing is selected.
      this._elements.FirstOrDefault()?.Select();
      this._interactable.Value = true;
      SetText();
    }

    /// <summary>
    /// Fills every row label, the title and the button-indicator texts from the INPUT string table
    /// in the current language. ChangeText calls this again after a language switch.
    /// </summary>
    private void SetText()
    {
      _BGMSoundSliderSlider.SetTextMain(
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_01));
      _SESoundSliderSlider.SetTextMain(
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_02));
      _vibrationSwitch.SetTextMain(
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_03));
      _windowSizeSwitch.SetTextMain(
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_04));
      _displayDropdown.SetTextMain(
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_05));
      _vsyncSwitch.SetTextMain(
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_06));
      _fpsSwitch.SetTextMain(
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_07));
      _languageButton.SetTextMain(
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_08));
      _buttonIndicator_Default.text =
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_DEFAULT_E);
      _buttonIndicator_Back.text =
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK);
      _buttonIndicator_returnTitle.text =
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_TITLE);
      _battleCameraSwitch.SetTextMain(
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_09));
      _optionTitle.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
          COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_TITLE);
      
      _casualSwitch.SetTextMain(
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_CASUAL));
      
      _tipsSwitch.SetTextMain(
          SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,
              COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TIPS));
    }
    /// <summary>
    /// Re-localizes after a language change. It refreshes the labels through SetText, then the
    /// option texts of the on/off switches and the window-size switch, then the language button.
    /// The fps switch keeps its numeric labels.
    /// </summary>
    public void ChangeText()
    {
      SetText();
      // Select is deferred, so the strings are looked up whenever a switch enumerates the
      // sequence.
      IEnumerable<string> options_str = _onOffOptions.Select(x =>
      {
      return SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, x.localizedText.ToString());
      });

      _vibrationSwitch.SetStringList(options_str);
      _casualSwitch.SetStringList(options_str);
      _tipsSwitch.SetStringList(options_str);
      _battleCameraSwitch.SetStringList(options_str);

      _vsyncSwitch.SetStringList(options_str);

      IEnumerable<string> options_str2 = _windowSizeOptions.Select(x =>
      {
      return SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, x.localizedText.ToString());
      });

      _windowSizeSwitch.SetStringList(options_str2);

      SetupLanguageOption();
    }
    /// <summary>
    /// ObserveEveryValueChanged checks optionData every frame. On a change it writes fps to
    /// Application.targetFrameRate and writes vsync to QualitySettings.vSyncCount (true gives 1,
    /// false gives 0). AddTo(this) ends both subscriptions when this component is destroyed.
    /// </summary>
    private void SetupOnValueChanged()
    {
      var option = SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData;

      option.ObserveEveryValueChanged(x => x.fps)
        .Subscribe(x => Application.targetFrameRate = x)
        .AddTo(this);

      option.ObserveEveryValueChanged(x => x.vsync)
        .Subscribe(x => QualitySettings.vSyncCount = x ? 1 : 0)
        .AddTo(this);
    }

    /// <summary>
    /// Runs from Setup and again from RestoreDefaultSetting, so each sub-setup re-reads optionData
    /// and the current screen state.
    /// </summary>
    private void SetupOptionView()
    {
      this.SetupGameModeOption();
      this.SetupCinematicOption();
      this.SetupClassicOption();
      this.Setup_BGMSoundSliderVolumeOption();
      this.Setup_SESoundSliderVolumeOption();
      this.SetupVibrationOption();
      this.SetupIllustOption();
      this.SetupAutoCharaSelectOption();
      this.SetupWindowSizeOption();
      this.SetupLanguageOption();
      this.SetupResolutionOption();
      this.SetupVsyncOption();
      this.SetupFpsSettingOption();
      this.SetupBattleCameraOption();
      this.SetupCasualOption();
      this.SetupTipsOption();
    }

    private void SetupGameModeOption()
    {
    }

    private void SetupCinematicOption()
    {
    }

    private void SetupClassicOption()
    {
    }

    /// <summary>
    /// The slider runs 0..100 while optionData stores 0..1. A saved 0.8 shows as 80, and moving the
    /// slider to 40 saves 0.4 and passes it to AudioManager.SetBGMVolume.
    /// </summary>
    private void Setup_BGMSoundSliderVolumeOption()
    {
      this._BGMSoundSliderSlider.Setup(new OptionSliderController.SetupData()
      {
        initValue = SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BgmVolume * 100f,
        maxValue = 100f,
        onValueChange = x =>
        {
          DebugLog.Log(string.Format("volume : {0}", x), DebugLog.LogColors.cyan);
          SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BgmVolume = x / 100f;
          // A confirm sound plays on every change, so the new level is heard immediately.
          SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
          SingletonMonoBehaviour<AudioManager>.Ins.SetBGMVolume(SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BgmVolume);
        }
      });
    }

    /// <summary>
    /// Uses the same scaling as the BGM slider: a slider value of 25 stores SeVolume 0.25 and
    /// applies it through SetSEVolume.
    /// </summary>
    private void Setup_SESoundSliderVolumeOption()
    {
      this._SESoundSliderSlider.Setup(new OptionSliderController.SetupData()
      {
        initValue = SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.SeVolume * 100f,
        maxValue = 100f,
        onValueChange = x =>
        {
          DebugLog.Log(string.Format("volume : {0}", x), DebugLog.LogColors.cyan);
          SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.SeVolume = x / 100f;
          SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
          SingletonMonoBehaviour<AudioManager>.Ins.SetSEVolume(SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.SeVolume);
        }
      });
    }

    /// <summary>
    /// Index 0 is on, so a saved true starts the switch at index 0. Turning it on also plays a
    /// short vibration as feedback. Turning it off only saves the value and plays the sound.
    /// </summary>
    private void SetupVibrationOption()
    {
      this._vibrationSwitch.Setup(new OptionSwitchController.SetupData()
      {
        options = this._onOffOptions.Select(x => SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, x.localizedText.ToString())),
        initIndex = this.ConvIndexToOnOffOption(SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.vibration),
        callback = x =>
        {
          // ConvOnOffOptionToIndex turns index 0 into true and any other index into false.
          bool isOn = this.ConvOnOffOptionToIndex(x);
          DebugLog.Log(string.Format("vibration : {0}", isOn), DebugLog.LogColors.cyan);
          SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.vibration = isOn;
          SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
          if (!isOn)
            return;
          SingletonMonoBehaviour<VibrationManager>.Ins.StartVibration("System_001").Forget();
        }
      });
    }

    /// <summary>
    /// Writes optionData.Casual. Setup shows this switch only when casual is passed, but this
    /// method configures it either way.
    /// </summary>
    private void SetupCasualOption()
    {
      this._casualSwitch.Setup(new OptionSwitchController.SetupData()
      {
        options = this._onOffOptions.Select(x => SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, x.localizedText.ToString())),
        initIndex = this.ConvIndexToOnOffOption(SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.Casual),
        callback = x =>
        {
          bool isOn = this.ConvOnOffOptionToIndex(x);
          DebugLog.Log(string.Format("casual : {0}", isOn), DebugLog.LogColors.cyan);
          SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.Casual = isOn;
          SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
        }
      });
    }
    /// <summary>
    /// Uses the same 0-means-on mapping as the other switches and writes optionData.Tips.
    /// </summary>
    private void SetupTipsOption()
    {
      this._tipsSwitch.Setup(new OptionSwitchController.SetupData()
      {
        options = this._onOffOptions.Select(x => SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, x.localizedText.ToString())),
        initIndex = this.ConvIndexToOnOffOption(SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.Tips),
        callback = x =>
        {
          bool isOn = this.ConvOnOffOptionToIndex(x);
          SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.Tips = isOn;
          SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
        }
      });
    }

    /// <summary>
    /// Stores optionData.BattleCamera with the same 0-means-on mapping.
    /// </summary>
    private void SetupBattleCameraOption()
    {
      this._battleCameraSwitch.Setup(new OptionSwitchController.SetupData()
      {
        options = this._onOffOptions.Select(x => SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, x.localizedText.ToString())),
        initIndex = this.ConvIndexToOnOffOption(SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BattleCamera),
        callback = x =>
        {
          bool isOn = this.ConvOnOffOptionToIndex(x);
          DebugLog.Log(string.Format("vibration : {0}", isOn), DebugLog.LogColors.cyan);
          SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BattleCamera = isOn;
          SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
        }
      });
    }

    private void SetupIllustOption()
    {
    }

    private void SetupAutoCharaSelectOption()
    {
    }
/// <summary>
/// The fullscreen target is the largest saved target resolution, by pixel count, that the display
/// lists in Screen.resolutions. For example, targets 1280x720 and 2560x1440 on a display listing
/// only 1280x720 give 1280x720. If none matches, FirstOrDefault yields (0,0) and the 1920x1080
/// default is used.
/// </summary>
private void SetupWindowSizeOption()
{
    Vector2Int maxTargetReso = SingletonMonoBehaviour<SystemSaveDataManager>.Ins.targetResolutions
        .OrderByDescending(x => x.x * x.y)
        .FirstOrDefault(x => Screen.resolutions.Any(r => r.width == x.x && r.height == x.y));

    if (maxTargetReso == default)
    {
        maxTargetReso = new Vector2Int(1920, 1080); // デフォルト値
    }

    this._windowSizeSwitch.Setup(new OptionSwitchController.SetupData()
    {
        options = this._windowSizeOptions
            .Select(x => SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                COMDATA.ESTRINGTABLE.INPUT,
                x.localizedText.ToString())),
        initIndex = Screen.fullScreen ? 0 : 1,
        callback = x =>
        {
            // Case 0 goes fullscreen at maxTargetReso, updates the dropdown without firing its
            // callback, and re-centres the scroll view on the window-size row during the next 5
            // Update calls. Case 1 only leaves fullscreen and keeps the current window size.
            switch (x)
            {
                case 0:  // フルスクリーン
                    Screen.SetResolution(maxTargetReso.x, maxTargetReso.y, true);
                    this._displayDropdown.SetValueWithoutNotify(maxTargetReso);
                    this.UpdateAsObservable()
                        .Take(5)
                        .Subscribe(_ => this._scrollRect.ScrollToCentering(this._windowSizeSwitch.gameObject));
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
                    break;
                case 1:  // ウィンドウ
                    Screen.fullScreen = false;
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, false, 0, 1f);
                    break;
            }
        },
    });

    // Screen.fullScreen is polled every frame. Because the reactive property emits only on change,
    // the switch follows mode changes made anywhere without re-running its callback.
    var isFullScreen = new BoolReactiveProperty();
    this.UpdateAsObservable()
        .Subscribe(_ => isFullScreen.Value = Screen.fullScreen);

    isFullScreen
        .Subscribe(x => this._windowSizeSwitch.ChangeValueWithoutNotify(x ? 0 : 1));
}

    /// <summary>
    /// Shows the current GameManager language on the button. Pressing it opens the separate
    /// language screen rather than cycling through values.
    /// </summary>
    private void SetupLanguageOption()
    {
      this._languageButton.SetOptions(SingletonMonoBehaviour<GameManager>.Ins.LANG, new UnityAction(() =>
      {
        OpenLangeScreen();
      }));
    }

    /// <summary>
    /// Moves the options screen aside through OptionSceneController before GameManager opens the
    /// language selector.
    /// </summary>
    private void OpenLangeScreen()
    {
      SingletonMonoBehaviour<OptionSceneController>.Ins.ScreenControlAwayScreen();
      SingletonMonoBehaviour<GameManager>.Ins.OpenLanguageSelectScreen();
    }

    /// <summary>
    /// Calling Deselect then Select re-applies the highlight to the language button.
    /// </summary>
    public void SelectLangageButton()
    {
        _languageButton.Deselect();
        _languageButton.Select();
    }

    /// <summary>
    /// The dropdown lists every saved target resolution and starts at the current window size.
    /// Picking entry x applies that resolution and keeps the current fullscreen flag. An index
    /// outside the list gives (0,0) and throws.
    /// </summary>
    private void SetupResolutionOption()
    {
      Vector2Int systemReso = new Vector2Int(Screen.width, Screen.height);
      this._displayDropdown.SetOptions(SingletonMonoBehaviour<SystemSaveDataManager>.Ins.targetResolutions, systemReso,  new UnityAction<int>(x =>
      {
        var reso = SingletonMonoBehaviour<SystemSaveDataManager>.Ins.targetResolutions.ElementAtOrDefault(x);
        DebugLog.Log($"{reso.x} x {reso.y}", DebugLog.LogColors.cyan);
        if (reso == default) throw new Exception("[OptionListController] No assumed resolution");
        Screen.SetResolution(reso.x, reso.y, Screen.fullScreen);
      }));

      // Screen size is polled every frame. CombineLatest emits a new pair whenever width or height
      // changes, which keeps the dropdown in step with resizes made elsewhere without firing its
      // callback.
      var onWidth = new IntReactiveProperty(Screen.width);
      var onHeight = new IntReactiveProperty(Screen.height);

      this.UpdateAsObservable().Subscribe(_ =>
      {
        onWidth.Value = Screen.width;
        onHeight.Value = Screen.height;
      });

      Observable.CombineLatest(onWidth, onHeight, (w, h) => new Vector2Int(w, h)).Subscribe(this._displayDropdown.SetValueWithoutNotify);
      
    }

    /// <summary>
    /// The initial state comes from QualitySettings rather than optionData. Turning vsync on saves
    /// it, and SetupOnValueChanged then sets vSyncCount. The fps switch is disabled while vsync is
    /// on.
    /// </summary>
    private void SetupVsyncOption()
    {
      this._vsyncSwitch.Setup(new OptionSwitchController.SetupData()
      {
        options = this._onOffOptions.Select(x => SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, x.localizedText.ToString())),
        initIndex = this.ConvIndexToOnOffOption(QualitySettings.vSyncCount != 0),
        callback = x =>
        {
          bool isOn = this.ConvOnOffOptionToIndex(x);
          DebugLog.Log(string.Format("vsync : {0}", isOn), DebugLog.LogColors.cyan);
          SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.vsync = isOn;
          this._fpsSwitch.interactable = !isOn;
        }
      });
    }

    private void SetupFpsSettingOption()
    {
      // The fps switch is enabled only when vsync is off, which mirrors the vsync callback.
      this._fpsSwitch.interactable = QualitySettings.vSyncCount == 0;
      // initIndex is the position of Application.targetFrameRate in _fpsOptions. The chosen entry
      // goes to optionData.fps, which SetupOnValueChanged applies to the engine.
      this._fpsSwitch.Setup(new OptionSwitchController.SetupData()
      {
        options = this._fpsOptions.Select(x => string.Format("{0}", x)),
        initIndex = this._fpsOptions.IndexOfAsEnumerable(x => x == Application.targetFrameRate),
        callback = x =>
        {
          SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
          SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.fps = this._fpsOptions[x];
        }
      });
    }

    /// <summary>
    /// Aborts while the resolution dropdown is open. Otherwise it locks the list by moving the
    /// pointer away, clearing shortcuts, disabling the CanvasGroup and deselecting every row, so no
    /// row reacts while the dialog is up.
    /// </summary>
    public void OnRestoreDefaultButton()
    {
      if (_displayDropdown.isBusy)
      {
        Debug.Log("ドロップダウン展開中のため中断");
        return;
      }

      SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
      SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
      this.gameObject.GetComponent<CanvasGroup>().interactable = false;
      foreach( var x in this._elements)
      {
        x.Deselect();
      }

      // onResolve restores the defaults. The onFinish listeners re-enable input, restore the
      // shortcut bar and reselect the first row with the index reset to 0.
      UnityEvent onResolve = new UnityEvent();
      onResolve.AddListener(() => this.RestoreDefaultSetting());
      UnityEvent onFinish = new UnityEvent();
      onFinish.AddListener(() => this._interactable.Value = true);
      onFinish.AddListener(() => this.gameObject.GetComponent<OptionSceneController>().SetShortCut(COMDATA.EUITYPE.CHECK, COMDATA.ESLIDER.BGM));
      onFinish.AddListener(() => this.gameObject.GetComponent<CanvasGroup>().interactable = true);
      onFinish.AddListener(() => this._currentIndex.Value = 0);
      onFinish.AddListener(() => this._elements.FirstOrDefault()?.Select());
      SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_DEFAULT), onResolve, false, onFinish, null, false);
    }

    /// <summary>
    /// Resets the saved options, returns to fullscreen at the best-matching resolution chosen as in
    /// SetupWindowSizeOption (with the 1920x1080 fallback), then re-runs SetupOptionView so every
    /// widget shows the restored values.
    /// </summary>
    private void RestoreDefaultSetting()
    {
      SingletonMonoBehaviour<SystemSaveDataManager>.Ins.RestoreDefaultOptionSetting();
      Vector2Int reso = SingletonMonoBehaviour<SystemSaveDataManager>.Ins.targetResolutions
        .OrderByDescending(x => x.x * x.y)
        .FirstOrDefault(x => Screen.resolutions.Any(r => r.width == x.x && r.height == x.y));
      if (reso == default)
      {
        reso = new Vector2Int(1920, 1080);
      }
      Screen.SetResolution(reso.x, reso.y, true);
      this.SetupOptionView();

    }

    private void LangChangeWarning()
    {
      string text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CHANGE_LANGUAGE_MSG);
      UnityEvent onResolve = new UnityEvent();
      SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(text, onResolve, false, null, null, true);
    }

    /// <summary>
    /// Uses the same dropdown guard and locking steps as OnRestoreDefaultButton, plus a confirm
    /// sound. onResolve leads to ReturnTitle, and the onFinish listeners re-enable the list and
    /// reselect the first row.
    /// </summary>
    public void ReturnTitleDialog()
    {
      if (_displayDropdown.isBusy)
      {
        Debug.Log("ドロップダウン展開中のため中断");
        return;
      }

      SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
      SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
      this.gameObject.GetComponent<CanvasGroup>().interactable = false;
      foreach( var x in this._elements)
      {
        x.Deselect();
      }

      SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
      UnityEvent onResolve = new UnityEvent();
      UnityEvent onFinish = new UnityEvent();
      onResolve.AddListener(() => this.ReturnTitle());
      onFinish.AddListener(() => this.gameObject.GetComponent<OptionSceneController>().SetShortCut(COMDATA.EUITYPE.CHECK, COMDATA.ESLIDER.BGM));
      onFinish.AddListener(() => this.gameObject.GetComponent<CanvasGroup>().interactable = true);
      onFinish.AddListener(() => this._currentIndex.Value = 0);
      onFinish.AddListener(() => this._elements.FirstOrDefault()?.Select());
      SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CONFIRM_RETURN_TITLE.ToString()), onResolve, false, null, onFinish, false);
    }

    private void SubWindowInitialize(bool flg)
    {
      if (flg)
      {
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        this.gameObject.GetComponent<CanvasGroup>().interactable = false;
        this._prevTarget = EventSystem.current.currentSelectedGameObject;
      }
      else
      {
        this.gameObject.GetComponent<OptionSceneController>().SetShortCut(COMDATA.EUITYPE.CHECK, COMDATA.ESLIDER.BGM);
        this.gameObject.GetComponent<CanvasGroup>().interactable = true;
        if (_prevTarget != null)
        {
          if (_prevTarget.GetComponent<Button>() != null)
          {
            _prevTarget.GetComponent<Button>().Select();
          }
          if (_prevTarget.GetComponent<Slider>() != null)
          {
            _prevTarget.GetComponent<Slider>().Select();
          }
        }

      }
    }

    /// <summary>
    /// isFin blocks re-entry. Without an active battle screen the active scene reloads at once.
    /// Otherwise a fade-out with a loading panel runs first, and then the same scene reloads by
    /// name.
    /// </summary>
    public void ReturnTitle()
    {
      if (isFin)
      {
        return;
      }
      if(SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle()==null)
      {
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        return;
      }
      isFin = true;
      StartCoroutine(FadeOut());
    }
/// <summary>
/// Hides the pointer, clears shortcuts, shows the localized loading panel and disables input. It
/// then waits one second of scaled time before reloading the active scene.
/// </summary>
IEnumerator FadeOut()
{
  SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
  SingletonMonoBehaviour<EventSystemCheckerManager>.Ins.SetInhibit(false);
  SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
  FinLoadPanel.SetActive(true);
  FinLoadPaneltext.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RESUME_NOWLOADING);
  SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
     this.gameObject.GetComponent<CanvasGroup>().interactable = false;
     yield return new WaitForSeconds(1.0f);
     UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
}
    /// <summary>
    /// On/off switches use index 0 for on: 0 gives true, and 1 or any other index gives false.
    /// </summary>
    private bool ConvOnOffOptionToIndex(int i)
    {
      return i == 0;
    }

    /// <summary>
    /// Inverse mapping: true gives index 0 and false gives index 1.
    /// </summary>
    private int ConvIndexToOnOffOption(bool source)
    {
      if (source)
        return 0;
      return 1;
    }

    /// <summary>
    /// Editor context-menu command that fills _elements from every child element, active or not, in
    /// hierarchy order. Setup later replaces it with the filtered list.
    /// </summary>
    [UnityEngine.ContextMenu("リスト要素取得")]
    private void ResetElements()
    {
      _elements = GetComponentsInChildren<OptionElementControllerBase>();
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor.
    /// </summary>
    private void Reset()
    {
      ResetElements();
    }
    /// <summary>
    /// Caller state that Setup stores in _context.
    /// </summary>
    public class Context
    {
      public bool isFromTitle;
    }

    #region

    #region onUp/onDown

    /// <summary>
    /// Ignores input while the current row is busy. Mathf.Repeat wraps around: with 8 rows, moving
    /// up from 0 gives 7 and moving down from 7 gives 0.
    /// </summary>
    private void MoveIndex(int add)
    {
      if (currentElement.isBusy) return;

      _currentIndex.Value = (int)Mathf.Repeat(this._currentIndex.Value + add, _elements.Length);
    }

    #endregion

    #endregion
  }
}
