using UnityEngine;
using UnityEngine.Events;

namespace CAM
{
    /// <summary>
    /// Input of the camera control mode: what to do when it closes and what to reselect then.
    /// </summary>
    public class BDUICameraControlManager_In
    {
        public UnityEvent EndEvent;
        public GameObject EventSystemTarget;
    }
}
