using UnityEngine;

namespace UNIQUE
{
    /// <summary>
    /// Where a unique item lies: quest, floor and room address.
    /// </summary>
    [System.Serializable]
    public class UniqueItemData
    {
        public QUEST.EQUESTID QuestID;
        public int Floor;
        public Vector2 Adrees;
    }
}
