using UnityEngine;

namespace TE
{
    /// <summary>
    /// An effect shown on a terrain, at POS on the terrain panel.
    /// </summary>
    [System.Serializable]
    public class TerrainViewFx
    {
        public CUTFX.EFXID EFXID;
        public Vector3 POS;
    }
}
