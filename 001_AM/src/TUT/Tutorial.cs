namespace TUT
{
    /// <summary>
    /// One help entry, shown once CLEARCUTID is cleared. SortKey is derived from CLEARCUTID.
    /// </summary>
    [System.Serializable]
    public class Tutorial
    {
        public TUTORIALID ID;
        public CUT.ECUTID CLEARCUTID;
        public int SortKey;
    }
}
