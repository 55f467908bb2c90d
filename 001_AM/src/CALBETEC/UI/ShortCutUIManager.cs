using System;
using System.Collections.Generic;
using COMDATA;
using Controller;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CALBETEC.UI
{
    /// <summary>
    /// The input prompts along the screen edges. SetConsole adds a prompt for a button (and can
    /// hand that button its action); SetScreen and SetShorcut add the display-only prompts set in
    /// the system master; ClearShortCut removes them all and takes back the actions it handed out.
    /// </summary>
    public class ShortCutUIManager : SingletonMonoBehaviour<ShortCutUIManager>
    {
        [Serializable]
        private class LayoutRoot
        {
            public ESHORTCUTLAYOUT layout;
            public Transform root;
        }

        /// <summary>
        /// A prompt's icon: a ShortCutIconManager.
        /// </summary>
        [SerializeField] private GameObject _shortCutIconPrefab;
        [SerializeField] private List<LayoutRoot> _layoutRoots = new List<LayoutRoot>();
        /// <summary>
        /// The next/previous page frame of the rest screen.
        /// </summary>
        [SerializeField] private GameObject _restNP;

        private readonly List<GameObject> _consoles = new List<GameObject>();
        private readonly List<GameObject> _screenShortCuts = new List<GameObject>();
        private readonly List<Action> _removeCallbacks = new List<Action>();
        private readonly List<Action> _hiddenPresses = new List<Action>();

        /// <summary>
        /// Adds the prompt of target's input action, named text, in a layout corner, and returns
        /// the prompt object. With onTouch, pressing target (or its action, even while target is
        /// hidden) runs it. _isHold shows the prompt's button background from the start,
        /// _is_K_B_M makes it a hold prompt with a progress gauge, _is_Firework lights it when the
        /// hold is full, _is_UI shows the background when the main player presses, _is_H_L adds
        /// the upgrade mark; _name names the prompt object.
        /// </summary>
        public GameObject SetConsole(GameObject target, ESHORTCUTLAYOUT layout, string text,
                                     bool _isHold = false, bool _is_Firework = false, string _name = "",
                                     bool _is_K_B_M = false, bool _is_Quick = false, bool _is_New = false,
                                     float size = 1f, UnityAction onTouch = null,
                                     bool _is_UI = false, bool _is_H_M = false, bool _is_H_L = false)
        {
            var indicator = target.GetComponent<ButtonIndicatorControllerBase>();
            if (onTouch != null)
            {
                HandAction(target, indicator, onTouch);
            }

            var action = indicator != null ? indicator.inputAction : null;
            var keyName = indicator != null ? indicator.overrideKey : ControllerObjectBase.ActionKeyName.None;
            var icon = CreateIcon(layout, action, text, _is_K_B_M, _is_Firework, keyName, size, _is_UI, _is_H_L);
            if (!string.IsNullOrEmpty(_name))
            {
                icon.name = _name;
            }
            if (_isHold)
            {
                icon.GetComponent<ShortCutIconManager>().SetBGImage();
            }
            _consoles.Add(icon);
            return icon;
        }

        /// <summary>
        /// Removes every prompt and the actions SetConsole handed to buttons.
        /// </summary>
        public void ClearShortCut()
        {
            foreach (var remove in _removeCallbacks)
            {
                remove();
            }
            _removeCallbacks.Clear();
            _hiddenPresses.Clear();
            DestroyAll(_consoles);
            DestroyAll(_screenShortCuts);
        }

        /// <summary>
        /// Shows the display prompts set for screen in the system master, in place of the previous
        /// screen's; prompts added by SetConsole stay.
        /// </summary>
        public void SetScreen(ESCREEN screen)
        {
            var setting = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ShortCutUiPrm.ScreenShortCuts
                .Find(x => x.SCREEN == screen);
            DestroyAll(_screenShortCuts);
            if (setting == null)
            {
                return;
            }
            AddScreenShortCuts(setting.TopShortCuts);
            AddScreenShortCuts(setting.BottomShortCuts);
        }

        /// <summary>
        /// Shows the given display prompts in place of the screen's ones (cut scenes).
        /// </summary>
        public void SetShorcut(List<SYS.ScreenShortCutData> datas)
        {
            DestroyAll(_screenShortCuts);
            AddScreenShortCuts(datas);
        }

        /// <summary>
        /// Shows or hides the rest screen's next/previous page frame.
        /// </summary>
        public void SetRestNP(bool flg)
        {
            _restNP.SetActive(flg);
        }

        private void AddScreenShortCuts(List<SYS.ScreenShortCutData> datas)
        {
            if (datas == null)
            {
                return;
            }
            foreach (var data in datas)
            {
                // A NAME written in the master wins over the localized eNAME.
                var text = string.IsNullOrEmpty(data.NAME)
                    ? SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, data.eNAME)
                    : data.NAME;
                _screenShortCuts.Add(CreateIcon(data.eSHORTCUTLAYOUT, data.INPUT, text, false, false, data.OverRidekeyName, data.size, false, false));
            }
        }

        private GameObject CreateIcon(ESHORTCUTLAYOUT layout, InputActionReference action, string text, bool hold, bool holdblink,
                                      ControllerObjectBase.ActionKeyName keyName, float size, bool ba, bool upgrade)
        {
            var root = _layoutRoots.Find(x => x.layout == layout);
            var icon = Instantiate(_shortCutIconPrefab, root != null ? root.root : transform);
            icon.GetComponent<ShortCutIconManager>().Initialize(action, text, hold, holdblink, keyName, size, ba, upgrade);
            return icon;
        }

        /// <summary>
        /// Gives target the action for its press, and keeps the way to take it back.
        /// </summary>
        private void HandAction(GameObject target, ButtonIndicatorControllerBase indicator, UnityAction onTouch)
        {
            if (indicator is ButtonIndicatorHoldController hold)
            {
                hold.SetCallback(() => onTouch());
                _removeCallbacks.Add(() =>
                {
                    if (hold != null)
                    {
                        hold.RemoveCallback();
                    }
                });
                return;
            }

            var button = target.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(onTouch);
            if (indicator != null)
            {
                _hiddenPresses.Add(() =>
                {
                    if (button != null && !button.IsActive() && indicator.inputAction != null && indicator.inputAction.action != null && indicator.inputAction.action.triggered)
                    {
                        onTouch();
                    }
                });
            }
            _removeCallbacks.Add(() =>
            {
                if (button != null)
                {
                    button.onClick.RemoveAllListeners();
                }
            });
        }

        /// <summary>
        /// A prompt's action pressed while its button is hidden: the button's indicator does not
        /// run then, so the prompt runs the action.
        /// </summary>
        private void Update()
        {
            foreach (var press in _hiddenPresses.ToArray())
            {
                press();
            }
        }

        private static void DestroyAll(List<GameObject> objects)
        {
            foreach (var obj in objects)
            {
                if (obj != null)
                {
                    Destroy(obj);
                }
            }
            objects.Clear();
        }
    }
}
