using System.Collections.Generic;

namespace MAPDATA
{
    /// <summary>
    /// A fixed dungeon map: the rooms of one floor layout.
    /// </summary>
    [System.Serializable]
    public class MapData
    {
        public MAPID ID;
        public List<RoomData> roomDatas = new List<RoomData>();
    }
}
