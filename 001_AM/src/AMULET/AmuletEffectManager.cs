/*
 * Applies the effects of the amulets a player holds, reading and changing the shared save data and
 * master tables that GameManager provides. GetAmulet checks an ID against the amulet master and
 * the held list, adds it to the UI and the save, and then runs AmuletEffect for acquisition
 * timings. AmuletEffect is called with a timing: it walks every held amulet, looks up its master
 * entry by ID, keeps the entries whose timing matches and sends each value entry to a private
 * handler chosen by its type. AmuletEffectPre applies dungeon-start effects to one character from
 * a given slot list through the ref overloads. AmuletEffectSelectEventCut, AmuletEffect_return and
 * AmuletEffect_return_Get instead return a changed event-cut list, price or lacrima amount.
 */
using CHAR;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using CUT;
using DG.Tweening;
using MAGIC;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using TMPro;

namespace AMULET
{
    /// <summary>
    /// Declares no fields of its own: every method fetches the save data and master tables from the
    /// GameManager singleton on each call, so results follow whatever the save holds at that
    /// moment.
    /// </summary>
    public class AmuletEffectManager : SingletonMonoBehaviour<AmuletEffectManager>
    {

        /// <summary>
        /// 現在所持していないか
        /// </summary>
        /// <param name="eAMULETID"></param>
        /// <returns></returns> 
        public bool CheckCurrentAmuletDuplication(EAMULETID eAMULETID)
        {
            // FindIndex gives -1 when no held amulet has this ID, so true means the amulet is not
            // held yet and false means it would be a duplicate.
            return SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().currentAmulet.FindIndex(am => am.eAMULETID == eAMULETID) == -1;
        }

        /// <summary>
        /// 全て現在所持しているか
        /// </summary>
        /// <param name="eAMULETIDs"></param>
        /// <returns></returns> 
        public bool CheckCurrentAmuletDuplicationAll(List<EAMULETID> eAMULETIDs)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // True only when every listed ID is among the held amulets; the sense is the reverse
            // of the single-ID check above, and an empty list gives true because All over no
            // elements is true.
            return eAMULETIDs.All(eID =>
            {
                return save.currentAmulet.Any(cid => cid.eAMULETID == eID);
            });
        }

        /// <summary>
        /// 獲得したことがないか 
        /// </summary>
        /// <param name="eAMULETID"></param>
        /// <returns></returns>
        public bool CheckCAmuletDuplication(EAMULETID eAMULETID)
        {
            // Checks the history list AcquiredAmulets rather than the held list, so true means the
            // ID has never been acquired in this save, even if it is not held now.
            return SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AcquiredAmulets.FindIndex(am => am == eAMULETID) == -1;
        }
        /// <summary>
        /// アミュレット取得
        /// </summary>
        /// <param name="eAMULETID"></param>
        public void GetAmulet(EAMULETID eAMULETID)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // A null master entry means the ID is not defined in the master table; the method logs
            // and returns before touching the save or the UI.
            var AmuletMaster = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(ae => ae.ID == eAMULETID);
            if (AmuletMaster == null)
            {
                Debug.LogError("不正なアミュレットID:" + eAMULETID);
                return;
            }

            // The duplicate check returns false when the ID is already held, so a second GetAmulet
            // for the same ID only logs and changes nothing.
            if (!CheckCurrentAmuletDuplication(eAMULETID))
            {
                Debug.LogError("重複したアミュレット取得:" + eAMULETID);
                return;
            }
            AmuletData amuletData = new AmuletData();
            amuletData.eAMULETID = eAMULETID;
            // The new slot index is the count before the amulet is added, so it must be read
            // before SetAmuletInstant; holding 3 amulets gives the new one Slot 3.
            amuletData.Slot = save.currentAmulet.Count;
            var obj = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.AMULET);
            // When the amulet UI object is missing the method returns before saving, so the amulet
            // is neither shown nor stored.
            if (obj == null)
            {
                Debug.Log("BDUIが存在しない（取得タイミングに不正の可能性あり）");
                return;
            }
            // The UI entry is added before the save is changed; both use the same AmuletData
            // instance.
            obj.GetComponent<BDUIAmuletManager>().AddAmulet(amuletData);
            save.SetAmuletInstant(amuletData);
            // Only the two acquisition timings fire at once; any other timing waits for its own
            // AmuletEffect call. The timing is a single value, so at most one of the two branches
            // runs.
            if (AmuletMaster.eFFECT_TIMING == EEFFECT_TIMING.AMULET_GET)
            {
                // GetFlg true makes AmuletEffect skip held amulets already marked EnableFlg, so
                // amulets with this timing held earlier are not applied a second time while the
                // new one is.
                AmuletEffect(EEFFECT_TIMING.AMULET_GET, true);
            }
            if (AmuletMaster.eFFECT_TIMING == EEFFECT_TIMING.AMULET_GET_AND_FLOOR_START)
            {
                AmuletEffect(EEFFECT_TIMING.AMULET_GET_AND_FLOOR_START, true);
            }


        }

        /// <summary>
        /// アミュレット効果実施
        /// </summary>
        /// <param name="eFFECTTIMING"></param>
        /// <param name="GetFlg"></param>
        public void AmuletEffect(EEFFECT_TIMING eFFECTTIMING, bool GetFlg = false)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // Held amulets whose ID has no master entry are skipped without a log.
            foreach (AmuletData c_amulet in save.currentAmulet)
            {
                var AmuletMaster = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(ae => ae.ID == c_amulet.eAMULETID);
                if (AmuletMaster != null)
                {
                    if (AmuletMaster.eFFECT_TIMING == eFFECTTIMING)
                    {
                        // During an acquisition pass, an amulet whose effect has already run is
                        // skipped; with GetFlg false, as on other timings, EnableFlg is ignored
                        // and every matching amulet runs.
                        if (GetFlg && c_amulet.EnableFlg)
                        {
                            continue;
                        }
                        if (GetFlg)
                        {

                            // Both branches set the same flag; the flag is only set during an
                            // acquisition pass and only for these two timings.
                            if (AmuletMaster.eFFECT_TIMING == EEFFECT_TIMING.AMULET_GET)
                            {
                                c_amulet.EnableFlg = true;
                            }
                            if (AmuletMaster.eFFECT_TIMING == EEFFECT_TIMING.AMULET_GET_AND_FLOOR_START)
                            {
                                c_amulet.EnableFlg = true;
                            }
                        }
                        foreach (var amu in AmuletMaster.AMULETVALUES)
                        {

                            // Types not listed, such as SHOP_DISCOUNT, LACRIMA_ADD and
                            // ITEM_ADD_RANDOM, do nothing here and are read by the other public
                            // methods. The handlers used here act on the save: most change every
                            // character in charaDatas, while MAGIC_HOLDER and MAGIC_CHANGE change
                            // only the main character.
                            switch (amu.eAMULETYTYPE)
                            {
                                case EAMULETYTYPE.EN_LACRIMA:
                                    EffectLacrimaPerDamage(amu);
                                    break;
                                case EAMULETYTYPE.EN_DAMAGE:
                                    EffectHpPerDamage(amu);
                                    break;
                                case EAMULETYTYPE.HPHEAL:
                                    EffectHpHeal(amu);
                                    break;
                                case EAMULETYTYPE.LANTAN:
                                    EffectLantan(amu);
                                    break;
                                case EAMULETYTYPE.MONEY:
                                    EffectMoney(amu);
                                    break;
                                case EAMULETYTYPE.ITEM_SLOT:
                                    EffectItemSlot(amu);
                                    break;
                                case EAMULETYTYPE.EN_ITEM:
                                    EffectEnItemSlot(amu);
                                    break;
                                // This LUCKY branch raises Luc; the same type also drives
                                // EffectLucy through AmuletEffectSelectEventCut, which ignores the
                                // amulet's timing.
                                case EAMULETYTYPE.LUCKY:
                                    EffectLucky(amu);
                                    break;
                                case EAMULETYTYPE.ATK:
                                    EffectAtk(amu);
                                    break;
                                case EAMULETYTYPE.DEF:
                                    EffectDef(amu);
                                    break;
                                case EAMULETYTYPE.LUC:
                                    EffectLuc(amu);
                                    break;
                                case EAMULETYTYPE.EN_MAXHP:
                                    EffectEnHp(amu);
                                    break;
                                case EAMULETYTYPE.MAXHP:
                                // MAXHP and HPMAX share one handler and behave identically.
                                case EAMULETYTYPE.HPMAX:
                                    EffectMaxHp(amu);
                                    break;
                                case EAMULETYTYPE.MPMAX:
                                    EffectMaxMp(amu);
                                    break;
                                case EAMULETYTYPE.DODGE:
                                    EffectDoge(amu);
                                    break;
                                case EAMULETYTYPE.MAGIC_HOLDER:
                                    EffectMagicHolder(amu);
                                    break;
                                case EAMULETYTYPE.MAGIC_CHANGE:

                                    EffectMagicChange(amu);
                                    break;
                                case EAMULETYTYPE.MAGIC_ENHANCE:
                                    EffectMagicEnhance(amu);
                                    break;
                                case EAMULETYTYPE.ITEM_ADD:
                                    EffectItemAdd(amu);
                                    break;
                                case EAMULETYTYPE.MAGIC_ENHANCE_ELEMENT:
                                    EffectMagicEnhanceElement(amu);
                                    break;
                                case EAMULETYTYPE.RESURRECTION:
                                    EffectResurrection(amu);
                                    break;
                               
                                case EAMULETYTYPE.START_LACRIMA:
                                    EffectStartLacrima(amu);
                                    break;
                                case EAMULETYTYPE.HPHEAL_PER:
                                    EffectHpHealPer(amu);
                                    break;
                                case EAMULETYTYPE.SKILL_ADD:
                                    EffectAddSkill(amu);
                                    break;



                            }

                        }

                    }

                }

            }
            // On DUNGEON_START a second pass runs ITEM_ADD_RANDOM entries of every held amulet,
            // whatever that amulet's own effect timing is, and after all timed effects above have
            // run.
            if (eFFECTTIMING == EEFFECT_TIMING.DUNGEON_START)
            {

                foreach (AmuletData c_amulet in save.currentAmulet)
                {
                    var AmuletMaster = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(ae => ae.ID == c_amulet.eAMULETID);
                    foreach (var amu in AmuletMaster.AMULETVALUES)
                    {
                        if (amu.eAMULETYTYPE == EAMULETYTYPE.ITEM_ADD_RANDOM)
                        {
                            EffectItemAddRandom(amu);
                        }
                    }



                }

            }

        }
        /// <summary>
        /// Applies only DUNGEON_START effects, to the single character passed in, taking amulets
        /// from the given slot list instead of the save's held list. Only the stat, magic and skill
        /// types in the switch are handled; other types are ignored.
        /// </summary>
        public void AmuletEffectPre(List<AmuletData> _amuletSlots, ref CHAR.CharaData charaData, bool dungeonAdd = false)
        {
            foreach (AmuletData c_amulet in _amuletSlots)
            {
                var AmuletMaster = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(ae => ae.ID == c_amulet.eAMULETID);
                if (AmuletMaster != null)
                {
                    if (AmuletMaster.eFFECT_TIMING == EEFFECT_TIMING.DUNGEON_START)
                    {

                        foreach (var amu in AmuletMaster.AMULETVALUES)
                        {
                            // CH_None makes an amulet apply to any character; otherwise it applies
                            // only when its eCHARAID equals the character's. The check gives the
                            // same result for every value entry of one amulet.
                            if (AmuletMaster.eCHARAID == ECHARAID.CH_None || AmuletMaster.eCHARAID == charaData.PlayerData.eCHARAID)
                            {

                                switch (amu.eAMULETYTYPE)
                                {
                                    case EAMULETYTYPE.EN_MAXHP:
                                        EffectEnHp(amu,ref charaData);
                                        break;
                                    case EAMULETYTYPE.MAXHP:
                                    case EAMULETYTYPE.HPMAX:
                                        EffectMaxHp(amu, ref charaData);
                                        break;
                                    case EAMULETYTYPE.MPMAX:
                                        EffectMaxMp(amu, ref charaData);
                                        break;
                                    case EAMULETYTYPE.ATK:
                                        EffectAtk(amu, ref charaData);
                                        break;
                                    case EAMULETYTYPE.DEF:
                                        EffectDef(amu, ref charaData);
                                        break;
                                    case EAMULETYTYPE.LUC:
                                        EffectLuc(amu, ref charaData);
                                        break;
                                    case EAMULETYTYPE.MAGIC_HOLDER:
                                        EffectMagicHolder(amu, ref charaData);
                                        break;
                                    case EAMULETYTYPE.MAGIC_CHANGE:
                                        EffectMagicChange(amu, ref charaData);
                                        break;
                                    case EAMULETYTYPE.MAGIC_ENHANCE:
                                        EffectMagicEnhance(amu,ref charaData);
                                        break;

                                    case EAMULETYTYPE.MAGIC_ENHANCE_ELEMENT:
                                        EffectMagicEnhanceElement(amu, ref charaData);
                                        break;
                                    case EAMULETYTYPE.SKILL_ADD:
                                        // With dungeonAdd true, skill additions are skipped while
                                        // all other stat effects still apply.
                                        if(!dungeonAdd)
                                        EffectAddSkill(amu, ref charaData);
                                        break;
                                }

                            }


                        }

                    }

                }

            }

        }
        /// <summary>
        /// Runs every LUCKY entry of every held amulet through EffectLucy, whatever the amulet's
        /// timing. Each entry rolls its own chance, so two LUCKY entries give two tries at removing
        /// negative cuts.
        /// </summary>
        public List<QUEST.EventCut> AmuletEffectSelectEventCut(List<QUEST.EventCut> eventCuts)
        {
            // An empty list is returned unchanged without reading the save.
            if (eventCuts.Count == 0)
            {
                return eventCuts;
            }
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (AmuletData c_amulet in save.currentAmulet)
            {
                var AmuletMaster = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(ae => ae.ID == c_amulet.eAMULETID);
                if (AmuletMaster != null)
                {

                    foreach (var amu in AmuletMaster.AMULETVALUES)
                    {
                        if (amu.eAMULETYTYPE == EAMULETYTYPE.LUCKY)
                        {
                            // EffectLucy changes the list in place and returns the same reference,
                            // so the reassignment keeps the same list.
                            eventCuts = EffectLucy(eventCuts, amu);


                        }
                    }

                }

            }
            return eventCuts;

        }

        /// <summary>
        /// With probability about F_VALUE, removes every cut whose cutscene master entry is marked
        /// NEGATIVE. For F_VALUE 0.3 the removal happens when the roll is below 0.3; F_VALUE 0
        /// never removes anything.
        /// </summary>
        public List<QUEST.EventCut> EffectLucy(List<QUEST.EventCut> eventCuts, AmuletValue amuletValue)
        {
            Debug.Log("アミュレット効果適応 EffectLucy");
            if (eventCuts.Count == 0)
            {
                return eventCuts;
            }
            // Random.Range with two floats returns a value from 0 to 1 inclusive.
            var roll = UnityEngine.Random.Range(0f, 1f);
            Debug.Log("アミュレット効果適応 EffectLucy 確率 amuletValue.F_VALUE"+ amuletValue.F_VALUE + "乱数"+ roll);
            if (amuletValue.F_VALUE > roll)
            {
                // IDs are collected first and removed in a second loop, because removing from
                // eventCuts while a foreach enumerates it would throw.
                List<CUT.ECUTID> removeListEventCut = new List<CUT.ECUTID>();
                foreach (QUEST.EventCut cut in eventCuts)
                {
                    // Each cut's ID is looked up in the cutscene master to read its NEGATIVE flag.
                    var cs = SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster.CSs.Find(ct => ct.ID == cut.eCUTID);
                    if (cs.NEGATIVE)
                    {
                        removeListEventCut.Add(cut.eCUTID);
                    }


                }

                foreach (CUT.ECUTID cut in removeListEventCut)
                {
                    Debug.Log("アミュレット効果適応 EffectLucy RemoveCut" + cut);
                    // RemoveAll drops every cut with this ID, so repeated cuts of one negative ID
                    // all go at once.
                    eventCuts.RemoveAll(ct => ct.eCUTID == cut);
                }
            }
            return eventCuts;

        }

        /// <summary>
        /// アミュレット効果実施
        /// </summary>
        public int AmuletEffect_return(AmuletEffect_return effect_Return)
        {
            // Starts from the original amount; when no held amulet with the matching timing has a
            // SHOP_DISCOUNT entry, GetNum is returned unchanged.
            int returnNum = effect_Return.GetNum;
            Debug.Log("AmuletEffect_return Before TYPE " + effect_Return.eFFECTTIMING + "NUM : " + effect_Return.GetNum);
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (AmuletData c_amulet in save.currentAmulet)
            {
                var AmuletMaster = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(ae => ae.ID == c_amulet.eAMULETID);
                if (AmuletMaster != null)
                {
                    if (AmuletMaster.eFFECT_TIMING == effect_Return.eFFECTTIMING)
                    {

                        foreach (var amu in AmuletMaster.AMULETVALUES)
                        {

                            if(amu.eAMULETYTYPE == EAMULETYTYPE.SHOP_DISCOUNT)
                            {
                                // Each discount is computed from the original GetNum and
                                // overwrites returnNum, so discounts do not stack and the last
                                // entry processed decides the result.
                                returnNum = EffectShopDiscount(effect_Return, amu);

                            }

                        }

                    }

                }

            }
            Debug.Log("AmuletEffect_return After" + returnNum);
            return returnNum;
        }

        /// <summary>
        /// 獲得時
        /// </summary>
        /// <param name="effect_Return"></param>
        /// <returns></returns>
        public int AmuletEffect_return_Get(AmuletEffect_return effect_Return)
        {
            // Unlike the shop discount, LACRIMA_ADD percentages from all matching amulets are
            // summed before one calculation is made.
            int returnNum = effect_Return.GetNum;
            Debug.Log("AmuletEffect_return Before TYPE " + effect_Return.eFFECTTIMING + "NUM : " + effect_Return.GetNum);
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            float allpercent = 0;
            foreach (AmuletData c_amulet in save.currentAmulet)
            {
                var AmuletMaster = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(ae => ae.ID == c_amulet.eAMULETID);
                if (AmuletMaster != null)
                {
                    if (AmuletMaster.eFFECT_TIMING == effect_Return.eFFECTTIMING)
                    {

                        foreach (var amu in AmuletMaster.AMULETVALUES)
                        {
                            if (amu.eAMULETYTYPE == EAMULETYTYPE.LACRIMA_ADD)
                            {
                                // F_VALUE is a fraction of the base amount, so 0.25 adds a
                                // quarter.
                                allpercent += amu.F_VALUE;

                            }

                        }

                    }

                }

            }
            Debug.Log("AmuletEffect_return After" + returnNum);

            // The bonus is rounded up and the base added back: two entries of 0.25 give 0.5, and
            // with GetNum 7 that is 3.5, rounded up to 4, for a result of 11.
            returnNum =(int) Mathf.Ceil(allpercent * effect_Return.GetNum);
            return returnNum + effect_Return.GetNum;
        }

        /// <summary>
        /// ラクリマ獲得
        /// </summary>
        /// <param name="amulet"></param>

        private void EffectStartLacrima(AmuletValue amulet)
        {
            
            // The lacrima is granted through the BDUILacrimaManager on the LACRIMA UI object
            // rather than written to the save here, so that UI object must exist when this runs.
            LacrimaData lacima = new LacrimaData();
            lacima.eLACRIMAID = LA.ELACRIMAID.LIFE;
            var result = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LACRIMA);
            // VALUE is the amount of LIFE lacrima granted, passed with EFFECTTYPE.INCREMENT.
            lacima.Number = amulet.VALUE;        
            result.GetComponent<BDUILacrimaManager>().GetLacrima(lacima,EFFECTTYPE.INCREMENT); 
        }
        /// <summary>
        /// お金獲得
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectMoney(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // Adds VALUE straight to JEWEL with no upper limit.
            save.JEWEL += amulet.VALUE;

        }

        /// <summary>
        ///　アイテムスロット増加
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectItemSlot(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // Adds to the current slot count, unlike EffectEnItemSlot, which replaces it;
            // ItemSlotUpdate then refreshes the item UI.
            save.itemSlot += amulet.VALUE;
            SingletonMonoBehaviour<BDUIItemManager>.Ins.ItemSlotUpdate();
        }
        /// <summary>
        ///　アイテムスロット設定
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectEnItemSlot(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // Overwrites the slot count with VALUE, whatever earlier amulets added.
            save.itemSlot = amulet.VALUE;
            SingletonMonoBehaviour<BDUIItemManager>.Ins.ItemSlotUpdate();
        }
        /// <summary>
        /// 小回復の実装
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectHpHeal(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (CharaData C in save.charaDatas)
            {
                // Dead characters are not healed.
                if (!C.DeathFlg)
                {
                    // Caps at max HP: with Hp 50, currentHp 45 and VALUE 10, 55 is over 50, so
                    // currentHp becomes 50.
                    if (C.Hp <= C.currentHp + amulet.VALUE)
                    {
                        C.currentHp = C.Hp;
                    }
                    else
                    {
                        C.currentHp += amulet.VALUE;
                    }
                }
            }


        }

        /// <summary>
        /// ラクリマ減少
        /// </summary>
        private void EffectLacrimaPerDamage(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // Acts only when the first lacrima entry has a positive Number; at zero nothing is
            // removed and no UI call is made.
            if (save.lacrimaDatas[0].Number > 0)
            {
                LacrimaData lacima = new LacrimaData();
                lacima.eLACRIMAID = LA.ELACRIMAID.LIFE;
                var result = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LACRIMA);
                // The loss is a share of the first entry's Number: for Number 25 and F_VALUE 0.5
                // the product 12.5 is rounded with MidpointRounding.AwayFromZero to 0 decimals,
                // giving 13, which is sent as -13 with DECREMENT.
                int loss = (int)Float_Ex.Round(save.lacrimaDatas[0].Number * amulet.F_VALUE, 0, MidpointRounding.AwayFromZero);
                lacima.Number = -1 * loss;
                result.GetComponent<BDUILacrimaManager>().GetLacrima(lacima,EFFECTTYPE.DECREMENT);
            }
        }

        /// <summary>
        /// HP減少
        /// </summary>
        private void EffectHpPerDamage(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (CharaData C in save.charaDatas)
            {
                if (!C.DeathFlg)
                {
                    // Damage is a share of max HP, not current HP; Mathf.RoundToInt rounds a .5
                    // value to the nearest even integer. With Hp 50 and F_VALUE 0.1 the damage is
                    // 5.
                    int hp = Mathf.RoundToInt(C.Hp * amulet.F_VALUE);
                    // This effect never kills: if the result would be 1 or less, HP is set to 1.
                    // With currentHp 6 and damage 5 the result would be 1, so the else branch sets
                    // 1.
                    if (C.currentHp - hp > 1)
                    {
                        C.currentHp -= hp;

                        // The DownHp animation is only played when the full damage is taken; the
                        // clamp to 1 updates HP without it.
                        SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs().ForEach(s =>
                        {
                            if (s.GetComponent<BDUIStatusManager>().CharaSEQ == C.SEQ)
                            {
                                s.GetComponent<BDUIStatusManager>().DownHp();
                            }
                        });

                    }
                    else
                    {
                        C.currentHp = 1;
                    }

                }
            }
        }

        /// <summary>
        /// パーセント回復
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectHpHealPer(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (CharaData C in save.charaDatas)
            {
                if (!C.DeathFlg)
                {
                    // Heals a share of max HP: with Hp 80 and F_VALUE 0.25 that is 20, capped so
                    // currentHp never exceeds Hp.
                    int hp = Mathf.RoundToInt(C.Hp * amulet.F_VALUE);
                    if (C.currentHp + hp <= C.Hp)
                    {
                        C.currentHp += hp;
                       
                    }
                    else
                    {
                        C.currentHp = C.Hp;
                    }

                    // Status UI entries are matched by CharaSEQ to the character's SEQ, and each
                    // living character's HP bar glows.
                    SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs().ForEach(s =>
                    {
                        if (s.GetComponent<BDUIStatusManager>().CharaSEQ == C.SEQ)
                        {
                            s.GetComponent<BDUIStatusManager>().GlowHp();
                        }
                    });
                }
            }
            // The sound and screen effect play once after the loop, even when every character is
            // dead and nobody was healed.
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.REST_HEAL, true, 0, 1f);
            var ScreenData = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenCut;
            // The post-processing settings come from the ScreenCut entry of systemVariableMaster
            // and are applied to the main camera.
            SingletonMonoBehaviour<GameManager>.Ins.SetProcessing(ScreenData.HEAL_VOLUMEPARMS, GameManager.ECAMERATYPE.EMAINCAMERA, false);
        }


        /// <summary>
        /// 復活
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectResurrection(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            var statusPrefabs = SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs();
            foreach (CharaData C in save.charaDatas)
            {
                // Only dead characters are revived; living ones are untouched by this effect.
                if (C.DeathFlg)
                {
                    C.DeathFlg = false;
                    Color cardColor = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemMgaiColorDisable;
                    // The face color is set by indexing the status prefab list directly with SEQ,
                    // while the glow below finds the prefab by matching CharaSEQ.
                    statusPrefabs[C.SEQ].GetComponent<BDUIStatusManager>().FaceColorChange(cardColor);
                    // The revival heal is a share of max HP added to whatever currentHp the dead
                    // character had: Hp 80 with F_VALUE 0.5 adds 40, capped at 80.
                    int hp = Mathf.RoundToInt(C.Hp * amulet.F_VALUE);
                    if (C.currentHp + hp <= C.Hp)
                    {
                        C.currentHp += hp;
                       
                    }
                    else
                    {
                        C.currentHp = C.Hp;
                    }

                    SingletonMonoBehaviour<BDUIManager>.Ins.GetBDUIStatusPrefabs().ForEach(s =>
                    {
                        if (s.GetComponent<BDUIStatusManager>().CharaSEQ == C.SEQ)
                        {
                            s.GetComponent<BDUIStatusManager>().GlowHp();
                        }
                    });

                }
            }
            // As with the percentage heal, the sound and screen effect play even when no character
            // was dead.
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.REST_HEAL, true, 0, 1f);
            var ScreenData = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenCut;
            SingletonMonoBehaviour<GameManager>.Ins.SetProcessing(ScreenData.HEAL_VOLUMEPARMS, GameManager.ECAMERATYPE.EMAINCAMERA, false);
        }

        /// <summary>
        /// ランタン増加
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectLantan(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // Changes the lantern count of the current dungeon, so a current dungeon must exist in
            // the save when this timing fires.
            save.currentDungeon.CurrentLantan += amulet.VALUE;

        }

        /// <summary>
        /// 運
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectLucky(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (CharaData C in save.charaDatas)
            {
                // EffectLucky and EffectLuc make the same change: VALUE is added to Luc of every
                // character, dead or alive.
                C.Luc += amulet.VALUE;
            }

        }
        /// <summary>
        /// 攻撃
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectAtk(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (CharaData C in save.charaDatas)
            {
                // Adds VALUE to attack for every character in charaDatas, including dead ones.
                C.Atk += amulet.VALUE;
            }

        }

        /// <summary>
        /// 防御
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectDef(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (CharaData C in save.charaDatas)
            {
                // Adds VALUE to defense for every character in charaDatas, including dead ones.
                C.Def += amulet.VALUE;
            }

        }

        /// <summary>
        /// 幸運
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectLuc(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (CharaData C in save.charaDatas)
            {
                C.Luc += amulet.VALUE;
            }

        }
        /// <summary>
        /// 攻撃
        /// </summary>
        /// <param name="amulet"></param>

        private void EffectAtk(AmuletValue amulet, ref CHAR.CharaData charaData)
        {
            // The ref overloads change only the character passed in, which is how AmuletEffectPre
            // aims an effect at one character.
            charaData.Atk += amulet.VALUE;

        }

        /// <summary>
        /// 防御
        /// </summary>
        /// <param name="amulet"></param>

        private void EffectDef(AmuletValue amulet, ref CHAR.CharaData charaData)
        {
            charaData.Def += amulet.VALUE;

        }

        /// <summary>
        /// 幸運
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectLuc(AmuletValue amulet, ref CHAR.CharaData charaData)
        {
            charaData.Luc += amulet.VALUE;
        }
        /// <summary>
        /// 最大HP増加
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectMaxHp(AmuletValue amulet, ref CHAR.CharaData charaData)
        {
            // Max HP never drops below 1: with Hp 20 and VALUE -30 the sum -10 is raised to 1.
            charaData.Hp += amulet.VALUE;
            if (charaData.Hp <= 0)
            {
                charaData.Hp = 1;
            }
            // Current HP moves by the same amount only for living characters and is also held at 1
            // or more; it is not capped at the new max, so only the floor is enforced here.
            if (!charaData.DeathFlg)
            {
                charaData.currentHp += amulet.VALUE;
                if (charaData.currentHp <= 0)
                {
                    charaData.currentHp = 1;
                }
            }
        }
        /// <summary>
        /// 最大HP固定
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectEnHp(AmuletValue amulet, ref CHAR.CharaData charaData)
        {
            // Max HP and current HP are both set to the value, as in the party-wide version
            // below.
            charaData.Hp = amulet.VALUE;
            // Sets current HP even when the character is dead; DeathFlg is left as it is.
            charaData.currentHp = amulet.VALUE;

        }




        /// <summary>
        /// 最大HP固定
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectEnHp(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (CharaData C in save.charaDatas)
            {

                // Every character gets the fixed value, dead ones included, replacing any max HP
                // bonuses applied earlier.
                C.Hp = amulet.VALUE;
                C.currentHp = amulet.VALUE;

            }

        }
        /// <summary>
        /// 最大HP増加
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectMaxHp(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (CharaData C in save.charaDatas)
            {
                // Same rules as the ref overload, applied to every character: max HP held at 1 or
                // more, current HP changed only for the living.
                C.Hp += amulet.VALUE;
                if (C.Hp <= 0)
                {
                    C.Hp = 1;
                }
                if (!C.DeathFlg)
                {
                    C.currentHp += amulet.VALUE;
                    if (C.currentHp <= 0)
                    {
                        C.currentHp = 1;
                    }
                }
            }

        }
        /// <summary>
        /// MP
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectMaxMp(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (CharaData C in save.charaDatas)
            {

                // MP changes have no floor or cap, unlike HP: max and current MP both move by
                // VALUE, for dead characters too.
                C.Mp = C.Mp + amulet.VALUE;
                C.currentMp = C.currentMp + amulet.VALUE;
            }
        }
        /// <summary>
        /// MP
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectMaxMp(AmuletValue amulet, ref CHAR.CharaData charaData)
        {

            // Same as the party-wide MP change, limited to the given character.
            charaData.Mp += amulet.VALUE;
            charaData.currentMp += amulet.VALUE;

        }

        /// <summary>
        /// アイテム追加
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectItemAdd(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // Adds every listed item ID once through SetItem, with no check against itemSlot in
            // this method, unlike the random version.
            foreach (var item in amulet.EITEMIDs)
            {
                save.SetItem(item);
            }

        }
        /// <summary>
        /// ランダムにアイテム追加
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectItemAddRandom(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // Makes VALUE attempts; each adds an item only while the item count is below itemSlot,
            // so once full the remaining attempts do nothing.
            for (int i = 0; i < amulet.VALUE; i++)
            {
                if (save.itemDatas.Count < save.itemSlot)
                {

                    // Each attempt draws its own index into EITEMIDs, so the same item can come up
                    // more than once.
                    int rand = CALBETECRandom.Range(0, amulet.EITEMIDs.Count);
                    save.SetItem(amulet.EITEMIDs[rand]);

                    
                }
            }
        }
        

        /// <summary>
        /// スキル追加
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectAddSkill(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

            foreach (var chara in save.charaDatas) {
                // Adds the skill to each character's current lacryma through save.SetAbility.
                save.SetAbility(chara.PlayerData.currentLacryma, amulet.ADD_SKILL);
            }

        }

        private void EffectAddSkill(AmuletValue amulet,ref CharaData C)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // This overload appends the skill ID straight to AbilityIds, without going through
            // save.SetAbility as the party-wide version does.
            C.PlayerData.currentLacryma.AbilityIds.Add(amulet.ADD_SKILL);
        }

        /// <summary>
        /// 回避
        /// </summary>
        /// <param name="amulet"></param>
        private void EffectDoge(AmuletValue amulet)
        {
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
        }


        /// <summary>
        /// Same formula as AmuletEffect_return_Get for a single entry: the bonus is rounded up and
        /// added to the base, so F_VALUE 0.5 with GetNum 5 gives 2.5, rounded to 3, for 8.
        /// </summary>
        public int EffectLacrimaAdd(AmuletEffect_return effect_Return, AmuletValue amulet)
        {
            int returnNum = 0;
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            returnNum =(int) Mathf.Ceil(amulet.F_VALUE * effect_Return.GetNum);

            Debug.Log("ラクリマ取得量アップ　効果の計算　元のラクリマ数：" + effect_Return.GetNum + "  増加割合"+amulet.F_VALUE + "  増加したラクリマ数"+returnNum);

            return returnNum + effect_Return.GetNum;

        }
        /// <summary>
        /// The discount is rounded up before being subtracted: with GetNum 99 and F_VALUE 0.25 the
        /// discount 24.75 becomes 25, giving 74.
        /// </summary>
        public int EffectShopDiscount(AmuletEffect_return effect_Return, AmuletValue amulet)
        {
            int returnNum = 0;
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            float discount = amulet.F_VALUE * effect_Return.GetNum;
            returnNum =effect_Return.GetNum -(int)Mathf.Ceil(discount);
            Debug.Log("ショップ割引　効果の計算　元のラクリマ数：" + effect_Return.GetNum + "  割引割合" + amulet.F_VALUE + "  割引したラクリマ数" + returnNum);
            return returnNum;
        }
        /// <summary>
        /// 魔法交換
        /// </summary>
        /// <param name="amuletvalue"></param>
         private void EffectMagicChange(AmuletValue amuletvalue,ref CharaData charaData)
        {
            // Does nothing unless the base magic is in the character's current lacryma; it logs
            // and returns when it is not found.
            if (charaData.PlayerData.currentLacryma.MagicList.FindIndex(ml => ml.EMAGICID == amuletvalue.MagicChange.BaseMagic) == -1)
            {
                Debug.Log("アミュレットマスター設定エラー　置換元の魔法が見つからないよ");
                return;
            }
            // The replacement is created with a fresh UID from GetMagicUid and added through
            // SetMagic before the base magic is removed.
            MagicSlotData magicSlotData = new MagicSlotData();
            magicSlotData.EMAGICID = amuletvalue.MagicChange.ChangeMagic;
            magicSlotData.UID = charaData.PlayerData.GetMagicUid();
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            save.SetMagic(charaData.PlayerData.currentLacryma, magicSlotData);
       
            
            // FindIndex runs again after the addition, and only the first slot holding the base
            // magic is removed; further copies stay.
            charaData.PlayerData.currentLacryma.MagicList.RemoveAt(
                charaData.PlayerData.currentLacryma.MagicList.FindIndex(ml => ml.EMAGICID == amuletvalue.MagicChange.BaseMagic));
        }
        private void EffectMagicChange(AmuletValue amuletvalue)
        {
            // The party-wide call changes only the main character from GetMainCharaData, not every
            // character.
            if (SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().GetMainCharaData().PlayerData.currentLacryma.MagicList.FindIndex(ml => ml.EMAGICID == amuletvalue.MagicChange.BaseMagic) == -1)
            {
                Debug.Log("アミュレットマスター設定エラー　置換元の魔法が見つからないよ");
                return;
            }
            MagicSlotData magicSlotData = new MagicSlotData();
            magicSlotData.EMAGICID = amuletvalue.MagicChange.ChangeMagic;
            var chara = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().GetMainCharaData();
            magicSlotData.UID = chara.PlayerData.GetMagicUid();
            var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            save.SetMagic(chara.PlayerData.currentLacryma, magicSlotData);
           
            // As in the ref overload, only the first slot with the base magic is removed after the
            // replacement is added.
            chara.PlayerData.currentLacryma.MagicList.RemoveAt(
                chara.PlayerData.currentLacryma.MagicList.FindIndex(ml => ml.EMAGICID == amuletvalue.MagicChange.BaseMagic));
            
        }

        /// <summary>
        /// ラクリマ魔法当てる
        /// </summary>
        /// <param name="amuletvalue"></param>
        /// <param name="charaData"></param>
        private void EffectMagicHolder(AmuletValue amuletvalue, ref CharaData charaData)
        {


            foreach (var magicId in amuletvalue.eX_MAGIC_LIST)
            {
                // The count is checked again before each addition, so additions stop being made
                // once MagicList holds 20 entries and the remaining IDs are skipped.
                if (charaData.PlayerData.currentLacryma.MagicList.Count < 20)
                {
                    MagicSlotData magicSlotData = new MagicSlotData();
                    magicSlotData.EMAGICID = magicId;
                    magicSlotData.UID = charaData.PlayerData.GetMagicUid();
                    // Each added slot carries the amulet's EXCard value in ex.
                    magicSlotData.ex = amuletvalue.EXCard;
                    var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
                    save.SetMagic(charaData.PlayerData.currentLacryma, magicSlotData);

                }
            }

        }
        /// <summary>
        /// 魔法上限つぶし
        /// </summary>
        /// <param name="amuletvalue"></param>
        private void EffectMagicHolder(AmuletValue amuletvalue)
        {
            // The party-wide version also changes only the main character's current lacryma.
            var chara = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().GetMainCharaData();
            
            foreach (var magicId in amuletvalue.eX_MAGIC_LIST)
            {
                if (chara.PlayerData.currentLacryma.MagicList.Count < 20)
                {
                    MagicSlotData magicSlotData = new MagicSlotData();
                    magicSlotData.EMAGICID = magicId;
                    magicSlotData.UID = chara.PlayerData.GetMagicUid();
                    magicSlotData.ex = amuletvalue.EXCard;
                    var save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
                    save.SetMagic(chara.PlayerData.currentLacryma, magicSlotData);

                }
            }

        }
        /// <summary>
        /// 魔法当てる個人
        /// </summary>
        /// <param name="amuletvalue"></param>
        /// <param name="charaData"></param>
        private void EffectMagicEnhance(AmuletValue amuletvalue,ref CharaData charaData)
        {
            // Adds each matching bonus to every slot holding that magic ID, so two copies of one
            // magic both get the bonus.
            foreach (var magicExValue in amuletvalue.eX_MAGVALUE)
            {
                foreach (var ML in charaData.PlayerData.currentLacryma.MagicList)
                {
                    if (magicExValue.eMAGICID == ML.EMAGICID)
                    {
                        ML.Value += magicExValue.Value;
                    }
                }
            }
        }
        private void EffectMagicEnhance(AmuletValue amuletvalue)
        {
            // Same rule as the ref overload, applied to every character's current lacryma.
            foreach (CharaData C in SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().charaDatas)
            {
                foreach (var magicExValue in amuletvalue.eX_MAGVALUE)
                {
                    foreach (var ML in C.PlayerData.currentLacryma.MagicList)
                    {
                        if (magicExValue.eMAGICID == ML.EMAGICID)
                        {
                            ML.Value += magicExValue.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 魔法当てる属性
        /// </summary>
        /// <param name="amuletvalue"></param>
        /// <param name="charaData"></param>
        private void EffectMagicEnhanceElement(AmuletValue amuletvalue, ref CharaData charaData)
        {
            foreach (var magicExValue in amuletvalue.eX_MAG_ELEMENT_VALUEs)
            {
                foreach (var msd in charaData.PlayerData.currentLacryma.MagicList)
                {
                    // The element is read from the magic master entry for the slot's magic ID.
                    Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(mg => mg.ID == msd.EMAGICID);
                    if (magicExValue.eELEMENT == magic.ELEMENT)
                    {
                        // Element NONE bonuses apply only to ATTACK-type magic; any other element
                        // applies to all magic of that element. A NONE entry of 2 gives +2 to a
                        // NONE attack magic and nothing to a NONE non-attack magic.
                        if(magicExValue.eELEMENT != COMDATA.EELEMENT.NONE||magic.TYPE == EMAGICTYPE.ATTACK)
                        msd.Value += magicExValue.Value;
                    }
                }
            }
        }
        /// <summary>
        /// 魔法当てる属性
        /// </summary>
        /// <param name="amuletvalue"></param>
        private void EffectMagicEnhanceElement(AmuletValue amuletvalue)
        {
            // Differs from the ref overload: a MAGE entry here counts as a group covering MAGE and
            // the MAGE_ elements listed below.
            foreach (CharaData C in SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().charaDatas)
            {
                foreach (var magicExValue in amuletvalue.eX_MAG_ELEMENT_VALUEs)
                {
                    foreach (var msd in C.PlayerData.currentLacryma.MagicList)
                    {
                        Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(mg => mg.ID == msd.EMAGICID);
                        // A MAGE entry boosts every magic whose element is in the case list below,
                        // whatever its type.
                        if(magicExValue.eELEMENT == COMDATA.EELEMENT.MAGE)
                        {
                             switch (magic.ELEMENT)
                            {
                                case COMDATA.EELEMENT.MAGE:
                                case COMDATA.EELEMENT.MAGE_ELFMAN: 
                                case COMDATA.EELEMENT.MAGE_LISANNA:
                                case COMDATA.EELEMENT.MAGE_PANCER:
                                case COMDATA.EELEMENT.MAGE_LEVY:
                                case COMDATA.EELEMENT.MAGE_GRAY:
                                case COMDATA.EELEMENT.MAGE_LUCY:
                                case COMDATA.EELEMENT.MAGE_MEREDY:
                                case COMDATA.EELEMENT.MAGE_FRIED:
                                case COMDATA.EELEMENT.MAGE_BICKSLOW:
                                case COMDATA.EELEMENT.MAGE_EVERGREEN:
                                case COMDATA.EELEMENT.MAGE_MAKAROV:
                                case COMDATA.EELEMENT.MAGE_TAKEOVER:
                                case COMDATA.EELEMENT.MAGE_THUNDERREGION:
                                    msd.Value += magicExValue.Value;
                                    break;
                                // Magic of any element outside the list gets no bonus from a MAGE
                                // entry.
                                default:
                                    break;

                            }

                        }
                        else if (magicExValue.eELEMENT == magic.ELEMENT)
                        {
                            // Other entries follow the same rule as the ref overload: an exact
                            // element match, with NONE limited to ATTACK-type magic.
                            if (magicExValue.eELEMENT != COMDATA.EELEMENT.NONE || magic.TYPE == EMAGICTYPE.ATTACK)
                                msd.Value += magicExValue.Value;
                        }
                    }
                }
            }
        }

    }
}
