/*
 * Rebuilds the battle scene from TempBattleData and the save data, then runs the scripted tutorial
 * battle on top of it. ResumeCharaInitEnemy spawns one actor per saved enemy, and for each one
 * ResumeWakeEnemy and ResumeWakeEnameyFadeIn add a shadow and a status panel.
 * ResumeEnemyActionSelect then fills those panels and gives same-ID enemies numbered name
 * prefixes. ResumeWakeParty does the same placement for a party character, using its saved death
 * state. Each public tutorial step locks or unlocks parts of the UI and stores a continuation,
 * either in a field (_tutorialAction, _tutorialReload, _tutorialOpenNavigate,
 * _tutorialCloseNavigate) or on a UI component. Its paired private method later clears that hook,
 * sets input state again and runs the caller's action. CheckTutorial and CheckTutorial_Chain
 * decide which tutorial pages to queue.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using COMDATA;
using ENEMY;
using CALBETEC.UI;
using static NAVI.BDUINavigateManager;
using QUEST;


public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{
    /// <summary>
    /// BattleStart_パーティキャラ復帰配置
    /// </summary>
    private void ResumeWakeParty(GameObject obj)
    {
        // The shadow is parented to the battle manager, listed in B_SHADOWs for later cleanup, and
        // linked both ways: the character gets ShadowObject and the shadow gets BChara. cY keeps
        // the saved vertical position.
        GameObject shadow = Instantiate(ShadowPrefab);
        //バトルUI_シャドウ_生成
        shadow.transform.SetParent(this.gameObject.transform);
        B_SHADOWs.Add(shadow);
        obj.GetComponent<AM.BattleActionManager>().ShadowObject = shadow;
        obj.GetComponent<AM.BattleActionManager>().cY = obj.GetComponent<AM.BattleActionManager>().charaData.Pos.y;

        // ActionFlg is set true for every case; only the living branch below resets it to false,
        // so a character flagged dead keeps ActionFlg true.
        obj.GetComponent<AM.BattleActionManager>().ActionFlg = true;
        shadow.GetComponent<ShadowManager>().BChara = obj;
        shadow.GetComponent<ShadowManager>().Init(false, false);

        if (obj.GetComponent<AM.BattleActionManager>().charaData.DeathFlg == true)
        {
            // Flagged dead but with Hp above zero: the character plays "ready" while its sprite
            // and shadow are hidden. In this branch its position is not set from charaData.Pos.
            if (obj.GetComponent<AM.BattleActionManager>().charaData.Hp > 0)
            {
                ResetTriggers(obj.GetComponent<Animator>());
                obj.GetComponent<Animator>().SetTrigger("ready");
                obj.GetComponent<SpriteRenderer>().enabled = false;
                obj.GetComponent<AM.BattleActionManager>().ShadowObject.SetActive(false);
            }
            else
            {
                // Flagged dead with Hp zero or less: it is placed at its saved position and held
                // in the "death_stay" animation.
                obj.transform.localPosition = obj.GetComponent<AM.BattleActionManager>().charaData.Pos;
                ResetTriggers(obj.GetComponent<Animator>());
                obj.GetComponent<Animator>().SetTrigger("death_stay");
            }
        }
        else
        {
            // Living character: saved position, actions allowed again, and the "ready" animation.
            obj.transform.localPosition = obj.GetComponent<AM.BattleActionManager>().charaData.Pos;
            Debug.Log("Call Ready");
            obj.GetComponent<AM.BattleActionManager>().ActionFlg = false;
            ResetTriggers(obj.GetComponent<Animator>());
            obj.GetComponent<Animator>().SetTrigger("ready");
        }
    }

    /// <summary>
    /// BattleStart_QUESTパラメータ取得と出現エネミーセット
    /// </summary>
    private void ResumeCharaInitEnemy()
    {
        // seq indexes BCHARENEMYs in step with EnemyDatas. The new actor is read back as
        // BCHARENEMYs[seq], not as the last list element, so BCHARENEMYs is expected to be empty
        // when this runs.
        int seq = 0;
        // WaveCount is 1-based here: wave 1 reads element 0 of eNEMYGROUPs.
        var enemygroup = _battleManager_In.enemyGroup.eNEMYGROUPs[TempBattleData.WaveCount - 1];
        foreach (EnemyDataGroup enemy in TempBattleData.EnemyDatas)
        {
            CHAR.CharaData enemycharaData = enemy.charaData;
            // The master entry is matched by enemy ID. If no entry matches, Find returns null and
            // the Clone call fails.
            ENEMY.Enemy e = _enemyMaster.ENEMYs.Find(en => en.ID == enemycharaData.enemyData.eENEMYID).Clone();
            // A gimmick whose ID is 0 counts as no gimmick and is replaced by null, so later code
            // sees only real gimmicks.
            if (enemycharaData.battleGimmick != null && enemycharaData.battleGimmick.eGIMICKID == 0)
            {
                enemycharaData.battleGimmick = null;
            }
            BCHARENEMYs.Add(Instantiate(BcharPrefab));
            BCHARENEMYs[seq].GetComponent<Transform>().SetParent(GetComponent<Transform>(), false);
            AM.BattleActionManager actionManager = BCHARENEMYs[seq].GetComponent<AM.BattleActionManager>();
            // The fixed date is read by DateTime.Parse under the current culture.
            actionManager.Init(DateTime.Parse("2998/12/31"), GameManager.Ins, enemycharaData, _optionData);
            enemy.charaData.InitEnemyStatusResume(e, enemycharaData.enemyData.ActionListEXs);
            BCHARENEMYs[seq].GetComponent<SpriteRenderer>().enabled = true;
            BCHARENEMYs[seq].GetComponent<Image>().enabled = true;

            BCHARENEMYs[seq].GetComponent<BattleEnemyManager>().SetEnemyMaterial();

            // A zero SCALE in the master entry means the prefab's scale is kept.
            if (e.SCALE != Vector3.zero)
            {
                BCHARENEMYs[seq].GetComponent<RectTransform>().localScale = e.SCALE;
            }

            // The actor first goes 80 units left of its saved spot, but ResumeWakeEnemy below
            // moves it onto charaData.Pos in the same pass. For example, Pos.x 300 becomes 220,
            // then 300 again. battlePOS keeps the unshifted position.
            BCHARENEMYs[seq].transform.localPosition = new Vector3(enemycharaData.Pos.x - 80.0f, enemycharaData.Pos.y, enemycharaData.Pos.z);
            actionManager.battlePOS = enemycharaData.Pos;

            actionManager.rect = BCHARENEMYs[seq].GetComponent<RectTransform>();
            BCHARENEMYs[seq].GetComponent<SpriteRenderer>().sprite = enemycharaData.enemyData.ImgEnemy;
            if (enemycharaData.enemyData.Ac_Enemy != null)
            {
                BCHARENEMYs[seq].GetComponent<Animator>().runtimeAnimatorController = enemycharaData.enemyData.Ac_Enemy;
            }

            // Both renderers start fully transparent. ResumeWakeEnameyFadeIn fades only the
            // SpriteRenderer to alpha 1, so the Image stays transparent after this method.
            BCHARENEMYs[seq].GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            BCHARENEMYs[seq].GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

            // Sizes LAV and XLL both get indicator height 800 and set _lastbattle. LAV draws at
            // sorting order 9 and XLL at 0. Every other size keeps the prefab defaults.
            switch (e.eSIZE)
            {
                case ENEMY.ESIZE.LAV:
                    BCHARENEMYs[seq].GetComponent<AM.BattleActionManager>().SetIndicatorHeight(800.0f);
                    BCHARENEMYs[seq].GetComponent<SpriteRenderer>().sortingOrder = 9;
                    _lastbattle = true;
                    break;
                case ENEMY.ESIZE.XLL:
                    BCHARENEMYs[seq].GetComponent<AM.BattleActionManager>().SetIndicatorHeight(800.0f);
                    BCHARENEMYs[seq].GetComponent<SpriteRenderer>().sortingOrder = 0;
                    _lastbattle = true;
                    break;
            }

            // The group is linked to its actor before ResumeWakeEnemy runs.
            enemy.BCHARENEMY = BCHARENEMYs[seq];
            // ResumeWakeEnemy finds the data group whose charaData.SEQ equals this loop index, so
            // saved SEQ values must run 0, 1, 2… in list order. It also creates the shadow that
            // ShadowObject refers to further down.
            ResumeWakeEnemy(BCHARENEMYs[seq],seq);
            // The boss effect plays only for living enemies whose master entry has SelfFX.
            if ((e.SelfFX != null) && !actionManager.charaData.DeathFlg)
            {
                BCHARENEMYs[seq].GetComponent<AM.BattleActionManager>().PlayBOSSFX(e.SelfFX);
            }
            //デバッグするとき用
            if (_systemVariableMaster.DBGPrm.EnemyHpMax)
            {
                // With the debug option on, both Hp and currentHp are raised to 9999 after the
                // actor is set up.
                enemycharaData.Hp = 9999;
                enemycharaData.currentHp = 9999;
            }
            //死んでいた場合非表示
            if (enemycharaData.DeathFlg)
            {
                // Dead enemies still get an actor, shadow and status panel, but the actor and
                // shadow are hidden.
                actionManager.DeathVisibleoff(BCHARENEMYs[seq]);
                actionManager.ShadowObject.SetActive(false);
            }
            //アクションリストを別アドレスにする
            foreach(COMDATA.SelectMagic magic in enemy.NextCoSEQ.ASEQ)
            {
                // A master magic with this ID must exist; otherwise Find returns null and Clone
                // fails.
                MAGIC.EMAGICID id = magic.magic.ID;
                magic.magic = GameManager.Ins.magicMaster.MAGICs.Find(mg => mg.ID == id).Clone();
            }
            //残りのエネミー数
            seq += 1;
            // AllCharCount grows by one for every saved enemy, dead ones included.
            this.TempBattleData.AllCharCount += 1;
        }
    }

    /// <summary>
    /// BattleStart_エネミースタートアクション
    /// </summary>
    private void ResumeWakeEnemy(GameObject obj,int seq)
    {
        // This is the step that overrides the 80-unit offset applied by ResumeCharaInitEnemy.
        obj.transform.localPosition = obj.GetComponent<AM.BattleActionManager>().charaData.Pos;
        ResumeWakeEnameyFadeIn(obj,seq);
    }

    /// <summary>
    /// BattleStart_フェードでエネミー表示
    /// </summary>
    private void ResumeWakeEnameyFadeIn(GameObject obj,int seq)
    {
        // Unlike the party shadow, this one is parented with worldPositionStays false, so it keeps
        // its prefab local transform under the battle manager.
        GameObject shadow = Instantiate(ShadowPrefab);
        shadow.transform.SetParent(this.gameObject.transform, false);
        //バトルUI_シャドウ_生成
        B_SHADOWs.Add(shadow);

        shadow.GetComponent<ShadowManager>().BChara = obj;
        obj.GetComponent<AM.BattleActionManager>().ShadowObject = shadow;
        shadow.GetComponent<ShadowManager>().Init(false, false);
        //エネミーをフェード表示
        obj.GetComponent<SpriteRenderer>().DOFade(1.0f, 0.1f);
        // The group is matched by charaData.SEQ; this relies on SEQ equalling the spawn index
        // passed in as seq.
        EnemyDataGroup enemyData = this.TempBattleData.EnemyDatas.Find(ed => ed.charaData.SEQ == seq);
        GameObject txtWindow = Instantiate(_bUIEnemyStatusPanelPrefab);
        txtWindow.transform.SetParent(obj.transform, false);

        // The panel is a child of the enemy, so its scale is divided by the enemy's to cancel it
        // out. For example, panel scale 1 under an enemy scaled 2 becomes 0.5, which shows at size
        // 1. The two-argument Vector3 sets z to 0.
        Vector3 baseScale = txtWindow.GetComponent<RectTransform>().localScale;
        float scaleX = baseScale.x / obj.GetComponent<RectTransform>().localScale.x;
        float scaleY = baseScale.y / obj.GetComponent<RectTransform>().localScale.y;
        txtWindow.GetComponent<RectTransform>().localScale = new Vector3(scaleX, scaleY);

        // This reads the master through GameManager.Ins, not _enemyMaster. An enemy whose SHADOW
        // is false has its shadow hidden.
        ENEMY.Enemy enemy = GameManager.Ins.enemyMaster.ENEMYs.Find(en => en.ID == enemyData.charaData.enemyData.eENEMYID);
        if(enemy.SHADOW == false)
        {
            shadow.SetActive(false);
        }

        // ENEMY_STATUS_POS is added in the enemy's local space, on top of the panel prefab's own
        // local position.
        Vector3 newPos = txtWindow.transform.localPosition;
        newPos += enemy.ENEMY_STATUS_POS;
        txtWindow.transform.localPosition = newPos;
        // Storing the shadow and panel on the data group lets later steps (status text, tutorial
        // locks) reach them.
        enemyData.B_SHADOW = shadow;
        enemyData.B_STATUS = txtWindow;
    }

    /// <summary>
    /// BattleStart_エネミーステータステキス変更と反映
    /// </summary>
    private void ResumeEnemyActionSelect()
    {
        // First pass: every living enemy's panel is filled with its stats and its queued action
        // sequence.
        foreach (EnemyDataGroup enemy in this.TempBattleData.EnemyDatas)
        {
            if ((enemy.charaData.DeathFlg == false))
            {
                enemy.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().SetStatus(enemy.charaData, enemy.NextCoSEQ.ASEQ);
            }
        }
        // Second pass: a prefix already saved in PRIFIXED is shown again as it is, and an empty
        // one gets a new prefix.
        foreach (EnemyDataGroup enemy in this.TempBattleData.EnemyDatas)
        {
            if ((enemy.charaData.DeathFlg == false))
            {
                if (enemy.PRIFIXED != "")
                {
                    enemy.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().SetPrifix(enemy.PRIFIXED);
                }
                else
                {
                    if (this.TempBattleData.EnemyDatas.Count(ed => ed.charaData.enemyData.eENEMYID == enemy.charaData.enemyData.eENEMYID) != 0)
                    {
                        // Count is the number of same-ID enemies that already have a prefix, plus
                        // one. Prefixes set earlier in this loop count too. For example, three
                        // same-ID enemies with no saved prefixes get 1, 2 and 3 in list order. The
                        // result goes through SubtractMultiple with 7 before it becomes the suffix
                        // of the localization key.
                        int Count = this.TempBattleData.EnemyDatas.Count(ed => ed.charaData.enemyData.eENEMYID == enemy.charaData.enemyData.eENEMYID && ed.PRIFIXED != "") + 1;
                        int calcCount = SubtractMultiple(Count, 7);
                        string Pre = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ENEMY_PRIFIX_.ToString() + calcCount.ToString());
                        // The prefix is saved on the group so a later resume reuses it rather than
                        // renumbering.
                        enemy.PRIFIXED = Pre;
                        if (enemy.B_STATUS != null)
                        {
                            enemy.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().SetPrifix(Pre);
                        }
                    }
                }
            }
        }
    }

    public void Battle_Tutorial_Awake()
    {
        // The main character's deck becomes a new list copied from the turn-1 tutorial hand.
        // Because it is a copy, later Clear calls do not empty tutorialVariable's list.
        CHAR.CharaData charaData = _saveData.GetMainCharaData();
        charaData.PlayerData.CurrentDeck = new List<MAGIC.MagicSlotData>(_systemVariableMaster.tutorialVariable.HandCard_Turn1);
        _bDUiItem.SetActive(false);
        // The left/right target buttons are locked, and the enemy actors stop taking raycasts.
        // Every group's BCHARENEMY must already be set, which ResumeCharaInitEnemy does.
        GetCanvasGroup(_buttonEnemySelectLeft).interactable = false;
        GetCanvasGroup(_buttonEnemySelectRight).interactable = false;
        foreach (EnemyDataGroup e in TempBattleData.EnemyDatas)
        {
            GetCanvasGroup(e.BCHARENEMY).blocksRaycasts = false;
        }
        // Reload and menu start hidden. ShowReload and Tutorial_FreeBattle lift them one at a
        // time.
        _hiddenReloadFlg = true;
        _hiddenMenuFlg = true;
    }

    public void Battle_Tutorial_DeckContorol()
    {
        CHAR.CharaData charaData = _saveData.GetMainCharaData();
        // Clear empties the current deck list object, which is the turn-1 copy if Awake ran,
        // before the turn-2 copy replaces it.
        charaData.PlayerData.CurrentDeck.Clear();
        charaData.PlayerData.CurrentDeck = new List<MAGIC.MagicSlotData>(_systemVariableMaster.tutorialVariable.HandCard_Turn2);
    }

    public bool IsHidenReloadFlg()
    {
        // The flag is set by Battle_Tutorial_Awake and cleared only by ShowReload.
        return _hiddenReloadFlg;
    }

    public void TutorialAccessControl()
    {
        // Clears every shortcut and disables every command, with no continuation stored.
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        _bUiBattleCommand.GetComponent<BUICommandManager>().TutorialEnableAllCommand(false);
    }

    public void Tutorial_Battle_CardSelect(Action action, COMMANDID cOMMANDID)
    {
        // Screen control is forced on, and the command manager is given the one command ID and the
        // action it should run.
        GameManager.Ins.FoceScreenControl_All(true);
        _bUiBattleCommand.GetComponent<BUICommandManager>().SetTutorialCommand(cOMMANDID, action);
    }

    public void Tutorial_Battle_Action(Action preaction, Action action)
    {
        // preaction goes to the command manager. The stored _tutorialAction wraps action in
        // Battle_BattaleEnd, which cleans up first.
        _bUiBattleCommand.GetComponent<BUICommandManager>().SetTutorialAction(preaction);
        _tutorialAction = () => { Battle_BattaleEnd(action); };
    }

    public void Battle_BattaleEnd(Action action)
    {
        // Shortcuts are cleared, the option button and all commands are switched off, and then the
        // caller's action runs.
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);
        _bUiBattleCommand.GetComponent<BUICommandManager>().TutorialEnableAllCommand(false);
        action();
        // The hook is cleared after action runs, so any new _tutorialAction that action itself
        // stores is wiped here as well.
        _tutorialAction = null;
    }

    public void Tutorial_Battle_Reload(Action preaction, Action action)
    {
        // Works like Tutorial_Battle_Action, but uses the reload slot and the _tutorialReload
        // field.
        _bUiBattleCommand.GetComponent<BUICommandManager>().SetTutorialReload(preaction);
        _tutorialReload = () => { Battle_BattaleReloadEnd(action); };
    }

    public void Battle_BattaleReloadEnd(Action action)
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);
        _bUiBattleCommand.GetComponent<BUICommandManager>().TutorialEnableAllCommand(false);
        action();
        // As in Battle_BattaleEnd, the field is nulled only after action returns.
        _tutorialReload = null;
    }

    public void ShowReload()
    {
        // The only place where the reload hidden flag is cleared.
        _hiddenReloadFlg = false;
    }

    public void Tutorial_Battle_Navi_A(Action action)
    {
        // A shortcut is placed on the navigate-open button; choosing it calls
        // OpenBDUINavigate(null). The hook runs Battale_Navi_End_A.
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(
            _bDUINavigate.GetComponent<NAVI.BDUINavigateManager>().GetOpenNaviButtonObject()
            , ESHORTCUTLAYOUT.TOP_L
            , SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_DETAIL.ToString())
            , false, false, "", false, false, false, 1, () => OpenBDUINavigate(null)
            , false, false, false
            );
        _tutorialOpenNavigate = () => { Battale_Navi_End_A(action); };
    }

    private void Battale_Navi_End_A(Action action)
    {
        DebugLog.Log("==> Call Battle_BattaleEnd_Navi_A", DebugLog.LogColors.Tutorial);
        // Unlike variant B, this end step also removes navigation entry 1, after action has run.
        action();
        SingletonMonoBehaviour<NAVI.BDUINavigateManager>.Ins.RemoveNaviGate(1);
        _tutorialOpenNavigate=null;
    }

    public void Tutorial_Battle_Navi_B(Action action)
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        // The setup is the same as Tutorial_Battle_Navi_A; only the end step differs.
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(
           _bDUINavigate.GetComponent<NAVI.BDUINavigateManager>().GetOpenNaviButtonObject()
           , ESHORTCUTLAYOUT.TOP_L
           , SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_DETAIL.ToString())
           , false, false, "", false, false, false, 1, () => OpenBDUINavigate(null)
           , false, false, false
           );
        _tutorialOpenNavigate = () => { Battale_Navi_End_B(action); };
    }

    private void Battale_Navi_End_B(Action action)
    {
        DebugLog.Log("==> Call Battle_BattaleEnd_Navi_B", DebugLog.LogColors.Tutorial);
        action();
        _tutorialOpenNavigate = null;
    }

    public void Tutorial_Battale_Select(Action action)
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        // b ends up holding the icon list of the last party character whose list is not null. If
        // none has one, or the list is empty, the b[0] access fails.
        List<GameObject> b = null;
        _bDUINavigate.GetComponent<NAVI.BDUINavigateManager>().CreateSelectNavigateShortCut();
        foreach (GameObject obj in BCHARs)
        {
            AM.BattleActionManager actionManager = obj.GetComponent<AM.BattleActionManager>();
            if (actionManager.BCUIStatus.GetComponent<BDUIStatusManager>().GetBuffDebuffObjects() != null)
            {
                b = actionManager.BCUIStatus.GetComponent<BDUIStatusManager>().GetBuffDebuffObjects();
            }
        }
        // The first icon's hook moves the tutorial on when that icon is used.
        b[0].GetComponent<BuffDebuffIconManager>().TutorialAction = () => { Tutorial_Battale_Select_A(action); };
    }

    private void Tutorial_Battale_Select_A(Action action)
    {
        DebugLog.Log("==> Call Battle_BattaleEnd_Navi_Close", DebugLog.LogColors.Tutorial);
        // The same search is repeated so that the hook is cleared on the same icon that
        // Tutorial_Battale_Select set.
        List<GameObject> b = null;
        foreach (GameObject obj in BCHARs)
        {
            AM.BattleActionManager actionManager = obj.GetComponent<AM.BattleActionManager>();
            if (actionManager.BCUIStatus.GetComponent<BDUIStatusManager>().GetBuffDebuffObjects() != null)
            {
                b = actionManager.BCUIStatus.GetComponent<BDUIStatusManager>().GetBuffDebuffObjects();
            }
        }
        b[0].GetComponent<BuffDebuffIconManager>().TutorialAction = null;
        // Navigation is stopped, and the enemy status panels stop taking input, before the
        // continuation runs.
        SingletonMonoBehaviour<NAVI.BDUINavigateManager>.Ins.TutorialStopNaviGate(true);
        foreach (EnemyDataGroup enemyData in TempBattleData.EnemyDatas)
        {
            if (enemyData.B_STATUS != null)
            {
                GetCanvasGroup(enemyData.B_STATUS).blocksRaycasts = false;
                GetCanvasGroup(enemyData.B_STATUS).interactable = false;
            }
        }
        action();
    }

    public void Tutorial_Battale_Select_Enemy(Action action)
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        // This uses the last living enemy's panel icons. The B_STATUS of a living enemy is
        // expected to be set here.
        List<GameObject> b = null;
        _bDUINavigate.GetComponent<NAVI.BDUINavigateManager>().CreateSelectNavigateShortCut();
        foreach (EnemyDataGroup enemyData in TempBattleData.EnemyDatas)
        {
            if ((enemyData.charaData.DeathFlg == false))
            {
                b = enemyData.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().GetBuffDebuffObjects();
            }
        }
        b[0].GetComponent<BuffDebuffIconManager>().TutorialAction = () => { Tutorial_Battale_Select_B(action); };
    }

    private void Tutorial_Battale_Select_B(Action action)
    {
        DebugLog.Log("==> Call Battle_BattaleEnd_Navi_Close", DebugLog.LogColors.Tutorial);
        List<GameObject> b = null;
        foreach (EnemyDataGroup enemyData in TempBattleData.EnemyDatas)
        {
            if ((enemyData.charaData.DeathFlg == false))
            {
                // The search is repeated to reach the same icon and clear its hook.
                b = enemyData.B_STATUS.GetComponent<BUIEnemyStatusPanelManager>().GetBuffDebuffObjects();
            }
        }
        b[0].GetComponent<BuffDebuffIconManager>().TutorialAction = null;
        SingletonMonoBehaviour<NAVI.BDUINavigateManager>.Ins.TutorialStopNaviGate(true);
        foreach (EnemyDataGroup enemyData in TempBattleData.EnemyDatas)
        {
            if (enemyData.B_STATUS != null)
            {
                GetCanvasGroup(enemyData.B_STATUS).blocksRaycasts = false;
                GetCanvasGroup(enemyData.B_STATUS).interactable = false;
            }
        }
        action();
    }

    public void Tutorial_Battale_Navi_Close_Only(Action action)
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        // This differs from Tutorial_Battale_Navi_Close only in which navigate shortcut is built.
        // Both end in Battle_BattaleEnd_Navi_Close_A.
        _bDUINavigate.GetComponent<NAVI.BDUINavigateManager>().CreateCloseOnlyNavigateShortCut();
        _tutorialCloseNavigate = () => { Battle_BattaleEnd_Navi_Close_A(action); };
    }

    public void Tutorial_Battale_Navi_Close(Action action)
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        _bDUINavigate.GetComponent<NAVI.BDUINavigateManager>().CreateCloseNavigateShortCut();
        _tutorialCloseNavigate = () => { Battle_BattaleEnd_Navi_Close_A(action); };
    }


    private void Battle_BattaleEnd_Navi_Close_A(Action action)
    {
        DebugLog.Log("==> Call Battle_BattaleEnd_Navi_Close", DebugLog.LogColors.Tutorial);
        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);
        _bUiBattleCommand.GetComponent<BUICommandManager>().TutorialEnableAllCommand(false);
        // The hook is cleared before action runs, so action may store a new _tutorialCloseNavigate
        // that stays in place.
        _tutorialCloseNavigate = null;
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        action();
    }

    public void Tutorial_Enemy_Select(Action action)
    {
        // Enemy targeting is unlocked: a select-enemy shortcut, raycasts on every enemy actor, and
        // both arrow buttons.
        GameManager.Ins.FoceScreenControl_Main_Sub(true);
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_dummyButtonEnemySelect, ESHORTCUTLAYOUT.TOP_L, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SELECTENEMY.ToString()), false, false, "", false, false, false, 1, () => SelectEnemyTarget(true)
            , false, false, false
            );
        foreach (EnemyDataGroup enemyData in TempBattleData.EnemyDatas)
        {
            GetCanvasGroup(enemyData.BCHARENEMY).blocksRaycasts = true;
        }
        GetCanvasGroup(_buttonEnemySelectLeft).interactable = true;
        GetCanvasGroup(_buttonEnemySelectRight).interactable = true;
        // Only the second enemy (index 1) carries the hook, so at least two enemies are required.
        TempBattleData.EnemyDatas[1].BCHARENEMY.GetComponent<BattleTargetManager>().SetTutorialAction(() => { Tutorial_Enemy_Select_A(action); });
    }

    private void Tutorial_Enemy_Select_A(Action action)
    {
        DebugLog.Log("==> Call Tutorial_Enemy_Select_A", DebugLog.LogColors.Tutorial);
        // This undoes the unlocks from Tutorial_Enemy_Select and removes the hook before
        // continuing.
        GameManager.Ins.FoceScreenControl_Main_Sub(false);
        GetCanvasGroup(_buttonEnemySelectLeft).interactable = false;
        GetCanvasGroup(_buttonEnemySelectRight).interactable = false;
        foreach (EnemyDataGroup enemyData in TempBattleData.EnemyDatas)
        {
            GetCanvasGroup(enemyData.BCHARENEMY).blocksRaycasts = false;
        }
        TempBattleData.EnemyDatas[1].BCHARENEMY.GetComponent<BattleTargetManager>().SetTutorialAction(null);
        action();
    }

    public void Tutorial_Battle_TurnEnd(Action preaction, Action action)
    {
        _bDUiItem.SetActive(false);
        BattleShortCut();
        GameManager.Ins.FoceScreenControl_Main_Sub(true);
        // All commands are enabled for this step. The hook runs Tutorial_Battle_TurnEnd_A.
        _bUiBattleCommand.GetComponent<BUICommandManager>().SetTutorialAction(preaction);
        _bUiBattleCommand.GetComponent<BUICommandManager>().TutorialEnableAllCommand(true);
        _tutorialAction = () => { Tutorial_Battle_TurnEnd_A(action); };
    }

    private void Tutorial_Battle_TurnEnd_A(Action action)
    {
        _bDUiItem.SetActive(false);
        // Commands are disabled again but enemy targeting is unlocked. The hook is cleared before
        // action runs.
        _bUiBattleCommand.GetComponent<BUICommandManager>().TutorialEnableAllCommand(false);
        foreach (EnemyDataGroup enemyData in TempBattleData.EnemyDatas)
        {
            GetCanvasGroup(enemyData.BCHARENEMY).blocksRaycasts = true;
        }
        GetCanvasGroup(_buttonEnemySelectLeft).interactable = true;
        GetCanvasGroup(_buttonEnemySelectRight).interactable = true;
        _tutorialAction = null;
        action();
    }

    public void Battle_Magic_Descripton(Action action, COMMANDID cOMMANDID)
    {
        // The hold variant of the command registration, keyed by command ID.
        _bUiBattleCommand.GetComponent<BUICommandManager>().SetTutorialCommandHold(cOMMANDID, action);
    }

    public void Tutorial_FreeBattle()
    {
        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);
        // Lifts the tutorial locks: the menu is shown, enemy panels and target buttons take input,
        // and navigation resumes.
        _hiddenMenuFlg = false;
        BattleShortCut();
        foreach (EnemyDataGroup enemyData in TempBattleData.EnemyDatas)
        {
            if (enemyData.B_STATUS != null)
            {
                GetCanvasGroup(enemyData.B_STATUS).blocksRaycasts = true;
                GetCanvasGroup(enemyData.B_STATUS).interactable = true;
            }
        }
        GetCanvasGroup(_buttonEnemySelectLeft).interactable = true;
        GetCanvasGroup(_buttonEnemySelectRight).interactable = true;
        SingletonMonoBehaviour<NAVI.BDUINavigateManager>.Ins.TutorialStopNaviGate(false);
        GameManager.Ins.FoceScreenControl_Main_Sub(true);
        CHAR.CharaData charaData = _saveData.GetMainCharaData();
        // TmpDeck is filled from the current lacryma's magic list before DeckShuffle builds the
        // playable deck from charaData.
        charaData.PlayerData.TmpDeck = new List<MAGIC.MagicSlotData>(charaData.PlayerData.currentLacryma.MagicList);
        charaData.PlayerData.CurrentDeck = DeckShuffle(charaData, false);
        _bUiBattleCommand.GetComponent<BUICommandManager>().TutorialEnableAllCommand(true);
    }

    public void CustomIndicatorOff()
    {
        if (_bUiBattleCommand == null)
        {
            // Does nothing when there is no command UI.
            return;
        }
        _bUiBattleCommand.GetComponent<BUICommandManager>().TutorialEnableAllCommandCustomIndicator(false);
    }

    public System.Collections.IEnumerator CustomIndicatorOn()
    {
        // After the half-second wait, the command UI is checked again, since it may have been
        // removed in the meantime.
        yield return new WaitForSeconds(0.5f);
        if (_bUiBattleCommand == null)
        {
            yield break;
        }
        _bUiBattleCommand.GetComponent<BUICommandManager>().TutorialEnableAllCommandCustomIndicator(true);
    }

    public bool IsCommand()
    {
        // True whenever the command UI reference is set.
        if(_bUiBattleCommand == null)
        {
            return false;
        }
        return true;
    }

    private void CheckTutorial()
    {
        List<TUT.TUTORIALID> list = new List<TUT.TUTORIALID>();
        // Only the first ID of each set is checked. Solo quests queue 001, 002, 003, 005 and 006;
        // other quest types queue 007 and 008. Each set opens its first page, and only when no cut
        // scene is set for this battle.
        if (_quest.eQUESTTYPE == EQUESTTYPE.SOLO)
        {
            if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_BATTLE_001))
            {
                return;
            }
            if(_battleManager_In.eCUTID == CUT.ECUTID.NONE)
            {
                list.Add(TUT.TUTORIALID.TR_BATTLE_001);
                list.Add(TUT.TUTORIALID.TR_BATTLE_002);
                list.Add(TUT.TUTORIALID.TR_BATTLE_003);
                list.Add(TUT.TUTORIALID.TR_BATTLE_005);
                list.Add(TUT.TUTORIALID.TR_BATTLE_006);
                SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(list);
                OpenTutorial(TUT.TUTORIALID.TR_BATTLE_001);
            }
        }
        else
        {
            if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_BATTLE_007))
            {
                return;
            }
            if (_battleManager_In.eCUTID == CUT.ECUTID.NONE)
            {
                list.Add(TUT.TUTORIALID.TR_BATTLE_007);
                list.Add(TUT.TUTORIALID.TR_BATTLE_008);
                SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(list);
                OpenTutorial(TUT.TUTORIALID.TR_BATTLE_007);
            }
        }
    }

    public void CheckTutorial_Chain()
    {
        // Queues and opens TR_BATTLE_002 on its own unless it has already been obtained.
        if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_BATTLE_002))
        {
            return;
        }
        List<TUT.TUTORIALID> list = new List<TUT.TUTORIALID>();
        list.Add(TUT.TUTORIALID.TR_BATTLE_002);
        SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(list);
        OpenTutorial(TUT.TUTORIALID.TR_BATTLE_002);
    }
}
