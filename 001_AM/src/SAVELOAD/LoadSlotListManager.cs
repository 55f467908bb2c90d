/*
 * Two plain data holders for the save/load screens: one bundles a save/load mode, an autosave
 * manager and an end event, the other pairs a slot's GameObject with its slot number.
 */
using COMDATA;
using DG.Tweening;
using CALBETEC.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SAVELOAD
{ 
    public class SaveLoadManager_in
    {
        public ESAVELOAD eSAVELOAD;
        public ES3AutoSaveMgr eS3AutoSaveMgr;
        public UnityEvent EndEvent;
    }
    public class SaveLoadSlot
    {
        public GameObject obj;
        public int Slot;
    }
}
