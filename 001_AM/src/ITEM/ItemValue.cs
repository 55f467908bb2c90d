namespace ITEM
{
    /// <summary>
    /// An item's category and amounts. VALUE is an amount when FIXED_VALUE_FLG is set and a
    /// fraction of the maximum otherwise.
    /// </summary>
    [System.Serializable]
    public class ItemValue
    {
        public EITEM_CATEGORY EITEM_CATEGORY;
        public bool FIXED_VALUE_FLG;
        public float VALUE;
        public float VALUE_SUB;
    }
}
