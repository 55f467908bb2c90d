/*
 * Holds one fighter's battle state as a component: HP and MP, break turns, hate, active buffs and
 * debuffs, a death flag, and its enemy or character data.
 */
using System.Collections.Generic;

using UnityEngine;

public class BattleStatusData : MonoBehaviour
{
    public int CurrentHp;
    public int CurrentMp;
    public int BreakTurn;
    public float Hate;
    public List<COMDATA.BUFFDEBUFF> BuffDEBuffs;
    public bool DeathFlg;

    public ENEMY.EnemyData enemyData;
    public CHAR.CharaData CharaData;

    private void CharaInit(CHAR.CharaData chara)
    {
      
    }

    /// <summary>
    /// Resets the turn-based state for a fresh battle. HP, MP and the data references keep their
    /// current values.
    /// </summary>
    private void enemyDataInit(ENEMY.EnemyData enemy)
    {
        BreakTurn = 0;
        Hate = 0f;
        BuffDEBuffs = new List<COMDATA.BUFFDEBUFF>();
        DeathFlg = false;
    }

}
