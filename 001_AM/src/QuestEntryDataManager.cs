using QUEST;

/// <summary>
/// Each quest's entry settings (difficulty, talk skip, the maps and bosses drawn per floor), kept
/// in the save data, one per quest.
/// </summary>
public class QuestEntryDataManager : SingletonMonoBehaviour<QuestEntryDataManager>
{
    /// <summary>
    /// The entry of the quest, or null when the quest has none yet.
    /// </summary>
    public QuestEntryData GetQuestEntryData(EQUESTID eQUESTID)
    {
        return SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().questEntryDatas.Find(q => q.ID == eQUESTID);
    }

    /// <summary>
    /// Stores the entry in place of the quest's previous one.
    /// </summary>
    public void SetQuestEntryData(QuestEntryData questEntryData)
    {
        var entries = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().questEntryDatas;
        int index = entries.FindIndex(q => q.ID == questEntryData.ID);
        if (index != -1)
        {
            entries[index] = questEntryData;
        }
        else
        {
            entries.Add(questEntryData);
        }
    }
}
