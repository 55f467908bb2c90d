/*
 * Serializable state of one dungeon run: party, amulets, rooms, position and trail history, floor
 * and step counters, lantern use and battle progress, and room events saved for rebuilding the
 * room on resume. The smaller classes describe enemy encounters. A group data holds stats and
 * groups, and each group lists enemies with a death-link flag and a formation position.
 */
using System.Collections.Generic;

using DUN;

using UnityEngine;
using UnityEngine.SceneManagement;

using DUNRANK;
using QUEST;
using DIFF;
using DUNGEON;


[System.Serializable]
public class DungeonData
{

    public List<CHAR.CharaData> charaDatas;
    public List<AmuletData> currentAmulet;
    public List<RoomData> RoomDatas;
    public List<DPointCountr> dPoints = new List<DPointCountr>();
    public List<EV.EROOMTYPE> eROOMTYPEs = new List<EV.EROOMTYPE>();

    public QUEST.QuestDetails QuestDetails;

    public int CurrentFloor;
    public int StepCount;
    public int CurrentLantan;

    public int StepTotalCount;

    public int SelectCost = 1;

    /// <summary>
    /// A run starts at the origin, with empty trail and history lists.
    /// </summary>
    public UnityEngine.Vector2 CurrentPos = UnityEngine.Vector2.zero;
    public QUEST.EQUESTID qUESTID;
    public QUEST.EQUESTTYPE eQUESTTYPE;
    public DUN.EDUNGEONID eDUNGEONID;

    public List<Vector2> TrailPos = new List<Vector2>();

    public List<Vector2> HistoryPos = new List<Vector2>();

    public UnityEngine.Vector2 FloorBossPos;

    public int DP;

    public UnityEngine.Time Strategytime;

    #region BattleData

    public int Currentturn;

    public int CurrentWave;
    public List<ENEMY.EnemyData> currentBattleEnemy;
    public EV.EROOMTYPE CURRENT_ROOMTYPE;
    public bool BattleLantanUseFlg;
    #endregion BattleData

    public List<SaveRoomEvent> SaveRoomEvents = new List<SaveRoomEvent>();

    public EROOMCONNECT eROOMCONNECT;
    public int LanternCnvNum;

    public EDEFFID eDEFFID;
    public EROOMCONNECT eDIRECTION;
    public RewardSaveResume rewardSaveResume;
    public CutScrreenSave cutScrreenSave;
    public NgRoomType ProhibitConsecutive;

    public DungeonData Clone()
    {
        // Shallow copy: lists and reference fields are shared, so adding to the copy's RoomDatas
        // list also adds to the original's.
        return (DungeonData)MemberwiseClone();
    }


}

/// <summary>
/// ルームのイベント,UIの再現をする時のみに使われる
/// </summary>
[System.Serializable]
public class SaveRoomEvent
{
    public EV.EROOMTYPE eROOMTYPE;
    //ボスの配置Index TREASURE ITEM AITEM
    public int PreIndex;

}

[System.Serializable]
public class EnemyGroupData
{
    public int HP;
    public int ATK;
    public int DEF;
    public List<EnemyGroup> eNEMYGROUPs;
}
[System.Serializable]
public class EnemyGroup
{
	public List<EnemyDatas> eNEMYDATAs;
    [Header("ボスラッシュの背景データに使用する")]
    public DUN.EDUNGEONID eBG_DUNGEON_ID;


}

[System.Serializable]
public class EnemyDatas
{
    public ENEMY.EENEMYID eNEMYID;
    public bool Enemy_Link_Death_Flg;
    /// <summary>
    /// Enemies given no position default to MD_CENTER.
    /// </summary>
    public COMDATA.EPOS ePOS = COMDATA.EPOS.MD_CENTER;

}
