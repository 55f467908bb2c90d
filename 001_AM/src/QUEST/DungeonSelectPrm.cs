using System.Collections.Generic;

namespace QUEST
{
    /// <summary>
    /// For one floor type: the maps it may change into and the chances of the next floor's type.
    /// </summary>
    [System.Serializable]
    public class DungeonSelectPrm
    {
        public DS.E_DUNGEON_FLOOR_TYPE CURRENT_FLOOR_TYPE;
        public List<MAPDATA.MAPID> CHANGE_MAP_IDs = new List<MAPDATA.MAPID>();
        public List<NextFloorProb> NEXT_FLOOR_PROBs = new List<NextFloorProb>();
    }
}
