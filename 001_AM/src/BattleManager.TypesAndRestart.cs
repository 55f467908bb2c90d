/*
 * Defines the data types used in battle and the BattleManager steps that spawn the opening enemy
 * group, advance to the next wave or to victory, and run end-of-turn upkeep. TurnEndProgressNomal
 * is the end step for each actor. It ticks buffs, updates hand cards or enemy panels, and then
 * either calls ReStart when no live enemies remain or passes control to NextCharaAction. ReStart
 * either rebuilds the enemies from the next wave's group and restarts AllTurnProgress, or starts
 * Win. All of them share the TempBattleData counters (WaveCount, EnemyCount, AllCharCount,
 * TurnEndCharCount) and the BCHARENEMYs list.
 */
using COMDATA;
using CHAR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DamageNumbersPro;
using QUEST;
using MAGIC;
using DUN;
using System;
using BU;
using ENEMY;
using Random = UnityEngine.Random;
using Cysharp.Threading.Tasks;
using UniRx;

#region SubStruct
/// <summary>
/// Battle input settings. In this code, enemyGroup supplies one group per wave, indexed by
/// TempBattleData.WaveCount in ReStart. eCUTINTEXTTIMING decides whether the block bonus in
/// EnemyGenerate can apply.
/// </summary>
public class BattleManager_In
{
    //イベントバトル時のEnemyGroup取得情報.
    public EnemyGroupData enemyGroup;
    //BGM情報バックアップ.
    public AUDIO.EBGM BackUpBGM;
    //敵を起こすのに使用するオブジェクト.（穴の中のオブジェクトです）
    public GameObject WakeUpObject;
    public bool CutSceneFlg;
    //ボスバトル時、バックバトルUIを非表示にするステートを使用するためのフラグです。(BossBattleFlg==true　で非表示)
    public bool BossBattleFlg;
    public bool NotChange;
    //構成Prefab切り替え用のDungeonID.
    public DUN.EDUNGEONID OVERIDE_DUNGEONID;
    public bool ResumeFlg = false;
    //チュートリアルフラグ.
    public bool TutorialFlg = false;
    //カットイン再生完了.
    public SYS.ECUTINTEXTTIMING eCUTINTEXTTIMING;
    //再生カットインID.
    public CUT.ECUTID eCUTID;
    //スクショ設定.
    public bool DebugScreenShotMode;
    public ScreenShotData screenShot;
    //バトルWave表記フラグ
    public bool BattleWaveCountFlg = false;
    //一瞬でバトルクリアしちゃうフラグ
    public bool ResultSkip = false;
    //一時的に追加するカードID
    public EMAGICID TMP_ADD_CARD;
    //フィールド効果
    public TE.E_TERRAIN_ID E_TERRAIN_ID ;

    public UnityEvent WinEvent = new();
    public UnityEvent EscapeEvent = new();
    public UnityEvent LoseEvent = new ();

}
public class TARGETLIST
{
    //ターゲットSEQ
    public int SEQ;
    //現在のHP
    public int HP;
    //現在のHP%
    public float HPper;
    //現在のヘイト値
    public float HATE;
    //現在のポジション
    public float POSX;
}
public class EnemyMagicProb
{
    //パターンデータ
    public ActionListEX ActionListEX;
    //確率[最低値]
    public int prob_min;
    //確率[最大値]
    public int prob_max;
}
/// <summary>
/// One spawned enemy's bundle of data, object and status panel. TempBattleData.EnemyDatas holds one
/// for each enemy in the wave, and lookups by charaData.SEQ reach the status panel through
/// B_STATUS.
/// </summary>
public class EnemyDataGroup
{
    //現在のEnemy情報が含まれるクラス
    public CHAR.CharaData charaData;
    //次のCONTROLSEQ格納用クラス
    public COMDATA.CoSEQ NextCoSEQ;
    //BEnemyオブジェクト
    public GameObject BCHARENEMY;
    //影
    public GameObject B_SHADOW;
    //ステータスパネル
    public GameObject B_STATUS;
    //参照予定のプレハブ名 (いじらないでくください)
    public string PRIFIXED = "";
}

public class NaviPos
{
    public float XPos;
    public List<GameObject> Objs = new();
}
#endregion

public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{
    private enum EWAKEANIMATION
    {
        start_1 = 0,
        start_2 = 1,
        start_3 = 2,
    }

    async void EnemyGenerate(ENEMY.EnemyGroupSet enemyGroup)
    {
        // EnemyCount starts at the number of enemy objects already present and serves as the index
        // of the object added in each pass. BCHARENEMYs[EnemyCount] is the one just instantiated
        // only while each Add is matched by the increment at the end of the pass.
        var EnemyCount = BCHARENEMYs.Count;

        //初期配置のEnemyGroupを取る
        var first = enemyGroup.ENEMYGROUPDATA.eNEMYGROUPs[0];
        // Only one wake coroutine gets this completion source: the enemy whose spawn ordinal
        // equals ReinfoNum(first). With ReinfoNum 3, the third enemy actually spawned gets it, and
        // skipped positions do not advance the ordinal.
        var taskSource = new UniTaskCompletionSource();
        var reinfoNum = ReinfoNum(first);
        var currentEnemyNum = 0;

        var enumerator = first.eNEMYDATAs;
        foreach (var n in enumerator)
        {
            // ポジション重複チェック
            if (CheckEnemyPos(n.ePOS)) continue;

            currentEnemyNum++;

            var enemyData = new CharaData();

            //敵一体分のデータを取ってくる enemyID
            var data = _enemyMaster.ENEMYs.Find(qq => qq.ID == n.eNEMYID).Clone();
            //難易度ごとの修正
            DifficultyBattle(data);

            _saveData.SetEnemyRecode(data.ID);

            //CharaData生成
            enemyData.InitEnemyStatus(data, n.ePOS, EnemyCount, n.Enemy_Link_Death_Flg);

            //Prefab生成処理
            BCHARENEMYs.Add(Instantiate(BcharPrefab));
            BCHARENEMYs[EnemyCount].GetComponent<Transform>().SetParent(GetComponent<Transform>(), false);

            // The same fixed date is given to players as StandByTime in ReStart.
            BCHARENEMYs[EnemyCount].GetComponent<AM.BattleActionManager>().Init(DateTime.Parse("2998/12/31"), GameManager.Ins, enemyData, _optionData);

            //プレハブ初期状態
            BCHARENEMYs[EnemyCount].GetComponent<SpriteRenderer>().enabled = true;
            //Enemyが生きてる
            BCHARENEMYs[EnemyCount].GetComponent<Image>().enabled = true;

            //ここで Material を差し替える
            BCHARENEMYs[EnemyCount].GetComponent<BattleEnemyManager>().SetEnemyMaterial();

            //EnemyのSizeを変更する
            if(data.SCALE != Vector3.zero)
            {
                // A zero SCALE means no scale is set, so the prefab keeps its own.
                BCHARENEMYs[EnemyCount].GetComponent<RectTransform>().localScale = data.SCALE;

            }

            // localPosition を設定 (位置を指定)
            BCHARENEMYs[EnemyCount].transform.localPosition = new Vector3(enemyData.Pos.x - 80f, enemyData.Pos.y, enemyData.Pos.z);

            //Posをcharadataからプレハブへのセット
            BCHARENEMYs[EnemyCount].GetComponent<AM.BattleActionManager>().battlePOS = enemyData.Pos;

            //RectTransformをactionmanagerに格納しておく
            BCHARENEMYs[EnemyCount].GetComponent<AM.BattleActionManager>().rect = BCHARENEMYs[EnemyCount].GetComponent<RectTransform>();

            //画像をセット
            BCHARENEMYs[EnemyCount].GetComponent<SpriteRenderer>().sprite = enemyData.enemyData.ImgEnemy;
            // アニメーターも差し替える.
            if (enemyData.enemyData.Ac_Enemy != null)
            {
                BCHARENEMYs[EnemyCount].GetComponent<Animator>().runtimeAnimatorController = enemyData.enemyData.Ac_Enemy;
            }


            //敵をスポーン時は透過させておく
            BCHARENEMYs[EnemyCount].GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f); // 完全に透明にする
            // The object spawns with alpha 0 on both the Image and the SpriteRenderer, and
            // WakeEnemy is run for it right after.
            BCHARENEMYs[EnemyCount].GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f); // 完全に透明にする
                                                                                                               // 敵基板の表示優先度を調整
            switch (data.eSIZE)
            {
                // Only LAV and XLL override the draw order (9 and 0); every other size keeps the
                // prefab's sortingOrder.
                case ENEMY.ESIZE.LAV:
                    BCHARENEMYs[EnemyCount].GetComponent<SpriteRenderer>().sortingOrder = 9;
                    break;
                case ENEMY.ESIZE.XLL:
                    BCHARENEMYs[EnemyCount].GetComponent<SpriteRenderer>().sortingOrder = 0;
                    break;
            }

            var enemydataGroup = new EnemyDataGroup();
            enemydataGroup.charaData = enemyData;

            enemydataGroup.BCHARENEMY = BCHARENEMYs[EnemyCount];
            TempBattleData.EnemyDatas.Add(enemydataGroup);
            var source = currentEnemyNum == reinfoNum ? taskSource : null;
            // Each wake coroutine is awaited before the loop continues, so enemies wake one after
            // another in group order. The FX, the debug HP and the target button below are set
            // only after this enemy's wake ends.
            await StartCoroutine(WakeEnemy(BCHARENEMYs[EnemyCount], EnemyCount, source, true));

            if (data.SelfFX != null)
            {
                BCHARENEMYs[EnemyCount].GetComponent<AM.BattleActionManager>().PlayBOSSFX(data.SelfFX);
            }

            if (_systemVariableMaster.DBGPrm.EnemyHpMax)
            {
                // This debug option sets both the maximum and the current HP to 9999 after spawn.
                enemyData.Hp = 9999;
                enemyData.currentHp = 9999;
            }

            enemydataGroup.NextCoSEQ = new COMDATA.CoSEQ();

            // The lambda captures this pass's enemydataGroup, so each enemy's button targets its
            // own object.
            GetObjButton(enemydataGroup.BCHARENEMY).GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => OnTargetCharacter(enemydataGroup.BCHARENEMY, true));

            EnemyCount++;

            TempBattleData.AllCharCount++;
        }

        // 絶冬の迷宮:Ex8F以降2体以上でも防御力アップのバフ（星5以上）
        if (_battleManager_In.eCUTINTEXTTIMING is SYS.ECUTINTEXTTIMING.BOSS or SYS.ECUTINTEXTTIMING.VS_SIMM &&
            _saveData.currentDungeon.qUESTID is QUEST.EQUESTID.QS_DEEP_LABYRINTH or QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN or QUEST.EQUESTID.QS_ABYSS &&
            first.eNEMYDATAs.Count > 1)
        {
            // The bonus needs the BOSS or VS_SIMM timing, one of the three quests, and more than
            // one group entry (counted before position skips). The labyrinth quests need StarNum
            // above 3 on any floor, and the abyss needs a floor above 25 at any difficulty. Other
            // tuples fall through with no effect.
            switch ((_saveData.currentDungeon.qUESTID, _saveData.currentDungeon.CurrentFloor > 25, _saveData.tmpQuestData.Difficulty.StarNum > 3))
            {
                case (EQUESTID.QS_DEEP_LABYRINTH, _, true):
                case (EQUESTID.QS_DEEP_LABYRINTH_EN, _, true): // Ex8F~ 星５以上
                case (EQUESTID.QS_ABYSS, true, _): // Ab26F~ ソルジャー出現の1つ前
                    foreach (var go in BCHARENEMYs)
                    {
                        var boss = GetBattleActionManager(go);
                        // The abyss adds 5 per floor and the others add 20 per floor, capped at
                        // 255. Floor 30 in the abyss gives +150, while floor 10 in the labyrinth
                        // gives +200, so a value of 100 ends at 255. Every object in BCHARENEMYs
                        // gets the bonus.
                        boss.charaData.blockPrm.BlockValue += _saveData.currentDungeon.qUESTID is EQUESTID.QS_ABYSS ? _saveData.currentDungeon.CurrentFloor * 5 : _saveData.currentDungeon.CurrentFloor * 20;
                        if (boss.charaData.blockPrm.BlockValue > 255) boss.charaData.blockPrm.BlockValue = 255;
                        boss.charaData.blockPrm.BlockFlg = true;
                        boss.PopDamge(go, " ", MAGIC.EMAGICKIND.BLOCK, "+" + boss.charaData.blockPrm.BlockValue.ToString(), false, false, new Vector3(0f, 20f), 0f);
                    }
                    break;
            }
        }

        // 各種数値を格納
        TempBattleData.EnemyCount += currentEnemyNum;
        // EnemyCount grows by the enemies spawned here, then the whole EnemyCount is added to
        // TotalEnemyCount: starting from 0 with three spawns, both become 3.
        TempBattleData.TotalEnemyCount += TempBattleData.EnemyCount;

        //ライブオーダーSEQを更新
        UPDLiveSEQ();

        BattleNaviGateEnemy(false);

        // The method is async void, so callers do not wait for it. This await only holds the
        // method until the enemy picked by ReinfoNum signals its source.
        await taskSource.Task;
        
    }

    public async void ReStart()
    {
        Debug.Log("=> Call ReStart() 敵全滅");

        // 敵全滅時にバフ・デバフのLog初期化
        if (_bUiBattleCommand) Destroy(_bUiBattleCommand);

        FaceColorReset();

        // WAVE全滅の判定
        if (TempBattleData.WaveAll != TempBattleData.WaveCount)
        {
            // WaveCount counts the waves already started and indexes the next group before it is
            // incremented. With WaveAll 3 and WaveCount 1, group [1] is built and WaveCount
            // becomes 2.
            Debug.Log("次のWave準備");
            //WAVEが変わるので、敵やEnemyDataなどを削除し、もう一度作る.
            BCHARENEMYs.ForEach(EP => Destroy(EP));
            // The old enemy objects and their EnemyDatas entries are dropped before the next wave
            // is set up, so indices and SEQ lookups do not mix waves.
            BCHARENEMYs.Clear();
            TempBattleData.EnemyDatas.Clear();

            // 新しいWaveのダンジョンIDを取得.
            var currentBGDungeon = _battleManager_In.enemyGroup.eNEMYGROUPs[TempBattleData.WaveCount].eBG_DUNGEON_ID;

            // NONEを除外する.
            if (currentBGDungeon is not DUN.EDUNGEONID.NONE)
            {
                // バトルマネージャー格納のダンジョンIDを上書き
                _battleManager_In.OVERIDE_DUNGEONID = currentBGDungeon;
                // A NONE entry keeps the previous override and background. Otherwise the override
                // is replaced before the background change is awaited.
                await StartCoroutine(BGChange(currentBGDungeon));
            }


            await StartCoroutine(EffectNextWave());

            CharaInitEnemy();
            OnSelectEnemyTarget();

            TempBattleData.WaveCount++;
            // The counts are read from the lists after CharaInitEnemy, so they reflect the new
            // wave's objects.
            TempBattleData.EnemyCount = BCHARENEMYs.Count;
            TempBattleData.TotalEnemyCount += TempBattleData.EnemyCount;

            TempBattleData.AllCharCount = 0;
            TempBattleData.AllCharCount = BCHARs.Count + BCHARENEMYs.Count;

            UPDLiveSEQ();

            // Targeting goes back to enemy SEQ 0 for the new wave.
            TempBattleData.CurrentTargetSEQ = 0;
            TempBattleData.CurrentTarget = ECHARATYPE.ENEMY;
            TempBattleData.CTEnemySEQ = 0;

            await StartCoroutine(InitTarget());

            BCHARs.ForEach(target =>
            {
                AM.BattleActionManager tmp = target.GetComponent<AM.BattleActionManager>();

                tmp.BackFlg = true;
                tmp.blnCancelFlg = false;
                tmp.StandByTime = DateTime.Parse("2998/12/31");

                tmp.charaData.Hate += 0.0f;

                tmp.charaData.actionData.WaveStartInit();

                AbilityMessageWait = false;
                //ターンエンド済みフラグを初期化.
                tmp.charaData.TurnEndFlg = false;
            });

            TempBattleData.TurnCount = 0;

            // The new wave starts from turn 0 and AllTurnProgress runs without being awaited. The
            // return keeps Win from also starting.
            StartCoroutine(AllTurnProgress());
            return;
        }

        // Reached only when WaveCount equals WaveAll, so the last wave has been cleared.
        StartCoroutine(Win());
    }

    /// <summary>
    /// End-of-turn upkeep for one actor: it ticks buffs and cooldowns, then either starts ReStart
    /// or marks the actor as done and hands the turn to the next actor (NextCharaAction).
    /// </summary>
    public IEnumerator TurnEndProgressNomal(GameObject game)
    {
        UnityEngine.Debug.Log("=> Call TurnEndProgressNomal()");

        //当該アクターのターンエンド済み人数をカウント＆PreCosCount（当該フレームの行動人数)加算
        TempBattleData.TurnEndCharCount++;
        // In this method, both counters are reset only on the enemy-wipe path below.
        TempBattleData.CosCount++;

        _bUIActionOrderList.GetComponent<CanvasGroup>().alpha = 1;
        _hitCounter.GetComponent<BUIHitCounterManager>().InitCounter();

        assistMessageCount = 0;

        // LiveEnemySEQs is read before the UPDLiveSEQ call below, so this uses the previous
        // update. On the last wave with no live enemies, the camera zooms on this actor unless
        // _lastbattle is set; otherwise it resets.
        if (LiveEnemySEQs.Count == 0 && TempBattleData.WaveCount == TempBattleData.WaveAll)//リスタート直前かどうか
        {
            if (!_lastbattle) SingletonMonoBehaviour<BattleCameraManager>.Ins.AddZoomCameraTargetOne(game);
        }
        else
        {
            _battleCamera.ReSetCamera();
        }

        //バトル中メッセージ終了
        terminateActionMessege();
        //バトル情報ポップアップ終了処理
        terminateBattleInfo();
        //UPDLiveSEQ
        UPDLiveSEQ();

        var bam = game.GetComponent<AM.BattleActionManager>();

        //マジックダメージ時の怯み発動の直近ターンの蓄積したダメージを削除.
        bam.charaData.prevReciveBlockDamage = 0;
        bam.charaData.prevReciveAttackCount = 0;

        // リスタートにつながる敵全滅の直前かどうか
        var beforeEnemyRestart = LiveEnemySEQs.Count == 0 && TempBattleData.WaveAll == TempBattleData.WaveCount;
        
        // When this turn end wipes out the last wave, buff and debuff effects are not ticked,
        // since ReStart will start Win.
        if (!beforeEnemyRestart)
        {
            yield return StartCoroutine(bam.BuffDebuffEffect(EENDTYPE.TURNEND));

            bam.ProgressBuffDebuff(EENDTYPE.TURNEND, false);
        }

        if (bam.charaData.eCHARATYPE == ECHARATYPE.PLAYER)
        {
            //行動終了でクールタイムを記載..
            foreach (var magic in bam.charaData.PlayerData.HandCard)
            {
                UnityEngine.Debug.Log("AUTODROP:" + bam.charaData.PlayerData.eCHARAID.ToString());
                UnityEngine.Debug.Log("AUTODROP:" + magic.EMAGICID.ToString());
                if (magic.EMAGICID == MAGIC.EMAGICID.NONE) continue;

                // A card whose master entry has AUTO_DROP is marked empty at each turn end; only
                // cards that are not empty get Turn incremented.
                if(GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == magic.EMAGICID).AUTO_DROP){ 
                    magic.EmptyFlg = true; //ドロップ設定（マジック解放）を行っていたらオートドロップ設定をする.
                }
                // Turn = 1 で表示が 0 になってしまうので UI table と共に無理矢理変更.
                if (!magic.EmptyFlg) magic.Turn++;
            }

            bam.BCUIStatus.GetComponent<BDUIStatusManager>().ShowBUFFDEBUFF(false);

            bam.BCUIStatus.GetComponent<BDUIStatusManager>().FaceColorChange(_systemVariableMaster.SystemColor.SystemColorCostDone);

            if (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.DrawEveryTurn)
            {
                // With DrawEveryTurn, every hand card is marked empty, whatever the step above
                // set.
                foreach (var magic in bam.charaData.PlayerData.HandCard)
                {
                    magic.EmptyFlg = true;
                }
            }

            CheckItemLock();
        }
        else
        {
            //敵キャラなら次の行動予兆を表示する.
            if (!bam.charaData.DeathFlg)
            {
                // A live enemy gets its status panel shown and its behaviour prediction removed; a
                // dead enemy's panel is left as it is.
                TempBattleData.EnemyDatas.Find(qq => qq.charaData.SEQ == game.GetComponent<AM.BattleActionManager>().charaData.SEQ).B_STATUS.SetActive(true);
                TempBattleData.EnemyDatas.Find(qq => qq.charaData.SEQ == bam.charaData.SEQ).B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().DestoryBehaviorPrediction();
            }
        }


        //キャラ人数を集計
        UPDLiveSEQ();

        //敵のHPが0になったらReStartを呼ぶ
        if (LiveEnemySEQs.Count == 0)
        {
            //リスタート直前フラグを初期に戻す
            TempBattleData.RestartFLG = false;

            // ReStart is async void and not awaited, so the resets below run once it yields.
            // ReStart sets AllCharCount again on the next-wave path, and yield break skips
            // NextCharaAction because ReStart starts AllTurnProgress or Win.
            ReStart();
            //バトルアクターのAll合計を作り直す
            TempBattleData.AllCharCount = BCHARs.Count + BCHARENEMYs.Count;

            //ターエンドカウントを初期化
            TempBattleData.TurnEndCharCount = 0;
            TempBattleData.CosCount = 0;

            StartActionFlg = false;
            //最後に当てたアイコン
            LastHit = game;
            yield break;
        }

        EnemyActionUpdate();

        //当該アクターのTurnEndFlgを立てる.
        bam.charaData.TurnEndFlg = true;

        BattleGimmickCheck(bam);

        //ターンエンド人数の集計
        var PartyCt = _saveData.tmpBattleData.LiveOrderSEQs.Count(a => a.eCHARATYPE == ECHARATYPE.PLAYER);
        // The player entries in LiveOrderSEQs are compared with the charaDatas that have
        // TurnEndFlg set. When a player's turn end makes them equal, each enemy gets
        // BlockAttenuation and its action FX stopped.
        var ChaDTTurnEndCt = _saveData.charaDatas.Count(c => c.TurnEndFlg);

        //味方が全員ターンエンド終了している時
        if (bam.charaData.eCHARATYPE == ECHARATYPE.PLAYER && PartyCt == ChaDTTurnEndCt)
        {
            foreach (var item in BCHARENEMYs)
            {
                var BAM = item.GetComponent<AM.BattleActionManager>();

                // 敵の頑強度・受けるダメージ低下.
                BlockAttenuation(BAM.charaData);
                item.GetComponent<AM.BattleActionManager>().StopEnemyActionFX();
            }

        }

        // After one frame, NextCharaAction starts for this actor without being awaited.
        yield return null;
        StartCoroutine(NextCharaAction(bam));
    }
}
