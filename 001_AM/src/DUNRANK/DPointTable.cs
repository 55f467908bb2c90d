namespace DUNRANK
{
    /// <summary>
    /// Points given per count of one dungeon point kind.
    /// </summary>
    [System.Serializable]
    public class DPointTable
    {
        public EGUNGEONPOINTID ID;
        public int POINT;
        public bool DO_NOT_COUNT_FAILUER_FLG;

        /// <summary>
        /// A new counter at zero for the given table entry.
        /// </summary>
        public DPointCountr DCounterInit(DPointTable dPointTable)
        {
            DPointCountr dPointCountr = new DPointCountr();
            dPointCountr.ID = dPointTable.ID;
            dPointCountr.Num = 0;
            dPointCountr.POINT = dPointTable.POINT;
            dPointCountr.DO_NOT_COUNT_FAILUER_FLG = dPointTable.DO_NOT_COUNT_FAILUER_FLG;
            return dPointCountr;
        }
    }
}
