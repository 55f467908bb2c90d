/*
 * Serializable data for one gimmick's cancel condition (type, flag, value, element list) that can
 * make a shallow copy of itself.
 */
using COMDATA;
using GIMMICK;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace GIMMICK
{
    [System.Serializable]
    public class BattleGimmickCondition
    {
        public EGIMICKID eGIMICKID;

        [Header("解除条件")]
        public ESPATTACK_CANCELE_TYPE eSPATTACK_CANCELE_TYPE;
        [Header("解除条件の数値に使用")]
        public bool INVALID;
        [Header("解除条件の数値に使用")]
        public int VALUE;
        [Header("解除条件の魔法の種類")]
        public List<EELEMENT> eELEMENTs;
        /// <summary>
        /// Hidden in the Inspector, but still serialized because it is public.
        /// </summary>
        [HideInInspector]
        public int TMP_VALUE;

        bool IsEnable_ELEMENT()
        {
            if(this.eSPATTACK_CANCELE_TYPE == ESPATTACK_CANCELE_TYPE.ELEMENT)
            {
                return true;
            }
            return false;
        }

        public BattleGimmickCondition Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the original's eELEMENTs list, and
            // changes through either affect both.
            var clone = (BattleGimmickCondition)this.MemberwiseClone();
            return clone;
        }
    }
}
