/*
 * Applies one buff or debuff to the character on GameObject C. The entry comes from the master
 * table, keyed by the ID in a BuffDebuffIndividualData, and the caster is the character this
 * manager belongs to. A chain of gates can end the call early without adding an entry: the debuff
 * lottery, the STAR_CHANT target check, no-duplication, a DEBUFF_BLOCK on the target, and the
 * turn-refresh path. Otherwise a new COMDATA.BUFFDEBUFF is built. Its TURN and Value start from
 * the individual data or the master defaults, then change through gimmick shortening, the magic
 * slot count, a rate multiplier, quest difficulty and the MUGEN floor. One or more entries are
 * appended to the target's BuffDEBuffs, and ImmediatelyDebuffEffect's result decides between
 * starting a name popup through PopOther_wait and taking the last entry back out.
 */
using System;
using System.Linq;
using AUDIO;
using COMDATA;
using CHAR;
using DamageNumbersPro;
using ENEMY;
using MAGIC;
using UnityEngine;
using UnityEngine.UI;
using ITEM;
using QUEST;
using DG.Tweening;
using UnityEngine.Rendering.Universal;
using CHARTYPE=COMDATA.ECHARATYPE;
using BU;
using UniRx;
using SYS;

namespace AM
{
    public partial class BattleActionManager : MonoBehaviour
    {
        #region 単体特殊効果
    
        /// <summary>
        /// The two position offsets only place the popup text. turn is extra duration added on top
        /// of the base TURN. value is added to the base Value before any rate multiplier. When eat
        /// is true, the difficulty and MUGEN scaling applied for enemy casters is skipped.
        /// popcancel suppresses only the final popup; the entry is still added. calcDamage feeds
        /// the special-debuff rate for ATK/DEF debuffs.
        /// </summary>
        public void SetBuffDebuff(BuffDebuffIndividualData buffDebuffIndividual, GameObject C, float buf_text_posy_offset = 0, Vector3? buff_text_pos_offset = null, int turn = 0, float value = 0,Vector3? adjustPos = null,int statusfxdamage = 0,bool eat = false,bool popcancel = false, CalcDamageData calcDamage = null)
            {
            // Precondition: the master list must contain this ID, because the result is
            // dereferenced straight away for CATEGORY and every other field.
            BuffDebuff BuffDebuff = _buffDebuffMaster.BuffDebuffs.Find(bf => (bf.ID == buffDebuffIndividual.EBUFFDEBUFFID));
            // The target's data is read through C's own manager, while the bare charaData field
            // used further down is this instance's character, the caster. Keep the two apart when
            // editing: some checks read the caster and some read the target.
            var targetCharaData = GetBattleActionManager(C).charaData;
            // This GameManager save data is read only for the party-size check in the MUGEN
            // gimmick branch. Every other quest and difficulty check reads the _saveData field.
            SaveData saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

            //ｃにバフデバフを格納する

            BuffDebuffExternalVariable pram = new BuffDebuffExternalVariable();
            //デバフの条件書き込む
            if(BuffDebuff.CATEGORY == BU.EBUFFCATEGORY.DEBUFF)
            {
                if(BuffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.ITEM_LOCK)
                {
                    int lockSlot = _saveData.itemDatas.Count;
                }
                // The three stun IDs get a bypass: when the caster holds BD_STAR_CHANT,
                // ClearFastBuff is called for STAR_CHANT on the caster and the lottery is skipped,
                // so the stun lands for sure. Without STAR_CHANT they fall back to the same
                // Debuffottery roll as every other debuff.
                switch (BuffDebuff.ID)
                {
                    case EBUFFDEBUFFID.BD_INSTANT_STUN:
                    case EBUFFDEBUFFID.BD_MELSHIZER_STUN:
                    case EBUFFDEBUFFID.BD_LIONELIO_IMP_STUN:
                        if (charaData.BuffDEBuffs.FindIndex(r => r.ID == EBUFFDEBUFFID.BD_STAR_CHANT) != -1)
                        {
                            ClearFastBuff(EVALUTYPE_BUFFDEBUFF.STAR_CHANT, charaData);
                            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.StarChantFx, gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
                            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_twinkl);
                            Debug.Log("祈りによってタイプ別スタン確定！");
                        }
                        else if (!Debuffottery(BuffDebuff))
                        {
                            Debug.Log("デバフ回避");
                            return;
                        }
                        break;
                    // A false result from Debuffottery means the debuff was resisted. The call
                    // ends here with no entry, no turn refresh and no popup.
                    default:
                        if (!Debuffottery(BuffDebuff))
                        {
                            Debug.Log("デバフ回避");
                            return;
                        }
                                break;
                }
                Debug.Log("デバフ付与" + BuffDebuff.ID.ToString());

                // For STUN_PROB debuffs the caller's extra turns are discarded, so their duration
                // is only the individual or master TURN (or the gimmick short turn set later).
                if (BuffDebuff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.STUN_PROB)
                {
                    turn = 0;
                }
            }
            else if (BuffDebuff.ID == EBUFFDEBUFFID.BD_STAR_CHANT)
                {
                    if (targetCharaData.PlayerData.eCHARAID == ECHARAID.CH_Lucy)//ルーシー以外は味方対象の有効化は無し
                    {

                    }
                    else
                    {
                        // Any other target ends the call here, so STAR_CHANT never reaches them
                        // and none of the later steps run.
                        return;
                    }
            }
            // NODUPLICATIONFLG blocks a second copy of the same ID on the target outright. This
            // check runs before DEBUFF_BLOCK, so a duplicate does not use up a block.
            if (BuffDebuff.NODUPLICATIONFLG == true && targetCharaData.BuffDEBuffs.Find(b => b.ID == BuffDebuff.ID) != null)
            {
                Debug.Log("既にかかっているのでスキップ");
                return;
            }

            string text = "";
            if (BuffDebuff.CATEGORY == BU.EBUFFCATEGORY.DEBUFF)
            {
                // A DEBUFF_BLOCK entry on the target cancels this debuff. ClearFastBuff is called
                // for DEBUFF_BLOCK on the target, an effect and a sound play, and a block message
                // pops instead of the debuff name.
                if (targetCharaData.BuffDEBuffs.FindIndex(ac=>ac.vALUTYPE==EVALUTYPE_BUFFDEBUFF.DEBUFF_BLOCK) != -1)
                {
                    Debug.Log("DEBUFF_BLOCKバフによるデバフブロック");
                    ClearFastBuff(BU.EVALUTYPE_BUFFDEBUFF.DEBUFF_BLOCK, targetCharaData);
                    SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.DebuffBlockFx, C.transform, _battleActionManagerVariable.DebuffBlockPosOffset);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(_battleActionManagerVariable.DebuffBlockSE);
                    text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DEBUFF_BLOCK.ToString());
                    //TEXT_POP
                    StartCoroutine(GetBattleActionManager(C).PopOther_wait(targetCharaData.eCHARATYPE, targetCharaData.SEQ, text, EMAGICKIND.NONE, 0, 0, 26));
                    // Returning here leaves the target without the debuff. Earlier side effects,
                    // such as a STAR_CHANT used on a stun, have already happened.
                    return;
                }
            }

            // With NO_DUPLICATION_TURNUPDATE, reapplying an ID the target already has only resets
            // that entry's TURN. It neither stacks a new entry nor changes the existing Value.
            if (BuffDebuff.NO_DUPLICATION_TURNUPDATE==true)
            {
                if (targetCharaData.BuffDEBuffs.Find(b => b.ID == BuffDebuff.ID) != null)
                {
                    var turnCount = 0;
                    // TURN -1 in the individual data means "use the master default". The same
                    // convention is repeated for the new entry further down.
                    if (buffDebuffIndividual.TURN == -1)
                    {
                        turnCount = BuffDebuff.TURN;
                    }
                    else
                    {
                        turnCount = buffDebuffIndividual.TURN;

                    }
                    // The remaining turns are overwritten, not extended. Example: master TURN 3
                    // with turn 2 sets the existing entry to 5 whether it had 1 or 4 turns left.
                    // Gimmick shortening and magic scaling are not applied on this path.
                    turnCount += turn;
                    targetCharaData.BuffDEBuffs.Find(b => b.ID == BuffDebuff.ID).TURN = turnCount;
                    text = "";
                    // Elemental weakness debuffs are looked up by their own ID name and everything
                    // else by its value type name. Example: BD_WEAKNESS_FIRE gives the key
                    // SYSTEM_BUFFDEBUFF_TYPE_NAME_BD_WEAKNESS_FIRE, while an ATK buff gives
                    // SYSTEM_BUFFDEBUFF_TYPE_NAME_ATK.
                    switch (BuffDebuff.ID)
                    {
                        case EBUFFDEBUFFID.BD_WEAKNESS_FIRE:
                        case EBUFFDEBUFFID.BD_WEAKNESS_WATER:
                        case EBUFFDEBUFFID.BD_WEAKNESS_THUNDER:
                        case EBUFFDEBUFFID.BD_WEAKNESS_WIND:
                        case EBUFFDEBUFFID.BD_WEAKNESS_EARTH:

                            text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BuffDebuff.ID.ToString());
                            break;
                        default:
                            text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BuffDebuff.vALUTYPE.ToString());
                            break;
                    }
                    //formatに格納して文字を作る
                    StringConv name;
                    // Only format is set on the StringConv, so the refresh popup shows the bare
                    // localized name without the placeholder clearing and sign stripping done for
                    // a fresh entry below.
                    name = new StringConv();
                    name.format = text;
                    text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(name);
                    StartCoroutine(GetBattleActionManager(C).PopOther_wait(targetCharaData.eCHARATYPE, targetCharaData.SEQ, text, EMAGICKIND.NONE, 0, buf_text_posy_offset, 26, null, buff_text_pos_offset, buff_text_pos_offset, true, BuffDebuff.CATEGORY));
                    // The refresh path returns before the new entry is built, so
                    // ImmediatelyDebuffEffect is not called for a reapplied buff.
                    return;
                }
            }
            

            // A fresh per-target entry is built from the master record. Later steps change only
            // this object's TURN and Value.
            var BUFFDEBUFF = new COMDATA.BUFFDEBUFF();
            BUFFDEBUFF.ID = BuffDebuff.ID;
            BUFFDEBUFF.CATEGORY = BuffDebuff.CATEGORY;
            BUFFDEBUFF.ENDTYPE = BuffDebuff.ENDTYPE;
            BUFFDEBUFF.vALUTYPE = BuffDebuff.vALUTYPE;
            BUFFDEBUFF.battleGimmick = BuffDebuff.battleGimmick.Clone();
            BUFFDEBUFF.PermanenceFlg = BuffDebuff.PERMANENCE_FLG;
            BUFFDEBUFF.CAN_NOT_CANCELED_FLG = BuffDebuff.CAN_NOT_CANCELED_FLG;

            if (buffDebuffIndividual.TURN == -1)
            {
                BUFFDEBUFF.TURN = BuffDebuff.TURN;
            }
                else
            {
                BUFFDEBUFF.TURN = buffDebuffIndividual.TURN;

            }

            // Example: individual TURN -1 and master TURN 3 with turn 1 gives TURN 4, unless the
            // gimmick shortening below replaces it.
            BUFFDEBUFF.TURN += turn;

            // Gimmick shortening applies only to enemy targets whose master entry has a gimmick ID
            // and whose enemy master record sets GIMMICK_SHORT_FLG. TURN is then replaced by the
            // fixed GimmickShortTurn, which also drops any extra turn added above.
            switch (_saveData.currentDungeon.eQUESTTYPE)
            {
                //ギミック短縮
                case EQUESTTYPE.MULTI:
                    if (targetCharaData.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY && BuffDebuff.battleGimmick.eGIMICKID != GIMMICK.EGIMICKID.NONE)
                    {
                        // The enemy master lookup must find the target's eENEMYID, because
                        // GIMMICK_SHORT_FLG is read from the result directly.
                        var ene = SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(e => e.ID == targetCharaData.enemyData.eENEMYID);

                        if (ene.GIMMICK_SHORT_FLG)
                        {
                            BUFFDEBUFF.TURN = _systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.GimmickShortTurn;
                        }
                    }
                    break;
                case EQUESTTYPE.MUGEN:
                    // In MUGEN quests shortening needs at least two entries in the GameManager
                    // save data's charaDatas. MULTI quests shorten with no such count.
                    if(2 <= saveData.charaDatas.Count)
                    { 
                    
                    if (targetCharaData.eCHARATYPE == COMDATA.ECHARATYPE.ENEMY && BuffDebuff.battleGimmick.eGIMICKID != GIMMICK.EGIMICKID.NONE)
                    {
                        var ene = SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(e => e.ID == targetCharaData.enemyData.eENEMYID);

                        if (ene.GIMMICK_SHORT_FLG)
                        {
                            BUFFDEBUFF.TURN = _systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.GimmickShortTurn;
                        }
                    }
                    }
                    break;
            }

            //魔法の強さによって書き換えが必要なものまずは初期化
            if (buffDebuffIndividual.VALUE == -1)
            {
                // VALUE -1 selects the master default, just as TURN does above.
                BUFFDEBUFF.Value = BuffDebuff.VALUE;
            }
            else
            {
                BUFFDEBUFF.Value = buffDebuffIndividual.VALUE;

            }

            // Scaling by the magic slot applies only while _magicSlotData is set, and only for the
            // listed magic IDs. Each inner switch tests one value type, so a magic listed under
            // two types, like MG_Godscrown, still adds at most once per call.
            if (_magicSlotData != null)
            {
                switch (BuffDebuff.CATEGORY)
                {
                    case BU.EBUFFCATEGORY.BUFF:
                        //回復力上昇
                        switch (BuffDebuff.vALUTYPE)
                        {
                            // HP and BLOCK buffs from these two magics gain the full slot Count.
                            // Example: Value 10 with Count 3 gives 13.
                            case EVALUTYPE_BUFFDEBUFF.HP:
                            case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                //計算した回復力に対して加算する場合
                                switch (_magicSlotData.EMAGICID)
                                {
                                    case EMAGICID.MG_Irumerer:
                                    case EMAGICID.MG_Godscrown:
                                        BUFFDEBUFF.Value = BUFFDEBUFF.Value + _magicSlotData.Count;
                                        break;
                                }
                                break;
                        }
                        switch (BuffDebuff.vALUTYPE)
                        {
                            case EVALUTYPE_BUFFDEBUFF.ATK:
                            case EVALUTYPE_BUFFDEBUFF.DEF:
                                switch (_magicSlotData.EMAGICID)
                                {
                                    //攻撃力計算
                                    case EMAGICID.MG_W_EX_01:
                                    case EMAGICID.MG_Conviction:
                                    case EMAGICID.MG_Watch:
                                    case EMAGICID.MG_Gale:
                                    case EMAGICID.MG_Concentration:
                                    case EMAGICID.MG_NEW_SECONDORIGIN:
                                    case EMAGICID.MG_ModeRaienryu_1:
                                    case EMAGICID.MG_ModeEnryuou_1:
                                    case EMAGICID.MG_FireDash_1:
                                    case EMAGICID.MG_Arms:
                                    case EMAGICID.MG_armor:
                                    case EMAGICID.MG_KnightofGod:
                                    case EMAGICID.MG_Godscrown:
                                    case EMAGICID.MG_KnightofGod_Range:
                                    case EMAGICID.MG_Godscrown_Range:
                                    case EMAGICID.MG_ASSULT:
                                    case EMAGICID.MG_OUTCROTH:
                                    case EMAGICID.MG_IDOLDANCE:
                                    case EMAGICID.MG_ORDER:
                                    case EMAGICID.MG_MJ_FUNNU:
                                    case EMAGICID.MG_MJ_KAIHOU:
                                    case EMAGICID.MG_GJ_MODE_TETSURYUEI:
                                    case EMAGICID.MG_GJ_KUROGANE:
                                    case EMAGICID.MG_JV_SIERA:
                                    case EMAGICID.MG_JV_SHITTO:
                                    case EMAGICID.MG_JV_AIZOU:
                                    case EMAGICID.MG_LX_DOKI:
                                    case EMAGICID.MG_GI_IFU:
                                        // ATK and DEF buffs from the listed magics also gain the
                                        // raw Count. Example: Value 5 with Count 2 gives 7.
                                        BUFFDEBUFF.Value = BUFFDEBUFF.Value + _magicSlotData.Count;
                                        break;
                                }
                                break;
                        }
                        //チェイン発生率上昇
                        switch (BuffDebuff.vALUTYPE)
                        {
                            case EVALUTYPE_BUFFDEBUFF.CHAINFX:
                            case EVALUTYPE_BUFFDEBUFF.CRITICALFX:
                                //計算した魔力に対して加算する場合
                                switch (_magicSlotData.EMAGICID)
                                {
                                    case EMAGICID.MG_STARLIGHT:
                                    case EMAGICID.MG_WARCRY:
                                    case EMAGICID.MG_W_EX_03:
                                        // Chain and critical-effect rates use a finer step of 0.05
                                        // per Count. Example: Value 0.2 with Count 3 gives 0.35.
                                        BUFFDEBUFF.Value = BUFFDEBUFF.Value + _magicSlotData.Count * 0.05f;
                                        break;
                                }
                                break;
                        }
                        switch (BuffDebuff.vALUTYPE)
                        {
                            case EVALUTYPE_BUFFDEBUFF.CRITICAL:
                                switch (_magicSlotData.EMAGICID)
                                {
                                    case EMAGICID.MG_ClearLight_Heal_1:
                                    case EMAGICID.MG_ClearLight_Super_Heal_1:
                                        // CRITICAL buffs from the two ClearLight heal magics scale
                                        // by the same 0.05 step.
                                        BUFFDEBUFF.Value = BUFFDEBUFF.Value + _magicSlotData.Count * 0.05f;
                                        break;
                                }
                                break;
                        }
                        switch (BuffDebuff.vALUTYPE)
                        {
                            case EVALUTYPE_BUFFDEBUFF.DODGE:
                                switch (_magicSlotData.EMAGICID)
                                {
                                    case EMAGICID.MG_DODGE_1:
                                    case EMAGICID.MG_vernier:
                                    case EMAGICID.MG_Ilbernia:
                                    case EMAGICID.MG_GJ_LEVI_AIR:
                                        // DODGE buffs from the listed magics scale by the same
                                        // 0.05 step.
                                        BUFFDEBUFF.Value = BUFFDEBUFF.Value + _magicSlotData.Count * 0.05f;
                                        break;
                                }
                                break;
                        }
                        break;
                    case BU.EBUFFCATEGORY.DEBUFF:
                        switch (BuffDebuff.vALUTYPE)
                        {
                            case EVALUTYPE_BUFFDEBUFF.HP:
                            case EVALUTYPE_BUFFDEBUFF.ATK:
                            case EVALUTYPE_BUFFDEBUFF.DEF:
                            case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                //計算した攻撃力に対して加算する場合
                                switch (_magicSlotData.EMAGICID)
                                {
                                    case EMAGICID.MG_MJ_SUIMA:
                                    case EMAGICID.MG_MJ_SEILA:
                                    case EMAGICID.MG_LX_IATSU:
                                    case EMAGICID.MG_LX_EVA_STONE_EYES:
                                    case EMAGICID.MG_GI_CRUSH_ZETSU:
                                        // Stat debuffs from these magics add the raw Count, the
                                        // same as stat buffs.
                                        BUFFDEBUFF.Value = BUFFDEBUFF.Value + _magicSlotData.Count;
                                        break;
                                }
                                break;
                        }
                        switch (BuffDebuff.vALUTYPE)
                        {
                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_RATE:
                                switch (_magicSlotData.EMAGICID)
                                {
                                    case EMAGICID.MG_Provok:
                                    case EMAGICID.MG_LX_BIG_FIGUAR_EYES:
                                    case EMAGICID.MG_GI_GANKO:
                                        // DAMAGE_RATE debuffs from these magics go down by 5 per
                                        // Count. Example: Value 100 with Count 2 gives 90.
                                        BUFFDEBUFF.Value = BUFFDEBUFF.Value - _magicSlotData.Count * 5;
                                        break;
                                }
                                break;
                        }
                            break;
                }
            }



            //魔力で加算
            float rate = 1;
            // rate starts at 1 and is changed only by the LUCK, OUTCLOTH, special-debuff and
            // STAR_CHANT checks below. A rate of 1 leaves the value unscaled.
            switch (BUFFDEBUFF.vALUTYPE)
            {
                case EVALUTYPE_BUFFDEBUFF.CRITICAL:
                case EVALUTYPE_BUFFDEBUFF.DODGE:
                    // A LUCK entry on the target multiplies CRITICAL and DODGE entries by its
                    // Value cast to int, which truncates, so 2.7 becomes 2. ClearFastBuff is then
                    // called for LUCK on the target. Casting MG_L_EX_02 skips this check and
                    // leaves the LUCK entry in place.
                    if ((targetCharaData.BuffDEBuffs.FindIndex(o => o.ID == EBUFFDEBUFFID.BD_LUCK) != -1 )&& (_currentMagic == null || _currentMagic.ID != EMAGICID.MG_L_EX_02))
                    {
                        //想定ではサマンサスキルのみ
                        rate = (int)targetCharaData.BuffDEBuffs.Find(o => o.ID == EBUFFDEBUFFID.BD_LUCK).Value;
                        ClearFastBuff(BU.EVALUTYPE_BUFFDEBUFF.LUCK, targetCharaData);
                        SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.LuckFx, C.transform, _battleActionManagerVariable.CriticalFxPosOffset);
                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_twinkl);
                        Debug.Log(BUFFDEBUFF.ID.ToString() + "/" + charaData.PlayerData.eCHARAID.ToString() + "幸運発動！");

                    }
                    break;
                case EVALUTYPE_BUFFDEBUFF.ATK:
                case EVALUTYPE_BUFFDEBUFF.DEF:
                    // Only ATK/DEF debuffs take a rate from the caster's BD_OUTCLOTH entry, also
                    // truncated to int. The entry is read but not cleared.
                    if (BuffDebuff.CATEGORY == BU.EBUFFCATEGORY.DEBUFF)
                    {
                        if (charaData.BuffDEBuffs.FindIndex(al => al.ID == EBUFFDEBUFFID.BD_OUTCLOTH) != -1)
                        {
                            rate = (int)charaData.BuffDEBuffs.Find(at => at.ID == EBUFFDEBUFFID.BD_OUTCLOTH).Value;
                            // _outcloth makes the effect, sound and log play only on the first
                            // trigger. Later debuffs still use the rate without repeating them.
                            if (_outcloth == false)
                            {
                                SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.LuckFx, this.gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
                                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_twinkl);
                                Debug.Log(BUFFDEBUFF.ID.ToString() + "/" + charaData.PlayerData.eCHARAID.ToString() + "脱衣発動！");
                            }
                            _outcloth = true;
                        }
                        // Special ice debuff data in calcDamage sets the rate when nothing else
                        // changed it, and adds to the rate otherwise. Example: an OUTCLOTH rate of
                        // 2 plus a CheckSpecialDebuff result of 1.5 gives 3.5.
                        if (calcDamage != null)
                        {
                            if (calcDamage.specialMagicIces != null)
                            {
                                if (0 < calcDamage.specialMagicIces.Count)
                                {
                                    if (rate == 1)
                                    {
                                        rate = SingletonMonoBehaviour<UtilityManager>.Ins.CheckSpecialDebuff(calcDamage);
                                    }
                                    else
                                    {
                                        rate += SingletonMonoBehaviour<UtilityManager>.Ins.CheckSpecialDebuff(calcDamage);
                                    }


                                }
                            }
                        }

                    }
                    break;
            }
            if (_currentMagic != null)
            {
                // Casting MG_SummonAries_1 while the caster holds BD_STAR_CHANT replaces the rate
                // with that entry's int-cast Value, overriding any LUCK, OUTCLOTH or
                // special-debuff rate set above, and ClearFastBuff is called for STAR_CHANT.
                if (_currentMagic.ID == EMAGICID.MG_SummonAries_1)
                {
                    if (charaData.BuffDEBuffs.FindIndex(ax => ax.ID == EBUFFDEBUFFID.BD_STAR_CHANT) != -1)
                    {
                        rate = (int)charaData.BuffDEBuffs.Find(ba => ba.ID == EBUFFDEBUFFID.BD_STAR_CHANT).Value;
                        ClearFastBuff(BU.EVALUTYPE_BUFFDEBUFF.STAR_CHANT, charaData);
                        SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.StarChantFx, gameObject.transform, _battleActionManagerVariable.CriticalFxPosOffset);
                        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.se_btl_twinkl);
                        Debug.Log(BUFFDEBUFF.ID.ToString() + "/" + charaData.PlayerData.eCHARAID.ToString() + "祈り発動！");

                        Debug.Log("祈りによって攻撃ダウン効果上昇！:" + rate);
                    }
                }
            }
            // The caller's extra value is added before the multiplier, so it is scaled too.
            // Example: Value 20 plus value 5 at rate 2 gives 50. With rate 1 the result is 25, the
            // same as multiplying by 1.
            if (rate != 1)
            {
                BUFFDEBUFF.Value += value;
                BUFFDEBUFF.Value = BUFFDEBUFF.Value * rate ;
            }
            else
            {
                BUFFDEBUFF.Value += value;
            }

            // Difficulty scaling applies only when the caster is an enemy and eat is false. Enemy
            // buffs are raised only on enemy targets, and enemy debuffs are raised only on player
            // targets.
            if (charaData.eCHARATYPE == ECHARATYPE.ENEMY && eat == false)
            {
                switch (BuffDebuff.CATEGORY)
                {
                    case BU.EBUFFCATEGORY.BUFF:
                        if (targetCharaData.eCHARATYPE == ECHARATYPE.ENEMY)
                        {
                            switch (BuffDebuff.ID)
                            {
                                case EBUFFDEBUFFID.BD_ENEMY_BUFF_ATK_BLOCK_UP_ALL:
                                case EBUFFDEBUFFID.BD_ENEMY_BUFF_ATK_BLOCK_UP:
                                    // The two ATK/BLOCK-up IDs gain a flat 1 only when the
                                    // difficulty's EnemyBUFF is above 5. Example: EnemyBUFF 6 adds
                                    // 1, and EnemyBUFF 5 adds nothing.
                                    if (5 < _saveData.tmpQuestData.Difficulty.EnemyBUFF)
                                    {
                                        BUFFDEBUFF.Value++;
                                    }
                                    else
                                    {
                                        BUFFDEBUFF.Value += 0;
                                    }
                                    break;
                                default:
                                    switch (BuffDebuff.vALUTYPE)
                                    {
                                        case EVALUTYPE_BUFFDEBUFF.ATK:
                                        case EVALUTYPE_BUFFDEBUFF.DEF:
                                        case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                            // Other enemy ATK, DEF and BLOCK buffs gain the whole
                                            // EnemyBUFF value. Example: EnemyBUFF 3 turns a Value
                                            // of 4 into 7.
                                            BUFFDEBUFF.Value += _saveData.tmpQuestData.Difficulty.EnemyBUFF;
                                            break;
                                    }
                                    break;
                            }
                        }
                        break;
                    case BU.EBUFFCATEGORY.DEBUFF:
                        if (targetCharaData.eCHARATYPE == ECHARATYPE.PLAYER)
                        {
                            switch (BuffDebuff.vALUTYPE)
                            {
                                case EVALUTYPE_BUFFDEBUFF.ATK:
                                case EVALUTYPE_BUFFDEBUFF.DEF:
                                    // Enemy ATK/DEF debuffs on players gain the difficulty's
                                    // EnemyDEBUFF value.
                                    BUFFDEBUFF.Value += _saveData.tmpQuestData.Difficulty.EnemyDEBUFF;
                                    break;
                            }
                        }
                        break;
                }


                switch (_saveData.currentDungeon.eQUESTTYPE)
                {
                    case EQUESTTYPE.MUGEN:
                        // From floor 10 of a MUGEN quest, values gain ceil(floor / 20). Example:
                        // floors 10–20 add 1 and floor 25 adds 2. This is applied after the
                        // difficulty bonus and is still inside the enemy-caster, not-eat branch.
                        if (_saveData.currentDungeon.CurrentFloor >= 10)
                        {
                            switch (BuffDebuff.CATEGORY)
                            {
                                case BU.EBUFFCATEGORY.BUFF:
                                    if (targetCharaData.eCHARATYPE == CHARTYPE.ENEMY)
                                    {
                                        switch (BuffDebuff.vALUTYPE)
                                        {
                                            case EVALUTYPE_BUFFDEBUFF.ATK:
                                            case EVALUTYPE_BUFFDEBUFF.DEF:
                                            case EVALUTYPE_BUFFDEBUFF.BLOCK:
                                                BUFFDEBUFF.Value += Mathf.CeilToInt(_saveData.currentDungeon.CurrentFloor / 20f);
                                                Debug.Log("無限バフ補正:" + Mathf.CeilToInt(_saveData.currentDungeon.CurrentFloor / 20f));
                                                break;
                                        }
                                        // The two ATK/BLOCK-up IDs also pass through the value
                                        // type switch above when their type is ATK, DEF or BLOCK.
                                        // If so, they get both bonuses. Example: at floor 25 that
                                        // is 2 plus ceil(25 / 40) = 1.
                                        switch (BuffDebuff.ID)
                                        {
                                            case EBUFFDEBUFFID.BD_ENEMY_BUFF_ATK_BLOCK_UP_ALL:
                                            case EBUFFDEBUFFID.BD_ENEMY_BUFF_ATK_BLOCK_UP:
                                                BUFFDEBUFF.Value += Mathf.CeilToInt(_saveData.currentDungeon.CurrentFloor / 40f);
                                                break;
                                        }
                                    }
                                    break;
                                case BU.EBUFFCATEGORY.DEBUFF:
                                    if (targetCharaData.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
                                    {
                                        switch (BuffDebuff.vALUTYPE)
                                        {
                                            case EVALUTYPE_BUFFDEBUFF.ATK:
                                            case EVALUTYPE_BUFFDEBUFF.DEF:
                                            case EVALUTYPE_BUFFDEBUFF.DAMAGE_OVER_TIME:
                                                // Player targets of enemy debuffs get the same floor
                                                // bonus, here also for DAMAGE_OVER_TIME. Example:
                                                // floor 41 adds 3.
                                                BUFFDEBUFF.Value += Mathf.CeilToInt(_saveData.currentDungeon.CurrentFloor / 20f);
                                                Debug.Log("無限デバフ補正:" + Mathf.CeilToInt(_saveData.currentDungeon.CurrentFloor / 20f));
                                                break;
                                        }
                                    }
                                    break;
                            }

                        }
                        break;
                }
            }



            // Only player casters with a current magic can multiply or duplicate the entry. Every
            // other path appends the single built entry exactly once.
            if (charaData.eCHARATYPE == ECHARATYPE.PLAYER)
            {
                if (_currentMagic != null)
                {
                    switch (_currentMagic.EMAGIC_POWER_CALC_KIND)
                    {
                        // With the sub animator flag set, the value is multiplied by
                        // POWER_CALC_VALUE. Example: Value 4 and POWER_CALC_VALUE 2 give 8.
                        // Without the flag, the entry is added unchanged.
                        case MAGIC.EMAGIC_POWER_CALC_KIND.BUFF_DEBUFF_VALUE_SATAN_SOUL:
                            if (charaData.SubAnimatorFlg)
                            {
                                    BUFFDEBUFF.Value *= _currentMagic.POWER_CALC_VALUE;
                                targetCharaData.BuffDEBuffs.Add(BUFFDEBUFF);

                            }
                            else
                            {
                                targetCharaData.BuffDEBuffs.Add(BUFFDEBUFF);
                            }
                            break;
                        // With the sub animator flag set, POWER_CALC_VALUE separate copies are
                        // appended, each with the final TURN and Value. Example: 3 gives three
                        // entries. A value of 0 or less appends none.
                        case MAGIC.EMAGIC_POWER_CALC_KIND.BUFF_DEBUFF_COUNT_SATAN_SOUL:
                            if (charaData.SubAnimatorFlg)
                            {
                                for (var i = 0; i < _currentMagic.POWER_CALC_VALUE; i++)
                                {
                                    COMDATA.BUFFDEBUFF BUFFDEBUFF_SOUL = new COMDATA.BUFFDEBUFF();
                                    BUFFDEBUFF_SOUL.ID = BuffDebuff.ID;
                                    BUFFDEBUFF_SOUL.CATEGORY = BuffDebuff.CATEGORY;
                                    BUFFDEBUFF_SOUL.ENDTYPE = BuffDebuff.ENDTYPE;
                                    BUFFDEBUFF_SOUL.vALUTYPE = BuffDebuff.vALUTYPE;
                                    BUFFDEBUFF_SOUL.battleGimmick = BuffDebuff.battleGimmick.Clone();
                                    BUFFDEBUFF_SOUL.PermanenceFlg = BuffDebuff.PERMANENCE_FLG;
                                    BUFFDEBUFF_SOUL.CAN_NOT_CANCELED_FLG = BuffDebuff.CAN_NOT_CANCELED_FLG;
                                    BUFFDEBUFF_SOUL.TURN = BUFFDEBUFF.TURN;
                                    BUFFDEBUFF_SOUL.Value = BUFFDEBUFF.Value;
                                    
                                    targetCharaData.BuffDEBuffs.Add(BUFFDEBUFF_SOUL);
                                }

                            }
                            else
                            {
                                targetCharaData.BuffDEBuffs.Add(BUFFDEBUFF);
                            }
                            break;
                        default:
                            // CARDCOUNT entries are topped up rather than added once. Counting
                            // starts from the target's existing SATANSOUL entries and runs up to
                            // the individual VALUE plus the slot Count. Example: 1 existing, VALUE
                            // 2 and Count 1 add 2 copies. If the target already has that many,
                            // none are added.
                            if (BUFFDEBUFF.ENDTYPE == EENDTYPE.CARDCOUNT)
                            {
                                for (var i = targetCharaData.BuffDEBuffs.Count(b => b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.SATANSOUL); i < buffDebuffIndividual.VALUE + _magicSlotData.Count; i++)
                                {
                                    COMDATA.BUFFDEBUFF BUFFDEBUFF_COUNT = new COMDATA.BUFFDEBUFF();
                                    BUFFDEBUFF_COUNT.ID = BuffDebuff.ID;
                                    BUFFDEBUFF_COUNT.CATEGORY = BuffDebuff.CATEGORY;
                                    BUFFDEBUFF_COUNT.ENDTYPE = BuffDebuff.ENDTYPE;
                                    BUFFDEBUFF_COUNT.vALUTYPE = BuffDebuff.vALUTYPE;
                                    BUFFDEBUFF_COUNT.battleGimmick = BuffDebuff.battleGimmick.Clone();
                                    BUFFDEBUFF_COUNT.PermanenceFlg = BuffDebuff.PERMANENCE_FLG;
                                    BUFFDEBUFF_COUNT.CAN_NOT_CANCELED_FLG = BuffDebuff.CAN_NOT_CANCELED_FLG;
                                    BUFFDEBUFF_COUNT.TURN = BUFFDEBUFF.TURN;
                                    BUFFDEBUFF_COUNT.Value = BUFFDEBUFF.Value;

                                    targetCharaData.BuffDEBuffs.Add(BUFFDEBUFF_COUNT);
                                }
                            }
                            else
                            {
                                targetCharaData.BuffDEBuffs.Add(BUFFDEBUFF);
                            }
                            break;
                    }

                }
                else
                {
                    // A player caster with no current magic adds the single entry as built.
                    targetCharaData.BuffDEBuffs.Add(BUFFDEBUFF);
                }
            }
            else
            {
                // Enemy casters always add exactly one entry here, with the difficulty and floor
                // bonuses already included.
                targetCharaData.BuffDEBuffs.Add(BUFFDEBUFF);
            }


            //属性別に与えるポップがあるかの判定
            if (ImmediatelyDebuffEffect(BUFFDEBUFF, C, buff_text_pos_offset))
            {
                //バフデバフ入れた時点でポップ
                var buffTextPos = buff_text_pos_offset ?? Vector3.zero;
                // The master record is fetched again by ID only to build the input-string key for
                // the SP buffs below.
                var bdd = _buffDebuffMaster.BuffDebuffs.Find(b=>b.ID== BUFFDEBUFF.ID);
                text = "";
                string valueType = "";
                //formatに格納して文字を作る
                StringConv valueData;
                valueData = new StringConv();
                // ATK/DEF debuffs use the name key with a "D" suffix. Example:
                // SYSTEM_BUFFDEBUFF_TYPE_NAME_ATK becomes SYSTEM_BUFFDEBUFF_TYPE_NAME_ATKD, so
                // their popup wording is kept separate from the buff's.
                switch (BuffDebuff.vALUTYPE)
                {
                    //防御力と攻撃力のデバフ等に用いる。
                    case EVALUTYPE_BUFFDEBUFF.ATK:
                    case EVALUTYPE_BUFFDEBUFF.DEF:
                        if (BuffDebuff.CATEGORY== BU.EBUFFCATEGORY.DEBUFF)
                        {
                            valueType = "D";
                        }
                        break;
                }
                switch (BuffDebuff.vALUTYPE)
                {
                    case EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK:
                    case EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE://ブレイズリオスペシャルなどの入力を使うバフ
                        // Counterattack and attack-charge buffs take their text from the INPUT
                        // table, keyed by the bare ID name through GetString_N.
                        text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, bdd.ID.ToString());//GetStringでは"DIRECTORY"+キーの名前で取り出してるので、流用が難しい
                        break;
                    default:
                        switch (BuffDebuff.ID)
                        {
                            case EBUFFDEBUFFID.BD_WEAKNESS_FIRE:
                            case EBUFFDEBUFFID.BD_WEAKNESS_WATER:
                            case EBUFFDEBUFFID.BD_WEAKNESS_THUNDER:
                            case EBUFFDEBUFFID.BD_WEAKNESS_WIND:
                            case EBUFFDEBUFFID.BD_WEAKNESS_EARTH:
                                text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BuffDebuff.ID.ToString()+ valueType);//GetStringでは"DIRECTORY"+キーの名前で取り出してるので、流用が難しい
                                break;
                            default:
                                text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.SYSTEM, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + BuffDebuff.vALUTYPE.ToString() + valueType);//GetStringでは"DIRECTORY"+キーの名前で取り出してるので、流用が難しい
                                break;
                        }
                        break;
                }

                valueData.format = text;
                // Every value field is set to empty and the [VALUE_I] token is stripped from the
                // format, so the popup shows only the effect name with no number.
                valueData.VALUE = "";
                valueData.VALUE_F = "";
                valueData.VALUE_F_G = "";
                valueData.VALUE_I = "";
                if (valueData.format.Contains("[VALUE_I]"))
                {
                    valueData.format = valueData.format.Replace("[VALUE_I]", "");
                }

                // After formatting, the plus and minus signs are taken out of the text. In French,
                // ATK and DEF texts keep their signs and every other type loses them. In every
                // other language, all texts lose them.
                text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(valueData);
                if(SingletonMonoBehaviour<GameManager>.Ins.LANG == ELANG.FRENCH)
                {
                    switch (BuffDebuff.vALUTYPE)
                    {
                        case EVALUTYPE_BUFFDEBUFF.ATK:
                        case EVALUTYPE_BUFFDEBUFF.DEF:
                                
                                break;
                        default:

                            //フランス版、デバフ、加算、除去は出さない
                            if (text.Contains("+"))
                            {
                                text = text.Replace("+", "");
                            }
                            if (text.Contains("-"))
                            {
                                text = text.Replace("-", "");
                            }
                            break;
                    }
                }
                else
                {
                    if (text.Contains("+"))
                    {
                        text = text.Replace("+", "");
                    }
                    if (text.Contains("-"))
                    {
                        text = text.Replace("-", "");
                    }
                }

                // popcancel skips only this popup. The entry added above stays on the target.
                if (popcancel == false)
                {
                    StartCoroutine(GetBattleActionManager(C).PopOther_wait(targetCharaData.eCHARATYPE, targetCharaData.SEQ, text, EMAGICKIND.NONE, 0, buf_text_posy_offset, 26, null, buffTextPos, buffTextPos, true, BuffDebuff.CATEGORY));
                }
            }
            else
            {
                // When ImmediatelyDebuffEffect returns false, this drops the last list entry, the
                // one appended just above, so the target ends with no new entry and no popup. If
                // several copies were appended, only the final one is dropped.
                targetCharaData.BuffDEBuffs.RemoveAt(targetCharaData.BuffDEBuffs.Count - 1);
            }

            }
#endregion

    }
}
