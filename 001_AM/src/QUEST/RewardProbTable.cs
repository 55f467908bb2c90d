namespace QUEST
{
    /// <summary>
    /// Chance (0 to 1) that a chest holds a reward of the given type.
    /// </summary>
    [System.Serializable]
    public class RewardProbTable
    {
        public EREWARDTYPE eREWARDTYPE;
        public float PROB;
    }
}
