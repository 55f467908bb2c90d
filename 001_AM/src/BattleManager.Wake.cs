/*
 * Builds the enemy side of a battle and plays the entrance of both sides for BattleManager.
 * CharaInitEnemy reads the current wave's enemy group and settles each entry's final enemy ID. It
 * then adjusts the stats through DifficultyBattle and floor rules, creates the battle character
 * and registers an EnemyDataGroup in TempBattleData before starting WakeEnemy. WakeEnemy's fade-in
 * step hangs a shadow and a status panel on that same group, so the registration must come first.
 * WakeParty and WakePartyFadeIn slide and reveal party characters into their slots, while SetSize,
 * setAnimation and IsCharaStatus are smaller helpers for sizing, animator swaps and reading the
 * status canvas state.
 */
using Cysharp.Threading.Tasks;

using DG.Tweening;



using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using static UnityEngine.RectTransform;
public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{
    /// <summary>
    /// Scales the RectTransform's current sizeDelta in place by a factor that depends on the size
    /// class, so calling it twice on one object compounds the change.
    /// </summary>
    public void SetSize(ENEMY.ESIZE size, GameObject obj)
    {

        // Default and XL leave the size as it is; OBJ shares L's factors, and LAV and XLL share
        // LL's.
        switch (size)
        {
            default: break;
            case ENEMY.ESIZE.S:

                obj.GetComponent<RectTransform>().sizeDelta = new Vector3(obj.GetComponent<RectTransform>().sizeDelta.x, obj.GetComponent<RectTransform>().sizeDelta.y * 1.2f);
                break;
            case ENEMY.ESIZE.M:
                // Example: a 100x100 sizeDelta with M becomes 280x120, and with L it would become
                // 300x100.
                obj.GetComponent<RectTransform>().sizeDelta = new Vector3(obj.GetComponent<RectTransform>().sizeDelta.x * 2.8f, obj.GetComponent<RectTransform>().sizeDelta.y * 1.2f);
                break;
            case ENEMY.ESIZE.L:
            case ENEMY.ESIZE.OBJ:
                obj.GetComponent<RectTransform>().sizeDelta = new Vector3(obj.GetComponent<RectTransform>().sizeDelta.x * 3, obj.GetComponent<RectTransform>().sizeDelta.y * 1);
                break;
            case ENEMY.ESIZE.LL:
            case ENEMY.ESIZE.LAV:
            case ENEMY.ESIZE.XLL:
                obj.GetComponent<RectTransform>().sizeDelta = new Vector3(obj.GetComponent<RectTransform>().sizeDelta.x * 4, obj.GetComponent<RectTransform>().sizeDelta.y * 1);
                break;
            case ENEMY.ESIZE.XL:
                break;
        }

    }

    /// <summary>
    /// Only waits 0.05 seconds of scaled game time and does nothing else.
    /// </summary>
    IEnumerator PlayADVSE()
    {
        yield return new WaitForSeconds(0.05f);
    }
    /// <summary>
    /// Attaches a shadow and a status panel to a freshly spawned enemy and stores both on its
    /// EnemyDataGroup, found by the seq argument. That group must already be in
    /// TempBattleData.EnemyDatas, or the lookup below finds nothing.
    /// </summary>
    void WakeEnameyFadeIn(GameObject obj, int seq)
    {
        // The shadow is parented to the manager rather than to the enemy, and linked both ways:
        // ShadowManager gets the enemy, and the enemy's BattleActionManager gets the shadow.
        var Shadow = Instantiate(ShadowPrefab);
        Shadow.transform.SetParent(this.gameObject.transform, false);
        B_SHADOWs.Add(Shadow);
        Shadow.GetComponent<ShadowManager>().BChara = obj;
        obj.GetComponent<AM.BattleActionManager>().ShadowObject = Shadow;
        Shadow.GetComponent<ShadowManager>().Init(false, false, 100, 25);
        // Brings the sprite from the zero alpha set in CharaInitEnemy up to fully opaque over 0.1
        // seconds.
        obj.GetComponent<SpriteRenderer>().DOFade(1, 0.1f);

        var enemyData = TempBattleData.EnemyDatas.Find(ed => ed.charaData.SEQ == seq);
        var panel = Instantiate(_bUIEnemyStatusPanelPrefab);
        // The panel is a child of the enemy, so it would inherit the enemy's scale; the division
        // below cancels that out.
        panel.transform.SetParent(obj.transform, false);
        // Example: a panel base scale of 1 under an enemy scaled 2 on x gives a panel x scale of
        // 0.5, so it renders at its base size.
        Vector3 baseScale = panel.GetComponent<RectTransform>().localScale;
        Vector3 parentScale = obj.GetComponent<RectTransform>().localScale;

        // 親のスケール変化を補正
        float adjustedScaleX = baseScale.x / parentScale.x;
        float adjustedScaleY = baseScale.y / parentScale.y;

        // Set The Scale
        panel.GetComponent<RectTransform>().localScale = new Vector3(adjustedScaleX, adjustedScaleY);


        // Looks up the master entry by the group's own enemy ID to read per-enemy display
        // settings: whether a shadow is shown and where the status panel sits.
        var enemy = SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(en => en.ID == enemyData.charaData.enemyData.eENEMYID);
        if (!enemy.SHADOW)
        {
            Shadow.SetActive(false);
        }

        // The master's ENEMY_STATUS_POS is added on top of the prefab's local position, so it is
        // an offset rather than an absolute place.
        Vector3 tmpStahusPos = panel.transform.localPosition;

        tmpStahusPos += enemy.ENEMY_STATUS_POS;

        panel.transform.localPosition = tmpStahusPos;

        enemyData.B_SHADOW = Shadow;
        enemyData.B_STATUS = panel;

    }
    /// <summary>
    /// Plays one enemy's entrance: dash effect, slide to its battle position, shadow and panel
    /// setup, then a staggered wait before signalling the optional completion source.
    /// </summary>
    IEnumerator WakeEnemy(GameObject obj, int seq, UniTaskCompletionSource completionSource = null, bool reinforcements = false)
    {
        // The vertical offset for the dash effect depends on the enemy's size class and is added
        // to a base of 40.
        var y = obj.GetComponent<AM.BattleActionManager>().GetTargetYAdjust(obj.GetComponent<AM.BattleActionManager>().charaData.enemyData.eSIZE);
        obj.GetComponent<AM.BattleActionManager>().Event_DashFX(true, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.ENEMY, 250, 40 + y);
        // Later slots move more slowly: SEQ 0 takes 0.3 seconds, and SEQ 3 takes 0.3 * (1 + 1) =
        // 0.6 seconds.
        obj.transform.DOLocalMove(obj.GetComponent<AM.BattleActionManager>().charaData.Pos, 0.3f * (1 + (obj.GetComponent<AM.BattleActionManager>().charaData.SEQ / 3f)));

        // This runs before the first yield, so when started from CharaInitEnemy it executes inside
        // StartCoroutine itself, right after the group was added.
        WakeEnameyFadeIn(obj, seq);
        float comboID = (float)obj.GetComponent<AM.BattleActionManager>().charaData.SEQ;
        if (reinforcements == true)
        {
            // Reinforcements shorten the stagger: for SEQ 4, the wait is 0.5 seconds normally but
            // 0.1 * (1 + 1) = 0.2 seconds as a reinforcement.
            comboID = comboID * 0.25f;
        }
        yield return new WaitForSeconds(0.1f * (1 + comboID));
        // TrySetResult is used so that a source that has already been completed does not throw.
        if (completionSource != null)
        {
            completionSource.TrySetResult();
        }
    }
    /// <summary>
    /// Spawns every enemy of the current wave, adjusting each one's stats. After all are placed, it
    /// may grant block to the whole group in some boss fights.
    /// </summary>
    void CharaInitEnemy()
    {
        int i = 0;
        // WaveAll counts the groups, while WaveCount is used as a zero-based index into them, so
        // WaveCount must stay below WaveAll.
        TempBattleData.WaveAll = _battleManager_In.enemyGroup.eNEMYGROUPs.Count;

        var enemys = _battleManager_In.enemyGroup.eNEMYGROUPs[TempBattleData.WaveCount];

        bool res = false;
        bool resflg = true;
        // On a CUT_BATTLE resume, only the first enemy of the wave is flagged to keep its
        // boss-substituted ID.
        if (_saveData.eRESUME_TYPE == ERESUME_TYPE.CUT_BATTLE)
        {
            res = true;
        }



        foreach (var enemydata in enemys.eNEMYDATAs)
        {
            var charaData = new CHAR.CharaData();




            var changeID = SingletonMonoBehaviour<UtilityManager>.Ins.ChangeEnemyBoss(enemydata.eNEMYID);
            var crnd = CALBETECRandom.Range(0.0f, 1f);
            // With res set, the first pass clears resflg and keeps the ChangeEnemyBoss result.
            // Every later enemy, and every enemy when not resuming, is re-resolved through
            // ChangeEnemy instead.
            if (res == true && resflg == true)
            {
                resflg = false;
            }
            else
            {
                changeID = SingletonMonoBehaviour<UtilityManager>.Ins.ChangeEnemy(enemydata.eNEMYID);
            }
            // Stat edits below apply to the object returned by Clone, not to the _enemyMaster list
            // entry.
            var enemy = _enemyMaster.ENEMYs.Find(en => en.ID == changeID).Clone();

            //ABYSSで階層が10を超えていたら、ステータスに多少の加算
            if (_saveData.currentDungeon.qUESTID == QUEST.EQUESTID.QS_ABYSS && _saveData.currentDungeon.CurrentFloor > 10)
            {
                // The bonus checks the wave's listed ID, not changeID, so a Metal or Gold grifon
                // entry is excluded even when it was replaced.
                switch (enemydata.eNEMYID)
                {
                    case ENEMY.EENEMYID.EN_GRIFON_Metal:
                    case ENEMY.EENEMYID.EN_GRIFON_Gold:
                        break;
                    default:
                        // Only when the roll exceeds 6, and only for enemies under 300 HP.
                        // Example: on floor 12, an enemy with 200 HP gains 120 and ends at 320.
                        if (CALBETECRandom.Range(0, 10) > 6)
                        {
                            if (enemy.HP < 300)
                            {
                                enemy.HP += _saveData.currentDungeon.CurrentFloor * 10;
                            }
                        }
                        break;
                }
            }

            // Runs after the ABYSS bonus, so DifficultyBattle's rate-based increases apply to the
            // already raised HP.
            DifficultyBattle(enemy);
            if (_saveData.currentDungeon.CurrentFloor <= 10)
            {
                switch (enemydata.eNEMYID)
                {
                    case ENEMY.EENEMYID.EN_GRIFON:
                    case ENEMY.EENEMYID.EN_GRIFON_Metal:
                    case ENEMY.EENEMYID.EN_GRIFON_Gold:
                        // A grifon entry that was swapped to another variant, other than ETHER,
                        // has its HP halved and rounded up: 75 becomes 38.
                        if (changeID != ENEMY.EENEMYID.EN_GRIFON_ETHER && enemydata.eNEMYID != changeID)
                        {
                            enemy.HP = Mathf.CeilToInt(enemy.HP / 2f);
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // CurrentFloor / 2 is integer division before RoundToInt, so floor 15 gives LUC 7,
                // and this replaces LUC rather than adding to it.
                enemy.LUC = Mathf.RoundToInt(_saveData.currentDungeon.CurrentFloor / 2);
            }

            if (enemydata.eNEMYID == ENEMY.EENEMYID.EN_FLOG)
            {
                if (changeID == ENEMY.EENEMYID.EN_ABYSSBIRD)
                {
                    // Applied after DifficultyBattle, so the doubling includes every difficulty
                    // adjustment.
                    enemy.HP *= 2;
                }
            }


            // Records the final substituted ID, not the one listed in the wave data.
            _saveData.SetEnemyRecode(changeID);
            charaData.InitEnemyStatus(enemy, enemydata.ePOS, i, enemydata.Enemy_Link_Death_Flg);
            // BCHARENEMYs[i] only refers to the new instance if the list was empty when the loop
            // began, since i starts at 0 and grows with each add.
            BCHARENEMYs.Add(Instantiate(BcharPrefab));

            BCHARENEMYs[i].GetComponent<Transform>().SetParent(GetComponent<Transform>(), false);
            BCHARENEMYs[i].GetComponent<AM.BattleActionManager>().Init(DateTime.Parse("2998/12/31"), SingletonMonoBehaviour<GameManager>.Ins, charaData, _optionData);
            BCHARENEMYs[i].GetComponent<SpriteRenderer>().enabled = true;
            BCHARENEMYs[i].GetComponent<Image>().enabled = true;

            BCHARENEMYs[i].GetComponent<BattleEnemyManager>().SetEnemyMaterial();

            // A zero SCALE in the master means the prefab's own scale is kept.
            if (enemy.SCALE != Vector3.zero)
            {
                BCHARENEMYs[i].GetComponent<RectTransform>().localScale = enemy.SCALE;
            }
            switch (charaData.enemyData.eNEMYTYPE)
            {

                default:
                    // Each enemy is placed 10 units left of its battle position, so WakeEnemy's
                    // DOLocalMove slides it into place.
                    BCHARENEMYs[i].transform.localPosition = new Vector3(charaData.Pos.x - 10, charaData.Pos.y, charaData.Pos.z);
                    break;
            }


            BCHARENEMYs[i].GetComponent<AM.BattleActionManager>().battlePOS = charaData.Pos;


            BCHARENEMYs[i].GetComponent<AM.BattleActionManager>().rect = BCHARENEMYs[i].GetComponent<RectTransform>();
            BCHARENEMYs[i].GetComponent<SpriteRenderer>().sprite = charaData.enemyData.ImgEnemy;
            if (charaData.enemyData.Ac_Enemy != null)
            {
                BCHARENEMYs[i].GetComponent<Animator>().runtimeAnimatorController = charaData.enemyData.Ac_Enemy;
            }
            // Both renderers start fully transparent. WakeEnameyFadeIn fades only the
            // SpriteRenderer back in, so the Image stays at zero alpha.
            BCHARENEMYs[i].GetComponent<Image>().color = new Color(1, 1, 1, 0);
            BCHARENEMYs[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);

            // LAV and XLL both raise the indicator and mark the battle as the last one; they
            // differ only in sorting order, 9 versus 0.
            switch (enemy.eSIZE)
            {
                case ENEMY.ESIZE.LAV:
                    BCHARENEMYs[i].GetComponent<AM.BattleActionManager>().SetIndicatorHeight(800);
                    BCHARENEMYs[i].GetComponent<SpriteRenderer>().sortingOrder = 9;
                    _lastbattle = true;
                    break;
                case ENEMY.ESIZE.XLL:
                    BCHARENEMYs[i].GetComponent<AM.BattleActionManager>().SetIndicatorHeight(800);
                    BCHARENEMYs[i].GetComponent<SpriteRenderer>().sortingOrder = 0; ;
                    _lastbattle = true;
                    break;
            }

            EnemyDataGroup data = new EnemyDataGroup();
            data.charaData = charaData;
            data.BCHARENEMY = BCHARENEMYs[i];
            // Adding the group before StartCoroutine is required, because WakeEnemy's synchronous
            // first part looks it up by seq.
            TempBattleData.EnemyDatas.Add(data);
            StartCoroutine(WakeEnemy(BCHARENEMYs[i], i));

            if (enemy.SelfFX != null)
            {
                BCHARENEMYs[i].GetComponent<AM.BattleActionManager>().PlayBOSSFX(enemy.SelfFX);
            }

            // The debug override writes HP directly into charaData after InitEnemyStatus, so it
            // bypasses every stat adjustment above.
            if (_systemVariableMaster.DBGPrm.EnemyHpMax == true)
            {
                charaData.Hp = 9999;
                charaData.currentHp = 9999;
            }
            i++;
            TempBattleData.AllCharCount++;




        }


        {
            // Group-wide block bonuses apply only at sub-boss or boss battle starts, and only when
            // the wave has more than one enemy.
            var cut = _battleManager_In.eCUTINTEXTTIMING;

            if (cut == SYS.ECUTINTEXTTIMING.DUNGEON_SUBBOSSBATTLE_START || cut == SYS.ECUTINTEXTTIMING.DUNGEON_BOSSBATTLE_START)
            {
                switch (_saveData.currentDungeon.qUESTID)
                {
                    default:
                        break;

                    case QUEST.EQUESTID.QS_DEEP_LABYRINTH:
                    case QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN:
                        // Requires more than 3 stars; each enemy gains CurrentFloor * 20 block,
                        // for example 160 on floor 8, with no cap.
                        if (_saveData.tmpQuestData.Difficulty.StarNum > 3 && enemys.eNEMYDATAs.Count > 1)
                        {
                            foreach (var bchar in BCHARENEMYs)
                            {
                                var actionManager = GetBattleActionManager(bchar);
                                actionManager.charaData.blockPrm.BlockValue += _saveData.currentDungeon.CurrentFloor * 20;
                                actionManager.charaData.blockPrm.BlockFlg = true;
                                actionManager.PopDamge(bchar, " ", MAGIC.EMAGICKIND.BLOCK, "+" + actionManager.charaData.blockPrm.BlockValue.ToString(), false, false, new Vector2(0, 20));
                            }
                        }
                        break;
                    case QUEST.EQUESTID.QS_ABYSS:
                        if (_saveData.currentDungeon.CurrentFloor > 25 && enemys.eNEMYDATAs.Count > 1)
                        {
                            foreach (var bchar in BCHARENEMYs)
                            {
                                var actionManager = GetBattleActionManager(bchar);
                                // Floor 30 adds 150. Because the cap is checked after adding,
                                // floor 60 on an enemy with no block gives 300, which is clamped
                                // to 255.
                                actionManager.charaData.blockPrm.BlockValue += _saveData.currentDungeon.CurrentFloor * 5;
                                if (actionManager.charaData.blockPrm.BlockValue > 255)
                                {
                                    actionManager.charaData.blockPrm.BlockValue = 255;
                                }
                                actionManager.charaData.blockPrm.BlockFlg = true;
                                actionManager.PopDamge(bchar, " ", MAGIC.EMAGICKIND.BLOCK, "+" + actionManager.charaData.blockPrm.BlockValue.ToString(), false, false, new Vector2(0, 20));
                            }
                        }
                        break;

                }
            }


        }
    }
    /// <summary>
    /// Maps a base ID to a variant using a roll in crnd. At or below 0.5 the ID is returned
    /// unchanged, and above 0.5 each listed family switches to its variant.
    /// </summary>
    ENEMY.EENEMYID ChangeEnemy(ENEMY.EENEMYID eENEMYID, float crnd)
    {
        var id = eENEMYID;
        switch (eENEMYID)
        {
            case ENEMY.EENEMYID.EN_GRIFON:
            case ENEMY.EENEMYID.EN_GRIFON_Metal:
            case ENEMY.EENEMYID.EN_GRIFON_Gold:
                // For grifons, the thresholds split the upper half into five bands: up to 0.6
                // WIND, up to 0.7 ELEC, up to 0.8 ICE, up to 0.9 FLAME, and above 0.9 ETHER. A
                // roll of 0.75 gives ICE.
                if (crnd > 0.5f)
                {
                    if (crnd > 0.9f)
                    {
                        id = ENEMY.EENEMYID.EN_GRIFON_ETHER;
                        break;
                    }
                    else if (crnd > 0.8f)
                    {
                        id = ENEMY.EENEMYID.EN_GRIFON_FLAME;
                        break;
                    }
                    else if (crnd > 0.7f)
                    {
                        id = ENEMY.EENEMYID.EN_GRIFON_ICE;
                        break;
                    }
                    else if (crnd > 0.6f)
                    {
                        id = ENEMY.EENEMYID.EN_GRIFON_ELEC;
                        break;
                    }
                    else { id = ENEMY.EENEMYID.EN_GRIFON_WIND; }
                }
                break;
            case ENEMY.EENEMYID.EN_KILLERWOLF:
                if (crnd > 0.5f)
                {
                    id = ENEMY.EENEMYID.EN_ZONBIEWOLF;
                }
                break;
            case ENEMY.EENEMYID.EN_GOBLIN_Assasin:
                if (crnd > 0.5f)
                {
                    id = ENEMY.EENEMYID.EN_GOBLIN_THIEF;
                }
                break;
            case ENEMY.EENEMYID.EN_GOBLIN_LOARD:
                if (crnd > 0.5f)
                {
                    id = ENEMY.EENEMYID.EN_GOBLIN_ZOMBIE_LOARD;
                }
                break;
            case ENEMY.EENEMYID.EN_GOBLIN_Tank:
                if (crnd > 0.5f)
                {
                    id = ENEMY.EENEMYID.EN_GOBLIN_VALK;
                }
                break;
            case ENEMY.EENEMYID.EN_VULCAN:
                if (crnd > 0.5f)
                {
                    id = ENEMY.EENEMYID.EN_GOBLIN_HK;
                }
                break;
            case ENEMY.EENEMYID.EN_BIRD:
                if (crnd > 0.5f)
                {
                    id = ENEMY.EENEMYID.EN_GOBLIN_VALK;
                }
                break;
            default:
                break;
        }

        return id;
    }

    /// <summary>
    /// Returns the per-loop rate multiplied by the loop count and logs it. A rate of 0.1 over 3
    /// loops gives 0.3.
    /// </summary>
    private float AdjustParam(float incrementRate, int loopNum)
    {
        float adjusted = incrementRate * loopNum;

        Debug.Log($"AdjustParam - Adjusted value:{adjusted}  loopNum {loopNum} incrementRate {incrementRate}");
        return adjusted;
    }

    /// <summary>
    /// Adjusts an enemy's HP, ATK and DEF in place for the quest type, amulets and the casual
    /// option. The order of the steps decides which caps and cuts see which values.
    /// </summary>
    void DifficultyBattle(ENEMY.Enemy enemy)
    {
        // クエスト懐参照
        if (_quest.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
        {
            var currentDungeonData = _saveData.currentDungeon;
            var quesDetailsData = currentDungeonData.QuestDetails;
            var ExMugenParam = quesDetailsData.mUGEN_QUEST_DETAIL.EX_MUGEN_PARAM;
            int loopCount = _saveData.tmpQuestData.LoopNum;
            float exHp = 0f;
            float exAtk = 0f;
            float exDef = 0f;



            // ソロベース時の処理
            if (quesDetailsData.mUGEN_QUEST_DETAIL.MUGEN_BASE_SOLO) //Soloｸｴｽﾄ
            {
                // Each stat rises by its own value times the accumulated rate, rounded up. For
                // example, HP 100 with ExEnemyHP 0.1 at loop 3 gains 30 and becomes 130.
                exHp = AdjustParam(ExMugenParam.ExEnemyHP, loopCount);
                exAtk = AdjustParam(ExMugenParam.ExEnemyATK, loopCount);
                exDef = AdjustParam(ExMugenParam.ExEnemyDEF, loopCount);
                Debug.Log($"DifficultyBattle - Applying adjustments for MUGEN base Team - " +
                    $"HP: {enemy.HP}, ATK: {enemy.ATK}, DEF: {enemy.DEF}");
                Debug.Log($"DifficultyBattle - Applying adjustments for MUGEN base solo - " +
                    $"ExEnemyHP: {exHp}, ExEnemyATK: {exAtk}, ExEnemyDEF: {exDef}");
                enemy.HP += (int)System.Math.Ceiling(enemy.HP * exHp);
                enemy.ATK += (int)System.Math.Ceiling(enemy.ATK * exAtk);
                enemy.DEF += (int)System.Math.Ceiling(enemy.DEF * exDef);
            }
            else //Teamクエスト
            {
                exHp = AdjustParam(ExMugenParam.ExEnemyHP, loopCount);
                exAtk = AdjustParam(ExMugenParam.ExEnemyATK, loopCount);
                exDef = AdjustParam(ExMugenParam.ExEnemyDEF, loopCount);
                Debug.Log($"DifficultyBattle - Applying adjustments for MUGEN base Team - " +
                    $"HP: {enemy.HP}, ATK: {enemy.ATK}, DEF: {enemy.DEF}");
                Debug.Log($"DifficultyBattle - Applying adjustments for MUGEN base Team - " +
                    $"ExEnemyHP: {exHp}, ExEnemyATK: {exAtk}, ExEnemyDEF: {exDef}");

                enemy.HP += (int)System.Math.Ceiling(enemy.HP * exHp);
                enemy.ATK += (int)System.Math.Ceiling(enemy.ATK * exAtk);
                enemy.DEF += (int)System.Math.Ceiling(enemy.DEF * exDef);
                // After the same scaling as solo, team runs weaken the listed enemies on floors 2
                // to 4 and 5 to 10. Floor 1 and floors above 10 match no case.
                switch (currentDungeonData.CurrentFloor)
                {
                    case < 5 and > 1:
                        switch (enemy.ID)
                        {
                            case ENEMY.EENEMYID.EN_VULCAN_DARK:
                            case ENEMY.EENEMYID.EN_EVILWOLF_HIGH:
                            case ENEMY.EENEMYID.EN_GOBLIN_LOARD:
                            case ENEMY.EENEMYID.EN_MAGEFLOG:
                            case ENEMY.EENEMYID.EN_EVILEYE:
                            case ENEMY.EENEMYID.EN_DEATHEYE:
                            case ENEMY.EENEMYID.EN_GOBLIN_CURS:
                            case ENEMY.EENEMYID.EN_DERIORA:
                            case ENEMY.EENEMYID.EN_DROMANIMA:
                            case ENEMY.EENEMYID.EN_EVILOGUR:
                            case ENEMY.EENEMYID.EN_BLTOGRIM:
                            case ENEMY.EENEMYID.EN_ACNOROGIA:
                                // Example: 130 HP loses ceil(39) = 39 and drops to 91; ATK drops
                                // by a flat 3.
                                enemy.HP -= (int)System.Math.Ceiling(enemy.HP * 0.3f);
                                enemy.ATK -= 3;
                                break;
                        }
                        break;
                    case >= 5 and <= 10:
                        switch (enemy.ID)
                        {
                            case ENEMY.EENEMYID.EN_VULCAN_DARK:
                            case ENEMY.EENEMYID.EN_EVILWOLF_HIGH:
                            case ENEMY.EENEMYID.EN_GOBLIN_LOARD:
                            case ENEMY.EENEMYID.EN_MAGEFLOG:
                            case ENEMY.EENEMYID.EN_EVILEYE:
                            case ENEMY.EENEMYID.EN_DEATHEYE:
                            case ENEMY.EENEMYID.EN_GOBLIN_CURS:
                            case ENEMY.EENEMYID.EN_DERIORA:
                            case ENEMY.EENEMYID.EN_DROMANIMA:
                            case ENEMY.EENEMYID.EN_EVILOGUR:
                            case ENEMY.EENEMYID.EN_BLTOGRIM:
                            case ENEMY.EENEMYID.EN_ACNOROGIA:
                                enemy.HP -= (int)System.Math.Ceiling(enemy.HP * 0.2f);
                                enemy.ATK -= 3;
                                break;
                        }
                        break;
                }
                Debug.Log($"DifficultyBattle - Applying adjustments for MUGEN base Team - " +
                       $"ExEnemyHP: {exHp}, ExEnemyATK: {exAtk}, ExEnemyDEF: {exDef}");
            }

            // グリフォンのHPを上限適用
            if (enemy.ID == ENEMY.EENEMYID.EN_GRIFON_Gold && enemy.HP > 50)
            {
                enemy.HP = 50;
            }
        }
        else
        {
            // その他のクエストは従来通り
            enemy.HP += (int)System.Math.Ceiling(_saveData.tmpQuestData.Difficulty.EnemyHP * enemy.HP);
            enemy.ATK += _saveData.tmpQuestData.Difficulty.EnemyATK;
            enemy.DEF += _saveData.tmpQuestData.Difficulty.EnemyDEF;
        }

        // Metal grifon 特例処理
        if (enemy.ID == ENEMY.EENEMYID.EN_GRIFON_Metal && enemy.HP > 5)
        {
            enemy.HP = 5;
        }

        // アミュレットによる HP 補正
        if (_quest != null && _quest.SPFLG)
        {
            // Only the first AMULETVALUES entry is checked. Matching amulets multiply in turn, so
            // two at 0.2 give 1.2 * 1.2 = 1.44 times the HP.
            foreach (var am in _saveData.currentAmulet)
            {
                var amulet = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(amu => amu.ID == am.eAMULETID);
                if (amulet.ENFLG && amulet.AMULETVALUES[0].eAMULETYTYPE == AMULET.EAMULETYTYPE.EN_ENEMY_MAXHP)
                {
                    enemy.HP = (int)System.Math.Ceiling((1 + amulet.AMULETVALUES[0].F_VALUE) * enemy.HP);
                }
            }
        }

        // カジュアル設定時は HP を 30% 削減
        if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_M00) &&
            SingletonMonoBehaviour<GameManager>.Ins.GetSystemSaveData().optionData.Casual &&
            SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_040))
        {
            // The 30% cut is the last step and applies only to sub-boss, boss and raid-boss
            // starts. Example: 91 HP becomes ceil(63.7) = 64.
            var cut = _battleManager_In.eCUTINTEXTTIMING;
            if (cut == SYS.ECUTINTEXTTIMING.DUNGEON_SUBBOSSBATTLE_START ||
                cut == SYS.ECUTINTEXTTIMING.DUNGEON_BOSSBATTLE_START ||
                cut == SYS.ECUTINTEXTTIMING.DUNGEON_RAIDBOSSBATTLE_START)
            {
                enemy.HP = (int)System.Math.Ceiling((0.7f) * enemy.HP);
            }
        }
        Debug.Log($"DifficultyBattle - Final enemy stats after adjustments - HP: {enemy.HP}, ATK: {enemy.ATK}, DEF: {enemy.DEF}");
    }

    /// <summary>
    /// Appends a status UI for party slot i and initialises it with _playerDatas[i]. The list must
    /// already hold exactly i entries, or the index points at a different element.
    /// </summary>
    void InitBcUICharaStatusCanvas(int i)
    {
        _bDUIStatusPrefabs.Add(Instantiate(_bDUIStatusPrefab));
        _bDUIStatusPrefabs[i].transform.SetParent(_bDUiCharaStatus.transform, false);
        _bDUIStatusPrefabs[i].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        _bDUIStatusPrefabs[i].GetComponent<BDUIStatusManager>().Init(_quest.eQUESTTYPE, _playerDatas[i]);
    }

    /// <summary>
    /// charaデータに応じてAnimationを変更
    /// </summary>
    /// <param name="BChara"></param>
    /// <param name="charadata"></param>
    public void setAnimation(GameObject BChara, CHAR.CharaData charadata)
    {
        // Looks up the Chara master entry by the player's eCHARAID and replaces the Animator's
        // controller with that entry's main controller.
        var anim = BChara.GetComponent<Animator>();
        var player = _charaMaster.Charas.Find(ch => ch.ID == charadata.PlayerData.eCHARAID);
        anim.runtimeAnimatorController = player.ANIMATOR_CONTROLLER;
    }
    /// <summary>
    /// charaデータに応じてSubAnimationを変更
    /// </summary>
    /// <param name="BChara"></param>
    /// <param name="charadata"></param>
    public void setAnimationSub(GameObject BChara, CHAR.CharaData charadata)
    {
        // Same lookup as setAnimation, but it installs ANIMATOR_CONTROLLER_SUB.
        var anim = BChara.GetComponent<Animator>();
        var player = _charaMaster.Charas.Find(ch => ch.ID == charadata.PlayerData.eCHARAID);
        anim.runtimeAnimatorController = player.ANIMATOR_CONTROLLER_SUB;
    }

    IEnumerator WakePartyFadeIn(GameObject obj)
    {
        // The start is staggered by 0.05 seconds per slot, and then alpha steps every 0.1 seconds.
        yield return new WaitForSeconds(0.05f * obj.GetComponent<AM.BattleActionManager>().charaData.SEQ);
        WaitForSeconds waitmin = new WaitForSeconds(0.1f);
        // Alpha is i / 10, so it reaches 1.0 at the eleventh step, about a second in. The
        // remaining steps keep raising the value above 1 until the 30 steps end.
        for (int i = 0; i < 30; i++)
        {
            yield return waitmin;
            // The object may be destroyed between steps, so it is checked on every pass.
            // GetComponentInParent also matches a SpriteRenderer on obj itself.
            if (obj != null)
            {
                obj.GetComponentInParent<SpriteRenderer>().color = new Color(1, 1, 1, i / 10.0f);
            }
        }
    }

    /// <summary>
    /// Places a party character off to the side, gives it a shadow, then either shows it dead at
    /// its position or runs it in and switches it to ready.
    /// </summary>
    IEnumerator WakeParty(GameObject obj)
    {
        var random = CALBETECRandom.Range(0, Enum.GetNames(typeof(EWAKEANIMATION)).Length);
        var act = "";
        // The switch tests the constant start_1, so that case is the one taken. The character
        // starts 150 plus start_1_StartDistance_x to the right of its slot.
        switch (EWAKEANIMATION.start_1)
        {
            case EWAKEANIMATION.start_1:
                act = EWAKEANIMATION.start_1.ToString();
                obj.transform.localPosition = new Vector3(obj.GetComponent<AM.BattleActionManager>().charaData.Pos.x + 150 + _battleManagerVariable.start_1_StartDistance_x, obj.GetComponent<AM.BattleActionManager>().charaData.Pos.y, obj.GetComponent<AM.BattleActionManager>().charaData.Pos.z);
                break;
            case EWAKEANIMATION.start_3:
                act = EWAKEANIMATION.start_3.ToString();
                obj.transform.localPosition = new Vector3(obj.GetComponent<AM.BattleActionManager>().charaData.Pos.x, obj.GetComponent<AM.BattleActionManager>().charaData.Pos.y, obj.GetComponent<AM.BattleActionManager>().charaData.Pos.z);

                break;
            default:
                act = EWAKEANIMATION.start_1.ToString();
                obj.transform.localPosition = new Vector3(obj.GetComponent<AM.BattleActionManager>().charaData.Pos.x + 150, obj.GetComponent<AM.BattleActionManager>().charaData.Pos.y, obj.GetComponent<AM.BattleActionManager>().charaData.Pos.z);
                break;

        }



        var Shadow = Instantiate(ShadowPrefab);
        // Unlike the enemy shadow, this SetParent keeps the world position, because
        // worldPositionStays is left at its default.
        Shadow.transform.SetParent(gameObject.transform);
        B_SHADOWs.Add(Shadow);
        obj.GetComponent<AM.BattleActionManager>().ShadowObject = Shadow;
        obj.GetComponent<AM.BattleActionManager>().cY = obj.GetComponent<AM.BattleActionManager>().charaData.Pos.y;
        // ActionFlg stays set for the whole run-in and is only cleared in the tween's OnComplete.
        obj.GetComponent<AM.BattleActionManager>().ActionFlg = true;
        Shadow.GetComponent<ShadowManager>().BChara = obj;
        Shadow.GetComponent<ShadowManager>().Init(false, false, 100, 25);
        // A dead character snaps straight to its slot and plays death_stay, with no wait, dash or
        // tween.
        if (obj.GetComponent<AM.BattleActionManager>().charaData.DeathFlg)
        {
            obj.transform.localPosition = obj.GetComponent<AM.BattleActionManager>().charaData.Pos;
            ResetTriggers(obj.GetComponent<Animator>());
            obj.GetComponent<Animator>().SetTrigger("death_stay");
        }
        else
        {
            // Each slot waits 0.1 seconds longer than the one before, so the party arrives one
            // after another.
            yield return new WaitForSeconds(0.1f * obj.GetComponent<AM.BattleActionManager>().charaData.SEQ);
            obj.GetComponent<AM.BattleActionManager>().Event_DashFX(false, COMDATA.EDASHTYPE.S, COMDATA.ECHARATYPE.PLAYER);
            StartCoroutine(obj.GetComponent<AM.BattleActionManager>().CoSteps(3, 0.1f));
            obj.GetComponent<Animator>().SetTrigger(act);
            // The run-in takes a random 0.2 to 0.4 seconds at a linear pace. Ready is triggered
            // only after pending triggers are reset.
            obj.transform.DOLocalMove(obj.GetComponent<AM.BattleActionManager>().charaData.Pos, CALBETECRandom.Range(0.2f, 0.4f)).SetEase(Ease.Linear).OnComplete(() =>
            {
                Debug.Log("Call Ready");
                obj.GetComponent<AM.BattleActionManager>().ActionFlg = false;
                ResetTriggers(obj.GetComponent<Animator>());
                obj.GetComponent<Animator>().SetTrigger("ready");
            });
        }

    }



    /// <summary>
    /// Waits the given number of seconds of scaled time and does nothing else.
    /// </summary>
    IEnumerator Wait(float time)
    {
        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// Reports whether the character status canvas currently accepts input, read from its
    /// CanvasGroup's interactable flag.
    /// </summary>
    public bool IsCharaStatus()
    {

        bool res = false;
        if (_bDUiCharaStatus.GetComponent<CanvasGroup>().interactable)
        {
            res = true;
        }

        return res;

    }

}
