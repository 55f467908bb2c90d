/*
 * Runs the steps that follow a battle character's action: jump and landing effects, the
 * after-effects of the magic just used, and moving to the next queued action. Event_NextAction
 * applies summon visuals, magic side effects, fixed and singular buffs, reflect and status checks,
 * and the Satan-state check, then realigns enemies. It then may hand control to an assist action
 * or end early on stun, and otherwise calls SubNextAction. SubNextAction advances
 * _actionControllCount through ActionCoSEQ.ASEQ and either starts NextAction or finishes with
 * Return or ActionEnd. CheckSatan and CheckRelease share _currentMagic, _releaseflg and
 * charaData.SubAnimatorFlg to switch the CH_Mirajane player into and out of its sub animator
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AUDIO;
using Cysharp.Threading.Tasks;
using COMDATA;
using CHAR;
using DG.Tweening;
using DamageNumbersPro;
using GIMMICK;
using MAGIC;
using UnityEngine;
using TMPro;
using BU;

namespace AM
{
    public partial class BattleActionManager : MonoBehaviour
    {
        /// <summary>
        /// Spawns the small dash particle under the BattleManager object and plays the jump sound,
        /// and starts the Event_Jumping_SE coroutine alongside them.
        /// </summary>
        public void Event_Jump()
        {
            StartCoroutine(Event_Jumping_SE());
            // SetParent with worldPositionStays false keeps the new object's local values, so the
            // position set next is read in the BattleManager's local space.
            GameObject gameObject = Instantiate(_dash_S_FxPrefab);
            gameObject.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform, false);
            // The effect sits 30 units right and 40 up from this character's local coordinates;
            // the two-argument Vector3 leaves z at 0.
            gameObject.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x + 30, this.gameObject.transform.localPosition.y + 40);
            gameObject.GetComponent<ParticleSystem>().Play();
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.JUMPING_A);
        }

        /// <summary>
        /// Landing counterpart of Event_Jump: a medium dash particle 40 units above the character's
        /// local coordinates with no x shift, plus the landing sound.
        /// </summary>
        public void Event_Landing()
        {
            GameObject gameObject = Instantiate(_dash_M_FxPrefab);
            gameObject.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform, false);
            gameObject.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y + 40);
            gameObject.GetComponent<ParticleSystem>().Play();
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.LANDING_A);
        }

        /// <summary>
        /// Public parameterless entry that always allows assist; it forwards to the private
        /// overload with true.
        /// </summary>
        public void Event_NextAction()
        {
            Event_NextAction(true);
        }

        /// <summary>
        /// Passing false skips the summon visual, every post-magic effect block and the assist
        /// attempt, but still clears OUTCLOTH, checks the party, realigns enemies, honours the stun
        /// flag and continues with SubNextAction.
        /// </summary>
        private void Event_NextAction(bool canassistflg = true)
        {
            Debug.Log($"call Event_NextAction eCHARATYPE {charaData.eCHARATYPE} SEQ : {charaData.SEQ}");

            // The summon visual is shown only when a magic was used in this action and assist
            // handling is allowed.
            if (_currentMagic != null
            && canassistflg)
            {
                // シン召喚
                this.StartSummonVisible(this._currentMagic.ID, this._currentMagic.ELEMENT, true);
            }

            // The flag is cleared right after the OUTCLOTH buff is cleared, so a later call in the
            // same action does not clear it again.
            if (_outcloth == true)
            {
                ClearFastBuff(EVALUTYPE_BUFFDEBUFF.OUTCLOTH, charaData);
                _outcloth = false;
            }

            // The live lists are refreshed before the count is read; with no live party member the
            // action ends at once and nothing below, including assist, runs.
            SingletonMonoBehaviour<BattleManager>.Ins.UPDLiveSEQ();
            if (SingletonMonoBehaviour<BattleManager>.Ins.LivePartySEQs.Count == 0)
            {
                // 行動キャラが全滅した場合
                this.ActionEnd();
                return;
            }


            // 行動後のアニメーション処理
            if (canassistflg && _currentMagic is not null)
            {
                // Side effects are applied only when the magic lists at least one MAGICKIND; an
                // empty or null list skips this step.
                if (this._currentMagic is not null
                        && this._currentMagic.MAGICKINDs is not null
                        && this._currentMagic.MAGICKINDs.Count > 0)
                {
                    // 魔法付帯効果（自分以外対象）
                    this.ApplyMagicKindSubSelf(this._currentMagic.MAGICKINDs);
                }

                // These two magic IDs add a fixed buff only while the sub animator is active;
                // other IDs add nothing here.
                switch (this._currentMagic.ID)
                {
                    case EMAGICID.MG_MJ_SEILA:
                        // シェイラシステム (召喚時のみ)
                        if (charaData.SubAnimatorFlg == true)
                        {
                            BuffDebuffIndividualData buffDebuff = new BuffDebuffIndividualData();

                            buffDebuff.EBUFFDEBUFFID = EBUFFDEBUFFID.BD_EXATTACK_ELFMAN;
                            // Turn count is 2 plus the ability bonus, so an ability bonus of 1
                            // gives a 3-turn buff with VALUE 4.
                            buffDebuff.TURN = 2 + SingletonMonoBehaviour<UtilityManager>.Ins.GetAbilityBuffTurn(charaData);
                            buffDebuff.VALUE = 4;
                            SetBuffDebuff(buffDebuff, this.gameObject);
                        }
                        break;
                    case EMAGICID.MG_MJ_AREGRIA:
                        // アレグリアシステム (召喚時のみ)
                        if (charaData.SubAnimatorFlg == true)
                        {
                            BuffDebuffIndividualData buffDebuff = new BuffDebuffIndividualData();

                            buffDebuff.EBUFFDEBUFFID = EBUFFDEBUFFID.BD_ATTACK_S;
                            // Same turn rule as the case above, so an ability bonus of 0 gives
                            // exactly 2 turns.
                            buffDebuff.TURN = 2 + SingletonMonoBehaviour<UtilityManager>.Ins.GetAbilityBuffTurn(charaData);
                            buffDebuff.VALUE = 4;
                            SetBuffDebuff(buffDebuff, this.gameObject);
                        }
                        break;
                }

                _spSatanflg = false;

                if (charaData.eCHARATYPE == ECHARATYPE.PLAYER
                    && _enemytargetSinglar == true && _magicSlotData != null)
                {
                    // The singular bonus comes from the slot's ExMagic, and only the four
                    // buff/debuff kinds below add anything.
                    ESINGULAR eSINGULAR = _magicSlotData.ExMagic.eSINGULAR;

                    switch (eSINGULAR)
                    {
                        case ESINGULAR.BUFF_EXATTACK_ELFMAN:
                        case ESINGULAR.BUFF_ATTACK_S:
                        case ESINGULAR.BUFF_CRITICAL:
                        case ESINGULAR.DEBUFF_BLOCK:
                            // The ability turn bonus is passed to SetBuffDebuff as its turn
                            // argument, separate from the TURN set on the buff data.
                            int spcost = SingletonMonoBehaviour<UtilityManager>.Ins.GetAbilityBuffTurn(this.gameObject.GetComponent<BattleActionManager>().charaData);
                            // The master row must match both the singular kind and the MP cost of
                            // the magic just used, so one singular kind can give different buffs
                            // at different costs.
                            MagicMaster.SingularBuffCOST singularBuffcost = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAG_SINGULARG_BUFFsC.Find(sb =>
                            {
                                return sb.eSINGULAR == _magicSlotData.ExMagic.eSINGULAR
                                        && sb.MP == _currentMagic.MPCOST;
                            });

                            BuffDebuffIndividualData buffDebuffIndividual = new BuffDebuffIndividualData();
                            buffDebuffIndividual.EBUFFDEBUFFID = singularBuffcost.eBUFFDEBUFFID;
                            // Buff length is the table turn plus _focusTurn; a table Turn of 2
                            // with _focusTurn 1 gives 3.
                            buffDebuffIndividual.TURN = ((int)singularBuffcost.Turn) + this._focusTurn;
                            buffDebuffIndividual.VALUE = singularBuffcost.Value;

                            SetBuffDebuff(
                                buffDebuffIndividual,
                                this.gameObject,
                                buf_text_posy_offset: 0,
                                buff_text_pos_offset: new Vector3(_currentMagic.BUFF_DEBUFF_POP_TEXT_OFFSET.x, _currentMagic.BUFF_DEBUFF_POP_TEXT_OFFSET.y),
                                turn: spcost,
                                value: 0,
                                adjustPos: new Vector3(5f, 10f)
                            );
                            break;
                    }
                }

                // A STRONG_ATTACK aimed at enemies checks the reflect buff of the enemy at _fxSeq,
                // the enemy the effect targeted.
                if (_eFXTARGETCHARATYPE == ECHARATYPE.ENEMY
                    && _currentMagic.MAIN_MAGICKIND == EMAGICKIND.STRONG_ATTACK)
                {
                    // シン召喚・シングル時攻撃を取得
                    this.CheckReflectBuff(
                        SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[this._fxSeq]
                        .GetComponent<BattleActionManager>().charaData
                    );
                }
                // Only MBP-type status damage is applied at this point; other damage-over-time
                // kinds are not handled by this call.
                CheckStatusEffectDamage(EVALUTYPE_BUFFDEBUFF.MBP);
                // 麻痺足止め呪いチェック
                CheckParalize();
                // The Satan state is checked after status damage and paralysis, so a release can
                // still switch animators and clear cards before the next action is chosen.
                CheckSatan();
            }

            // 次のアクション
            SingletonMonoBehaviour<BattleManager>.Ins.Aligment_E();

            // Assist is attempted only once per action; when AssistAction returns true, this
            // method stops and SubNextAction is not called from here.
            if (canassistflg && _doAssistFlg == false)
            {
                _assistWaitFlg = this.AssistAction();
                if (_assistWaitFlg)
                {
                    return;
                }
            }
            // The stun flag set through SetPlayerStun ends the sequence with Return instead of
            // moving to the next queued action.
            if (_playerStunFlg)
            {
                Debug.Log("反射:電撃によってアクション中断エンド");
                this.Return();
                return;
            }
            SubNextAction();
        }

        /// <summary>
        /// Only the CH_Mirajane player is affected. The release block runs first; entering the sub
        /// state runs after it, so a non-forced magic with CHANGE_SUB_ANIMATOR set can leave and
        /// re-enter the sub state in one call.
        /// </summary>
        public void CheckSatan(bool force = false)
        {

            bool outt = false;
            if (charaData.PlayerData.eCHARAID == CHAR.ECHARAID.CH_Mirajane && charaData.eCHARATYPE == ECHARATYPE.PLAYER)
            {
                bool cAnimflg = false;
                if (_currentMagic is not null)
                {
                    // A magic that changes the main animator asks CheckRelease to force a release,
                    // which also strips every CARDCOUNT buff.
                    cAnimflg = CheckRelease(_currentMagic.CHANGE_MAIN_ANIMATOR);
                }
                // The skip-release magic forces the immediate release path even when the caller
                // passed false.
                if (_currentMagic.ID == EMAGICID.MG_AB_SKIP_SATAN_RELEASE)
                {
                    force = true;
                }
                if (force)
                {
                    cAnimflg = force;
                }

                // Release happens only while the sub animator is active; _releaseflg then makes
                // SubNextAction skip queued SATAN_FLG actions.
                if (charaData.SubAnimatorFlg && cAnimflg)
                {
                    _releaseflg = true;
                    // The SATANSOUL master row supplies the effect, the sound and the HP fraction
                    // used for the release damage below.
                    BuffDebuff satanbuffer = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == EBUFFDEBUFFID.BD_SATANSOUL);
                    // A forced release shows the release message, removes every SATANSOUL buff and
                    // plays its effect and sound, and deals no HP damage.
                    if (force)
                    {
                        // リセットするときは即座に
                        StartCoroutine(PopOther(charaData.eCHARATYPE,
                            charaData.SEQ,
                            SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_RELEASE_SATAN_SOUL_MESSAGE),
                            EMAGICKIND.NONE, 0, 20f, 1.8f, 26f, 0.05f));

                        charaData.BuffDEBuffs.RemoveAll(b => b.ID == EBUFFDEBUFFID.BD_SATANSOUL);
                        SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(satanbuffer.EFFECT_REFLECT, this.gameObject.transform);
                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(satanbuffer.SE);
                    }
                    else if (_currentMagic.CHANGE_MAIN_ANIMATOR == false || _currentMagic.ID == EMAGICID.MG_MJ_KAIHOU)
                    {
                        // リセットするときは即座に
                        SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(satanbuffer.EFFECT_REFLECT, this.gameObject.transform);
                        // On a non-forced release the effect and sound play only for magic that
                        // does not change the main animator, or for KAIHOU.
                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(satanbuffer.SE);
                    }

                    // リセット時にダメージ
                    if (!force && SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Count > 0)
                    {

                        // The cost is Hp times the buff VALUE, rounded up: Hp 1000 with VALUE 0.1
                        // costs 100.
                        int damage = (int)(Mathf.Ceil(charaData.Hp * satanbuffer.VALUE));
                        if (charaData.currentHp > damage)
                        {

                            charaData.currentHp -= damage;
                            PopDamge(this.gameObject, damage.ToString(), EMAGICKIND.DMG);
                        }
                        else
                        {
                            // The cost cannot kill: with currentHp 50 and a cost of 100, the popup
                            // shows 49 and HP is left at 1.
                            damage = charaData.currentHp - 1;
                            PopDamge(this.gameObject, damage.ToString(), EMAGICKIND.DMG);
                            charaData.currentHp = 1;
                        }
                    }
                    // Both the main animator and its triggers are reset, so no stale sub-state
                    // trigger fires after the switch.
                    charaData.SubAnimatorFlg = false;
                    SingletonMonoBehaviour<BattleManager>.Ins.setAnimation(this.gameObject, charaData);
                    ResetTriggers(GetComponent<Animator>());

                    // ミラアニメ中核ゴミとる　
                    charaData.PlayerData.CurrentDeck.RemoveAll(c => c.EMAGICID == EMAGICID.MG_MJ_SOUL_INSTICTER
                                                                            || c.EMAGICID == EMAGICID.MG_MJ_EVIL_EXPLOSION
                                                                            || c.EMAGICID == EMAGICID.MG_MJ_EVIL_RUSH
                                                                            || c.EMAGICID == EMAGICID.MG_MJ_EVIL_SATAN_BLAST
                                                                            || c.EMAGICID == EMAGICID.MG_MJ_DARKNES_STREAM);

                    // 手札の使えないやつけす　
                    foreach (MagicSlotData magicSlotData in charaData.PlayerData.HandCard)
                    {
                        // Hand slots holding SATAN_FLG magic are marked empty rather than removed,
                        // so the hand keeps its slot count.
                        MAGIC.Magic exmagic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == magicSlotData.EMAGICID);
                        if (exmagic.SATAN_FLG)
                        {
                            magicSlotData.EmptyFlg = true;
                        }
                    }

                    // The particle is stopped and destroyed only if it still exists and has a
                    // ParticleSystem.
                    if (Satanfx != null && Satanfx.GetComponent<ParticleSystem>() != null)
                    {
                        Satanfx.GetComponent<ParticleSystem>().Stop();
                        Destroy(Satanfx);
                    }
                }

                // Entering the sub state spawns the Satan particle as a child at the character's
                // origin, clears _releaseflg so queued SATAN_FLG actions run again, and switches
                // to the sub animator.
                if (!force && _currentMagic.CHANGE_SUB_ANIMATOR == true && !charaData.SubAnimatorFlg)
                {
                    Satanfx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.SatanFx);
                    Satanfx.transform.SetParent(this.gameObject.transform);
                    Satanfx.transform.localPosition = Vector3.zero;
                    Satanfx.GetComponent<ParticleSystem>().Play();

                    _releaseflg = false;
                    charaData.SubAnimatorFlg = true;
                    SingletonMonoBehaviour<BattleManager>.Ins.setAnimationSub(this.gameObject, charaData);
                    ResetTriggers(GetComponent<Animator>());
                }

                if (outt)
                {
                    this.gameObject.GetComponent<Animator>().SetTrigger("death_stay");
                }
            }
        }

        /// <summary>
        /// Returns true when the Satan state should end. Forcing always returns true and removes
        /// every CARDCOUNT-ending buff, for any character.
        /// </summary>
        public bool CheckRelease(bool forcerelease = false)
        {
            bool release = false;
            if (forcerelease)
            {
                charaData.BuffDEBuffs.RemoveAll(b => b.ENDTYPE == EENDTYPE.CARDCOUNT);
                release = true;
                return release;
            }


            // Without forcing, only CH_Mirajane can be released, and the SATAN_SOUL magic never
            // releases the state.
            if (charaData.PlayerData.eCHARAID != CHAR.ECHARAID.CH_Mirajane)
            {
                return release;
            }

            if (_currentMagic.ID == MAGIC.EMAGICID.MG_MJ_SATAN_SOUL)
            {
                return release;
            }

            if (charaData.BuffDEBuffs is null)
            {
                return release;
            }
            // ClearFastBuff for SATANSOUL runs on every unforced check before counting, so its
            // result decides whether any CARDCOUNT buff is left; release is true only when none
            // remain.
            this.ClearFastBuff(EVALUTYPE_BUFFDEBUFF.SATANSOUL, charaData);
            if (charaData.BuffDEBuffs.Count(b => b.ENDTYPE == EENDTYPE.CARDCOUNT) == 0)
            {
                release = true;
            }

            return release;
        }

        /// <summary>
        /// Stores the stun flag that Event_NextAction reads after the assist attempt.
        /// </summary>
        public void SetPlayerStun(bool flg)
        {
            _playerStunFlg = flg;
        }

        /// <summary>
        /// _actionControllCount is the number of queued actions already started, and
        /// ASEQ[_actionControllCount - 1] is the one about to run. A dead actor ends the action
        /// without Return.
        /// </summary>
        private void SubNextAction()
        {
            if (charaData.DeathFlg == true)
            {
                Debug.Log("行動キャラが死亡");
                this.ActionEnd();
                return;
            }
            // Extra actions are checked only after the first action, with true when the last
            // queued action has finished.
            if (_actionControllCount != 0)
            {
                // 行動キャり確認
                DoExtraAction(ActionCoSEQ.ASEQ.Count == _actionControllCount);
            }

            // The sequence also ends early once no enemy is alive; every buff's ExUse flag is then
            // reset for the next action.
            if (ActionCoSEQ.ASEQ.Count == _actionControllCount || SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Count == 0)
            {
                Debug.Log("call Return");
                // 全アクション終了
                this.Return();

                foreach (BUFFDEBUFF syre in charaData.BuffDEBuffs)
                {
                    syre.ExUse = false;
                }
            }
            else if (ActionCoSEQ.ASEQ.Count > _actionControllCount)
            {
                // 続けてアクションがあった場合
                _actionControllCount += 1;

                // After a Satan release, queued SATAN_FLG actions are greyed out and skipped. With
                // 3 queued and the count moving to 2, a SATAN_FLG action at index 1 moves the
                // count to 3; if index 2 is also SATAN_FLG, 3 <= 3 ends the sequence with Return.
                if (charaData.PlayerData.eCHARAID == CHAR.ECHARAID.CH_Mirajane && _releaseflg)
                {
                    while (ActionCoSEQ.ASEQ[_actionControllCount - 1].magic.SATAN_FLG)
                    {
                        ActionCoSEQ.ASEQ[_actionControllCount - 1].ActionMessage.GetComponent<MessageManager>().SetActionTextColorDisable(0f);

                        if (ActionCoSEQ.ASEQ.Count <= _actionControllCount)
                        {
                            Debug.Log("call Return");
                            this.Return();

                            foreach (BUFFDEBUFF syre in charaData.BuffDEBuffs)
                            {
                                syre.ExUse = false;
                            }
                            return;
                        }
                        _actionControllCount += 1;
                    }
                }

                NextAction();
            }
        }

        /// <summary>
        /// バフデバフによる継続状態ダメージのチェック
        /// </summary>
        /// <returns></returns>
        public bool CheckStatusEffectDamage(EVALUTYPE_BUFFDEBUFF eVALUTYPE_BUFFDEBUFF = EVALUTYPE_BUFFDEBUFF.NONE, bool self = false)
        {
            bool death = false;
            bool practicenodamagepoint = false;
            bool play = false;

            // The stun flag suppresses all status damage before any buff is read.
            if (PstunNoStatuEffectDamage)
            {
                return false;
            }

            // Any one of these protective buffs caps each tick below at 1 damage, though an
            // immunity can still lower it to 0.
            foreach (var bd in charaData.BuffDEBuffs)
            {
                switch (bd.ID)
                {
                    case EBUFFDEBUFFID.BD_SELF_MAXBLOCK:
                    case EBUFFDEBUFFID.BD_ANTI_MAGIC:
                    case EBUFFDEBUFFID.BD_HITPOINT_20p_WATER_BARRIER:
                    case EBUFFDEBUFFID.BD_BUFF_MP_MIN:
                        practicenodamagepoint = true;
                        break;
                }
            }

            if (charaData.DeathFlg == true)
            {
                return false;
            }

            if (SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Count == 0)
            {
                return false;
            }

            // Once one tick is lethal, later buffs in the list deal no damage; buffs with TURN 0
            // are ignored.
            foreach (COMDATA.BUFFDEBUFF bd in charaData.BuffDEBuffs)
            {
                if (death == false)
                {
                    if (bd.TURN != 0)
                    {
                        BuffDebuff bdaat = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == bd.ID);
                        if (eVALUTYPE_BUFFDEBUFF == EVALUTYPE_BUFFDEBUFF.NONE || bdaat.vALUTYPE == eVALUTYPE_BUFFDEBUFF)
                        {
                            int damage = 0;
                            // The filter above reads the master row's type, but this switch reads
                            // the type stored on the character's own buff entry.
                            switch (bd.vALUTYPE)
                            {
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME:
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN:
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER:
                                case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_CUT:

                                    // Damage over time is the buff's Value truncated to an int.
                                    damage = (int)(bd.Value);

                                    if (practicenodamagepoint)
                                    {
                                        damage = 1;
                                    }

                                    if (charaData.eCHARATYPE == ECHARATYPE.PLAYER)
                                    {
                                        // 設置型ダメージ値上限はない
                                        if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_BURN)
                                        {
                                            // A player CH_Natsu takes no burn ticks and a player
                                            // CH_Laxus takes no thunder ticks; these zeros
                                            // override the cap of 1.
                                            if (charaData.PlayerData.eCHARAID == ECHARAID.CH_Natsu)
                                            {
                                                damage = 0;
                                            }
                                        }

                                        if (bd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME_THUNDER)
                                        {
                                            if (charaData.PlayerData.eCHARAID == ECHARAID.CH_Laxus)
                                            {
                                                damage = 0;
                                            }
                                        }
                                    }

                                    // A tick that would take HP to 0 or below leaves HP unchanged
                                    // and only sets death; HP is zeroed below. With currentHp 30
                                    // and Value 30 the tick is lethal.
                                    if (charaData.currentHp > damage)
                                    {
                                        charaData.currentHp -= damage;

                                        // ギミック
                                        SingletonMonoBehaviour<BattleGimmickManager>.Ins.GimmickCount(ESPATTACK_CANCELE_TYPE.DAMAGE, damage, charaData);
                                    }
                                    else
                                    {

                                        death = true;
                                    }

                                    StartCoroutine(CoPlayStatusEffect(damage, bdaat, death));
                                    play = true;
                                    break;

                                case EVALUTYPE_BUFFDEBUFF.MBP:
                                    if (self == false)
                                    {
                                        // MBP takes a share of current HP, rounded up: currentHp
                                        // 250 with VALUE 0.1 takes 25.
                                        damage = (int)(Mathf.Ceil(charaData.currentHp * (bdaat.VALUE)));

                                        if (practicenodamagepoint)
                                        {
                                            damage = 1;
                                        }

                                        if (charaData.currentHp > damage)
                                        {
                                            charaData.currentHp -= damage;
                                        }
                                        else
                                        {
                                            // MBP can never kill; when it would reach 0 HP it
                                            // deals 0 instead, though the effect still plays.
                                            damage = 0;
                                        }
                                        StartCoroutine(CoPlayStatusEffect(damage, bdaat, death));
                                        play = true;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            if (death)
            {
                // With self set, the death is carried out only while the parent BattleManager
                // still lists a live party member; otherwise HP is left as it was.
                if (self)
                {
                    if (this.GetComponentInParent<BattleManager>().LivePartySEQs.Count > 0)
                    {
                        charaData.currentHp = 0;
                        this.DoDeath(true, false, true);
                    }
                }
                else
                {
                    charaData.currentHp = 0;
                    this.DoDeath(true, false, false);
                }
            }
            return play;
        }

        /// <summary>
        /// Waits 0.3 seconds before SubNextAction so that other effects can play first.
        /// </summary>
        public IEnumerator CoSubNextAction()
        {
            yield return new WaitForSeconds(0.3f);
            SubNextAction();
        }

        /// <summary>
        /// Each tick starts after a random 0 to 0.2 second delay so that several ticks do not pop
        /// at once; a lethal tick shows at once.
        /// </summary>
        public IEnumerator CoPlayStatusEffect(int damage, BuffDebuff buffDebuff, bool death = false)
        {
            float rand = UnityEngine.Random.Range(0f, 0.2f);
            if (death)
            {
                rand = 0;
            }
            yield return new WaitForSeconds(rand);

            float adjustY = 0;
            float adjustX = 0;
            if (charaData.eCHARATYPE == ECHARATYPE.ENEMY)
            {
                // Enemies use the magic-based PopDamge overload, so a throwaway DMG magic with an
                // empty sub-kind list is built just to carry the number.
                Magic exmagic = new Magic();
                exmagic.MAIN_MAGICKIND = EMAGICKIND.DMG;
                exmagic.MAGICKINDs = new List<MagicSubKindData>();

                StartCoroutine(this.gameObject.GetComponent<BattleActionManager>().PopDamge(ECHARATYPE.ENEMY, exmagic, charaData.SEQ, damage.ToString(),
                exmagic.ELEMENT, exmagic.TYPE, exmagic.MAGICKINDs, "", "", wait: 0.1f, cracktype: exmagic.CRACKTYPE));
                adjustY = charaData.enemyData.FXadjustY;
                adjustX = charaData.enemyData.FXadjustX;
            }
            else
            {
                // Players get a random horizontal jitter: a float from 0 up to 10 and an int from
                // 0 to 9, since the int Range excludes its maximum.
                StartCoroutine(WaitPopDamage(this.gameObject, damage.ToString(), EMAGICKIND.DMG, 0.15f, false,
                           UnityEngine.Random.Range(0f, 10f),
                           UnityEngine.Random.Range(0, 10), 0));
            }

            // Only enemies shift the effect, by half of their FX adjust values; an FXadjustY of 40
            // raises it by 20, and players use no offset.
            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(buffDebuff.EFFECT, this.gameObject.transform, new Vector3(adjustX / 2, adjustY / 2));
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(buffDebuff.SE);
        }
    }
}
