namespace CUT
{
    /// <summary>
    /// The battle tutorial step a TUTORIAL_BATTLE step plays.
    /// </summary>
    [System.Serializable]
    public class Tutorial_BATTLE
    {
        public ETUTORIALSTEP STEP_ID;
    }
}
