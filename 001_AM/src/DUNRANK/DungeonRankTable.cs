namespace DUNRANK
{
    /// <summary>
    /// Cost of reaching one rank.
    /// </summary>
    [System.Serializable]
    public class DungeonRankTable
    {
        public int RANK;
        public int DCost;
    }
}
