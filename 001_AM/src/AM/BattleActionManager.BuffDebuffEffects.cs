/*
 * Resolves buff and debuff entries held in charaData.BuffDEBuffs for one battle character:
 * removing entries, running per-turn effects, poison and paralysis checks, before-action rolls,
 * reflecting a target's shield buffs back onto the caster, firing the immediate effect of a newly
 * applied entry, and rolling whether a debuff lands. Nearly every method looks up the master entry
 * by ID, from _buffDebuffMaster or GameManager's buffDebuffMaster, and reads its value type,
 * effect, sound, probability or VALUE from it. The live entry supplies the per-instance Value,
 * TURN and disabled command list. BuffDebuffEffect drives TurnDebuffEffect for each entry whose
 * end type matches, and that method changes HP, MP, block, hate or turns, then plays feedback and
 * pops text. CheckParalize and CheckReflectBuff set the _paralize and _playerStunFlg state that
 * decides whether the character acts.
 */
using AM;
using AUDIO;
using BU;
using CHAR;
using COMDATA;
using MAGIC;
using SYS;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace AM
{
#pragma warning disable 0618
    public partial class BattleActionManager : MonoBehaviour
    {
        //---ここからGameObjectCarrierのデバフを消す処理---
        public void delBufDebuff(BU.EBUFFDEBUFFID id, GameObject C)
        {
            // The index is searched in this manager's own list, and then the entry at that index
            // is removed from the list on C's manager.
            var idx = charaData.BuffDEBuffs.FindIndex(bd => bd.ID == id);
            if (-1 != idx)
            {
                // Find returns the same first match that FindIndex located; it is read only to
                // check the ID after removal.
                var data = charaData.BuffDEBuffs.Find(d => d.ID == id);
                C.GetComponent<BattleActionManager>().charaData.BuffDEBuffs.RemoveAt(idx);
                // Removing stone refreshes the command list through BattleManager so commands it
                // had blocked come back.
                if (data.ID == BU.EBUFFDEBUFFID.BD_STONE)
                {
                    BattleManager.Ins.UpdateCommand();
                }

            }
        }

        //ここからデバフ系の処理
        public IEnumerator BuffDebuffEffect(BU.EENDTYPE eNDTYPE)
        {
            // Only entries whose ENDTYPE equals the requested phase run. TurnDebuffEffect changes
            // entry fields but never adds or removes entries, so the foreach stays valid.
            foreach (var item in charaData.BuffDEBuffs)
            {
                if (item.ENDTYPE != eNDTYPE) { continue; }
                TurnDebuffEffect(item);
            }

           
                // All effects are applied synchronously above; the single yield only lets a caller
                // wait one frame after them.
                yield return null;
            

        }

        public void CheckPoison()
        {
            // First pass collects the turn-end entries; the second pass tests their value type and
            // ID.
            var poisons = new List<COMDATA.BUFFDEBUFF>();

            // A null list returns before either loop; an empty list simply leaves PoisonFlg
            // untouched.
            if (charaData.BuffDEBuffs == null) return;

            foreach (var item in charaData.BuffDEBuffs)
            {
                if (item.ENDTYPE != BU.EENDTYPE.TURNEND) { continue; }
                poisons.Add(item);
            }

            foreach (var item in poisons)
            {
                if (item.vALUTYPE != BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME)
                {
                    continue;
                }

                // The skill check runs per entry. PoisonFlg becomes true only when it passes and a
                // poison ID is present, and nothing here ever sets the flag back to false.
                if (!UtilityManager.Ins.CheckPoisonSkill(charaData))
                {
                    continue;
                }

                switch (item.ID)
                {
                    case BU.EBUFFDEBUFFID.BD_POISON:
                    case BU.EBUFFDEBUFFID.BD_POISON_STRONG:
                    case BU.EBUFFDEBUFFID.DB_TERRAIN_EFFECT_POISON:
                        charaData.actionData.PoisonFlg = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Applies one entry's per-turn effect. isAction decides whether the master effect and
        /// sound play, and isView is passed to PopDamge. A popup appears only if viewtxt ends up
        /// non-empty.
        /// </summary>
        private void TurnDebuffEffect(COMDATA.BUFFDEBUFF bUFFDEBUFF)
        {
            var damege = 0;
            string viewtxt = "";
            string txt = "";
            EMAGICKIND magickind = MAGIC.EMAGICKIND.NONE;
            Vector2 pos_offset = new Vector2();
            var isAction = true; //アクションか武器かどうか
            var isView = true; //ダメージやプラスを表示するかどうか
            // masterData supplies the name lookup key, effect and sound for every case, and VALUE
            // for the MP case.
            var masterData = _buffDebuffMaster.BuffDebuffs.Find(bf => bf.ID == bUFFDEBUFF.ID);

            switch (bUFFDEBUFF.vALUTYPE)
            {
                case BU.EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME:

                    magickind = MAGIC.EMAGICKIND.DMG;

                    damege = (int)bUFFDEBUFF.Value;

                    var poisonNullified = false;

                    // When the poison skill check passes, the three poison IDs deal no damage and
                    // clear PoisonFlg. viewtxt stays empty, so no number pops, but the effect and
                    // sound still play.
                    if (UtilityManager.Ins.CheckPoisonSkill(charaData))
                    {
                        switch (bUFFDEBUFF.ID)
                        {
                            case BU.EBUFFDEBUFFID.BD_POISON:
                            case BU.EBUFFDEBUFFID.BD_POISON_STRONG:
                            case BU.EBUFFDEBUFFID.DB_TERRAIN_EFFECT_POISON:
                                viewtxt = "";
                                charaData.actionData.PoisonFlg = false;
                                poisonNullified = true;
                                break;
                            default:
                                break;
                        }
                    }

                    if (!poisonNullified)
                    {
                        // Block absorbs damage over time unless the master entry penetrates block.
                        // Example: block 5, damage 8 leaves 3 damage and clears block; block 10,
                        // damage 8 leaves block 2 and no damage is applied to HP below.
                        if (!masterData.BLOCK_PENETRATION_FLG && (charaData.blockPrm.BlockValue != 0))
                        {
                            txt = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, masterData.ID.ToString());

                            if ((charaData.blockPrm.BlockValue - damege) <= 0)
                            {
                                damege -= charaData.blockPrm.BlockValue;
                                charaData.blockPrm.BlockValue = 0;
                                charaData.blockPrm.BlockFlg = false;
                            }
                            else
                            {
                                charaData.blockPrm.BlockValue -= damege;
                                viewtxt = damege.ToString();
                                damege = 0;
                            }
                        }

                        // HP is clamped at zero. Example: currentHp 5 and damage 8 gives 0, not
                        // -3.
                        if (charaData.currentHp > damege)
                        {
                            charaData.currentHp -= damege;
                        }
                        else
                        {
                            charaData.currentHp = 0;
                        }

                        // The shown number is the damage left after block, so a fully absorbed hit
                        // shows 0.
                        viewtxt = damege.ToString();
                    }

                    break;


                // Block break lowers only block, never HP. Example: block 3 and value 5 shows 3
                // and clears block. Block 10 and value 4 leaves block 6 and shows 4. With no block
                // nothing is shown, because viewtxt stays empty.
                case BU.EVALUTYPE_BUFFDEBUFF.BLOCK_BLEAK:
                    damege = (int)bUFFDEBUFF.Value;
                    if (charaData.blockPrm.BlockValue != 0)
                    {
                        txt = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, masterData.ID.ToString());

                        if ((charaData.blockPrm.BlockValue - damege) <= 0)
                        {
                            damege = charaData.blockPrm.BlockValue;
                            viewtxt = damege.ToString();
                            charaData.blockPrm.BlockValue = 0;
                            charaData.blockPrm.BlockFlg = false;

                        }
                        else
                        {
                            charaData.blockPrm.BlockValue -= damege;
                            viewtxt = damege.ToString();
                        }
                    }

                    break;


                // Adds the entry's Value to block and raises BlockFlg.
                case BU.EVALUTYPE_BUFFDEBUFF.BLOCK:
                    txt = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, masterData.ID.ToString());
                    charaData.blockPrm.BlockValue += (int)bUFFDEBUFF.Value;
                    charaData.blockPrm.BlockFlg = true;
                    magickind = MAGIC.EMAGICKIND.BLOCK;

                    isView = false;

                    // A single space keeps viewtxt non-empty so the popup still fires, while the
                    // visible text is the "+Value" string set next, raised by 20.
                    viewtxt = " ";
                    txt = "+" + bUFFDEBUFF.Value.ToString();
                    pos_offset = new Vector2(0, 20);

                    magickind = MAGIC.EMAGICKIND.BLOCK;
                    break;

                // Provocation only raises Hate. viewtxt stays empty, so only the effect and sound
                // play.
                case BU.EVALUTYPE_BUFFDEBUFF.PROVOK:
                    txt = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, masterData.ID.ToString());
                    charaData.Hate += (int)bUFFDEBUFF.Value;
                    break;

                // This case reads the master VALUE, not the entry's Value, and clamps to
                // CommonData.MaxMP. Example: MaxMP 10, current 8, VALUE 5 shows 2 and leaves MP at
                // 10.
                case BU.EVALUTYPE_BUFFDEBUFF.MP:

                    if ((CommonData.MaxMP > (charaData.currentMp + (int)masterData.VALUE)))
                    {
                        charaData.currentMp += (int)masterData.VALUE;
                        damege = (int)masterData.VALUE;
                    }
                    else if ((0 > (charaData.currentMp + (int)masterData.VALUE)))
                    {
                        charaData.currentMp = 0;
                    }
                    else
                    {
                        damege = CommonData.MaxMP - charaData.currentMp;
                        charaData.currentMp = CommonData.MaxMP;
                    }

                    magickind = MAGIC.EMAGICKIND.HEAL_MP;
                    viewtxt = damege.ToString();

                    isView = false;

                    break;
                // Heals toward charaData.Hp, the maximum. Example: Hp 50, current 45, Value 10
                // shows 5 and leaves current at 50.
                case BU.EVALUTYPE_BUFFDEBUFF.HP:
                    if ((charaData.Hp > charaData.currentHp + (int)bUFFDEBUFF.Value))
                    {
                        charaData.currentHp += (int)bUFFDEBUFF.Value;
                        damege = (int)bUFFDEBUFF.Value;
                    }

                    else
                    {
                        damege = charaData.Hp - charaData.currentHp;
                        charaData.currentHp = charaData.Hp;
                    }

                    magickind = MAGIC.EMAGICKIND.HEAL;

                    isView = false;

                    viewtxt = damege.ToString();

                    break;

                // Adds Value to TURN on every entry not in the DEBUFF category, including this
                // entry if it qualifies. Nothing is shown.
                case BU.EVALUTYPE_BUFFDEBUFF.TURN:

                    foreach (var item in charaData.BuffDEBuffs)
                    {
                        if (item.CATEGORY == BU.EBUFFCATEGORY.DEBUFF) continue;
                        item.TURN += (int)bUFFDEBUFF.Value;
                    }

                    break;

                default:
                    // Unhandled value types play no effect or sound and leave viewtxt empty, so
                    // they do nothing.
                    isAction = false;
                    break;

            }

            if (isAction)
            {
                UtilityManager.Ins.PlayFx(masterData.EFFECT, this.gameObject.transform);

                AudioManager.Ins.PlaySE(masterData.SE);
            }

            if (viewtxt != "")
            {
                PopDamge(this.gameObject, viewtxt, magickind, txt, isView, false, pos_offset);
            }
        }

        /// <summary>
        /// For a LIMITING_ACTION master entry, a roll from CALBETECRandom.Range(0f, 1f) below VALUE
        /// sets LimitingFlg and records the entry in outbuf. The ref values are only ever set,
        /// never cleared, so callers must initialise them. Across several calls the last hit wins.
        /// </summary>
        private void BeforeActionDebuffEffectCheck(COMDATA.BUFFDEBUFF bUFFDEBUFF, ref bool LimitingFlg, ref COMDATA.BUFFDEBUFF outbuf)
        {
            var masterData = _buffDebuffMaster.BuffDebuffs.Find(bf => bf.ID == bUFFDEBUFF.ID);
            if (masterData.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.LIMITING_ACTION)
            {
                if (CALBETECRandom.Range(0f, 1f) < masterData.VALUE)
                {
                    LimitingFlg = true;
                    outbuf = bUFFDEBUFF;
                }
            }
        }

        /// <summary>
        /// When this character casts on a target whose buffs include elemental shields, each shield
        /// applies a counter effect to this character's own object. The guards run first: a dead
        /// caster, no live enemies, an ANTIREFLECT sub kind, a support element, or one of the
        /// listed magic IDs returns with no reflection.
        /// </summary>
        public void CheckReflectBuff(CHAR.CharaData targetCharaData)
        {
            var buffdebuff = targetCharaData.BuffDEBuffs;
            //プレイヤー死亡/壊れ済み(カウント落ちていない) 跳ね返せない
            if (charaData.DeathFlg) return;
            // 守る対象の敵がいない
            if (BattleManager.Ins.LiveEnemySEQs.Count == 0) return;

            if (_currentMagic.MAGICKINDs != null)
            {
                var antireflectIdx = _currentMagic.MAGICKINDs.FindIndex(k => k.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.ANTIREFLECT);
                if (-1 != antireflectIdx) return;
            }
            //自分が対象の補助魔法以外は、返せない
            switch (_currentMagic.ELEMENT)
            {
                case EELEMENT.MAGE:
                case EELEMENT.BLOCK_ADD:
                case EELEMENT.HEALHP:
                case EELEMENT.HEALMP:
                case EELEMENT.PROVOK:
                case EELEMENT.DEBUFF_PROB:
                case EELEMENT.APPRAISAL_ENEMY_STATUS:
                case EELEMENT.MENTAL_COMMAND_DISABLED_PROB:
                case EELEMENT.ITEM_LOCK_PROB:
                case EELEMENT.HP_COST_BLOCK:
                case EELEMENT.COMMAND_DISABLED_UP:
                case EELEMENT.DAMAGE_MAGIC_N_PROB:
                    return;
            }

            switch (_currentMagic.ID)
            {
                case EMAGICID.MG_SummonAries_1:
                case EMAGICID.MG_SummonTaurus_1:
                case EMAGICID.MG_SummonCancer_1:
                case EMAGICID.MG_SummonLeo_1:
                case EMAGICID.MG_SummonBargo_1:
                case EMAGICID.MG_SummonScorpion_1:
                case EMAGICID.MG_SummonSajitarius_1:
                case EMAGICID.MG_SummonCapricorn_1:
                case EMAGICID.MG_SummonAquarius_1:
                case EMAGICID.MG_ThekeytotheSoufinomiya:
                case EMAGICID.MG_L_EX_03:
                case EMAGICID.MG_SUMMON_LIBRA:
                case EMAGICID.MG_SUMMON_KING:
                    return;
                default:
                    foreach (var item in buffdebuff)
                    {
                        var CastFlg = false;
                        var txt = "";

                        // The shield is detected from the live entry's vALUTYPE. The master entry
                        // is used only for the reflect effect and sound.
                        var masterData = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == item.ID);
                        switch (item.vALUTYPE)
                        {
                            // Curse shield gives the caster deck reload damage with value 0.2 for
                            // 3 turns.
                            case BU.EVALUTYPE_BUFFDEBUFF.CURS_SHIELD:
                                var EnemyCurs = new BU.BuffDebuffIndividualData();
                                EnemyCurs.EBUFFDEBUFFID = BU.EBUFFDEBUFFID.BD_DECK_RELOAD_DAMAGE;
                                EnemyCurs.VALUE = 0.2f;
                                EnemyCurs.TURN = 3;
                                //使用者のみに出すように修正
                                SetBuffDebuff(EnemyCurs, this.gameObject);
                                txt = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_ + BU.EVALUTYPE_BUFFDEBUFF.DECK_RELOAD_DAMAGE.ToString());
                                CastFlg = true;
                                break;
                            case BU.EVALUTYPE_BUFFDEBUFF.FLAME_SHIELD:
                                var EnemyFlame = new BU.BuffDebuffIndividualData();
                                EnemyFlame.EBUFFDEBUFFID = BU.EBUFFDEBUFFID.BD_BURN;
                                // Burn strength is 10% of the target's max HP, rounded up.
                                // Example: Hp 95 gives 9.5, which becomes 10.
                                EnemyFlame.VALUE = Mathf.CeilToInt(targetCharaData.Hp * 0.1f);
                                EnemyFlame.TURN = 3;
                                //使用者のみに出すように修正
                                SetBuffDebuff(EnemyFlame, this.gameObject);
                                txt = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_DAMAGE_OVER_TIME_BURN.ToString());
                                CastFlg = true;
                                break;
                            case BU.EVALUTYPE_BUFFDEBUFF.ICE_SHIELD:
                                var EnemyIce = new BU.BuffDebuffIndividualData();
                                EnemyIce.EBUFFDEBUFFID = BU.EBUFFDEBUFFID.BD_FROSTBITE;
                                EnemyIce.VALUE = -1;
                                EnemyIce.TURN = 3;
                                //使用者のみに出すように修正
                                SetBuffDebuff(EnemyIce, this.gameObject);
                                txt = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_FROSTBITE.ToString());
                                CastFlg = true;
                                break;

                            // Thunder shield sets the stun flag instead of adding a debuff, so the
                            // caster loses its turn.
                            case BU.EVALUTYPE_BUFFDEBUFF.THUNDER_SHIELD:
                                _playerStunFlg = true;
                                txt = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TURN_SKIP_PLAYER);
                                CastFlg = true;
                                break;

                            // Wind shield strips the caster's own buffs through ClearDebuffBuff.
                            case BU.EVALUTYPE_BUFFDEBUFF.WIND_SHIELD:
                                UtilityManager.Ins.ClearDebuffBuff(BU.EBUFFCATEGORY.BUFF, 0, charaData, true);
                                txt = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BUFF_CLEAR);
                                CastFlg = true;
                                break;
                            case BU.EVALUTYPE_BUFFDEBUFF.MBP_SHIELD:
                                //被ダメ2%アップ
                                var EnemyMbp = new BU.BuffDebuffIndividualData();
                                EnemyMbp.EBUFFDEBUFFID = BU.EBUFFDEBUFFID.BD_BMP;
                                EnemyMbp.VALUE = 0.02f;
                                EnemyMbp.TURN = 3;
                                //使用者のみに出すように修正
                                SetBuffDebuff(EnemyMbp, this.gameObject);
                                txt = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_ + BU.EVALUTYPE_BUFFDEBUFF.MBP.ToString());
                                CastFlg = true;
                                break;
                        }
                        // The counter effect above is applied whenever a shield matches. The
                        // sound, effect and reflect popup only appear if the master entry has a
                        // reflect effect. Several shields each trigger in turn.
                        if (CastFlg && null != masterData.EFFECT_REFLECT)
                        {
                            AudioManager.Ins.PlaySE(masterData.SE_REFLECT, false);
                            UtilityManager.Ins.PlayFx(masterData.EFFECT_REFLECT, this.gameObject.transform);

                            StartCoroutine(PopOther_wait(ECHARATYPE.PLAYER, charaData.SEQ, UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REFLECT) + txt, EMAGICKIND.NONE, 0, 0, 26f, null, default(Vector3?), default(Vector3?), true, BU.EBUFFCATEGORY.DEBUFF));

                        }
                    }
                    break;
            }
        }

        public void CheckParalize()
        {
            // Reset first so a result from an earlier action never carries into this one.
            _paralize = false;
            //再行動フェーズではやらない
            if (ActionCoSEQ.ASEQ.Count <= _actionControllCount) return;
            var buffdebuff = charaData.BuffDEBuffs;
            // This quick exit tests the live entry's vALUTYPE, while the loop below tests the
            // master entry's.
            if (-1 == buffdebuff.FindIndex(b => b.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.PARALYZE)) return;
            //プレイヤー死亡/壊れ済み(カウント落ちていない) 麻痺できない
            if (charaData.DeathFlg)
                return;
            // 守る対象の敵がいない
            if (BattleManager.Ins.LiveEnemySEQs.Count == 0)
                return;
            if (BattleManager.Ins.Skip)
                return;

            foreach (var item in buffdebuff)
            {
                var txt = "";
                var masterData = GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == item.ID);
                if (masterData.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.PARALYZE)
                {
                    // Paralysis triggers when the roll is above VALUE, so VALUE is the chance to
                    // act normally. With VALUE 0.7, rolls above 0.7 stun.
                    if (CALBETECRandom.Range(0f, 1f) > masterData.VALUE)
                    {
                        _playerStunFlg = true;
                        txt = UtilityManager.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_PARALYZE.ToString());
                        AudioManager.Ins.PlaySE(masterData.SE_REFLECT, false);
                        UtilityManager.Ins.PlayFx(masterData.EFFECT_REFLECT, this.gameObject.transform);

                        StartCoroutine(PopOther_wait(ECHARATYPE.PLAYER, charaData.SEQ, txt, EMAGICKIND.NONE, 0, 0, 26f, null, default(Vector3?), default(Vector3?), true, BU.EBUFFCATEGORY.DEBUFF));
                        _paralize = true;
                        // Returns on the first hit so at most one stun popup shows.
                        return;
                    }
                }

            }
        }




        /// <summary>
        /// Plays the before-action debuff sequence: damage animation, the entry's name popup
        /// awaited to completion, the master particle effect and sound, a 0.3 second wait, then a
        /// return to the guard or ready pose. Event_NextAction then continues the action flow.
        /// </summary>
        private IEnumerator BeforeActionDebuffEffect(COMDATA.BUFFDEBUFF bUFFDEBUFF)
        {
            BU.BuffDebuff buffdebuff = _buffDebuffMaster.BuffDebuffs.Find(bf => bf.ID == bUFFDEBUFF.ID);
            var txt = "";

            // Triggers are reset before setting damage_1 so a pending trigger cannot override it.
            ResetTriggers(this.GetComponent<Animator>());
            this.gameObject.GetComponent<Animator>().SetTrigger("damage_1");

            txt = UtilityManager.Ins.GetString_N(ESTRINGTABLE.INPUT, buffdebuff.ID.ToString());

            if (txt != "")
            {
                yield return StartCoroutine(PopOther(charaData.eCHARATYPE, charaData.SEQ, txt, MAGIC.EMAGICKIND.NONE, 0.2f, 0.0f, 1.8f, 26, 0.05f, null, default(Vector3?), false, false));
            }

            if (null != buffdebuff.EFFECT)
            {
                // The effect is instantiated under this object with local placement kept, so it
                // follows the character.
                var debuffCircuitry = GameObject.Instantiate(buffdebuff.EFFECT);
                debuffCircuitry.transform.SetParent(this.gameObject.transform, false);
                debuffCircuitry.GetComponent<ParticleSystem>().Play();

            }

            if (buffdebuff.SE != null)
            {
                // The sound goes through this object's audioSource at the player's SE volume
                // option.
                audioSource.PlayOneShot(buffdebuff.SE, _optionData.SeVolume);

            }

            yield return new WaitForSeconds(0.3f);
            ResetTriggers(this.GetComponent<Animator>());

            if (charaData.GuardFlg)
            {
                this.gameObject.GetComponent<Animator>().SetTrigger("guard_n");
            }
            else
            {
                // A dead character gets no ready trigger and keeps its current animation state.
                if (!charaData.DeathFlg)
                {
                    Debug.Log("Call Ready");
                    this.gameObject.GetComponent<Animator>().SetTrigger("ready");
                }
            }

            // Runs on every path, so the action sequence always advances after the debuff plays.
            Event_NextAction();
        }



        /// <summary>
        /// Runs the on-apply side of an entry for target C and returns whether it landed. Only
        /// STUN_PROB can return false, when ProbStun fails.
        /// </summary>
        private bool ImmediatelyDebuffEffect(COMDATA.BUFFDEBUFF bUFFDEBUFF, GameObject C, Vector3? buff_text_pos_offset = default(Vector3?))
        {
            var hitFlg = true;
            var masterData = _buffDebuffMaster.BuffDebuffs.Find(bf => bf.ID == bUFFDEBUFF.ID);

            switch (masterData.vALUTYPE)
            {
                case BU.EVALUTYPE_BUFFDEBUFF.TURN_SKIP:
                    UtilityManager.Ins.PlayFx(masterData.EFFECT, C.transform, buff_text_pos_offset);
                    AudioManager.Ins.PlaySE(masterData.SE);
                    // Turn skip is stored on C's manager, not on this one.
                    GetBattleActionManager(C).charaData.TurnSkipFlg = true;
                    UtilityManager.Ins.PlayFx(masterData.EFFECT, C.transform, buff_text_pos_offset);
                    break;

                case BU.EVALUTYPE_BUFFDEBUFF.STUN_PROB:
                    hitFlg = ProbStun(bUFFDEBUFF, C);

                    if (hitFlg)
                    {
                        float fx_adjust_y = 0;
                        float fx_adjust_x = 0;
                        // The stun effect is shifted by half of C's enemy FX adjustment when this
                        // character is an enemy.
                        if (charaData.eCHARATYPE == ECHARATYPE.ENEMY)
                        {
                            fx_adjust_y = GetBattleActionManager(C).charaData.enemyData.FXadjustY;
                            fx_adjust_x = GetBattleActionManager(C).charaData.enemyData.FXadjustX;
                        }

                        UtilityManager.Ins.PlayFx(_battleActionManagerVariable.StunFx, C.transform, new Vector3(fx_adjust_x / 2, fx_adjust_y / 2));
                    }

                    break;

                // Draws random command IDs from CALBETECRandom.Range(1, 5) and adds any not
                // already listed until Value new ones are added. IDs already present count for
                // nothing, and the loop ends only if Range can still produce that many unlisted
                // IDs. The passed entry's list is changed in place.
                case BU.EVALUTYPE_BUFFDEBUFF.COMMAND_DISABLED:
                    UtilityManager.Ins.PlayFx(masterData.EFFECT, C.transform, buff_text_pos_offset);
                    AudioManager.Ins.PlaySE(masterData.SE);
                    var RetryCount = 0;

                    while (RetryCount < bUFFDEBUFF.Value)
                    {
                        var rndInt = CALBETECRandom.Range(1, 5);
                        var commandID = (COMDATA.COMMANDID)rndInt;

                        if (-1 == bUFFDEBUFF.DISABLECOMMANDIDs.FindIndex(dc => dc == commandID))
                        {
                            bUFFDEBUFF.DISABLECOMMANDIDs.Add(commandID);

                            RetryCount++;
                        }
                    }

                    break;

                case BU.EVALUTYPE_BUFFDEBUFF.ITEM_LOCK:
                    UtilityManager.Ins.PlayFx(masterData.EFFECT, C.transform, buff_text_pos_offset);
                    AudioManager.Ins.PlaySE(masterData.SE);
                    // Item lock is applied through BattleManager.CheckItemLock.
                    BattleManager.Ins.CheckItemLock();
                    break;

                case BU.EVALUTYPE_BUFFDEBUFF.TAKE_AWAY:
                    UtilityManager.Ins.PlayFx(masterData.EFFECT, C.transform, buff_text_pos_offset);
                    AudioManager.Ins.PlaySE(masterData.SE);
                    StartTakeAway(C, masterData.vALUTYPE);
                    break;
                // For these stat types only the effect and sound play here.
                case BU.EVALUTYPE_BUFFDEBUFF.HPMAX:
                case BU.EVALUTYPE_BUFFDEBUFF.ATK:
                case BU.EVALUTYPE_BUFFDEBUFF.DEF:
                case BU.EVALUTYPE_BUFFDEBUFF.MPGAIN:
                case BU.EVALUTYPE_BUFFDEBUFF.CRITICAL:
                case BU.EVALUTYPE_BUFFDEBUFF.DODGE:
                case BU.EVALUTYPE_BUFFDEBUFF.RELOAD_ZERO:
                case BU.EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN:
                case BU.EVALUTYPE_BUFFDEBUFF.CHAINFX:
                case BU.EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                    UtilityManager.Ins.PlayFx(masterData.EFFECT, C.transform, buff_text_pos_offset);
                    AudioManager.Ins.PlaySE(masterData.SE);
                    break;

                case BU.EVALUTYPE_BUFFDEBUFF.TURN:
                    UtilityManager.Ins.PlayFx(masterData.EFFECT, C.transform, buff_text_pos_offset);
                    AudioManager.Ins.PlaySE(masterData.SE);
                    break;
            }

            return hitFlg;
        }

        /// <summary>
        /// Rolls whether a debuff lands. It starts from the master PROB, adds bonuses, scales by
        /// star chant, caps at 1, and succeeds when the roll is at or below the result.
        /// </summary>
        private bool Debuffottery(BU.BuffDebuff bDMasterData)
        {
            bool isSuccess = false;
            float rnd = CALBETECRandom.Range(0f, 1f);

            Debug.Log("デバフ抽選 ランダム値:" + rnd.ToString() + " マスタ側設定の確率:" + bDMasterData.PROB.ToString());

            float turn = bDMasterData.PROB;
            MAGIC.Magic m_d = null;
            // The magic master entry loads only for a current magic with a non-zero ID. The slot
            // bonuses below need both it and slot data.
            if (this._currentMagic != null && this._currentMagic.ID != 0)
                m_d = GameManager.Ins.magicMaster.MAGICs.Find(m => m.ID == _currentMagic.ID);
            if (this._magicSlotData != null && m_d != null)
            {
                if (this._magicSlotData.ExMagic.eSINGULAR == ESINGULAR.DEBUFF_PROB)
                {
                    // Adds the fixed singular bonus plus a cost-based bonus from the magic's MP
                    // cost.
                    turn += GameManager.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_PROB + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(MAGIC.ESINGULAR.DEBUFF_PROB, m_d.MPCOST);
                    Debug.Log("付加:発動率+" + turn.ToString());
                }
                switch (this._magicSlotData.EMAGICID)
                {
                    case EMAGICID.MG_GJ_LEVI_SILENT:
                        // Example: PROB 0.3 and Count 2 gives 0.3 + 0.1 = 0.4.
                        turn += this._magicSlotData.Count * 0.05f;
                        break;
                    case EMAGICID.MG_GI_CANA_SLEEP:
                        turn += this._magicSlotData.Count * 0.05f;
                        break;
                }
            }
            float adjust = 1.0f;
            if (_currentMagic != null)
            {

                switch (_currentMagic.ID)
                {
                    case MAGIC.EMAGICID.MG_SummonScorpion_1:
                    case MAGIC.EMAGICID.MG_SummonAquarius_1:
                        if (charaData.BuffDEBuffs.FindIndex(bd => bd.ID == EBUFFDEBUFFID.BD_STAR_CHANT) != -1)
                        {
                            // The star chant Value is truncated to int, so 2.7 becomes 2 and 1.5
                            // becomes 1, leaving the chance unchanged. The chant is cleared once
                            // read, with its effect and sound played.
                            adjust = (int)charaData.BuffDEBuffs.Find(bd => bd.ID == EBUFFDEBUFFID.BD_STAR_CHANT).Value;

                            ClearFastBuff(EVALUTYPE_BUFFDEBUFF.STAR_CHANT, charaData);
                            UtilityManager.Ins.PlayFx(_battleActionManagerVariable.StarChantFx, this.gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
                            AudioManager.Ins.PlaySE(ESE.se_btl_twinkl);

                        }
                        break;

                }
            }

            // Continuing the example, an adjust of 2 turns 0.4 into 0.8.
            if (adjust != 1f)
            {
                turn *= adjust;
                Debug.Log("祈りによってスタン確率上昇！:" + turn.ToString());
            }

            // Capped at 1 so a boosted chance cannot go past certainty.
            if (turn > 1f)
            {
                turn = 1f;
            }

            if (rnd <= turn)
            {
                isSuccess = true;
            }

            Debug.Log("デバフ抽選結果:" + isSuccess.ToString());
            return isSuccess;
        }

    }
}
#pragma warning restore 0618
