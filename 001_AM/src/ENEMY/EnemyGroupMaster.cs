using System.Collections.Generic;
using UnityEngine;

namespace ENEMY
{
    /// <summary>
    /// Editable list of named enemy groups, created from the Masters menu.
    /// </summary>
    [CreateAssetMenu(fileName = "EnemyGroup", menuName = "Masters/EnemyGroup")]
    public class EnemyGroupMaster : ScriptableObject
    {
        public List<EnemyGroupSet> EnemyGroupSets = new List<EnemyGroupSet>();
    }
}
