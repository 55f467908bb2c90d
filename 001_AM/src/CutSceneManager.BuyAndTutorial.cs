/*
 * Part of CutSceneManager, this code handles shop purchases inside a cut scene and steps the
 * dungeon and battle tutorials forward. Each Buy overload checks a limit for its kind of goods and
 * grants them. Only a completed purchase reaches EndEvent, which marks the shop button as bought,
 * takes the price from the LIFE lacrima, flags the sale as sold out and refreshes the shop text.
 * PlayDungeonAction and PlayBattleAction switch on the step ID and hand NextStep to another
 * manager as a completion callback; NextStep clears BehaviorWait and calls NextBehavior to run the
 * next behaviour. Several exits destroy the shared _cutUiObjectGroup, and CloseTutorial disposes
 * _disposables and closes the cut screen.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CALBETEC.UI;
using UniRx;
using COMDATA;
using static RestManager;
using LA;
using UnityObject = UnityEngine.Object;
using DungeonManager = DUNGEON.DungeonManager;

public partial class CutSceneManager : MonoBehaviour
{
    /// <summary>
    /// Buys an item. It only succeeds while the bag has room; the caller's game object must carry a
    /// CutShopButtonManager for EndEvent to charge.
    /// </summary>
    void Buy(GameObject game, ItemData itemData)
    {
        var uIINST = _bDUIManager.GetUIObject(EUIOBJ.SYSTEMMESSAGE).GetComponent<BDUISystemMessage>();
        // The bag is full once the count reaches itemSlot. For example, with itemSlot 10 and 10
        // items held, a warning pops up and the method returns before SetItem or EndEvent, so
        // nothing is charged.
        if (_saveData.itemDatas.Count >= _saveData.itemSlot)
        {
            Debug.Log("アイテム所持数限界");
            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(
            SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_REWARD_WARN_REWARDITEMMAX),
            ETEXTTYPE.WARNING, 2,
            new Vector3(0, 90, 0),
            true);
            return;
        }

        _saveData.SetItem(itemData);

        EndEvent(game);
    }
    /// <summary>
    /// Buys lacrima. The amount already held (0 if the ID is not owned) plus the amount bought must
    /// stay within CommonData.LacrimaMAX.
    /// </summary>
    void Buy(GameObject game, LacrimaData lacrimaData)
    {
        int index = _saveData.lacrimaDatas.FindIndex(ld => ld.eLACRIMAID == lacrimaData.eLACRIMAID);
        int NUMBER = 0;
        if (index != -1)
        {
            NUMBER = _saveData.lacrimaDatas[index].Number;
        }
        // If LacrimaMAX were 99, holding 95 and buying 10 gives 105, so this branch runs. It
        // overwrites Number on the passed lacrimaData and returns without granting it or calling
        // EndEvent.
        if ((NUMBER + lacrimaData.Number) > CommonData.LacrimaMAX)
        {
            Debug.Log("所持数限界");
            lacrimaData.Number = CommonData.LacrimaMAX;
            return;
        }
        // The lacrima is granted through the UI lacrima manager with an increment effect, and only
        // then is the purchase charged.
        _bDUIManager.GetUIObject(EUIOBJ.LACRIMA).GetComponent<BDUILacrimaManager>().GetLacrima(lacrimaData, EFFECTTYPE.INCREMENT);
        EndEvent(game);
    }
    /// <summary>
    /// Buys a magic for a character. With a full magic list, or when upgrade is set, the player
    /// chooses in the magic select screen; otherwise the magic goes straight into the current
    /// lacryma.
    /// </summary>
    void Buy(GameObject game, MAGIC.MagicSlotData magicData, CHAR.ECHARAID eCHARAID,bool upgrade = false)
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
        CHAR.CharaData charaData = null;
        // In MUGEN quests the character is found by the magic's own character ID; in every other
        // quest type the main character receives it.
        if (_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
            charaData = _saveData.charaDatas.Find(cd => cd.PlayerData.eCHARAID == magicData.eCHARAID);
        else
            charaData = _saveData.GetMainCharaData();

        // The single | evaluates both sides. Either a full slot list (Count equal to MagicSlotMax)
        // or an upgrade request sends the purchase to the select screen.
        if ((charaData.PlayerData.currentLacryma.MagicList.Count == CommonData.MagicSlotMax) | upgrade)
        {
            MAGICSELECT.MagicReward magicReward = new MAGICSELECT.MagicReward();
            magicReward.magicSlotData = magicData;

            // On this path the purchase is charged only when the select screen raises endEvent.
            // EndEvent_UI resets the shop sub screen that is switched on just below.
            UnityEvent endEvent = new UnityEvent();
            UnityEvent EndEvent_UI = new UnityEvent();
            endEvent.AddListener(() => EndEvent(game));
            EndEvent_UI.AddListener(() => SubScreenInitialize(false, ESCREENCUT.SHOP));
            SubScreenInitialize(true, ESCREENCUT.SHOP);
            MAGICSELECT.MagicSelectManager_In magicSelectManager_In = new MAGICSELECT.MagicSelectManager_In();
            // An upgrade opens the screen in ENHANCE mode; otherwise ADD mode lets the player
            // replace a slot in a full list.
            if (upgrade)
                magicSelectManager_In.eSELECTMAGICMODE = MAGICSELECT.ESELECTMAGICMODE.ENHANCE;
            else
                magicSelectManager_In.eSELECTMAGICMODE = MAGICSELECT.ESELECTMAGICMODE.ADD;
            // SEQ tells the select screen which character's deck to show.
            magicSelectManager_In.SEQ = charaData.SEQ;
            magicSelectManager_In.magicReward = magicReward;
            magicSelectManager_In.EndEvent = endEvent;
            magicSelectManager_In.EndEvent_UI = EndEvent_UI;
            SingletonMonoBehaviour<GameManager>.Ins.OpenSelectMagicScreen(magicSelectManager_In);
        }
        else
        {
            // The new magic gets a fresh UID from the character's player data and is flagged as
            // new before SetMagic stores it in the current lacryma.
            magicData.UID = charaData.PlayerData.GetMagicUid();
            magicData.NewFlg = true;
            SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().SetMagic(charaData.PlayerData.currentLacryma, magicData);

            var statusInstanceEx = _screenBDUI.GetComponent<BDUIManager>().GetBDUIStatusPrefabs();
            var statusInstance = statusInstanceEx[charaData.SEQ];
            // After the magic is added, the deck bonus status is recalculated for that character.
            SingletonMonoBehaviour<UtilityManager>.Ins.SetDeckBonusStatus(charaData);
            EndEvent(game);
        }
    }
    /// <summary>
    /// Buys an amulet. When the duplication check returns false, a warning pops up and the method
    /// returns before GetAmulet, so nothing is charged.
    /// </summary>
    void Buy(GameObject game,AMULET.EAMULETID eAMULETID)
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
        UnityEvent unityEvent = new UnityEvent();
        unityEvent.AddListener(() => EndEvent(game));
        if (!SingletonMonoBehaviour<AMULET.AmuletEffectManager>.Ins.CheckCurrentAmuletDuplication(eAMULETID))
        {
            Debug.Log("アミュレット重複");
            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(
            SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_SHOP_WARN_DUPLICATION_AMULET),
            ETEXTTYPE.WARNING, 2,
            new Vector3(0, 90, 0),
            true);
            return;
        }
        // Once the amulet is granted, its effects are applied, the shortcut UI is cleared and
        // rebuilt for the cut scene, and then the purchase is charged.
        SingletonMonoBehaviour<AMULET.AmuletEffectManager>.Ins.GetAmulet(eAMULETID);
        ApplayAmuletEffect();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        CutSceneShortCut();

        EndEvent(game);
    }

    /// <summary>
    /// Settles a completed purchase. obj must hold a CutShopButtonManager, whose
    /// CurrentSaleData.BUYC is the price.
    /// </summary>
    void EndEvent(GameObject obj)
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
        var manager = obj.GetComponent<CutShopButtonManager>();
        manager.BUY();
        LacrimaData lacrimaData = new LacrimaData();
        lacrimaData.eLACRIMAID = ELACRIMAID.LIFE;
        // The price is stored as a negative number with a DECREMENT effect. For example, BUYC 30
        // makes Number -30 on the LIFE lacrima.
        lacrimaData.Number = -manager.CurrentSaleData.BUYC;
        _bDUILacrimaManager.GetLacrima(lacrimaData, EFFECTTYPE.DECREMENT);
        // _selectSale is flagged SOLDOUT before ShopTextUpdate, so the refreshed shop text shows
        // it as sold.
        _selectSale.SOLDOUT = true;
        ShopTextUpdate();
    }

    //入力
    /// <summary>
    /// ダンジョン時のチュートリアルの動き
    /// </summary>
    void PlayDungeonAction(CUT.Tutorial_DUGEON tutorial_DUGEON)
    {
        // Every dungeon step first forces the option button off. Step IDs with no case here do
        // nothing, so BehaviorWait keeps its value.
        Debug.Log("==> Call Tutorial PlayDungeonAction :" + tutorial_DUGEON.STEP_ID);

        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);

        switch (tutorial_DUGEON.STEP_ID)
        {
            case CUT.ETUTORIALSTEP.STEP01:
                Step01();
                break;
            case CUT.ETUTORIALSTEP.STEP02:
                // STEP02 and STEP19 both go through the book (rest) screen with different cut
                // pairs. Here TUTORIAL_01 is shown inside the rest screen and TUTORIAL_03 opens
                // when it ends.
                TutorialOpenRest(CUT.ECUTID.TUTORIAL_01, CUT.ECUTID.TUTORIAL_03);
                break;
            case CUT.ETUTORIALSTEP.STEP03:
                Step03();
                break;
            case CUT.ETUTORIALSTEP.STEP04:
                Step04();
                break;
            case CUT.ETUTORIALSTEP.STEP05:
                Step05();
                break;
            //宝箱
            case CUT.ETUTORIALSTEP.STEP06:
                // STEP06 to STEP08 pass indices 0, 1 and 2 to the reward manager, one per guided
                // action, each advancing with NextStep.
                SingletonMonoBehaviour<RewardManager>.Ins.TutorialAccessControlEnable(0, () => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP07:
                SingletonMonoBehaviour<RewardManager>.Ins.TutorialAccessControlEnable(1, () => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP08:
                SingletonMonoBehaviour<RewardManager>.Ins.TutorialAccessControlEnable(2, () => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP09:
                // STEP09 and STEP18 end the tutorial session and queue the next story cut, which
                // opens after the dungeon action finishes.
                SetEndEventTutorialTerminate(CUT.ECUTID.TUTORIAL_06);
                break;
            case CUT.ETUTORIALSTEP.STEP10:
                //アイテム
                SingletonMonoBehaviour<DungeonManager>.Ins.Tutorial_OpenItemBag(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP11:
                SingletonMonoBehaviour<BDUIItemManager>.Ins.TutorialSelectItem(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP12:
                SingletonMonoBehaviour<BDUIItemManager>.Ins.STutorialelectChara(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP13:
                SingletonMonoBehaviour<BDUIItemManager>.Ins.TutorialCloseBag(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP14:
                // Unlike the terminate steps, STEP14 keeps the tutorial running: it queues the cut
                // and releases the wait without calling NextBehavior.
                SetEndEventTutorialNextStep(CUT.ECUTID.TUTORIAL_07);
                break;
            //誘いの手
            case CUT.ETUTORIALSTEP.STEP15:
                // STEP15 reuses Step05, which hands control back to normal dungeon play and closes
                // the tutorial.
                Step05();
                break;
            //EM1
            case CUT.ETUTORIALSTEP.STEP16:
                Step16();
                break;
            //EM2
            case CUT.ETUTORIALSTEP.STEP17:
                SingletonMonoBehaviour<RewardManager>.Ins.TutorialSelectItem(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP18:
                SetEndEventTutorialTerminate(CUT.ECUTID.TUTORIAL_11);
                break;
            //EM3
            case CUT.ETUTORIALSTEP.STEP19:
                TutorialOpenRest(CUT.ECUTID.TUTORIAL_12, CUT.ECUTID.TUTORIAL_09);
                break;
            case CUT.ETUTORIALSTEP.STEP20:
                Tutorial_SetBookClose();
                break;
        }
    }

    /// <summary>
    /// バトル時のチュートリアルの動き
    /// </summary>
    void PlayBattleAction(CUT.Tutorial_BATTLE tutorial_BATTLE)
    {
        // Every battle step clears the shortcut UI and forces the option button off before
        // dispatching. Most cases pass NextStep as the battle manager's completion callback.
        Debug.Log("==> Call Tutorial PlayBattleAction :" + tutorial_BATTLE.STEP_ID);

        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);

        switch (tutorial_BATTLE.STEP_ID)
        {
            case CUT.ETUTORIALSTEP.STEP01:
                //コマンド技
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.TOP);
                break;
            case CUT.ETUTORIALSTEP.STEP02:
                //コマンド技
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.RIGHT);
                break;
            case CUT.ETUTORIALSTEP.STEP03:
                //コマンド技
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.BOTTOM);
                break;
            case CUT.ETUTORIALSTEP.STEP04:
                // Action steps also pass PreAction, which hides the spotlight and turns the
                // cinematic overlay off before the action plays out.
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_Action(() => PreAction() ,() => NextStep());
                break;            
            case CUT.ETUTORIALSTEP.STEP05:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_Navi_A(() => NextStep());
                break;            
            //この後に属性強化
            case CUT.ETUTORIALSTEP.STEP06:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battale_Navi_Close_Only(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP07:
                //コマンド技
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.TOP);
                break;
            case CUT.ETUTORIALSTEP.STEP08:
                //コマンド技
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.RIGHT);
                break;
            case CUT.ETUTORIALSTEP.STEP09:
                //コマンド技
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.BOTTOM);
                break;
            //コマンド技
            case CUT.ETUTORIALSTEP.STEP10:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_Action(() => PreAction(), () => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP11:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_Navi_B(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP11_1:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battale_Select(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP12:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battale_Navi_Close(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP13:
                SingletonMonoBehaviour<BattleManager>.Ins.Battle_Magic_Descripton(() => NextStep(), COMMANDID.TOP);
                break;
            case CUT.ETUTORIALSTEP.STEP14:
                //以下のルート
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.TOP);
                break;
            case CUT.ETUTORIALSTEP.STEP15:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.LEFT);
                break;
            case CUT.ETUTORIALSTEP.STEP16:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_Action(() => PreAction(), () => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP17:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.BOTTOM);
                break;
            case CUT.ETUTORIALSTEP.STEP18:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.RIGHT);
                break;
            case CUT.ETUTORIALSTEP.STEP19:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.TOP);
                break;
            case CUT.ETUTORIALSTEP.STEP20:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_Action(() => PreAction(), () => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP21:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Enemy_Select(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP21_1:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.TOP);
                break;
            case CUT.ETUTORIALSTEP.STEP21_2:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.RIGHT);
                break;
            case CUT.ETUTORIALSTEP.STEP21_3:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.BOTTOM);
                break;
            case CUT.ETUTORIALSTEP.STEP21_4:
                // Deck control is applied before the action so the action step runs with the
                // adjusted deck.
                SingletonMonoBehaviour<BattleManager>.Ins.Battle_Tutorial_DeckContorol();
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_Action(() => PreAction(), () => NextStep());
                break;
            //デッキ変更
            case CUT.ETUTORIALSTEP.STEP22:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_Navi_B(() => NextStep());
                break;
            //フリーバトル指示     
            case CUT.ETUTORIALSTEP.STEP23:
                // Free battle gets no completion callback. The gradient is set on the first status
                // prefab (index 0), and BehaviorWait is cleared directly so the behaviour sequence
                // is not held.
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_FreeBattle();
                _bDUIManager.GetBDUIStatusPrefabs()[0].GetComponent<BDUIStatusManager>().SetGradient();
                BehaviorWait = false;
                break;
            //ボス
            case CUT.ETUTORIALSTEP.STEP24:
                // The reload UI is shown before the player is guided to pick the boss as target.
                SingletonMonoBehaviour<BattleManager>.Ins.ShowReload();
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battale_Select_Enemy(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP25:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battale_Navi_Close(() => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP26:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.TOP);
                break;
            case CUT.ETUTORIALSTEP.STEP27:
                //再行動
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_Reload(() => PreAction(), () => NextStep());
                break;
            case CUT.ETUTORIALSTEP.STEP28:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.TOP);
                break;
            case CUT.ETUTORIALSTEP.STEP29:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.RIGHT);
                break;
            case CUT.ETUTORIALSTEP.STEP30:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_CardSelect(() => NextStep(), COMMANDID.BOTTOM);
                break;
            //ここで攻撃
            case CUT.ETUTORIALSTEP.STEP31:
                SingletonMonoBehaviour<BattleManager>.Ins.Tutorial_Battle_Action(() => PreAction(), () => NextStep());
                break;
        }
    }

    /// <summary>
    /// Shared pre-action callback for battle steps: it removes spotlight 0 and the cinematic bars
    /// so the battle animation is not covered.
    /// </summary>
    void PreAction()
    {
        HideSpot(0);
        SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(false);
    }
    /// <summary>
    /// ダンジョン前→探索ボタン
    /// </summary>
    void Step01()
    {
        Debug.Log("==> Call Tutorial PlayDungeonAction Step01");
        SingletonMonoBehaviour<DungeonManager>.Ins.SetTutorialActionEndEvent(() => Step01_End());
        SingletonMonoBehaviour<DungeonManager>.Ins.Tutorial_Step01();
    }
    /// <summary>
    /// Completes the dungeon tutorial step, turns main/sub screen control off and advances the
    /// sequence.
    /// </summary>
    void Step01_End()
    {
        SingletonMonoBehaviour<DungeonManager>.Ins.Tutorial_Step01_End();

        Debug.Log("==> Call Tutorial PlayDungeonAction Step01 End");

        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Main_Sub(false);

        NextStep();
    }

    /// <summary>
    /// Returns null when the object is null or has no ButtonIndicatorController.
    /// </summary>
    ButtonIndicatorController GetButtonIndicatorController(GameObject @object) => @object?.GetComponent<ButtonIndicatorController>();

    /// <summary>
    /// 一定の場面で書を開けて
    /// 書を開けたあとに閉める
    /// </summary>
    void TutorialOpenRest(CUT.ECUTID REST_CUTID, CUT.ECUTID NEXT_CUTID)
    {
        Debug.Log("==> Call TutorialOpenRest");
        var spot = SingletonMonoBehaviour<UtilityManager>.Ins.GetSpotObj(0);

        // The spot image must take raycasts, or the player's click would pass through it to the UI
        // below.
        spot.GetComponent<Image>().raycastTarget = true;
        GetButtonIndicatorController(spot).SetAction(_systemVariableMaster.tutorialVariable.BookMenuButton);
        GetButtonIndicatorController(spot).SetCallback(() => TutorialOpenRestEnd(REST_CUTID, NEXT_CUTID));

        GetButton(spot).RemoveAllAndAddListener(() => TutorialOpenRestEnd(REST_CUTID, NEXT_CUTID));
    }
    /// <summary>
    /// Opens the rest (book) screen in edit mode over the dungeon. REST_CUTID plays inside it, and
    /// when the rest screen raises its end event, the NEXT_CUTID tutorial cut opens.
    /// </summary>
    void TutorialOpenRestEnd(CUT.ECUTID REST_CUTID, CUT.ECUTID NEXT_CUTID)
    {
        Debug.Log("==> Call TutorialOpenRestEnd");
        //終わったら、カットを読み込む
        UnityEvent EndEvent = new UnityEvent();
        EndEvent.AddListener(() => SingletonMonoBehaviour<GameManager>.Ins.OpenTutorialCutScreen(NEXT_CUTID));
        RestViewData restViewData = new RestViewData();
        SaveData saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        restViewData.CharaDatas = saveData.charaDatas;
        restViewData.ViewMode = EVIEW_MODE.EDITMODE;
        restViewData.PARENTSCREEN = COMDATA.ESCREEN.DUGEON;
        // EndEvent_UI is handed over with no listeners, so the rest screen's UI end event does
        // nothing extra here.
        UnityEvent EndEvent_UI = new UnityEvent();
        restViewData.EndEvent = EndEvent;
        restViewData.EndEvent_UI = EndEvent_UI;
        restViewData.TUTORIAL_CUTID = REST_CUTID;

        // The spotlight, the cut UI group and the cinematic overlay are removed before the rest
        // screen opens so none of them stays on top of it.
        HideSpot(0);

        if (_cutUiObjectGroup != null)
            UnityObject.Destroy(_cutUiObjectGroup);

        SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(false);

        SingletonMonoBehaviour<GameManager>.Ins.OpenRestScreen(restViewData);
    }
    /// <summary>
    /// 書の開いた結果を秘める
    /// </summary>
    void Step03()
    {
        Debug.Log("==> Call Tutorial PlayDungeonAction Step03");
        UnityEvent EndEvent = new UnityEvent();
        EndEvent.AddListener(() => Step03_End());
        SingletonMonoBehaviour<RestManager>.Ins.Tutorial_Step03(EndEvent);
    }
    /// <summary>
    /// Completes step 3: turns main/sub screen control off and advances to the next behaviour.
    /// </summary>
    void Step03_End()
    {
        Debug.Log("==> Call Tutorial PlayDungeonAction Step03 End");
        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Main_Sub(false);
        
        NextStep();
    }
    /// <summary>
    /// Bookを閉める
    /// </summary>
    void Tutorial_SetBookClose()
    {
        Debug.Log("==> Call SetBookClose");
        SingletonMonoBehaviour<RestManager>.Ins.Tutorial_SetBookClose(() => Step04_End());
    }

    /// <summary>
    /// 最後の盤面を移動して床のパネルを欠ける
    /// </summary>
    void Step04()
    {
        Debug.Log("==> Call Tutorial PlayDungeonAction Step04");
        SingletonMonoBehaviour<RestManager>.Ins.Tutorial_Step04(() => Step04_End());
    }
    /// <summary>
    /// チュートリアル終了
    /// </summary>
    void Step04_End()
    {
        Debug.Log("==> Call Tutorial PlayDungeonAction Step04 End");
        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Main_Sub(false);
        SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(false);

        HideSpot(0);

        if (_cutUiObjectGroup != null)
            UnityObject.Destroy(_cutUiObjectGroup);

        CloseTutorial();
    }
    #region ダンジョン進行
    /// <summary>
    /// 通常ダンジョンのスタート
    /// </summary>
    void Step05()
    {
        Debug.Log("==> Call Tutorial PlayDungeonAction Step05");
        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Main_Sub(true);
        SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(false);

        var screenDungeon = SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon();
        GetCanvasGroup(screenDungeon).interactable = true;
        GetCanvasGroup(screenDungeon).blocksRaycasts = true;

        if (_cutUiObjectGroup != null)
            UnityObject.Destroy(_cutUiObjectGroup);

        // Room navigation is set up before CloseTutorial closes the cut screen.
        SingletonMonoBehaviour<DungeonManager>.Ins.SetCurrentRoomNavigate();
        CloseTutorial();

        // Forced off again after CloseTutorial, so the option button stays hidden once the cut
        // screen has closed.
        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(false);
    }
    #endregion
    #region チュートリアル共通文
    /// <summary>
    /// ストーリーに切り替え
    /// </summary>
    void SetEndEventTutorialTerminate(CUT.ECUTID eCUTID)
    {
        Debug.Log("==> Call Tutorial PlayDungeonAction Step09");
        SingletonMonoBehaviour<DungeonManager>.Ins.SetTutorialActionEndEvent(() => SingletonMonoBehaviour<GameManager>.Ins.OpenTutorialCutScreen(eCUTID));
        TerminateTutorial();
    }
    #endregion
    #region

    /// <summary>
    /// Advances the tutorial: clears the wait flag and then calls NextBehavior to run the next
    /// behaviour.
    /// </summary>
    void NextStep()
    {
        Debug.Log("==> Call Tutorial NextStep");
        BehaviorWait = false;
        NextBehavior();
    }

    /// <summary>
    /// Enters tutorial mode: hides both black panels, stops auto save, disables main/sub screen
    /// control and turns the cinematic overlay on. _cutUiObjectGroup must exist here, since it is
    /// moved under the tutorial canvas without a null check.
    /// </summary>
    void InitTutorial()
    {
        _halfBlackPanel.SetActive(false);
        _blackPanel.SetActive(false);

        SingletonMonoBehaviour<GameManager>.Ins.SwitchAutoSaveStop(true);
        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Main_Sub(false);
        _cutUiObjectGroup.transform.SetParent(SingletonMonoBehaviour<GameManager>.Ins.GetTutorialCanvas().transform);
        SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.InitTutorialMode();
        SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(true);
    }
    /// <summary>
    /// Disposes every entry in _disposables (the list itself is not cleared here), then closes the
    /// cut screen with no callback and no BGM change.
    /// </summary>
    void CloseTutorial()
    {
        Debug.Log("==> Call TerminateTutorial");

        //状態リセットとカットのクローズ
        foreach (var disposable in _disposables)
            disposable.Dispose();

        SingletonMonoBehaviour<GameManager>.Ins.CloseCutScreen(null, false, AUDIO.EBGM.NONE);
    }
    #endregion
    /// <summary>
    /// Registers opening eCUTID as the dungeon manager's tutorial end action and releases
    /// BehaviorWait, but does not call NextBehavior, so the sequence waits for another trigger.
    /// </summary>
    void SetEndEventTutorialNextStep(CUT.ECUTID eCUTID)
    {
        Debug.Log("==> Call Tutorial PlayDungeonAction Step01");
        SingletonMonoBehaviour<DungeonManager>.Ins.SetTutorialActionEndEvent(() => SingletonMonoBehaviour<GameManager>.Ins.OpenTutorialCutScreen(eCUTID));
        BehaviorWait = false;
    }

    /// <summary>
    /// Same pattern as Step01: Step16_End is registered as the dungeon manager's end event before
    /// its tutorial step starts.
    /// </summary>
    void Step16()
    {
        Debug.Log("==> Call Tutorial PlayDungeonAction Step16");
        SingletonMonoBehaviour<DungeonManager>.Ins.SetTutorialActionEndEvent(() => Step16_End());
        SingletonMonoBehaviour<DungeonManager>.Ins.Tutorial_Step16();
    }

    /// <summary>
    /// Completes the dungeon's step 16, turns main/sub screen control off and advances to the next
    /// behaviour.
    /// </summary>
    void Step16_End()
    {
        SingletonMonoBehaviour<DungeonManager>.Ins.Tutorial_Step16_End();

        Debug.Log("==> Call Tutorial PlayDungeonAction Step16 End");

        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Main_Sub(false);

        NextStep();
    }
}
