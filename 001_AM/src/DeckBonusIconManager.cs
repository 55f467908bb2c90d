/*
 * Draws one deck bonus icon from a DeckBonusIcon_In value. The caller fills in sprite, level and
 * active flag and calls Initialize, which resets the icon to its dimmed, effect-free look and
 * lights it up only when the bonus is active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Coffee.UIExtensions;

public class DeckBonusIconManager : MonoBehaviour
{
    #region SerializeField
    /// <summary>
    /// テキストLv
    /// </summary>
    [SerializeField] private GameObject _textLevel = default;
    /// <summary>
    /// アイコン画像
    /// </summary>
    [SerializeField] private GameObject _imageIcon = default;
    /// <summary>
    /// 発動時エフェクト
    /// </summary>
    [SerializeField] private GameObject _fxActive = default;
    #endregion SerializeField

    #region public function
    public void Initialize(DeckBonusIcon_In deckBonusIcon_In)
    {
        // The reset runs before anything else so that a reused icon does not keep the glow, effect
        // or full opacity from an earlier call.
        _imageIcon.GetComponent<CanvasGroup>().alpha = 0.5f;
        _fxActive.SetActive(false);
        _imageIcon.GetComponent<UIShiny>().enabled = false;
        _imageIcon.GetComponent<Image>().sprite = deckBonusIcon_In.Icon;
        // The level text is the localized label with the number appended; lv 3 shows the label
        // followed by 3.
        _textLevel.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECK_LV) + deckBonusIcon_In.lv.ToString();

        // Active icons are fully opaque and show the effect object and a looping shine; inactive
        // ones stay at half opacity.
        if (deckBonusIcon_In.Active)
        {
            _imageIcon.GetComponent<CanvasGroup>().alpha = 1f;
            _fxActive.SetActive(true);
            _imageIcon.GetComponent<UIShiny>().enabled = true;
            _imageIcon.GetComponent<UIShiny>().Play(true);
        }
        else
        {
            _imageIcon.GetComponent<CanvasGroup>().alpha = 0.5f;
        }
    }
    #endregion public function

    #region public class
    public class DeckBonusIcon_In
    {
        public Sprite Icon;
        public int lv;
        public bool Active;
    }
    #endregion public class


}
