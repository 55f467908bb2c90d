namespace QUEST
{
    /// <summary>
    /// A spell and the lot whose probability is added to its weight.
    /// </summary>
    [System.Serializable]
    public class MagicLot
    {
        public MAGIC.EMAGICID MAGICID;
        public ELOT eLOT;
        public float PROB;
    }
}
