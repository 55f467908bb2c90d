namespace QUEST
{
    /// <summary>
    /// A rarity and the lot whose probability weighs it.
    /// </summary>
    [System.Serializable]
    public class RarityLot
    {
        public MAGIC.ERARITY RARITY;
        public ELOT eLOT;
    }
}
