namespace ENEMY
{
    /// <summary>
    /// An enemy group called up by its ID, for reinforcements and debugging.
    /// </summary>
    [System.Serializable]
    public class EnemyGroupSet
    {
        public EENEMYGROUPID ID;
        public string NAME;
        public EnemyGroupData ENEMYGROUPDATA = new EnemyGroupData();
    }
}
