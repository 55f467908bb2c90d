namespace CUT
{
    /// <summary>
    /// A talk line of a TUTORIAL_TALK step.
    /// </summary>
    [System.Serializable]
    public class Tutorial_Talk
    {
        public ECUTTALK eCUTTALK;
        public CHAR.ECHARAID CHARAID;
        public CINEMA.CINEMA_FACETYPE FACETYPE;
        public float FUKIDASHI_DURATION;
        public bool FUKIDASHI_FLIP;
        public bool PANEL_FLG;
        public bool TALK_BG;
        public bool SHORTCUT_CLEAR;
    }
}
