using Controller;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CALBETEC.UI
{
    /// <summary>
    /// A button with an input prompt: its input action presses the button, and the icon shows
    /// that action's button for the device in use.
    /// </summary>
    public abstract class ButtonIndicatorControllerBase : MonoBehaviour
    {
        [SerializeField] protected Button _button;
        [SerializeField] protected Image _iconImage;
        [SerializeField] protected InputActionReference _inputActionRef;
        [SerializeField] protected ControllerObjectBase.ActionKeyName _overrideKey;

        public Button button => _button;

        internal InputActionReference inputAction => _inputActionRef;

        internal ControllerObjectBase.ActionKeyName overrideKey => _overrideKey;

        protected virtual void Start()
        {
            ChangeIcon(GameControllerIconsManager.Ins.DeviceLayoutName);
            GameControllerIconsManager.Ins.onChangeIcon
                .Subscribe(ChangeIcon)
                .AddTo(this);
        }

        protected virtual void Update()
        {
            if (_inputActionRef == null || _inputActionRef.action == null)
            {
                return;
            }
            if (_inputActionRef.action.triggered)
            {
                OnTriggered();
            }
        }

        /// <summary>
        /// The action was performed this frame: a click on the button when it can be used.
        /// </summary>
        protected virtual void OnTriggered()
        {
            // An indicator without a button only shows the icon.
            if (_button != null && _button.IsActive() && _button.IsInteractable())
            {
                _button.onClick.Invoke();
            }
        }

        protected bool IsPressed()
        {
            return _inputActionRef != null && _inputActionRef.action != null && _inputActionRef.action.ReadValue<float>() > 0f;
        }

        /// <summary>
        /// Shows the icon of the override key, or else of the action, from the icon set of the
        /// device layout. Nothing changes before the icon sets are loaded (empty layout).
        /// </summary>
        public void ChangeIcon(string deviceLayoutName)
        {
            if (string.IsNullOrEmpty(deviceLayoutName) || _iconImage == null)
            {
                return;
            }

            string path;
            if (_overrideKey != ControllerObjectBase.ActionKeyName.None)
            {
                path = _overrideKey.ToString();
            }
            else if (_inputActionRef != null && _inputActionRef.action != null)
            {
                path = _inputActionRef.action.name;
            }
            else
            {
                return;
            }

            var icons = GameControllerIconsManager.Ins;
            if (deviceLayoutName == GameControllerIconsManager.keyboardName || deviceLayoutName == GameControllerIconsManager.mouse)
            {
                _iconImage.sprite = icons.GetKeyboardIcon(path);
            }
            else if (deviceLayoutName == GameControllerIconsManager.dualShockGamepadName)
            {
                _iconImage.sprite = icons.GetPS4ICon(path);
            }
            else if (deviceLayoutName == GameControllerIconsManager.dualSenceGamepadName)
            {
                _iconImage.sprite = icons.GetPS5ICon(path);
            }
            else if (deviceLayoutName == GameControllerIconsManager.nPad || deviceLayoutName == GameControllerIconsManager.switchProConName)
            {
                _iconImage.sprite = icons.GetSwitchIcon(path);
            }
            else
            {
                _iconImage.sprite = icons.GetXboxICon(path);
            }
        }

        /// <summary>
        /// Removes every click listener of the button.
        /// </summary>
        public virtual void RemoveCallback()
        {
            _button.onClick.RemoveAllListeners();
        }
    }
}
