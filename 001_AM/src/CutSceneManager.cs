/*
 * Plays a cut scene step by step. Initialized collects the game managers, master data and battle
 * UI references, picks the cut master by type, fades in and resets the camera, then calls
 * AwakeCutScene. AwakeCutScene builds a working CutScene from cloned master behaviors, splicing
 * saved cuts in when resuming, activates the cut objects and starts NextBehavior. NextBehavior
 * plays behaviors in order and pauses when BehaviorWait is set; TouchNextBehavior, WaitBehavior
 * and TouchSkip resume it, and TouchSkip sets _skipFLG so the remaining behaviors run at once. Sub
 * events run through AwakeCutSubEvent and StartCutSub on their own list and index, and Update
 * moves a scrolling object with parallax while _scrollFlg is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using CALBETEC.UI;
using CUT;
using CHAR;
using ENEMY;
using COMDATA;
using DUN;
using AUDIO;
using CUTOBJ;
using MAGIC;
using CUTFX;
using ITEM;
using AMULET;
using LA;
using DG.Tweening;
using SYS;
using UnityEngine.UI;
using CINEMA;
using DamageNumbersPro;
using TMPro;

public partial class CutSceneManager : MonoBehaviour
{
    GameObject _shortCutBDUINavigate;
    private GameObject _screenBDUI = null;
    private BDUIManager _bDUIManager;
    private GameObject _bDUIMessageBattleInfoCanvas = null;
    private GameObject _bDUIMessageLeftCanvas = null;
    [SerializeField]
    private GameObject _buttonNextCut;
    /// <summary>
    /// Event button. Initialized wires its click to TouchNextBehavior, and NextBehavior hides it
    /// each time it runs.
    /// </summary>
    [SerializeField]
    private GameObject _buttonEvent;
    /// <summary>
    /// AwakeCutScene sets this hold indicator's callback to TouchSkip when the cut's SKIP_OK is
    /// true; otherwise the callback is left as it was.
    /// </summary>
    [SerializeField]
    private ButtonIndicatorHoldController _buttonNextCut_C;
    [SerializeField]
    private ButtonIndicatorController _buttonEvent_C;
    [SerializeField]
    private ButtonIndicatorController _skipButton_C;
    [SerializeField]
    private GameObject CUTIN;
    [SerializeField]
    private GameObject AREALIGHT;
    [SerializeField]
    private GameObject CUTFADE;
    [SerializeField]
    private GameObject _fukidashiPrefab;
    [SerializeField]
    private GameObject _messageBattleActionPrefab;
    [SerializeField]
    private GameObject _messageAssistActionPrefab;
    public DamageNumber numberPrefab;
    public DamageNumber TextPrefab;
    [SerializeField]
    private GameObject _cutUiObjectGroup;
    [SerializeField]
    private GameObject _buttonClose;
    [SerializeField]
    private GameObject _buttonOK;
    [SerializeField]
    private GameObject _buttonGlow;
    [SerializeField]
    private GameObject _buttonRest;
    [SerializeField]
    private GameObject _bonfireGroup;
    [SerializeField]
    private GameObject _buttonBonfireRest;
    [SerializeField]
    private GameObject _buttonBonfireEnhance;
    [SerializeField]
    private GameObject _buttonBonfireRemove;
    [SerializeField]
    private GameObject _buttonBonfireTalk;
    [SerializeField]
    private GameObject _buttonBonfireRestText;
    [SerializeField]
    private GameObject _buttonBonfireEnhanceText;
    [SerializeField]
    private GameObject _buttonBonfireRemoveText;
    [SerializeField]
    private GameObject _buttonBonfireTalkText;
    [SerializeField]
    private GameObject _textBonfireSelectCountTitle;
    [SerializeField]
    private GameObject _textBonfireSelectLantanText;
    [SerializeField]
    private GameObject _textBonfireSelectCount;
    [SerializeField]
    private Image _bonfireProgressImage;
    [SerializeField]
    private ButtonIndicatorHoldController _buttonBonfirebuttonLantern;
    [SerializeField]
    private GameObject _textRestCost;
    [SerializeField]
    private GameObject _maskWindow;
    [SerializeField]
    private GameObject _qaButtonPrefab;
    [SerializeField]
    private GameObject _qaButtonTimingPrefab;
    [SerializeField]
    private GameObject _buttonLayoutTop;
    [SerializeField]
    private GameObject _buttonLayoutBottom;
    [SerializeField]
    private GameObject _buttonLayoutRight;
    [SerializeField]
    private GameObject _buttonLayoutLeft;
    [SerializeField]
    private GameObject _buttonLayoutCenter;
    [SerializeField]
    private GameObject _spriteMask;
    [SerializeField]
    private GameObject _cutTitle;
    [SerializeField]
    private GameObject _textTitle;
    [SerializeField]
    private GameObject _buttonShopBuy;
    [SerializeField]
    private GameObject _buttonShopClose;
    [SerializeField]
    private GameObject _buttonShopUpgrade;
    [SerializeField]
    private GameObject _buttonShopUpgradeText;
    [SerializeField]
    private Material _spriteUnli;
    [SerializeField]
    private GameObject _scrollBackPanel;
    [SerializeField]
    private GameObject _scrollObject;
    [SerializeField]
    private GameObject _resetCameraObject;
    [SerializeField]
    private GameObject _panCameraTargetR;
    [SerializeField]
    private GameObject _panCameraTargetL;
    Vector3 _scrollDirectionAndSpeed = new Vector3();
    /// <summary>
    /// Update moves the scroll object from _scrollstartMarker to this end marker. _scrollStartTime
    /// is the time base and _scrollJourneyLength is the total distance used to turn the distance
    /// covered into a 0..1 fraction.
    /// </summary>
    Vector3 _scrollendMarker;
    float _scrollStartTime;
    float _scrollJourneyLength;
    /// <summary>
    /// Chooses the parallax axis in Update: HORIZON calls StartScroll, and any other value calls
    /// StartScrollY.
    /// </summary>
    ESCROLLDIRECTION _eSCROLLDIRECTION;
    EENVIROMENTFX ENVIROMENTFX_STATE;
    int TALKINDEX;
    GameObject _bDUiItem;//ドロップアイテム
    public GameObject FadePrefab;

    GameObject _bUienemyStausDetail;//バトル内右上HP表示
    GameObject _bUIActionOrderList;//行動順
    BattleCameraManager _battleCamera;
    [SerializeField]
    GameObject BcharPrefab = null;
    SaveData _saveData;
    GameManager _gameManager;
    /// <summary>
    /// キャラマスター
    /// </summary>
    CHAR.CharaMaster _charaMaster;
    /// <summary>
    /// 敵マスター
    /// </summary>
    ENEMY.EnemyMaster _enemyMaster;
    /// <summary>
    /// カットシーンマスター
    /// </summary>
    CUT.CutSceneMaster _cutSceneMaster;
    /// <summary>
    /// カットシーンオブジェクトマスター
    /// </summary>
    CUTOBJ.CutObjMaster _cutObjMaster;
    /// <summary>
    /// カットシーンFXマスター
    /// </summary>
    CUTFX.CutFxMaster _cutFxMaster;
    /// <summary>
    /// 魔法マスター
    /// </summary>
    MAGIC.MagicMaster _magicMaster;
    /// <summary>
    /// アイテムマスター
    /// </summary>
    ITEM.ItemMaster _itemMaster;
    /// <summary>
    /// アクセサリーマスター
    /// </summary>
    AMULET.AmuletMaster _amuletMaster;
    /// <summary>
    /// ラクリママスター
    /// </summary>
    LA.LacrimaMaster _lacrimaMaster;
    /// <summary>
    /// 各種変数マスター
    /// </summary>
    SYS.SystemVariableMaster _systemVariableMaster;
    /// <summary>
    /// バトル戦闘中システム関連
    /// </summary>
    SYS.BattleManagerVariable _battleManagerVariable;
    private SYS.ScreenCutVariable _screenCutVariable;
    int _battleCutCount = 0; // バトルカット実行時のバトルカウント 0=オープニングカット 1:一ターン目 2~3回に1回
    /// <summary>
    /// プレイヤーキャラのデータ群
    /// </summary>
    List<CHAR.CharaData> _playerDatas;
    GameObject _SpecialFadefx;
    GameObject _NomalFadeUp;
    GameObject _NomalFadeDown;
    [SerializeField]
    GameObject DTARGETFXprefab;
    /// <summary>
    /// Instance of DTARGETFXprefab. AwakeCutSubInit destroys it, together with Fukidashi, before a
    /// sub event's behaviors run.
    /// </summary>
    GameObject DTARGETFX;
    GameObject Fukidashi; 
    public GameObject ShadowPrefab;
    GameObject _messageWindow;
    private GameObject _bDUISystemMessage;
    private BDUISystemMessage _systemMessage;
    [SerializeField]
    private GameObject _messageBattleinfoPrefab;
    GameObject _messageBattleinfo;
    [SerializeField]
    private GameObject _messageBattleActionEnemyPrefab;
    GameObject _messageBattleActionEnemy;
    /// <summary>
    /// Working copy of the current cut. AwakeCutScene copies the header fields from the master
    /// entry and fills BEHAVIORs with clones, and NextBehavior walks that list with BehaviorIndex.
    /// </summary>
    CutScene CUTDATA;

    GameObject _buttonOption;
    private bool MINIMALFLG;
    /// <summary>
    /// Sub event cut built by AwakeCutSubEvent from cloned behaviors; StartCutSub plays it using
    /// SubBehaviorIndex rather than BehaviorIndex.
    /// </summary>
    public CutScene CUTDATASUB;
    int SubBehaviorIndex;
    private int SUDDENGATE_LV;//未使用
    private AUDIO.EBGM DUNGEONBGMBK;
    private float ADJUSTPOSY;
    private Vector3 BKCUTDCHARA_POS;
    private Quaternion BKCUTDCHARA_ROTATE;
    GameObject _activeFukidashi;
    string ReadyMotion;
    ShopData _shopData;
    /// <summary>
    /// Input given to Initialized. It supplies the cut ID, the master type, the shop data and the
    /// resume flag, and that flag is checked again in AwakeCutScene, StartCutSub and NextBehavior.
    /// </summary>
    private CutSceneManager_in _cutSceneManager_In;
    [SerializeField]
    private GameObject _CreditUIPrefab;
    [SerializeField]
    private GameObject _EndCreditUIPrefab;
    GameObject _CreditUI;
    [SerializeField]
    private GameObject _ComicFramePrefab;
    private GameObject _ComicFrame;
    [SerializeField]
    private GameObject _StoryUIPrefab;
    private GameObject _StoryUI;
    /// <summary>
    /// スキップはOKならカット全部ブレイクする
    /// </summary>
    bool _skipFLG;
    bool _eventActionSE_MuteFLG;
    bool _storyUI;
    /// <summary>
    /// When the current cut is ENDING and this is true, WaitBehavior does not advance after its
    /// delay.
    /// </summary>
    bool _endMSG;
    GameObject _holdshortcht;
    [SerializeField]
    private List<EUIOBJ> ShopAccseceUIOBJs;
    [SerializeField]
    private GameObject _halfBlackPanel;
    [SerializeField]
    private GameObject _blackPanel;
    [SerializeField]
    private GameObject _loadPanel;
    [SerializeField]
    private GameObject _loadText;
    [SerializeField]
    private GameObject _cutInTextPrefab;
    [SerializeField]
    private GameObject _textQATitle;
    [SerializeField]
    private GameObject _qaFadePanel;
    /// <summary>
    /// カット演出正常修復
    /// </summary>
    CutScrreenSave _cutScrreenSave;
    /// <summary>
    /// 下層の始まりのカットを初見の場合、スキップは出来ないようにする。
    /// </summary>
    bool _abyssTalkSkipFlg;
    [SerializeField]
    GameObject _buttonCutSceneShop;
    /// <summary>
    /// 購入・つなげる 購入のみ
    /// </summary>
    [SerializeField]
    GameObject _ShopButtonPos1;//購入ボタン場所・購入とアップグレードボタン場所
    [SerializeField]
    GameObject _ShopButtonPos2;
    /// <summary>
    /// 購入・つなげる・つたえる
    /// </summary>
    [SerializeField]
    GameObject _ShopButtonPos3;
    [SerializeField]
    GameObject _ShopButtonPos4;
    [SerializeField]
    GameObject _ShopButtonPos5;
    [SerializeField]
    GameObject _ShopButtonPos6;
    
    [SerializeField]
    GameObject _shopTextPrefab;
    GameObject _shopText;
    SaleData _selectSale;
    BDUILacrimaManager _bDUILacrimaManager;
    [SerializeField]
    private List<EUIOBJ> _accseceDetailScreenUIOBJs;
    GameObject _bDUINavigate;
    GameObject _bDUIMenu;

    GameObject _escapeNaviTarget;
    GameObject _upgradeShortcut;

    private void AddEventListenerOnButton(GameObject game, System.Action<PointerEventData> action)
    {
        // An existing EventTrigger is destroyed first, so handlers registered by an earlier call
        // are not kept alongside the new one.
        if (game.GetComponent<EventTrigger>() != null)
        {
            Destroy(game.GetComponent<EventTrigger>());
        }
        game.AddComponent<EventTrigger>().AddPointerClickListener(action);
    }
    /// <summary>
    /// タッチボタン処理
    /// </summary>
    /// <param name="charaData"></param>
    public void OnTouchGlow(CharaData charaData)
    {
        // These public entry points log the call and hand it on to the matching Touch method.
        Debug.Log("==> Call OnTouchGlow");
        TouchGlow(charaData);
    }
    /// <summary>
    /// 次へ進むボタンのタッチ
    /// </summary>
    public void onTouchNextBehavior()
    {
        Debug.Log("==> Call onTouchNextBehavior");
        TouchNextBehavior();
    }
    /// <summary>
    /// QAボタンのタッチ
    /// </summary>
    public void onTouchQAButton(CutButtonData cutButtonData)
    {
        // Removes any description board still open before the QA choice is processed.
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
        Debug.Log("==> Call onQAButton");
        TouchQAButton(cutButtonData);
    }
    /// <summary>
    /// 期待値調整付きButtonタッチ
    /// </summary>
    /// <param name="cutTimingButtonData"></param>
    public void onTouchTimingButton(TimingButtonData cutTimingButtonData,GameObject button)
    {
        Debug.Log("==> Call onTimingButton");
        TouchTimingButton(cutTimingButtonData, button);
    }
    /// <summary>
    /// ショップカット時のタッチ時
    /// </summary>
    public void onTouchShop(GameObject obj)
    {
        Debug.Log("==> Call onTouchShop");
        TouchShop(obj);
    }
    /// <summary>
    /// ショップカット時の購入をタッチ
    /// </summary>
    public void onTouchBuy()
    {
        Debug.Log("==> Call onTouchShop");
        TouchBuy(false);
    }

    /// <summary>
    /// ダイアログのマスターデータ抽出→セット→表示
    /// </summary>
    private void AddEventListenerOnDialog(string dialogMsg)
    {
        // Shows the message with empty extra strings and both boolean options off, then attaches
        // OK and Cancel handlers; both handlers only log and hide DialogContainer.
        SingletonMonoBehaviour<DialogContainerManager>.Ins.Msg(dialogMsg, "", "", false, false);
        SingletonMonoBehaviour<DialogContainerManager>.Ins.GetEventListenerOK().AddPointerClickListener(_ =>
        {
            OnDialogOK();
        });
        SingletonMonoBehaviour<DialogContainerManager>.Ins.GetEventListenerCancel().AddPointerClickListener(_ =>
        {
            OnDialogCancel();
        });
        // The container is made visible last, after its handlers are in place.
        _gameManager.DialogContainer.SetActive(true);
    }
    public void OnDialogOK()
    {
        _gameManager.DialogContainer.SetActive(false);
        Debug.Log("==> Call OnDialogOK");
    }
    public void OnDialogCancel()
    {
        Debug.Log("==> Call OnDialogCancel");
        _gameManager.DialogContainer.SetActive(false);
    }
    /// <summary>
    /// 起動
    /// </summary>
    public void Initialized(CutSceneManager_in cutSceneManager_In)
    {
        // Order matters here: the references and the cut master chosen below must be set before
        // AwakeCutScene, at the end, reads _cutSceneMaster and _saveData.
        SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
        Debug.Log("PlayCut CutID" + cutSceneManager_In.eCUTID1);
        _cutSceneManager_In = cutSceneManager_In;
        _shopData = cutSceneManager_In.ShopData;
        _gameManager = SingletonMonoBehaviour<GameManager>.Ins;
        if (GameManager.Ins.GetScreenBattle() == null)//バトル時はカメラ処理はとじておく
        {
            SingletonMonoBehaviour<BattleCameraManager>.Ins.InitFocasCameraObject(_resetCameraObject, _panCameraTargetR, _panCameraTargetL);
            LightEnable(false);//バトル以外はだめ
        }

        _SpecialFadefx = GameObject.Find("FxSpecialFade");
        _NomalFadeUp = GameObject.Find("ImageNomalFadeUp");
        _NomalFadeDown = GameObject.Find("ImageNomalFadeUp");

        _screenBDUI = _gameManager.GetScreenBDUI();
        // BDUI references are fetched only when the BDUI screen exists; otherwise these fields
        // keep whatever value they already had.
        if (_screenBDUI != null)
        {
            _bUienemyStausDetail = GameObject.Find("BDUIEnemyStausDetail");
            _bDUIManager = SingletonMonoBehaviour<BDUIManager>.Ins;
            _bDUiItem = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.ITEM);
            _bDUIMessageLeftCanvas = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LEFT_MESSAGE);
            _bDUIMessageBattleInfoCanvas = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.RIGHT_MESSAGE);
            _bDUISystemMessage = _bDUIManager.GetUIObject(EUIOBJ.SYSTEMMESSAGE);
            _systemMessage = _bDUISystemMessage.GetComponent<BDUISystemMessage>();
            _bDUIMenu = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.MENU);
        }
        _charaMaster = _gameManager.charaMaster;
        _enemyMaster = _gameManager.enemyMaster;
        _cutObjMaster = _gameManager.cutObjMaster;
        _cutFxMaster = _gameManager.cutFxMaster;
        _systemVariableMaster = _gameManager.systemVariableMaster;
        _itemMaster = _gameManager.itemMaster;
        _lacrimaMaster = _gameManager.lacrimaMaster;
        _amuletMaster = _gameManager.amuletMaster;
        _battleManagerVariable = _gameManager.systemVariableMaster.ScreenBattle.battleManagerVariable;
        _screenCutVariable = _gameManager.systemVariableMaster.ScreenCut;
        _battleCutCount = 0;
        // Selects the master that AwakeCutScene searches by ID; a master type with no case here
        // leaves _cutSceneMaster unchanged.
        switch (_cutSceneManager_In.cUT_MASTER_TYPE)
        {
            case CUT_MASTER_TYPE.NOMAL:
                _cutSceneMaster = SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster;
                break;
            case CUT_MASTER_TYPE.LABI:
                _cutSceneMaster = SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_Labi;
                break;
            case CUT_MASTER_TYPE.TUTORIAL:
                _cutSceneMaster = SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_Tutorial;
                break;
            case CUT_MASTER_TYPE.CUTID_Var1_1:
                _cutSceneMaster = SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_ver_1_1;
                break;
            case CUT_MASTER_TYPE.TITLE:
                _cutSceneMaster = SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_Title;
                break;
        }
        _saveData = _gameManager.GetSaveData();
        _battleCamera = SingletonMonoBehaviour<BattleCameraManager>.Ins;
        _cutTitle.SetActive(false);
        _gameManager.DialogContainer.transform.localScale = new Vector3(1, 1f);
        if (cutSceneManager_In.eCUTID1 != ECUTID.TITLECUT
            && !_cutSceneManager_In.ResumeFlg
            && _cutSceneManager_In.cUT_MASTER_TYPE != CUT_MASTER_TYPE.TUTORIAL)
        {
            StartFade(FadeManager.EFADETYPE.BATTLEIN, false, 0.2f, false);//明かるくしていく
        }
        if (GameManager.Ins.GetScreenBattle() == null)
        {
            _battleCamera.ReSetCamera();
            _battleCamera.CameraInit();
            _battleCamera.CameraResetforce();
        }
        HiddenBDUI();
        // The event button advances through TouchNextBehavior, which plays the select sound and
        // clears BehaviorWait before calling NextBehavior.
        GetButton(_buttonEvent).RemoveAllAndAddListener(() =>
        {
            TouchNextBehavior();
        });
        if (cutSceneManager_In.eCUTID1 == ECUTID.TITLECUT)
        {
            // For the title cut, the whole canvas group stops taking input.
            gameObject.GetComponent<CanvasGroup>().interactable=false;
        }
        AwakeCutScene(cutSceneManager_In.eCUTID1);
    }

    void Update()
    {
        // Elapsed time multiplied by _scrollSpeed gives the distance covered, and dividing that by
        // the journey length gives the Lerp fraction. Example: speed 2, length 10 and 2.5 seconds
        // in gives 5 / 10 = 0.5, the midpoint. Vector3.Lerp clamps the fraction at 1, so the
        // object stays at the end marker for as long as _scrollFlg remains true.
        if (_scrollFlg == true)
        {
            float distCovered = (Time.time - _scrollStartTime) * _scrollSpeed;
            float fractionOfJourney = distCovered / _scrollJourneyLength;
            _scrollObject.transform.position = Vector3.Lerp(_scrollstartMarker, _scrollendMarker, fractionOfJourney);
            // The world position is set above, but the parallax background is driven from the
            // resulting local position.
            if (_eSCROLLDIRECTION == ESCROLLDIRECTION.HORIZON)
            {
                _scrollBackPanel.GetComponent<ParallaxBackgroundManager>().StartScroll(_scrollObject.transform.localPosition);
            }
            else
            {
                _scrollBackPanel.GetComponent<ParallaxBackgroundManager>().StartScrollY(_scrollObject.transform.localPosition);
            }
        }
    }
    /// <summary>
    /// カット管理
    /// </summary>

    public void AwakeCutScene(ECUTID eCATID)
    {
        // Each cut starts with a new save state and a UI reset: the cut UI group moves under the
        // sub canvas, and the action and shop buttons start hidden.
        _cutScrreenSave = new CutScrreenSave();
        _storyUI = false;
        GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        _cutUiObjectGroup.transform.SetParent(_gameManager._canvasSub.transform);
        _buttonClose.SetActive(false);
        _buttonOK.SetActive(false);
        _buttonGlow.SetActive(false);
        _buttonRest.SetActive(false);
        _buttonShopBuy.SetActive(false);//ショップカットのボタン購入
        _buttonShopUpgrade.SetActive(false);//ショップボタン武器強化
        _buttonShopClose.SetActive(false);//ショップキャンセル
        _loadPanel.SetActive(false);
        //全てのカットを表現する登録orbehavior も構成するオブジェクト
        CUTDATA = new CutScene();
        // List.Find returns null when no entry has this ID, and the next line then throws.
        CutScene backDATA_ = _cutSceneMaster.CSs.Find(obj => obj.ID == eCATID);
        // Only the header fields are copied here. Behaviors are added through CutMake, so the
        // working list holds the objects returned by Clone rather than the master's own.
        CUTDATA.ID = backDATA_.ID;
        CUTDATA.NAME = backDATA_.NAME;
        CUTDATA.CHAINCID = backDATA_.CHAINCID;
        CUTDATA.eADDRES = backDATA_.eADDRES;
        CUTDATA.ONCE = backDATA_.ONCE;
        CUTDATA.CINEMATIC = backDATA_.CINEMATIC;
        CUTDATA.SKIP_OK = backDATA_.SKIP_OK;
        CUTDATA.TALKZOOM = backDATA_.TALKZOOM;
        CUTDATA.ONLY_CHARID = backDATA_.ONLY_CHARID;
        // On resume, each saved ResumeCutID is spliced into the cut. The loop scans behaviors in
        // order, and at each LAST_TALK, EVENT_TIMING or END_TALK it inserts clones of the next
        // saved cut's behaviors directly after that behavior, then moves on to the next saved ID.
        // Example: [A, LAST_TALK, B] with one saved cut [X, Y] becomes [A, LAST_TALK, X, Y, B].
        if (_cutSceneManager_In.ResumeFlg)
        {
            CutMake(eCATID);
            int backCNt = 0;
            int backIndex = 0;
            Debug.Log("===ResumeCutIDs" + _saveData.currentDungeon.cutScrreenSave.ResumeCutIDs.Count);
            while (_saveData.currentDungeon.cutScrreenSave.ResumeCutIDs.Count > backCNt)
            {
                var behavior_ = CUTDATA.BEHAVIORs[backIndex];
                //カット挿入処理に外部カットを追加するやつ
                if (behavior_.TYPE is EBHAVIORTYPE.LAST_TALK
                || behavior_.TYPE is EBHAVIORTYPE.EVENT_TIMING
                || behavior_.TYPE is EBHAVIORTYPE.END_TALK)
                {
                    Debug.Log("===" + behavior_.TYPE + "が見つかりました。");
                    // ty ends as 1, so insertion starts one slot after the matching behavior and
                    // keeps that behavior in front of the inserted ones.
                    int ty = 0;
                    ty = 1;

                    //External	String	なら外部カット（もしくはバッドエンド）をInsert		<String説明>
                    Debug.Log("===" + _saveData.currentDungeon.cutScrreenSave.ResumeCutIDs[backCNt] + "を追加します");
                    //外部カット（もしくは末尾カット）
                    ECUTID cutType = _saveData.currentDungeon.cutScrreenSave.ResumeCutIDs[backCNt];
                    //GatherCutインサートで行く
                    int backIndex2 = backIndex;
                    foreach (Behavior intersion in _cutSceneMaster.CSs.Find(obj => obj.ID == cutType).BEHAVIORs)
                    {
                        Behavior backbehavior_ = intersion.Clone();
                        // Add is used only when backIndex2 lies beyond the end of the list;
                        // otherwise each clone is inserted at backIndex2 + 1, and backIndex2 rises
                        // per behavior so the inserted ones keep their original order.
                        if (CUTDATA.BEHAVIORs.Count < backIndex2)
                        {
                            CUTDATA.BEHAVIORs.Add(backbehavior_);
                            Debug.Log("===Add" + backbehavior_.TYPE + "を追加します" );
                        }
                        else
                        {
                            Debug.Log("===Insert" + backbehavior_.TYPE + "を追加します");
                            CUTDATA.BEHAVIORs.Insert(backIndex2 + ty, backbehavior_);
                        }
                        backIndex2++;
                    }
                    backCNt++;
                }
                // backIndex advances past every behavior, including the ones just inserted, so
                // those are scanned as well.
                backIndex++;
            }
        }
        else
        {
            CutMake(eCATID);
        }
        BehaviorWait = false;
        // With MobileShootingFLG set, particles only play, and other objects are activated with a
        // ready trigger only while a sub event is running (CUTSUB_FLG). Without it, every object
        // is activated, and particles also play.
        OBJLISTs.ForEach(obj => 
        {
            if (MobileShootingFLG)
            {
                if (obj.OBJTYPE == EOBJTYPE.PARTICLE)
                {
                    obj.OBJ.GetComponent<ParticleSystem>().Play();
                }
                else
                {
                    //登場演出のあるオブジェクト トルッペだけ
                    if (CUTSUB_FLG)
                    {
                        if (obj.OBJ != null) obj.OBJ.SetActive(true);
                        if (obj.SHADOW != null) obj.SHADOW.SetActive(true);
                        if(null!=obj.OBJ.GetComponent<Animator>()) obj.OBJ.GetComponent<Animator>().SetTrigger("ready");
                    }
                }
            }
            else
            {
                obj.OBJ.SetActive(true);
                if (obj.OBJTYPE == EOBJTYPE.PARTICLE)
                {
                    obj.OBJ.GetComponent<ParticleSystem>().Play();
                }
            }  
        });
        // Shadows in C_SHADOWs are activated in either case, skipping null entries.
        C_SHADOWs.ForEach(s =>{ 
            if(null!=s)s.SetActive(true);
        });

        // Cleared only after the object pass above has read it, so the shooting branch applies to
        // this setup pass only.
        MobileShootingFLG = false;//シューティングも抜ける
        _skipFLG = false;
        // Shortcuts from the previous cut are cleared before this one starts.
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        if (CUTDATA.SKIP_OK)
        {
            _buttonNextCut_C.SetCallback(() =>
            {
                TouchSkip();
            });
        }
        // Playback starts here only when BehaviorIndex is 0; with any other value the cut is set
        // up and advancing is left to a later NextBehavior call.
        if (BehaviorIndex == 0)
        {
            if (CUTDATA.CINEMATIC)
            {
                SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(true);
            }
            
            NextBehavior();
        }
    }
    void CutMake(ECUTID eCUTID)
    {
        // Appends clones of the master cut's behaviors to CUTDATA without clearing the list, which
        // is why AwakeCutScene calls it right after creating a new CutScene.
        foreach (Behavior behavior in _cutSceneMaster.CSs.Find(obj => obj.ID == eCUTID).BEHAVIORs)
        {
            Behavior backup = behavior.Clone();
            CUTDATA.BEHAVIORs.Add(backup);
        }
    }
    public void AwakeCutSubEvent(ECUTID cutid)
    {
        // ECUTID.NONE means there is no sub event, so nothing is built or started.
        if (cutid != ECUTID.NONE)
        {
            CUTDATASUB = new CutScene();
            CUTDATASUB.ID = cutid;
            foreach (Behavior behavior in _cutSceneMaster.CSs.Find(obj => obj.ID == cutid).BEHAVIORs)
            {
                Behavior backup = behavior.Clone();
                CUTDATASUB.BEHAVIORs.Add(backup);
            }
            SubBehaviorIndex = 0;
            CUTSUB_FLG = true;//カット中のイベントのみで待ちたいフラグ
            StartCoroutine(AwakeCutSubInit(0.0f));
        }
    }
    public IEnumerator AwakeCutSubInit(float wait = 0f)
    {
        // Removes the target FX and the speech bubble left by the main cut, then waits before the
        // sub event plays.
        Destroy(DTARGETFX);
        Destroy(Fukidashi);
        yield return new WaitForSeconds(wait);
        StartCutSub();
    }
    public void StartCutSub()
    {
        bool _backbreak = false;
        // Plays every sub behavior in one pass without stopping on BehaviorWait. The foreach only
        // counts iterations, while SubBehaviorIndex, reset to 0 by AwakeCutSubEvent, selects the
        // behavior. Resume mode calls ResumePlayCut instead of PlayCut.
        foreach (Behavior behavior in CUTDATASUB.BEHAVIORs)
        {
            if (!_backbreak)
            {
                if (_cutSceneManager_In.ResumeFlg)
                {
                    ResumePlayCut(CUTDATASUB.BEHAVIORs[SubBehaviorIndex]);
                }
                else
                {
                    PlayCut(CUTDATASUB.BEHAVIORs[SubBehaviorIndex]);
                }
                SubBehaviorIndex++;
            }
        }
    }
    public IEnumerator WaitBehavior(float wait = 1.0f)
    {
        // While the delay runs, BehaviorWait is true, which makes NextBehavior stop after the
        // current behavior; once the delay ends, playback continues on its own.
        BehaviorWait = true;
        yield return new WaitForSeconds(wait);
        BehaviorWait = false;
        if (CUTDATA.ID != ECUTID.ENDING) NextBehavior();
        else if (CUTDATA.ID == ECUTID.ENDING && !_endMSG) NextBehavior();
    }

    public IEnumerator WaitNextButtonLock(float wait = 1.0f)
    {
        yield return new WaitForSeconds(wait);
    }

    /// <summary>
    /// スキップまわり
    /// </summary>
    public void TouchSkip()
    {
        // Input is blocked, and the black panel is raised to sorting order 80 before the remaining
        // behaviors run.
        gameObject.GetComponent<CanvasGroup>().interactable = false;
        _blackPanel.GetComponent<SpriteRenderer>().sortingOrder = 80;
        SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(false);

        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true);
        _battleCamera.CameraSkip();
        BehaviorWait = false;
        // With _skipFLG set, NextBehavior no longer breaks on BehaviorWait, so this single call
        // plays every remaining behavior in order.
        _skipFLG = true;
        NextBehavior();
    }

    /// <summary>
    /// 次へ ずっとキーを押しても良いメソッド版
    /// </summary>
    public void TouchNextBehavior()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true);
        // Clearing BehaviorWait first lets the NextBehavior loop continue past a wait that was
        // still pending.
        BehaviorWait = false;
        NextBehavior();
        
    }
    public IEnumerator CowaitTalk()
    {
        // talkwait stays false for 0.25 seconds, then becomes true.
        talkwait = false;
        yield return new WaitForSeconds(0.25f);
        talkwait = true;
    }
    //次のカット
    public void NextBehavior()
    {
        Debug.Log("$=> Call NextBehavior");
        // The current talk is closed and the event button hidden before the next behavior plays.
        EndTalk(); 
        _buttonEvent.SetActive(false);
        // Plays behaviors from BehaviorIndex onward. It stops after a behavior that sets
        // BehaviorWait (unless skipping) or at the end of the list, and BehaviorIndex is kept so
        // the next call continues from there. Example: with 5 behaviors where the third sets
        // BehaviorWait, one call plays indices 0 to 2, and the next call starts at 3.
        while (CUTDATA.BEHAVIORs.Count > BehaviorIndex)
        {
            if (_cutSceneManager_In.ResumeFlg)
            {
                // In resume mode, the loading panel is shown with localized text and ResumePlayCut
                // replaces PlayCut.
                _loadPanel.SetActive(true);
                _loadText.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RESUME_NOWLOADING);
                ResumePlayCut(CUTDATA.BEHAVIORs[BehaviorIndex]);
            }
            else
            {
                PlayCut(CUTDATA.BEHAVIORs[BehaviorIndex]);
            }
            BehaviorIndex++;
            //break地点を作り、次の呼び出しに引き継ぐ
            if (CUTDATA.BEHAVIORs.Count <= BehaviorIndex || (BehaviorWait && !_skipFLG))
            {
                break;
            }
        }
    }

    void SetDungeonSelectCut()
    { 
        var fWork = _cutSceneManager_In.cutInData.DungeonSelectIF.EnableDungeonSelect;

    }

    /// <summary>
    /// シーン終了.たまに2回カットが再起動するのでビヘイバー能力がクリアできるように
    /// </summary>
    protected void SkipTerminate()
    {
        // CUTNOW is cleared before Terminate starts, and all three arguments to Terminate are
        // false.
        CUTNOW = false;
        StartCoroutine(Terminate(false,false,false));
    }

    public void NextTalk()
    {
        // Only advances the talk counter; nothing else reads or resets it here.
        TALKINDEX++;
    }

    public IEnumerator CutIn(GameObject C)
    {
        // The cut-in instance is parented to the mask window and draws with its own Canvas sorting
        // through overrideSorting. It starts at local position (2000, 400) and is destroyed after
        // 3 seconds.
        GameObject CI = Instantiate<GameObject>(CUTIN);
        CI.transform.SetParent(_maskWindow.transform);
        CI.transform.GetComponent<Canvas>().overrideSorting = true;
        CI.transform.localPosition = new Vector3(2000, 400f);
        yield return new WaitForSeconds(3);
        Destroy(CI);
    }


}
