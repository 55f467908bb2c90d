using System.Collections.Generic;
using UnityEngine;

namespace CUT
{
    /// <summary>
    /// The timing button of an EVENT_TIMING step: its texts, gauge speed, place, and the sub cuts
    /// tied to each timing.
    /// </summary>
    [System.Serializable]
    public class TimingButtonData
    {
        public string TEXT_BUTTON_COMMENT;
        public string TEXT_MESSAGE;
        public Sprite ICON;

        public float GAGEWAIT;
        public float GAGESPEED;

        public BUTTONPOS EBUTTONPOS;
        public bool BUTTON_POS_FLG;
        public Vector3 BUTTONPOS;

        public List<EventTiming> TTIMINGs = new List<EventTiming>();
    }
}
