/*
 * Runs the result screen shown after a dungeon ends. Initialized records archive progress and then
 * takes a clear path or a failure path; each unlocks cut scenes in the save data and plays an
 * intro before OpenResult starts the tally. OpenResult sums point counters over every cleared
 * dungeon, and a coroutine shows one animated row per counted item, then a difficulty bonus and a
 * total. UpdateRank then animates the rank slider, and NextRankCheck chains once per rank gained
 * and grants that rank's reward. A SOLO clear outside QS_LABYRINTH_EN first goes through a confirm
 * dialog and the rest screen, whose UI end event calls OpenResult. The shared _resultCount flag
 * keeps the pre-result shortcut from coming back, and FinishResultScreen either opens a tutorial
 * or hands the input object back to GameManager to close the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CHAR;
using DG.Tweening;
using CALBETEC.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using QUEST;

/// <summary>
/// リザルト画面を管理するコンポーネント
/// </summary>
public class ResultManager : SingletonMonoBehaviour<ResultManager>
{
    private bool once;
    [SerializeField] private GameObject _textDungeonClear;           //ダンジョンクリアテキストのオブジェクト.
    [SerializeField] private GameObject _audioSE;            //SEを鳴らすオブジェクト.
    [SerializeField] private GameObject _fadePanelA;                 //フェードパネルAのオブジェクト.
    [SerializeField] private GameObject _button_Book;                //図鑑選択ボタンのオブジェクト.
    [SerializeField] private GameObject _Button_Cancel;              //キャンセルボタンのオブジェクト.
    [SerializeField] private GameObject _fadePanelB;                 //フェードパネルBのオブジェクト.
    [SerializeField] private GameObject _image_DialogBody;           //ダイアログのオブジェクト.
    [SerializeField] private GameObject _textPointName;              //ポイント名テキストのオブジェクト.
    [SerializeField] private GameObject _scrollView;                 //スクロールビューのオブジェクト.
    [SerializeField] private GameObject _scrollViewContent;          //スクロールビューのコンテンツのオブジェクト.
    [SerializeField] private GameObject _textRank;                   //ランク数テキストのオブジェクト.
    [SerializeField] private GameObject _textTitle;                  //リザルトタイトルテキストのオブジェクト.
    [SerializeField] private GameObject _button_OK;                  //OKボタンのオブジェクト.
    [SerializeField] private Slider _uiDPSlider;                     //DPスライダーのコンポーネント.
    [SerializeField] private GameObject _imageRankReward; //ランク報酬画像のオブジェクト.
    [SerializeField] private GameObject _imageRankRewardRankUpPanel; //ランク報酬のランクアップ用画像のオブジェクト
    /// <summary>
    /// Sub image and magic overlay images for the next-rank reward. SetRankRewardImage turns them
    /// on only for a reward that resolves to a magic-change amulet, and turns them off again for
    /// every other reward.
    /// </summary>
    [SerializeField] private GameObject _imageRankReward_Sub;
    [SerializeField] private GameObject _imageRankReward_Magi;
    [SerializeField] private GameObject _imageRankReward_Magi_Back;
    [SerializeField] private GameObject _resultLevelUpFxPrefab; //レベルアップ時エフェクトのプレハブ
    [SerializeField] private GameObject _textNextRankPintLabel; //必要Lpラベルテキストのオブジェクト.
    [SerializeField] private GameObject _textNextRankPoint;     //必要Lpテキストのオブジェクト.
    [SerializeField] private GameObject _textPlayTimeLabel;  //プレイ時間のラベルテキストオブジェクト
    [SerializeField] private GameObject _textPlayTime;      //プレイ時間の時間テキストオブジェクト
    [SerializeField] private GameObject _resultTextPrefab;      //リザルトのテキストプレハブブオブジェクト.
    [SerializeField] private GameObject _rewardGetPrefab;      //報酬獲得時演出プレハブブオブジェクト.
    /// <summary>
    /// Its CanvasGroup alpha is set to 0 when the player is already at the maximum rank or when the
    /// reward table has no row for the next rank.
    /// </summary>
    [SerializeField] private GameObject _rewardFlame; // ランクアップの枠画像.
    //文言.
    [SerializeField] private TextMeshProUGUI _textTitleLabel; //クリアしたダンジョン名タイトルラベルテキストのコンポーネント.
    [SerializeField] private TextMeshProUGUI _textNext;       //簡易ランキング報酬テキストのコンポーネント.
    [SerializeField] private TextMeshProUGUI _textNextRankPointLabel; //必要Lpラベルテキストのコンポーネント.
    [SerializeField] private TextMeshProUGUI _textRankLabel;  //現在のランクのラベルテキストのコンポーネント.
    //MUGEN用
    [SerializeField] private GameObject _floorView;           //フロア表示画像.
    [SerializeField] private TextMeshProUGUI _textFloorLabel; //全滅した階層ラベルテキストのコンポーネント.
    [SerializeField] private TextMeshProUGUI _textFloorNum;   //全滅した階層テキストのコンポーネント.
    [SerializeField] private GameObject _panelDifficulty;           //難易度画像.

    //報酬系
    [SerializeField] private GameObject _rewardObject;           //報酬画像画像.
    /// <summary>
    /// Heading of the lost-amulet reward panel. It is filled only when a labyrinth clear drew at
    /// least one amulet; _rewardTextOver is shown instead when the draw list is null or empty.
    /// </summary>
    [SerializeField] private GameObject _rewardText;
    [SerializeField] private GameObject _rewardContent;           //報酬アイコンオブジェクト.
    [SerializeField] private GameObject _rewardTextOver;
    [SerializeField] private GameObject _amuletIconPrefab;//ARプレハブ.
    

    //コンポーネント
    private SYS.SystemVariableMaster _systemVariableMaster;
    /// <summary>
    /// Masters, save data and result settings cached once in Awake from GameManager. Every later
    /// method reads them without checking them again.
    /// </summary>
    private DUNRANK.DungeonRankTableMaster _dungeonRankTableMaster;
    private SYS.TextMassage _textMassage;
    private SaveData _saveData;
    private BU.BuffDebuffMaster _buffDebuffMaster;
    private MAGIC.MagicMaster _magicMaster;
    private CharaData _charaData;//プレイヤーのキャラデータ.
    private QUEST.QuestMaster _questMaster;
    private Quest _questdata;
    private SYS.ScreenResultVariable _resultVariable;

   

    /// <summary>
    /// Measured from the lower threshold of the current rank, not from total RankPoint, so it can
    /// be used directly as the slider value while the slider's maxValue is the width of the rank.
    /// </summary>
    private int _currentDPoint; //今現在のポイント.
    /// <summary>
    /// Grows row by row in SetBonus or SetBonusMugen and is then raised by the difficulty bonus.
    /// UpdateRank adds the final value to RankPoint, so the slider always animates the sum shown on
    /// the total row.
    /// </summary>
    private int _totalPoint;    //計算して獲得できるポイント.

    // 引き継ぐ値.
    private ResultManager_in _resultManager_In;    //変数格納クラス.

    private GameObject _prevSelectedObj;//前に選択していたオブジェクト.

    /// <summary>
    /// Set by OpenResult. After that SetShortCut does nothing, so returning from a sub screen no
    /// longer restores the cancel shortcut that reopens the confirm dialog.
    /// </summary>
    private bool _resultCount; //リザルト処理を開始したか.

    /// <summary> 初期処理 </summary>
    private void Awake()
    {
        // Initialized reads everything cached here, so this component's Awake must have run before
        // Initialized is called.
        _saveData = GameManager.Ins.GetSaveData();
        _systemVariableMaster = GameManager.Ins.systemVariableMaster;
        _resultVariable = _systemVariableMaster.ScreenResult;
        _textMassage = GameManager.Ins.systemVariableMaster.TextMassage;
        _buffDebuffMaster = GameManager.Ins.buffDebuffMaster;
        _magicMaster = GameManager.Ins.magicMaster;
        _questMaster = GameManager.Ins.questMaster;
        _dungeonRankTableMaster = GameManager.Ins.dungeonRankTableMaster;
        _fadePanelA.SetActive(false);
        _fadePanelB.SetActive(false);
        _Button_Cancel.SetActive(false);
        // Quest record for the dungeon just finished; setText uses its ID as the localization key
        // of the dungeon name. List.Find leaves it null when no quest has that ID.
        _questdata = _questMaster.Quests.Find(qu => qu.ID == _saveData.currentDungeon.qUESTID);
        _imageRankRewardRankUpPanel.SetActive(false);
        _imageRankReward.SetActive(false);
        _imageRankReward_Sub.SetActive(false);
        _imageRankReward_Magi.SetActive(false);
        _imageRankReward_Magi_Back.SetActive(false);
        // The reward panel is hidden by alpha rather than by deactivation. SetBonus raises the
        // alpha to 1 only for a labyrinth win that drew amulets.
        _rewardObject.GetComponent<CanvasGroup>().alpha = 0;
        _floorView.SetActive(false);
        _button_Book.GetComponent<CanvasGroup>().alpha = 0.0f;
    }

    /// <summary> テキスト表示 </summary>
    private void setText()
    {
        // The title label is built by filling the localized "%s" pattern with the quest's
        // localized name through StringConv.
        var str = new StringConv(); //string型整形.
        //クリアしたダンジョン名.
        str.format = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RESULT_TITLE); //「%sのクリアランク」
        str.VALUE = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _questdata.ID.ToString());//クリアしたダンジョン名.
        _textTitleLabel.text = UtilityManager.Ins.StringFormattingConv(str, false); //string型整形.
        // 文言.
        _textNext.text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RANKBONUS_NEXT);
        _textNextRankPointLabel.text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RESULT_PTs);
        _textRankLabel.text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RESULT_RANK);
        //通常ダンジョンのリザルトの場合.
        if (_resultManager_In.GameResult)
        {
            //Titleを変化.
            _textTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_DUNGEON_RESULT);
            // On a win, only the three QS_LABYRINTH_EN variants recolor the dialog body. Every
            // other won quest keeps the prefab's color.
            switch (_saveData.currentDungeon.qUESTID)
            {
                case EQUESTID.QS_LABYRINTH_EN: // 名迷宮クエストの場合.
                case EQUESTID.QS_LABYRINTH_EN00://名迷宮クエストの場合.
                case EQUESTID.QS_LABYRINTH_EN01://名迷宮クエストの場合.
                    //背景色を赤色へ変更.
                    _image_DialogBody.GetComponent<Image>().color  = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorLostAmuletSelectBG;
                    break;
            }
        }
        else if (_saveData.currentDungeon.eQUESTTYPE == EQUESTTYPE.MUGEN)//無限遠征だった場合.
        {
            // A MUGEN run that ends without GameResult still gets the same result title as a
            // clear. It also shows the floor panel with CurrentFloor as the floor reached.
            _textTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_DUNGEON_RESULT);

            _floorView.SetActive(true);
            _textFloorLabel.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAXIMUM_LEVEL);
            _textFloorNum.GetComponent<TextMeshProUGUI>().text = _saveData.currentDungeon.CurrentFloor.ToString();
        }
        else
        {
            // Any other failure recolors both the dialog body and the title with the failure
            // colors and uses the failure title.
            _image_DialogBody.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemFailurResultBG;
            _textTitle.GetComponent<TextMeshProUGUI>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemFailurResultText;
            _textTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FAILUE_RESULT);
        }
        // These two labels are set the same way on every branch above.
        _textNextRankPintLabel.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NEXT_RANK);
        _textPlayTimeLabel.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_PLAY_TIME);
    }

    /// <summary> 初期化 </summary>
    public void Initialized(ResultManager_in ResultManager_in)
    {
        // Paired with SwithcDepth(false) in FinishResultScreen. Both of that method's exits call
        // it, so the depth switch is undone however the screen closes.
        GameManager.Ins.SwithcDepth(true);

        // Must be stored first, because setText and both screen paths read GameResult from it.
        _resultManager_In = ResultManager_in;
        //テキスト反映.
        setText();
        //名迷宮関係の処理
        if (_saveData.currentDungeon.qUESTID == EQUESTID.QS_LABYRINTH_EN)
        {
            // Runs before the win/lose branch, so every QS_LABYRINTH_EN result adds 1 to its
            // archive record. Once LABYLINTH_EN_NUM is 5 or more, CLEAR_FLG_DEN00 is requested,
            // and AddClearCut skips it once it is held.
            ACH.UpdateArchiveRecordData_in updateArchiveRecordData_In = new ACH.UpdateArchiveRecordData_in();
            //名迷宮1クリア.
            updateArchiveRecordData_In.eCONDITION = ACH.ECONDITION.LABYLINTH_EN_RECORD;
            updateArchiveRecordData_In.Value = 1;
            _saveData.archiverecord.UpdateArchiveRecordData(updateArchiveRecordData_In);
            //5回クリアしたらカット解放.
            if (_saveData.archiverecord.LABYLINTH_EN_NUM >= 5  )
            {
                Debug.Log("★5回挑戦したのでクリア");
                AddClearCut(CUT.ECUTID.CLEAR_FLG_DEN00);
            }
        }
        // Picks the intro sequence. Both sequences end by calling OpenResult, except the SOLO
        // clear path, which waits for the dialog and the rest screen first.
        if (_resultManager_In.GameResult) {
            //ゲームクリア.
            ClearScreen();
        } else {
            //ゲームオーバー.
            LoseScreen();
        }
    }

    /// <summary> B決踊Uの専用画面処理 </summary>
    private void BDUISetUpPreResult() {
        // Switches the HUD into result mode at the pre-result sort order and hides the dungeon
        // screen elements. It also stops the menu object's CanvasGroup from taking input or
        // raycasts while the intro plays.
        BDUIManager.Ins.SetBDUIResult();
        BDUIManager.Ins.SetBDUIOrderInLayer(_resultVariable.customOrderPreResult);
        UtilityManager.Ins.DungeonScreenControl(false ,EUIOBJ.NONE);
        GameObject gameObject = BDUIManager.Ins.GetUIObject(EUIOBJ.MENU);
        CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
    private void BDUISetUpResult() {
        // Same result mode at the final sort order, used once the tally starts. It also locks the
        // book button that Awake made transparent. The menu CanvasGroup is left as the pre-result
        // step set it.
        BDUIManager.Ins.SetBDUIResult();
        BDUIManager.Ins.SetBDUIOrderInLayer(_resultVariable.customOrderResult);
        _button_Book.GetComponent<CanvasGroup>().interactable = false;
        UtilityManager.Ins.DungeonScreenControl(false, EUIOBJ.NONE);
    }
    private Button GetButton(GameObject obj) {
        // The null-conditional returns null for a null obj instead of throwing.
        return obj?.GetComponent<Button>();
    }
    /// <summary>
    /// ダンジョンクリアカットをクリアカットデータに登録.
    /// </summary>
    private void AddClearCut(CUT.ECUTID eCUTID) {
        // Sends the CUT_SCENE update only when IsCLEARCUT reports the cut as not yet held, so
        // calling it again with the same ID sends no second update.
        if (UtilityManager.Ins.IsCLEARCUT(eCUTID) == false)
        {
            ACH.UpdateArchiveRecordData_in updateArchiveRecordData_In = new ACH.UpdateArchiveRecordData_in();
            updateArchiveRecordData_In.eCONDITION = ACH.ECONDITION.CUT_SCENE;
            updateArchiveRecordData_In.CUTID = eCUTID;
            _saveData.archiverecord.UpdateArchiveRecordData(updateArchiveRecordData_In);
        }
    }
    
    /// <summary> クリア画面処理. </summary>
    private void ClearScreen()
    {
        // クリアカット登録
        var cutID = GameManager.Ins.difficultyMaster.Difficultys.Find(d => d.ID == _saveData.tmpQuestData.Difficulty.ID).RESULT_CLEAR_CUT;
        
        //難易度に応じたクリアカットIDが無い場合は登録しない.
        if (cutID != CUT.ECUTID.NONE)
        {
            // The cut tied to the cleared difficulty comes from the difficulty master row whose ID
            // matches tmpQuestData. This path sends the update directly, without the IsCLEARCUT
            // check that AddClearCut does.
            ACH.UpdateArchiveRecordData_in updateArchiveRecordData_In = new ACH.UpdateArchiveRecordData_in();
            updateArchiveRecordData_In.eCONDITION = ACH.ECONDITION.CUT_SCENE;
            updateArchiveRecordData_In.CUTID = cutID;
            _saveData.archiverecord.UpdateArchiveRecordData(updateArchiveRecordData_In);
        }
        
        //関係者目線とプライムの解放
        if (UtilityManager.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_LAV_PRIME) == false)
        {
            // LAV_PRIME is granted at most once, and only when it is not yet held. It needs either
            // an M04 clear cut while IsKeyAmulet holds, or a B02 clear cut whatever the amulets
            // are.
            if( (cutID == CUT.ECUTID.CLEAR_FLG_M04 && UtilityManager.Ins.IsKeyAmulet() == true) ||
                 cutID == CUT.ECUTID.CLEAR_FLG_B02
            )
            {
                ACH.UpdateArchiveRecordData_in updateArchiveRecordData_In = new ACH.UpdateArchiveRecordData_in();
                updateArchiveRecordData_In.eCONDITION = ACH.ECONDITION.CUT_SCENE;
                updateArchiveRecordData_In.CUTID = CUT.ECUTID.CLEAR_FLG_LAV_PRIME;
                _saveData.archiverecord.UpdateArchiveRecordData(updateArchiveRecordData_In);
            }
        }

        //各キャラ双六生存認識解放
        switch (_saveData.charaDatas[0].PlayerData.eCHARAID)
        {
            // The main character is charaDatas[0]. Each of the five handled characters follows the
            // same ladder with its own suffix: clear cut S_n unlocks that character's S00 through
            // S_n. For example, CLEAR_FLG_S02 unlocks the S00, S01 and S02 variants, and S00
            // unlocks only S00. Any other character ID unlocks nothing here.
            case CHAR.ECHARAID.CH_Gajil:
                // The case list covers S00 to S04, so the first rung is unlocked for any S clear
                // cut.
                switch (cutID)
                {
                    case CUT.ECUTID.CLEAR_FLG_S00:
                    case CUT.ECUTID.CLEAR_FLG_S01:
                    case CUT.ECUTID.CLEAR_FLG_S02:
                    case CUT.ECUTID.CLEAR_FLG_S03:
                    case CUT.ECUTID.CLEAR_FLG_S04:
                        AddClearCut(CUT.ECUTID.CLEAR_FLG_S00_GJ);
                        break;
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S01) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S02) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S01_GJ);
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S02) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S02_GJ);
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S03_GJ);
                }
                if(cutID == CUT.ECUTID.CLEAR_FLG_S04 )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S04_GJ);
                }
                break;
            // Same ladder as above with this character's suffix.
            case CHAR.ECHARAID.CH_Jubia:
                switch (cutID)
                {
                    case CUT.ECUTID.CLEAR_FLG_S00:
                    case CUT.ECUTID.CLEAR_FLG_S01:
                    case CUT.ECUTID.CLEAR_FLG_S02:
                    case CUT.ECUTID.CLEAR_FLG_S03:
                    case CUT.ECUTID.CLEAR_FLG_S04:
                        AddClearCut(CUT.ECUTID.CLEAR_FLG_S00_JV);
                        break;
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S01) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S02) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S01_JV);
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S02) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S02_JV);
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S03_JV);
                }
                if(cutID == CUT.ECUTID.CLEAR_FLG_S04 )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S04_JV);
                }
                break;
            // Same ladder as above with this character's suffix.
            case CHAR.ECHARAID.CH_Mirajane:
                switch (cutID)
                {
                    case CUT.ECUTID.CLEAR_FLG_S00:
                    case CUT.ECUTID.CLEAR_FLG_S01:
                    case CUT.ECUTID.CLEAR_FLG_S02:
                    case CUT.ECUTID.CLEAR_FLG_S03:
                    case CUT.ECUTID.CLEAR_FLG_S04:
                        AddClearCut(CUT.ECUTID.CLEAR_FLG_S00_MJ);
                        break;
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S01) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S02) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S01_MJ);
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S02) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S02_MJ);
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S03_MJ);
                }
                if(cutID == CUT.ECUTID.CLEAR_FLG_S04 )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S04_MJ);
                }
                break;
            // Same ladder as above with this character's suffix.
            case CHAR.ECHARAID.CH_Laxus:
                switch (cutID)
                {
                    case CUT.ECUTID.CLEAR_FLG_S00:
                    case CUT.ECUTID.CLEAR_FLG_S01:
                    case CUT.ECUTID.CLEAR_FLG_S02:
                    case CUT.ECUTID.CLEAR_FLG_S03:
                    case CUT.ECUTID.CLEAR_FLG_S04:
                        AddClearCut(CUT.ECUTID.CLEAR_FLG_S00_LX);
                        break;
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S01) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S02) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S01_LX);
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S02) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S02_LX);
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S03_LX);
                }
                if(cutID == CUT.ECUTID.CLEAR_FLG_S04 )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S04_LX);
                }
                break;
            // Same ladder as above with this character's suffix.
            case CHAR.ECHARAID.CH_Gildarts:
                switch (cutID)
                {
                    case CUT.ECUTID.CLEAR_FLG_S00:
                    case CUT.ECUTID.CLEAR_FLG_S01:
                    case CUT.ECUTID.CLEAR_FLG_S02:
                    case CUT.ECUTID.CLEAR_FLG_S03:
                    case CUT.ECUTID.CLEAR_FLG_S04:
                        AddClearCut(CUT.ECUTID.CLEAR_FLG_S00_GI);
                        break;
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S01) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S02) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S01_GI);
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S02) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S02_GI);
                }
                if((cutID == CUT.ECUTID.CLEAR_FLG_S03) ||
                   (cutID == CUT.ECUTID.CLEAR_FLG_S04) )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S03_GI);
                }
                if(cutID == CUT.ECUTID.CLEAR_FLG_S04 )
                {
                    AddClearCut(CUT.ECUTID.CLEAR_FLG_S04_GI);
                }
                break;
        }

        //名迷宮クリア時のカット開放
        if (_saveData.currentDungeon.qUESTID == QUEST.EQUESTID.QS_LABYRINTH_EN)
        {
            // For a QS_LABYRINTH_EN clear, each of the nine listed amulets found in currentAmulet
            // unlocks its own DEN cut, each checked on its own. Holding several unlocks several
            // cuts in one pass.
            if (_saveData.currentAmulet.FindIndex(ca => ca.eAMULETID == AMULET.EAMULETID.AM_DEN_01) != -1)
            {
                AddClearCut(CUT.ECUTID.CLEAR_FLG_DEN_A);
            }
            if (_saveData.currentAmulet.FindIndex(ca => ca.eAMULETID == AMULET.EAMULETID.AM_DEN_02) != -1)
            {
                AddClearCut(CUT.ECUTID.CLEAR_FLG_DEN_B);
            }
            if (_saveData.currentAmulet.FindIndex(ca => ca.eAMULETID == AMULET.EAMULETID.AM_DEN_04) != -1)
            {
                AddClearCut(CUT.ECUTID.CLEAR_FLG_DEN_C);
            }
            if (_saveData.currentAmulet.FindIndex(ca => ca.eAMULETID == AMULET.EAMULETID.AM_DEN_05) != -1)
            {
                AddClearCut(CUT.ECUTID.CLEAR_FLG_DEN_D);
            }
            if (_saveData.currentAmulet.FindIndex(ca => ca.eAMULETID == AMULET.EAMULETID.AM_DEN_06) != -1)
            {
                AddClearCut(CUT.ECUTID.CLEAR_FLG_DEN_E);
            }
            if (_saveData.currentAmulet.FindIndex(ca => ca.eAMULETID == AMULET.EAMULETID.AM_DEN_07) != -1)
            {
                AddClearCut(CUT.ECUTID.CLEAR_FLG_DEN_F);
            }
            if (_saveData.currentAmulet.FindIndex(ca => ca.eAMULETID == AMULET.EAMULETID.AM_DEN_08) != -1)
            {
                AddClearCut(CUT.ECUTID.CLEAR_FLG_DEN_G);
            }
            if (_saveData.currentAmulet.FindIndex(ca => ca.eAMULETID == AMULET.EAMULETID.AM_DEN_09) != -1)
            {
                AddClearCut(CUT.ECUTID.CLEAR_FLG_DEN_H);
            }
            if (_saveData.currentAmulet.FindIndex(ca => ca.eAMULETID == AMULET.EAMULETID.AM_DEN_10) != -1)
            {
                AddClearCut(CUT.ECUTID.CLEAR_FLG_DEN_I);
            }
        }

        // Runs only after all unlocks above. The HUD switch and fade panel A come before the
        // per-type intro below.
        BDUISetUpPreResult();

        _fadePanelA.SetActive(true );
        _fadePanelB.SetActive(false);
        // Only SOLO and MULTI have cases. For any other quest type ClearScreen ends after the fade
        // panels change and starts no coroutine toward OpenResult.
        switch (_saveData.currentDungeon.eQUESTTYPE)
        {
            case EQUESTTYPE.SOLO:

                //リザルトBGM.
                AudioManager.Ins.PlayBGM(AUDIO.EBGM.RESULT, true);

                //キャラ情報.
                _charaData = _saveData.GetMainCharaData();

                _textDungeonClear.GetComponent<TextMeshProUGUI>().text = "";
                UtilityManager.Ins.SetCutinDungeonClear();
                // QS_LABYRINTH_EN skips the dialog and the rest screen. The HUD menu and lacrima
                // are hidden, and OpenResult follows 3 s plus 0.3 s later.
                if (_saveData.currentDungeon.qUESTID == EQUESTID.QS_LABYRINTH_EN)//名宮クエストの場合.
                {
                    BDUIManager.Ins.GetUIObject(EUIOBJ.MENU).SetActive(false);
                    BDUIManager.Ins.GetUIObject(EUIOBJ.LACRIMA).SetActive(false);
                    StartCoroutine(ShowResultButton(3));
                }
                else//それ以外.
                {
                    //ロスト武器.
                    _saveData.LostID = _saveData.tmpQuestData.EquipmentLostAmulet;
                    //ボタン表示.
                    StartCoroutine(ShowClearButton());

                    //クリアした情報をセーブデータに書き込み.
                    if (_saveData.LostID != AMULET.EAMULETID.AM_NONE) {
                        // Reached only when LostID is not AM_NONE. LostID itself was overwritten
                        // just above in either case, including with AM_NONE.
                        _saveData.AddInfomation(INFO.EINFO_TYPE.LOST_AMULET, CHAR.ECHARAID.CH_None, _saveData.LostID,QUEST.EQUESTID.QS_NONE,GUILD.EGUILDID.GL_NONE,MAGIC.EMAGICID.NONE,INFO.EINFO_IN_TYPE.LOSTAMULET);
                    }
                }
                break;
            // MULTI always takes the automatic route: HUD hidden, the clear cut-in, and OpenResult
            // after 3.3 s, with no dialog or rest screen.
            case EQUESTTYPE.MULTI://マルチプレイダンジョン.
                BDUIManager.Ins.GetUIObject(EUIOBJ.MENU).SetActive(false);
                BDUIManager.Ins.GetUIObject(EUIOBJ.LACRIMA).SetActive(false);
                _textDungeonClear.GetComponent<TextMeshProUGUI>().text = "";
                UtilityManager.Ins.SetCutinDungeonClear();
                StartCoroutine(ShowResultButton(3));
                break;
        }
    }

    /// <summary> 結果画面へのボタン表示演出. </summary>
    private IEnumerator ShowClearButton()
    {
        // After the configured wait the cancel button appears. Both its click and the shortcut
        // from SetShortCut lead to OpenDialog, so the tally waits for player input on this path.
        yield return new WaitForSeconds(_resultVariable.CREAR_DOTEXT_WAIT);


        _Button_Cancel.SetActive(true   );
        SetShortCut();
        _Button_Cancel.GetComponent<Button>().RemoveAllAndAddListener(() =>
        {
            OpenDialog();
        });
    }
    /// <summary> 結果画面へのボタン表示演出. </summary>
    private IEnumerator ShowResultButton(float wait) {
        // Timeline: wait the given seconds, remove the clear cut-in, wait 0.3 s more, then
        // OpenResult. With wait 3 the tally starts 3.3 s after the coroutine begins.
        yield return new WaitForSeconds(wait);
        UtilityManager.Ins.AwayDungeonClear();
        yield return new WaitForSeconds(0.3f);
        OpenResult();
    }
    /// <summary> 結果画面へのボタン表示演出. </summary>
    private IEnumerator ShowLoseButton(float wait)
    {
        // Same timing as ShowResultButton, but it removes the failure text instead. The call in
        // LoseScreen passes 2, so OpenResult follows after 2.3 s.
        yield return new WaitForSeconds(wait);
        UtilityManager.Ins.AwayText();
        yield return new WaitForSeconds(0.3f);
        OpenResult();
    }

    private void SetShortCut()
    {
        // Skipped once OpenResult has run, so the bottom-right shortcut can no longer reopen the
        // confirm dialog after the tally has begun.
        if (!_resultCount) {
            //ショートカットUIを削除.
            ShortCutUIManager.Ins.ClearShortCut();
            //レイアウトをセット.
            ShortCutUIManager.Ins.SetConsole(_Button_Cancel, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_NEXT.ToString()), false, false, "", false, false, false, 1, new UnityAction(() =>
            {
                OpenDialog();
            }));
        }
    }

    /// <summary> 終了時のショートカットをセットする </summary>
    private void SetShortCutFinishResult() {
        //ショートカットUIを削除.
        ShortCutUIManager.Ins.ClearShortCut();
        //レイアウトをセット.
        ShortCutUIManager.Ins.SetConsole(_button_OK, CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R, UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_NEXT.ToString()), false, false, "", false, false, false, 1, new UnityAction(() =>
        {
            // Attached to the OK button object. It calls FinishResultScreen directly, the same
            // action the OK button's listener from OpenResult performs.
            FinishResultScreen();
        }));

    }

    /// <summary>
    /// ダイアログ表示処理.
    /// </summary>
    private void OpenDialog()
    {
        // The cancel event gets no listener, so cancelling runs nothing here, and the cancel
        // button and shortcut stay available. OK opens the rest screen.
        AudioManager.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);

        UnityEvent evOK     = new UnityEvent(); //OK押したときの処理.
        UnityEvent evCancel = new UnityEvent(); //Cancel押したときの処理.
        evOK.AddListener(() =>
            {
                OpenRestScreen();
            }
        );
        UtilityManager.Ins.AddEventListenerOnDialog(UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_GO_TO_SCOER_SCREEN), evOK, false, evCancel, null, true);
    }
    /// <summary> 負け画面処理 </summary>
    private void LoseScreen()
    {
        _fadePanelA.SetActive(true );
        _fadePanelB.SetActive(false);
        _textDungeonClear.GetComponent<TextMeshProUGUI>().text = "";

        if (_saveData.currentDungeon.eQUESTTYPE == EQUESTTYPE.MUGEN)
        {
            UtilityManager.Ins.SetCutinFailureText(COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_QUEST_FINISH.ToString(), false);
            // クリアカット登録
            var cutID = GameManager.Ins.difficultyMaster.Difficultys.Find(d => d.ID == _saveData.tmpQuestData.Difficulty.ID).RESULT_CLEAR_CUT;
        
            //難易度に応じたクリアカットIDが無い場合は登録しない.
            if (cutID != CUT.ECUTID.NONE)
            {
                ACH.UpdateArchiveRecordData_in updateArchiveRecordData_In = new ACH.UpdateArchiveRecordData_in();
                updateArchiveRecordData_In.eCONDITION = ACH.ECONDITION.CUT_SCENE;
                updateArchiveRecordData_In.CUTID = cutID;
                _saveData.archiverecord.UpdateArchiveRecordData(updateArchiveRecordData_In);
            }

            BDUISetUpPreResult();
        }
        else
        {
            UtilityManager.Ins.SetCutinFailureText(COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_QUEST_FAILURE.ToString(), false);
        }
        StartCoroutine(ShowLoseButton(2));

    }

    //レストスクリーン開く.
    private void OpenRestScreen()
    {
        // Reached only from the SOLO clear dialog. The rest screen opens in edit mode with this
        // screen as its parent, and it drives the rest of the flow through the two events built
        // below.
        AudioManager.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
        //リターンイベント.
        UnityEvent returnEvent = new UnityEvent();
        returnEvent.AddListener(() =>
            {
                ReturnRestScreen();
            }
        );
        //貸し出し用の値クラス.
        RestManager.RestViewData restViewData = new RestManager.RestViewData();
        // uiend listeners run in the order they are added. OpenResult runs first and sets
        // _resultCount, so the next call, SubScreenInitialize(false), unlocks the canvas and
        // restores the selection, but its SetShortCut adds nothing.
        UnityEvent uiend = new UnityEvent();
        //サブ画面終了イベント.
        uiend.AddListener(()=> {
            OpenResult();
        }   );
        uiend.AddListener(()=> {
            SubScreenInitialize(false);
        }   );
        // EndEvent only reactivates this object. EndEvent_UI carries the start of the tally.
        restViewData.EndEvent = returnEvent;
        restViewData.EndEvent_UI = uiend;
        // Lends the main character data that ClearScreen cached on the SOLO path, the only path
        // that reaches this method.
        restViewData.CharaDatas.Add(_charaData);//キャラデータ貸し出し.
        restViewData.ViewMode = RestManager.EVIEW_MODE.EDITMODE;
        restViewData.PARENTSCREEN = COMDATA.ESCREEN.RESULT;
        // SubScreenInitialize(true) runs while this object is still active, so it records the
        // currently selected UI object and locks this canvas before the rest screen opens. The
        // object is deactivated last.
        SubScreenInitialize(true);
        GameManager.Ins.OpenRestScreen(restViewData);
        this.gameObject.SetActive(false);
    }

    /// <summary> レストスクリーン戻し </summary>
    private void ReturnRestScreen()
    {
        // Only reactivates this object. The tally itself starts from the rest screen's
        // EndEvent_UI.
        this.gameObject.SetActive(true);
    }


    /// <summary> リザルトの処理を開始 </summary>
    private void OpenResult()
    {
        //ここで所持数をセーブデータに格納.
        if (_resultManager_In.GameResult) {

            // Only a SOLO win outside QS_LABYRINTH_EN removes the clear cut-in here. The other
            // routes already removed it in ShowResultButton before calling this method.
            switch (_saveData.currentDungeon.eQUESTTYPE)
            {
                case EQUESTTYPE.SOLO:
                    //名迷宮はリザルト前に専用リザルトを挟むため、ローディングを解除しない.
                	if (_saveData.currentDungeon.qUESTID != QUEST.EQUESTID.QS_LABYRINTH_EN) {
            	        UtilityManager.Ins.AwayDungeonClear();
                	}
            	    break;
            	case EQUESTTYPE.MULTI:
            	    break;
            }
        }
        // From here on the tally phase is active. The HUD moves to the final order, shortcuts are
        // cleared, and _resultCount is set before any sub screen could add the cancel shortcut
        // back.
        BDUISetUpResult();
        ShortCutUIManager.Ins.ClearShortCut();
        _resultCount = true;
        // The remaining lacrima and lantern counts are written to the save data before the score
        // counters below are built.
        DPCount();
        AudioManager.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
        // The OK button stays hidden until UpdateRank or NextRankCheck reaches the maximum rank.
        // Its listener is wired now so it is ready by then.
        _button_OK.SetActive(false);
        _button_OK.GetComponent<Button>().RemoveAllAndAddListener(() =>
            {
                FinishResultScreen();
            }
        );

        _fadePanelA.SetActive(false);
        _fadePanelB.SetActive(true );
        // One difficulty star per StarNum of the quest's difficulty.
        ShowDifficulty(_saveData.tmpQuestData.Difficulty.StarNum);

        // Below the maximum rank, the reward image previews what the next rank grants;
        // SetRankRewardSprite looks up Rank + 1 itself.
        if (_saveData.Rank < COMDATA.CommonData.RankMax_)
        {
            _imageRankReward.SetActive(true);
            SetRankRewardSprite(_saveData.Rank);
        }
        // RankCostCheck gives the cumulative point threshold of the given rank, so the label shows
        // threshold minus RankPoint. For example, a threshold of 250 and a RankPoint of 180 show
        // 70.
        var nextRanks = _dungeonRankTableMaster.RankCostCheck(_saveData.Rank  );
        //レベルテキスト反映.
        _textRank.GetComponent<TextMeshProUGUI>().text = _saveData.Rank.ToString();


        // Clear time is worked out from the quest's PlayStartTime and the archived play time. It
        // is stored both as a DateTime and as a float, and the DateTime form is the one displayed.
        _saveData.tmpQuestData.ClearTime = TimerManager.Ins.CalculatePlayTimeAsDateTime(_saveData.tmpQuestData.PlayStartTime, _saveData.archiverecord.PlyaTime);
        _saveData.tmpQuestData.ClearTimeFloat = TimerManager.Ins.CalculatePlayTimeAsDateTimeFloat(_saveData.tmpQuestData.PlayStartTime, _saveData.archiverecord.PlyaTime);
        ShowPlayTime(_saveData.tmpQuestData.ClearTime);

        _textNextRankPoint.GetComponent<TextMeshProUGUI>().text = (nextRanks - _saveData.RankPoint).ToString();

        //スライダー初期化.
        SliderInit();

        //仮スコアを格納.
        CreateResultScore();
    }

    //クリア時間表示.
    private void ShowPlayTime(DateTime PlayTime) {
        _textPlayTime.GetComponent<TextMeshProUGUI>().text = TimerManager.Ins.GetPlayTime(PlayTime);
    }

    /** 素材表示処理 */
    /// <summary> DP画像表示.敵の数,ドロップなどで獲得したDPポイント. </summary>
    private void DPCount()
    {
        // Find expects a LIFE entry in lacrimaDatas. Its total becomes the DR_REST_LACRIMA count,
        // and the dungeon's remaining lantern value becomes DR_REST_LANTAN.
        int laclimanum = 0;
        laclimanum = _saveData.lacrimaDatas.Find(ld => ld.eLACRIMAID == LA.ELACRIMAID.LIFE).TotalLacrimaNum;
        _saveData.DPCountSet(DUNRANK.EGUNGEONPOINTID.DR_REST_LACRIMA, laclimanum);
        _saveData.DPCountSet(DUNRANK.EGUNGEONPOINTID.DR_REST_LANTAN, _saveData.currentDungeon.CurrentLantan);

  
        // The HUD lacrima display is cleared only after its total has been read above.
        BDUILacrimaManager.Ins.ClearLacrima(true);
    }



    /// <summary> リザルト画面のBGP（背景)の設定 </summary>
    public void SubScreenInitialize(bool flg)
    {
        // With true: removes shortcuts, hides the pointer, locks this canvas and remembers the
        // selected object. With false: unlocks, adds the cancel shortcut back (only before
        // OpenResult) and reselects the remembered object. That object must carry a Button.
        if (flg) {
            ShortCutUIManager.Ins.ClearShortCut();
            UtilityManager.Ins.AwayPointer();
            gameObject.GetComponent<CanvasGroup>().interactable = false;
            _prevSelectedObj = EventSystem.current.currentSelectedGameObject;
        } else {
            gameObject.GetComponent<CanvasGroup>().interactable = true;
            SetShortCut();
            if (_prevSelectedObj != null) _prevSelectedObj.GetComponent<Button>().Select();
        }
    }

    /// <summary> スライダー初期化 </summary>
    private void SliderInit()
    {
        // Rank 1 has a lower bound of 0. Example: thresholds of 100 for rank 1 and 250 for rank 2,
        // at rank 2 with RankPoint 180. This gives nowRankPoint 100, nextRankPoint 250, a slider
        // max of 150 and a value of 80.
        var nextRankPoint = _dungeonRankTableMaster.RankCostCheck(_saveData.Rank);
        var nowRankPoint = _saveData.Rank == 1 ? 0 : _dungeonRankTableMaster.RankCostCheck(_saveData.Rank - 1);

        _currentDPoint = _saveData.RankPoint - nowRankPoint; //今現在のポイント.

        _uiDPSlider.maxValue = nextRankPoint - nowRankPoint;
        _uiDPSlider.value = _currentDPoint;
    }

    /// <summary> ランク更新 </summary>
    public void UpdateRank()
    {
        // At the maximum rank no points are added. The slider is shown full, the remaining points
        // read 0, and the OK button and finish shortcut become available right away.
        if (_saveData.Rank == COMDATA.CommonData.RankMax_)
        {
            _uiDPSlider.maxValue = 1;
            _uiDPSlider.value =    1;
            _textNextRankPoint.GetComponent<TextMeshProUGUI>().text = "0";
            _textRank.GetComponent<TextMeshProUGUI>().text = COMDATA.CommonData.RankMax_.ToString();
            _button_OK.SetActive(true);
            SetShortCutFinishResult();
        }
        else
        {
            // Same bounds as SliderInit, recomputed so the slider matches the current rank before
            // it animates.
            var nextRankPoint = _dungeonRankTableMaster.RankCostCheck(_saveData.Rank);
            var nowRankPoint  = _saveData.Rank == 1 ? 0 : _dungeonRankTableMaster.RankCostCheck(_saveData.Rank - 1);

            _currentDPoint    = _saveData.RankPoint - nowRankPoint; //今現在のポイント.

            _uiDPSlider.maxValue = nextRankPoint - nowRankPoint;
            _uiDPSlider.value =    _currentDPoint;

            //（必要DP-DP）x1の式を利用し、必要DPを算出します。
            var calcNeedLp      = nextRankPoint - _saveData.RankPoint;
            // calcNeedLp is where the remaining-points counter starts; calcNeedLpFrom is where it
            // ends after the animation.
            var calcNeedLpFrom  =     0; //スライダー値更新用のポイント.
            var restpoint       =     0; //ポイントが足らなかった場合の余りポイント（次のレベルが引かれた状態）.
            var nextrank        = false;

            _textRank.GetComponent<TextMeshProUGUI>().text = _saveData.Rank.ToString();
            _textNextRankPoint.GetComponent<TextMeshProUGUI>().text = calcNeedLp.ToString();

            //レベルが上がる場合.
            if (nextRankPoint <= _saveData.RankPoint + _totalPoint)
            {
                // Level-up example: next threshold 250, RankPoint 180, _totalPoint 100. Since 280
                // ≥ 250, restpoint is 30, RankPoint is capped at 250, the slider fills to 150 of
                // 150, and the counter runs from 70 to 0.
                nextrank    = true;
                restpoint   = _saveData.RankPoint + _totalPoint - nextRankPoint;
                calcNeedLpFrom = 0;
                _saveData.RankPoint = nextRankPoint;

                _currentDPoint = nextRankPoint - nowRankPoint;
            }
            //レベルが上がらない場合.
            else
            {
                // Example with _totalPoint 40 instead: RankPoint becomes 220, the slider goes to
                // 120 of 150, and the counter runs from 70 to 30. NextRankCheck then receives
                // false.
                nextrank = false;
                _saveData.RankPoint  += _totalPoint;
                calcNeedLpFrom   = nextRankPoint - _saveData.RankPoint;
                _currentDPoint  = _saveData.RankPoint - nowRankPoint;
            }

            //スライダーのアニメーション.
            _uiDPSlider.DOValue(_currentDPoint, _resultVariable.NEXTRANK_DOCOUNT_WAIT).SetEase(Ease.Linear);
            // Both tweens share NEXTRANK_DOCOUNT_WAIT and Linear easing. Only the counter's
            // OnComplete continues to NextRankCheck, carrying the level-up flag and the leftover
            // points.
            _textNextRankPoint.GetComponent<TextMeshProUGUI>().DOCounter(calcNeedLp, calcNeedLpFrom, _resultVariable.NEXTRANK_DOCOUNT_WAIT).SetEase(Ease.Linear).OnComplete(()=> { StartCoroutine(NextRankCheck(nextrank, restpoint)); });
        }
    }

    /// <summary> リザルトで獲得できるランクアップ点数x数節と1エネミーキルdプレイ時間sから報酬獲得点（RP）(RPt)を求めます。 </summary>
    private void CreateResultScore()
    {
        //値を格納して置くためのリスト.
        List<DUNRANK.DPointCountr> itemCount = new List<DUNRANK.DPointCountr>();
        // Makes one counter per dPointTables row, then adds every cleared dungeon's dPoints into
        // the counter with the same ID. Each dPoints ID needs a matching counter for Find to
        // succeed.
        foreach (var ii in _dungeonRankTableMaster.dPointTables)
        {
            itemCount.Add(ii.DCounterInit(ii));
        }
        foreach (DungeonData dgData in _saveData.CleraDungeonDatas)
        {
            foreach (var rData in dgData.dPoints)
            {
                itemCount.Find(tp => tp.ID == rData.ID).Num += rData.Num;
            }
        }
        //接続先ダンジョンのタイプによって処理を分ける.
        switch (_saveData.currentDungeon.eQUESTTYPE)
        {
            // ResultPoint comes from GetTotalPoint, which uses the same filter as the displayed
            // rows. It leaves out the difficulty bonus that the coroutine later adds to
            // _totalPoint.
            case EQUESTTYPE.SOLO://ソロダンジョン.
                _charaData = _saveData.GetMainCharaData();
                // StartCoroutine runs SetBonus up to its first yield before returning, so the
                // first row appears before ResultPoint is stored.
                StartCoroutine(SetBonus(itemCount)); //獲得スコアの合計とLpを求める処理をスタート.
                _saveData.tmpQuestData.ResultPoint = GetTotalPoint(itemCount);
                break;
            // MUGEN scores only the IDs listed in mUGENPrm.RankBounus, and it hides the HUD menu
            // and lacrima like MULTI does.
            case EQUESTTYPE.MUGEN:
                StartCoroutine(SetBonusMugen(itemCount));
                _saveData.tmpQuestData.ResultPoint = GetTotalPointMugen(itemCount);
                BDUIManager.Ins.GetUIObject(EUIOBJ.MENU).SetActive(false);
                BDUIManager.Ins.GetUIObject(EUIOBJ.LACRIMA).SetActive(false);
                break;
            case EQUESTTYPE.MULTI:
                StartCoroutine(SetBonus(itemCount));
                _saveData.tmpQuestData.ResultPoint = GetTotalPoint(itemCount);
                BDUIManager.Ins.GetUIObject(EUIOBJ.MENU).SetActive(false);
                BDUIManager.Ins.GetUIObject(EUIOBJ.LACRIMA).SetActive(false);
                break;
        }
    }

    public IEnumerator PlayLostReward(int cnt,GameObject obj) {
        // Staggers the effects by 0.3 s per index; the third drawn amulet (cnt 2) plays its sound
        // and particle after 0.6 s.
        yield return new WaitForSeconds(0.3f*cnt);
        AudioManager.Ins.PlaySE(AUDIO.ESE.TRESURE_GET, false, 0, 1f);
        GameObject rwhit = Instantiate(_rewardGetPrefab);
        rwhit.transform.SetParent(obj.transform);
        rwhit.transform.localPosition = Vector3.zero;
        rwhit.GetComponent<ParticleSystem>().Play();
    }

    /// <summary>編迷宮の場合のリザルト上獲得できるポイントの合計値.</summary>.
    /// <returns>計算結果のスコア.</returns>
    private int GetTotalPointMugen(List<DUNRANK.DPointCountr> TotaldPoints)
    {
        // Counts only IDs listed in mUGENPrm.RankBounus other than DR_DIFFICULTY, with no check of
        // GameResult or DO_NOT_COUNT_FAILUER_FLG. For example, 12 of a 5-point item adds 60.
        int totalPoint = 0;
        foreach (var item in TotaldPoints)
        {
            if (_systemVariableMaster.mUGENPrm.RankBounus.FindIndex(ed => ed == item.ID) != -1) {
                if (item.ID != DUNRANK.EGUNGEONPOINTID.DR_DIFFICULTY) {
                    totalPoint += item.Num * item.POINT;
                }
            }
        }
        return totalPoint;
    }

    /// <summary>ダンジョンタイプ別リザルト上獲得できるポイントの合計値.</summary>.
    /// <returns>計算結果のスコア.</returns>
    private int GetTotalPoint(List<DUNRANK.DPointCountr> TotaldPoints)
    {
        //参照するリストを切替.
        List<DUNRANK.EGUNGEONPOINTID> calcList = null;
        // calcList stays null for types other than SOLO and MULTI. CreateResultScore only calls
        // this method for those two types.
        switch (_saveData.currentDungeon.eQUESTTYPE)
        {
            case EQUESTTYPE.SOLO:
                calcList = _systemVariableMaster.ScreenResult.SOLO_RankBounus;
                break;
            case EQUESTTYPE.MULTI:
                calcList = _systemVariableMaster.ScreenResult.MULTI_RankBounus;
                break;
        }
        //参照リストから、
        int totalPoint = 0;
        // An item counts when its ID is in calcList, it is not DR_DIFFICULTY, and either the run
        // was won or DO_NOT_COUNT_FAILUER_FLG is false. So a flagged item is dropped only after a
        // loss. Example: a win with 3 of a 20-point item adds 60.
        foreach (var item in TotaldPoints)
        {
            // 参照するリストに在るポイント要素か.
            if (calcList.FindIndex(ed => ed == item.ID) != -1)
            {
                // 敗北時にポイントが減らない処理対象か、勝利しているか、
                if (! item.DO_NOT_COUNT_FAILUER_FLG || _resultManager_In.GameResult)
                {
                    // ポイントは難易度の為表示無し.
                    if (item.ID != DUNRANK.EGUNGEONPOINTID.DR_DIFFICULTY) {
                        totalPoint += item.Num * item.POINT;
                    }
                }
            }
        }
        return totalPoint;
    }


    /// <summary> MUGENダンジョンの場合の獲得できるポイントを導く </summary>
    private IEnumerator SetBonusMugen(List<DUNRANK.DPointCountr> TotaldPoints)
    {
        // bonuscount is the slot index passed to SetMove, and it only goes up when a row is
        // actually shown.
        var bonuscount = 0;
        // At the maximum rank the slider is shown full and the reward frame hidden before any row
        // plays. UpdateRank repeats the full-slider setup at the end.
        if (_saveData.Rank == COMDATA.CommonData.RankMax_)
        {
            _uiDPSlider.maxValue = 1;
            _uiDPSlider.value = 1;
            _textNextRankPoint.GetComponent<TextMeshProUGUI>().text = "0";
            _textRank.GetComponent<TextMeshProUGUI>().text = COMDATA.CommonData.RankMax_.ToString();
            _rewardFlame.GetComponent<CanvasGroup>().alpha = 0;
        }
        foreach (var item in TotaldPoints)
        {
            if (_systemVariableMaster.mUGENPrm.RankBounus.FindIndex(ed => ed == item.ID) != -1)
            {
                if (item.ID != DUNRANK.EGUNGEONPOINTID.DR_DIFFICULTY)
                {
                    // Each row shows the localized name, the count, the unit and Num × POINT, adds
                    // that product to _totalPoint, and slides into slot bonuscount. One
                    // REWARDTEXT_DURATION then passes before the bonus sound.
                    ResultTextManager_In rm = new ResultTextManager_In();
                    rm.str_PointTitleName = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, item.ID.ToString());
                    rm.str_Num = item.Num.ToString();
                    rm.str_Unit = UtilityManager.Ins.GetString_U(COMDATA.ESTRINGTABLE.INPUT, item.ID.ToString());
                    rm.str_TotalPoint = (item.Num * item.POINT).ToString();
                    _totalPoint += item.Num * item.POINT;
                    GameObject rg = Instantiate(_resultTextPrefab);
                    rg.GetComponent<ResultTextManager>().Initialized(rm);
                    SetMove(rg, bonuscount);
                    bonuscount++;//演出カウント加算.
                    yield return new WaitForSeconds(_systemVariableMaster.ScreenResult.REWARDTEXT_DURATION);
                    AudioManager.Ins.PlaySE(AUDIO.ESE.RESULT_BONUS, false, 0, 1f);
                }
            }
        }
        //難易度に応じたボーナス.
        bonuscount = DifficultyRunkBounus(bonuscount);

        // The total row takes slot bonuscount + 1 after the difficulty row, which leaves one empty
        // slot above it. For example, with three rows and a difficulty row, the total sits at slot
        // 5.
        yield return new WaitForSeconds(_systemVariableMaster.ScreenResult.REWARDTEXT_DURATION);
        ResultTextManager_In res = new ResultTextManager_In();
        bonuscount++;//演出カウント加算.
        res.str_PointTitleName = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_TOTAL_POINT);
        res.str_Num = "";
        res.str_TotalPoint = _totalPoint.ToString();
        res.totalflg = true;
        GameObject re = Instantiate(_resultTextPrefab);
        re.GetComponent<ResultTextManager>().Initialized(res);
        SetMove(re, bonuscount);

        yield return new WaitForSeconds(_systemVariableMaster.ScreenResult.REWARDTEXT_DURATION);
        AudioManager.Ins.PlaySE(AUDIO.ESE.RESULT_BONUS_TOTAL, false, 0, 1f);
        // The rank animation starts only after every row and the total have played.
        UpdateRank();
    }

    /// <summary> 獲得できるポイントを導く </summary>
    private IEnumerator SetBonus(List<DUNRANK.DPointCountr> TotaldPoints)
    {
        //private一次変数.
        var bonuscount = 0;
        // Same maximum-rank setup as SetBonusMugen, done before the rows play.
        if (_saveData.Rank == COMDATA.CommonData.RankMax_)
        {
            _uiDPSlider.maxValue = 1;
            _uiDPSlider.value = 1;
            _textNextRankPoint.GetComponent<TextMeshProUGUI>().text = "0";
            _textRank.GetComponent<TextMeshProUGUI>().text = COMDATA.CommonData.RankMax_.ToString();
            _rewardFlame.GetComponent<CanvasGroup>().alpha = 0;
        }
        //参照するリストを切替.
        List<DUNRANK.EGUNGEONPOINTID> calcList = null;
        switch (_saveData.currentDungeon.eQUESTTYPE)
        {
            case EQUESTTYPE.SOLO:
                calcList = _systemVariableMaster.ScreenResult.SOLO_RankBounus;
                break;
            case EQUESTTYPE.MULTI:
                calcList = _systemVariableMaster.ScreenResult.MULTI_RankBounus;
                break;
        }
        //参照リストから、
        foreach (var item in TotaldPoints)
        {
            // 参照するリストに在るポイント要素か.
            if (calcList.FindIndex(ed => ed == item.ID) != -1)
            {
                // 敗北時にポイントが減らない処理対象か、勝利しているか、
                if (! item.DO_NOT_COUNT_FAILUER_FLG || _resultManager_In.GameResult)
                {
                    // ポイントは難易度の為表示無し.
                    if (item.ID != DUNRANK.EGUNGEONPOINTID.DR_DIFFICULTY)
                    {
                        // Same filter as GetTotalPoint, so the rows shown add up to the
                        // ResultPoint stored in CreateResultScore, before the difficulty bonus.
                        ResultTextManager_In rm = new ResultTextManager_In();

                        rm.str_PointTitleName   = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, item.ID.ToString());
                        rm.str_Num              = item.Num.ToString();
                        rm.str_Unit             = UtilityManager.Ins.GetString_U(COMDATA.ESTRINGTABLE.INPUT, item.ID.ToString());
                        rm.str_TotalPoint       = (item.Num*item.POINT).ToString();

                        _totalPoint += item.Num * item.POINT;
                        GameObject rg = Instantiate(_resultTextPrefab);
                        rg.GetComponent<ResultTextManager>().Initialized(rm);
                        SetMove(rg, bonuscount);
                        bonuscount++;//演出カウント加算.
                        yield return new WaitForSeconds(_systemVariableMaster.ScreenResult.REWARDTEXT_DURATION);
                        AudioManager.Ins.PlaySE(AUDIO.ESE.RESULT_BONUS, false, 0, 1f);
                    }
                }
            }
        }
        //難易度に応じたボーナス.
        bonuscount = DifficultyRunkBounus(bonuscount);

        yield return new WaitForSeconds(_systemVariableMaster.ScreenResult.REWARDTEXT_DURATION);
        ResultTextManager_In res = new ResultTextManager_In();
        bonuscount++;//演出カウント加算.
        res.str_PointTitleName = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_TOTAL_POINT);
        res.str_Num = "";
        res.str_TotalPoint = _totalPoint.ToString();
        res.totalflg = true;
        GameObject re = Instantiate(_resultTextPrefab);
        re.GetComponent<ResultTextManager>().Initialized(res);
        // totalflg is passed as false here, so the total row slides in from the right like the
        // others. The totalflg set on res is only read by ResultTextManager.
        SetMove(re, bonuscount, false);

        // Only QS_LABYRINTH_EN and QS_DEEP_LABYRINTH_EN wins show drawn amulets. A loss in these
        // quests shows neither the reward panel nor the over text.
        if (_saveData.currentDungeon.qUESTID == EQUESTID.QS_LABYRINTH_EN || _saveData.currentDungeon.qUESTID == EQUESTID.QS_DEEP_LABYRINTH_EN) {
            if (_resultManager_In.GameResult) {
               // A null or empty draw list shows the SYSTEM_LOST_OVER text instead of the reward
               // panel.
               if (_saveData.tmpQuestData.AlreadyDrawnLostAmulets != null && _saveData.tmpQuestData.AlreadyDrawnLostAmulets.Count > 0) {
                    BDUIManager.Ins.GetUIObject(EUIOBJ.MENU).SetActive(false);
                    BDUIManager.Ins.GetUIObject(EUIOBJ.LACRIMA).SetActive(false);
                    _rewardObject.GetComponent<CanvasGroup>().alpha = 1;
                    _rewardText.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RESULT_REWARD);
                    int count = 0;
                    foreach (AMULET.EAMULETID i in _saveData.tmpQuestData.AlreadyDrawnLostAmulets) {
                        // AM_NONE entries are skipped without advancing count, so the
                        // PlayLostReward delays stay evenly spaced over the real icons.
                        if(i != AMULET.EAMULETID.AM_NONE)
                        {
                            GameObject amulet = Instantiate(_amuletIconPrefab);
                            AMURETICON.AmuletIconViewData alv = new AMURETICON.AmuletIconViewData();
                            alv.AmuletData = GameManager.Ins.amuletMaster.Amulets.Find(amu => amu.ID == i);
                            alv.eVIEW_MODE = RestManager.EVIEW_MODE.VIEWMODE;
                            amulet.GetComponent<AMURETICON.AmuletIconManager>().Init(alv);
                            amulet.GetComponent<AMURETICON.AmuletIconManager>().EarnedView(true, false, true);
                            amulet.transform.SetParent(_rewardContent.transform);
                            amulet.transform.localScale = new Vector3(1,1,1);
                            StartCoroutine(PlayLostReward(count, amulet));
                            count++;
                            // The amulet is added to AcquiredAmulets only when it is new, but an
                            // ADD_AMULET information entry is added for every drawn amulet,
                            // whether new or already held.
                            if (_saveData.AcquiredAmulets.FindIndex(a => a == i) == -1)
                            {
                                _saveData.SetAmulet(i);
                            }
                            //情報クラスにセットしておく.
                            _saveData.AddInfomation(INFO.EINFO_TYPE.ADD_AMULET, CHAR.ECHARAID.CH_None, i, QUEST.EQUESTID.QS_NONE, GUILD.EGUILDID.GL_NONE, MAGIC.EMAGICID.NONE,INFO.EINFO_IN_TYPE.LOSTAMULET);
                        }
                    }
                }
                else {
                    _rewardTextOver.SetActive(true);
                    _rewardTextOver.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOST_OVER);
                }

            }
        }

        // One more REWARDTEXT_DURATION after the total row before the total sound and the rank
        // animation.
        yield return new WaitForSeconds(_systemVariableMaster.ScreenResult.REWARDTEXT_DURATION);
        AudioManager.Ins.PlaySE(AUDIO.ESE.RESULT_BONUS_TOTAL, false, 0, 1f);
        UpdateRank();
    }

    private int DifficultyRunkBounus(int bonuscount)
    {
        // A zero ResuluBonus adds no row and returns bonuscount unchanged. Otherwise the bonus is
        // _totalPoint × ResuluBonus rounded up: 230 with 0.15 gives 34.5, shown as 35, making the
        // total 265.
        if (_saveData.tmpQuestData.Difficulty.ResuluBonus != 0) {
            ResultTextManager_In re;
            re = new ResultTextManager_In();
            re.str_PointTitleName = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, DUNRANK.EGUNGEONPOINTID.DR_DIFFICULTY.ToString());
            re.str_Num = "";
            re.str_Unit = UtilityManager.Ins.GetString_U(COMDATA.ESTRINGTABLE.INPUT, DUNRANK.EGUNGEONPOINTID.DR_DIFFICULTY.ToString());
            re.str_TotalPoint = Math.Ceiling(_totalPoint * _saveData.tmpQuestData.Difficulty.ResuluBonus).ToString();
            _totalPoint += (int)Math.Ceiling(_totalPoint * _saveData.tmpQuestData.Difficulty.ResuluBonus);
            GameObject rd = Instantiate(_resultTextPrefab);
            rd.GetComponent<ResultTextManager>().Initialized(re);
            SetMove(rd, bonuscount);
            bonuscount++;//演出カウント加算.
        }
        return bonuscount;
    }


    /// <summary>
    /// The final slot is at y = -count × REWARDTEXT_ADJUSTY under the scroll content. The row
    /// starts 100 units to the right (or 30 lower when totalflg is set) and tweens back into place.
    /// Example: count 2 with ADJUSTY 40 ends at y -80. PlayFX runs when the tween completes.
    /// </summary>
    private void SetMove(GameObject obj, int count, bool totalflg = false)
    {

        obj.transform.SetParent(_scrollViewContent.transform);
        obj.transform.localPosition = new Vector3(0, - count * _systemVariableMaster.ScreenResult.REWARDTEXT_ADJUSTY);
        Vector3 pos = obj.transform.localPosition;
        Vector3 cPos;
        //totalの時は上揃え
        if(totalflg) cPos = new Vector3(pos.x,pos.y-30);
        else cPos = new Vector3(pos.x + 100, pos.y);

        obj.transform.localPosition = cPos;
        //リストから出てくるアニメーション.
        obj.transform.DOLocalMove(pos, _systemVariableMaster.ScreenResult.REWARDTEXT_DURATION).SetEase(_systemVariableMaster.ScreenResult.REWARDTEXT_EASE).Play().OnComplete(()=> { PlayRewardTextFX(obj); });
    }

    /// <summary>
    /// テキストの演出を再生する処理
    /// </summary>
    /// <param name="obj"></param>
    private void PlayRewardTextFX(GameObject obj)
    {
        // Called from the SetMove tween's OnComplete, so each row's effect plays only once the row
        // has arrived.
        obj.GetComponent<ResultTextManager>().PlayFX();
    }

    /// <summary> 次のレベルに行くかの確認 </summary>
    private IEnumerator NextRankCheck(bool in_levelupflg, int in_restpoint)
    {
        //次の番号は決定しているので、次のランクに引きずられた数字(余りRP)をセット.
        if (in_levelupflg)
        {
            /*ランクアップ報酬*/
            _saveData.Rank++;
            // Rank is raised before the reward lookup, so GetRankReward receives the newly reached
            // rank.
            GetRankReward(_saveData.Rank);

            // Reaching the maximum rank ends the chain; any leftover points are not used.
            if (_saveData.Rank == COMDATA.CommonData.RankMax_)
            {
                _uiDPSlider.maxValue = 1;
                _uiDPSlider.value = 1;
                _textNextRankPoint.GetComponent<TextMeshProUGUI>().text = "0";
                _textRank.GetComponent<TextMeshProUGUI>().text = COMDATA.CommonData.RankMax_.ToString();
                _button_OK.SetActive(true);
                SetShortCutFinishResult();
            }
            else
            {
                var nextRankPoint = _dungeonRankTableMaster.RankCostCheck(_saveData.Rank);
                var nowRankPoint  = _dungeonRankTableMaster.RankCostCheck(_saveData.Rank - 1);

                // After a level-up, RankPoint equals the old threshold, which is
                // RankCostCheck(Rank - 1) for the new rank. So this value comes out 0 and the
                // slider restarts empty.
                _currentDPoint    = nowRankPoint-_saveData.RankPoint; //今現在のポイント.

                //（必要DP-DP）x1の式を利用し、必要DPを算出します。
                var calcNeedLp = nextRankPoint - _saveData.RankPoint;
                var calcNeedLpFrom = 0;

                var nextrank = false;

                var restpoint = 0;
                // The level-up particle is parented to the rank text, so it plays where the new
                // rank number appears.
                GameObject rse = Instantiate(_resultLevelUpFxPrefab);
                rse.transform.SetParent(_textRank.transform);
                rse.transform.localPosition = Vector3.zero;
                rse.GetComponent<ParticleSystem>().Play();

                _uiDPSlider.maxValue = nextRankPoint - nowRankPoint;
                _uiDPSlider.value = _currentDPoint;

                _textRank.GetComponent<TextMeshProUGUI>().text = _saveData.Rank.ToString();
                _textNextRankPoint.GetComponent<TextMeshProUGUI>().text = calcNeedLp.ToString();

                // The pause lets the level-up effect play before the carried-over points animate.
                yield return new WaitForSeconds(_resultVariable.NEXTRANK_LEVELUP_WAIT);

                //レベルがさらに上がる場合.
                if (nextRankPoint <= _saveData.RankPoint + in_restpoint)
                {
                    // The carry-over can pass several ranks: whenever the rest still reaches the
                    // next threshold, RankPoint is capped again and the remainder goes to another
                    // NextRankCheck. Continuing the example: new threshold 450, RankPoint 250 and
                    // rest 30 do not reach it.
                    nextrank    = true;
                    restpoint = _saveData.RankPoint + in_restpoint - nextRankPoint;
                    calcNeedLpFrom = 0;
                    _saveData.RankPoint = nextRankPoint;
                    _currentDPoint      = nextRankPoint - nowRankPoint;
                }
                //レベルが上がらない場合.
                else
                {
                    nextrank = false;
                    // Example: 450 - 250 - 30 = 170, so RankPoint becomes 280, the slider shows 30
                    // of 200, and the counter runs from 200 to 170.
                    calcNeedLpFrom = nextRankPoint - _saveData.RankPoint- in_restpoint;
                    _saveData.RankPoint += in_restpoint;
                    _currentDPoint = _saveData.RankPoint - nowRankPoint;
                }

                //スライダーのアニメーション.
                _uiDPSlider.DOValue(_currentDPoint, _resultVariable.NEXTRANK_DOCOUNT_WAIT).SetEase(Ease.Linear);
                _textNextRankPoint.GetComponent<TextMeshProUGUI>().DOCounter(calcNeedLp, calcNeedLpFrom, _resultVariable.NEXTRANK_DOCOUNT_WAIT).SetEase(Ease.Linear).OnComplete(()=> { StartCoroutine(NextRankCheck(nextrank,restpoint)); });
            }
        }
        else
        {
            // Without a rank gain the chain ends here, and only the finish shortcut is set.
            SetShortCutFinishResult();
        }
    }

    /// <summary> 結果演出の終了. リザルト画面の終了処理 </summary>
    private void FinishResultScreen()
    {
        Debug.Log("--FinishResultScreen--");

        // Tutorials are picked only after a loss, and the QS_LABYRINTH_EN quests match none of
        // these checks.
        var tutorialID = TUT.TUTORIALID.TR_NONE;
        //名迷宮はチュートリアル表示しない.
        if (_resultManager_In.GameResult == false  && _saveData.currentDungeon.qUESTID == QUEST.EQUESTID.QS_LABYRINTH             )
        {
            // A loss in QS_LABYRINTH picks the first of 020 to 023 not yet received, so each later
            // loss moves on to the next one.
            if (UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_020) == false) tutorialID = TUT.TUTORIALID.TR_QUEST_020;
            else if ((UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_021) == false)) tutorialID = TUT.TUTORIALID.TR_QUEST_021;
            else if ((UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_022) == false)) tutorialID = TUT.TUTORIALID.TR_QUEST_022;
            else if ((UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_023) == false)) tutorialID = TUT.TUTORIALID.TR_QUEST_023;
        }

        if (_resultManager_In.GameResult == false && _saveData.currentDungeon.qUESTID == QUEST.EQUESTID.QS_DEEP_LABYRINTH         ) {
            // A loss in QS_DEEP_LABYRINTH picks 024, then 025 on a later loss.
            if (UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_024) == false) tutorialID = TUT.TUTORIALID.TR_QUEST_024;
            else if ((UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_025) == false)) tutorialID = TUT.TUTORIALID.TR_QUEST_025;
        }

        // When no quest tutorial applies after a loss, 040 is picked once 023 or 025 has been
        // received, as long as CLEAR_FLG_M00 is not held and 040 itself is not yet received.
        if (_resultManager_In.GameResult == false && tutorialID == TUT.TUTORIALID.TR_NONE)
        {
            //★★条件　　ペナルティーダンジョンクリアチュートリアルが開放されてる且つ、そのチュートリアルがクリアされてない。
            //ペナルティーダンジョンクリアチュートリアル表示.
            if (UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_023) == true || UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_025) == true)
            {
                if(UtilityManager.Ins.IsCLEARCUT(CUT.ECUTID.CLEAR_FLG_M00) == false && UtilityManager.Ins.IsGotTutorial(TUT.TUTORIALID.TR_QUEST_040) == false)
                {
                    tutorialID = TUT.TUTORIALID.TR_QUEST_040;
                }   
            }
        }

        // SwithcDepth(false) undoes the call in Initialized on both branches. With a tutorial, the
        // screen closes only from CloseTutorial.
        if (tutorialID != TUT.TUTORIALID.TR_NONE)
        {
            GameManager.Ins.SwithcDepth(false);
            CheckTutorial(tutorialID);
        }
        else
        {
            GameManager.Ins.SwithcDepth(false);
            //リザルト終了処理へ.
            this.gameObject.GetComponent<CanvasGroup>().interactable = false;
            AudioManager.Ins.PlaySE(AUDIO.ESE.OK, true, 0, 1f);
            GameManager.Ins.CloseResultScreen(_resultManager_In);
        }
    }

    private void CheckTutorial(TUT.TUTORIALID tUTORIALID)
    {
        // Every ID FinishResultScreen picks is one that IsGotTutorial reported as not received, so
        // this early return is not taken from there.
        if (UtilityManager.Ins.IsGotTutorial(tUTORIALID) == true)
        {
            return;
        }

        List<TUT.TUTORIALID> tutorialIDs = new List<TUT.TUTORIALID>();
        tutorialIDs.Add(tUTORIALID);
        // Marks the tutorial as received before showing it, which is what moves the next loss on
        // to the next ID.
        UtilityManager.Ins.AddTutorial(tutorialIDs);
        OpenTutorial(tUTORIALID);
    }

    //チュートリアルスクリーン開く処理.
    private void OpenTutorial(TUT.TUTORIALID tUTORIALID)
    {
        AudioManager.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN, false, 0, 1f);
        // Locks this canvas and remembers the selection before the tutorial takes over.
        SubScreenInitialize(true);
        //コールバック.
        UnityEvent callback = new UnityEvent();
        callback.AddListener(() =>
            {
                CloseTutorial();
            }
        );
        UtilityManager.Ins.OpenTutorial(tUTORIALID,callback, false);
    }

    //チュートリアル閉じる処理
    private void CloseTutorial()
    {
        AudioManager.Ins.PlaySE(AUDIO.ESE.BOOK_CLOSE, false, 0, 1f);
        GameManager.Ins.CloseResultScreen(_resultManager_In);
    }

    private void GetRankReward(int Rank)
    {
        // Looks up the reward row for the newly reached rank.
        var RewardObj = _dungeonRankTableMaster.RewadTable.Find(rt => rt.RANK == Rank);

        // A rank with no reward row returns before StartRankUpEffect, so no effect plays for that
        // rank.
        if (RewardObj == null)
        {
            return;
        }
        else
        {
            switch (RewardObj.rANK_REWARD_TYPEl)
            {
                case DUNRANK.RANK_REWARD_TYPE.AMULET:
                    // An amulet reward is granted and logged only when it is not already in
                    // AcquiredAmulets.
                    if (_saveData.AcquiredAmulets.FindIndex(a => a == RewardObj.eAMULETID) == -1)
                    {
                        _saveData.SetAmulet(RewardObj.eAMULETID);
                        _saveData.AddInfomation(INFO.EINFO_TYPE.ADD_AMULET, CHAR.ECHARAID.CH_None, RewardObj.eAMULETID, QUEST.EQUESTID.QS_NONE, GUILD.EGUILDID.GL_NONE, MAGIC.EMAGICID.NONE,INFO.EINFO_IN_TYPE.RANKBOUNUS);
                    }
                    break;
                // A SLOT reward logs an information entry and adds one amulet slot.
                case DUNRANK.RANK_REWARD_TYPE.SLOT:
                    _saveData.AddInfomation(INFO.EINFO_TYPE.ADD_AMULET_SLOT, CHAR.ECHARAID.CH_None, AMULET.EAMULETID.AM_NONE, QUEST.EQUESTID.QS_NONE, GUILD.EGUILDID.GL_NONE, MAGIC.EMAGICID.NONE,INFO.EINFO_IN_TYPE.RANKBOUNUS);
                    _saveData.AmuletSlot++;
                    break;
                // MAGIC and GUILD rewards only add an information entry in this method.
                case DUNRANK.RANK_REWARD_TYPE.MAGIC:
                    _saveData.AddInfomation(INFO.EINFO_TYPE.ADD_MAGIC, CHAR.ECHARAID.CH_None, AMULET.EAMULETID.AM_NONE, QUEST.EQUESTID.QS_NONE, GUILD.EGUILDID.GL_NONE, RewardObj.eMAGICID,INFO.EINFO_IN_TYPE.RANKBOUNUS);
                    break;
                case DUNRANK.RANK_REWARD_TYPE.GUILD:
                    _saveData.AddInfomation(INFO.EINFO_TYPE.ADD_GUILD, CHAR.ECHARAID.CH_None, AMULET.EAMULETID.AM_NONE, QUEST.EQUESTID.QS_NONE, RewardObj.eGUILDID, MAGIC.EMAGICID.NONE,INFO.EINFO_IN_TYPE.RANKBOUNUS);
                    break;
            }
        }
        StartRankUpEffect();
    }

    private void StartRankUpEffect()
    {
        // The particle is placed at the reward frame's world position and parented to this screen.
        AudioManager.Ins.PlaySE(AUDIO.ESE.TRESURE_GET, false, 0, 1f);
        GameObject rwhit = Instantiate(_rewardGetPrefab);
        rwhit.transform.SetParent(gameObject.transform);
        rwhit.transform.position  = _rewardFlame.transform.position;
        rwhit.GetComponent<ParticleSystem>().Play();

        // The rank-up panel copies the current reward sprite and replaces _imageRankReward. It
        // fades out and rises by MOVE_Y_EWARDPANEL over MOVE_DURATIONL, and then EndRankUpEffect
        // resets it.
        _imageRankRewardRankUpPanel.SetActive(true);
        _imageRankRewardRankUpPanel.GetComponent<Image>().sprite = _imageRankReward.GetComponent<Image>().sprite;
        _imageRankReward.SetActive(false);
        _imageRankRewardRankUpPanel.GetComponent<Image>().DOFade(0, _resultVariable.MOVE_DURATIONL);
        _imageRankRewardRankUpPanel.transform.DOLocalMoveY(_imageRankRewardRankUpPanel.transform.localPosition.y + _resultVariable.MOVE_Y_EWARDPANEL, _resultVariable.MOVE_DURATIONL)
        .OnComplete(()=> { EndRankUpEffect(); });
    }

    private void EndRankUpEffect()
    {
        // Restoring the position and alpha (DOFade to 1 over 0 s) readies the panel for the next
        // rank-up. The main image then shows the reward after the new rank.
        _imageRankRewardRankUpPanel.transform.localPosition = _imageRankReward.transform.localPosition;
        _imageRankRewardRankUpPanel.SetActive(false);
        _imageRankRewardRankUpPanel.GetComponent<Image>().DOFade(1, 0);
        _imageRankReward.SetActive(true);
        SetRankRewardSprite(_saveData.Rank);
    }

    private void SetRankRewardSprite(int Rank)
    {
        // Looks up Rank + 1, because the image previews what the next rank grants. With no row,
        // the sprite is cleared and the frame hidden.
        var RewardObj = _dungeonRankTableMaster.RewadTable.Find(rt => rt.RANK == (Rank + 1));
        Sprite retsprite = null;
        Sprite retAmuletSprite = null;
        bool magi = false;
        if (RewardObj == null)
        {
            _imageRankReward.GetComponent<Image>().sprite = retsprite;
            _rewardFlame.GetComponent<CanvasGroup>().alpha = 0;
            return;
        }
        else
        {
            switch (RewardObj.rANK_REWARD_TYPEl)
            {
                case DUNRANK.RANK_REWARD_TYPE.AMULET:
                    var amulet = GameManager.Ins.amuletMaster.Amulets.Find(am => am.ID == RewardObj.eAMULETID);

                    // Starts from the amulet's own icon. Only an amulet without an icon falls
                    // through to its first AMULETVALUES entry.
                    retsprite = amulet.ICON;
                    if (amulet.AMULETVALUES != null && amulet.ICON == null ) {
                        // Only the first AMULETVALUES entry decides. MAGIC_CHANGE shows the
                        // changed magic's two icons; MAGIC_HOLDER and any other type leave the
                        // sprite null.
                        switch (amulet.AMULETVALUES[0].eAMULETYTYPE) {
                            case AMULET.EAMULETYTYPE.MAGIC_HOLDER://マジックホルダー.
                                break;
                            case AMULET.EAMULETYTYPE.MAGIC_CHANGE://マジックチェンジ.
                                magi = true;
                                MAGIC.EMAGICID mgid = GameManager.Ins.amuletMaster.Amulets.Find(am => am.ID == RewardObj.eAMULETID).AMULETVALUES[0].MagicChange.ChangeMagic;
                                MAGIC.Magic m = GameManager.Ins.magicMaster.MAGICs.Find(mg => mg.ID == mgid);
                                retsprite = m.SPRITE_ICONA;
                                retAmuletSprite = m.SPRITE_ICONB;
                                break;
                        }
                    }
                    break;
                case DUNRANK.RANK_REWARD_TYPE.SLOT:
                    retsprite = GameManager.Ins.systemVariableMaster.SystemImage.ImageAmuletSlot;
                    break;
                case DUNRANK.RANK_REWARD_TYPE.MAGIC:
                    retsprite = GameManager.Ins.magicMaster.MAGICs.Find(am => am.ID == RewardObj.eMAGICID).SPRITE_ICONA;
                    break;
                case DUNRANK.RANK_REWARD_TYPE.GUILD:
                    retsprite = GameManager.Ins.guildMaster.Guilds.Find(am => am.ID == RewardObj.eGUILDID).RANKBONUS_ICON;
                    break;
            }
            SetRankRewardImage(retsprite, magi, retAmuletSprite);
        }
    }

    /// <summary> ランク報酬画像の設定用 </summary>
    public void SetRankRewardImage(       Sprite retsprite,bool magi = false, Sprite retspritesub = null) {
        // The sub image and magic overlays are reset on every call, so a plain reward never keeps
        // the overlays from an earlier magic-change reward.
        _imageRankReward.GetComponent<Image>().sprite = retsprite;
        _imageRankReward_Sub.SetActive(false);
        _imageRankReward_Magi.SetActive(false);
        _imageRankReward_Magi_Back.SetActive(false);
        // A magic-change reward is tinted with the magic color, scaled to 0.9, and drawn over the
        // magic backing. The sub image is shown only when a second sprite is given.
        if (magi) {
            _imageRankReward_Magi.SetActive(true);
            _imageRankReward_Magi_Back.SetActive(true);
            _imageRankReward.GetComponent<Image>().sprite = retsprite;
            _imageRankReward.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemMgaiColor;
            _imageRankReward.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f);
            if (retspritesub != null) {
                _imageRankReward_Sub.SetActive(true);
                _imageRankReward_Sub.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemMgaiColor;
                _imageRankReward_Sub.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f);
                _imageRankReward_Sub.GetComponent<Image>().sprite = retspritesub;
            }
        }
        else {
            // Plain rewards get the enable color and full scale, which undoes any tint and scale
            // left by a previous magic-change reward.
            _imageRankReward.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
            _imageRankReward.GetComponent<RectTransform>().localScale = new Vector3(1, 1);
        }
    }

    public void ShowDifficulty(int total) {
        // Adds one star prefab per count under the difficulty panel. A total of 0 or less adds
        // none.
        for (int i = 0; i < total; i++) {
            GameObject difficulty = Instantiate(GameManager.Ins.systemVariableMaster.generalPrefab.Star);
            difficulty.transform.SetParent(_panelDifficulty.transform);
            difficulty.transform.localPosition = Vector3.zero;
        }
    }

}
