using System.Collections.Generic;
using UnityEngine;

namespace QUEST
{
    /// <summary>
    /// Editable list of quests, created from the Masters menu.
    /// </summary>
    [CreateAssetMenu(fileName = "Quest", menuName = "Masters/Quest")]
    public class QuestMaster : ScriptableObject
    {
        public List<Quest> Quests = new List<Quest>();
    }
}
