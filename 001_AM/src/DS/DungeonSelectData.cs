namespace DS
{
    /// <summary>
    /// The door shown for one dungeon floor type and the texts of its choice button.
    /// </summary>
    [System.Serializable]
    public class DungeonSelectData
    {
        public E_DUNGEON_FLOOR_TYPE ID;
        public CUTOBJ.EOBJID DOOR_OBJ;
        public COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY DOOR_TEXT;
        public COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY DOOR_DESC;
    }
}
