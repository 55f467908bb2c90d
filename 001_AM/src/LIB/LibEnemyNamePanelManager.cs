/*
 * Fills one enemy-library name row from an input object. Initialize stores the input, connects its
 * touch callback to the row's CustomButton, then shows the enemy's localized name or an "unknown"
 * label, depending on the read state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LIB
{
    public class LibEnemyNamePanelManager : MonoBehaviour
    {
        [SerializeField] GameObject _textName = default;

        LibEnemyNamePanelManager_In _libEnemy_In;

        private void Awake()
        {
        }

        /// <summary>ボタンコンポネントを返す</summary>
        private CustomButton GetCustomButton()
        {
            return GetComponent<CustomButton>();
        }

        public void Initialize(LibEnemyNamePanelManager_In libEnemyNamePanelManager_In)
        {
            _libEnemy_In = libEnemyNamePanelManager_In;
            // The listeners are replaced only when a callback is supplied; with null, the button
            // keeps the listeners it already had.
            if (_libEnemy_In.TouchEvent_Lib != null) GetCustomButton().RemoveAllAndAddListenerOnSelect(_libEnemy_In.TouchEvent_Lib);
            // Read states other than READ and NO_READ leave the text unchanged.
            switch (_libEnemy_In.eLIBREAD)
            {
                case COMDATA.ELIBREAD.READ:
                    _textName.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _libEnemy_In.eENEMYID.ToString());
                    break;
                case COMDATA.ELIBREAD.NO_READ:
                    _textName.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UNKNOWN.ToString());
                    break;
                default:
                    break;
            }
        }
    }
}
