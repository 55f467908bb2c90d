namespace DUNRANK
{
    /// <summary>
    /// What a rank gives; only the ID of its reward type is read.
    /// </summary>
    [System.Serializable]
    public class RewadTable
    {
        public int RANK;
        public RANK_REWARD_TYPE rANK_REWARD_TYPEl;
        public AMULET.EAMULETID eAMULETID;
        public MAGIC.EMAGICID eMAGICID;
        public GUILD.EGUILDID eGUILDID;
    }
}
