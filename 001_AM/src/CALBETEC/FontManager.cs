/*
 * Loads TextMesh Pro font assets through Addressables, choosing the asset address from a language
 * value. LoadFont starts loading the new font, releases the font it currently holds, then awaits
 * the load and keeps the result as the main font. GetFont hands a separately loaded font to the
 * caller, who gives it back through Release(font). Any language outside the five listed cases gets
 * the Japanese font.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine.AddressableAssets;

namespace CALBETEC
{
    public class FontManager : SingletonMonoBehaviour<FontManager>
    {
        public static readonly string HI = "NotoSans-Bold";
        public static readonly string JP = "NotoSansJP-Black";
        public static readonly string KR = "NotoSansKR-Black";
        public static readonly string CN = "NotoSansSC-Black";
        public static readonly string TW = "NotoSansTC-Black";
        public static readonly string TH = "NotoSansThai-Black";

        private TMP_FontAsset _currentMainFont;

        public TMP_FontAsset currentMainFont => _currentMainFont;

        public async UniTask LoadFont(COMDATA.ELANG lang)
        {
            // テキスト
            var font = Addressables.LoadAssetAsync<TMP_FontAsset>(GetFontNameByLang(lang)).ToUniTask();

            // The old main font is released while the new load is already running, so the swap
            // needs no second step after the await.
            Release();

            _currentMainFont = await font;
        }

        public UniTask<TMP_FontAsset> GetFont(COMDATA.ELANG lang)
        {
            // テキスト
            return Addressables.LoadAssetAsync<TMP_FontAsset>(GetFontNameByLang(lang)).ToUniTask();
        }

        public void Release(TMP_FontAsset font)
        {
            Addressables.Release(font);
        }

        private void Release()
        {
            Addressables.Release(_currentMainFont);
        }

        private string GetFontNameByLang(COMDATA.ELANG lang)
        {
            // For example, KOREAN maps to "NotoSansKR-Black", and any value not listed falls to
            // the default arm and gets JP.
            var lang2LocalizeFontName = lang switch
            {
                COMDATA.ELANG.CHINESE_SIMPLIFIED => CN,
                COMDATA.ELANG.CHINESE_TRADITIONAL => TW,
                COMDATA.ELANG.KOREAN => KR,
                COMDATA.ELANG.THAI => TH,
                COMDATA.ELANG.JAPANESE => JP,
                _ => JP,
            };
            return lang2LocalizeFontName;
        }
    }
}
