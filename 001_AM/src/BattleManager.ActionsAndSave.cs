/*
 * Handles the player and enemy side of a battle's action setup and the on-screen action message
 * list. SetChara prepares each party member when a battle starts and caches its status panel in
 * _bDUIStatusPrefabs, which SwitchCharaStatus later fades in or out. CreateEnemyActionSeq builds
 * each enemy's turn as a CoSEQ in a fixed order of priority: a battle gimmick first, then magics
 * queued from an earlier multi-magic entry, then a weighted lottery over the enemy's action list.
 * TouchAction builds the player's CoSEQ, adds it to TempBattleData.TOTALSEQs and calls
 * ActionStart. ActionAssistAttack lets another living party member join in. UpdateMessage,
 * MessageUpdateMpCost and ShowAssistMessage keep _actionMessages in line with the selected magics,
 * matched by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABILITY;
using AM;
using AUDIO;
using CHAR;
using COMDATA;
using CUT;
using DG.Tweening;
using DUN;
using ENEMY;
using CALBETEC.UI;
using GIMMICK;
using MAGIC;
using QUEST;
using SYS;
using TMPro;
using TUT;
using UniRx;
using UnityEngine.UI;
using UnityEngine;
using Random = System.Random;


public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{

    /// <summary>
    /// バトルUI表示/非表示（ポーズから利用）
    /// </summary>
    public void SwitchCharaStatus(bool flg)
    {
        // Only panels cached by SetChara are affected, and only their CanvasGroup alpha changes,
        // so the objects stay active while hidden.
        foreach (var statusPrefab in _bDUIStatusPrefabs)
        {
            if (flg)
            {
                statusPrefab.GetComponent<CanvasGroup>().alpha = 1;
            }
            else
            {
                statusPrefab.GetComponent<CanvasGroup>().alpha = 0;
            }
        }
    }

    /// <summary>
    /// プレイヤーキャラ初期化
    /// </summary>
    public void SetChara(GameObject BChara, CharaData charaData, int i)
    {
        // The SEQ used for matching comes from the component's own charaData, not from the
        // charaData argument, so the component must already hold its data before this call.
        var battleAM = BChara.GetComponent<AM.BattleActionManager>();

        // パーティーSEQ（charaData.SEQ）とBDUIステータスSEQ（BDUIStatusManager-> CharaSEQ）を使ってBattleActionManagerにstatusUIをセット
        foreach (Transform buiStatusManagerObj in _bDUiCharaStatus.GetComponentInChildren<Transform>())
        {
            // GetComponentInChildren<Transform>() finds _bDUiCharaStatus's own Transform, and
            // enumerating it walks the direct children. Children without a BDUIStatusManager are
            // skipped, and if no panel matches, no status UI is bound.
            if (buiStatusManagerObj.gameObject.GetComponent<BDUIStatusManager>() != null)
            {
                // Each matching panel is bound, so the last match wins, and each is also appended
                // to the cache.
                if (battleAM.charaData.SEQ == buiStatusManagerObj.gameObject.GetComponent<BDUIStatusManager>().CharaSEQ)
                {
                    // BattleActionManagerにBCUIを参照させる
                    battleAM.SetBCUI(buiStatusManagerObj.gameObject);
                    // エフェクトを設定する時も使用したいのでキャッシュ
                    _bDUIStatusPrefabs.Add(buiStatusManagerObj.gameObject);
                }
            }
        }

        // The character object also carries an Image and a BattleEnemyManager. For a party member
        // these are switched off, so only the action manager drives it.
        BChara.GetComponent<CanvasGroup>().interactable = false;
        battleAM.BUIHitCounter = BDUIManager.Ins.GetUIObject(EUIOBJ.HITCOUNTER);

        BChara.GetComponent<Image>().enabled = false;
        BChara.GetComponent<BattleEnemyManager>().enabled = false;
        // worldPositionStays is false, so the object keeps its local layout under the manager
        // instead of its world position.
        BChara.GetComponent<Transform>().SetParent(gameObject.transform, false);
        battleAM.battlePOS = charaData.Pos;
        battleAM.rect = BChara.GetComponent<RectTransform>();
        setAnimation(BChara, charaData);
        BCHARs[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 255);

        // WakeParty runs as a coroutine and keeps going after SetChara returns.
        StartCoroutine(WakeParty(BChara));
        // TmpDeck gets a new list, so adding or removing entries in it leaves the lacryma's
        // MagicList unchanged.
        charaData.PlayerData.TmpDeck = new List<MAGIC.MagicSlotData>(charaData.PlayerData.currentLacryma.MagicList);

        bool isMulligan = false;
        // The mulligan is requested only until tutorial TR_BATTLE_001 has been got. DeckShuffle
        // receives the flag and returns the new current deck.
        if (!UtilityManager.Ins.IsGotTutorial(TUTORIALID.TR_BATTLE_001))
        {
            isMulligan = true;
        }

        charaData.PlayerData.CurrentDeck = DeckShuffle(charaData, isMulligan);
        // Every hand slot is reset to the empty marker: Seq and UID set to -1, counts zeroed,
        // EmptyFlg true.
        charaData.PlayerData.HandCard.ForEach(hc =>
        {
            hc.Count = 0;
            hc.Seq = -1;
            hc.Turn = 0;
            hc.Value = 0;
            hc.UID = -1;
            hc.EmptyFlg = true;
        });
        ;
        //DBGPrm系
        if (_systemVariableMaster.DBGPrm.PlayerHpMax)
        {
            // Debug override: HP becomes 9999 (max and current), MP is filled to CommonData.MaxMP
            // and the MP gain is set to 20.
            charaData.Hp = 9999;
            charaData.currentHp = 9999;
            charaData.Mp = CommonData.MaxMP;
            charaData.currentMp = CommonData.MaxMP;
            charaData.MpGain = 20;
        }

        // Full HP is restored only when all four hold: the M00 clear cut has not been seen, the
        // casual option is on, tutorial TR_QUEST_040 has been got, and this encounter uses the
        // last-boss cut-in timing.
        if (!UtilityManager.Ins.IsCLEARCUT(ECUTID.CLEAR_FLG_M00) &&
            GameManager.Ins.GetSystemSaveData().optionData.Casual &&
            UtilityManager.Ins.IsGotTutorial(TUTORIALID.TR_QUEST_040) && _battleManager_In.eCUTINTEXTTIMING == ECUTINTEXTTIMING.ENCOUNT_LASTBOSS)
        {
            charaData.currentHp = charaData.Hp;
        }

        // Per-battle counters are reset here. currentSkip being 0 is what lets TouchAction add
        // skip-ability magics once per battle.
        charaData.currentRedraw = 0;
        charaData.currentSkip = 0;
        charaData.prevReciveBlockDamage = 0;
        charaData.prevReciveAttackCount = 0;

        //charaData.BuffDEBuffsのクリアー
        charaData.BuffDEBuffs.Clear();

        //バトル開始時に実行しとくやつ
        charaData.actionData.WaveStartInit();

        //サブアニメ起動済成形
        charaData.SubAnimatorFlg = false;
        //総キャラカウントUP
        TempBattleData.AllCharCount++;

    }

    /// <summary>
    /// Returns the enemy's action for one turn; an empty ASEQ means it does nothing. Seq indexes
    /// TempBattleData.EnemyDatas. Each chosen magic later gets a random living party member as its
    /// target.
    /// </summary>
    private CoSEQ CreateEnemyActionSeq(int Seq)
    {
        var MAGICs = new List<SelectMagic>();
        var coseq = new CoSEQ();
        coseq.eCHARATYPE = ECHARATYPE.ENEMY;
        coseq.SPD = TempBattleData.EnemyDatas[Seq].charaData.Spd;
        coseq.SEQ = TempBattleData.EnemyDatas[Seq].charaData.SEQ;
        coseq.StandByTime = DateTime.Parse("2998/12/31"); // 魔法使用ファーストな

        //抽選のための処理
        var emagicsList = new List<EnemyMagicProb>();
        // Running total of the lottery weights. Each candidate owns the range [prob_min, prob_max)
        // of this total.
        int prob = 0;


        //ギミックの処理
        var gimmick = BattleGimmickManager.Ins.CheckGimmick(TempBattleData.EnemyDatas[Seq].charaData);
        // Only DANCE and COPY are handled. The gimmick is cleared after SetGimmick even when it
        // returns no actions, and in that case selection falls through to the normal rules below.
        switch (gimmick)
        {
            //特殊行動中はその行動だけとる
            case EBATTLE_GIMMICK_C.DANCE:
            case EBATTLE_GIMMICK_C.COPY:
                coseq.ASEQ = BattleGimmickManager.Ins.SetGimmick(TempBattleData.EnemyDatas[Seq].charaData, gimmick);
                TempBattleData.EnemyDatas[Seq].charaData.battleGimmick = null;

                if (coseq.ASEQ.Count != 0)
                {
                    //BattleGimmickParameter
                    Debug.Log("Gimmick アクションが選択された" + gimmick.ToString());
                    foreach (var a in coseq.ASEQ)
                    {
                        // Gimmick actions retarget a random living party member. Here an absent
                        // list is tolerated, but the final target loop has no such check.
                        if (LivePartySEQs != null)
                            a.CTPartySEQ = LivePartySEQs[CALBETECRandom.Range(0, LivePartySEQs.Count)].SEQ;
                    }

                    return coseq;
                }
                else
                {
                    Debug.Log("Gimmick アクションが設定されていない" + gimmick.ToString());
                }
                break;
        }

        //アクションインターセプト系魔法の場合
        if (IsInterceptMagic(TempBattleData.EnemyDatas[Seq].charaData))
        {
            //嘘る魔法の場合、一部の魔法をスキップ
            TempBattleData.EnemyDatas[Seq].charaData.enemyData.eMAGICIDs.Clear();
        }
        
        //個別アクション魔法が設定されている場合そのアクションを行う。
        if (TempBattleData.EnemyDatas[Seq].charaData.enemyData.eMAGICIDs.Count != 0)
        {
            //魔法ID検索
            var magic = GameManager.Ins.magicMaster.MAGICs.Find(mg => mg.ID == TempBattleData.EnemyDatas[Seq].charaData.enemyData.eMAGICIDs[0]);
            var ActionCount = TempBattleData.EnemyDatas[Seq].charaData.enemyData.ACTION_COUNT;
            
            //アクションカウント分の魔法を設定する
            for(int i = 0; i < ActionCount; i++)
            {
                SelectMagic smg = new SelectMagic();
                smg.magic = GameManager.Ins.magicMaster.MAGICs.Find(mg => mg.ID == TempBattleData.EnemyDatas[Seq].charaData.enemyData.eMAGICIDs[0]);

                MAGICs.Add(smg);

                //一回分の登録が終了したらからにする
                TempBattleData.EnemyDatas[Seq].charaData.enemyData.eMAGICIDs.RemoveAt(0);
            }
        }

        //通常の処理
        else
        {
            // Lottery path. Each usable entry gets a range in the running total. For example,
            // NOMAL entries with PROB 30 and 70 get [0,30) and [30,100), and prob ends at 100.
            foreach (var um in TempBattleData.EnemyDatas[Seq].charaData.enemyData.ActionListEXs)
            {
                var epro = new EnemyMagicProb();

                epro.ActionListEX = um;

                bool ANDFlg = false;

                //1回切の魔法だった場合は再び利用されないようスキップ
                if (um.UniqActionFlg && um.DoActionFlg)
                {
                    Debug.Log("一度きりの魔法で発動済みなのでスキップ");
                    continue;
                }

                //魔法抽選ルール
                // ・１回切ルールのスイッチON
                // ・ばとるぎみっくの処理相当の場合は、通常行動に入らず、ぎみっく行動に進む
                var magic = GameManager.Ins.magicMaster.MAGICs.Find(mg => mg.ID == um.MAGICIDs[0]);
                // Entries are checked only by their first magic ID. Entries whose magic is missing
                // from the master are skipped, as are gimmick magics while the enemy's battle
                // gimmick is active.
                if (magic != null)
                {
                    if (BattleGimmickManager.Ins.CheckGimmickMagic(magic) && BattleGimmickManager.Ins.CheckBattleGimmick(TempBattleData.EnemyDatas[Seq].charaData))
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }


                switch (um.ePATTERN)
                {

                    // START applies only on turn 1. It throws away the candidates gathered so far,
                    // becomes the only candidate, and ends the scan through ANDFlg, so later
                    // entries are never looked at.
                    case EPATTERN.START:
                        if (TempBattleData.TurnCount == 1)
                        {
                            emagicsList.Clear();
                            prob = 0;
                            epro.ActionListEX = um;
                            epro.prob_min = prob;
                            prob += um.PROB;
                            epro.prob_max = prob;
                            emagicsList.Add(epro);

                            ANDFlg = true;
                        }
                        break;
                    // ONLYONE forces its entry when exactly one enemy is alive, in the same
                    // exclusive way as START.
                    case EPATTERN.ONLYONE:
                        //エネミーが一体
                        if(LiveEnemySEQs.Count() == 1)
                        {
                            emagicsList.Clear();
                            prob = 0;
                            epro.ActionListEX = um;
                            epro.prob_min = prob;
                            prob += um.PROB;
                            epro.prob_max = prob;
                            emagicsList.Add(epro);

                            ANDFlg = true;
                        }
                        break;
                    case EPATTERN.NOMAL:
                        epro.ActionListEX = um;
                        epro.prob_min = prob;
                        prob += um.PROB;
                        epro.prob_max = prob;
                        emagicsList.Add(epro);

                        break;
                    // HP adds a normal weighted candidate once current HP falls below the fraction
                    // CONDITIONS of max HP. For example, Hp 1000 and CONDITIONS 0.5 make it
                    // eligible below 500.
                    case EPATTERN.HP:
                        if (TempBattleData.EnemyDatas[Seq].charaData.currentHp < TempBattleData.EnemyDatas[Seq].charaData.Hp * um.CONDITIONS)
                        {
                            epro.ActionListEX = um;
                            epro.prob_min = prob;
                            prob += um.PROB;
                            epro.prob_max = prob;
                            emagicsList.Add(epro);
                        }
                        break;
                    // Same HP threshold as HP, but exclusive like START: the entry becomes the
                    // only candidate and the scan stops.
                    case EPATTERN.HP_SURE_TO_ACT:
                        if (TempBattleData.EnemyDatas[Seq].charaData.currentHp < TempBattleData.EnemyDatas[Seq].charaData.Hp * um.CONDITIONS)
                        {
                            emagicsList.Clear();
                            prob = 0;
                            epro.ActionListEX = um;
                            epro.prob_min = prob;
                            prob += um.PROB;
                            epro.prob_max = prob;
                            emagicsList.Add(epro);

                            ANDFlg = true;
                        }
                        break;
                }

                //発動が確定した場合抽選を飛ばす
                if (ANDFlg)
                {
                    break;
                }
            }
            

            //抽選する確率が入っていたら
            if (emagicsList.Count != 0)
            {
                // A draw within the total picks the entry whose range contains it. With the ranges
                // above, 45 selects the second entry. An entry with PROB 0 has an empty range and
                // can never match, so ACTlist may be null and the enemy gets no magic.
                var value = CALBETECRandom.Range(0, prob);
                var ACTlist = emagicsList.Find(am => am.prob_min <= value && am.prob_max > value);

                //コンディションで確率0のものを扱うことがあるから無条件にずらす必要がある。他の行動を見れないようにしてもいいかもしれない。
                if (ACTlist != null)
                {
                    // The chosen entry's ACTION_COUNT is stored on the enemy, so the queue path on
                    // later turns takes the same number of magics per turn.
                    TempBattleData.EnemyDatas[Seq].charaData.enemyData.ACTION_COUNT = ACTlist.ActionListEX.ACTION_COUNT;

                    var ActionCount = TempBattleData.EnemyDatas[Seq].charaData.enemyData.ACTION_COUNT;
                    var i = 0;
                    // i is declared outside the loop so the queuing loop below starts right after
                    // the last magic used this turn.
                    for (; i < ActionCount; i++)
                    {
                        SelectMagic smg = new SelectMagic();
                        smg.magic = GameManager.Ins.magicMaster.MAGICs.Find(mg => mg.ID == ACTlist.ActionListEX.MAGICIDs[i]);
                        MAGICs.Add(smg);
                    }

                    //登録した値を記録しておく
                    TempBattleData.EnemyDatas[Seq].charaData.enemyData.NOTINTERCEPT = ACTlist.ActionListEX.NOTINTERCEPT;

                    //最後に、1回切の
                    if (ACTlist.ActionListEX.UniqActionFlg)
                    {
                        ACTlist.ActionListEX.DoActionFlg = true;
                    }

                    //実行アクション回数以降の魔法を埋めておく
                    for (var j = i; ACTlist.ActionListEX.MAGICIDs.Count > j; j++)
                    {
                        var magic = ACTlist.ActionListEX.MAGICIDs[j];
                        TempBattleData.EnemyDatas[Seq].charaData.enemyData.eMAGICIDs.Add(magic);
                    }
                }
            }
        }

        //魔法対象を抽選
        foreach (var m in MAGICs)
        {
            // LivePartySEQs must be non-empty here, because a random index into it is taken for
            // every chosen magic.
            m.CTPartySEQ = LivePartySEQs[CALBETECRandom.Range(0, LivePartySEQs.Count)].SEQ;
            Debug.Log("エネミーの魔法抽選結果：" + UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, m.magic.ID.ToString()));
        }

        coseq.ASEQ = MAGICs;

        return coseq;
    }


    /// <summary>
    /// Returns true when any unused HP_SURE_TO_ACT entry is past its HP threshold, or any unused
    /// ONLYONE entry applies because one enemy is left. It returns false right away when the last
    /// chosen entry set NOTINTERCEPT.
    /// </summary>
    private bool IsInterceptMagic(CharaData charaData)
    {
        bool isInterceptCheck = false;

        //キャラの嘘魔法チェック
        if (charaData.enemyData.NOTINTERCEPT)
        {
            return isInterceptCheck;
        }

        foreach (var um in charaData.enemyData.ActionListEXs)
        {
            var epro = new EnemyMagicProb();

            epro.ActionListEX = um;

            //1回切の魔法だった場合は再び利用されないようスキップ
            if (um.UniqActionFlg && um.DoActionFlg)
            {
                Debug.Log("一度きりの魔法で発動済みなのでスキップ");
                continue;
            }

            //魔法抽選ルール
            switch (um.ePATTERN)
            {
                case EPATTERN.HP_SURE_TO_ACT:
                    if (charaData.currentHp < charaData.Hp * um.CONDITIONS)
                    {
                        //嘘る魔法が選択されたら
                        isInterceptCheck = true;
                    }
                    break;
                case EPATTERN.ONLYONE:
                    if (LiveEnemySEQs.Count() == 1)
                    {
                        //嘘る魔法が選択されたら
                        isInterceptCheck = true;
                    }
                    break;
            } 
        }
        return isInterceptCheck;
    }


    /// <summary>
    /// 魔法行動
    /// </summary>
    public void TouchAction(List<SelectMagic> selectMagics, int ptseq, bool stun = false)
    {
        //魔法たちを走る
        TutorialFirstMagicChainSignFlg = false;

        UtilityManager.Ins.AwayTips();
        BattleNaviGateEnemy(false);
        BattleScreenControl(false);

        if (!stun)
        {
            AudioManager.Ins.PlaySE(ESE.ACTION, true, 0, 1f);
        }

        // The command UI and any pending action and info messages are removed before the action
        // runs.
        Destroy(_bUiBattleCommand);
        terminateActionMessege();
        terminateBattleInfo();


        var coseq = new CoSEQ();
        coseq.eCHARATYPE = ECHARATYPE.PLAYER;

        //魔法を選択
        if (GameManager.Ins.systemVariableMaster.DBGPrm.DbgFlg && selectMagics.Count == 0) // IsDebug
        {

            BDUIManager.Ins.DbgMessageMove(_saveData.charaDatas[0].PlayerData.currentLacryma.MagicList.Count());
            foreach (var magicSlot in _saveData.charaDatas[0].PlayerData.currentLacryma.MagicList)
            {
                var smg = new SelectMagic();
                smg.cOMMANDID = COMMANDID.BOTTOM;
                smg.UID = magicSlot.UID;
                smg.magic = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == magicSlot.EMAGICID);
                var ms = new MagicSlotData();
                smg.magicSlotData = ms;
                smg.CardObject = null;
                smg.ElapsedTurn = ms.Turn;
                smg.exMagic = ms.ExMagic;

                //ターゲットを選択（強制ターゲット）
                var Magic = smg.magic;
                // The current battle target is the default, and the magic's forced-target kind
                // then overrides it. The self-target case uses the first character's SEQ for both
                // the enemy and the party target.
                smg.currentTarget = BattleManager.Ins.TempBattleData.CurrentTarget;
                smg.CTEnemySEQ = BattleManager.Ins.TempBattleData.CTEnemySEQ;
                smg.CTPartySEQ = BattleManager.Ins.TempBattleData.CTPartySEQ;
                switch (Magic.eFORCETARGET)
                {
                    case EFORCETARGET.FORCEENEMYTARGET:
                        smg.currentTarget = ECHARATYPE.ENEMY;
                        smg.CTEnemySEQ = BattleManager.Ins.TempBattleData.CTEnemySEQ;
                        smg.CTPartySEQ = BattleManager.Ins.TempBattleData.CTPartySEQ;
                        break;
                    case EFORCETARGET.FORCEPARTYTARGET:
                        smg.currentTarget = ECHARATYPE.PLAYER;
                        smg.CTEnemySEQ = BattleManager.Ins.TempBattleData.CTEnemySEQ;
                        smg.CTPartySEQ = BattleManager.Ins.TempBattleData.CTPartySEQ;
                        break;
                    case EFORCETARGET.FORCESELFTARGET:
                        smg.currentTarget = ECHARATYPE.PLAYER;
                        smg.CTEnemySEQ = _saveData.charaDatas[0].SEQ;
                        smg.CTPartySEQ = _saveData.charaDatas[0].SEQ;
                        break;
                    default:
                        break;
                }
                selectMagics.Add(smg);
            }
        }

        var CH = BCHARs[ptseq].GetComponent<AM.BattleActionManager>().charaData;

        //プリズンスタンの場合は行動終了時にステータスをかけない。
        BCHARs[ptseq].GetComponent<AM.BattleActionManager>().PstunNoStatuEffectDamage = stun;

        // スタンデータではないなら追加（空想（スキップ）魔法の）
        if (!stun)
        {

            //魔法が未選択かどうか
            Skip = false;

            if (selectMagics.Count == 0)
            {

                Skip = true;
            }

            // 空想回数が0なら　すでに使用している場合は処理はいらない
            if (Skip && CH.currentSkip == 0)
            {
                //魔法スキップ効果系アビリティ
                var ability = GameManager.Ins.abilityMaster.ABILITIES

                    .Where(ab => CH.PlayerData.currentLacryma.AbilityIds.Contains(ab.ID) && ab.SKIPSKILL);
                if (ability.Count() != 0)
                {
                    foreach (var a in ability)
                    {
                        var smg = new SelectMagic();
                        smg.cOMMANDID = COMMANDID.BOTTOM;
                        smg.UID = 99999;
                        smg.magic = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == a.ENHANCE_MAGICID);

                        var ms = new MagicSlotData();
                        smg.magicSlotData = ms;
                        smg.CardObject = null;
                        smg.ElapsedTurn = ms.Turn;
                        smg.exMagic = ms.ExMagic;
                        var Magic = smg.magic;

                        //ターゲットを選択（強制ターゲット）
                        smg.currentTarget = ECHARATYPE.PLAYER;
                        smg.CTEnemySEQ = BattleManager.Ins.TempBattleData.CTEnemySEQ;
                        smg.CTPartySEQ = ptseq;
                        selectMagics.Add(smg);
                    }

                    // もし一つでも空想が入ったら-1して空想が出来ないようにする。
                    CH.currentSkip++;
                }
            }

            // もしミラジェーンで　サブアニメが続いていたら最初に真の契約解除を入れる
            if (Skip && (CH.PlayerData.eCHARAID == ECHARAID.CH_Mirajane && CH.SubAnimatorFlg))
            {
                var smg = new SelectMagic();
                smg.cOMMANDID = COMMANDID.BOTTOM;
                smg.UID = 99999;
                smg.magic = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == EMAGICID.MG_AB_SKIP_SATAN_RELEASE);
                var ms = new MagicSlotData();
                smg.magicSlotData = ms;
                smg.CardObject = null;
                smg.ElapsedTurn = ms.Turn;
                smg.exMagic = ms.ExMagic;
                var Magic = smg.magic;

                //ターゲットを選択（強制ターゲット）
                smg.currentTarget = ECHARATYPE.PLAYER;
                smg.CTEnemySEQ = BattleManager.Ins.TempBattleData.CTEnemySEQ;
                smg.CTPartySEQ = ptseq;

                // 1番最初に入れる
                selectMagics.Insert(0, smg);
            }
        }

        coseq.ASEQ = selectMagics;

        // Speed is read from _playerDatas[ptseq]; ASEQ keeps a reference to the caller's
        // selectMagics list, including the magics added above.
        coseq.SPD = _playerDatas[ptseq].Spd;

        DisplayBDUI(false);
        DelCharacterChangePanel();
        coseq.SEQ = ptseq;
        coseq.StandByTime = DateTime.Parse("2998/12/31"); // 魔法使用ファーストな
        TempBattleData.TOTALSEQs.Add(coseq);
        UtilityManager.Ins.AwayPointer();
        UtilityManager.Ins.DelDescriptionBoard();
        ShortCutUIManager.Ins.ClearShortCut();
        // ActionStart is called last, after the CoSEQ is queued and the command and pointer UI are
        // cleared.
        ActionStart();
    }

    /// <summary>
    /// アシスト攻撃
    /// </summary>
    /// <param name="targetseq">攻撃対象のエネミーSEQ</param>
    /// <param name="ActionSeq">行動中のキャラSEQ</param>
    /// <param name="Actcount">メッセージの挿入位置</param>
    /// <returns>アシストしたキャラのSEQ、なければ-1</returns>
    public int ActionAssistAttack(int targetseq, int ActionSeq, int Actcount)
    {
        // Candidates are collected from living party members other than ActionSeq. UPDLiveSEQ runs
        // first so the living list is current.
        var AMagics = new List<AssistMagic>();
        AMagics.Clear();
        UPDLiveSEQ();

        //味方が一人の場合は終わる
        if (LivePartySEQs.Count <= 1)
        {
            // With one or no party member alive there is nobody to assist, so -1 is returned.
            return -1;
        }

        //全味方AMAGICを取得
        foreach (var LPSEQ in LivePartySEQs)
        {
            var am = new AssistMagic();
            if (LPSEQ.SEQ != ActionSeq)
            {
                foreach (var magicSlot in BCHARs[LPSEQ.SEQ].GetComponent<AM.BattleActionManager>().charaData.PlayerData.currentLacryma.MagicList)
                {
                    if (magicSlot.EMAGICID != EMAGICID.NONE)
                    {
                        //抽選はこっちで
                        var Magic = _magicMaster.MAGICs.Find(mg => mg.ID == magicSlot.EMAGICID).CloneMagic(magicSlot.ExMagic,magicSlot.ex);
                        if (Magic.ASSISTFLG)
                        {
                            // Each assist-capable magic makes its own roll. For example, with
                            // GetProb returning 0.25, a roll of 0.1 qualifies and a roll of 0.3
                            // does not. A member whose magics pass several rolls adds several
                            // entries.
                            var value = CALBETECRandom.Range(0.0f, 1.0f);
                            var prob = Magic.GetProb(Magic.ASSISTPROB);
                            //魔力効果からAssistProbの確率を出す。
                            if (value < prob)
                            {
                                am.SEQ = LPSEQ.SEQ;
                                am.magic = Magic;
                                AMagics.Add(am);
                            }
                        }
                    }
                }
            }
        }

        if (AMagics.Count == 0)
        {
            return -1;
        }

        //アシスト攻撃
        var rnd = CALBETECRandom.Range(0, AMagics.Count);
        var coseq = new CoSEQ();
        coseq.eCHARATYPE = BCHARs[AMagics[rnd].SEQ].GetComponent<AM.BattleActionManager>().charaData.eCHARATYPE;
        coseq.SEQ = AMagics[rnd].SEQ;
        // An assist has speed 0 and always targets the enemy targetseq. Its CoSEQ is stored on the
        // assistant's action manager, and GoAssist is started as a coroutine.
        coseq.SPD = 0;
        var smg = new SelectMagic();
        smg.CTEnemySEQ = targetseq;
        smg.CTPartySEQ = 0;
        smg.currentTarget = ECHARATYPE.ENEMY;
        smg.magic = AMagics[rnd].magic;
        coseq.ASEQ.Add(smg);
        BCHARs[AMagics[rnd].SEQ].GetComponent<AM.BattleActionManager>().AssistActionCoSEQ = coseq;
        // The assist message is inserted at Actcount, shifted by assists already shown; see
        // ShowAssistMessage.
        ShowAssistMessage(Actcount, smg.magic);
        AudioManager.Ins.PlaySE(ESE.ASSIST, false, 0, 1f);
        StartCoroutine(BCHARs[AMagics[rnd].SEQ].GetComponent<AM.BattleActionManager>().GoAssist());

        return AMagics[rnd].SEQ;
    }


    /// <summary>
    /// 戦闘終了セーブデータ
    /// </summary>
    void WriteSaveData()
    {
        // Writes the current party data back into the save object at the end of a battle.
        _saveData.charaDatas = _playerDatas;
    }

    void ReadSaveData()
    {
        // Loads the save data and fills the party, quest, dungeon and option fields from it. A
        // quest or dungeon ID with no match in the masters leaves that field null.
        _saveData = GameManager.Ins.GetSaveData();

        _playerDatas = _saveData.charaDatas;
        _quest = _questMaster.Quests.Find(q => q.ID == _saveData.currentDungeon.qUESTID);
        _dungeon = _dungeonMaster.DGs.Find(dg => dg.ID == _saveData.currentDungeon.eDUNGEONID);
        _optionData = _saveData.optionData;
    }



    /// <summary>
    /// addflg true means the selected magic has already been appended as the last element. addflg
    /// false means the magic matching cOMMANDID is about to be removed and is still in the list.
    /// </summary>
    public void UpdateMessage(bool addflg, COMMANDID cOMMANDID, List<SelectMagic> selectmagics)
    {

        int TOTALCOST = 0; //魔力寄与数
        var sMagic = selectmagics.Find(sm => sm.cOMMANDID == cOMMANDID);
        // Cost is summed over the whole list, and on removal the leaving magic's cost is taken
        // off. For example, costs 3, 5 and 2 with the 5 being removed show 10 - 5 = 5.
        selectmagics.ForEach(sm => { TOTALCOST += sm.MpCost; });

        if (!addflg)
        {
            TOTALCOST -= sMagic.MpCost;
        }

        string targetname = "";
        EnemyDataGroup enemyDataGroup = null;
        // Only enemy targets get a name and an enemy group; for a player target both stay empty.
        // If several enemies share the SEQ, the last one wins.
        switch (sMagic.currentTarget)
        {
            case ECHARATYPE.PLAYER:
                break;
            case ECHARATYPE.ENEMY:
                targetname = GetTargetName(sMagic.CTEnemySEQ, sMagic.magic.RANGE);
                foreach (var ed in TempBattleData.EnemyDatas)
                {
                    if (ed.charaData.SEQ == sMagic.CTEnemySEQ)
                    {
                        enemyDataGroup = ed;
                    }
                }

                break;
        }

        if (addflg)
        {
            // The new message shows the last entry in the list, not sMagic, so callers must append
            // the added magic at the end.
            var magic = selectmagics[selectmagics.Count - 1].magic;

            //エックスカード
            string magicName = "";
            // EX card slots show the magic name through the EX-card format string instead of the
            // plain name.
            if(selectmagics[selectmagics.Count - 1].magicSlotData != null && selectmagics[selectmagics.Count - 1].magicSlotData.ex)
            {
                StringConv useCardTitle = new StringConv();
                useCardTitle.format = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
                useCardTitle.VALUE = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, magic.ID.ToString());
                magicName = UtilityManager.Ins.StringFormattingConv(useCardTitle);
            }
            else
            {
                magicName = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, magic.ID.ToString());

            }


            // The new message is appended, and its order number is the new count of messages.
            _actionMessages.Add(Instantiate(_messageBattleActionPrefab));
            _actionMessages[_actionMessages.Count - 1].transform.SetParent(_bDUIMessageBattleInfoCanvas.transform);
            _actionMessages[_actionMessages.Count - 1].GetComponent<MessageManager>().SetMessage(magicName,                 
                selectmagics[selectmagics.Count - 1].MpCost, _actionMessages.Count, EMESSAGETYPE.READY, 0.01f, 3.0f, EABILITID.AB_NONE, targetname, enemyDataGroup);
        }
        else
        {
            // The magic's index in selectmagics is also used as its index in _actionMessages, so
            // the two lists must line up one to one.
            var i = selectmagics.FindIndex(sm => sm.cOMMANDID == cOMMANDID);
            _actionMessages[i].GetComponent<MessageManager>().Finish();
            _actionMessages.RemoveAt(i);

            // Every message after the removed one moves up one place to close the gap.
            for (; i < _actionMessages.Count; i++)
            {

                //後ろのMSG達を詰める
                _actionMessages[i].GetComponent<MessageManager>().SetMessagePos(MessageManager.EMESSAGEPOS.MSSGPOS_UP);
            }
        }

        // The info panel shows the total MP cost and the number of messages.
        _messageBattleinfo.GetComponent<MessageBattleInfoManager>().SetCost(EMESSAGETYPE.READY, TOTALCOST, _actionMessages.Count);
    }

    /// <summary>
    /// ターゲット名称
    /// </summary>
    /// <param name="seq"></param>
    /// <returns></returns>
    public string GetTargetName(int seq, bool range)
    {
        // For a ranged magic this returns the localized all-enemies text. Otherwise it returns the
        // matching enemy's name, a space and its PRIFIXED value (the last match wins), or an empty
        // string if no enemy has that SEQ.
        string targetName = "";

        if (range)
        {
            
            targetName = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ENEMY_ALL);
        }
        else
        {
            foreach (var ed in TempBattleData.EnemyDatas)
            {
                if (ed.charaData.SEQ == seq)
                {
                    var pre = ed.PRIFIXED;
                    targetName = ed.charaData.enemyData.Name + " " + pre;
                }
            }
        }

        return targetName;
    }

    public void MessageUpdateMpCost(List<SelectMagic> selectmagics)
    {
        int TOTALCOST = 0;
        // Costs are refreshed by position, so selectmagics must have at least as many entries as
        // there are messages.
        for (int i = 0; i < _actionMessages.Count; i++)
        {
            _actionMessages[i].GetComponent<MessageManager>().UpdateMpCost(selectmagics[i].MpCost);
        }

        selectmagics.ForEach(sm => { TOTALCOST += sm.MpCost; });
        _messageBattleinfo.GetComponent<MessageBattleInfoManager>().SetCost(EMESSAGETYPE.READY, TOTALCOST, _actionMessages.Count);
    }


    public void ShowAssistMessage(int index, Magic magic)
    {
        var magicName = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, magic.ID.ToString());

        // Instantiate the message and insert it at the specified position
        _actionMessages.Insert(index + assistMessageCount, Instantiate(_messageAssistActionPrefab));
        _actionMessages[index + assistMessageCount].transform.SetParent(_bDUIMessageBattleInfoCanvas.transform);

        // Set the message text and other parameters
        _actionMessages[index + assistMessageCount].GetComponent<MessageManager>().SetMessage(magicName, magic.MPCOST, index + assistMessageCount + 1, EMESSAGETYPE.ASSIST, 1f, 0f, EABILITID.AB_NONE, "", null);
        assistMessageCount++;
        // Move other messages down
        for (int i = index + assistMessageCount; i < _actionMessages.Count; i++)
        {
            // Adjust the position of other messages to make room for the new message
            _actionMessages[i].GetComponent<MessageManager>().SetMessagePos(MessageManager.EMESSAGEPOS.MSSGPOS_DOWN);
        }
    }

}
