/*
 * Handles several battle actions for one character: buffs that a spell applies to its caster or to
 * every living battler, enemy actions that drain lacrima, steal an item or steal a deck card, item
 * use, and combo and block flag checks. It also has timing hooks that change Time.timeScale, start
 * fades in BattleManager, or tween an enemy sprite. The methods share instance state:
 * _currentMagic and _magicSlotData choose the spell and its extra modifier, charaData is this
 * character, and _saveData holds the run's items, lacrima and steal records. _fxSeq and
 * _eFXTARGETCHARATYPE pick the enemy to move. Many effects run as coroutines, so numbers and pop
 * texts change after a short delay rather than at the moment of the call.
 */
namespace AM
{
    using UnityEngine;
    using CHAR;
    using System.Collections;
    using SYS;
    using COMDATA;
    using System.Collections.Generic;
    using System.Linq;
    using BU;
    using DG.Tweening;

    public partial class BattleActionManager : MonoBehaviour
    {
        /// <summary>
        /// Runs every SELF_BUFF or SELF_BUFF_ALL entry of the spell's sub kinds. It works out a
        /// turn count and a value for each buff, then passes them to SetBuffDebuff for the caster
        /// or for every living battler. Other sub kinds are skipped, and the returned string is the
        /// constant declared below.
        /// </summary>
        private string ApplyMagicKindSubSelf(List<MAGIC.MagicSubKindData> magicSubKindDatas)
        {
            // This offset is captured by the ForEach lambda and grows after each buff is applied,
            // so stacked pop texts do not overlap. It is reset for each qualifying sub kind.
            float buf_text_posy_offset;
            const string value = "";

            // The master entry supplies MPCOST, which the cost-based singular bonuses below are
            // computed from.
            MAGIC.Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == _currentMagic.ID);

            bool notCostAdjust = false;
            MAGIC.EMAGICID id = _currentMagic.ID;
            // The unsigned subtraction tests whether the ID lies from 3000 to 3004. For example,
            // 3002 gives 2, which passes. 2999 wraps to a huge uint and fails. Spells in this
            // range get the flat singular turn bonus without the cost-scaled part.
            if ((uint)((int)id - 3000) <= 4U)
            {
                notCostAdjust = true;
            }
            using (List<MAGIC.MagicSubKindData>.Enumerator enumerator = magicSubKindDatas.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int abiturnSELFBUFF;
                    MAGIC.MagicSubKindData magicSub = enumerator.Current;
                    MAGIC.EMAGIC_SUB_KIND emagic_SUB_KIND = magicSub.eMAGIC_SUB_KIND;
                    // Sub kinds other than these two add nothing here.
                    if (emagic_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.SELF_BUFF || emagic_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.SELF_BUFF_ALL)
                    {
                        buf_text_posy_offset = _battleActionManagerVariable.PopTextAjustY;
                        // The ability-based turn bonus is read once per sub kind and shared by all
                        // of its buffs.
                        abiturnSELFBUFF = SingletonMonoBehaviour<UtilityManager>.Ins.GetAbilityBuffTurn(base.gameObject.GetComponent<BattleActionManager>().charaData);
                        magicSub.BUFFDEBUFFIDs.ForEach(delegate (BU.BuffDebuffIndividualData bf)
                        {
                            // Base duration is the ability bonus plus the focus turns. For
                            // example, a bonus of 1 with 2 focus turns gives 3 turns before any
                            // singular bonus.
                            int buffTurn = abiturnSELFBUFF + this._focusTurn;
                            // The value stays 0 unless the slot's extra magic has the BUFF_VALUE
                            // singular and the buff's value type is one of the listed cases.
                            float buffValue = 0f;
                            if (_magicSlotData != null)
                            {
                                MAGIC.ESINGULAR eSINGULAR = this._magicSlotData.ExMagic.eSINGULAR;
                                // Only BUFF_TURN and BUFF_VALUE change the numbers here. Any other
                                // singular leaves turn and value at their base.
                                if (eSINGULAR != MAGIC.ESINGULAR.BUFF_TURN)
                                {
                                    if (eSINGULAR == MAGIC.ESINGULAR.BUFF_VALUE)
                                    {
                                        // The buff's value type, looked up in the buff master,
                                        // chooses which flat constant and which cost calculation
                                        // make up the value. Types not listed leave it at 0.
                                        switch (GameManager.Ins.buffDebuffMaster.BuffDebuffs.Find((BuffDebuff b) => b.ID == bf.EBUFFDEBUFFID).vALUTYPE)
                                        {
                                            case EVALUTYPE_BUFFDEBUFF.HP:
                                            case EVALUTYPE_BUFFDEBUFF.ATK:
                                            case EVALUTYPE_BUFFDEBUFF.DEF:
                                            case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                                buffValue = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(MAGIC.ESINGULAR.DEBUFF_VALUE, magic.MPCOST, EVALUTYPE_BUFFDEBUFF.NONE);
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.RELOAD_DOWN:
                                                buffValue = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_R;
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.CHAINFX:
                                            case EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                                buffValue = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_F + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(MAGIC.ESINGULAR.BUFF_VALUE, magic.MPCOST);
                                                break;
                                            case EVALUTYPE_BUFFDEBUFF.CRITICAL:
                                            case EVALUTYPE_BUFFDEBUFF.DODGE:
                                                buffValue = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_VALUE_PROB + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular_F(MAGIC.ESINGULAR.CRITICAL, magic.MPCOST);
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // For spells in the 3000 to 3004 range, only the flat turn
                                    // bonus is added. All other spells also get a bonus scaled
                                    // from the spell's MP cost.
                                    if (notCostAdjust)
                                    {
                                        buffTurn += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN;
                                    }
                                    else
                                    {
                                        buffTurn += SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFDEBUFF_TURN + SingletonMonoBehaviour<UtilityManager>.Ins.CalcCostSingular(MAGIC.ESINGULAR.BUFF_TURN, magic.MPCOST, EVALUTYPE_BUFFDEBUFF.NONE);
                                    }
                                }
                            }
                            // With SELF_BUFF_ALL, each living object in BCHARs receives the buff.
                            // Each one gets its own stacked pop text line, and no enemy offset
                            // adjustment is made.
                            if (magicSub.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.SELF_BUFF_ALL)
                            {
                                foreach (GameObject gameObject in SingletonMonoBehaviour<BattleManager>.Ins.BCHARs)
                                {
                                    if (!GetBattleActionManager(gameObject).charaData.DeathFlg)
                                    {
                                        SetBuffDebuff(bf, gameObject, buf_text_posy_offset, null, buffTurn, buffValue, null, 0, false, false, null);
                                        buf_text_posy_offset += _battleActionManagerVariable.PopTextAjustYNext;
                                    }
                                }
                            }
                            else
                            {
                                Vector3 ajust = default;
                                // The single-target case starts from the spell's own pop text
                                // offset.
                                ajust = _currentMagic.BUFF_DEBUFF_POP_TEXT_OFFSET;
                                // On an enemy caster, half of the enemy's FX adjustment is added
                                // to both the text position and the offset vector.
                                if (charaData.eCHARATYPE == ECHARATYPE.ENEMY)
                                {
                                    buf_text_posy_offset += charaData.enemyData.FXadjustY / 2f;
                                    ajust.x += charaData.enemyData.FXadjustX / 2f;
                                    ajust.y += charaData.enemyData.FXadjustY / 2f;
                                }
                                if (_magicSlotData != null)
                                {
                                    MAGIC.ESINGULAR eSINGULAR = _magicSlotData.ExMagic.eSINGULAR;
                                    // The unsigned compare passes only when the singular's numeric
                                    // value is 30 or 31.
                                    if ((uint)((int)eSINGULAR - 30) <= 1U)
                                    {
                                        BU.EBUFFDEBUFFID buffId = bf.EBUFFDEBUFFID;
                                        // For the four star sign buffs, the caster's Atk is added
                                        // to the value, and the buff is applied twice in a row.
                                        // Other buffs are applied once.
                                        if (buffId == BU.EBUFFDEBUFFID.BD_STAR_SIGN_FIRE || buffId == BU.EBUFFDEBUFFID.BD_STAR_SIGN_WIND || buffId == BU.EBUFFDEBUFFID.BD_STAR_SIGN_THUNDER || buffId == BU.EBUFFDEBUFFID.BD_STAR_SIGN_EARTH)
                                        {
                                            buffValue += charaData.Atk;
                                            for (int i = 0; i < 2; i++)
                                            {
                                                SetBuffDebuff(bf, this.gameObject, buf_text_posy_offset, ajust, buffTurn, buffValue, default, 0, false, false, null);
                                            }
                                        }
                                        else
                                        {
                                            SetBuffDebuff(bf, this.gameObject, buf_text_posy_offset, ajust, buffTurn, buffValue, default, 0, false, false, null);
                                        }
                                    }
                                    else if (_currentMagic.ID == MAGIC.EMAGICID.MG_L_EX_03)
                                    {
                                        // When this spell finds a star chant buff on the caster,
                                        // the buff is applied twice. After that the chant is
                                        // cleared and an effect and sound are played.
                                        if (charaData.BuffDEBuffs.FindIndex(delegate (COMDATA.BUFFDEBUFF bd)
                                        {
                                            return bd.ID == BU.EBUFFDEBUFFID.BD_STAR_CHANT;
                                        }) != -1)
                                        {
                                            for (int j = 0; j < 2; j++)
                                            {
                                                SetBuffDebuff(bf, this.gameObject, buf_text_posy_offset, ajust, buffTurn, buffValue, default, 0, false, false, null);
                                            }
                                            // Clearing after both applications means one chant
                                            // doubles only a single spell.
                                            ClearFastBuff(EVALUTYPE_BUFFDEBUFF.STAR_CHANT, charaData);
                                            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.StarChantFx, base.gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
                                            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl, false, 0, 1f);
                                        }
                                        else
                                        {
                                            SetBuffDebuff(bf, this.gameObject, buf_text_posy_offset, ajust, buffTurn, buffValue, default, 0, false, false, null);
                                        }
                                    }
                                    else
                                    {
                                        SetBuffDebuff(bf, this.gameObject, buf_text_posy_offset, ajust, buffTurn, buffValue, default, 0, false, false, null);
                                    }
                                }
                                else if (_currentMagic.ID == MAGIC.EMAGICID.MG_L_EX_03)
                                {
                                    if (charaData.BuffDEBuffs.FindIndex(delegate (COMDATA.BUFFDEBUFF bd)
                                    {
                                        return bd.ID == BU.EBUFFDEBUFFID.BD_STAR_CHANT;
                                    }) != -1)
                                    {
                                        for (int k = 0; k < 2; k++)
                                        {
                                            SetBuffDebuff(bf, this.gameObject, buf_text_posy_offset, ajust, buffTurn, buffValue, default, 0, false, false, null);
                                        }
                                        ClearFastBuff(EVALUTYPE_BUFFDEBUFF.STAR_CHANT, charaData);
                                        SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.StarChantFx, base.gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
                                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl, false, 0, 1f);
                                    }
                                }
                                else
                                {
                                    SetBuffDebuff(bf, this.gameObject, buf_text_posy_offset, ajust, buffTurn, buffValue, default, 0, false, false, null);
                                }
                                // This moves the next buff's pop text down by one step.
                                buf_text_posy_offset += _battleActionManagerVariable.PopTextAjustYNext;
                            }
                        });
                    }
                }
            }
            // The result does not depend on the buffs applied above.
            return value;
        }

        /// <summary>
        /// Passes the group ID straight to BattleManager, which handles the spawning.
        /// </summary>
        private void Reinforcements(ENEMY.EENEMYGROUPID eENEMYGROUPID)
        {
            SingletonMonoBehaviour<BattleManager>.Ins.Reinforcements(eENEMYGROUPID);
        }

        /// <summary>
        /// An enemy action that takes lacrima from the player's first lacrima entry. The loss is
        /// shown on the target, or a miss text is shown when there is nothing to take.
        /// </summary>
        private void ActionLacrimaItem(GameObject targetgameObject, int seq)
        {
            bool miss = false;
            int lacrimaLoss = 0;
            if (this._saveData.lacrimaDatas[0].Number > 0)
            {
                // The loss is 10 percent rounded up. For example, 25 gives 2.5, which becomes 3.
                // Any count of 1 to 9 gives 1, so any positive count loses at least 1.
                lacrimaLoss = Mathf.CeilToInt((float)this._saveData.lacrimaDatas[0].Number * 0.1f);
                if (lacrimaLoss > 0)
                {
                    LacrimaData lacrimaData = new LacrimaData();
                    lacrimaData.eLACRIMAID = LA.ELACRIMAID.LIFE;
                    lacrimaData.Number = -lacrimaLoss;
                    // The loss is passed as a negative number with the DECREMENT effect type, so
                    // the lacrima UI shows a decrease.
                    SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LACRIMA).GetComponent<BDUILacrimaManager>().GetLacrima(lacrimaData, EFFECTTYPE.DECREMENT);
                }
                else
                {
                    miss = true;
                }
            }
            else
            {
                miss = true;
            }
            string pop_text = "";
            // A miss pops the localized miss text on the target through the same damage pop path
            // that attacks use, and nothing is deducted.
            if (miss)
            {
                pop_text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MISS);
                base.StartCoroutine(this.WaitPopDamage(targetgameObject, pop_text, MAGIC.EMAGICKIND.DMG, 0f, false, 0f, 0f, 0f));
                return;
            }
            // The pop text is the lacrima title, a minus sign and the amount lost, shown on the
            // target as a debuff-style text.
            pop_text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_TITLE_LACRIMA.ToString()) + "-" + lacrimaLoss.ToString();
            base.StartCoroutine(targetgameObject.GetComponent<BattleActionManager>().PopOther_wait(ECHARATYPE.PLAYER, seq, pop_text, MAGIC.EMAGICKIND.NONE, 0.2f, 50f, 26f, null, null, null, true, EBUFFCATEGORY.DEBUFF));
        }

        /// <summary>
        /// An enemy action that picks one item from the player's inventory at random. Only
        /// single-target potions and aethers outside the excluded ID ranges can be stolen. A stolen
        /// item is removed from the save data and its effect is applied to this stealing character.
        /// </summary>
        private void ActionStealItem(GameObject targetgameObject, int seq)
        {
            // The random index is also used for the final RemoveAt, so both steps refer to the
            // same slot.
            int index = CALBETECRandom.Range(0, this._saveData.itemDatas.Count);
            ITEM.Item item = SingletonMonoBehaviour<GameManager>.Ins.itemMaster.Items.Find((ITEM.Item i) => i.ID == this._saveData.itemDatas[index].eITEMID);
            // 盗宝アイテム判定
            bool miss = false;
            // Item types other than POTION and AETHER always miss.
            switch (item.eITEMTYPE)
            {
                case ITEM.EITEMTYPE.POTION:
                case ITEM.EITEMTYPE.AETHER:
                    if (item.RANGE)
                    {
                        miss = true;
                    }
                    // These unsigned range checks exclude IT_RedBeeDrop and the two IDs after it,
                    // IT_RandomStatusWhite and the seven IDs after it, and IT_HighResurrection.
                    if ((uint)(item.ID - ITEM.EITEMID.IT_RedBeeDrop) <= 2 || (uint)(item.ID - ITEM.EITEMID.IT_RandomStatusWhite) <= 7u || item.ID == ITEM.EITEMID.IT_HighResurrection)
                    {
                        miss = true;
                    }
                    break;
                default:
                    miss = true;
                    break;
            }
            string text = "";
            if (miss)
            {
                text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MISS);
                base.StartCoroutine(this.WaitPopDamage(targetgameObject, text, MAGIC.EMAGICKIND.DMG, 0f, false, 0f, 0f, 0f));
                return;
            }
            // The target shows a minus sign and the item's localized name.
            text = "-" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, item.ID.ToString());
            base.StartCoroutine(targetgameObject.GetComponent<BattleActionManager>().PopOther_wait(ECHARATYPE.PLAYER, seq, text, MAGIC.EMAGICKIND.NONE, 0.2f, 50f, 26f, null, null, null, true, EBUFFCATEGORY.DEBUFF));
            // EatItem is given the ID rather than the list entry, so removing the entry right
            // after still leaves the coroutine its item.
            base.StartCoroutine(this.EatItem(item.ID));
            this._saveData.itemDatas.RemoveAt(index);
        }

        /// <summary>
        /// Applies a stolen item's effect to this character after a 0.2 second wait. It handles HP
        /// healing, the BUFF sub kinds, and extending the turns of current buffs.
        /// </summary>
        private IEnumerator EatItem(ITEM.EITEMID id)
        {
            yield return new WaitForSeconds(0.2f);
            // アイテムの効果発動
            ITEM.Item item = SingletonMonoBehaviour<GameManager>.Ins.itemMaster.Items.Find((ITEM.Item it) => it.ID == id);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(item.SE, 1f);
            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(item.ITEMMAGIC.FX, base.gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
            string text = "";
            switch (item.ITEMVALUE.EITEM_CATEGORY)
            {
                case EITEM_CATEGORY.HP_HEAL:
                    int healAmount = 0;
                    // 固定値
                    if (item.ITEMVALUE.FIXED_VALUE_FLG)
                    {
                        healAmount = (int)item.ITEMVALUE.VALUE;
                    }
                    // 最大パーセンテージ
                    else
                    {
                        // A non-fixed value is a fraction of maximum Hp. For example, a value of
                        // 0.3 with Hp 200 heals 60.
                        healAmount = Mathf.RoundToInt((float)this.charaData.Hp * item.ITEMVALUE.VALUE);
                    }
                    // 普通の回復
                    if (this.charaData.Hp > this.charaData.currentHp + healAmount)
                    {
                        this.charaData.currentHp += healAmount;
                    }
                    // 最大回復
                    else
                    {
                        // An overflowing heal is cut to the missing HP. For example, Hp 100,
                        // current 90 and a heal of 20 heals only 10. A heal that reaches exactly
                        // the maximum also takes this path, with the same result.
                        healAmount = this.charaData.Hp - this.charaData.currentHp;
                        this.charaData.currentHp = this.charaData.Hp;
                    }
                    base.StartCoroutine(this.WaitPopDamage(base.gameObject, healAmount.ToString(), MAGIC.EMAGICKIND.HEAL, 0f, false, 0f, 0f, 10f));
                    break;
                case EITEM_CATEGORY.BUFF_DEBUFF:
                    // Only BUFF sub kinds are applied. Other sub kinds of the item's magic are
                    // ignored.
                    foreach (MAGIC.MagicSubKindData magicSubKindData in item.ITEMMAGIC.eMAGICKINDs)
                    {
                        if (magicSubKindData.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.BUFF)
                        {
                            foreach (BuffDebuffIndividualData bd in magicSubKindData.BUFFDEBUFFIDs)
                            {
                                // Zero turns and zero value are passed, so the duration and amount
                                // come from however SetBuffDebuff treats those defaults.
                                this.SetBuffDebuff(bd, base.gameObject, 0f, null, 0, 0f, null, 0, false, false, null);
                            }
                        }
                    }
                    break;
                case EITEM_CATEGORY.BUFF_TURNUP:
                    // 味方はバフターン+1
                    foreach (BUFFDEBUFF buffdebuff in this.charaData.BuffDEBuffs)
                    {
                        // Only buffs are extended, and debuffs on the character keep their turns.
                        // The item value is truncated to an int before it is added.
                        if (buffdebuff.CATEGORY == EBUFFCATEGORY.BUFF)
                        {
                            buffdebuff.TURN += (int)item.ITEMVALUE.VALUE;
                        }
                    }
                    text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_MAGIC_SUB_KIND_BUFF_TURNUP.ToString());
                    base.StartCoroutine(PopOther_wait(this.charaData.eCHARATYPE, this.charaData.SEQ, text, MAGIC.EMAGICKIND.NONE, 0f, 0f, 26f, null, null, null, true, EBUFFCATEGORY.BUFF));
                    break;
            }
        }

        /// <summary>
        /// Applies an item to this character in two passes. The first switch works out an amount
        /// from the item's main magic kind. The second applies that amount, or, for other kinds,
        /// applies the item's buff and debuff effects.
        /// </summary>
        public void UseItem(ITEM.EITEMID id)
        {
            Debug.Log("新アイテムロジック");
            // アイテムの効果発動
            ITEM.Item item = SingletonMonoBehaviour<GameManager>.Ins.itemMaster.Items.Find((ITEM.Item it) => it.ID == id);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(item.SE, 1f);
            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(item.ITEMMAGIC.FX, base.gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
            string text = "";
            float amount = 0f;
            // HP heals and resurrection measure against the character's Hp, and MP heals against
            // the shared MP cap. Other kinds use the raw item value.
            switch (item.ITEMMAGIC.MAIN_KIND)
            {
                case MAGIC.EMAGICKIND.HEAL_MP:
                    // MP is capped at CommonData.MaxMP here and in the HEAL_MP branch below.
                    amount = this.GetValue(item.ITEMVALUE, this.charaData.currentMp, CommonData.MaxMP);
                    break;
                case MAGIC.EMAGICKIND.HEAL:
                case MAGIC.EMAGICKIND.RESURRECTION:
                    amount = this.GetValue(item.ITEMVALUE, this.charaData.currentHp, this.charaData.Hp);
                    break;
                default:
                    amount = item.ITEMVALUE.VALUE;
                    break;
            }
            switch (item.ITEMMAGIC.MAIN_KIND)
            {
                case MAGIC.EMAGICKIND.HEAL:
                    // Healing does nothing to a dead character. It falls through to the break with
                    // no pop text shown.
                    if (!this.charaData.DeathFlg)
                    {
                        if (this.charaData.Hp > this.charaData.currentHp + (int)amount)
                        {
                            this.charaData.currentHp += (int)amount;
                        }
                        else
                        {
                            // The displayed amount is cut to what was actually restored, the same
                            // way as in EatItem.
                            amount = this.charaData.Hp - this.charaData.currentHp;
                            this.charaData.currentHp = this.charaData.Hp;
                        }
                        base.StartCoroutine(this.WaitPopDamage(base.gameObject, amount.ToString(), MAGIC.EMAGICKIND.HEAL, 0f, false, 0f, 0f, 10f));
                        // Returning here skips the break that the dead-character case falls
                        // through to.
                        return;
                    }
                    break;
                case MAGIC.EMAGICKIND.HEAL_MP:
                    if (!this.charaData.DeathFlg)
                    {
                        if (CommonData.MaxMP > this.charaData.currentMp + (int)amount)
                        {
                            this.charaData.currentMp += (int)amount;
                        }
                        else
                        {
                            amount = CommonData.MaxMP - this.charaData.currentMp;
                            this.charaData.currentMp = CommonData.MaxMP;
                        }
                        base.StartCoroutine(this.WaitPopDamage(base.gameObject, amount.ToString(), MAGIC.EMAGICKIND.HEAL_MP, 0f, false, 0f, 0f, 10f));
                        return;
                    }
                    break;
                case MAGIC.EMAGICKIND.RESURRECTION:
                    // 回復してから戦闘開始
                    if (this.charaData.DeathFlg)
                    {
                        // Resurrection acts only on a dead character and is ignored on a living
                        // one. The death flag is cleared first, and the Animator is sent the ready
                        // trigger.
                        this.charaData.DeathFlg = false;
                        base.gameObject.GetComponent<Animator>().SetTrigger("ready");
                        // The HP gain is capped at Hp. The pop text still shows the computed
                        // amount, not the capped one.
                        if (this.charaData.Hp > this.charaData.currentHp + (int)amount)
                        {
                            this.charaData.currentHp += (int)amount;
                        }
                        else
                        {
                            this.charaData.currentHp = this.charaData.Hp;
                        }
                        // After revival, guard is cancelled and terrain effects are applied again,
                        // so the character re-enters battle in a consistent state.
                        this.CancelGuardAction();
                        BattleActionManager component = GetBattleActionManager(base.gameObject);
                        SingletonMonoBehaviour<BattleManager>.Ins.ApplyTerrainEffect(component);
                        base.StartCoroutine(this.WaitPopDamage(base.gameObject, amount.ToString(), MAGIC.EMAGICKIND.HEAL, 0f, false, 0f, 0f, 10f));
                        return;
                    }
                    break;
                default:
                    {
                        // Kinds without a heal are handled by the item's category. Categories not
                        // listed do nothing.
                        switch (item.ITEMVALUE.EITEM_CATEGORY)
                        {
                            case EITEM_CATEGORY.BUFF_DEBUFF:
                                foreach (MAGIC.MagicSubKindData magicSubKindData in item.ITEMMAGIC.eMAGICKINDs)
                                {
                                    MAGIC.EMAGIC_SUB_KIND emagic_SUB_KIND = magicSubKindData.eMAGIC_SUB_KIND;
                                    // The unsigned compare accepts BUFF and the sub kind value
                                    // right after it.
                                    if ((uint)(emagic_SUB_KIND - MAGIC.EMAGIC_SUB_KIND.BUFF) <= 1U)
                                    {
                                        foreach (BuffDebuffIndividualData bd in magicSubKindData.BUFFDEBUFFIDs)
                                        {
                                            this.SetBuffDebuff(bd, base.gameObject, 0f, null, 0, 0f, null, 0, false, false, null);
                                        }
                                    }
                                    else if (emagic_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.DEBUFF_CLEAR)
                                    {
                                        // Clears the character's debuffs. The meaning of -1 and
                                        // true depends on UtilityManager.ClearDebuffBuff.
                                        SingletonMonoBehaviour<UtilityManager>.Ins.ClearDebuffBuff(EBUFFCATEGORY.DEBUFF, -1, this.charaData, true);
                                    }
                                }
                                break;
                            // Unlike EatItem, this branch only shows the turn-up text and does not
                            // change any buff turns.
                            case EITEM_CATEGORY.BUFF_TURNUP:
                                text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_MAGIC_SUB_KIND_BUFF_TURNUP.ToString());
                                base.StartCoroutine(this.PopOther_wait(this.charaData.eCHARATYPE, this.charaData.SEQ, text, MAGIC.EMAGICKIND.NONE, 0f, 0f, 26f, null, null, null, true, EBUFFCATEGORY.BUFF));
                                break;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// An enemy action that steals a random card from the target player's TmpDeck. It announces
        /// the steal and records it in the temporary battle data. It marks the matching hand card
        /// empty and then removes the card from the deck.
        /// </summary>
        private void ActionStealMagic(CharaData targetcharaData)
        {
            int index = CALBETECRandom.Range(0, targetcharaData.PlayerData.TmpDeck.Count());
            StringConv stringConv = new StringConv();
            stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_STEAL_SUCCESS);
            stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, targetcharaData.PlayerData.TmpDeck[index].EMAGICID.ToString());
            // The success format string is filled with the stolen magic's localized name, then
            // shown under the stealing spell's name.
            string text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv, false);
            SingletonMonoBehaviour<GIMMICK.BattleGimmickManager>.Ins.GimmickTextPop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, this._currentMagic.ID.ToString()), text);

            // では何を盗んだのか？
            StealClass stealClass = new StealClass();
            // The steal record keeps the slot data and this enemy's data, which lets the card be
            // traced back to the thief later.
            stealClass.eSTEAL_TYPE = ESTEAL_TYPE.MAGIC;
            stealClass.MagicSlotData = targetcharaData.PlayerData.TmpDeck[index];
            stealClass.EnemyData = this.charaData;
            this._saveData.tmpBattleData.StealDatas.Add(stealClass);
            // This lookup reads TmpDeck[index], so it has to run before the RemoveAt below. A hand
            // card is matched by UID, not by reference.
            MAGIC.MagicSlotData magicSlotData = targetcharaData.PlayerData.HandCard.Find((MAGIC.MagicSlotData hc) => hc.UID == targetcharaData.PlayerData.TmpDeck[index].UID);
            if (magicSlotData != null)
            {
                // A stolen card that is currently in hand stays in the hand list but is flagged as
                // empty.
                magicSlotData.EmptyFlg = true;
            }
            targetcharaData.PlayerData.TmpDeck.RemoveAt(index);
        }

        /// <summary>
        /// Sets flags after an action resolves. A non-zero combo value marks the combo tip as read
        /// and sets the chain flag. For damage spells it also records block results on the target
        /// and on this attacker.
        /// </summary>
        private void ActionCheck(CharaData targetCharaData, int ComboValue)
        {
            if (ComboValue != 0)
            {
                SingletonMonoBehaviour<UtilityManager>.Ins.SetReadedTips(ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TIPS_07);
                this.charaData.actionData.CombChainFlg = true;
            }
            // Block flags are only evaluated for DMG main kinds.
            if (this._currentMagic.MAIN_MAGICKIND != MAGIC.EMAGICKIND.DMG)
            {
                return;
            }
            // A total damage of 0 against a value-based block marks the target as having blocked.
            // A block value of 0 marks this attacker as having broken the block. Both can be true
            // at once.
            if (targetCharaData.blockPrm.BlockFlg && targetCharaData.blockPrm.BlockValueFlg)
            {
                if (this._totalDmg == 0)
                {
                    targetCharaData.actionData.BlockFlg = true;
                }
                if (targetCharaData.blockPrm.BlockValue == 0)
                {
                    this.charaData.actionData.BlockBreakFlg = true;
                }
            }
        }

        /// <summary>
        /// Waits, starts the action sound effect, then plays the particle system if one was given.
        /// A null fx still plays the sound.
        /// </summary>
        public IEnumerator PlayRangeFX(GameObject fx, float wait)
        {
            yield return new WaitForSeconds(wait);
            base.StartCoroutine(this.PlayActionSE(true));
            if (fx != null)
            {
                fx.GetComponent<ParticleSystem>().Play();
            }
            yield break;
        }

        /// <summary>
        /// The ALT hook slows time to one fifth, and the other hook to one tenth. Both stay in
        /// effect until something restores timeScale to 1.
        /// </summary>
        public void Event_TimeSlow_ALT()
        {
            Time.timeScale = 0.2f;
        }
        public void Event_TimeSlow()
        {
            Time.timeScale = 0.1f;
        }

        public void Event_TimeNormal()
        {
            Time.timeScale = 1f;
        }

        /// <summary>
        /// The fade length comes from the current magic's MSGWITEDURATION, so the fade matches the
        /// spell's message wait.
        /// </summary>
        public void Event_ComboFade()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.COMBO_HIT, false, 0, 1f);
            base.StartCoroutine(SingletonMonoBehaviour<BattleManager>.Ins.ComboFade(this._currentMagic.MSGWITEDURATION));
        }

        /// <summary>
        /// Plays five layered sound effects at once, then starts the unison fade for the spell's
        /// duration.
        /// </summary>
        public void Event_UnisonFade()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_charge_fire_l, false, 0, 1f);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl, false, 0, 1f);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.COMBO_HIT, false, 0, 1f);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomin, false, 0, 1f);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.DUNGEON_ENTRY, false, 0, 1f);
            base.StartCoroutine(SingletonMonoBehaviour<BattleManager>.Ins.UnisonFade(this._currentMagic.MSGWITEDURATION));
        }

        public void Event_NomalFade()
        {
            base.StartCoroutine(SingletonMonoBehaviour<BattleManager>.Ins.NomalFade(0.7f));
        }

        /// <summary>
        /// Party or enemy placement is flagged only for ranged magic that forces a target. Any
        /// other magic passes false for both flags.
        /// </summary>
        public void Event_SpecialFade()
        {
            bool placeParty = false;
            bool placeEnemy = false;
            if (this._currentMagic.RANGE)
            {
                switch (this._currentMagic.eFORCETARGET)
                {
                    case MAGIC.EFORCETARGET.FORCEPARTYTARGET:
                        placeParty = true;
                        break;
                    case MAGIC.EFORCETARGET.FORCEENEMYTARGET:
                        placeEnemy = true;
                        break;
                }
            }
            var magicHit = this._currentMagic.MSGWITEDURATION;
            base.StartCoroutine(SingletonMonoBehaviour<BattleManager>.Ins.SpecialFade(this.charaData.SEQ, this._fxSeq, placeParty, placeEnemy, magicHit, this._currentMagic.eFORCETARGET, this._currentMagic.EFADEEFFECT, base.gameObject, ECHARATYPE.PLAYER));
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so the wait runs at one tenth speed. The default 0.05
        /// therefore lasts about 0.5 real seconds before timeScale returns to 1.
        /// </summary>
        public IEnumerator CoHitStop(float wait = 0.05f)
        {
            yield return new WaitForSeconds(0.1f);
            Time.timeScale = 0.1f;
            yield return new WaitForSeconds(wait);
            Time.timeScale = 1f;
            yield break;
        }

        /// <summary>
        /// When the effect targets an enemy, that enemy slides to 120 units left of this
        /// character's local x over 0.4 seconds. Event_Pick_Back then returns it.
        /// </summary>
        public void Event_Pick()
        {
            if (this._eFXTARGETCHARATYPE == ECHARATYPE.ENEMY && SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._fxSeq] != null)
            {
                SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._fxSeq].transform.DOLocalMove(new Vector3(base.gameObject.transform.localPosition.x - 120f, base.gameObject.transform.localPosition.y), 0.4f).SetEase(Ease.OutSine);
            }
        }
        public void Event_Pick_Back()
        {

            // The enemy is sent back to the position stored in its charaData, so this works even
            // if Event_Pick moved it somewhere else.
            if (this._eFXTARGETCHARATYPE == ECHARATYPE.ENEMY && SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._fxSeq] != null)
            {

                SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._fxSeq].transform.DOLocalMove(new Vector3(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._fxSeq].GetComponent<BattleActionManager>().charaData.Pos.x, SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._fxSeq].GetComponent<BattleActionManager>().charaData.Pos.y), 0.35f).SetEase(Ease.OutCirc);
            }
        }
    }
}
