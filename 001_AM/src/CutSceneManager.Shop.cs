/*
 * Runs the shop stop of a cut scene, along with two coroutine helpers that pace animation triggers
 * and hand control over to a battle. ShopOpen builds one SaleData-backed button for each item,
 * lacrima, amulet and magic offered by a ShopData. It prices each one through the amulet effect
 * manager and, for entries on sale, a discount, then places them in six slots. Selecting or
 * hovering a button goes to TouchShop, and pointer down goes to onTouchBuy. TouchShop records the
 * highlighted entry in _selectSale, which TouchBuy, OpenBDUINavigate and SetDescription later
 * read, so a selection has to exist before buying or opening navigation. All entries live in
 * _buttonCutSceneShops, and later passes walk it in creation order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CHAR;
using CINEMA;
using CUT;
using static SaveData;
using LA;
using AUDIO;
using ITEM;
using AMULET;
using UniRx;
using CALBETEC.UI;
using CALBETEC;
using UnityEngine.EventSystems;
using System.Linq;
using DBOARD;
using NAVI;
using System;
using UnityEngine.SceneManagement;
using Cysharp.Threading.Tasks;
using QUEST;
using UnityEngine.Events;
using MAGIC;
using static QUEST.RewardMagicDiff;

public partial class CutSceneManager : MonoBehaviour
{

    /// <summary>
    /// Fires an animation trigger and waits about the length of the resulting state before moving
    /// to the next behavior, with BehaviorWait held true for the whole wait. Triggers containing
    /// "ready" wait only 0.01 s. For example, a 1.0 s state fired by "c_jump" waits 1.2 s, and then
    /// NextBehavior runs.
    /// </summary>
    public IEnumerator  WaitAnimeSkip(GameObject animeobj, string trigger)
    {
        BehaviorWait = true;
        Debug.Log("WaitAnimeSkip : " + trigger);
        // Clearing pending triggers first keeps an older, unconsumed trigger from firing alongside
        // this one.
        ResetTriggers(animeobj.GetComponent<Animator>());
        animeobj.GetComponent<Animator>().SetTrigger(trigger);
        var animator = animeobj.GetComponent<Animator>();
        // Advancing the animator by zero time makes it process the new trigger now, so the state
        // info read next reflects the trigger rather than the previous frame.
        animator.Update(0f);
        var stateInfo = animator.GetCurrentAnimatorStateInfo(0);

        float extraWait = 0f;

        if (trigger == "c_jump" || trigger == "c_away")
        {
            extraWait = 0.2f;
        }
        if (!trigger.Contains("ready"))
        {
            yield return new WaitForSeconds(stateInfo.length + extraWait);

        }
        else
        {
            yield return new WaitForSeconds(0.01f);
        }

        BehaviorWait = false;
        NextBehavior();
    }

    /// <summary>
    /// After waitTime seconds, configures the pending battle stored in the save data and switches
    /// the screen from the cut scene to that battle.
    /// </summary>
    private IEnumerator WaitAndDeactivate(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        BattleManager_In battleManager_In = _saveData.tmpBattleData.battleManager_In;

        battleManager_In.ResumeFlg = true;
        // Fresh UnityEvents replace any earlier ones, so listeners from a previous hand-off are
        // dropped and a win or loss reaches only BattleWinEnd or BattleLoseEnd.
        battleManager_In.WinEvent = new UnityEvent();
        battleManager_In.WinEvent.AddListener(() => BattleWinEnd());
        battleManager_In.LoseEvent = new UnityEvent();
        battleManager_In.LoseEvent.AddListener(() => BattleLoseEnd());
        battleManager_In.WakeUpObject = this.gameObject;

        _battleCamera.ReSetCamera();
        SingletonMonoBehaviour<CinematicUiManager>.Ins.SetChinematic(false);
        _cutSceneManager_In.ResumeFlg = false;

        SingletonMonoBehaviour<GameManager>.Ins.OpenBattleScreen(battleManager_In);

        // The dungeon screen may be absent, so it is hidden only when it is found.
        var dungeon_s = _gameManager.GetScreenDungeon();
        if (dungeon_s != null)
        {
            dungeon_s.SetActive(false);
        }


        _screenBDUI.SetActive(true);
        _cutUiObjectGroup.SetActive(false);
        _loadPanel.SetActive(false);
        // Deactivating this object comes last because Unity stops coroutines on an inactive
        // object, so any step after it would not run.
        gameObject.SetActive(false);
    }



    /// <summary>
    /// Builds the shop screen from shopData. Entries are created in the order items, lacrima,
    /// amulets, magics, and that order decides which of the six slots each button gets in
    /// SaleAlignment and where it sits in the navigation grid.
    /// </summary>
    void ShopOpen(ShopData shopData)
    {

        _bDUIMenu = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.MENU);
        _bDUINavigate = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.NAVI);

        // Rebinds the navigation open button so that pressing it during the shop calls
        // OpenBDUINavigate, replacing any earlier listener.
        _bDUINavigate.GetComponent<BDUINavigateManager>().GetOpenNaviButtonObject()
            .GetButton()
            .RemoveAllAndAddListener(() => OpenBDUINavigate());


        // A new shop text panel is instantiated under the cut UI group on each call.
        _shopText = GameObject.Instantiate(_shopTextPrefab);
        _shopText.transform.SetParent(_cutUiObjectGroup.transform);

        _bDUILacrimaManager = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LACRIMA).GetComponent<BDUILacrimaManager>();



        SetItem(shopData);
        SetLacrima(shopData);
        SetAmulet(shopData);
        SetMagic(shopData);


        SaleAlignment();


        // Both selection and pointer hover go to TouchShop, so _selectSale follows whatever is
        // highlighted, while pointer down buys through onTouchBuy.
        _buttonCutSceneShops.ForEach(sb =>
        {
            var button = sb.GetComponent<CustomButton>();
            button.RemoveAllAndAddListenerOnSelect(() => TouchShop(sb));

            var eventTrigger = sb.AddComponent<EventTrigger>();
            eventTrigger.AddPointerEnterListener(eventData => TouchShop(sb));
            eventTrigger.AddPointerDownListener(_ => onTouchBuy());
        });

        // Lays navigation out in rows of three with wrap-around, which fits the six slot anchors
        // as two rows.
        _buttonCutSceneShops.Select(obj => obj.GetButton()).ToList().
            SetGridNavigationSideToSide(3, SelectableUtility.SelectionWrapMode.Repeat);


        SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(ESE.SELECT);

        // This needs at least one entry, since it selects index 0 to give the first button the
        // initial focus.
        _buttonCutSceneShops[0].GetComponent<Button>().Select();

        // Shortage marks are applied last, once every entry has its final BUYC.
        ShopTextUpdate();
    }
    /// <summary>
    /// Switches from the shop to navigation mode over the amulet objects, passing slot through
    /// unchanged with -1 as the default. Shop buttons are locked first, and CloseNavigate unlocks
    /// them, whether navigation ends through its EndEvent or is skipped because there are no
    /// amulets.
    /// </summary>
    public void OpenBDUINavigate(int slot = -1)
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.OK);
        var naviMIn = new BDUINavigateManager_In();

        naviMIn.EndEvent = new UnityEvent();
        naviMIn.NaviObjects = new List<GameObject>();

        naviMIn.AccseceUIOBJs = _accseceDetailScreenUIOBJs;


        foreach (var shopButton in _buttonCutSceneShops)
        {
            shopButton.GetCanvasGroup().interactable = false;
            shopButton.GetCanvasGroup().blocksRaycasts = false;
        }

        naviMIn.EndEvent.AddListener(() => CloseNavigate());
        naviMIn.EventSystemTarget = EventSystem.current.currentSelectedGameObject;
        naviMIn.slot = slot;


        // Keeps the selected shop entry so that CloseNavigate can return focus to it. This reads
        // _selectSale.Obj, so TouchShop must have run before.
        _escapeNaviTarget = _selectSale.Obj;


        SingletonMonoBehaviour<BUICommandManager>.Ins.GetCommandMagics();

        List<GameObject> amulets =
            SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.AMULET).GetComponent<BDUIAmuletManager>().GetAmuletObjects();



        // Only amulet objects become navigation targets.
        naviMIn.NaviObjects.AddRange(amulets);

        // With no amulets there is nothing to navigate, so the previous selection is restored and
        // the shop is reopened at once.
        if (naviMIn.NaviObjects.Count == 0)
        {
            EventSystem.current.SetSelectedGameObject(naviMIn.EventSystemTarget);
            CloseNavigate();
            return;
        }

        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointerMain();

        CutScreenControl(false, ShopAccseceUIOBJs);

        _bDUINavigate.GetCanvasGroup().interactable = true;
        _bDUiItem.SetActive(false);
        _bDUIMenu.SetActive(false);

        SingletonMonoBehaviour<BDUIAmuletManager>.Ins.SetTouchAmulet();

        SingletonMonoBehaviour<BDUINavigateManager>.Ins.OpenNavigateMode(naviMIn);

    }


    /// <summary>
    /// Undoes OpenBDUINavigate. It puts the amulets back into navigate state, makes the shop
    /// buttons clickable, shows the item and menu UI, removes the description board and rebinds the
    /// open button to OpenBDUINavigate.
    /// </summary>
    private void CloseNavigate()
    {
        SingletonMonoBehaviour<BDUIAmuletManager>.Ins.SetNavigate();

        foreach (var shopButton in _buttonCutSceneShops)
        {
            shopButton.GetCanvasGroup().interactable = true;
            shopButton.GetCanvasGroup().blocksRaycasts = true;
        }

        CutSceneShortCut();

        _bDUiItem.SetActive(true);
        _bDUIMenu.SetActive(true);

        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();


        _bDUINavigate.GetComponent<BDUINavigateManager>().GetOpenNaviButtonObject()
            .GetButton()
            .RemoveAllAndAddListener(() => OpenBDUINavigate());

        SingletonMonoBehaviour<OptionButtonManager>.Ins.
                    ForceSwitchOptionButton(false);

        // Focus goes back to the entry that was selected when navigation opened.
        EventSystem.current.SetSelectedGameObject(_escapeNaviTarget);
    }

    /// <summary>
    /// Creates one button for each shop item. ORG_BUYC keeps the master price so that
    /// ApplayAmuletEffect can recompute from it later. BUYC is the amulet-adjusted price, cut to a
    /// quarter when the entry is on sale.
    /// </summary>
    private void SetItem(ShopData shopData)


    {
        shopData.ITEMIDs.ForEach(it =>
        {

            var data = new SaleData();
            data.Obj = Instantiate(_buttonCutSceneShop);
            data.TYPE = ESHOPLIST.ITEM;
            data.ID = (int)it.ID;
            data.SOLDOUT = it.SOLDOUT;
            data.SHOPPOS = it.SHOPPOS;
            data.Item = _itemMaster.Items.Find(id => id.ID == it.ID);
            data.Icon = data.Item.ITEMICON;
            data.shopData = shopData;
            data.ORG_BUYC = data.Item.BUYC;

            var arg = new AmuletEffect_return();
            arg.eFFECTTIMING = AMULET.EEFFECT_TIMING.DUNGEON_SHOP_EVENT;
            arg.GetNum = data.Item.BUYC;

            // The amulet effect manager receives the base price with the dungeon shop timing, and
            // its result is added to the new entry's BUYC.
            data.BUYC += SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffect_return(arg);

            if (it.SALE)
            {
                // 1 - 0.75 leaves 25 percent of the price, rounded up, so a price of 30 becomes
                // ceil(7.5) = 8.
                data.BUYC = Mathf.CeilToInt(data.BUYC * (1f - 0.75f));
                data.SaleFlg = true;
            }

            data.name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, it.ID.ToString());

            data.Description = SingletonMonoBehaviour<UtilityManager>.Ins.MakeItemDesc(it.ID);

            data.Effect_Sub = SingletonMonoBehaviour<UtilityManager>.Ins.MakeDescriptionSubItem(it.ID);

            // Battle-only items get an extra note line appended to their description.
            if (data.Item.eITEMTYPE == ITEM.EITEMTYPE.BATTLE_ONLY)
            {
                data.Description += "\n" +
                    SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ITEM_NOTE);
            }

                data.Obj.GetComponent<CutShopButtonManager>().Initialize(data);

            data.Obj.GetButton().RemoveAllAndAddListener(() => { onTouchShop(data.Obj); });
            _buttonCutSceneShops.Add(data.Obj);
        });
    }

    /// <summary>
    /// Recomputes every listed price from ORG_BUYC rather than from the current BUYC, so calling it
    /// repeatedly does not stack amulet effects.
    /// </summary>
    public void ApplayAmuletEffect()
    {
        var i = 0;

        foreach (var button in _buttonCutSceneShops)
        {

            var sd = button.GetComponent<CutShopButtonManager>().CurrentSaleData;
            var initialBUYC = sd.BUYC;

            var arg = new AmuletEffect_return();
            arg.eFFECTTIMING = AMULET.EEFFECT_TIMING.DUNGEON_SHOP_EVENT;
            // Matches SetAmulet: in MUGEN quests, amulet prices are scaled by the shop correction
            // factor before the amulet effect is applied.
            if (sd.TYPE == ESHOPLIST.AMULET && _saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
            {
                arg.GetNum = sd.ORG_BUYC * _systemVariableMaster.mUGENPrm.shopPrm.AMULET_PRICE_CORRECTION_FACTOR;
            }
            else
            {
                arg.GetNum = sd.ORG_BUYC;
            }

            // Unlike the setup methods, the result replaces BUYC instead of being added to it.
            sd.BUYC = SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffect_return(arg);

            // Magic on sale is discounted from its base price and ignores amulet effects, as in
            // SetMagic. All other types are discounted from the amulet-adjusted price.
            if (sd.SaleFlg)
            {
                sd.BUYC = Mathf.CeilToInt((sd.TYPE == ESHOPLIST.MAGIC ? sd.ORG_BUYC : sd.BUYC) * (1f - 0.75f));
            }

            // The button receives both the old and the new price.
            button.GetComponent<CutShopButtonManager>().UpdateBUYC(initialBUYC, sd.BUYC);

            i++;
        }
    }

    /// <summary>
    /// Follows the same flow as SetItem for amulets, with extra price scaling in MUGEN quests. For
    /// example, a base of 100 with a factor of 2 sends 200 to the amulet effect.
    /// </summary>
    private void SetAmulet(ShopData shopData)
    {
        shopData.AMULETIDs.ForEach(it =>
        {
            var data = new SaleData();
            data.Obj = Instantiate(_buttonCutSceneShop);
            data.TYPE = ESHOPLIST.AMULET;
            data.ID = (int)it.ID;
            data.SOLDOUT = it.SOLDOUT;
            data.SHOPPOS = it.SHOPPOS;
            data.Amulet = _amuletMaster.Amulets.Find(id => id.ID == it.ID);
            data.Icon = data.Amulet.ICON;
            data.shopData = shopData;
            data.ORG_BUYC = data.Amulet.BUYC;

            var arg = new AmuletEffect_return();
            arg.eFFECTTIMING = AMULET.EEFFECT_TIMING.DUNGEON_SHOP_EVENT;

            if (_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
            {
                arg.GetNum = data.Amulet.BUYC * _systemVariableMaster.mUGENPrm.shopPrm.AMULET_PRICE_CORRECTION_FACTOR;
            }
            else
            {
                arg.GetNum = data.Amulet.BUYC;
            }

            data.BUYC += SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffect_return(arg);


            if (it.SALE)
            {
                data.BUYC = Mathf.CeilToInt(data.BUYC * (1f - 0.75f));
                data.SaleFlg = true;
            }

            data.name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, it.ID.ToString());
            data.Description = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(data.Amulet);
            data.Obj.GetComponent<CutShopButtonManager>().Initialize(data);

            data.Obj.GetButton().RemoveAllAndAddListener(() => { onTouchShop(data.Obj); });
            _buttonCutSceneShops.Add(data.Obj);

        });
    }

    /// <summary>
    /// Creates lacrima entries, which carry a quantity Num. ORG_BUYC is the unit price times the
    /// listed Num, while the shown price uses the quantity returned by CheckGetLaclimaNum. Lacrima
    /// entries get no sale discount.
    /// </summary>
    private void SetLacrima(ShopData shopData)
    {
        shopData.LACRIMAIDs.ForEach(it =>
        {

            var data = new SaleData();
            data.Obj = Instantiate(_buttonCutSceneShop);
            data.TYPE = ESHOPLIST.LACRIMA;
            data.ID = (int)it.ID;
            data.SOLDOUT = it.SOLDOUT;
            data.SHOPPOS = it.SHOPPOS;
            data.Lacrima = _lacrimaMaster.Lacrimas.Find(id => id.ID == it.ID);
            data.Num = it.Num;
            data.Icon = data.Lacrima.ICON;
            // For example, a unit price of 10 and Num 3 give ORG_BUYC 30. If the check then
            // returns 4, the amulet effect receives 40.
            data.ORG_BUYC = data.Lacrima.BUYC * data.Num;

            var lacrimaData = new LacrimaData();
            lacrimaData.eLACRIMAID = data.Lacrima.ID;
            lacrimaData.Number = data.Num;
            // Num is overwritten with the checked quantity, and that is the value TouchBuy later
            // passes to Buy.
            data.Num = SingletonMonoBehaviour<UtilityManager>.Ins.CheckGetLaclimaNum(lacrimaData);

            data.shopData = shopData;

            var arg = new AmuletEffect_return();
            arg.eFFECTTIMING = AMULET.EEFFECT_TIMING.DUNGEON_SHOP_EVENT;
            arg.GetNum = data.Lacrima.BUYC * data.Num;

            data.BUYC += SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffect_return(arg);

            data.name = data.Lacrima.NAME;
            data.Description = data.Lacrima.DESCRIPTION;
            data.Obj.GetComponent<CutShopButtonManager>().Initialize(data);

            data.Obj.GetButton().RemoveAllAndAddListener(() => { onTouchShop(data.Obj); });
            _buttonCutSceneShops.Add(data.Obj);
        });
    }

    /// <summary>
    /// Rolls one magic for each shop magic slot, then turns the rolls into entries. It uses the
    /// reward adjustment of the current room type when the quest lists that room type, and
    /// otherwise a default RewardMagicDiff.
    /// </summary>
    private void SetMagic(ShopData shopData)
    {
        var roomType = _saveData.currentDungeon.QuestDetails.eROOMTYPEs.Find(er => er.eROOMTYPE == _saveData.currentDungeon.CURRENT_ROOMTYPE);
        RewardMagicDiff rewardMagicDiff;
        if (roomType != null)
        {
            rewardMagicDiff = roomType.rewardMagicDiff;
        }
        else
        {
            rewardMagicDiff = new RewardMagicDiff();
        }

        var magicSlotDatas = new List<MagicSlotData>();

        // Each rolled magic ID is added to excepts and passed to the next roll, so later slots are
        // checked against the magics already picked.
        var excepts = new List<EMAGICID>();

        var slotData = new MagicSlotData();

        var saleSlot = -1;
        var slotCount = 0;

        foreach (var shopMagic in shopData.eMAGICIDs)
        {

            CHAR.CharaData charaDataTmp = null;


            // In MUGEN quests each slot rolls for a randomly chosen party member; otherwise every
            // slot uses the main character.
            if (_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
            {

                var idx = CALBETECRandom.Range(0,_saveData.charaDatas.Count);
                charaDataTmp = _saveData.charaDatas[idx];
            }
            else
            {
                charaDataTmp = _saveData.GetMainCharaData();

            }

            slotData = SingletonMonoBehaviour<UtilityManager>.Ins.
                     CheckMagicList(charaDataTmp,
                     _saveData.currentDungeon.qUESTID,
                     rewardMagicDiff,
                     excepts,
                     _saveData.tmpQuestData.Difficulty);

            
            // The owning character is stored on the slot so that TouchShop can find that character
            // for its grade and ownership checks.
            slotData.eCHARAID = charaDataTmp.PlayerData.eCHARAID;
            excepts.Add(slotData.EMAGICID);
            magicSlotDatas.Add(slotData);

            // If more than one slot is on sale, saleSlot ends at the last of them, so only that
            // slot gets the discount.
            if (shopMagic.SALE)
            {
                saleSlot = slotCount;
            }
            slotCount++;
        }

        var count = 0;

        foreach (var itts in magicSlotDatas)
        {
            var data = new SaleData();
            var maInMaster = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(mg => mg.ID == itts.EMAGICID);
            data.Obj = Instantiate(_buttonCutSceneShop);
            data.TYPE = ESHOPLIST.MAGIC;
            data.ID = (int)itts.EMAGICID;
            data.magicSlotData = itts;
            data.Icon = maInMaster.SPRITE_ICONA;
            data.shopData = shopData;

            data.ORG_BUYC = maInMaster.BUYC;

            var arg = new AmuletEffect_return();
            arg.eFFECTTIMING = AMULET.EEFFECT_TIMING.DUNGEON_SHOP_EVENT;
            arg.GetNum = maInMaster.BUYC;

            data.BUYC += SingletonMonoBehaviour<AmuletEffectManager>.Ins.AmuletEffect_return(arg);

            // The discount uses the master price rather than the amulet-adjusted one, so a base of
            // 50 becomes ceil(12.5) = 13.
            if (saleSlot != -1 && saleSlot == count)
            {
                data.BUYC = Mathf.CeilToInt(maInMaster.BUYC * (1f - 0.75f));
                data.SaleFlg = true;
            }

            data.name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, maInMaster.ID.ToString());
            data.Description = SingletonMonoBehaviour<UtilityManager>.Ins.GetMagicDiscription(maInMaster.ID, itts);

            // The description is split in two. The part found by GetStringRegex, with each "*"
            // turned into a line break, feeds the sub effect text, and GetStringRegexMain supplies
            // the main description.
            var mainDesc = SingletonMonoBehaviour<UtilityManager>.Ins.GetMagicDiscription(maInMaster.ID, itts);
            var match = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegex(mainDesc);
            var subDesc = match.Replace("*", Environment.NewLine);

            mainDesc = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(mainDesc);

            data.Description = mainDesc;

            data.Effect_Sub = SingletonMonoBehaviour<UtilityManager>.Ins.
                MakeDescriptionSub(subDesc, maInMaster.MAGICKINDs, itts.ExMagic.eSINGULAR,maInMaster);

            // Auto-drop magics get the auto-drop note appended, on its own line when sub text
            // already exists.
            if(maInMaster.AUTO_DROP)
            {
                if(data.Effect_Sub != "")
                {
                    data.Effect_Sub += Environment.NewLine;
                }
                data.Effect_Sub += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AUTO_DROP_DESC_DESC.ToString());
            }

            data.Obj.GetComponent<CutShopButtonManager>().Initialize(data);
            // For magic entries the click listener goes on the magic icon rather than on the
            // button itself.
            data.Obj.GetComponent<CutShopButtonManager>().GetMagicIcon().RemoveAllAndAddListener(() => { onTouchShop(data.Obj); });

            _buttonCutSceneShops.Add(data.Obj);
            count++;
        }
    }



    /// <summary>
    /// Places entries into the six slot anchors in list order and resets their local position and
    /// scale. Entries past the sixth are not reparented, but they still get position zero and scale
    /// one under their current parent.
    /// </summary>
    private void SaleAlignment()
    {

        var i = 0;

        foreach (var ob in _buttonCutSceneShops)
        {
            var data = ob.GetComponent<CutShopButtonManager>().CurrentSaleData;
            switch (i)
            {
                case 0:
                    ob.transform.SetParent(_ShopButtonPos1.transform);
                    break;
                case 1:
                    ob.transform.SetParent(_ShopButtonPos2.transform);
                    break;
                case 2:
                    ob.transform.SetParent(_ShopButtonPos3.transform);
                    break;
                case 3:
                    ob.transform.SetParent(_ShopButtonPos4.transform);
                    break;
                case 4:
                    ob.transform.SetParent(_ShopButtonPos5.transform);
                    break;
                case 5:
                    ob.transform.SetParent(_ShopButtonPos6.transform);
                    break;
            }
            i++;

            ob.transform.localPosition = Vector3.zero;
            ob.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Marks each entry whose price is above the lacrima the player holds. Affordable entries are
    /// not touched here.
    /// </summary>
    void ShopTextUpdate()
    {

        foreach (var ob in _buttonCutSceneShops)
        {
            var butManager = ob.GetComponent<CutShopButtonManager>();

            if (butManager.CurrentSaleData.BUYC > _saveData.GetLacrimaNum())
            {
                butManager.CostShortageText();
            }

        }
    }

    /// <summary>
    /// Entry points for code outside the shop, which act only while the current shortcut behavior
    /// type is SHOP.
    /// </summary>
    public void IsShopAndUpdate()
    {
        if (ESHORT_CUT_eBHAVIORTYPE == CUT.EBHAVIORTYPE.SHOP)
        {
            ShopTextUpdate();
        }
    }
    public void IsShopAndBlock(bool flg)
    {
        if (ESHORT_CUT_eBHAVIORTYPE == CUT.EBHAVIORTYPE.SHOP)
        {
            ShopItemBlock(flg);
        }
    }

    /// <summary>
    /// When flg is true every shop button accepts clicks and raycasts, and when it is false both
    /// are blocked.
    /// </summary>
    void ShopItemBlock(bool flg)
    {
        foreach (var ob in _buttonCutSceneShops)
        {

            ob.GetComponent<CanvasGroup>().interactable = flg;
            ob.GetComponent<CanvasGroup>().blocksRaycasts = flg;
        }
    }



    /// <summary>
    /// Runs on selection or hover. It stores the entry in _selectSale, updates the shop text and
    /// the description board, moves the pointer marker, and shows or hides the upgrade shortcut.
    /// </summary>
    void TouchShop(GameObject obj)
    {

        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.SELECT, true);

        var shopButtonScr = obj.GetComponent<CutShopButtonManager>();
        var saleData = shopButtonScr.CurrentSaleData;
        this._selectSale = saleData;
        this.SetDescription(this._selectSale);


        string Name = _selectSale.name;
        string Lv = "";
        string Discription = _selectSale.Description;


        DescriptionBoardViewData descriptionBoardViewData = new DescriptionBoardViewData();
        descriptionBoardViewData.Type = COMDATA.EBOARD.ITEM;
        descriptionBoardViewData.Name = Name;
        descriptionBoardViewData.Desc = Lv;

        if (saleData.TYPE == ESHOPLIST.MAGIC)
        {
            CHAR.CharaData charaData = null;

            // An eCHARAID of 0 means no owner was set, so the first character is used. Otherwise
            // the loop keeps the last character whose ID matches.
            if (saleData.magicSlotData.eCHARAID != 0)
            {
                foreach (var chara in _saveData.charaDatas)
                {
                    if (chara.PlayerData.eCHARAID == saleData.magicSlotData.eCHARAID)
                    {
                        charaData = chara;
                    }
                }
            }
            else
            {
                charaData = _saveData.charaDatas[0];
            }


            descriptionBoardViewData.maxGrade = SingletonMonoBehaviour<UtilityManager>.Ins.
                MaxGrade(saleData.magicSlotData.EMAGICID, charaData,false);
        }

        descriptionBoardViewData.Effect = Discription;
        descriptionBoardViewData.Effect_sub = this._selectSale.Effect_Sub;
        descriptionBoardViewData.EffectColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult;
        SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(descriptionBoardViewData, gameObject, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_TOPRIGHT_SHOP, 1f);



        // Clears the pointer marker on every button before setting it on the chosen one, so only
        // the chosen button keeps it.
        _buttonCutSceneShops.ForEach(i => i.GetComponent<CutShopButtonManager>().SetPointer(false));

        shopButtonScr.GetComponent<CutShopButtonManager>().SetPointer(true);



        if (saleData.TYPE == ESHOPLIST.MAGIC)
        {

            // Counts copies of this magic in the current lacryma of its owner, or of every
            // character when no owner is set.
            var hasness = 0;



            foreach (var chara in _saveData.charaDatas)
            {
                if (saleData.magicSlotData.eCHARAID != 0)
                {
                    if (chara.PlayerData.eCHARAID == saleData.magicSlotData.eCHARAID)
                    {
                        hasness += chara.PlayerData.currentLacryma.MagicList.Count(m => m.EMAGICID == saleData.magicSlotData.EMAGICID);
                    }
                }
                else
                {

                    hasness += chara.PlayerData.currentLacryma.MagicList.Count(m => m.EMAGICID == saleData.magicSlotData.EMAGICID);
                }
            }



            // The upgrade shortcut appears only when the magic is already owned, its max grade is
            // above zero and the entry is not sold out.
            if (hasness > 0 && SingletonMonoBehaviour<UtilityManager>.Ins.MaxGrade(saleData.magicSlotData.EMAGICID, null, false) > 0 && saleData.SOLDOUT == false)
            {

                // The old shortcut is destroyed before a new one is made, so repeated selections
                // do not pile up shortcut objects.
                if (_upgradeShortcut != null)
                {
                    Destroy(_upgradeShortcut);
                }


                _buttonShopUpgrade.SetActive(true);
                _upgradeShortcut = SingletonMonoBehaviour<ShortCutUIManager>.Ins.
                    SetConsole(
                    _buttonShopUpgrade,
                    ESHORTCUTLAYOUT.BOTTOM_L,
                    SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UPGRADE_BUTTON.ToString()),
                              false,
                              onTouch: () =>
                              {
                                  TouchBuy(true);
                              }
                    );
            }
            else
            {
                _buttonShopUpgrade.SetActive(false);
                if (_upgradeShortcut != null)
                {
                    _upgradeShortcut.SetActive(false);
                }
            }



        }
        else
        {
            _buttonShopUpgrade.SetActive(false);
            if (_upgradeShortcut != null)
            {
                _upgradeShortcut.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Buys the selected entry, or upgrades it when upgrade is true for a magic. It removes the
    /// description board, then returns early if there is no selection, if the entry is sold out or
    /// if the player lacks lacrima, showing a warning in the last two cases.
    /// </summary>
    void TouchBuy(bool upgrade = false)
    {

        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();


        if (_selectSale == null)
        {
            return;
        }

        var gmObj = _selectSale.Obj;

        var gmObjScr = gmObj.GetComponent<CutShopButtonManager>();

        if (_selectSale.SOLDOUT)
        {
            Debug.Log("Sold Out");
            SingletonMonoBehaviour<UtilityManager>.Ins.
                SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_SHOP_WARN_SOLDOUT),
                COMDATA.ETEXTTYPE.WARNING, 2f, new Vector3(0, 90, 0));
            return;
        }

        // Buying needs BUYC to be no more than the lacrima held, so an equal amount passes, and a
        // shortage also marks the button's cost.
        if (_selectSale.BUYC > _saveData.GetLacrimaNum())
        {

            Debug.Log("leak of Lacrima");

            SingletonMonoBehaviour<UtilityManager>.Ins.
                SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_SHOP_WARN_LEAK_OF_MONEY)
                , COMDATA.ETEXTTYPE.WARNING, 2f, new Vector3(0, 90, 0));

            gmObjScr.CostShortageCost();

            return;
        }

        // Dispatches to the Buy overload for the entry's type, with items and lacrima passing
        // their Num.
        switch (_selectSale.TYPE)
        {
            case ESHOPLIST.ITEM:
                var itemData = new ItemData();
                itemData.eITEMID = (ITEM.EITEMID)_selectSale.ID;
                itemData.Number = _selectSale.Num;

                Buy(gmObj, itemData);
                break;
            case ESHOPLIST.AMULET:
                Buy(gmObj, (AMULET.EAMULETID)_selectSale.ID);
                break;
            case ESHOPLIST.LACRIMA:
                LacrimaData lacrimaData = new LacrimaData();
                lacrimaData.eLACRIMAID = (ELACRIMAID)_selectSale.ID;
                lacrimaData.Number = _selectSale.Num;
                Buy(gmObj, lacrimaData);
                break;
            case ESHOPLIST.MAGIC:
                Buy(gmObj, _selectSale.magicSlotData, _selectSale.eCHARAID, upgrade);
                break;
        }

    }

    /// <summary>
    /// Fills the shop text panel with the entry name and a description. Item and amulet text is
    /// rebuilt from master data, lacrima uses its master description, and magic reuses the main
    /// description stored by SetMagic.
    /// </summary>
    void SetDescription(SaleData saleData)
    {
        var shopText = _shopText.GetComponent<CutShopTextManager>();

        string desc = "";

        switch (saleData.TYPE)
        {
            case ESHOPLIST.ITEM:
                desc = SingletonMonoBehaviour<UtilityManager>.Ins.MakeItemDesc(saleData.Item.ID);
                break;
            case ESHOPLIST.AMULET:
                desc = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(saleData.Amulet);
                break;
            case ESHOPLIST.LACRIMA:
                desc = saleData.Lacrima.DESCRIPTION;
                break;
            case ESHOPLIST.MAGIC:
                desc = saleData.Description;
                break;
        }
        shopText.SetText(saleData.name, desc);
    }
}
