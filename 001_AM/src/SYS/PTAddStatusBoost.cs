/*
 * Serializable boost settings with an HP amount, a floor range and min/max amounts for cards and
 * abilities, exposed as public fields so Unity can edit them.
 */
using UnityEngine;

namespace SYS
{
    [System.Serializable]
    /// 近くのステータスを上げるパラメータ
    public class PTAddStatusBoost
    {
        public float HpBoost   = 0.1f; // HPのブースト量

        /// <summary>
        /// Upper end of the floor range; nothing here checks it against BoostFloorMin.
        /// </summary>
        public int BoostFloorMax  = 30; // ブーストの最大階数
        public int BoostFloorMin  = 1; // ブーストの最小階数


        /// カードの入手量MIN
        [Header("カードの入手量MIN")]
        public int BoostCardMin  = 1;// ブーストの量
        /// カードの入手量MAX
        [Header("カードの入手量MIN")]
        public int BoostCardMax  = 4;// ブーストの量

        /// アビリティの入手量MIN
        [Header("アビリティの入手量MAX")]
        public int BoostAbilityMin = 1; // ブーストの量
        /// アビリティの入手量MAX
        [Header("アビリティの入手量MIN")]
        public int BoostAbilityMax = 4; // ブーストの量
    }
}
