using System.Collections.Generic;
using UnityEngine;

namespace MAPDATA
{
    /// <summary>
    /// Editable list of fixed dungeon maps, created from the Masters menu.
    /// </summary>
    [CreateAssetMenu(fileName = "MapData", menuName = "Masters/MapData")]
    public class MapDataMaster : ScriptableObject
    {
        public List<MapData> MapDatas = new List<MapData>();
    }
}
