using UnityEngine;

namespace TE
{
    /// <summary>
    /// An object shown on a terrain, at POS on the terrain panel.
    /// </summary>
    [System.Serializable]
    public class TerrainViewObj
    {
        public CUTOBJ.EOBJID EOBJID;
        public Vector3 POS;
    }
}
