using System;
using System.Collections.Generic;

/// <summary>
/// Settings of one debug screenshot: which quest, floor and room to open, the enemies to show,
/// the file to write, and what to run once the shot is taken.
/// </summary>
public class ScreenShotData
{
    public QUEST.EQUESTID EQUESTID;
    public int floorNum;
    public DS.E_DUNGEON_FLOOR_TYPE E_DUNGEON;
    public DIFF.EDEFFID eDEFFID;
    public EV.EROOMTYPE eROOMTYPE;
    public List<EnemyGroupData> enemyGroupDatas;
    public int ShotNum;
    public int index;
    public string FileName;
    public Action Action;
}
