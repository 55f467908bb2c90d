using System.Collections.Generic;
using UnityEngine;

namespace LANTAN
{
    /// <summary>
    /// Editable list of lantern abilities, created from the Masters menu.
    /// </summary>
    [CreateAssetMenu(fileName = "LantanAbility", menuName = "Masters/LantanAbility")]
    public class LantanAbilityMaster : ScriptableObject
    {
        public List<LantanAbility> LantanAbilities = new List<LantanAbility>();
    }
}
