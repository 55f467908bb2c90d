/*
 * Singleton confirmation dialog shared across the game. Callers register OK and Cancel UnityEvents
 * with SetOkEvent and SetCancelEvent, then call Msg, which locks main and sub screen control, lays
 * out and labels the buttons and routes their shortcuts to OnDialogOK or OnDialogCancel. Each
 * handler plays a sound, invokes the stored event and its end event, unlocks screen control and
 * hides the GameManager's dialog container. The getters hand out the buttons, their indicator
 * controllers and fresh EventTriggers so callers can attach their own handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using CALBETEC.UI;
using UnityEngine.Events;

public class DialogContainerManager : SingletonMonoBehaviour<DialogContainerManager>
{
    #region SerializeField
    [SerializeField] private GameObject _textDiscription = default;
    [SerializeField] private GameObject _text_OK = default;
    [SerializeField] private GameObject _text_Cancel = default;
    [SerializeField] private GameObject _button_OK = default;
    [SerializeField] private GameObject _image_OK = default;
    [SerializeField] private GameObject _button_Cancel = default;
    [SerializeField] private GameObject _image_Cancel = default;
    [SerializeField] private GameObject _image_Background = default;
    [SerializeField] private Sprite _sprite_OK = default;
    [SerializeField] private Sprite _sprite_Cancel = default;
    [SerializeField] private ButtonIndicatorController _button_OK_C = default;
    [SerializeField] private ButtonIndicatorController _button_Cancel_C = default;
    [SerializeField] private Button _button_OK_B = default;
    [SerializeField] private Button _button_Cancel_B = default;

    #endregion SerializeField

    #region private param
    /// <summary>
    /// Set only through SetOkEvent and SetCancelEvent and read by the two dialog handlers; a null
    /// event is simply skipped.
    /// </summary>
    private UnityEvent _okEvent;
    private UnityEvent _okEnddEvent;
    private UnityEvent _cancelEvent;
    private UnityEvent _cancelEndEvent;

    #endregion private param

    #region unity function

    private void Awake()
    {
    }

    #endregion unity function

    #region public function
    /// <summary>
    /// ダイアログの表示
    /// </summary>
    public void Msg(string msg, string ok = "", string cancel = "", bool ReverseFlg = false, bool okonly = false)
    {

        // Screen control stays locked until OnDialogOK or OnDialogCancel unlocks it.
        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Main_Sub(false);

        _textDiscription.GetComponent<TextMeshProUGUI>().lineSpacing = 40;

        GameObject OKbutton;

        // When the device name contains "switch" in any letter case, OK is moved to the right of
        // Cancel. The swap happens only when OK is on the left, so repeated calls leave OK on the
        // right rather than toggling.
        if (SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice().Contains("switch", System.StringComparison.OrdinalIgnoreCase))
        {
            if (_button_OK.transform.localPosition.x < _button_Cancel.transform.localPosition.x)
            {
                Vector3 pos = _button_Cancel.transform.localPosition;
                _button_Cancel.transform.localPosition = _button_OK.transform.localPosition;
                _button_OK.transform.localPosition = pos;
            }
        }
        //OKボタン

        OKbutton = SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_OK, ESHORTCUTLAYOUT.BOTTOM_R,SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SUBMIT.ToString()),true,false,"",false,false,false,1,() => OnDialogOK());
        // The object returned by SetConsole gets EventSystem focus, so controller input starts on
        // OK.
        EventSystem.current.SetSelectedGameObject(OKbutton);

        // For an OK-only dialog the Cancel shortcut is not registered and OK is centred at x 0,
        // keeping its y.
        if (!okonly)
        {
            //キャンセルボタン
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_L,SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_CANCEL.ToString()),true, false, "", false, false, false,1,() => OnDialogCancel());
        }
        else
        {
            OKbutton.transform.localPosition = new Vector3(0, OKbutton.transform.localPosition.y);
        }


        // ReverseFlg swaps only the two icon sprites; each button keeps its own callback.
        if (!ReverseFlg)
        {
            _image_OK.GetComponent<Image>().sprite = _sprite_OK;
            _image_Cancel.GetComponent<Image>().sprite = _sprite_Cancel;
        }
        else
        {
            _image_OK.GetComponent<Image>().sprite = _sprite_Cancel;
            _image_Cancel.GetComponent<Image>().sprite = _sprite_OK;
        }

        // An empty string keeps whatever text the label already shows, such as the text from the
        // previous dialog.
        if (msg != "")
        {
            _textDiscription.GetComponent<TextMeshProUGUI>().text = msg;
        }
        if (ok != "")
        {
            _text_OK.GetComponent<TextMeshProUGUI>().text = ok;
        }
        if (cancel != "")
        {
            _text_Cancel.GetComponent<TextMeshProUGUI>().text = cancel;
        }
    }

    public void SetOKOnly()
    {
        // Replaces every listener on the Cancel button with the empty Dummy, so clicking it does
        // nothing.
        GetButtonCancel().RemoveAllAndAddListener(Dummy);
    }

    public void SetNormal()
    {

    }

    private void Dummy()
    {

    }

    public UnityEngine.UI.Button GetButtonOK()
    {
        Debug.Log("==> Call GetButtonOK");
        return _button_OK_B;
    }

    public UnityEngine.UI.Button GetButtonCancel()
    {
        Debug.Log("==> Call GetButtonCancel");
        return _button_Cancel_B;
    }

    public ButtonIndicatorController GetButtonControllerOK()
    {
        Debug.Log("==> Call GetButtonControllerOK");
        // Callbacks are cleared before the controller is returned, so the caller starts from a
        // controller with no earlier callback.
        _button_OK_C.RemoveCallback();
        return _button_OK_C;
    }

    public ButtonIndicatorController GetButtonControllerCancel()
    {
        Debug.Log("==> Call GetButtonControllerCancel");
        _button_Cancel_C.RemoveCallback();
        return _button_Cancel_C;
    }

    public EventTrigger GetEventListenerBackGround()
    {
        Debug.Log("==> Call GetEventListenerBackGround");
        // The old EventTrigger is destroyed and a new one is added, so entries from an earlier
        // dialog are not carried over. Unity's Destroy removes the old component at the end of the
        // frame, and the new one is returned right away.
        if (_image_Background.GetComponent<EventTrigger>() != null)
        {
            Destroy(_image_Background.GetComponent<EventTrigger>());
        }
        return _image_Background.AddComponent<EventTrigger>();
    }

    public EventTrigger GetEventListenerOK()
    {
        Debug.Log("==> Call GetEventListenerOK");
        // Same replace-and-return pattern as the background trigger, applied to the OK button.
        if (_button_OK.GetComponent<EventTrigger>() != null)
        {
            Destroy(_button_OK.GetComponent<EventTrigger>());
        }
        return _button_OK.AddComponent<EventTrigger>();
    }

    public EventTrigger GetEventListenerCancel()
    {
        Debug.Log("==> Call GetEventListenerCancel");
        if (_button_Cancel.GetComponent<EventTrigger>() != null)
        {
            Destroy(_button_Cancel.GetComponent<EventTrigger>());
        }
        return _button_Cancel.AddComponent<EventTrigger>();
    }

    public void SetOkEvent(UnityEvent OkEvent, UnityEvent unityEventEnd)
    {
        _okEvent = OkEvent;
        _okEnddEvent = unityEventEnd;
    }

    public void SetCancelEvent(UnityEvent cancelEvent, UnityEvent unityEvent)
    {
        _cancelEvent = cancelEvent;
        _cancelEndEvent = unityEvent;
    }
    #endregion public function

    #region private function
    private void OnDialogOK()
    {
        Debug.Log("==> Call OnDialogOK");
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK,true);
        // Runtime-added listeners are removed after the OK event fires, so the same UnityEvent
        // does not run them again on a later dialog. The OK end event and both cancel events keep
        // their listeners.
        if (_okEvent != null)
        {
            _okEvent.Invoke();
            _okEvent.RemoveAllListeners();
        }
        if (_okEnddEvent != null)
        {
            _okEnddEvent.Invoke();
        }
        // Unlocking and hiding come last, after both events have run.
        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Main_Sub(true);
        SingletonMonoBehaviour<GameManager>.Ins.DialogContainer.SetActive(false);
    }

    private void OnDialogCancel()
    {
        Debug.Log("==> Call OnDialogCancel");

        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL,true);
        // Cancel listeners are not cleared here, so the same event fires again on a later cancel
        // unless SetCancelEvent replaces it.
        if (_cancelEvent != null)
        {
            _cancelEvent.Invoke();
        }
        if (_cancelEndEvent != null)
        {
            _cancelEndEvent.Invoke();
        }
        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Main_Sub(true);
        SingletonMonoBehaviour<GameManager>.Ins.DialogContainer.SetActive(false);
    }

    #endregion private function
}
