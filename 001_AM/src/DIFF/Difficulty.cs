using System.Collections.Generic;

namespace DIFF
{
    /// <summary>
    /// One difficulty of the difficulty master: its stars, the enemy and party adjustments it
    /// makes, and the cuts tied to it.
    /// </summary>
    [System.Serializable]
    public class Difficulty
    {
        public EDEFFID ID;
        public int StarNum;

        /// <summary>
        /// Rate added to enemy HP: 0.2 gives +20%.
        /// </summary>
        public float EnemyHP;
        public int EnemyATK;
        public int EnemyDEF;
        public int EnemyBUFF;
        public int EnemyDEBUFF;

        public int ItemBag;
        public int Lantern;

        /// <summary>
        /// Share of HP healed at rest: 0.3 is 30%.
        /// </summary>
        public float Rest;

        /// <summary>
        /// Rate added to the result points: 0.1 gives +10%.
        /// </summary>
        public float ResuluBonus;

        public List<Singular> Singular = new List<Singular>();
        public float SingularRate;

        public List<CUT.ECUTID> CLEAR_CUTs = new List<CUT.ECUTID>();
        public CUT.ECUTID RESULT_CLEAR_CUT;
    }
}
