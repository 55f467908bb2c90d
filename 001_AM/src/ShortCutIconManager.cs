/*
 * Drives one shortcut prompt, made of a button icon, a label, a hold-progress background, an
 * optional upgrade mark and a button background. Initialize binds an input action to the
 * indicator, sets the label and adjusts the icon's scale and position by device and key name.
 * Later blocks in it overwrite earlier ones. It also subscribes to two streams for the lifetime of
 * the component. Whenever the main player input triggers, ChangeBase(true) shows the button
 * background only if the ba flag was passed. Whenever controller icons change, the background is
 * hidden on non-keyboard devices.
 */
using System;
using System.Linq;
using DG.Tweening;
using CALBETEC.UI;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ShortCutIconManager : MonoBehaviour
{
    /// <summary>
    /// ショートカットのアイコン画像
    /// </summary>
    [SerializeField]
    private Image _shortCutIcon;
    /// <summary>
    /// ショートカットのアイコン画像2枚目
    /// </summary>
    [SerializeField]
    private Image _shortCutIconSub;

    /// <summary>
    /// ショートカットの名前
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _shortCutName;

    /// <summary>
    /// 補正時（ホールド時）の画像
    /// </summary>
    [SerializeField]
    private ButtonIndicatorController _indicator;

    public SYS.ESHORTCUT eSHORTCUT;

    public Image ProgressImage;

    // 補正時（ホールド時）の背景
    [SerializeField]
    private Image ProgressImageBase;
    
    /// <summary>
    /// ホールドの上限で光るやつ
    /// </summary>
    [SerializeField] 
    private GameObject _holdBlinker;
    [SerializeField] private InputActionReference _checkSubmit;
    [SerializeField] private InputActionReference _checkSubmit_default;

    /// <summary>
    /// アクションボタン背景
    /// </summary>
    [SerializeField] private GameObject _buttonImage;

    /// <summary>
    /// 強化実行者用エフェクト
    /// </summary>
    [SerializeField] private GameObject _fxUpgrade;

    /// <summary>
    /// 強化済み装備お知らせマーク(レベルアップ表示)
    /// </summary>
    [SerializeField] private GameObject _upgradePrefab;
    
    /// <summary>
    /// 枠飾り
    /// </summary>
    [SerializeField] private Image _imageFream;
    

    /// <summary>
    /// バックザパスのイベントメインプレイヤーのインプット切り替え
    /// </summary>
    [SerializeField]
    private InputActionReference _mainPlayerInput;
    
    /// <summary>
    /// Set only by Initialize, and read only by ChangeBase(bool) to decide whether the background
    /// may appear.
    /// </summary>
    private bool _bAflg = false;

    /// <summary>
    /// アウェイク時の動作設定
    /// </summary>
    public void Awake()
    {
        // アクション背景非表示
        _buttonImage.GetComponent<CanvasGroup>().alpha = 0;
    }

    /// <summary>
    /// The three label presets differ only in width and X: 100 wide at 30, 80 wide at 20 (Long),
    /// and 100 wide at 20 (ZL).
    /// </summary>
    public void SetShortCutTextAdjustSize()
    {
        // 枠幅を整える(ボタン→影コマンド)
        (_shortCutName).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100,32);
        (_shortCutName).gameObject.GetComponent<RectTransform>().localPosition = new Vector2(30,0);
    }
    
    public void SetShortCutTextAdjustSizeLong()
    {
        // 枠幅を整える(ボタン→影コマンド)
        (_shortCutName).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(80,32);
        (_shortCutName).gameObject.GetComponent<RectTransform>().localPosition = new Vector2(20,0);
    }
    
    public void SetShortCutTextAdjustSize_ZL()
    {
        // 枠幅を整える(ボタン→影コマンド)
        (_shortCutName).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100,32);
        (_shortCutName).gameObject.GetComponent<RectTransform>().localPosition = new Vector2(20,0);
    }

    /// <summary>
    /// 背景を表示する処理
    /// </summary>
    public void SetBGImage()
    {
        _buttonImage.GetComponent<CanvasGroup>().alpha = 1;
    }
    
    /// <summary>
    /// 背景を非表示にする処理
    /// </summary>
    public void HideBGImage()
    {
        _buttonImage.GetComponent<CanvasGroup>().alpha = 0;
    }

    /// <summary>
    /// アイコンを非表示にする処理
    /// </summary>
    public void HideIcon()
    {
        // Only the frame and the main icon are hidden; the sub icon, the label and the background
        // keep their state.
        _imageFream.enabled = false;
        _shortCutIcon.enabled = false;
    }

    /// <summary>
    /// サブ画像を有効にして表示する
    /// </summary>
    public void SetSubIcon()
    {
        _shortCutIconSub.gameObject.SetActive(true);
    }

    /// <summary>
    /// This compares the indicator's current action with _checkSubmit using reference equality for
    /// Unity objects. Another reference to the same action does not match.
    /// </summary>
    public bool IsAbutton()
    {
        bool result = false;
        if (_indicator.GetAction() == _checkSubmit)
        {
            result = true;
        }
        return result;
    }

    public void Initialize(InputActionReference inputAction, string shortcutname = "XXXX", bool hold = false, bool holdblink = false, Controller.ControllerObjectBase.ActionKeyName keyName = Controller.ControllerObjectBase.ActionKeyName.None, float size = 1f, bool ba = false, bool upgrade = false)
    {
        // This is stored first so that the input subscription set up below sees the value of this
        // call.
        _bAflg = ba;
        _indicator.SetAction(inputAction);
        
        // An upgraded shortcut shows the effect and adds a new instance of the upgrade mark under
        // it on each call. It also moves the main icon 20 left and the sub icon 20 right, so the
        // pair ends up 40 apart. Repeated calls keep shifting them.
        if (upgrade)
        {
            _fxUpgrade.SetActive(true);
            Instantiate(_upgradePrefab, _fxUpgrade.transform);
            SetSubIcon();
            _shortCutIcon.transform.localPosition =
                new Vector3(_shortCutIcon.transform.localPosition.x - 20, _shortCutIcon.transform.localPosition.y);
            _shortCutIconSub.transform.localPosition =
                new Vector3(_shortCutIconSub.transform.localPosition.x + 20, _shortCutIconSub.transform.localPosition.y);
        }
        
        // The size argument is applied only when the current layout is neither the keyboard layout
        // nor derived from it. The device-specific blocks below can still overwrite it.
        if (!UnityEngine.InputSystem.InputSystem.IsFirstLayoutBasedOnSecond(SingletonMonoBehaviour<GameControllerIconsManager>.Ins.DeviceLayoutName, GameControllerIconsManager.keyboardName))
        {
            _shortCutIcon.transform.localScale = new Vector3(size, size);
        }

        // This check uses the device name string, not the layout test above. On non-keyboard
        // devices, TabL1R1 is forced to a scale of 2.5 at X -42.
        if (!SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice().Contains("Keyboard", StringComparison.OrdinalIgnoreCase))
        {
            if (keyName == Controller.ControllerObjectBase.ActionKeyName.TabL1R1)
            {
                _shortCutIcon.transform.localScale = new Vector3(2.5f, 2.5f);
                _shortCutIcon.transform.localPosition = new Vector3(-42, 0);
            }
        }
        else
        {
            //原状回復 キーボードの時
            if (keyName == Controller.ControllerObjectBase.ActionKeyName.TargetH ||
                keyName == Controller.ControllerObjectBase.ActionKeyName.TabL1R1 ||
                keyName == Controller.ControllerObjectBase.ActionKeyName.PartyV)
            {
                // On keyboard, these three key names are reset to a scale of 1.5 at X -42,
                // whatever the size argument was.
                _shortCutIcon.transform.localScale = new Vector3(1.5f, 1.5f);
                _shortCutIcon.transform.localPosition = new Vector3(-42, 0);
            }
        }

        // This runs after the blocks above. The action's ToString form is compared against fixed
        // strings, so renaming the action asset or map stops these matches.
        if (SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice().Contains("switch", StringComparison.OrdinalIgnoreCase))
        {
            if (inputAction != null &&
                (inputAction.ToString() == "CALBETEC_Default:UI/RB" ||
                 inputAction.ToString() == "CALBETEC_Default:UI/LB"))
            {
                _shortCutIcon.transform.localScale = new Vector3(1.75f, 1.75f);
                _shortCutIcon.transform.localPosition = new Vector3(-45, 0);
            }
            else if (inputAction != null &&
                     (inputAction.ToString() == "CALBETEC_Default:UI/RT" ||
                      inputAction.ToString() == "CALBETEC_Default:UI/LT"))
            {
                // Triggers change only the scale, so any earlier position stays.
                _shortCutIcon.transform.localScale = new Vector3(1.25f, 1.25f);
            }

            // The keyName checks come last and win over the bumper and trigger settings. On
            // Switch, TabL1R1 ends at 2.5 at X -42 either way.
            if (keyName == Controller.ControllerObjectBase.ActionKeyName.TargetH)
            {
                _shortCutIcon.transform.localScale = new Vector3(1.5f, 1.5f);
                _shortCutIcon.transform.localPosition = new Vector3(-42, 0);
            }
            else if (keyName == Controller.ControllerObjectBase.ActionKeyName.TabL1R1)
            {
                _shortCutIcon.transform.localScale = new Vector3(2.5f, 2.5f);
                _shortCutIcon.transform.localPosition = new Vector3(-42, 0);
            }
        }

        _shortCutName.text = shortcutname;
        
        // The override key is passed on after the action, so the indicator receives both.
        _indicator.SetOverRideKey(keyName);
        
        // AAボタンホールドしているWASDかTabの時は常に表示
        if (hold)
        {
            // A hold shortcut shows the button background straight away, but only on keyboard. On
            // other devices the background stays at the alpha set in Awake.
            if (SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice().Contains("Keyboard", StringComparison.OrdinalIgnoreCase))
            {
                _buttonImage.GetComponent<CanvasGroup>().alpha = 1;
            }
        }
        else
        {
            // Only non-hold shortcuts hide the progress background. Hold ones keep its existing
            // alpha.
            ProgressImageBase.GetComponent<CanvasGroup>().alpha = 0;
        }

        if (holdblink)
        {
            _holdBlinker.GetComponent<ParticleSystem>().Play();
        }
        
        // This polls the action every frame and reacts only on frames where it triggered.
        // AddTo(this) disposes the subscription with this component. Each call to Initialize adds
        // another one.
        this.UpdateAsObservable()
            .Select(_ => _mainPlayerInput.action.triggered)
            .Where(x => x)
            .Subscribe(x =>
            {
                DebugLog.Log($"InputMonitoring Enable PlayerInput: {x}");
                ChangeBase(true);
            }).AddTo(this);
        
        // Each icon change calls the parameterless overload, which only ever hides the background
        // and never shows it.
        SingletonMonoBehaviour<GameControllerIconsManager>.Ins.onChangeIcon
            .Subscribe(x =>
            {
                ChangeBase();
            }).AddTo(this);
        
        // A hold shortcut is made fully transparent while shortcuts are hidden, unless a SAVELOAD
        // screen is among the current screens.
        if (SingletonMonoBehaviour<GameManager>.Ins.ShortCutHidden && hold)
        {
            if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.Count(sc => sc == COMDATA.ESCREEN.SAVELOAD)==0)
                this.gameObject.GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    private void ChangeBase()
    {
        DebugLog.Log("_mainPlayerInput: " + SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice());
        // On keyboard this leaves the background alpha unchanged, so a background shown for hold
        // shortcuts survives icon changes.
        if (!SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice().Contains(GameControllerIconsManager.keyboardName, StringComparison.OrdinalIgnoreCase))
            this.HideBGImage();
    }
    
    public void ChangeBase(bool flg)
    {
        // The non-short-circuit & gives the same result as && for bools, so the background is
        // shown only when both the stored flag and the argument are true.
        if (_bAflg & flg)
        {
           _buttonImage.GetComponent<CanvasGroup>().alpha = 1;
        }
        else
        {
            _buttonImage.GetComponent<CanvasGroup>().alpha = 0;
        }
    }
}
