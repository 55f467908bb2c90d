/*
 * Drives one magic command card in the UI. Init takes a MagicViewData and records its magic, then
 * fills in the name, cost pips, power value, type and range icons, rarity frame, and a layout
 * chosen by the card's position: dungeon, one of four battle directions, or library mode.
 * Init_reload instead builds the reload command, whose hold-to-fire progress bar locks every other
 * button while it is held. Later calls change cost, power, combo and command effects, seal states
 * and alternate views. DisableCmdFlg, set by the two seal methods, makes most of those later
 * update calls return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using COMDATA;
using CALBETEC.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using DG.Tweening;
using MAGIC;
using SYS;
using UnityEngine.Events;
using UnityEngine.EventSystems;


/// <summary>
/// 「KPGame」プロジェクト用
/// 「MagicCommandManager」
/// </summary>
public class MagicCommandManager : MonoBehaviour
{
#region パラメータ
    [SerializeField] GameObject _magicIconDataObject;

    /// <summary>
    /// ベースアイコン
    /// </summary>
    [SerializeField] GameObject _imageBase;
    [SerializeField] GameObject _imageBaseLogo;

    /// <summary>
    /// 魔力アイコン
    /// </summary>
    [SerializeField] GameObject _imageMagicIcon;
    /// <summary>
    /// Extra icon layers that setMagicIcon shows only when the current magic supplies SPRITE_ICONB
    /// or SPRITE_ICONC, and hides otherwise.
    /// </summary>
    [SerializeField] GameObject _imageMagicIcon_B;
    [SerializeField] GameObject _imageMagicIcon_C;

    /// <summary>
    /// 魔力タイプアイコン
    /// </summary>
    [SerializeField] GameObject _imageMagicTypeIcon;
    /// <summary>
    /// The first sub icon holds the range sprite. All three type icons share the clip target that
    /// SetClipRectToTarget assigns.
    /// </summary>
    [SerializeField] GameObject _imageMagicTypeIcon_SUB_A;
    [SerializeField] GameObject _imageMagicTypeIcon_SUB_B;

    /// <summary>
    /// 魔力アイコンフレーム（RARITY参照）
    /// </summary>
    [SerializeField] GameObject _imageFrame;

    /// <summary>
    /// 魔力ポイント
    /// </summary>
    [SerializeField] GameObject _magicPointPrefab;

    /// <summary>
    /// 選択アイコン
    /// </summary>
    [SerializeField] GameObject _imageSelect;

    /// <summary>
    /// バトルパネル
    /// </summary>
    [SerializeField] GameObject _BattlePanel;

    /// <summary>
    /// MPコストとヒットポイント
    /// </summary>
    [SerializeField] GameObject _mpiconPanel;

    /// <summary>
    /// 魔力名
    /// </summary>
    [SerializeField] GameObject _magicName;

    /// <summary>
    /// 魔力チェイン
    /// </summary>
    [SerializeField] GameObject _magicChain;

    /// <summary>
    /// ユニゾンチェイン
    /// </summary>
    [SerializeField] GameObject _unisonChain;

    /// <summary>
    /// 魔力名ライン
    /// </summary>
    [SerializeField] GameObject _magicNameLine;

    /// <summary>
    /// コストパネル
    /// </summary>
    [SerializeField] GameObject _costPanel;

    /// <summary>
    /// マジックバリューシンボル（追加とか乗算とか）
    /// </summary>
    [SerializeField] GameObject _magicValueSymbol;

    /// <summary>
    /// マジックバリュー（魔力）
    /// </summary>
    [SerializeField] GameObject _magicValue;

    /// <summary>
    /// マジックコスト（消費MP）
    /// </summary>
    [SerializeField] GameObject _magicCost;

    /// <summary>
    /// アクション魔力（未使用）
    /// </summary>
    [SerializeField] GameObject _magicAction;

    /// <summary>
    /// マジックタイプベース
    /// </summary>
    [SerializeField] GameObject _magicTypeBase_R;
    [SerializeField] GameObject _magicTypeBase_L;

    /// <summary>
    /// Optional. ValueDataUpdate and SetBattleView skip the type label and its two bases when it is
    /// not assigned.
    /// </summary>
    [SerializeField] GameObject _magicTypeText;

/// <summary>
    /// ボタンインディケーター
    /// </summary>
    [SerializeField] ButtonIndicatorController _buttonIndicatorController;

    /// <summary>
    /// インディケータアイコン
    /// </summary>
    [SerializeField] GameObject _indicatorIcon;

    /// <summary>
    /// ボタンコンポーネント
    /// </summary>
    [SerializeField] public Button Button;

    /// <summary>
    /// Shown only in open library mode by SetLibraryView, which also hides the base logo while it
    /// is visible.
    /// </summary>
    [SerializeField] GameObject _openView;

    // game Manager
    private GameManager _gameManager;

    // マジックアイコンデータ
    private MagicIconData _magicIconData;

    /// <summary>
    /// Per-card copies of the selection effects. They are created in Init's default library branch
    /// for non-dungeon positions and toggled together by SelectFX.
    /// </summary>
    private GameObject FxSelectCommand;
    private GameObject FxSelectedCommand;
    private GameObject FxDungeonSelectedCommand;

    /// <summary>
    /// Holds the most recent level-up effect spawned by SetLvUpView. Each call instantiates a new
    /// copy and overwrites this reference.
    /// </summary>
    private GameObject FxLvUP;

    private GameObject MagicPointPrefab;

    [SerializeField] GameObject _circleProgress;

    [SerializeField] GameObject _starFxPrefab;

    // インスタンス化したコスト保存用リスト
    List<GameObject> MpObjects = new List<GameObject>();

    /// <summary>
    /// Star marker, switched by InitStar, SetStar and SetCoverView. The last two also give it its
    /// own sorting canvas.
    /// </summary>
    [SerializeField] GameObject _imageStar;

    /// <summary>
    /// Glow particle prefab that ShowGlow spawns under the main icon.
    /// </summary>
    [SerializeField] GameObject _growFxPrefab;

    /// <summary>
    /// 封印されているフラグ
    /// </summary>
    public bool DisableCmdFlg;

    /// <summary>
    /// 封印されているタイプフラグ
    /// </summary>
    /// 
    public bool DisableCmdTypeFlg;

    // ボタンを押したか、MPが足りているか
    public bool ButtonPush = false;
    /// <summary>
    /// Takes the last flag passed to ChangeMagicIcon. Init passes false at the dungeon position and
    /// true at the four battle positions.
    /// </summary>
    public bool MpLack = false;
    #endregion

    #region エフェクト
    /// <summary>
    /// Each combo method picks between the normal and unison prefab of its pair from its Unison
    /// argument.
    /// </summary>
    [SerializeField] GameObject _comboCHANCE_FXPrefab;
    [SerializeField] GameObject _comboSUCCES_FXPrefab;
    [SerializeField] GameObject _comboUnisonCHANCE_FXPrefab;
    [SerializeField] GameObject _comboUnisonSUCCES_FXPrefab;

    /// <summary>
    /// Live combo effects. A non-null reference makes the matching effect method's on request
    /// return without spawning a second copy.
    /// </summary>
    GameObject _comboCHANCE_FX;
    GameObject _comboSUCCES_FX;

    [SerializeField] GameObject _comboSIGNS_FXPrefab;
    /// <summary>
    /// Replaced on each StartFxComboSignsCommand call and destroyed and cleared by
    /// StopFxComboSignsCommand.
    /// </summary>
    GameObject _comboSIGNS_FX;

    [SerializeField] GameObject _comboUnisonSIGNS_FXPrefab;
    GameObject _comboUnisonSIGNS_FX;

    /// <summary>
    /// Effects currently shown on this card, one entry per COMMANDID. SetCommandEffect compares
    /// this list with each new request and keeps only the matching entries.
    /// </summary>
    List<CommandEffect> _commandEffects = new List<CommandEffect>();
    #endregion


    #region 追加
    /// <summary>
    /// [限界ダンジョン用]
    /// マジックセット中プレハブ
    /// </summary>
    [SerializeField] GameObject _buttonSetStar;

    [SerializeField] Image _ImageButtonIcon;
    
    /// <summary>
    /// Filled by the subscription made in Init_reload, as elapsed hold time divided by the hold
    /// component's holdTime.
    /// </summary>
    [SerializeField] Image _progressImage;
    // ボタンコンポーネント
    [SerializeField] ButtonIndicatorControllerCustom _buttonIHC;

    /// <summary>
    /// _textMagicNew is hidden by Reset and shown by Init when NewFlg is set. _textNew only
    /// receives its localized NEW text in Reset.
    /// </summary>
    [SerializeField] public GameObject _textMagicNew;

    [SerializeField] public GameObject _textNew;

    /// <summary>
    /// Shown by SetEnchantIcon when the slot's ExMagic has a matching singular image, and hidden
    /// when no image matches.
    /// </summary>
    [SerializeField] public GameObject _ImageEnchantIcon;

    /// <summary>
    /// Holds the hold-progress subscription from Init_reload. UniRx's SingleAssignmentDisposable
    /// accepts only one assignment, so a second Init_reload on the same instance throws.
    /// LongTapDissable disposes the subscription.
    /// </summary>
    SingleAssignmentDisposable _disposable = new SingleAssignmentDisposable();

    #endregion

    #region [JIRA-553] プロパティ
    /// <summary>
    /// マジックイムシ
    /// </summary>
    public MAGIC.Magic CurrentMagic { get; set; }

    /// <summary>
    /// MagicViewData
    /// </summary>
    public MagicViewData ViewData { get; set; }
    #endregion

    #region [JIRA-387] カードフリップ用追加
    /// <summary>
    /// カードフリップ用の選択可能状態変数
    /// </summary>
    public bool SelectableStatusFlg { get; set; } = false;

    /// <summary>
    /// Sprite placed in the first sub type icon when the magic's RANGE flag is set.
    /// </summary>
    [SerializeField] Sprite _rangeImage;

    // 長押し中のボタン排他制御フラグ
    private bool ButtonexclusivecontrolFlg;

    // 長押し用プログレス画像
    [SerializeField] GameObject _imageHold;

    // ロック表示用オブジェクト
    [SerializeField] GameObject _LockOBJ;

    // 排他制御前に選択されていたオブジェクト
    private GameObject PreEventObject;

    #endregion
    #region エフェクト設定系
    #endregion

    /// <summary>
    /// Finds the scene object named GameManager, which Init_reload uses for its colour lookup. It
    /// then calls Reset, so every instance starts with optional badges, chain labels, the lock
    /// overlay and the hold component hidden or disabled.
    /// </summary>
    void Awake()
    {
        // game Manager取得
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        Reset();
    }

    // 初期化
    public void Reset()
    {
        // The type icons are switched off at the Image component, not at the GameObject. Later
        // code only has to enable the Image and assign a sprite.
        this._imageMagicTypeIcon.GetComponent<Image>().enabled = false;
        this._imageMagicTypeIcon_SUB_A.GetComponent<Image>().enabled = false;
        this._imageMagicTypeIcon_SUB_B.GetComponent<Image>().enabled = false;

        _imageStar.SetActive(false);

        _magicChain.GetComponent<TextMeshProUGUI>().text = "";
        _magicChain.SetActive(false);
        _unisonChain.GetComponent<TextMeshProUGUI>().text = "";
        _unisonChain.SetActive(false);

        _imageMagicIcon_B.SetActive(false);
        _imageMagicIcon_C.SetActive(false);

        _textMagicNew.SetActive(false);
        // The label text comes from the localized INPUT string table, keyed by the SYSTEM_NEW
        // entry.
        _textNew.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NEW);
        _ImageEnchantIcon.SetActive(false);


        // The hold component starts disabled. SetButtonIndicatorController enables it again for
        // the four battle positions.
        Behabiour_Ex.SetEnable(_buttonIHC, false);
        _LockOBJ.SetActive(false);
    }

    /// <summary>
    /// 長押し用　プログレスバー取得
    /// </summary>
    /// <returns></returns>
    public Image GetProgressImage()
    {
      // Returns the Image of the hold graphic so callers can drive its fill. This is a different
      // object from _progressImage, which Init_reload's subscription fills.
      return _imageHold.GetComponent<Image>();
    }

    /// <summary>
    /// 長押し用　指定コンポーネント取得
    /// </summary>
    /// <returns></returns>
    public ButtonIndicatorControllerCustom GetMagicIndicatorHold()
    {
        return _buttonIHC;
    }
    /// <summary>
    /// マジックコマンドマネージャーリロード時用イニシャライザ
    /// </summary>
    /// <param name="cOMMANDID"></param>
    public void Init_reload(COMMANDID cOMMANDID)
    {
        // MagicIconData is read from this GameObject first, because the reload icon and reload
        // base sprites below come from it.
        _magicIconData = GetComponent<MagicIconData>(); // 魔力アイコンデータ取得

        _magicChain.GetComponent<TextMeshProUGUI>().text = "";
        _magicChain.SetActive(false);
        _unisonChain.GetComponent<TextMeshProUGUI>().text = "";
        _unisonChain.SetActive(false);

        _magicValue.GetComponent<TextMeshProUGUI>().text = "";
        _magicCost.GetComponent<TextMeshProUGUI>().text = "";

        // アイコンフレーム
        _imageFrame.GetComponent<Image>().enabled = false;

        // 魔力アイコン変更
        this._imageMagicIcon.GetComponent<Image>().sprite = _magicIconData.SpriteIconReload;

        // 魔力アイコンB・C非表示
        _imageMagicIcon_B.SetActive(false);
        _imageMagicIcon_C.SetActive(false);

        // Uses the GameManager reference found in Awake, so Awake must have run before Init_reload
        // is called.
        this._imageMagicIcon. GetComponent<Image>(). color = this._gameManager. systemVariableMaster. SystemColor. SystemColor_Yellow;
        this._imageBase.    GetComponent<Image>(). sprite = this._magicIconData.SpriteIconReloadBase;

        // The icon layers are shrunk to 0.75, the same scale SetBattleView applies to ordinary
        // battle commands.
        _imageMagicIcon.GetComponent<RectTransform>(). localScale = new Vector3(0.75f, 0.75f);
        _ImageEnchantIcon.GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
        _imageBase.     GetComponent<RectTransform>(). localScale = new Vector3(0.75f, 0.75f);
        _imageFrame.    GetComponent<RectTransform>(). localScale = new Vector3(0.75f, 0.75f);

        // Deactivates every direct child of the battle panel before the panel itself is activated.
        // Children that this method does not turn back on, such as the indicator icon it
        // reactivates, stay hidden.
        HiddenIcon(_BattlePanel);
        // Assigns the long-press action for this position, hides the normal indicator and places
        // the battle panel and indicator icon.
        SetButtonIndicatorController_Long(cOMMANDID);
        _BattlePanel.SetActive(true);
        _indicatorIcon.SetActive(true);


        // ViewDataクリア
        ViewData = new MagicViewData();
        // 見た目関連の処理（バトル用処理）
        ViewData.Cost = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.ReloadMpCost;


        _costPanel.GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
        _costPanel.transform.localPosition = new Vector3(0, -15);


        // Builds one pip per point of ViewData.Cost, which has just been set to the reload cost. A
        // reload cost of 2 gives two pips under the cost panel.
        CreateMpCostPrefab();

        // Each elapsed value from the hold component becomes a fill ratio: with holdTime 1.0 and
        // 0.25 elapsed, the bar reads 0.25. While the flag is clear, any emission locks all other
        // buttons. A ratio of exactly 0 clears the flag and restores them, so a zero emission with
        // the flag clear locks and unlocks in the same call. A non-zero ratio sets the flag, so
        // the lock runs once per hold.
        _disposable.Disposable = _buttonIHC.elapsed
         .Subscribe((x) =>
         {
             _progressImage.GetComponent<Image>().fillAmount = x / _buttonIHC.holdTime;
             float number = _progressImage.GetComponent<Image>().fillAmount;
             if (!ButtonexclusivecontrolFlg)
             {
                 ButtonExclusivecontrolLock();
             }
             if (number == 0)
             {
                 ButtonexclusivecontrolFlg = false;
                 ButtonExclusivecontrolUnLock();
             }
             else
             {
                 ButtonexclusivecontrolFlg = true;
             }
         });

    }

    /// <summary>
    /// 長押し用アクション設定
    /// </summary>
    /// <param name="action"></param>
    /// <param name="TutorialSp"></param>
    public void RegisterHoldAction(Action action, bool TutorialSp = false)
    {
        // Passes the action and the TutorialSp flag unchanged to the hold component.
        _buttonIHC.RegisterHoldAction(action, TutorialSp);
    }

    public void RegisterReleaseActionn(Action action)
    {
        _buttonIHC.RegisterReleaseAction(action);
    }


    public void HoldSetting()
    {
        // Initializes the hold component with its own GameObject.
        _buttonIHC.Init(_buttonIHC.gameObject);
    }

    /// <summary>
    /// クリップ設定取得
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private ClipRectToTarget GetClipRectToTarget(GameObject obj)
    {
        return obj?.GetComponent<ClipRectToTarget>();
    }

    /// <summary>
    /// RECT設定取得
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private RectTransform GetRectTransform(GameObject obj)
    {
        return obj?.GetComponent<RectTransform>();
    }

    /// <summary>
    /// 指定ターゲット変更
    /// </summary>
    /// <param name="targetObj"></param>
    public void SetClipRectToTarget(GameObject targetObj)
    {
        // Points the clip target of the main icon and all three type icons at the given object's
        // RectTransform, so these layers are clipped to that rect.
        GetClipRectToTarget(_imageMagicIcon).target = GetRectTransform(targetObj);
        GetClipRectToTarget(_imageMagicTypeIcon).target = GetRectTransform(targetObj);
        GetClipRectToTarget(_imageMagicTypeIcon_SUB_A).target = GetRectTransform(targetObj);
        GetClipRectToTarget(_imageMagicTypeIcon_SUB_B).target = GetRectTransform(targetObj);
    }

    public void LongTapDissable()
    {
        // Ends the hold-progress subscription from Init_reload. Later elapsed values no longer
        // move the bar or lock buttons.
        _disposable.Dispose();
    }

    void ButtonExclusivecontrolLock()
    {
        // Records every active Button found by Unity together with its current interactable state,
        // then disables each one. The list is cleared first, so only the latest snapshot is
        // restored. The selected EventSystem object is saved, and this card's own Button is
        // re-enabled afterwards so the held button keeps working.
        Button[] buttonsdata = FindObjectsOfType<Button>();
        buttonControls.Clear();

        bool flg = false;
        PreEventObject = EventSystem.current.currentSelectedGameObject;
        foreach (var button in buttonsdata)
        {
            ButtonControl pcontrol = new ButtonControl();
            pcontrol.Button = button;
            pcontrol.interactable = button.interactable;
            button.interactable = flg;
            buttonControls.Add(pcontrol);
        }

        this.gameObject.GetComponent<Button>().interactable = !flg;
    }

    void ButtonExclusivecontrolUnLock()
    {
        // Restores each recorded interactable value and skips buttons destroyed since the
        // snapshot, which Unity's null check reports as null. It then reselects the object that
        // was selected before the lock.
        foreach (var pcontrol in buttonControls)
        {
            if (pcontrol.Button != null)
            {
                pcontrol.Button.interactable = pcontrol.interactable;
            }
        }

        EventSystem.current.SetSelectedGameObject(PreEventObject);
    }

    void HiddenIcon(GameObject obj)
    {
        // Only direct children are deactivated. Deeper descendants keep their own active flag but
        // disappear along with their parent.
        foreach (Transform child in obj.transform)
        {
            GameObject childGameObject = child.gameObject;

            // 子オブジェクトを非アクティブにする
            childGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Snapshot shared by the lock and unlock methods; each lock clears it before refilling it.
    /// </summary>
    List<ButtonControl> buttonControls = new List<ButtonControl>();


    /// <summary>
    /// [予約]
    /// コマンドを使用不可にさせるメソッド
    /// </summary>
    public void DissableCommand()
    {
        // 画像カラー
        this._imageMagicIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
        // The icon layers get the system disable colour. Setting DisableCmdFlg at the end makes
        // later value, cost, combo, command-effect, selection and icon-change calls on this card
        // return early, so they leave the sealed look alone.
        this._imageMagicTypeIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
        this._ImageEnchantIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
        this._imageMagicTypeIcon_SUB_A.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
        this._imageBase.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;

        // 画像のV
        _magicValueSymbol.GetComponent<TextMeshProUGUI>().text = "";
        _magicValue.GetComponent<TextMeshProUGUI>().text = "";
        _magicCost.GetComponent<TextMeshProUGUI>().text = "";

        // The lock overlay is shown at 0.7 by 0.9 scale and 0.6 alpha with the ice lock sprite. An
        // ice particle effect is then parented under it at unit scale and the origin, and played
        // together with the ice burst sound.
        _LockOBJ.SetActive(true);
        _LockOBJ.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.9f);
        _LockOBJ.GetComponent<Image>().SetAlpha(0.6f);

        _LockOBJ.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageLockICE;

        GameObject ice = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.IceCommandLock);
        ice.transform.SetParent(_LockOBJ.transform);
        ice.transform.localScale = new Vector3(1, 1, 1);
        ice.transform.localPosition = new Vector3(0, 0, 0);
        ice.GetComponent<ParticleSystem>().Play();

        // SE再生
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_ice_burst_s, false);

        //コマンド封印中
        DisableCmdFlg = true;
    }
    /// <summary>
    /// [予約]
    /// コマンドタイプを使用不可にさせるメソッド
    /// </summary>
    public void DissableCommandType()
    {
        // Applies the same tinting and text blanking as DissableCommand. The overlay uses the
        // type-lock sprite at full alpha, with no particle or sound, and DisableCmdTypeFlg is set
        // together with DisableCmdFlg.
        this._imageMagicIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
        this._imageMagicTypeIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
        this._ImageEnchantIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
        this._imageMagicTypeIcon_SUB_A.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
        this._imageBase.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;

        _magicValueSymbol.GetComponent<TextMeshProUGUI>().text = "";
        _magicValue.GetComponent<TextMeshProUGUI>().text = "";
        _magicCost.GetComponent<TextMeshProUGUI>().text = "";

        _LockOBJ.SetActive(true);
        _LockOBJ.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.9f);
        _LockOBJ.GetComponent<Image>().SetAlpha(1f);

        _LockOBJ.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageLockType;

        //コマンド封印中
        DisableCmdFlg = true;
        DisableCmdTypeFlg = true;
    }

    /// <summary>
    /// コンボサインのエフェクトを出力するメソッド
    /// </summary>
    public void StartFxComboSignsCommand()
    {
        // エフェクト再生
        if (_comboSIGNS_FX != null)
        {
            // Destroys any previous signs effect first, so repeated calls leave only one copy.
            Destroy(_comboSIGNS_FX);
            _comboSIGNS_FX = null;
        }
        // PlayFx receives this card's transform. SetPos then adjusts the effect for the card's
        // MagicPosition, so Init must already have set ViewData.
        _comboSIGNS_FX = SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_comboSIGNS_FXPrefab, this.gameObject.transform);


        //座標補正

        _comboSIGNS_FX.GetComponent<AdjustPosManager>().SetPos(this.ViewData.MagicPosition);

    }
    //　コンボエフェクト停止
    public void StopFxComboSignsCommand()
    {
        if (_comboSIGNS_FX != null)
        {
            Destroy(_comboSIGNS_FX);
            _comboSIGNS_FX = null;
        }
    }


    /// <summary>
    /// キャンバスグループを持っているかの確認処理
    /// </summary>
    /// <returns></returns>
    private CanvasGroup GetCanvasGroup()
    {
        return GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// カスタムボタンを持っているかの処理
    /// </summary>
    /// <returns></returns>
    private CustomButton GetCustomButton()
    {
        return GetComponent<CustomButton>();
    }



    #region メソッド定義
    
    /// <summary>
    /// [予約] 
    /// VIEW初期化
    /// </summary>
    /// <param name="mvdata"></param>
    public void Init(MagicViewData mvdata, GameObject maskview = null)
    {
        // Both value labels are cleared first. ValueDataUpdate writes a symbol only for special
        // magic, and SetBattleView reads the symbol text to pick its layout, so a symbol left by
        // an earlier Init cannot carry over.
        _magicValue.GetComponent<TextMeshProUGUI>().text = "";
        _magicValueSymbol.GetComponent<TextMeshProUGUI>().text = "";
        //非表示の場合
        if (mvdata == null)
        {
            // A null mvdata makes the card invisible and unclickable through its CanvasGroup while
            // it keeps its place in the layout. ViewData and CurrentMagic keep their previous
            // values in that case.
            GetCanvasGroup().alpha = 0.0f;
            GetCanvasGroup().blocksRaycasts = false;
            GetCanvasGroup().interactable = false;

            if (maskview != null)
            {
                SetClipRectToTarget(maskview);
            }
            return;
        }
        GetCanvasGroup().alpha = 1.0f;
        GetCanvasGroup().blocksRaycasts = true;
        GetCanvasGroup().interactable = true;

        if (maskview != null)
        {
            SetClipRectToTarget(maskview);
        }

        // When a library touch handler is given, it replaces all select listeners on the
        // CustomButton. A second listener then reports the card's Column to the LibraryManager.
        if (mvdata.TouchEvent_Lib != null)
        {
            GetCustomButton().RemoveAllAndAddListenerOnSelect(mvdata.TouchEvent_Lib);
            GetCustomButton().AddListenerOnSelect(() =>
            {
                SingletonMonoBehaviour<LIB.LibraryManager>.Ins.SetColum(mvdata.Column);
            });
        }

        // NewFlg only turns the marker on. Only Reset turns it off.
        if(mvdata.NewFlg)
        {
            _textMagicNew.SetActive(true);
        }

        // 画像関係がエラー吐くのでの初期化
        this._imageMagicTypeIcon.GetComponent<Image>().enabled = false;
        this._imageMagicTypeIcon_SUB_A.GetComponent<Image>().enabled = false;
        this._imageMagicTypeIcon_SUB_B.GetComponent<Image>().enabled = false;

        // ViewData and CurrentMagic must be set before SetEnchantIcon, the name lookup, SetMpCost
        // and ValueDataUpdate, which all read them.
        ViewData = mvdata;

        CurrentMagic = mvdata.Magic;

        _magicIconData = GetComponent<MagicIconData>(); // 魔力アイコンデータ取得

        SetEnchantIcon();

        //Sring クラス
        if(mvdata.magicSlotData != null && mvdata.magicSlotData.ex == true)
        {
            StringConv conv = new StringConv();
            conv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.UI, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
            conv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, this.CurrentMagic.ID.ToString());
            _magicName.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(conv);
        }
        else
        {
            _magicName.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, this.CurrentMagic.ID.ToString());
        }

        // A SortingOder of -1 leaves the canvas orders alone. Otherwise the icons go one above it
        // and the type and enchant icons two above. With SortingOder 10 the icons get 11 and the
        // type icons 12, and SetBattleView later raises the first sub type icon to 13.
        if(mvdata.SortingOder != -1)
        {
            _imageMagicIcon.           GetComponent<Canvas>().sortingOrder = mvdata.SortingOder + 1;
            _imageMagicIcon_B.         GetComponent<Canvas>().sortingOrder = mvdata.SortingOder + 1;
            _imageMagicIcon_C.         GetComponent<Canvas>().sortingOrder = mvdata.SortingOder + 1;

            _imageMagicTypeIcon.       GetComponent<Canvas>().sortingOrder = mvdata.SortingOder + 2;
            _imageMagicTypeIcon_SUB_A. GetComponent<Canvas>().sortingOrder = mvdata.SortingOder + 2;
            _imageMagicTypeIcon_SUB_B. GetComponent<Canvas>().sortingOrder = mvdata.SortingOder + 2;

            _ImageEnchantIcon.         GetComponent<Canvas>().sortingOrder = mvdata.SortingOder + 2;

            
        }

        // Cost runs first, so a DAMAGE_BY_MP_VALUE magic already shows CurrentMaxMp.
        // ValueDataUpdate then sets the symbol text that SetBattleView reads in the switch below.
        SetMpCost();
        ValueDataUpdate(); // 魔力の表示をアップデート

        // DUNGEON hides the battle panel and uses the second base sprite with enable colours. The
        // four battle directions lay out the panel, wire the indicator and use the first base
        // sprite with disable colours. Any other position skips both steps.
        switch (mvdata.MagicPosition)
        {
            case COMMANDID.DUNGEON:
                SetDungeonView();
                ChangeMagicIcon(false);
                break;
            case COMMANDID.TOP:
            case COMMANDID.RIGHT:
            case COMMANDID.BOTTOM:
            case COMMANDID.LEFT:
                 SetBattleView(mvdata.MagicPosition);
                 SetButtonIndicatorController(mvdata.MagicPosition);
                 ChangeMagicIcon(true);
                break;
        }

        // マジックタイプアイコン
        if (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.SystemMagicTypeIcons.Count(s => s.ID == CurrentMagic.TYPE) > 0)
        {
            this._imageMagicTypeIcon.GetComponent<Image>().enabled = true;
            this._imageMagicTypeIcon.GetComponent<Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.SystemMagicTypeIcons.Find(s => s.ID == CurrentMagic.TYPE).ICONIMAGE;
        }

        if (CurrentMagic.RANGE == true)
        {
            this._imageMagicTypeIcon_SUB_A.GetComponent<Image>().enabled = true;
            this._imageMagicTypeIcon_SUB_A.GetComponent<Image>().sprite = _rangeImage;
        }

        // setMagicIcon reads CurrentMagic rather than its argument, so it has to run after
        // CurrentMagic is assigned above.
        setMagicIcon(CurrentMagic); // アイコン描画

        // READ and NO_READ switch the card to library mode. Any other value builds the selection
        // effects.
        switch (mvdata.eLIBREAD)
        {
            case ELIBREAD.READ:
                SetLibraryView(true);
                break;
            case ELIBREAD.NO_READ:
                SetLibraryView(false);
                break;
            default:
                // The template is deactivated before it is cloned, so each clone starts inactive
                // and stays hidden until SelectFX turns it on. Dungeon cards get no clones, though
                // the templates are still deactivated.
                _magicIconData.FxSelectCommand.SetActive(false);
                if (mvdata.MagicPosition != COMMANDID.DUNGEON)
                {
                    FxSelectCommand = Instantiate(_magicIconData.FxSelectCommand);
                    FxSelectCommand.transform.SetParent(this.gameObject.transform, false);
                    FxSelectCommand.transform.localPosition = new Vector3(0f, 0f);
                }
                _magicIconData.FxSelectedCommand.SetActive(false);
                if (mvdata.MagicPosition != COMMANDID.DUNGEON)
                {
                    FxSelectedCommand = Instantiate(_magicIconData.FxSelectedCommand);
                    FxSelectedCommand.transform.SetParent(this.gameObject.transform, false);
                    FxSelectedCommand.transform.localPosition = new Vector3(0f, 0f);
                    // Only the selected effect's renderer is raised to SortingOder + 1. The select
                    // effect keeps the order from its prefab.
                    if (mvdata.SortingOder != -1)
                    {
                        FxSelectedCommand.GetComponent<Renderer>().sortingOrder = mvdata.SortingOder + 1;
                    }

                }
                break;
        }

    }

    /// <summary>
    /// エンチャントアイコンをセットする処理
    /// </summary>
    private void SetEnchantIcon()
    {
        // Without slot data or an ExMagic, the enchant icon is left as it was; Reset hides it at
        // start.
        if(ViewData.magicSlotData == null)
        {
            return;
        }
        if(ViewData.magicSlotData.ExMagic == null)
        {
            return;
        }
        // 特異点アイコンを区別
        var iconImage = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.SingularImages
            .Find(sn => sn.ID == ViewData.magicSlotData.ExMagic.eSINGULAR);
        // The sprite is looked up by the ExMagic's eSINGULAR in the SingularImages table. When
        // there is no match, the icon is hidden.
        if (iconImage != null)
        {
            _ImageEnchantIcon.SetActive(true);
            GetImage(_ImageEnchantIcon).sprite = iconImage.ICONIMAGE;
        }
        else
        {
            _ImageEnchantIcon.SetActive(false);
        }
    }

    /// <summary>
    /// 画像をゲットする処理
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private Image GetImage(GameObject obj)
    {
        return obj.GetComponent<Image>();
    }

    // 魔力コストをインスタンス化して生成
    private void CreateMpCostPrefab()
    {
        // Destroys the pips recorded in MpObjects, then adds one pip per point of ViewData.Cost
        // under the cost panel, recording each new one. A cost of 3 yields three pips; a cost of 0
        // or less yields none.
        foreach (GameObject obj in MpObjects)
        {
            Destroy(obj);
        }

        for (int i = 0; i < ViewData.Cost; i++)
        {
            GameObject obj = Instantiate(_magicPointPrefab as GameObject);
            obj.transform.SetParent(_costPanel.transform);
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
            obj.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
            MpObjects.Add(obj);
        }
    }

    /// <summary>
    /// MPコストの表記をアップデートするメソッド
    /// </summary>
    private void SetMpCost()
    {
        // For DAMAGE_BY_MP_VALUE, the shown cost is replaced by CurrentMaxMp. With 12 there, the
        // label reads 12 and twelve pips are built.
        if (ViewData.Magic.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
        {
            //MPに対しての割合ダメージ計算の場合、現在(このターン開始時点)のMPをコストとする
            ViewData.Cost = ViewData.CurrentMaxMp;
        }

        _magicCost.GetComponent<TextMeshProUGUI>().text = ViewData.Cost.ToString();

        // Enumerating the cost panel's own Transform yields its direct children, so everything
        // under the panel is destroyed before CreateMpCostPrefab rebuilds the pips.
        foreach (Transform  obj in _costPanel.GetComponentInChildren<Transform>())
        {
            Destroy(obj.gameObject);
        }
        CreateMpCostPrefab();
    }

    /// <summary>
    /// [予約] 
    /// 魔力の表示をアップデートするメソッド
    /// </summary>
    private void ValueDataUpdate()
    {
        // 魔力ポジを元の位置に戻す 
        _magicValue.GetComponent<TextMeshProUGUI>().transform.localPosition = new Vector3(0f,_magicValue.GetComponent<TextMeshProUGUI>().transform.localPosition.y);

        // 魔力非表示
        if (DisableCmdFlg == true)
        {

            return;
        }

        // This point is reached only when the card is not sealed. The x reset at the top of the
        // method keeps the +7 shift for special magic from adding up over repeated calls: without
        // it, the label would drift to 7, then 14.
        _magicValue.GetComponent<TextMeshProUGUI>().text = ViewData.Value.ToString();

        // カラー
        SingletonMonoBehaviour<UtilityManager>.Ins.SetFontColor(this.CurrentMagic.TYPE, _magicValue);
        SingletonMonoBehaviour<UtilityManager>.Ins.SetFontColor(this.CurrentMagic.TYPE, _magicValueSymbol);

        if(_magicTypeText != null)
        {
            // The type label key is the SYSTEM_TEXTINDEX_MAGICTYPEs_ prefix followed by the TYPE
            // enum name.
            _magicTypeText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_MAGICTYPEs_.ToString() + CurrentMagic.TYPE.ToString());
        }

        // Specialの場合調整する
        if (this.CurrentMagic.TYPE == EMAGICTYPE.SPCIAL)
        {
            // Only special magic gets a symbol: PowerAddition shows +, PowerDoubling shows x, and
            // other calc types leave it empty.
            switch (this.CurrentMagic.specialMagic.cALCTYPE)
            {
                case ECALCTYPE.PowerAddition:
                    _magicValueSymbol.GetComponent<TextMeshProUGUI>().text = "+";
                    break;
                case ECALCTYPE.PowerDoubling:
                    _magicValueSymbol.GetComponent<TextMeshProUGUI>().text = "x";
                    break;
            }

            //文字サイズの被ってる部分を回避する
            _magicValue.GetComponent<TextMeshProUGUI>().transform.localPosition 
                = new Vector3(_magicValue.GetComponent<TextMeshProUGUI>().transform.localPosition.x + 7f,_magicValue.GetComponent<TextMeshProUGUI>().transform.localPosition.y);

            // For PowerDoubling, the label shows Value plus 0.2 per slot Count as a float. A Value
            // of 2 with a Count of 3 displays 2.6. This case needs magicSlotData to be present.
            if (this.CurrentMagic.specialMagic.cALCTYPE == ECALCTYPE.PowerDoubling)
            {
                //始末の隠匿↕
                float magic = this.ViewData.Value;
               //とりあえずスロットのデフォルトランクをかける
                float multiple = (float)this.ViewData.magicSlotData.Count * 0.2f;

                //倍率表記を表示する
                this._magicValue.GetComponent<TextMeshProUGUI>().text = (magic + multiple).ToString();
            }

        }
        else
        {

            //文字サイズの被ってる部分を回避する
            _magicValue.GetComponent<TextMeshProUGUI>().transform.localPosition
                = new Vector3(_magicValue.GetComponent<TextMeshProUGUI>().transform.localPosition.x, _magicValue.GetComponent<TextMeshProUGUI>().transform.localPosition.y);


        }

        // NO_VIEW keeps the text but sets its alpha to 0. UNKNOWN_VIEW replaces the number with X
        // only at the dungeon position. Other views keep the label as set above.
        switch (ViewData.Magic.eCARD_EEFFECT_VIEW)
        {
            case ECARD_EEFFECT_VIEW.NO_VIEW:

                _magicValue.GetComponent<TextMeshProUGUI>().alpha = 0;

                break;
            case ECARD_EEFFECT_VIEW.UNKNOWN_VIEW:

                //ダンジョンの場合は非表示とする
                if (ViewData.MagicPosition == COMMANDID.DUNGEON)
                {
                    this._magicValue.GetComponent<TextMeshProUGUI>().text = "X";

                }

                break;
        }



    }
    /// <summary>
    /// 消費MPを変更する処理
    /// </summary>
    /// <param name="value"></param>
    public void UpdateMpCost(int value)
    {
        // マジック非表示
        if (DisableCmdFlg == true)
        {

            // A sealed card ignores the new cost. Otherwise the cost, label and pips are taken
            // directly from value. Unlike SetMpCost, this skips the DAMAGE_BY_MP_VALUE override
            // and does not clear other children of the cost panel.
            return;
        }

        // 内部データ
        ViewData.Cost = value;

        // 表記
        _magicCost.GetComponent<TextMeshProUGUI>().text = value.ToString();

        // コストアイコン再セット（リセットの必要あり）
        CreateMpCostPrefab();
    }

    /// <summary>
    /// マジックの魔力を変更するメソッド
    /// </summary>
    /// <param name="value"></param>
    public void UpdateValue(int value)
    {
        // マジック非表示
        if (DisableCmdFlg == true)
        {
            // A sealed card ignores the new value. The label's colour and symbol stay as
            // ValueDataUpdate left them.
            return;
        }

        // 内部データ
        ViewData.Value = value;

        // 表記
        _magicValue.GetComponent<TextMeshProUGUI>().text = ViewData.Value.ToString();

        // For PowerDoubling, the integer just written is replaced by the same value plus 0.2 per
        // Count figure that ValueDataUpdate shows, for example 5 with a Count of 2 reads 5.4.
        if (this.CurrentMagic.specialMagic.cALCTYPE == ECALCTYPE.PowerDoubling)
        {
            //始末の隠匿↕
            float magic = this.ViewData.Value;
            //とりあえずスロットのデフォルトランクをかける
            float multiple = (float)this.ViewData.magicSlotData.Count * 0.2f;

            //倍率表記を表示する
            this._magicValue.GetComponent<TextMeshProUGUI>().text = (magic + multiple).ToString();
        }
    }

    /// <summary>
    /// レベルアップの表示をするメソッド
    /// </summary>
    public void SetLvUpView()
    {
        // Spawns a new level-up particle copy under this card at its origin and plays it. Nothing
        // here destroys earlier copies.
        FxLvUP = Instantiate(_magicIconData.FxSLvUp);
        FxLvUP.transform.SetParent(this.gameObject.transform, false);
        FxLvUP.transform.localPosition = new Vector3(0f, 0f);
        FxLvUP.GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// マジックアイコンが使えない状態の演出処理
    /// </summary>
    public void SetMagicIconDisable()
    {
        // アイコンベース
        _imageBase.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;

        // アイコンフレーム
        _imageFrame.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;

        // 魔法アイコン
        _imageMagicIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
        // BとCの魔力アイコン変更
        _imageMagicIcon_B.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
        _imageMagicIcon_C.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;

        // An effectFactor of 0 on UIShiny turns the shine off. SetMagicIconEnable also sets it to
        // 0, so the two methods differ only in colour. Neither checks DisableCmdFlg.
        _imageBase.GetComponent<Coffee.UIExtensions.UIShiny>().effectFactor = 0;

    }

    /// <summary>
    /// マジックアイコンが使える状態の演出処理
    /// </summary>
    public void SetMagicIconEnable()
    {
        // アイコンベース
        _imageBase.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;

        // アイコンフレーム
        _imageFrame.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;

        // 魔法アイコン
        _imageMagicIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
        // BとCの魔力アイコン変更
        _imageMagicIcon_B.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
        _imageMagicIcon_C.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;

        _imageBase.GetComponent<Coffee.UIExtensions.UIShiny>().effectFactor = 0;

    }

    /// <summary>
    /// コンボチャンス時のエフェクト設定メソッド
    /// </summary>
    /// <param name="flg"></param>
    public void SetComboChanceEffect(bool flg, bool Unison = false)
    {
        // A sealed card ignores combo chances entirely, including the off request. Chain labels
        // shown before sealing stay until CancelBattleEffect clears them.
        if (DisableCmdFlg == true)
        {
            return;
        }
        if (flg)
        {
            // If a chance effect already exists, the on request does nothing. Repeated calls
            // therefore neither duplicate the effect nor switch between normal and unison.
            if (_comboCHANCE_FX != null)
            {
                return;
            }
            GameObject FXPre = null;
            string s = "";
            // Unison picks the unison prefab and label, and other chances pick the magic chain
            // ones. For French, the label's maximum font size is capped at 4.
            if (Unison)
            {
                FXPre = _comboUnisonCHANCE_FXPrefab;
                s = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UNISON);
                _unisonChain.SetActive(true);
                _unisonChain.GetComponent<TextMeshProUGUI>().text = s;

                if (SingletonMonoBehaviour<GameManager>.Ins.LANG == ELANG.FRENCH)
                {
                    _unisonChain.GetComponent<TextMeshProUGUI>().fontSizeMax = 4;
                }
            }
            else
            {
                FXPre = _comboCHANCE_FXPrefab;
                s = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_CHAIN);
                _magicChain.SetActive(true);
                _magicChain.GetComponent<TextMeshProUGUI>().text = s;

                if (SingletonMonoBehaviour<GameManager>.Ins.LANG == ELANG.FRENCH)
                {
                    _magicChain.GetComponent<TextMeshProUGUI>().fontSizeMax = 4;
                }
            }
            // The effect is parented without keeping its world position, placed at the card's
            // origin, adjusted for MagicPosition and played.
            _comboCHANCE_FX = Instantiate(FXPre);
            _comboCHANCE_FX.transform.SetParent(this.gameObject.transform, false);
            _comboCHANCE_FX.transform.localPosition = new Vector3(0f, 0f);

            //座標補正
            _comboCHANCE_FX.GetComponent<AdjustPosManager>().SetPos(this.ViewData.MagicPosition);

            // エフェクト開始
            _comboCHANCE_FX.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            //コンボが成立してない時に「チェイン」の文字が表示されてしまう現象を回避
            _magicChain.SetActive(false);
            _magicChain.GetComponent<TextMeshProUGUI>().text = "";
            _unisonChain.SetActive(false);
            _unisonChain.GetComponent<TextMeshProUGUI>().text = "";
            //ここまで
            if (_comboCHANCE_FX != null)
            {
                // Both chain labels were cleared above, whichever kind was shown. The effect is
                // destroyed and its reference reset, so the next on request spawns a fresh one.
                Destroy(_comboCHANCE_FX);
                _comboCHANCE_FX = null;
            }
        }
    }

    /// <summary>
    /// コンボ成功時のエフェクトを再生する
    /// </summary>
    /// <param name="flg"></param>
    public void SetComboSuccessEffect(bool flg, bool Unison = false)
    {
        // Follows SetComboChanceEffect but uses the success prefabs and its own effect reference.
        // The French font cap is not applied here.
        if (DisableCmdFlg == true)
        {
            return;
        }
        if (flg)
        {
            if (_comboSUCCES_FX != null)
            {
                return;
            }
            GameObject FXPre = null;
            string s = "";

            if (Unison)
            {
                FXPre = _comboUnisonSUCCES_FXPrefab;
                s = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UNISON);
                _unisonChain.SetActive(true);
                _unisonChain.GetComponent<TextMeshProUGUI>().text = s;
            }
            else
            {
                FXPre = _comboSUCCES_FXPrefab;
                s = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_CHAIN);
                _magicChain.SetActive(true);
                _magicChain.GetComponent<TextMeshProUGUI>().text = s;
            }

            _comboSUCCES_FX = Instantiate(FXPre);

            _comboSUCCES_FX.transform.SetParent(this.gameObject.transform, false);
            _comboSUCCES_FX.transform.localPosition = new Vector3(0f, 0f);

            //座標補正
            _comboSUCCES_FX.GetComponent<AdjustPosManager>().SetPos(this.ViewData.MagicPosition);

            // エフェクト開始
            _comboSUCCES_FX.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            //コンボが成立してない時に「チェイン」の文字が表示されてしまう現象を回避
            _unisonChain.SetActive(false);
            _unisonChain.GetComponent<TextMeshProUGUI>().text = "";
            _magicChain.SetActive(false);
            _magicChain.GetComponent<TextMeshProUGUI>().text = "";
            //ここまで
            if (_comboSUCCES_FX != null)
            {
                Destroy(_comboSUCCES_FX);
                _comboSUCCES_FX = null;
            }
        }

    }
    /// <summary>
    /// Brings the shown effects in line with the requested list by CID. With TOP and LEFT shown and
    /// LEFT and RIGHT requested, TOP's effect is destroyed and removed, LEFT keeps its running
    /// effect, and RIGHT is added with its magic's COMMAND_FX if it has one. A sealed card ignores
    /// the request.
    /// </summary>
    public void SetCommandEffect(List<CommandEffect> in_commandEffects)
    {
        if (DisableCmdFlg == true)
        {
            return;
        }
        //　今回有効でないエフェクトの削除
        var ilist = new List<COMMANDID>();
        // Removals are collected first and applied after this loop, because a list cannot be
        // changed while it is being enumerated.
        foreach (var cmd in _commandEffects) 
        {
            if (in_commandEffects.FindIndex(ce => ce.CID == cmd.CID) == -1) 
            {
                if (cmd.FX != null) 
                {
                    Destroy(cmd.FX);
                    cmd.FX = null;
                }
                ilist.Add(cmd.CID);
            }
        }

        // 今回有効でないエフェクトの除外
        for (int i = 0; i < ilist.Count; i++)
        {
            _commandEffects.RemoveAll(rm => rm.CID == ilist[i]);
        }

        // エフェクトの登録
        foreach (var cmd in in_commandEffects)
        {
            // An entry whose magic has no COMMAND_FX is still recorded without an effect, so it
            // counts as present on the next call.
            if (_commandEffects.FindIndex(ce => ce.CID == cmd.CID) == -1)
            {
                var ce = new CommandEffect();
                ce.CID = cmd.CID;
                ce.magic = cmd.magic;
                if(cmd.magic.COMMAND_FX != null)
                {
                    ce.FX = SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(cmd.magic.COMMAND_FX, this.gameObject.transform);
                }
                _commandEffects.Add(ce);
            }
        }
    }

    /// <summary>
    /// エフェクトを削除
    /// </summary>
    public void CancelBattleEffect()
    {
        // Destroys every command effect and empties the list whatever DisableCmdFlg says, then
        // destroys both combo effects and clears the chain labels.
        _commandEffects.ForEach(ce => 
        {
           Destroy(ce.FX);
        });

        _commandEffects.Clear();

        Destroy(_comboCHANCE_FX);
        Destroy(_comboSUCCES_FX);
        //コンボが成立してない時に「チェイン」の文字が表示されてしまう現象を回避
        _magicChain.SetActive(false);
        _magicChain.GetComponent<TextMeshProUGUI>().text = "";
        _unisonChain.SetActive(false);
        _unisonChain.GetComponent<TextMeshProUGUI>().text = "";
        //ここまで
    }

    /// <summary>
    /// ダンジョン画面のビューを設定するメソッド
    /// </summary>
    public void SetDungeonView()
    {
        // バトルパネル非表示
        _BattlePanel.SetActive(false);
    }

    /// <summary>
    /// [限界ダンジョン用]
    /// スターチェンジの表示を設定するメソッド
    /// </summary>
    /// <param name="No"></param>
    public void SetStarChange(List<EMAGICID> eMAGICIDs, Action SetStar, Action RemoveStar)
    {

    }

    public Button GetSetStarButton()
    {
        return _buttonSetStar.GetComponent<Button>();
    }

    /// <summary>
    /// [限界ダンジョン用]
    /// スター表示を初期化
    /// </summary>
    /// <param name="No"></param>
    public void InitStar(bool flg)
    {
        if(flg)
        {
            _imageStar.SetActive(true);
        }
        else
        {
            _imageStar.SetActive(false);
        }
        
    }

    /// <summary>
    /// [限界ダンジョン用]
    /// スター表示を切り替え
    /// </summary>
    /// <param name="No"></param>
    public void SetStar(bool flg)
    {
        // Showing the star adds a Canvas with overrideSorting at order 60, so the star sorts apart
        // from its parent canvas, and plays a new star particle under it. Hiding only deactivates
        // the image; the added Canvas and particles remain.
        if (flg)
        {
            _imageStar.SetActive(true);
            _imageStar.AddComponent<Canvas>();
            _imageStar.GetComponent<Canvas>().overrideSorting = true;
            _imageStar.GetComponent<Canvas>().sortingOrder = 60;
            var obj = Instantiate(_starFxPrefab);
            obj.transform.SetParent(_imageStar.transform);
            obj.transform.localScale    = new Vector3(1f, 1f, 1f);
            obj.transform.localPosition = new Vector3(0f, 0f, 0f);
            obj.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            _imageStar.SetActive(false);

        }
        
    }

    /// <summary>
    /// [限界ダンジョン用]
    /// 図鑑機能表示
    /// </summary>
    public void SetLibraryView(bool open = false)
    {
        // Open mode shows the open view, hides the logo and turns off shine on the base and the
        // first two type icons. Closed mode does the reverse for the view and logo and turns off
        // shine on the base only.
        if(open == true)
        {
            _openView.SetActive(true);
            _imageBaseLogo.SetActive(false);
            Behabiour_Ex.SetEnable(_imageBase.GetComponent<Coffee.UIExtensions.UIShiny>(), false);
            Behabiour_Ex.SetEnable(_imageMagicTypeIcon.GetComponent<Coffee.UIExtensions.UIShiny>(), false);
            Behabiour_Ex.SetEnable(_imageMagicTypeIcon_SUB_A.GetComponent<Coffee.UIExtensions.UIShiny>(), false);
        }
        else
        {
            _openView.SetActive(false);
            _imageBaseLogo.SetActive(true);
            Behabiour_Ex.SetEnable(_imageBase.GetComponent<Coffee.UIExtensions.UIShiny>(), false);
  
        }
    }

    /// <summary>
    /// [PresentUI] 
    /// マジックカード敵に敵が持っているカバー
    /// </summary>
    public void SetCoverView()
    {
        // バトルパネル非表示
        _BattlePanel.SetActive(false);
        // The card stops taking input through its CanvasGroup, and shine is turned off on the base
        // and the first two type icons.
        gameObject.GetComponent<CanvasGroup>().interactable = false;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

        Behabiour_Ex.SetEnable(_imageBase.GetComponent<Coffee.UIExtensions.UIShiny>(), false);
        Behabiour_Ex.SetEnable(_imageMagicTypeIcon.GetComponent<Coffee.UIExtensions.UIShiny>(), false);
        Behabiour_Ex.SetEnable(_imageMagicTypeIcon_SUB_A.GetComponent<Coffee.UIExtensions.UIShiny>(), false);

        //最初からスター付きのものを用意
        if (ViewData.Star)
        {
            // A card with Star set gets the same overriding canvas at order 60 as SetStar, but no
            // particle. This reads ViewData, so Init must have run.
            _imageStar.SetActive(true);
            _imageStar.AddComponent<Canvas>();
            _imageStar.GetComponent<Canvas>().overrideSorting = true;
            _imageStar.GetComponent<Canvas>().sortingOrder = 60;
        }

    }
    /// <summary>
    /// [_ADD_] 
    /// マジックカード敵に敵が持っているカバー
    /// </summary>
    public void SetDescriptionView()
    {
        // Hides the value and cost labels as GameObjects, while the seal methods only blank their
        // text. It then hides the battle panel and blocks input.
        _magicValue.SetActive(false);
        _magicCost.SetActive(false);

        // バトルパネル非表示
        _BattlePanel.SetActive(false);
        gameObject.GetComponent<CanvasGroup>().interactable = false;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

    }
    public void SetDescriptionViewFlex(Sprite icon)
    {
        // Replaces only the main icon sprite. The B and C icons and the frame keep whatever Init
        // set, while all three type icons are deactivated.
        _imageMagicIcon.GetComponent<Image>().sprite = icon;

        _imageMagicTypeIcon.SetActive(false);
        _imageMagicTypeIcon_SUB_A.SetActive(false);
        _imageMagicTypeIcon_SUB_B.SetActive(false);

        _magicValue.SetActive(false);
        _magicCost.SetActive(false);

        // バトルパネル非表示
        _BattlePanel.SetActive(false);
        gameObject.GetComponent<CanvasGroup>().interactable = false;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

    }
    /// <summary>
    /// [予約]
    /// ミニマジックのビュー
    /// </summary>
    public void SetCoverViewMini()
    {
        // Scales the whole card to half in x and y and leaves z at 1.
        gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
    }

    /// <summary>
    /// [PresentUI]
    /// マジックカードを報酬画面でもらったとき用の設定
    /// ただ見た魔法のバフは見ただけじゃ有効にならないという前提
    /// なので無効にする必要なし
    /// </summary>
    public void SetRewardView()
    {
        // Shows the value and cost labels again in case a description view hid them, then hides
        // the battle panel and blocks input.
        _magicValue.SetActive(true);
        _magicCost.SetActive(true);

        // バトルパネル非表示
        _BattlePanel.SetActive(false);
        gameObject.GetComponent<CanvasGroup>().interactable = false;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

    }

    /// <summary>
    /// バトルビューに切り替える処理
    /// </summary>
    /// <param name="flg"></param>
    public void ChangeBattleView(bool flg)
    {
        _BattlePanel.SetActive(flg);
    }

    /// <summary>
    /// バトルビューをフェードで表示する処理
    /// </summary>
    /// <param name="wait"></param>
    /// <returns></returns>
    public IEnumerator FadeBattleView(float wait)
    {
        // The panel is activated fully transparent and stays that way for wait seconds, then
        // DOTween fades it to opaque over another wait seconds. With wait 0.5, it starts appearing
        // at 0.5 s and is opaque at 1 s. The panel needs a CanvasGroup.
        _BattlePanel.GetComponent<CanvasGroup>().alpha = 0.0f;
        _BattlePanel.SetActive(true);
        yield return new WaitForSeconds(wait);
        _BattlePanel.GetComponent<CanvasGroup>().DOFade(1f, wait);

    }

    /// <summary>
    /// バトルビューの表示を設定する処理
    /// </summary>
    /// <param name="pos"></param>
    public void SetBattleView(COMMANDID pos)
    {
        // Adds 1 to the first sub type icon's sorting order on every call. After Init it ends one
        // above the other type icons, and it rises again with each further call.
        _imageMagicTypeIcon_SUB_A.GetComponent<Canvas>().sortingOrder += 1;

        // バトルパネル表示
        _BattlePanel.SetActive(true);
        this.gameObject.GetComponent<CustomButton>().ChangePointer(false);

        // An empty symbol centres the value at (0, 15). A + or x symbol sits at (-10, 15), with
        // the value moved right to (5, 15). This depends on ValueDataUpdate having run first.
        if (_magicValueSymbol.GetComponent<TextMeshProUGUI>().text == "")
        {
            _magicValue.GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
            _magicValue.transform.localPosition = new Vector3(0, 15f);
        }
        else
        {
            _magicValueSymbol.GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
            _magicValueSymbol.transform.localPosition = new Vector3(-10, 15f);

            _magicValue.GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
            _magicValue.transform.localPosition = new Vector3(5, 15f);
        }

        // The type icons stack at x 8.5: the main type at y 14, the range icon at 6.5, and the
        // enchant icon below at 1.
        _imageMagicTypeIcon.GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
        _imageMagicTypeIcon.transform.localPosition = new Vector3(8.5f, 14f);
        _imageMagicTypeIcon_SUB_A.GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
        _imageMagicTypeIcon_SUB_A.transform.localPosition = new Vector3(8.5f, 6.5f);

        _costPanel. GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
        _costPanel. transform.localPosition = new Vector3(0, -15f);

        _magicCost. GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
        _magicCost. transform.localPosition = new Vector3(6f, -14f);


        _imageMagicIcon.   GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
        _ImageEnchantIcon. GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);

        _ImageEnchantIcon.transform.localPosition = new Vector3(8.5f, 1);

        _imageMagicIcon_B. GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
        _imageMagicIcon_C. GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);

        _imageBase.  GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);
        _imageFrame. GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f);

        // TOP and LEFT place the panel at x -47 with bottom-left text, and RIGHT and BOTTOM place
        // it at x 35 with bottom-right text. Both hide the type label and its two bases when the
        // label is assigned.
        switch (pos)
        {
            case COMMANDID.TOP:
            case COMMANDID.LEFT:
                _BattlePanel.transform.localPosition = new Vector3(-47f, -7f);
                _magicName.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.BottomLeft;
                _magicChain.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.BottomLeft;
                _unisonChain.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.BottomLeft;
                if (_magicTypeText != null)
                {
                    _magicTypeText.SetActive(false);
                    _magicTypeBase_L.SetActive(false);
                    _magicTypeBase_R.SetActive(false);
                }

                break;
            case COMMANDID.RIGHT:
            case COMMANDID.BOTTOM:
                _BattlePanel.transform.localPosition = new Vector3(35f, -7f);
                _magicName.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.BottomRight;
                _magicChain.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.BottomRight;
                _unisonChain.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.BottomRight;
                if (_magicTypeText != null)
                {
                    _magicTypeText.SetActive(false);
                    _magicTypeBase_L.SetActive(false);
                    _magicTypeBase_R.SetActive(false);

                }
                break;
        }
    }


    /// <summary>
    /// ボタンインディケーターの表示を設定する処理
    /// </summary>
    /// <param name="pos"></param>
    public void SetButtonIndicatorController(COMMANDID pos)
    {
        // Shows the normal indicator, enables the hold component, and gives both the direction's
        // action from BUICommandPrefab. TOP and LEFT use the panel at x -47 and the RIGHTBOTTOM
        // icon offset; RIGHT and BOTTOM use x 35 and the TOPLEFT offset. Any other position only
        // gets the enabling.
        _buttonIndicatorController.gameObject.SetActive(true);
        Behabiour_Ex.SetEnable(_buttonIHC, true);
        switch (pos)
        {
            case COMMANDID.TOP:
                _buttonIndicatorController.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_TOP);
                _buttonIHC.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_TOP);
                _BattlePanel.transform.localPosition = new Vector3(-47f, -7f);
                _indicatorIcon.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustIndicatorIconRIGHTBOTTOM;
                break;
            case COMMANDID.RIGHT:
                _BattlePanel.transform.localPosition = new Vector3(35f, -7f);
                _buttonIndicatorController.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_RIGHT);
                _buttonIHC.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_RIGHT);
                _indicatorIcon.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustIndicatorIconTOPLEFT;
                break;
            case COMMANDID.BOTTOM:
                _BattlePanel.transform.localPosition = new Vector3(35f, -7f);
                _buttonIndicatorController.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_BOTTOM);
                _buttonIHC.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_BOTTOM);
                _indicatorIcon.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustIndicatorIconTOPLEFT;
                break;
            case COMMANDID.LEFT:
                _buttonIndicatorController.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_LEFT);
                _buttonIHC.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_LEFT);
                _BattlePanel.transform.localPosition = new Vector3(-47f, -7f);
                _indicatorIcon.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustIndicatorIconRIGHTBOTTOM;
                break;
        }
    }

    public void SetButtonIndicatorController_Long(COMMANDID pos)
    {
        // Hides the normal indicator and activates the hold component's GameObject. It then
        // assigns the _LONG variant of each direction's action, with the same panel positions and
        // icon offsets as SetButtonIndicatorController.
        _buttonIndicatorController.gameObject.SetActive(false);
        _buttonIHC.gameObject.SetActive(true);
        switch (pos)
        {
            case COMMANDID.TOP:
                _buttonIHC.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_TOP_LONG);
                _BattlePanel.transform.localPosition = new Vector3(-47f, -7f);
                _indicatorIcon.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustIndicatorIconRIGHTBOTTOM;
                break;
            case COMMANDID.RIGHT:
                _buttonIHC.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_RIGHT_LONG);
                _BattlePanel.transform.localPosition = new Vector3(35f, -7f);
                _indicatorIcon.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustIndicatorIconTOPLEFT;
                break;
            case COMMANDID.BOTTOM:
                _buttonIHC.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_BOTTOM_LONG);
                _BattlePanel.transform.localPosition = new Vector3(35f, -7f);
                _indicatorIcon.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustIndicatorIconTOPLEFT;
                break;
            case COMMANDID.LEFT:
                _buttonIHC.SetAction(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.IAR_LEFT_LONG);
                _BattlePanel.transform.localPosition = new Vector3(-47f, -7f);
                _indicatorIcon.transform.localPosition = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustIndicatorIconRIGHTBOTTOM;
                break;
        }
    }

    /// <summary>
    /// [予約]
    /// マジックカードが選択された処理
    /// 画像に反応
    /// </summary>
    public void SelectImgage()
    {
        // Toggles SelectableStatusFlg without touching any effect. A sealed card keeps its current
        // value.
        if (DisableCmdFlg == true)
        {
            return;
        }
        if (SelectableStatusFlg == true)
        {
              SelectableStatusFlg = false;
        }
        else
        {
            SelectableStatusFlg = true;
        }
    }

    /// <summary>
    /// マジックカードが選択された処理
    /// FXに反応
    /// </summary>
    public void SelectFX()
    {

        // Toggles SelectableStatusFlg and shows or hides both selection effects with it, so the
        // effects always match the flag. It expects the clones that Init creates in its default
        // library branch at a non-dungeon position.
        if (DisableCmdFlg == true)
        {
            return;
        }

        if (SelectableStatusFlg == true)

        {
            SelectableStatusFlg = false;
            FxSelectedCommand.SetActive(false);
            FxSelectCommand.SetActive(false);
        }
        else
        {


            SelectableStatusFlg = true;
            FxSelectedCommand.SetActive(true);
            FxSelectCommand.SetActive(true);
        }

    }

#endregion
    #region カスタムメソッド群

    /// <summary>
    /// LNGを押したときのアイコンの表示処理
    /// マジックコストが足りてたらTrueで返る
    /// </summary>
    /// <param name="iconflg"></param>
    public void ChangeMagicIcon(bool iconflg)
    {
        // When iconflg is true, base sprite 0 is used and the base, frame and all three icons get
        // the disable colour. When it is false, base sprite 1 is used with the enable colour. An
        // empty SpriteIconBase list hides the base instead. MpLack then takes iconflg, but a
        // sealed card returns before any of this and MpLack stays unchanged.
        if (DisableCmdFlg == true)
        {
            return;
        }

        // マジックを使うときのアイコン
        if (iconflg == true)
        {
            if (_magicIconData.SpriteIconBase.Count > 0)
            {
                _imageBase.GetComponent<Image>().sprite = _magicIconData.SpriteIconBase[0];

                // アイコンベース
                _imageBase.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;

                // アイコンフレーム
                _imageFrame.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;

                // 魔法アイコン
                _imageMagicIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
                // BとCの魔力アイコン変更
                _imageMagicIcon_B.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
                _imageMagicIcon_C.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;

            }
            else
            {
                _imageBase.GetComponent<Image>().enabled = false;
            }
        }
        // マジックが使えない時のアイコン
        else
        {
            // This branch reads index 1 whenever the list has any entry, so SpriteIconBase needs
            // at least two sprites for it.
            if (_magicIconData.SpriteIconBase.Count > 0)
            {
                _imageBase.GetComponent<Image>().sprite = _magicIconData.SpriteIconBase[1];

                // アイコンベース
                _imageBase.GetComponent<Image>().color = _imageFrame.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;

                // アイコンフレーム
                _imageFrame.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;

                // 魔法アイコン
                _imageMagicIcon.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
                // BとCの魔力アイコン変更
                _imageMagicIcon_B.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
                _imageMagicIcon_C.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
            }
            else
            {
                _imageBase.GetComponent<Image>().enabled = false;
            }
        }

        MpLack = iconflg;
    }


    /// <summary>
    /// マジックのアイコンを設定するメソッド
    /// </summary>
    /// <param name="id"></param>
    private void setMagicIcon(MAGIC.Magic magic)
    {
        #region アイコン処理 
        // The B and C layers appear only when the magic supplies those sprites, so extra layers
        // from a previous magic are hidden when the new one lacks them. The frame is enabled
        // before the rarity lookup, which may hide it again.
        _imageMagicIcon.GetComponent<Image>().sprite = this.CurrentMagic.SPRITE_ICONA;

        // BとCの魔力アイコン変更
        if (this.CurrentMagic.SPRITE_ICONB != null)
        {
            _imageMagicIcon_B.SetActive(true);
            _imageMagicIcon_B.GetComponent<Image>().sprite = this.CurrentMagic.SPRITE_ICONB;
        }
        else
        {
            _imageMagicIcon_B.SetActive(false);
        }
        if (this.CurrentMagic.SPRITE_ICONC != null)
        {
            _imageMagicIcon_C.SetActive(true);
            _imageMagicIcon_C.GetComponent<Image>().sprite = this.CurrentMagic.SPRITE_ICONC;
        }
        else
        {
            _imageMagicIcon_C.SetActive(false);
        }

        // アイコンフレーム処理
        _imageFrame.GetComponent<Image>().enabled = true;
        // The frame index is 0 for ordinary magic and 1 for INSTANT magic, within the list for the
        // magic's RARITY. A rare instant magic uses SpriteFramesGold[1]. An empty list hides the
        // frame, and a RARITY not listed keeps the frame enabled with its previous sprite.
        int seqCount = 0;

        // 瞬間型のシーケンスカウントを１つアップ
        if (CurrentMagic.INSTANT == true)
        {
            seqCount += 1;
        }

        switch (CurrentMagic.RARITY)
        {
            case ERARITY.COMMON:
                if (_magicIconData.SpriteFramesSilver.Count > 0)
                {
                    _imageFrame.GetComponent<Image>().sprite = _magicIconData.SpriteFramesSilver[seqCount];
                }
                else
                {
                    _imageFrame.GetComponent<Image>().enabled = false;
                }
                break;
            case ERARITY.RARE:
                if (_magicIconData.SpriteFramesGold.Count > 0)
                {
                    _imageFrame.GetComponent<Image>().sprite = _magicIconData.SpriteFramesGold[seqCount];
                }
                else
                {
                    _imageFrame.GetComponent<Image>().enabled = false;
                }
                break;
            case ERARITY.SUPERRARE:
                if (_magicIconData.SpriteFramesPlatinum.Count > 0)
                {
                    _imageFrame.GetComponent<Image>().sprite = _magicIconData.SpriteFramesPlatinum[seqCount];
                }
                else
                {
                    _imageFrame.GetComponent<Image>().enabled = false;
                }
                break;
            case ERARITY.ULTRARARE:
                if (_magicIconData.SpriteFramesVermillion.Count > 0)
                {
                    _imageFrame.GetComponent<Image>().sprite = _magicIconData.SpriteFramesVermillion[seqCount];
                }
                else
                {
                    _imageFrame.GetComponent<Image>().enabled = false;
                }
                break;
            case ERARITY.LEGEND:
                if (_magicIconData.SpriteFramesLegend.Count > 0)
                {
                    _imageFrame.GetComponent<Image>().sprite = _magicIconData.SpriteFramesLegend[seqCount];
                }
                else
                {
                    _imageFrame.GetComponent<Image>().enabled = false;
                }
                break;
            case ERARITY.EPIC:
                if (_magicIconData.SpriteFramesEpic.Count > 0)
                {
                    _imageFrame.GetComponent<Image>().sprite = _magicIconData.SpriteFramesEpic[seqCount];

                }
                else
                {
                    _imageFrame.GetComponent<Image>().enabled = false;
                }
                break;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// 演出アニメーション
    /// </summary>
    public void ShowGlow()
    {
        // 魔力値をカウントアップ
        int beforeCount;
        // Counts the label up from its current number to ViewData.Value over 0.25 s, with no
        // thousands separators. If the label does not parse as an integer, as with 2.6, X or an
        // empty string, there is no count-up and the text stays as it is.
        if (Int32.TryParse(this._magicValue.GetComponent<TextMeshProUGUI>().text, out beforeCount))
            this._magicValue.GetComponent<TextMeshProUGUI>().DOCounter(beforeCount, this.ViewData.Value, 0.25f, false);

        //光る処理
        var obj = Instantiate(_growFxPrefab);
        // A glow particle is parented under the main icon at its origin and played. Nothing here
        // destroys it.
        obj.transform.SetParent(_imageMagicIcon.transform);
        obj.transform.localScale = new Vector3(1, 1, 1);
        obj.transform.localPosition = new Vector3(0, 0, 0);
        obj.GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// 「MagicViewData」
    /// </summary>
    public class MagicViewData
    {
        // マジック
        public MAGIC.Magic Magic;

        // マジック位置
        public COMMANDID MagicPosition;

        // 表示用魔力値
        public int Value;

        // 表示用消費MP
        public int Cost;

        // シーケンス
        public int SEQ;

        // 一意にするための数値
        public int UID;

        // 現在MP
        public int CurrentMaxMp;

        // スロットで参照するデータ
        public MagicSlotData magicSlotData;

        // コマンドが押された時のイベント
        public UnityEvent TouchEvent;

        /// <summary>
        /// Select handler for library screens. When set, Init makes it replace the CustomButton's
        /// select listeners and adds a listener that reports Column.
        /// </summary>
        public UnityAction TouchEvent_Lib;

        /// <summary>
        /// READ and NO_READ put the card into library mode in Init. Any other value makes Init
        /// build the selection effects instead.
        /// </summary>
        public ELIBREAD eLIBREAD;

        /// <summary>
        /// マスク処理用のデータ
        /// </summary>
        public GameObject MaskView;

        /// <summary>
        /// 図鑑用列算
        /// </summary>
        public int Column;

        ///新規フラグ
        public bool NewFlg = false;

        /// <summary>
        /// 限界ダンジョン用
        /// スターフラグ
        /// </summary>
        public bool Star = false;

        /// <summary>
        /// ソートオーダー
        /// </summary>
        public int SortingOder = -1;
    }
}
