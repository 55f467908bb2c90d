/*
 * Runs the bonfire, rest, sub-cutscene, battle-end and tutorial steps of a cutscene, and resumes
 * the cutscene's behavior sequence when each one finishes. TouchBonfire reads the name of the
 * selected button and routes it to TouchRest or OpenSubCutScreenCostCheck. Each of these checks
 * the remaining bonfire cost, then opens a confirm dialog whose UnityEvent spends one cost and
 * heals or launches a nested cutscene. OpenSubCutScreen stores the camera position, size and
 * cinematic flag, and EndSubCutScreen puts them back. The end callbacks clear BehaviorWait before
 * calling NextBehavior, and CutSceneShortCut re-registers the shortcuts chosen by
 * ESHORT_CUT_eBHAVIORTYPE.
 */
#define CHK_LOG_CUT

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using COMDATA;
using QUEST;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


/// <summary>
/// カットシーン管理クラス
/// </summary>
public partial class CutSceneManager : MonoBehaviour
{
    /// <summary>
    /// 休憩所でのHP回復時の、コスト消費・回復量の表示・スタート時のカットシーン終了を呼び出します。
    /// </summary>
    /// <param name="eSCREENCUT"></param>
    private void TouchRest(ESCREENCUT eSCREENCUT)
    {
        //共通SE再生 - OK Sound Set
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);

        // Stops here, with only the OK sound played, when no bonfire actions are left. The dialog
        // is never shown in that case, so BonFireCost cannot run for this path.
        if (_saveData.currentDungeon.SelectCost <= 0)
        {
            return;
        }

        // When every character already has full HP, a warning shows for 2.0 seconds and no cost is
        // spent.
        if (SingletonMonoBehaviour<UtilityManager>.Ins.PlayerHpMaxCheck(_saveData.charaDatas))
        {
            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(
                SingletonMonoBehaviour<UtilityManager>.Ins.GetString
                    (COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SYSTEM_MSG_ITEM_WARN_USEITEM_HPMAX)
                , ETEXTTYPE.WARNING, 2.0f, _systemVariableMaster.ScreenRest.restVariable.MSG_ADJUST);
            return;
        }

        // Switches the sub-screen state on before the dialog is shown. The cancel event below
        // switches it back off for the same screen cut.
        SubScreenInitialize(true, eSCREENCUT);

        // Confirm listeners are added in this order: spend one cost, heal by the difficulty's Rest
        // ratio, then start the 1.5 second close coroutine that ends the cutscene.
        UnityEvent Button = new UnityEvent();
        Button.AddListener(delegate { BonFireCost(); });
        Button.AddListener(delegate { PlayerHeal(_saveData.tmpQuestData.Difficulty.Rest, true); });
        Button.AddListener(delegate { StartCoroutine(TouchClose(1.5f)); });
        UnityEvent b = new UnityEvent();
        b.AddListener(delegate { SubScreenInitialize(false, eSCREENCUT); });

        StringConv str = new StringConv();
        str.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
            COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BONFIRE_SELECT_HEAL);
        // Turns the ratio into a percentage for the message, so a Rest of 0.3 shows as 30.
        str.VALUE = (_saveData.tmpQuestData.Difficulty.Rest * 100.0f).ToString();

        string text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(str);

        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(text, Button, false, null, b);


    }

    /// <summary>
    /// かがり火行動コストを１消費します。
    /// 他のカットシーンから呼ぶ際は使用条件に注意してください。
    /// </summary>
    private void BonFireCost()
    {
        // Has no lower bound of its own. TouchRest and OpenSubCutScreenCostCheck only reach it
        // after checking that SelectCost is above 0.
        _saveData.currentDungeon.SelectCost -= 1;
    }

    /// <summary>
    /// 焚火の残り行動数の表示を更新します。
    /// </summary>
    private void BonfierCostTextUpdate()
    {
        // Needs a TextMeshProUGUI on _textBonfireSelectCount.
        _textBonfireSelectCount.GetComponent<TMPro.TextMeshProUGUI>().text = _saveData.currentDungeon.SelectCost.ToString();
    }

    //焚火のオプションカットシーン表示とコストの管理
    private void OpenSubCutScreenCostCheck()
    {
        //共通SE再生 - OK Sound Set
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);

        // Does nothing but play the sound when no bonfire actions remain.
        if (_saveData.currentDungeon.SelectCost <= 0)
        {
            return;
        }

        // Makes the BD UI item panel unclickable while the talk dialog and the nested cutscene are
        // up.
        _bDUiItem.GetComponent<CanvasGroup>().interactable = false;
        _bDUiItem.GetComponent<CanvasGroup>().blocksRaycasts = false;

        // The cut ID is chosen once, before the dialog opens, and the confirm closure captures it.
        CUT.ECUTID cutId = GetLabiCutID();

        SubScreenInitialize(true, ESCREENCUT.NONE);

        UnityEvent CutEndEvent = new UnityEvent();
        // The nested cutscene's end event closes this cutscene as well, through TouchClose.
        CutEndEvent.AddListener(() => TouchClose());

        UnityEvent Button = new UnityEvent();
        Button.AddListener(delegate { BonFireCost(); });
        // Uses the quest type from the _cutSceneManager_In field, so the MULTI-only lantern hiding
        // in OpenSubCutScreen depends on the current cutscene's input.
        Button.AddListener(delegate { OpenSubCutScreen(cutId, CUT_MASTER_TYPE.LABI, CutEndEvent, _cutSceneManager_In.QUESTTYP); });
        Button.AddListener(delegate { SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut(); });
        Button.AddListener(delegate { SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard(); });
        Button.AddListener(delegate { SubScreenInitializeSkipShortCut(); });

        UnityEvent b = new UnityEvent();
        b.AddListener(delegate { SubScreenInitializeSkipShortCutCancel(); });

        string text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
            COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BONFIRE_SELECT_LABITALK);

        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(text, Button, false, null, b);
    }


    /// <summary>
    /// カットシーンセレクト画面から指定シーンを開始する
    /// </summary>
    /// <param name="eCUTID"></param>
    /// <param name="cUT_MASTER_TYPE"></param>
    /// <param name="EndEvent"></param>
    /// <param name="eQUESTTYPE"></param>
    private void OpenSubCutScreen(CUT.ECUTID eCUTID, CUT_MASTER_TYPE cUT_MASTER_TYPE, UnityEvent EndEvent
        , QUEST.EQUESTTYPE eQUESTTYPE = EQUESTTYPE.NONE)
    {

        // Keeps the battle camera's position and orthographic size in fields so EndSubCutScreen
        // can restore them after the nested cutscene moves the camera.
        _tmpCameraPosition = _battleCamera.GetCameraLocalPosition();
        _tmpOrthographicSize = _battleCamera.GetCameraSize();

        // This local shadows the _cutSceneManager_In field. A fresh input object goes to
        // GameManager, and the field for this cutscene is not changed.
        CutSceneManager_in _cutSceneManager_In = new CutSceneManager_in();

        // These listeners are registered after any the caller already put on EndEvent, such as
        // TouchClose.
        EndEvent.AddListener(delegate { SubScreenInitialize(false, ESCREENCUT.NONE); });

        // Reads the cinematic flag before the nested cutscene starts, so EndSubCutScreen can put
        // back the value from that moment.
        var flg = SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematicFlg;
        EndEvent.AddListener(delegate { EndSubCutScreen(flg); });

        switch (eQUESTTYPE)
        {
            case EQUESTTYPE.SOLO:

                break;

            case EQUESTTYPE.MULTI:
                // Only multiplayer quests hide the lantern UI when the nested cutscene ends. SOLO
                // and MUGEN add nothing.
                EndEvent.AddListener(() => SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LANTERN).SetActive(false));

                break;

            case EQUESTTYPE.MUGEN:

                break;
        }

        _cutSceneManager_In.eCUTID1 = eCUTID;
        _cutSceneManager_In.EndEvent = EndEvent;
        _cutSceneManager_In.cUT_MASTER_TYPE = cUT_MASTER_TYPE;

        SubScreenInitialize(true, ESCREENCUT.NONE);

        SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
        // Once the nested cutscene is opened, this manager's UI group and GameObject are
        // deactivated. EndSubCutScreen turns them back on.
        SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(_cutSceneManager_In);

        _cutUiObjectGroup.SetActive(false);
        gameObject.SetActive(false);
    }

    private void EndSubCutScreen(bool flg)
    {
        // Reactivates the UI and object hidden by OpenSubCutScreen, then restores the cinematic
        // flag and the camera state saved there.
        _cutUiObjectGroup.SetActive(true);

        gameObject.SetActive(true);
        SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(flg);
        _battleCamera.SetCameraLocalPosition(_tmpCameraPosition);
        _battleCamera.SetCameraSize(_tmpOrthographicSize);

        LightEnable(true);

        // Shortcut registration is cleared when a sub-cutscene opens, so it is rebuilt here for
        // the current behavior type.
        CutSceneShortCut();

        // Shows again any BD UI objects that the cutscene's DISPLAY_BDUI behavior lists, if it has
        // one.
        CUT.Behavior bh = CUTDATA.BEHAVIORs.Find(BH => BH.TYPE == CUT.EBHAVIORTYPE.DISPLAY_BDUI);
        if (bh != null)
        {
            bh.EUIOBJs.ForEach(eo => DisplayBDUi(eo));
        }
    }

    /// <summary>
    /// １アニメ再生用のトリガ出力
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="Trigger"></param>

    private void AnimatorTrigger(GameObject obj, string Trigger)
    {
        // An empty trigger name means no animation, so the Animator is not touched.
        if(Trigger != "")
        {
            // Clears any triggers still pending before setting the new one, so only this trigger
            // can start a transition.
            ResetTriggers(obj.GetComponent<Animator>());
            obj.GetComponent<Animator>().SetTrigger(Trigger);
        }
    }

    /// <summary>
    /// １アニメ再生用のトリガ出力
    /// アクションフラグも制御
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="Trigger"></param>

    private void PostAnimatorTrigger(GameObject obj, string Trigger)
    {
        // Same trigger handling as AnimatorTrigger, and it also clears ActionFlg on the object's
        // CutSceneActionManager. The object therefore needs that component as well as an Animator.
        if (Trigger != "")
        {
            ResetTriggers(obj.GetComponent<Animator>());
            obj.GetComponent<Animator>().SetTrigger(Trigger);
            obj.GetComponent<CAM.CutSceneActionManager>().ActionFlg = false;
        }
    }


    /// <summary>
    /// 遷移前にカットシーンのUIオブジェクトを削除し、
    /// 遷移中にカットシーン画面が表示されないようにする。
    /// </summary>
    public void PreScreenClose()
    {
        // Unity's overloaded null check also treats an already destroyed group as null, so this is
        // safe to call twice.
        if (_cutUiObjectGroup != null)
        {
            Destroy(_cutUiObjectGroup);
        }
    }

    /// <summary>
    /// ScreenBDUIからカットシーンの機能切換用
    /// カットオブジェクトを取得する
    /// </summary>
    /// <returns></returns>
    public GameObject GetCutUIObject()
    {
        // Can return null or a destroyed object after PreScreenClose, ScreenClose or a lost
        // battle.
        return _cutUiObjectGroup;
    }

    /// <summary>
    /// シーン処理部
    /// 特定カットのみに使われる、終了処理部位の分離
    /// </summary>
    /// <param name="dungeonflg">trueの場合はカメラの初期化を行わない</param>
    private void ScreenClose(bool dungeonflg = false)
    {
        LightEnable(true);
        HIDEN_BDUIP();
        // Pass true to leave the camera where the dungeon view expects it. Otherwise the camera is
        // reinitialized and force-reset.
        if (!dungeonflg)
        {
            _battleCamera.CameraInit();
            _battleCamera.CameraResetforce();
        }
        if (_cutUiObjectGroup != null)
        {
            Destroy(_cutUiObjectGroup);
        }

        // Disposes every subscription held for this cutscene before GameManager closes the screen
        // and runs the stored EndEvent with the backed-up BGM.
        foreach(var dispose in _disposables)
        {
            dispose.Dispose();
        }
        SingletonMonoBehaviour<GameManager>.Ins.CloseCutScreen(_cutSceneManager_In.EndEvent, false, _cutSceneManager_In.BackUpBGM);

    }

    /// <summary>
    /// ルーム発光演出の開始
    /// </summary>
    private void TouchGlow(CHAR.CharaData C)
    {
        // Hides the cut UI while the rest screen is shown. ButtonActive, run through the shared
        // _unityEvent, shows it again when that screen ends.
        _cutUiObjectGroup.SetActive(false);

        // _unityEvent is a shared field, so its earlier listeners are removed first and
        // ButtonActive is the only one left.
        _unityEvent.RemoveAllListeners();
        _unityEvent.AddListener(delegate { ButtonActive(); });

        _bDUIManager.GetUIObject(EUIOBJ.LACRIMA).SetActive(true);

        RestManager.RestViewData _data = new RestManager.RestViewData();
        // Only the given character goes to the rest screen, in edit mode, with CUT as its parent
        // screen.
        _data.CharaDatas.Add(C);
        _data.EndEvent = _unityEvent;
        _data.ViewMode = RestManager.EVIEW_MODE.EDITMODE;
        _data.PARENTSCREEN = ESCREEN.CUT;

        _gameManager.OpenRestScreen(_data);
    }

    /// <summary>
    /// ルーム発光演出で使用するボタンのアクティベート
    /// </summary>
    private void ButtonActive()
    {
        _cutUiObjectGroup.SetActive(true);
    }

    /// <summary>
    /// 魔法の覚えようチェック
    /// </summary>

    private bool CheckMagic(List<MAGIC.EMAGICID> mAGICIDs)
    {
        bool exstMaxMagicFlg = false;

        // Checks only the first player and only the first magic ID in the list, so an empty list
        // throws here.
        MAGIC.EMAGICID eMagicId = CheckLevelUp(_playerDatas[0], mAGICIDs[0]);

        if (eMagicId != MAGIC.EMAGICID.NONE)
        {
            Debug.Log("レベルアップ魔法");

            MAGIC.Magic magic = _magicMaster.MAGICs.Find(mg => mg.ID == eMagicId);
            MAGIC.Magic Item   = _magicMaster.MAGICs.Find(mg => mg.ID == mAGICIDs[0]);

            // Returns true when the found magic has no next level, which the logs treat as a
            // max-level magic offered as a reward.
            if (magic.eNEXTLVID == MAGIC.EMAGICID.NONE)
            {
                Debug.Log("■■■■System Error■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■");
                Debug.Log("■■■■所持魔法のレベルMaxの魔法がリワード対象となっている■■■■■■■■■■■■■■■■■■■■■■■■■■");
                exstMaxMagicFlg = true;

            }
        }

        return exstMaxMagicFlg;
    }

    /// <summary>
    /// レベルアップを検索
    /// 見つからない場合はNONE
    /// </summary>
    /// <param name="charaData"></param>
    /// <param name="eMAGICID"></param>
    /// <returns></returns>
    private MAGIC.EMAGICID CheckLevelUp(CHAR.CharaData charaData, MAGIC.EMAGICID eMAGICID)
    {
        MAGIC.EMAGICID eLvUpMagicId = MAGIC.EMAGICID.NONE;

        MAGIC.Magic CheckMagic = _magicMaster.MAGICs.Find(mg => mg.ID == eMAGICID);

        foreach (MAGIC.EMAGICID eItem in GetAllLevelMagic(eMAGICID))
        {

        }

        if (eLvUpMagicId == MAGIC.EMAGICID.NONE)
        {
            Debug.Log("同一魔法が見つからなかったので対象外");
            return MAGIC.EMAGICID.NONE;
        }

        return eLvUpMagicId;
    }

    /// <summary>
    /// 指定した魔法の全レベルの魔法IDを取得する。
    /// </summary>
    /// <param name="eMAGICID"></param>
    /// <returns></returns>
    private List<MAGIC.EMAGICID> GetAllLevelMagic(MAGIC.EMAGICID eMAGICID)
    {
        List<MAGIC.EMAGICID> magicIds = new List<MAGIC.EMAGICID>();

        MAGIC.Magic CheckMagic = _magicMaster.MAGICs.Find(mg => mg.ID == eMAGICID);

        //魔法を切り分ける
        string strId = eMAGICID.ToString();
        // Keeps the ID name up to and including its first underscore. For an ID named X_3 that
        // prefix is "X_", and GetMagic then looks for X_1, X_2 and X_3. With no underscore,
        // IndexOf gives -1, the prefix is empty, and the searches are for names "1", "2" and "3".
        int intId = strId.IndexOf("_");
        string strSearchMagic = strId.Substring(0, intId + 1);

        Debug.Log("抽出Magic ID" + strSearchMagic);
        MAGIC.Magic wkMagic = null;

        //LV1
        wkMagic = GetMagic(strSearchMagic, "1");
        // Levels that have no matching entry in the master are skipped, so the list can hold 0 to
        // 3 IDs in level order.
        if (wkMagic != null)
        {
            magicIds.Add(wkMagic.ID);
        }

        //LV2
        wkMagic = GetMagic(strSearchMagic, "2");
        if (wkMagic != null)
        {
            magicIds.Add(wkMagic.ID);
        }
        //LV3
        wkMagic = GetMagic(strSearchMagic, "3");
        if (wkMagic != null)
        {
            magicIds.Add(wkMagic.ID);
        }

        Debug.Log("対象魔法検索結果" + magicIds.Count);

        return magicIds;
    }

    /// <summary>
    /// 指定した魔法を魔法一覧から取得する
    /// </summary>
    /// <param name="strmagic"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    private MAGIC.Magic GetMagic(string strmagic, string lv)
    {
        // Matches on the enum member's name text, not its numeric value.
        return _magicMaster.MAGICs.Find(mg => mg.ID.ToString() == strmagic + lv);
    }



    /// <summary>
    /// まえもってインス化しているものを非表示にする
    /// </summary>
    public void HiddenBDUI()
    {
        // Checks the _screenBDUI field. CutScreenControl uses a local with the same name, read
        // from GameManager.
        if (_screenBDUI != null)
        {
            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUICutScreen();
        }
    }

    /// <summary>
    /// 休憩所終了
    /// </summary>
    public void restEnd()
    {
        // Only resets the camera. The behavior sequence is not advanced here, unlike
        // RestScreenEnd.
        _battleCamera.CameraInit();
    }

    /// <summary>
    /// 勝利カットの終了
    /// </summary>
    public void RewardEnd()
    {
        // Hides the BD UI and clears BehaviorWait before NextBehavior. Every end callback in this
        // file uses this order.
        HiddenBDUI();

        BehaviorWait = false;
        NextBehavior();
    }

    /// <summary>
    /// 戦闘勝利終了
    /// </summary>
    public void BattleWinEnd()
    {
        gameObject.SetActive(true);
        // BattleEnd branches on this flag, so it must be set before the call. The camera focus
        // objects are then initialized after the win path has run.
        BattleResuleFLG = true;
        BattleEnd();

        SingletonMonoBehaviour<BattleCameraManager>.Ins.InitFocasCameraObject
        (_resetCameraObject, _panCameraTargetR, _panCameraTargetL);
    }

    /// <summary>
    /// Same as BattleWinEnd except that the flag is false, which makes BattleEnd take the defeat
    /// teardown path, and the camera focus is not set.
    /// </summary>
    public void BattleLoseEnd()
    {
        gameObject.SetActive(true);
        BattleResuleFLG = false;
        BattleEnd();
    }

    /// <summary>
    /// 戦闘シーン終了
    /// </summary>
    public void BattleEnd()
    {
        HiddenBDUI();
        _battleCamera.CameraInit();
        BehaviorWait = false;

        if (BattleResuleFLG)
        {
            // After a win, no shortcut behavior type is kept, so a later CutSceneShortCut
            // registers nothing.
            ESHORT_CUT_eBHAVIORTYPE = CUT.EBHAVIORTYPE.NONE;
            List<EUIOBJ> eUIOBJs = new();

            _cutUiObjectGroup.SetActive(true);
            // An empty list re-enables only this object's and the cut group's CanvasGroups, and no
            // BD UI objects.
            CutScreenControl(true, eUIOBJs);
            switch (_saveData.currentDungeon.qUESTID)
            {
                case QUEST.EQUESTID.QS_ABYSS:
                case QUEST.EQUESTID.QS_DEEP_LABYRINTH_EN:
                    // For these two quests, amulets with IDs from 2000 to 2100 inclusive are
                    // dropped from the save, and the amulet screen is refreshed if it exists.
                    _saveData.currentAmulet.RemoveAll(ca => (int)ca.eAMULETID >= 2000 && (int)ca.eAMULETID <= 2100);
                    GameObject amuletScreen = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.AMULET);
                    if (amuletScreen != null)
                    {
                        amuletScreen.GetComponent<BDUIAmuletManager>().DeleteAmulet();
                    }
                    break;
            }

            NextBehavior();

            // The cutscene data's CINEMATIC setting decides the cinematic mode after the next
            // behavior starts.
            if (CUTDATA.CINEMATIC)
            {
                SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(true);
            }
            else
            {
                SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(false);
            }
        }
        else
        {
            // Defeat tears the cutscene down fully: point lights on, camera reset, UI group
            // destroyed, dungeon screen control off, and the cut screen closed with no end event
            // and no BGM.
            LightEnable(true);
            HIDEN_BDUIP();
            _battleCamera.CameraInit();
            _battleCamera.CameraResetforce();
            Destroy(_cutUiObjectGroup);
            SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false, EUIOBJ.NONE);

            SingletonMonoBehaviour<GameManager>.Ins.CloseCutScreen(null, false, AUDIO.EBGM.NONE);

            // The input flag chooses between going straight to the guild screen and finishing the
            // dungeon as not cleared.
            if (_cutSceneManager_In.SkipBattleLoseResult)
            {
                SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.OpenGuildScreen();
            }
            else
            {
                SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.FinishDungeon(false);
            }
        }

    }

    /// <summary>
    /// 魔法セレクト終了
    /// </summary>
    public void SelectMagicEnd()
    {
        // Same resume order as the other end callbacks, but without hiding the BD UI.
        _battleCamera.CameraInit();
        BehaviorWait = false;
        NextBehavior();

    }

    /// <summary>
    /// 休憩所を開く
    /// </summary>

    private void OpenRestScreen()
    {
        UnityEvent Button = new UnityEvent();
        // When the rest screen ends, the behavior sequence resumes first and the sub-screen state
        // is switched off after.
        Button.AddListener(delegate { RestScreenEnd(); });
        Button.AddListener(delegate { SubScreenInitialize(false, ESCREENCUT.NONE); });

        SubScreenInitialize(true, ESCREENCUT.NONE);

        RestManager.RestViewData _data = new RestManager.RestViewData();

        _data.CharaDatas = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().charaDatas;

        _data.EndEvent = Button;
        _data.ViewMode = RestManager.EVIEW_MODE.EDITMODE;
        _data.PARENTSCREEN = ESCREEN.CUT;

        SingletonMonoBehaviour<GameManager>.Ins.OpenRestScreen(_data);
    }

    /// <summary>
    /// アラベス専用休憩所を開く
    /// </summary>

    private void OpenRestSaleScreen(float sale = 1.0f)
    {
        UnityEvent Button = new UnityEvent();
        Button.AddListener(delegate { RestScreenEnd(); });
        Button.AddListener(delegate { SubScreenInitialize(false, ESCREENCUT.NONE); });

        SubScreenInitialize(true, ESCREENCUT.NONE);

        RestManager.RestViewData _data = new RestManager.RestViewData();

        _data.CharaDatas = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().charaDatas;

        _data.EndEvent = Button;
        // Identical to OpenRestScreen except for sale mode and the sale factor, which defaults to
        // 1.0.
        _data.ViewMode = RestManager.EVIEW_MODE.SALEMODE;
        _data.sale = sale;
        _data.PARENTSCREEN = ESCREEN.CUT;

        SingletonMonoBehaviour<GameManager>.Ins.OpenRestScreen(_data);
    }

    /// <summary>
    /// 休憩所終了
    /// </summary>
    public void RestScreenEnd()
    {

        // Clears the shortcuts left by the rest screen, resets the camera, then hides the BD UI
        // before the next behavior runs.
        SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();

        _battleCamera.CameraInit();

        BehaviorWait = false;

        HiddenBDUI();

        NextBehavior();

    }

    /// <summary>
    /// 教書呼び出し
    /// </summary>
    /// <param name="behavior"></param>
    private void OpenTutorialBook(CUT.Behavior behavior)
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false, EUIOBJ.TUTORIAL);

        int offset = 0;
        // A NOT_SELECT book passes an offset of 1 to DungeonShourtCutControl when it closes, and 0
        // otherwise.
        if (behavior.NOT_SELECT)
        {
            offset = 1;
        }

        UnityEvent Button = new UnityEvent();
        Button.AddListener(delegate { SubScreenInitialize(false, ESCREENCUT.NONE); });
        Button.AddListener(delegate { TutorialBookEnd(offset); });
        // On close, the shared next button is pointed back at TouchNextBehavior.
        Button.AddListener(delegate { GetButton(_buttonEvent).RemoveAllAndAddListener(delegate { TouchNextBehavior(); }); });

        SubScreenInitialize(true, ESCREENCUT.NONE);

        TUT.TutorialManager_in tutorialManager_In = new TUT.TutorialManager_in();
        tutorialManager_In.STARTID = behavior.START_TUTORIALID;
        tutorialManager_In.NOT_SELECT = behavior.NOT_SELECT;
        tutorialManager_In.EndEvent = Button;

        // For NOT_SELECT books, forced sub-screen control is turned on. It is turned off at close
        // only when no battle screen exists.
        if (behavior.NOT_SELECT)
        {
            SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Sub(true);

            if(SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle() == null)
            {
                // This listener still runs at close even though it is added after EndEvent was
                // assigned, because tutorialManager_In holds the same UnityEvent object.
                Button.AddListener(delegate { SingletonMonoBehaviour<GameManager>.Ins.FoceScreenControl_Sub(false); });
            }
        }

        SingletonMonoBehaviour<GameManager>.Ins.OpenTutorialScreen(tutorialManager_In);
    }

    //教書終了
    public void TutorialBookEnd(int offset = 0)
    {
        // The offset comes from OpenTutorialBook and defaults to 0 for other callers.
        SingletonMonoBehaviour<UtilityManager>.Ins.DungeonShourtCutControl(offset);

        BehaviorWait = false;
        NextBehavior();
    }

    /// <summary>
    /// シーン内照明関数(　ﾟДﾟ)/[ﾗｲﾄ]
    /// シーン上の明かりを”false”でOFF
    /// </summary>
    /// <param name="flg"></param>
    private void LightEnable(bool flg)
    {
        // FindObjectsOfType with a type returns only objects that are active. Lights on inactive
        // objects keep their state.
        Object[] objects = FindObjectsOfType(typeof(UnityEngine.Rendering.Universal.Light2D));

        foreach (var item in objects)
        {
            UnityEngine.Rendering.Universal.Light2D light2D = (UnityEngine.Rendering.Universal.Light2D)item;
            if (light2D.gameObject.activeInHierarchy)
            {
                // Only point lights are switched. Global, sprite and other 2D lights are left
                // alone, but every active light's name is still logged.
                if (light2D.gameObject.GetComponent<UnityEngine.Rendering.Universal.Light2D>().lightType == UnityEngine.Rendering.Universal.Light2D.LightType.Point)
                {
                    light2D.gameObject.GetComponent<UnityEngine.Rendering.Universal.Light2D>().enabled = flg;
                }
                Debug.Log(light2D.gameObject.name);
            }
        }
    }

    /// <summary>
    /// TouchClose部コルーチン
    /// エフェクトが消滅するのを待つ
    /// </summary>
    /// <param name="wait"></param>

    private IEnumerator TouchClose(float wait)
    {
        // Removes the name board, pointer and shortcuts and hides the cut UI at once. The wait
        // gives effects time to fade before Terminate runs.
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard();
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
        _cutUiObjectGroup.SetActive(false);

        //共通SE再生 - Cancel Sound
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);

        SingletonMonoBehaviour<AudioManager>.Ins.InitBGMVolume(2.5f);
        yield return new WaitForSeconds(wait);

        // Terminate runs as a separate coroutine. The three false arguments are the same as in the
        // overload that has no wait.
        StartCoroutine(Terminate(false, false, false));
    }


    /// <summary>
    /// カット終了処理
    /// </summary>

    private void TouchClose()
    {
        // Closes right away with no wait. It also removes the description board, and it leaves the
        // pointer and the cut UI group alone.
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayNameBoard();

        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
        //共通SE再生 - Cancel Sound
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);

        SingletonMonoBehaviour<AudioManager>.Ins.InitBGMVolume(2.5f);

        StartCoroutine(Terminate(false, false, false));
    }


    /// <summary>
    /// カットシーンにショートカットを設定する際の、エクスターナルメソッド。
    /// メソッド反映中の挙動は保証せずカットシーン開始中に呼ぶことを推奨します。
    /// 直接参照はクリック判定にアタッチされているクリック呼出で、イベントトリガー直接呼出で反映すると何度も判定が起こって、
    /// クリック呼出が完了するごとに再度呼ばれてクリック先に飛ぶなどの複数の挙動が重なって起こるので
    /// なるべく直接参照しないでください。
    /// </summary>
    public void CutSceneShortCut()
    {
        // Every case starts from an empty shortcut set. Types not listed here leave it empty.
        Debug.Log(" ==> Call CutSceneShortCut()");
        SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();

        CUT.Behavior bh;

        switch (ESHORT_CUT_eBHAVIORTYPE)
        {
            case CUT.EBHAVIORTYPE.BONFIRE:

                // The bonfire OK shortcut goes through TouchBonfire, which acts on whichever
                // bonfire button is selected. The close shortcut calls TouchClose.
                CutScreenControl(true, ShopAccseceUIOBJs);
                SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();

                //焚火ショートカット登録
                SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
                    _buttonOK
                    , CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R
                    , SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                    COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString())
                    , false, false, "", false, false, false, 1.0f, () => TouchBonfire());

                SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
                    _buttonClose
                    , CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R
                    , SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                    COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EVENT_BUTTON_AWAY.ToString())
                    , false, false, "", false, false, false, 1.0f, () => TouchClose());

                break;

            case CUT.EBHAVIORTYPE.SHOP:

                SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();

                //ショップショートカット登録
                //戻る
                SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
                    _buttonShopClose
                    , CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R
                    , SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                    COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EVENT_BUTTON_AWAY.ToString())
                    , false, false, "", false, false, false, 1.0f, () => TouchClose());
                //購入

                SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
                    _buttonShopBuy
                    , CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R
                    , SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                    COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SHOPBUY.ToString())
                    , false, false, "", false, false, false, 1.0f, () => onTouchBuy());

                //ナビ
                _bDUINavigate = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.NAVI);
                // The navigation shortcut is registered only when the player has at least one
                // amulet.
                if (_saveData.currentAmulet.Count != 0)
                {
                    SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
                        _bDUINavigate.GetComponent<NAVI.BDUINavigateManager>().GetOpenNaviButtonObject()
                        , CALBETEC.UI.ESHORTCUTLAYOUT.TOP_L
                        , SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                        COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_DETAIL.ToString())
                        , false, false, "", false, false, false, 1.0f, () => OpenBDUINavigate());
                }
                CutScreenControl(true, ShopAccseceUIOBJs);

                // Clears the pickup list, and when a DISPLAY_BDUI behavior exists, hides the BD UI
                // and shows only the objects it lists.
                _bDUIPickUps.Clear();

                bh = CUTDATA.BEHAVIORs.Find(BH => BH.TYPE == CUT.EBHAVIORTYPE.DISPLAY_BDUI);

                if (bh != null)
                {
                    HiddenBDUI();

                    bh.EUIOBJs.ForEach(eo => DisplayBDUi(eo));
                }
                break;

            case CUT.EBHAVIORTYPE.QABUTTON:
                // For question buttons, no shortcuts are registered. The cut UI group is made
                // clickable again instead.
                GetCanvasGroup(_cutUiObjectGroup).interactable = true;
                GetCanvasGroup(_cutUiObjectGroup).blocksRaycasts = true;
                SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();
                break;
        }
    }

    /// <summary>
    /// 焚火ショートカット機能
    /// </summary>
    private void TouchBonfire()
    {
        // Needs a selected object in the current EventSystem. Its GameObject name picks the
        // bonfire action, and any other name does nothing.
        string nm = EventSystem.current.currentSelectedGameObject.name;

        switch(nm)
        {
            case "REST":

                TouchRest(ESCREENCUT.BONFIRE);
                break;

            case "SINGULA":
                // Healing and talking both spend bonfire cost through their dialogs. The two
                // magic-select modes are handed to OpenMagicSelectScreenBonfier.
                OpenMagicSelectScreenBonfier(MAGICSELECT.ESELECTMAGICMODE.SINGULA);
                break;

            case "DEL":
                OpenMagicSelectScreenBonfier(MAGICSELECT.ESELECTMAGICMODE.DEL);
                break;

            case "TALK":

                OpenSubCutScreenCostCheck();
                break;
        }
    }

    /// <summary>
    /// カットシーン画面と、割り込み表示したScreenBDUIのオブジェクトの
    /// 操作可否を切り替えます。
    /// </summary>
    /// <param name="Flg"></param>
    /// <param name="eUIOBJs"></param>
    private void CutScreenControl(bool Flg, List<EUIOBJ> eUIOBJs)
    {

        // Both this manager's CanvasGroup and the cut UI group's CanvasGroup are required. Flg
        // sets both interactable and raycast blocking.
        gameObject.GetComponent<CanvasGroup>().interactable = Flg;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = Flg;

        _cutUiObjectGroup.GetComponent<CanvasGroup>().interactable = Flg;
        _cutUiObjectGroup.GetComponent<CanvasGroup>().blocksRaycasts = Flg;


        var _screenBDUI = SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI();
        // Listed BD UI objects are switched only while the BD UI screen exists and is active.
        // Objects that are missing are skipped.
        if (_screenBDUI != null)
        {
            foreach (EUIOBJ eUIOBJ in eUIOBJs)
            {
                GameObject g = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(eUIOBJ);
                
                if (g != null && _screenBDUI.activeSelf)
                {
                    g.GetComponent<CanvasGroup>().interactable = Flg;
                    g.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
                }
           }
        }
    }

}
