using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;

using Random = UnityEngine.Random;
using SYS;
using COM = COMDATA;
using COMDATA;
using AD = DG.Tweening.DOTween;

using BA = AM.BattleActionManager;
using CM = BattleCameraManager;
using CUT;
using BDUIM = BDUIManager;
using BDUIPNLM = BUIEnemyStatusPanelManager;

using CINEMA;
using BU;

using BDUINAVI = NAVI.BDUINavigateManager;
using AM;
using LANTAN;
using ABILITY;

#if UNITY_EDITOR
using System.Diagnostics;
using Debug = UnityEngine.Debug;
#endif

public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{
    #region 初期化處理

    /// <summary>
    /// 戦闘シーンの初期化
    /// </summary>
    /// <param name="battleManager_In">戦闘シーンのコントローラーとして機能するため、必要なパラメーターを渡す</param>
    public void Init(BattleManager_In battleManager_In)
    {
        //画面ユーザー操作の受け止めと深度プライオリティを開放
        GameManager.Ins.FoceScreenControl_All(false);
        GameManager.Ins.SwithcDepth(false);
        //ダンジョン画面のダメージ描画を無効
        UtilityManager.Ins.DungeonScreenControl(false);
        //ブラックアウトを解除
        SwitchBlackOutPanel(false);
        //パンカメラ操作をオブジェクトクリックおよびボタンによる起動を設定
        if (GameManager.Ins.systemVariableMaster.SystemPrm.BattleCameraFlg)
            UtilityManager.Ins.AddEventListenerOnButton(gameObject, (_) =>
            {
                StartPanCameraControl();
            });
        CM.Ins.InitFocasCameraObject(_resetCameraObject, _panCameraTargetR, _panCameraTargetL);
        _battleManager_In = battleManager_In;
        BDUIM.Ins.SetBDUIBattleScreen();
        _bDUiCharaStatus = BDUIM.Ins.GetUIObject(EUIOBJ.CHARASTATUS);
        _waveCounter = BDUIM.Ins.GetUIObject(EUIOBJ.WAVECOUNTER);
        _hitCounter = BDUIM.Ins.GetUIObject(EUIOBJ.HITCOUNTER);
        _bDUiItem = BDUIM.Ins.GetUIObject(EUIOBJ.ITEM);
        _bDUILantan = BDUIM.Ins.GetUIObject(EUIOBJ.LANTERN);
        _bDUIMessageLeftCanvas = BDUIM.Ins.GetUIObject(EUIOBJ.LEFT_MESSAGE);
        _bDUIMessageBattleInfoCanvas = BDUIM.Ins.GetUIObject(EUIOBJ.RIGHT_MESSAGE);
        _bDUIMenu = BDUIM.Ins.GetUIObject(EUIOBJ.MENU);
        _bDUAmulet = BDUIM.Ins.GetUIObject(EUIOBJ.AMULET);
        _bDUINavigate = BDUIM.Ins.GetUIObject(EUIOBJ.NAVI);

        //各種画面にアクセスするリモコンボタンにイベントリスナーを設定
        GetObjButton(_bDUINavigate.GetComponent<BDUINAVI>().GetOpenNaviButtonObject()).RemoveAllAndAddListener(() => { OpenBDUINavigate(); });
        //スクロールボタンにイベントリスナーを付与
        GetObjButton(_buttonEnemySelectRight).RemoveAllAndAddListener(() => { SelectEnemyTarget(true); });
        GetObjButton(_buttonEnemySelectLeft).RemoveAllAndAddListener(() => { SelectEnemyTarget(false); });

        //戦闘所持品操作パネルを閉じる
        BDUIM.Ins.GetUIObject(EUIOBJ.ITEM).GetComponent<BDUIItemManager>().CloseItemBag();

        if (GameManager.Ins.systemVariableMaster.SystemPrm.BattleCameraFlg)
        {
            //バトルカメラ操作のイベントリスナーを設定
            UtilityManager.Ins.AddEventListenerOnButton(gameObject, (_) =>
            {
                StartPanCameraControl();
            });
            _bDUICameraControl = BDUIM.Ins.GetUIObject(EUIOBJ.CAMERA);
            GetObjButton(_bDUICameraControl.GetComponent<CAM.BDUICameraControlManager>().GetPanButtonObject()).RemoveAllAndAddListener(() => { StartPanCameraControl(); });
        }

        _magicMaster = GameManager.Ins.magicMaster;
        _abilityMaster = GameManager.Ins.abilityMaster;
        _questMaster = GameManager.Ins.questMaster;
        _charaMaster = GameManager.Ins.charaMaster;
        _dungeonMaster = GameManager.Ins.dungeonMaster;
        _enemyMaster = GameManager.Ins.enemyMaster;
        _systemVariableMaster = GameManager.Ins.systemVariableMaster;
        _battleManagerVariable = GameManager.Ins.systemVariableMaster.ScreenBattle.battleManagerVariable;
        _battleCamera = CM.Ins;

        //ダイアログの初期化
        _bDUiCharaStatus.transform.parent.gameObject.transform.localScale = new Vector3(1f, 1f);
        GameManager.Ins.DialogContainer.transform.localScale = new Vector3(1f, 1f);

        _battleCamera.CameraInit();
        _battleCamera.ReSetCamera();

        //ここでGameManagerのセーブデータをコピー
        ReadSaveData();
        if (_battleManager_In.CutSceneFlg)
        {
            //カットシーンで普通に戦う場合はキャンセル不可
            NotEscapeBattleFlg = true;
        }

        if (battleManager_In.ResumeFlg)
        {
            //レジュームであれば戦闘シーンをリスタートして終了
            ResumuInit(battleManager_In);
            return;
        }

        //最初の戦闘データを作る
        _saveData.tmpBattleData = new TempBattleData();

        //Singletonじゃ遅い！ローカルで帰る！
        TempBattleData = _saveData.tmpBattleData;
        TempBattleData.battleManager_In = _battleManager_In;
        StartCoroutine(StartBattle());
    }

    private IEnumerator StartBattle()
    {
        AudioManager.Ins.PlaySE(AUDIO.ESE.BATTLE_START);
        StartFade(FadeManager.EFADETYPE.BATTLEIN, false, 0.2f);
        Cutin();
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(AwakeBattle(0.5f));
    }

    public ECUTINTEXTTIMING GetTiming() {
        return _battleManager_In.eCUTINTEXTTIMING;
    }

    private void Cutin() {
        CutinPrm cutPrm = GameManager.Ins.systemVariableMaster.SystemPrm.CutinPrms.Find((c)=> c.eCUTINTEXTTIMING == _battleManager_In.eCUTINTEXTTIMING);
        if (cutPrm == null) return;
        CutInText cutinText = cutPrm.cutInText;
        GameObject tmpCut = Instantiate(GameManager.Ins.systemVariableMaster.generalPrefab.CutinText);
        tmpCut.transform.SetParent(GameManager.Ins.GetSubCanvas().transform);
        tmpCut.transform.localPosition = Vector3.zero;
        tmpCut.GetComponent<CutInTextManager>().SetStart(cutinText);
    }

    private void Cutin(ECUTINTEXTTIMING eCUTINTEXTTIMING, string msg) {
        CutinPrm cutPrm = GameManager.Ins.systemVariableMaster.SystemPrm.CutinPrms.Find((c) => c.eCUTINTEXTTIMING == eCUTINTEXTTIMING);
        if (cutPrm == null) return;
        CUT.CutInText cutinText = cutPrm.cutInText;
        GameObject tmpCut = Instantiate(GameManager.Ins.systemVariableMaster.generalPrefab.CutinText);
        tmpCut.transform.SetParent(GameManager.Ins.GetSubCanvas().transform);
        tmpCut.transform.localPosition = Vector3.zero;
        tmpCut.GetComponent<CutInTextManager>().SetStart(cutinText, msg);
    }

    /// <summary>
    /// 戦闘を開始する
    /// </summary>
    /// <param name="wait">ウェイトパラメータ</param>
    IEnumerator AwakeBattle(float wait = 0)
    {
        //オブジェクト化して管理する
        _battleCamera.SwitchVolume(true);
        _battleCamera.SetVolume(_systemVariableMaster.ScreenBattle.BattleProfile);
        GameManager.Ins.SwithcDepth(false);
        //オーダーリスト表示
        _bUIActionOrderList = BDUIM.Ins.GetUIObject(EUIOBJ.OUDERLIST);
        _bUIActionOrderList.SetActive(true);
        _bUIActionOrderList.GetComponent<BUIActionOrderList>().Init();

        // ボス戦の場合はランタンによるシネマティックカバーを開始
        if (_battleManager_In.BossBattleFlg) {
            if (UtilityManager.Ins.CheckLanternAbility()) {
                CinematicUiManager.Ins.SetChinematic(false);
                BDUIM.Ins.GetUIObject(EUIOBJ.LANTERN).GetComponent<BDUILantanManager>().StartBossLantan();
            }
        } else {            
            CinematicUiManager.Ins.SetChinematic(true);
        }

        //背景カットイン開始
        if (_battleManager_In.OVERIDE_DUNGEONID == 0)
        {
            foreach (var cut in _dungeon.BattleBGs)
                PlayCut(cut);
        }
        else
        {
            foreach (var cut in _dungeonMaster.DGs.Find((dg) => dg.ID == _battleManager_In.OVERIDE_DUNGEONID).BattleBGs)
                PlayCut(cut);
        }

        //アイテムパネルを閉じる
        BDUIM.Ins.GetUIObject(EUIOBJ.ITEM).GetComponent<BDUIItemManager>().CloseItemBag();

        _saveData.currentDungeon.BattleLantanUseFlg = false;

        B_SHADOWs.ForEach(s => Destroy(s));
        B_SHADOWs.Clear();
        //敵パネルをリセット
        foreach (var en in TempBattleData.EnemyDatas)
            if (en.B_STATUS != null)
            {
                Destroy(en.B_STATUS);
                en.B_STATUS = null;
            }
        TempBattleData.EnemyDatas.Clear();

        CharaInitEnemy();
        OnSelectEnemyTarget();
        CharaInit();

        TempBattleData.PartyCount = BCHARs.Count;
        TempBattleData.EnemyCount = BCHARENEMYs.Count;
        TempBattleData.TotalEnemyCount += TempBattleData.EnemyCount;

        //生存シークエンスの抽出
        UPDLiveSEQ();

        TempBattleData.CurrentTargetSEQ = 0;
        TempBattleData.CurrentTarget = ECHARATYPE.ENEMY;
        TempBattleData.CTEnemySEQ = LiveEnemySEQs[0].SEQ;
        //ターゲット変更を監理する
        this.ObserveEveryValueChanged(_ => _.TempBattleData.CTEnemySEQ).DistinctUntilChanged().Subscribe(_ => UpdateMagicCalcDamage()).AddTo(_disposables);
        //ターゲットリセットコルーチンを開始する
        StartCoroutine(InitTarget());

        //カウンターリセットを実施
        _saveData.tmpBattleData.WaveCount = 1;
        _saveData.tmpBattleData.TurnCount = 1;
        if (_battleManager_In.BattleWaveCountFlg)
        {
            //ウェーブカウンターを表示
            _waveCounter.GetComponent<CanvasGroup>().alpha = 1;            
        }
        else
        {
            //ウェーブカウンターを非表示
            _waveCounter.GetComponent<CanvasGroup>().alpha = 0;
        }

        _waveCounter.GetComponent<BUIWaveCountManager>().UpdateWavecounter(TempBattleData.WaveAll, TempBattleData.WaveCount, TempBattleData.TurnCount);

        //味方ターンエンド数と味方パネルリセット数リセット
        TempBattleData.TurnEndCharCount = 0;
        TempBattleData.CosCount = 0;
        TempBattleData.ReloadCount = 0;

        StartActionFlg = false;
        _actionList.Clear();

        //アクションオーダーのリストをアップデイト
        UPDActionSEQ();

        //開戦前の値調整
        foreach (GameObject oBj in BCHARENEMYs)
        {
            BA oBA = oBj.GetComponent<BA>();
            //仮バフデバフ処理
            foreach (var BD in GameManager.Ins.enemyMaster.ENEMYs.Find((e) => e.ID == oBA.charaData.enemyData.eENEMYID).START_BUFFDEBUFF)
            {
                BU.BuffDebuff bd = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find((b) => b.ID == BD.EBUFFDEBUFFID);
                oBA.SetBuffDebuff(BD, oBj);
                UtilityManager.Ins.PlayFx(bd.EFFECT, oBj.transform);
                AudioManager.Ins.PlaySE(bd.SE);
            }

        }

        //ランタンアビリティを有効にする
        if (UtilityManager.Ins.CheckLanternAbility())
            BDUILantanManager.Ins.LantanAbilityEnable(true);

        yield return new WaitForSeconds(wait);
        foreach (GameObject chara in BCHARs)
        {
            BA BA = chara.GetComponent<BA>();

            //地形効果
            ApplyTerrainEffect(BA);

            BA.StandByTime = DateTime.Parse("2998/12/31");
            BA.charaData.Hate += 0f;
            //戦闘ターン開始アビリティ
            //戦闘ターンが始まり、ウェーブが始まるとエンドカテゴリーが放たれるのでここで戦闘開始型のトリガーを放す
            if (_quest != null)
                if (_quest.SPFLG)
                    AbilityEffectManager.Ins.EnAbilityEffect(BA, EBATTLE_TIMING.WAVE_START, chara);

            AbilityEffectManager.Ins.AbilityEffect(BA, EBATTLE_TIMING.WAVE_START, chara);
            AbilityEffectManager.Ins.AbilityEffect(BA, EBATTLE_TIMING.ALL_TURN_START, chara);

            //TurnEnd解除処理
            BA.charaData.TurnEndFlg = false;

            //戦闘ターンエンドに関して処理
            yield return StartCoroutine(BA.BuffDebuffEffect(EENDTYPE.ALLTURNSTART));
            BA.ProgressBuffDebuff(EENDTYPE.ALLTURNSTART);
            yield return StartCoroutine(BA.BuffDebuffEffect(EENDTYPE.TURNSTART));
            BA.ProgressBuffDebuff(EENDTYPE.TURNSTART);

            //TurnEnd解除による
            GetBattleActionManager(chara).BCUIStatus.GetComponent<BDUIStatusManager>().ShowBUFFDEBUFF(false);

        }
        foreach (GameObject Enobj in BCHARENEMYs)
        {
            BA BA = GetBattleActionManager(Enobj);

            //地形効果
            ApplyTerrainEffect(BA);

            BA.StandByTime = DateTime.Parse("2998/12/31");

            //戦闘ターンエンドに関して処理
            yield return StartCoroutine(BA.BuffDebuffEffect(EENDTYPE.ALLTURNSTART));
            BA.ProgressBuffDebuff(EENDTYPE.ALLTURNSTART);
            BA.charaData.GuardMagic.initializeGuardMagic();
            BA.CancelGuardAction();


            BA.ProgressBuffDebuff(EENDTYPE.TURNSTARTCLEAR);

            yield return StartCoroutine(BA.BuffDebuffEffect(EENDTYPE.TURNSTART));
            BA.ProgressBuffDebuff(EENDTYPE.TURNSTART);
            BA.charaData.TurnEndFlg = false;
        }
        EnemyActionSelect();

        //開戦時の行動順表示をつくる
        _bUIActionOrderList.GetComponent<BUIActionOrderList>().NewOrderList(_saveData.tmpBattleData.LiveOrderSEQs);

        //色調を戻す
        FaceColorReset();

        //ナビゲーターのカーソルを切る
        BattleNaviGateEnemy(false);

        if (_battleManager_In.DebugScreenShotMode)
            StartCoroutine(DebgScreenShot(_battleManager_In.screenShot));
        else
        {
            //船幽霊地形効果
            SetTerrainEffect();
            GameManager.Ins.AutoSave(true);

            if (_battleManager_In.eCUTID != 0)
                Battle_Tutorial_Awake();

            if (_battleManager_In.BattleWaveCountFlg)
                StartCoroutine(StartWaveCount());
            else
                StartCoroutine(SelectAction());

            if (_battleManager_In.eCUTID != 0)
            {
                GameManager.Ins.OpenTutorialCutScreen(_battleManager_In.eCUTID);
                TutorialAccessControl();
            }
            else
                GameManager.Ins.FoceScreenControl_All(true);

            //チュートリアルロックチェック
            CheckItemLock();


            GameManager.Ins.SwithcDepth(false);
        }
    }

    public void ApplyTerrainEffect(AM.BattleActionManager Ba)
    {
        Debug.Log("==> Call ApplyTerrainEffect ");

        if (_battleManager_In.E_TERRAIN_ID == TE.E_TERRAIN_ID.null_terrain) return;
        foreach (var BD in GameManager.Ins.terrainEffectMaster.TEs.Find((te) => te.ID == _battleManager_In.E_TERRAIN_ID).BUFFDEBUFFIDs)
        {
            BuffDebuff bd = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find((b) => b.ID == BD.EBUFFDEBUFFID);
            Ba.SetBuffDebuff(BD, Ba.gameObject);
            UtilityManager.Ins.PlayFx(bd.EFFECT, Ba.gameObject.transform);
            AudioManager.Ins.PlaySE(bd.SE);
        }
    }
    #endregion

    #region アップデイト処理
    /// <summary>
    /// アップデイト
    /// </summary>
    private void Update()
    {
        if (_scrollFlg)
        {
            float distCovered = (Time.time - _scrollStartTime) * _scrollSpeed;
            float fracJourney = distCovered / _scrollJourneyLength;

            _scrollObject.transform.position = Vector3.Lerp(_scrollstartMarker, _scrollendMarker, fracJourney);

            if (_eSCROLLDIRECTION == DUN.ESCROLLDIRECTION.HORIZON)
                _scrollBackPanel.GetComponent<ParallaxBackgroundManager>().StartScroll(_scrollObject.transform.localPosition);
            else
                _scrollBackPanel.GetComponent<ParallaxBackgroundManager>().StartScrollY(_scrollObject.transform.localPosition);

        }

        if (StartActionFlg && TempBattleData.RestartFLG) StartActionFlg = false;
        //すべての味方ターンエンドを確認して、次の処理に移行
        //敵は自動的にターンエンドを選ぶ
        if (StartActionFlg && TempBattleData.CosCount == TempBattleData.TurnEndCharCount)
        {
            StartActionFlg = false;
            //敵が出すマジックがCO固定なので、リロード処理が必要な場合ここで呼び出さないといけない
            ///エネミー
            StartCoroutine(IGO());
        }
    }


    #endregion

    #region その他処理関係
    public EnemyDataGroup GetEnemyDataGroup(CHAR.CharaData charaData)
    {
        return TempBattleData.EnemyDatas.Find((ed) => ed.charaData.SEQ == charaData.SEQ);
    }

    /// <summary>
    /// 敵ステータスパネルの位置調整
    /// </summary>
    public void AdjustEnemyStatusPos(bool adjust = false)
    {
        //画面外にはみ出した背面削除時にステータスパネルを移動
        if (adjust) foreach (var w in TempBattleData.EnemyDatas)
            {
                switch (w.charaData.enemyData.eENEMYID)
                {
                    case ENEMY.EENEMYID.enmID_0407:
                    case ENEMY.EENEMYID.enmID_0408:
                    case ENEMY.EENEMYID.enmID_0508:
                    case ENEMY.EENEMYID.enmID_0509:
                        break;
                    default:
                        if (w.charaData.DeathFlg == false && w.B_STATUS.transform.position.x < -210f)
                        {
                            var adj_dist = Mathf.Abs(w.B_STATUS.transform.position.x) - 210f;
                            w.B_STATUS.transform.position
                                = new Vector3(w.B_STATUS.transform.position.x + adj_dist / 1.5f, w.B_STATUS.transform.position.y);
                        }
                        break;
                }
            }
        else foreach (var enemy in TempBattleData.EnemyDatas)
                switch (enemy.charaData.enemyData.eENEMYID)
                {
                    case ENEMY.EENEMYID.enmID_0407:
                    case ENEMY.EENEMYID.enmID_0408:
                    case ENEMY.EENEMYID.enmID_0508:
                    case ENEMY.EENEMYID.enmID_0509:
                        break;
                    default:
                        if (enemy.charaData.DeathFlg == false)
                        {
                            ENEMY.Enemy en = GameManager.Ins.enemyMaster.ENEMYs.Find((en) => en.ID == enemy.charaData.enemyData.eENEMYID);
                            enemy.B_STATUS.transform.localPosition = en.ENEMY_STATUS_POS;
                        }
                        break;
                }
    }

    /// <summary>
    /// 敵の行動を選択
    /// </summary>
    private void EnemyActionSelect()
    {
        foreach (EnemyDataGroup enemy in TempBattleData.EnemyDatas)
        {
            if (enemy.charaData.DeathFlg == false)
            {
                enemy.NextCoSEQ = CreateEnemyActionSeq(enemy.charaData.SEQ);
                enemy.B_STATUS.GetComponent<BDUIPNLM>().SetStatus(enemy.charaData, enemy.NextCoSEQ.ASEQ);
            }

        }

        foreach (EnemyDataGroup enemy in TempBattleData.EnemyDatas)
        {
            if (enemy.charaData.DeathFlg == false)
            {
                if (enemy.PRIFIXED != "") enemy.B_STATUS.GetComponent<BDUIPNLM>().SetPrifix(enemy.PRIFIXED);
                else
                {
                    if (TempBattleData.EnemyDatas.Count((ed) => ed.charaData.enemyData.eENEMYID == enemy.charaData.enemyData.eENEMYID) > 1)
                    {
                        var cnt = TempBattleData.EnemyDatas.Count((ed) => ed.charaData.enemyData.eENEMYID == enemy.charaData.enemyData.eENEMYID && ed.PRIFIXED != "") + 1;
                        var set = SubtractMultiple(cnt, 7);
                        var key = ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ENEMY_PRIFIX_.ToString() + set;
                        var localTx = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, key);
                        enemy.PRIFIXED = localTx;
                        if (enemy.B_STATUS != null)
                        {
                            enemy.B_STATUS.GetComponent<BDUIPNLM>().SetPrifix(localTx);
                        }

                    }
                }
            }
        }

    }

    /// <summary>
    /// 剰余除算
    /// </summary>
    /// <param name="count">被除数</param>
    /// <param name="x">除数</param>
    /// <returns>剰余</returns>
    private int SubtractMultiple(int count, int x)
    {
        //被除数が除数より大きければ剰余を返す
        if (count > x)
        {
            int multi = count / x;
            return count - (x * multi);
        }

        //それ以外は被除数をそのまま返す
        return count;
    }


    /// <summary>
    /// 敵の行動表示を更新
    /// </summary>
    public void EnemyActionUpdate()
    {
        foreach (EnemyDataGroup enemy in TempBattleData.EnemyDatas)
        {
            if (enemy.charaData.DeathFlg == false)
            {
                enemy.B_STATUS.GetComponent<BDUIPNLM>().UpdateBehaviorPrediction(enemy.charaData, enemy.NextCoSEQ.ASEQ);
            }
        }
    }

    /// <summary>
    /// アクションオーダーをリセットして作り直す
    /// </summary>
    public void UPDActionSEQ()
    {
        _saveData.tmpBattleData.LiveOrderSEQs.Clear();
        _playerDatas.ForEach(p =>
        {
            OrderList list = new OrderList();
            if (!p.DeathFlg)
            {
                list.eCHARATYPE = ECHARATYPE.PLAYER;
                list.Seq = p.SEQ;
                list.Spd = p.Spd + UtilityManager.Ins.CalcBuffDebuff(p, EVALUTYPE_BUFFDEBUFF.SPD);
                //リストを作るときにぶれを加える
                if (_battleManagerVariable.ActionOrderFluctuationFlg)
                {
                    var fluc = (int)CALBETECRandom.Range(p.Spd * _battleManagerVariable.ActionOrderFluctuationMin, p.Spd * _battleManagerVariable.ActionOrderFluctuationMax);
                    list.Spd += fluc;
                }
                list.PID = p.PlayerData.eCHARAID;
                list.TurnEndFlg = false;
                _saveData.tmpBattleData.LiveOrderSEQs.Add(list);
            }
        }
        );

        TempBattleData.EnemyDatas.ForEach(e =>
        {
            OrderList list = new OrderList();
            if (!e.charaData.DeathFlg)
            {
                list.eCHARATYPE = ECHARATYPE.ENEMY;
                list.Seq = e.charaData.SEQ;
                list.Spd = e.charaData.Spd + UtilityManager.Ins.CalcBuffDebuff(e.charaData, EVALUTYPE_BUFFDEBUFF.SPD);
                //リストを作るときにぶれを加える
                if (_battleManagerVariable.ActionOrderFluctuationFlg)
                {
                    var fluc = (int)CALBETECRandom.Range(e.charaData.Spd * _battleManagerVariable.ActionOrderFluctuationMin, e.charaData.Spd * _battleManagerVariable.ActionOrderFluctuationMax);
                    list.Spd += fluc;
                }
                list.EID = e.charaData.enemyData.eENEMYID;
                list.TurnEndFlg = false;
                _saveData.tmpBattleData.LiveOrderSEQs.Add(list);
            }
        }
        );

    }



    /// <summary>
    /// 生存しているキャラクターシーケンスの更新
    /// </summary>
    public void UPDLiveSEQ()
    {
        LivePartySEQs.Clear();
        LiveEnemySEQs.Clear();
        _playerDatas.ForEach(p =>
        {
            TARGETLIST tl = new TARGETLIST();
            if (!p.DeathFlg)
            {
                tl.SEQ = p.SEQ;
                tl.HP = p.currentHp;
                tl.HPper = ((float)p.currentHp / (float)p.Hp);
                if(p.Hate < 3)
                {
                    p.Hate = CALBETECRandom.Range(0.0f, 3.0f);
                }
                tl.HATE = CALBETECRandom.Range(0.8f, 1.2f) * p.Hate;

                LivePartySEQs.Add(tl);
            }
        }
        );

        TempBattleData.EnemyDatas.ForEach(e =>
        {
            TARGETLIST tl = new TARGETLIST();
            if (!e.charaData.DeathFlg)
            {
                tl.SEQ = e.charaData.SEQ;
                tl.HP = e.charaData.currentHp;
                tl.HPper = ((float)e.charaData.currentHp / (float)e.charaData.Hp);
                tl.HATE = CALBETECRandom.Range(0.8f, 1.2f) * e.charaData.Hate;
                tl.POSX = e.charaData.Pos.x;
                LiveEnemySEQs.Add(tl);
            }
        });

        var sortedEnemySEQs = LiveEnemySEQs.OrderByDescending((ls) => ls.POSX).ToList();
        LiveEnemySEQs.Clear();
        LiveEnemySEQs.AddRange(sortedEnemySEQs);

        //敵がいなくなったら再スタートを指定
        if (LiveEnemySEQs.Count == 0)
        {
            TempBattleData.RestartFLG = true; return;
        }
        else TempBattleData.RestartFLG = false;

        EnemyButtonNavi();
    }

    /// <summary>
    /// 敵ボタンに入力補助をつける
    /// </summary>
    private void EnemyButtonNavi()
    {
        List<GameObject> gameObjects = new List<GameObject>();
        TempBattleData.EnemyDatas.ForEach((e) => gameObjects.Add(e.BCHARENEMY));
        CALBETEC.SelectableUtility.SetCleanNavigation(gameObjects.Select((o) => GetObjButton(o)));

        //死んだ敵は除外
        gameObjects.Clear();
        TempBattleData.EnemyDatas.ForEach((e) => { if (!e.charaData.DeathFlg) gameObjects.Add(e.BCHARENEMY); });
        EnemyNavigateList = gameObjects;
    }

    #endregion
}
