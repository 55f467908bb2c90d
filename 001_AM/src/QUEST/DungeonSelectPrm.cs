using System.Collections.Generic;

namespace QUEST
{
    /// <summary>
    /// For one floor type: the maps it may change into, the chances of the next floor's type, and
    /// the room and terrain changes made on its floors.
    /// </summary>
    [System.Serializable]
    public class DungeonSelectPrm
    {
        public DS.E_DUNGEON_FLOOR_TYPE CURRENT_FLOOR_TYPE;
        public List<MAPDATA.MAPID> CHANGE_MAP_IDs = new List<MAPDATA.MAPID>();
        public List<NextFloorProb> NEXT_FLOOR_PROBs = new List<NextFloorProb>();

        /// <summary>
        /// Runs the quest type's own room lottery before FLOOR_ROOM_CHANGE_PRMS.
        /// </summary>
        public bool ENABLE_ORIGINAL_ROOM_CHANGE;
        public List<FloorRoomChangePrm> FLOOR_ROOM_CHANGE_PRMS = new List<FloorRoomChangePrm>();
        public List<TerrainRoomChangePrm> TERRAIN_ROOM_CHANGE_PRMS = new List<TerrainRoomChangePrm>();
    }

    /// <summary>
    /// Turns NUM rooms of BASETYPE into CHANGE_TYPE; NUM -1 turns them all.
    /// </summary>
    [System.Serializable]
    public class FloorRoomChangePrm
    {
        public EV.EROOMTYPE BASETYPE;
        public EV.EROOMTYPE CHANGE_TYPE;
        public int NUM;
    }

    /// <summary>
    /// Gives NUM rooms of BASETYPE the terrain e_TERRAIN_ID; NUM -1 gives it to them all.
    /// </summary>
    [System.Serializable]
    public class TerrainRoomChangePrm
    {
        public EV.EROOMTYPE BASETYPE;
        public TE.E_TERRAIN_ID e_TERRAIN_ID;
        public int NUM;
    }
}
