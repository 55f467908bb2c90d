using System.Collections.Generic;
using UnityEngine;

namespace TE
{
    /// <summary>
    /// Editable list of battle terrains, created from the Masters menu.
    /// </summary>
    [CreateAssetMenu(fileName = "TerrainEffect", menuName = "Masters/TerrainEffect")]
    public class TerrainEffectMaster : ScriptableObject
    {
        public List<TerrainEffect> TEs = new List<TerrainEffect>();
    }
}
