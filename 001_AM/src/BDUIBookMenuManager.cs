/*
 * Controls the book menu button. OpenBookMenu hides the rest of the dungeon UI, plays the open
 * sound and animation, and opens the rest screen with a RestViewData built from the save data and
 * the current quest. It registers CloseBookMenu and CloseBookMenuUI as that screen's end events.
 * MenuStatusFlg blocks a second open and makes a close without an open do nothing. During battle
 * the button opens BattleManager's menu instead.
 */
using COMDATA; 
using QUEST; 
using UnityEngine; 
using UnityEngine.EventSystems; 
using UnityEngine.UI; 
using System.Collections.Generic;

/// <summary>
/// 本メニュー制御クラス
/// </summary>
public class BDUIBookMenuManager : MonoBehaviour {
    /// <summary>
    /// Selection captured on open and restored by CloseBookMenuUI.
    /// </summary>
    private GameObject _prevSelectedObj;
    [SerializeField] private GameObject _lacrima;
    /// <summary>
    /// True while the book menu is open; set only by OpenBookMenu and cleared only by
    /// CloseBookMenu.
    /// </summary>
    public bool MenuStatusFlg {
        get;
        set;
    }

    /// <summary>
    /// サービス起動時処理
    /// </summary>
    private void Awake() {
        //ボタンイベント処理登録
        this.GetComponent<Button>().RemoveAllAndAddListener(() => OpenBookMenu());
    }

    /// <summary>
    /// 本メニュー閉じる処理
    /// </summary>
    public void CloseBookMenu() {
        // The reward panel is shown again before the MenuStatusFlg check, so this happens even
        // when the menu was not open.
        if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null) {
            SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward().GetComponent<RewardManager>().SwitchRewardPanelView(true);
        }
        if (!MenuStatusFlg) {
            return;
        }
        SaveData saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        // Restores the battle layout when a battle screen exists, otherwise the dungeon layout for
        // the current quest.
        if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle() != null) {
            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIBattleScreen();
        } else {
            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIDungeonScreen(saveData.currentDungeon.qUESTID);
        }
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_CLOSE);
        MenuStatusFlg = false;
        // Stale triggers are cleared first so only "close" can fire.
        SingletonMonoBehaviour<UtilityManager>.Ins.ResetTriggers(this.gameObject.GetComponent<Animator>());
        this.gameObject.GetComponent<Animator>().SetTrigger("close");
        if (SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen() != null) {
            SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen().GetComponent<CutSceneManager>().IsShopAndUpdate();
        }
    }
 
    /// <summary>
    /// 本メニュー閉じる処理共通
    /// </summary>
    public void CloseBookMenuUI() {
        SingletonMonoBehaviour<UtilityManager>.Ins.DungeonShourtCutControl(1);
        // Puts back the selection from before the menu opened, which may be null if nothing was
        // selected.
        EventSystem.current.SetSelectedGameObject(_prevSelectedObj);
    }

    /// <summary>
    /// 本メニュー開く処理
    /// </summary>
    public void OpenBookMenu() {
        // In battle the battle menu opens instead, before MenuStatusFlg is checked or changed.
        if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle() != null) {
            SingletonMonoBehaviour<BattleManager>.Ins.OpenMenu();
            return;
        }
        if (MenuStatusFlg) {
            return;
        }
        // The selection is captured before the other UI is hidden.
        _prevSelectedObj = EventSystem.current.currentSelectedGameObject;
        //本メニュー以外非表示
        SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false);
        //本メニュー開く音
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN);
        MenuStatusFlg = true;
        //本メニューオープンアニメーション
        SingletonMonoBehaviour<UtilityManager>.Ins.ResetTriggers(this.gameObject.GetComponent<Animator>());
        this.gameObject.GetComponent<Animator>().SetTrigger("open");

        //本メニュー開くための初期化
        RestManager.RestViewData restViewData = new RestManager.RestViewData();
        SaveData saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        // Find returns null for an unknown quest ID, and quest is dereferenced below.
        QUEST.Quest quest = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(qa => qa.ID == saveData.currentDungeon.qUESTID);

        restViewData.CharaDatas = saveData.charaDatas;

        bool dungeonMenuRestOpenFlg = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.DungeonMenuRestOpenFlg;
        bool controlFlg = quest.eQUESTTYPE == EQUESTTYPE.SOLO || quest.eQUESTTYPE == EQUESTTYPE.MUGEN;

        restViewData.PARENTSCREEN = ESCREEN.DUGEON;
        UnityEngine.Events.UnityEvent endEvent = new UnityEngine.Events.UnityEvent();
        UnityEngine.Events.UnityEvent endEventUI = new UnityEngine.Events.UnityEvent();

        endEvent.AddListener(() => CloseBookMenu());
        endEventUI.AddListener(() => CloseBookMenuUI());

        var uiObjects = new Dictionary<EUIOBJ, GameObject>();
        var uiObjectStates = new Dictionary<EUIOBJ, bool>();

        // Edit mode requires both the system flag and a SOLO or MUGEN quest; for example, flag
        // true with a MUGEN quest gives EDITMODE, and any other quest type gives VIEWMODE.
        if (dungeonMenuRestOpenFlg & controlFlg) {
            restViewData.ViewMode = RestManager.EVIEW_MODE.EDITMODE;
        } else {
            restViewData.ViewMode = RestManager.EVIEW_MODE.VIEWMODE;
        }
        
        // The dictionaries start empty and SaveUIObjectStates fills them; the restore listener
        // captures the same instances, so the states are restored when the UI end event runs.
        SingletonMonoBehaviour<BDUIManager>.Ins.SaveUIObjectStates(uiObjects, uiObjectStates);

        endEventUI.AddListener(() => SingletonMonoBehaviour<BDUIManager>.Ins.RestoreUIObjectStates(uiObjects, uiObjectStates));


        restViewData.qUESTTYPE = quest.eQUESTTYPE;
        restViewData.EndEvent = endEvent;
        restViewData.EndEvent_UI = endEventUI;

        // The reward panel is hidden while the rest screen is up; CloseBookMenu shows it again.
        if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null) {
            SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward().GetComponent<RewardManager>().SwitchRewardPanelView(false);
        }
        SingletonMonoBehaviour<GameManager>.Ins.OpenRestScreen(restViewData);
    }
}
