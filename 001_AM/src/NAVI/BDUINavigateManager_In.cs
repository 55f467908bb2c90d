using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace NAVI
{
    /// <summary>
    /// Input of the navigation mode: the objects to move between, the UI parts it may open, and
    /// what to do and reselect when it closes.
    /// </summary>
    public class BDUINavigateManager_In
    {
        public UnityEvent EndEvent;
        public List<GameObject> NaviObjects;
        public List<EUIOBJ> AccseceUIOBJs;
        public GameObject EventSystemTarget;

        /// <summary>
        /// Slot to open on; -1 opens on the current selection.
        /// </summary>
        public int slot = -1;
        public bool BallteFLG;
    }
}
