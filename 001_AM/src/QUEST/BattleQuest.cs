namespace QUEST
{
    /// <summary>
    /// The battle a battle quest plays at one difficulty.
    /// </summary>
    [System.Serializable]
    public class BattleQuest
    {
        public DIFF.EDEFFID eDEFFID;
        public CUT.ECUTID eCUTID_FIRST;
        public CUT.ECUTID eCUTID;
        public EnemyGroupData DirectEnemy = new EnemyGroupData();
        public bool BattleWaveCountFlg;
    }
}
