/*
 * Nested helpers for BattleActionManager: two enums, a pass that applies one buff or debuff entry
 * to a target, predicate holders that match master records by ID, and a one-shot enumerator that
 * runs the owner's buff and debuff effects for a given end type. ApplyDebuff and ApplyBuff each
 * work out a turn bonus and a value modifier from the owner's ex-magic singular trait. Each then
 * places the pop text, adding an enemy-specific shift, calls owner.SetBuffDebuff, and advances the
 * shared locals.buf_text_posy_offset so that successive calls stack their text. The enumerator
 * gathers the character's entries with a matching end type, applies each through TurnDebuffEffect,
 * and handles a death they leave behind. Two plain data classes carry pop-text data and an
 * ability-display pairing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using COMDATA;
using DG.Tweening;
using MAGIC;
using UnityEngine;
using Cysharp.Threading.Tasks;

namespace AM
{
    /// <summary>
    /// BattleActionManagerにあるオブジェクト、関数、列挙などです。
    /// </summary>
    public partial class BattleActionManager : MonoBehaviour
    {
        /// <summary>
        /// Trail kind; NONE is the first member, so it is the value (0) of an unassigned field of
        /// this type.
        /// </summary>
        public enum ETRAIL
        {
            NONE,
            PLAYER,
            ENEMY,
            BOSS
        }

        #region Turn  Battle Action

        /// <summary>
        /// Timing stage for a battle-action effect; NONE, being first, is the default value.
        /// </summary>
        public enum EBAFXTIMING
        {
            NONE,
            RELOAD,
            ACTION,
            CHAIN,
            UNISON,
        };
        #endregion

        private sealed partial class BuffDebuffPass
        {
            /// <summary>
            /// Applies one debuff entry bf to locals.targetGameObject through owner.SetBuffDebuff.
            /// It reads the owner's slot data, current magic and attack damage and the target's
            /// character data, rewrites bf.VALUE for damage-over-time types, and advances
            /// locals.buf_text_posy_offset, so repeated calls stack their pop text.
            /// </summary>
            internal void ApplyDebuff(BU.BuffDebuffIndividualData bf)
            {
                #region Abi Effect Plus

                // The turn count is copied to a local so the singular bonus below affects only
                // this call and leaves the pass's field unchanged.
                var abiturnDEBUFF = this.abiturnDEBUFF;
                // Stays 0 unless the DEBUFF_VALUE trait picks a modifier below; SetBuffDebuff
                // receives 0 in every other case.
                var fBASE_DIV_RELOAD = 0f;

                // Master record whose ID equals bf.EBUFFDEBUFFID; its vALUTYPE drives every
                // type-based branch below.
                BU.BuffDebuff target_data = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find((BU.BuffDebuff b) => b.ID == bf.EBUFFDEBUFFID);

                // Singular bonuses apply only when the owner has slot data; without it, both the
                // turn count and the modifier keep their base values.
                if (locals.owner._magicSlotData != null)
                {
                    switch (locals.owner._magicSlotData.ExMagic.eSINGULAR)
                    {
                        case MAGIC.ESINGULAR.DEBUFF_TURN:
                            {
                                // The turn bonus is a fixed master constant plus a part that
                                // CalcCostSingular derives from the current magic's MP cost.
                                abiturnDEBUFF += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.DEBUFF_TURN, locals.owner._currentMagic.MPCOST);
                            }
                            break;
                        case MAGIC.ESINGULAR.DEBUFF_VALUE:
                            {
                                // The modifier depends on the debuff's value type: stat types and
                                // DAMAGE_RATE get a constant plus a cost-derived part, RELOAD_DOWN
                                // gets only a constant, and any unlisted type leaves 0.
                                switch (target_data.vALUTYPE)
                                {
                                    //闘魂（出力、攻撃バフ限定）//MAG_SINGULARG_BUFFDEBUFF_VALUE
                                    case BU.EVALUTYPE_BUFFDEBUFF.HP:
                                    case BU.EVALUTYPE_BUFFDEBUFF.ATK:
                                    case BU.EVALUTYPE_BUFFDEBUFF.DEF:
                                    case BU.EVALUTYPE_BUFFDEBUFF.BLOCK:

                                        fBASE_DIV_RELOAD = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.DEBUFF_VALUE, locals.owner._currentMagic.MPCOST);
                                        break;
                                    case BU.EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN:
                                        fBASE_DIV_RELOAD = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_R;
                                        break;
                                    case BU.EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                    case BU.EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                        // CHAINFX and CRITICALFX use the _F constant and the float
                                        // cost variant.
                                        fBASE_DIV_RELOAD = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_F + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.BUFF_VALUE, locals.owner._currentMagic.MPCOST);
                                        break;
                                    case BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE:
                                        // DAMAGE_RATE also passes its value type as an extra
                                        // argument to CalcCostSingular.
                                        fBASE_DIV_RELOAD = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_DAMAGE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.DEBUFF_VALUE, locals.owner._currentMagic.MPCOST, BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE);
                                        break;
                                    default:
                                        //デフォルトはスルー
                                        break;
                                }
                            }
                            break;
                    }
                }

                // Each of the six damage-over-time types gets its value recomputed from the
                // owner's attack damage before it is applied.
                if (target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN || target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_STARQUAKE
                    || target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_FREEZE || target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_GASH
                    || target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_WHIRLWIND || target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER)
                {
                    // One tenth of the attack damage, rounded up: for example, 123 gives 12.3,
                    // which becomes 13.
                    bf.VALUE = Mathf.CeilToInt(locals.owner._intAttackDamage * 0.1f);
                }
                #endregion

                #region Text Offset Adjust
                var buffdebuffOffset = new Vector3();
                // Vector3 is a struct, so this is a copy, and the enemy shift below does not touch
                // the magic's stored offset; the new Vector3() above is simply replaced.
                buffdebuffOffset = locals.owner._currentMagic.BUFF_DEBUFF_POP_TEXT_OFFSET;

                //Enemyは調整がいる
                if (locals.targetCharaData.eCHARATYPE == ECHARATYPE.ENEMY)
                {
                    // Half of the enemy's FX adjustment shifts both this text and, through the
                    // shared offset, every later text in the same pass; it is added again on each
                    // call.
                    locals.buf_text_posy_offset += locals.targetCharaData.enemyData.FXadjustY / 2;
                    buffdebuffOffset.x += locals.targetCharaData.enemyData.FXadjustX / 2;
                    buffdebuffOffset.y += locals.targetCharaData.enemyData.FXadjustY / 2;
                }
                #endregion

                #region For All Effect
                // The number of SetBuffDebuff calls depends on the branch. With slot data and
                // STATUS_EFFECT_DAMAGE_PLUS, a damage-over-time debuff is applied 3 times, or 6
                // for BD_THUNDER while IsELECCHARGE holds, and other types once. With slot data
                // and any other trait, an entry is applied once, or twice for BD_THUNDER while
                // charged.
                if (locals.owner._magicSlotData != null)
                {
                    if (locals.owner._magicSlotData.ExMagic.eSINGULAR == ESINGULAR.STATUS_EFFECT_DAMAGE_PLUS)
                    {
                        if (target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN || target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_STARQUAKE
                            || target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_FREEZE || target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_GASH
                            || target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_WHIRLWIND || target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                locals.owner.SetBuffDebuff(bf, locals.targetGameObject, locals.buf_text_posy_offset, buffdebuffOffset, abiturnDEBUFF, fBASE_DIV_RELOAD, calcDamage: locals.calcDamage);
                            }

                            if (bf.EBUFFDEBUFFID == BU.EBUFFDEBUFFID.BD_THUNDER && locals.owner.IsELECCHARGE())
                            {
                                for (int i = 0; i < 3; i++)
                                {
                                    locals.owner.SetBuffDebuff(bf, locals.targetGameObject, locals.buf_text_posy_offset, buffdebuffOffset, abiturnDEBUFF, fBASE_DIV_RELOAD, calcDamage: locals.calcDamage);
                                }
                            }
                        }
                        else
                        {
                            locals.owner.SetBuffDebuff(bf, locals.targetGameObject, locals.buf_text_posy_offset, buffdebuffOffset, abiturnDEBUFF, fBASE_DIV_RELOAD, calcDamage: locals.calcDamage);
                        }
                    }
                    else
                    {
                        locals.owner.SetBuffDebuff(bf, locals.targetGameObject, locals.buf_text_posy_offset, buffdebuffOffset, abiturnDEBUFF, fBASE_DIV_RELOAD, calcDamage: locals.calcDamage);

                        if (bf.EBUFFDEBUFFID == BU.EBUFFDEBUFFID.BD_THUNDER && locals.owner.IsELECCHARGE())
                        {
                            locals.owner.SetBuffDebuff(bf, locals.targetGameObject, locals.buf_text_posy_offset, buffdebuffOffset, abiturnDEBUFF, fBASE_DIV_RELOAD, calcDamage: locals.calcDamage);
                        }
                    }
                }
                else if (target_data.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.PSTUN)
                {
                    //スタンは、相手のステータスでスルーする

                    //相手がスタン耐性を持っている場合はスルー
                    if (!locals.targetCharaData.blockPrm.BlockValueFlg)
                    {
                        // Stun is applied only when the owner has no slot data and the target's
                        // BlockValueFlg is false; with slot data, stun goes through the branches
                        // above, where this check is not made.
                        locals.owner.SetBuffDebuff(bf, locals.targetGameObject, locals.buf_text_posy_offset, buffdebuffOffset, abiturnDEBUFF, fBASE_DIV_RELOAD, calcDamage: locals.calcDamage);
                    }
                }
                else
                {
                    // Without slot data, every type other than stun is applied exactly once.
                    locals.owner.SetBuffDebuff(bf, locals.targetGameObject, locals.buf_text_posy_offset, buffdebuffOffset, abiturnDEBUFF, fBASE_DIV_RELOAD, calcDamage: locals.calcDamage);
                }
                #endregion


                // Advances the shared Y offset so that the next entry's pop text is placed further
                // along Y.
                locals.buf_text_posy_offset += locals.owner._battleActionManagerVariable.PopTextAjustYNext;
            }

            /// <summary>
            /// Applies one buff entry bf to the target. Unlike ApplyDebuff, it has no stun check,
            /// no damage-over-time rewrite and no repeated application: SetBuffDebuff is called
            /// once, without calcDamage.
            /// </summary>
            internal void ApplyBuff(BU.BuffDebuffIndividualData bf)
            {
                // The buff turn count also includes _focusTurn. As in ApplyDebuff, the bonus goes
                // on a local copy.
                var abiturnBUFF = this.abiturnBUFF + locals.owner._focusTurn;
                var fBASE_DIV_RELOAD = 0f;

                if (locals.owner._magicSlotData != null)
                {
                    switch (locals.owner._magicSlotData.ExMagic.eSINGULAR)
                    {
                        case ESINGULAR.BUFF_TURN:
                            // notCostAdjust limits the bonus to the master constant. For example,
                            // with this.abiturnBUFF 2, _focusTurn 1 and a constant of 1, the buff
                            // gets 4 turns.
                            if (locals.notCostAdjust)
                            {
                                abiturnBUFF += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN;
                            }
                            else
                            {
                                // With cost adjustment on, BD_ATTACK_D_S gets no turn bonus at
                                // all, although it still gets the constant when notCostAdjust is
                                // set.
                                if (bf.EBUFFDEBUFFID != BU.EBUFFDEBUFFID.BD_ATTACK_D_S)
                                {
                                    abiturnBUFF += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.BUFF_TURN, locals.owner._currentMagic.MPCOST);
                                }
                            }
                            break;
                        case ESINGULAR.BUFF_VALUE:
                            {
                                // The master lookup happens only for BUFF_VALUE, the one case here
                                // that needs the value type.
                                BU.BuffDebuff target_data = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find((BU.BuffDebuff b) => b.ID == bf.EBUFFDEBUFFID);
                                switch (target_data.vALUTYPE)
                                {
                                    case BU.EVALUTYPE_BUFFDEBUFF.HP:
                                    case BU.EVALUTYPE_BUFFDEBUFF.ATK:
                                    case BU.EVALUTYPE_BUFFDEBUFF.DEF:
                                    case BU.EVALUTYPE_BUFFDEBUFF.BLOCK:
                                        // BD_ATTACK_D_S is excluded here as well, so its modifier
                                        // stays 0.
                                        if (target_data.ID != BU.EBUFFDEBUFFID.BD_ATTACK_D_S)
                                        {
                                            fBASE_DIV_RELOAD = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(ESINGULAR.BUFF_VALUE, locals.owner._currentMagic.MPCOST);
                                        }
                                        break;
                                    case BU.EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN:
                                        fBASE_DIV_RELOAD = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_R;
                                        break;
                                    case BU.EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                    case BU.EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                        fBASE_DIV_RELOAD = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_F + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.BUFF_VALUE, locals.owner._currentMagic.MPCOST);
                                        break;
                                    case BU.EVALUTYPE_BUFFDEBUFF.CRITICAL:
                                    case BU.EVALUTYPE_BUFFDEBUFF.DODGE:
                                        // CRITICAL and DODGE use the probability constant plus the
                                        // float cost variant, keyed on ESINGULAR.CRITICAL.
                                        fBASE_DIV_RELOAD = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_PROB + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(ESINGULAR.CRITICAL, locals.owner._currentMagic.MPCOST);
                                        break;
                                    default:
                                        //デフォルトはスルー
                                        break;
                                }
                            }
                            break;

                        default:
                            //デフォルトはスルー
                            break;
                    }
                }

                var buffdebuffOffset = new Vector3();
                // Same enemy pop-text shift as in ApplyDebuff, which also moves the shared offset
                // on every call.
                buffdebuffOffset = locals.owner._currentMagic.BUFF_DEBUFF_POP_TEXT_OFFSET;

                //Enemyは調整がいる
                if (locals.targetCharaData.eCHARATYPE == ECHARATYPE.ENEMY)
                {
                    locals.buf_text_posy_offset += locals.targetCharaData.enemyData.FXadjustY / 2;
                    buffdebuffOffset.x += locals.targetCharaData.enemyData.FXadjustX / 2;
                    buffdebuffOffset.y += locals.targetCharaData.enemyData.FXadjustY / 2;
                }

                // The buff text uses the shared offset, which is then advanced by
                // PopTextAjustYNext, as in ApplyDebuff.
                locals.owner.SetBuffDebuff(bf, locals.targetGameObject, locals.buf_text_posy_offset, buffdebuffOffset, abiturnBUFF, fBASE_DIV_RELOAD);
                locals.buf_text_posy_offset += locals.owner._battleActionManagerVariable.PopTextAjustYNext;
            }
        }
        /// <summary>
        /// Holds bf so that Matches can serve as a predicate: it is true for the master record
        /// whose ID equals bf.EBUFFDEBUFFID.
        /// </summary>
        private sealed class BuffDebuffIdMatch
        {
            public BU.BuffDebuffIndividualData bf;
            internal bool Matches(BU.BuffDebuff b)
            {
                return b.ID == bf.EBUFFDEBUFFID;
            }
        }
        /// <summary>
        /// Predicate holder matching a master BuffDebuff to the COMDATA.BUFFDEBUFF entry bi by ID.
        /// </summary>
        private sealed class BuffDebuffEntryMatch
        {
            public COMDATA.BUFFDEBUFF bi;
            internal bool Matches(BU.BuffDebuff b)
            {
                return b.ID == bi.ID;
            }
        }
        /// <summary>
        /// Same test as BuffDebuffIdMatch, in a separate holder type.
        /// </summary>
        private sealed class BuffDebuffIdMatch2
        {
            public BU.BuffDebuffIndividualData bf;
            internal bool Matches(BU.BuffDebuff b)
            {
                return b.ID == bf.EBUFFDEBUFFID;
            }
        }
        /// <summary>
        /// Predicate holder matching a Magic master record to slot sd's EMAGICID; MagicSlotMatch2
        /// performs the identical test.
        /// </summary>
        private sealed class MagicSlotMatch
        {
            public MAGIC.MagicSlotData sd;
            internal bool Matches(MAGIC.Magic m)
            {
                return m.ID == sd.EMAGICID;
            }
        }
        private sealed class MagicSlotMatch2
        {
            public MAGIC.MagicSlotData sd;
            internal bool Matches(MAGIC.Magic m)
            {
                return m.ID == sd.EMAGICID;
            }
        }
        /// <summary>
        /// Enumerator over the owner's buff and debuff entries whose ENDTYPE equals eNDTYPE. All
        /// the work happens inside the first MoveNext, which returns false, so a coroutine running
        /// it finishes in that same step and Current stays null.
        /// </summary>
        private sealed class BuffDebuffEffectEnumerator : System.Collections.Generic.IEnumerator<object>, System.Collections.IEnumerator, System.IDisposable
        {
            private int _state;
            private object _current;
            public BU.EENDTYPE eNDTYPE;
            public BattleActionManager owner;
            /// <summary>
            /// The work runs only when the initial state is 0; any other state makes MoveNext
            /// return false at once.
            /// </summary>
            [System.Diagnostics.DebuggerHiddenAttribute]
            public BuffDebuffEffectEnumerator(int state)
            {
                this._state = state;
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.IDisposable.Dispose()
            {
            }
            bool System.Collections.IEnumerator.MoveNext()
            {
                int state = this._state;
                if (state != 0) {
                    return false;
                }
                // Setting -1 before doing the work makes every later MoveNext return false without
                // doing anything.
                this._state = -1;
                UnityEngine.Debug.Log(string.Format("=> Call BuffDebuffEffect() EENDTYPE {0}", this.eNDTYPE));
                // Matches are gathered into a separate list first, so TurnDebuffEffect runs while
                // no enumeration of BuffDEBuffs is open.
                List<COMDATA.BUFFDEBUFF> matched = new List<COMDATA.BUFFDEBUFF>();
                // A null list or an already dead character ends the run with no effect applied.
                if (owner.charaData.BuffDEBuffs == null) {
                    return false;
                }
                if (owner.charaData.DeathFlg) {
                    return false;
                }
                foreach (var buff in owner.charaData.BuffDEBuffs) {
                    if (buff.ENDTYPE == this.eNDTYPE) {
                        matched.Add(buff);
                    }
                }
                foreach (var buff in matched) {
                    owner._buffDebuffMaster.BuffDebuffs.Find(delegate(BU.BuffDebuff bf) {
                        return bf.ID == buff.ID;
                    });
                    // Each matched entry goes to TurnDebuffEffect in list order; HP is checked
                    // only after all of them have run.
                    owner.TurnDebuffEffect(buff);
                }
                // Death is handled once, after all effects: a character that is not yet marked
                // dead but is at 0 HP gets DoDeath, the live sequence is refreshed, and on a win
                // condition WaitSlow is started on the owner.
                if (!owner.charaData.DeathFlg && owner.charaData.currentHp == 0) {
                    if (owner.charaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER) {
                        UnityEngine.Debug.Log(owner.charaData.PlayerData.eCHARAID.ToString() + "はちからつきた！");
                    }
                    else {
                        UnityEngine.Debug.Log(owner.charaData.enemyData.Name + "をたおした！");
                    }
                    owner.DoDeath(false , false , false);
                    SingletonMonoBehaviour<BattleManager>.Ins.UPDLiveSEQ();
                    // Both conditions are needed: LiveEnemySEQs must be empty after UPDLiveSEQ,
                    // and WaveCount must equal WaveAll, for example wave 3 of 3.
                    if (SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Count == 0 && SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.WaveCount == SingletonMonoBehaviour<BattleManager>.Ins.TempBattleData.WaveAll) {
                        owner.StartCoroutine(SingletonMonoBehaviour<BattleManager>.Ins.WaitSlow(true , 0.1f , 0.2f , 0.1f));
                    }
                }
                // Always returns false, so these effects never span more than one step.
                return false;
            }
            object System.Collections.Generic.IEnumerator<object>.Current {
                [System.Diagnostics.DebuggerHiddenAttribute]
                get {
                    return this._current;
                }
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Collections.IEnumerator.Reset()
            {
                // Reset is not supported; running the effects again takes a new instance.
                throw new System.NotSupportedException();
            }
            object System.Collections.IEnumerator.Current {
                [System.Diagnostics.DebuggerHiddenAttribute]
                get {
                    return this._current;
                }
            }
        }
    }

    /// <summary>
    /// Data for one pop text: prefab type, string, position, color, object and an Injury flag;
    /// adjustPOS starts as the zero vector.
    /// </summary>
    public class BattleMassageData
    {
        public ETEXT_PREFAB_TYPE ETEXT_PREFAB_TYPE;
        public string PopText;
        public Vector3 PopPos;
        public Vector3 adjustPOS = new Vector3();
        public Color PopTextColor;
        public GameObject PopObj;
        public bool Injury;
    }

    /// <summary>
    /// Pairs the GameObject bcuistatus with the ability ID eABILITID.
    /// </summary>
    public class ShowAbiltyData
    {
        public GameObject bcuistatus;
        public ABILITY.EABILITID eABILITID;
    }
}
