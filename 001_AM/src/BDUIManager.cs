using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using COMDATA;
using QUEST;

/// <summary>
/// Root of the shared battle and dungeon UI (the BDUI screen). It holds every BDUI panel by its
/// EUIOBJ, the status panels of the party, the layout of each screen (dungeon, battle, cut scene,
/// result), the sorting orders of the panels, the common close event of the description boards,
/// and the item-bag actions that the bag buttons call.
/// </summary>
public class BDUIManager : SingletonMonoBehaviour<BDUIManager>
{
    [Serializable]
    private class UIObject
    {
        public EUIOBJ eUIOBJ;
        public GameObject OBJ;
    }

    /// <summary>
    /// The panels of the screen, one per EUIOBJ. NONE has no panel, so GetUIObject(NONE) is null.
    /// </summary>
    [SerializeField] private List<UIObject> _uiObjects = new List<UIObject>();
    /// <summary>
    /// A BDUIDescriptionBoxManager, shown beside the selected item of the bag.
    /// </summary>
    [SerializeField] private GameObject _itemDescriptionBoxPrefab;

    /// <summary>
    /// The party's status panels, in SEQ order. The dungeon adds one per member.
    /// </summary>
    private List<GameObject> _bDUIStatusPrefabs = new List<GameObject>();
    private GameObject _itemDescriptionBox;
    private UnityEvent _commonEvent = new UnityEvent();

    /// <summary>
    /// The rush command panel of the current battle.
    /// </summary>
    public GameObject BUiBattleCommand { get; set; }

    /// <summary>
    /// True while a listener waits in the common event (a description board is open).
    /// </summary>
    public bool unityEventFlg { get; set; }

    /// <summary>
    /// While true (tutorial steps), a tap does not fire the common event.
    /// </summary>
    public bool DisableCommonEventFlg { get; set; }

    /// <summary>
    /// Panels shown on each screen; the other panels are hidden, except the reward box and the
    /// tutorial panel, which their own screens show and hide.
    /// </summary>
    private static readonly EUIOBJ[] DungeonObjects =
    {
        EUIOBJ.LACRIMA, EUIOBJ.AMULET, EUIOBJ.SYSTEMMESSAGE, EUIOBJ.ITEM, EUIOBJ.HELP, EUIOBJ.MENU,
        EUIOBJ.NAVI, EUIOBJ.CHARASTATUS, EUIOBJ.CAMERA, EUIOBJ.DUNGEONINFO, EUIOBJ.LANTERN,
    };
    private static readonly EUIOBJ[] BattleObjects =
    {
        EUIOBJ.LACRIMA, EUIOBJ.AMULET, EUIOBJ.SYSTEMMESSAGE, EUIOBJ.ITEM, EUIOBJ.HELP, EUIOBJ.MENU,
        EUIOBJ.NAVI, EUIOBJ.CHARASTATUS, EUIOBJ.WAVECOUNTER, EUIOBJ.HITCOUNTER, EUIOBJ.LANTERN,
        EUIOBJ.LEFT_MESSAGE, EUIOBJ.RIGHT_MESSAGE,
    };
    private static readonly EUIOBJ[] ResultObjects =
    {
        EUIOBJ.LACRIMA, EUIOBJ.MENU,
    };

    public GameObject GetUIObject(EUIOBJ eUIOBJ)
    {
        var uiObject = _uiObjects.Find(u => u.eUIOBJ == eUIOBJ);
        return uiObject != null ? uiObject.OBJ : null;
    }

    public List<GameObject> GetBDUIStatusPrefabs()
    {
        return _bDUIStatusPrefabs;
    }

    #region 画面ごとの表示

    /// <summary>
    /// Dungeon layout. The lantern panel counts the lanterns left in every quest (the rest of a
    /// MULTI quest hides it and this call brings it back).
    /// </summary>
    public void SetBDUIDungeonScreen(EQUESTID eQUESTID)
    {
        ShowOnly(DungeonObjects);
    }

    /// <summary>
    /// Battle layout. The camera button shows only when battle camera control is on; the action
    /// order list is shown by the battle itself once the order is known.
    /// </summary>
    public void SetBDUIBattleScreen()
    {
        ShowOnly(BattleObjects);
        SetActive(EUIOBJ.CAMERA, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.BattleCameraFlg);
    }

    /// <summary>
    /// Cut scenes hide every panel; a cut shows the ones it needs one by one.
    /// </summary>
    public void SetBDUICutScreen()
    {
        ShowOnly(new EUIOBJ[0]);
    }

    public void SetBDUIResult()
    {
        ShowOnly(ResultObjects);
    }

    private void ShowOnly(EUIOBJ[] shown)
    {
        foreach (var uiObject in _uiObjects)
        {
            if (uiObject.OBJ == null || uiObject.eUIOBJ == EUIOBJ.REWARD || uiObject.eUIOBJ == EUIOBJ.TUTORIAL)
            {
                continue;
            }
            uiObject.OBJ.SetActive(Array.IndexOf(shown, uiObject.eUIOBJ) != -1);
        }
    }

    private void SetActive(EUIOBJ eUIOBJ, bool flg)
    {
        var obj = GetUIObject(eUIOBJ);
        if (obj != null)
        {
            obj.SetActive(flg);
        }
    }

    /// <summary>
    /// Fills uiObjects and uiObjectStates with every panel and whether it is shown now.
    /// </summary>
    public void SaveUIObjectStates(Dictionary<EUIOBJ, GameObject> uiObjects, Dictionary<EUIOBJ, bool> uiObjectStates)
    {
        foreach (var uiObject in _uiObjects)
        {
            if (uiObject.OBJ == null)
            {
                continue;
            }
            uiObjects[uiObject.eUIOBJ] = uiObject.OBJ;
            uiObjectStates[uiObject.eUIOBJ] = uiObject.OBJ.activeSelf;
        }
    }

    /// <summary>
    /// Shows or hides each saved panel as it was when SaveUIObjectStates ran.
    /// </summary>
    public void RestoreUIObjectStates(Dictionary<EUIOBJ, GameObject> uiObjects, Dictionary<EUIOBJ, bool> uiObjectStates)
    {
        foreach (var pair in uiObjects)
        {
            if (pair.Value != null && uiObjectStates.TryGetValue(pair.Key, out var active))
            {
                pair.Value.SetActive(active);
            }
        }
    }

    #endregion

    #region オーダーインレイヤ

    /// <summary>
    /// Gives each panel the sorting order set for it in prm.
    /// </summary>
    public void SetBDUIOrderInLayer(SYS.DefaultOrderInLayerPrm prm)
    {
        SetOrder(EUIOBJ.HITCOUNTER, prm.BUIHitCounter);
        SetOrder(EUIOBJ.DUNGEONINFO, prm.BDUIDungeonInfo);
        SetOrder(EUIOBJ.AMULET, prm.BDUIAmulet);
        SetOrder(EUIOBJ.MENU, prm.BDUI_Button_MENU);
        SetOrder(EUIOBJ.OUDERLIST, prm.BUIActionOrderList);
        SetOrder(EUIOBJ.WAVECOUNTER, prm.BUIWaveCounter);
        SetOrder(EUIOBJ.BLACKOUT, prm.PanelBlackOut);
        SetOrder(EUIOBJ.CHARASTATUS, prm.BDUICharaStatus);
        SetOrder(EUIOBJ.ITEM, prm.BDUIItem);
        SetOrder(EUIOBJ.LACRIMA, prm.BDUILacrima);
        SetOrder(EUIOBJ.SYSTEMMESSAGE, prm.BDUISystemMessage);
        SetOrder(EUIOBJ.LANTERN, prm.BDUILantan);
        SetOrder(EUIOBJ.REWARD, prm.BDUIRewardBOX);
    }

    /// <summary>
    /// Back to the default sorting orders of the system master.
    /// </summary>
    public void ResetBDUIOrderInLayer()
    {
        SetBDUIOrderInLayer(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBDUI.DefaultOrderInLayerPrm);
    }

    private void SetOrder(EUIOBJ eUIOBJ, int order)
    {
        var obj = GetUIObject(eUIOBJ);
        if (obj != null && obj.GetComponent<Canvas>() != null)
        {
            obj.GetComponent<Canvas>().sortingOrder = order;
        }
    }

    #endregion

    #region 共通イベント

    /// <summary>
    /// The event that the next tap fires once (closing what is open).
    /// </summary>
    public UnityEvent GetUnityEvent()
    {
        return _commonEvent;
    }

    /// <summary>
    /// The common close action: takes down the description board.
    /// </summary>
    public void common()
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
    }

    /// <summary>
    /// Fires and empties the common event when one waits. Returns true when it fired, so the
    /// caller knows that the tap was used up.
    /// </summary>
    public bool onCallCommonEventCall()
    {
        if (DisableCommonEventFlg || !unityEventFlg)
        {
            return false;
        }
        unityEventFlg = false;
        _commonEvent.Invoke();
        _commonEvent.RemoveAllListeners();
        return true;
    }

    #endregion

    #region アイテムバッグ

    private BDUIItemManager GetItemManager()
    {
        return GetUIObject(EUIOBJ.ITEM).GetComponent<BDUIItemManager>();
    }

    /// <summary>
    /// The bag button: opens the bag, or closes it when open.
    /// </summary>
    public void OnBDUIItemBag()
    {
        onCallCommonEventCall();
        GetItemManager().touchBag();
    }

    /// <summary>
    /// Asks whether to throw away the item of slot. Yes drops it; either answer closes the trash
    /// box and rebuilds the bag.
    /// </summary>
    public void OnDropItemObject(int slot)
    {
        var itemManager = GetItemManager();
        DestroyItemDescriptionBox();
        UnityEvent yes = new UnityEvent();
        UnityEvent no = new UnityEvent();
        yes.AddListener(() =>
        {
            itemManager.DropItem(slot);
            itemManager.CloseTrashBox();
        });
        no.AddListener(() => itemManager.CloseTrashBox(slot));
        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(itemManager.SelectDropItem(slot), yes, false, null, no, false);
    }

    /// <summary>
    /// An item of the bag got the cursor: it becomes the selected item and its description shows
    /// beside it, offsetY higher.
    /// </summary>
    public void OnSelectItemObject(int index, GameObject itemobj, float offsetY)
    {
        var itemManager = GetItemManager();
        itemManager.SelectItem(index);

        DestroyItemDescriptionBox();
        _itemDescriptionBox = Instantiate(_itemDescriptionBoxPrefab);
        _itemDescriptionBox.transform.SetParent(GetUIObject(EUIOBJ.ITEM).transform, false);
        _itemDescriptionBox.transform.position = itemobj.transform.position;
        _itemDescriptionBox.transform.localPosition += SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBDUI.bDUIItem.DiscriptionBoxPos + new Vector3(0, offsetY, 0);
        _itemDescriptionBox.GetComponent<BDUIDescriptionBoxManager>().IconDiscription(itemManager.GetDiscription(index));
    }

    /// <summary>
    /// An item of the bag was pressed: it is used (or its target is asked for).
    /// </summary>
    public void OnSubmitItem(int index, GameObject itemobj, float offsetY)
    {
        DestroyItemDescriptionBox();
        GetItemManager().SubmitItem(index);
    }

    public void DestroyItemDescriptionBox()
    {
        if (_itemDescriptionBox != null)
        {
            Destroy(_itemDescriptionBox);
            _itemDescriptionBox = null;
        }
    }

    /// <summary>
    /// While the bag is open, the black-out panel covers the other panels and a tap on it closes
    /// the bag.
    /// </summary>
    public void SetModalPanelCloseBag()
    {
        var blackOut = GetUIObject(EUIOBJ.BLACKOUT);
        blackOut.SetActive(true);
        blackOut.GetComponent<Button>().RemoveAllAndAddListener(OnBDUIItemBag);
    }

    public void DisablePanelBlackOut()
    {
        var blackOut = GetUIObject(EUIOBJ.BLACKOUT);
        blackOut.GetComponent<Button>().onClick.RemoveAllListeners();
        blackOut.SetActive(false);
    }

    #endregion

    /// <summary>
    /// The help button's shortcut in the dungeon; it opens the help book. None in the tutorial.
    /// </summary>
    public void CreateHelpShortCut()
    {
        if (SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
        {
            return;
        }
        CALBETEC.UI.ShortCutUIManager.Ins.SetConsole(GetUIObject(EUIOBJ.HELP), CALBETEC.UI.ESHORTCUTLAYOUT.TOP_L,
            SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_HELP.ToString()),
            false, false, "", false, false, false, 1f, OpenHelp);
    }

    /// <summary>
    /// The dungeon waits behind the help book; closing the book gives the dungeon its input,
    /// shortcuts and cursor back.
    /// </summary>
    private void OpenHelp()
    {
        var prevSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false, EUIOBJ.TUTORIAL);
        CALBETEC.UI.ShortCutUIManager.Ins.ClearShortCut();
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true);
        UnityEvent endEvent = new UnityEvent();
        endEvent.AddListener(() =>
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_CLOSE, true);
            SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(true, EUIOBJ.NONE);
            SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.DungeonShortCut();
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(prevSelected);
        });
        SingletonMonoBehaviour<UtilityManager>.Ins.OpenTutorial(TUT.TUTORIALID.TR_NONE, endEvent);
    }

    /// <summary>
    /// Debug battles: tells how many magics the automatic selection takes.
    /// </summary>
    public void DbgMessageMove(int count)
    {
        Debug.Log("DBG auto select magic : " + count);
        GetUIObject(EUIOBJ.SYSTEMMESSAGE).GetComponent<BDUISystemMessage>().SetSystemMessagePop("DBG AUTO : " + count, ETEXTTYPE.NOMAL);
    }
}
