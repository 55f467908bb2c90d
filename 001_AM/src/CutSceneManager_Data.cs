/*
 * Chooses which cutscene plays on a maze encounter and which character ID a cutscene shows, and
 * holds the cutscene and battle state that other code reads and writes. GetLabiCutID looks up the
 * quest named in the save data, keeps only the talks whose required cutscenes are all cleared, and
 * picks one by weighted roulette. GetCharaID looks up the quest of the current dungeon screen and
 * swaps one character for another in solo quests, depending on the main character.
 */
using CHAR;
using QUEST;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
public partial class CutSceneManager : MonoBehaviour
{
    // -----------------------------------------------------
    // データベースとモードで迷路エンカウント分岐CUTID取得
    // -----------------------------------------------------
    CUT.ECUTID GetLabiCutID()
    {
        // Stays NONE when the quest is not found or the roulette picks no talk.
        CUT.ECUTID eCUTId = CUT.ECUTID.NONE;

        List<QuestTalk> CheckConditionList = new List<QuestTalk>();
        int prob = 0;

        Quest que = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find((QUEST.Quest qm) =>
        {
            return qm.ID == _saveData.currentDungeon.qUESTID;
        });
        if (que == null)
        {
            Debug.Log("Error : QuestID取得失敗　カットシーンマスターの設定ミスかセーブデータを正しく設定できていない");
            return eCUTId;
        }

        // The roulette ranges are written onto the quest's own QuestTalk objects, so each call
        // overwrites the values left by the last call.
        foreach (QuestTalk questTalk in new List<QuestTalk>(que.QUEST_LABI_TALK))
        {
            // A talk qualifies only if every condition ID appears in the cleared list. A talk with
            // no conditions always qualifies.
            bool pcount = true;
            foreach (CUT.ECUTID condition in questTalk.CONDITIONs)
            {
                if (_saveData.archiverecord.eCLREARCUTIDs.Count(ec => ec == condition) == 0)
                {
                    pcount = false;
                }
            }
            if (pcount)
            {
                // Ranges are cumulative and half-open. For PROB values 30 and 70, the ranges are
                // [0,30) and [30,100), and prob ends at 100.
                questTalk.room_prob_min = prob;
                prob += questTalk.PROB;
                questTalk.room_prob_max = prob;

                Debug.Log("GetLabiCutID ECUTID " + questTalk.eCUTID + " CUTID PROB min: " + questTalk.room_prob_min + " CUTID PROB max " + questTalk.room_prob_max);
                //合致するカットシーンのIDをリストに入れる
                CheckConditionList.Add(questTalk);
            }
        }
        // The draw covers the summed weight of the qualifying talks. If no talk qualifies or all
        // weights are 0, no range can contain the roll, so the result stays NONE.
        int roomprob = CALBETECRandom.Range(0, prob);
        //条件に合致するDefineIDカットシーンの中からルーレットで１つを選ぶ。
        QuestTalk selected = CheckConditionList.Find(ql => ql.room_prob_min <= roomprob && ql.room_prob_max > roomprob);
        if (selected != null)
        {
            eCUTId = selected.eCUTID;
        }

        Debug.Log("GetLabiCutID roomprob " + roomprob + "  TotalProb " + prob + " ECUTID" + eCUTId);
        return eCUTId;
    }

    /// <summary>
    /// Returns the given ID unchanged when there is no save data, during a guild cutscene, when no
    /// dungeon screen exists, or when the quest is not found.
    /// </summary>
    public ECHARAID GetCharaID(ECHARAID eCHARAID)
    {
        ECHARAID eCHARAId = eCHARAID;
        if (_saveData == null)
        {
            return eCHARAId;
        }
        if (_cutSceneManager_In.GUILDCUT_FLG)
        {
            return eCHARAId;
        }

        if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon() == null)
        {
            return eCHARAId;
        }
        // The quest comes from the active dungeon screen, not from the save data's current dungeon
        // as in GetLabiCutID.
        QUEST.EQUESTID qid = SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon().GetComponent<DUNGEON.DungeonManager>().GetQUESTID();
        Quest que = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find((QUEST.Quest qu) =>
        {
            return qu.ID == qid;
        });


        if (que == null)
        {
            return eCHARAId;
        }
        switch (que.eQUESTTYPE)
        {
            case EQUESTTYPE.SOLO:
                {
                    ECHARAID eCHARAID2 = _saveData.GetMainCharaData().PlayerData.eCHARAID;
                    // In solo quests, Happy becomes Charles when the main character is Wendy and
                    // Panther when it is Gajil. Any other pair is left as is.
                    if (eCHARAID2 == ECHARAID.CH_Wendy && eCHARAID == ECHARAID.CH_Happy)
                    {
                        eCHARAId = ECHARAID.CH_Charles;
                    }
                    else if (eCHARAID2 == ECHARAID.CH_Gajil && eCHARAID == ECHARAID.CH_Happy)
                    {
                        eCHARAId = ECHARAID.CH_Panther;
                    }
                    break;
                }
            // Double and multi quests keep the given ID.
            case EQUESTTYPE.DOUBLE:
            case EQUESTTYPE.MULTI:
                {
                    break;
                }
        }

        return eCHARAId;
    }

    public bool IsSkip()
    {
        return _skipFLG;
    }

    public bool IsMute()
    {
        return _eventActionSE_MuteFLG;
    }
    private bool _scrollFlg { get; set; }

    public float _scrollSpeed { get; set; }

    private Vector3 _tmpCameraPosition { get; set; }

    private float _tmpOrthographicSize { get; set; }

    private int _allCharCount { get; set; }

    public int WaveCount { get; set; }
    
    public int WaveAll{ get; set; }

    private int _trunCount { get; set; }

    public int TurnEndCharCount { get; set; }

    private int _cosCount { get; set; }

    public int CurrentTargetSEQ { get; set; }

    public int CTPartySEQ { get; set; }

    public int CTEnemySEQ { get; set; }

    public bool StartActionFlg { get; set; }

    public bool ShakeFLG { get; set; }

    public bool RestartFLG { get; set; }

    public bool WINFLG { get; set; }

    private bool _loseFlg { get; set; }

    public GameObject CurrentTargetEffect { get; set; }

    public bool CutSceneFLG { get; private set; }

    public bool MobileShootingFLG { get; private set; }

    public int BehaviorIndex { get; private set; }

    public int BehaviorIndexBK { get; private set; }

    public GameObject DCHARA { get; private set; }

    public bool CUTSUB_FLG { get; private set; }

    public bool SGATE_FLG { get; set; }

    public int totalstep { get; set; }

    public bool DUNGEONTALK { get; private set; }

    public bool CUTNOW { get; private set; }

    public bool BattleResuleFLG { get; set; }

    /// <summary>
    /// The resume state is read from the _cutSceneManager_In component, not held in this class.
    /// </summary>
    public bool Is_CutResume()
    {
        return _cutSceneManager_In.ResumeFlg;
    }
}
