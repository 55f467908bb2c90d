using System.Collections.Generic;

namespace QUEST
{
    /// <summary>
    /// A cut that may play in a room, with its weight and the cuts it requires.
    /// </summary>
    [System.Serializable]
    public class EventCut
    {
        public CUT.ECUTID eCUTID;
        public float prob;
        public CUT.ECUTID CLEARCUT;
        public List<CUT.ECUTID> CONDITIONs = new List<CUT.ECUTID>();
    }
}
