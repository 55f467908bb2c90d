/*
 * Shows one-time battle tutorials and the help screen, and saves and restores the selected UI
 * object around sub-screens. Each tutorial check asks UtilityManager whether the tutorial has been
 * seen, records it as seen, then opens it. Opening hides the battle command UI, the item panel and
 * the status panel. A UnityEvent passed to the tutorial calls CloseTutorial, which restores them
 * and reselects an enemy button. OpenHelp and CloseHelp share _tutrialUI_prevSelectedObj, and
 * SubScreenInitialize(false) reselects the object stored by an earlier SubScreenInitialize(true).
 */
using AUDIO;
using BU;
using CHAR;
using CUT;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using DamageNumbersPro;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

//==============================
// バトル全般制御系
//==============================
public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{

    private List<GameObject> _bDUIStatusPrefabs = new List<GameObject>();
    [Obsolete("廃止予定")]
    public List<GameObject> BUiEnmeyStatusPrefabs { get; set; } = new List<GameObject>();
    public List<GameObject> BCHARs { get; set; } = new List<GameObject>();
    public List<GameObject> BCHARENEMYs { get; set; } = new List<GameObject>();
    private List<GameObject> B_SHADOWs = new List<GameObject>();
    public List<TARGETLIST> LivePartySEQs = new List<TARGETLIST>();
    public List<TARGETLIST> LiveEnemySEQs = new List<TARGETLIST>();
    private int[] CharaDeckSeq = new int[3];
    private List<ObjList> _bGOBJLISTs = new List<ObjList>();
    private List<ObjList> _bGShadowLISTs = new List<ObjList>();

    #region NaviIcon用
    private List<GameObject> _actionList = new List<GameObject>();
    private List<GameObject> _actionMessages = new List<GameObject>();
    #endregion

    private readonly Quaternion _quaternion_zero = new Quaternion(0f, 0f, 0f, 0f);
    private readonly Quaternion _quaternion_X_reversal = new Quaternion(0f, 180f, 0f, 0f);

    private Vector3 _scrollstartMarker = new Vector3(0f, 0f);
    private readonly float _scrollMoveLength = 2000f;

    //毒エフェクトの終了検知用
    private UniRx.CompositeDisposable _disposables = new UniRx.CompositeDisposable();

    private List<TE.TerrainEffectData> _terrainEffects = new List<TE.TerrainEffectData>();

    #region BattleMainControl
    private class AssistMagic
    {
        public int SEQ;
        public MAGIC.Magic magic;
    }
    #endregion

    /// <summary>
    /// チュートリアル表示前処理
    /// </summary>
    public void CheckTutorial_Target()
    {
        // While tutorial mode is active, neither the target-switch tutorial nor the warning is
        // shown.
        if (SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
        {
            return;
        }
        // Only battles whose terrain is null_terrain go on to the target-switch tutorial.
        if (_battleManager_In.E_TERRAIN_ID != TE.E_TERRAIN_ID.null_terrain)
        {
            return;
        }
        // Once TR_BATTLE_010 is recorded, each later call shows this warning message instead of
        // the tutorial.
        if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_BATTLE_010))
        {
            //デフォルトガードのチュートリアルは表示済
            SingletonMonoBehaviour<UtilityManager>.Ins.SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CHANGE_TARGET_MSG), COMDATA.ETEXTTYPE.WARNING);
            return;
        }
        //ターゲット切り替え未表示
        List<TUT.TUTORIALID> _in = new List<TUT.TUTORIALID>();
        _in.Add(TUT.TUTORIALID.TR_BATTLE_010);
        SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(_in);
        OpenTutorial_Target(TUT.TUTORIALID.TR_BATTLE_010);
    }
    /// <summary>
    /// チュートリアル表示処理（ターゲット切り替え）
    /// </summary>
    /// <param name="tUTORIALID"></param>
    private void OpenTutorial_Target(TUT.TUTORIALID tUTORIALID)
    {
        UnityEngine.Debug.Log($"=> Call OpenTutorial {tUTORIALID}");
        // In navigate mode nothing is opened, yet the caller has already recorded the tutorial as
        // seen.
        if (OpenNavigateMode)
        {
            return;
        }
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.BOOK_OPEN);

        // Command prefabs, enemy target highlighting, the pointer, the battle screen and both
        // panels are cleared so the tutorial overlay stands alone; CloseTutorial reverses these
        // steps.
        DelCommandPrefab();
        CleanOnSelectEnemyTarget();
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointerMain();
        BattleScreenControl(false);
        _bDUiItem.SetActive(false);
        _bDUiCharaStatus.SetActive(false);
        UnityEvent closeTutorialEvent = new UnityEvent();
        closeTutorialEvent.AddListener(() =>
        {
            CloseTutorial();
        });
        // Unlike OpenTutorial, this passes true as the last argument and never adds the terrain
        // popup.
        SingletonMonoBehaviour<UtilityManager>.Ins.OpenTutorial(tUTORIALID, closeTutorialEvent, true);
    }


    /// <summary>
    /// チュートリアル表示前処理（大ボス専用）
    /// </summary>
    public void CheckTutorial_Boss()
    {
        // The boss tutorial is shown only the first time; after it is recorded, this method does
        // nothing.
        if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_BATTLE_004))
        {
            return;
        }
        List<TUT.TUTORIALID> _in = new List<TUT.TUTORIALID>();
        _in.Add(TUT.TUTORIALID.TR_BATTLE_004);
        SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(_in);
        OpenTutorial(TUT.TUTORIALID.TR_BATTLE_004);
    }
    /// <summary>
    /// チュートリアル表示表示前処理（地形情報）
    /// </summary>
    /// <returns></returns>
    public bool CheckTutorial_Terrain()
    {
        // Returns false when the terrain tutorial was already seen. It returns true when the
        // tutorial is newly recorded, even if OpenTutorial then returns early in navigate mode.
        if (SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_DUNGEON_012))
        {
            return false;
        }

        List<TUT.TUTORIALID> _in = new List<TUT.TUTORIALID>();
        _in.Add(TUT.TUTORIALID.TR_DUNGEON_012);
        SingletonMonoBehaviour<UtilityManager>.Ins.AddTutorial(_in);
        OpenTutorial(TUT.TUTORIALID.TR_DUNGEON_012);
        return true;
    }
    /// <summary>
    /// チュートリアル表示処理
    /// </summary>
    /// <param name="tUTORIALID"></param>
    private void OpenTutorial(TUT.TUTORIALID tUTORIALID)
    {
        UnityEngine.Debug.Log($"=> Call OpenTutorial {tUTORIALID}");
        if (OpenNavigateMode)
        {
            return;
        }
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.BOOK_OPEN);
        DelCommandPrefab();
        CleanOnSelectEnemyTarget();
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointerMain();
        BattleScreenControl(false);
        _bDUiItem.SetActive(false);
        _bDUiCharaStatus.SetActive(false);
        UnityEvent closeTutorialEvent = new UnityEvent();
        closeTutorialEvent.AddListener(() =>
        {
            CloseTutorial();
        });
        // CheckTutorial_Terrain records TR_DUNGEON_012 before calling here, so that tutorial gets
        // the terrain popup. Any tutorial opened after it, such as the boss one, also gets the
        // popup.
        if(SingletonMonoBehaviour<UtilityManager>.Ins.IsGotTutorial(TUT.TUTORIALID.TR_DUNGEON_012))
        {
            //フィールド効果のチュートリアル画像表示時に地形情報を表示する
            closeTutorialEvent.AddListener(() => 
            {
                // Keys are built by appending the terrain enum name to a prefix. For example,
                // SYSTEM_TERRAIN_NAME_ followed by the current E_TERRAIN_ID name gives the title,
                // and the DESC_ prefix gives the text. The listener is added after CloseTutorial,
                // so the popup appears once the battle UI is back.
                SingletonMonoBehaviour<GIMMICK.BattleGimmickManager>.Ins.GimmickTextPop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, $"{COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TERRAIN_NAME_}{_battleManager_In.E_TERRAIN_ID.ToString()}"), SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, $"{COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TERRAIN_DESC_}{_battleManager_In.E_TERRAIN_ID.ToString()}"));
            });
        }
        SingletonMonoBehaviour<UtilityManager>.Ins.OpenTutorial(tUTORIALID, closeTutorialEvent, false);
    }
    /// <summary>
    /// TUTリサぺん
    /// </summary>
    private void CloseTutorial()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.BOOK_CLOSE);
        // Shortcuts, panels, target highlighting, enemy navigation and commands are restored in
        // place of what the open step removed.
        BattleShortCut();
        _bDUiItem.SetActive(true);
        _bDUiCharaStatus.SetActive(true);
        OnSelectEnemyTarget();
        EnemyButtonNavi();
        UpdateCommand(false, true, false);
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
        SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
        // Reselects the enemy at CTEnemySEQ when that index is inside BCHARENEMYs. Otherwise the
        // first enemy is selected, for example when CTEnemySEQ is -1 or equals the enemy count.
        if (0 <= TempBattleData.CTEnemySEQ && TempBattleData.CTEnemySEQ < BCHARENEMYs.Count)
        {
            //簡易デバック
            GetObjButton(BCHARENEMYs[TempBattleData.CTEnemySEQ]).Select();
        }
        else
        {
            GetObjButton(BCHARENEMYs[0]).Select();
        }
    }

    /// <summary>
    /// ヘルプ画面を開く
    /// </summary>
    public void OpenHelp()
    {
        // The current selection is saved so that CloseHelp can put the cursor back.
        _tutrialUI_prevSelectedObj = EventSystem.current.currentSelectedGameObject;
        SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false, EUIOBJ.TUTORIAL);
        CALBETEC.UI.ShortCutUIManager.Ins.ClearShortCut();
        DelCommandPrefab();
        TUT.TutorialManager_in _tutorialManager = new();
        UnityEvent backdefaultEvent = new UnityEvent();
        _tutorialManager.EndEvent = new UnityEvent();
        backdefaultEvent.AddListener(() =>
        {
            CloseHelp();
        });
        _bDUiCharaStatus.SetActive(false);
        // This replaces the EndEvent assigned above, so ending the tutorial screen runs CloseHelp.
        _tutorialManager.EndEvent = backdefaultEvent;
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.BOOK_OPEN, true);
        SingletonMonoBehaviour<GameManager>.Ins.OpenTutorialScreen(_tutorialManager);
    }

    /// <summary>
    /// ヘルプ画面から戻る
    /// </summary>
    public void CloseHelp()
    {
        _bDUiCharaStatus.SetActive(true);
        CALBETEC.UI.ShortCutUIManager.Ins.ClearShortCut();
        // Dungeon shortcuts are reset with mode 0 after the help screen's shortcuts are cleared.
        SingletonMonoBehaviour<UtilityManager>.Ins.DungeonShourtCutControl(0);
        SwitchItemFLG(true);
        //カードのクリック動作を制御 これ入れるとやばかった
        UpdateCommand(false, true, false);
        // Restores the selection saved in OpenHelp; this relies on OpenHelp having run first.
        EventSystem.current.SetSelectedGameObject(_tutrialUI_prevSelectedObj);
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.BOOK_CLOSE, true);
    }

    /// <summary>
    /// ヘルプショートカット作成
    /// </summary>
    public void CreateHelpShortCut()
    {
        // The help shortcut is only created outside tutorial mode; pressing it calls OpenHelp.
        if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
        {
            var go = BDUIManager.Ins.GetUIObject(EUIOBJ.HELP);
            CALBETEC.UI.ShortCutUIManager.Ins.SetConsole(go, CALBETEC.UI.ESHORTCUTLAYOUT.TOP_L, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_HELP.ToString()),false,false,"", false, false, false, 1f, () =>
            {OpenHelp();});
        }
    }

    /// <summary>
    /// サブ画面の初期化
    /// 開いて制御、閉じて制御
    /// </summary>
    public void SubScreenInitialize(bool flg)
    {
        if (flg)
        {
            // Opening a sub-screen switches depth and makes the sub canvas non-interactable, then
            // saves the cursor target for the closing call.
            GameManager.Ins.SwithcDepth(true);
            GameManager.Ins.GetSubCanvas().GetComponent<CanvasGroup>().interactable = false;

            //サブ画面呼び出し前のカーソル位置待避
            _prevSelectedObj = EventSystem.current.currentSelectedGameObject;
        }
        else
        {
            GameManager.Ins.SwithcDepth(false);
            GameManager.Ins.GetSubCanvas().GetComponent<CanvasGroup>().interactable = true;
            
            // Only a non-null saved object is reselected, and it must carry a Button component.
            if (_prevSelectedObj!= null)
            {
                //カーソル位置を呼び出し前に戻す
                _prevSelectedObj.GetComponent<Button>().Select();
            }
        }
    }

}
