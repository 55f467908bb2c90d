namespace CHAR
{
    public partial class CharaData
    {
        #region [ギミックで一時的に書き換えられる能力値]
        // BattleManager.BattleGimmickCheck writes the remembered value back into these when a
        // stat-changing gimmick runs out.
        public int MaxHp;
        public int MaxMp;
        public int Str;
        public int Tec;
        public int Agl;
        public int Int;
        public int Mnd;
        public int Luk;
        public int Cri;
        public int Cov;
        public int MCri;
        public int MCov;
        #endregion
    }
}
