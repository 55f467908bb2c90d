using System.Collections.Generic;
using UnityEngine;

namespace ABILITY
{
    /// <summary>
    /// Editable list of abilities, created from the Masters menu.
    /// </summary>
    [CreateAssetMenu(fileName = "Ability", menuName = "Masters/Ability")]
    public class AbilityMaster : ScriptableObject
    {
        public List<Ability> ABILITIES = new List<Ability>();
    }
}
