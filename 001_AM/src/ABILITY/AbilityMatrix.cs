namespace ABILITY
{
    /// <summary>
    /// The ability placed in one cell of a character's ability matrix.
    /// </summary>
    [System.Serializable]
    public class AbilityMatrix
    {
        public int MATRIX_ID;
        public EABILITID ID;
    }
}
