namespace QUEST
{
    /// <summary>
    /// One condition for a quest to be open.
    /// </summary>
    [System.Serializable]
    public class QuestCondition
    {
        public ECONDITIONTYPE eCONDITIONTYPE;
        public int value;
        public CUT.ECUTID COMPeCUTID;
        public EQUESTID COMPeQUESTID;
    }
}
