/*
 * Runs a dungeon run as a scene-wide singleton. Init reads the quest and starting floor from a
 * DungeonManager_In, gathers master data, cameras and BDUI panels from other singletons, loads the
 * save data and resets the party. It then passes control to a story event, a direct boss cut
 * scene, or DungeonInit, which builds the floor UI, awaits the floor start and saves. Room taps
 * and swipes both start the MoveChara coroutine, and _semFlg lets only one start at a time. Pan
 * camera mode hides the dungeon UI and later restores it, and most steps read or write _saveData,
 * so ReadSaveData has to run before them.
 */
using QUEST;
using EV;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DUN;
using CHAR;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using SYS;
using System;
using AUDIO;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks.Triggers;
using DG.Tweening;
using COMDATA;
using System.Text.Json;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using BDUI;
using ACH;
using AMULET;
using Sirenix.OdinInspector;
using static COMDATA.BUFFDEBUFF;
using CAM;
using DUNRANK;
using static DUNGEON.DungeonManager;
using UniRx;

using System.Runtime.ExceptionServices;


namespace DUNGEON
{
    /// <summary>
    /// ダンジョン管理クラス
    /// </summary>
    public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager>
    {
        #region 変数領域

        /// <summary>
        /// 重複防止フラグ
        /// </summary>
        private bool _semFlg = false;


        /// <summary>
        /// イベント番号
        /// </summary>
        private int _eventNum = 0;

        /// <summary>
        /// ダンジョン選択画面フラグ
        /// </summary>
        private bool _dungeonSelectFlg = false;

        /// <summary>
        /// シナリオフラグ
        /// </summary>
        private bool _dungeonCenarioFlg = false;

        /// <summary>
        /// 現在の階数
        /// </summary>
        private int _currentFloor = 1;


        /// <summary>
        /// 現在部屋の種類
        /// </summary>
        private EV.EROOMTYPE _currenteROOMTYPE;

        /// <summary>
        /// 現在クエストID
        /// </summary>
        private QUEST.EQUESTID eQUESTID;

        /// <summary>
        /// 現在ダンジョンID
        /// </summary>
        private DUN.EDUNGEONID eDUNGEONID;

        /// <summary>
        /// 現在のクエストに用いている各マスター参照情報（クエストマスターから接続させる用）
        /// </summary>
        private Quest _quest;

        /// <summary>
        /// ゲームマネージャー参照
        /// </summary>
        private GameManager _gameManager;

        /// <summary>
        /// ルームイベントマスター参照
        /// </summary>
        private RoomEventMaster _roomEventMaster;

        /// <summary>
        /// クエストマスター参照
        /// </summary>
        private QuestMaster _questMaster;

        /// <summary>
        /// ダンジョンマスター参照
        /// </summary>
        private DungeonMaster _dungeonMaster;

        /// <summary>
        /// システムバリアブルマスター
        /// </summary>
        private SystemVariableMaster _systemVariableMaster;

        /// <summary>
        /// スクリーンダンジョン情報
        /// </summary>
        private ScreenDungeonVariable _dungeonVariable;

        /// <summary>
        /// ランクマスター参照
        /// </summary>
        DungeonRankTableMaster rankTableMaster;

        /// <summary>
        /// 駒管理
        /// </summary>
        [SerializeField]
        private DungeonCharaPieceManager _dungeonCharaPieceManager;

        /// <summary>
        /// アクセスUIオブジェクト
        /// </summary>
        [SerializeField]
        private List<EUIOBJ> AccseceUIOBJs;

        /// <summary>
        /// ダンジョンマネージャーIN
        /// </summary>
        DungeonManager_In _dungeonManager_In;

        /// <summary>
        /// 詳細画面表示時アクセスUI
        /// </summary>
        [SerializeField]
        private List<EUIOBJ> _accseceDetailScreenUIOBJs;

        /// <summary>
        /// カバー
        /// </summary>
        [SerializeField]
        private GameObject _cover;

        /// <summary>
        /// 現在の駒位置Map内番号
        /// </summary>
        private int _currentPlayerSteps = 0;

        /// <summary>
        /// roomPrefab
        /// </summary>
        [SerializeField]
        private GameObject _roomPrefab;

        /// <summary>
        /// NodeIdの最大数
        /// </summary>
        private const int NODEMAX = 4;

        /// <summary>
        /// 進んだ先の部屋を意図的にとっておくためのやつ-.-
        /// </summary>
        private GameObject _tmpRoomObject;

        /// <summary>
        /// セーブデータ
        /// </summary>
        SaveData _saveData;

        /// <summary>
        /// メインカメラオブジェクト
        /// </summary>
        private GameObject _mainCameraObject;

        /// <summary>
        /// UIカメラオブジェクト
        /// </summary>
        private GameObject _uiCameraObject;

        /// <summary>
        /// 通った道を除くextion
        /// </summary>
        private EROOMCONNECT eDIRECTION;

        /// <summary>
        /// キャラスタイタステータスUIいれ
        /// </summary>
        private GameObject _bDUiCharaStatus;

        /// <summary>
        /// キャラスタイタスUIPrefabs
        /// </summary>
        [SerializeField]
        private GameObject _bDUIStatusPrefab;

        /// <summary>
        /// アイテムUI入れ
        /// </summary>
        private GameObject _bDUiItem;

        /// <summary>
        /// BDUIアイテムマネージャー
        /// </summary>
        private BDUIItemManager _bDUIItemManager;

        /// <summary>
        /// ラクリマ入れ
        /// </summary>
        private GameObject _bDUILacrima;

        /// <summary>
        /// パンカメラUI入れ
        /// </summary>
        private GameObject _bDUICameraControl;



        /// <summary>
        /// パンカメラ制御フラグ
        /// </summary>
        public bool PANCameraFlg = false;

        /// <summary>
        /// BDUI登録スクリーン参照
        /// </summary>
        GameObject _screenBDUI;

        /// <summary>
        /// ランタカメラUIいれ
        /// </summary>
        GameObject _bDUILantern;

        /// <summary>
        /// ナビ入れ
        /// </summary>
        GameObject _bDUINavigate;

        /// <summary>
        /// アミュレットUIいれ
        /// </summary>
        GameObject _bDUIAmulet;

        /// <summary>
        /// ダンジョンインフォUIいれ
        /// </summary>
        GameObject _bDUIINFO;

        /// <summary>
        /// EBGMバックアップ
        /// </summary>
        EBGM _backUpBGM;

        /// <summary>
        /// メニューUI入れ
        /// </summary>
        GameObject _bDUIMenu;


        /// <summary>
        /// Party data indexed in step with the status cards: InitBcUICharaStatusCanvas pairs card
        /// SEQ with _playerDatas[SEQ], so this list needs at least as many entries as
        /// _saveData.charaDatas.
        /// </summary>
        List<CharaData> _playerDatas;

        /// <summary>
        /// ダンジョン情報
        /// </summary>
        private Dungeon _dungeon;

        /// <summary>
        /// オプションデータ
        /// </summary>
        private OptionData _optionData;

        /// <summary>
        /// 現在のクエストの詳細
        /// </summary>
        public QUEST.QuestDetails CurrentQuestDetails;

        /// <summary>
        /// 部屋の確率内最大数
        /// </summary>
        private int _roomProbMax = 0;

        /// <summary>
        /// 一つ前のランダム戦闘
        /// </summary>
        private int _prevRandomBattle = -1;

        private bool _randomBattleDefeat = false;

        /// <summary>
        /// チュートリアルUI用選択オブジェクト
        /// </summary>
        private GameObject _tutrialUI_prevSelectedObj;

        /// <summary>
        /// Holders for shortcut-related objects.
        /// </summary>
        private GameObject _shortCutButtonBugClose;
        private GameObject _shortCutCameraPan;
        private GameObject _shortCutBDUINavigate;

        /// <summary>
        /// Public room position value that other classes can read and write.
        /// </summary>
        public Vector2 SelectRoomPos;

        /// <summary>
        /// Copied from DungeonManager_In.tutorialFlg during a fresh Init; the resume path leaves it
        /// as it was.
        /// </summary>
        private bool _tutorialFlg = false;

        private bool _cancelStoryBehaviorFlg;


        /// <summary>
        /// Input action reference assigned from outside this class, such as in the Inspector, since
        /// the field is public.
        /// </summary>
        public InputActionReference CombinedInputAction;

        /// <summary>
        /// UniRx container that holds subscriptions so they can all be disposed of together; it is
        /// created with the component.
        /// </summary>
        private CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// 入力有効フラグ
        /// </summary>
        private bool _InputEnableFlg;

        /// <summary>
        /// チュートリアル終了時イベント
        /// </summary>
        private Action _tutorialEndEvent;

        #endregion


        /// <summary>
        /// ルームタイルのクリックイベントの時の呼び出し
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="roomobject"></param>
        public void OnRoomTile(Vector2 Id, GameObject roomobject)
        {

            // The shared BDUI common event runs before the move request, so it still fires when
            // TouchRoom ignores the tap because a move is already running.
            _screenBDUI.GetComponent<BDUIManager>().onCallCommonEventCall();
            Debug.Log("==> Call OnRoomTile" + Id.ToString());
            TouchRoom(Id, roomobject);
        }

        /// <summary>
        /// ダンジョン画面上のEvent全OFF
        /// </summary>
        /// <param name="enabledFlg"></param>
        private void EnableEventListerner(bool enabledFlg)
        {
            // GetComponentInChildren<Transform> finds this GameObject's own Transform first, so
            // the loops below go over direct children only, not deeper descendants.
            var list = this.gameObject.GetComponentInChildren<Transform>();
            if (list.childCount == 0)
            {
                return;
            }

            // Only EventTrigger components on direct children are switched here; triggers further
            // down the hierarchy are left unchanged.
            foreach (Transform t in list)
            {
                if (t.GetComponent<EventTrigger>() != null)
                {
                    t.GetComponent<EventTrigger>().enabled = enabledFlg;
                }
            }
            var list2 = this.gameObject.GetComponentInChildren<Transform>();
            if (list.childCount == 0)
            {
                return;
            }

            // A second pass does the same for Button components, so both pointer triggers and UI
            // buttons on direct children follow enabledFlg.
            foreach (Transform t in list2)
            {
                if (t.GetComponent<Button>() != null)
                {
                    t.GetComponent<Button>().enabled = enabledFlg;
                }
            }
        }

        /// <summary>
        /// ダンジョン初期化処理
        /// </summary>
        public void Init(DungeonManager_In dungeonManager_In)
        {
          
          // The guild screen is closed first on both the fresh and the resume path.
          SingletonMonoBehaviour<GameManager>.Ins.CloseGuildScreen();
           
            // A resumed run is rebuilt entirely by ResumeInit, so none of the fresh-start setup
            // below runs and the timer is not restarted.
            if (dungeonManager_In.Resume)
            {
             
                ResumeInit(dungeonManager_In);
                return;
            }


            SingletonMonoBehaviour<TimerManager>.Ins.SetStart();
            // The input is stored before anything else because later steps, such as
            // DirectQuestEvent and DungeonInit, read eDEFFID, DbgScreenShotMode and other values
            // from _dungeonManager_In.
            this._dungeonManager_In = dungeonManager_In;

            _tutorialFlg = _dungeonManager_In.tutorialFlg;

            _currentFloor = dungeonManager_In.startfloor;

            eQUESTID = dungeonManager_In.eQUESTID;


            // Finds the quest whose ID matches; the floor details come from it by matching
            // FloorNumber directly to _currentFloor, not through the looping index from
            // GetQuestDetaleIndex.
            _quest = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(qu => qu.ID == eQUESTID);

            CurrentQuestDetails = _quest.QUESTDETAILs.Find(qd => qd.FloorNumber == _currentFloor);




            // The system master has to be assigned before CharaInit, which reads its debug
            // parameters.
            _systemVariableMaster = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster;
            _dungeonVariable = _systemVariableMaster.ScreenDungeon;

            _mainCameraObject = SingletonMonoBehaviour<GameManager>.Ins.mainCameraObject;
            _uiCameraObject = SingletonMonoBehaviour<GameManager>.Ins.uiCameraObject;
            _roomEventMaster = SingletonMonoBehaviour<GameManager>.Ins.roomEventMaster;
            _screenBDUI = SingletonMonoBehaviour<BDUIManager>.Ins.gameObject;
            // Each BDUI panel is fetched once here by its EUIOBJ key and cached, so later code can
            // show or hide it without looking it up again.
            _bDUiCharaStatus = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS);
            _bDUiItem = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.ITEM);
            _bDUILacrima = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LACRIMA);
            _bDUINavigate = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.NAVI);
            _bDUIMenu = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.MENU);
            _bDUIINFO = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.DUNGEONINFO);
            _bDUILantern = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LANTERN);
            _bDUIAmulet = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.AMULET);
            _bDUIItemManager = SingletonMonoBehaviour<BDUIItemManager>.Ins;
            _bDUICameraControl = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CAMERA);
          
            //カメラの初期化処理
            CameraInit();

            //セーブデータの読み込み
            ReadSaveData();
            // The loaded save's current dungeon and battle-resume flag are cleared right after
            // ReadSaveData, so a fresh start never carries over a previous run's position or
            // battle state.
            _saveData.currentDungeon = null;
            _saveData.BattleResumeFlg = false;

            //キャラ達の初期化処理
            CharaInit();

            // The dungeon ID is worked out from the floor details chosen above, so it always
            // matches _currentFloor.
            eDUNGEONID = GetEDUNGEONID(CurrentQuestDetails);


            Debug.Log("test_Init => EventScence()");
            // Two early exits follow: a pending story scene, or a quest with a direct boss cut
            // scene, each take over the flow. Only when neither applies are the pointer, option
            // button and screen controls switched off and DungeonInit started.
            if (EventScence())
            {
                return;
            }
            if (DirectQuestEvent()) return;
            SingletonMonoBehaviour<UtilityManager>.Ins.EnableDungeonPointer(false);
            //完全に見えなくしてやる
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            //ボタンエネーブル
            SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);
            SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_All(false);
            // DungeonInit is async void, so Init returns as soon as it reaches its first await;
            // the screenshot coroutine below may start before the floor has finished starting.
            DungeonInit();

            if (_dungeonManager_In.DbgScreenShotMode)
            {
                StartCoroutine(DebgScreenShot(_dungeonManager_In.ScreenShotData));
            }
        }

        /// <summary>
        /// 無限クエストのフロア
        /// </summary>
        /// <returns></returns>
        private int GetMugenFloorIndex()
        {
            // Maps the running floor number of an endless quest onto a defined detail floor.
            // Floors up to the number of details are used as they are; later floors cycle through
            // the range from StartLoopNum to the last detail floor.
            Debug.Log("==> Call GetMugenFloorIndex()");
            int ret = _currentFloor;
            int specialsCount = _quest.QUESTDETAILs.Count;

            // Length of the repeating range. Example: 10 details and StartLoopNum 6 give loop = 10
            // − 6 + 1 = 5, covering floors 6 to 10.
            int loop = specialsCount - _quest.MUGENPRM.StartLoopNum + 1;

            if (specialsCount < _currentFloor)
            {
                // With those numbers, floor 12 gives (12 − 6) % 5 = 1 and then 6 + 1 = 7. Floor 11
                // gives 0 and then 6, so floors 11, 12, ... repeat 6, 7, 8, 9, 10.
                ret = (_currentFloor - _quest.MUGENPRM.StartLoopNum) % loop;
                ret = _quest.MUGENPRM.StartLoopNum + ret;
            }

            Debug.Log("==> ret : " + ret.ToString());
            return ret;
        }

        /// <summary>
        /// クエストの詳細をとってくるインデックスをゲット
        /// </summary>
        /// <returns></returns>
        private int GetQuestDetaleIndex()
        {
            // The -1 start value is always overwritten by one of the two branches.
            int ret = -1;
            // Only MUGEN quests loop; every other quest type uses the current floor number
            // directly as the index.
            if (_quest.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
            {
                ret = GetMugenFloorIndex();
            }
            else
            {
                ret = _currentFloor;
            }
            return ret;
        }

        //ステップ制クエストのシナリオ間
        /// <summary>
        /// イベントシナリオチェックからのダンジョン初期化
        /// </summary>
        private void ReCheckStoryCut()
        {
            // Same decision as the end of Init: a story scene takes priority, otherwise the floor
            // is set up. This path does not check for a direct quest event and does not reset the
            // characters again.
            if (EventScence())
            {
                return;
            }
            DungeonInit();
        }


        /// <summary>
        /// Decides whether this quest skips the dungeon and goes straight to a boss cut scene for
        /// the chosen difficulty. If so, it resets the run's holdings, writes the save data and
        /// opens the cut scene, returning true so Init stops.
        /// </summary>
        private bool DirectQuestEvent()
        {
            bool directFlg = false;
            CutSceneManager_in cutSceneManager_In = new CutSceneManager_in();
            cutSceneManager_In.eCUTINTEXTTIMING = ECUTINTEXTTIMING.ENCOUNT_BOSS;


            //CUT.ECUTID.NONEより判定
            foreach (BattleQuest battleQuest in _quest.BallteQuests)
            {
                // Only the first battle quest whose difficulty matches is used, because both
                // branches below end with break.
                if (battleQuest.eDEFFID == _dungeonManager_In.eDEFFID)
                {
                    // A first-time cut, when one is set and not yet marked as cleared, is used
                    // instead of the regular eCUTID. Once it has been cleared, later runs fall
                    // through to the regular cut.
                    if (battleQuest.eCUTID_FIRST != CUT.ECUTID.NONE)
                    {
                        if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(battleQuest.eCUTID_FIRST))
                        {
                            cutSceneManager_In.eCUTID1 = battleQuest.eCUTID_FIRST;
                            cutSceneManager_In.enemyGroupData = battleQuest.DirectEnemy;
                            // The cut scene's enemy ID is taken from the first enemy of the first
                            // group in DirectEnemy, so that structure needs at least one group
                            // holding at least one enemy.
                            cutSceneManager_In.CUT_ENEMYID = battleQuest.DirectEnemy.eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID;
                            directFlg = true;
                            cutSceneManager_In.BattleWaveCountFlg = battleQuest.BattleWaveCountFlg;
                            break;
                        }
                    }
                    cutSceneManager_In.eCUTID1 = battleQuest.eCUTID;
                    cutSceneManager_In.enemyGroupData = battleQuest.DirectEnemy;
                    cutSceneManager_In.CUT_ENEMYID = battleQuest.DirectEnemy.eNEMYGROUPs[0].eNEMYDATAs[0].eNEMYID;
                    directFlg = true;
                    cutSceneManager_In.BattleWaveCountFlg = battleQuest.BattleWaveCountFlg;
                    break;
                }
            }
            if (directFlg)
            {
                cutSceneManager_In.eADDRES = CUT.EADDRES.Dungeon;
                // These listeners run in order after the cut scene: record the difficulty's clear
                // cut, write the result record without character data, restore the camera, then
                // reopen the guild screen.
                UnityEvent endEvent = new UnityEvent();
                endEvent.AddListener(() => SetDiffiCultyClearCut());
                endEvent.AddListener(() => SetResultRecode(charaDataSkip: true));
                endEvent.AddListener(() => CameraInit());
                endEvent.AddListener(() => OpenGuildScreen());
                cutSceneManager_In.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.DUNGEON_QUEST_EVENT;
                cutSceneManager_In.EndEvent = endEvent;
                cutSceneManager_In.SkipBattleLoseResult = true;
                        
                //保持:コインをリセット
                _saveData.JEWEL = 0;
                //保持:アイテムをリセット
                _saveData.itemDatas.Clear();
                //保持：ラクリマをリセット
                if (_saveData.lacrimaDatas == null)
                {
                    _saveData.lacrimaDatas = new List<LacrimaData>();
                }
                else
                {
                    _saveData.lacrimaDatas.Clear();
                }

                // One lacrima entry with count 0 is added for every lacrima in the master, so
                // later code can look up any lacrima ID in the list.
                foreach (var lacrimaData in SingletonMonoBehaviour<GameManager>.Ins.lacrimaMaster.Lacrimas)
                {
                    var newLacrimaData = new LacrimaData();
                    newLacrimaData.eLACRIMAID = lacrimaData.ID;
                    newLacrimaData.Number = 0;
                    _saveData.lacrimaDatas.Add(newLacrimaData);
                }

              
                //保持：ラクリマUI
                SingletonMonoBehaviour<BDUILacrimaManager>.Ins.Init();
                InitItemBag();
                SingletonMonoBehaviour<BDUIItemManager>.Ins.Init();

                //保持：BDUI
                SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIDungeonScreen(_quest.ID);

                //保持：キャラUPDATE

                int index = 0;
                // One status card is created per saved character, with indices 0, 1, 2, ... in
                // order, which InitBcUICharaStatusCanvas relies on.
                foreach (var charaData in _saveData.charaDatas)
                {
                    InitBcUICharaStatusCanvas(index);
                    index++;
                }
                _saveData.eRESUME_TYPE = ERESUME_TYPE.DUNGEON;

                //保持：ダンジョン情報

                //チュートリアルやフラグ周り
                _saveData.CleraDungeonDatas.Clear();

                _saveData.tmpQuestData = new TempQuestData();
                _saveData.tmpQuestData.Initialize();
                _saveData.tmpQuestData.Difficulty = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find(df => df.ID == _dungeonManager_In.eDEFFID);
                _saveData.tmpQuestData.eDEFFID = _dungeonManager_In.eDEFFID;
                Debug.Log(" UpdateSaveData => 難易度:" + _dungeonManager_In.eDEFFID.ToString());
                // The seed is the millisecond part of the current time, a value from 0 to 999. It
                // is saved and passed to CALBETECRandom so the same sequence can be reproduced
                // from the save data.
                _saveData.tmpQuestData.RandomSeed = System.DateTime.Now.Millisecond;
                Debug.Log("GetRanDomPlayerPos Random.Range  Seed値" + _saveData.tmpQuestData.RandomSeed.ToString());
                CALBETECRandom.SetSeed(_saveData.tmpQuestData.RandomSeed);

                // The floor-start snapshot and the entry data are saved before the cut scene
                // opens, so the run is on record even if the cut scene is left partway through.
                UpdateSaveData(ESAVETYPE.FLOORSTART);

                SaveEntryData();
                //イベントシーン始動
                SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(cutSceneManager_In);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 難易度クリア時のカットシーンを実績に記録
        /// </summary>
        private void SetDiffiCultyClearCut()
        {
            // The clear cut comes from the difficulty entry whose ID matches the chosen
            // difficulty, and is only written to the achievement records when it is not NONE.
            CUT.ECUTID clearCut = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find(d => d.ID == _dungeonManager_In.eDEFFID).RESULT_CLEAR_CUT;
            if (clearCut != CUT.ECUTID.NONE)
            {
                ACH.UpdateArchiveRecordData_in archiveRecordIn = new ACH.UpdateArchiveRecordData_in();
                archiveRecordIn.eCONDITION = ACH.ECONDITION.CUT_SCENE;
                archiveRecordIn.CUTID = clearCut;
                _saveData.archiverecord.UpdateArchiveRecordData(archiveRecordIn);
            }
        }


        /// <summary>
        /// シナリオイベント用
        /// こいつの宛先はシナリオ
        /// </summary>
        private void DirectResult()
        {
            // Re-enables interaction on this object's CanvasGroup, then saves the floor as cleared
            // before the result screen opens.
            GetComponent<CanvasGroup>().interactable = true;

            UpdateSaveData(ESAVETYPE.FLOORCLER);
            //ResultのUI開かなきゃ大変なことになる
            UnityEvent endEvent = new UnityEvent();
            // Closing the result screen calls ReturnResultScreen; the result is always reported as
            // a win here.
            endEvent.AddListener(() => ReturnResultScreen());
            ResultManager_in resultManager_In = new ResultManager_in();

            SingletonMonoBehaviour<AudioManager>.Ins.PlayBGM(EBGM.TEAM_GATE_RESULT, true);


            resultManager_In.GameResult = true;
            resultManager_In.EndEvent = endEvent;

            // The dungeon pointer is disabled and moved away so it does not show over the result
            // screen.
            SingletonMonoBehaviour<UtilityManager>.Ins.EnableDungeonPointer(false);
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayDungeonPointer();

            SingletonMonoBehaviour<GameManager>.Ins.OpenResultScreen(resultManager_In);


        }



        /// <summary>
        /// 更新処理
        /// </summary>
        private void Update()
        {
            _ = SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs[SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.Count - 1];
        }

        /// <summary>
        /// ダンジョン初期化処理
        /// </summary>
        private async void DungeonInit()
        {

            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);


            //ダンジョン中ポストエフェクトを有効にしてやる
            _mainCameraObject.GetComponent<Volume>().enabled = true;

            // The post-processing Volume on the main camera is enabled and given the battle
            // profile from the system master for the length of the dungeon.
            SingletonMonoBehaviour<GameManager>.Ins.mainCameraObject.GetComponent<Volume>().profile = _systemVariableMaster.ScreenBattle.BattleProfile;

            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);

            // The BDUI screen is set up for this quest before input and status cards are created,
            // because the cards are parented to the cached character-status panel.
            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIDungeonScreen(_quest.ID);

            InitInput();

            int index = 0;
            foreach (var charaData in _saveData.charaDatas)
            {

                InitBcUICharaStatusCanvas(index);
                index++;
            }

            //DungeonInitJsonを更新
            UpdateSaveData(ESAVETYPE.DUNGEONSTART);

            if (_dungeonManager_In.DbgScreenShotMode)
            {
                SetScreenShotData();
            }

            SingletonMonoBehaviour<BDUILacrimaManager>.Ins.Init();


            // Item bag data is prepared before the item UI's Init, so the UI has the bag to show.
            InitItemBag();

            //保持：キャラアイテム

            SingletonMonoBehaviour<BDUIItemManager>.Ins.Init();
            BDUI.BDUIDungeonInfoManager_in in_infoManager = new BDUI.BDUIDungeonInfoManager_in();
            in_infoManager.quest = this._quest;
            in_infoManager.floor = _currentFloor;
            // The info title shows the star count of the difficulty whose ID matches the chosen
            // one.
            in_infoManager.difficulty = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys.Find(df => df.ID == _dungeonManager_In.eDEFFID).StarNum;

            SingletonMonoBehaviour<BDUIDungeonInfoManager>.Ins.SetTitle(in_infoManager);
            // Amulet effects run for two timings, the floor-start timing first and then the
            // dungeon-start timing, before the floor itself starts.
            SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffect(EEFFECT_TIMING.AMULET_GET_AND_FLOOR_START);
            SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffect(EEFFECT_TIMING.DUNGEON_START);
            // Waits for the floor to be built and receives the player's starting position, which
            // goes into the FLOORSTART snapshot on the next line.
            var pos = await DungeonFloorStart();
          
            UpdateSaveData(ESAVETYPE.FLOORSTART, pos);
            //ラクリマ（ランタン）初期化

            InitLantan(CurrentQuestDetails.MAXSTEPS);
           
            CheckTutorial();
            // A tutorial run plays the TUTORIAL_00 cut scene with an empty end event and leaves
            // screen controls off. Any other run turns all screen controls back on here.
            if(IsTutorial())
            {
                SetTutorialAbility();


                CutSceneManager_in info2 = new CutSceneManager_in();
            
                info2.eCUTID1 = CUT.ECUTID.TUTORIAL_00;
                info2.cUT_MASTER_TYPE = CUT_MASTER_TYPE.TUTORIAL;
                UnityEvent unityEvent = new UnityEvent();

                info2.EndEvent = unityEvent;
                SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(info2);
            }
            else
            {
                SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_All(true);
            }

            // Auto-save is switched on only at the end, after both save snapshots have been
            // written.
            SingletonMonoBehaviour<GameManager>.Ins.AutoSave(true);

        }

        ///<summary>
        ///現在フロア色落ち用
        /// </summary>
        private void CurrentPanelFade(Vector2 Pos)
        {
            // Looks up the room data by its grid Id and hides its action panel if a room object is
            // attached; entries without a RoomObj are skipped.
            GameObject roomObject = _DungeonRoomDatas.Find(dr => dr.Id == Pos).RoomObj;
            if (roomObject != null)
            {
                roomObject.GetComponent<DungeonRoomManager>().ActionPanelHidden();

            }
        }

        /// <summary>
        /// パンカメラコントロール開始
        /// </summary>
        private void StartPanCameraControl()
        {
            Debug.Log("=> Call StartPanCameraControl");
            // Runs only while PANCameraFlg is false; this method does not change the flag.
            if (!PANCameraFlg)
            {
                BDUICameraControlManager_In in_ = new BDUICameraControlManager_In();
                in_.EndEvent = new UnityEvent();
                in_.EndEvent.AddListener(() => EndPanCameraControl());
                // The currently selected UI object is passed along so the camera control screen
                // knows where selection stood when pan mode began.
                in_.EventSystemTarget = EventSystem.current.currentSelectedGameObject;

                // The dungeon screen controls, item panel, menu, reward panel (if a reward screen
                // exists) and option button are switched off for the length of pan mode.
                // EndPanCameraControl switches them back on in the same way.
                SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false);
                _bDUiItem.SetActive(false);
                _bDUIMenu.SetActive(false);
                if(SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null)
                {
                   SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(false);
                }
                
                SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);

                SingletonMonoBehaviour<BDUICameraControlManager>.Ins.StartCameraControl(in_);
              
                CUT.CameraControl cameraControl = _systemVariableMaster.ScreenDungeon.cameraControl;



                var currentPos = _saveData.currentDungeon.CurrentPos;

                // The pan view size is written into the camera control settings taken from the
                // dungeon screen master before they are passed to the camera manager.
                cameraControl.SIZE = GetDungeonSize(currentPos);

                SingletonMonoBehaviour<BattleCameraManager>.Ins.CameraManualControl(cameraControl);
            }


        }


        // 現在位置から描画済みの部屋までの最大距離をカメラサイズとして算出
        private float GetDungeonSize(Vector2 currentPos)
        {
            // Returns the zoom size for pan mode. For dungeons of type CreateNeeded it always
            // returns the base dungeon camera size plus the pan offset.
            float maxDistance = 0;
            if (GetEDungeonCreateType() == QUEST.EDungeonCreateType.CreateNeeded)
            {
                return SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.MainCameraPrm.DungeonCameraSize + SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenDungeon.DungeonCameraSizePanOffset;
            }

            foreach (RoomData roomData in _ViewroomDatas)
            {
                if (roomData.DrawFlag)
                {
                    // Room Ids are turned into camera space by doubling y. Example: current
                    // position (0, 0) and a drawn room with Id (3, 2) give (3, 4), a distance of
                    // 5.
                    var baseRoomPos = new Vector2(roomData.Id.x, roomData.Id.y * 2);
                    float distance = Vector2.Distance(currentPos, baseRoomPos);
                    maxDistance = Mathf.Max(maxDistance, distance);
                }
            }

            Debug.Log("GetDungeonSize: maxDistance = " + maxDistance);

            // With a base size of 6, a largest distance of 5 becomes 6 plus the pan offset. A
            // distance of 7 is returned as 7 with no offset, so the offset is only added in this
            // fallback case.
            if(maxDistance < SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.MainCameraPrm.DungeonCameraSize)
            {
                maxDistance = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.MainCameraPrm.DungeonCameraSize + SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenDungeon.DungeonCameraSizePanOffset;
            }

            Debug.Log("GetDungeonSize return : maxDistance = " + maxDistance);

            return maxDistance;
        }


        /// <summary>
        /// パンカメラコントロール終了
        /// </summary>
        private void EndPanCameraControl()
        {
            // Sets the camera back to the normal dungeon size and position offset over ResetWait,
            // then restores the UI that StartPanCameraControl hid, reapplies the dungeon shortcuts
            // and turns the option button back on.
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            float size = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.MainCameraPrm.DungeonCameraSize;

            Vector3 posOffset = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.MainCameraPrm.CameraPosOffset;
            float resetWait = _systemVariableMaster.ScreenDungeon.ResetWait;


            SingletonMonoBehaviour<BattleCameraManager>.Ins.CameraReset(resetWait, size, posOffset);
            _bDUiItem.SetActive(true);
            _bDUIMenu.SetActive(true);
            // The reward panel is only shown again when a reward screen exists, the same check
            // that was used when hiding it.
            if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null)
            {
                SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(true);
            }

            SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(true);
            DungeonShortCut();
            SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(true);

        }

        /// <summary>
        /// キャラ達を初期化する
        /// </summary>
        private void CharaInit()
        {
            // Clears each character's death, turn-skip, guard and block state, and replaces the
            // buff and debuff list with a new empty list. Every run therefore starts from a clean
            // battle state, whatever the save held.
            foreach (CharaData charaData in _saveData.charaDatas)
            {
                // 死亡フラグを最初に解除しておく
                charaData.DeathFlg = false;

                charaData.TurnSkipFlg = false;
                charaData.GuardMagic.initializeGuardMagic();
                charaData.blockPrm = new CHAR.BlockPrm();
                charaData.GuardFlg = false;
                //バフ＆デバフはダンジョン開始と共にリセット
                charaData.BuffDEBuffs = new List<COMDATA.BUFFDEBUFF>();
            }
            //コイン初期化
            _saveData.JEWEL = 0;
            //アイテム初期化
            _saveData.itemDatas.Clear();
            //ラクリマ初期化
            // ↓↓↓ ラクリマを入手している場合はリセットします
            if (_saveData.lacrimaDatas == null)
            {
                _saveData.lacrimaDatas = new List<LacrimaData>();
            }
            else
            {
                _saveData.lacrimaDatas.Clear();
            }

            // As in DirectQuestEvent, each lacrima in the master gets one entry with count 0.
            foreach (var lacrimaData in SingletonMonoBehaviour<GameManager>.Ins.lacrimaMaster.Lacrimas)
            {
                var newLacrimaData = new LacrimaData();
                newLacrimaData.eLACRIMAID = lacrimaData.ID;
                newLacrimaData.Number = 0;
                _saveData.lacrimaDatas.Add(newLacrimaData);
            }

            // Amulets the party already carries are added to the amulet UI again, because the UI
            // is rebuilt at the start of each run.
            foreach (var amuletData in _saveData.currentAmulet)
            {
                SingletonMonoBehaviour<BDUIAmuletManager>.Ins.AddAmulet(amuletData);
            }
            // In debug mode the empty item list is replaced by a copy of the debug items, so
            // changes made during the run do not alter the master's list.
            if (_systemVariableMaster.DBGPrm.DbgFlg)
            {
                _saveData.itemDatas = new List<ItemData>(_systemVariableMaster.DBGPrm.itemDatas);
            }
        }

        /// <summary>
        /// ダンジョンのルームのタッチイベント
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="roomobject"></param>
        public void TouchRoom(Vector2 Id, GameObject roomobject)
        {
            Debug.Log("Touch RoomID:" + Id);

            // A tap that arrives while a move is running is ignored.
            if (_semFlg)
            {
                return;
            }
            //重複防止フラグ（コルーチン設置するので）
            _semFlg = true;

            //キャラ移動コルーチン開始
            StartCoroutine(MoveChara(Id, roomobject));
        }


        /// <summary>
        /// スワイプ時呼び出し用
        /// </summary>
        /// <param name="dir"></param>
        public void OnSwipe(Vector2 dir)
        {
            Debug.Log("OnSwipe called. dir = " + dir);

            GameObject moveRoomObject = null;

            // Swiping can be switched off through the system parameters; in that case the flag is
            // never set.
            if (_systemVariableMaster.SystemPrm.DungeonSwipeDisable)
            {
                Debug.Log("_systemVariableMaster.SystemPrm.DungeonSwipeDisable が無効");
                return;
            }

            if (_semFlg)
            {
                return;
            }
            _semFlg = true;

            // While the item bag is open, the swipe is ignored and the flag set just before is
            // released.
            if (_bDUIItemManager != null && _bDUIItemManager.BugStatusFlg)
            {
                _semFlg = false;
                return;
            }

            // The swipe angle in degrees, from −180 to 180, is shifted into [0, 360). Each 90°
            // quarter, made of two 45° sectors, chooses one neighbour. Around 0° and 45° choose
            // RoomDataPos_N, around 90° and 135° choose W, around 180° and 225° choose S, and
            // around 270° and 315° choose E. Example: dir (0, −1) gives −90°, then 270°, which
            // chooses E.
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

            // The single letter only names the matched sector in the log output.
            string tmp = "";


            if (angle < 0)
            {
                angle += 360f;
            }
            if (angle > 337.5f || angle <= 22.5f)
            {
                //右
                moveRoomObject = GetRoomObject(CommonData.RoomDataPos_N);
                tmp = "a";
            }
            else if (angle > 22.5f && angle <= 67.5f)
            {
                //右
                moveRoomObject = GetRoomObject(CommonData.RoomDataPos_N);
                tmp = "b";
            }
            else if (angle > 67.5f && angle <= 112.5f)
            {
                //左下
                moveRoomObject = GetRoomObject(CommonData.RoomDataPos_W);
                tmp = "c";
            }
            else if (angle <= 157.5f && angle > 112.5f)
            {
                //左下
                moveRoomObject = GetRoomObject(CommonData.RoomDataPos_W);
                tmp = "d";
            }
            else if (angle > 157.5f && angle <= 202.5f)
            {
                //下
                moveRoomObject = GetRoomObject(CommonData.RoomDataPos_S);
                tmp = "e";
            }
            else if (angle > 202.5f && angle <= 247.5f)
            {
                //下
                moveRoomObject = GetRoomObject(CommonData.RoomDataPos_S);
                tmp = "f";
            }
            else if (angle > 247.5f && angle <= 292.5f)
            {
                //上
                moveRoomObject = GetRoomObject(CommonData.RoomDataPos_E);
                tmp = "g";
            }
            else if (angle > 292.5f && angle <= 337.5f)
            {
                //上
                moveRoomObject = GetRoomObject(CommonData.RoomDataPos_E);
                tmp = "h";
            }

            Debug.Log("direction : " + tmp);

            //この時点でnullのときはその方向がない
            if (moveRoomObject == null)
            {
                // No neighbour in that direction releases the flag, so the next swipe or tap is
                // accepted.
                _semFlg = false;
                return;
            }

            Debug.Log("direction : " + moveRoomObject.GetComponent<DungeonRoomManager>().RoomData.Id);

            //キャラ移動コルーチン開始
            StartCoroutine(MoveChara(moveRoomObject.GetComponent<DungeonRoomManager>().RoomData.Id, moveRoomObject));
        }

        /// <summary>
        /// 常存の現在地から指定した方向の部屋を取得
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        private GameObject GetRoomObject(Vector2 vector)
        {
            Debug.Log("GetRoomObject RoomID  : " + (_saveData.currentDungeon.CurrentPos + vector));
            // Finds the room whose Id equals the current position plus the given offset, using the
            // same grid Ids as the swipe direction constants.
            return _DungeonRoomDatas.Find(vd => vd.Id == _saveData.currentDungeon.CurrentPos + vector).RoomObj;

        }

        /// <summary>
        /// ステータスUI（カードのほう管理）
        /// </summary>
        /// <param name="SEQ"></param>
        public void InitBcUICharaStatusCanvas(int SEQ)
        {
            // Adds a new status card to the BDUI manager's shared list and then works on the card
            // at index SEQ. That is the new card only when the list held exactly SEQ cards before
            // the Add, which is why callers pass 0, 1, 2, ... in order.
            var bdui_Prefabs = SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs();

            bdui_Prefabs.Add(Instantiate(_bDUIStatusPrefab));


            // Parenting with worldPositionStays false keeps the prefab's local layout under the
            // status panel; the local position is then forced to zero.
            bdui_Prefabs[SEQ].transform.SetParent(_bDUiCharaStatus.transform, false);
            //ポジションを強制リセットさせる
            bdui_Prefabs[SEQ].transform.localPosition = new Vector3(0, 0, 0);

            // The card is set up with the quest type, the party member at the same index, and
            // whether this run is a tutorial.
            bdui_Prefabs[SEQ].GetComponent<BDUIStatusManager>().Init(this._quest.eQUESTTYPE,_playerDatas[SEQ], IsTutorial());
          

        }

        public RuntimeAnimatorController GetStartAC()
        {
            // Reads from _quest, so it has a value only after Init or ResumeInit has set the
            // quest.
            return _quest.StartAC;
        }

        public EBGM GetBackUpBGM()
        {
            // Returns the stored BGM value as is.
            return _backUpBGM;
        }


    }
}
