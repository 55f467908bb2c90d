namespace QUEST
{
    /// <summary>
    /// Quest data kept in the save.
    /// </summary>
    [System.Serializable]
    public class QuestData
    {
    }
}
