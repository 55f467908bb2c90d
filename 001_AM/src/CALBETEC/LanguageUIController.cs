/*
 * Builds and drives the language selection screen. Setup destroys the previous buttons, hides the
 * canvas, refreshes the title and calls SetLangePanel. SetLangePanel spawns one button per
 * language in the context and wires keyboard and pointer selection to record the highlighted
 * language in _eSELSECT. It then lays the buttons out for three-column navigation, registers the
 * OK and cancel shortcuts and selects the initial language one frame later. Confirming calls
 * ChangeLang, which picks a handler from the screens GameManager reports as open: the title and
 * title-option paths switch language at once, while the other path asks for confirmation first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using TMPro;
using UniRx;
using AUDIO;
using COMDATA;

namespace CALBETEC
{

    /// 言語切替画面のUI制御。
    /// 言語ボタンの生成・選択状態の反映・言語の変更,
    /// およびショートカット表示を担当する。
    public class LanguageUIController : MonoBehaviour
    {
        // 生成した言語ボタンを保持するリスト。Setup時に破棄して再生成する
        List<GameObject> _commonButtons = new List<GameObject>();
        // 現在画面でハイライトしている（=常設選択されている）言語
        ELANG _eSELSECT = ELANG.NONE;

        // スクロールビューの上部にある、画面タイトル表示用のテキスト
        [SerializeField] TextMeshProUGUI _title;
        // 言語選択肢の"項目"となるUIプレハブ
        [SerializeField] GameObject _buttonPrefab;
        // 言語選択肢"項目"の親階層
        [SerializeField] Transform _buttonParent;
        // 画面全体のCanvasGroup（表示・入力制御に使用）
        [SerializeField] CanvasGroup _canvasGroup;
        /// <summary>
        /// Objects that SetShortCut attaches the OK and cancel shortcuts to.
        /// </summary>
        [SerializeField] GameObject _okButton;
        [SerializeField] GameObject _cancelButton;

        // --- 各言語の表示用画像 ---
        [SerializeField] Sprite _jp;
        [SerializeField] Sprite _en;
        [SerializeField] Sprite _fr;
        [SerializeField] Sprite _sc;
        [SerializeField] Sprite _tc;
        [SerializeField] Sprite _kr;
        [SerializeField] Sprite _th;

        /// 切替画面に表示する言語。1つでも複数でも対応できるように Context で受け取る。
        public class Context
        {
            // 初期状態でハイライト表示する言語
            public ELANG initLang;
            // 画面に並べる言語一覧
            public IReadOnlyList<ELANG> lANGs;
        }
        /// <summary>
        /// 切替画面を初期化して表示する。
        /// 既存のボタンを破棄し、選択肢"項目"を生成してから画面を有効化する。
        /// </summary>
        /// <param name="context">表示する言語の情報</param>
        public void Setup(Context context)
        {
            // 再表示に備えて前回分のボタンをすべて破棄（孤立オブジェクトの残留防止）
            _commonButtons.ForEach(x => Destroy(x)); _commonButtons.Clear();
            // Hidden and non-interactive while the panel is rebuilt; SetLangePanel turns all three
            // back on once the buttons exist.
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            SetText();
            SetLangePanel(context);
        }
        /// 画面のインタラクト設定
        /// Flg=[true]有効　/　Flg=[false]無効
        private void ScreenControl(bool Flg)
        {
            gameObject.GetComponent<CanvasGroup>().interactable = Flg;
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
        }
        /// Context で指定されたすべての言語パネルを追加する
        public void SetLangePanel(Context context) {
            // 言語ボタンのトグル管理用コンポーネント（選択は CustomButton 側で個別制御しているためここでは未使用）
            var group = _buttonParent.GetComponent<ToggleGroup>();
            var count = context.lANGs.Count;
            // 常設選択する言語
            switch (context.initLang) {
                // Every value, NONE included, becomes the highlighted language until the user
                // selects another button.
                default: _eSELSECT = context.initLang; break;
            }

            // 言語ボタンを生成して、選択肢に並べる
            foreach (var x in context.lANGs)
            {
                var ins = Instantiate(_buttonPrefab, _buttonParent);
                var buttonController = ins.GetComponent<CALBETEC.UI.CommonButtonController>();
                // Languages without a case below pass a null sprite to SetImage.
                Sprite sprite = null;
                switch (x)
                {
                    case ELANG.JAPANESE: sprite = _jp; break;
                    case ELANG.ENGLISH: sprite = _en; break;
                    case ELANG.FRENCH: sprite = _fr; break;
                    case ELANG.KOREAN: sprite = _kr; break;
                    case ELANG.CHINESE_SIMPLIFIED: sprite = _sc; break;
                    case ELANG.CHINESE_TRADITIONAL: sprite = _tc; break;
                    case ELANG.THAI: sprite = _th; break;
                }
                buttonController.SetImage(sprite);
                // Buttons are added in the order of context.lANGs, so an index into lANGs also
                // indexes _commonButtons.
                _commonButtons.Add(ins);

                // 上下・決定キーによる選択＆入力
                var selectLang = x;
                // Selecting a button only records its language and updates its look; the change
                // itself happens when the Button is clicked or the OK shortcut fires, both of
                // which call ChangeLang with the last recorded language.
                GetCustomButton(ins).RemoveAllAndAddListenerOnSelect(() => { SetButton(selectLang, ins); });
                GetButton(ins).RemoveAllAndAddListener(() => {  ChangeLang(); });

                // ポインターによる選択＆入力
                SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(ins, (
                    (_) => {
                        SetButton(selectLang, ins);
                    }
                    ));
            }
            // Shown and interactive again before navigation, shortcuts and the initial selection
            // are set up.
            _canvasGroup.alpha = 1;
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;

            // 左右のナビゲーションを3列のグリッドに設定（端からさらに進むと反対側の端へ）
            SelectableUtility.SetGridNavigationSideToSide(
                _commonButtons.Select(GetButton), 3, SelectableUtility.SelectionWrapMode.Repeat);

            // ショートカットを設定
            SetShortCut();

            // Finds the first position of initLang in the list and stops there; if it is absent,
            // no button is selected. Example: lANGs = {ENGLISH, JAPANESE, FRENCH} with initLang
            // JAPANESE stops at index 1.
            var index = 0;
            foreach (var x in context.lANGs)
            {
                if (x == context.initLang)
                {
                    StartCoroutine(Setbutton(index)); break;
                }
                index++;
            }
        }
        /// 初期カーソル位置の選択（共通項目とのバッティング回避のため1フレーム遅らせて適用）
        IEnumerator Setbutton(int index)
        {
           yield return null;
           // The index came from lANGs, so it stays within _commonButtons, which holds one button
           // per language.
           GetButton(_commonButtons[index]).Select();
        }
        /// <summary>
        /// Selects the initLang button after one second; unlike the loop in SetLangePanel it does
        /// not stop at the first match, so with duplicates the last matching button ends up
        /// selected.
        /// </summary>
        IEnumerator CoSelectButton(Context context)
        {
            yield return new WaitForSeconds(1f);

            var index = 0;
            foreach (var x in context.lANGs)
            {
                if (x == context.initLang)
                {
                    GetButton(_commonButtons[index]).Select();
                }
                index++;
            }
        }
        /// 選択した言語"項目"を既定色に変更
        private void SetButton(ELANG eLANG, GameObject button)
        {
            GetCustomButton(button).SetPointer();
            // The value stored here is what every ChangeLang path applies.
            _eSELSECT = eLANG;
        }
        /// 現在開いている画面に指定の画面が含まれるかを判定する
        private bool IsScreenCheck(COMDATA.ESCREEN eSCREEN)
        {
            // Linear search over the screens GameManager currently reports as open; FindIndex
            // gives -1 when the screen is absent.
            var result = SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex((e) => { return e == eSCREEN; });

            return result != -1;
        }
        private ESCREENTYPE GetScreenType()
        {
            // TITLE alone gives TITLE, and TITLE together with OPTION gives TITLE_OPTION; anything
            // without TITLE, such as OPTION alone, stays OTHER.
            var screenType = ESCREENTYPE.OTHER;
            if (IsScreenCheck(ESCREEN.TITLE) && !IsScreenCheck(ESCREEN.OPTION))
            {
                screenType = ESCREENTYPE.TITLE;
            }
            if (IsScreenCheck(ESCREEN.TITLE) && IsScreenCheck(ESCREEN.OPTION))
            {
                screenType = ESCREENTYPE.TITLE_OPTION;
            }

            return screenType;
        }
        /// 各シーンの言語に関する処理をまとめて見られるように分けた
        private void ChangeLang()
        {
            // Removes this screen's shortcuts before the chosen handler runs.
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
            switch (GetScreenType())
            {
                case ESCREENTYPE.TITLE:
                    // タイトル画面の処理
                    HandleTitleScreen();
                    break;
                case ESCREENTYPE.TITLE_OPTION:
                    // オプション画面（タイトル経由）の処理
                    HandleOptionScreen();
                    break;
                default:
                    // ダンジョン中・ギルド画面のオプション処理
                    HandleDungeonOrGuildScreen(); 
					break;
            }
        }

        /// タイトル画面の言語設定処理
        private async void HandleTitleScreen()
        {
            // Awaited so that SetText and TitleManager.SetText read strings in the new language;
            // because the method is async void, exceptions here do not reach ChangeLang.
            await SingletonMonoBehaviour<LocalizationManager>.Ins.ChangeCurrentLang(_eSELSECT);
            SetText();
            SingletonMonoBehaviour<TitleManager>.Ins.SetText();
            SingletonMonoBehaviour<SystemSaveDataManager>.Ins.SaveSystemData();
            SingletonMonoBehaviour<LanguageSelectManager>.Ins.CloseScreenTitle();
        }

        /// オプション画面（タイトル経由）の言語設定処理
        async private void HandleOptionScreen()
        {
            // Same steps as the title path, plus setting ResetTitle so the option screen returns
            // to the title when closed, and refreshing the option texts.
            await SingletonMonoBehaviour<LocalizationManager>.Ins.ChangeCurrentLang(_eSELSECT);
            SetText();
            SingletonMonoBehaviour<TitleManager>.Ins.SetText();
            SingletonMonoBehaviour<SystemSaveDataManager>.Ins.SaveSystemData();
            SingletonMonoBehaviour<OptionSceneController>.Ins.ResetTitle = true;
            SingletonMonoBehaviour<OptionSceneController>.Ins.ChangeText();
            SingletonMonoBehaviour<LanguageSelectManager>.Ins.CloseScreenOption();
        }

        /// ダンジョン中・ギルド画面の言語設定処理
        private void HandleDungeonOrGuildScreen()
        {
            // Unlike the title paths, nothing changes until the player confirms the dialog; the
            // decide event then runs HandleDungeonOrGuildScreenend.
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            var dmsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CHANGE_LANGUAGE_MSG);
            UnityEngine.Events.UnityEvent decideEvent = new UnityEngine.Events.UnityEvent();
            decideEvent.AddListener(() => HandleDungeonOrGuildScreenend());
            SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(dmsg, decideEvent, false, null, null, true);
        }

        private void HandleDungeonOrGuildScreenend()
        {
            // Restores the option screen's shortcuts, sets the language through SetOnlyCurrentLang
            // rather than ChangeCurrentLang, saves and closes; no text is refreshed here.
            SingletonMonoBehaviour<OptionSceneController>.Ins.SetShortCut(COMDATA.EUITYPE.CHECK, COMDATA.ESLIDER.BGM);
            SingletonMonoBehaviour<LocalizationManager>.Ins.SetOnlyCurrentLang(_eSELSECT);
            SingletonMonoBehaviour<SystemSaveDataManager>.Ins.SaveSystemData();
            SingletonMonoBehaviour<LanguageSelectManager>.Ins.CloseScreenOption();
        }
        /// テキスト（タイトル）の書き変え、ローカライズ変更時に使用
        private void SetText()
        {
            // Reads the title from the INPUT string table, so it follows whatever language
            // LocalizationManager currently holds.
            _title.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SELECT_LANGUAGE.ToString());
        }
        /// 画面のShortCut割り当て
        public void SetShortCut()
        {
            // Starts from an empty shortcut set; both entries use the BOTTOM_R layout, with cancel
            // registered before OK.
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
                        _cancelButton,
                        CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R,
                        SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                            ESTRINGTABLE.INPUT,
                            ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_CANCEL.ToString()),
                        false, false, "", false, false, false, 1f,
                        () => { ReturnTitle(); },
                        false, false, false
                        ) ;

            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
                        _okButton,
                        CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R,
                        SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                            ESTRINGTABLE.INPUT,
                            ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SUBMIT.ToString()),
                        false, false, "", false, false, false, 1f,
                        () => { ChangeLang(); },
                        false, false, false
                        );

        }
        /// 本画面の購読
        List<System.IDisposable> _subscriptions = new List<System.IDisposable>();
        /// キャンセル時の処理。タイトル画面ならタイトルへ戻り、それ以外は言語切替画面を閉じる
        private void ReturnTitle()
        {
            // Disposes every stored subscription first; then GetScreenType decides: TITLE alone
            // returns to the title screen, and every other case closes through CloseScreenOption.
            foreach (var x in _subscriptions) { x.Dispose(); }
            if (GetScreenType() == ESCREENTYPE.TITLE)
                SingletonMonoBehaviour<LanguageSelectManager>.Ins.ReturnTitleScreen();
            else
                SingletonMonoBehaviour<LanguageSelectManager>.Ins.CloseScreenOption();
        }
        public string StringKey(ELANG eLANG)
        {
            // Builds a localization key from the enum name, e.g. ELANG.ENGLISH gives
            // "SYSTEM_ELANG_ENGLISH".
            string tag = "SYSTEM_ELANG_";
            return tag + eLANG.ToString();
        }
        private Button GetButton(GameObject obj)
        {
            // Returns null for a null obj or when no Button is attached.
            return obj?.GetComponent<Button>();
        }
        private CustomButton GetCustomButton(GameObject obj)
        {
            return obj?.GetComponent<CustomButton>();
        }
        /// 言語ボタンのデータ
        [System.Serializable]
        class LanguageButtoneData
        {
            public ELANG lang;
            public string text;
        }
    }
}
