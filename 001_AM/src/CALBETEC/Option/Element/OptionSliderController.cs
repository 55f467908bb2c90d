using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CALBETEC.Option.Element
{
    /// <summary>
    /// A row with a slider from 0 to maxValue, its value shown as a whole number.
    /// </summary>
    public class OptionSliderController : OptionElementControllerBase
    {
        public class SetupData
        {
            public float initValue;
            public float maxValue;
            public Action<float> onValueChange;
        }

        [SerializeField] private Slider _slider;
        [SerializeField] private TextMeshProUGUI _textValue;

        private Action<float> _onValueChange;
        private bool _silent;

        private void Awake()
        {
            _slider.onValueChanged.AddListener(OnSliderChanged);
        }

        /// <summary>
        /// Sets the range and the value without calling onValueChange; later moves call it.
        /// </summary>
        public void Setup(SetupData data)
        {
            _onValueChange = data.onValueChange;
            _silent = true;
            _slider.maxValue = data.maxValue;
            _slider.value = data.initValue;
            _silent = false;
            ShowValue(_slider.value);
        }

        private void OnSliderChanged(float value)
        {
            ShowValue(value);
            if (!_silent)
            {
                _onValueChange?.Invoke(value);
            }
        }

        private void ShowValue(float value)
        {
            _textValue.text = Mathf.RoundToInt(value).ToString();
        }
    }
}
