using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using CHAR;
using COMDATA;
using MAGIC;
using BU;

namespace AM
{
    /// <summary>
    /// 行動の実行（次のアクション、アクション開始、敵の着地）と魔法の付帯効果。
    /// </summary>
    public partial class BattleActionManager : MonoBehaviour
    {
        #region アクション実行

        /// <summary>
        /// Starts the queued action at _actionControllCount, which counts from 1: reads its magic
        /// and card slot, picks the target and runs the player or enemy action.
        /// </summary>
        private void NextAction()
        {
            var selectMagic = ActionCoSEQ.ASEQ[_actionControllCount - 1];
            _currentMagic = selectMagic.magic;
            _magicSlotData = selectMagic.magicSlotData;
            _exORMag = 1;
            // Hits are counted per action against its TOTALHIT.
            _cosHit = 0;

            if (charaData.eCHARATYPE == ECHARATYPE.PLAYER)
            {
                TargetCheckPlayer();
                _enemytargetSinglar = _ePREVCHARATYPE == ECHARATYPE.ENEMY;
                DoPlayerAction();
            }
            else
            {
                TargetCheckEnemy();
                _enemytargetSinglar = false;
                DoEnemyAction();
            }
        }

        /// <summary>
        /// The fighter has reached its spot: the action itself starts. A player plays the magic's
        /// ACT animation, whose events call Event_Effect and Event_NextAction; a magic with no ACT
        /// runs its effect at once. An enemy runs its hits through CoEnemyChain.
        /// </summary>
        public void ActionSEQ()
        {
            if (charaData.eCHARATYPE == ECHARATYPE.ENEMY)
            {
                if (_currentMagic.TOTALHIT > 1)
                {
                    StartCoroutine(CoEnemyChain());
                }
                else
                {
                    StartCoroutine(Event_Effect_Enemy(_currentMagic.ENEMYEFFECTWAIT));
                }
                return;
            }

            // Range magic has one shared effect that Event_Effect places on the target side.
            if (_mainEffectRange != null)
            {
                Destroy(_mainEffectRange);
            }
            _mainEffectRange = null;
            if (_currentMagic.RANGE && _currentMagic.FX_Range != null)
            {
                _mainEffectRange = Instantiate(_currentMagic.FX_Range);
                _mainEffectRange.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform, false);
            }

            if (_currentMagic.ACT != "")
            {
                ResetTriggers(GetComponent<Animator>());
                GetComponent<Animator>().SetTrigger(_currentMagic.ACT);
            }
            else
            {
                Event_Effect();
            }
        }

        /// <summary>
        /// Waits, then starts the enemy's action.
        /// </summary>
        private IEnumerator WaitAction(float wait)
        {
            yield return new WaitForSeconds(wait);
            ActionSEQ();
        }

        /// <summary>
        /// Jump attack landing. Both jump tweens call this; only the first landing, while the
        /// ActionFlg set by the jump is still on, starts the action.
        /// </summary>
        private void Landing()
        {
            Event_Landing();
            if (!ActionFlg)
            {
                return;
            }
            ActionFlg = false;
            ActionSEQ();
        }

        /// <summary>
        /// Waits, then fades the sprite to alpha over duration and back to full over the same
        /// time.
        /// </summary>
        private IEnumerator CoWaitFade(GameObject C, float alpha, float duration, float wait)
        {
            yield return new WaitForSeconds(wait);
            var sprite = C.GetComponent<SpriteRenderer>();
            sprite.DOFade(alpha, duration);
            yield return new WaitForSeconds(duration);
            sprite.DOFade(1f, duration);
        }

        /// <summary>
        /// Uses a lantern ability on this character: its sound and effect play here and the
        /// ability's magic is applied as the main kind of an item would be, then its sub-kinds.
        /// </summary>
        public void UseLantanAbility(LANTAN.LantanAbility lantanAbility)
        {
            MAGIC.Magic magic = lantanAbility.AbilityMagic;
            if (magic.FX != null)
            {
                SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(magic.FX, gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
            }

            switch (magic.MAIN_MAGICKIND)
            {
                case EMAGICKIND.HEAL:
                    if (!charaData.DeathFlg)
                    {
                        int heal = magic.MAGLISTs != null && magic.MAGLISTs.Count > 0 ? magic.MAGLISTs[0] : 0;
                        if (magic.PER_FLG)
                        {
                            heal = Mathf.CeilToInt(charaData.Hp * heal / 100f);
                        }
                        if (charaData.Hp > charaData.currentHp + heal)
                        {
                            charaData.currentHp += heal;
                        }
                        else
                        {
                            heal = charaData.Hp - charaData.currentHp;
                            charaData.currentHp = charaData.Hp;
                        }
                        StartCoroutine(WaitPopDamage(gameObject, heal.ToString(), EMAGICKIND.HEAL, 0f, false, 0f, 0f, 10f));
                    }
                    break;
            }

            if (magic.MAGICKINDs == null)
            {
                return;
            }
            foreach (MAGIC.MagicSubKindData magicSub in magic.MAGICKINDs)
            {
                switch (magicSub.eMAGIC_SUB_KIND)
                {
                    case EMAGIC_SUB_KIND.BUFF:
                    case EMAGIC_SUB_KIND.SELF_BUFF:
                    case EMAGIC_SUB_KIND.DEBUFF:
                        float offset = _battleActionManagerVariable.PopTextAjustY;
                        foreach (BuffDebuffIndividualData bd in magicSub.BUFFDEBUFFIDs)
                        {
                            SetBuffDebuff(bd, gameObject, offset);
                            offset += _battleActionManagerVariable.PopTextAjustYNext;
                        }
                        break;
                    case EMAGIC_SUB_KIND.DEBUFF_CLEAR:
                        SingletonMonoBehaviour<UtilityManager>.Ins.ClearDebuffBuff(EBUFFCATEGORY.DEBUFF, -1, charaData, true);
                        break;
                    case EMAGIC_SUB_KIND.BUFF_CLEAR:
                        SingletonMonoBehaviour<UtilityManager>.Ins.ClearDebuffBuff(EBUFFCATEGORY.BUFF, magicSub.EX_VALUE, charaData, true);
                        break;
                }
            }
        }
        #endregion

        #region 魔法付帯効果（対象）

        /// <summary>
        /// Applies the magic's sub-kinds to the target picked by TARGETCHARATYPE and SEQ, on the
        /// last hit. Debuffs and buffs get the caster's ability turns and the slot's singular
        /// bonuses (BuffDebuffPass.ApplyDebuff, BuffDebuffPass.ApplyBuff); clears and turn-ups act
        /// on the target's entries. The return value is always the empty constant.
        /// </summary>
        private string ApplyMagicKindSub(ECHARATYPE TARGETCHARATYPE, int SEQ, ref string WR, ref string DEBUFF_STR, ref EDAMGETYPE eDAMGETYPE, float iret, List<MAGIC.MagicSubKindData> magicSubKindDatas, CalcDamageData calcDamage)
        {
            const string value = "";
            if (magicSubKindDatas == null)
            {
                return value;
            }

            var locals = new MagicKindSubLocals();
            locals.owner = this;
            locals.calcDamage = calcDamage;
            locals.targetGameObject = TARGETCHARATYPE == ECHARATYPE.PLAYER
                ? SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ]
                : SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ];
            locals.targetCharaData = GetBattleActionManager(locals.targetGameObject).charaData;
            // Same ID range as ApplyMagicKindSubSelf: 3000 to 3004 take no MP-cost turn bonus.
            locals.notCostAdjust = (uint)((int)_currentMagic.ID - 3000) <= 4U;

            foreach (MAGIC.MagicSubKindData magicSub in magicSubKindDatas)
            {
                switch (magicSub.eMAGIC_SUB_KIND)
                {
                    case EMAGIC_SUB_KIND.DEBUFF:
                        {
                            // A dead target takes no new debuff.
                            if (locals.targetCharaData.DeathFlg)
                            {
                                break;
                            }
                            locals.buf_text_posy_offset = _battleActionManagerVariable.PopTextAjustY;
                            var debuff = new BuffDebuffPass();
                            debuff.locals = locals;
                            debuff.abiturnDEBUFF = SingletonMonoBehaviour<UtilityManager>.Ins.GetAbilityDebuffTurn(charaData);
                            magicSub.BUFFDEBUFFIDs.ForEach(debuff.ApplyDebuff);
                        }
                        break;
                    case EMAGIC_SUB_KIND.BUFF:
                        {
                            locals.buf_text_posy_offset = _battleActionManagerVariable.PopTextAjustY;
                            var buff = new BuffDebuffPass();
                            buff.locals = locals;
                            buff.abiturnBUFF = SingletonMonoBehaviour<UtilityManager>.Ins.GetAbilityBuffTurn(charaData);
                            magicSub.BUFFDEBUFFIDs.ForEach(buff.ApplyBuff);
                        }
                        break;
                    case EMAGIC_SUB_KIND.BUFF_CLEAR:
                        // MG_AB_SKIP_DEBUFFCLEAR clears the buffs of every living enemy, once per
                        // action; WaitBack lowers the flag again.
                        if (_currentMagic.ID == EMAGICID.MG_AB_SKIP_DEBUFFCLEAR)
                        {
                            if (!MG_AB_SKIP_DEBUFFCLEAR_FLG)
                            {
                                foreach (GameObject enemy in SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs)
                                {
                                    if (!GetBattleActionManager(enemy).charaData.DeathFlg)
                                    {
                                        SingletonMonoBehaviour<UtilityManager>.Ins.ClearDebuffBuff(EBUFFCATEGORY.BUFF, magicSub.EX_VALUE, GetBattleActionManager(enemy).charaData, true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            SingletonMonoBehaviour<UtilityManager>.Ins.ClearDebuffBuff(EBUFFCATEGORY.BUFF, magicSub.EX_VALUE, locals.targetCharaData, true);
                        }
                        break;
                    case EMAGIC_SUB_KIND.DEBUFF_CLEAR:
                        // MG_AB_SKIP_DEBUFFCLEAR clears the debuffs of every living party member.
                        if (_currentMagic.ID == EMAGICID.MG_AB_SKIP_DEBUFFCLEAR)
                        {
                            if (!MG_AB_SKIP_DEBUFFCLEAR_FLG)
                            {
                                foreach (GameObject chara in SingletonMonoBehaviour<BattleManager>.Ins.BCHARs)
                                {
                                    if (!GetBattleActionManager(chara).charaData.DeathFlg)
                                    {
                                        SingletonMonoBehaviour<UtilityManager>.Ins.ClearDebuffBuff(EBUFFCATEGORY.DEBUFF, -1, GetBattleActionManager(chara).charaData, true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            SingletonMonoBehaviour<UtilityManager>.Ins.ClearDebuffBuff(EBUFFCATEGORY.DEBUFF, -1, locals.targetCharaData, true);
                        }
                        break;
                    case EMAGIC_SUB_KIND.BUFF_TURNUP:
                    case EMAGIC_SUB_KIND.DEBUFF_TURNUP:
                        {
                            EBUFFCATEGORY category = magicSub.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BUFF_TURNUP ? EBUFFCATEGORY.BUFF : EBUFFCATEGORY.DEBUFF;
                            foreach (BUFFDEBUFF buffdebuff in locals.targetCharaData.BuffDEBuffs)
                            {
                                if (buffdebuff.CATEGORY == category)
                                {
                                    buffdebuff.TURN += magicSub.EX_VALUE;
                                }
                            }
                            string text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_MAGIC_SUB_KIND_.ToString() + magicSub.eMAGIC_SUB_KIND.ToString());
                            StartCoroutine(GetBattleActionManager(locals.targetGameObject).PopOther_wait(locals.targetCharaData.eCHARATYPE, locals.targetCharaData.SEQ, text, EMAGICKIND.NONE, 0f, 0f, 26f, null, null, null, true, category));
                        }
                        break;
                }
            }

            if (_currentMagic.ID == EMAGICID.MG_AB_SKIP_DEBUFFCLEAR)
            {
                MG_AB_SKIP_DEBUFFCLEAR_FLG = true;
            }
            return value;
        }
        #endregion
    }
}
