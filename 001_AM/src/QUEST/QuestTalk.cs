using System.Collections.Generic;

namespace QUEST
{
    /// <summary>
    /// A talk cut that may play in the labyrinth once every cut in CONDITIONs is cleared.
    /// room_prob_min and room_prob_max are written while drawing.
    /// </summary>
    [System.Serializable]
    public class QuestTalk
    {
        public CUT.ECUTID eCUTID;
        public int PROB;
        public List<CUT.ECUTID> CONDITIONs = new List<CUT.ECUTID>();
        public int room_prob_min;
        public int room_prob_max;
    }
}
