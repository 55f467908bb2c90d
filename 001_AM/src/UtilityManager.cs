/*
 * Wires pointer and click listeners onto UI objects, opens the shared OK/cancel dialog, and draws
 * the contents of a treasure chest. OpenTreasureChest first rolls which reward types drop. For
 * each type it then picks one concrete reward from a cumulative probability range, skipping
 * candidates rejected by IsDuplicate and IsInhibitCheck. It adjusts the picks for the current
 * quest type and passes the list to GameManager.OpenReward. IsInhibitCheckShop applies the same
 * party-membership rule as IsInhibitCheck to shop stock.
 */
using System.Collections.Generic;
using UnityEngine;
using SYS;
using DUNGEON;
using BU;
using LA;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using CUT;
using DG.Tweening;
using AMULET;
using CHAR;
using QUEST;
using System.Linq;
using DamageNumbersPro;
using Cysharp.Threading.Tasks;
using MAGIC;


public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    /// <summary>
    /// Read through GameManager on every access rather than cached; IsInhibitCheck uses it to get
    /// the key amulet list.
    /// </summary>
    SystemVariableMaster _systemVariableMaster => GameManager.Ins.systemVariableMaster;
    TextMassage _textMassage;
    BuffDebuffMaster _buffDebuffMaster;
    MagicMaster _magicMaster;

    GameObject _pointer;
    GameObject _pointerMain;
    GameObject _dungeonPointer;
    GameObject _prevPointerTarget;
    GameObject _prevPointerTargetMain;
    GameObject _prevDungeonPointerTarget;
    GameObject _descriptionBoard;
    Tweener _dungeonPointerTween;
    Tweener _pointerTween;
    Tweener _bookTween;
    Tweener _pointerMainTween;

    [SerializeField] GameObject _canvasSub;
    [SerializeField] GameObject _canvasMain;
    [SerializeField] GameObject _pointerPrefab;
    [SerializeField] GameObject _dungeonPointerPrefab;
    [SerializeField] GameObject _descriptionBoardPrefab;
    [SerializeField] GameObject _magicDescriptionBoardPrefab;
    [SerializeField] GameObject _achieveBoardPrefab;
    public List<GameObject> AchieveBoardList;
    [SerializeField] GameObject _pointerPrefabMain;
    [SerializeField] GameObject _CutInTextPrefab;
    [SerializeField] GameObject _CutInTextEscapePrefab;
    [SerializeField] GameObject _CutInTextClearPrefab;
    [SerializeField] GameObject _CutInVictoryTextPrefab;
    [SerializeField] GameObject cutinobj;
    [SerializeField] GameObject _nameBoardPrefab;
    GameObject _backUpEventSystem;
    public GameObject _tipsboard;
    [SerializeField] bool _tipsdFloor; // 前のフロアのTIPS表示を許可する
    Tweener _tipsTweener;
    [SerializeField]
    public DamageNumber TextPrefab;
    [SerializeField]
    public DamageNumber TextPrefab_Normal;
    [SerializeField]
    public DamageNumber TextBattleMassagePrefab;
    [SerializeField] public GameObject _systemPopUIPrefab;
    GameObject _systemPopUI;
    [SerializeField] GameObject _spotPanelPrefab;
    [SerializeField] GameObject _spotMaskPrefab;
    GameObject _spotPanel;
    /// <summary>
    /// OKのイベントをセットする
    /// </summary>
    public void AddEventListenerOnButton(GameObject game, System.Action<PointerEventData> action)
    {
        // Any existing EventTrigger is destroyed before a new one is added, so earlier click,
        // enter or exit listeners on this object are dropped rather than stacked.
        if (game.GetComponent<EventTrigger>() != null)
        {
            Destroy(game.GetComponent<EventTrigger>());
        }
        game.AddComponent<EventTrigger>().AddPointerClickListener(action);


    }
    public void AddEventListenerOnPointer(GameObject game, System.Action<PointerEventData> action)
    {
        if (game.GetComponent<EventTrigger>() != null)
        {
            Destroy(game.GetComponent<EventTrigger>());
        }

        game.AddComponent<EventTrigger>().AddPointerEnterListener(action);
    }
    /// <summary>
    /// 敵に表示するマウスカーソル用
    /// </summary>
    /// <param name="game"></param>
    /// <param name="action"></param>
    public void AddEventListenerOnPointerEX(GameObject game, System.Action<PointerEventData> action)
    {
        // Unlike AddEventListenerOnPointer, this variant adds another EventTrigger without
        // removing an existing one, so listeners already on the object keep firing alongside the
        // new enter listener.
        game.AddComponent<EventTrigger>().AddPointerEnterListener(action);
    }
    public void AddEventListenerOnDescription(GameObject game, System.Action<PointerEventData> onaction, System.Action<PointerEventData> exitAction)
    {
        if (game.GetComponent<EventTrigger>() != null)
        {
            Destroy(game.GetComponent<EventTrigger>());
        }

        // One trigger carries both the enter and the exit listener, so replacing it later removes
        // both together.
        EventTrigger trigger = game.AddComponent<EventTrigger>();
        trigger.AddPointerEnterListener(onaction);
        trigger.AddPointerExitListener(exitAction);
    }

    public void AddEventListenerOnPointerExit(GameObject game, System.Action<PointerEventData> action)
    {
        // Adds a further trigger without clearing old ones, so it can be combined with an enter
        // listener set by AddEventListenerOnPointerEX.
        game.AddComponent<EventTrigger>().AddPointerExitListener(action);
    }

    public void AddEventListenerPointerDown(GameObject game, System.Action<PointerEventData> action)
    {
        if (game.GetComponent<EventTrigger>() != null)
        {
            Destroy(game.GetComponent<EventTrigger>());
        }

        // Fires on press rather than on click, so the action runs before the pointer is released.
        game.AddComponent<EventTrigger>().AddPointerDownListener(action);
    }
    /// <summary>
    /// OKのイベントをセットする
    /// </summary>
    public void AddEventListenerOnDialog(string dialogMsg, UnityEvent okEvent, bool ReverseFlg = false, UnityEvent endEvent = null, UnityEvent cancelEvent = null, bool okonly = false)
    {
        // Cancel sound is set before the dialog container is activated and filled in.
        AudioManager.Ins.SetCancelSE(AUDIO.ESE.SELECT);
        GameManager.Ins.DialogContainer.SetActive(true);
        if (okonly) DialogContainerManager.Ins.SetOKOnly();
        else DialogContainerManager.Ins.SetNormal();
        // Clears the current UI selection so focus does not stay on a control behind the dialog.
        EventSystem.current.SetSelectedGameObject(null);
        DialogContainerManager.Ins.Msg(dialogMsg, "", "", ReverseFlg,okonly);
        // When ReverseFlg is set, okEvent is bound to the cancel button and cancelEvent to the OK
        // button; endEvent is passed to both buttons in either order.
        if (!ReverseFlg)
        {
            DialogContainerManager.Ins.SetOkEvent(okEvent, endEvent);
            DialogContainerManager.Ins.SetCancelEvent(cancelEvent, endEvent);
        }
        else
        {
            DialogContainerManager.Ins.SetOkEvent(cancelEvent, endEvent);
            DialogContainerManager.Ins.SetCancelEvent(okEvent, endEvent);
        }


    }
    
    /// <summary>
    /// イベントのリスナーを破棄する
    /// </summary>
    public void DisableEventListener(GameObject obj)
    {
        // Only the EventTrigger component is destroyed; the GameObject and its children stay
        // untouched.
        if (obj.GetComponent<EventTrigger>() != null)
        {
            Destroy(obj.GetComponent<EventTrigger>());
        }
    }

    public void EnableEventListener(GameObject obj, bool a_OnOff)
    {
        // Despite the helper's name, only EventTrigger.enabled is switched, on the object and on
        // every descendant; no GameObject's active state changes.
        RecursiveSetActive(obj, a_OnOff);
        if (obj.GetComponent<EventTrigger>() != null)
        {
            obj.GetComponent<EventTrigger>().enabled = a_OnOff;
        }
    }

    private void RecursiveSetActive(GameObject a_CheckObject, bool a_OnOff)
    {
        // Depth-first walk over the whole child hierarchy, toggling each child's trigger and then
        // recursing into that child.
        foreach (Transform child in a_CheckObject.transform)
        {
            GameObject childObject = child.gameObject;
            if (childObject.GetComponent<EventTrigger>() != null)
            {
                childObject.GetComponent<EventTrigger>().enabled = a_OnOff;
            }

            RecursiveSetActive(childObject, a_OnOff);
        }
    }

    #region 宝箱の中身を取得()
    /// <summary>
    /// 引数を元に宝箱の中身を抽選
    /// </summary>
    /// <param name="in_reward">QUESTTYPEが取得する宝箱の中身の名称引数</param>
    /// <param name="EndEvent">UnityEvent型の宝箱を開けたら呼び出したい関数のイベント</param>
    public void OpenTreasureChest(Reward in_reward,
        UnityEvent EndEvent,
        eRewardType eRewardType,
        bool cutSceneFlg = false,
        ECUTID TUTORIAL_CUTID = ECUTID.NONE,
        CharaData charaData = null,
        EAMULETID ForceAMULETID = EAMULETID.AM_NONE,
        ECHARAID MugenCHARAID = ECHARAID.CH_None,
        bool replace = false,
        bool spflg = false
        )
    {
        // Closes the gap left by a removed range by shifting every later range down by its width.
        // Example: ranges 0–0.3, 0.3–0.5 and 0.5–1.0 with the middle one removed (width 0.2,
        // startIndex 1) leave the old third range at index 1 as 0.3–0.8.
        void AdjustProbabilities(List<RoomRewardType> rewards, float excludedProbRange, int startIndex)
        {
            for (int i = startIndex; i < rewards.Count; i++)
            {
                rewards[i].room_prob_min -= excludedProbRange;
                rewards[i].room_prob_max -= excludedProbRange;
            }
        }
        // Reward types chosen by the first roll; the same type can appear more than once if the
        // table lists it more than once.
        List<QUEST.EREWARDTYPE> rewardTypesSelected = new List<QUEST.EREWARDTYPE>(); // 取得したリワードのリスト
        int rewardNum = 0;//宝箱の種類のカウンター

        SaveData pSaveData = GameManager.Ins.GetSaveData();
        // All later reads of the chest's tables and flags go through this clone rather than
        // in_reward.
        Reward rewardCopy = in_reward.Clone();
        // Each table entry is rolled independently: with PROB 0.7 and a roll of 0.4 the type is
        // taken. The loop stops early once REWARDNUMMAX types have been taken.
        foreach (RewardProbTable rewardProbTable in rewardCopy.REWARD_PROB_TABLE)
        {
            float rand = CALBETECRandom.Range(0.0f, 1f);
            if (rewardProbTable.PROB > rand)
            {
                Debug.Log($"抽選されたリワードタイプ：確率{rewardProbTable.PROB} タイプ{rewardProbTable.eREWARDTYPE}");
                rewardNum++;
                rewardTypesSelected.Add(rewardProbTable.eREWARDTYPE);

            }
            if (rewardNum == rewardCopy.REWARDNUMMAX)
            {
                break;
            }
        }

        //1枚も宝箱を引けなかった場合、宝箱を閉じる処理を行う
        if (rewardTypesSelected.Count == 0)
        {
            // With nothing drawn, EndEvent is invoked here directly and the reward screen is never
            // opened.
            Debug.Log("宝箱の中身が手に入らなかった");
            EndEvent.Invoke();
            return;
        }

        List<RewardData> rewardData = new List<RewardData>();
        // Shared across all selected types, so a NO_DUPLICATION reward picked for one type is
        // excluded from the candidates of every later type.
        List<RoomRewardType> duplicateFound = new List<RoomRewardType>();

        foreach (EREWARDTYPE eREWARDTYPE in rewardTypesSelected)
        {
            List<RoomRewardType> roomRewardTypes = new List<RoomRewardType>();
            float roomprob = 0;
            // Builds contiguous cumulative ranges from each candidate's PROB. Example: candidates
            // with PROB 0.2 and 0.5 become 0–0.2 and 0.2–0.7, leaving roomprob at 0.7. Duplicates
            // and inhibited amulets never get a range.
            foreach (RewardData data in rewardCopy.REWARD_DATA)
            {
                if (data.eREWARDTYPE == eREWARDTYPE && !IsDuplicate(data, duplicateFound) && !IsInhibitCheck(data, pSaveData.currentDungeon))
                {
                    RoomRewardType rannkyo = new RoomRewardType();
                    rannkyo.room_prob_min = roomprob;
                    roomprob = roomprob + data.PROB;
                    rannkyo.room_prob_max = roomprob;
                    rannkyo.reward = data;
                    roomRewardTypes.Add(rannkyo);
                    Debug.Log($"MIN:{rannkyo.room_prob_min}: MAX{rannkyo.room_prob_max}");
                }
            }
            // Amulet candidates whose unlock cutscene is NONE or already cleared; used below to
            // check whether the player already holds every unlocked option.
            List<EAMULETID> eAMULETIDs = new List<EAMULETID>();
            //解放済みのアミュレット候補のリストを作成
            foreach (var i in roomRewardTypes)
            {
                if (i.reward.eREWARDTYPE == EREWARDTYPE.AMULET)
                {
                    var tep = GameManager.Ins.amuletMaster.Amulets.Find(am => am.ID == i.reward.eAMULETID);
                    if (tep.CON_CLEAR_CUTID == ECUTID.NONE || IsCLEARCUT(tep.CON_CLEAR_CUTID))
                    {
                        eAMULETIDs.Add(i.reward.eAMULETID);
                    }

                }
            }
            // Repeats draws for this type until one reward is accepted or no range matches. With
            // no candidates, roomprob is 0 and the draw finds nothing. A value on a shared
            // boundary goes to the earlier range, because FirstOrDefault returns the first match.
            while (true)
            {
                var roomprob2 = CALBETECRandom.Range(0.0f, roomprob);
                var rw = roomRewardTypes.FirstOrDefault(p => p.room_prob_min <= roomprob2 && roomprob2 <= p.room_prob_max);
                if (rw == null)
                {
                    //見つからなかったらnullが返されます


                    Debug.Log("リワード候補なし");
                    break;
                }
                else
                {
                    HandleRewardType(rw.reward);
                    if (rw.reward.eREWARDTYPE == EREWARDTYPE.AMULET)
                    {
                        // When CheckCurrentAmuletDuplicationAll returns true for the unlocked
                        // candidates, the amulet is replaced by a LIFE lacrima reward with amount
                        // bounds 5 to 15, and this type's draw ends.
                        if (AmuletEffectManager.Ins.CheckCurrentAmuletDuplicationAll(eAMULETIDs))
                        {
                            Debug.Log("全てのアミュレットが取得済み");
                            RewardData rewardData1 = rw.reward.Clone();
                            rewardData1.eREWARDTYPE = EREWARDTYPE.LACRIMA;
                            rewardData1.eLACRIMAID = ELACRIMAID.LIFE;
                            rewardData1.NUMMAX = 15;
                            rewardData1.NUMMIN = 5;
                            HandleRewardType(rewardData1);
                            rewardData.Add(rewardData1);

                            break;
                        }
                        // When CheckCurrentAmuletDuplication returns false, the draw is repeated
                        // with the ranges unchanged, so the same candidate can be drawn again.
                        if (!AmuletEffectManager.Ins.CheckCurrentAmuletDuplication(rw.reward.eAMULETID))
                        {
                            Debug.Log($"重複したアミュレット{rw.reward.eAMULETID}");
                            continue;
                        }
                        else
                        {
                            var tep = GameManager.Ins.amuletMaster.Amulets.Find(am => am.ID == rw.reward.eAMULETID);
                            // A still-locked amulet is removed for the rest of this type's draws.
                            // The total and the later ranges shrink by its width, so the next draw
                            // cannot land in the gap.
                            if (tep.CON_CLEAR_CUTID != ECUTID.NONE && !IsCLEARCUT(tep.CON_CLEAR_CUTID))
                            {
                                Debug.Log("リワード未解放");
                                float diff = rw.room_prob_max - rw.room_prob_min;
                                int startIndex = roomRewardTypes.IndexOf(rw);

                                roomRewardTypes.Remove(rw);

                                roomprob -= diff;
                                AdjustProbabilities(roomRewardTypes, diff, startIndex);
                                continue;
                            }

                        }
                    }

                    if (rw.reward.eREWARDTYPE == EREWARDTYPE.STATUS)
                    {
                        var questType = DungeonManager.Ins.GetQUESTTYPE();
                        // In MULTI quests a STATUS reward is converted to a LIFE lacrima reward
                        // with amount bounds 5 to 15. rw.reward is replaced, so the checks below
                        // see the converted type.
                        if (questType == EQUESTTYPE.MULTI)
                        {
                            RewardData rewardData1 = rw.reward.Clone();

                            #region 1000回編↓

                            rewardData1.eREWARDTYPE = EREWARDTYPE.LACRIMA;
                            rewardData1.eLACRIMAID = ELACRIMAID.LIFE;
                            rewardData1.NUMMAX = 15;
                            rewardData1.NUMMIN = 5;

                            rw.reward = rewardData1;

                            HandleRewardType(rewardData1);

                            #endregion
                        }
                    }
                    if (rw.reward.eREWARDTYPE == EREWARDTYPE.STATUS || rw.reward.eREWARDTYPE == EREWARDTYPE.LACRIMA)
                    {
                        var questType = DungeonManager.Ins.GetQUESTTYPE();
                        // Only SOLO and MUGEN reach this branch, so the MULTI conversion above
                        // never gets the spflg bonus.
                        if (questType == EQUESTTYPE.SOLO || questType == EQUESTTYPE.MUGEN)
                        {
                            // With spflg set, lacrima bounds double and status bounds grow by 1.5
                            // and are rounded. Example: status NUMMAX 4 becomes 6, while 3 gives
                            // 4.5, which Mathf.RoundToInt rounds to the even value 4.
                            if (spflg)
                            {
                                RewardData rewardData1 = rw.reward.Clone();
                                switch (rewardData1.eREWARDTYPE)
                                {
                                    case EREWARDTYPE.LACRIMA:
                                        rewardData1.NUMMAX = rewardData1.NUMMAX * 2;
                                        rewardData1.NUMMIN = rewardData1.NUMMIN * 2;
                                        break;
                                    case EREWARDTYPE.STATUS:
                                        rewardData1.NUMMAX = Mathf.RoundToInt(rw.reward.NUMMAX * 1.5f);
                                        rewardData1.NUMMIN = Mathf.RoundToInt(rw.reward.NUMMIN * 1.5f);
                                        break;
                                }
                                HandleRewardType(rewardData1);
                                rw.reward = rewardData1;
                            }
                            else
                            {
                                // Without spflg the reward is still cloned and stored back, so
                                // later edits to the chosen entry go to the clone.
                                RewardData rewardData1 = rw.reward.Clone();

                                HandleRewardType(rewardData1);
                                rw.reward = rewardData1;
                            }
                        }
                    }
                    // Recorded so IsDuplicate can exclude the same item or amulet ID from later
                    // types' candidate lists.
                    if (rw.reward.NO_DUPLICATION)
                    {
                        duplicateFound.Add(rw);
                    }
                    rewardData.Add(rw.reward);
                    break;
                }
            }
        }
        CHAR.ECHARAID eCHARAID = ECHARAID.CH_None;

        var questType2 = DungeonManager.Ins.GetQUESTTYPE();
        // In SOLO and MULTI, a forced amulet the player neither holds nor already has among the
        // picks overwrites the amulet ID of the last picked reward. This happens only when that
        // last reward is an AMULET; otherwise nothing is forced.
        if (questType2 == EQUESTTYPE.SOLO || questType2 == EQUESTTYPE.MULTI)
        {
            if (ForceAMULETID != EAMULETID.AM_NONE)
            {
                if ((pSaveData.currentAmulet.Where(a => a.eAMULETID == ForceAMULETID)).Count() == 0 &&
                    rewardData.Where(g => g.eAMULETID == ForceAMULETID).Count() == 0)
                {
                    if (rewardData.Count > 0)
                    {
                        if (rewardData[rewardData.Count - 1].eREWARDTYPE == EREWARDTYPE.AMULET)
                        {
                            rewardData[rewardData.Count - 1].eAMULETID = ForceAMULETID;
                        }
                    }
                }
            }
        }
        else if (questType2 == EQUESTTYPE.MUGEN)
        {
            // In MUGEN with MugenIncrease and exactly one pick, the reward is repeated once per
            // party member. Example: three entries in charaDatas give three rewards.
            if (rewardCopy.MugenIncrease && rewardData.Count == 1)
            {
                switch (rewardData[0].eREWARDTYPE)
                {
                    // A SKILL pick is rebuilt from scratch with only its ability ID, type and PROB
                    // copied, one new entry per party member, after clearing the list.
                    case EREWARDTYPE.SKILL:
                        RewardData rewardData1 = new RewardData();
                        rewardData1.eABILITID = rewardData[0].eABILITID;
                        rewardData1.eREWARDTYPE = EREWARDTYPE.SKILL;
                        rewardData1.PROB = rewardData[0].PROB;
                        rewardData.Clear();
                        for (int i = 0; i < pSaveData.charaDatas.Count(); i++)
                        {
                            RewardData tep = new RewardData();
                            tep.eABILITID = rewardData1.eABILITID;
                            tep.eREWARDTYPE = rewardData1.eREWARDTYPE;
                            tep.PROB = rewardData1.PROB;
                            rewardData.Add(tep);
                        }

                        break;
                    default:
                        // Other types keep the original entry and add clones starting at index 1,
                        // so the total equals the party size.
                        for (int i = 1; i < pSaveData.charaDatas.Count(); i++)
                        {
                            rewardData.Add(rewardData[0].Clone());
                        }

                        break;
                }

            }
            else if (rewardData.Count == 2 && rewardData[0].eREWARDTYPE == EREWARDTYPE.MAGIC && rewardData[1].eREWARDTYPE == EREWARDTYPE.SKILL)
            {
                eCHARAID = MugenCHARAID;
            }
        }

        RewardManager_In rewardManager_In = new RewardManager_In();

        rewardManager_In.rewardDatas = rewardData;
        rewardManager_In.eRewardType = eRewardType;
        rewardManager_In.EndEvent = EndEvent;
        rewardManager_In.CutSceneFlg = cutSceneFlg;
        rewardManager_In.TUTORIAL_CUTID = TUTORIAL_CUTID;
        // The replace argument forces card replacement on; otherwise the chest's own ReplaceCard
        // setting decides.
        if (replace)
        {
            rewardManager_In.ReplaceFlg = true;
        }
        else
        {
            rewardManager_In.ReplaceFlg = rewardCopy.ReplaceCard;
        }

        rewardManager_In.MugenIncrease = rewardCopy.MugenIncrease;
        rewardManager_In.MugenCHRAID = eCHARAID;

        // Hands every result and callback to the reward screen; EndEvent is passed along instead
        // of being invoked here.
        GameManager.Ins.OpenReward(rewardManager_In);
    }



    /// <summary>
    /// ショップでアミュレットが出現禁止かを判定する
    /// </summary>
    /// <param name="eAMULETID"></param>
    /// <returns></returns>
    public bool IsInhibitCheckShop(EAMULETID eAMULETID)
    {
        // Each case groups three amulet IDs tied to one character. The amulet is blocked when no
        // entry in the save's charaDatas has that character's ID. IDs not listed are never blocked
        // here.
        var saveData = GameManager.Ins.GetSaveData();
        switch (eAMULETID)
        {
            case EAMULETID.AM_MULTI_13:
            case EAMULETID.AM_MULTI_19:
            case EAMULETID.AM_MULTI_25:
                if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Natsu) == -1)
                {
                    return true;
                }

                break;
            case EAMULETID.AM_MULTI_14:
            case EAMULETID.AM_MULTI_20:
            case EAMULETID.AM_MULTI_26:
                if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Lucy) == -1)
                {
                    return true;
                }

                break;
            case EAMULETID.AM_MULTI_15:
            case EAMULETID.AM_MULTI_21:
            case EAMULETID.AM_MULTI_27:
                if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Gray) == -1)
                {
                    return true;
                }

                break;
            case EAMULETID.AM_MULTI_16:
            case EAMULETID.AM_MULTI_22:
            case EAMULETID.AM_MULTI_28:
                if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Erza) == -1)
                {
                    return true;
                }

                break;
            case EAMULETID.AM_MULTI_17:
            case EAMULETID.AM_MULTI_23:
            case EAMULETID.AM_MULTI_29:
                if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Wendy) == -1)
                {
                    return true;
                }

                break;
            case EAMULETID.AM_MULTI_50:
            case EAMULETID.AM_MULTI_55:
            case EAMULETID.AM_MULTI_60:
                if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Gajil) == -1)
                {
                    return true;
                }

                break;
            case EAMULETID.AM_MULTI_51:
            case EAMULETID.AM_MULTI_56:
            case EAMULETID.AM_MULTI_61:
                if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Jubia) == -1)
                {
                    return true;
                }

                break;
            case EAMULETID.AM_MULTI_52:
            case EAMULETID.AM_MULTI_57:
            case EAMULETID.AM_MULTI_62:
                if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Mirajane) == -1)
                {
                    return true;
                }

                break;
            case EAMULETID.AM_MULTI_53:
            case EAMULETID.AM_MULTI_58:
            case EAMULETID.AM_MULTI_63:
                if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Laxus) == -1)
                {
                    return true;
                }

                break;
            case EAMULETID.AM_MULTI_54:
            case EAMULETID.AM_MULTI_59:
            case EAMULETID.AM_MULTI_64:
                if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Gildarts) == -1)
                {
                    return true;
                }

                break;
            default:
                break;
        }

        return false;
    }

    private bool IsInhibitCheck(RewardData rd, DungeonData currentDungeon)
    {
        // Only AMULET rewards can be inhibited; every other reward type returns false.
        if (rd.eREWARDTYPE == EREWARDTYPE.AMULET)
        {
            var saveData = GameManager.Ins.GetSaveData();
            // Uses the same three-IDs-per-character grouping as IsInhibitCheckShop, blocking
            // amulets whose character is not in the saved party.
            switch (rd.eAMULETID)
            {
                case EAMULETID.AM_MULTI_13:
                case EAMULETID.AM_MULTI_19:
                case EAMULETID.AM_MULTI_25:
                    if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Natsu) == -1)
                    {
                        return true;
                    }

                    break;
                case EAMULETID.AM_MULTI_14:
                case EAMULETID.AM_MULTI_20:
                case EAMULETID.AM_MULTI_26:
                    if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Lucy) == -1)
                    {
                        return true;
                    }

                    break;
                case EAMULETID.AM_MULTI_15:
                case EAMULETID.AM_MULTI_21:
                case EAMULETID.AM_MULTI_27:
                    if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Gray) == -1)
                    {
                        return true;
                    }

                    break;
                case EAMULETID.AM_MULTI_16:
                case EAMULETID.AM_MULTI_22:
                case EAMULETID.AM_MULTI_28:
                    if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Erza) == -1)
                    {
                        return true;
                    }

                    break;
                case EAMULETID.AM_MULTI_17:
                case EAMULETID.AM_MULTI_23:
                case EAMULETID.AM_MULTI_29:
                    if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Wendy) == -1)
                    {
                        return true;
                    }

                    break;
                case EAMULETID.AM_MULTI_50:
                case EAMULETID.AM_MULTI_55:
                case EAMULETID.AM_MULTI_60:
                    if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Gajil) == -1)
                    {
                        return true;
                    }

                    break;
                case EAMULETID.AM_MULTI_51:
                case EAMULETID.AM_MULTI_56:
                case EAMULETID.AM_MULTI_61:
                    if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Jubia) == -1)
                    {
                        return true;
                    }

                    break;
                case EAMULETID.AM_MULTI_52:
                case EAMULETID.AM_MULTI_57:
                case EAMULETID.AM_MULTI_62:
                    if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Mirajane) == -1)
                    {
                        return true;
                    }

                    break;
                case EAMULETID.AM_MULTI_53:
                case EAMULETID.AM_MULTI_58:
                case EAMULETID.AM_MULTI_63:
                    if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Laxus) == -1)
                    {
                        return true;
                    }

                    break;
                case EAMULETID.AM_MULTI_54:
                case EAMULETID.AM_MULTI_59:
                case EAMULETID.AM_MULTI_64:
                    if (saveData.charaDatas.FindIndex(c => c.PlayerData.eCHARAID == ECHARAID.CH_Gildarts) == -1)
                    {
                        return true;
                    }

                    break;
                default:
                    // Any other amulet listed in the screen dungeon's KeyAmuletIDs is blocked
                    // everywhere except the QS_DEEP_LABYRINTH quest.
                    if (currentDungeon.qUESTID != EQUESTID.QS_DEEP_LABYRINTH)
                    {
                        if (_systemVariableMaster.ScreenDungeon.KeyAmuletIDs.FindIndex(am => am == rd.eAMULETID) != -1)
                        {
                            return true;
                        }
                    }

                    break;
            }
        }

        return false;
    }

    private bool IsDuplicate(RewardData rd, List<RoomRewardType> duplicateFound)
    {
        // ITEM rewards match on item ID and AMULET rewards on amulet ID against any recorded
        // reward. All other reward types are never treated as duplicates.
        return duplicateFound.Any(df =>
            (rd.eREWARDTYPE == EREWARDTYPE.ITEM && df.reward.eITEMID == rd.eITEMID) ||
            (rd.eREWARDTYPE == EREWARDTYPE.AMULET && df.reward.eAMULETID == rd.eAMULETID)
        );
    }
    #endregion
}
