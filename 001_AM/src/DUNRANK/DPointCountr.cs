namespace DUNRANK
{
    /// <summary>
    /// Running count of one dungeon point kind, with the points each count is worth.
    /// </summary>
    [System.Serializable]
    public class DPointCountr
    {
        public EGUNGEONPOINTID ID;
        public int Num;
        public int POINT;
        public bool DO_NOT_COUNT_FAILUER_FLG;
    }
}
