/*
 * Shows timed credit captions that fade in, type out their text and then destroy their own object.
 * CreditUIManager.ShowCredit places the object, resets alpha, text and font sizes, and optionally
 * fades and slides a logo. It looks up the title and names by ECUTTALK name in the INPUT string
 * table, then starts CoFade, which waits, fades out and destroys the object. EndCreditUIManager
 * shows a single line that scrolls upward and is destroyed one second after the scroll ends.
 * CreditViewData and EndCreditViewData are the serializable inputs for the two managers.
 */
using COMDATA;
using CUT;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace CREDIT
{
    #region 共通
    ///<summary>
    ///クレジットUIマネージャ
    ///</sammary>
    public class CreditUIManager : MonoBehaviour
    {
        [SerializeField] private GameObject _imageLogo;
        [SerializeField] private GameObject _textTitle;
        [SerializeField] private GameObject _textName;

        public void ShowCredit(CreditViewData creditViewData)
        {
            // Sets the world position, unlike EndCreditUIManager, which sets a local position.
            gameObject.transform.position = creditViewData.Position;
            _imageLogo.GetComponent<CanvasGroup>().alpha = 0;
            _textTitle.GetComponent<CanvasGroup>().alpha = 0;
            _textTitle.GetComponent<TextMeshProUGUI>().text = "";
            _textTitle.GetComponent<TextMeshProUGUI>().fontSize = creditViewData.TitleFontSize;
            _textName.GetComponent<CanvasGroup>().alpha = 0;
            _textName.GetComponent<TextMeshProUGUI>().text = "";
            _textName.GetComponent<TextMeshProUGUI>().fontSize = creditViewData.NameFontSize;
            if (creditViewData.LogoFLG)
            {
                _imageLogo.GetComponent<Image>().color = creditViewData.LogoColor;
                // The logo fades in over half of Duration (3.0 gives 1.5 s) and slides to local X
                // 55 over the full Duration.
                _imageLogo.GetComponent<CanvasGroup>().DOFade(1, creditViewData.Duration / 2);
                _imageLogo.transform.DOLocalMoveX(55, creditViewData.Duration);
            }
            _textTitle.GetComponent<CanvasGroup>().DOFade(1, creditViewData.TitleFadeDuration / 2);
            var TitleString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, creditViewData.TITLE_ECUTTALK.ToString());
            var NameString = "";
            // With a name list, the title is typed out over TitleFadeDuration. Without one, the
            // title appears at once in a centred 800×30 box and the logo is hidden.
            if (creditViewData.NAME_ECUTTALKs != null)
            {
                _textTitle.GetComponent<TextMeshProUGUI>().DOText(TitleString, creditViewData.TitleFadeDuration);
                _textName.GetComponent<CanvasGroup>().DOFade(1, creditViewData.NameFadeDuration / 2);

                creditViewData.NAME_ECUTTALKs.ForEach(cr =>
                {
                    // A line break goes only between entries, so two names give "A", a newline,
                    // then "B", with no leading break.
                    if (NameString != "")
                    {
                        NameString += Environment.NewLine;
                    }
                    NameString += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, cr.ToString());
                });
            }
            else
            {
                _textTitle.GetComponent<TextMeshProUGUI>().text = TitleString;
                _textName.GetComponent<CanvasGroup>().DOFade(1, creditViewData.NameFadeDuration / 2);
                _textTitle.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 30);
                _textTitle.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.Center;
                _textTitle.GetComponent<TextMeshProUGUI>().fontSizeMax = creditViewData.TitleFontSize;
                _imageLogo.SetActive(false);
            }

            // Checked after both branches, so the auto-save title always ends with an 800×60 box
            // and fontSizeMax 17, replacing the 800×30 box.
            if (creditViewData.TITLE_ECUTTALK == ECUTTALK.CUTTALK_AUTO_SAVE_001)
            {
                _textTitle.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 60);
                _textTitle.GetComponent<TextMeshProUGUI>().fontSizeMax = 17;
            }

            // Types an empty string when there is no name list.
            _textName.GetComponent<TextMeshProUGUI>().DOText(NameString, creditViewData.NameFadeDuration);
            StartCoroutine(CoFade(creditViewData.Duration));
        }

        /// <summary>
        /// The caption stays up for wait seconds, fades out over the same time, and is destroyed
        /// one second after the fade ends. With the default Duration of 3.0, the fade starts at 3 s
        /// and the object is destroyed at 7 s.
        /// </summary>
        private IEnumerator CoFade(float wait)
        {
            yield return new WaitForSeconds(wait);
            gameObject.GetComponent<CanvasGroup>().DOFade(0, wait);
            yield return new WaitForSeconds(wait + 1);
            Destroy(this.gameObject);
        }
    }

    [Serializable]
    public class CreditViewData
    {
        public float Duration = 3.0f;
        public Vector3 Position;
        public bool LogoFLG = false;
        public Color LogoColor;
        public float TitleFontSize = 24.0f;
        public float TitleFadeDuration = 0.25f;
        public string TitleString;
        public ECUTTALK TITLE_ECUTTALK;
        public float NameFontSize = 36.0f;
        public float NameFadeDuration = 0.25f;
        public string NameString;
        public List<ECUTTALK> NAME_ECUTTALKs;
    }
    #endregion 共通

    #region 素材屋エンドクレジット用
    /// <summary>
    /// クレジットUIマネージャ
    /// </summary>
    public class EndCreditUIManager : MonoBehaviour
    {
        [SerializeField] private GameObject _textTitle;

        public void ShowCredit(EndCreditViewData creditViewData)
        {
            // Each line starts at local Y -400, at the given X.
            gameObject.transform.localPosition = new Vector3(creditViewData.PositionX, -400, 0);
            _textTitle.GetComponent<CanvasGroup>().alpha = 0;
            _textTitle.GetComponent<TextMeshProUGUI>().text = "";
            _textTitle.GetComponent<TextMeshProUGUI>().fontSize = creditViewData.FontSize;
            _textTitle.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            var TitleString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, creditViewData.CutTalk.ToString());
            _textTitle.GetComponent<TextMeshProUGUI>().text = TitleString;
            StartCoroutine(CoMoveFade(creditViewData.TotalDuration));
        }

        private IEnumerator CoMoveFade(float wait)
        {
            // Moves from -400 to local Y 600, so the line travels 1000 units; with the default
            // TotalDuration of 10 s that is 100 units per second.
            gameObject.transform.DOLocalMoveY(600, wait);
            yield return new WaitForSeconds(wait + 1);
            Destroy(this.gameObject);
        }
    }
    #endregion 素材屋エンドクレジット用

    #region 素材屋エンドクレジット用
    [Serializable]
    public class EndCreditViewData
    {
        public ECUTTALK CutTalk = ECUTTALK.CUTTALK_CREDIT_T_OriginalAuthor;
        public float PositionX = -200.0f;
        public float FontSize = 14.0f;
        public float TotalDuration = 10.0f;
        public float NextDuration = 3.0f;
    }
    #endregion 素材屋エンドクレジット用
}
