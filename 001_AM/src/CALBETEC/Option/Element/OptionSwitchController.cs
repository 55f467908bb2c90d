using System;
using System.Collections.Generic;
using System.Linq;
using CALBETEC.UI;
using TMPro;
using UnityEngine;

namespace CALBETEC.Option.Element
{
    /// <summary>
    /// A row that steps through a list of choices with its left and right buttons, wrapping at
    /// both ends.
    /// </summary>
    public class OptionSwitchController : OptionElementControllerBase
    {
        /// <summary>
        /// A choice whose text is the localized string of its key.
        /// </summary>
        [Serializable]
        public class OptionData
        {
            public COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY localizedText;
        }

        public class SetupData
        {
            public IEnumerable<string> options;
            public int initIndex;
            public Action<int> callback;
        }

        [SerializeField] private TextMeshProUGUI _textValue;
        [SerializeField] private ButtonIndicatorController _leftButton;
        [SerializeField] private ButtonIndicatorController _rightButton;
        [SerializeField] private CanvasGroup _canvasGroup;

        private List<string> _options = new List<string>();
        private int _index;
        private Action<int> _callback;
        private bool _interactable = true;

        /// <summary>
        /// A switch that is not interactable is dimmed and ignores its buttons.
        /// </summary>
        public bool interactable
        {
            get => _interactable;
            set
            {
                _interactable = value;
                _canvasGroup.interactable = value;
                _canvasGroup.alpha = value ? 1f : 0.5f;
            }
        }

        /// <summary>
        /// Sets the choices and the shown one; callback gets the new index on each step.
        /// </summary>
        public void Setup(SetupData data)
        {
            _options = data.options.ToList();
            _index = data.initIndex;
            _callback = data.callback;
            _leftButton.SetCallback(() => Step(-1));
            _rightButton.SetCallback(() => Step(1));
            ShowValue();
        }

        /// <summary>
        /// New texts for the same choices, e.g. after a language change.
        /// </summary>
        public void SetStringList(IEnumerable<string> options)
        {
            _options = options.ToList();
            ShowValue();
        }

        public void ChangeValueWithoutNotify(int index)
        {
            _index = index;
            ShowValue();
        }

        // Only the selected row answers, since every row's buttons share the same input actions.
        private void Step(int add)
        {
            if (!isSelected || !_interactable || _options.Count == 0)
            {
                return;
            }
            _index = MathfUtils.Wrap(_index + add, 0, _options.Count);
            ShowValue();
            _callback?.Invoke(_index);
        }

        private void ShowValue()
        {
            _textValue.text = _options.ElementAtOrDefault(_index) ?? "";
        }
    }
}
