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
