/*
 * Shows floating damage numbers in battle and runs the hit-frame logic of a battle action.
 * Event_Effect is driven by an animation event once per hit. It counts the hit and chooses the
 * action sound clips. On the final hit it may consume a focus buff. It then creates and places the
 * particle effect for a single target or for every target of a range spell, and gets the popup
 * text from CalcDamage. The text goes to PopDamge coroutines, which run on each target's
 * BattleActionManager. PopDamge spawns the number from a shared prefab on BattleManager and stacks
 * repeated enemy pops upward through DamageCount. It then starts the shake (OnDamageEffect) and
 * the secondary text (PopOther).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Random = UnityEngine.Random;
using System.Linq;
using DamageNumbersPro;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using static CHAR.CharaData;
using static BU.BuffDebuff;
using static MAGIC.Magic;
namespace AM
{
    public partial class BattleActionManager : MonoBehaviour
    {
        /// <summary>
        /// Delays for `wait` seconds, then calls the GameObject-based PopDamge with ondamage false,
        /// so no shake is played. x and y are packed into PopOffset and passed along with posy.
        /// </summary>
        public IEnumerator WaitPopDamage(
            GameObject C,
            string Dmg,
            MAGIC.EMAGICKIND eMAGICKIND,
            float wait = 1.0f,
            bool injury = false,
            float x = 0,
            float y = 0,
            float posy = 0)
        {
            // WaitForSeconds runs on scaled time, so a slowed or paused timeScale stretches this
            // delay too.
            yield return new WaitForSeconds(wait);
            PopDamge(C, Dmg, eMAGICKIND, ondamage: false, injury: injury, PopOffset: new Vector3(x, y), posy: posy);
        }


        /// <summary>
        /// Spawns a number over character C straight away. C must carry a BattleActionManager with
        /// charaData, because GetComponent returns null otherwise and reading charaData would
        /// throw. The color comes from the magic kind. The position is C's local position lowered
        /// by 25 for players and by 40 for anything else, with z set to 1.
        /// </summary>
        public void PopDamge(
            GameObject C,
            string Dmg,
            MAGIC.EMAGICKIND eMAGICKIND,
            string DS = "",
            bool ondamage = true,
            bool injury = false,
            Vector3? PopOffset = null,
            float posy = 0)
        {
            // The text color depends only on the magic kind, so every pop of one kind shares the
            // same color.
            var tmpcol = SingletonMonoBehaviour<UtilityManager>.Ins.GetBattleTextFontColor(eMAGICKIND);
            Vector3 popPos = Vector3.zero;

            // Only the PLAYER type gets the smaller drop. Enemies and any other type fall through
            // to the 40-unit drop.
            if (C.GetComponent<BattleActionManager>().charaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
            {
                // Example: a player at local (100, 200) gets a pop at (100, 175, 1). An enemy at
                // the same spot would get (100, 160, 1).
                popPos = new Vector3(C.GetComponent<Transform>().localPosition.x, C.GetComponent<Transform>().localPosition.y - 25, 1);
            }
            else
            {
                popPos = new Vector3(C.GetComponent<Transform>().localPosition.x, C.GetComponent<Transform>().localPosition.y - 40, 1);
            }
            // Color and font are set on the shared prefab, not on the spawned instance. Later
            // spawns from numberPrefab keep these settings until another call changes them.
            SingletonMonoBehaviour<BattleManager>.Ins.numberPrefab.SetColor(tmpcol);
            SingletonMonoBehaviour<BattleManager>.Ins.numberPrefab.SetFontMaterial(SingletonMonoBehaviour<CALBETEC.FontManager>.Ins.currentMainFont);
            // Injury pops use a separate prefab, and the color is handed straight to Spawn. The
            // SetColor and SetFontMaterial calls above only touch numberPrefab.
            if(injury)
            {
                SingletonMonoBehaviour<BattleManager>.Ins.numberInjuryPrefab.Spawn(popPos, Dmg, tmpcol);
            }
            else
            {
                SingletonMonoBehaviour<BattleManager>.Ins.numberPrefab.Spawn(popPos, Dmg);
            }
            // When ondamage is set, the shake always uses DEBUFF type, a 0.2 s shake and no crack,
            // whatever the magic kind.
            if (ondamage)
            {
                C.GetComponent<BattleActionManager>().OnDamageEffect(MAGIC.EDAMGETYPE.DEBUFF, shakewait: 0.2f, MAGIC.ECRACKTYPE.NO);
            }

            // The character data is read again here only to give PopOther the type and SEQ of C.
            var chara = C.GetComponent<BattleActionManager>().charaData;

            // An empty DS means there is no secondary text. PopOther is started on this manager,
            // not on C, so it stops if this object is disabled or destroyed.
            if (DS != "")
            {
                StartCoroutine(
                    PopOther(chara.eCHARATYPE, chara.SEQ, DS, eMAGICKIND, wait: 0.2f, posy, PopOffset: PopOffset)
                    );
            }
        }
        /// <summary>
        /// Coroutine form used by Event_Effect. The target is found by SEQ in BattleManager's
        /// BCHARs or BCHARENEMYs, so SEQ must be a valid index into the list that matches
        /// eCHARATYPE. The method waits `wait` before the number and again before the debuff phase,
        /// so a pop with a debuff sub kind takes about twice `wait`.
        /// </summary>
        public IEnumerator PopDamge(
            COMDATA.ECHARATYPE eCHARATYPE,
            MAGIC.Magic magic,
            int SEQ,
            string Dmg,
            COMDATA.EELEMENT eELEMNT,
            MAGIC.EMAGICTYPE tYPE,
            List<MAGIC.MagicSubKindData> sUB_KINDs,
            string WR,
            string DS,
            float wait = 0f,
            MAGIC.EDAMGETYPE eDAMGETYPE = MAGIC.EDAMGETYPE.NOMAL,
            float shakewait = 0.1f,
            bool shooting = false,
            MAGIC.ECRACKTYPE cracktype = MAGIC.ECRACKTYPE.NO
            )//ダメージのポップアップを距離に応じて表示するコルーチン
        {
            //ダメージの数字を表示
            yield return new WaitForSeconds(wait);
            // Unlike the other overload, the color comes from the main kind of the magic object
            // rather than from a passed kind.
            var tmpcol = SingletonMonoBehaviour<UtilityManager>.Ins.GetBattleTextFontColor(magic.MAIN_MAGICKIND);
            Vector3 popPos = Vector3.zero;
            // Player pops sit 20 units below the player's local position, with no stacking.
            if (eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
            {
                popPos = new Vector3(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ].GetComponent<Transform>().localPosition.x, SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ].GetComponent<Transform>().localPosition.y - 20, 1);
            }
            else
            {
                // adjust is added to the y below. TestCount gives the vertical stagger between
                // successive enemy pops.
                float adjust = 0;
                int TestCount = 0;
                // TestCount is (DamageCount mod 10) × 15, so pops climb in 15-unit steps and wrap
                // every ten. Example: DamageCount 13 → 13 − 1×10 = 3 → 45. DamageCount 7 → 105.
                // The largest value is 135.
                if (DamageCount >= 10)
                    TestCount = (DamageCount - (int)Mathf.Floor(DamageCount / 10) * 10) * 15;
                else
                    TestCount = DamageCount * 15;

                // For enemies, x comes from charaData.Pos plus FXadjustX and ignores the
                // transform. y comes from the transform's local y, minus 20, plus the stagger and
                // FXadjustY.
                popPos = new Vector3(
                    SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].GetComponent<BattleActionManager>().charaData.Pos.x + SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].GetComponent<BattleActionManager>().charaData.enemyData.FXadjustX,
                    SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].transform.localPosition.y - 20 + TestCount + adjust + SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].GetComponent<BattleActionManager>().charaData.enemyData.FXadjustY,
                    1);
            }
            SingletonMonoBehaviour<BattleManager>.Ins.numberPrefab.SetColor(tmpcol);
            SingletonMonoBehaviour<BattleManager>.Ins.numberPrefab.SetFontMaterial(SingletonMonoBehaviour<CALBETEC.FontManager>.Ins.currentMainFont);
            // The prefab's color and font are set just before Spawn, because another pop may have
            // changed them in between.
            SingletonMonoBehaviour<BattleManager>.Ins.numberPrefab.Spawn(popPos, Dmg);
            // The count belongs to the manager running this coroutine, which is the target's
            // manager. The next pop on the same target therefore rises 15 units higher.
            DamageCount++;
            // Only ATTACK magic shakes the target here. A zero result or the guard label in DS
            // skips the shake, while the number still shows.
            if (magic.MAIN_MAGICKIND == MAGIC.EMAGICKIND.ATTACK)
            {
                if (Dmg != "0" && DS != "ガード")
                {
                    //ダメージエフェクトを表示
                    if (eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                    {
                        // Player targets use the caller's damage type and shake time.
                        SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ].GetComponent<BattleActionManager>().OnDamageEffect(eDAMGETYPE, shakewait: shakewait, cracktype);
                    }
                    else
                    {
                        // Enemies are not shaken when the magic has EROTEFLG or EJUMPFLG set.
                        // Otherwise the shake time is fixed at 0.2 s, whatever shakewait was
                        // passed.
                        if (!magic.EROTEFLG && !magic.EJUMPFLG)
                        {
                            SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].GetComponent<BattleActionManager>().OnDamageEffect(eDAMGETYPE, shakewait: 0.2f, cracktype);
                        }
                    }
                }
            }

            // This second wait separates the damage number from the debuff feedback below.
            yield return new WaitForSeconds(wait);
            // A null sub-kind list skips the debuff phase entirely.
            if (sUB_KINDs != null)
            {
                // Any single DEBUFF entry in the sub kinds is enough to trigger the debuff shake
                // and text.
                if (sUB_KINDs.FindIndex(sk => sk.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.DEBUFF) != -1)
                {
                    // Player targets keep the passed damage type. Enemy targets are forced to
                    // DEBUFF type. Both use a 0.2 s shake with no crack.
                    if (eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                    {
                        SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[SEQ].GetComponent<BattleActionManager>().OnDamageEffect(eDAMGETYPE, shakewait: 0.2f, MAGIC.ECRACKTYPE.NO);
                    }
                    else
                        SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[SEQ].GetComponent<BattleActionManager>().OnDamageEffect(MAGIC.EDAMGETYPE.DEBUFF, shakewait: 0.2f, MAGIC.ECRACKTYPE.NO);
                    // DS is shown through PopOther only inside the debuff branch, so a non-debuff
                    // magic never shows DS from this method.
                    if (DS != "")
                    {
                        StartCoroutine(
                            PopOther(eCHARATYPE, SEQ, DS, magic.MAIN_MAGICKIND, wait: 0.2f)
                            );
                    }
                }
            }
        }
        /// <summary>
        /// Called once per hit frame of the attack animation. It reads state that must be set
        /// before the animation plays: _currentMagic, _fxSeq, _eFXTARGETCHARATYPE, _fxPos, delay
        /// and _magicSlotData. _cosHit grows by one on every call.
        /// </summary>
        public void Event_Effect()//アニメーションイベントから呼ばれる処理
        {
            // The listed elements mark the action as a summon. The flag is only set to true here
            // and is never cleared in this method.
            switch (_currentMagic.ELEMENT)//召喚魔法判定
            {
                case COMDATA.EELEMENT.MAGE:
                case COMDATA.EELEMENT.MAGE_ELFMAN:
                case COMDATA.EELEMENT.MAGE_LISANNA:
                case COMDATA.EELEMENT.MAGE_PANCER:
                case COMDATA.EELEMENT.MAGE_GRAY:
                case COMDATA.EELEMENT.MAGE_LUCY:
                case COMDATA.EELEMENT.MAGE_MEREDY:
                case COMDATA.EELEMENT.MAGE_FRIED:
                case COMDATA.EELEMENT.MAGE_BICKSLOW:
                case COMDATA.EELEMENT.MAGE_EVERGREEN:
                case COMDATA.EELEMENT.MAGE_MAKAROV:
                case COMDATA.EELEMENT.MAGE_CANA:
                    charaData.actionData.SummonFlg = true;
                    break;
                default:

                    break;
            }

            // Debug output only. It logs the caster's x and the animation name of the current
            // magic.
            Debug.Log("------Event_EffectPOS" + gameObject.transform.localPosition.x);
            Debug.Log(_currentMagic.ACT + "アニメーションからエフェクトが呼ばれたよ@@@@@");
            // _cosHit is the hit index within the current action. It picks the per-hit effect and
            // detects the final hit below.
            _cosHit++;
            CHAR.Chara tmpchara = null;
            MAGIC.Magic tmpmagic = null;
            // When the magic has been swapped to a normal attack, the character master entry is
            // looked up by player ID to find the normal attack magic. If either lookup finds
            // nothing, the next lines throw. tmpmagic stays null otherwise and is read only under
            // this same flag.
            if (_currentMagic.CHANGE_NORMALATTACK)
            {
                tmpchara = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == charaData.PlayerData.eCHARAID);
                tmpmagic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(m => m.ID == tmpchara.NormalAttackID);
            }
            // A SE_DEFAULT of 0 means no sound is set on the magic, so the animation's own SE clip
            // is used.
            if (_currentMagic.SE_DEFAULT == 0)//SEが設定してなかったらアニメーションのSEを再生
            {
                _actClip = _currentMagic.SE;
            }
            else//SEが設定してあれば魔法のSEを再生
            {
                // With a normal-attack swap, the main clip comes from the normal attack magic and
                // the sub clip is fixed to the ice-burst SE. If the main ID is not in the list,
                // both clips keep their values from before.
                if (_currentMagic.CHANGE_NORMALATTACK)//通常攻撃に変わっていたら対応したSEを鳴らす
                {
                    // The Where/Count check guards the Find below, which would return null for a
                    // missing ID and throw on .CLIP.
                    if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Where(c => c.ID == tmpmagic.SE_DEFAULT).Count() > 0)
                    {
                        _actClip = SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == tmpmagic.SE_DEFAULT).CLIP;
                        if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Where(c => c.ID == AUDIO.ESE.se_btl_ice_burst_s).Count() > 0)
                        {
                            _actClipSub = SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == AUDIO.ESE.se_btl_ice_burst_s).CLIP;
                        }
                        else
                        {
                            _actClipSub = null;
                        }
                    }
                }
                else if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Where(c => c.ID == _currentMagic.SE_DEFAULT).Count() > 0)
                {
                    _actClip = SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == _currentMagic.SE_DEFAULT).CLIP;
                    if (SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Where(c => c.ID == _currentMagic.SE_DEFAULT_SUB).Count() > 0)
                    {
                        _actClipSub = SingletonMonoBehaviour<GameManager>.Ins.audioMaster.AUDIO.AUDIO_SE_CLIPs.Find(c => c.ID == _currentMagic.SE_DEFAULT_SUB).CLIP;
                    }
                    else
                    {
                        _actClipSub = null;
                    }
                }
            }

            // Effect offsets are taken only from an enemy target's FXadjust values and stay 0 for
            // player targets.
            float xadjust = 0;
            float yadjust = 0;
            if (_eFXTARGETCHARATYPE == COMDATA.ECHARATYPE.ENEMY)
            {
                yadjust = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.enemyData.FXadjustY;
                xadjust = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.enemyData.FXadjustX;
            }
            // Reset on every hit, so a focus bonus only comes from the hit that consumes the buff
            // below.
            _focusTurn = 0;
            //専心処理
            if (_cosHit == _currentMagic.TOTALHIT || _currentMagic.TOTALHIT == 0)
            {
                if (charaData.BuffDEBuffs.FindIndex(bd => bd.ID == BU.EBUFFDEBUFFID.BD_FOCUS) != -1)
                {
                    // Item use, MG_W_EX_02 and magic with no kind list never consume focus.
                    if (_currentMagic.ID != MAGIC.EMAGICID.MG_Item00
                    && _currentMagic.MAGICKINDs != null
                    && _currentMagic.ID != MAGIC.EMAGICID.MG_W_EX_02)
                    {
                        // && binds tighter than ||, so this passes when a kind is BUFF, SELF_BUFF
                        // or SELF_BUFF_ALL. It also passes when _magicSlotData is non-null and its
                        // ExMagic singular is one of the four listed values.
                        if (_currentMagic.MAGICKINDs.FindIndex(m => m.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.BUFF || m.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.SELF_BUFF || m.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.SELF_BUFF_ALL) != -1
                        || _magicSlotData != null && (_magicSlotData.ExMagic.eSINGULAR == MAGIC.ESINGULAR.BUFF_DODGE
                            || _magicSlotData.ExMagic.eSINGULAR == MAGIC.ESINGULAR.BUFF_HEAL
                            || _magicSlotData.ExMagic.eSINGULAR == MAGIC.ESINGULAR.BUFF_CRITICAL
                            || _magicSlotData.ExMagic.eSINGULAR == MAGIC.ESINGULAR.DEBUFF_BLOCK//ブロック
                            )
                        )
                        {
                            // _focusTurn takes the buff's Value as an int before the buff is
                            // cleared, because ClearFastBuff removes the value being read. Then
                            // the focus effect and sound play at the caster.
                            _focusTurn = (int)charaData.BuffDEBuffs.Find(bd => bd.ID == BU.EBUFFDEBUFFID.BD_FOCUS).Value;
                            ClearFastBuff(BU.EVALUTYPE_BUFFDEBUFF.FOCUS, charaData);
                            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.FocusFx, gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
                            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl, false);
                            Debug.Log(_currentMagic.ID.ToString() + "/" + charaData.PlayerData.eCHARAID.ToString() + "専心発動！");
                        }
                    }
                }
            }

            // Single-target path. Range magic uses the prebuilt _mainEffectRange in the else
            // branch instead.
            if (!_currentMagic.RANGE)            //魔法が単体指定なら
            {
                //エフェクト生成
                if (_currentMagic.MAIN_MAGICKIND == MAGIC.EMAGICKIND.ATTACK)
                {
                    // _hitCounter counts only ATTACK hits, while _cosHit counts every event.
                    _hitCounter++;
                    if (_currentMagic.CHANGE_NORMALATTACK)
                    {
                        // A magic with FXEXs picks its effect per hit through ChangeEX(_cosHit).
                        // Otherwise the single FX is instantiated under BattleManager, with false
                        // keeping its prefab local transform.
                        if (tmpmagic.FXEXs.Count > 0)
                            ChangeEX(_cosHit);
                        else
                        {
                            _mainEffect = Instantiate(tmpmagic.FX) as GameObject;
                            _mainEffect.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform, false);
                        }
                    }
                    else if (_currentMagic.FXEXs.Count > 0)
                        ChangeEX(_cosHit);
                    else
                    {
                        _mainEffect = Instantiate(_currentMagic.FX) as GameObject;
                        _mainEffect.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform, false);
                    }
                }
                else
                {
                    // Non-attack magic without FX leaves _mainEffect null. Placement and particle
                    // play are then skipped, but damage is still calculated.
                    if (_currentMagic.FX == null)
                        _mainEffect = null;
                    else
                    {
                        _mainEffect = Instantiate(_currentMagic.FX) as GameObject;
                        _mainEffect.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform, false);
                    }
                }

                // TargetFX is _mainEffect after the branches above, so a ChangeEX hit is placed
                // only if ChangeEX set _mainEffect.
                var TargetFX = _mainEffect;

                // Player targets are always treated as active. An enemy target marked DeathFlg
                // skips both the effect and the damage calculation and popup for this hit.
                var isTargetCharaActive = false;
                if (_eFXTARGETCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                {
                    isTargetCharaActive = true;
                }
                else
                {
                    if (!SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.DeathFlg)
                    {
                        isTargetCharaActive = true;
                    }
                }

                if (isTargetCharaActive)
                {
                    if (TargetFX != null)
                    {
                        // The effect is first placed by _fxPos. Most cases are then moved under
                        // BattleManager below.
                        switch (_fxPos)
                        {
                            case MAGIC.EFXPOS.NEAR:
                                TargetFX.transform.SetParent(GetComponent<Transform>(), false);
                                // NEAR sits 60 units to the caster's left.
                                TargetFX.transform.localPosition = new Vector3(-60, 0);
                                break;
                            case MAGIC.EFXPOS.SELF:
                                TargetFX.transform.SetParent(GetComponent<Transform>(), false);
                                break;
                            case MAGIC.EFXPOS.SELF_FOOT_STAY:
                                // SELF_FOOT_STAY drops below the caster by 1.2 × its RectTransform
                                // height, so the caster needs a RectTransform. Example: a caster
                                // at y 100 with height 50 puts the effect at y 40.
                                TargetFX.transform.localPosition = new Vector3(GetComponent<Transform>().localPosition.x, GetComponent<Transform>().localPosition.y - this.GetComponent<RectTransform>().sizeDelta.y * 1.2f, 0);
                                break;
                            case MAGIC.EFXPOS.TARGET:
                                // For a player target the effect follows that player's transform.
                                // For an enemy target it uses the stored Pos plus FXadjust.
                                if (_eFXTARGETCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                                {
                                    TargetFX.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_fxSeq].GetComponent<Transform>(), false);
                                    TargetFX.transform.localPosition = new Vector3(0f, 0f);
                                    // Resets this caster's own counter, not the target's, on
                                    // player-target hits.
                                    DamageCount = 0;
                                }
                                else
                                {
                                    // LL-size enemies get the effect lowered by another 5 units.
                                    if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.enemyData.eSIZE == ENEMY.ESIZE.LL) { yadjust -= 5; }
                                    TargetFX.transform.localPosition = new Vector3(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.Pos.x + xadjust, SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.Pos.y + yadjust, 0);
                                }
                                break;
                            // TARGET_WITH uses SetParent with world position kept, then sets the
                            // local position, so the effect stays attached to the target.
                            case MAGIC.EFXPOS.TARGET_WITH:
                                if (_eFXTARGETCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                                {
                                    TargetFX.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_fxSeq].transform);
                                    TargetFX.transform.localPosition = new Vector3(0f, 0f);
                                    DamageCount = 0;
                                }
                                else
                                {
                                    TargetFX.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].transform);
                                    TargetFX.transform.localPosition = new Vector3(0 + xadjust, 0 + yadjust);
                                }
                                break;
                            // Adds a random jitter within 10 units each way, shifted by the
                            // FXadjust offsets.
                            case MAGIC.EFXPOS.TARGET_RANDOM:
                                if (_eFXTARGETCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                                {
                                    TargetFX.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_fxSeq].GetComponent<Transform>(), false);
                                    DamageCount = 0;
                                    TargetFX.transform.localPosition = new Vector3(CALBETECRandom.Range(-10 + xadjust, 10 + xadjust), CALBETECRandom.Range(-10 + yadjust, 10 + yadjust));
                                }
                                else
                                {
                                    TargetFX.transform.localPosition = new Vector3(
                                        SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.Pos.x + CALBETECRandom.Range(-10 + xadjust, 10 + xadjust),
                                        SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().charaData.Pos.y + CALBETECRandom.Range(-10 + yadjust, 10 + yadjust),
                                        0);
                                }
                                break;
                            // For player targets TARGET_OVER places the effect at the caster's own
                            // local position. For enemies it uses the target's transform plus the
                            // offsets.
                            case MAGIC.EFXPOS.TARGET_OVER:
                                if (_eFXTARGETCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                                {
                                    TargetFX.transform.localPosition = new Vector3(GetComponent<Transform>().localPosition.x, GetComponent<Transform>().localPosition.y, 0);
                                }
                                else
                                {
                                    TargetFX.transform.localPosition = new Vector3(SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>().localPosition.x + xadjust, SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>().localPosition.y + yadjust);
                                }
                                break;
                            // These modes get no placement here and keep the position they were
                            // created with.
                            case MAGIC.EFXPOS.SELF_TO_TARGET:
                            case MAGIC.EFXPOS.SELF_TO_TARGET_HORMING:
                                break;
                            case MAGIC.EFXPOS.SELF_WITH:
                                TargetFX.transform.SetParent(GetComponent<Transform>());
                                TargetFX.transform.localPosition = new Vector3(0f, 0f, 0);
                                break;
                            case MAGIC.EFXPOS.NEAR_STAY:
                                break;
                            case MAGIC.EFXPOS.RANGE:
                                break;
                            case MAGIC.EFXPOS.SELF_RANGE:
                                break;
                        }
                        //指定座標エフェクトなら
                        if (_fxPos != MAGIC.EFXPOS.TARGET_WITH)
                        {
                            //font優先度通りになるよう親の変更
                            TargetFX.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.transform);
                            // Reparenting keeps the world position, so the local position is
                            // recomputed under BattleManager. z is then forced to 0 so the effect
                            // sits in the same layer as the popups, keeping the font draw order
                            // intended above.
                            var tv = TargetFX.transform.localPosition;
                            tv.z = 0;
                            TargetFX.transform.localPosition = tv;
                        }
                        else
                        {
                            // TARGET_WITH effects stay under the target and end at its local
                            // origin.
                            TargetFX.transform.localPosition = new Vector3(0f, 0f);
                        }

                        // The effect root must carry a ParticleSystem, or GetComponent returns
                        // null and Play throws. PlayActionSE is started together with the
                        // particle.
                        TargetFX.GetComponent<ParticleSystem>().Play();
                        StartCoroutine(PlayActionSE());
                    }

                    // CalcDamage returns the popup text and fills dmgstr and dmgstratk through
                    // ref. It may also change Type. dmgstr is passed as WR and dmgstratk as DS to
                    // PopDamge.
                    string dmgstr = "";
                    string dmgstratk = "";
                    var Type = _currentMagic.EDAMGETYPE;
                    string dmgstr2 = CalcDamage(_eFXTARGETCHARATYPE, _fxSeq, ref dmgstr, ref dmgstratk, ref Type);
                    // A delay of -1 means none. popwait is used only for player targets, since the
                    // enemy call below always passes 0.
                    float popwait = 0;
                    if (delay != -1)
                    {
                        popwait = delay;
                    }

                    //ダメージの数字を表示
                    if (_eFXTARGETCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                    {
                        // The coroutine is the target's PopDamge but runs on this caster through
                        // StartCoroutine, so it stops if the caster is disabled. The null check
                        // guards an emptied slot in the list.
                        if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_fxSeq] != null)
                            StartCoroutine(
                                SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_fxSeq].GetComponent<BattleActionManager>().PopDamge(
                                _eFXTARGETCHARATYPE,
                                _currentMagic,
                                _fxSeq,
                                dmgstr2,
                                _currentMagic.ELEMENT,
                                _currentMagic.TYPE,
                                _currentMagic.MAGICKINDs,
                                dmgstr,
                                dmgstratk,
                                popwait,
                                Type,
                                0.1f,
                                false,
                                _currentMagic.CRACKTYPE)
                                );
                    }
                    else
                    {
                        //ダメージをポップアップさせる処理
                        if (SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq] != null)
                            StartCoroutine(
                                SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<BattleActionManager>().PopDamge(
                                _eFXTARGETCHARATYPE,
                                _currentMagic,
                                _fxSeq,
                                dmgstr2,
                                _currentMagic.ELEMENT,
                                _currentMagic.TYPE,
                                _currentMagic.MAGICKINDs,
                                dmgstr,
                                dmgstratk,
                                0,
                                Type,
                                0.1f,
                                false,
                                _currentMagic.CRACKTYPE
                                )
                                );
                    }
                }

            }
            else//魔法が全体なら
            {
                // Range path. The shared range effect is moved once to the _fxSeq target, and then
                // each living target gets its own effect, damage and pop.
                Vector3 po = new Vector3(0f, 0f);
                if (_eFXTARGETCHARATYPE == COMDATA.ECHARATYPE.PLAYER)//プレイヤーからプレイヤーへの複数回攻撃なら
                {
                    // A null _mainEffectRange skips only the shared effect and its sound. The
                    // per-target loop still runs.
                    if (_mainEffectRange != null)
                    {
                        po = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[_fxSeq].GetComponent<Transform>().position;
                        _mainEffectRange.transform.localPosition = po;
                        StartCoroutine(PlayActionSE());
                        _mainEffectRange.GetComponent<ParticleSystem>().Play();
                    }
                    // The player branch resets this caster's counter before the loop.
                    DamageCount = 0;
                    // x is the per-target start delay for PlayRangeFX, rising by 0.1 s, so targets
                    // light up in turn: 0, 0.1, 0.2, …
                    float x = 0;
                    foreach (GameObject item in SingletonMonoBehaviour<BattleManager>.Ins.BCHARs)
                    {

                        var tmpdata = GetBattleActionManager(item).charaData;
                        //大前提として死んでいないもしくは蘇生魔法が使われた
                        if (!tmpdata.DeathFlg || _currentMagic.MAIN_MAGICKIND == MAGIC.EMAGICKIND.RESURRECTION)
                        {
                            Debug.Log("DBGDBGDBG CHARA" + tmpdata.PlayerData.eCHARAID.ToString());
                            //まずはエフェクト
                            if (_currentMagic.FX != null)
                            {
                                // Player-side effects are parented to each target and zeroed on
                                // it, so they follow that character.
                                var fx = Instantiate(_currentMagic.FX) as GameObject;
                                fx.transform.SetParent(item.GetComponent<Transform>(), false);
                                fx.transform.localPosition = new Vector3(0f, 0f);
                                //エフェクトを対象座標に生成させる
                                StartCoroutine(PlayRangeFX(fx, x));
                            }
                            // The delay step grows even when FX is null, so the gaps follow list
                            // order.
                            x += 0.1f;
                            string dmgstr = "";
                            string dmgstratk = "";
                            var Type = _currentMagic.EDAMGETYPE;
                            // Damage is calculated per target through its own SEQ, so each target
                            // can show a different number and damage type.
                            string poptext = CalcDamage(COMDATA.ECHARATYPE.PLAYER, tmpdata.SEQ, ref dmgstr, ref dmgstratk, ref Type);

                            // That player's buff and debuff display is updated through
                            // ShowBUFFDEBUFF(false) before its number pops.
                            GetBattleActionManager(SingletonMonoBehaviour<BattleManager>.Ins.BCHARs[tmpdata.SEQ]).BCUIStatus.GetComponent<BDUIStatusManager>().ShowBUFFDEBUFF(false);

                            //魔法ダメージのポップアップ処理
                            float popwait = 0;
                            // -1 again means no delay.
                            if (delay != -1)
                            {
                                popwait = delay;
                            }
                            // item was already dereferenced for tmpdata, so this check only
                            // decides whether the pop is started.
                            if (item != null)
                            {
                                StartCoroutine(
                                GetBattleActionManager(item).PopDamge(
                                    COMDATA.ECHARATYPE.PLAYER,
                                    _currentMagic,
                                    tmpdata.SEQ,
                                    poptext,
                                    _currentMagic.ELEMENT,
                                    _currentMagic.TYPE,
                                    _currentMagic.MAGICKINDs,
                                    dmgstr,
                                    dmgstratk,
                                    popwait,
                                    Type,
                                    0.1f,
                                    false,
                                    _currentMagic.CRACKTYPE)
                                    );
                            }

                        }
                    }
                }
                else//プレイヤーから敵複数回攻撃なら
                {
                    // The shared enemy effect uses the _fxSeq enemy's position plus that enemy's
                    // FXadjust values.
                    if (_mainEffectRange != null)
                    {
                        po = SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs[_fxSeq].GetComponent<Transform>().position;
                        po.x += xadjust;
                        po.y += yadjust;
                        _mainEffectRange.transform.localPosition = po;
                        StartCoroutine(PlayActionSE());
                        _mainEffectRange.GetComponent<ParticleSystem>().Play();
                    }
                    // The same 0.1 s stagger as the player branch.
                    float x = 0;
                    foreach (GameObject item in SingletonMonoBehaviour<BattleManager>.Ins.BCHARENEMYs)
                    {
                        var tmpdata = GetBattleActionManager(item).charaData;
                        //大前提として死んでいないもしくは蘇生魔法が使われた
                        if (!tmpdata.DeathFlg || _currentMagic.MAIN_MAGICKIND == MAGIC.EMAGICKIND.RESURRECTION)
                        {
                            // Unlike the player branch, FX is instantiated without a null check,
                            // so range magic aimed at enemies needs an FX set.
                            var fx = Instantiate(_currentMagic.FX) as GameObject;
                            fx.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.gameObject.transform);
                            // Each enemy effect goes to that enemy's stored Pos plus the offsets
                            // read from the _fxSeq enemy, applied to every enemy alike.
                            fx.transform.GetComponent<Transform>().localPosition = new Vector3(tmpdata.Pos.x + xadjust, tmpdata.Pos.y + yadjust);
                            StartCoroutine(PlayRangeFX(fx, x));
                            x += 0.1f;
                            string dmgstr = "";
                            string dmgstratk = "";
                            var Type = _currentMagic.EDAMGETYPE;
                            // Damage uses ENEMY type and each enemy's SEQ. The enemy path passes
                            // the delay to PopDamge here, unlike the single-target enemy call.
                            string poptext = CalcDamage(COMDATA.ECHARATYPE.ENEMY, tmpdata.SEQ, ref dmgstr, ref dmgstratk, ref Type);

                            // -1 means no delay.
                            float popwait = 0;
                            if (delay != -1)
                            {
                                popwait = delay;
                            }
                            // item was already read for its charaData above, so this check only
                            // guards starting the pop.
                            if (item != null)
                            {
                                //ダメージの数字を表示
                                StartCoroutine(
                                    item.GetComponent<BattleActionManager>().PopDamge(
                                        COMDATA.ECHARATYPE.ENEMY,
                                        _currentMagic,
                                        tmpdata.SEQ,
                                        poptext,
                                        _currentMagic.ELEMENT,
                                        _currentMagic.TYPE,
                                        _currentMagic.MAGICKINDs,
                                        dmgstr,
                                        dmgstratk,
                                        popwait,
                                        Type,
                                        0.1f,
                                        false,
                                        _currentMagic.CRACKTYPE
                                        )
                                    );
                            }
                        }
                    }
                }
            }

            //援護アタック開始処理
            if (_doAssistFlg)
            {
                // An assist attack, when flagged, replaces the normal hit stop.
                Assist_Effect();
            }
            else
            {
                Battle_Effect_HITSTOP();
            }

            //味方を魔法でダメージの魔法なら次の行動をやり直す
            if (ActionCoSEQ.ASEQ != null)
            {
                // The entry read is ASEQ[_actionControllCount - 1], so _actionControllCount must
                // be between 1 and ASEQ.Count.
                if (ActionCoSEQ.ASEQ.Count != 0)
                {
                    // A self-harm step with an empty ACT moves on through Event_NextAction at
                    // once, because no animation will follow to advance it.
                    if (ActionCoSEQ.ASEQ[_actionControllCount-1].SelfHarmFlg && _currentMagic.ACT == "")
                    {
                        Event_NextAction();
                    }
                }
            }
        }

        /// <summary>
        /// Null-conditional helper. A null GameObject gives null instead of throwing here, so
        /// callers reading charaData must still handle that result.
        /// </summary>
        private BattleActionManager GetBattleActionManager(GameObject obj)
        {
            return obj?.GetComponent<BattleActionManager>();
        }
    }
}
