using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace CALBETEC.Option.Element
{
    /// <summary>
    /// A row with a dropdown of screen resolutions, shown as "width x height".
    /// </summary>
    public class OptionWindowSizeDropdownController : OptionElementControllerBase
    {
        [SerializeField] private TMP_Dropdown _dropdown;

        private List<Vector2Int> _resolutions = new List<Vector2Int>();
        private UnityAction<int> _onValueChanged;
        private bool _silent;

        /// <summary>
        /// True while the list is open.
        /// </summary>
        public override bool isBusy => _dropdown.IsExpanded;

        private void Awake()
        {
            _dropdown.onValueChanged.AddListener(OnDropdownChanged);
        }

        /// <summary>
        /// Lists the resolutions with current chosen; onValueChanged gets the index of each
        /// later choice.
        /// </summary>
        public void SetOptions(IReadOnlyList<Vector2Int> resolutions, Vector2Int current, UnityAction<int> onValueChanged)
        {
            _resolutions = resolutions.ToList();
            _onValueChanged = onValueChanged;
            _dropdown.ClearOptions();
            _dropdown.AddOptions(_resolutions.Select(x => $"{x.x} x {x.y}").ToList());
            SetValueWithoutNotify(current);
        }

        /// <summary>
        /// Shows resolution as chosen without calling back; one not in the list changes nothing.
        /// </summary>
        public void SetValueWithoutNotify(Vector2Int resolution)
        {
            int index = _resolutions.IndexOf(resolution);
            if (index < 0)
            {
                return;
            }
            _silent = true;
            _dropdown.value = index;
            _silent = false;
        }

        private void OnDropdownChanged(int index)
        {
            if (!_silent)
            {
                _onValueChanged?.Invoke(index);
            }
        }
    }
}
