namespace GUILD
{
    /// <summary>
    /// Guild background cut played once the story has reached CLEARCUT.
    /// </summary>
    [System.Serializable]
    public class GuildCut
    {
        public CUT.ECUTID CLEARCUT;
        public CUT.ECUTID PLAYCUT;
    }
}
