using System.Collections.Generic;
using UnityEngine;

namespace UNIQUE
{
    /// <summary>
    /// Editable list of unique items, created from the Masters menu.
    /// </summary>
    [CreateAssetMenu(fileName = "UniqueItem", menuName = "Masters/UniqueItem")]
    public class UniqueItemMaster : ScriptableObject
    {
        public List<UniqueItem> UniquItems = new List<UniqueItem>();
    }
}
