namespace CUT
{
    /// <summary>
    /// A sub cut and its chance (0 to 1) of being the one played.
    /// </summary>
    [System.Serializable]
    public class SubCutProb
    {
        public ECUTID SUBCUTID;
        public float PROB;
    }
}
