using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ICON
{
    /// <summary>
    /// One rank bonus icon: the reward image, optionally its rank number, and its state. OPEND
    /// rewards are drawn in the earned colour, the EARNED one (the next reward) gets its mark, and
    /// LOCKED ones are drawn disabled under a lock.
    /// </summary>
    public class IconManager : MonoBehaviour
    {
        [SerializeField] private Image _imageIcon;
        [SerializeField] private TextMeshProUGUI _textNo;
        [SerializeField] private GameObject _imageLock;
        [SerializeField] private GameObject _imageEarned;

        public IconViewData IconViewData { get; private set; }

        /// <summary>
        /// numberView shows the icon's No (the rank) on it.
        /// </summary>
        public void Initialized(IconViewData iconViewData, bool numberView)
        {
            IconViewData = iconViewData;
            var systemColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor;

            // An amulet reward without an image of its own shows the magic it changes into.
            var sprite = iconViewData.IconSprite;
            if (sprite == null && iconViewData.amulet != null
                && iconViewData.amulet.AMULETVALUES != null && iconViewData.amulet.AMULETVALUES.Count > 0
                && iconViewData.amulet.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.MAGIC_CHANGE)
            {
                var changeMagic = iconViewData.amulet.AMULETVALUES[0].MagicChange.ChangeMagic;
                var magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == changeMagic);
                if (magic != null)
                {
                    sprite = magic.SPRITE_ICONA;
                }
            }
            _imageIcon.sprite = sprite;

            _textNo.gameObject.SetActive(numberView);
            _textNo.text = iconViewData.No.ToString();

            switch (iconViewData.Status)
            {
                case EICONSTATUS.OPEND:
                    _imageIcon.color = systemColor.SystemAbilityEarnd;
                    _imageLock.SetActive(false);
                    _imageEarned.SetActive(false);
                    break;
                case EICONSTATUS.EARNED:
                    _imageIcon.color = systemColor.SystemAbilityEarnd;
                    _imageLock.SetActive(false);
                    _imageEarned.SetActive(true);
                    break;
                case EICONSTATUS.LOCKED:
                    _imageIcon.color = systemColor.SystemColorDisable;
                    _imageLock.SetActive(true);
                    _imageEarned.SetActive(false);
                    break;
            }
        }
    }
}
