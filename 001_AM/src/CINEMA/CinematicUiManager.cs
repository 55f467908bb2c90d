/*
 * Drives a singleton cinematic overlay with three parts: letterbox bars, two-sided dialogue with
 * portraits and names, and a caption at the bottom for story text. Awake hides every part, caches
 * tuning values from the GameManager's system master, and parks both bars at their "from"
 * positions. SetChinematic(true) resets text and portraits and tweens the bars in.
 * SetChinematic(false) clears the UI and tweens the bars back, and SetDeactive then hides the bars
 * and zeroes the canvas alpha. SetTalk shows one line on the speaker's side and stores that side,
 * so a line from the other side later recolours the earlier portrait through SetfaceImageChange.
 * SetStory and HideStory work as a pair around the story caption, toggling the GameManager depth
 * switch and the talk panel alpha.
 */
using AUDIO;
using CUT;
using SYS;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIExtensions;
using TMPro;
using COMDATA;
using UnityEngine.SceneManagement;

namespace CINEMA
{
    ///<summary>
    ///シネマティックUIマネージャ
    ///</sammary>
    public class CinematicUiManager : SingletonMonoBehaviour<CinematicUiManager>
    {
        /// <summary>
        /// シネマティックートークデータ
        /// </summary>
        public class CinematicTalkViewData
        {
            /// <summary>
            /// Picks which side's portrait and name label SetTalk fills; any value other than RIGHT
            /// or LEFT updates neither portrait nor name, but the message text is still shown.
            /// </summary>
            public CINEMA_TALKPOS POS;
            /// <summary>
            /// CHARACTER and ENEMY leave the portrait fully transparent (SystemAlphaZero) even
            /// though its sprite is set; every other type shows it at SystemColorEnable.
            /// </summary>
            public EOBJIDTYPE CHARATYPE;
            public Sprite IMAGE;
            public string NAME;
            public string TALKMSG;
            public float DURATION;
            public CINEMA_FACETYPE FACETYPE;
            /// <summary>
            /// Applied to the portrait on the previous speaker's side when the side changes, not to
            /// the portrait of the current speaker.
            /// </summary>
            public CINEMA_TALKPREVTYPE PREVIMAGETYPE;
            /// <summary>
            /// Switches the UIGradient on the speaker's portrait on or off.
            /// </summary>
            public bool GRADIENT;
            /// <summary>
            /// Read on every SetTalk call, so a line that leaves this or TALK_BG at the bool
            /// default of false hides the cover panel or background.
            /// </summary>
            public bool PANEL_FLG;
            public bool TALK_BG;
        }

        /// <summary>
        /// シネマティックモードフラグ
        /// </summary>
        /// <value>The set chinematic flg.</value>
        public bool SetChinematicFlg { get; set; }

        // UIパーツ

        [SerializeField] private	GameObject		_topBar;                // シネマティックモード時バー
        [SerializeField] private	GameObject		_bottomBar;             // シネマティックモード時バー   
        [SerializeField] private	GameObject		_faceRight;             // シネマモード時の顔画像
        [SerializeField] private	GameObject		_faceLeft;              // シネマモード時の顔画像
        [SerializeField] private	GameObject		_textTalk;				// 会話テキスト
        [SerializeField] private	GameObject		_textName_R;			// 名前テキスト
        [SerializeField] private	GameObject		_textName_L;			// 名前テキスト
        [SerializeField] private	GameObject		_textName_R_BG;			// 名前背景
        [SerializeField] private	GameObject		_textName_L_BG;			// 名前背景
        /// <summary>
        /// Cleared to an empty string each time cinematic mode turns on.
        /// </summary>
        [SerializeField] private	string			    _prevName;              // 前回名前
        [SerializeField] private	Sprite			    _prevSprite;            // 前回顔画像
        /// <summary>
        /// Side of the last SetTalk line; set to NONE when cinematic mode turns on, so the first
        /// line recolours no earlier portrait.
        /// </summary>
        [SerializeField] private	CINEMA_TALKPOS	_prevPos;               // シネマトーク表示位置

        /// <summary>
        /// Kept so a new on/off call can kill a bar tween that is still running before it starts
        /// its own.
        /// </summary>
        private						Tweener			_topTweener;
        private						Tweener			_BottomTweener;
        /// <summary>
        /// Filled in Awake; SetChinematic reads the bar positions, durations and eases from it, so
        /// Awake must run before the first SetChinematic call.
        /// </summary>
        private						CinematicUiVariable  _cinemaPrm;			// シネマ変数

        // UIパーツ

        [SerializeField] private	GameObject		_talkBackUI;            // ストーリー時の半透明仕切り
        [SerializeField] private	GameObject		_textStory;             // ストーリー下部の説明文
        [SerializeField] private	GameObject		_talkPanel;             // テキストの表示助けムシ黒仕切り(CanvasGroup)
        [SerializeField] private	GameObject		_next;                  // 次へ　テキスト
        [SerializeField] private GameObject         _coverPanel;            // 会話中のカバーパネル
        [SerializeField] private GameObject         _talkBG;            // 会話中の背景

        public void Awake()
        {
            _talkBG.SetActive(false);
            _coverPanel.SetActive(false);

            // ストーリー

            _textStory.SetActive(false);
            _talkBackUI.SetActive(false);

            // シネマ

            _faceRight.SetActive(false);
            _faceLeft.SetActive(false);

            _textName_R_BG.SetActive(false);
            _textName_L_BG.SetActive(false);

            _textName_R.GetComponent<TextMeshProUGUI>().text = "";
            _textName_L.GetComponent<TextMeshProUGUI>().text = "";
            _textTalk.GetComponent<TextMeshProUGUI>().text = "";
            _textStory.GetComponent<TextMeshProUGUI>().text = "";

			// マスターパラメーターを設定用

            _cinemaPrm = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.CinematicUiPrm;

            // The "from" positions are also where the off-tween sends the bars, so each on-tween
            // starts from the same place.
            _topBar.GetComponent<RectTransform>().anchoredPosition    = _cinemaPrm.FromTopPos;
            _bottomBar.GetComponent<RectTransform>().anchoredPosition = _cinemaPrm.FromBottomPos;

            // The bars stay inactive until SetChinematic(true) activates them.
            _topBar.SetActive(false);
            _bottomBar.SetActive(false);
        }

        /// <summary>
        /// シネマモードSW
        /// </summary>
        public void SetChinematic(bool flg = true)
        {
            Debug.Log("==> Call SetChinematic Flg:" + flg);
            SetChinematicFlg = flg;
            

            if (flg)
            {
                // Restores full opacity, because SetDeactive sets the whole canvas group's alpha
                // to 0 when the off-tween ends.
                gameObject.GetComponent<CanvasGroup>().alpha = 1;
                _prevName = "";
                _prevPos = CINEMA_TALKPOS.NONE;
                _textName_R_BG.SetActive(false);
                _textName_L_BG.SetActive(false);
                _textName_R.GetComponent<TextMeshProUGUI>().text = "";
                _textName_L.GetComponent<TextMeshProUGUI>().text = "";
                _textTalk.GetComponent<TextMeshProUGUI>().text = "";
                _textName_R.SetActive(true);
                _textName_L.SetActive(true);
                _textTalk.SetActive(true);
                // Portraits are made transparent, not deactivated; SetfaceImageChange skips images
                // at exactly SystemAlphaZero, so a side that has not spoken yet is never
                // recoloured.
                _faceRight.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaZero;
                _faceLeft.GetComponent<Image>().color =  SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaZero;
                _topBar.SetActive(true);
                _bottomBar.SetActive(true);

                // Ends any bar tween still running from an earlier call, so only the new tween
                // moves each bar.
                _topTweener.Kill();
                _BottomTweener.Kill();
                _topTweener    = _topBar.GetComponent<RectTransform>().DOAnchorPos(_cinemaPrm.ToTopPos, _cinemaPrm.onDuration)
                                        .SetEase(_cinemaPrm.onEase);
                _BottomTweener = _bottomBar.GetComponent<RectTransform>().DOAnchorPos(_cinemaPrm.ToBottomPos, _cinemaPrm.onDuration)
                                           .SetEase(_cinemaPrm.onEase);
                _topTweener.Play();
                _BottomTweener.Play();
            }
            else
            {
                _talkBG.SetActive(false);
                _textName_R_BG.SetActive(false);
                _textName_L_BG.SetActive(false);
                _textName_R.GetComponent<TextMeshProUGUI>().text = "";
                _textName_L.GetComponent<TextMeshProUGUI>().text = "";
                _textTalk.GetComponent<TextMeshProUGUI>().text = "";
                _faceRight.SetActive(false);
                _faceLeft.SetActive(false);

                _topTweener.Kill();
                _BottomTweener.Kill();
                // The third argument turns on integer snapping for the top bar's return tween; the
                // bottom bar's tween is built without it.
                _topTweener = _topBar.GetComponent<RectTransform>()
                                     .DOAnchorPos(_cinemaPrm.FromTopPos, _cinemaPrm.offDuration, true)
                                     .SetEase(_cinemaPrm.offEase);
                _BottomTweener = _bottomBar.GetComponent<RectTransform>()
                                           .DOAnchorPos(_cinemaPrm.FromBottomPos, _cinemaPrm.offDuration)
                                           .SetEase(_cinemaPrm.offEase);
                // SetDeactive is registered on both bar tweens, so it runs as each one finishes.
                _topTweener.Play().OnComplete(SetDeactive);
                _BottomTweener.Play().OnComplete(SetDeactive);
            }
        }

        /// <summary>
        /// ストーリー（下に説明テキスト）表示
        /// </summary>
        /// <param name="StoryViewData">Story view data.</param>
        public void SetStory(StoryViewData ViewData, string name = "" ,ECUTTALK overrideCuttalk = ECUTTALK.CUTTALK_NONE)
        {
            Debug.Log("==> Call SetStory");
            _talkBG.SetActive(false);
            // Paired with SwithcDepth(false) in HideStory.
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(true);
            _talkBackUI.SetActive(true);
            _textStory.SetActive(true);
            // The backdrop is reset to alpha 0 and then fades to 1 over 0.5 s.
            _talkBackUI.GetComponent<CanvasGroup>().alpha = 0;
            _talkBackUI.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            _textStory.GetComponent<TextMeshProUGUI>().text = "";
            _textStory.GetComponent<TextMeshProUGUI>().fontSize = ViewData.StoryFontSize;
            // The caption fades in over half of StoryFadeDuration; for example, 2.0 gives a 1.0 s
            // fade.
            _textStory.GetComponent<CanvasGroup>().DOFade(1, ViewData.StoryFadeDuration / 2);

            // カットIDをオーバーライドも可にしておく

            ECUTTALK CutTalk = ViewData.eCUTTALK;
            // The override wins only when it is not CUTTALK_NONE; otherwise the cut ID from
            // ViewData is used.
            if(overrideCuttalk != ECUTTALK.CUTTALK_NONE)
            {
                CutTalk = overrideCuttalk;
            }
            // The enum member's name is the lookup key in the INPUT string table, so
            // ECUTTALK.CUTTALK_END_MESSAGE_001 looks up "CUTTALK_END_MESSAGE_001".
            var TextString = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, CutTalk.ToString());
            var ConvText = "";
            StringConv str = new StringConv();
            str.format = TextString;
            // The caller's name goes into the CHARA_NAME slot of the format before conversion; the
            // default empty string fills that slot with nothing.
            str.CHARA_NAME = name;
            ConvText = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(str, false);
            _textStory.GetComponent<TextMeshProUGUI>().text = ConvText;

            // エンドメッセージだけ文章量が多すぎるので、個別処理
            // 外部テキストを触らないように、トピック単位で、デザインをいじってくれとのこと。
            if (CutTalk == ECUTTALK.CUTTALK_END_MESSAGE_001)
            {
                // Only the end message gets a 900×300 text box.
                _textStory.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 300);
                var tmp = _textStory.GetComponent<TextMeshProUGUI>();
                // Applied after fontSize was set from ViewData above, so a StoryFontSize of 28
                // shows this message at 27.
                tmp.fontSize -= 1;
            }
            // The talk panel and the "next" prompt are hidden while a story caption shows;
            // HideStory brings the panel back to alpha 1, and the prompt returns only on the next
            // SetTalk.
            _talkPanel.GetComponent<CanvasGroup>().alpha = 0;
            _next.GetComponent<CanvasGroup>().alpha = 0;
        }

        /// <summary>
        /// ストーリー非表示
        /// </summary>
        public void HideStory()
        {
            Debug.Log("==> Call HideStory");
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
            // The backdrop alpha and the caption text are cleared before both objects are
            // deactivated.
            _talkBackUI.GetComponent<CanvasGroup>().alpha = 0; 
            _textStory.GetComponent<TextMeshProUGUI>().text = "";
            _talkBackUI.SetActive(false);
            _textStory.SetActive(false);
            _talkPanel.GetComponent<CanvasGroup>().alpha = 1;
        }

        /// <summary>
        /// 掛け合い画面表示
        /// </summary>
        /// <param name="talkClass">Talk class.（※立場逆転など状況に応じて左右表示指定可能でかけあい画面からくるデータ）</param>
        public void SetTalk(CinematicTalkViewData viewData)
        {
            // Background and cover panel follow this line's flags and are switched on or off on
            // every call.
            _talkBG.SetActive(viewData.TALK_BG);
            _coverPanel.SetActive(viewData.PANEL_FLG);

            _next.GetComponent<CanvasGroup>().alpha = 1; 
            // Both name labels are cleared first, so only the speaking side shows a name.
            _textName_R.GetComponent<TextMeshProUGUI>().text = "";
            _textName_L.GetComponent<TextMeshProUGUI>().text = "";
            _textTalk.GetComponent<TextMeshProUGUI>().text = "";
            if(SingletonMonoBehaviour<GameManager>.Ins.LANG == ELANG.THAI)
            {
                // Only Thai sets the spacing to 40; nothing here sets it back for other languages.
                _textTalk.GetComponent<TextMeshProUGUI>().lineSpacing = 40;
            }

            Image img;
            switch (viewData.POS)
            {
                case CINEMA_TALKPOS.RIGHT:
                    _faceRight.SetActive(true);
                    _textName_R.GetComponent<TextMeshProUGUI>().text = (viewData.NAME);
                    _textName_R_BG.SetActive(true);
                    _textName_L_BG.SetActive(false);
                    img = _faceRight.GetComponent<Image>();
                    break;
                case CINEMA_TALKPOS.LEFT:
                    _faceLeft.SetActive(true);
                    _textName_L.GetComponent<TextMeshProUGUI>().text = (viewData.NAME);
                    _textName_L_BG.SetActive(true);
                    _textName_R_BG.SetActive(false);
                    img = _faceLeft.GetComponent<Image>();
                    break;
                default:
                    // With no side chosen, no portrait changes colour or sprite below.
                    img = null;
                    break;
            }

            if (img != null)
            {
            img.GetComponent<Image>().sprite = viewData.IMAGE;
            // This colour is overwritten by the CHARATYPE switch just below, so the final portrait
            // colour depends only on the character type.
            img.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
            img.GetComponent<UIGradient>().SetEnable(viewData.GRADIENT);
            switch (viewData.CHARATYPE)
            {
                case EOBJIDTYPE.CHARACTER:
                case EOBJIDTYPE.ENEMY:
                    img.color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaZero;
                    break;
                default:
                    img.color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
                    break;
            }
            }

            _textTalk.GetComponent<TextMeshProUGUI>().text = viewData.TALKMSG;

            // Turning the text object off and back on each line makes components on it go through
            // a fresh disable and enable.
            _textTalk.SetActive(false);
            _textTalk.SetActive(true);

            // 前回表示側の明るさ変更
            if (_prevPos != viewData.POS)
            {
                // Runs only when the side changes. For RIGHT then LEFT, the right portrait gets
                // PREVIMAGETYPE. For RIGHT then RIGHT, nothing is recoloured. When _prevPos is
                // NONE, no case matches.
                switch (_prevPos)
                {
                    case CINEMA_TALKPOS.RIGHT:
                        SetfaceImageChange(_faceRight.GetComponent<Image>(), viewData.PREVIMAGETYPE);
                        break;
                    case CINEMA_TALKPOS.LEFT:
                        SetfaceImageChange(_faceLeft.GetComponent<Image>(), viewData.PREVIMAGETYPE);
                        break;
                }
            }

            // Stored after the recolouring step, so the comparison above always uses the previous
            // line's side.
            _prevPos = viewData.POS;
        }

        /// <summary>
        /// Leaves any image at exactly SystemAlphaZero untouched. NONE and HARF both give
        /// SystemColorDisable, STAY gives SystemColorEnable, and any other type leaves the colour
        /// as it is.
        /// </summary>
        public void SetfaceImageChange(Image image, CINEMA_TALKPREVTYPE type)
        {
            if (image.GetComponent<Image>().color != SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaZero)
            {
                switch (type)
                {
                    case CINEMA_TALKPREVTYPE.NONE:
                        image.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
                        break;
                    case CINEMA_TALKPREVTYPE.HARF:
                        image.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
                        break;
                    case CINEMA_TALKPREVTYPE.STAY:
                        image.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
                        break;
                }
            }
        }


        public void SetDeactive()
        {
            Debug.Log("==> Call SetDeactive");
            // Besides hiding the bars, the canvas group alpha is set to 0; SetChinematic(true)
            // sets it back to 1.
            _topBar.SetActive(false);
            _bottomBar.SetActive(false);

            // 処理落ちしているとき、表示された画像を一旦み
            // 画こ非表示に一瞬なるのでここで処理
            gameObject.GetComponent<CanvasGroup>().alpha = 0;
        }

        public void InitTutorialMode()
        {
            // The added Canvas overrides sorting with order 1000, so this UI draws above canvases
            // with a lower sorting order; TerminateTutorialMode removes it.
            gameObject.AddComponent<Canvas>();
            gameObject.GetComponent<Canvas>().overrideSorting = true;
            gameObject.GetComponent<Canvas>().sortingOrder    = 1000;
        }


        public void TerminateTutorialMode()
        {
            // Only destroys the Canvas if one is present, so calling this outside tutorial mode
            // does nothing.
            if (gameObject.GetComponent<Canvas>() != null)
            {
                Destroy(gameObject.GetComponent<Canvas>());
            }
        }



    }
}
