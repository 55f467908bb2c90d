/*
 * Drives a dungeon run after each room event ends: it picks the next floor type and map, decides
 * which cut scenes and party-join choices to show, and moves to the next event, the next floor or
 * the result screen. Most cut scenes are opened through GameManager with an end event that calls
 * LantanEvent_End, which is the branching point for what happens next. That method and
 * ReGenerateFloor share _eventNum, _currentFloor, CurrentQuestDetails and the save data.
 * ReGenerateFloor clears the old floor, reloads the floor's QuestDetails and saves a floor-start
 * snapshot. At the end of a run, FinishDungeon and ReturnResultScreen write archive records, and
 * both lead back to the guild screen.
 */
using CHAR;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Cysharp.Threading.Tasks;
using QUEST;
using CUT;
using DUNGEON;
using static DUNGEON.DungeonManager;

namespace DUNGEON
{
    public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager>
    {
        #region ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³é²è¡Œ
        /// <summary>
        /// å¤‰åŒ–å¾Œãƒ€ãƒ³ã‚¸ãƒ§ãƒ³ã®ã‚¿ã‚¤ãƒ—æ±ºå®š
        /// </summary>
        /// <param name="e_DUNGEON_FLOOR"></param>
        public void SetFloorRoomType(DS.E_DUNGEON_FLOOR_TYPE e_DUNGEON_FLOOR)
        {
            Debug.Log($" ==>Call SetFloorRoomType() e_DUNGEON_FLOOR : {e_DUNGEON_FLOOR}");
            // The requested type is stored before the lookup, so it is saved even when no change
            // map can be chosen.
            _saveData.tmpQuestData.FLOOR_TYPE = e_DUNGEON_FLOOR;
            //ç¾åœ¨ã®ã‚¿ã‚¤ãƒ—ã‹ã‚‰å¤‰åŒ–å¾Œã®ã‚¿ã‚¤ãƒ—ã‚’æŠ½å‡º
            var e_NEXT_FLOOR_TYPE = _quest.DUNGEONSELECTPRMs.Find(SD => SD.CURRENT_FLOOR_TYPE == e_DUNGEON_FLOOR);
            // å¤‰åŒ–å¾Œã®ãƒžãƒƒãƒ—ã‚¿ã‚¤ãƒ—ãŒå­˜åœ¨ã—ãªã„å ´åˆã¯ã€NONE
            if (e_NEXT_FLOOR_TYPE == null || e_NEXT_FLOOR_TYPE.CHANGE_MAP_IDs.Count == 0)
            {
                // An unknown floor type or an empty CHANGE_MAP_IDs list both store MAPID.NONE as
                // the change map.
                _saveData.tmpQuestData.CHANGE_MAPID = MAPDATA.MAPID.NONE;
                return;
            }

            // é¸å‡ºã•ã‚ŒãŸãƒãƒƒãƒ—ã‚’ä¿æŒ
            int rnd = UnityEngine.Random.Range(0, e_NEXT_FLOOR_TYPE.CHANGE_MAP_IDs.Count);
            _saveData.tmpQuestData.CHANGE_MAPID = e_NEXT_FLOOR_TYPE.CHANGE_MAP_IDs[rnd];
        }

        /// <summary>
        /// æ¬¡ã®ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³ã‚¿ã‚¤ãƒ—ã‚’å–å¾—
        /// </summary>
        /// <param name="CURRENT"></param>
        /// <returns></returns>
        public DS.E_DUNGEON_FLOOR_TYPE GetRandomDungeonFloorType(DS.E_DUNGEON_FLOOR_TYPE CURRENT)
        {
            // Makes a weighted random choice among the NEXT_FLOOR_PROBs entries that are
            // configured for the current floor type.
            Debug.Log($" ==>Call GetRandomDungeonFloorType() CURRENT : {CURRENT}");

            // ç¾åœ¨ã®ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³ã‚¿ã‚¤ãƒ—ã‚’å–å¾—
            QUEST.DungeonSelectPrm inDungeonFloorType = _quest.DUNGEONSELECTPRMs.Find(id => id.CURRENT_FLOOR_TYPE == CURRENT);

            // Builds a new list of NextFloorProb objects with the copy constructor, so the loops
            // below read these objects rather than the quest's own list entries.
            List<QUEST.NextFloorProb> DeepCopyNextFloorProbs(List<QUEST.NextFloorProb> IN_PROB)
            {
                List<QUEST.NextFloorProb> copyProbs = new List<QUEST.NextFloorProb>();
                foreach (QUEST.NextFloorProb source in IN_PROB)
                {
                    copyProbs.Add(new QUEST.NextFloorProb(source));
                }
                return copyProbs;
            }

            // ç¾åœ¨ã®ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³ã‚¿ã‚¤ãƒ—ãŒå­˜åœ¨ã—ãªã„å ´åˆã¯ãƒŽãƒ¼ãƒžãƒ«ã‹ã‚‰æŠ½å‡ºã™ã‚‹
            if (inDungeonFloorType == null)
            {
                // A floor type that has no DungeonSelectPrm entry goes straight to NORMAL, and no
                // random roll is made.
                return DS.E_DUNGEON_FLOOR_TYPE.NORMAL;
            }

            #region ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³ã‚¿ã‚¤ãƒ—æŠ½å‡ºãƒ­ã‚°ãƒ©ãƒ  
            // æ¬¡ã®å‡ºç§ãƒžãƒƒãƒ—ãƒ‡ãƒ¼ã‚¿ãƒªã‚¹ãƒˆã‚’å–å¾—(ã‚³ãƒ”ãƒ¼)
            var nextFloorProbs = DeepCopyNextFloorProbs(inDungeonFloorType.NEXT_FLOOR_PROBs);

            // æ‰€å±žã—ã¦ã„ã‚‹ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³ã‚¿ã‚¤ãƒ—ã®ç¢ºçŽ‡ã‚’æŠ½å‡º
            var rate = 0f;
            // ç¢ºçŽ‡ã®æ¯”çŽ‡ã‚’å–å¾—
            foreach (var prob in nextFloorProbs)
            {
                // The PROBABILITY values are relative weights and do not have to add up to 1. The
                // roll range is their total.
                rate += prob.PROBABILITY; // ç¢ºçŽ‡ã‚’åŠ ç®—
            }

            // For weights 2, 3 and 5, rate is 10. A roll of 4 passes the first running total (2)
            // and is within the second (5), so the second entry is returned.
            float roll = CALBETECRandom.Range(0f, rate);
            float cumulativeProbability = 0f;

            foreach (var prob in nextFloorProbs)
            {
                cumulativeProbability += prob.PROBABILITY;
                // The test is <=, so a roll that lands exactly on a running total picks the entry
                // that ends at that total.
                if (roll <= cumulativeProbability)
                {
                    return prob.e_DUNGEON_TYPE;
                }
            }
            #endregion
            // This is reached when no running total covers the roll, for example when the copied
            // list is empty and the loop does not run at all.
            throw new InvalidOperationException("Invalid probability configuration in NEXT_FLOOR_PROBs.");
        }

        #endregion
        #region ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³ã‚¤ãƒ™ãƒ³ãƒˆç·¨


        /// <summary>
        /// CutSceneç³»ã®ã‚¤ãƒ™ãƒ³ãƒˆåˆ¤å®š
        /// CutSceneã‚¤ãƒ™ãƒ³ãƒˆ é–‰ã˜ãŸå¾Œã®å‡¦ç†å…±åŒåŒ–ç”¨
        /// </summary>
        /// <param name="questNextEventCharas"></param>
        private bool CheckFirstCharaEvent(List<QUEST.QuestNextEventChara> questNextEventCharas)
        {
            // Returns true only when the current NEXTEVENT lists a first-time cut for the main
            // character, that cut is not NONE, and UtilityManager does not report it as already
            // cleared.
            bool result = false;


            // ã‚¤ãƒ™ãƒ³ãƒˆãŒã‚­ãƒ£ãƒ©ã‚«ãƒƒãƒˆã‚¤ãƒ³ç™ºå¾…ã¡ãƒ•ãƒ­ã‚¢ã® NEXTEVENTã‹çˆ¶ã§ãã®ä»–ã‚¤ãƒ™ãƒ³ãƒˆã®æ™‚
            //ã‚­ãƒ£ãƒ©ã‚«ãƒƒãƒˆã‚¤ãƒ³å¾Œã®å‡¦ç†
            if (CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_CHARA_FIRSTs == null)
            {
                // A null EVENTCUTID_CHARA_FIRSTs list means the event has no character cut scenes,
                // so the check stops before the Count and Find calls below.
                return result;
            }
            //åŠ ãˆãŸæ™‚
            if (CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_CHARA_FIRSTs.Count(f => f.eCHARAID == _saveData.GetMainCharaData().PlayerData.eCHARAID) == 0)
            {
                // Confirming that there is a match before calling Find guarantees that the Find
                // below returns an entry for the main character.
                return result;
            }
            //ã‚­ãƒ£ãƒ©ã‚«ãƒƒãƒˆã‚¤ãƒ³ãƒ‡ãƒ¼ã‚¿ç¢ºèª
            ECUTID eFirstCharaCutID_CHARA = CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_CHARA_FIRSTs.Find(f => f.eCHARAID == _saveData.GetMainCharaData().PlayerData.eCHARAID).FIRSTCUTID;

            // ECUTID.NONE (0) ãªã‚‰ã‚¹ã‚­ãƒƒãƒ—
            if (eFirstCharaCutID_CHARA == ECUTID.NONE)
            {
                return result;
            }

            // æ—¢åˆç™ºãƒã‚§ãƒƒã‚¯ï¼ˆç¢ºèªæ¸ˆã¿ãªã‚Šï¼‰
            if (SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(eFirstCharaCutID_CHARA))
            {
                return result;
            }

            //ã‚«ãƒƒãƒˆã‚¤ãƒ³å†ç”Ÿãƒ»ãƒ•ãƒ©ã‚°æ›´æ–°
            result = true;

            return result;
        }

        public ECUTID GetFirstCharaEvent()
        {
            // Repeats the lookup from CheckFirstCharaEvent but without its null and match checks,
            // so call it only after that check has returned true for the same _eventNum.
            return CurrentQuestDetails.NEXTEVENTs[_eventNum].EVENTCUTID_CHARA_FIRSTs.Find(f => f.eCHARAID == _saveData.GetMainCharaData().PlayerData.eCHARAID).FIRSTCUTID;
        }

        public void SetPTAddEvent()
        {
            // Chooses the party-join flow. When more than one playable character is still unlisted
            // in MUGEN_CHARA_LISTs, up to three candidates are offered in a choice cut. Otherwise
            // one character is drawn at random. Each branch finishes in LantanEvent_End, either
            // from the cut's end event or by a direct call.
            Debug.Log("==> Call SetPTAddEvent");
            CHAR.ECHARAID addCharaID = CHAR.ECHARAID.CH_None;
            List<CHAR.ECHARAID> addCharaIDs = new List<CHAR.ECHARAID>();
            if (GetLastMember() > 1)
            {
                addCharaIDs = CheckPtsAdd();
                if (addCharaIDs.Count > 0)
                {
                    // At this point addCharaID is still CH_None, so the choice cut gets its
                    // candidates only through addCharas.
                    CutSceneManager_in choiceCut = new CutSceneManager_in();
                    UnityEvent choiceEndEvent = new UnityEvent();
                    choiceCut.eCUTID1 = ECUTID.PT_ADD_CUT_CHOICE_01;
                    choiceCut.cUT_MASTER_TYPE = CUT_MASTER_TYPE.CUTID_Var1_1;
                    choiceEndEvent.AddListener(() => { LantanEvent_End(); });
                    choiceCut.EndEvent = choiceEndEvent;
                    choiceCut.cutInData.eCHARAID = addCharaID;
                    choiceCut.addCharas = addCharaIDs;
                    choiceCut.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.LANTAN_END_EVENT;
                    SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(choiceCut);
                    return;
                }
                // When no candidate is left, there is no cut scene, and the flow goes on at once.
                LantanEvent_End();
                return;
            }

            // CheckPtAdd adds its pick to MUGEN_CHARA_LISTs, so the same character is not offered
            // again later in the run.
            addCharaID = CheckPtAdd();
            if (addCharaID != CHAR.ECHARAID.CH_None)
            {
                CutSceneManager_in addCut = new CutSceneManager_in();
                UnityEvent addEndEvent = new UnityEvent();
                addCut.eCUTID1 = ECUTID.PT_ADD_CUT;
                addCut.cUT_MASTER_TYPE = CUT_MASTER_TYPE.CUTID_Var1_1;
                addEndEvent.AddListener(() => { LantanEvent_End(); });
                addCut.EndEvent = addEndEvent;
                addCut.cutInData.eCHARAID = addCharaID;
                addCut.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.LANTAN_END_EVENT;
                SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(addCut);
                return;
            }
            LantanEvent_End();
        }

        private int GetLastMember()
        {
            // Counts the master characters that have PLAYABLEFLG set and subtracts the characters
            // already listed for this run. For example, 8 playable and 3 listed gives 5.
            int playableCount = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.FindAll(cs => cs.PLAYABLEFLG).Count;
            return playableCount - _saveData.tmpQuestData.MUGEN_CHARA_LISTs.Count;
        }

        private CHAR.ECHARAID CheckPtAdd()
        {
            Debug.Log("==> Call CheckPtAdd");
            CHAR.ECHARAID result = CHAR.ECHARAID.CH_None;
            // The candidates come from the character master. CheckPtsAdd, by contrast, takes its
            // candidates from the save data's PlayableCharacters.
            List<CHAR.Chara> candidates = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.FindAll(cs => cs.PLAYABLEFLG);
            int playableCount = candidates.Count;

            // A party of exactly 3 members counts as full, so no one is picked.
            if (_saveData.charaDatas.Count == 3)
            {
                Debug.Log("PTメンバー埋まっています。加入メンバーはいません。");
                return result;
            }
            // The list count is compared with the playable count, so the check depends on
            // MUGEN_CHARA_LISTs holding no duplicate IDs.
            if (_saveData.tmpQuestData.MUGEN_CHARA_LISTs.Count == playableCount)
            {
                Debug.Log("全メンバー加入済み。");
                return result;
            }

            foreach (CHAR.ECHARAID joinedID in _saveData.tmpQuestData.MUGEN_CHARA_LISTs)
            {
                // Removes every character already in MUGEN_CHARA_LISTs from the candidate pool.
                candidates.RemoveAll(ch => ch.ID == joinedID);
            }

            int rnd = CALBETECRandom.Range(0, candidates.Count - 1);
            // With no candidates left, result stays CH_None.
            if (candidates.Count > 0)
            {
                result = candidates[rnd].ID;
            }
            // The picked ID is added to the run's list here, before the cut scene is shown.
            _saveData.tmpQuestData.MUGEN_CHARA_LISTs.Add(result);
            Debug.Log("==> Call CheckPtA rnd " + result.ToString() + "rnd :" + rnd.ToString());
            return result;
        }

        private List<CHAR.ECHARAID> CheckPtsAdd()
        {
            // Returns up to three distinct characters for the choice cut scene. Unlike CheckPtAdd,
            // it does not add its picks to MUGEN_CHARA_LISTs.
            List<CHAR.ECHARAID> result = new List<CHAR.ECHARAID>();
            List<CHAR.ECHARAID> candidates = new List<CHAR.ECHARAID>();
            foreach (CHAR.CharaData playable in SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().PlayableCharacters)
            {
                candidates.Add(playable.PlayerData.eCHARAID);
            }
            int playableCount = candidates.Count;

            if (_saveData.charaDatas.Count == 3)
            {
                Debug.Log("PTメンバー埋まっています。加入メンバーはいません。");
                return result;
            }
            if (_saveData.tmpQuestData.MUGEN_CHARA_LISTs.Count == playableCount)
            {
                Debug.Log("全メンバー加入済み。");
                return result;
            }

            foreach (CHAR.ECHARAID joinedID in _saveData.tmpQuestData.MUGEN_CHARA_LISTs)
            {
                candidates.RemoveAll(ch => ch == joinedID);
            }

            // The loop stops after 3 picks or when the pool is empty, whichever comes first. With
            // 2 candidates, the result has 2 entries.
            for (int i = 0; i < 3 && candidates.Count > 0; i++)
            {
                int rnd = CALBETECRandom.Range(0, candidates.Count - 1);
                CHAR.ECHARAID eCHARAIDadd = candidates[rnd];
                result.Add(eCHARAIDadd);
                // Removing each pick from the pool keeps the three offered characters distinct.
                candidates.RemoveAll(ch => ch == eCHARAIDadd);
            }
            return result;
        }

        public void SetFirstEndEvent(ECUTID eCUTID)
        {
            // Plays one cut scene, and LantanEvent_End runs after it closes.
            CutSceneManager_in cutIn = new CutSceneManager_in();
            UnityEvent endEvent = new UnityEvent();
            cutIn.eCUTID1 = eCUTID;
            endEvent.AddListener(() => { LantanEvent_End(); });
            cutIn.EndEvent = endEvent;
            cutIn.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.LANTAN_END_EVENT;
            SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(cutIn);
        }

        public void SetFirstEndEventSub(ECUTID eCUTID, ECUTID eCUTID_SUB = ECUTID.NONE)
        {
            // Chains two cut scenes. When the first one ends, SetFirstEndEvent opens eCUTID_SUB,
            // and that second cut's end event then calls LantanEvent_End.
            CutSceneManager_in cutIn = new CutSceneManager_in();
            UnityEvent endEvent = new UnityEvent();
            cutIn.eCUTID1 = eCUTID;
            endEvent.AddListener(() => { SetFirstEndEvent(eCUTID_SUB); });
            cutIn.EndEvent = endEvent;
            cutIn.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.LANTAN_END_EVENT;
            SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(cutIn);
        }

        public void SetTutorialEndEvent(ECUTID eCUTID)
        {
            // Ends the tutorial. The dungeon pointer is moved away before the cut opens. After the
            // cut, the tutorial flag is cleared, the guild screen opens and the dungeon screen
            // closes, in the order the listeners are added.
            CutSceneManager_in cutIn = new CutSceneManager_in();
            UnityEvent endEvent = new UnityEvent();
            cutIn.eCUTID1 = eCUTID;
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayDungeonPointer();
            endEvent.AddListener(() => { _tutorialFlg = false; });
            endEvent.AddListener(() => { SingletonMonoBehaviour<GameManager>.Ins.OpenGuildScrean(); });
            endEvent.AddListener(() => { SingletonMonoBehaviour<GameManager>.Ins.CloseDungeonScreen(); });
            cutIn.EndEvent = endEvent;
            cutIn.cUT_ENDEVENT_TYPE = CUT_ENDEVENT_TYPE.LANTAN_END_EVENT;
            SingletonMonoBehaviour<GameManager>.Ins.OpenCutScene(cutIn);
        }

        private void LantanShortageEffect()
        {
            // Damage is applied only when the quest's shortage effect type is the enum's default
            // value. Any other value returns at once.
            QUEST.ELantanShortageEffectType effectType = _quest.eLANTAN_SHORTAGE_EFFECT_TYPE;
            if (effectType != default(QUEST.ELantanShortageEffectType))
            {
                return;
            }
            foreach (CHAR.CharaData charaData in _saveData.charaDatas)
            {
                // Dead characters are skipped, so their HP is left as it is.
                if (charaData.DeathFlg)
                {
                    continue;
                }
                // HP never drops below 1 here. With LANTAN_SHORTAGE_VALUE 8, a character at 5 HP
                // goes to 1 and a character at 20 HP goes to 12.
                if (charaData.currentHp - _quest.LANTAN_SHORTAGE_VALUE <= 0)
                {
                    charaData.currentHp = 1;
                }
                else
                {
                    charaData.currentHp -= _quest.LANTAN_SHORTAGE_VALUE;
                }
            }
        }

        /// <summary>
        /// EndEvent
        /// </summary>
        // ãƒ©ãƒ³ã‚¿ãƒ³ã‚¤ãƒ™ãƒ³ãƒˆçµ‚äº†æ™‚ã®å‡¦ç†
        private void LantanEvent_End()
        {
            // A reward screen that is still open is closed, and its resume data is cleared so that
            // a resumed save does not reopen it.
            if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenReward() != null)
            {
                SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(false); ;
                UnityEvent endEvent = new UnityEvent();
                SingletonMonoBehaviour<GameManager>.Ins.CloseRewardScreen(endEvent);
                _saveData.currentDungeon.rewardSaveResume = null;
            }
            SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.REWARD).SetActive(false);
            // When DungeonSelect returns true, it has taken over the flow, and the floor-clear
            // save and the moves below are skipped.
            if (DungeonSelect())
            {
                return;
            }
            _dungeonSelectFlg = false; // ã‚¢ã‚¯ã‚·ãƒ§ãƒ³ãƒ‘ãƒãƒ«ã‚¢ãƒ‹ãƒ¡æˆ»ã—
            this.GetComponent<CanvasGroup>().interactable = true;
            // The floor-clear save and the dungeon-point count happen before any of the branches
            // below, so each of them gets them.
            UpdateSaveData(DungeonManager.ESAVETYPE.FLOORCLER);
            //è¨˜éŒ²é”æˆãƒ€ãƒ³ã‚¸ãƒ§ãƒ³ãƒã‚¤ãƒ³ãƒˆ
            _saveData.DPCountAdd(DUNRANK.EGUNGEONPOINTID.DR_KILL_FLOOR_ENEMY, 1);

            // This end event is used only when a result screen opens from this method. It sends
            // the player on to ReturnResultScreen.
            UnityEvent questEndEvent = new UnityEvent();
            questEndEvent.AddListener(() => { ReturnResultScreen(); });

            // æ¬¡ã®ã‚¯ã‚¨ã‚¹ãƒˆãŒã‚ã‚‹å ´åˆï¼ˆåˆ¥ãƒ•ãƒ­ã‚¢å†é…ç½®ï¼‰
            if (CurrentQuestDetails.NEXTEVENTs[_eventNum].NEXTFLG)
            {
                // ç¾åœ¨ã®ãƒ•ãƒ­ã‚¢ã®æ¬¡ã®ãƒ•ãƒ­ã‚¢
                var NextFloorInQuestDetail = _quest.QUESTDETAILs.Find(qd => qd.FloorNumber == CurrentQuestDetails.NEXTEVENTs[_eventNum].NEXTFLOOR);

                // MUGEN quests always advance one floor and regenerate. They never use NEXTFLOOR
                // or reach the result screen in this branch.
                if ( _quest.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
                {
                    _currentFloor++; // å†é…ç½®ã™ã‚‹éš›ã®å¼•æ•°ï¼ˆæ¬¡ã®ãƒ•ãƒ­ã‚¢ç•ªå·ã‚’å–å¾—ã™ã‚‹ãŸã‚ï¼ˆè´¯å…¥å‹ãªã®ã«ãƒ¼ã‚’å–å¾—ã™ã‚‹ã®ãŒæ­£ç¤ã„ã‹ã¯è¦ç›¸è«‡ï¼‰
                    
                    #region ã‚«ãƒƒãƒˆã‚·ãƒ¼ãƒ³å†ç”Ÿã‚¤ãƒ™ãƒ³ãƒˆå‡¦ç†
                    // The cut to record is chosen by the new floor number: floors 6, 11, 16 and 21
                    // each have one. Floor 10 records no cut and instead logs the lost amulet.
                    ECUTID eRunFloordEvent = ECUTID.NONE;
                    switch (_currentFloor)
                    {
                        case 6:
                            eRunFloordEvent = ECUTID.MUGEN_FLOOR_F05;
                            break;
                        case 10:
                            // The run's EquipmentLostAmulet becomes the save's LostID. An
                            // information entry is added only when that ID is not AM_NONE.
                            _saveData.LostID = _saveData.tmpQuestData.EquipmentLostAmulet;
                            if (_saveData.LostID != AMULET.EAMULETID.AM_NONE)
                            {
                                _saveData.AddInfomation(
                                    INFO.EINFO_TYPE.LOST_AMULET,
                                    CHAR.ECHARAID.CH_None,
                                    _saveData.LostID,
                                    QUEST.EQUESTID.QS_NONE,
                                    GUILD.EGUILDID.GL_NONE,
                                    MAGIC.EMAGICID.NONE,
                                    INFO.EINFO_IN_TYPE.LOSTAMULET
                                        );
                            }
                            break;
                        case 11:
                            eRunFloordEvent = ECUTID.MUGEN_FLOOR_F10;
                            break;
                        case 16:
                            eRunFloordEvent = ECUTID.MUGEN_FLOOR_F15;
                            break;
                        case 21:
                            eRunFloordEvent = ECUTID.MUGEN_FLOOR_F20;
                            break;
                    }
                    //æ—¢åˆç™ºãƒã‚§ãƒƒã‚¯ï¼ˆç¢ºèªæ¸ˆã¿ãªã‚Šï¼‰
                    if (eRunFloordEvent != ECUTID.NONE)
                    {
                        // Only the archive record for the cut is updated here, and only the first
                        // time. This method does not open the cut scene itself.
                        if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(eRunFloordEvent))
                        {
                            ACH.UpdateArchiveRecordData_in sSetPrm = new ACH.UpdateArchiveRecordData_in();
                            sSetPrm.eCONDITION = ACH.ECONDITION.CUT_SCENE;
                            sSetPrm.CUTID = eRunFloordEvent;
                            _saveData.archiverecord.UpdateArchiveRecordData(sSetPrm);
                        }
                    }
                    #endregion
                    //ãƒ•ãƒ­ã‚¢ã‚¯ãƒªã‚¢æ™‚ã®é˜²åŽ¡ç™»éŒ²
                    SetResultRecode(false);
                    
                    //è¨˜éŒ²é”æˆãƒ€ãƒ³ã‚¸ãƒ§ãƒ³ãƒã‚¤ãƒ³ãƒˆ
                    _saveData.DPCountAdd(DUNRANK.EGUNGEONPOINTID.DR_FLOOR, 1);

                    #region ãƒ«ãƒ¼ãƒ—å›žæ•°ã‚«ã‚¦ãƒ³ãƒˆ
                    // LoopNum stays 0 up to StartLoopNum. Past it, the floor is divided by the
                    // floors left after StartLoopNum using integer division, and 1 is subtracted.
                    // For example, with 25 details, StartLoopNum 5 and floor 45, the result is 45
                    // / 20 = 2, so LoopNum is 1.
                    int MaxFloorNum = _quest.QUESTDETAILs.Count;
                    int OneLoopFloorNum = _quest.MUGENPRM.StartLoopNum;
                    // ç¾åœ¨ã®ãƒ•ãƒ­ã‚¢ãŒå‘¨å›žå¯¾è±¡ãƒ•ãƒ­ã‚¢(StartLoopNum)ã‚’è¶…ãˆãŸå ´åˆã®ã¿
                    if (_currentFloor - OneLoopFloorNum <= 0)
                    {
                        _saveData.tmpQuestData.LoopNum = 0;
                    }
                    else
                    {
                        float NumLoop = _currentFloor / (MaxFloorNum - OneLoopFloorNum);
                        _saveData.tmpQuestData.LoopNum = Mathf.FloorToInt(NumLoop) - 1;
                    }
                    #endregion ãƒ«ãƒ¼ãƒ—å›žæ•°ã‚«ã‚¦ãƒ³ãƒˆ
                    Debug.Log($" LantanEvent_End LoopNum : " + _saveData.tmpQuestData.LoopNum.ToString());


                    // ReGenerateFloor reads the incremented _currentFloor, both for the info title
                    // and through GetQuestDetaleIndex.
                    ReGenerateFloor();
                    return;
                }
                // ã‚¯ã‚¨ã‚¹ãƒˆã®NEXTFLOORãŒã‚ã‚‹å ´åˆã¯ æŒ‡å®šã®ãƒ•ãƒ­ã‚¢ã«é£›ã°ã™å‡¦ç†
                if (NextFloorInQuestDetail != null)
                {
                    // For quests other than MUGEN, a NEXTFLOOR that matches a QuestDetails entry
                    // makes that floor the current one, and it is rebuilt.
                    _currentFloor = NextFloorInQuestDetail.FloorNumber;
                    ReGenerateFloor();
                    return;
                }


                // NEXTFLG was set, but no matching floor detail exists, so the quest ends with a
                // success result.
                CallResultScreem(questEndEvent);
                return;

            }
            //ã‚¯ã‚¨ã‚¹ãƒˆè¤‡æ•°æŒã¡ã§æ¬¡ã®éƒ¨å±‹ã‹ã©ã†ã‹ã®ç¢ºèª
            if (_eventNum + 1 < CurrentQuestDetails.NEXTEVENTs.Count)
            {
                //ãƒ©ãƒ³ã‚¿ãƒ³è¿½åŠ åˆ†ã‚’ã‚»ãƒ¼ãƒ–ãƒ‡ãƒ¼ã‚¿ã«ä¿å­˜
                _saveData.currentDungeon.CurrentLantan = CurrentQuestDetails.NEXTEVENTs[_eventNum].ADD_LANTANN_NUM;
                // ContinueDungeon runs before _eventNum is incremented, and both happen within
                // this same call.
                ContinueDungeon();
                _eventNum++;
                return;
            }
            
            CallResultScreem(questEndEvent);
        }
        private void CallResultScreem(UnityEvent EndEvent)
        {
            // Opens the result screen with GameResult true and hides the dungeon pointer. The
            // caller's end event decides what follows.
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.DUNGEON_RESULT_SUCCESS);
            // ã‚¯ã‚¨ã‚¹ãƒˆã‚¯ãƒªã‚¢æ™‚ãƒªã‚¶ãƒ«ãƒˆç”»é¢ã¸
            ResultManager_in _ris = new ResultManager_in();
            _ris.GameResult = true;
            _ris.EndEvent = EndEvent;
            SingletonMonoBehaviour<UtilityManager>.Ins.EnableDungeonPointer(false);
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayDungeonPointer();
            SingletonMonoBehaviour<GameManager>.Ins.OpenResultScreen(_ris);
        }
        private void ContinueDungeon()
        {
            // ãƒãƒˆãƒ«çµ‚äº†å¾Œã«å†åº¦ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³å‘¼ã³å‡ºã—æ™‚ã®ãƒã‚°å¯¾å¿œ
            CameraInit();
            // Restores the camera, the dungeon UI and the event listener, and clears _semFlg, so
            // exploration of the same floor can go on.
            _screenBDUI.SetActive(true);
            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIDungeonScreen(_quest.ID);
            EnableEventListerner(true);
            _semFlg = false;
        }
        #endregion ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³ã‚¤ãƒ™ãƒ³ãƒˆç·¨
        #region ãƒ•ãƒ­ã‚¢æŽ¢ç´¢
        public void CoRestartDungeonEvent()
        {
            // A public wrapper that starts the RestartDungeonEvent coroutine on this
            // MonoBehaviour.
            StartCoroutine(RestartDungeonEvent());
        }

        /// <summary>
        /// Moves one room in eDIRECTION, saves, and then rebuilds the floor.
        /// </summary>
        IEnumerator RestartDungeonEvent()
        {
            // ã‚¢ã‚¯ã‚·ãƒ§ãƒ³ãƒ‘ãƒãƒ«ã‚’éžæ´»æ€§åŒ–
            DungeonScreenControl(false);
           
            // æ¼”å‡ºç³»çµ‚äº†åŒ–
            SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(false);
            CameraInit();
            _screenBDUI.SetActive(true);
            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIDungeonScreen(_quest.ID);

            // The lantern count goes down by 1 but never below 0.
            if (0 < _saveData.currentDungeon.CurrentLantan)
            {
                _saveData.currentDungeon.CurrentLantan--;
            }

            // The increments to steps and the lantern happen before the two saves below, which
            // store them before ReGenerateFloor resets the step count to 0.
            _currentPlayerSteps++;

            // Each of the two waits lasts _moveRoomSpeed, so the room move plays out between them
            // before the save.
            yield return new WaitForSeconds(_moveRoomSpeed);
            
            MoveRoom(eDIRECTION, _moveRoomSpeed);

            yield return new WaitForSeconds(_moveRoomSpeed);

            // TURNEND is saved before FLOORCLER.
            UpdateSaveData(DungeonManager.ESAVETYPE.TURNEND);
            UpdateSaveData(DungeonManager.ESAVETYPE.FLOORCLER);
            
            ReGenerateFloor();
        }


        /// <summary>
        /// This is async void, so callers such as LantanEvent_End return without waiting for the
        /// awaited floor start or the saves that follow it.
        /// </summary>
        private async void ReGenerateFloor()
        {
            // ç§»å‹•æ–¹å‘ã‚’æ¯Žå›žæŽ¢ç´¢å¾Œã«ãƒªã‚»ãƒƒãƒˆ
            eDIRECTION = EROOMCONNECT.NONE;
            CameraInit();
            _screenBDUI.SetActive(true);
            SingletonMonoBehaviour<BDUIManager>.Ins.SetBDUIDungeonScreen(_quest.ID);
            // The action panel is disabled through UtilityManager while the floor is rebuilt.
            SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false);


            // åˆæœŸåŒ–æ§˜å‡¦ç†
            _DungeonRoomDatas.ForEach(ro =>
            {
                // Destroys every room GameObject of the old floor and clears the reference before
                // the lists are emptied.
                if (ro.RoomObj != null)
                {
                    Destroy(ro.RoomObj);
                    ro.RoomObj = null;
                }
            });
            _DungeonRoomDatas.Clear();
            _ViewroomDatas.Clear();
            _questRoomEvent.Clear();
            _currentPlayerSteps = 0;

            _saveData.currentDungeon.CurrentPos = Vector3.zero;

            // ãƒ•ãƒ­ã‚¢é–‹å§‹æ™‚ã«ã‚¤ãƒ™ãƒ³ãƒˆãƒŠãƒ³ãƒãƒ¼ãƒªã‚»ãƒƒãƒˆ
            _eventNum = 0;


            //BDUIã®æƒ…å ±ã®è¨­å®š
            BDUI.BDUIDungeonInfoManager_in infoIn = new BDUI.BDUIDungeonInfoManager_in();
            infoIn.quest = _quest;
            infoIn.floor = _currentFloor;
            // The star count comes from the difficulty master entry that matches this run's
            // difficulty ID.
            infoIn.difficulty = SingletonMonoBehaviour<GameManager>.Ins.difficultyMaster.Difficultys
                   .Find(df => df.ID == _dungeonManager_In.eDEFFID).StarNum;

            _bDUIINFO.GetComponent<BDUI.BDUIDungeonInfoManager>().SetTitle(infoIn);

            // ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³æƒ…å ±å–å¾—
            CurrentQuestDetails = _quest.QUESTDETAILs.Find(qd => qd.FloorNumber == GetQuestDetaleIndex());


            //ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³IDæ±ºå®š
            eDUNGEONID = GetEDUNGEONID(CurrentQuestDetails);

            // ã‚¯ã‚¨ã‚¹ãƒˆé€”ä¸­ã®é…ç½®ãƒ•ãƒ©ã‚°ãŒæœ‰åŠ¹ã®å ´åˆç„šãç«ã‚¤ãƒ™ãƒ³ãƒˆã«é£›ã¶
            if (CurrentQuestDetails.BornFierFlg) { BonFireEvent(); return; }

            // é–‹å§‹ãƒ«ãƒ¼ãƒ ãƒ‡ãƒ¼ãƒˆã‚’ä¿å­˜ (å—ã‘å–ã£ãŸã¹å‡¦ç†ã§ä¿å­˜é–‹å§‹)
            Vector2 _playerPos = await DungeonFloorStart();
            //ãƒ‡ã‚¤ãƒ³ã‚¸ãƒ§ãƒ³ãƒ•ãƒ­ã‚¢é–‹å§‹æ™‚ã‚»ãƒ¼ãƒ–ãƒ‡ãƒ¼ã‚¿æ›´æ–°
            UpdateSaveData(DungeonManager.ESAVETYPE.FLOORSTART, _playerPos);

            // ãƒ©ãƒ³ã‚¿ãƒ³ã‚’æ­£ã—ãè¨­å®š
            InitLantan(CurrentQuestDetails.MAXSTEPS);
            #region ã‚¢ãƒŸãƒ¥ãƒ¬ãƒƒãƒˆã‚¨ãƒ•ã‚§ã‚¯ãƒˆ
            // Floor-start amulet effects are applied before the autosave, so the save includes
            // their results.
            SingletonMonoBehaviour<AMULET.AmuletEffectManager>.Ins.AmuletEffect(AMULET.EEFFECT_TIMING.AMULET_GET_AND_FLOOR_START);
            SingletonMonoBehaviour<GameManager>.Ins.AutoSave();
            #endregion
        }
        private DUN.EDUNGEONID GetEDUNGEONID(QuestDetails questDetails)
        {
            // Uses the detail's own dungeon ID. If that is NONE, any entry in dungeonMaster.DGs is
            // picked at random.
            DUN.EDUNGEONID result = questDetails.GetEDUNGEONID();
            // ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³IDãŒå–ã‚Œãªã‹ã£ãŸå ´åˆã¯ãƒ©ãƒ³ãƒ€ãƒ ã§ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³IDã‚’ä½œã‚‹
            if (result == DUN.EDUNGEONID.NONE)
            {
                int rnd = CALBETECRandom.Range(0, SingletonMonoBehaviour<GameManager>.Ins.dungeonMaster.DGs.Count);
                Debug.Log("GetRanDomPlayerPos Random.Range  rnd"+rnd.ToString());
                return SingletonMonoBehaviour<GameManager>.Ins.dungeonMaster.DGs[rnd].ID;


            }
            else
            {
                return result;
            }
        }
        #endregion ãƒ•ãƒ­ã‚¢æŽ¢ç´¢
        #region ã‚¿ãƒ¼ãƒ³æ¼”å‡º
        /// <summary>
        /// éƒ¨å±‹ã®ãƒ‘ãƒãƒ«ç”Ÿã¾ã‚Œã‚‹æ¼”å‡ºå¾…ã¡
        /// </summary> 
        private IEnumerator UpdateRoom()
        {
            
            // Waits 0.3 s for the room panel animation. Then it converts the previous room, if
            // there is one, and plays its panel animation.
            yield return new WaitForSeconds(0.3f);
              // A zero _prevRoomPos skips the update, so a previous room at the origin is never
              // processed.
              if (_prevRoomPos != Vector2.zero)
            {

                var prevRoom = GetRoom(_prevRoomPos);
                 prevRoom.GetComponent<DungeonRoomManager>().ResetRoomPanelAnimation();
                var type = prevRoom.GetComponent<DungeonRoomManager>().RoomData.eROOMTYPE;

                // å‰ã®éƒ¨å±‹ãŒæœªç¢ºèªã®éƒ¨å±‹AND èª²å¤‰éƒ¨å±‹ãªã‚‰ãƒ©ã‚¯ãƒªãƒžéƒ¨å±‹ã‹ã‚‰æ¬¡ã®éƒ¨å±‹ã‚’å‡ºã™ã‚ˆã†ã«
                if ((type == EV.EROOMTYPE.START) == false && (type == EV.EROOMTYPE.TUTORIAL_ACTMULTI || type == EV.EROOMTYPE.TUTORIAL_LACRIMA) == false)
                {
                    prevRoom.GetComponent<DungeonRoomManager>().UpdateRoomPanel(EV.EROOMTYPE.LACRIMA);
                    //Roomdataã®æ›¸ãæ›ãˆ
                    prevRoom.GetComponent<DungeonRoomManager>().RoomData.eROOMTYPE = EV.EROOMTYPE.LACRIMA;
                    prevRoom.GetComponent<DungeonRoomManager>()._roomLevel = 2;

                }

                // The born animation plays for every previous room, whether or not its type was
                // changed.
                StartCoroutine(prevRoom.GetComponent<DungeonRoomManager>().ActionPanelAnimeBorn(_dungeonVariable.WaitLacrimaPanelEvent));
            }
        }
        #endregion ã‚¿ãƒ¼ãƒ³æ¼”å‡º
        #region ã‚¤ãƒ™ãƒ³ãƒˆã‚¯ãƒªã‚¢ãƒ»ãƒãƒˆãƒ«è§¦ãˆãƒã‚§ãƒƒã‚¯
        // ãƒãƒˆãƒ«ã‚¤ãƒ™ãƒ³ãƒˆå‹åˆ©ç”¨å‡¦ç†
        public void BattleWin(EV.EROOMTYPE eROOMTYPE)
        {
            // After a battle win, the cinematic mode is turned off and the camera is reset. The
            // treasure chest is then opened, with the TUTORIAL_05 cut only in TUTORIAL_ENEMY
            // rooms.
            SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(false);
            CameraInit();
            CUT.ECUTID eTreasure = CUT.ECUTID.NONE;
            if (eROOMTYPE == EV.EROOMTYPE.TUTORIAL_ENEMY)
            {
                eTreasure = CUT.ECUTID.TUTORIAL_05;
            }
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_body_metal);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl);
            OpenTreasureChest(eROOMTYPE, eTreasure);
        }
        // ãƒãƒˆãƒ«é€ƒèµ°æ™‚ã®å‡¦ç†
        private void BattleEscape()
        {
            // Escaping skips the treasure chest and goes straight to the Event_End coroutine.
            SingletonMonoBehaviour<CINEMA.CinematicUiManager>.Ins.SetChinematic(false);
            CameraInit();
            StartCoroutine(Event_End());
        }
        #endregion ã‚¤ãƒ™ãƒ³ãƒˆã‚¯ãƒªã‚¢ãƒ»ãƒãƒˆãƒ«è§¦ãˆãƒã‚§ãƒƒã‚¯
        #region å¸°é‚„æ™‚ã®å‡¦ç†
        // ãƒãƒˆãƒ«æ•—åŒ—æ™‚ã®å‡¦ç†
        public void FinishDungeon(bool Flg)
        {
            // The battle resume flag is cleared and a GAMEOVER save is written, whatever the value
            // of Flg.
            _saveData.BattleResumeFlg = false;
            UpdateSaveData(DungeonManager.ESAVETYPE.GAMEOVER);
            ResultManager_in _ris = new ResultManager_in();
            UnityEvent questEvent = new UnityEvent();
            // The dungeon object is deactivated at the end of this method, and this listener
            // reactivates it when the result screen closes.
            questEvent.AddListener(() => { this.gameObject.SetActive(true); });
            if (_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
            {
                // For MUGEN quests, the result screen's end event also adds one
                // QUEST_SUCCESS_MUGEN archive count before the guild screen opens.
                questEvent.AddListener(() =>{SaveMugenRecode();});
            }
            questEvent.AddListener(() => { OpenGuildScreen(); }); 
            _ris.GameResult = Flg;
            _ris.EndEvent = questEvent;

            SingletonMonoBehaviour<UtilityManager>.Ins.EnableDungeonPointer(false);
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayDungeonPointer();
            SingletonMonoBehaviour<GameManager>.Ins.OpenResultScreen(_ris);

            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// ç„¡é™ã®ãƒ€ãƒ³ã‚¸ãƒ§ãƒ³ã«é€ä¿¡ã™ã‚‹ãƒ‡ãƒ¼ã‚¿
        /// </summary>
        private void SaveMugenRecode()
        {
            // Adds 1 to the archive's QUEST_SUCCESS_MUGEN condition.
            ACH.UpdateArchiveRecordData_in sSetPrm = new ACH.UpdateArchiveRecordData_in();
            sSetPrm.eCONDITION = ACH.ECONDITION.QUEST_SUCCESS_MUGEN;
            sSetPrm.Value = 1;
            _saveData.archiverecord.UpdateArchiveRecordData(sSetPrm);
        }

        // å¸°é‚„æŒ‡ç¤ºæ™‚ã®å‡¦ç†
        public void ReturnResultScreen()
        {
            // Adds the archive success count that fits the quest type, then leads to the guild
            // screen. Any other quest type, MUGEN among them, falls to the default case and does
            // nothing.
            Debug.Log($"=> Call ReturnResultScreen");
            // ã‚¢ãƒ¼ã‚«ã‚¤ãƒ–ãƒ»ä»£åŸŸãƒ€ãƒ³ã‚¸ãƒ§ãƒ³è¨ˆä¸Š
            ACH.UpdateArchiveRecordData_in sSetPrm = new ACH.UpdateArchiveRecordData_in();

            switch (_saveData.currentDungeon.eQUESTTYPE)
            {
                case QUEST.EQUESTTYPE.SOLO:
                    // The labyrinth quest gets its own success condition and goes straight to the
                    // guild screen, without the level-up screen.
                    if (_saveData.currentDungeon.qUESTID == EQUESTID.QS_LABYRINTH_EN)
                    {
                        sSetPrm.eCONDITION = ACH.ECONDITION.QUEST_SUCCESS_DEN_SOLO;
                        sSetPrm.Value = 1;
                        _saveData.archiverecord.UpdateArchiveRecordData(sSetPrm);
                        // ãƒªã‚¶ãƒ«ãƒˆã®ãŸã‚ãƒ‡ãƒ¼ã‚¿ä¿å­˜
                        SetResultRecode(false);
                        OpenGuildScreen();
                        return;
                    }
                    sSetPrm.eCONDITION = ACH.ECONDITION.QUEST_SUCCESS_SOLO;
                    sSetPrm.Value = 1;
                    _saveData.archiverecord.UpdateArchiveRecordData(sSetPrm);
                    // ãƒªã‚¶ãƒ«ãƒˆã®ãŸã‚ãƒ‡ãƒ¼ã‚¿ä¿å­˜
                    SetResultRecode(false);
                    // ãƒ¬ãƒ™ãƒ«ã‚¢ãƒƒãƒ—ç”»é¢ã¸
                    BookShelfManager_in _BookShelfManager_in = new BookShelfManager_in();
                    UnityEvent questEndEvent = new UnityEvent();
                    questEndEvent.AddListener(() => { this.gameObject.SetActive(true); });
                    questEndEvent.AddListener(() => { OpenGuildScreen(); });
                    _BookShelfManager_in.EBook = EBookShelfMode.SAVE;
                    _BookShelfManager_in.GrowCharaData = _saveData.GetMainCharaData();
                    _BookShelfManager_in.endEvent = questEndEvent;
                    SingletonMonoBehaviour<GameManager>.Ins.OpenBookShelfScreen(_BookShelfManager_in);
                    this.gameObject.SetActive(false);
                    return;

                // MULTI and SERIES quests share one success condition.
                case QUEST.EQUESTTYPE.MULTI:
                case QUEST.EQUESTTYPE.SERIES:
                    sSetPrm.eCONDITION = ACH.ECONDITION.QUEST_SUCCESS_MULTI;
                    sSetPrm.Value = 1;
                    _saveData.archiverecord.UpdateArchiveRecordData(sSetPrm);
                    // ãƒªã‚¶ãƒ«ãƒˆã®ãŸã‚ãƒ‡ãƒ¼ã‚¿ä¿å­˜
                    SetResultRecode(false);
                    // ã‚®ãƒ«ãƒ‰ã¸
                    OpenGuildScreen();
                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// è¨˜éŒ²ã®æ›´æ–°
        /// </summary>
        /// <param name="charaDataSkip">ãƒ˜ãƒ«ãƒ—æ™‚ã®ãƒ‡ãƒ¼ã‚¿æ›´æ–°ã‚¹ã‚­ãƒƒãƒ—</param>
        private void SetResultRecode(bool charaDataSkip = false)
        {

            // Builds one QUEST_RECORD archive entry from the quest, the difficulty and the saved
            // current floor. The wave count is included only when battle data exists.
            ACH.UpdateArchiveRecordData_in sSetLificaPrm = new ACH.UpdateArchiveRecordData_in();
            sSetLificaPrm.eCONDITION = ACH.ECONDITION.QUEST_RECORD;
            sSetLificaPrm.Value = 1;
            sSetLificaPrm.ClearInfoData.EQUESTTYPE = _quest.eQUESTTYPE;
            sSetLificaPrm.ClearInfoData.eQUESTID = _quest.ID;
            sSetLificaPrm.ClearInfoData.eDEFFID = _saveData.tmpQuestData.eDEFFID;
            // FloorCount is read from currentDungeon.CurrentFloor, not from _currentFloor, so it
            // reflects the last value saved.
            sSetLificaPrm.ClearInfoData.FloorCount = _saveData.currentDungeon.CurrentFloor;
            if (_saveData.tmpBattleData != null)
            {
                sSetLificaPrm.ClearInfoData.WaveCount = _saveData.tmpBattleData.WaveCount;
            }
            // æ¼”å‡ºæ™‚ãªã©ã®ãƒ˜ãƒ«ãƒ—å®Ÿè¡Œæ™‚ã®ãƒ‡ãƒ¼ã‚¿æ›´æ–°ã¯ã‚¹ã‚­ãƒƒãƒ—
            if (!charaDataSkip)
            {
                sSetLificaPrm.ClearInfoData.eCHARAID = _saveData.GetMainCharaData().PlayerData.eCHARAID;
                sSetLificaPrm.ClearInfoData.ClearTime = _saveData.tmpQuestData.ClearTime;
                sSetLificaPrm.ClearInfoData.ClearTimeFloat = _saveData.tmpQuestData.ClearTimeFloat;
                sSetLificaPrm.ClearInfoData.ResultPoint = _saveData.tmpQuestData.ResultPoint;
                // å±¥æ­´ã®ãƒ©ã‚¯ãƒªãƒžãƒœãƒ¼ãƒŠã‚¹æƒ…å ±
                foreach (CharaData _CharaData in _saveData.charaDatas)
                {
                    // The same copied lacrima object is added to both FastClearLacrimaData and
                    // MaxPointLacrimaData, once for each party member.
                    MemoryLacryma _LacrimaPier = _CharaData.CopyCurrentLacrima(_CharaData);
                    sSetLificaPrm.ClearInfoData.FastClearLacrimaData.Add(_LacrimaPier);
                    sSetLificaPrm.ClearInfoData.MaxPointLacrimaData.Add(_LacrimaPier);
                }
            }
            _saveData.archiverecord.UpdateArchiveRecordData(sSetLificaPrm);
        }
        #endregion å¸°é‚„æ™‚ã®å‡¦ç†
    }



    
}
