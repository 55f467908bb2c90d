using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AUDIO;
using CALBETEC;
using CALBETEC.UI;
using COMDATA;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The title screen that GameManager opens first. New game and continue both go through the
/// save/load screen in load mode (an empty slot starts a new game there), and the other entries
/// open the options, the language select screen, or quit. The screen builds itself on Start,
/// because GameManager only instantiates it.
/// </summary>
public class TitleManager : SingletonMonoBehaviour<TitleManager>
{
    // Each entry is a Button with a CustomButton and a TextMeshProUGUI label among its children.
    [SerializeField] private GameObject _buttonNewGame;
    [SerializeField] private GameObject _buttonContinue;
    [SerializeField] private GameObject _buttonOption;
    [SerializeField] private GameObject _buttonLanguage;
    [SerializeField] private GameObject _buttonQuit;

    /// <summary>
    /// Same slot count and file naming as SaveLoadManager and GameManager.Save.
    /// </summary>
    private const int SaveSlotNUM = 3;

    /// <summary>
    /// The entries in top-to-bottom navigation order, without continue when no slot holds data.
    /// </summary>
    private List<Button> _buttons = new List<Button>();

    /// <summary>
    /// The entry that opened the language screen, selected again by CoSelectTitle.
    /// </summary>
    private GameObject _prevSelectedObj;

    private void Start()
    {
        // The title is the first screen, so the system data (options and language) is loaded
        // here when nothing has loaded it yet.
        if (SingletonMonoBehaviour<SystemSaveDataManager>.Ins.systemData == null)
        {
            SingletonMonoBehaviour<SystemSaveDataManager>.Ins.LoadSystemData();
        }

        SetText();
        SetButtons();
        SetShortCut();

        // Continue is the first choice when there is something to continue.
        SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(ESE.SELECT);
        if (IsSaveData())
        {
            GetButton(_buttonContinue).Select();
        }
        else
        {
            GetButton(_buttonNewGame).Select();
        }
    }

    /// <summary>
    /// Writes the entry labels in the current language. LanguageUIController calls it again after
    /// a language change made from the title.
    /// </summary>
    public void SetText()
    {
        GetText(_buttonNewGame).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_E_NEWGAME);
        GetText(_buttonContinue).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_LOAD);
        GetText(_buttonOption).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_TITLE);
        GetText(_buttonLanguage).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SELECT_LANGUAGE);
        GetText(_buttonQuit).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_CLOSE);
    }

    /// <summary>
    /// Returns from the language screen: the title takes input again one frame later, once the
    /// language screen has gone, and the language entry is selected again.
    /// </summary>
    public void CoSelectTitle()
    {
        StartCoroutine(CoSelect());
    }

    private IEnumerator CoSelect()
    {
        yield return null;
        ScreenControl(true);
        SetShortCut();
        SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(ESE.SELECT);
        if (_prevSelectedObj != null)
        {
            _prevSelectedObj.GetComponent<Button>().Select();
        }
        else
        {
            GetButton(_buttonLanguage).Select();
        }
    }

    private void SetButtons()
    {
        _buttons.Clear();
        _buttons.Add(GetButton(_buttonNewGame));
        // Continue is shown only while at least one slot holds saved data.
        if (IsSaveData())
        {
            _buttons.Add(GetButton(_buttonContinue));
        }
        else
        {
            _buttonContinue.SetActive(false);
        }
        _buttons.Add(GetButton(_buttonOption));
        _buttons.Add(GetButton(_buttonLanguage));
        _buttons.Add(GetButton(_buttonQuit));

        GetButton(_buttonNewGame).RemoveAllAndAddListener(() => { TouchNewGame(); });
        GetButton(_buttonContinue).RemoveAllAndAddListener(() => { TouchContinue(); });
        GetButton(_buttonOption).RemoveAllAndAddListener(() => { TouchOption(); });
        GetButton(_buttonLanguage).RemoveAllAndAddListener(() => { TouchLanguage(); });
        GetButton(_buttonQuit).RemoveAllAndAddListener(() => { TouchQuit(); });

        foreach (var button in _buttons)
        {
            // A pointer over an entry selects it, so the mouse and the keys highlight the same
            // entry. Selecting an entry brings the title's prompts back after a sub-screen
            // (options) has cleared them.
            var target = button;
            SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(target.gameObject, (_) => { target.Select(); });
            target.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => { SetShortCut(); });
        }

        _buttons.SetVerticalNavigation(SelectableUtility.SelectionWrapMode.Repeat);
    }

    /// <summary>
    /// True when a slot file holds its slot key, the test SaveLoadManager uses for a saved slot.
    /// </summary>
    private bool IsSaveData()
    {
        for (int i = 1; i <= SaveSlotNUM; i++)
        {
            if (ES3.FileExists("CALBETEC" + i.ToString() + ".es3") && ES3.KeyExists(i.ToString(), "CALBETEC" + i.ToString() + ".es3"))
            {
                return true;
            }
        }
        return false;
    }

    public void SetShortCut()
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetScreen(ESCREEN.TITLE);
    }

    private void TouchNewGame()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.START);
        OpenSaveLoadScreen();
    }

    private void TouchContinue()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.START);
        OpenSaveLoadScreen();
    }

    /// <summary>
    /// The save/load screen closes the title itself when it starts. Its return button brings a new
    /// title back through EndEvent.
    /// </summary>
    private void OpenSaveLoadScreen()
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SAVELOAD.SaveLoadManager_in saveLoadManager_In = new SAVELOAD.SaveLoadManager_in();
        saveLoadManager_In.eSAVELOAD = ESAVELOAD.LOAD;
        saveLoadManager_In.EndEvent = new UnityEngine.Events.UnityEvent();
        saveLoadManager_In.EndEvent.AddListener(() =>
        {
            SingletonMonoBehaviour<GameManager>.Ins.OpenTitleScreen();
        });
        SingletonMonoBehaviour<GameManager>.Ins.OpenSaveLoadScreen(saveLoadManager_In);
    }

    /// <summary>
    /// GameManager makes the title non-interactive under the options and restores it, with the
    /// selection, when they close.
    /// </summary>
    private void TouchOption()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.OK);
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<GameManager>.Ins.OpenOptionScreen(true);
    }

    /// <summary>
    /// The title stays visible but takes no input under the language screen, until CoSelectTitle.
    /// </summary>
    private void TouchLanguage()
    {
        _prevSelectedObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        ScreenControl(false);
        SingletonMonoBehaviour<GameManager>.Ins.OpenLanguageSelectScreen();
    }

    private void TouchQuit()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.CANCEL);
        SingletonMonoBehaviour<GameManager>.Ins.OnQuit();
    }

    private void ScreenControl(bool flg)
    {
        gameObject.GetComponent<CanvasGroup>().interactable = flg;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = flg;
    }

    private Button GetButton(GameObject obj)
    {
        return obj?.GetComponent<Button>();
    }

    private TextMeshProUGUI GetText(GameObject obj)
    {
        return obj?.GetComponentInChildren<TextMeshProUGUI>(true);
    }
}
