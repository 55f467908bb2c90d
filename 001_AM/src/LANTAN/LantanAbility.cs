namespace LANTAN
{
    /// <summary>
    /// A lantern ability: the magic it casts, on which side, and the wait after it.
    /// </summary>
    [System.Serializable]
    public class LantanAbility
    {
        public ELANTANABILITYID ID;
        public MAGIC.Magic AbilityMagic;
        public COMDATA.ECHARATYPE TARGET;
        public float EffectWait;
    }
}
