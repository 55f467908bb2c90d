using UnityEngine;

namespace TE
{
    /// <summary>
    /// A terrain effect or object placed in the current battle.
    /// </summary>
    public class TerrainEffectData
    {
        public GameObject Obj;
    }
}
