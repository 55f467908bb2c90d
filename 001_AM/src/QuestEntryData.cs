/*
 * Serializable per-quest settings: the quest ID, its floor list, a talk-skip flag and a difficulty
 * ID. Clone uses MemberwiseClone, so a copy shares the same floorDatas list with its source.
 */
using QUEST;
using System.Collections.Generic;
using System;

[Serializable]
public class QuestEntryData
{
    public EQUESTID ID;
    public List<FloorData> floorDatas = new List<FloorData>();
    public bool TalkSkip = false;
    public DIFF.EDEFFID eDEFFID;

    public QuestEntryData Clone()
    {
        QuestEntryData reNewData = (QuestEntryData)this.MemberwiseClone();

        return reNewData;
    }
}
