using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ITEM;
using BU;
using DG.Tweening;
using System;
using Coffee.UIExtensions;
using System.Text.RegularExpressions;

using EIC = EITEM_CATEGORY;
using CALBETEC.UI;
using System.Linq;
using UnityEngine.Events;

/// <summary>
/// Other scripts reach this component through SingletonMonoBehaviour&lt;BDUIItemManager&gt;.Ins,
/// and it reaches GameManager, BDUIManager, UtilityManager, AudioManager, BattleManager and
/// ShortCutUIManager the same way, so those singletons must exist whenever its methods run.
/// </summary>
public class BDUIItemManager : SingletonMonoBehaviour<BDUIItemManager>
{
    // バッグの背景Prefab
    [SerializeField] GameObject _imageBackGround;
    // バッグ
    [SerializeField] GameObject _imageBag;
    /// <summary>
    /// Bag sprite pair: OpenItemBag puts _imageBagOpen on _imageBag and CloseItemBag puts
    /// _imageBagClose back.
    /// </summary>
    [SerializeField] Sprite _imageBagClose;
    [SerializeField] Sprite _imageBagOpen;
    // アイテムスロットの開示現在数
    [SerializeField] GameObject _textItemNum;
    /// <summary>
    /// Shows _saveData.itemSlot, the slot limit, beside _textItemNum, which shows how many entries
    /// _itemDatas holds; both are written only by ItemSlotUpdate.
    /// </summary>
    [SerializeField] GameObject _textMaxItemNum;
    // ゴミ箱
    [SerializeField] GameObject _imageTrashBox;
    /// <summary>
    /// Trash sprite pair: OpenTrashBox shows the open sprite when a drop starts, and every
    /// UpdateBag rebuild resets it to the closed one.
    /// </summary>
    [SerializeField] Sprite _imageTrashBoxClose;
    [SerializeField] Sprite _imageTrashBoxOpen;
    /// <summary>
    /// Shown and hidden together with _imageTrashBox: UpdateBag shows both outside battle and hides
    /// both in battle, and CloseItemBag hides both once the trash box's move tween completes.
    /// </summary>
    [SerializeField] GameObject _imageTrashIndicatorIcon;
    /// <summary>
    /// Bag button; Init binds its click to BDUIManager.OnBDUIItemBag, and TutorialOpenBagEnd turns
    /// off its CanvasGroup input after the tutorial has opened the bag.
    /// </summary>
    [SerializeField] GameObject _buttonBug;

    // バッグの開閉ボタン → 開く
    [SerializeField] GameObject _buttonBugOpne;
    /// <summary>
    /// Open and close buttons are swapped through ButtonInteractable: Awake hides this close
    /// button, OpenItemBag shows it and hides _buttonBugOpne, and CloseItemBag reverses that. It is
    /// also the anchor of the close prompt in SelectItem and TutorialCloseBag.
    /// </summary>
    [SerializeField] GameObject _buttonBugClose;
    /// <summary>
    /// These three objects are only handed to ShortCutUIManager.SetConsole as the first argument of
    /// the back, select and submit prompts; nothing here reads their state.
    /// </summary>
    [SerializeField] GameObject _buttonCancel;
    [SerializeField] GameObject _buttonSelectItem;
    [SerializeField] GameObject _buttonSubmit;

    // ITEMのPrefab
    [SerializeField] GameObject _itemObjPrefab;
    //　取得アイテム
    [SerializeField] GameObject _selectBoxPrefab;
    /// <summary>
    /// At most one select box lives at a time, because OnItemObjectUseSelect calls DestorySelectBox
    /// before instantiating a new one; SelectItem and both dialog paths also destroy it.
    /// </summary>
    GameObject _selectBox;
    // グリッド表示
    [SerializeField] GameObject _gridLayoutItem;
    /// <summary>
    /// Icon objects built by UpdateBag, one per _itemDatas entry and in the same order, so
    /// _items[i] is the icon for _itemDatas[i]; SubmitItem, setColorSelect and SelectItem index
    /// both lists with the same value.
    /// </summary>
    List<GameObject> _items = new List<GameObject>();
    /// <summary>
    /// Replaced in ReadSaveData by the save data's character list; UseItem indexes it with the Seq
    /// it receives, and RANGE items run ItemEffect on every entry.
    /// </summary>
    List<CHAR.CharaData> _charaDatas = new List<CHAR.CharaData>();

    /// <summary>
    /// Duration in seconds of the background resize tween in UpdateBag, so the bag widens over 0.1
    /// s on each rebuild.
    /// </summary>
    float waittime = 0.1f;

    ITEM.ItemMaster _itemMaster;
    BU.BuffDebuffMaster _buffDebuffMaster;
    SYS.SystemVariableMaster _systemVariableMaster;
    /// <summary>
    /// Same List instance as _saveData.itemDatas after ReadSaveData, not a copy, so removals
    /// through _saveData.itemDatas in UseItem and DropItem show up here at once.
    /// </summary>
    List<ItemData> _itemDatas;
    GameManager _gameManager;
    UtilityManager _utilityManager;
    GameObject _bDUISystemMessage;
    BDUISystemMessage _systemMessage;
    SYS.BDUIItemVariable _bDUIItemVariable;
    SaveData _saveData;
    OptionData _optionData;
    BDUIManager _bDUIManager;
    int _itemslot;
    /// <summary>
    /// Item count seen on the last refresh; Update compares it with the live count so the slot text
    /// is redrawn only when the count moves.
    /// </summary>
    int _currentItemNum;
    /// <summary>
    /// Index of the chosen bag entry, -1 meaning none. SelectItem, SubmitItem and SelectDropItem
    /// set it; OpenTrashBox does nothing while it is -1, and onTouchSubmit submits whatever it
    /// holds.
    /// </summary>
    int _selectItemSlot = -1;
    /// <summary>
    /// Character index and SEQ last highlighted while choosing a target, written by onSelectStetus
    /// and read by onTouchStetus; both stay -1 until a status button has been highlighted.
    /// </summary>
    int _statusSelectIndex = -1;
    int _statusSelectSEQ = -1;
    /// <summary>
    /// Object selected in the EventSystem when touchBag opened the bag; CloseItemBag selects it
    /// again so keyboard or pad focus returns where it was.
    /// </summary>
    GameObject _saveTarget;
    /// <summary>
    /// True while the bag is open. OpenItemBag sets it, CloseItemBag clears it, and UpdateBag and
    /// SelectItemAuto do nothing while it is false.
    /// </summary>
    public bool BugStatusFlg { get; set; }

    /// <summary>
    /// Bag lock set by SetLock; while true, OpenItemBag plays the error sound, pops the lock
    /// message and returns without opening.
    /// </summary>
    bool _lcok;
    /// <summary>
    /// Lock overlay and the particle instance shown on it; SetLock(true) puts a fresh instance in
    /// _LockOBJ_FX and SetLock(false) destroys it.
    /// </summary>
    [SerializeField] private GameObject _LockOBJ;
    [SerializeField] private GameObject _LockOBJ_FX;

    GameObject _shortButtonCancel;
    GameObject _shortButtonSubmit;

    /// <summary>
    /// Tutorial hooks, invoked with ?. at the end of OpenItemBag, SubmitItem, UseItem and
    /// CloseItemBag. Each is set by a Tutorial method and nulled by its matching End method before
    /// that method calls its own callback, so each fires once per setup.
    /// </summary>
    Action _tutorialActionOpenBag;
    Action _tutorialActionItemSelect;
    Action _tutorialActionCharaSelect;
    Action _tutorialActionCloseBag;

    /// <summary>
    /// Starts with the trash box, its indicator and the close button hidden, which matches a closed
    /// bag before Init runs.
    /// </summary>
    void Awake(){
        _imageTrashBox.SetActive(false);
        _imageTrashIndicatorIcon.SetActive(false);

        ButtonInteractable(_buttonBugClose, false);
    }

    /// <summary>
    /// Polls the save data every frame so the slot counter follows item gains and losses made
    /// anywhere, not only through this class.
    /// </summary>
    void Update()
    {
    
        // With no item list there is nothing to count, so the frame is skipped.
        if(SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().itemDatas == null)
        {
            return;
        }
        
        // For example, if another script adds a fourth entry while _currentItemNum is 3, this
        // frame calls ItemSlotUpdate and stores 4, and later frames skip the refresh until the
        // count changes again.
        if(_currentItemNum != SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().itemDatas.Count)
        {
            ItemSlotUpdate();
            _currentItemNum = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().itemDatas.Count;
        }
    }
    /// <summary>
    /// Must run before the bag is used: it caches the managers and master data from GameManager,
    /// the system message component from BDUIManager, and the save data lists, which most other
    /// methods dereference without checks.
    /// </summary>
    public void Init()
    {
    
        _gameManager = SingletonMonoBehaviour<GameManager>.Ins;
        _utilityManager = _gameManager.transform.GetComponent<UtilityManager>();
        _saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        _bDUIManager = SingletonMonoBehaviour<BDUIManager>.Ins;

        _itemMaster = _gameManager.itemMaster;
        _buffDebuffMaster = _gameManager.buffDebuffMaster;
        _systemVariableMaster = _gameManager.systemVariableMaster;
        _bDUIItemVariable = _gameManager.systemVariableMaster.ScreenBDUI.bDUIItem;

        _bDUISystemMessage = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.SYSTEMMESSAGE);
        _systemMessage = _bDUISystemMessage.GetComponent<BDUISystemMessage>();

        // ReadSaveData has to come before ItemSlotUpdate, because ItemSlotUpdate reads _itemDatas,
        // which is only assigned there.
        ReadSaveData();
        ItemSlotUpdate();
        //ボタン初期登録
        _buttonBug.GetComponent<Button>().RemoveAllAndAddListener(SingletonMonoBehaviour<BDUIManager>.Ins.OnBDUIItemBag);

        _imageBackGround.GetComponent<UnityEngine.UI.Image>().enabled = false;
        // Seeds the polled count so Update does not redo the refresh just made.
        _currentItemNum = _saveData.itemDatas.Count;
    
    }


    /// <summary>
    /// Shows or removes the ice lock on the bag; flg defaults to false, so a call with no argument
    /// unlocks.
    /// </summary>
    public void SetLock(bool flg = false){
        
        // Repeating the current state returns early, so locking twice does not spawn a second
        // particle instance and unlocking twice does not destroy again.
        if(_lcok == flg){
            return;
        }

        _lcok = flg;
        if(_lcok == true){
            _LockOBJ.SetActive(true);
            // A new particle instance is created on every lock and stored in _LockOBJ_FX, which
            // the unlock branch destroys.
            _LockOBJ_FX = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.IceCommandLock);
            _LockOBJ_FX.transform.SetParent(_LockOBJ.transform);
            // SetParent without a worldPositionStays argument keeps the world transform, so scale
            // and local position are reset to put the effect at the overlay's origin at scale 1.
            _LockOBJ_FX.transform.localScale = new Vector3(1,1,1);
            _LockOBJ_FX.transform.localPosition = new Vector3(0,0,0);
            _LockOBJ_FX.GetComponent<ParticleSystem>().Play();
            _LockOBJ.GetComponent<UnityEngine.UI.Image>().sprite = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageLockICE;
            return;
        }
        
        _LockOBJ.SetActive(false);
        // Destroying here ties each lock's particle instance to its unlock; the overlay itself is
        // only deactivated.
        Destroy(_LockOBJ_FX);
        
    }

    /// <summary>
    /// アイテムスロットの表示更新
    /// </summary>
    public void ItemSlotUpdate()
    {
        // Left number is entries used, right is the slot limit; for example 3 entries with
        // itemSlot 8 shows 3 and 8. An entry can hold several pieces (see GetItem), so this counts
        // entries, not pieces.
        _textItemNum.GetComponent<TextMeshProUGUI>().text = _itemDatas.Count.ToString();
        _textMaxItemNum.GetComponent<TextMeshProUGUI>().text = _saveData.itemSlot.ToString();
    }
    /// <summary>
    /// ボタン非表示設定
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="Flg"></param>
    void ButtonInteractable(GameObject obj, bool Flg)
    {
        // obj must carry a CanvasGroup; the flag drives both interactable and active state, so the
        // two agree after this call.
        obj.GetComponent<UnityEngine.CanvasGroup>().interactable = Flg;
        obj.SetActive(Flg);
    }


    /// <summary>
    /// アイテムバッグを開くボタンTOUCH
    /// </summary>
    public void touchBag(){
        // Acts as a toggle: an open bag is closed; otherwise the current selection is recorded and
        // the bag opened.
        if(BugStatusFlg){
            CloseItemBag();
            return;
        }
        // Saved before OpenItemBag moves focus, for CloseItemBag to restore.
        _saveTarget = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        OpenItemBag();
    }

    /// <summary>
    /// アイテムカバンを開く
    /// </summary>
    void OpenItemBag()
    {
        // Opens the bag after three guards in order: the lock, an already-open bag and an empty
        // bag. When all pass it hides the reward panel, clears the battle command UI, marks the
        // bag open, builds the icons and focuses the first one.
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayTips();
        if (_lcok)
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ERROR, false, 0, 1f);
            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ITEM_LOCK_MSG),COMDATA.ETEXTTYPE.WARNING,2.0f);
            return;
        }
        if (BugStatusFlg)
        {
            
            return;
        }
        // An empty bag is not opened; the background shakes instead.
        if(_itemDatas.Count == 0)
        {
            Debug.Log("_imageBag DOShakePosition");
        
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            // BagShakeFlg stays true until the shake's OnComplete, so taps during the 0.5 s shake
            // do not stack more tweens.
            if(!BagShakeFlg)
            {
                BagShakeFlg = true;    
                // DOTween arguments: 0.5 s, strength 20, vibrato 20, randomness 90, no snapping,
                // fade out.
                _imageBackGround.transform.DOShakePosition(0.5f,20f,20,90f,false,true)
                .OnComplete(()=>{
                    BagShakeFlg = false;
                });  
            }         
            // The flag is left false so UpdateBag and SelectItemAuto stay inert.
            BugStatusFlg = false;
            
            return;
        }
        // The reward panel is hidden while the bag is open; CloseItemBag switches it back on.
        if(SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null)
            SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward().GetComponent<RewardManager>().SwitchRewardPanelView(false);

        // Battle is detected throughout this class by BATTLE being present in CURRENT_SCREENs;
        // here the command prefab and character change panel are removed before the bag appears.
        if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) != -1)
        {
            SingletonMonoBehaviour<BattleManager>.Ins.DelCommandPrefab();
            SingletonMonoBehaviour<BattleManager>.Ins.DelCharacterChangePanel();
        }

        
        Debug.Log("Open Bag");
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BAG_OPEN, true, 0, 1f);

        // Must be set before UpdateBag and SelectItemAuto, which both return early while it is
        // false.
        BugStatusFlg       = true;
        SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false,EUIOBJ.NONE);
        // The ITEM UI object's CanvasGroup is made interactive and raycast-blocking so the icons
        // receive input.
        GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.ITEM)).interactable = true;
        GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.ITEM)).blocksRaycasts = true;
        ButtonInteractable(_buttonBugOpne, false);
        ButtonInteractable(_buttonBugClose, true);
        UpdateBag();
        
        _imageBag.GetComponent<UnityEngine.UI.Image>().sprite = _imageBagOpen;
        // The trash box is active only when UpdateBag ran outside battle, so the drop listener is
        // bound only there.
        if(_imageTrashBox.activeSelf)
            _imageTrashBox.GetComponent<UnityEngine.UI.Button>().RemoveAllAndAddListener(OpenTrashBox);

        // Index 0 exists here, since the empty-bag case returned above and UpdateBag built one
        // icon per entry.
        SelectItemAuto(0);

        if(SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen() != null)
        {
            SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen().GetComponent<CutSceneManager>().IsShopAndBlock(false);
        }

        // Tutorial step hook; null outside the tutorial.
        _tutorialActionOpenBag?.Invoke();
    }


    /// <summary>
    /// Gives focus to icon i; i is not range-checked, so callers must pass a value below
    /// _items.Count. It does nothing while the bag is closed or has no icons.
    /// </summary>
    public void SelectItemAuto(int i){
        Debug.Log("==> Call SelectItemAuto");
        if(!BugStatusFlg)
            return;
        if(_items.Count == 0)
            return;
        SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
        _items[i].GetComponent<UnityEngine.UI.Button>().Select();
    }

    /// <summary>
    /// バッグアイテムを削除する。
    /// </summary>
    public void OpenTrashBox()
    {
        // Starts a drop: colors are reset, the lid sprite opened and the chosen slot handed to
        // BDUIManager.OnDropItemObject. Removing the entry itself is done by DropItem.
        setColor(_bDUIItemVariable.ColorDefault);
        _imageTrashBox.GetComponent<UnityEngine.UI.Image>().sprite = _imageTrashBoxOpen;
        // Without icons or a chosen slot there is nothing to drop, so only the visual change
        // remains.
        if(_items.Count == 0 || _selectItemSlot == -1)
        {
            return;
        }

        SingletonMonoBehaviour<BDUIManager>.Ins.OnDropItemObject(_selectItemSlot);

    }
    /// <summary>
    /// ゴミ箱を閉じてバッグを更新する
    /// </summary>
    public void CloseTrashBox(int index = 0)
    {
        // Rebuilds the row after a drop and focuses icon index (0 by default); if the drop emptied
        // the bag UpdateBag closes it instead, and SelectItemAuto then does nothing.
        Debug.Log("==> Call CloseTrashBox");
        UpdateBag();
        SelectItemAuto(index);
    }
    /// <summary>
    /// 捨てるアイテムを選択し、確認文を返す
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string SelectDropItem(int index)
    {
        // Records index as the chosen slot and returns the localized drop-confirm text with the
        // item's localized name in StringConv.ITEM. index must be valid for _itemDatas and its ID
        // must exist in the item master.
        Debug.Log("==> Call SelectDropItem");
        ITEM.Item item = _itemMaster.Items.Find(im =>im.ID == _itemDatas[index].eITEMID);
        _selectItemSlot = index;
        return SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(new StringConv{
            format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DROP_CONFIRM),
            ITEM = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, item.ID.ToString())
            },false
            );
            
    }

    /// <summary>
    /// Sets blocksRaycasts and interactable to Flg on the other input surfaces: the battle,
    /// dungeon, cut and reward screens when active, the cut UI object, the option button, and the
    /// HELP, MENU, NAVI and REWARD objects of the BDUI screen. UpdateBag calls it with false so
    /// only the bag takes input.
    /// </summary>
    void ScreenControl(bool Flg)
    {
        GameObject screen = SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle();
        if (screen != null)
        {
            if (screen.activeSelf)
            {
                screen.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = Flg;
                screen.GetComponent<UnityEngine.CanvasGroup>().interactable = Flg;
            }

        }
        // The option button is switched whether or not any screen exists.
        SingletonMonoBehaviour<OptionButtonManager>.Ins.ForceSwitchOptionButton(Flg);
        screen = SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon();
        if(screen != null)
        {
            if(screen.activeSelf)
            {
                screen.GetComponent<UnityEngine.CanvasGroup>().interactable = Flg;
                screen.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = Flg;
            }
        }
        screen = SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen();
        if(screen != null)
        {
            if(screen.activeSelf)
            {
                screen.GetComponent<UnityEngine.CanvasGroup>().interactable = Flg;
                screen.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = Flg;
            }
            // The cut UI object is tested on its own activeSelf, so it is switched even when the
            // cut screen object itself is inactive.
            GameObject CutObj= screen.GetComponent<CutSceneManager>().GetCutUIObject();
            if(CutObj.activeSelf){
                CutObj.GetComponent<UnityEngine.CanvasGroup>().interactable = Flg;
                CutObj.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = Flg;
            }
        }
        screen = SingletonMonoBehaviour<GameManager>.Ins.GetRewardScreen();
         if (screen != null)
        {
            if(screen.activeSelf)
            {
                screen.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = Flg;
                screen.GetComponent<UnityEngine.CanvasGroup>().interactable = Flg;
            }
        }

        // The four BDUI children are only touched while the BDUI screen is active.
        screen = SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI();
        if(screen != null)
        {
            // ヘルプオブジェクトを取る
            if(screen.activeSelf)
            {
                GameObject obj = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.HELP);
                obj.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = Flg;
                obj.GetComponent<UnityEngine.CanvasGroup>().interactable = Flg;
            }

            if(screen.activeSelf)
            {
                GameObject obj = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.MENU);
                obj.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = Flg;
                obj.GetComponent<UnityEngine.CanvasGroup>().interactable = Flg;
            }

            if(screen.activeSelf)
            {
                GameObject obj = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.NAVI);
                obj.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = Flg;
                obj.GetComponent<UnityEngine.CanvasGroup>().interactable = Flg;
            }

            if(screen.activeSelf)
            {
                GameObject obj = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.REWARD);
                obj.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = Flg;
                obj.GetComponent<UnityEngine.CanvasGroup>().interactable = Flg;
            }
        }

    }
    
    /// <summary>
    /// アイテムバッグを閉じる
    /// </summary>
    public void CloseItemBag(){

        // Closes the bag. The reward panel, description board and background image are reset
        // before the open check, so those run even on an already closed bag; everything after the
        // check runs only on a real close.
        if(SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null)
            SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward().GetComponent<RewardManager>().SwitchRewardPanelView(true);
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
        _imageBackGround.GetComponent<UnityEngine.UI.Image>().enabled = false;
        if(!BugStatusFlg)
        {
            return;
        }
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BAG_CLOSE, true, 0, 1f);
        // Layer order is reset and the flag cleared before the teardown steps, so an UpdateBag
        // reached from them returns at once.
        SingletonMonoBehaviour<BDUIManager>.Ins.ResetBDUIOrderInLayer();
        BugStatusFlg       = false;

        // The background shrinks back to the start width offset over 0.2 s, the width UpdateBag
        // grows from.
        float sizedelta = _bDUIItemVariable.itemBagStartWidthOffset;

        _imageBackGround.GetComponent<RectTransform>().DOSizeDelta(new Vector2(sizedelta,_bDUIItemVariable.itemBagHight),0.2f);
        // Icons are destroyed and the list emptied so no index points at a destroyed object.
        _items.ForEach(id =>{Destroy(id);});
        _items.Clear();

        _imageBag.GetComponent<UnityEngine.UI.Image>().sprite = _imageBagClose;
        //ゴミ箱の透明化
        _imageTrashBox.GetComponent<UnityEngine.UI.Image>().DOFade(0,0.1f);

        // The trash box and indicator are deactivated only in OnComplete, after the 0.1 s fade and
        // move, so the closing tween stays visible.
        _imageTrashBox.transform.DOLocalMove(_bDUIItemVariable.itemTrashBoxClosePos,0.1f).OnComplete(()=>{
            _imageTrashIndicatorIcon.SetActive(false);
            _imageTrashBox.SetActive(false);
        });
        // Unbinds status buttons left over from a target choice, which also restores grid and
        // trash input and clears the message and prompts.
        RemoveCharaStatusButtanAction();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        // Focus is cleared here and set to _saveTarget further down, after the battle command UI
        // has been refreshed.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        SingletonMonoBehaviour<BDUIManager>.Ins.DisablePanelBlackOut();
        SingletonMonoBehaviour<BDUIManager>.Ins.DestroyItemDescriptionBox();

        // The argument 0 is passed as is to UtilityManager.DungeonShourtCutControl.
        SingletonMonoBehaviour<UtilityManager>.Ins.DungeonShourtCutControl(0);
        // In battle control goes back to the battle screen: OnBattleScreen when PANCameraFlg is
        // set, otherwise the item flag is switched on again and the command UI updated.
        if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) != -1)
        {
            GameObject bs = SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle();
            if (bs.GetComponent<BattleManager>().PANCameraFlg){
                bs.GetComponent<BattleManager>().OnBattleScreen();
            }else
            {
                SingletonMonoBehaviour<BattleManager>.Ins.SwitchItemFLG(true);         
                SingletonMonoBehaviour<BattleManager>.Ins.UpdateCommand(false, true, false);
            }
        }
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();

        // _saveTarget is only written by touchBag, so this restores the focus from the most recent
        // touchBag open.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_saveTarget);
        ButtonInteractable(_buttonBugOpne, true);
        ButtonInteractable(_buttonBugClose, false);

        if(SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen() != null)
        {
            SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen().GetComponent<CutSceneManager>().IsShopAndBlock(true);
        }

        // Tutorial step hook, fired on every close that got past the open check.
        _tutorialActionCloseBag?.Invoke();
    }

    /// <summary>
    /// True while the empty-bag shake tween plays.
    /// </summary>
    bool BagShakeFlg;

    /// <summary>
    /// バッグ更新
    /// </summary>
    public void UpdateBag()
    {
        
        // Rebuilds the whole icon row from _itemDatas; it does nothing while the bag is closed and
        // closes the bag when the list has become empty.
        if(!BugStatusFlg){
            return;
        }
        // Grid and background children go back to the default color before the old icons are
        // destroyed.
        setColor(_bDUIItemVariable.ColorDefault);
        

        _imageTrashBox.GetComponent<UnityEngine.UI.Image>().sprite = _imageTrashBoxClose;
        // Destroy is deferred to the end of the current update, so the list is cleared here to
        // keep the new icons starting at index 0.
        _items.ForEach(id =>{Destroy(id);});
        _items.Clear();

        if(_itemDatas.Count == 0)
        {
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        
            // Emptying the bag, by the last use or drop, closes it instead of showing an empty
            // row.
            CloseItemBag();
            return;
        }
        // The trash box appears only outside battle, so dropping is not offered in battle.
        if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) == -1)
        {
            _imageTrashBox.SetActive(true);
            _imageTrashIndicatorIcon.SetActive(true);
            _imageTrashBox.GetComponent<UnityEngine.UI.Image>().DOFade(1,0.1f);

            _imageTrashBox.transform.DOLocalMove(_bDUIItemVariable.itemTrashBoxOpenPos,0.1f);
           
        }else
        {
            _imageTrashIndicatorIcon.SetActive(false);
            _imageTrashBox.SetActive(false);
        }

        RemoveCharaStatusButtanAction();

        // Re-enables this object's CanvasGroup, which WaitUseItem turns off during its wait.
        GetComponent<UnityEngine.CanvasGroup>().interactable = true;
        
        _imageBackGround.GetComponent<UnityEngine.UI.Image>().enabled = true;
        // Width is the start offset plus one itemWidth per entry plus 50; with an offset of 100,
        // itemWidth 80 and three entries that gives 100 + 240 + 50 = 390.
        float sizedelta = _bDUIItemVariable.itemBagStartWidthOffset;
        sizedelta = sizedelta + (_bDUIItemVariable.itemWidth * _itemDatas.Count) + 50;


        //背景サイズ調整
        _imageBackGround.GetComponent<RectTransform>().DOSizeDelta(new Vector2(sizedelta,_bDUIItemVariable.itemBagHight),waittime);

        //アイテムの生成
        int i = 0;
        // Icons are created in _itemDatas order so _items[i] matches _itemDatas[i].
        foreach (ItemData id in _itemDatas)
        {
            // cnt copies i for this iteration; the lambdas below capture cnt while i keeps
            // changing, so each icon reports its own index.
            int cnt = i;
            GameObject itemobj = Instantiate(_itemObjPrefab);
            // Looks up the master Item whose ID matches this entry; the icon sprite and item type
            // come from it.
            ITEM.Item item = _itemMaster.Items.Find(im =>im.ID == id.eITEMID);
            // Passing false keeps the prefab's local values so the grid layout places it.
            itemobj.transform.SetParent(_gridLayoutItem.transform,false);
            //アイテム画像格納
            itemobj.GetComponent<UnityEngine.UI.Image>().sprite = item.ITEMICON;
            // Every icon starts white and is grayed below only when it cannot be used in the
            // current screen.
            itemobj.GetComponent<UnityEngine.UI.Image>().color = new Color(1,1,1);
   
            // Three bindings per icon: highlight calls BDUIManager.OnSelectItemObject, click calls
            // OnSubmitItem, and pointer events also call OnSelectItemObject, all with this icon's
            // index.
            itemobj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => { SingletonMonoBehaviour<BDUIManager>.Ins.OnSelectItemObject(cnt,itemobj,0f); });
            itemobj.GetComponent<UnityEngine.UI.Button>().RemoveAllAndAddListener(() => { SingletonMonoBehaviour<BDUIManager>.Ins.OnSubmitItem(cnt,itemobj,0f); });
            SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(itemobj, (var) => { SingletonMonoBehaviour<BDUIManager>.Ins.OnSelectItemObject(cnt, itemobj, 0f); } );
            // BATTLE_ONLY is grayed outside battle, DUNGEON_ONLY inside battle and EVENT_ITEM
            // always; other types stay white.
            switch(item.eITEMTYPE)
            {
                case ITEM.EITEMTYPE.BATTLE_ONLY :
                    if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) == -1)
                    {
                        itemobj.GetComponent<UnityEngine.UI.Image>().color = _bDUIItemVariable.ColorGrayScale;
                    }
                    break;

                case ITEM.EITEMTYPE.DUNGEON_ONLY :
                    if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) != -1)
                    {
                        itemobj.GetComponent<UnityEngine.UI.Image>().color = _bDUIItemVariable.ColorGrayScale;
                    }
                    break;

                case ITEM.EITEMTYPE.EVENT_ITEM :

                    itemobj.GetComponent<UnityEngine.UI.Image>().color = _bDUIItemVariable.ColorGrayScale;
                    break;
            }
            _items.Add(itemobj);
            i++;
        }
        // Navigation is wired over the reversed row in Repeat wrap mode, and the list is reversed
        // back afterwards to restore the index match with _itemDatas.
        _items.Reverse();
        CALBETEC.SelectableUtility.SetHorizontalNavigation(_items.Select(GetObjButton), CALBETEC.SelectableUtility.SelectionWrapMode.Repeat, 1);
        _items.Reverse();
        // All other input surfaces are switched off while the bag is shown.
        ScreenControl(false);

        Debug.Log("SetModalPanelCloseBag");
        SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIOrderInLayer(_bDUIItemVariable.statusClose);
        // The rebuild ends by setting layer order statusClose and the modal close panel through
        // BDUIManager.
        SingletonMonoBehaviour<BDUIManager>.Ins.SetModalPanelCloseBag();
        
    }

    
    /// <summary>
    /// SelectしたアイテムIndex保存と、イベント関数を呼び出す。
    /// </summary>
    /// <param name="index"></param>
    public void SelectItem(int index)
    {
        // Highlights one entry and rebuilds its prompts: the pointer moves to icon index, the
        // select box is removed and the prompts are chosen by item type, ending with the select
        // prompt.
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true, 0, 1f);
        Debug.Log("==> Call SelectItem + index" + index.ToString());
        foreach (var i in _itemDatas)
        {
            Debug.Log("==> Call SelectItem + eITEMID" + i.eITEMID.ToString());
        }
        // Clears the pointer on every icon so only index keeps it.
        foreach (var i in _items)
        {
            i.GetComponent<ITEM.ItemObjManager>().SetPointer(false);
        }

        // Stored here so onTouchSubmit submits this entry.
        _selectItemSlot = index;

        

        // index must be valid for both _items and _itemDatas.
        _items[index].GetComponent<ITEM.ItemObjManager>().SetPointer(true);
        // 選択したアイテムID取得
        ITEM.Item item = _itemMaster.Items.Find(im =>im.ID == _itemDatas[index].eITEMID);

        DestorySelectBox();

        

        // Prompts are cleared and rebuilt on every highlight.
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        // Set by the tutorial to keep the close prompt off screen.
        if(!_hiddenCancelButton){
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonBugClose, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_CLOSE.ToString()), onTouch: () => SingletonMonoBehaviour<BDUIManager>.Ins.OnBDUIItemBag());
        }

        // アイテムのタイプにより表示とボタンの処理を分岐させる。
        switch (item.eITEMTYPE)
        {
            // ALLUSE always gets a use prompt, BATTLE_ONLY only in battle, DUNGEON_ONLY and
            // EVENT_ITEM none, and any other type a submit prompt; each of them calls
            // onTouchSubmit.
            case ITEM.EITEMTYPE.ALLUSE :
                //使用する処理を割り当てる
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonSubmit, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_USE.ToString()), onTouch: onTouchSubmit);
                
            break;
            
            case ITEM.EITEMTYPE.BATTLE_ONLY :

                //戦闘中以外は使用不可
                if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) != -1)
                {
                    //戦闘中であれば使用する処理を割り当てる
                    SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonSubmit, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_USE.ToString()), onTouch: onTouchSubmit);

                }
            break;

            case ITEM.EITEMTYPE.DUNGEON_ONLY :
                //使用決定以外を見えなくする
            break;

            case ITEM.EITEMTYPE.EVENT_ITEM :
                //イベントアイテムならば何もさせない
            break;
            
            default:    
            //使用決定ボタンを表示する
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonSubmit, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SUBMIT.ToString()), onTouch: onTouchSubmit);
        
            break;
            

        }
    
        
        
        // The select prompt is added last in every case.
        SetSelectShortCut();
    }

    /// <summary>
    /// Submits the entry last stored in _selectItemSlot.
    /// </summary>
    void onTouchSubmit(){
        SubmitItem(_selectItemSlot);
    }

    /// <summary>
    /// Adds the select prompt with no touch action.
    /// </summary>
    void SetSelectShortCut(){
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonSelectItem, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SELECTITEM.ToString()));
    }

    /// <summary>
    /// Confirms the chosen entry. An item blocked in the current screen only gets its icon
    /// refocused; otherwise the row is dimmed, the chosen icon lit and the flow branches on the
    /// item's target.
    /// </summary>
    public void SubmitItem(int index)
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
        Debug.Log("==> Call SelectedItem");
        
        SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
        // index must be valid for _itemDatas and _items, and its ID must exist in the item master.
        ITEM.Item item = _itemMaster.Items.Find(im => im.ID == _itemDatas[index].eITEMID);

        
        _selectItemSlot = index;
        // BATTLE_ONLY outside battle, DUNGEON_ONLY in battle and EVENT_ITEM anywhere return after
        // refocusing, so the tutorial hook below does not fire for them.
        switch(item.eITEMTYPE){
            case ITEM.EITEMTYPE.BATTLE_ONLY:
                if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) == -1){
                    GetObjButton(_items[index]).Select();
                    return;
                }
            
            break;
            case ITEM.EITEMTYPE.DUNGEON_ONLY:
                if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) != -1){
                    GetObjButton(_items[index]).Select();
                    return;
                }
            break;
            case ITEM.EITEMTYPE.EVENT_ITEM:
                GetObjButton(_items[index]).Select();
                return;


        }
        // Dims every icon, relights those usable in this screen through setColorSelect, then
        // forces the chosen icon to plain white.
        setColor(_bDUIItemVariable.ColorGrayScale);
        setColorSelect();
        _items[index].GetComponent<UnityEngine.UI.Image>().color = new Color(1,1,1);
        // PALYER opens character selection, ENEMY shows the select box, OTHER asks for
        // confirmation after the escape check and LANTERN asks for confirmation; other targets do
        // nothing further.
        switch (item.eTARGET)
        {
            case ITEM.ETARGET.PALYER :
                
                // ステータスバーを選択可能化
                ITEM.Item thisitem = _itemMaster.Items.Find(im=> im.ID == _itemDatas[index].eITEMID);
                // The icon pointer is taken off while a character is chosen; a RANGE item shows
                // the all-use message, others the single-use one.
                _items[index].GetComponent<ITEM.ItemObjManager>().SetPointer(false);
                if(thisitem.RANGE)
                    _systemMessage.SetSystemMessage(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ALL_USE),COMDATA.ETEXTTYPE.NOMAL);
                else
                    _systemMessage.SetSystemMessage(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_USE),COMDATA.ETEXTTYPE.NOMAL);
                // Grid and trash input stay off until RemoveCharaStatusButtanAction turns them
                // back on when the use is cancelled or made.
                _gridLayoutItem.GetComponent<UnityEngine.CanvasGroup>().interactable = false;
                _imageTrashBox.GetComponent<UnityEngine.CanvasGroup>().interactable = false;
                

                // Binds every character status button to this entry.
                SetPlayerNavi(index);
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
                if(!_hiddenCancelButton){
                    // Back returns to SelectItem for the same entry through UseItemCancel.
                    SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonCancel.gameObject, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), onTouch: () => { UseItemCancel(_items[index], index); });
                }
                // Submit applies the item to the character last highlighted, through
                // onTouchStetus.
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonSubmit, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SET.ToString()), onTouch: onTouchStetus);
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonSelectItem, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SELECTCHARA.ToString()));
                // Layer order switches to statusOpen while a character is chosen;
                // RemoveCharaStatusButtanAction sets statusClose again.
                SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIOrderInLayer(_bDUIItemVariable.statusOpen);
            break;

            case ITEM.ETARGET.ENEMY :
                
                //ボタンを見えなくする
                _imageTrashBox.GetComponent<UnityEngine.CanvasGroup>().interactable = false;
                _gridLayoutItem.GetComponent<UnityEngine.CanvasGroup>().interactable = false;
                
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
                if(!_hiddenCancelButton){
                    SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonCancel.gameObject, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), onTouch: () => { UseItemCancel(_items[index], index); });
                }
                
                // The select box's select button then calls UseItem(index, 0).
                OnItemObjectUseSelect(index, _items[index]);
                SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIOrderInLayer(_bDUIItemVariable.statusClose);
            break;

            case ITEM.ETARGET.OTHER:
                // 逃走不可の戦闘ならばエラーメッセージを出す。
                
                if( SingletonMonoBehaviour<BattleManager>.Ins.NotEscapeBattleFlg)
                {
                    // When NotEscapeBattleFlg is set a warning pops up and the selection is
                    // cancelled before any dialog; returning here skips the tutorial hook.
                    string description = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NOT_ESCAPE_DESC.ToString());
                    
                    SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(description,COMDATA.ETEXTTYPE.WARNING,2.0f);
                    UseItemCancel(_items[index], index);
                    return;
                }
                //ボタンを見えなくする
                _imageTrashBox.GetComponent<UnityEngine.CanvasGroup>().interactable = false;
                _gridLayoutItem.GetComponent<UnityEngine.CanvasGroup>().interactable = false;
                // Otherwise a yes/no dialog decides between UseItem and UseItemCancel.
                OnItemObjectUseDialog(index, _items[index]);
                SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIOrderInLayer(_bDUIItemVariable.statusClose);
            break;
            //ランタンだけ
            case ITEM.ETARGET.LANTERN:
            // The lantern path has no escape check and leaves grid and trash input as they are
            // before its dialog.
            OnItemObjectUseLanternDialog(index, _items[index]);
            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIOrderInLayer(_bDUIItemVariable.statusClose);
            break;

        }

        
        // Reached by every target branch except the blocked-escape return.
        _tutorialActionItemSelect?.Invoke();
    }
    /// <summary>
    /// Shows a yes/no dialog with the escape text. Yes calls UseItem(index, 0), so a non-RANGE item
    /// is checked and applied against _charaDatas[0]; no calls UseItemCancel. itemobject is not
    /// read.
    /// </summary>
    public void OnItemObjectUseDialog (int index, GameObject itemobject)
    {
        Debug.Log("==> Call OnItemObject");
        DestorySelectBox();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        UnityEngine.Events.UnityEvent yes = new UnityEvent();
        UnityEngine.Events.UnityEvent no = new UnityEvent();
        yes.AddListener(()=> UseItem(index, 0));
        no.AddListener(()=> UseItemCancel(_items[index], index));
        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ESCAPE_DESC),yes,false,null,no,false);

    }

    /// <summary>
    /// Same as OnItemObjectUseDialog but with the lantern text; yes also passes Seq 0.
    /// </summary>
    public void OnItemObjectUseLanternDialog (int index, GameObject itemobject)
    {
        Debug.Log("==> Call OnItemObject");
        DestorySelectBox();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        UnityEngine.Events.UnityEvent yes = new UnityEvent();
        UnityEngine.Events.UnityEvent no = new UnityEvent();
        yes.AddListener(()=> UseItem(index, 0));
        no.AddListener(()=> UseItemCancel(_items[index], index));
        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LANTERN_ITEM_DESC),yes,false,null,no,false);

    }

    /// <summary>
    /// Targetが敵ならば発生するイベント
    /// </summary>
    /// <param name="index"></param>
    /// <param name="itemobject"></param>
    public void OnItemObjectUseSelect (int index, GameObject itemobject)
    {
        // Creates the select box under this object, 50 units above its local origin at scale 1,
        // shows the use and drop labels and binds its select button to UseItem(index, 0).
        // itemobject is not read.
        Debug.Log("==> Call OnItemObject");
        DestorySelectBox();

        _selectBox = Instantiate(_selectBoxPrefab);
        _selectBox.transform.SetParent(this.gameObject.transform);
        _selectBox.transform.localScale = new Vector3(1,1,1);
        _selectBox.transform.localPosition = new Vector3(0,50,0);
        _selectBox.GetComponent<SelectBoxManager>().SetSelectBox(null, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_USE), null, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DROP), false);

        // The submit prompt is attached to the select box's select button.
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_selectBox.GetComponent<SelectBoxManager>().UiButtonSelect.gameObject, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SUBMIT.ToString()));
        _selectBox.GetComponent<SelectBoxManager>().UiButtonSelect.RemoveAllAndAddListener(() => UseItem(index, 0));

    }
    /// <summary>
    /// Destroys the current select box if there is one and nulls the field, so a second call does
    /// nothing.
    /// </summary>
    void DestorySelectBox()
    {
        if (_selectBox != null)
        {
            Destroy(_selectBox);
            _selectBox = null;
        }

    }

    /// <summary>
    /// Records which character a highlighted status button stands for and moves focus to that
    /// button.
    /// </summary>
    void onSelectStetus(int index, int SEQ, GameObject @object)
    {

        _statusSelectIndex = index;
        _statusSelectSEQ = SEQ;
        GetObjButton(@object).Select();


    }
    /// <summary>
    /// Applies the item to the recorded character; with no recorded highlight both values are still
    /// -1.
    /// </summary>
    void onTouchStetus(){
        UseItem(_statusSelectIndex,_statusSelectSEQ);
    }

    /// <summary>
    /// Makes the character status row choose a target for item index: each status button's click
    /// calls UseItem(index, SEQ), its highlight and pointer call onSelectStetus, navigation is
    /// clamped and the first status is focused. The status prefab list must not be empty.
    /// </summary>
    void SetPlayerNavi(int index)
    {
        
        
        List<GameObject> sprefabs = SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs();


        GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).blocksRaycasts = true;
        GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).interactable = true;

        foreach (GameObject ID in sprefabs)
        {
            // ステータスから必要な値を取ってくる。
            int SEQ = ID.GetComponent<BDUIStatusManager>().CharaSEQ;

            // 画面タップイベント
            GameObject eventobj = ID.GetComponent<BDUIStatusManager>().GetButtonObject();
            // Raycast target is turned on so touches reach the button;
            // RemoveCharaStatusButtanAction turns it off again.
            eventobj.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
            GetObjButton(eventobj).RemoveAllAndAddListener(() => { UseItem(index,SEQ); });
            GetCustomButton(eventobj).RemoveAllAndAddListenerOnSelect(() => { onSelectStetus(index, SEQ, eventobj); });
            SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(eventobj, (var) => {onSelectStetus(index, SEQ, eventobj); } );
        }
        // Clamp mode stops navigation at the ends, unlike the bag row, which wraps.
        CALBETEC.SelectableUtility.SetHorizontalNavigation(sprefabs.Select(GetObjButtonChild), CALBETEC.SelectableUtility.SelectionWrapMode.Clamp, 1);
        GetObjButtonChild(sprefabs[0]).Select();
        
    }

    



    /// <summary>
    /// Requires a UIShiny component on ob and calls Stop(true) on it.
    /// </summary>
    void StopUiShiny( GameObject ob)
    {
        ob.GetComponent<UIShiny>().Stop(true);
    }

    /// <summary>
    /// 使用可能なアイテムの色を戻す
    /// </summary>
    void setColorSelect()
    {
        // Relights icons usable in the current screen: ALLUSE always, BATTLE_ONLY in battle,
        // DUNGEON_ONLY outside battle; other icons keep the color setColor gave them. It walks
        // _itemDatas and indexes _items with the same counter, so both lists must have the same
        // length.
        int index = 0;
        _itemDatas.ForEach(id =>{
            ITEM.Item item = _itemMaster.Items.Find(im =>im.ID == id.eITEMID);
            switch(item.eITEMTYPE)
            {
                case ITEM.EITEMTYPE.ALLUSE :
                    _items[index].GetComponent<UnityEngine.UI.Image>().color = _bDUIItemVariable.ColorDefault;
                    break;

                case ITEM.EITEMTYPE.BATTLE_ONLY :
                    if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) != -1)
                    {
                        _items[index].GetComponent<UnityEngine.UI.Image>().color = _bDUIItemVariable.ColorDefault;
                    }
                    break;

                case ITEM.EITEMTYPE.DUNGEON_ONLY :
                    if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) == -1)
                    {
                        _items[index].GetComponent<UnityEngine.UI.Image>().color = _bDUIItemVariable.ColorDefault;
                    }
                    break;
            }
            index ++;
        });
        


    }

    /// <summary>
    /// 各アイテムと背景の子の色を変更する
    /// </summary>
    /// <param name="color"></param>
    void setColor(Color color)
    {
        // Sets color on each direct child of the grid and of the background that has an Image;
        // deeper descendants are not visited.
        Debug.Log("==> Call setColor");
        
        foreach (Transform item  in _gridLayoutItem.transform)
        {
            if(item.gameObject.GetComponent<UnityEngine.UI.Image>() != null)
            {
                item.gameObject.GetComponent<UnityEngine.UI.Image>().color = color;
            }
        }
        
        foreach (Transform item  in _imageBackGround.transform)
        {
            if(item.gameObject.GetComponent<UnityEngine.UI.Image>() != null)
            {
                item.gameObject.GetComponent<UnityEngine.UI.Image>().color = color;
            }
        }
    }

    /// <summary>
    /// The ?. operator tests C# null only, so it returns null for a null reference but not for a
    /// destroyed GameObject.
    /// </summary>
    UnityEngine.CanvasGroup GetCanvasGroup(GameObject obj) => obj?.GetComponent<UnityEngine.CanvasGroup>();

    /// <summary>
    /// Undoes SetPlayerNavi and returns the bag to plain browsing: layer order statusClose, status
    /// row input and raycast targets off, click and select listeners removed, navigation cleared,
    /// grid and trash input back on, message and prompts cleared, pointer hidden.
    /// </summary>
    void RemoveCharaStatusButtanAction()
    {
        SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIOrderInLayer(_bDUIItemVariable.statusClose);

        List<GameObject> sprefabs = SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs();
        GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).blocksRaycasts = false;
        GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).interactable = false;
        foreach (GameObject ID in sprefabs)
        {

            // 画面タップイベント
            GameObject eventobj = ID.GetComponent<BDUIStatusManager>().GetButtonObject();
            eventobj.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
            GetObjButton(eventobj).onClick.RemoveAllListeners();
            GetCustomButton(eventobj).RemoveAllListenerOnSelect();
        }

        CALBETEC.SelectableUtility.SetCleanNavigation(sprefabs.Select(GetObjButtonChild));

        _gridLayoutItem.GetComponent<UnityEngine.CanvasGroup>().interactable = true;
        _imageTrashBox.GetComponent<UnityEngine.CanvasGroup>().interactable = true;
        _systemMessage.SetCleanMessage();

        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();

        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        
    }

    /// <summary>
    /// Leaves target selection and goes back to highlighting the item; with a null obj only the
    /// unbinding runs.
    /// </summary>
    void UseItemCancel(GameObject obj, int index)
    {
        Debug.Log("==> Call UseItemCancel");
        RemoveCharaStatusButtanAction();
        if(obj != null)
        {
            Debug.Log("==> Call UseItemCancel obj");
            obj.GetComponent<ITEM.ItemObjManager>().SetPointer(true);
            SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
            obj.GetComponent<UnityEngine.UI.Button>().Select();
            // SelectItem rebuilds the prompts for the same entry after focus is restored.
            SelectItem(index);
        }
        
    }


    /// <summary>
    /// アイテムを使用する
    /// </summary>
    /// <param name="index">選択アイテム</param>
    /// <param name="Seq">選択キャラID</param>
    public void UseItem(int index, int Seq)
    {
        // Checks and applies entry index to character Seq, or to all characters for RANGE items,
        // then on success removes the entry from the save data.
        RemoveCharaStatusButtanAction();

        ITEM.Item item = _itemMaster.Items.Find(im =>im.ID == _itemDatas[index].eITEMID);

        Debug.Log("==> Call UseItem Name:" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT,item.ID.ToString()) + "SEQ" + Seq.ToString());
        bool Flg = false;
        string ErrorMsg = "";
        // Seq is used directly as an index into _charaDatas.
        if(!item.RANGE)
        {
            CHAR.CharaData charadata = _charaDatas[Seq];
            Flg = ItemUserCheck(item, charadata,ref ErrorMsg);        

            if(Flg == true)
            {
                ItemEffect(item, charadata);
            }
        }else
        {
            Flg = ItemUserCheckRang(item, ref ErrorMsg);        
            if(Flg == true)
            {
                // ItemEffect runs on each entry in _charaDatas once ItemUserCheckRang finds at
                // least one that qualifies.
                _charaDatas.ForEach(cd => ItemEffect(item, cd));
            }
        }

        if(Flg == false)
        {
            Debug.Log("no use item");

            // On failure the row is rebuilt, the same entry refocused and the error message popped
            // up.
            UpdateBag();
            SelectItemAuto(index);
            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(ErrorMsg,COMDATA.ETEXTTYPE.WARNING,2.0f);
        }else{
            Debug.Log("use item");
            // Removes the whole ItemData at index from the save list; _itemDatas is the same list.
            _saveData.itemDatas.RemoveAt(index);
            ItemSlotUpdate();
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.DECISION, false, 0, 1f);
            
            // Outside battle the row is rebuilt now; in battle ItemEffectSelect started
            // WaitUseItem (except for ESCAPE), which rebuilds after its wait.
            if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) == -1)
            {
                UpdateBag();
                SelectItemAuto(0);
            }
            
        }
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();

        // Fires whether the use succeeded or failed.
        _tutorialActionCharaSelect?.Invoke();

    }

    /// <summary>
    /// ターゲットがすべての場合に、一人でも条件を満たすキャラがいるか判定する
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    bool ItemUserCheckRang(ITEM.Item item,ref string ErrorMsg)
    {
        // For RANGE items: one flag per character, failing with the all-target warning only when
        // every flag is false; categories without a case pass. For example, with three characters
        // where one is dead and two are at full HP, the HP_HEAL flags are false, false, false and
        // the check fails.
        bool errcheck;
        List<bool> check = new List<bool>();
        switch (item.ITEMVALUE.EITEM_CATEGORY)
        {
            //HP回復
            case EIC.HP_HEAL :
            //HPが全快ならできない。

            _charaDatas.ForEach(cd =>{
                bool Flg = true;
                if(cd.DeathFlg == true)
                {
                    Debug.Log("死んでるから使用できない（）");
                    Flg = false;
                }
                if(cd.Hp == cd.currentHp)
                {
                    Debug.Log("HP全快アイテム使用不可");
                    Flg = false;
                }
                check.Add(Flg);
            });
            // errcheck stays true only if no flag was true.
            errcheck = true;
            check.ForEach(ck => {
                if(ck){
                errcheck = false;
                }
            });
            if(errcheck == true)
            {
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_ALL);
                return false;
            }

            break;
            
            //MP回復
            case EIC.MP_HEAL :

            _charaDatas.ForEach(cd =>{
                bool Flg = true;
                if(cd.DeathFlg == true)
                {
                    Debug.Log("死んでるから使用できない（）");
                    Flg = false;
                }
                // MP fullness is compared with the constant CommonData.MaxMP, not the character's
                // own Mp.
                if(COMDATA.CommonData.MaxMP == cd.currentMp)
                {
                    Debug.Log("HP全快アイテム使用不可");
                    Flg = false;
                }
                check.Add(Flg);
            });
            errcheck = true;
            check.ForEach(ck => {
                if(ck){
                errcheck = false;
                }
            });
            if(errcheck == true)
            {
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_ALL);
                return false;
            }

            break;
            //BUFF_DEBUFF
            case EIC.BUFF_DEBUFF :

            // BUFF_DEBUFF only requires that the master data lists a BUFF, DEBUFF or ANTI
            // sub-kind; characters are not inspected.
            List<BuffDebuffIndividualData> buffDEBuffs =  GetEBUFFDEBUFFIDs(item.ITEMMAGIC.eMAGICKINDs);
            if(buffDEBuffs == null)
            {
                Debug.Log("■■■■■■■■■■■マスターデータ設定ミス■■■■■■■■■■■■■■■■■■■■■■■■■■■■■");
                Debug.Log("■■■■■■■■■■■eMAGICKINDs■■■■■■■■■■■■■■■■■■■■■■■");
                return false;
            }
            //上書きはありエラーは出さない
            break;

            //蘇生系             
            case EIC.RESURRECTION :

            // Resurrection needs at least one character with both DeathFlg true and currentHp 0.
            _charaDatas.ForEach(cd =>{
                bool Flg = true;
                if(cd.DeathFlg == false)
                {
                    Debug.Log("生きているから使用できない（）");
                    Flg = false;
                }
                if(cd.currentHp != 0)
                {
                    Debug.Log("生きているから使用できない（）");
                    Flg = false;
                }
                check.Add(Flg);
            });
            errcheck = true;
            check.ForEach(ck => {
                if(ck){
                errcheck = false;
                }
            });
            if(errcheck == true)
            {
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_ALL);
                return false;
            }

            break;
            case EIC.ANTI :
            buffDEBuffs =  GetEBUFFDEBUFFIDs(item.ITEMMAGIC.eMAGICKINDs);
            if(buffDEBuffs == null)
            {
                Debug.Log("■■■■■■■■■■■マスターデータ設定ミス■■■■■■■■■■■■■■■■■■■■■■■■■■■■■");
                Debug.Log("■■■■■■■■■■■eMAGICKINDs■■■■■■■■■■■■■■■■■■■■■■■");
                return false;
            }
            // GetEBUFFDEBUFFIDs may return a BUFF or DEBUFF list if the item has one, so the list
            // compared here is taken from the ANTI entry itself.
            buffDEBuffs = item.ITEMMAGIC.eMAGICKINDs.Find(mg=>mg.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.ANTI).BUFFDEBUFFIDs;
            // A character qualifies when it carries any effect whose ID is in the ANTI list.
            foreach(CHAR.CharaData cd in _charaDatas){
                bool flg = false;
                foreach (BuffDebuffIndividualData bds in buffDEBuffs)
                {
                    if(cd.BuffDEBuffs.FindIndex(bd=>bd.ID == bds.EBUFFDEBUFFID) != -1){
                        flg = true;
                    }
                }
                check.Add(flg);
            }


            errcheck = true;
            check.ForEach(ck => {
                if(ck){
                errcheck = false;
                }
            });
            if(errcheck == true)
            {
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_ALL);
                return false;
            }
            break;

        }

        // Reached when the category passed or has no case.
        return true;
    }




    /// <summary>
    /// アイテムを使えるかチェックする
    /// </summary>
    /// <param name="item"></param>
    /// <param name="chara"></param>
    /// <returns></returns>
    bool ItemUserCheck(ITEM.Item item, CHAR.CharaData chara,ref string ErrorMsg)
    {
        //バトルONLY
        if(item.eITEMTYPE == ITEM.EITEMTYPE.BATTLE_ONLY)
        {
            //戦闘画面じゃなければエラーメッセージを出す。
            if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) == -1)
            {
                // ItemUserCheck tests one character: first the item type against the screen
                // (BATTLE_ONLY needs battle, DUNGEON_ONLY needs to be outside it), then rules by
                // category; the first failing rule writes ErrorMsg and returns false.
                Debug.Log("戦闘中ではない為使用できません");
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_NOT_BATTLE);
                return false;
            }
        }

        if(item.eITEMTYPE == ITEM.EITEMTYPE.DUNGEON_ONLY)
        {
             if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) != -1)
            {
                //ダンジョン画面じゃなければエラーメッセージを出す
                Debug.Log("ダンジョンじゃないので使用できません。");
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_NOT_DUNGEON);
                return false;
            }
        }
           

        // Categories with no case below pass.
        switch (item.ITEMVALUE.EITEM_CATEGORY)
        {
            //HP回復
            case EIC.HP_HEAL :
            //HPが全快ならできない。
            if(chara.Hp == chara.currentHp)
            {
                // The full-HP test comes before the death test, so a dead character whose Hp
                // equals currentHp gets the HP-max message.
                Debug.Log("HP全快アイテム使用不可");
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_HPMAX);
                return false;
            }
            
            //死んでたら使用できない
            if(chara.DeathFlg == true)
            {
                Debug.Log("キャラ死亡アイテム使用不可");
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_DEATH);
                return false;
            }
            break;
            
            //MP回復
            case EIC.MP_HEAL :
            //MPが最大ならできない
            if(chara.currentMp == COMDATA.CommonData.MaxMP)
            {
                Debug.Log("HP全快アイテム使用不可");
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_MPMAX);
                return false;
            }

            //死んでたら使用できない
            if(chara.DeathFlg == true)
            {
                Debug.Log("キャラ死亡アイテム使用不可");
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_DEATH);
                return false;
            }
            break;
            //BUFF_DEBUFF
            case EIC.BUFF_DEBUFF :
            // BUFF_DEBUFF refuses characters with DeathFlg set.
            if(chara.DeathFlg == true)
            {
                Debug.Log("キャラ死亡アイテム使用不可");
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_DEATH);
                return false;
            }

            //DEBUFF消去有ならば、DEBUFFの有無を判定する
            foreach (MAGIC.MagicSubKindData mg03 in item.ITEMMAGIC.eMAGICKINDs)
            {
                // With a DEBUFF_CLEAR sub-kind the result depends only on whether the character
                // has at least one DEBUFF-category effect, and the master data check below is
                // skipped; for example two buffs and no debuff fails with the no-debuff message.
                if(mg03.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.DEBUFF_CLEAR)
                {

                    int debuffNum = 0;
                    foreach (COMDATA.BUFFDEBUFF debuff in chara.BuffDEBuffs)
                    {
                        if(debuff.CATEGORY == EBUFFCATEGORY.DEBUFF)
                            debuffNum++;
                    }
                    if(debuffNum == 0)
                    {
                        ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MSG_ITEM_WARN_USEITEM_NOTDEBUFF);
                        return false;
                    }

                    return true;

                }
                    
            }

            // Without DEBUFF_CLEAR the item must have a BUFF, DEBUFF or ANTI list in its master
            // data.
            List<BuffDebuffIndividualData> buffDEBuffs =  GetEBUFFDEBUFFIDs(item.ITEMMAGIC.eMAGICKINDs);
            if(buffDEBuffs == null)
            {
                Debug.Log("■■■■■■■■■■■マスターデータ設定ミス■■■■■■■■■■■■■■■■■■■■■■■■■■■■■");
                Debug.Log("■■■■■■■■■■■eMAGICKINDs■■■■■■■■■■■■■■■■■■■■■■■");

                return false;
            }
            break;
            // The four HP-cost stat items refuse a character with DeathFlg set and currentHp 0.
            case EIC.HPMINUS_ATK :
            case EIC.HPMINUS_DEF :
            case EIC.HPMINUS_LUC :
            case EIC.HPMINUS_MP  :
            //死んでいたら使用できない
            if(chara.DeathFlg == true && chara.currentHp == 0)
            {
                Debug.Log("キャラ死亡アイテム使用不可");
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_DEATH);
                return false;
            }
            //HPが1の場合
            if(chara.Hp == 1)
            {
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_LIVE);
            }
            break;
            case EIC.RESET_SKIL :
            //死んでいたら使用できない
            if(chara.DeathFlg == true && chara.currentHp == 0)
            {
                Debug.Log("キャラ死亡アイテム使用不可");
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_DEATH);
                return false;
            }

            
            break;

            //バフが有るかどうか
            case EIC.BUFF_TURNUP :
            //死んでいたら使用できない
            if(chara.DeathFlg == true && chara.currentHp == 0)
            {
                Debug.Log("キャラ死亡アイテム使用不可");
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_DEATH);
                return false;
            }
            // BUFF_TURNUP needs at least one BUFF-category effect to extend.
            if(chara.BuffDEBuffs.FindIndex(b =>b.CATEGORY == EBUFFCATEGORY.BUFF) == -1)
            {
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_LIVE);
                return false;
            }
            break;

            case EIC.RESURRECTION :

            //死んでいなければならない
            if(chara.DeathFlg == false || chara.currentHp != 0)
            {
                // Resurrection is refused unless DeathFlg is true and currentHp is 0.
                Debug.Log("キャラ生存アイテム使用不可");
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_LIVE);

                return false;
            }

            break;

            case EIC.ANTI :

            if(GetEBUFFDEBUFFIDs(item.ITEMMAGIC.eMAGICKINDs) == null)
            {
                Debug.Log("■■■■■■■■■■■マスターデータ設定ミス■■■■■■■■■■■■■■■■■■■■■■■■■■■■■");
                Debug.Log("■■■■■■■■■■■eMAGICKINDs■■■■■■■■■■■■■■■■■■■■■■■");
                return false;
            }

            // The list checked is the ANTI entry's; at least one of its IDs must be on the
            // character.
            List<BuffDebuffIndividualData> buffDEBuffs02 = item.ITEMMAGIC.eMAGICKINDs.Find(mg=>mg.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.ANTI).BUFFDEBUFFIDs;
            bool flg02 = false;
            foreach (BuffDebuffIndividualData bds in buffDEBuffs02)
            {
                if(chara.BuffDEBuffs.FindIndex(bd => bd.ID == bds.EBUFFDEBUFFID ) != -1)
                {
                    flg02 = true;
                }
            }

            //影響を受けているバフが無ければ使用不可
            if(flg02 == false)
            {
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN);
                return false;
            }
            break;
            case EIC.ESCAPE :
            // ESCAPE is refused in battles flagged as non-escapable.
            if(SingletonMonoBehaviour<BattleManager>.Ins.NotEscapeBattleFlg == true)
            {
                ErrorMsg = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN);
                return false;
            }
            break;

        }

        return true;
    }


    /// <summary>
    /// アイテムの効果を発動
    /// </summary>
    /// <param name="item"></param>
    /// <param name="chara"></param>
    void ItemEffect(ITEM.Item item, CHAR.CharaData chara)
    {
        //表示用バフ
        int buftxt = 0;
        // Applies a checked item to one character: plays the item's sound, then by category edits
        // stats here, lets ItemEffectSelect do all the work, or both. Outside battle
        // ItemEffectSelect runs the dungeon effect; in battle it passes the item to BattleManager.
        string txt;
        List<GameObject> sprefabs = SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs();
        //ユーズアイテムに変える
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(item.SE, 1f);
        switch (item.ITEMVALUE.EITEM_CATEGORY)
        {
            //HP回復
            case EIC.HP_HEAL :
            //回復量はマスターデータから参照


            buftxt = GetValue(item.ITEMVALUE, chara.currentHp, chara.Hp);
            // GetValue caps the heal at the missing HP; with Hp 100, currentHp 90 and a fixed
            // VALUE of 30 the amount is 10 and txt is "+10".
            txt = "+"+ buftxt.ToString();
            

            // In battle currentHp is not changed here; only ItemEffectSelect runs.
            if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) != -1)
            {
                ItemEffectSelect(item,chara);
            }else
            {
                // Outside battle the HP is added first, then the effect plays and the amount pops
                // up on the status prefab at index chara.SEQ.
                chara.currentHp += buftxt;

                ItemEffectSelect(item,chara);
                //ダンジョンでもポップアップ表示出す
                sprefabs[chara.SEQ].GetComponent<BDUIStatusManager>().SetPopText(txt, _bDUIItemVariable.ColorUseItemHpHeal);
            }

            break;
            //MP回復
            case EIC.MP_HEAL :
            ItemEffectSelect(item,chara);
            break;

            //BUFF_DEBUFF
            case EIC.BUFF_DEBUFF :
            
            ItemEffectSelect(item,chara);

            break;

            //MP増加
            case EIC.HPMINUS_MP :
            //HPをマイナスにする
            chara.Hp -= Mathf.FloorToInt(chara.Hp * (item.ITEMVALUE.VALUE / 100));
            //HPマイナス後HP超過現象で再度現在HPをセット
            if(chara.Hp < chara.currentHp)
                chara.currentHp = chara.Hp;

            // Hp has already been lowered by Mathf.FloorToInt(Hp * (VALUE / 100)) and currentHp
            // brought down to it; VALUE_SUB is then added to Mp, MpGain and currentMp alike.
            chara.Mp += (int)item.ITEMVALUE.VALUE_SUB;
            chara.MpGain += (int)item.ITEMVALUE.VALUE_SUB;
            chara.currentMp += (int)item.ITEMVALUE.VALUE_SUB;
            ItemEffectSelect(item,chara);
            break;
            
            //ATK増加
            case EIC.HPMINUS_ATK :
            //減少量はマスターデータから参照するが、HPは現在HPが減少するように設定しないといけない。

            //HPをマイナスにする
            chara.Hp -= Mathf.FloorToInt(chara.Hp * (item.ITEMVALUE.VALUE / 100));
            //HPマイナス後HP超過現象で再度現在HPをセット
            if(chara.Hp < chara.currentHp)
                chara.currentHp = chara.Hp;

            // Same HP cost as the MP case, with VALUE_SUB going to Atk.
            chara.Atk += (int)item.ITEMVALUE.VALUE_SUB;
            ItemEffectSelect(item,chara);
            break;
            
            

            //DEF増加
            case EIC.HPMINUS_DEF :
            //減少量はマスターデータから参照するが、HPは現在HPが減少するように設定しないといけない。

            //HPをマイナスにする
            chara.Hp -= Mathf.FloorToInt(chara.Hp * (item.ITEMVALUE.VALUE / 100));
            //HPマイナス後HP超過現象で再度現在HPをセット
            if(chara.Hp < chara.currentHp)
                chara.currentHp = chara.Hp;

            // Same HP cost, with VALUE_SUB going to Def.
            chara.Def += (int)item.ITEMVALUE.VALUE_SUB;
            ItemEffectSelect(item,chara);
            break;

            //LUC増加
            case EIC.HPMINUS_LUC :
            //減少量はマスターデータから参照するが、HPは現在HPが減少するように設定しないといけない。

            //HPをマイナスにする
            chara.Hp -= Mathf.FloorToInt(chara.Hp * (item.ITEMVALUE.VALUE / 100));
            //HPマイナス後HP超過現象で再度現在HPをセット
            if(chara.Hp < chara.currentHp)
                chara.currentHp = chara.Hp;

            // Same HP cost, with VALUE_SUB going to Luc.
            chara.Luc += (int)item.ITEMVALUE.VALUE_SUB;
            ItemEffectSelect(item,chara);
            break;
            //ランタンに光量を付与
            case EIC.LANTERN :
            //光量はマスターデータから参照して加算する
            _saveData.currentDungeon.CurrentLantan += (int)item.ITEMVALUE.VALUE;
            // VALUE has been added to the current dungeon's lantern amount; chara is only passed
            // on to ItemEffectSelect.
            ItemEffectSelect(item,chara);

            break;
            //BUFF_TURNUP
            case EIC.BUFF_TURNUP :
            //バフ効果のターン数を追加する。
            //変動量はマスターデータ
            foreach (var cbd in chara.BuffDEBuffs)
            {
                // Every BUFF-category effect gains VALUE turns and debuffs keep theirs; for
                // example VALUE 2 makes a 3-turn buff last 5 turns.
                if(cbd.CATEGORY == EBUFFCATEGORY.BUFF)
                {
                    
                    cbd.TURN += (int)item.ITEMVALUE.VALUE;
                }
            }

            ItemEffectSelect(item,chara);
            break;

            // スキルポイントのリセット                                                                                        
            case EIC.RESET_SKIL :

            // Each equipped ability's VALUE is taken back from the stat its type raised: HP from
            // Hp, ATTACK from Atk, DEFENSE from Def, HEAL from Luc, and DODGE takes nothing.
            foreach (var ab in chara.PlayerData.currentLacryma.AbilityIds)
            {
                //戻したスキルの分ステータスを消費 
                var ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a=>a.ID == ab);
                buftxt = ability.VALUE;
                switch (ability.eVALUTYPE)
                {
                    case ABILITY.EABILITYTYPE.HP :
                    chara.Hp -=buftxt;
                        if(chara.Hp < 0)
                        {
                            // A negative Hp becomes 1 and currentHp is then lowered to Hp; for
                            // example Hp 50 minus 60 gives -10, which becomes 1.
                            chara.Hp = 1;
                        }
                        if(chara.Hp < chara.currentHp)
                            chara.currentHp = chara.Hp;
                        break;
                    case ABILITY.EABILITYTYPE.ATTACK :
                        chara.Atk -=buftxt;
                        if(chara.Atk < 0)
                        {
                            chara.Atk = 0;
                        }
                        break;

                    case ABILITY.EABILITYTYPE.DEFENSE :
                        chara.Def -=buftxt;
                        if(chara.Def < 0)
                        {
                            chara.Def = 0;
                        }
                        break;
                                        
                    case ABILITY.EABILITYTYPE.HEAL :
                        chara.Luc -=buftxt;
                        if(chara.Luc < 0)
                        {
                            chara.Luc = 0;
                        }
                        break; 
                    case ABILITY.EABILITYTYPE.DODGE :
                        break;
                }           
            }

            //ID配列の空
            chara.PlayerData.currentLacryma.AbilityIds.Clear();
            //フレックスチェン配列の空
            chara.PlayerData.currentLacryma.flexChains.Clear();

            //マトリクス配列のフレックスチェンをイニットに戻す
            foreach (var abm in chara.PlayerData.currentLacryma.AbilityMatrices)
            {
                // After the ID and flex-chain lists are cleared, matrices whose MATRIX_ID equals
                // ABILITY_MATRIX_DEFAULT get AB_FLEX_CHAIN_00 back.
                if(abm.MATRIX_ID == COMDATA.CommonData.ABILITY_MATRIX_DEFAULT)
                {
                    abm.ID = ABILITY.EABILITID.AB_FLEX_CHAIN_00;
                }
            }
            
            //現在HPの再セット
            int value = Mathf.FloorToInt(chara.Hp * (item.ITEMVALUE.VALUE / 100));
            // Hp and currentHp then both rise by Mathf.FloorToInt(Hp * (VALUE / 100)), taken from
            // the Hp left after the refund.
            chara.Hp += value;
            chara.currentHp += value;

            ItemEffectSelect(item,chara);

            break;
            //スキルの入れ替え（チェーン優先）
            case EIC.RESET_CHAIN :
            
            // Clearing _rareget lets ChangeRareSkill award at most one rare skill during this use;
            // the effect starts before the matrices change.
            _rareget = false;
            ItemEffectSelect(item,chara);

            foreach (var abm in chara.PlayerData.currentLacryma.AbilityMatrices)
            {
                
                ABILITY.EABILITID newEAbiliteis = ABILITY.EABILITID.AB_NONE;
                
                // Only matrix slots whose ID is not in AbilityIds are rerolled, and slots holding
                // a FLEX_COMBO_PLUS ability are kept.
                if(chara.PlayerData.currentLacryma.AbilityIds.Count(id => id == abm.ID) <= 0)//同じものが二つ無いように
                {
                    //マスターデータに影響を及ぼさないように退避 
                    ABILITY.Ability backupAbility = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a=>a.ID == abm.ID);

                    if(backupAbility.eVALUTYPE != ABILITY.EABILITYTYPE.FLEX_COMBO_PLUS)
                    {
                        //キャラ情報からマスターのスキルアビリティデータを割り出し
                        CHAR.Chara mastercharacter = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c =>c.ID == chara.PlayerData.eCHARAID);


                        // First pass, in master order: GetChangeIDChain returns the first
                        // same-level FLEX_COMBO_PLUS ability the character does not hold, so such
                        // a candidate wins over normal skills.
                        foreach (var ab in mastercharacter.eABILITIEs)
                        {
                            newEAbiliteis = GetChangeIDChain(chara, ab, backupAbility);
                            if(newEAbiliteis != ABILITY.EABILITID.AB_NONE){
                                break;
                            }
                        }

                        // Failing that, normal skills are drawn with GetChangeID, walking the
                        // master list forwards or backwards on a coin flip; GetChangeID accepts
                        // each valid candidate only 60 % of the time, so the walk order decides
                        // which candidates get the first chances.
                        if(newEAbiliteis == ABILITY.EABILITID.AB_NONE)
                        {

                            //ランダム0.5で取得順序スワップ
                            if(CALBETECRandom.Range(0f,1f) > 0.5f)
                            {
                                foreach (var ab in mastercharacter.eABILITIEs)
                                {
                                    newEAbiliteis = GetChangeID(chara, ab, backupAbility);
                                    if(newEAbiliteis != ABILITY.EABILITID.AB_NONE)
                                    {
                                        break;
                                    } 

                                }
                            }else
                            {
                                foreach (var ab in mastercharacter.eABILITIEs.AsEnumerable().Reverse())
                                {
                                    newEAbiliteis = GetChangeID(chara, ab, backupAbility);
                                    if(newEAbiliteis != ABILITY.EABILITID.AB_NONE)
                                    {
                                        break;
                                    } 
                                }
                            }

                        }

                        // A slot with no accepted candidate keeps its old ability.
                        if(newEAbiliteis != ABILITY.EABILITID.AB_NONE){
                            abm.ID = newEAbiliteis;
                        }
                    }
                }
            }
            
            
            break;

            //スキルのリセット                                                                                        
            case EIC.RESET :
            // Like RESET_CHAIN without the flex-chain pass: the rare draw is re-armed, the effect
            // plays, and each eligible slot is rerolled with GetChangeID in a random walk order.
            _rareget = false;
            ItemEffectSelect(item,chara);


            foreach (var abm in chara.PlayerData.currentLacryma.AbilityMatrices)
            {
                ABILITY.EABILITID newEAbiliteis = ABILITY.EABILITID.AB_NONE;
                if(chara.PlayerData.currentLacryma.AbilityIds.Count(id => id == abm.ID) <= 0)//同じものが二つ無いように
                {
                    
                    
                    //マスターデータに影響を及ぼさないように退避 
                    ABILITY.Ability backupAbility = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a=>a.ID == abm.ID);

                    if(backupAbility.eVALUTYPE != ABILITY.EABILITYTYPE.FLEX_COMBO_PLUS)
                    {
                        //キャラ情報からマスターのスキルアビリティデータを割り出し
                        CHAR.Chara mastercharacter = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c =>c.ID == chara.PlayerData.eCHARAID);


                        //ランダム0.5で取得順序スワップ
                        if(CALBETECRandom.Range(0f,1f) > 0.5f)
                        {
                            foreach (var ab in mastercharacter.eABILITIEs)
                            {
                                newEAbiliteis = GetChangeID(chara, ab, backupAbility);
                                if(newEAbiliteis != ABILITY.EABILITID.AB_NONE){
                                    break;
                                }
                            }
                        }else
                        {
                            foreach (var ab in mastercharacter.eABILITIEs.AsEnumerable().Reverse())
                            {
                                newEAbiliteis = GetChangeID(chara, ab, backupAbility);
                                if(newEAbiliteis != ABILITY.EABILITID.AB_NONE){
                                    break;
                                }
                            }
                        }

                        if(newEAbiliteis != ABILITY.EABILITID.AB_NONE){
                            abm.ID = newEAbiliteis;
                        }
                    }
                }
            }

            break;

            case EIC.RESURRECTION :
            //復活
            //回復量は最大HPに対して静的
            //戦闘中の場合はHPが追加等されないので追加されているような表示をする
            buftxt = GetValue(item.ITEMVALUE, chara.currentHp, chara.Hp);
            // GetValue caps the revive amount at Hp; with Hp 120, currentHp 0 and a proportional
            // VALUE of 0.5 it is 60, shown as "+60".
            txt = "+"+ buftxt.ToString();
            

            // In battle only ItemEffectSelect runs; outside battle DeathFlg is cleared and
            // currentHp raised before the effect and pop text.
            if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) != -1)
            {
                ItemEffectSelect(item,chara);
            }else
            {
                chara.DeathFlg = false;
                chara.currentHp = chara.currentHp + buftxt;

                ItemEffectSelect(item,chara);
                //ダンジョンでもポップアップ表示出す
                sprefabs[chara.SEQ].GetComponent<BDUIStatusManager>().SetPopText(txt, _bDUIItemVariable.ColorUseItemHpHeal);
            }
            break;
            
            // ANTI and ESCAPE, like the default case, change nothing here and leave the work to
            // ItemEffectSelect.
            case EIC.ANTI:
            case EIC.ESCAPE :
            ItemEffectSelect(item,chara);

            break;


            default:
            ItemEffectSelect(item,chara);
            break;

            
        }
    }

    ABILITY.EABILITID GetChangeID(CHAR.CharaData chara, ABILITY.EABILITID ab, ABILITY.Ability abilitybefor){
        //特定のスキルをIDで取得スキルを入れかえたいIDに変更
        ABILITY.Ability abilityafter = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a=>a.ID == ab);

        // Rejects candidate ab when it has LOST_FLG, a level different from the replaced ability,
        // type FLEX_COMBO_PLUS, or is already in a matrix or in AbilityIds; a candidate that
        // passes is accepted with probability 0.6 and then put through ChangeRareSkill, otherwise
        // AB_NONE comes back.
        if(abilityafter.LOST_FLG) return ABILITY.EABILITID.AB_NONE;

        //レアリティ
        if(abilityafter.LV != abilitybefor.LV) return ABILITY.EABILITID.AB_NONE;

        //フレスキルは対象外
        if(abilityafter.eVALUTYPE == ABILITY.EABILITYTYPE.FLEX_COMBO_PLUS)
            return ABILITY.EABILITID.AB_NONE;
        
        //そのIDがそのマトリクスに既に装着されていない。
        if(chara.PlayerData.currentLacryma.AbilityMatrices.Count(id => id.ID == abilityafter.ID) > 0)
        {
            return ABILITY.EABILITID.AB_NONE;
        }
        //そのIDがキャラのスキルリストに入っていない。
        if(chara.PlayerData.currentLacryma.AbilityIds.Count(id => id == abilityafter.ID) > 0)
        {
            return ABILITY.EABILITID.AB_NONE;
        }
        
        //スキルを入れ替える確率
        if(CALBETECRandom.Range(0f,1f) < 0.6f)
            return ChangeRareSkill(abilityafter, chara);
        else
            return ABILITY.EABILITID.AB_NONE;
    }

    /// <summary>
    /// Re-armed at the start of RESET and RESET_CHAIN and set once a rare skill is awarded.
    /// </summary>
    bool _rareget = false;//レアスキルの抽選はひとつのリストにつき一回
    ABILITY.EABILITID ChangeRareSkill(ABILITY.Ability ability, CHAR.CharaData chara)
    {
        
        // By default the accepted candidate is returned unchanged.
        ABILITY.EABILITID ret = ability.ID;
        if(_rareget)
        {
            Debug.Log("Rareスキル抽選済みなのでスルー");
            return ret;
        }
        // Only a draw above 0.95 gets a rare roll, and only when cut CLEAR_FLG_M00 is cleared.
        float rarerand = CALBETECRandom.Range(0f, 1f);
        Debug.Log("Rareスキル抽選確率:" + rarerand.ToString());
        if(rarerand > 0.95f){
            ABILITY.EABILITID rareid = ABILITY.EABILITID.AB_NONE;
            Debug.Log("Rareスキル抽選!抽選前ID:" + ret.ToString());
            if(SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_M00))
            {
                // rand picks the row and a second draw above 5 picks the table. In the first table
                // rand 9 gives AB_BUFF_ATK_GAIN_Start and rand 0 or 1 gives nothing; in the second
                // rand 9 gives AB_BUFF_ATK_Red and rand 0 gives nothing.
                int rand = CALBETECRandom.Range(0, 10);
                if(CALBETECRandom.Range(0,10) > 5)
                {
                    if(rand > 8){        
                        rareid = ABILITY.EABILITID.AB_BUFF_ATK_GAIN_Start;
                        
                    }else if(rand > 7){
                        rareid = ABILITY.EABILITID.AB_BUFF_DEF_GAIN_Start;

                    }else if(rand > 6){
                        rareid = ABILITY.EABILITID.AB_BUFF_CRITICAL_GAIN_Start;

                    }else if(rand > 5){
                        rareid = ABILITY.EABILITID.AB_BUFF_CHAINFX_GAIN_Start;

                    }else if(rand > 4){
                        rareid = ABILITY.EABILITID.AB_BUFF_CRITFX_GAIN_Start;

                    }else if(rand > 3){
                        rareid = ABILITY.EABILITID.AB_CHAIN_HAND_BOOST;

                    }else if(rand > 1){
                        rareid = ABILITY.EABILITID.AB_UPGRADE_UP01;

                    }
                }else
                {
                    if(rand > 8){        
                        rareid = ABILITY.EABILITID.AB_BUFF_ATK_Red;
                        
                    }else if(rand > 7){
                        rareid = ABILITY.EABILITID.AB_BUFF_DEF_Red;

                    }else if(rand > 6){
                        rareid = ABILITY.EABILITID.AB_BUFF_CRITICAL_Red;

                    }else if(rand > 5){
                        rareid = ABILITY.EABILITID.AB_BUFF_CRITFX_Red;

                    }else if(rand > 4){
                        rareid = ABILITY.EABILITID.AB_BUFF_CHAINFX_Red;

                    }else if(rand > 3){
                        rareid = ABILITY.EABILITID.AB_BUFF_DODGE_Red;

                    }else if(rand > 2){
                        rareid = ABILITY.EABILITID.AB_REDRAW_PLUS;

                    }else if(rand > 0){
                        rareid = ABILITY.EABILITID.AB_UPGRADE_UP03;

                    }
                }
                
            }

            // A drawn rare is used only if the character has it neither in a matrix nor in
            // AbilityIds; then _rareget blocks further rare draws for this use.
            if(rareid != ABILITY.EABILITID.AB_NONE)
            {
                if(chara.PlayerData.currentLacryma.AbilityMatrices.Count(id => id.ID == rareid) == 0 &&
                chara.PlayerData.currentLacryma.AbilityIds.Count(id => id == rareid) == 0)
                {
                    _rareget = true;
                    Debug.Log("Rareスキル習得済みではないのであたり！" + rareid.ToString());
                    return rareid;
                }else
                {
                    Debug.Log("Rareスキル習得みなのではずれ！" + rareid.ToString());
                }
            
            }else
            {
                Debug.Log("Rareスキル抽選漏れ！" + rareid.ToString());
            }
            
        
        }else
        {
            Debug.Log("Rareスキル抽選漏れ！" + rarerand.ToString());
        }

        return ret;

    }

    ABILITY.EABILITID GetChangeIDChain(CHAR.CharaData chara, ABILITY.EABILITID ab, ABILITY.Ability abilitybefor){
        //特定のスキルをIDで取得スキルを入れかえたいIDに変更

        ABILITY.Ability abilityafter = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a=>a.ID == ab);

        // Applies the same LOST_FLG, level and not-yet-held rules as GetChangeID, but draws no
        // random numbers and can return only FLEX_COMBO_PLUS candidates.
        if(abilityafter.LOST_FLG) return ABILITY.EABILITID.AB_NONE;
        
        //レアリティ
        if(abilityafter.LV != abilitybefor.LV) return ABILITY.EABILITID.AB_NONE;


        //そのIDがそのマトリクスに既に装着されていない。
        if(chara.PlayerData.currentLacryma.AbilityMatrices.Count(id => id.ID == abilityafter.ID) > 0)
        {
            return ABILITY.EABILITID.AB_NONE;
        }
        //そのIDがキャラのスキルリストに入っていない。
        if(chara.PlayerData.currentLacryma.AbilityIds.Count(id => id == abilityafter.ID) > 0)
        {
            return ABILITY.EABILITID.AB_NONE;
        }


        //フレックスチェン
        if(abilityafter.eVALUTYPE == ABILITY.EABILITYTYPE.FLEX_COMBO_PLUS)
        {
            return abilityafter.ID;
            
        }
        return ABILITY.EABILITID.AB_NONE;
    }

    int GetValue(ItemValue itemValue, int currentvalue,int MaxValue){
        int value = 0;
        // Returns the amount to add, never more than MaxValue - currentvalue. Fixed mode adds
        // VALUE: Max 100, current 70, VALUE 50 gives 30. Proportional mode adds round(Max *
        // VALUE): Max 100, current 40, VALUE 0.3 gives 30.
        if(itemValue.FIXED_VALUE_FLG)
        {
            if(MaxValue < currentvalue + itemValue.VALUE)
            {
                value = MaxValue - currentvalue;
            }else
            {
                value = (int)itemValue.VALUE;
            }
        }else
        {
            int Target = Mathf.RoundToInt(MaxValue * itemValue.VALUE);
            if(MaxValue < Target + currentvalue)
            {

                value = MaxValue - currentvalue;
            }else
            {

                value = Target;
            }
        }
        return value;
    }
    
    /// <summary>
    /// アイテムスロットから消えるまでの待機
    /// </summary>
    /// <param name="wait"></param>
    /// <returns></returns>
    IEnumerator WaitUseItem(float wait)
    {
        // Hides the bag with alpha 0 and input off, removes the blackout panel and description
        // box, waits wait seconds, then shows the bag again, rebuilds the row and focuses the
        // first icon.
        gameObject.GetComponent<UnityEngine.CanvasGroup>().alpha = 0;
        SingletonMonoBehaviour<BDUIManager>.Ins.DisablePanelBlackOut();
        SingletonMonoBehaviour<BDUIManager>.Ins.DestroyItemDescriptionBox();
        gameObject.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = false;
        gameObject.GetComponent<UnityEngine.CanvasGroup>().interactable = false;
        Debug.Log("==> call WaitUseItem");
        // Control returns to the caller here; the rest runs after the wait.
        yield return new WaitForSeconds(wait); 

        gameObject.GetComponent<UnityEngine.CanvasGroup>().alpha = 1;
        gameObject.GetComponent<UnityEngine.CanvasGroup>().blocksRaycasts = true;
        gameObject.GetComponent<UnityEngine.CanvasGroup>().interactable = true;
        UpdateBag();
        SelectItemAuto(0);
    }






    /// <summary>
    /// Routes an effect by screen: outside battle it runs the dungeon effect and returns; in battle
    /// it starts WaitUseItem with the item's ITEM_EFFECT_WAIT, except for ESCAPE, and hands the
    /// item to BattleManager.
    /// </summary>
    public void ItemEffectSelect(ITEM.Item item, CHAR.CharaData chara)
    {
        Debug.Log("==> Call ItemEffectSelect");

        //フィールド画面にいるかどうか
        if(SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs.FindIndex(cs => cs == COMDATA.ESCREEN.BATTLE) == -1)
        {
            ItemEffectDungeon(item,chara);
            return;
        }else
        {
            if(item.ITEMVALUE.EITEM_CATEGORY != EIC.ESCAPE)
            {
                
                StartCoroutine(WaitUseItem(item.ITEMMAGIC.ITEM_EFFECT_WAIT));
            }
            ItemEffectBattle(item,chara);
        }
    }

    public void ItemEffectBattle(ITEM.Item item, CHAR.CharaData chara)
    {
        Debug.Log("==> Call ItemEffectBattle");
        // The character is named to BattleManager by chara.SEQ.
        _gameManager.GetScreenBattle().GetComponent<BattleManager>().UseItem(item, chara.SEQ, false);
    }
    public void ItemEffectDungeon(ITEM.Item item, CHAR.CharaData chara){
        Debug.Log("==> Call ItemEffectDungeon");
        // Passes the item's VOLUMEPARMS with EMAINCAMERA to GameManager.SetProcessing.
        _gameManager.SetProcessing(item.ITEMMAGIC.VOLUMEPARM.VOLUMEPARMS, GameManager.ECAMERATYPE.EMAINCAMERA, false);
    }



    /// <summary>
    /// Removes entry index from the save list, clears the description board and updates the slot
    /// text; the icon row is not rebuilt here, CloseTrashBox does that after a drop.
    /// </summary>
    public void DropItem(int index)
    {
        Debug.Log("==> Call DropItem");
        _saveData.itemDatas.RemoveAt(index);
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
        ItemSlotUpdate();
    }

    #region 説明文

    /// <summary>
    /// idでItemを取ってくる。
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public ITEM.Item GetItem(int index)
    {
        // Master Item for bag entry index; index is not range-checked.
        return _itemMaster.Items.Find(im =>im.ID == _itemDatas[index].eITEMID);
    }


    /// <summary>
    /// Description for bag entry index, built by UtilityManager.MakeItemDesc and filled in by
    /// StringFormatting.
    /// </summary>
    public string GetDiscription(int index)
    {
        ITEM.Item item = _itemMaster.Items.Find(im =>im.ID == _itemDatas[index].eITEMID);
        return StringFormatting(SingletonMonoBehaviour<UtilityManager>.Ins.MakeItemDesc(item.ID), item);
    }
    
    
    /// <summary>
    /// Returns the BUFFDEBUFFIDs list of the first sub-kind found in the order BUFF, DEBUFF, ANTI,
    /// or null when the input is null or has none of them.
    /// </summary>
    List<BuffDebuffIndividualData> GetEBUFFDEBUFFIDs(List<MAGIC.MagicSubKindData> magicSubKindDatas)
    {
        
        if(magicSubKindDatas == null)
        {
            return null;
        }
        if(magicSubKindDatas.FindIndex(mg=>mg.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.BUFF) != -1)
        {
            return magicSubKindDatas.Find(mg=>mg.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.BUFF).BUFFDEBUFFIDs;
        }else if(magicSubKindDatas.FindIndex(mg=>mg.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.DEBUFF) != -1)
        {
            return magicSubKindDatas.Find(mg=>mg.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.DEBUFF).BUFFDEBUFFIDs;
        }else if(magicSubKindDatas.FindIndex(mg=>mg.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.ANTI) != -1)
        {
            return magicSubKindDatas.Find(mg=>mg.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.ANTI).BUFFDEBUFFIDs;
        }

        return null;
    }
    

    /// <summary>
    /// 説明文の文字列フォーマット
    /// 読み込んだデータに文字列を入れる
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    string StringFormatting(string descriptiontext, ITEM.Item item)
    {

        //それぞれのタグをチェックして値に置き換える。
        //パーセンテージは計算して文字列にする。


        if(item.ITEMVALUE.EITEM_CATEGORY == EIC.BUFF_DEBUFF)
        {
            
            // Fills the description's <T>, <D>, <P> and <G> tags, puts the item name first and,
            // for BATTLE_ONLY items, adds the battle-only note. BUFF_DEBUFF items take values from
            // the buff master, one listed effect at a time; others use the item's own ITEMVALUE.
            List<BuffDebuffIndividualData> buffDEBuffs =  GetEBUFFDEBUFFIDs(item.ITEMMAGIC.eMAGICKINDs);
            if(buffDEBuffs == null)
            {
                Debug.Log("■■■■■■■■■■■マスターデータ設定ミス■■■■■■■■■■■■■■■■■■■■■■■■■■■■■"); 
                Debug.Log("■■■■■■■■■■■eMAGICKINDs■■■■■■■■■■■■■■■■■■■■■■■"); 

                // Missing master data gives an empty string, without the name line.
                return "";
            }
            
            // Each listed effect replaces only the first remaining occurrence of each tag, so with
            // two effects the text "<T> ... <T>" gets the first effect's turns and then the
            // second's.
            foreach (BuffDebuffIndividualData bdid in buffDEBuffs)
            {

                BU.BuffDebuff buffDebuff = _buffDebuffMaster.BuffDebuffs.Find(bd=> bd.ID == bdid.EBUFFDEBUFFID);


                //ターン数の取得
                if(descriptiontext.Contains("<T>"))
                {
                    descriptiontext = re_t.Replace(descriptiontext,buffDebuff.TURN.ToString(),1);
                }

                //デジタル数値取得
                if(descriptiontext.Contains("<D>"))
                {
                    descriptiontext = re_d.Replace(descriptiontext,buffDebuff.VALUE.ToString(),1);
                }
                if(descriptiontext.Contains("<P>"))
                {
                    // <P> is VALUE times 100 truncated and <G> its complement to 100; VALUE 0.3
                    // gives 30 and 70.
                    int Percentage =(int)(buffDebuff.VALUE * 100);

                    descriptiontext = re_p.Replace(descriptiontext,Percentage.ToString(),1);
                }
                //減少率
                if(descriptiontext.Contains("<G>"))
                {
                    int Percentage =(int)(buffDebuff.VALUE * 100);
                    Percentage = 100 - Percentage;
                    descriptiontext = re_g.Replace(descriptiontext,Percentage.ToString(),1);
                }
            }

        }else
        {
                
            //ターン数の取得
            if(descriptiontext.Contains("<T>"))
            {
                // Outside BUFF_DEBUFF every occurrence of a tag gets the same value, all derived
                // from ITEMVALUE.VALUE.
                descriptiontext = descriptiontext.Replace("<T>",item.ITEMVALUE.VALUE.ToString());
            }

            //デジタル数値取得
            if(item.ITEMVALUE.FIXED_VALUE_FLG == true)
            {
                if(descriptiontext.Contains("<D>"))
                {
                    descriptiontext = descriptiontext.Replace("<D>",item.ITEMVALUE.VALUE.ToString());
                }
            }else
            //割合の場合はパーセントに変換する
            {
                // <D> shows VALUE as is for fixed items and VALUE times 100 for proportional ones;
                // VALUE 0.25 gives 25.
                int Percentage =(int)(item.ITEMVALUE.VALUE * 100);
                if(descriptiontext.Contains("<D>"))
                {
                    descriptiontext = descriptiontext.Replace("<D>",Percentage.ToString());
                }
            }

            //パーセンテージ取得
            if(descriptiontext.Contains("<P>"))
            {

                int Percentage =(int)(item.ITEMVALUE.VALUE * 100);

                descriptiontext = descriptiontext.Replace("<P>",Percentage.ToString());
            }
            //0.3を変換して言語テーブルの%に合わせて引く
            if(descriptiontext.Contains("<G>"))
            {
                int Percentage =(int)(item.ITEMVALUE.VALUE * 100);
                Percentage = 100 - Percentage;
                descriptiontext = descriptiontext.Replace("<G>",Percentage.ToString());
            }
        }
        //タイトル
        
        descriptiontext = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT,item.ID.ToString()) + "\n" + descriptiontext;
        //戦闘限定アイテムな旨
        if(item.eITEMTYPE == ITEM.EITEMTYPE.BATTLE_ONLY){
            // BATTLE_ONLY items get the note on a new last line, after the item name was put on
            // the first line.
            descriptiontext = descriptiontext + "\n" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ITEM_NOTE);
        }
        
        return descriptiontext;

    }


    #endregion



    /// <summary>
    /// アイテム入手時の処理
    /// </summary>
    /// <param name="itemDatas"></param>
    /// <param name="getitem"></param>
    /// <param name="itemslot"></param>
    public void GetItem(ref List<ItemData> itemDatas, ItemData getitem, int itemslot)
    {
        // アイテム取得処理
        ITEM.Item items = _itemMaster.Items.Find(it=>it.ID == getitem.eITEMID);


        // Adds getitem to itemDatas, first topping up entries of the same ID to POSSESSION_LIMIT,
        // then placing any remainder in a new entry if a slot is free. A pickup larger than the
        // limit on its own is refused with a log only.
        List<ItemData> targetList = new List<ItemData>();

        
        if(getitem.Number > items.POSSESSION_LIMIT)
        {
            Debug.Log("ERROR：取得数異常");
            Debug.Log("所持限界を超えた数を一度に取得している。データの見直しをしてください。");
            Debug.Log("アイテム名" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT,items.ID.ToString()) + "取得数 " + getitem.Number.ToString());
            return;
        }


        // Collects every existing entry with the same ID, in list order.
        foreach (ItemData id in itemDatas)
        {
            if(id.eITEMID == getitem.eITEMID)
            {
                targetList.Add(id);
            }
        }

        // For example with limit 10, entries of 8 and 9 and a pickup of 5: the first entry goes to
        // 10 with 3 left, the second to 10 with 2 left, and 2 go on to a new entry.
        int getItemNum = getitem.Number;
        foreach (ItemData id in targetList)
        {
            //オーバーするか　└─▶そのまま入れる
            if(id.Number + getItemNum < items.POSSESSION_LIMIT)
            {
                // The comparison is strict, so landing exactly on the limit takes the else branch
                // with 0 left; a following entry then adds 0 and stops the loop.
                id.Number += getItemNum;
                getItemNum = 0;
                break;
            
            }else
            {
                //↓最後の値を記録して↑終了
                getItemNum = (id.Number + getItemNum) - items.POSSESSION_LIMIT;
                id.Number = items.POSSESSION_LIMIT;
            }
        }

        //アイテム所持数全部に入れ終わった
        if(getItemNum <= 0)
        {
            Debug.Log("アイテム所持数の更新完了");
            // Everything fit into existing entries; UpdateBag only rebuilds when the bag is open.
            UpdateBag();
            return;
        }

        //まだアイテム残ってるから余りをセット
        getitem.Number = getItemNum;



        // アイテム追加
        if(_saveData.itemSlot > itemDatas.Count)
        {
            // A new entry is added only while entries are fewer than itemSlot; the getitem object
            // itself is added, with Number now the remainder. With every slot taken the remainder
            // is not added.
            Debug.Log("アイテムスロットの更新完了");
            itemDatas.Add(getitem);
            ItemSlotUpdate();
            UpdateBag();
        }

    }




    /// <summary>
    /// Null-conditional lookups: the first searches obj and its children for a Button, the other
    /// two check obj only.
    /// </summary>
    UnityEngine.UI.Button GetObjButtonChild(GameObject obj) => obj?.GetComponentInChildren<UnityEngine.UI.Button>();
    UnityEngine.UI.Button GetObjButton(GameObject obj) => obj?.GetComponent<UnityEngine.UI.Button>();
    CustomButton GetCustomButton(GameObject obj) => obj?.GetComponent<CustomButton>();
    
    /// <summary>
    /// Literal tag patterns that StringFormatting uses with a count of 1, so each call fills just
    /// the first occurrence.
    /// </summary>
    private static Regex re_d = new Regex(@"<D>");
    private static Regex re_t = new Regex(@"<T>");
    private static Regex re_p = new Regex(@"<P>");
    private static Regex re_g = new Regex(@"<G>");

    /// <summary>
    /// 読込　→　セーブデータの値をコピーする
    /// </summary>
    void ReadSaveData(){

        // These assignments share the save data's List objects rather than copying them.
        _itemDatas      = _saveData.itemDatas;
        _optionData     = _saveData.optionData;
        _itemslot       = _saveData.itemSlot;
        _charaDatas     = _saveData.charaDatas;
    
    }


    #region チュートリアル

    /// <summary>
    /// While true, SelectItem and SubmitItem add no close or back prompt.
    /// </summary>
    bool _hiddenCancelButton = false;


    /// <summary>
    /// Clears all prompts and takes input off the trash box.
    /// </summary>
    public void TutorialAccessControl()
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        GetCanvasGroup(_imageTrashBox).interactable = false;
        GetCanvasGroup(_imageTrashBox).blocksRaycasts = false;
        
    }

    /// <summary>
    /// アイテムをもつチュートリアルでバックを開くときの制御
    /// </summary>
    /// <param name="action"></param>
    public void TutorialOpenBag(Action action)
    {
        // Tutorial start: FoceScreenControl_Main_Sub(false) runs first, then the sub canvas and
        // the item UI are made interactive, the open hook installed, cancel prompts hidden and
        // BDUIManager's common events disabled.
        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Main_Sub(false);
        GetCanvasGroup(SingletonMonoBehaviour<GameManager>.Ins._canvasSub).interactable = true;
        GetCanvasGroup(SingletonMonoBehaviour<GameManager>.Ins._canvasSub).blocksRaycasts = true;
        GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.ITEM)).interactable = true;
        GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.ITEM)).blocksRaycasts = true;

        _tutorialActionOpenBag =()=>this.TutorialOpenBagEnd(action);
        _hiddenCancelButton = true;
        SingletonMonoBehaviour<BDUIManager>.Ins.DisableCommonEventFlg = true;
    }
    /// <summary>
    /// Runs from the end of OpenItemBag. The hook is cleared first so it fires once; the bag button
    /// and trash box are blocked, the trash dimmed to alpha 0.2 and every icon made non-interactive
    /// before the tutorial continues with action.
    /// </summary>
    void TutorialOpenBagEnd(Action action){
        _tutorialActionOpenBag = null;
        GetCanvasGroup(_buttonBug).blocksRaycasts = false;
        GetCanvasGroup(_buttonBug).interactable = false;
        GetCanvasGroup(_imageTrashBox).interactable = false;
        GetCanvasGroup(_imageTrashBox).blocksRaycasts = false;
        GetCanvasGroup(_imageTrashBox).alpha = 0.2f;
        foreach (GameObject item in _items)
        {
            GetCanvasGroup(item).interactable = false;
            GetCanvasGroup(item).blocksRaycasts = false;    
        }
        
        


        action();
    }

    /// <summary>
    /// アイテムを使うチュートリアル
    /// </summary>
    /// <param name="action"></param>
    public void TutorialSelectItem(Action action)
    {
        // Re-enables every icon and installs the hook that SubmitItem fires at its end.
        foreach (GameObject item in _items)
        {
            GetCanvasGroup(item).interactable = true;
            GetCanvasGroup(item).blocksRaycasts = true;    
        }
        _tutorialActionItemSelect = () => TutorialSelectItemEnd(action);
    }
    /// <summary>
    /// Runs from the end of SubmitItem: clears itself, blocks and dims the trash box, takes input
    /// off the character status row, then continues the tutorial.
    /// </summary>
    void TutorialSelectItemEnd(Action action)
    {
        _tutorialActionItemSelect = null;

        GetCanvasGroup(_imageTrashBox).interactable = false;
        GetCanvasGroup(_imageTrashBox).blocksRaycasts = false;
        GetCanvasGroup(_imageTrashBox).alpha = 0.2f;
        GetCanvasGroup( SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).blocksRaycasts = false;
        GetCanvasGroup( SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).interactable = false;

        action();

    }

    /// <summary>
    /// アイテムの使用
    /// キャラクターの選択
    /// </summary>
    /// <param name="action"></param>
    public void STutorialelectChara(Action action)
    {

        // Opens the character status row to input and installs the hook that UseItem fires at its
        // end, whether the use succeeded or not.
        GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).blocksRaycasts = true;
        GetCanvasGroup(SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.CHARASTATUS)).interactable = true;
        
        _tutorialActionCharaSelect = () => TutorialSelectCharaEnd(action);
    }
    /// <summary>
    /// Runs from the end of UseItem: clears itself, blocks and dims the trash box, rebuilds the
    /// row, then continues the tutorial.
    /// </summary>
    void TutorialSelectCharaEnd(Action action)
    {
        _tutorialActionCharaSelect = null;

        GetCanvasGroup(_imageTrashBox).interactable = false;
        GetCanvasGroup(_imageTrashBox).blocksRaycasts = false;
        GetCanvasGroup(_imageTrashBox).alpha = 0.2f;
        UpdateBag();
        action();
    }

    /// <summary>
    /// チュートリアルでバッグを閉じる
    /// </summary>
    /// <param name="action"></param>
    public void TutorialCloseBag(Action action)
    {
        // Blocks the trash box, leaves only the close prompt bound to BDUIManager.OnBDUIItemBag,
        // and installs the hook that CloseItemBag fires.
        GetCanvasGroup(_imageTrashBox).interactable = false;
        GetCanvasGroup(_imageTrashBox).blocksRaycasts = false;
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonBugClose, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_CLOSE.ToString()), onTouch: () => SingletonMonoBehaviour<BDUIManager>.Ins.OnBDUIItemBag());

        _tutorialActionCloseBag = () => TutorialCloseBagEnd(action);
        
    }
    /// <summary>
    /// Runs from the end of CloseItemBag: clears itself, restores the trash box to full input and
    /// alpha 1, brings back cancel prompts and common events, then continues the tutorial.
    /// </summary>
    void TutorialCloseBagEnd(Action action)
    {
        SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Main_Sub(false);
        _tutorialActionCloseBag = null;

        GetCanvasGroup(_imageTrashBox).interactable = true;
        GetCanvasGroup(_imageTrashBox).blocksRaycasts = true;
        GetCanvasGroup(_imageTrashBox).alpha = 1.0f;

        _hiddenCancelButton = false;
        SingletonMonoBehaviour<BDUIManager>.Ins.DisableCommonEventFlg = false;
        action();
    }

    #endregion
}
