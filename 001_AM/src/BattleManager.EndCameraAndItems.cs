/*
 * Ends a battle by escape, by victory, or by reloading the active scene, and also handles battle
 * camera targeting, lantern abilities, item use and enemy reinforcement checks. The escape and win
 * coroutines follow one sequence: hide battle UI and reset the counters, wait, fade out, reset
 * every character's block, guard, MP and hand, recover temporary battle data, and finally call
 * CloseBattleScreen. CloseBattleScreen disposes subscriptions, sets the temporary battle data to
 * null and passes the result to GameManager, so it must come last. Win also plays a victory pose
 * and camera move on LastHit, and on MUGEN quests it removes fallen party members. Lantern
 * abilities and items go through each character's BattleActionManager, and afterwards the turn
 * counters restart if RestartFLG was set.
 */
using AM;
using Common;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DUNGEON;
using ENEMY;
using static FadeManager;
using CALBETEC.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using SYS;

public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{
    /// <summary>
    /// Coroutine for leaving a battle early, started from ItemEffect when an ESCAPE-category item
    /// is used. It sets resume data to the dungeon, takes down the battle command UI and pointers,
    /// and shows the escape cut-in before the fade.
    /// </summary>
    public IEnumerator EscapeBattle()
    {
        WINFLG = true;

        SingletonMonoBehaviour<EventSystemCheckerManager>.Ins.SetInhibit(false);
        UtilityManager.Ins.DungeonScreenControl(false, EUIOBJ.NONE);
        Debug.Log("戦闘から逃げました");
        this._bDUiItem.SetActive(false);
        this._bDUAmulet.SetActive(false);
        this._saveData.eRESUME_TYPE = ERESUME_TYPE.DUNGEON;
        if (this._bUiBattleCommand != null)
        {
            UnityEngine.Object.Destroy(this._bUiBattleCommand);
        }

        UtilityManager.Ins.AwayPointer();
        UtilityManager.Ins.AwayPointerMain();
        BDUIManager.Ins.GetUIObject(EUIOBJ.BLACKOUT).SetActive(false);
        if (UtilityManager.Ins.CheckLanternAbility())
        {
            LANTAN.BDUILantanManager.Ins.LantanAbilityEnable(false);
        }

        // Wave, hit and action-order displays are reset before the fade so they don't carry over
        // into the next battle.
        this._waveCounter.GetComponent<BUIWaveCountManager>().InitCounter();
        this._hitCounter.GetComponent<BUIHitCounterManager>().InitCounter();
        this._bUIActionOrderList.GetComponent<BUIActionOrderList>().TerminateOrder();
        UtilityManager.Ins.SetCutinEscapeText(COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ESCAPE.ToString(), true);
        yield return new WaitForSeconds(0.5f);
        // Records the character whose turn index is TurnEndCharCount as LastHit, reading the live
        // order from the temporary battle data. This data still exists here because
        // CloseBattleScreen only sets it to null at the end.
        this.LastHit = this.BCHARs[this._saveData.tmpBattleData.LiveOrderSEQs[this.TempBattleData.TurnEndCharCount].Seq];
        yield return new WaitForSeconds(1f);
        AudioManager.Ins.PlaySE(AUDIO.ESE.BATTLE_END, false, 0, 1f);
        this.StartFade(EFADETYPE.BATTLEIN, false, 0.2f, false);
        yield return new WaitForSeconds(0.5f);
        BDUIManager.Ins.GetUIObject(EUIOBJ.ITEM).GetComponent<BDUIItemManager>().CloseItemBag();
        UtilityManager.Ins.AwayPointer();
        UtilityManager.Ins.AwayPointerMain();
        // Restores each character to a between-battle state: block goes to 0 with its icon
        // refreshed, guard magic is reinitialised, currentMp is set back to Mp, death debuffs are
        // cleared and buff icons are hidden.
        this.BCHARs.ForEach(delegate (GameObject C)
        {
            BattleActionManager battleActionManager = BattleManager.GetBattleActionManager(C);
            CHAR.CharaData charaData = BattleManager.GetBattleActionManager(C).charaData;
            charaData.blockPrm.BlockValue = 0;
            battleActionManager.BCUIStatus.GetComponent<BDUIStatusManager>().UpdateBlockIcon();
            charaData.GuardMagic.initializeGuardMagic();
            charaData.GuardFlg = false;
            charaData.currentMp = C.GetComponent<BattleActionManager>().charaData.Mp;
            battleActionManager.ClearDBDeath();
            battleActionManager.BCUIStatus.GetComponent<BDUIStatusManager>().ShowBUFFDEBUFF(false);
            // The hand is emptied first and then all four command slots are filled from that empty
            // hand, so no card from this battle stays assigned to a direction.
            charaData.PlayerData.HandCard.Clear();
            charaData.PlayerData.setMagic(COMDATA.COMMANDID.TOP, charaData.PlayerData.HandCard);
            charaData.PlayerData.setMagic(COMDATA.COMMANDID.RIGHT, charaData.PlayerData.HandCard);
            charaData.PlayerData.setMagic(COMDATA.COMMANDID.BOTTOM, charaData.PlayerData.HandCard);
            charaData.PlayerData.setMagic(COMDATA.COMMANDID.LEFT, charaData.PlayerData.HandCard);
        });
        // The boss lantern state is ended only when the battle was a boss battle and the lantern
        // ability check passes.
        if (this._battleManager_In.BossBattleFlg && UtilityManager.Ins.CheckLanternAbility())
        {
            BDUIManager.Ins.GetUIObject(EUIOBJ.LANTERN).GetComponent<LANTAN.BDUILantanManager>().EndBossLantan();
        }

        this.CommonBattleEnd();
        // Escape recovers only what was taken away during the battle, while Win also calls
        // RecoverItem. This must happen before CloseBattleScreen sets tmpBattleData to null.
        this._saveData.tmpBattleData.RecoverTakeAway();
        this._battleCamera.ReSetCamera();
        SaveData saveData = GameManager.Ins.GetSaveData();
        BDUIManager.Ins.SetBDUIDungeonScreen(saveData.currentDungeon.qUESTID);
        // Removes every click listener from the navigation open button so that handlers added for
        // the battle don't fire on the dungeon screen.
        this.GetObjButton(_bDUINavigate.GetComponent<NAVI.BDUINavigateManager>().GetOpenNaviButtonObject()).onClick.RemoveAllListeners();
        CloseBattleScreen(this._battleManager_In, GameManager.EBUTTLE_RESULT.ESCAPE);
    }
    /// <summary>
    /// Coroutine that abandons the battle by reloading the active scene after the end sound and
    /// fade. It skips the per-character reset and CloseBattleScreen; loading the scene replaces the
    /// current scene's objects instead.
    /// </summary>
    public IEnumerator ReturnTitle()
    {
        // Clears shortcuts and the input lock before the reload, because the reload happens only
        // 1.5 seconds later and input stays live until then.
        CALBETEC.UI.ShortCutUIManager.Ins.ClearShortCut();
        SingletonMonoBehaviour<EventSystemCheckerManager>.Ins.SetInhibit(false);
        UtilityManager.Ins.DungeonScreenControl(false, EUIOBJ.NONE);
        this._bDUiItem.SetActive(false);
        this._bDUAmulet.SetActive(false);
        if (this._bUiBattleCommand != null)
        {
            UnityEngine.Object.Destroy(this._bUiBattleCommand);
        }
        UtilityManager.Ins.AwayPointer();
        UtilityManager.Ins.AwayPointerMain();
        yield return new WaitForSeconds(1f);
        AudioManager.Ins.PlaySE(AUDIO.ESE.BATTLE_END, false, 0, 1f);
        this.StartFade(EFADETYPE.BATTLEIN, false, 0.2f, false);
        yield return new WaitForSeconds(0.5f);
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        yield break;
    }

    /// <summary>
    /// Victory coroutine. It records the defeat count, plays the win pose and camera move on
    /// LastHit, then runs the same character reset and close sequence as EscapeBattle, plus item
    /// recovery and the MUGEN party cleanup.
    /// </summary>
    public IEnumerator Win()
    {
        SingletonMonoBehaviour<EventSystemCheckerManager>.Ins.SetInhibit(false);
        Debug.Log("=> Call Win() 戦闘に勝利しました");
        this._saveData.eRESUME_TYPE = ERESUME_TYPE.DUNGEON;
        this.RashGugeDestrosy();
        if (this._bUiBattleCommand != null)
        {
            UnityEngine.Object.Destroy(this._bUiBattleCommand);
        }
        UtilityManager.Ins.AwayPointerMain();
        UtilityManager.Ins.DungeonScreenControl(false, EUIOBJ.NONE);
        if (UtilityManager.Ins.CheckLanternAbility())
        {
            LANTAN.BDUILantanManager.Ins.LantanAbilityEnable(false);
        }
        // Adds TotalEnemyCount to the ENEMY_DEFEAT achievement record. For example, a battle with
        // 5 enemies across all waves passes Value 5.
        ACH.UpdateArchiveRecordData_in updateArchiveRecordData_in = new ACH.UpdateArchiveRecordData_in();
        updateArchiveRecordData_in.eCONDITION = ACH.ECONDITION.ENEMY_DEFEAT;
        updateArchiveRecordData_in.Value = this.TempBattleData.TotalEnemyCount;
        this._saveData.archiverecord.UpdateArchiveRecordData(updateArchiveRecordData_in);
        this._waveCounter.GetComponent<BUIWaveCountManager>().InitCounter();
        this._hitCounter.GetComponent<BUIHitCounterManager>().InitCounter();
        this._bUIActionOrderList.GetComponent<BUIActionOrderList>().TerminateOrder();
        yield return new WaitForSeconds(0.5f);
        // With no LastHit the whole pose and camera block is skipped, but the win BGM, fade and
        // cleanup below still run.
        if (this.LastHit != null)
        {
            // An enemy can't do the win pose, so when the final hit came from an enemy the first
            // live party member is used. This needs at least one entry in LivePartySEQs.
            if (this.LastHit.GetComponent<BattleActionManager>().charaData.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY)
            {
                this.LastHit = this.BCHARs[this.LivePartySEQs[0].SEQ];
            }
            List<string> list = new List<string>();
            // The trigger defaults to "win". It is replaced by a random entry from the character
            // master's WinTriggers when that list is non-empty, and then possibly by PlayMageWin
            // below.
            string trig = "win";
            list = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find((CHAR.Chara c) => c.ID == this.LastHit.GetComponent<BattleActionManager>().charaData.PlayerData.eCHARAID).WinTriggers;
            if (list != null && list.Count > 0)
            {
                trig = list[global::CALBETECRandom.Range(0, list.Count)];
            }
            // Lucy and Wendy use their own win routines and keep the chosen trigger. The five
            // listed mages use PlayMageWin, and a non-empty string it returns replaces the
            // trigger. Any other character keeps the trigger chosen above.
            switch (this.LastHit.GetComponent<BattleActionManager>().charaData.PlayerData.eCHARAID)
            {
                case CHAR.ECHARAID.CH_Lucy:
                    this.LastHit.GetComponent<BattleActionManager>().PlayLucyWin();
                    break;
                case CHAR.ECHARAID.CH_Wendy:
                    this.LastHit.GetComponent<BattleActionManager>().PlayWendyWin();
                    break;
                case CHAR.ECHARAID.CH_Mirajane:
                case CHAR.ECHARAID.CH_Gajil:
                case CHAR.ECHARAID.CH_Gildarts:
                case CHAR.ECHARAID.CH_Jubia:
                case CHAR.ECHARAID.CH_Laxus:
                    string text = this.LastHit.GetComponent<BattleActionManager>().PlayMageWin();
                    if (text != "")
                    {
                        trig = text;
                    }
                    break;
            }
            // When the sub animator flag is set, the BD_SATANSOUL buff's reflect effect and sound
            // are played on the character. Then the flag is cleared, the Satan effect object is
            // destroyed and the normal animation is restored. ResetTriggers clears pending
            // triggers so that only the win trigger set below takes effect.
            if (this.LastHit.GetComponent<BattleActionManager>().charaData.SubAnimatorFlg)
            {
                BU.BuffDebuff buffDebuff = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find((BU.BuffDebuff b) => b.ID == BU.EBUFFDEBUFFID.BD_SATANSOUL);
                UtilityManager.Ins.PlayFx(buffDebuff.EFFECT_REFLECT, this.LastHit.transform, new Vector3?(new Vector3(0f, 0f, 0f)));
                AudioManager.Ins.PlaySE(buffDebuff.SE, 1f);
                this.LastHit.GetComponent<BattleActionManager>().charaData.SubAnimatorFlg = false;
                UnityEngine.Object.Destroy(this.LastHit.GetComponent<BattleActionManager>().Satanfx);
                this.setAnimation(this.LastHit, this.LastHit.GetComponent<BattleActionManager>().charaData);
                this.ResetTriggers(this.LastHit.GetComponent<Animator>());
            }
            // Automatic follow and zoom-to-fit are turned off first; otherwise they would fight
            // the DOTween camera move and zoom that follow.
            this._battleCamera.GetComponent<BattleCameraManager>().DisabledProCamera2D();
            this._battleCamera.GetComponent<BattleCameraManager>().DisabledCameraZoomToFitTargets();
            // In cut-scene battles the current BGM is stopped and its clip cleared before the win
            // BGM starts.
            if (this._battleManager_In.CutSceneFlg)
            {
                AudioManager.Ins.StopBGM();
                AudioManager.Ins.ClearBGMClip();
            }
            UtilityManager.Ins.SetCutinVictory();
            // Moves the main camera over 0.6 seconds with cubic ease-in to 40 units above the
            // character at z -80. For a character at (10, 5) the target is (10, 45, -80).
            GameManager.Ins.mainCameraObject.transform.DOMove(new Vector3(this.LastHit.transform.position.x, this.LastHit.transform.position.y + 40f, -80f), 0.6f, false).SetEase(Ease.InCubic);
            yield return new WaitForSeconds(0.31f);
            // After 0.31 seconds, while the move is still running, the orthographic size shrinks
            // by 10 over 1.4 seconds to zoom in. For example, size 60 becomes 50. The win trigger
            // fires right after the zoom starts.
            GameManager.Ins.mainCameraObject.GetComponent<Camera>().DOOrthoSize(GameManager.Ins.mainCameraObject.GetComponent<Camera>().orthographicSize - 10f, 1.4f);
            this.LastHit.GetComponent<Animator>().SetTrigger(trig);
        }
        AudioManager.Ins.PlayBGM(AUDIO.EBGM.WIN, true);
        yield return new WaitForSeconds(2f);
        AudioManager.Ins.PlaySE(AUDIO.ESE.BATTLE_END, false, 0, 1f);
        this.StartFade(EFADETYPE.BATTLEIN, false, 0.2f, false);
        yield return new WaitForSeconds(0.5f);
        BDUIManager.Ins.GetUIObject(EUIOBJ.ITEM).GetComponent<BDUIItemManager>().CloseItemBag();
        this.BCHARs.ForEach(delegate (GameObject C)
        {
            BattleActionManager bam = BattleManager.GetBattleActionManager(C);
            CHAR.CharaData characterData = BattleManager.GetBattleActionManager(C).charaData;
            characterData.blockPrm.BlockValue = 0;
            bam.BCUIStatus.GetComponent<BDUIStatusManager>().UpdateBlockIcon();
            characterData.GuardMagic.initializeGuardMagic();
            characterData.GuardFlg = false;
            characterData.currentMp = C.GetComponent<BattleActionManager>().charaData.Mp;
            bam.ClearDBDeath();
            bam.BCUIStatus.GetComponent<BDUIStatusManager>().ShowBUFFDEBUFF(false);
            characterData.PlayerData.HandCard.Clear();
            characterData.PlayerData.setMagic(COMDATA.COMMANDID.TOP, characterData.PlayerData.HandCard);
            characterData.PlayerData.setMagic(COMDATA.COMMANDID.RIGHT, characterData.PlayerData.HandCard);
            characterData.PlayerData.setMagic(COMDATA.COMMANDID.BOTTOM, characterData.PlayerData.HandCard);
            characterData.PlayerData.setMagic(COMDATA.COMMANDID.LEFT, characterData.PlayerData.HandCard);
        });
        if (this._battleManager_In.BossBattleFlg && UtilityManager.Ins.CheckLanternAbility())
        {
            BDUIManager.Ins.GetUIObject(EUIOBJ.LANTERN).GetComponent<LANTAN.BDUILantanManager>().EndBossLantan();
        }
        this.CommonBattleEnd();
        // Unlike the escape path, a win also restores items through RecoverItem before restoring
        // what was taken away.
        this._saveData.tmpBattleData.RecoverItem();
        this._saveData.tmpBattleData.RecoverTakeAway();
        this._battleCamera.ReSetCamera();
        BDUIManager.Ins.SetBDUIDungeonScreen(this._saveData.currentDungeon.qUESTID);
        // Only MUGEN quests remove party members who ended the battle at 0 HP.
        if (this._saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
        {
            this.DelPtMember();
        }
        this.GetObjButton(_bDUINavigate.GetComponent<NAVI.BDUINavigateManager>().GetOpenNaviButtonObject()).onClick.RemoveAllListeners();
        this.CloseBattleScreen(this._battleManager_In, GameManager.EBUTTLE_RESULT.WIN);
    }
    /// <summary>
    /// Removes party members whose currentHp is exactly 0 and rebuilds the dungeon status UI for
    /// the remaining ones. All status prefabs are destroyed first, because the canvases are created
    /// again afterwards for each remaining member by SEQ.
    /// </summary>
    private void DelPtMember()
    {
        int count = this._saveData.charaDatas.Count;
        List<GameObject> bdstatusPrefabs = SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs();
        foreach (GameObject gameObject in bdstatusPrefabs)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        bdstatusPrefabs.Clear();
        // The members to destroy in the cut scene are found before RemoveAll runs, so the indices
        // up to the original count are still valid. For example, HP values [50, 0, 20] call
        // PTMemberDestroy for the second member, and two members remain.
        for (int i = 0; i < count; i++)
        {
            CHAR.CharaData characterData = this._saveData.charaDatas[i];
            if (characterData.currentHp == 0)
            {
                GameObject cutScreen = SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen();
                if (cutScreen != null)
                {
                    cutScreen.GetComponent<CutSceneManager>().PTMemberDestroy(characterData.PlayerData.eCHARAID);
                }
            }
        }
        this._saveData.charaDatas.RemoveAll((CHAR.CharaData cd) => cd.currentHp == 0);
        // CharaInit runs on the reduced list before each remaining member's status canvas is
        // initialised, and PiceUpdate runs last.
        UtilityManager.Ins.CharaInit(this._saveData.charaDatas);
        foreach (CHAR.CharaData cd in this._saveData.charaDatas)
        {
            SingletonMonoBehaviour<DungeonManager>.Ins.InitBcUICharaStatusCanvas(cd.SEQ);
        }
        SingletonMonoBehaviour<DungeonManager>.Ins.PiceUpdate();
    }
    private void CommonBattleEnd()
    {
    }
    /// <summary>
    /// Final step shared by escape and win. It unlocks the item UI, disposes the battle's
    /// subscriptions, removes the character change panel, restores the status display and face
    /// colours, and then sets tmpBattleData to null. Any code that reads tmpBattleData after this
    /// call gets null, so recovery must happen first.
    /// </summary>
    private void CloseBattleScreen(BattleManager_In battleManager_In, GameManager.EBUTTLE_RESULT eBUTTLE_RESULT)
    {
        if (this._bDUiItem != null)
        {
            this._bDUiItem.GetComponent<BDUIItemManager>().SetLock(false);
        }
        foreach (IDisposable disposable in this._disposables)
        {
            disposable.Dispose();
        }
        this.DelCharacterChangePanel();
        this.SwitchCharaStatus(true);
        this.FaceColorResetFoce();
        this._saveData.tmpBattleData = null;
        // GameManager receives the BattleManager_In and the result (WIN or ESCAPE) and takes over
        // from here.
        SingletonMonoBehaviour<GameManager>.Ins.CloseBattleScreen(battleManager_In, eBUTTLE_RESULT);
    }

    /// <summary>
    /// Sets the zoom targets to the character whose turn it is plus every living enemy. When
    /// _lastbattle is set, only XLL and LAV enemies are added. For example, living enemies sized M,
    /// XLL and LAV add two targets in the last battle and three otherwise.
    /// </summary>
    public void AddCameraTargetObjs()
    {
        List<GameObject> list = new List<GameObject>();
        list.Add(this._actionList[this.TempBattleData.TurnEndCharCount]);
        foreach (GameObject gameObject in this.BCHARENEMYs)
        {
            if (!gameObject.GetComponent<BattleActionManager>().charaData.DeathFlg)
            {
                if (this._lastbattle)
                {
                    ENEMY.ESIZE esize = gameObject.GetComponent<BattleActionManager>().charaData.enemyData.eSIZE;
                    if (esize == ENEMY.ESIZE.XLL || esize == ENEMY.ESIZE.LAV)
                    {
                        list.Add(gameObject);
                    }
                }
                else
                {
                    list.Add(gameObject);
                }
            }
        }
        this._battleCamera.AddZoomCameraTarget(list);
    }

    /// <summary>
    /// Resets the camera, then targets the acting character and the living members of BCHARs
    /// through AddCameraTargetObjsEnemy.
    /// </summary>
    public void ResetEnemyCamera()
    {
        this._battleCamera.ReSetCamera();
        this.AddCameraTargetObjsEnemy();
    }

    public void ResetCamera()
    {
        this._battleCamera.ReSetCamera();
    }

    /// <summary>
    /// Zooms onto one object using a copy of pcd adjusted by size, so the pcd passed in is never
    /// modified. A null pcd does nothing. Sizes other than LAV, LL and XLL, including the default
    /// M, copy every value unchanged.
    /// </summary>
    public void ZoomCameraSelf(GameObject gameObject, CUT.ProCameraData pcd, ENEMY.ESIZE eSIZE = ENEMY.ESIZE.M)
    {
        if (pcd != null)
        {
            CUT.ProCameraData procameraData = new CUT.ProCameraData();
            switch (eSIZE)
            {
                // LAV lowers ZoomRate by 80 and raises the Y offset by 0.4. For example, a
                // ZoomRate of 200 becomes 120.
                case ENEMY.ESIZE.LAV:
                    procameraData.ZoomRate = pcd.ZoomRate - 80f;
                    procameraData.ZoomDuration = pcd.ZoomDuration;
                    procameraData.MaxZoomInAmountOne = pcd.MaxZoomInAmountOne;
                    procameraData.MaxZoomOutAmountOne = pcd.MaxZoomOutAmountOne;
                    procameraData.ZoomInSmoothnessOne = pcd.ZoomInSmoothnessOne;
                    procameraData.ZoomOutSmoothnessOne = pcd.ZoomOutSmoothnessOne;
                    procameraData.ZoomOffsetX = pcd.ZoomOffsetX;
                    procameraData.ZoomOffsetY = pcd.ZoomOffsetY + 0.4f;
                    procameraData.ZoomEase = pcd.ZoomEase;
                    break;
                // LL raises ZoomRate by 20 and the Y offset by 0.125.
                case ENEMY.ESIZE.LL:
                    procameraData.ZoomRate = pcd.ZoomRate + 20f;
                    procameraData.ZoomDuration = pcd.ZoomDuration;
                    procameraData.MaxZoomInAmountOne = pcd.MaxZoomInAmountOne;
                    procameraData.MaxZoomOutAmountOne = pcd.MaxZoomOutAmountOne;
                    procameraData.ZoomInSmoothnessOne = pcd.ZoomInSmoothnessOne;
                    procameraData.ZoomOutSmoothnessOne = pcd.ZoomOutSmoothnessOne;
                    procameraData.ZoomOffsetX = pcd.ZoomOffsetX;
                    procameraData.ZoomOffsetY = pcd.ZoomOffsetY + 0.125f;
                    procameraData.ZoomEase = pcd.ZoomEase;
                    break;
                // XLL raises ZoomRate by 100 and shifts the offset by 0.5 on X and 1.5 on Y. For
                // example, a ZoomRate of 200 becomes 300.
                case ENEMY.ESIZE.XLL:
                    procameraData.ZoomRate = pcd.ZoomRate + 100f;
                    procameraData.ZoomDuration = pcd.ZoomDuration;
                    procameraData.MaxZoomInAmountOne = pcd.MaxZoomInAmountOne;
                    procameraData.MaxZoomOutAmountOne = pcd.MaxZoomOutAmountOne;
                    procameraData.ZoomInSmoothnessOne = pcd.ZoomInSmoothnessOne;
                    procameraData.ZoomOutSmoothnessOne = pcd.ZoomOutSmoothnessOne;
                    procameraData.ZoomOffsetX = pcd.ZoomOffsetX + 0.5f;
                    procameraData.ZoomOffsetY = pcd.ZoomOffsetY + 1.5f;
                    procameraData.ZoomEase = pcd.ZoomEase;
                    break;
                default:
                    procameraData.ZoomRate = pcd.ZoomRate;
                    procameraData.ZoomDuration = pcd.ZoomDuration;
                    procameraData.MaxZoomInAmountOne = pcd.MaxZoomInAmountOne;
                    procameraData.MaxZoomOutAmountOne = pcd.MaxZoomOutAmountOne;
                    procameraData.ZoomInSmoothnessOne = pcd.ZoomInSmoothnessOne;
                    procameraData.ZoomOutSmoothnessOne = pcd.ZoomOutSmoothnessOne;
                    procameraData.ZoomOffsetX = pcd.ZoomOffsetX;
                    procameraData.ZoomOffsetY = pcd.ZoomOffsetY;
                    procameraData.ZoomEase = pcd.ZoomEase;
                    break;
            }
            this._battleCamera.AddZoomCameraTargetOne(gameObject, procameraData);
        }
    }

    /// <summary>
    /// Same as AddCameraTargetObjs but takes the living members of BCHARs instead of enemies, with
    /// no size filter.
    /// </summary>
    private void AddCameraTargetObjsEnemy()
    {
        List<GameObject> list = new List<GameObject>();
        list.Add(this._actionList[this.TempBattleData.TurnEndCharCount]);
        foreach (GameObject gameObject in this.BCHARs)
        {
            if (!gameObject.GetComponent<BattleActionManager>().charaData.DeathFlg)
            {
                list.Add(gameObject);
            }
        }
        this._battleCamera.AddZoomCameraTarget(list);
    }
    /// <summary>
    /// Coroutine that applies a lantern ability. It removes the command UI, plays the ability's
    /// sound and post-processing, and applies the ability to the targeted enemy or the first live
    /// party member. It then waits EffectWait seconds before rebuilding the command UI. A TARGET of
    /// any other type applies the ability to no one.
    /// </summary>
    public IEnumerator UseLantanAbility(LANTAN.LantanAbility lantanAbility)
    {
        if (this._bUiBattleCommand != null)
        {
            UnityEngine.Object.Destroy(this._bUiBattleCommand);
            // The field is set to null after Destroy so that later null checks on
            // _bUiBattleCommand see it as gone within this frame.
            this._bUiBattleCommand = null;
        }

        // The use is recorded on the dungeon only when the debug lantern switch is off, which lets
        // the ability be reused while that switch is on.
        if (!this._systemVariableMaster.DBGPrm.DBGLantanAbility)
        {
            this._saveData.currentDungeon.BattleLantanUseFlg = true;
        }

        AudioManager.Ins.PlaySE(lantanAbility.AbilityMagic.SE, 1f);
        SingletonMonoBehaviour<GameManager>.Ins.SetProcessing(lantanAbility.AbilityMagic.VOLUMEPARM.VOLUMEPARMS, GameManager.ECAMERATYPE.EMAINCAMERA, false);
        switch (lantanAbility.TARGET)
        {
            case COMDATA.ECHARATYPE.ENEMY:
                this.BCHARENEMYs[this.TempBattleData.CTEnemySEQ].GetComponent<BattleActionManager>().UseLantanAbility(lantanAbility);
                break;
            case COMDATA.ECHARATYPE.PLAYER:
                this.BCHARs[this.LivePartySEQs[0].SEQ].GetComponent<BattleActionManager>().UseLantanAbility(lantanAbility);
                break;
        }
        // リスタートが必要になった時用
        if (this.TempBattleData.RestartFLG)
        {
            this.TempBattleData.RestartFLG = false;
            this.ReStart();
            this.TempBattleData.AllCharCount = this.BCHARs.Count + this.BCHARENEMYs.Count;
            this.TempBattleData.TurnEndCharCount = 0;
            this.TempBattleData.CosCount = 0;
            this.StartActionFlg = false;
        }
        yield return new WaitForSeconds(lantanAbility.EffectWait);
        this.UpdateCommand(false, true, false);
    }

    /// <summary>
    /// Applies an item. For PALYER targets, seq indexes BCHARs, or BCHARENEMYs when enemy is true.
    /// ENEMY items go to the current target enemy, and OTHER items go to ItemEffect. The restart
    /// handling afterwards matches UseLantanAbility.
    /// </summary>
    public void UseItem(ITEM.Item item, int seq, bool enemy = false)
    {
        switch (item.eTARGET)
        {
            case ITEM.ETARGET.PALYER:
                if (enemy)
                {
                    this.BCHARENEMYs[seq].GetComponent<BattleActionManager>().UseItem(item.ID);
                }
                else
                {
                    this.BCHARs[seq].GetComponent<BattleActionManager>().UseItem(item.ID);
                }
                break;
            case ITEM.ETARGET.ENEMY:
                {
                    // When the current target enemy is already dead, the live lists are refreshed
                    // and the first living enemy is used instead. If none is alive, the item still
                    // goes to the original index.
                    int ctenemySEQ = this.TempBattleData.CTEnemySEQ;
                    if (this.BCHARENEMYs[ctenemySEQ].GetComponent<BattleActionManager>().charaData.DeathFlg)
                    {
                        SingletonMonoBehaviour<BattleManager>.Ins.UPDLiveSEQ();
                        if (SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Count > 0)
                        {
                            ctenemySEQ = this.LiveEnemySEQs[0].SEQ;
                        }
                    }
                    this.BCHARENEMYs[ctenemySEQ].GetComponent<BattleActionManager>().UseItem(item.ID);
                    break;
                }
            case ITEM.ETARGET.OTHER:
                this.ItemEffect(item);
                break;
        }
        if (this.TempBattleData.RestartFLG)
        {
            this.TempBattleData.RestartFLG = false;
            this.ReStart();
            this.TempBattleData.AllCharCount = this.BCHARs.Count + this.BCHARENEMYs.Count;
            this.TempBattleData.TurnEndCharCount = 0;
            this.TempBattleData.CosCount = 0;
            this.StartActionFlg = false;
        }
    }

    /// <summary>
    /// Only the ESCAPE category has an effect, which is to start EscapeBattle as a coroutine. Any
    /// other category just logs an error.
    /// </summary>
    private void ItemEffect(ITEM.Item item)
    {
        switch (item.ITEMVALUE.EITEM_CATEGORY)
        {
            case EITEM_CATEGORY.ESCAPE:
                base.StartCoroutine(this.EscapeBattle());
                break;
            default:
                Debug.LogError("マスターの設定ミスか実装不足の可能性があります");
                break;
        }
    }
    /// <summary>
    /// Resets every trigger parameter on the animator so that no queued trigger fires together with
    /// the next one set.
    /// </summary>
    private void ResetTriggers(Animator self)
    {
        foreach (AnimatorControllerParameter parameter in self.parameters)
        {
            if (parameter.type == AnimatorControllerParameterType.Trigger)
            {
                self.ResetTrigger(parameter.name);
            }
        }
    }

    //敵WAVE更新
    public void Reinforcements(ENEMY.EENEMYGROUPID eENEMYGROUPID)
    {
        ENEMY.EnemyGroupSet enemyGroup = SingletonMonoBehaviour<GameManager>.Ins.enemyGroupMaster.EnemyGroupSets.Find((ENEMY.EnemyGroupSet en) => en.ID == eENEMYGROUPID);
        EnemyGenerate(enemyGroup);
    }

    /// <summary>
    /// Returns true only if a living enemy is at ePOS. A dead enemy still standing at that position
    /// doesn't block it.
    /// </summary>
    private bool CheckEnemyPos(COMDATA.EPOS ePOS)
    {

        foreach (GameObject cEnemy in this.BCHARENEMYs)
        {
            if (GetBattleActionManager(cEnemy).charaData.ePOS == ePOS)
            {
                if (!GetBattleActionManager(cEnemy).charaData.DeathFlg)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the group's entries whose position has no living enemy. For example, entries at three
    /// positions with a living enemy on one of them give 2.
    /// </summary>
    private int ReinfoNum(EnemyGroup group)
    {
        int retNum = 0;

        foreach (EnemyDatas eData in group.eNEMYDATAs)
        {
            if (!CheckEnemyPos(eData.ePOS))
            {
                retNum += 1;
            }
        }

        return retNum;
    }
}
