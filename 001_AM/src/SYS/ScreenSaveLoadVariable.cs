/*
 * Serializable save/load screen settings: a position adjustment and an auto-save message wait of
 * 2.0 by default.
 */
using UnityEngine;

namespace SYS
{
    [System.Serializable]
    public class ScreenSaveLoadVariable
    {
        public Vector3 AdjustPos;

        public float AutoSaveMassageWait = 2.0f;

    }
}
