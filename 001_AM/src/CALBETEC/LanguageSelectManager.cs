/*
 * Runs the language-select screen, and every public entry point first plays the OK sound effect.
 * Initialize fills the UI controller with the current language and the selectable languages from
 * the system data manager. The remaining methods leave the screen toward the title selection, back
 * to the option screen, or all the way back to the title.
 */
using UnityEngine;

namespace CALBETEC
{
    public class LanguageSelectManager : SingletonMonoBehaviour<LanguageSelectManager>
    {
        [SerializeField] private LanguageUIController _languageUIController;

        public void Initialize()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
            var lang = SingletonMonoBehaviour<GameManager>.Ins.LANG;
            // The language list comes from the default option asset through
            // SystemSaveDataManager.eLANGs, not from saved data, so it does not change with the
            // player's save.
            _languageUIController.Setup(new LanguageUIController.Context()
            {
                initLang = lang,
                lANGs = SingletonMonoBehaviour<SystemSaveDataManager>.Ins.eLANGs
            });
        }

        /// <summary>
        /// 言語選択脱出（タイトル）
        /// </summary>
        public void CloseScreenTitle()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
            SingletonMonoBehaviour<TitleManager>.Ins.CoSelectTitle();
            SingletonMonoBehaviour<GameManager>.Ins.CloseLanguageSelect();
        }

        /// <summary>
        /// 言語選択脱出（オプション）
        /// </summary>
        public void CloseScreenOption()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
            // The option screen's shortcut is set before the language screen closes.
            SingletonMonoBehaviour<OptionSceneController>.Ins.SetShortCut(COMDATA.EUITYPE.CHECK, COMDATA.ESLIDER.BGM);
            // Returning control to the option screen is passed as a callback, so
            // CloseLanguageSelect decides when it runs.
            SingletonMonoBehaviour<GameManager>.Ins.CloseLanguageSelect(() =>
            {
                SingletonMonoBehaviour<OptionSceneController>.Ins.ScreenControlReturnScreen();
            });
        }

        public void ReturnTitleScreen()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
            SingletonMonoBehaviour<GameManager>.Ins.ReturnTitle();
        }
    }
}
