/*
 * Carries what LibEnemyNamePanelManager.Initialize reads: enemy id, read state and an optional
 * touch callback. Column is not read there.
 */
using UnityEngine;
using UnityEngine.Events;
namespace LIB
{
    public class LibEnemyNamePanelManager_In
    {
        public ENEMY.EENEMYID                            eENEMYID;
        public UnityAction                               TouchEvent_Lib;
        public COMDATA.ELIBREAD                          eLIBREAD;

        public int                                       Column;
    }
}
