/// <summary>
/// バトルを管理する
/// </summary>
using QUEST;
using SYS;
using DUN;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ABILITY;
using CHAR;
using COMDATA;
using AM;
using MAGIC;
using Common;
using CALBETEC.UI;
using CALBETEC;
using ENEMY;
using CAM;
using DamageNumbersPro;
using UniRx;
using System;
using TMPro;


public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{

    GameObject _bDUIRashGuge = null;
    [SerializeField] GameObject _bUiRashgGugePrefab;
    /// <summary>
    /// Turns true in BurstRashMode and is cleared only in the timeout branch of BursRashEnd.
    /// Is_RushMode reports it to callers outside this class.
    /// </summary>
    bool _rashMode = false;
    /// <summary>
    /// The gauge's callback sets this through RashTimeOut. BursRashEnd reads it after each burst
    /// action: if set, the burst ends; if not, the next selection is offered.
    /// </summary>
    bool _rashEnd = false;
    /// <summary>
    /// Holds the ability that started the burst, so that RashCreateBattleCommand can hand it to
    /// InitRash on every loop. Both exit branches of BursRashEnd set it back to null.
    /// </summary>
    Ability _rashAbility;

    /// <summary>
    /// OnBattleScreen sets this when pan camera mode starts. While it is true, the next tap on the
    /// battle screen runs OnBattleScreenReset, which clears it when the reset finishes.
    /// </summary>
    public bool PANCameraFlg = false;
    /// <summary>
    /// Stays true while OnBattleScreenReset runs, including its 0.3 second wait. Taps during that
    /// time start the coroutine again, but it exits at once, so two resets never overlap.
    /// </summary>
    bool semaphoreFlg;
    public bool Skip = false;

    public GameObject prevmw;

    /// <summary>
    /// BursRashEnd sets this back to 0 after each burst action.
    /// </summary>
    int assistMessageCount = 0;

    bool waitslow;

    bool _itemClose;

    GameObject _screenBDUI;
    GameObject _bDUIMessageBattleInfoCanvas;
    GameObject _bDUIMessageLeftCanvas;
    GameObject _bDUINavigate;
    GameObject _bDUICameraControl;
    [SerializeField] GameObject _imgeBackGround;
    GameObject _bDUiCharaStatus;
    [SerializeField] GameObject _bDUIStatusPrefab;

    [System.Obsolete("廃止予定")]
    GameObject _canvasBDUiEnemyStatus;

    [SerializeField]
    [System.Obsolete("廃止予定")]
    GameObject _bUiEnemyStatusPrefab;
    [SerializeField] GameObject _bUiBattleCommandPrefab;
    GameObject _bUiBattleCommand;
    GameObject _bDUiItem;
    GameObject _bDUAmulet;
    GameObject _bDUILantan;

    public GameObject FadePrefab;

    GameObject _bUienemyStausDetail;

    GameObject _bDUIMenu;
    GameObject _bUIActionOrderList;

    // カメラコントローラー
    BattleCameraManager _battleCamera;

    [SerializeField]
    GameObject BcharPrefab;

    SaveData _saveData;

    GameManager _gameManager;
    AbilityMaster _abilityMaster;
    MagicMaster _magicMaster;

    QuestMaster _questMaster;

    DungeonMaster _dungeonMaster;

    CharaMaster _charaMaster;

    EnemyMaster _enemyMaster;

    SystemVariableMaster _systemVariableMaster;

    BattleManagerVariable _battleManagerVariable;

    List<CharaData> _playerDatas;

    Dungeon _dungeon;
    Quest _quest;

    OptionData _optionData;


    [SerializeField] GameObject _backGroundWall;
    [SerializeField] GameObject _backGroundFloor;

    [SerializeField] GameObject _specialNormalfxPrefab;
    [SerializeField] GameObject _specialFadefxPrefab;
    [SerializeField] GameObject _specialFadefxPrefab_FIRE;
    [SerializeField] GameObject _specialFadefxPrefab_ICE;
    [SerializeField] GameObject _specialFadefxPrefab_STAR;
    [SerializeField] GameObject _specialFadefxPrefab_WATER;
    [SerializeField] GameObject _specialFadefxPrefab_THUNDER;
    [SerializeField] GameObject _specialFadefxPrefab_SOWRD;
    [SerializeField] GameObject _specialFadefxPrefab_WIND;
    [SerializeField] GameObject _specialFadefxPrefab_IRON;
    [SerializeField] GameObject _specialFadefxPrefab_TAKEOVER;
    [SerializeField] GameObject _specialFadefxPrefab_CRUSH;
    [SerializeField] GameObject _specialFadefxPrefab_LIGHT;
    [SerializeField] GameObject _specialFadefxPrefab_ENEMY;
    [SerializeField] GameObject _specialFadefxPrefab_ENEMY_D;
    [SerializeField] GameObject _specialFadefxPrefab_ENEMY_Lav;

    [SerializeField] GameObject _resetCameraObject;
    [SerializeField] GameObject _panCameraTargetR;
    [SerializeField] GameObject _panCameraTargetL;

    public GameObject ShadowPrefab;

    GameObject _messageWindow;
    [SerializeField] GameObject _messageBattleinfoPrefab;
    GameObject _messageBattleinfo;
    [SerializeField] GameObject _messageBattleActionPrefab;
    [SerializeField] GameObject _messageAssistActionPrefab;

    public DamageNumber numberPrefab;
    public DamageNumber numberInjuryPrefab;
    public DamageNumber TextPrefab;
    public DamageNumber TextPrefabUI;

    public GameObject AbilityActivateFXPrefab;
  
    [SerializeField] GameObject _messageBattleActionEnemyPrefab;
    GameObject _messageBattleActionEnemy;

    [SerializeField] GameObject _bUIEnemyStatusPanelPrefab;
    GameObject _buttonOption;

    BattleManager_In _battleManager_In;

    List<GameObject> EnemyNavigateList;

    [SerializeField] List<EUIOBJ> AccseceUIOBJs;
    [SerializeField] List<EUIOBJ> _accseceDetailScreenUIOBJs;

    [SerializeField] GameObject _scrollBackPanel;
    [SerializeField] GameObject _scrollObject;

    Vector3 _scrollDirectionAndSpeed;
    Vector3 _scrollendMarker;
    float _scrollStartTime;
    float _scrollJourneyLength;

    ESCROLLDIRECTION _eSCROLLDIRECTION;

    [SerializeField] GameObject _fieldObjects;

    [SerializeField] GameObject _abilityIconPrefab;

    [SerializeField] GameObject _DummyButtonShoutCutCharaChange;
    [SerializeField] GameObject _DummyButtonShoutCutHelp;

    [SerializeField] GameObject _dummyButtonEnemySelect;

    [SerializeField] GameObject _buttonEnemySelectLeft;

    [SerializeField] GameObject _buttonEnemySelectRight;

    [SerializeField] GameObject _panelBlackOut;

    public TempBattleData TempBattleData;

    /// <summary>
    /// リロード禁止
    /// true：禁止
    /// false：許可
    /// </summary>
    bool _hiddenReloadFlg;
    bool _hiddenMenuFlg;

    [SerializeField] GameObject _terrainEffectPanel;

    bool _lastbattle;

    private GameObject _prevSelectedObj;

    public bool AbilityMessageWait;

    private Action _tutorialAction;

    private Action _tutorialOpenNavigate;

    private Action _tutorialCloseNavigate;

    private Action _tutorialReload;

    private GameObject _tutrialUI_prevSelectedObj;

    /**
     * <summary>
     * 日和鵬翼発動時の処理
     * </summary>
     */
    public void onBurstSkill(CharaData charaData, Ability ability)
    {
        Debug.Log("=> Call onBurstSkill()");

        // Only abilities of type RUSH_MODE are handled here. Any other ability type only logs and
        // returns.
        if (ability.eVALUTYPE is EABILITYTYPE.RUSH_MODE)
        {
            //連鎖モード
            BurstRashMode(charaData, ability);
        }
    }

    void BurstRashMode(CharaData charaData, Ability ability)
    {
        Debug.Log("=> Call onBurstSkill()");

        // _rashEnd is cleared before the new gauge starts. A true value left over from an earlier
        // burst would otherwise end this burst after its first action.
        _rashEnd = false;

        _rashMode = true;

        _rashAbility = ability;

        // The gauge runs for the ability's RASH_TIMEOUT_VALUE, measured from Time.time when it is
        // created.
        CreRashGauge(ability.BURST_SKILL_PRM.RASH_TIMEOUT_VALUE);

        // The first selection of the burst goes to the character who started it, using that
        // character's SEQ as the party index.
        BursRashSelectAction(charaData.SEQ);
    }

    void CreRashGauge(float Value)
    {
        // The gauge is placed at the screen position of the first player character, BCHARs[0],
        // plus the offset from the system variable master. Its size also comes from there.
        var pos = PositionManager.GetPOS(GetBattleActionManager(BCHARs[0]).charaData.ePOS);

        _bDUIRashGuge = Instantiate(_bUiRashgGugePrefab);
        _bDUIRashGuge.transform.SetParent(BDUIManager.Ins.transform, true);
        _bDUIRashGuge.transform.localPosition =
            pos + _systemVariableMaster.ScreenBattle.BUIRashGaugePrefab.AdjustPOS;

        _bDUIRashGuge.GetComponent<RectTransform>().sizeDelta =
            _systemVariableMaster.ScreenBattle.BUIRashGaugePrefab.AdjustSIZE;

        // When the gauge calls back, RashTimeOut only sets a flag. An action that is already under
        // way still finishes, and the burst ends later in BursRashEnd.
        _bDUIRashGuge.GetComponent<BDUIRashGaugeManager>().Init(Time.time, Value, () =>
        {
            RashTimeOut();
        });
    }

    void RashTimeOut()
    {
        Debug.Log("=> Call RashTimeOut()");

        _rashEnd = true;
    }

    void BursRashSelectAction(int RashSEQ)
    {
        Debug.Log("=> Call onBurstSkill()");

        // Any existing command panel is removed first, so that each burst loop shows only one
        // panel.
        DelCommandPrefab();

        var bm = GetBattleActionManager(BCHARs[RashSEQ]);

        // The enemy status layout is adjusted with true only when the selecting character has SEQ
        // 2. Every other SEQ gets false.
        if (bm.charaData.SEQ == 2)
        {
            AdjustEnemyStatusPos(true);
        }
        else
        {
            AdjustEnemyStatusPos(false);
        }

        createBattleInfoMessage();

        // The camera moves from the first player character's position to the position of the
        // character who is selecting.
        _battleCamera.MoveCameraPos(BCHARs[0].GetComponent<BattleActionManager>().charaData.ePOS,
                                    bm.charaData.ePOS);

        OptionButtonManager.Ins.ForceSwitchOptionButton(true);

        DisplayBDUI(true);

        EventSystemCheckerManager.Ins.SetInhibit(false);

        // Enemy targeting is set up only while enemies remain. UPDLiveSEQ refreshes LiveEnemySEQs
        // first, so that if the enemy at CTEnemySEQ is dead, focus can fall back to the first
        // living enemy.
        if (BCHARENEMYs.Count != 0)
        {
            UPDLiveSEQ();

            BattleNaviGateEnemy(true);

            if (!GetBattleActionManager(BCHARENEMYs[TempBattleData.CTEnemySEQ]).charaData.DeathFlg)
            {
                GetObjButton(BCHARENEMYs[TempBattleData.CTEnemySEQ]).Select();
            }
            else
            {
                GetObjButton(BCHARENEMYs[LiveEnemySEQs[0].SEQ]).Select();
            }
        }

        // RashSEQ is used as an index into _playerDatas, so it must be a valid party index.
        RashCreateBattleCommand(RashSEQ);

        BursRashShortCut();

        //ショートカット以外の操作を無効化
        ShowRashModeBDUI(false);
    }

    void ShowRashModeBDUI(bool EnableFlg)
    {
        // Given false while a burst is running and true again in the timeout branch of
        // BursRashEnd.
        _bDUAmulet.SetActive(EnableFlg);
        _bDUiItem.SetActive(EnableFlg);
        _bDUIMenu.SetActive(EnableFlg);
    }

    void RashCreateBattleCommand(int SEQ)
    {
        Debug.Log("=> Call onBurstSkill()");

        // Placed the same way as the rash gauge, but with the command prefab's own offset and
        // size.
        var pos = PositionManager.GetPOS(GetBattleActionManager(BCHARs[0]).charaData.ePOS);
        _bUiBattleCommand = Instantiate(_bUiBattleCommandPrefab);
        _bUiBattleCommand.transform.SetParent(BDUIManager.Ins.transform, true);
        _bUiBattleCommand.transform.localPosition =
            pos + _systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustPOS;

        _bUiBattleCommand.GetComponent<RectTransform>().sizeDelta =
            _systemVariableMaster.ScreenBattle.BUICommandPrefab.AdjustSIZE;

        // The panel is set up with InitRash and the burst ability, not with the normal command
        // setup.
        _bUiBattleCommand.GetComponent<BUICommandManager>().InitRash(_playerDatas[SEQ],
                                                                     _rashAbility
                                                                      );

        // The new panel is registered with BDUIManager, so other UI code can reach the panel that
        // is currently open.
        BDUIManager.Ins.BUiBattleCommand = _bUiBattleCommand;
    }

    void BursRashShortCut()
    {
        Debug.Log("=> Call onBurstSkill()");

        ShortCutUIManager.Ins.ClearShortCut();
        BattleScreenControl(true);

        // The option button is forced off after BattleScreenControl(true). During a burst it stays
        // unavailable.
        OptionButtonManager.Ins.ForceSwitchOptionButton(false);
    }



    public void BursRashTouchAction(List<SelectMagic> selectMagics, int ptseq)
    {
        // Runs when a burst selection is confirmed. It closes the targeting and command UI, adds
        // one player action to TOTALSEQs, and starts it with ActionStart.
        Debug.Log("=> Call BursRashTouchAction()");

        BattleNaviGateEnemy(false);

        BattleScreenControl(false);
        AudioManager.Ins.PlaySE(AUDIO.ESE.ACTION, true);

        Destroy(_bUiBattleCommand);

        terminateActionMessege();
        terminateBattleInfo();

        CoSEQ coSEQ = new CoSEQ();
        coSEQ.eCHARATYPE = ECHARATYPE.PLAYER;
        coSEQ.ASEQ = selectMagics;
        coSEQ.SPD = _playerDatas[ptseq].Spd;

        DisplayBDUI(false);

        DelCharacterChangePanel();

        coSEQ.SEQ = ptseq;
        // The entry is appended at the end of TOTALSEQs. BursRashEnd later removes it with
        // RemoveAt(Count - 1), so this entry must still be last when the action ends.
        coSEQ.StandByTime = System.DateTime.Parse("2998/12/31");
        TempBattleData.TOTALSEQs.Add(coSEQ);

        UtilityManager.Ins.AwayPointer();
        UtilityManager.Ins.DelDescriptionBoard();

        ShortCutUIManager.Ins.ClearShortCut();

        ActionStart();
    }

    /// <summary>
    /// 日和鵬翼スキル発動時のデッキリロード
    /// </summary>
    public void RashDeckReload(List<MagicSlotData> RashCards, CharaData charaData, EELEMENT eELEMENT)
    {
        // The caller's list is cleared and refilled with four slots, in the order TOP, RIGHT,
        // BOTTOM, LEFT. Each slot then gets a card drawn at random from the TmpDeck cards whose
        // magic element matches eELEMENT.
        RashCards.Clear();

        void SetMagicSlot(COMMANDID cOMMANDID, List<MagicSlotData> slotDatas)
        {
            MagicSlotData cardSlotType = new MagicSlotData();
            cardSlotType.cOMMANDID = cOMMANDID;
            slotDatas.Add(cardSlotType);
        }

        SetMagicSlot(COMMANDID.TOP, RashCards);
        SetMagicSlot(COMMANDID.RIGHT, RashCards);
        SetMagicSlot(COMMANDID.BOTTOM, RashCards);
        SetMagicSlot(COMMANDID.LEFT, RashCards);

        List<MagicSlotData> tmpList = new List<MagicSlotData>();

        foreach (var magicSlotData in charaData.PlayerData.TmpDeck)
        {
            var magicSlotMagic = SingletonMonoBehaviour<GameManager>
                .Ins
                .magicMaster
                .MAGICs
                .Find(mg => mg.ID == magicSlotData.EMAGICID);

            // Only cards whose magic has the requested element join the pool. Cards of other
            // elements are skipped.
            if (magicSlotMagic.ELEMENT == eELEMENT)
            {
                var data = new MagicSlotData();

                data.UID = magicSlotData.UID;  //20230117追加
                data.EMAGICID = magicSlotData.EMAGICID;
                // The copies have Seq and Count set to 0, so every filled slot ends up with Seq 0
                // and Count 0.
                data.Seq = 0;
                data.Count = 0;
                data.Value = magicSlotData.Value;
                data.ExMagic = magicSlotData.ExMagic;

                tmpList.Add(data);
            }
        }

        var magicSlotDatas = tmpList;
        var rand = new System.Random();

        // Each slot draws on its own from the whole pool, so one card can fill more than one slot.
        // For example, a pool of 3 matching cards shared by 4 slots always leaves at least one
        // card repeated.
        for (int i = 0; i < RashCards.Count; i++)
        {
            if (magicSlotDatas.Count > 0)
            {
                var randomIndex = rand.Next(magicSlotDatas.Count);
                var randomMagicSlotData = magicSlotDatas[randomIndex];

                RashCards[i].UID = randomMagicSlotData.UID;  //20230117追加
                RashCards[i].EMAGICID = randomMagicSlotData.EMAGICID;
                RashCards[i].Seq = randomMagicSlotData.Seq;
                RashCards[i].Count = randomMagicSlotData.Count;
                RashCards[i].Value = randomMagicSlotData.Value;
                RashCards[i].ExMagic = randomMagicSlotData.ExMagic;
            }
            else
            {
                // Reached when no card matched the element. By then the caller's list already
                // holds four slots with only cOMMANDID set, so that list has been changed even
                // though the call fails.
                throw new InvalidOperationException("magicSlotDatas is empty.");
            }
        }
    }

    /// <summary>
    /// 日和鵬翼の終了処理
    /// </summary>
    public IEnumerator BursRashEnd(GameObject game)
    {
        Debug.Log("=> Call onBurstSkill()");

        // C belongs to the character who just acted. The next burst selection uses its SEQ.
        var C = GetBattleActionManager(game);

        _bUIActionOrderList.GetComponent<CanvasGroup>().alpha = 1f;

        // The hit counter is reset and the action order list is made fully visible again before
        // the next step is chosen.
        _hitCounter.GetComponent<BUIHitCounterManager>().InitCounter();

        assistMessageCount = 0;

        _battleCamera.ReSetCamera();
        terminateActionMessege();
        terminateBattleInfo();

        UPDLiveSEQ();
        // Removes the entry that BursRashTouchAction appended to TOTALSEQs, and the last entry of
        // _actionList with it.
        TempBattleData.TOTALSEQs.RemoveAt(TempBattleData.TOTALSEQs.Count - 1);

        _actionList.RemoveAt(_actionList.Count - 1);

        // Taken when the restart flag is set. It calls ReStart, resets the turn counters, sets
        // AllCharCount to the count of players plus enemies, and returns. This branch changes
        // neither _rashMode nor the gauge.
        if (TempBattleData.RestartFLG)
        {
            TempBattleData.RestartFLG = false;
            ReStart();
            TempBattleData.AllCharCount = BCHARs.Count + BCHARENEMYs.Count;
            TempBattleData.TurnEndCharCount = 0;
            TempBattleData.CosCount = 0;
            StartActionFlg = false;
            LastHit = game;
            Debug.Log("BurstSkill() 全滅 End");

            _rashAbility = null;
            yield break;
        }

        // After a timeout, the burst state is cleared, the gauge is destroyed, the hidden panels
        // come back, and normal turn selection resumes through SelectAction. Without a timeout,
        // the same character selects again.
        if (_rashEnd)
        {
            Debug.Log("BurstSkill() TimeOut End");

            _rashAbility = null;
            _rashMode = false;
            DelCommandPrefab();

            RashGugeDestrosy();

            ShowRashModeBDUI(true);

            StartCoroutine(SelectAction());
        }
        else
        {
            Debug.Log("BurstSkill() Next");
            BursRashSelectAction(C.charaData.SEQ);
        }

        yield return null;
    }

    public bool Is_RushMode()
    {
        return _rashMode;
    }

    void RashGugeDestrosy()
    {
        if (_bDUIRashGuge != null)
        {
            Destroy(_bDUIRashGuge);
            _bDUIRashGuge = null;
        }
    }

    public void BurstSkillCoolDown(CharaData C)
    {        
        Debug.Log("=> Call ClearBurstClear");

        // Dead characters, and characters with no entry in BurstSkillDatas, are left as they are.
        if (C.DeathFlg)
        {
            Debug.Log("=> Call ClearBurstClear  Death : " + C.PlayerData.eCHARAID);
            return;
        }

        var burstSkillData = TempBattleData.BurstSkillDatas.Find(bs => bs.cHARAID == C.PlayerData.eCHARAID);

        if (burstSkillData == null)
        {
            Debug.Log("=> Call ClearBurstClear  burstSkillData No Use");
            return;
        }
    
        // Cool time goes down by one per call and stops at zero. For example, 2 becomes 1, then 0,
        // and then stays 0.
        if(0 < burstSkillData.CoolTime)    
        {
            burstSkillData.CoolTime--;
        }
       
    }

    /// <summary>
    /// ボタンにイベントを登録する
    /// </summary>
    public void AddEventListenerOnButton(GameObject game, System.Action<PointerEventData> action)
    {
        // Any existing EventTrigger is removed before the new one is added, so the button is meant
        // to keep only the latest click action.
        if (game.GetComponent<EventTrigger>() != null)
        {
            Destroy(game.GetComponent<EventTrigger>());
        }

        game.AddComponent<EventTrigger>().AddPointerClickListener(action);
    }


    public void onDeckReload(CharaData C, bool redraw = false)
    {
        Debug.Log("==> Call onDeckReload");
        DeckReload(C, redraw);
    }

    /// <summary>
    /// Unlike AddEventListenerOnButton, this adds a new EventTrigger without removing an existing
    /// one. The Enter version runs the same command on pointer hover.
    /// </summary>
    public void AddEventListenerCommand(GameObject game, MagicSlotData magicSlot)
    {
        game
            .AddComponent<EventTrigger>()
            .AddPointerClickListener(_ => OnMagicCommand(magicSlot));
    }
    public void AddEventListenerCommand_Enter(GameObject game, MagicSlotData magicSlot)
    {
        game
            .AddComponent<EventTrigger>()
            .AddPointerEnterListener(_ => OnMagicCommand(magicSlot));
    }
    public void AddEventListenerTargetCharacter(GameObject game)
    {
        // Passes user: true, so SetTargetBoard knows the target was picked by the player.
        game.AddComponent<EventTrigger>()
           .AddPointerClickListener(_ => OnTargetCharacter(game, user: true));
    }

    public void OnMagicCommand(MagicSlotData magicSlot)
    {
        BDUIManager.Ins.onCallCommonEventCall();

        Debug.Log("==> Call OnMagicCommand" + magicSlot.cOMMANDID);

        _bUiBattleCommand.GetComponent<BUICommandManager>().TouchMagicCommand(magicSlot);
    }

    public void OnTargetCharacter(GameObject game, bool user = false)
    {
        BDUIManager.Ins.onCallCommonEventCall();

        Debug.Log("==> Call OnTargetCharacter");

        game.GetComponent<BattleTargetManager>().SetTarget();
        SetTargetBoard(game, user);
    }

    public void BattleScreenBlocksRaycasts(bool Flg)
    {
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
    }

    public void OnBattleScreen()
    {
        // The checks run in this order: a pending common event uses up the tap; a running action
        // ignores it; pan mode turns it into a reset. Only when none apply does pan mode begin.
        bool count = BDUIManager.Ins.onCallCommonEventCall();

        if (count)
        {
            Debug.Log("Event Count = " + count);
            return;
        }

        if (StartActionFlg)
        {
            Debug.Log("==> Call OnBattleScreen & startActionFlg true ;return");
            return;
        }

        if (PANCameraFlg)
        {
            Debug.Log("==> Call OnBattleScreen & OnBattleScreenFlg true ;return");
            StartCoroutine(OnBattleScreenReset());
            return;

        }

        Debug.Log("==> Call OnBattleScreen");

        // The enemies' raycast padding is changed while in pan mode. OnBattleScreenReset sets it
        // back to zero.
        BCHARENEMYs.ForEach(bc =>
        {
            bc.GetComponent<Image>().raycastPadding
                = new Vector4(20, 20, -20, -20);
        });

        DelCommandPrefab();

        // While panning, a tap on the screen closes the pan through the camera control.
        // OnBattleScreenReset puts back the listener that starts pan control.
        UtilityManager.Ins.AddEventListenerOnButton(gameObject,
            _ => CAM.BDUICameraControlManager.Ins.ClosePanEvent());
        _battleCamera.AddPanCameraTarget();
        PANCameraFlg = true;
    }

    IEnumerator OnBattleScreenReset()
    {
        if (semaphoreFlg)
        {
            yield break;
        }

        semaphoreFlg = true;

        BDUIManager.Ins.onCallCommonEventCall();

        Debug.Log("==> Call OnBattleScreenReset");

        // The reset target is added, then after 0.3 seconds the camera is reset. It then moves to
        // the character at LiveOrderSEQs[TurnEndCharCount], whose turn is in progress.
        _battleCamera.AddResetCameraTarget();

        yield return new WaitForSeconds(0.3f);
        _battleCamera.ReSetCamera();

        _battleCamera.MoveCameraPos(BCHARs[0].GetComponent<BattleActionManager>().charaData.ePOS,
                                    BCHARs[_saveData.tmpBattleData.LiveOrderSEQs[TempBattleData.TurnEndCharCount].Seq].GetComponent<BattleActionManager>().charaData.ePOS);

        // The command panel is rebuilt only when the item manager's BugStatusFlg is not set.
        if (!_bDUiItem.GetComponent<BDUIItemManager>().BugStatusFlg)
        {
            UpdateCommand(false, true, false);
        }

        BCHARENEMYs.ForEach(bc =>
        {
            bc.GetComponent<Image>().raycastPadding
                = new Vector4(0, 0, 0, 0);
        });

        // Both flags are cleared only after the wait and the restore steps. Until then, further
        // taps land in the pan branch and return at the semaphore check.
        semaphoreFlg = false;
        PANCameraFlg = false;

        UtilityManager.Ins.AddEventListenerOnButton(gameObject,
            _ => { StartPanCameraControl(); });
    }
}
