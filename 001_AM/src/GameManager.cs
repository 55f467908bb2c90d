/*
 * Opens, tracks and closes the game's screens, holds the loaded save data, and reads and writes
 * that data from disk. Most Open* methods build or reuse a screen object through a matching
 * Create* method, parent it under the main or sub canvas, and call OpenScreenCommon.
 * OpenScreenCommon pushes the screen id onto CURRENT_SCREENs, switches the option button and plays
 * that screen's BGM. Most Close* methods call CloseScreenCommon to pop the id and restore the
 * button and BGM of the new top screen, then destroy or pool the object. Save, Load and the
 * system-data methods go through Easy Save, and the FoceScreenControl methods block input on the
 * canvases during transitions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Http.Headers;
using CHAR;
using COMDATA;
using ENEMY;
using UnityEngine;
using ES3Types;
using SAVELOAD;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using TMPro;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using CALBETEC;
using CUT;
using Steamworks;
using AUDIO;
using AMULET;
using Cysharp.Threading.Tasks;
using LA;
using GUILD;
using ACH;
using ABILITY;
using ABILITYTABLE;
using EV;
using LIB;
using Common.SaveDataManagement;
using ITEM;
using UnityEngine.AddressableAssets;
using System.Threading;
using STATUSTABLE;
using SYS;
using MAGIC;
using TUT;
using QUEST;
using DUN;
using BU;
using CUTFX;
using CUTOBJ;
using SHOP;
using DUNRANK;
using SSEQ;
using MAPDATA;
using LANTAN;
using GIMMICK;
using DIFF;
using UNIQUE;
using DECK;
using DS;
using TE;
using UnityEngine.InputSystem;
using Enum = System.Enum;

/// <summary>
/// As a SingletonMonoBehaviour it is reached from other code as
/// SingletonMonoBehaviour&lt;GameManager&gt;.Ins, which OpenTutorialCutScreen also uses on itself.
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
    /// <summary>
    /// Carries the ES3AutoSaveMgr component. CreateSaveLoadScreen passes that component to the save
    /// screen, and the system-data methods set its settings path.
    /// </summary>
    [SerializeField]
    private GameObject easySaveObject = null;


    /// <summary>
    /// Each screen has a serialized prefab and a live instance field. The instance is null while
    /// that screen is closed, and the Create* and Close* guards test for that.
    /// </summary>
    [SerializeField]
    private GameObject _screenLogoPrefab = null;
    private GameObject _screenLogo = null;

    //Title
    [SerializeField]
    private GameObject _screenTitlePrefab = null;
    private GameObject _screenTitle = null;


    [SerializeField]
    private GameObject _screenSaveLoadPrefab = null;
    private GameObject _screenSaveLoad = null;

    //Option画面
    [SerializeField]
    private GameObject _screenOptionPrefab = null;
    private GameObject _screenOption = null;

    //ギルド画面
    [SerializeField]
    private GameObject _screenGuildPrefab= null;
    private GameObject _screenGuild = null;

    //クエストボード画面
    [SerializeField]
    private GameObject _screenQuestBoardPrefab = null;
    private GameObject _screenQuestBoard = null;

    //クエスト受注画面
    [SerializeField]
    private GameObject _screenQuestOrderPrefab = null;
    private GameObject _screenQuestOrder = null;

    //クリアデータ画面
    [SerializeField]
    private GameObject _screenClearDataPrefab= null;
    private GameObject _screenClearData = null;

    //Dungeon画面
    [SerializeField]
    private GameObject _screenDungeonPrefab = null;
    private GameObject _screenDungeon = null;

    //Battle画面
    [SerializeField]
    private GameObject _screenBattlePrefab = null;
    private GameObject _screenBattle = null;

    //BattleData画面
    [SerializeField]
    private GameObject _screenBDUIPrefab= null;
    private GameObject _screenBDUI = null;

    //Reward画面
    [SerializeField]
    private GameObject _screenRewardPrefab = null;
    private GameObject _screenReward = null;

    //MAGIC画面
    [SerializeField]
    private GameObject _screenSelectMagicPrefab = null;
    private GameObject _screenSelectMagic = null;

    //Rest画面
    [SerializeField]
    private GameObject _screenRestPrefab = null;
    private GameObject _screenRest = null;

    /// <summary>
    /// One prefab serves both cut-scene slots. _screenCutScene is the top of the nested cut-scene
    /// stack, while _screenCutTitleScene is a separate title cut scene that never enters
    /// CURRENT_SCREENs.
    /// </summary>
    [SerializeField]
    private GameObject _screenCutScenePrefab = null;
    private GameObject _screenCutScene = null;
    private GameObject _screenCutTitleScene = null;

    //Result画面
    [SerializeField]
    private GameObject _screenResultPrefab = null;
    private GameObject _screenResult = null;

    //BookShelf画面
    [SerializeField]
    private GameObject _screenBookShelfPrefab = null;
    private GameObject _screenBookShelf = null;

    //CharaSelect画面
    [SerializeField]
    private GameObject _screenCharaSelectPrefab = null;
    private GameObject _screenCharaSelect = null;

    //AmuletSelect画面
    [SerializeField]
    private GameObject _screenAmuletSelectPrefab = null;
    private GameObject _screenAmuletSelect = null;

    //RankBonus画面
    [SerializeField]
    private GameObject _screenRankBonusPrefab = null;
    private GameObject _screenRankBonus = null;

    //SelectGuild画面
    [SerializeField]
    private GameObject _screenSelectGuildPrefab = null;
    private GameObject _screenSelectGuild = null;

    //CharaInfo画面
    [SerializeField]
    private GameObject _screenCharaInfoPrefab = null;
    private GameObject _screenCharaInfo = null;

    //Info(Amulet)画面
    [SerializeField]
    private GameObject _screenAmuletInfoPrefab = null;
    private GameObject _screenAmuletInfo = null;

    //Archive画面
    [SerializeField]
    private GameObject _screenAchievePrefab = null;
    private GameObject _screenAchieve = null;

    //Tutorial画面
    [SerializeField]
    private GameObject _screenTutorialPrefab = null;
    private GameObject _screenTutorial = null;

    //Infomation画面
    [SerializeField]
    private GameObject _screenInfomationPrefab = null;
    private GameObject _screenInfomation = null;

    //ファンタジー粥画面
    [SerializeField]
    private GameObject _screenlibraryPrefab = null;
    private GameObject _screenLibrary = null;

    [SerializeField]
    private GameObject _screenLanguageSelectPrefab = null;
    private GameObject _screenLanguageSelect = null;

    //ログ画面
    [SerializeField]
    private GameObject _screenLogPrefab = null;
    private GameObject _screenLog = null;

    //キャンバス
    [SerializeField]
    private GameObject _mastarCanvas = null;
    /// <summary>
    /// Battle, dungeon, cut-scene, clear-data and quest-order screens are parented here. The other
    /// screens go under _canvasSub.
    /// </summary>
    [SerializeField]
    private GameObject _canvasMain= null;
    public GameObject _canvasSub= null;
    [SerializeField]
    private GameObject _canvasTutorial = null;
    [SerializeField]
    private GameObject _canvasSubDialog = null;
    public GameObject DialogContainer = null;

    //カメラ
    public GameObject mainCameraObject = null;
    public GameObject uiCameraObject = null;

    /// <summary>
    /// Master data assets. LoadData replaces the chara, cut object, cut effect, achievement,
    /// ability and title cut-scene masters with Addressables loads.
    /// </summary>
    public CharaMaster charaMaster = null;
    public ItemMaster itemMaster = null;
    public AbilityMaster abilityMaster = null;
    public EnemyMaster enemyMaster = null;
    public EnemyGroupMaster enemyGroupMaster = null;
    public RoomEventMaster roomEventMaster = null;
    public AmuletMaster amuletMaster = null;
    public MagicMaster magicMaster = null;
    public TutorialMaster tutorialMaster = null;
    public CutSceneMaster cutSceneMaster = null;
    public CutSceneMaster cutSceneMaster_Title = null;
    public CutSceneMaster cutSceneMaster_Labi = null;
    public CutSceneMaster cutSceneMaster_Tutorial = null;
    public CutSceneMaster cutSceneMaster_ver_1_1 = null;
    public QuestMaster questMaster = null;
    public DungeonMaster dungeonMaster = null;
    public BuffDebuffMaster buffDebuffMaster = null;
    public LacrimaMaster lacrimaMaster = null;
    public StatusTableMaster statusTableMaster = null;
    public AbilityTableMaster abilityTableMaster = null;
    public SystemVariableMaster systemVariableMaster = null;
    public CutFxMaster cutFxMaster = null;
    public CutObjMaster cutObjMaster = null;
    public AudioMaster audioMaster = null;
    public ShopTableMaster shopTableMaster = null;
    public GuildMaster guildMaster = null;
    public AchieveMaster achieveMaster = null;
    public DungeonRankTableMaster dungeonRankTableMaster = null;
    public StorySeqMaster storySeqMaster= null;
    public MapDataMaster mapDataMaster = null;
    public LantanAbilityMaster lantanAbilityMaster = null;
    public GimmickMaster gimmickMaster = null;
    public DifficultyMaster difficultyMaster= null;
    public UniqueItemMaster uniqueItemMaster = null;
    public DeckBonusMaster deckBonusMaster = null;
    public DungeonSelectMaster dungeonSelectMaster = null;
    public TerrainEffectMaster terrainEffectMaster = null;
    [SerializeField] private TimerManager _timerManager = null;

    /// <summary>
    /// Set in Awake_PC to this same component and handed to QuestBoardManager.Init.
    /// </summary>
    private GameManager _gameManager = null;
    /// <summary>
    /// Stays null until Load or NewGame runs. PostProcessingEnabled(true), both SetProcessing
    /// coroutines, AutoSave and OpenScreenCommon for battles all dereference it.
    /// </summary>
    private SaveData _saveData = null;
    private SystemSaveData _systemSaveData = null;

    [SerializeField]
    private GameObject _focusFx = null;

    [SerializeField]
    private GameObject _optionButton = null;

    /// <summary>
    /// Remembered by SubScreenInitialize(true), so the UI selection can be returned when the sub
    /// screen closes.
    /// </summary>
    private GameObject _prevSelectedObj = null;

    /// <summary>
    /// When IsMobile returns true, the magic-select, rest and tutorial screens are scaled to 1.1
    /// instead of 1.
    /// </summary>
    private bool _mobileFlg = false;

	/// <summary>
	/// While true, AutoSave returns before writing anything.
	/// </summary>
	private bool _AutoSaveStopFlg = false;

    public bool SkipFlg = false;

    public bool EntrySpot = false;

    public bool ShortCutHidden = false;

    [SerializeField]
    public bool SwitchBeta = false;

    /// <summary>
    /// Awake resets it to false, so an Inspector value does not carry into play.
    /// </summary>
    [SerializeField]
    public bool ShutDown = false;

    public AUDIO.EBGM KEEPEBGM { get; set; }

    /// <summary>
    /// CloseBattleScreen chooses the event to invoke from this value. LOSE also stops
    /// CloseScreenCommon from switching BGM.
    /// </summary>
    public enum EBUTTLE_RESULT
    {
        NONE,
        WIN,
        LOSE,
        ESCAPE
    }

    /// <summary>
    /// SetProcessing(List) acts only for EMAINCAMERA and returns for the other values.
    /// </summary>
    public enum ECAMERATYPE
    {
        NONE,
        EMAINCAMERA,
        EUICAMERA
    }

    /// <summary>
    /// Stack of nested cut scenes with the newest last. Its top object is mirrored in
    /// _screenCutScene.
    /// </summary>
    private List<Screencontrol> _screenCutScenes = new List<Screencontrol>();

    /// <summary>
    /// Starts at -1, and IsPreloadSlot returns it as it stands.
    /// </summary>
    private int _preloadSaveSlot = -1;

    /// <summary>
    /// Starts true, so Awake_PC opens the title screen.
    /// </summary>
    private bool _TitleAwakeFlg { get; set; } = true;

    /// <summary>
    /// Screen stack whose last element is the top. OpenScreenCommon appends to it, and
    /// CloseScreenCommon removes every entry equal to the closed id, so a screen pushed twice is
    /// cleared in one call. For multi-party fights the list still stores BATTLE; BATTLE_MULTI only
    /// selects the BGM.
    /// </summary>
    public List<ESCREEN> CURRENT_SCREENs = new List<ESCREEN>();
    /// <summary>
    /// Hidden Rest and BookShelf instances kept for reuse between closes. While such a screen is
    /// open, its live field and its pool field point at the same object. ClearPoolScreen destroys
    /// both.
    /// </summary>
    private GameObject _screenRest_pool = null;
    private GameObject _screenBookShelf_pool = null;

    /// <summary>
    /// Holds only the lock started by CoFoceScreenControlWait. Null means no tracked lock is
    /// running.
    /// </summary>
    private Coroutine screenControlCoroutine;

    /// <summary>
    /// AutoSave stamps lastSaveTime with UtcNow each time it writes. OpenGuildScrean resets
    /// lastBookSaveTime to MinValue.
    /// </summary>
    private DateTime lastSaveTime = DateTime.MinValue;
    private DateTime lastBookSaveTime = DateTime.MinValue;
    public float saveCooldown = 3f; // 秒単位


    public bool TutorialSkipFlg = false;

    //Option_Lang
    public ELANG LANG
    {
        // Read straight from the LocalizationManager singleton on each access, so nothing is
        // cached here.
        get { return SingletonMonoBehaviour<LocalizationManager>.Ins.CurrentLang; }
    }

    private void Awake()
    {
        // With the logger off, the Debug.Log calls in this class print nothing, including the load
        // timings and the lock messages.
        Debug.unityLogger.logEnabled = false;
        ShutDown = false;
        Awake_PC();
    }

    private void Awake_PC()
    {

        // InitializeResolution picks a size from SystemSaveDataManager's list. SetScreenSize later
        // repeats the same search against systemVariableMaster, so its choice can override this
        // one.
        InitializeResolution();
		    _gameManager = gameObject.GetComponent<GameManager>();
        // The false branch never reads _saveData, so this call can run before any save is loaded.
        PostProcessingEnabled(false);
        if (_TitleAwakeFlg)
        {
            OpenTitleScreen();
        }
        Input.multiTouchEnabled = false;
        // systemVariableMaster must already be assigned here, because SetScreenSize reads
        // SystemPrm.TargetResolutions at once.
        SetScreenSize();
        // The return value is not checked, so start-up goes on whether or not Steam initialises.
        SteamAPI.Init();
    }

    public int IsPreloadSlot()
    {
        return _preloadSaveSlot;
    }

    /// <summary>
    /// Only raises the background loading priority to Normal. The method is async but awaits
    /// nothing.
    /// </summary>
    private async void Awake_switch()
    {
        Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Normal;
    }
    private async UniTask LoadingData()
    {
        await LoadData();
    }

    /// <summary>
    /// Starts all eleven loads together and completes when the last one finishes. A failure in any
    /// load faults the whole WhenAll. Each loader overwrites its field, including prefab fields
    /// that may already be set in the Inspector.
    /// </summary>
    private async UniTask LoadData()
    {
        Debug.Log("UniTask Load()");

        await UniTask.WhenAll(
    LoadScreenTitlePrefab(),
    LoadScreenOptionPrefab(),
    LoadScreenSaveLoadPrefab(),

    LoadScreenLanguageSelectPrefab(),

    LoadScreenCutScenePrefab(),
    LoadCutSceneTitleMaster(),

    LoadCharaMaster(),
    LoadCutObjMaster(),
    LoadCutFxMaster(),
    LoadAchieveMaster(),
    LoadAbilityMaster()

);

    }

    /// <summary>
    /// The addresses here are full asset paths, so moving or renaming a prefab means changing its
    /// string.
    /// </summary>
    private async UniTask LoadScreenTitlePrefab()
    {
        _screenTitlePrefab = await Addressables.LoadAssetAsync<GameObject>("Assets/Resource/Prefab/ScreenTitlePrefab.prefab").ToUniTask();
    }

    private async UniTask LoadScreenOptionPrefab()
    {
        _screenOptionPrefab = await Addressables.LoadAssetAsync<GameObject>("Assets/Resource/Prefab/ScreenOption.prefab").ToUniTask();
    }

    private async UniTask LoadScreenSaveLoadPrefab()
    {
        _screenSaveLoadPrefab = await Addressables.LoadAssetAsync<GameObject>("Assets/Resource/Prefab/ScreenSaveLoad.prefab").ToUniTask();
    }

    private async UniTask LoadScreenLanguageSelectPrefab()
    {
        _screenLanguageSelectPrefab = await Addressables.LoadAssetAsync<GameObject>("Assets/Resource/Prefab/ScreenLanguageSelect.prefab").ToUniTask();
    }

    private async UniTask LoadScreenCutScenePrefab()
    {
        _screenCutScenePrefab = await Addressables.LoadAssetAsync<GameObject>("Assets/Resource/Prefab/ScreenCutScene.prefab").ToUniTask();
    }

    private async UniTask LoadCutSceneTitleMaster()
    {
        cutSceneMaster_Title = await Addressables.LoadAssetAsync<CutSceneMaster>("Assets/Resource/Master/CutScene_Title.asset").ToUniTask();
    }

    private async UniTask LoadCharaMaster()
    {
        charaMaster = await Addressables.LoadAssetAsync<CharaMaster>("Assets/Resource/Master/Chara.asset").ToUniTask();
    }

    private async UniTask LoadCutObjMaster()
    {
        cutObjMaster = await Addressables.LoadAssetAsync<CutObjMaster>("Assets/Resource/Master/CutObj.asset").ToUniTask();
    }

    private async UniTask LoadCutFxMaster()
    {
        cutFxMaster = await Addressables.LoadAssetAsync<CutFxMaster>("Assets/Resource/Master/CutFx.asset").ToUniTask();
    }

    private async UniTask LoadAchieveMaster()
    {
        achieveMaster = await Addressables.LoadAssetAsync<AchieveMaster>("Assets/Resource/Master/Achieve.asset").ToUniTask();
    }

    private async UniTask LoadAbilityMaster()
    {
        abilityMaster = await Addressables.LoadAssetAsync<AbilityMaster>("Assets/Resource/Master/Ability.asset").ToUniTask();
    }

    /// <summary>
    /// Times only the Addressables load, then passes the asset to assign before returning it, so a
    /// caller can use either the callback or the return value. For example, a load that takes 120
    /// ms logs 120 after Stop.
    /// </summary>
    public async UniTask<T> LoadAssetWithTimeLogging<T>(string address, Action<T> assign)
    {
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        Debug.Log($"[{address}] 読み込み開始...");
        var asset = await Addressables.LoadAssetAsync<T>(address).ToUniTask();
        stopwatch.Stop();

        Debug.Log($"[{address}] 読み込み完了: {stopwatch.ElapsedMilliseconds} ms");
        assign(asset);
        return asset;
    }
    /// <summary>
    /// Declared async void, so no caller can await Initialize or receive its exceptions.
    /// </summary>
    private async void StartLoading()
    {
        await SingletonMonoBehaviour<SaveDataManager>.Ins.Initialize();
        
    }

    private void MouseVisible(bool flg)
    {
        Cursor.visible = flg;
    }

    public bool IsMobile()
    {
        return _mobileFlg;
    }

    /// <summary>
    /// Leaves the window alone when its size is already a target. Otherwise it switches to the
    /// largest supported mode that is also a target, and falls back to 1920x1080.
    /// </summary>
    private void SetScreenSize()
    {
        var currentReso = new Vector2(Screen.width, Screen.height);

        var targetResos = systemVariableMaster.SystemPrm.TargetResolutions;

        // An exact match keeps the current size. For example, a 1920x1080 window returns here when
        // 1920x1080 is in the list.
        if (targetResos.Any(r => r.x == currentReso.x && r.y == currentReso.y))
        {
            return;
        }

        // Sorts the monitor's modes by area and takes the first that is also a target. With modes
        // 2560x1440 and 1920x1080 and only 1920x1080 allowed, 1920x1080 wins. Modes that differ
        // only in refresh rate give duplicate sizes, and FirstOrDefault takes the first of them.
        var fitted = Screen.resolutions
             .Select(x => new Vector2Int(x.width, x.height))
             .OrderByDescending(r => r.x * r.y) // 面積大きい順で探索
             .FirstOrDefault(r => targetResos.Any(x => x == r));

        // default is (0,0), which means no supported mode matched any target.
        if (fitted == default)
        {
            fitted = new Vector2Int(1920, 1080);
        }

        // Passes Screen.fullScreen so the current fullscreen state is kept.
        Screen.SetResolution(fitted.x, fitted.y, Screen.fullScreen);
    }

    public void OnQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Turning on respects the cinematic graphics option: when Graphic_Cinematic is false the
    /// Volumes stay as they are. Turning off disables both Volumes in every case.
    /// </summary>
    public void PostProcessingEnabled(bool OnOffFlg)
    {
        if (OnOffFlg)
        {
            if (_saveData.optionData.Graphic_Cinematic == true)
            {
                mainCameraObject.GetComponent<Volume>().enabled = true;
                uiCameraObject.GetComponent<Volume>().enabled = true;
            }
        }
        else
        {
            mainCameraObject.GetComponent<Volume>().enabled = false;
            uiCameraObject.GetComponent<Volume>().enabled = false;
        }
    }

    /// <summary>
    /// Coroutine overload that waits the given seconds (0.4 by default) and then applies the same
    /// rule. It runs only when started with StartCoroutine.
    /// </summary>
    public IEnumerator PostProcessingEnabled(bool OnOffFlg, float wait = 0.4f)
    {
        yield return new WaitForSeconds(wait);

        if (OnOffFlg)
        {
            if (_saveData.optionData.Graphic_Cinematic == true)
            {
                mainCameraObject.GetComponent<Volume>().enabled = true;
                uiCameraObject.GetComponent<Volume>().enabled = true;
            }
        }
        else
        {
            mainCameraObject.GetComponent<Volume>().enabled = false;
            uiCameraObject.GetComponent<Volume>().enabled = false;
        }
    }

    /// <summary>
    /// Shows the profile on the main camera for wait seconds, then on the UI camera for another
    /// wait seconds, and leaves both Volumes disabled. With the default 0.4 the run takes 0.8 s.
    /// Both Volumes keep volumeProfile as their profile afterwards. Nothing happens when the
    /// cinematic option is off.
    /// </summary>
    public IEnumerator SetProcessing(VolumeProfile volumeProfile, float wait = 0.4f)
    {
        if (_saveData.optionData.Graphic_Cinematic == true)
        {
            mainCameraObject.GetComponent<Volume>().profile = volumeProfile;
            mainCameraObject.GetComponent<Volume>().enabled = true;
            yield return new WaitForSeconds(wait);
            mainCameraObject.GetComponent<Volume>().enabled = false;
            uiCameraObject.GetComponent<Volume>().profile = volumeProfile;
            uiCameraObject.GetComponent<Volume>().enabled = true;
            yield return new WaitForSeconds(wait);
            uiCameraObject.GetComponent<Volume>().enabled = false;
        }
    }

    /// <summary>
    /// Only the main camera's PostVolumeManager receives the parameters. The battle flag is passed
    /// on to it unchanged.
    /// </summary>
    public void SetProcessing(List<COMDATA.VolumeParm> volumeParms, ECAMERATYPE eCAMERATYPE = ECAMERATYPE.EMAINCAMERA,bool battle = false)
    {
        if (eCAMERATYPE != ECAMERATYPE.EMAINCAMERA) return;

        mainCameraObject.GetComponent<PostVolumeManager>().SetVolume(volumeParms,battle);
    }

    /// <summary>
    /// フェードを除外して調整
    /// </summary>
    public void SetSpecialFadeVolume(float wait = 1.0f ,float value=1.0f)
    {
        // The coroutine runs on this GameManager, so it stops if this object is disabled or
        // destroyed.
        StartCoroutine(mainCameraObject.GetComponent<PostVolumeManager>().SetSpecialVolume(wait, value));
    }

    //カメラ参照切替
    public void SwithcDepth(bool flg)
    {
        // Enabling depth is refused while a BATTLE entry is anywhere in the stack, not only on
        // top. Disabling always goes through.
        if (flg)
        {
            if (CURRENT_SCREENs.Where(sc => sc == ESCREEN.BATTLE).Count() > 0) return;
        }
        mainCameraObject.GetComponent<PostVolumeManager>().SetDepth(flg);
        // UI camera post-processing is set opposite to flg: depth on turns it off, and depth off
        // turns it back on.
        if (flg) uiCameraObject.GetComponent<Camera>().GetUniversalAdditionalCameraData().renderPostProcessing = false;
        else uiCameraObject.GetComponent<Camera>().GetUniversalAdditionalCameraData().renderPostProcessing= true;  
    }


    public void PlayFocusFX(bool flg = true)
    {
        _focusFx.SetActive(flg);
    }

    /// <summary>
    /// Shared work for opening a screen: lock input, push the id, update the option button and play
    /// BGM. Callers differ in whether they create the screen object before or after this call.
    /// </summary>
    private void OpenScreenCommon(ESCREEN eSCREEN, bool NotChangeBGM = false,bool ScreenLock=true)
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayTips();
        if (ScreenLock == true)
        {
            // This lock is started directly rather than through CoFoceScreenControlWait.
            // screenControlCoroutine stays as it was, so the FoceScreenControl_* methods cannot
            // stop it. Overlapping opens run overlapping locks, and the first one to finish
            // re-enables the master canvas.
            StartCoroutine(FoceScreenControlWait());
        }
        // Without an option button the screen is not pushed and no BGM plays, although the input
        // lock above has already started.
        if(_optionButton == null)
        {
            Debug.Log("ERROR _optionButton Object Not Set");
            return;
        }

        // The id is pushed before any battle remapping, so the list holds BATTLE even for
        // multi-party fights.
        CURRENT_SCREENs.Add(eSCREEN);
        if (eSCREEN == ESCREEN.BATTLE)
        {
            // A battle opened during a cut scene keeps the cut scene's BGM, because the method
            // returns before PlayBGM.
            if (CURRENT_SCREENs.Where(sc => sc == ESCREEN.CUT).Count() > 0)
            {
                return;
            }

            //多人数戦か？
            var qtype = _saveData.currentDungeon.eQUESTTYPE;
            // Quest types TWO, THREE and FOUR select the BATTLE_MULTI track. Battles never switch
            // the option button.
            if (qtype == QUEST.EQUESTTYPE.TWO
            || qtype == QUEST.EQUESTTYPE.THREE
            || qtype == QUEST.EQUESTTYPE.FOUR)
            {

                eSCREEN = ESCREEN.BATTLE_MULTI;

            }
        }
        else
        {
            _optionButton.GetComponent<OptionButtonManager>().SwitchOptionButton(eSCREEN);
        }

        SingletonMonoBehaviour<AudioManager>.Ins.PlayBGM(eSCREEN);
    }
    /// <summary>
    /// Marks a screen on the stack without an object, lock, button change or BGM change. Pair it
    /// with CloseScreenTemp, which removes every copy of the id.
    /// </summary>
    public void OpenScreenTemp(ESCREEN eSCREEN)
    {
        CURRENT_SCREENs.Add(eSCREEN);
    }
    public void CloseScreenTemp(ESCREEN eSCREEN)
    {
        CURRENT_SCREENs.RemoveAll(sc => sc == eSCREEN);
    }

    /// <summary>
    /// Removes every entry of the id. If anything remains, it points the option button and BGM at
    /// the new top. With an empty stack nothing else happens.
    /// </summary>
    private void CloseScreenCommon(ESCREEN eSCREEN, EBGM BackUpBGM = EBGM.NONE, EBUTTLE_RESULT eBUTTLE_RESULT= EBUTTLE_RESULT.NONE)
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        CURRENT_SCREENs.RemoveAll(sc => sc == eSCREEN);
        if (CURRENT_SCREENs.Count > 0)
        {
            // Closing REWARD leaves the option button as it was.
            if (eSCREEN != ESCREEN.REWARD)
            {
                _optionButton.GetComponent<OptionButtonManager>().SwitchOptionButton(CURRENT_SCREENs[CURRENT_SCREENs.Count - 1]);
            }

            switch (eSCREEN)
            {
                // Rest, option and tutorial return here, so the BGM that is playing keeps playing
                // after they close.
                case ESCREEN.REST:
                case ESCREEN.OPTION:
                case ESCREEN.TUTORIAL:
                    return;
            }

            // A lost battle returns here, so the BGM of the screen beneath is not started.
            if (ESCREEN.BATTLE == eSCREEN && eBUTTLE_RESULT == EBUTTLE_RESULT.LOSE)
            {
                return;
            }
            // When TutorialSkipFlg is set and a battle is now on top, the BGM is left unchanged.
            if (  TutorialSkipFlg
                && CURRENT_SCREENs[CURRENT_SCREENs.Count - 1] == ESCREEN.BATTLE)
            {
                return;
            }
            // The new top screen's id goes to PlayBGM together with BackUpBGM, which callers leave
            // at EBGM.NONE unless they pass one.
            SingletonMonoBehaviour<AudioManager>.Ins.PlayBGM(CURRENT_SCREENs[CURRENT_SCREENs.Count - 1], BackUpBGM);
        }

    }

    private void PushInput()
    {
    }

    /// <summary>
    /// Creates or reuses the pooled bookshelf, then pushes BOOKSHELF.
    /// </summary>
    public void OpenBookShelfScreen(BookShelfManager_in bookShelfManager_In)
    {
        CreateBookShelfScreen(bookShelfManager_In);
        OpenScreenCommon(ESCREEN.BOOKSHELF);
    }



    /// <summary>
    /// The log screen is built fresh on each call and closed by CloseLog.
    /// </summary>
    public void OpenLogfScreen(LOG.LogManager_in logManager_in)
    {
        CreateLogScreen(logManager_in);
        OpenScreenCommon(ESCREEN.LOG);
    }

    /// <summary>
    /// Builds the quest order screen on the main canvas. It does not touch CURRENT_SCREENs, the
    /// lock or the BGM.
    /// </summary>
    public void OpenQuestOrderScreen(QUEST.EQUESTID eQUESTID)
    {
        CreateClearQuestOrder(eQUESTID);
    }

    /// <summary>
    /// If a save screen already exists, CreateSaveLoadScreen keeps it, but the id is still pushed
    /// again. CloseSaveLoad removes all copies at once.
    /// </summary>
    public void OpenSaveLoadScreen(SaveLoadManager_in saveLoadManager_In)
    {
        OpenScreenCommon(ESCREEN.SAVELOAD);
        CreateSaveLoadScreen(saveLoadManager_In);
    }

    /// <summary>
    /// Creates the guild screen on first use. Later calls show the kept object again.
    /// </summary>
    public void OpenGuildScrean()
    {
        lastBookSaveTime = System.DateTime.MinValue;
        OpenScreenCommon(ESCREEN.GUILD);
        if (_screenGuild == null)
        {
            CreateGuildScreen();
        }
        else
        {
            // Reuse path: DungeonBack and CameraInit reset the kept guild before SetActive shows
            // it.
            _screenGuild.GetComponent<GuildManager>().DungeonBack();
            _screenGuild.GetComponent<GuildManager>().CameraInit();

            _screenGuild.SetActive(true);

        }
    }

    /// <summary>
    /// The result screen is instantiated before RESULT is pushed. CloseResultScreen has no null
    /// guard, so it expects this screen to exist.
    /// </summary>
    public void OpenResultScreen(ResultManager_in resultManager_In)
    {
        CreateResultScreen(resultManager_In);
        OpenScreenCommon(ESCREEN.RESULT);
    }

    /// <summary>
    /// Quest board and clear data screens are not pushed onto CURRENT_SCREENs, and no Close method
    /// in this class destroys them.
    /// </summary>
    public void OpenQuestBoardScrean()
    {
        CreateQuestBoardScreen();
    }

    public void OpenClearDataScreen()
    {
        CreateClearDataScreen();
    }


    /// <summary>
    /// The battle object is created and initialised before BATTLE is pushed, so OpenScreenCommon
    /// already sees the battle in place.
    /// </summary>
    public void OpenBattleScreen(BattleManager_In battleManager_In)
    {
        CreateBattleScreen(battleManager_In);
        OpenScreenCommon(ESCREEN.BATTLE, battleManager_In.NotChange);
    }

    /// <summary>
    /// The battle-data UI has no Init call and no id on the stack. CloseDungeonScreen destroys it
    /// along with the dungeon.
    /// </summary>
    public void OpenBDUIScreen()
    {
        CreateBDUIScreen();
    }

    /// <summary>
    /// REWARD is pushed before the reward object exists, so BGM changes before
    /// RewardManager.Initialize runs.
    /// </summary>
    public void OpenReward(RewardManager_In rewardManager_In)
    {
        OpenScreenCommon(ESCREEN.REWARD);
        CreateReward(rewardManager_In);
    }

    public void OpenSelectMagicScreen(MAGICSELECT.MagicSelectManager_In magicSelectManager_In)
    {
        CreatetSelectMagicScreen(magicSelectManager_In);
        OpenScreenCommon(ESCREEN.SELECTMAGIC);
    }

    /// <summary>
    /// The dungeon id is pushed first, then the dungeon object is created and initialised with
    /// dungeonManager_In.
    /// </summary>
    public void OpenDungeonScreen(DUNGEON.DungeonManager_In dungeonManager_In)
    {
        OpenScreenCommon(ESCREEN.DUGEON);
        CreateDungeonScreen(dungeonManager_In);
    }

    /// <summary>
    /// Reuses the pooled rest object when there is one, then pushes REST.
    /// </summary>
    public void OpenRestScreen(RestManager.RestViewData restViewData)
    {
        CreatetRestScreen(restViewData);
        OpenScreenCommon(ESCREEN.REST);
    }

    /// <summary>
    /// Title cut scenes use their own slot and skip OpenScreenCommon, so CURRENT_SCREENs, the BGM
    /// and the input lock stay as they are.
    /// </summary>
    public void OpenTitleCutScene(CutSceneManager_in cutSceneManager_In)
    {
        CreatetTitleCutScene(cutSceneManager_In);
    }

    public void OpenCutScene(CutSceneManager_in cutSceneManager_In)
    {
        // ScreenLock is false, so cut scenes open without the timed master-canvas lock.
        OpenScreenCommon(ESCREEN.CUT,false,false);
        CreatetCutScene(cutSceneManager_In);
    }

    /// <summary>
    /// Guild cut scenes join the cut-scene stack but are not pushed onto CURRENT_SCREENs.
    /// </summary>
    public void OpenGuildCutScene(CutSceneManager_in cutSceneManager_In)
    {
        CreatetCutScene(cutSceneManager_In);
    }

    /// <summary>
    /// AMULETSELECT is pushed before the create call, and the create call closes any open amulet
    /// info screen.
    /// </summary>
    public void OpenmuletSelectScreen(AmuletSelectManager_In amuletSelectManager_In)
    {
        OpenScreenCommon(ESCREEN.AMULETSELECT);
        CreateAmuletSelectScreen(amuletSelectManager_In);

    }

    public void OpenLogoScreen()
    {
        CreateLogoScreen();
        OpenScreenCommon(ESCREEN.LOGO);
    }

    /// <summary>
    /// Called from Awake_PC while _TitleAwakeFlg is true. The title is created once, because
    /// CreateTitleScreen returns if it exists.
    /// </summary>
    public void OpenTitleScreen()
    {
        CreateTitleScreen();
        OpenScreenCommon(ESCREEN.TITLE);
    }

    /// <summary>
    /// True when the top is BATTLE or BATTLE_MULTI, or for any top screen while UtilityManager
    /// reports a tutorial. An empty stack gives false without checking for a tutorial.
    /// </summary>
    public bool isTopScreenBattle()
    {
        if (CURRENT_SCREENs.Count > 0)
        {
            switch (CURRENT_SCREENs[CURRENT_SCREENs.Count - 1])
            {

                case ESCREEN.BATTLE:
                return true;
                case ESCREEN.BATTLE_MULTI:
                return true;
                default:
                if (SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
                {

                    return true;
                }
                break;

            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Only one option screen can exist at a time. The screen is created before its id is pushed,
    /// and CreateOptionScreen relies on that order to read the screen beneath.
    /// </summary>
    public void OpenOptionScreen(bool title = false)
    {
        if (_screenOption != null) return;

        CreateOptionScreen(title);
        OpenScreenCommon(ESCREEN.OPTION);

    }

    /// <summary>
    /// Builds the character select screen and then pushes CHARASELECT. CloseCharaSelectScreen pops
    /// the id even when the object is already gone.
    /// </summary>
    public void OpenCharaSelectScreen(CharaSelectManager_in charaSelectManager_In)
    {
        CreateCharaSelecScreen(charaSelectManager_In);
        OpenScreenCommon(ESCREEN.CHARASELECT);
    }

    public void OpenRankBonusScreen(RankBonusManager_In rankBonusBonus_In)
    {
        OpenScreenCommon(ESCREEN.RANKBONUS);
        CreateRankBonusScreen(rankBonusBonus_In);
    }

    public void OpenSelectGuildScreen(SelectGuildManager_In selectGuildManager_In)
    {
        CreateSelectGuildScreen(selectGuildManager_In);
        OpenScreenCommon(ESCREEN.SELECTGUILD);
    }

    public void OpenCharaInfoScreen(CHARAINFO.CharaInfoManager_in charaInfoManager_In)
    {
        CreateCharaInfoScreen(charaInfoManager_In);
        OpenScreenCommon(ESCREEN.CHARAINFO);
    }

    public void OpenAchieveScreen(ACH.AchieveManager_in AchieveManager_In)
    {
        CreateAchieveScreen(AchieveManager_In);
        OpenScreenCommon(ESCREEN.ARCHIV);
    }

    /// <summary>
    /// The tutorial screen is created before its id is pushed. Closing it leaves the current BGM
    /// playing.
    /// </summary>
    public void OpenTutorialScreen(TUT.TutorialManager_in tutorialManager_In)
    {
        CreateTutorialScreen(tutorialManager_In);
        OpenScreenCommon(ESCREEN.TUTORIAL);
    }

    public void OpenAmuletInfoScreen(AMULET.AmuletInfoManager_In amuletInfoManager_In)
    {
        OpenScreenCommon(ESCREEN.AMULETINFO);
        CreateAmuletInfoScreen(amuletInfoManager_In);

    }

    /// <summary>
    /// Both info variants push INFO and share _screenInfomation, so opening one while the other is
    /// open replaces the reference.
    /// </summary>
    public void OpenInfomationScreen(INFO.InfomationManager_In infomationManager_In)
    {
        CreateInfomationScreen(infomationManager_In);
        OpenScreenCommon(ESCREEN.INFO);
    }

    /// <summary>
    /// Same as OpenInfomationScreen but initialises through CutInitialized.
    /// </summary>
    public void OpenInfomationScreenCut(INFO.InfomationManager_In infomationManager_In)
    {
        CreateInfomationScreenCut(infomationManager_In);
        OpenScreenCommon(ESCREEN.INFO);
    }



    public void OpenLibraryScreen(LIB.LibraryManager_in libraryManager_In)
    {
        CreateLibraryScreen(libraryManager_In);
        OpenScreenCommon(ESCREEN.LIBRARY);
    }

    /// <summary>
    /// The language select screen is built and initialised before SELECT_LANG is pushed.
    /// </summary>
    public void OpenLanguageSelectScreen()
    {
        CreateLanguageSelectScreen();
        OpenScreenCommon(ESCREEN.SELECT_LANG);
    }


    /// <summary>
    /// Returns early when the screen is closed, so a second call does nothing.
    /// </summary>
    public void CloseAmuletInfoScreen()
    {
        if (_screenAmuletInfo == null) return;

        CloseScreenCommon(ESCREEN.AMULETINFO);
        UnityEngine.GameObject.Destroy(_screenAmuletInfo);
        _screenAmuletInfo = null;

    }

    public void CloseAchieveScreen()
    {
        if (_screenAchieve == null) return;

        CloseScreenCommon(ESCREEN.ARCHIV);
        UnityEngine.GameObject.Destroy(_screenAchieve);
        _screenAchieve = null;

    }

    public void CloseTutorialScreen()
    {
        if (_screenTutorial == null) return;

        CloseScreenCommon(ESCREEN.TUTORIAL);
        UnityEngine.GameObject.Destroy(_screenTutorial);
        _screenTutorial = null;
    }

    public void CloseInfomationScreen()
    {
        if (_screenInfomation == null) return;

        CloseScreenCommon(ESCREEN.INFO);
        UnityEngine.GameObject.Destroy(_screenInfomation);
        _screenInfomation = null;
    }

    /// <summary>
    /// EndEvent runs after the result object is destroyed and its id popped, so its handlers see
    /// the screen beneath as the top.
    /// </summary>
    public void CloseResultScreen(ResultManager_in resultManager_In)
    {


        CloseScreenCommon(ESCREEN.RESULT);
        UnityEngine.GameObject.Destroy(_screenResult);
        _screenResult = null;
        resultManager_In.EndEvent.Invoke();

    }

    /// <summary>
    /// Has no null guard, so RANKBONUS is popped and Destroy is called even when no rank bonus
    /// screen is open.
    /// </summary>
    public void CloseRanBonusScreen()
    {

        CloseScreenCommon(ESCREEN.RANKBONUS);
        UnityEngine.GameObject.Destroy(_screenRankBonus);
        _screenRankBonus = null;
    }

    public void CloseSelectGuildScreen()
    {
        if (_screenSelectGuild == null) return;

        CloseScreenCommon(ESCREEN.SELECTGUILD);
        UnityEngine.GameObject.Destroy(_screenSelectGuild);
        _screenSelectGuild = null;
    }

    /// <summary>
    /// Pops the id even when no bookshelf is open. The object is hidden and kept in the pool, not
    /// destroyed. endEvent runs first, and okEvent runs only when it is set.
    /// </summary>
    public void CloseBookShelfScreen(BookShelfManager_in bookShelfManager_In)
    {

        CloseScreenCommon(ESCREEN.BOOKSHELF);
        if (_screenBookShelf == null) return;
        _screenBookShelf_pool = _screenBookShelf;
        _screenBookShelf.SetActive(false);
        _screenBookShelf = null;

        bookShelfManager_In.endEvent.Invoke();

        if (bookShelfManager_In.okEvent != null)
        {
            bookShelfManager_In.okEvent.Invoke();

        }
    }

    /// <summary>
    /// Pops before the null check, so the stack entry is removed even if the object is already
    /// gone. CloseAmuletSelectScreen, CloseSaveLoad, CloseLibrary, CloseLog and CloseLanguageSelect
    /// follow the same order.
    /// </summary>
    public void CloseCharaSelectScreen()
    {
        CloseScreenCommon(ESCREEN.CHARASELECT);
        if (_screenCharaSelect == null) return;
        UnityEngine.GameObject.Destroy(_screenCharaSelect);
        _screenCharaSelect = null;

    }

    public void CloseAmuletSelectScreen()
    {
        CloseScreenCommon(ESCREEN.AMULETSELECT);
        if (_screenAmuletSelect == null) return;
        UnityEngine.GameObject.Destroy(_screenAmuletSelect);
        _screenAmuletSelect = null;

    }

    /// <summary>
    /// No guard: OPTION is popped and the field cleared whether or not the option screen exists.
    /// </summary>
    public void CloseOptionScreen()
    {
        CloseScreenCommon(ESCREEN.OPTION);
        UnityEngine.GameObject.Destroy(_screenOption);
        _screenOption = null;
    }

    public void CloseLogoScreen()
    {
        CloseScreenCommon(ESCREEN.LOGO);
        UnityEngine.GameObject.Destroy(_screenLogo);
        _screenLogo = null;
    }
    public void CloseTitleScreen()
    {
        CloseScreenCommon(ESCREEN.TITLE);
        UnityEngine.GameObject.Destroy(_screenTitle);
        _screenTitle = null;
    }

    /// <summary>
    /// Both the pop and the destroy are skipped when no guild object exists.
    /// </summary>
    public void CloseGuildScreen()
    {
        if (_screenGuild != null)
        {

            CloseScreenCommon(ESCREEN.GUILD);
            UnityEngine.GameObject.Destroy(_screenGuild);
            _screenGuild = null;
        }

    }

    /// <summary>
    /// Destroys both pooled objects. If a rest or bookshelf screen is open, its live field is the
    /// same object, so the visible screen goes too.
    /// </summary>
    public void ClearPoolScreen()
    {
        UnityEngine.GameObject.Destroy(_screenRest_pool);
        _screenRest_pool = null;
        UnityEngine.GameObject.Destroy(_screenBookShelf_pool);
        _screenBookShelf_pool = null;

    }

    /// <summary>
    /// Needs an open rest screen, because _screenRest is dereferenced without a check. The object
    /// is hidden and kept for the next CreatetRestScreen.
    /// </summary>
    public void CloseRestScreen()
    {
        CloseScreenCommon(ESCREEN.REST);
        _screenRest_pool = _screenRest;
        _screenRest.SetActive(false);
        _screenRest = null;
    }

    public void CloseCharaInfoScreen()
    {
        CloseScreenCommon(ESCREEN.CHARAINFO);
        UnityEngine.GameObject.Destroy(_screenCharaInfo);
        _screenCharaInfo = null;
    }

    /// <summary>
    /// UtilityInit runs first. The dungeon and its battle-data UI are then destroyed together, so
    /// the BDUI from OpenBDUIScreen does not outlive the dungeon.
    /// </summary>
    public void CloseDungeonScreen()
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.UtilityInit();

        CloseScreenCommon(ESCREEN.DUGEON);
        UnityEngine.GameObject.Destroy(_screenBDUI);
        UnityEngine.GameObject.Destroy(_screenDungeon);
        _screenDungeon = null;
        _screenBDUI = null;


    }

    /// <summary>
    /// Closes only the title cut scene and never touches CURRENT_SCREENs or the cut-scene stack.
    /// </summary>
    public void CloseCutTitleScreen()
    {
        if (_screenCutTitleScene != null)
        {
            _screenCutTitleScene.GetComponent<CutSceneManager>().PreScreenClose();
            UnityEngine.GameObject.Destroy(_screenCutTitleScene);
            _screenCutTitleScene = null;
        }

    }

    /// <summary>
    /// With background true, CURRENT_SCREENs and the BGM are left alone and only the object is torn
    /// down. For example, with cut scenes No 0 and No 1 open, closing destroys No 1, drops its
    /// record and makes No 0 current again, reactivating it unless TutorialSkipFlg is set. unity
    /// runs at the end even if no cut scene was open.
    /// </summary>
    public void CloseCutScreen(UnityEvent unity = null,bool background=false,EBGM backupbgm=EBGM.NONE)
    {

        if (background == false)
        {
            CloseScreenCommon(ESCREEN.CUT, backupbgm);
        }
        if (_screenCutScene != null)
        {
            // PreScreenClose is called while the object still exists, before Destroy.
            _screenCutScene.GetComponent<CutSceneManager>().PreScreenClose();
            UnityEngine.GameObject.Destroy(_screenCutScene);
            _screenCutScene = null;

            if (_screenCutScenes.Count > 0)
            {
                _screenCutScenes.RemoveAt(_screenCutScenes.Count - 1);
                if (_screenCutScenes.Count > 0)
                {
                    _screenCutScene = _screenCutScenes[_screenCutScenes.Count - 1].ScreenObject;

                    if (!TutorialSkipFlg)
                    {
                        _screenCutScene.SetActive(true);
                    }
                }
            }
        }

        if (unity != null)
        {
            unity.Invoke();
        }

    }

    public void CloseSaveLoad()
    {
        CloseScreenCommon(ESCREEN.SAVELOAD);
        if (_screenSaveLoad == null) return;
        UnityEngine.GameObject.Destroy(_screenSaveLoad);
        _screenSaveLoad = null;
    }

    public void CloseLibrary()
    {
        CloseScreenCommon(ESCREEN.LIBRARY);
        if (_screenLibrary == null) return;
        UnityEngine.GameObject.Destroy(_screenLibrary);
        _screenLibrary = null;
    }

    public void CloseLog()
    {
        CloseScreenCommon(ESCREEN.LOG);
        if (_screenLog == null) return;
        UnityEngine.GameObject.Destroy(_screenLog);
        _screenLog = null;
    }

    /// <summary>
    /// action runs only when a language screen was actually open.
    /// </summary>
    public void CloseLanguageSelect(System.Action action = null)
    {
        CloseScreenCommon(ESCREEN.SELECT_LANG);
        if (_screenLanguageSelect == null) return;
        UnityEngine.GameObject.Destroy(_screenLanguageSelect);
        _screenLanguageSelect = null;
        if(action != null) action();

    }

    /// <summary>
    /// Pops BATTLE only when a battle object exists. ForceCloseBattleScreen below pops it in every
    /// case.
    /// </summary>
    public void CloseBattleScreenForce()
    {
        if (_screenBattle != null)
        {
            CloseScreenCommon(ESCREEN.BATTLE);
            UnityEngine.GameObject.Destroy(_screenBattle);
            _screenBattle = null;
        }
    }


    /// <summary>
    /// Moves the dungeon back under _canvasMain, destroys the battle, reactivates WakeUpObject,
    /// then fires the event that matches the result. _screenDungeon must exist.
    /// </summary>
    public void CloseBattleScreen(BattleManager_In battleManager_In, EBUTTLE_RESULT eBUTTLE_RESULT)
    {
        CloseScreenCommon(ESCREEN.BATTLE,battleManager_In.BackUpBGM,eBUTTLE_RESULT);
        _screenDungeon.SetActive(true);
        // Clearing the parent and then setting it again moves the dungeon under the main canvas
        // while keeping its world position.
        _screenDungeon.transform.parent = null;
        _screenDungeon.transform.SetParent(_canvasMain.transform);

        UnityEngine.GameObject.Destroy(_screenBattle);
        _screenBattle = null;
        battleManager_In.WakeUpObject.SetActive(true);
        switch (eBUTTLE_RESULT)
        {
            case EBUTTLE_RESULT.WIN:
                battleManager_In.WinEvent.Invoke();
                break;
            case EBUTTLE_RESULT.LOSE:
                // In a tutorial, a loss opens the guild through DungeonManager and returns before
                // LoseEvent.
                if (SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
                { 
                    //全滅してもチュートリアルは無敵
                    SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.OpenGuildScreen();
                    return;
                }
                battleManager_In.LoseEvent.Invoke();
                break;
            case EBUTTLE_RESULT.ESCAPE:
                battleManager_In.EscapeEvent.Invoke();
                break;
        }
    }

    public void ForceCloseBattleScreen()
    {
        CloseScreenCommon(ESCREEN.BATTLE);
        if (_screenBattle != null)
        {
            UnityEngine.GameObject.Destroy(_screenBattle);
            _screenBattle = null;

        }
    }
    /// <summary>
    /// The dungeon is moved back under the main canvas before the reward is destroyed. Listeners
    /// are removed after the invoke, so a reused UnityEvent does not fire the old handlers again.
    /// </summary>
    public void CloseRewardScreen(UnityEvent endevent)
    {
        CloseScreenCommon(ESCREEN.REWARD);
        _screenDungeon.transform.SetParent(_canvasMain.transform);
        Destroy(_screenReward);
        _screenReward = null;

        endevent.Invoke();

        endevent.RemoveAllListeners();


    }

    /// <summary>
    /// unityEvent runs before unityEventUI, and both run after the screen is destroyed and its id
    /// popped.
    /// </summary>
    public void CloseSelectMagicScreen(UnityEvent unityEvent, UnityEvent unityEventUI)
    {
        CloseScreenCommon(ESCREEN.SELECTMAGIC);
        UnityEngine.GameObject.Destroy(_screenSelectMagic);
        _screenSelectMagic = null;

        unityEvent.Invoke();
        unityEvent.RemoveAllListeners();

        unityEventUI.Invoke();
        unityEvent.RemoveAllListeners();
    }


    /// <summary>
    /// Keeps an existing save screen. Unlike the other screens it is placed at z -1, and the
    /// ES3AutoSaveMgr is set on the input before Init reads it.
    /// </summary>
    private void CreateSaveLoadScreen(SaveLoadManager_in saveLoadManager_In)
    {
        if (_screenSaveLoad != null) return;

        _screenSaveLoad = UnityEngine.GameObject.Instantiate(_screenSaveLoadPrefab);
        _screenSaveLoad.transform.SetParent(_canvasSub.transform, true);
        _screenSaveLoad.transform.localPosition = new Vector3(0, 0, -1);
        _screenSaveLoad.transform.localScale = new Vector3(1, 1, 1);

        saveLoadManager_In.eS3AutoSaveMgr = easySaveObject.GetComponent<ES3AutoSaveMgr>();
        _screenSaveLoad.GetComponent<SaveLoadManager>().Init(saveLoadManager_In);
    }

    /// <summary>
    /// Creates the logo only once. No Init is called, and CloseLogoScreen destroys it.
    /// </summary>
    private void CreateLogoScreen()
    {
        if (_screenLogo != null) return;

        _screenLogo = UnityEngine.GameObject.Instantiate(_screenLogoPrefab);
        _screenLogo.transform.SetParent(_canvasSub.transform);
        _screenLogo.transform.localPosition = new Vector3(0, 0, 0);
        _screenLogo.transform.localScale = new Vector3(1, 1, 1);
    }

    private void CreateTitleScreen()
    {
        if (_screenTitle != null) return;

        _screenTitle = UnityEngine.GameObject.Instantiate(_screenTitlePrefab);
        _screenTitle.transform.SetParent(_canvasSub.transform);
        _screenTitle.transform.localPosition = new Vector3(0, 0, 0);
        _screenTitle.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// SubScreenInitialize(true) runs before the option id is pushed, so it disables the screen
    /// that is on top now. The EndEvent listener reverses this.
    /// </summary>
    private void CreateOptionScreen(bool title = false)
    {

        SubScreenInitialize(true);

        _screenOption = UnityEngine.GameObject.Instantiate(_screenOptionPrefab);
        CALBETEC.OptionSceneController_In optionSceneController_In = new CALBETEC.OptionSceneController_In();
        optionSceneController_In.TITLEOP = title;
        optionSceneController_In.EndEvent.AddListener(() =>
        {
            SubScreenInitialize(false);

        });

        // Outside the title, Casual is offered only while cut CLEAR_FLG_M00 has not been cleared
        // and tutorial TR_QUEST_040 has been obtained. CasualDisable is added when a dungeon
        // screen exists.
        if (title == false
            && SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_M00) == false
            && SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_040))
        {
            optionSceneController_In.Casual = true;

            if(GetScreenDungeon() != null)
            {
                optionSceneController_In.CasualDisable = true;

            }
        }
        _screenOption.GetComponent<OptionSceneController>().Initialize(optionSceneController_In);
        _screenOption.transform.SetParent(_canvasSub.transform);
        _screenOption.transform.localPosition = new Vector3(0, 0, 0);
        _screenOption.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// true disables input on the current top screen and remembers the selection. false re-enables
    /// the screen beneath the top and restores the selection.
    /// </summary>
    public void SubScreenInitialize(bool flg)
    {
        if (flg == true)
        {
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            _prevSelectedObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

            // Reward, magic select and rest stay interactable. For a battle, the command prefab is
            // removed here and rebuilt on restore through UpdateCommand. The CUT case dereferences
            // _screenBDUI, so the battle-data UI must exist.
            switch (CURRENT_SCREENs[CURRENT_SCREENs.Count - 1])
            {
                case ESCREEN.REWARD:
                case ESCREEN.SELECTMAGIC:
                case ESCREEN.REST:
                    break;
                case ESCREEN.GUILD:
                    _screenGuild.GetComponent<CanvasGroup>().interactable = false;
                    break;
                case ESCREEN.DUGEON:
                    _screenDungeon.GetComponent<CanvasGroup>().interactable = false;
                    _screenBDUI.GetComponent<CanvasGroup>().interactable = false;

                    break;
                case ESCREEN.BATTLE:
                    SingletonMonoBehaviour<BattleManager>.Ins.DelCommandPrefab();

                    _screenBattle.GetComponent<CanvasGroup>().interactable = false;
                    _screenBDUI.GetComponent<CanvasGroup>().interactable = false;

                    break;
                case ESCREEN.CUT:
                    if (_screenBattle != null)
                    {
                        _screenBattle.GetComponent<CanvasGroup>().interactable = false;
                    }
                    _screenBDUI.GetComponent<CanvasGroup>().interactable = false;
                    break;
                case ESCREEN.TITLE:
                    _screenTitle.GetComponent<CanvasGroup>().interactable = false;
                    break;
            }
        }
        else
        {
            // Count - 2 is the screen beneath the sub screen, so this must run while the sub
            // screen's id is still on top. With fewer than two entries the index is out of range.
            switch (CURRENT_SCREENs[CURRENT_SCREENs.Count - 2])
            {
                case ESCREEN.GUILD:
                    _screenGuild.GetComponent<CanvasGroup>().interactable = true;
                    break;
                case ESCREEN.DUGEON:
                    _screenDungeon.GetComponent<CanvasGroup>().interactable = true;
                    _screenBDUI.GetComponent<CanvasGroup>().interactable = true;

                    break;
                case ESCREEN.BATTLE:
                    SingletonMonoBehaviour<BattleManager>.Ins.UpdateCommand(false,true);
                    _screenBattle.GetComponent<CanvasGroup>().interactable = true;
                    _screenBDUI.GetComponent<CanvasGroup>().interactable = true;


                    break;
                case ESCREEN.CUT:
                    if (_screenBattle != null)
                    {
                        _screenBattle.GetComponent<CanvasGroup>().interactable = true;
                    }
                    _screenBDUI.GetComponent<CanvasGroup>().interactable = true;
                    break;
                case ESCREEN.TITLE:
                    _screenTitle.GetComponent<CanvasGroup>().interactable = true;
                    break;
                case ESCREEN.REWARD:
                case ESCREEN.SELECTMAGIC:
                case ESCREEN.REST:

                    break;
            }

            // The remembered object must carry a Button. The cancel sound is set to SELECT before
            // it is selected.
            if (_prevSelectedObj != null)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(ESE.SELECT);
                _prevSelectedObj.GetComponent<Button>().Select();

            }
            else
            {
                Debug.Log("Option Close _prevSelectedObj = null");
            }
        }
    }

    /// <summary>
    /// Instantiates the guild and calls GuildManager.Init. OpenGuildScrean calls this only when no
    /// guild object is kept.
    /// </summary>
    private void CreateGuildScreen()
    {

        _screenGuild = UnityEngine.GameObject.Instantiate(_screenGuildPrefab);
        _screenGuild.transform.SetParent(_canvasSub.transform);
        _screenGuild.transform.localPosition = new Vector3(0, 0, 0);
        _screenGuild.transform.localScale = new Vector3(1, 1, 1);
        _screenGuild.GetComponent<GuildManager>().Init();
    }

    /// <summary>
    /// The board gets this component through Init before CreateQuestPoster builds its posters.
    /// </summary>
    private void CreateQuestBoardScreen()
    {
        _screenQuestBoard = UnityEngine.GameObject.Instantiate(_screenQuestBoardPrefab);
        _screenQuestBoard.transform.SetParent(_canvasSub.transform);
        _screenQuestBoard.transform.localPosition = new Vector3(0, 0, 0);
        _screenQuestBoard.transform.localScale = new Vector3(1, 1, 1);
        _screenQuestBoard.GetComponent<QuestBoardManager>().Init(_gameManager);
        _screenQuestBoard.GetComponent<QuestBoardManager>().CreateQuestPoster();

    }

    private void CreateClearDataScreen()
    {
        _screenClearData = UnityEngine.GameObject.Instantiate(_screenClearDataPrefab);
        _screenClearData.transform.SetParent(_canvasMain.transform);
        _screenClearData.transform.localPosition = new Vector3(0, 0, 0);
        _screenClearData.transform.localScale = new Vector3(1, 1, 1);
        _screenClearData.name = _screenClearDataPrefab.name;

    }

    private void CreateClearQuestOrder(QUEST.EQUESTID eQUESTID)
    {
        _screenQuestOrder = UnityEngine.GameObject.Instantiate(_screenQuestOrderPrefab);
        _screenQuestOrder.transform.SetParent(_canvasMain.transform);
        _screenQuestOrder.transform.localPosition = new Vector3(0, 0, 0);
        _screenQuestOrder.transform.localScale = new Vector3(1, 1, 1);
        _screenQuestOrder.name = _screenQuestOrderPrefab.name;
        _screenQuestOrder.GetComponent<QuestOrderManager>().Init(eQUESTID); ;
    }

    /// <summary>
    /// Each instance is renamed to its prefab name, which drops the "(Clone)" suffix Instantiate
    /// adds.
    /// </summary>
    private void CreateDungeonScreen(DUNGEON.DungeonManager_In dungeonManager_In)
    {
        _screenDungeon = UnityEngine.GameObject.Instantiate(_screenDungeonPrefab);
        _screenDungeon.transform.SetParent(_canvasMain.transform);
        _screenDungeon.transform.localPosition = new Vector3(0, 0, 0);
        _screenDungeon.transform.localScale = new Vector3(1, 1, 1);
        _screenDungeon.name = _screenDungeonPrefab.name;
        _screenDungeon.GetComponent<DUNGEON.DungeonManager>().Init(dungeonManager_In);

    }

    /// <summary>
    /// Placed on the main canvas beside the dungeon. CloseBattleScreen later moves the dungeon back
    /// under that canvas.
    /// </summary>
    private void CreateBattleScreen(BattleManager_In battleManager_In)
    {
        _screenBattle = UnityEngine.GameObject.Instantiate(_screenBattlePrefab);
        _screenBattle.transform.SetParent(_canvasMain.transform);
        _screenBattle.transform.localPosition = new Vector3(0, 0, 0);
        _screenBattle.transform.localScale = new Vector3(1, 1, 1);
        _screenBattle.name = _screenBattlePrefab.name;
        _screenBattle.GetComponent<BattleManager>().Init(battleManager_In);

    }

    private void CreateBDUIScreen()
    {
        _screenBDUI = UnityEngine.GameObject.Instantiate(_screenBDUIPrefab);
        _screenBDUI.transform.SetParent(_canvasSub.transform);
        _screenBDUI.transform.localPosition = new Vector3(0, 0, 0);
        _screenBDUI.transform.localScale = new Vector3(1, 1, 1);
        _screenBDUI.name = _screenBDUIPrefab.name;


    }

    /// <summary>
    /// RewardManager.Initialize runs before the rename, so the instance still carries "(Clone)"
    /// during initialisation.
    /// </summary>
    private void CreateReward(RewardManager_In rewardManager_In)
    {
        _screenReward = UnityEngine.GameObject.Instantiate(_screenRewardPrefab);
        _screenReward.transform.SetParent(_canvasSub.transform);
        _screenReward.transform.localPosition = new Vector3(0, 0, 0);
        _screenReward.transform.localScale = new Vector3(1, 1, 1);
        _screenReward.GetComponent<RewardManager>().Initialize(rewardManager_In);
        _screenReward.name = _screenRewardPrefab.name;
    }
    /// <summary>
    /// On mobile the magic select screen is scaled to 1.1 in x and y, leaving z at 1.
    /// </summary>
    private void CreatetSelectMagicScreen(MAGICSELECT.MagicSelectManager_In magicSelectManager_In)
    {
        _screenSelectMagic = UnityEngine.GameObject.Instantiate(_screenSelectMagicPrefab);
        _screenSelectMagic.transform.SetParent(_canvasSub.transform);
        _screenSelectMagic.transform.localPosition = new Vector3(0, 0, 0);
        if (IsMobile())
        {
            _screenSelectMagic.transform.localScale = new Vector3(1.1f, 1.1f, 1);
        }
        else
        {
            _screenSelectMagic.transform.localScale = new Vector3(1, 1, 1);
        }
        _screenSelectMagic.GetComponent<MAGICSELECT.MagicSelectManager>().Initialize(magicSelectManager_In);
        _screenSelectMagic.name = _screenSelectMagicPrefab.name;
    }
    /// <summary>
    /// First use instantiates and stores the object in the pool. Later uses reactivate the pooled
    /// object. Parenting and mobile scaling happen only on first creation, while Initialized runs
    /// on every call with the new view data.
    /// </summary>
    private void CreatetRestScreen(RestManager.RestViewData restViewData)
    {
        if (_screenRest_pool == null)
        {
            _screenRest = UnityEngine.GameObject.Instantiate(_screenRestPrefab);
            _screenRest_pool = _screenRest;
            _screenRest.transform.SetParent(_canvasSub.transform);
            _screenRest.transform.localPosition = new Vector3(0, 0, 0);
            if (IsMobile())
            {
                _screenRest.transform.localScale = new Vector3(1.1f, 1.1f, 1);
            }
            else
            {
                _screenRest.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else
        {
            _screenRest = _screenRest_pool;
            _screenRest.SetActive(true);
        }
        _screenRest.GetComponent<RestManager>().Initialized(restViewData);
        _screenRest.name = _screenRestPrefab.name;
    }

    private void CreateResultScreen(ResultManager_in resultManager_In)
    {
        _screenResult = UnityEngine.GameObject.Instantiate(_screenResultPrefab);
        _screenResult.transform.SetParent(_canvasSub.transform);
        _screenResult.transform.localPosition = new Vector3(0, 0, 0);
        _screenResult.transform.localScale = new Vector3(1, 1, 1);
        _screenResult.GetComponent<ResultManager>().Initialized(resultManager_In);
        _screenResult.name = _screenResultPrefab.name;


    }

    /// <summary>
    /// Same pooling as the rest screen: only the first call instantiates and parents, and
    /// Initialized runs every time.
    /// </summary>
    private void CreateBookShelfScreen(BookShelfManager_in bookShelfManager_In)
    {
        if (_screenBookShelf_pool == null)
        {
            _screenBookShelf = UnityEngine.GameObject.Instantiate(_screenBookShelfPrefab);
            _screenBookShelf_pool = _screenBookShelf;

            _screenBookShelf.transform.SetParent(_canvasSub.transform);
            _screenBookShelf.transform.localPosition = new Vector3(0, 0, 0);
            _screenBookShelf.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            _screenBookShelf = _screenBookShelf_pool;
            _screenBookShelf.SetActive(true);
        }
        _screenBookShelf.GetComponent<BookShelfManager>().Initialized(bookShelfManager_In);
        _screenBookShelf.name = _screenBookShelfPrefab.name;
    }

    private void CreateLogScreen(LOG.LogManager_in logManager_in)
    {

        _screenLog = UnityEngine.GameObject.Instantiate(_screenLogPrefab);
        _screenLog.transform.SetParent(_canvasSub.transform);
        _screenLog.transform.localPosition = new Vector3(0, 0, 0);
        _screenLog.transform.localScale = new Vector3(1, 1, 1);
        _screenLog.GetComponent<LOG.LogManager>().Initialized(logManager_in);
        _screenLog.name = _screenLogPrefab.name;
    }


    /// <summary>
    /// Each call instantiates a new object and overwrites _screenCutTitleScene without closing the
    /// previous title cut scene.
    /// </summary>
    private void CreatetTitleCutScene(CutSceneManager_in cutSceneManager_In)
    {
        _screenCutTitleScene = UnityEngine.GameObject.Instantiate(_screenCutScenePrefab);
        _screenCutTitleScene.transform.SetParent(_canvasMain.transform);
        _screenCutTitleScene.transform.localPosition = new Vector3(0, 0, 0);
        _screenCutTitleScene.transform.localScale = new Vector3(1, 1, 1);
        _screenCutTitleScene.GetComponent<CutSceneManager>().Initialized(cutSceneManager_In);
        _screenCutTitleScene.name = _screenCutScenePrefab.name;

    }


    /// <summary>
    /// c is read before the record is added. With two cut scenes open, the new one gets No 2 and
    /// the name prefab name plus "2".
    /// </summary>
    private void CreatetCutScene(CutSceneManager_in cutSceneManager_In)
    {
        string c = _screenCutScenes.Count.ToString();
        Screencontrol sc = new Screencontrol();

        _screenCutScene = UnityEngine.GameObject.Instantiate(_screenCutScenePrefab);
        _screenCutScene.transform.SetParent(_canvasMain.transform);
        _screenCutScene.transform.localPosition = new Vector3(0, 0, 0);
        _screenCutScene.transform.localScale = new Vector3(1, 1, 1);
        _screenCutScene.GetComponent<CutSceneManager>().Initialized(cutSceneManager_In);

        // Guild cut scenes are created non-interactable.
        if (cutSceneManager_In.GUILDCUT_FLG)
        {
            _screenCutScene.GetComponent<CanvasGroup>().interactable = false;

        }

        _screenCutScene.name = _screenCutScenePrefab.name + c;

        sc.No = _screenCutScenes.Count;
        sc.ScreenObject = _screenCutScene;

        _screenCutScenes.Add(sc);

    }

    private void CreateCharaSelecScreen(CharaSelectManager_in charaSelectManager_In)
    {

        _screenCharaSelect = UnityEngine.GameObject.Instantiate(_screenCharaSelectPrefab);
        _screenCharaSelect.transform.SetParent(_canvasSub.transform);
        _screenCharaSelect.transform.localPosition = new Vector3(0, 0, 0);
        _screenCharaSelect.transform.localScale = new Vector3(1, 1, 1);
        _screenCharaSelect.GetComponent<CharaSelectManager>().Initialized(charaSelectManager_In);
        _screenCharaSelect.name = _screenCharaSelectPrefab.name;

    }

    /// <summary>
    /// An open amulet info screen is closed first, popping its id, before the select screen is
    /// built.
    /// </summary>
    private void CreateAmuletSelectScreen(AmuletSelectManager_In amuletSelectManager_In)
    {
        CloseAmuletInfoScreen();

        _screenAmuletSelect = UnityEngine.GameObject.Instantiate(_screenAmuletSelectPrefab);
        _screenAmuletSelect.transform.SetParent(_canvasSub.transform);
        _screenAmuletSelect.transform.localPosition = new Vector3(0, 0, 0);
        _screenAmuletSelect.transform.localScale = new Vector3(1, 1, 1);
        _screenAmuletSelect.GetComponent<AmuletSelectManager>().Initialized(amuletSelectManager_In);
        _screenAmuletSelect.name = _screenAmuletSelectPrefab.name;

    }

    private void CreateRankBonusScreen(RankBonusManager_In rankBonusBonus_In)
    {
        _screenRankBonus = UnityEngine.GameObject.Instantiate(_screenRankBonusPrefab);
        _screenRankBonus.transform.SetParent(_canvasSub.transform);
        _screenRankBonus.transform.localPosition = new Vector3(0, 0, 0);
        _screenRankBonus.transform.localScale = new Vector3(1, 1, 1);
        _screenRankBonus.GetComponent<RankBonusManager>().Initialized(rankBonusBonus_In);
        _screenRankBonus.name = _screenRankBonusPrefab.name;
    }

    private void CreateSelectGuildScreen(SelectGuildManager_In selectGuildManager_In)
    {
        _screenSelectGuild = UnityEngine.GameObject.Instantiate(_screenSelectGuildPrefab);
        _screenSelectGuild.transform.SetParent(_canvasSub.transform);
        _screenSelectGuild.transform.localPosition = new Vector3(0, 0, 0);
        _screenSelectGuild.transform.localScale = new Vector3(1, 1, 1);
        _screenSelectGuild.GetComponent<SelectGuildManager>().Initialized(selectGuildManager_In);
        _screenSelectGuild.name = _screenSelectGuildPrefab.name;
    }

    private void CreateCharaInfoScreen(CHARAINFO.CharaInfoManager_in charaInfoManager_In)
    {
        _screenCharaInfo = UnityEngine.GameObject.Instantiate(_screenCharaInfoPrefab);
        _screenCharaInfo.transform.SetParent(_canvasSub.transform);
        _screenCharaInfo.transform.localPosition = new Vector3(0, 0, 0);
        _screenCharaInfo.transform.localScale = new Vector3(1, 1, 1);
        _screenCharaInfo.GetComponent<CHARAINFO.CharaInfoManager>().Initialized(charaInfoManager_In);
        _screenCharaInfo.name = _screenCharaInfoPrefab.name;
    }

    private void CreateAmuletInfoScreen(AMULET.AmuletInfoManager_In amuletInfoManager_In)
    {
        _screenAmuletInfo = UnityEngine.GameObject.Instantiate(_screenAmuletInfoPrefab);
        _screenAmuletInfo.transform.SetParent(_canvasSub.transform);
        _screenAmuletInfo.transform.localPosition = new Vector3(0, 0, 0);
        _screenAmuletInfo.transform.localScale = new Vector3(1, 1, 1);
        _screenAmuletInfo.GetComponent<AMULET.AmuletInfoManager>().Initialized(amuletInfoManager_In);
        _screenAmuletInfo.name = _screenAmuletInfoPrefab.name;

    }

    private void CreateAchieveScreen(ACH.AchieveManager_in AchieveManager_In)
    {
        _screenAchieve = UnityEngine.GameObject.Instantiate(_screenAchievePrefab);
        _screenAchieve.transform.SetParent(_canvasSub.transform);
        _screenAchieve.transform.localPosition = new Vector3(0, 0, 0);
        _screenAchieve.transform.localScale = new Vector3(1, 1, 1);
        _screenAchieve.GetComponent<AchieveManager>().Initialized(AchieveManager_In);
        _screenAchieve.name = _screenAchievePrefab.name;
    }

    /// <summary>
    /// On mobile the tutorial is scaled to 1.1, like the magic select and rest screens.
    /// </summary>
    private void CreateTutorialScreen(TUT.TutorialManager_in tutorialManager_In)
    {
        _screenTutorial = UnityEngine.GameObject.Instantiate(_screenTutorialPrefab);
        _screenTutorial.transform.SetParent(_canvasSub.transform);
        _screenTutorial.transform.localPosition = new Vector3(0, 0, 0);
        if (IsMobile())
        {
            _screenTutorial.transform.localScale = new Vector3(1.1f, 1.1f, 1);
        }
        else
        {
            _screenTutorial.transform.localScale = new Vector3(1, 1, 1);
        }

        _screenTutorial.GetComponent<TUT.TutorialManager>().Initialized(tutorialManager_In);
        _screenTutorial.name = _screenTutorialPrefab.name;

    }

    private void CreateInfomationScreen(INFO.InfomationManager_In infomationManager_In)
    {
        _screenInfomation = UnityEngine.GameObject.Instantiate(_screenInfomationPrefab);
        _screenInfomation.transform.SetParent(_canvasSub.transform);
        _screenInfomation.transform.localPosition = new Vector3(0, 0, 0);
        _screenInfomation.transform.localScale = new Vector3(1, 1, 1);

        _screenInfomation.GetComponent<INFO.InfomationManager>().Initialized(infomationManager_In);

        _screenInfomation.name = _screenInfomationPrefab.name;


    }

    /// <summary>
    /// Shares the prefab and field with CreateInfomationScreen and differs only in calling
    /// CutInitialized.
    /// </summary>
    private void CreateInfomationScreenCut(INFO.InfomationManager_In infomationManager_In)
    {
        _screenInfomation = UnityEngine.GameObject.Instantiate(_screenInfomationPrefab);
        _screenInfomation.transform.SetParent(_canvasSub.transform);
        _screenInfomation.transform.localPosition = new Vector3(0, 0, 0);
        _screenInfomation.transform.localScale = new Vector3(1, 1, 1);

        _screenInfomation.GetComponent<INFO.InfomationManager>().CutInitialized(infomationManager_In);

        _screenInfomation.name = _screenInfomationPrefab.name;


    }



    private void CreateLibraryScreen(LIB.LibraryManager_in libraryManager_In)
    {
        _screenLibrary = UnityEngine.GameObject.Instantiate(_screenlibraryPrefab);
        _screenLibrary.transform.SetParent(_canvasSub.transform);
        _screenLibrary.transform.localPosition = new Vector3(0, 0, 0);
        _screenLibrary.transform.localScale = new Vector3(1, 1, 1);
        _screenLibrary.GetComponent<LIB.LibraryManager>().Initialized(libraryManager_In);

        _screenLibrary.name = _screenlibraryPrefab.name;

    }

    private void CreateLanguageSelectScreen()
    {
        _screenLanguageSelect = UnityEngine.GameObject.Instantiate(_screenLanguageSelectPrefab);
        _screenLanguageSelect.transform.SetParent(_canvasSub.transform);
        _screenLanguageSelect.transform.localPosition = new Vector3(0, 0, 0);
        _screenLanguageSelect.transform.localScale = new Vector3(1, 1, 1);
        _screenLanguageSelect.GetComponent<CALBETEC.LanguageSelectManager>().Initialize();

        _screenLanguageSelect.name = _screenLanguageSelectPrefab.name;
    }

    /// <summary>
    /// Ids without a case, such as LOG, TUTORIAL, INFO, SELECT_LANG and BATTLE_MULTI, return null,
    /// as do closed screens.
    /// </summary>
    public GameObject GetScreenObject(ESCREEN eSCREEN)
    {
        GameObject screenobj = null;
        switch (eSCREEN)
        {
            case ESCREEN.DUGEON:
                screenobj = _screenDungeon;
                break;
            case ESCREEN.SAVELOAD:
                screenobj = _screenSaveLoad;
                break;
            case ESCREEN.SELECTGUILD:
                screenobj = _screenSelectGuild;
                break;
            case ESCREEN.SELECTMAGIC:
                screenobj = _screenSelectMagic;
                break;
            case ESCREEN.AMULETSELECT:
                screenobj = _screenAmuletSelect;
                break;
            case ESCREEN.BOOKSHELF:
                screenobj = _screenBookShelf;
                break;
            case ESCREEN.CHARASELECT:
                screenobj = _screenCharaSelect;
                break;
            case ESCREEN.CHARAINFO:
                screenobj = _screenCharaInfo;
                break;
            case ESCREEN.RANKBONUS:
                screenobj = _screenRankBonus;
                break;
            case ESCREEN.REST:
                screenobj = _screenRest;
                break;
            case ESCREEN.RESULT:
                screenobj = _screenResult;
                break;
            case ESCREEN.AMULETINFO:
                screenobj = _screenAmuletInfo;
                break;
            case ESCREEN.ARCHIV:
                screenobj = _screenAchieve;
                break;
            case ESCREEN.BATTLE:
                screenobj = _screenBattle;
                break;
            case ESCREEN.REWARD:
                screenobj = _screenReward;
                break;
            case ESCREEN.CUT:
                screenobj = _screenCutScene;
                break;
            case ESCREEN.OPTION:
                screenobj = _screenOption;
                break;
            case ESCREEN.TITLE:
                screenobj = _screenTitle;
                break;
            case ESCREEN.GUILD:
                screenobj = _screenGuild;
                break;
            case ESCREEN.LIBRARY:
                screenobj = _screenLibrary;
                break;
            case ESCREEN.LOGO:
                screenobj = _screenLogo;
                break;
        }
        return screenobj;
    }

    public GameObject GetCutScreen()
    {
        return _screenCutScene;
    }

    public GameObject GetScreenDungeon()
    {
        return _screenDungeon;
    }

    public GameObject GetResultScreen()
    {
        return _screenResult;
    }

    public GameObject GetRewardScreen()
    {
        return _screenReward;
    }

    public GameObject GetScreenBDUI()
    {
        return _screenBDUI;

    }

    public GameObject GetScreenBattle()
    {
        return _screenBattle;
    }

    public GameObject GetScreenHelp()
    {
        return _screenTutorial;
    }


    /// <summary>
    /// Returns the bookshelf GameObject, not its BookShelfManager component.
    /// </summary>
    public GameObject GetBookShelfManager()
    {
        return _screenBookShelf;
    }

    /// <summary>
    /// Returns the live reference, so changes made by callers are part of the next Save.
    /// </summary>
    public SaveData GetSaveData()
    {
        return _saveData;
    }

    public SystemSaveData GetSystemSaveData()
    {
        return _systemSaveData;
    }

    public GameObject GetScreenReward()
    {
        return _screenReward;
    }


    public void DeleteSaveData_switch(int slot)
    {
        // This removes the stored "CALBETEC{slot}" data and every index entry for the slot, then
        // persists the system data at once.
        SaveDataManager.Ins.Delete("CALBETEC" + slot.ToString());
        _systemSaveData.SaveDataIndex.RemoveAll(si => si.Slot == slot);
        SystemDataSave();
    }

    /// <summary>
    /// Deletes only the slot file. Unlike DeleteSaveData_switch, it leaves SaveDataIndex and the
    /// system data as they are.
    /// </summary>
    public void DeleteSaveData(int slot)
    {
        ES3.DeleteFile("CALBETEC" + slot.ToString() + ".es3");
    }

    /// <summary>
    /// Both paths store flg, so the flag ends up equal to the argument.
    /// </summary>
    public void SwitchAutoSaveStop(bool flg)
    {
        if (_AutoSaveStopFlg == true && flg == false)
        {
            _AutoSaveStopFlg = flg;
            return;
        }
        _AutoSaveStopFlg = flg;
    }

    /// <summary>
    /// Returns early while autosave is stopped. Otherwise it stamps lastSaveTime, saves the play
    /// time, copies the random generation count into tmpQuestData when that exists, then writes the
    /// current slot.
    /// </summary>
    public void AutoSave(bool message = true,bool dungeon=false,bool books=false, bool withoutindex=false)
    {
        Debug.Log("AutoSave() : "+ _saveData.SLOT.ToString() + " at " + DateTime.Now.ToString("HH:mm:ss.fff"));
        if (_AutoSaveStopFlg == true)
        {
            Debug.Log("==> Call AutoSave() Stop");
            return;
        }
        // 重複させないためにチュートリアル最終ストーリー視聴後の場合はスルー
        if (_saveData.archiverecord.eCLREARCUTIDs.FindIndex(ec => ec == systemVariableMaster.SystemPrm.AutoSaveKeyCut) != 0)
        {
            lastSaveTime = DateTime.UtcNow;
            SingletonMonoBehaviour<TimerManager>.Ins.SavePlayTime();
            if (_saveData.tmpQuestData != null)
            {
                // The generator's current count is written into the quest data before the save.
                _saveData.tmpQuestData.RandomCount = CALBETECRandom.GetRandomGenerationCount();
            }
            Save(_saveData.SLOT);
        }

        Debug.Log("AutoSave() End　: " + _saveData.SLOT.ToString() + " at " + DateTime.Now.ToString("HH:mm:ss.fff"));
    }

    public void Save(int slot)
    {
        // Slot 2 is written under key "2" in file "CALBETEC2.es3". Load and DeleteSaveData build the
        // same names, so all three must change together.
        ES3.Save(slot.ToString(), _saveData, "CALBETEC" + slot.ToString() + ".es3");
    }


    /// <summary>
    /// Starts the play timer and reports success without awaiting anything.
    /// </summary>
    public async UniTask<bool> Load_Switch(int slot)
    {
        bool flg = true;

        SingletonMonoBehaviour<TimerManager>.Ins.SetStart();

        return flg;
    }

    /// <summary>
    /// Reads slot N from the file for N when both the file and the key exist. Otherwise it creates
    /// a new SaveData component for that slot. If ES3.Load throws, _saveData keeps its previous
    /// value and false is returned, and the play timer is started either way.
    /// </summary>
    public bool Load(int slot)
    {
        bool flg = true;
        try
        {
            if ((ES3.FileExists("CALBETEC" + slot.ToString() + ".es3") && ES3.KeyExists(slot.ToString(), "CALBETEC" + slot.ToString() + ".es3")))
            {
                _saveData = ES3.Load<SaveData>(slot.ToString(), "CALBETEC" + slot.ToString() + ".es3");

                // InitializedExSaveData runs only on a loaded, non-null object.
                if (_saveData != null)
                {
                    _saveData.InitializedExSaveData();
                }
            }
            else
            {
                //新規データ作成
                gameObject.AddComponent<SaveData>();
                SaveData saveData = gameObject.GetComponent<SaveData>();
                saveData.SLOT = slot;
                _saveData = saveData;
                _saveData.Initialized();
            }
        }
        catch (Exception)
        {
            flg = false;
        }

        SingletonMonoBehaviour<TimerManager>.Ins.SetStart();

        return flg;
    }

    /// <summary>
    /// Same new-data path as Load's else branch, but the play timer is not started.
    /// </summary>
    public void NewGame(int slot)
    {
        gameObject.AddComponent<SaveData>();
        SaveData saveData = gameObject.GetComponent<SaveData>();
        saveData.SLOT = slot;
        _saveData = saveData;
        _saveData.Initialized();
    }

    /// <summary>
    /// Updates or adds the slot's summary by slot number, rebuilding the character list from
    /// PlayableCharacters, then writes the system data. For example, saving slot 1 twice keeps one
    /// entry whose rank and play time are overwritten.
    /// </summary>
    public void UpdateSystemSaveIndex()
    {
        SaveList saveList = _systemSaveData.SaveDataIndex.Find(a => a.Slot == _saveData.SLOT);
        if (saveList == null)
        {
            var sl = new SaveList();
            sl.Slot = _saveData.SLOT;
            sl.Rank = _saveData.Rank;
            sl.PlyaTime = _saveData.archiverecord.PlyaTime;
            sl.eCHARAIDs = new List<CHAR.ECHARAID> { };
            foreach (CharaData cd in _saveData.PlayableCharacters)
            {
                sl.eCHARAIDs.Add(cd.PlayerData.eCHARAID);
            }
            if (_systemSaveData.SaveDataIndex == null)
            {
                _systemSaveData.SaveDataIndex = new List<SaveList>();
            }
            _systemSaveData.SaveDataIndex.Add(sl);
        }
        else
        {
            saveList.Slot = _saveData.SLOT;
            saveList.Rank = _saveData.Rank;
            saveList.PlyaTime = _saveData.archiverecord.PlyaTime;
            saveList.eCHARAIDs.Clear();
            foreach (CharaData cd in _saveData.PlayableCharacters)
            {
                saveList.eCHARAIDs.Add(cd.PlayerData.eCHARAID);
            }

        }
        SystemDataSave();
    }
    /// <summary>
    /// Writes the whole SystemSaveData under the key "SystemData" with no file argument.
    /// SystemDataLoad and IsSystemData check and read that key with no file argument too.
    /// </summary>
    public void SystemDataSave()
    {
        Debug.Log("=> Call SaveSystemData");
        easySaveObject.GetComponent<ES3AutoSaveMgr>().settings.path = "CALBETEC.es3";

        ES3.Save("SystemData", _systemSaveData);
    }
    /// <summary>
    /// True only when both the file CALBETEC.es3 and the key exist.
    /// </summary>
    public bool IsSystemData()
    {
        return (ES3.FileExists("CALBETEC.es3") && ES3.KeyExists("SystemData"));
    }

    /// <summary>
    /// Loads through SaveDataManager instead of ES3. A null result is replaced by a new
    /// SystemSaveData on which OnAfterDeserialize is called by hand.
    /// </summary>
    public async UniTask<SystemSaveData> SystemDataLoad_switch()
    {
        Debug.Log("S02");
        SystemSaveData systemSaveData = await SaveDataManager.Ins.Load<SystemSaveData>("CALBETEC");
        _systemSaveData = systemSaveData;
        Debug.Log("S03");
        if (_systemSaveData == null)
        {
            Debug.Log("S04");
            this._systemSaveData = new SystemSaveData();
            Debug.Log("S05");
            _systemSaveData.OnAfterDeserialize();
        }
        return _systemSaveData;
    }

    /// <summary>
    /// Uses the stored data when the file and key exist. Otherwise it builds a new SystemSaveData,
    /// calls OnAfterDeserialize on it, and keeps that object in _systemSaveData.
    /// </summary>
    public SystemSaveData SystemDataLoad()
    {
        ES3AutoSaveMgr easySave = easySaveObject.GetComponent<ES3AutoSaveMgr>();
        if ((ES3.FileExists("CALBETEC.es3") && ES3.KeyExists("SystemData")))
        {
            easySave.settings.path = "CALBETEC.es3";
            _systemSaveData = ES3.Load<SystemSaveData>("SystemData");
        }
        else
        {
            this._systemSaveData = new SystemSaveData();
            _systemSaveData.OnAfterDeserialize();
        }

        return _systemSaveData;
    }

    /// <summary>
    /// Returns its argument unchanged, 1.0 by default.
    /// </summary>
    public float GetVolume(float vol = 1.0f)
    {
        return vol;
    }

    public GameObject GetMainCanvas()
    {
        return _canvasMain;
    }

    public GameObject GetSubCanvas()
    {
        return _canvasSub;
    }

    public GameObject GetTutorialCanvas()
    {
        return _canvasTutorial;
    }

    /// <summary>
    /// Same search as SetScreenSize, but the allowed sizes come from SystemSaveDataManager. Both
    /// fall back to 1920x1080 when no mode matches.
    /// </summary>
    void InitializeResolution()
    {
          var currentReso = new Vector2(Screen.width, Screen.height);
          var targetResos = SystemSaveDataManager.Ins.targetResolutions;
          
          if (targetResos.Any(r => r.x == currentReso.x && r.y == currentReso.y)) {
              return;
          }
          
          var fitted = Screen.resolutions
               .Select(x => new Vector2Int(x.width, x.height))
               .OrderByDescending(r => r.x * r.y) // 面積大きい順で探索
               .FirstOrDefault(r => targetResos.Any(x => x == r));
          
          if(fitted == default) {
              fitted = new Vector2Int(1920, 1080);
          }
          
          Screen.SetResolution(fitted.x, fitted.y, Screen.fullScreen);
        }
    /// <summary>
    /// Returns null when obj is null. The callers below use the result directly, so each canvas
    /// must be assigned.
    /// </summary>
    private CanvasGroup GetCanvasGroup(GameObject obj)
    {
        return obj?.GetComponent<CanvasGroup>();
    }
    /// <summary>
    /// Starts the timed lock only when none is tracked. A second call while locked logs and
    /// returns.
    /// </summary>
    public void CoFoceScreenControlWait()
    {
        if (screenControlCoroutine != null)
        {
            Debug.Log("FoceScreenControlWait 既にLock済み");
            return;
        }

        screenControlCoroutine = StartCoroutine(FoceScreenControlWait());
    }

    /// <summary>
    /// Blocks raycasts and interaction on the master canvas for SystemPrm.ScreenChangeWait seconds,
    /// then restores both and clears the tracking field.
    /// </summary>
    IEnumerator FoceScreenControlWait()
    {
        Debug.Log("Screen Lock FoceScreenControlWait");
        GetCanvasGroup(_mastarCanvas).blocksRaycasts = false;
        GetCanvasGroup(_mastarCanvas).interactable = false;

        yield return new WaitForSeconds(systemVariableMaster.SystemPrm.ScreenChangeWait);
        Debug.Log("Screen UnLock FoceScreenControlWait");
        GetCanvasGroup(_mastarCanvas).blocksRaycasts = true;
        GetCanvasGroup(_mastarCanvas).interactable = true;
        screenControlCoroutine = null;


    }

    public  void FoceScreenControl_All(bool Flg)
    {
        Debug.Log("Screen Lock FoceScreenControl_All Flg" + Flg.ToString());
        // Stopping the tracked lock early also restores _mastarCanvas. Otherwise these
        // methods touch only the main, sub and dialog canvases.
        if(screenControlCoroutine != null)
        {
            StopCoroutine(screenControlCoroutine);
            screenControlCoroutine = null;
            GetCanvasGroup(_mastarCanvas).blocksRaycasts = true;
            GetCanvasGroup(_mastarCanvas).interactable = true;
        }
        GetCanvasGroup(_canvasMain).blocksRaycasts = Flg;
        GetCanvasGroup(_canvasMain).interactable = Flg;

        GetCanvasGroup(_canvasSub).blocksRaycasts = Flg;
        GetCanvasGroup(_canvasSub).interactable = Flg;

        GetCanvasGroup(_canvasSubDialog).blocksRaycasts = Flg;
        GetCanvasGroup(_canvasSubDialog).interactable = Flg;

    }

    /// <summary>
    /// Same as FoceScreenControl_All, but leaves the dialog canvas as it is.
    /// </summary>
    public void FoceScreenControl_Main_Sub(bool Flg)
    {
        if (screenControlCoroutine != null)
        {
            StopCoroutine(screenControlCoroutine);
            screenControlCoroutine = null;
            GetCanvasGroup(_mastarCanvas).blocksRaycasts = true;
            GetCanvasGroup(_mastarCanvas).interactable = true;
        }
        Debug.Log("Screen Lock FoceScreenControl_Main_Sub Flg" + Flg.ToString());
        GetCanvasGroup(_canvasMain).blocksRaycasts = Flg;
        GetCanvasGroup(_canvasMain).interactable = Flg;

        GetCanvasGroup(_canvasSub).blocksRaycasts = Flg;
        GetCanvasGroup(_canvasSub).interactable = Flg;

    }

    /// <summary>
    /// Only the sub canvas changes, after any tracked lock is stopped.
    /// </summary>
    public void FoceScreenControl_Sub(bool Flg)
    {
        if (screenControlCoroutine != null)
        {
            StopCoroutine(screenControlCoroutine);
            screenControlCoroutine = null;
            GetCanvasGroup(_mastarCanvas).blocksRaycasts = true;
            GetCanvasGroup(_mastarCanvas).interactable = true;
        }
        Debug.Log("Screen Lock FoceScreenControl_Sub Flg" + Flg.ToString());

        GetCanvasGroup(_canvasSub).blocksRaycasts = Flg;
        GetCanvasGroup(_canvasSub).interactable = Flg;

    }

    /// <summary>
    /// Closes the current cut scene first unless TutorialSkipFlg is set, then opens the tutorial
    /// cut from the TUTORIAL master with an empty EndEvent.
    /// </summary>
    public void OpenTutorialCutScreen(ECUTID eCUTID)
    {
        Debug.Log("==> OpenTutorialCutScreen");

        if (TutorialSkipFlg == false)
            SingletonMonoBehaviour<GameManager>.Ins.CloseCutScreen(null, false, EBGM.NONE);

        var cutManagerIn = new CutSceneManager_in();

        cutManagerIn.eCUTID1 = eCUTID;
        cutManagerIn.cUT_MASTER_TYPE = CUT_MASTER_TYPE.TUTORIAL;
        var unityevent = new UnityEvent();
        cutManagerIn.EndEvent = unityevent;

        SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(cutManagerIn);

    }
    public void ReturnTitle()
    {
        // Reloads the active scene by its name.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);

    }

}
