/*
 * Handles the battle-side effects around ability activation, healing, damage scaling and death for
 * one character driven by BattleActionManager. Ability messages are queued in messageQueue_ability
 * and shown one at a time: each run of ShowAbilityMessage spawns an icon, a text pop-up and a
 * light effect, and hands itself to the icon as its callback so the next entry is shown later.
 * GetValue, CrushMath and ElmentMath are pure calculations that clamp healing to the maximum and
 * scale a value by the target's weakness or resistance. DoDeath handles a death: a party member's
 * death can end the battle through BattleManager.Lose, while an enemy may be revived by an UNDEAD
 * or GRIMOREHEART buff or take other enemies down with it. The remaining helpers (fades, hit stop,
 * camera shake) share state with BattleManager through flags such as ShakeFLG and
 * BattleEnemyManager.blnAction.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using COMDATA;
using MAGIC;
using CHAR;
using SYS;
using System.Collections.Generic;
using System.Collections;
using Cysharp.Threading.Tasks;
using DamageNumbersPro;
using CALBETEC;
using ABILITYICON;
using ITEM;

namespace AM
{
    public partial class BattleActionManager : MonoBehaviour
    {
        public IEnumerator ShowAbilityMessage()
        {
            //占いハウスのときに、はなすまでの時間制御を入れる
            while (!SingletonMonoBehaviour<GameManager>.Ins.isTopScreenBattle())
            {
                // Polls every 0.2 seconds rather than every frame until the battle screen is on
                // top again, so no pop-up is spawned while another screen covers the battle.
                yield return new WaitForSeconds(0.2f);
            }

            if (messageQueue_ability.Count > 0)
            {
                // Only the first message of a chain switches the character status view; later
                // messages find AbilityMessageWait already true, and nothing in this method sets
                // it back to false.
                if (!SingletonMonoBehaviour<BattleManager>.Ins.AbilityMessageWait)
                {
                    SingletonMonoBehaviour<BattleManager>.Ins.SwitchCharaStatus(true);
                }
                SingletonMonoBehaviour<BattleManager>.Ins.AbilityMessageWait = true;
                var showingItem = messageQueue_ability.Dequeue();
                // Looks up the ability master entry for the queued ID; its ID is used again below
                // as the key for the localized message text.
                ABILITY.Ability A = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(a => a.ID == showingItem.eABILITID);
                GameObject Card = GameObject.Instantiate<GameObject>(_systemVariableMaster.generalPrefab.AbilityIcon);
                Card.transform.SetParent(showingItem.bcuistatus.transform);
                Card.transform.localPosition = new Vector3(-50, 0, 0);
                Card.transform.localScale = new Vector3(0.8f, 0.8f, 0f);
                // Jumps the icon from y 0 to y 110 in one hop lasting 0.5 seconds. SetLink pauses
                // the tween while the card is disabled and resumes it when the card is enabled
                // again, and on completion the icon fades and destroys itself.
                Card.transform.DOLocalJump(new Vector3(-50f, 110, 0f), 20, 1, 0.5f, false).SetEase(Ease.OutQuad).SetLink(Card, LinkBehaviour.PauseOnDisablePlayOnEnable).OnComplete(Card.GetComponent<ABILITYICON.AbilityIconManager>().FadeAndDestoroy);
                ABILITYICON.AbilityIconViewData viewData = new ABILITYICON.AbilityIconViewData();
                viewData.AbilityData = A;
                viewData.eVIEW_MODE = RestManager.EVIEW_MODE.NONE;
                // Gives this coroutine back to the icon as its callback, so the queue is worked
                // through one entry per icon whenever AbilityIconManager invokes it, not all at
                // once.
                viewData.UA = () => StartCoroutine(ShowAbilityMessage());
                Card.GetComponent<ABILITYICON.AbilityIconManager>().Init(viewData);
                Card.GetComponent<AbilityIconManager>().EarnedView(true);

                DamageNumbersPro.DamageNumber damageNumber = SingletonMonoBehaviour<BattleManager>.Ins.TextPrefabUI;
                var message = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, A.ID.ToString());
                // The font material is set on the shared prefab before Spawn, so the spawned
                // number uses the font that is current at this moment.
                damageNumber.SetFontMaterial(SingletonMonoBehaviour<FontManager>.Ins.currentMainFont);
                var dn = (Component)damageNumber.Spawn(new Vector3(0, 64f), message, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorTextDefult);
                dn.transform.SetParent(showingItem.bcuistatus.transform);
                dn.transform.localPosition = new Vector3(-54, -20f);
                // Marks a chain as running; it is cleared only when a later run finds the queue
                // empty.
                isShowingMessage_ability = true;
                StartCoroutine(ShowActivateFX(showingItem.bcuistatus.transform));
            }
            else
            {
                // Reached when the callback fires after the last entry has been shown, ending the
                // chain.
                isShowingMessage_ability = false;
            }
        }

        public IEnumerator ShowActivateFX(Transform t)
        {
            // The 0.25 second delay lets the icon start its jump before the light effect appears,
            // at (-60, -20), next to the text placed at (-54, -20).
            yield return new WaitForSeconds(0.25f);
            // 光のエフェクト再生
            GameObject instance = GameObject.Instantiate<GameObject>(SingletonMonoBehaviour<BattleManager>.Ins.AbilityActivateFXPrefab);
            instance.transform.SetParent(t);
            instance.transform.localPosition = new Vector3(-60f, -20f, 0);
            instance.GetComponent<ParticleSystem>().Play();
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_charge_fire_s);
        }

        /// <summary>
        /// 回復値計算
        /// </summary>
        /// <param name="itemValue"></param>
        /// <param name="currentvalue"></param>
        /// <param name="MaxValue"></param>
        /// <returns></returns>
        private int GetValue(ItemValue itemValue, int currentvalue, int MaxValue)
        {
            // Returns the amount to add, never the new total: the result is cut so that
            // currentvalue plus the result does not exceed MaxValue.
            int Result = 0;
            if (itemValue.FIXED_VALUE_FLG)
            {
                // With a fixed value, VALUE is an absolute amount; for example current 90, max 100
                // and VALUE 30 gives 100 - 90 = 10.
                if (MaxValue < (currentvalue + itemValue.VALUE))
                {
                    Result = MaxValue - currentvalue;
                }
                else
                {
                    Result = (int)itemValue.VALUE;
                }
            }
            else
            {
                // Otherwise VALUE is a ratio of the maximum; for example max 200 and VALUE 0.25
                // rounds to 50, which is returned in full when current is 120 (170 ≤ 200).
                int temp = Mathf.RoundToInt(MaxValue * itemValue.VALUE);
                if (MaxValue < (currentvalue + temp))
                {
                    Result = MaxValue - currentvalue;
                }
                else
                {
                    Result = temp;
                }
            }
            return Result;
        }

        /// <summary>
        /// 属性補正
        /// </summary>
        /// <param name="tWEAKCRUSHs"></param>
        /// <param name="cRush"></param>
        /// <param name="WRper"></param>
        /// <returns></returns>
        public float CrushMath(List<WeakCrush> tWEAKCRUSHs, ECRUSH cRush, float WRper)
        {
            float result = 0;
            EWEAK eWEAK = EWEAK.NO;
            // The whole list is scanned without stopping, so if several entries match cRush, the
            // last one decides the multiplier; with no match it stays NO.
            tWEAKCRUSHs.ForEach(
                twc =>
                {
                    if (twc.eCRUSH == cRush)
                    {
                        eWEAK = twc.eWEAK;
                    }
                }
            );
            // The three resist grades all use 0.8, the three weak grades all use 1.2, INVAILD
            // gives 0, and NO or any other value leaves WRper unchanged; for example WRper 1.5
            // against WEAK gives 1.8.
            switch (eWEAK)
            {
                case EWEAK.NO:
                    result = WRper * 1f;
                    break;
                case EWEAK.REGIST:
                    result = WRper * 0.8f;
                    break;
                case EWEAK.MID_REGIST:
                    result = WRper * 0.8f;
                    break;
                case EWEAK.HIGH_REGIST:
                    result = WRper * 0.8f;
                    break;
                case EWEAK.INVAILD:
                    result = WRper * 0f;
                    break;
                case EWEAK.WEAK:
                    result = WRper * 1.2f;
                    break;
                case EWEAK.MID_WEAK:
                    result = WRper * 1.2f;
                    break;
                case EWEAK.HIGH_WEAK:
                    result = WRper * 1.2f;
                    break;
                default:
                    result = WRper * 1f;
                    break;
            }
            return result;
        }
        /// <summary>
        /// 属性補正
        /// </summary>
        /// <param name="tWEAKELEMENTs"></param>
        /// <param name="element"></param>
        /// <param name="WRper"></param>
        /// <returns></returns>
        public float ElmentMath(List<WeakElement> tWEAKELEMENTs, EELEMENT element, float WRper)
        {
            float result = 0;
            EWEAK eWEAK = EWEAK.NO;
            // Same scan as CrushMath but keyed on element: the last matching entry wins, and NO is
            // used when nothing matches.
            tWEAKELEMENTs.ForEach(
                twe =>
                {
                    if (twe.eELEMNT == element)
                    {
                        eWEAK = twe.eWEAK;
                    }
                }
            );
            // Uses the same multipliers as CrushMath: 0.8 for every resist grade, 1.2 for every
            // weak grade, 0 for INVAILD and 1 otherwise.
            switch (eWEAK)
            {
                case EWEAK.NO:
                    result = WRper * 1f;
                    break;
                case EWEAK.REGIST:
                    result = WRper * 0.8f;
                    break;
                case EWEAK.MID_REGIST:
                    result = WRper * 0.8f;
                    break;
                case EWEAK.HIGH_REGIST:
                    result = WRper * 0.8f;
                    break;
                case EWEAK.INVAILD:
                    result = WRper * 0f;
                    break;
                case EWEAK.WEAK:
                    result = WRper * 1.2f;
                    break;
                case EWEAK.MID_WEAK:
                    result = WRper * 1.2f;
                    break;
                case EWEAK.HIGH_WEAK:
                    result = WRper * 1.2f;
                    break;
                default:
                    result = WRper * 1f;
                    break;
            }
            return result;
        }
        #region アニメーション制御用
        /// <summary>
        /// 敵の死亡フェードアウト
        /// </summary>
        /// <param name="C"></param>
        public void DeathFade(GameObject C)
        {
            // Fades the sprite to transparent over 0.1 seconds, then turns it off and stops it
            // from receiving input; C needs both a SpriteRenderer and a CanvasGroup.
            C.GetComponent<SpriteRenderer>().DOFade(0f, 0.1f).OnComplete(() =>
                {
                    DeathVisibleoff(C);
                }
            );
        }
        /// <summary>
        /// 死亡時見えなくする
        /// </summary>
        /// <param name="C"></param>
        public void DeathVisibleoff(GameObject C)
        {
            C.GetComponent<SpriteRenderer>().enabled = false;
            // Stopping interaction and raycasts on the CanvasGroup keeps a dead enemy from being
            // tapped or selected even though its GameObject stays active.
            C.GetComponent<CanvasGroup>().interactable = false;
            C.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        /// <summary>
        /// 暗くする
        /// </summary>
        /// <param name="C"></param>
        /// <returns></returns>
        public IEnumerator Fade(GameObject C)
        {
            // A single WaitForSeconds instance is reused for every step, so no new wait object is
            // allocated on each pass.
            var waitmin = new WaitForSeconds(0.1f);
            for (var i = 3; i >= 0; i--)
            {
                // The loop sets four grey steps with alpha 1, 0.667, 0.333 and 0, each held for
                // 0.1 seconds, for about 0.4 seconds in total.
                C.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, i / 3f);
                yield return waitmin;
            }
        }

        /// <summary>
        /// ストップ時間
        /// </summary>
        /// <param name="C"></param>
        /// <param name="wait"></param>
        /// <returns></returns>
        public IEnumerator HitStop(GameObject C, float wait)
        {
            // Holds the enemy in its acting state for wait seconds. C is checked again after the
            // wait because a destroyed Unity object compares equal to null by then.
            if (C != null)
            {
                C.GetComponent<BattleEnemyManager>().blnAction = true;
            }
            yield return new WaitForSeconds(wait);
            if (C != null)
            {
                C.GetComponent<BattleEnemyManager>().blnAction = false;
            }
        }

        public void SetOnDamageCancel()
        {
            // Resets the on-damage cancel flag so it can be raised again.
            this._blnOnDamageCancelFlg = false;
        }

        /// <summary>
        /// DBDのリセット
        /// </summary>
        public void ClearDBDeath()
        {
            // Every entry's TURN is set to 0 before the RemoveAll, so the list is always emptied,
            // and the turn skip is cleared along with it.
            this.charaData.BuffDEBuffs.ForEach(bd =>
            {
                bd.TURN = 0;
            });
            this.charaData.TurnSkipFlg = false;
            this.charaData.BuffDEBuffs.RemoveAll(bd => bd.TURN == 0);
        }
        public void ClearDBD(CharaData C, BU.EVALUTYPE_BUFFDEBUFF eVALUTYPE = BU.EVALUTYPE_BUFFDEBUFF.NONE)
        {
            // Entries whose type equals eVALUTYPE keep their TURN; for example passing UNDEAD
            // keeps a live UNDEAD buff and removes everything else. Any entry already at TURN 0 is
            // removed whatever its type.
            C.BuffDEBuffs.ForEach(bd =>
            {
                if (eVALUTYPE != bd.vALUTYPE)
                {
                    bd.TURN = 0;
                }
            });
            C.TurnSkipFlg = false;
            C.BuffDEBuffs.RemoveAll(bd => bd.TURN == 0);
        }
        /// <summary>
        /// 死亡を行う
        /// </summary>
        public void DoDeath(bool Self = false, bool linkdeath = false, bool statuseffectDeath = false)
        {
            Debug.Log(string.Format("=> Call DoDeath Self {0} linkDeath {1}", Self, linkdeath));
            // BackFlg is raised at the start and lowered again only on the enemy revive path,
            // which returns early.
            this.BackFlg = true;

            // Guard parameters are re-initialized before either branch, so a revived enemy starts
            // with fresh ones as well.
            this.charaData.blockPrm.Init();
            if (this.charaData.eCHARATYPE == ECHARATYPE.PLAYER)
            {

                charaData.DeathFlg = true;

                // When Mirajane dies while SubAnimatorFlg is set, her extra cards are taken out of
                // the deck, cards in hand whose magic has SATAN_FLG are emptied, and her effect is
                // stopped and destroyed. Her animator is then restored before the death trigger
                // fires, so the trigger reaches the restored controller.
                if (charaData.PlayerData.eCHARAID == ECHARAID.CH_Mirajane && charaData.SubAnimatorFlg)
                {
                    charaData.PlayerData.CurrentDeck.RemoveAll(c => c.EMAGICID == EMAGICID.MG_MJ_SOUL_INSTICTER || c.EMAGICID == EMAGICID.MG_MJ_EVIL_EXPLOSION
                    || c.EMAGICID == EMAGICID.MG_MJ_EVIL_RUSH || c.EMAGICID == EMAGICID.MG_MJ_EVIL_SATAN_BLAST || c.EMAGICID == EMAGICID.MG_MJ_DARKNES_STREAM);
                    foreach (var MS in charaData.PlayerData.HandCard)
                    {
                        var M = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == MS.EMAGICID);
                        if (M.SATAN_FLG)
                        {
                            MS.EmptyFlg = true;
                        }
                    }
                    // Satanfx is destroyed only when it carries a ParticleSystem; otherwise it is
                    // left in place.
                    if (Satanfx != null)
                    {
                        if (Satanfx.GetComponent<ParticleSystem>() != null)
                        {
                            Satanfx.GetComponent<ParticleSystem>().Stop();
                            GameObject.Destroy(Satanfx);
                        }
                    }
                    charaData.SubAnimatorFlg = false;
                    SingletonMonoBehaviour<BattleManager>.Ins.setAnimation(this.gameObject, charaData);

                    ResetTriggers(this.GetComponent<Animator>());
                    this.GetComponent<Animator>().SetTrigger("death");
                }
                else
                {
                    ResetTriggers(this.GetComponent<Animator>());
                    this.GetComponent<Animator>().SetTrigger("death");
                }
                Debug.Log("DoDeath 味方死んじゃったよ！！@@@@@");

                this._onDamage = false;

                // All buffs and debuffs are dropped before the live party list is rebuilt and the
                // lose check runs.
                this.ClearDBDeath();

                this.GetComponentInParent<BattleManager>().UPDLiveSEQ();
                // When no party member is left alive the battle is lost, and no next action is
                // started.
                if (this.GetComponentInParent<BattleManager>().LivePartySEQs.Count == 0)
                {
                    this.GetComponentInParent<BattleManager>().Lose();
                }
                else
                {
                    // The turn is advanced only for a self-caused death that was not caused by a
                    // status effect, and only when there is no current magic or its ACT is not
                    // empty.
                    if ((Self && (_currentMagic == null || _currentMagic.ACT != "")) && statuseffectDeath == false)
                    {
                        Event_NextAction();
                    }
                }
            }
            else
            {
                // An enemy holding UNDEAD or GRIMOREHEART does not die here. It regains a random
                // share of charaData.Hp and returns before DeathFlg is set.
                if (charaData.BuffDEBuffs.FindIndex(b => (b.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.UNDEAD || b.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.GRIMOREHEART)) != -1)
                {
                    _targetChangeFlg = false;
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_vanish);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_howling);
                    GameObject.Destroy(this.BFx);
                    SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.UNDEADFx, this.gameObject.transform);
                    var rerovervaluef = 0.2f;
                    var rerovervaluel = 0.3f;
                    // GRIMOREHEART takes precedence when both buffs are present. For example, Hp
                    // 1000 with a ratio of 0.75 drawn between 0.7 and 0.8 gives CeilToInt(750) =
                    // 750, while UNDEAD alone draws between 0.2 and 0.3.
                    if ((charaData.BuffDEBuffs.FindIndex(b => (b.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.GRIMOREHEART)) != -1))
                    {
                        rerovervaluef = 0.7f;
                        rerovervaluel = 0.8f;
                    }
                    var revivehp = Mathf.CeilToInt(this.charaData.Hp * CALBETECRandom.Range(rerovervaluef, rerovervaluel));
                    this.charaData.currentHp = revivehp;
                    // Both buffs are removed together, so one set of them grants only one revival
                    // and the next DoDeath kills the enemy.
                    charaData.BuffDEBuffs.RemoveAll(b => (b.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.UNDEAD) || (b.vALUTYPE == BU.EVALUTYPE_BUFFDEBUFF.GRIMOREHEART));
                    // Pops the restored HP as a heal number and then the localized revive text
                    // above the enemy.
                    this.StartCoroutine(PopOther(charaData.eCHARATYPE, charaData.SEQ, revivehp.ToString(), EMAGICKIND.HEAL, 0f, 20f, 1.8f, 26f, 0.05f, null, null, false, false));
                    var rText = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REVIBE);
                    this.StartCoroutine(PopOther(charaData.eCHARATYPE, charaData.SEQ, rText, EMAGICKIND.TEXT_ONLY, 0f, 0f, 1.8f, 26f, 0.05f, null, null, false, false));
                    BackFlg = false;
                    return;
                }
                Debug.Log("DoDeath 敵死んじゃったよ！！@@@@@");

                Destroy(this._gimmikFX);
                Destroy(this.BFx);
                SingletonMonoBehaviour<GameManager>.Ins.SetSpecialFadeVolume(0.4f, 0.6f);
                this.ShadowObject.SetActive(false);
                charaData.DeathFlg = true;
                this.ActionFlg = false;
                // Keeps the dead enemy in its acting state so nothing else drives it while it
                // fades.
                this.GetComponent<BattleEnemyManager>().blnAction = true;
                var bh = GameObject.Instantiate<GameObject>(this._enemyDeathEffect);
                bh.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.transform, false);
                // Places the burst under BattleManager, a quarter of the width left of the enemy;
                // the y offset is height divided by ShadowWinth, then raised by 100. For example,
                // size (400, 300) with ShadowWinth 3 gives x - 100 and y - 100 + 100 = y.
                bh.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x - (this.gameObject.GetComponent<RectTransform>().sizeDelta.x / 4),
                    this.gameObject.transform.localPosition.y - (this.gameObject.GetComponent<RectTransform>().sizeDelta.y / charaData.enemyData.ShadowWinth) + 100);

                bh.GetComponent<ParticleSystem>().Play();
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_vanish);
                this.transform.DOPunchPosition(new Vector3(30f, 1f, charaData.Pos.z), 0.3f, 10, 1f, false);


                SingletonMonoBehaviour<BattleManager>.Ins.EnemyStatusDestroy(charaData.SEQ);

                DeathFade(this.gameObject);

                this.GetComponentInParent<BattleManager>().UPDLiveSEQ();
                // When no enemy is left alive, neither the link death nor the re-sort runs.
                if (this.GetComponentInParent<BattleManager>().LiveEnemySEQs.Count > 0)
                {
                    // With link death, every enemy not yet dead is set to 0 HP and sent through
                    // DoDeath itself. Enemies already marked dead are skipped, so repeated calls
                    // do not loop, and a linked enemy holding UNDEAD or GRIMOREHEART revives
                    // through the branch above instead.
                    if (charaData.Enemy_Link_Death_Flg)
                    {
                        SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs.ForEach(ben =>
                        {
                            if (!ben.GetComponent<BattleActionManager>().charaData.DeathFlg)
                            {
                                ben.GetComponent<BattleActionManager>().charaData.currentHp = 0;
                                ben.GetComponent<BattleActionManager>().DoDeath(false, true);
                            }
                        });
                    }
                    else
                    {
                        // Sorts the remaining live enemies by POSX from high to low; for example
                        // POSX values 120, 300 and 50 become 300, 120, 50.
                        SingletonMonoBehaviour<BattleManager>.Ins.LiveEnemySEQs.Sort((a, b) => b.POSX.CompareTo(a.POSX));
                    }
                }
            }
        }


        /// <summary>
        /// キャンセル用secondのあとにブレーキ
        /// </summary>
        /// <param name="wait"></param>
        /// <returns></returns>
        public IEnumerator CancelbShakeCamera(float wait)
        {
            // Releases the shake lock once the shake started by ShakeCamera has had its full
            // duration.
            yield return new WaitForSeconds(wait);
            SingletonMonoBehaviour<BattleManager>.Ins.ShakeFLG = false;
        }
        /// <summary>
        /// 画面揺らす
        /// </summary>
        /// <param name="dur"></param>
        /// <param name="str"></param>
        /// <param name="vib"></param>
        public void ShakeCamera(float dur, float str, int vib)
        {
            // The vibration at half the shake strength runs even when battle camera shake is
            // turned off in the options; only the screen movement is skipped then.
            SingletonMonoBehaviour<AudioManager>.Ins.TaskVibe(0.2f, str / 2);

            if (!CALBETEC.SystemSaveDataManager.Ins.optionData.BattleCamera)
            {
                return;
            }

            // ShakeFLG lets only one shake run at a time: a call made while a shake is still going
            // is ignored, not queued.
            if (!SingletonMonoBehaviour<BattleManager>.Ins.ShakeFLG)
            {
                SingletonMonoBehaviour<BattleManager>.Ins.ShakeFLG = true;
                // Shakes the whole BattleManager transform with zero randomness, no snapping and
                // fade-out on, and CancelbShakeCamera clears the lock after the same duration.
                SingletonMonoBehaviour<BattleManager>.Ins.transform.DOShakePosition(dur, str, vib, 0f, false, true);
                StartCoroutine(CancelbShakeCamera(dur));
            }
        }
        #endregion
    }
}
