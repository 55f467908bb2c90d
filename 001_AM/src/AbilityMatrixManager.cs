/*
 * Shows one character's ability matrix, a 5×5 grid of ability icons plus an optional panel of
 * extra event abilities, and handles selecting and buying them. Init binds each grid icon to a
 * matrix entry and marks it locked, open or earned. In edit or sale mode it then calls UpdateOpen,
 * which wires hold-to-buy indicators and opens locked icons next to earned ones. Touch fills the
 * description board and sets up RestManager's shortcut for the chosen icon. TouchCommitAll or
 * TouchCommit then calls GetAbility, which saves the ability, spends LIFE lacryma, applies stat
 * gains and reruns UpdateOpen so neighbours open. The chosen icon is kept in SelectedAbility
 * between the touch and the commit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ABILITYICON;
using CHAR;
using COMDATA;
using DBOARD;
using DG.Tweening;
using CALBETEC.UI;
using SYS;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// キャラクター１人あたりのアビリティマトリクス情報を表示操作する
/// </summary>
public class AbilityMatrixManager : MonoBehaviour
{
    #region 公開プロパティ

    /// <summary>
    /// アビリティアイコンのリストを取得
    /// </summary>
    /// <returns></returns> 
    public List<GameObject> GetIcons()
    {
        // Returns the field itself rather than a copy, so callers see icons that Init later
        // appends or removes.
        return _abiIcons;
    }

    #endregion

    #region パブリック変数

    /// <summary>
    /// アビリティアイコン
    /// </summary>
    [SerializeField]
    private List<GameObject> _abiIcons = new List<GameObject>();

    /// <summary>
    /// Set by Touch and read by TouchCommitAll, so a commit always acts on the icon touched last;
    /// it stays null until the first Touch.
    /// </summary>
    public GameObject SelectedAbility { get; set; }

    #endregion

    #region プライベート変数

    /// <summary>
    /// ゲームマネージャー
    /// </summary>
    private GameManager _gameManager;

    /// <summary>
    /// セーブデータ
    /// </summary>
    private SaveData _savedata;

    /// <summary>
    /// ユーティリティ
    /// </summary>
    private UtilityManager _utilityManager;

    /// <summary>
    /// 操作キャラクターデータ
    /// </summary>
    private CharaData _charaData;

    /// <summary>
    /// メモリーラクリマ
    /// </summary>
    private MemoryLacryma _memoryLacryma;

    /// <summary>
    /// システム共通値管理クラス
    /// </summary>
    private SystemVariableMaster _systemVariable;

    /// <summary>
    /// 現在の表示モード
    /// </summary>
    private RestManager.EVIEW_MODE _viewMode;

    /// <summary>
    /// レストマネージャー
    /// </summary>
    private GameObject _restManager;

    /// <summary>
    /// 説明吹き出し
    /// </summary>
    private GameObject _descriptionFukidashi;

    /// <summary>
    /// 選択アイコン
    /// </summary>
    private GameObject _selectIcon;

    /// <summary>
    /// 選択時の演出プレハブ
    /// </summary>
    [SerializeField]
    private GameObject _selectIconPrefab;

    /// <summary>
    /// Prefab instantiated by Init once for each earned event ability shown in the extra panel.
    /// </summary>
    [SerializeField]
    private GameObject _abilityIconPrefab;
    /// <summary>
    /// 所持アビリティアイコン格納先
    /// </summary>
    [SerializeField]
    private GameObject _content;

    /// <summary>
    /// 説明吹き出しプレハブ
    /// </summary>
    [SerializeField]
    private GameObject _descriptionFukidashiPrefab;

    /// <summary>
    /// 説明ボードプレハブ
    /// </summary>
    [SerializeField]
    private GameObject _descriptionBoardPrefab;

    /// <summary>
    /// 追加アビリティコンテント
    /// </summary>
    [SerializeField]
    private GameObject _addContent;

    /// <summary>
    /// 追加アビリティテキスト
    /// </summary>
    [SerializeField]
    private GameObject _addContentText;

    /// <summary>
    /// 追加アビリティーパネル
    /// </summary>
    [SerializeField]
    private GameObject _addContentPanel;

    /// <summary>
    /// 選択アイコンのツイーン
    /// </summary>
    private Tweener _selectIconTweener;

    /// <summary>
    /// 購読の破棄リスト
    /// </summary>
    private List<IDisposable> _disposables = new List<IDisposable>();

    #endregion
    #region プライベートメソッド

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        // Looks up the GameManager object by name, so this component needs that scene object to
        // exist before Awake runs; Init relies on the fields set here.
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        _savedata = _gameManager.GetSaveData();
        _utilityManager = GameObject.Find("GameManager").GetComponent<UtilityManager>();
        _systemVariable = _gameManager.systemVariableMaster;
        _addContentPanel.SetActive(false);
    }

    /// <summary>
    /// 各キャラクターのアビリティをオープンした状態に更新する
    /// </summary>
    public void Init(CharaData chara, GameObject restmanager = null, RestManager.EVIEW_MODE eVIEW_MODE = RestManager.EVIEW_MODE.NONE, float sale = 1.0f)
    {
        // Stores the mode, RestManager object, character and current lacryma; later methods read
        // these fields instead of taking parameters, so Init must run before Touch or any commit.
        _viewMode = eVIEW_MODE;
        _restManager = restmanager;
        _charaData = chara;
        _memoryLacryma = _charaData.PlayerData.currentLacryma;
        _addContentPanel.SetActive(false);

        if (_abiIcons != null && _abiIcons.Count > 25)
        {
            for (int i = _abiIcons.Count - 1; i >= 25; i--)
            {
                if (_abiIcons[i] != null)
                {
                    Destroy(_abiIcons[i]);
                }
                _abiIcons.RemoveAt(i);
            }
        }

        int count = 0;
        // Each matrix entry is matched by position to the icon at the same index: the first entry
        // goes to _abiIcons[0], and so on.
        _memoryLacryma.AbilityMatrices.ForEach(ax =>
        {
            var setobj = _abiIcons[count];
            // Removes any EventTrigger left on the icon, so handlers from an earlier setup do not
            // stay on it when the icon is re-initialised.
            if (setobj.GetComponent<UnityEngine.EventSystems.EventTrigger>() != null)
            {
                Destroy(setobj.GetComponent<UnityEngine.EventSystems.EventTrigger>());
            }
            AbilityIconViewData avd = new AbilityIconViewData();
            avd.AbilityData = _gameManager.abilityMaster.ABILITIES.Find(abi => abi.ID == ax.ID);
            avd.MatrixID = ax.MATRIX_ID;
            avd.eVIEW_MODE = eVIEW_MODE;
            avd.Sale = sale;
            avd.charaData = _charaData;
            setobj.GetComponent<AbilityIconManager>().Init(avd);
            // The ability counts as unearned when its ID is absent from the lacryma's AbilityIds.
            if (_memoryLacryma.AbilityIds.Count(ai => ai == ax.ID) == 0)
            {
                // && binds tighter than ||, so this reads as default matrix AND (edit or sale
                // mode). Only then does an unearned default cell start open; every other unearned
                // cell starts locked.
                if (ax.MATRIX_ID == CommonData.ABILITY_MATRIX_DEFAULT && _viewMode == RestManager.EVIEW_MODE.EDITMODE || ax.MATRIX_ID == CommonData.ABILITY_MATRIX_DEFAULT && _viewMode == RestManager.EVIEW_MODE.SALEMODE)
                {
                    setobj.GetComponent<AbilityIconManager>().OpendView(true);
                }
                else
                {
                    setobj.GetComponent<AbilityIconManager>().LockedView();
                }

            }
            else
            {
                setobj.GetComponent<AbilityIconManager>().EarnedView(true);
                // An earned ability listed in the book cover's ability IDs gets SetStar(false) on
                // its icon.
                if (_charaData.PlayerData.currentLacryma.bookCover.EABILITIDs.Count(e => e == setobj.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.ID) > 0)
                {
                    setobj.GetComponent<AbilityIconManager>().SetStar(false);
                }
            }

            count++;
        });

        // Clears the extra-ability panel before it is rebuilt, so repeated Init calls do not stack
        // duplicate icons.
        foreach (Transform n in _addContent.transform)
        {
            Destroy(n.gameObject);
        }

        //追加アビリティ
        if (SingletonMonoBehaviour<UtilityManager>.Ins.CheckEventSkill(_charaData) == true)
        {
            _addContentText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ADDITIONAL_SKILL);
            _addContentPanel.SetActive(true);
            // Only abilities flagged EVENT_SKILL among the lacryma's earned IDs get an icon here.
            // Each new icon is added to _abiIcons, so later loops and the trim at the top of Init
            // include it.
            foreach (var id in _charaData.PlayerData.currentLacryma.AbilityIds)
            {
                ABILITY.Ability aabi = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(AB => AB.ID == id);
                if (aabi.EVENT_SKILL == true)
                {
                    GameObject addabi = Instantiate(_abilityIconPrefab);
                    _abiIcons.Add(addabi);
                    addabi.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
                    {
                        Touch(addabi);
                    });
                    SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointerEX(addabi, _ =>
                    {
                        OnTouch(addabi);
                    });


                    addabi.transform.SetParent(_addContent.transform);
                    addabi.transform.localScale = new Vector3(1.1f, 1.1f, 1);


                    AbilityIconViewData avd = new AbilityIconViewData();
                    avd.AbilityData = _gameManager.abilityMaster.ABILITIES.Find(abi => abi.ID == aabi.ID);
                    // 26 lies outside the grid's IDs 1–25, so UpdateOpen and its adjacency loop
                    // skip these icons.
                    avd.MatrixID = 26;
                    avd.eVIEW_MODE = eVIEW_MODE;
                    avd.Sale = sale;
                    // Marks the icon as new when its ID is in the quest's NewAbiliids list.
                    if (_savedata.tmpQuestData.NewAbiliids.Count(a => a == id) > 0)
                    {
                        avd.NewFlg = true;
                    }
                    addabi.GetComponent<AbilityIconManager>().Init(avd);
                    addabi.GetComponent<AbilityIconManager>().EarnedView(true);
                }
            }
            // Clearing the list after the loop means the "new" mark appears only on the first Init
            // after the abilities were added.
            _savedata.tmpQuestData.NewAbiliids.Clear();
        }
        else
        {
            _addContentPanel.SetActive(false);
        }
        // Edit and sale modes set up purchase and opening through UpdateOpen. View and selected
        // modes only attach touch handlers. Any other mode, such as the NONE default, attaches no
        // handlers here.
        switch (_viewMode)
        {
            case RestManager.EVIEW_MODE.EDITMODE:
            case RestManager.EVIEW_MODE.SALEMODE:
                UpdateOpen();
                break;
            case RestManager.EVIEW_MODE.VIEWMODE:
            case RestManager.EVIEW_MODE.SELECTED_MODE:
                SetTouch();
                break;
        }
    }

    /// <summary>
    ///  部隊選択時のセットタッチ
    /// </summary>
    private void SetTouch()
    {
        // Attaches the select handler (Touch) and the pointer handler (OnTouch) to every icon in
        // _abiIcons, including extra event icons, without any purchase setup.
        foreach (var t in _abiIcons)
        {
            t.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
            {
                Touch(t);
            });
            SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointerEX(t, _ =>
            {
                OnTouch(t);
            });
        }
    }
    /// <summary>
    /// 購読を破棄
    /// </summary>
    public void ClearDispose()
    {
        // Disposes each progress-image subscription registered by UpdateOpen, so the hold
        // indicators stop driving the fill images.
        foreach (var disposable in _disposables)
        {
            disposable.Dispose();
        }
    }
    /// <summary>
    /// 更新
    /// </summary>
    private void UpdateOpen(bool flgfx = false, int newlacrimacount = -1)
    {
        // Subscriptions from the previous run are disposed first, so each indicator's elapsed
        // stream only drives the progress image set up in this run.
        foreach (var disposable in _disposables)
        {
            disposable.Dispose();
        }

        // Grid icons only (MatrixID 26 is skipped). Each open icon gets a hold-to-buy indicator.
        // Each earned icon, or the flex-chain exception, opens its locked orthogonal neighbours.
        // When newlacrimacount is given, icons costing more than that amount are marked as short.
        foreach (var t in _abiIcons)
        {
            t.gameObject.GetComponent<AbilityIconManager>().GetProgressImage().fillAmount = 0;
            if (t.GetComponent<AbilityIconManager>().AbiViewData.MatrixID != 26)
            {
                // Cost is (COST + amulet cost-down value) × Sale, so a negative cost-down value
                // lowers it. For example, COST 10, cost-down 0 and Sale 0.8 gives 8.0. Later
                // comparisons floor this to 8.
                float value = (t.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.COST + SingletonMonoBehaviour<UtilityManager>.Ins.GetAmuletSkill_CostDownValue()) * t.GetComponent<AbilityIconManager>().AbiViewData.Sale;
                if (t.gameObject.GetComponent<AbilityIconManager>().AbiViewData.Status == EABILITYICONSTATUS.OPEND)
                {
                    var indicator = t.GetComponent<ButtonIndicatorControllerCustomClick>();
                    indicator.Init(t);
                    indicator.RestElpsed();
                    // Compares the LIFE lacryma count against the floored cost. With the 8 from
                    // the example, a count of 7 takes the first branch.
                    if (_savedata.lacrimaDatas.Find(lc => lc.eLACRIMAID == LA.ELACRIMAID.LIFE).Number < (int) Mathf.Floor(value))
                    {
                        indicator.RegisterHoldAction(() =>
                        {
                            TouchCommitAll();
                        }, false);
                    }
                    else
                    {
                        indicator.RegisterHoldAction(() =>
                        {
                            TouchCommitAll();
                        }, false);
                    }
                    var holdimg = t.gameObject.GetComponent<AbilityIconManager>().GetProgressImage();
                    holdimg.fillAmount = 0;

                    // elapsed divided by holdTime gives the fill fraction. For example, elapsed
                    // 0.5 with a holdTime of 1 shows half full. Only an exact 1.0 starts the
                    // 0.2-second fade. The subscription is kept in _disposables so the next
                    // UpdateOpen or ClearDispose can end it.
                    indicator.elapsed.Subscribe(x =>
                    {
                        holdimg.fillAmount = x / indicator.holdTime;
                        if (holdimg.fillAmount == 1.0f)
                        {
                            holdimg.DOFade(0.0f, 0.2f).SetEase(Ease.OutCirc);
                        }
                    }).AddTo(_disposables);

                }
                else
                {
                    // Locked or earned icons get a null hold action, so holding them buys nothing.
                    t.GetComponent<ButtonIndicatorControllerCustomClick>().RegisterHoldAction(null, false);
                }

                var flexflg = false;
                switch (_viewMode)
                {
                    case RestManager.EVIEW_MODE.EDITMODE:
                    case RestManager.EVIEW_MODE.SALEMODE:
                        // In edit or sale mode, while currentDungeon is set, the default cell
                        // holding AB_FLEX_CHAIN_00 opens its neighbours as if it were earned, even
                        // when it is not.
                        if (t.GetComponent<AbilityIconManager>().AbiViewData.MatrixID == CommonData.ABILITY_MATRIX_DEFAULT)
                        {
                            if (_savedata.currentDungeon != null)
                            {
                                if (t.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.ID == ABILITY.EABILITID.AB_FLEX_CHAIN_00)
                                {
                                    flexflg = true;
                                }
                            }
                        }
                        break;
                }


                if (t.gameObject.GetComponent<AbilityIconManager>().AbiViewData.Status == EABILITYICONSTATUS.EARNED || flexflg == true)
                {
                    // Checks every other grid icon against t with IsLink. Only neighbours that are
                    // still locked are opened and given an indicator and handlers. ResetShiny runs
                    // on every grid icon that this loop visits.
                    foreach (var u in _abiIcons)
                    {
                        if (u.GetComponent<AbilityIconManager>().AbiViewData.MatrixID != 26)
                        {
                            var islink = IsLink(t.GetComponent<AbilityIconManager>().AbiViewData.MatrixID, u.GetComponent<AbilityIconManager>().AbiViewData.MatrixID);
                            if (islink != ABILITY.EABILITYICONWAY.NONE)
                            {
                                if (u.GetComponent<AbilityIconManager>().AbiViewData.Status == EABILITYICONSTATUS.LOCKED)
                                {
                                    // flgfx is true only when GetAbility calls this after a
                                    // purchase, so the opening effect plays for newly reachable
                                    // cells and not on the first Init.
                                    if (flgfx == true)
                                    {
                                        u.GetComponent<AbilityIconManager>().OpendFX();
                                    }

                                    // Passes true to OpendView only in edit or sale mode.
                                    var repair = false;
                                    switch (_viewMode)
                                    {
                                        case RestManager.EVIEW_MODE.EDITMODE:
                                        case RestManager.EVIEW_MODE.SALEMODE:
                                            repair = true;
                                            break;
                                    }
                                    u.GetComponent<AbilityIconManager>().OpendView(repair);
                                    var indicator = u.GetComponent<ButtonIndicatorControllerCustomClick>();
                                    indicator.Init(u);
                                    indicator.RestElpsed();
                                    // Same floored cost comparison as for t. value still holds t's
                                    // cost, not u's.
                                    if (_savedata.lacrimaDatas.Find(lc => lc.eLACRIMAID == LA.ELACRIMAID.LIFE).Number < (int) Mathf.Floor(value))
                                    {
                                        indicator.RegisterHoldAction(() =>
                                        {
                                            TouchCommitAll();
                                        }, false);
                                    }
                                    else
                                    {
                                        indicator.RegisterHoldAction(() =>
                                        {
                                            TouchCommitAll();
                                        }, false);
                                    }
                                    var holdimg = u.gameObject.GetComponent<AbilityIconManager>().GetProgressImage();
                                    holdimg.fillAmount = 0;
                                    indicator.elapsed.Subscribe(x =>
                                    {
                                        holdimg.fillAmount = x / indicator.holdTime;
                                        if (holdimg.fillAmount == 1.0f)
                                        {
                                            holdimg.DOFade(0.0f, 0.2f).SetEase(Ease.OutCirc);
                                        }
                                    }).AddTo(_disposables);
                                    u.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
                                    {
                                        Touch(u);
                                    });
                                    SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointerEX(u, _ =>
                                    {
                                        OnTouch(u);
                                    });
                                }
                            }
                            u.GetComponent<AbilityIconManager>().ResetShiny();
                        }
                    }
                }

                // -1 means no count was given, as on the call from Init. After a purchase,
                // GetAbility passes the remaining LIFE count. For example, 5 left against a
                // floored cost of 8 calls SetShortage on that icon.
                if (newlacrimacount != -1 && newlacrimacount < (int) Mathf.Floor(value))
                {
                    t.GetComponent<AbilityIconManager>().SetShortage();
                }
                t.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() =>
                {
                    Touch(t);
                });
                SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointerEX(t, _ =>
                {
                    OnTouch(t);
                });
            }
        }
    }

    /// <summary>
    /// 自動ショートカットリセット
    /// </summary>
    /// <param name="t"></param>
    public void SetReturnFlex(GameObject t)
    {
        // Sets the icon's progress image alpha back to 1, which undoes the DOFade applied when a
        // hold completed.
        t.gameObject.GetComponent<AbilityIconManager>().GetProgressImage().SetAlpha(1.0f);
    }

    /// <summary>
    /// ショートカットイベントのクリア
    /// </summary>
    public void ClearShortCutEvent()
    {
        _abiIcons.ForEach(ai =>
        {
            // Removes every click listener from each icon's get button, so a purchase shortcut
            // wired by an earlier Touch cannot fire for a different icon.
            ai.GetComponent<AbilityIconManager>().GetGetButton().onClick.RemoveAllListeners();
        });
    }

    /// <summary>
    /// アビリティアイコン前にカーソルが触れたとき
    /// </summary>
    /// <param name="abilityicon"></param>
    public void OnTouch(GameObject abilityicon)
    {
        // Resets every progress fill, then selects the icon's Button, so pointer hover moves UI
        // selection onto it.
        foreach (var t in _abiIcons)
        {
            t.gameObject.GetComponent<AbilityIconManager>().GetProgressImage().fillAmount = 0;
        }
        abilityicon.GetComponent<Button>().Select();
    }


    /// <summary>
    /// アビリティアイコンをクリックした時の動き
    /// </summary>
    /// <param name="abilityicon"></param>
    public void Touch(GameObject abilityicon)
    {
        // Resets the progress fills and get-button listeners of all icons before the new selection
        // is recorded. Only the branches below attach a fresh purchase listener.
        foreach (var t in _abiIcons)
        {
            t.gameObject.GetComponent<AbilityIconManager>().GetProgressImage().fillAmount = 0;
        }
        ClearShortCutEvent();
        SelectedAbility = abilityicon;
        var abilityData = SelectedAbility.GetComponent<AbilityIconManager>().AbiViewData.AbilityData;
        // The title is looked up in the string table using the ability ID's name as the key.
        string title = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, abilityData.ID.ToString());
        string desc = "";
        string effect = _utilityManager.MakeAbilityEffect(abilityData, _charaData);
        // A FLEX_COMBO_PLUS ability that already has an entry in the lacryma's flexChains gets its
        // effect text rebuilt with extra flags.
        if (abilityData.eVALUTYPE == ABILITY.EABILITYTYPE.FLEX_COMBO_PLUS)
        {
            if (_charaData.PlayerData.currentLacryma.flexChains.FindIndex(fl => fl.eABILITID == abilityData.ID) != -1)
            {
                effect = _utilityManager.MakeAbilityEffect(abilityData, _charaData, false, true);
            }
        }

        // The sub-effect text comes from GetStringRegex on the full effect, with each "*" turned
        // into a line break. The main effect is then narrowed by GetStringRegexMain.
        string effect_sub = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegex(effect).Replace("*", Environment.NewLine);

        effect = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(effect);
        string episode = _utilityManager.MakeVolumeAndEpisode(abilityData.SOURCE_VOLUME, abilityData.SOURCE_OTHER_FLG, abilityData.SOURCE_EPISODE, abilityData.SOURCE_EPISODE_STRING);
        // Moves the rest screen's book to the left position before the description board is shown.
        _restManager.GetComponent<RestManager>().MoveBook(EBOOKPOS.LEFT);
        DescriptionBoardViewData _dbd = new DescriptionBoardViewData();
        _dbd.Type = EBOARD.ABILITY;
        _dbd.Name = title;
        _dbd.Desc = desc;
        _dbd.Effect = effect;
        _dbd.Effect_sub = SingletonMonoBehaviour<UtilityManager>.Ins.MakeDescriptionSubAbility(effect_sub, abilityData.ID);
        _dbd.EffectColor = _utilityManager.MakeAbilityEffectColor(abilityData);
        _dbd.Episode = episode;
        _dbd.Ability = abilityData;
        // The counts are how many copies of the related magic are in the character's MagicList.
        // Magic-enhance-cost uses the ability's first two CONBOs. Flex combo uses the magic pair
        // saved in the chain. Magic-enhance uses the enhanced magic.
        switch (abilityData.eVALUTYPE)
        {
            case ABILITY.EABILITYTYPE.MAGIC_ENHANCE_COST:
                _dbd.CountA = CountMagic(abilityData.CONBOs[0]);
                _dbd.CountB = CountMagic(abilityData.CONBOs[1]);
                break;
            case ABILITY.EABILITYTYPE.FLEX_COMBO_PLUS:
                if (_charaData.PlayerData.currentLacryma.flexChains.FindIndex(fl => fl.eABILITID == abilityData.ID) != -1)
                {
                    _dbd.CountA = CountMagic(_charaData.PlayerData.currentLacryma.flexChains.Find(fl => fl.eABILITID == abilityData.ID).magicId_A);
                    _dbd.CountB = CountMagic(_charaData.PlayerData.currentLacryma.flexChains.Find(fl => fl.eABILITID == abilityData.ID).magicId_B);
                    _dbd.FlexA = _charaData.PlayerData.currentLacryma.flexChains.Find(fl => fl.eABILITID == abilityData.ID).magicId_A;
                    _dbd.FlexB = _charaData.PlayerData.currentLacryma.flexChains.Find(fl => fl.eABILITID == abilityData.ID).magicId_B;
                    _dbd.flexed = true;
                }
                break;
            case ABILITY.EABILITYTYPE.MAGIC_ENHANCE:
                _dbd.CountA = CountMagic(abilityData.ENHANCE_MAGICID);
                break;
        }


        switch (SelectedAbility.GetComponent<AbilityIconManager>().AbiViewData.Status)
        {
            // A locked icon hides its details: the name and effect both become the locked message,
            // the episode is cleared, the default text color is used, and the shortcut is cleared.
            case EABILITYICONSTATUS.LOCKED:
                _dbd.Closed = true;
                _dbd.Type = EBOARD.ABILITY;
                _dbd.Name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOCKD_DESCRIPTION);
                _dbd.Desc = "";
                _dbd.Effect = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOCKD_DESCRIPTION);
                _dbd.EffectColor = _systemVariable.SystemColor.SystemColorTextDefult;
                _dbd.Episode = "";
                _restManager.GetComponent<RestManager>().SetShortCut(false, false, null, null, null, null);
                Debug.Log("LOCKDE" + title);
                break;
            case EABILITYICONSTATUS.OPEND:
                // This switch reads RestManager's current ViewMode, not the mode stored at Init,
                // so purchase shortcuts follow whatever mode the rest screen is in now.
                switch (_restManager.GetComponent<RestManager>().ViewMode)
                {
                    case RestManager.EVIEW_MODE.EDITMODE:
                    case RestManager.EVIEW_MODE.SALEMODE:
                        var value = (SelectedAbility.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.COST + SingletonMonoBehaviour<UtilityManager>.Ins.GetAmuletSkill_CostDownValue()) * SelectedAbility.GetComponent<AbilityIconManager>().AbiViewData.Sale;
                        // When LIFE is below the floored cost, the shortcut is shown without its
                        // action and the get button's listener is removed. Otherwise the get
                        // button is wired to TouchCommitAll, together with the icon's hold
                        // indicator.
                        if (_savedata.lacrimaDatas.Find(lc => lc.eLACRIMAID == LA.ELACRIMAID.LIFE).Number < (int) Mathf.Floor(value))
                        {
                            _restManager.GetComponent<RestManager>().SetShortCut(false, false, null, SelectedAbility, null, null);
                            SelectedAbility.GetComponent<AbilityIconManager>().GetGetButton().RemoveListener();
                        }
                        else
                        {
                            _restManager.GetComponent<RestManager>().SetShortCut(true, false, SelectedAbility.GetComponent<AbilityIconManager>().GetAbiIndicatorHold(), SelectedAbility, null, null);
                            SelectedAbility.GetComponent<AbilityIconManager>().GetGetButton().RemoveAllAndAddListener(() =>
                            {
                                TouchCommitAll();
                            });
                        }


                        break;
                }

                break;
            case EABILITYICONSTATUS.EARNED:

                // Earned icons turn on their LongPressButtonManager, and the shortcut is set with
                // the second flag true.
                SelectedAbility.GetComponent<LongPressButtonManager>().enabled = true;
                if (_charaData.PlayerData.currentLacryma.bookCover.EABILITIDs != null)
                {
                    if (_charaData.PlayerData.currentLacryma.bookCover.EABILITIDs.Count(e => e == abilityicon.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.ID) > 0)
                    {
                        _restManager.GetComponent<RestManager>().SetShortCut(false, true, null, null, null, null);
                    }
                    else
                    {
                        _restManager.GetComponent<RestManager>().SetShortCut(false, true, null, null, null, null);
                    }
                }
                else
                {
                    _restManager.GetComponent<RestManager>().SetShortCut(false, true, null, null, null, null);
                }

                break;
        }
        // A lost ability that has a magic different from the enum's default value is titled with
        // that magic's name plus "+".
        if (abilityData.LOST_FLG == true && abilityData.ENHANCE_MAGICID != default(MAGIC.EMAGICID))
        {
            _dbd.Name =  SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, abilityData.ENHANCE_MAGICID.ToString()) +"+";
        }
        // Shows the finished board on the right, using this object as the board's owner.
        _utilityManager.SetDescriptionBoard(_dbd, gameObject, _systemVariable.Utility.BOARD_RIGHT);

    }

    /// <summary>
    /// Counts how many entries in the current lacryma's MagicList have the given magic ID. Returns
    /// 0 when there are none.
    /// </summary>
    private int CountMagic(MAGIC.EMAGICID eMAGICID)
    {
        return _charaData.PlayerData.currentLacryma.MagicList.Count(m => m.EMAGICID == eMAGICID);
    }

    /// <summary>
    /// スターを全クリア
    /// </summary>
    public void ClearStar()
    {
        // Iterates the children of _content only, so icons in the extra-ability panel are not
        // touched. ClearStar runs only on earned icons.
        foreach (Transform aicon in _content.transform)
        {
            if (aicon.gameObject.GetComponent<AbilityIconManager>().AbiViewData.Status == EABILITYICONSTATUS.EARNED)
            {
                aicon.gameObject.GetComponent<AbilityIconManager>().ClearStar();
            }
        }
    }
    /// <summary>
    /// アビリティ購入を確定した時
    /// </summary>
    public void TouchCommitAll()
    {
        // Does nothing unless an icon has been touched and is currently open. Earned or locked
        // icons cannot be bought again.
        if (SelectedAbility == null)
        {
            return;
        }

        if (SelectedAbility.GetComponent<AbilityIconManager>().AbiViewData.Status != EABILITYICONSTATUS.OPEND)
        {
            return;
        }

        var value = (SelectedAbility.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.COST + SingletonMonoBehaviour<UtilityManager>.Ins.GetAmuletSkill_CostDownValue()) * SelectedAbility.GetComponent<AbilityIconManager>().AbiViewData.Sale;
        // Shows the cost-shortage warning and returns without spending anything when LIFE is below
        // the floored cost.
        if (_savedata.lacrimaDatas.Find(lc => lc.eLACRIMAID == LA.ELACRIMAID.LIFE).Number < (int) Mathf.Floor(value))
        {
            _utilityManager.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_REST_COST_SHORTAGE), ETEXTTYPE.WARNING, 2, _systemVariable.ScreenRest.restVariable.MSG_ADJUST);
            return;
        }

        if (SelectedAbility.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.eVALUTYPE == ABILITY.EABILITYTYPE.FLEX_COMBO_PLUS)
        {
            // Flex combo abilities are not bought at once. RestManager's flex mode receives an
            // event that buys the ability, then swaps its image, then refreshes the board, in that
            // order. The selected icon is also saved as PrevSelectedFlexSkill.
            UnityEvent action = new UnityEvent();
            action.AddListener(() =>GetAbility(SelectedAbility));
            action.AddListener(() => SetFlexImage(SelectedAbility));
            action.AddListener(() => Touch(SelectedAbility));
            _restManager.GetComponent<RestManager>().PrevSelectedFlexSkill = SelectedAbility;
            _restManager.GetComponent<RestManager>().SetFlexMode(action);
        }
        else
        {
            GetAbility(SelectedAbility);
            Touch(SelectedAbility);
        }
    }

    /// <summary>
    /// アビリティを取得出来なかった場合
    /// </summary>
    public void TouchCommitError()
    {
        // Logs the shortage and shows the same warning popup that TouchCommitAll uses.
        Debug.Log("コスト不足");
        _utilityManager.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_REST_COST_SHORTAGE), ETEXTTYPE.WARNING, 2, _systemVariable.ScreenRest.restVariable.MSG_ADJUST);

    }

    /// <summary>
    /// ショプトカット表示-▲を表示
    /// </summary>
    /// <param name="obj"></param>
    public void TouchSetStar(GameObject obj)
    {
    }

    /// <summary>
    /// ショプトカット表示-▲を非表示
    /// </summary>
    /// <param name="obj"></param>
    public void TouchRemoveStar(GameObject obj)
    {
    }

    /// <summary>
    /// 購入するぼたんが押されたとき
    /// </summary>
    /// <param name="obj"></param>
    public void TouchCommit(GameObject obj)
    {
        // Unlike TouchCommitAll, this only rejects null or earned icons. It does no LIFE cost
        // check and does not set PrevSelectedFlexSkill.
        if (obj == null)
        {
            return;
        }

        if (obj.GetComponent<AbilityIconManager>().AbiViewData.Status == EABILITYICONSTATUS.EARNED)
        {
            return;
        }

        Debug.Log("タッチコミット");

        if (obj.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.eVALUTYPE == ABILITY.EABILITYTYPE.FLEX_COMBO_PLUS)
        {
            UnityEvent action = new UnityEvent();
            action.AddListener(() => GetAbility(obj));
            action.AddListener(() => SetFlexImage(obj));
            action.AddListener(() => Touch(obj));
            _restManager.GetComponent<RestManager>().SetFlexMode(action);
        }
        else
        {
            GetAbility(obj);
            Touch(obj);
        }
    }
    /// <summary>
    /// チャージェンドに変える
    /// </summary>
    private void SetFlexImage(GameObject obj)
    {
        // Updates the icon's image using the character data that RestManager returns.
        obj.GetComponent<AbilityIconManager>().SetFlexImage(_restManager.GetComponent<RestManager>().GetCharaData());
    }
    /// <summary>
    /// ラクリマコストを減らす
    /// </summary>
    /// <param name="cost"></param>
    private void GetAbility(int cost)
    {
        //ラクリマの容量を減らす
        if (cost != 0)
        {
            // A cost of 0 skips the lacryma UI entirely. Otherwise a new LIFE record with cost
            // subtracted from its Number is passed to the lacryma UI manager with the ABILITY
            // effect type.
            BDUILacrimaManager _bDUILacrimaManager = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LACRIMA).GetComponent<BDUILacrimaManager>();
            LacrimaData ld = new LacrimaData();
            ld.Number -= (int)cost;
            Debug.Log("ラクリマ減少" + ld.Number);
            ld.eLACRIMAID = LA.ELACRIMAID.LIFE;
            _bDUILacrimaManager.GetLacrima(ld, EFFECTTYPE.ABILITY);
        }
    }

    /// <summary>
    /// アビリティを取得した時の動き
    /// </summary>
    /// <param name="icon"></param>
    private void GetAbility(GameObject icon)
    {
        var abiid = icon.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.ID;
        var type = icon.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.eVALUTYPE;
        var value = icon.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.VALUE;
        // Records the ability in the save data first, then charges the same floored cost used by
        // the shortage checks. For example, a cost value of 8.9 charges 8.
        _savedata.SetAbility(_charaData.PlayerData.currentLacryma, abiid);
        Debug.Log("アビリティ取得:" + abiid);
        float costvalue = (icon.GetComponent<AbilityIconManager>().AbiViewData.AbilityData.COST + SingletonMonoBehaviour<UtilityManager>.Ins.GetAmuletSkill_CostDownValue()) * icon.GetComponent<AbilityIconManager>().AbiViewData.Sale;
        GetAbility((int) Mathf.Floor(costvalue));
        icon.GetComponent<AbilityIconManager>().EarnedFX();
        icon.GetComponent<AbilityIconManager>().EarnedView(true);
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ABILITY_COMMIT);
        bool register = false;
        bool reset = false;
        switch (type)
        {
            // HP raises both current and max HP and sets register. MP raises max MP, current MP
            // and MpGain and sets reset. Attack, defense and heal (Luc) add VALUE to one stat.
            // Dodge and all other types change no stats here.
            case ABILITY.EABILITYTYPE.HP:
                _charaData.currentHp += value;
                _charaData.Hp += value;
                register = true;
                break;
            case ABILITY.EABILITYTYPE.MP:
                _charaData.Mp += value;
                _charaData.currentMp += value;
                _charaData.MpGain += value;
                reset = true;
                break;
            case ABILITY.EABILITYTYPE.ATTACK:
                _charaData.Atk += value;
                break;
            case ABILITY.EABILITYTYPE.DEFENSE:
                _charaData.Def += value;
                break;
            case ABILITY.EABILITYTYPE.HEAL:
                _charaData.Luc += value;
                break;
            case ABILITY.EABILITYTYPE.DODGE:
                break;
        }
        // Reads the LIFE count after the charge, so UpdateOpen can flag icons the remaining
        // lacryma cannot afford. UpdateOpen also plays the opening effect on neighbours that just
        // became reachable.
        var newlacrimacount = _savedata.lacrimaDatas.Find(ld => ld.eLACRIMAID == LA.ELACRIMAID.LIFE).Number;
        UpdateOpen(true, newlacrimacount);
        // Only these ability types refresh RestManager's magic list, passing the register and
        // reset flags set above and the master ability record.
        switch (type)
        {
            case ABILITY.EABILITYTYPE.HP:
            case ABILITY.EABILITYTYPE.MP:
            case ABILITY.EABILITYTYPE.ATTACK:
            case ABILITY.EABILITYTYPE.DEFENSE:
            case ABILITY.EABILITYTYPE.HEAL:
            case ABILITY.EABILITYTYPE.MAGIC_ENHANCE:
            case ABILITY.EABILITYTYPE.BUFF_TURN:
            case ABILITY.EABILITYTYPE.DEBUFF_TURN:
            case ABILITY.EABILITYTYPE.ATTACK_NO_ELEMENT:
            case ABILITY.EABILITYTYPE.MAGIC_ENHANCE_COST:
                var abb = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a => a.ID == abiid);
                _restManager.GetComponent<RestManager>().UpdateMagicList(register, reset, abb);
                break;
        }

        // In sale mode a purchase ends the screen through SaleAutoClose.
        if (_viewMode == RestManager.EVIEW_MODE.SALEMODE)
        {
            StartCoroutine(SaleAutoClose());
        }
    }

    public IEnumerator SaleAutoClose()
    {
        // Clears shortcuts, blocks input on this panel and on RestManager for one second, puts
        // back their earlier interactable values, and then closes the rest screen.
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        bool intbk_a = gameObject.GetComponent<CanvasGroup>().interactable;
        bool intbk_b = _restManager.GetComponent<CanvasGroup>().interactable;
        gameObject.GetComponent<CanvasGroup>().interactable = false;
        _restManager.GetComponent<CanvasGroup>().interactable = false;
        yield return new WaitForSeconds(1);
        gameObject.GetComponent<CanvasGroup>().interactable = intbk_a;
        _restManager.GetComponent<CanvasGroup>().interactable = intbk_b;
        _restManager.GetComponent<RestManager>().CloseScreen();
    }
    /// <summary>
    /// 取得済みのアビリティが未取得のマトリクスに対して東西南北に隣接しているか調べる
    /// </summary>
    /// <param name="earnedid"></param>
    /// <param name="checkmatrixid"></param>
    /// <returns></returns>
    public ABILITY.EABILITYICONWAY IsLink(int earnedid, int checkmatrixid)
    {
        // The grid IDs are read row by row, five per row: 1–5 is the top row and 21–25 the bottom.
        // A left neighbour is id−1 except in the first column (1, 6, 11, 16, 21). A right
        // neighbour is id+1 except in the last column. North is id−5 except in the top row, and
        // south is id+5 except in the bottom row.
        var result = ABILITY.EABILITYICONWAY.NONE;

        var west = earnedid - 1;
        // Example: earned 7 and checked 6 gives WEST. Earned 6 and checked 5 gives NONE, because 6
        // starts a row and 5 ends the row above.
        if ((earnedid == 1 || earnedid == 6 || earnedid == 11 || earnedid == 16 || earnedid == 21) == false && west == checkmatrixid)
        {
            result = ABILITY.EABILITYICONWAY.WEST;
        }

        var east = earnedid + 1;
        if ((earnedid == 5 || earnedid == 10 || earnedid == 15 || earnedid == 20 || earnedid == 25) == false && east == checkmatrixid)
        {
            result = ABILITY.EABILITYICONWAY.EAST;
        }

        var north = earnedid - 5;
        // Example: earned 8 and checked 3 gives NORTH. The four offsets (−1, +1, −5, +5) differ,
        // so at most one test can match.
        if (north == checkmatrixid && (earnedid == 1 || earnedid == 2 || earnedid == 3 || earnedid == 4 || earnedid == 5) == false)
        {
            result = ABILITY.EABILITYICONWAY.NORTH;
        }
        var south = earnedid + 5;
        if (south == checkmatrixid && (earnedid == 21 || earnedid == 22 || earnedid == 23 || earnedid == 24 || earnedid == 25) == false)
        {
            result = ABILITY.EABILITYICONWAY.SOUTH;
        }

        // Returns NONE when the two IDs are not orthogonal neighbours, including when they are
        // equal or when checkmatrixid is outside 1–25.
        return result;
    }

    #endregion
}
