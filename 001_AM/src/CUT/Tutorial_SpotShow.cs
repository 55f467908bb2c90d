using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CUT
{
    /// <summary>
    /// A tutorial spotlight: where it shows, how it looks, and the input it asks for.
    /// </summary>
    [System.Serializable]
    public class Tutorial_SpotShow
    {
        public int SPOT_SEQ;
        public bool PREV_HIDE;
        public Sprite MaskImage;
        public Vector3 POS;
        public Vector2 SIZE;
        public float PANEL_ALPHA;

        public bool ARROW_FLG;
        public float DURATION;

        public List<EINTERFACE> INTERFACEs = new List<EINTERFACE>();
        public Vector3 INTERFACE_ICON_SCALE;
        public InputActionReference BUTTON_ACTION;
        public Controller.ControllerObjectBase.ActionKeyName UTTON_ACTION_OVERRIDE;
    }
}
