using System.Collections.Generic;

namespace CUT
{
    /// <summary>
    /// One cut scene: its steps and how it may play.
    /// </summary>
    [System.Serializable]
    public class CutScene
    {
        public ECUTID ID;
        public string NAME;
        public ECUTID CHAINCID;
        public EADDRES eADDRES;
        public bool ONCE;
        public bool CINEMATIC;
        public bool SKIP_OK;
        public bool TALKZOOM;

        /// <summary>
        /// A bad event for the party; some amulets keep such cuts from being drawn.
        /// </summary>
        public bool NEGATIVE;

        /// <summary>
        /// The cut is drawn only while at least one item is held.
        /// </summary>
        public bool ITEM_CHECK;

        /// <summary>
        /// The cut is drawn only while at least one lacrima is held.
        /// </summary>
        public bool LACRIMA_CHECK;

        /// <summary>
        /// The cut plays only when this character is in the party; CH_None means anyone.
        /// </summary>
        public CHAR.ECHARAID ONLY_CHARID;

        /// <summary>
        /// The cut does not play when this character is in the party; CH_None means no one.
        /// </summary>
        public CHAR.ECHARAID OUT_CHARID;

        public List<Behavior> BEHAVIORs = new List<Behavior>();
    }
}
