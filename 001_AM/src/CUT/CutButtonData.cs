using System.Collections.Generic;
using COMDATA;
using UnityEngine;

namespace CUT
{
    /// <summary>
    /// A choice button of a cut: its texts, cost, place, and the sub cuts it may lead to.
    /// </summary>
    [System.Serializable]
    public class CutButtonData
    {
        public ESYSTEM_TEXT_LOCALIZATION_KEY TEXT_BUTTON_COMMENT;
        public ESYSTEM_TEXT_LOCALIZATION_KEY TEXT_MESSAGE;
        public Sprite ICON;

        public ECOST ECOST;
        public int COST_VALUE;

        public BUTTONPOS EBUTTONPOS;
        public bool BUTTON_POS_FLG;
        public Vector3 BUTTONPOS;

        /// <summary>
        /// Chance of the button being drawn; 1 keeps it out of the draw and always shows it.
        /// </summary>
        public float PROB;
        public bool PROBT_EXT_FLG;
        public List<SubCutProb> SUBCUTPROBs = new List<SubCutProb>();

        public float PIUPBDUI_OFF_DURATION;
    }
}
