namespace QUEST
{
    /// <summary>
    /// First cut played on a floor when the given character leads the party.
    /// </summary>
    [System.Serializable]
    public class QuestNextEventChara
    {
        public CHAR.ECHARAID eCHARAID;
        public CUT.ECUTID FIRSTCUTID;
    }
}
