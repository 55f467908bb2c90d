namespace CUT
{
    /// <summary>
    /// The dungeon tutorial step a TUTORIAL_DUNGEON step plays.
    /// </summary>
    [System.Serializable]
    public class Tutorial_DUGEON
    {
        public ETUTORIALSTEP STEP_ID;
    }
}
