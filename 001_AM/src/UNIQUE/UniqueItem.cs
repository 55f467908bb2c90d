namespace UNIQUE
{
    /// <summary>
    /// A unique item: the amulet it gives and where it lies.
    /// </summary>
    [System.Serializable]
    public class UniqueItem
    {
        public EUNIQUITEMID ID;
        public AMULET.EAMULETID eAMULETID;
        public UniqueItemData UniqueItemData = new UniqueItemData();
    }
}
