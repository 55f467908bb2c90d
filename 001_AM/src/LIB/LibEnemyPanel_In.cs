/*
 * Input for LibEnemyPanel.Initialize: the enemy to show and its read state.
 */
using UnityEngine;
namespace LIB
{
    public class LibEnemyPanel_In
    {
        public ENEMY.EENEMYID    eENEMYID;
        public COMDATA.ELIBREAD  eLIBREAD;
    }
}
