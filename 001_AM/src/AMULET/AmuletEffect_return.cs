namespace AMULET
{
    /// <summary>
    /// A number about to be granted, and the timing whose amulet effects may change it.
    /// </summary>
    public class AmuletEffect_return
    {
        public EEFFECT_TIMING eFFECTTIMING;
        public int GetNum;
    }
}
