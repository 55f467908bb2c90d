namespace DIFF
{
    /// <summary>
    /// One spell penalty and its chance; POWER also uses the value range.
    /// </summary>
    [System.Serializable]
    public class Singular
    {
        public MAGIC.ESINGULAR eSINGULAR;
        public float Prob;
        public int MaxExValue;
        public int MinExValue;
    }
}
