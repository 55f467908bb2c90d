using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CALBETEC.Option.Element
{
    /// <summary>
    /// A row that shows the current language and opens the language screen when pressed.
    /// </summary>
    public class OptionButtonController : OptionElementControllerBase
    {
        [SerializeField] private Button _button;
        [SerializeField] private TextMeshProUGUI _textValue;

        public void SetOptions(COMDATA.ELANG lang, UnityAction onClick)
        {
            _textValue.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, "SYSTEM_ELANG_" + lang);
            _button.RemoveAllAndAddListener(onClick);
        }
    }
}
