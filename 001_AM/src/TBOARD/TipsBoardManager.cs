using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TBOARD
{
    /// <summary>
    /// A hint board. UtilityManager.ShowTips builds, moves and fades it; this fills in the title,
    /// the text, the face and one input prompt per hint reference.
    /// </summary>
    public class TipsBoardManager : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _textTitle;
        [SerializeField] private TextMeshProUGUI _textDesc;
        [SerializeField] private Image _imageFace;
        /// <summary>
        /// A prompt icon: a ShortCutIconManager.
        /// </summary>
        [SerializeField] private GameObject _keyIconPrefab;
        [SerializeField] private Transform _keyIconParent;

        public void Init(TipsBoardManager_In tipsBoardManager_In)
        {
            _textTitle.text = tipsBoardManager_In.Title;
            _textDesc.text = tipsBoardManager_In.Desc;

            // Hints without a speaker hide the face.
            _imageFace.sprite = tipsBoardManager_In.face;
            _imageFace.gameObject.SetActive(tipsBoardManager_In.face != null);

            foreach (var tipsRef in tipsBoardManager_In.tipsRefs)
            {
                var icon = Instantiate(_keyIconPrefab, _keyIconParent);
                // The prompt shows the referenced action's key with no name of its own.
                icon.GetComponent<ShortCutIconManager>().Initialize(tipsRef.inputActions, "", false, false, tipsRef.overridekey);
                icon.transform.localScale = tipsRef.Scale;
                if (tipsRef.Long)
                {
                    icon.GetComponent<ShortCutIconManager>().SetShortCutTextAdjustSizeLong();
                }
            }
        }
    }
}
