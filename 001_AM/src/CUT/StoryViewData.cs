namespace CUT
{
    /// <summary>
    /// Story text of a STORY step and how it is shown.
    /// </summary>
    [System.Serializable]
    public class StoryViewData
    {
        public ECUTTALK eCUTTALK;
        public float StoryFontSize;
        public float StoryFadeDuration;
    }
}
