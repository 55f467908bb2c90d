/*
 * Records one quest clear: the party, when it ended, play time, battle count, quest ID and a clear
 * flag.
 */
using System.Collections.Generic;

using UnityEngine;

public class ClearQuestData
{

    public int ClearInfoID;               
    private const int CLEARMAX = 30;


    public List<CHAR.CharaData> charaData = new List<CHAR.CharaData>();

    public System.DateTime ClearTime;
    public float PlayTime;
    public int BattleNum;
    public QUEST.EQUESTID eQUESTID;
    public bool ClearFlg;

}
