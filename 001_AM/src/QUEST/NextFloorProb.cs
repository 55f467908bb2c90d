namespace QUEST
{
    /// <summary>
    /// Weight of one next floor type.
    /// </summary>
    [System.Serializable]
    public class NextFloorProb
    {
        public DS.E_DUNGEON_FLOOR_TYPE e_DUNGEON_TYPE;
        public float PROBABILITY;

        public NextFloorProb()
        {
        }

        /// <summary>
        /// Copies the entry, so the copy's weight can change without touching the master.
        /// </summary>
        public NextFloorProb(NextFloorProb source)
        {
            e_DUNGEON_TYPE = source.e_DUNGEON_TYPE;
            PROBABILITY = source.PROBABILITY;
        }
    }
}
