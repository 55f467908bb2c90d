/*
 * Editable data for one buff or debuff: its id and text, duration and stacking flags, icons,
 * category, value type, and the settings that apply only to some types (stun, card lock, gimmick,
 * reflect). The private IsEnable_ predicates each read vALUTYPE or CATEGORY and return whether one
 * of those field groups applies to the current entry.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BU
{
    /// <summary>
    /// BuffDebuff種別の違うもの ステータスの強化弱体化
    /// </summary>
    [System.Serializable]
    public class BuffDebuff
    {
        public EBUFFDEBUFFID ID;
        public string NAME;
        public string DESCRIPTION;
        public EENDTYPE ENDTYPE;  //効果時間タイプ
        public bool NODUPLICATIONFLG;  //効果重複なしフラグ
        public bool NO_DUPLICATION_TURNUPDATE;  //効果重複時 ターン更新不可
        public Sprite BaseICON;  //デバフアイコン?
        public Sprite SubICON;  //デバフ強度アイコン
        public EBUFFCATEGORY CATEGORY;  //効果種別 
        public EVALUTYPE_BUFFDEBUFF vALUTYPE;  //効果値 
        public int TURN;  //効果発揮ターン（常時はマスター参照）

        public MAGIC.EMAGICID EXATTACK_ID;
        

        [Header("BLOCK貫通フラグ(防御値の影響を受けない)")]
        public bool BLOCK_PENETRATION_FLG;

        [Header("デバフ発生確率")]
        [Range(0, 1)] public float PROB;  //デバフ発生確率

        [Header("効果のパーセンテージ")]
        public float VALUE;  //効果のパーセンテージ
        [Header("ターン経過上昇倍率")]
        public int VALUE_GAIN;  //効果ターン経過で変動する数値

        [Header("効果のパーセンテージ")]
        public StunValue STUN_VALUE;

        [Header("カードをロックするタイプ")]
        public MAGIC.EMAGICTYPE LOCK_TYPE;

        [Header("バトルギミック")] public GIMMICK.BattleGimmickCondition battleGimmick;

        public float EFFECT_WAIT = 0.5f;  //効果音が鳴ってから　HPが減るまでの間隔
        [Header("ターン経過時に効果（毒など）が発揮される場合に再生されるエフェクト。常時発動型ATKUPなどでは再生されない")]
        public GameObject EFFECT;  //ターン経過時に効果（毒など）が発揮された際に出るエフェクト 常時発動型(継続バフ)は設定しない！ ATKUPなどは再生されない
        public AudioClip SE;

        //------反射技------
        [Header("反射時のエフェクト")]
        public GameObject EFFECT_REFLECT;  

        [Header("反射時の効果音")]
        public AUDIO.ESE SE_REFLECT;

        [Header("解除不可フラグ")] 
        public bool CAN_NOT_CANCELED_FLG;

        [Header("ターン表記非表示")] 
        public bool PERMANENCE_FLG;
        
        // -----反射技-----

        private bool IsEnable_VALLUE()
        {

            // IsEnable_VALLUE and IsEnable_VALLUE_STUN are exact complements. With STUN_PROB only
            // the stun group applies, and with every other value type only the VALUE group
            // applies.
            if(vALUTYPE == EVALUTYPE_BUFFDEBUFF.STUN_PROB)
            {
                return false;
            } else
            {
                return true;
            }
        }

        private bool IsEnable_VALLUE_STUN()
        {
            if(vALUTYPE == EVALUTYPE_BUFFDEBUFF.STUN_PROB)
            {
                return true;

            } else
            {
                return false;
            }
        }

        private bool IsEnable_DEBUFF_PROB()
        {
            // PROB is tied to the DEBUFF category. BUFF or any other category returns false.
            if (CATEGORY == EBUFFCATEGORY.DEBUFF)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsEnable_SP_ATTACK()
        {
            // Two value types share this group: either SP_ATTACK_CHARGE or SP_COUNTERATTACK
            // returns true.
            if (vALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE ||
                vALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsEnable_DMG()
        {
            // This predicate and IsEnable_LOCK_TYPE each match exactly one value type:
            // DAMAGE_OVER_TIME here, CARD_TYPE_LOCK below.
            if(vALUTYPE == EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME)
            {
                return true;

            } else
            {
                return false;
            }
        }
        
        private bool IsEnable_LOCK_TYPE()
        {
            if(vALUTYPE == EVALUTYPE_BUFFDEBUFF.CARD_TYPE_LOCK)
            {
                return true;

            } else
            {
                return false;
            }
        }
    }

    [System.Serializable]
    public class StunValue
    {
        [Header("タイプ別スタン NONEで確率だけ")] public MAGIC.EMAGICTYPE eMAGICTYPE;  //タイプ別スタン NONEで確率だけ
    }

    [System.Serializable]  //他のファイルで参照しているため、ファイル分割はせずこのままにする Masterでのみ使用
    public class BuffDebuffIndividualData
    {
        public EBUFFDEBUFFID EBUFFDEBUFFID;
        /// <summary>
        /// VALUE and TURN both default to -1 rather than 0, so an entry left unset can be told
        /// apart from an explicit zero.
        /// </summary>
        public float VALUE = -1;
        public int TURN = -1;
    }
}
