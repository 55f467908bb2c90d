using UnityEngine;

namespace SYS
{
    ///ショップパラメーター
    [System.Serializable]
    public class ShopPrm
    {
        /// アミュレットの値段に対する補正
        [Header("アミュレットの値段に対する補正")]
        public int AMULET_PRICE_CORRECTION_FACTOR  = 5;// 補正値
    }
}
