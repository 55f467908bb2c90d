/*
 * Shows a short-lived achievement notice. Init fills the heading with a localized string and takes
 * the icon and name from an AchieveBoardManager_In. It then fades the board's CanvasGroup to zero
 * alpha and destroys the board when the fade ends. Awake caches the system variable master, whose
 * fade time and easing Init reads, so Init must run after Awake.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ABOARD
{
    /// <summary>
    /// 実績ボードコントローラー
    /// </summary>
    public class AchieveBoardManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject _textAchiveTitle;
        [SerializeField]
        private GameObject _textName;
        [SerializeField]
        private GameObject _Icon;

        private SYS.SystemVariableMaster _systemVariable;
        void Awake()
        {
            // Cached once, because Init reads the fade duration and easing from it.
            _systemVariable = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster;
        }

        public void Init(AchieveBoardManager_In viewData)
        {
            _textAchiveTitle.GetComponent<TextMeshProUGUI>().text =
                SingletonMonoBehaviour<UtilityManager>.Ins.GetString
                (
                   COMDATA.ESTRINGTABLE.INPUT,
                   COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AM_GET_ACHIVEMENT
                  );

            _Icon.GetComponent<Image>().sprite = viewData.Icon;

            // A zero vector keeps the prefab's icon size, while a value such as (64, 64) replaces
            // sizeDelta.
            if (viewData.Achieve.ICON_SIZE != Vector2.zero)
            {
                _Icon.GetComponent<RectTransform>().sizeDelta = viewData.Achieve.ICON_SIZE;
            }

            // The offset is added to the current position, so a current y of 10 with ICON_ADJUST_Y
            // -4 gives 6. Calling Init again would shift the icon again. The two-argument Vector3
            // also sets z to 0.
            if (viewData.Achieve.ICON_ADJUST_Y != 0)
            {
                Vector3 localPosition = _Icon.GetComponent<RectTransform>().localPosition;
                _Icon.GetComponent<RectTransform>().localPosition =
                    new Vector3(localPosition.x, localPosition.y + viewData.Achieve.ICON_ADJUST_Y);
            }

            _textName.GetComponent<TextMeshProUGUI>().text = viewData.Name;

            // The board's own GameObject is expected to carry a CanvasGroup for the fade.
            var groupCanvas = gameObject.GetComponent<CanvasGroup>();

            // Fades from the current alpha to 0 over WaitTime seconds. On completion the whole
            // GameObject is destroyed, so callers should not keep the board after calling Init.
            groupCanvas.DOFade(0, _systemVariable.AchieveVarivable.WaitTime).SetEase(_systemVariable.AchieveVarivable.eASE)
                                        .OnComplete(() =>
                                        {
                                            Destroy(this.gameObject);
                                        });
        }
    }

    public class AchieveBoardManager_In
    {
        public ACH.Achieve Achieve;
        public Sprite Icon;
        public string Name;
        public int Level;
    }
}
