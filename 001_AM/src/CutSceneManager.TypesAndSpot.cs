/*
 * Runs tutorial talk and spotlight steps inside a cut scene, and later tears the tutorial down and
 * returns to the battle or dungeon screen underneath. StartTutorialTalk builds a localized balloon
 * for CinematicUiManager and then waits on a button coroutine. TerminateTutorial undoes that state
 * in a fixed order, and the shared _disposables set collects the subscriptions it ends. The file
 * also holds the cut scene's parameter classes, a shadow component that sizes itself once in Init
 * and then follows its character every frame, and the button and text components of the cut-scene
 * shop.
 */
using CUT;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GUILD;
using System.Data.SqlTypes;
using TMPro;
using CINEMA;
using COMDATA;
using CHAR;
using CAM;
using AUDIO;
using DS;
using UniRx;
using DG.Tweening;
public partial class CutSceneManager : MonoBehaviour
{
    /// <summary>
    /// Pairs a sequence number with a spot object and the arrow object that belongs to it.
    /// </summary>
    public class SpotObject
    {
        public int SEQ;
        public GameObject SpotOBJ;
        public GameObject ArrowOBJ;
    }

    #region TUTORIAL
    /// <summary>
    /// Works in order: leave tutorial and cinematic mode, destroy the cut UI group, end the
    /// subscriptions, give screen control back, rebuild the UI of the screen underneath, and close
    /// the cut screen last.
    /// </summary>
    private void TerminateTutorial()
    {
        Debug.Log("==> Call TerminateTutorial");
        CinematicUiManager.Ins.TerminateTutorialMode();
        CinematicUiManager.Ins.SetChinematic(false);
        if (_cutUiObjectGroup != null)
            Destroy(_cutUiObjectGroup);
        // Disposes each subscription gathered in _disposables so none of them keeps running after
        // the UI is rebuilt.
        foreach (IDisposable item in _disposables)
        {
            item.Dispose();
        }

        GameManager.Ins.FoceScreenControl_Main_Sub(true);
        // Checks the second-to-last screen in CURRENT_SCREENs, so the list needs at least two
        // entries. For example, with three entries index 1 is checked, and BATTLE there restores
        // the battle UI.
        if (GameManager.Ins.CURRENT_SCREENs[(GameManager.Ins.CURRENT_SCREENs.Count - 2)] == COMDATA.ESCREEN.BATTLE)
        {
            BDUIManager.Ins.SetBDUIBattleScreen();
        }
        else
        {
            // Any screen other than battle is treated as the dungeon: room navigation is set again
            // before the dungeon UI is built for the saved quest ID.
            DUNGEON.DungeonManager.Ins.SetCurrentRoomNavigate();
            SaveData save = GameManager.Ins.GetSaveData();
            BDUIManager.Ins.SetBDUIDungeonScreen(save.currentDungeon.qUESTID);
        }
        GameManager.Ins.CloseCutScreen();
    }
    /// <summary>
    /// Acts only when a battle screen exists and its BattleManager is in command input. A true flag
    /// toggles the indicator through UtilityManager, and the default false turns the custom
    /// indicator off.
    /// </summary>
    void SwitchCommandCustomIndicator(bool flg = false)
    {
        if (GameManager.Ins.GetScreenBattle() == null)
            return;
        if (!GameManager.Ins.GetScreenBattle().GetComponent<BattleManager>().IsCommand())
            return;
        if (flg) UtilityManager.Ins.SwitchIndicator();
        else GameManager.Ins.GetScreenBattle().GetComponent<BattleManager>().CustomIndicatorOff();
    }
    /// <summary>
    /// Hides the command indicator, looks up and formats the line, fills a talk view with the
    /// balloon, face and name, shows it, and then starts the button wait.
    /// </summary>
    public void StartTutorialTalk(Tutorial_Talk tutorial_Talk)
    {
        SwitchCommandCustomIndicator();
        Debug.Log("==> Call StartTutorialTalk");
        CinematicUiManager.Ins.SetChinematic(true);
        // The string key joins the eCUTTALK name and the CHARAID with an underscore, so an
        // eCUTTALK named A with CHARAID 3 looks up "A_3".
        string msg = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, tutorial_Talk.eCUTTALK.ToString() + "_" + tutorial_Talk.CHARAID);
        // If a main character exists, the message is used as a format string with CHARA_NAME set
        // to that character's localized name. Without one, the raw text is shown.
        if (_saveData.GetMainCharaData() != null) {
            StringConv sc = new StringConv();
            sc.format = msg;
            sc.CHARA_NAME = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, _saveData.GetMainCharaData().PlayerData.eCHARAID.ToString());
            msg = UtilityManager.Ins.StringFormattingConv(sc);
        }
        CinematicUiManager.CinematicTalkViewData data = new CinematicUiManager.CinematicTalkViewData()
        {
            TALKMSG = msg,
            DURATION = tutorial_Talk.FUKIDASHI_DURATION,
            FACETYPE = tutorial_Talk.FACETYPE,
            PANEL_FLG = tutorial_Talk.PANEL_FLG,
            TALK_BG = tutorial_Talk.TALK_BG,
        };
        // A flipped balloon sits on the left and an unflipped one on the right.
        if (tutorial_Talk.FUKIDASHI_FLIP)
        {
            data.POS = CINEMA_TALKPOS.LEFT;
        }
        else
        {
            data.POS = CINEMA_TALKPOS.RIGHT;
        }
        // GetCharaID must map to a chara present in charaMaster, because Find returns null for no
        // match and reading IMGFACE would then throw.
        var charaImg = GameManager.Ins.charaMaster.Charas.Find(ch => ch.ID == GetCharaID(tutorial_Talk.CHARAID)).IMGFACE;
        data.IMAGE = charaImg;
        data.NAME = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, GetCharaID(tutorial_Talk.CHARAID).ToString());
        CinematicUiManager.Ins.SetTalk(data);
        // The button wait runs as a coroutine, so this method returns at once while the talk stays
        // on screen.
        StartCoroutine(Wait_buttonEvent(true, tutorial_Talk.SHORTCUT_CLEAR));
    }
    /// <summary>
    /// With PREV_HIDE set, the current spot is hidden before the new one is shown. The Behavior is
    /// passed by ref so UtilityManager can change the caller's value.
    /// </summary>
    void ShowSpot(Tutorial_SpotShow tutorial_SpotShow, ref Behavior b)
    {
        if (tutorial_SpotShow.PREV_HIDE) HideSpot(0);
        UtilityManager.Ins.ShowSpot(tutorial_SpotShow, ref b);
    }
    /// <summary>
    /// Forwards to UtilityManager with index 0 whatever seq holds.
    /// </summary>
    void HideSpot(int seq)
    {
        UtilityManager.Ins.HideSpot(0);
    }
    bool talkwait = true;
    #endregion

    #region BATTLE
    Vector3 _scrollstartMarker = new Vector3(0, 0);
    readonly float _scrollMoveLength = 2000f;
    List<GameObject> _qaButtnList = new List<GameObject>();
    List<GameObject> _timingButtnList = new List<GameObject>();

    /// <summary>
    /// Party battle character objects, created empty so that callers can add to them without a null
    /// check.
    /// </summary>
    [SerializeField]
    public List<GameObject> BCHARs
    {
        get;
        set;
    } = new List<GameObject>();
    [SerializeField]
    public List<GameObject> BCHARENEMYs
    {
        get;
        set;
    } = new List<GameObject>();
    public List<TARGETLIST> LivePartySEQs = new List<TARGETLIST>();
    public List<TARGETLIST> LiveEnemySEQs = new List<TARGETLIST>();
    List<OrderList> _liveOrderSEQs = new List<OrderList>();
    /// <summary>
    /// The side being targeted. It starts on ENEMY.
    /// </summary>
    public ECHARATYPE CurrentTarget
    {
        get;
        set;
    } = ECHARATYPE.ENEMY;
    /// <summary>
    /// Readable from outside but set only inside CutSceneManager. It starts true.
    /// </summary>
    public bool BehaviorWait
    {
        get;
        private set;
    } = true;

    List<GameObject> _actionList = new List<GameObject>();
    List<CoSEQ> TOTALSEQs = new List<CoSEQ>();
    List<GameObject> C_SHADOWs = new List<GameObject>();
    List<GameObject> B_SHADOWs = new List<GameObject>();
    List<GameObject> _actionMessages= new List<GameObject>();
    UnityEvent _unityEvent = new UnityEvent();
    COMDATA.TalkPrm _startTark_talkPrm = new COMDATA.TalkPrm();
    List<ObjList> OBJLISTs = new List<ObjList>();
    #endregion

    #region QUESTOP
    readonly Quaternion _quaternion_zero = new Quaternion(0f, 0f, 0f, 0f);
    readonly Quaternion _quaternion_X_reversal = new Quaternion(0.0f, 180.0f, 0.0f, 0.0f);
    #endregion

    #region CUTIN
    List<BDUIPickUp> _bDUIPickUps = new List<BDUIPickUp>();
    #endregion

    #region DUNGEON_SELECT
    /// <summary>
    /// Behavior type for the shortcut. It starts as NONE.
    /// </summary>
    EBHAVIORTYPE ESHORT_CUT_eBHAVIORTYPE = EBHAVIORTYPE.NONE;
    #endregion

    #region STAFFROLE
    /// <summary>
    /// UniRx subscriptions collected here are disposed by TerminateTutorial.
    /// </summary>
    CompositeDisposable _disposables = new CompositeDisposable();
    [SerializeField]
    List<GameObject> _creditObjs = new List<GameObject>();
    #endregion

    /// <summary>
    /// NORMAL_SHOPカットシーン　商品ボタンを記憶　
    /// </summary>
    List<GameObject> _buttonCutSceneShops = new List<GameObject>();

    /// <summary>
    /// CUTIN:SHOP_NORMAL職員の商品
    /// </summary>
    List<SaleData> _saleDatas = new List<SaleData>();

    List<int> ORG_BUYCS = new List<int>();
}
/// <summary>
/// A concrete subclass of the generic UnityEvent whose listeners receive a UnitEventOut.
/// </summary>
public class MyEvent : UnityEvent<UnitEventOut> { }
public class UnitEventOut
{
    //MyEventが出力する引数　汎用化してない予定(結構参照各所書いてるんで一次実装時には汎用化しない)
    public bool result;
}
#region QUESTOP
/// <summary>
/// Pairs a UI object with a saved sorting order and a saved active flag.
/// </summary>
public class BDUIPickUp
{
    public GameObject UIOBJ;
    public int bk_OrderinLayer;
    public bool bk_ActiveFlg;
}
#endregion
#region QUESTOP
/// <summary>
/// Parameter bag for starting a cut scene. Its list and CutInData fields are created at
/// construction, so they are never null on a new instance.
/// </summary>
public class CutSceneManager_in
{
    public CUT.ECUTID eCUTID1;
    public ShopData ShopData;
    public EnemyGroupData enemyGroupData;
    public UnityEvent EndEvent;
    public EADDRES eADDRES;
    public CutInData cutInData = new CutInData();
    public EGUILDID EGUILDID;
    public bool GUILDCUT_FLG;
    public CUT_MASTER_TYPE cUT_MASTER_TYPE;
    public AUDIO.EBGM BackUpBGM;
    public QUEST.EQUESTTYPE QUESTTYP;
    public ENEMY.EENEMYID CUT_ENEMYID;
    public List<CHAR.ECHARAID> addCharas = new List<CHAR.ECHARAID>();
    public CUT_ENDEVENT_TYPE cUT_ENDEVENT_TYPE;
    public bool ResumeFlg;
    public SYS.ECUTINTEXTTIMING eCUTINTEXTTIMING;
    public bool SkipBattleLoseResult;
    public bool BattleWaveCountFlg;
    public bool FLOORSTART_REST; //復帰時に休憩への画面遷移とカットシーンを再生するためのフラグ
}
#endregion
#region CUTIN
/// <summary>
/// カットイン時のキャラとダンジョンセレクト情報を記憶
/// </summary>
public class CutInData
{
    public ECHARAID eCHARAID;
    public DungeonSelectIF DungeonSelectIF = new DungeonSelectIF();
}
/// <summary>
/// カットイン時のダンジョンセレクト情報を記憶
/// </summary>
public class DungeonSelectIF
{
    public bool EnableDungeonSelect;
    public E_DUNGEON_FLOOR_TYPE e_DUNGEON_FLOOR;
}
#endregion

/// <summary>
/// Draws a character's shadow sprite on the UI. Init fixes its size, and Update moves it under
/// BChara every frame.
/// </summary>
public class CutSceneShadowManager : MonoBehaviour
{
    [SerializeField]
    GameObject _imgeBackGround;

    public GameObject BChara;
    public Vector3 ShadowPosOffset { get; set; } = new Vector3(0.0f, 0.0f, 0.0f);
    Vector3 _playerShadowScale = new Vector3(1.0f, 1.0f, 1.0f);
    Vector3 _playerShadowPosOffset = new Vector3(0.0f, 20.0f, 0.0f);

    bool _objFlg;
    /// <summary>
    /// The sprite stays hidden until the first Update that passes every early return turns it back
    /// on.
    /// </summary>
    void Awake()
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }
    /// <summary>
    /// In object mode only the scale is set (100 by 25 by default) and BChara is not read.
    /// Otherwise enemies are sized by their size class and players copy the character's width.
    /// </summary>
    public void Init(bool r = false, bool objflg = false, float sizeX = 100f, float sizey = 25f)
    {
        _objFlg = objflg;
        if (_objFlg)
        {
            GetComponent<RectTransform>().localScale = new Vector3(sizeX, sizey, 0.0f);

            return;
        }
        if (BChara.GetComponent<CutSceneActionManager>().charaData.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY)
        {
            switch (BChara.GetComponent<CutSceneActionManager>().charaData.enemyData.eSIZE)
            {
                case ENEMY.ESIZE.M:
                case ENEMY.ESIZE.L:
                case ENEMY.ESIZE.LL:
                case ENEMY.ESIZE.XL:
                case ENEMY.ESIZE.LAV:
                case ENEMY.ESIZE.XLL:
                    // Example: with a BChara width of 200, a ShadowWinth of 1.5 and a shadow
                    // height of 40, sizes M through XLL give 300 by 24. SS keeps its size, and
                    // sizes not listed give 320 by 20.
                    GetComponent<RectTransform>().sizeDelta = new Vector3(BChara.GetComponent<RectTransform>().sizeDelta.x * (BChara.GetComponent<CutSceneActionManager>().charaData.enemyData.ShadowWinth), GetComponent<RectTransform>().sizeDelta.y * 0.6f);
                    break;
                case ENEMY.ESIZE.OBJ:
                    GetComponent<RectTransform>().sizeDelta = new Vector3(BChara.GetComponent<RectTransform>().sizeDelta.x * (BChara.GetComponent<CutSceneActionManager>().charaData.enemyData.ShadowWinth), GetComponent<RectTransform>().sizeDelta.y * 1.6f);
                    break;
                case ENEMY.ESIZE.SS:
                    break;
                default:
                    GetComponent<RectTransform>().sizeDelta = new Vector3(BChara.GetComponent<RectTransform>().sizeDelta.x * (BChara.GetComponent<CutSceneActionManager>().charaData.enemyData.ShadowWinth) + 20, GetComponent<RectTransform>().sizeDelta.y * 0.5f);
                    break;
            }

            // The x scale also uses ShadowWinth, so a 300-wide rect with ShadowWinth 1.5 is drawn
            // 450 wide.
            GetComponent<RectTransform>().localScale = new Vector3(BChara.GetComponent<CutSceneActionManager>().charaData.enemyData.ShadowWinth, 1.0f, 0.0f);
            return;
        }
        GetComponent<RectTransform>().sizeDelta = new Vector3(BChara.GetComponent<RectTransform>().sizeDelta.x, GetComponent<RectTransform>().sizeDelta.y);
        GetComponent<RectTransform>().localScale = _playerShadowScale;
    }
    /// <summary>
    /// In object mode the position is left alone and the sprite is only re-enabled. Otherwise the
    /// shadow follows BChara's local position.
    /// </summary>
    private void Update()
    {
        //カメラセットアップ前にエラーが出るのを回避　ポジション指定しなくても影の軸が合っている
        if (_objFlg == false)
        {
            // With no character assigned, the method returns early and the sprite stays hidden.
            if (BChara == null)
            {
                return;
            }
            // For players the shadow's y is the character's bottom edge plus 20 and
            // ShadowPosOffset. While acting or dodging, cY replaces the rect's y. For example, y
            // 100 and height 80 with zero offset give 100 - 40 + 20 = 80.
            if (BChara.GetComponent<CutSceneActionManager>().charaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                //陰キャラ_プレイヤー補正
                // ローカル座標なのは基準点を固定したいが、影がUIである親を参照するから。モデルはLocal固定の子のため
                if (BChara.GetComponent<CutSceneActionManager>().ActionFlg || BChara.GetComponent<CutSceneActionManager>().ActionFlg_DODGE)
                    GetComponent<Transform>().localPosition = new Vector3(BChara.GetComponent<RectTransform>().localPosition.x + _playerShadowPosOffset.x + ShadowPosOffset.x, BChara.GetComponent<CutSceneActionManager>().cY - BChara.GetComponent<RectTransform>().sizeDelta.y / 2 + _playerShadowPosOffset.y + ShadowPosOffset.y, 0.0f);
                else
                    GetComponent<Transform>().localPosition = new Vector3(BChara.GetComponent<RectTransform>().localPosition.x + _playerShadowPosOffset.x + ShadowPosOffset.x, BChara.GetComponent<RectTransform>().localPosition.y - BChara.GetComponent<RectTransform>().sizeDelta.y / 2 + _playerShadowPosOffset.y + ShadowPosOffset.y, 0.0f);

            else
            if (BChara.GetComponent<CutSceneActionManager>().ActionFlg)
                GetComponent<Transform>().localPosition = new Vector3(BChara.GetComponent<RectTransform>().localPosition.x + BChara.GetComponent<CutSceneActionManager>().charaData.enemyData.ShadowAdjust.x + ShadowPosOffset.x, BChara.GetComponent<CutSceneActionManager>().cY - BChara.GetComponent<RectTransform>().sizeDelta.y / BChara.GetComponent<CutSceneActionManager>().charaData.enemyData.ShadowWinth + BChara.GetComponent<CutSceneActionManager>().charaData.enemyData.ShadowAdjust.y + ShadowPosOffset.y, 0.0f);
            else
                GetComponent<Transform>().localPosition = new Vector3(BChara.GetComponent<RectTransform>().localPosition.x + BChara.GetComponent<CutSceneActionManager>().charaData.enemyData.ShadowAdjust.x + ShadowPosOffset.x, BChara.GetComponent<RectTransform>().localPosition.y - BChara.GetComponent<RectTransform>().sizeDelta.y / BChara.GetComponent<CutSceneActionManager>().charaData.enemyData.ShadowWinth + BChara.GetComponent<CutSceneActionManager>().charaData.enemyData.ShadowAdjust.y + ShadowPosOffset.y, 0.0f);

            // A dead enemy's shadow is hidden, and the early return keeps the re-enable below from
            // showing it again while the enemy stays dead.
            if (BChara.GetComponent<CutSceneActionManager>().charaData.DeathFlg && BChara.GetComponent<CutSceneActionManager>().charaData.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY)
            {
                GetComponent<SpriteRenderer>().enabled = false;
                return;
            }

            if (BChara.GetComponent<CutSceneActionManager>().charaData.DeathFlg && BChara.GetComponent<CutSceneActionManager>().charaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                GetComponent<Transform>().localPosition = new Vector3(GetComponent<Transform>().localPosition.x, GetComponent<Transform>().localPosition.y);

        }
        // Turns the renderer back on, which undoes the hiding done in Awake.
        if (!GetComponent<SpriteRenderer>().enabled)
        {
            GetComponent<SpriteRenderer>().enabled = true;
        }
    }
}



/// <summary>
/// One item button in the cut-scene shop. It shows icon, cost, sale and sold-out marks from a
/// SaleData and gives feedback for buying and for a cost shortage.
/// </summary>
public class CutShopButtonManager : MonoBehaviour
{
    #region SerializeField
    [SerializeField]
    GameObject _magicCommand;
    [SerializeField]
    GameObject _textSoldOut;
    [SerializeField]
    GameObject _imageIcon;
    [SerializeField]
    GameObject _textMessage;
    [SerializeField]
    GameObject _textCost;
    [SerializeField]
    GameObject _imageCost;
    [SerializeField]
    GameObject _textNum;
    [SerializeField]
    GameObject _imageCheck;
    [SerializeField]
    Image _imageFace;
    [SerializeField]
    GameObject _textSale;
    [SerializeField]
    GameObject _pointer;
    #endregion

    SaveData _saveData;
    CHAR.CharaData _charaData;
    GameManager _gameManager;
    SYS.SystemVariableMaster _systemVariable;
    public SaleData CurrentSaleData;
    #region MonoBehaviour
    /// <summary>
    /// Finds the object named GameManager and caches its save data and system variables. Initialize
    /// and the color methods rely on these being set.
    /// </summary>
    public void Awake()
    {
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        _saveData = _gameManager.GetSaveData();
        _systemVariable = _gameManager.systemVariableMaster;
    }
    #endregion
    #region PUBLIC
    /// <summary>
    /// Hides every part first and then turns on only what this item uses, so reusing a button for
    /// another SaleData leaves no stale marks.
    /// </summary>
    public void Initialize(SaleData saleData)
    {
        _imageFace.enabled = false;
        CurrentSaleData = saleData;
        _imageCheck.SetActive(false);
        _textSoldOut.SetActive(false);
        _imageIcon.SetActive(false);
        _textMessage.SetActive(false);
        _textCost.SetActive(false);
        _imageCost.SetActive(false);
        _textSale.SetActive(false);
        _textNum.SetActive(false);
        _magicCommand.SetActive(false);

        _imageIcon.SetActive(true);
        _imageIcon.GetComponent<Image>().sprite = CurrentSaleData.Icon;
        _imageCost.SetActive(true);
        _textCost.SetActive(true);
        _textCost.GetComponent<TextMeshProUGUI>().text = CurrentSaleData.BUYC.ToString();
        if (saleData.SaleFlg)
        {
            _textSale.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SALE.ToString());
            _textSale.SetActive(true);
        }

        if (CurrentSaleData.SOLDOUT)
        {
            _textSoldOut.SetActive(true);
        }
        switch (CurrentSaleData.TYPE)
        {
            // Lacrima items also show their quantity.
            case ESHOPLIST.LACRIMA:
                _textNum.SetActive(true);
                _textNum.GetComponent<TextMeshProUGUI>().text = CurrentSaleData.Num.ToString();

                break;
            // Magic items swap the plain icon for a magic command preview whose power is worked
            // out for one character.
            case ESHOPLIST.MAGIC:
                _imageIcon.SetActive(false);
                _magicCommand.SetActive(true);
                // In MUGEN quests the preview uses the party member named by the slot's character
                // ID, with a face piece only when the party has more than one member. Other quests
                // use the character at index 0.
                if (_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
                {
                    _charaData = _saveData.charaDatas.Find(cd => cd.PlayerData.eCHARAID == saleData.magicSlotData.eCHARAID);
                    if (_saveData.charaDatas.Count > 1)
                    {
                        _imageFace.enabled = true;
                        var chara = GameManager.Ins.charaMaster.Charas.Find(ch => ch.ID == _charaData.PlayerData.eCHARAID);
                        _imageFace.sprite = chara.IMGPIECE;
                    }

                }
                else
                {
                    _charaData = _saveData.GetCharaData(0);
                }
                MagicCommandManager.MagicViewData m = new MagicCommandManager.MagicViewData();
                m.MagicPosition = COMDATA.COMMANDID.NONE;
                m.Magic = GameManager.Ins.magicMaster.MAGICs.Find(mg => mg.ID == saleData.magicSlotData.EMAGICID).CloneMagic(saleData.magicSlotData.ExMagic);
                // Power comes from CalcPower with MpCost set to the character's Mp, and the
                // preview's cost and max MP come from the magic and that same Mp.
                var cdd = new CalcDamageData();
                cdd.charaData = _charaData;
                cdd.magicdata = m.Magic;
                cdd.MpCost = _charaData.Mp;
                cdd.exMagic = saleData.magicSlotData.ExMagic;
                m.Value = UtilityManager.Ins.CalcPower(cdd);
                m.Cost = m.Magic.MPCOST;
                m.CurrentMaxMp = _charaData.Mp;
                m.SEQ = 0;
                m.SortingOder = 100;
                m.magicSlotData = saleData.magicSlotData;
                // The command view is moved to the local origin and its width and height are set
                // to 0 before Init fills it.
                _magicCommand.transform.localPosition = new Vector3(0, 0, 0);
                _magicCommand.GetComponent<RectTransform>().SetWidth(0);
                _magicCommand.GetComponent<RectTransform>().SetHeight(0);
                _magicCommand.GetComponent<MagicCommandManager>().Init(m);

                break;
        }
        // The cost icon is chosen last and applies to every item type.
        _imageCost.GetComponent<Image>().sprite = SetLacrima();
    }
    /// <summary>
    /// Tweens the cost text from PreBUYC to CurrentSaleData.BUYC over 0.5 seconds, so
    /// CurrentSaleData must hold the new price before this is called.
    /// </summary>
    public void UpdateBUYC(int PreBUYC, int BUYC)
    {
        _textCost.GetComponent<TextMeshProUGUI>().DOCounter(PreBUYC, CurrentSaleData.BUYC, 0.5f);
    }

    bool _shakeFlg = false;

    /// <summary>
    /// Returns the red lacrima icon in MULTI quests and the normal one otherwise. The current quest
    /// ID must exist in questMaster, or Find returns null.
    /// </summary>
    public Sprite SetLacrima()
    {
        Sprite lacrimaIcon = GameManager.Ins.systemVariableMaster.SystemImage.ImageLacrimaIcon;

        SaveData saveData = GameManager.Ins.GetSaveData();
        if (GameManager.Ins.questMaster.Quests.Find(qu => qu.ID == saveData.currentDungeon.qUESTID).eQUESTTYPE == QUEST.EQUESTTYPE.MULTI)
        {
            lacrimaIcon = GameManager.Ins.systemVariableMaster.SystemImage.ImageLacrimaREDIcon;
        }
        return lacrimaIcon;
    }

    public Button GetMagicIcon()
    {
        return _magicCommand.GetComponent<Button>();
    }
    public void SetPointer(bool flg)
    {
        _pointer.SetActive(flg);
    }
    /// <summary>
    /// Marks the item as bought by fading the whole button to 30% opacity and showing the check.
    /// This needs a CanvasGroup on the same object.
    /// </summary>
    public void BUY()
    {
        AudioManager.Ins.PlaySE(AUDIO.ESE.SHOP_PURCHASE);
        gameObject.GetComponent<CanvasGroup>().alpha = 0.3f;
        _imageCheck.SetActive(true);
    }
    /// <summary>
    /// Uses the same shortage color as CostShortageText.
    /// </summary>
    public void SOLDOUT()
    {
        _textCost.GetComponent<TextMeshProUGUI>().color = _systemVariable.SystemColor.SystemColorCostShortage;
    }
    public void CostShortageText()
    {
        _textCost.GetComponent<TextMeshProUGUI>().color = _systemVariable.SystemColor.SystemColorCostShortage;
    }

    /// <summary>
    /// The error sound plays on every call, but _shakeFlg allows only one 0.3 second shake at a
    /// time until OnComplete clears it, so fast repeated taps do not stack shakes.
    /// </summary>
    public void CostShortageCost()
    {
        AudioManager.Ins.PlaySE(AUDIO.ESE.ERROR);

        if (!_shakeFlg)
        {
            _shakeFlg = true;
            gameObject.transform.DOShakePosition(0.3f, 3).OnComplete(() => _shakeFlg = false);

        }
    }
    #endregion
}

/// <summary>
/// Shows the selected item's name and description in two TextMeshPro fields.
/// </summary>
public class CutShopTextManager : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI _itemName;
    [SerializeField]
    TextMeshProUGUI _description;
    public void SetText(string name, string desc)
    {
        _itemName.text = name;
        _description.text = desc;
    }

}
