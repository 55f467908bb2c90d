/*
 * Keeps a player's lifetime play record and turns it into achievement progress. The record holds
 * counters, lists of unique ids and per-quest clear entries. UpdateArchiveRecordData is the single
 * entry point: it applies one condition's change, or routes quest clears to UpdateClearData, and
 * then always runs CheckAchieve. CheckAchieve compares each unfinished achievement against this
 * record and calls CheckAchiveData, which grants at most one rank per pass through GetAchieve,
 * except for quest-record conditions. Granted ranks are stored as an ACHIVE_LEVEL count in the
 * save's AcquiredAchieveRecods, and GetAchieveRatio and GetAchieveValue read that count back to
 * report progress.
 */
using System.Collections.Generic;
using System.Linq;
using CHAR;
using DIFF;
using QUEST;
using UnityEngine;

namespace ACH
{
    /// <summary>
    /// Marked Serializable so that Unity's serializer writes these public fields with the rest of
    /// the save data.
    /// </summary>
    [System.Serializable]
    public class ArchiveRecordData
    {
        //プレイ時間
        public float PlyaTime;

        /// <summary>
        /// Running total of solo quest clears, raised by the amount passed with QUEST_SUCCESS_SOLO.
        /// </summary>
        public int TotalSoloQuestSuccess;

        /// <summary>
        /// Running total of multiplayer quest clears, raised by QUEST_SUCCESS_MULTI.
        /// </summary>
        public int TotalMultiQuestSuccess;

        /// <summary>
        /// Running total of MUGEN quest clears, raised by QUEST_SUCCESS_MUGEN.
        /// </summary>
        public int TotalMugenQuestSuccess;

        /// <summary>
        /// Running total of failed quests, raised by QUEST_FAILURE.
        /// </summary>
        public int QuestFailure;

        /// <summary>
        /// Running total of defeated enemies, raised by ENEMY_DEFEAT.
        /// </summary>
        public int EnemyDefeat;

        /// <summary>
        /// Running total of defeated bosses, raised by BOSS_SDEFEAT.
        /// </summary>
        public int BossDefeat;

        /// <summary>
        /// Running total of room steps, raised by ROOM_STEPS.
        /// </summary>
        public int RoomSteps;

        /// <summary>
        /// Running total for MAGIC_CHAIN_RECODE, compared directly against rank thresholds.
        /// </summary>
        public int MAGIC_CHAIN_NUM;

        /// <summary>
        /// Magic ids seen so far. UpdateArchiveRecordData adds each id at most once, so Count is
        /// the number of distinct magics.
        /// </summary>
        public List<MAGIC.EMAGICID> EMAGICRECORD = new List<MAGIC.EMAGICID>();

        /// <summary>
        /// Distinct amulet ids recorded through AMULET_RECORD; Count is what the amulet achievement
        /// compares.
        /// </summary>
        public List<AMULET.EAMULETID> EAMULETRECORD = new List<AMULET.EAMULETID>();

        /// <summary>
        /// Distinct item ids recorded through ITEM_RECORD.
        /// </summary>
        public List<ITEM.EITEMID> ITEMRECORD = new List<ITEM.EITEMID>();

        /// <summary>
        /// Distinct enemy ids recorded through ENEMY_RECORD.
        /// </summary>
        public List<ENEMY.EENEMYID> ENEMYRECORD = new List<ENEMY.EENEMYID>();

        /// <summary>
        /// Distinct ability ids recorded through ABILITY_RECODE.
        /// </summary>
        public List<ABILITY.EABILITID> ABILITY_RECORD = new List<ABILITY.EABILITID>();

        /// <summary>
        /// Cut ids recorded by both CUT_SCENE and CUT_SCENE_ALL updates, each id once; RemoveCUTID
        /// takes ids out again.
        /// </summary>
        public List<CUT.ECUTID> eCLREARCUTIDs = new List<CUT.ECUTID>();

        public List<ClearQuestInfo> clearQuestInfos = new List<ClearQuestInfo>();

        /// <summary>
        /// Per-quest clear entries. SOLO entries are keyed by quest, difficulty and character,
        /// while MULTI and MUGEN entries are keyed by quest and difficulty only.
        /// </summary>
        public List<ClearInfoData> clearInfoDatas = new List<ClearInfoData>();

        /// <summary>
        /// Story ids recorded through STORY_RECODE, each id once; this is one of the three
        /// conditions still recorded during the tutorial.
        /// </summary>
        public List<SSEQ.ESTORYID> STORYIDs = new List<SSEQ.ESTORYID>();
        /// <summary>
        /// Running total raised by LABYLINTH_EN_RECORD.
        /// </summary>
        public int LABYLINTH_EN_NUM;
        //記録を更新するときに呼ばれる関数
        //引数に更新する条件と値
        public void UpdateArchiveRecordData(UpdateArchiveRecordData_in data_In)
        {
            // Counters add the passed amount, id lists gain the id only if absent, and
            // QUEST_RECORD goes through the clear-entry merge; every path that gets past the
            // tutorial gate ends in CheckAchieve.
            Debug.Log("==> Call UpdateArchiveRecordData");
            // During the tutorial most conditions are dropped before anything changes, and
            // CheckAchieve is skipped as well.
            if (CheckTutorial(data_In.eCONDITION))
            {
                Debug.Log(" ==> Call UpdateArchiveRecordData Tutorial return");
                return;
            }
            switch (data_In.eCONDITION)
            {
                case ECONDITION.PLAY_TIME:
                    // Play time is the only condition fed from floatValue; every other counter
                    // uses the int Value.
                    this.PlyaTime += data_In.floatValue;
                    break;
                case ECONDITION.QUEST_SUCCESS_SOLO:
                    this.TotalSoloQuestSuccess += data_In.Value;
                    break;
                case ECONDITION.LABYLINTH_EN_RECORD:
                    this.LABYLINTH_EN_NUM += data_In.Value;
                    break;
                case ECONDITION.QUEST_SUCCESS_MULTI:
                    this.TotalMultiQuestSuccess += data_In.Value;
                    break;
                case ECONDITION.QUEST_SUCCESS_MUGEN:
                    this.TotalMugenQuestSuccess += data_In.Value;
                    break;
                case ECONDITION.QUEST_FAILURE:
                    this.QuestFailure += data_In.Value;
                    break;
                case ECONDITION.ENEMY_DEFEAT:
                    this.EnemyDefeat += data_In.Value;
                    break;
                case ECONDITION.BOSS_SDEFEAT:
                    this.BossDefeat += data_In.Value;
                    break;
                case ECONDITION.ROOM_STEPS:
                    this.RoomSteps += data_In.Value;
                    break;
                case ECONDITION.MAGIC_RECORD:
                    // FindIndex returning -1 means the id is absent, so the list stays
                    // duplicate-free. Repeating an update therefore neither grows Count nor moves
                    // achievement progress.
                    if (this.EMAGICRECORD.FindIndex((MAGIC.EMAGICID cm) => cm == data_In.eMAGICID) == -1)
                    {
                        this.EMAGICRECORD.Add(data_In.eMAGICID);
                    }
                    break;
                case ECONDITION.AMULET_RECORD:
                    if (this.EAMULETRECORD.FindIndex((AMULET.EAMULETID cm) => cm == data_In.eAMULETID) == -1)
                    {
                        this.EAMULETRECORD.Add(data_In.eAMULETID);
                    }
                    break;
                case ECONDITION.ABILITY_RECODE:
                    if (this.ABILITY_RECORD.FindIndex((ABILITY.EABILITID cm) => cm == data_In.eABILITID) == -1)
                    {
                        this.ABILITY_RECORD.Add(data_In.eABILITID);
                    }
                    break;
                case ECONDITION.ITEM_RECORD:
                    if (this.ITEMRECORD.FindIndex((ITEM.EITEMID cm) => cm == data_In.eITEMID) == -1)
                    {
                        this.ITEMRECORD.Add(data_In.eITEMID);
                    }
                    break;
                case ECONDITION.ENEMY_RECORD:
                    if (this.ENEMYRECORD.FindIndex((ENEMY.EENEMYID cm) => cm == data_In.eENEMYID) == -1)
                    {
                        this.ENEMYRECORD.Add(data_In.eENEMYID);
                    }
                    break;
                case ECONDITION.QUEST_RECORD:
                    // Quest clears are not counted here; they are merged into clearInfoDatas, and
                    // QUEST_RECORD achievements later read ClearNum from there.
                    UpdateClearData(data_In.ClearInfoData);
                    break;
                case ECONDITION.STORY_RECODE:
                    if (STORYIDs.FindIndex((SSEQ.ESTORYID cm) => cm == data_In.sTORYID) == -1)
                    {
                        this.STORYIDs.Add(data_In.sTORYID);
                    }
                    break;
                case ECONDITION.CUT_SCENE:
                    if (this.eCLREARCUTIDs.FindIndex((CUT.ECUTID cm) => cm == data_In.CUTID) == -1)
                    {
                        this.eCLREARCUTIDs.Add(data_In.CUTID);
                    }
                    break;
                case ECONDITION.CUT_SCENE_ALL:
                    // Records the same single CUTID as CUT_SCENE does; the all-cuts achievement
                    // itself is judged per cut later through UtilityManager.IsCLEARCUT.
                    if (this.eCLREARCUTIDs.FindIndex((CUT.ECUTID cm) => cm == data_In.CUTID) == -1)
                    {
                        this.eCLREARCUTIDs.Add(data_In.CUTID);
                    }
                    break;
                case ECONDITION.MAGIC_CHAIN_RECODE:
                    this.MAGIC_CHAIN_NUM += data_In.Value;
                    break;
                // Unlisted conditions change nothing here, but execution still reaches
                // CheckAchieve below.
                default: break;
            }
            // Runs after every accepted update, so an achievement can unlock on the same call that
            // pushes its value over a threshold.
            this.CheckAchieve();
        }
        /// <summary>
        /// Returns true when the update must be ignored. That happens only while UtilityManager
        /// reports the tutorial, and only for conditions other than PLAY_TIME, CUT_SCENE and
        /// STORY_RECODE.
        /// </summary>
        private bool CheckTutorial(ECONDITION eCONDITION)
        {
            var result = false;
            // Outside the tutorial result stays false, so every condition is accepted.
            if (SingletonMonoBehaviour<UtilityManager>.Ins.IsTutorial())
            {
                Debug.Log(" ==> Call CheckTutorial");
                switch (eCONDITION)
                {
                    case ECONDITION.PLAY_TIME:
                        break;
                    case ECONDITION.CUT_SCENE:
                        break;
                    case ECONDITION.STORY_RECODE:
                        break;
                    default: result = true; break;
                }
            }
            Debug.Log(" ==> Call CheckTutorial" + result.ToString());
            return result;
        }
        /// <summary>
        /// 指定されたCUTIDを削除する
        /// </summary>
        /// <param name="eCUTID"></param>
        public void RemoveCUTID(CUT.ECUTID eCUTID)
        {
            // RemoveAll drops every matching entry and does nothing if the id is absent;
            // ACHIVE_LEVEL values already granted are left as they are.
            this.eCLREARCUTIDs.RemoveAll(c => c == eCUTID);
        }

        /// <summary>
        /// 実績を解除しているかをチェックする
        /// </summary>
        public void CheckAchieve()
        {
            // Achievement levels live on SaveData, not on this record, so this method reads them
            // from there and the grant methods write them back there.
            SaveData Save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            foreach (Achieve achieve in SingletonMonoBehaviour<GameManager>.Ins.achieveMaster.Achieves)
            {
                // Character achievements keep one progress record per playable character, so each
                // character is checked and ranked separately.
                if (achieve.CHARACTERFLG)
                {
                    //キャラ別ならキャラ毎にチェック
                    foreach (CharaData C in Save.PlayableCharacters)
                    {
                        // The lookup matches achievement id and character; the first matching
                        // record is used.
                        AcquiredAchieveRecod acquiredAchieveRecod = Save.AcquiredAchieveRecods.Find(ac => ac.eACHIEVE == achieve.ID && ac.ECHARAID == C.PlayerData.eCHARAID);
                        // ACHIVE_LEVEL equal to the number of ranks means every rank is granted,
                        // so the check is skipped. For example, with 3 ranks a level of 3 skips,
                        // while a level of 1 resumes checking at rank index 1.
                        if (acquiredAchieveRecod == null || achieve.RankValue.Count != acquiredAchieveRecod.ACHIVE_LEVEL)
                        {
                            // No record yet means nothing is granted, so checking starts at rank
                            // 0.
                            int acquiredAchievelnt = acquiredAchieveRecod != null ? acquiredAchieveRecod.ACHIVE_LEVEL : 0;
                            CheckAchiveData(acquiredAchievelnt, achieve, C.PlayerData.eCHARAID);
                        }
                    }
                }
                else
                {
                    //キャラ別じゃないならそのままチェック
                    AcquiredAchieveRecod acquiredAchieveRecod = Save.AcquiredAchieveRecods.Find(ac => ac.eACHIEVE == achieve.ID);
                    // For shared achievements the record is found by achievement id alone, and the
                    // same completion rule applies.
                    if (acquiredAchieveRecod == null || achieve.RankValue.Count != acquiredAchieveRecod.ACHIVE_LEVEL)
                    {
                        int acquiredAchievelnt = acquiredAchieveRecod != null ? acquiredAchieveRecod.ACHIVE_LEVEL : 0;
                        CheckAchiveData(acquiredAchievelnt, achieve);
                    }
                }
            }
        }

        /// <summary>
        /// 条件を満たした実績を解除する
        /// </summary>
        /// <param name="index">実績取得済みレベル</param>
        /// <param name="achieve">実績</param>
        public void CheckAchiveData(int index, Achieve achieve, ECHARAID eCHARAID = ECHARAID.CH_None)
        {
            // Starts at the first ungranted rank. Because the loop returns after the first grant,
            // one call raises a level by at most one for every condition except QUEST_RECORD.
            for (int i = index; i < achieve.RankValue.Count; i++)
            {
                AchieveRankValue achieveRankValue = achieve.RankValue[i];
                bool xlear = false;
                switch (achieve.eCONDITION)
                {
                    case ECONDITION.PLAY_TIME:
                        // A rank is met when the recorded total has reached its Value. For
                        // example, Value 100 with EnemyDefeat 120 is met.
                        xlear = achieveRankValue.Value <= this.PlyaTime;
                        break;
                    case ECONDITION.QUEST_SUCCESS_SOLO:
                        xlear = achieveRankValue.Value <= this.TotalSoloQuestSuccess;
                        break;
                    case ECONDITION.QUEST_SUCCESS_MULTI:
                        xlear = achieveRankValue.Value <= this.TotalMultiQuestSuccess;
                        break;
                    case ECONDITION.QUEST_SUCCESS_MUGEN:
                        xlear = achieveRankValue.Value <= this.TotalMugenQuestSuccess;
                        break;
                    case ECONDITION.QUEST_FAILURE:
                        xlear = achieveRankValue.Value <= this.QuestFailure;
                        break;
                    case ECONDITION.ENEMY_DEFEAT:
                        xlear = achieveRankValue.Value <= this.EnemyDefeat;
                        break;
                    case ECONDITION.BOSS_SDEFEAT:
                        xlear = achieveRankValue.Value <= this.BossDefeat;
                        break;
                    case ECONDITION.ROOM_STEPS:
                        xlear = achieveRankValue.Value <= this.RoomSteps;
                        break;
                    case ECONDITION.MAGIC_RECORD:
                        // Compares the number of distinct recorded magics, not how often they were
                        // used.
                        xlear = achieveRankValue.Value <= this.EMAGICRECORD.Count;
                        break;
                    case ECONDITION.MAGIC_RECORDS_STAR:
                        int count = 0;
                        // Counts which of the twelve listed magic ids are in the record. Since ids
                        // added through UpdateArchiveRecordData are unique, the total runs from 0
                        // to 12.
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonAquarius_1);
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonAries_1);
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonBargo_1);
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonCancer_1);
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonCapricorn_1);
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_L_EX_03);
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonLeo_1);
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonSajitarius_1);
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonScorpion_1);
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonTaurus_1);
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_ThekeytotheSoufinomiya);
                        count += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SUMMON_LIBRA);
                        xlear = achieveRankValue.Value <= count;
                        break;
                    case ECONDITION.ABILITY_RECODE:
                        xlear = achieveRankValue.Value <= this.ABILITY_RECORD.Count;
                        break;
                    case ECONDITION.AMULET_RECORD:
                        xlear = achieveRankValue.Value <= this.EAMULETRECORD.Count;
                        break;
                    case ECONDITION.ITEM_RECORD:
                        xlear = achieveRankValue.Value <= this.ITEMRECORD.Count;
                        break;
                    case ECONDITION.ENEMY_RECORD:
                        xlear = achieveRankValue.Value <= this.ENEMYRECORD.Count;
                        break;
                    case ECONDITION.MAGIC_CHAIN_RECODE:
                        xlear = achieveRankValue.Value <= this.MAGIC_CHAIN_NUM;
                        break;
                    case ECONDITION.QUEST_RECORD:
                        // Looks up ClearNum for the rank's quest, difficulty and quest type, using
                        // the character only for SOLO entries.
                        int matchCount = GetMatchingClearQuestInfoCount(eCHARAID, achieveRankValue.eDEFFID, achieveRankValue.eQUESTTYPE, achieveRankValue.eQUESTID);
                        xlear = achieveRankValue.Value <= matchCount;
                        if (xlear)
                        {
                            // Grants through the character overload right away, so the record is
                            // keyed by that character.
                            this.GetAchieve(achieve, i, eCHARAID);
                        }
                        // Resetting the flag stops the generic grant-and-return below, so the loop
                        // goes on and can grant several consecutive ranks in one call. For
                        // example, thresholds 1, 5 and 10 with ClearNum 6 grant ranks 0 and 1
                        // together.
                        xlear = false;
                        break;
                    case ECONDITION.CUT_SCENE:
                        // The unlock state comes from UtilityManager.IsCLEARCUT, not from
                        // eCLREARCUTIDs.
                        xlear = SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(achieveRankValue.ECUTID);
                        break;
                    case ECONDITION.CUT_SCENE_ALL:
                        xlear = true;
                        // Met only if every cut in this rank's list is cleared; the first
                        // uncleared cut ends the scan. An empty list counts as met.
                        foreach (CUT.ECUTID eCUTID in achieveRankValue.ECUTIDs)
                        {
                            if (!SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(eCUTID))
                            {
                                xlear = false;
                                break;
                            }
                        }
                        break;
                    case ECONDITION.MUGEN_FLOOR:
                        int Floor = 0;
                        // Reads the ABYSS entry at DF_A_Default difficulty through the save's
                        // archiverecord, and compares its FloorCount. With no such entry the floor
                        // is 0.
                        ClearInfoData infoData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().archiverecord.clearInfoDatas.Find(ci => ci.eQUESTID == EQUESTID.QS_ABYSS && ci.eDEFFID == EDEFFID.DF_A_Default);
                        if (infoData != null)
                        {
                            Floor = infoData.FloorCount;
                        }
                        xlear = achieveRankValue.Value <= Floor;
                        break;
                    default: xlear = false; break;
                }

                if (xlear)
                {
                    // The two-argument overload records the level by achievement id alone.
                    this.GetAchieve(achieve, i);
                    // Returning here grants one rank per pass; later ranks wait for the next
                    // CheckAchieve call.
                    return;
                }
            }
        }
        /// <summary>
        /// 実績を取得したときに呼ばれる関数
        /// </summary>
        /// <param name="level">クリアしたレベル 0～</param>
        public void GetAchieve(Achieve achieve, int level)
        {
            // Builds the pop-up payload, hands out rewards, reports to Steam, and only then raises
            // the stored level. The index passed in must therefore equal the record's current
            // ACHIVE_LEVEL for level and rank to stay in step.
            ABOARD.AchieveBoardManager_In in_data = new ABOARD.AchieveBoardManager_In();
            in_data.Icon = achieve.ICON;
            in_data.Achieve = achieve;
            in_data.Level = level;
            StringConv StringConv = new StringConv();
            // The display name is a localized format looked up by the achievement id, with the
            // rank threshold placed into VALUE.
            StringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, achieve.ID.ToString());
            StringConv.VALUE = achieve.RankValue[level].Value.ToString();
            string Name = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(StringConv);
            in_data.Name = Name;
            float dataFactor = 0.0f;

            // This one reward magic id is reported like any other reward magic, but it also sets
            // the pop-up factor to 70 instead of 0.
            if (achieve.RankValue[level].REWARD_MAGIC_ID == MAGIC.EMAGICID.MG_ShitienRyuNoChikara_1)
            {
                SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AddInfomation(INFO.EINFO_TYPE.ADD_MAGIC, ECHARAID.CH_None, AMULET.EAMULETID.AM_NONE, EQUESTID.QS_NONE, GUILD.EGUILDID.GL_NONE, achieve.RankValue[level].REWARD_MAGIC_ID, INFO.EINFO_IN_TYPE.ACHIEVE);
                dataFactor = 70f;
            }
            else if (achieve.RankValue[level].REWARD_MAGIC_ID != MAGIC.EMAGICID.NONE)
            {
                // Any other non-NONE reward magic is reported through AddInfomation with the
                // ACHIEVE source type.
                SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AddInfomation(INFO.EINFO_TYPE.ADD_MAGIC, ECHARAID.CH_None, AMULET.EAMULETID.AM_NONE, EQUESTID.QS_NONE, GUILD.EGUILDID.GL_NONE, achieve.RankValue[level].REWARD_MAGIC_ID, INFO.EINFO_IN_TYPE.ACHIEVE);
            }

            SingletonMonoBehaviour<UtilityManager>.Ins.AchiveBoardPopUp(in_data, dataFactor);
            // Looks up the record before the bonus and Steam calls so that the level raise below
            // can reuse it.
            AcquiredAchieveRecod acquiredAchieveRecod = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AcquiredAchieveRecods.Find(ac => ac.eACHIEVE == achieve.ID);
            this.GetArchiveBonus(achieve, level);

            // Sends this rank's Steam key. Only this overload does so; the character overload does
            // not.
            SingletonMonoBehaviour<SteamAchivement.SteamAchievementManager>.Ins.SetAchievement(achieve.RankValue[level].STEAM_ACHIVE_KEY);

            if (acquiredAchieveRecod == null)
            {
                // A first grant creates the record and increments its level from the new object's
                // starting value before adding it to the save.
                acquiredAchieveRecod = new AcquiredAchieveRecod();
                acquiredAchieveRecod.eACHIEVE = achieve.ID;
                acquiredAchieveRecod.ACHIVE_LEVEL++;
                SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AcquiredAchieveRecods.Add(acquiredAchieveRecod);
            }
            else
            {
                // Later grants raise the existing level by one, which moves the next CheckAchieve
                // to the following rank index.
                acquiredAchieveRecod.ACHIVE_LEVEL++;
            }
        }
        /// <summary>
        /// 実績を取得したときに呼ばれる関数
        /// </summary>
        /// <param name="level">クリアしたレベル 0～</param>
        public void GetAchieve(Achieve achieve, int level, ECHARAID eCHARAID)
        {
            // Same flow as the shared overload, except the character is part of the name, the
            // lookup and the new record, no reward magic or pop-up factor is passed, and nothing
            // is sent to Steam.
            ABOARD.AchieveBoardManager_In in_data = new ABOARD.AchieveBoardManager_In();
            in_data.Icon = achieve.ICON;
            in_data.Achieve = achieve;
            in_data.Level = level;
            StringConv StringConv = new StringConv();
            StringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, achieve.ID.ToString());
            // The character's name is also a localized string, looked up by the character id's
            // name.
            StringConv.CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, eCHARAID.ToString());
            StringConv.VALUE = achieve.RankValue[level].Value.ToString();
            string Name = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(StringConv);
            in_data.Name = Name;
            // Called without a factor, so the pop-up receives whatever default that parameter has.
            SingletonMonoBehaviour<UtilityManager>.Ins.AchiveBoardPopUp(in_data);
            this.GetArchiveBonus(achieve, level);
            // Matching on both id and character keeps each character's level separate.
            AcquiredAchieveRecod acquiredAchieveRecod = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AcquiredAchieveRecods.Find(ac => ac.eACHIEVE == achieve.ID && ac.ECHARAID == eCHARAID);

            if (acquiredAchieveRecod == null)
            {
                acquiredAchieveRecod = new AcquiredAchieveRecod();
                acquiredAchieveRecod.eACHIEVE = achieve.ID;
                acquiredAchieveRecod.ACHIVE_LEVEL++;
                // The new record is tagged with the character so later lookups by id and character
                // find it.
                acquiredAchieveRecod.ECHARAID = eCHARAID;
                SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AcquiredAchieveRecods.Add(acquiredAchieveRecod);
            }
            else
            {
                acquiredAchieveRecod.ACHIVE_LEVEL++;
            }
        }
        /// <summary>
        /// Only the amulet reward is handled here; reward magic is reported in the shared
        /// GetAchieve overload.
        /// </summary>
        private void GetArchiveBonus(Achieve achieve, int level)
        {
            SaveData Save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

            // AM_NONE means this rank carries no amulet reward.
            if (achieve.RankValue[level].REWARD_AMURET_ID != AMULET.EAMULETID.AM_NONE)
            {
                Save.AddInfomation(INFO.EINFO_TYPE.ADD_AMULET, ECHARAID.CH_None, achieve.RankValue[level].REWARD_AMURET_ID, EQUESTID.QS_NONE, GUILD.EGUILDID.GL_NONE, MAGIC.EMAGICID.NONE, INFO.EINFO_IN_TYPE.ACHIEVE);
            }
        }
        /// <summary>
        /// Returns the ClearNum of the clear entry that matches, or 0 when there is none. It uses
        /// the same keys as UpdateClearData, so the character is part of the match only for SOLO.
        /// </summary>
        private int GetMatchingClearQuestInfoCount(ECHARAID eCHARAID, DIFF.EDEFFID eDEFFID, QUEST.EQUESTTYPE eQUESTTYPE, QUEST.EQUESTID eQUESTID)
        {
            int from_int = 0;
            ClearInfoData matchingClearQuestInfo = null;
            // A quest type other than the three handled leaves the match null, so the result is 0.
            switch (eQUESTTYPE)
            {
                case QUEST.EQUESTTYPE.SOLO:
                    matchingClearQuestInfo = clearInfoDatas.Find(ci => ci.eDEFFID == eDEFFID && ci.eQUESTID == eQUESTID && ci.eCHARAID == eCHARAID);
                    break;
                case QUEST.EQUESTTYPE.MULTI:
                    matchingClearQuestInfo = clearInfoDatas.Find(ci => ci.eDEFFID == eDEFFID && ci.eQUESTID == eQUESTID);
                    break;
                case QUEST.EQUESTTYPE.MUGEN:
                    matchingClearQuestInfo = clearInfoDatas.Find(ci => ci.eDEFFID == eDEFFID && ci.eQUESTID == eQUESTID);
                    break;
            }
            if (matchingClearQuestInfo != null)
            {
                from_int = matchingClearQuestInfo.ClearNum;
            }
            return from_int;
        }

        /// <summary>
        /// Returns progress as a whole-number percent from 0 to 100, measured against the last rank
        /// already granted.
        /// </summary>
        public int GetAchieveRatio(Achieve achieve, ECHARAID eCHARAID = ECHARAID.CH_None)
        {
            int cut_num = 0;
            float value = 0;
            // Finds the record by achievement id alone.
            AcquiredAchieveRecod acquiredAchieveRecod = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AcquiredAchieveRecods.Find(ac => ac.eACHIEVE == achieve.ID);

            // No record means nothing is granted yet, so the result is 0.
            if (acquiredAchieveRecod == null) { return 0; };
            int acquiredAchievelnt = acquiredAchieveRecod.ACHIVE_LEVEL;
            // A stored level above the number of ranks returns 0 instead of indexing past the end
            // of the list.
            if (achieve.RankValue.Count() < acquiredAchievelnt) { return 0; };
            // Level minus one is the index of the highest rank already granted, and its Value
            // becomes the 100 percent mark.
            AchieveRankValue achieveRankValue = achieve.RankValue[acquiredAchievelnt - 1];
            switch (achieve.eCONDITION)
            {
                case ECONDITION.PLAY_TIME:
                    // 100f / Value is a float division done before the multiply, so thresholds
                    // that do not divide 100 keep their exact factor.
                    value = 100f / achieveRankValue.Value * this.PlyaTime;
                    break;
                case ECONDITION.QUEST_SUCCESS_SOLO:
                    // For example, with a threshold of 50 and 20 solo clears: 100/50*20 = 40.
                    value = 100f / achieveRankValue.Value * this.TotalSoloQuestSuccess;
                    break;
                case ECONDITION.QUEST_SUCCESS_MULTI:
                    value = 100f / achieveRankValue.Value * this.TotalMultiQuestSuccess;
                    break;
                case ECONDITION.QUEST_SUCCESS_MUGEN:
                    value = 100f / achieveRankValue.Value * this.TotalMugenQuestSuccess;
                    break;
                case ECONDITION.QUEST_FAILURE:
                    value = 100f / achieveRankValue.Value * this.QuestFailure;
                    break;
                case ECONDITION.ENEMY_DEFEAT:
                    value = 100f / achieveRankValue.Value * this.EnemyDefeat;
                    break;
                case ECONDITION.BOSS_SDEFEAT:
                    value = 100f / achieveRankValue.Value * this.BossDefeat;
                    break;
                case ECONDITION.ROOM_STEPS:
                    value = 100f / achieveRankValue.Value * this.RoomSteps;
                    break;
                case ECONDITION.MAGIC_RECORD:
                    value = 100f / achieveRankValue.Value * this.EMAGICRECORD.Count;
                    break;
                case ECONDITION.MAGIC_RECORDS_STAR:
                    value = 100f / achieveRankValue.Value * 12;
                    break;
                case ECONDITION.ABILITY_RECODE:
                    value = 100f / achieveRankValue.Value * this.ABILITY_RECORD.Count;
                    break;
                case ECONDITION.AMULET_RECORD:
                    value = 100f / achieveRankValue.Value * this.EAMULETRECORD.Count;
                    break;
                case ECONDITION.ITEM_RECORD:
                    value = 100f / achieveRankValue.Value * this.ITEMRECORD.Count;
                    break;
                case ECONDITION.ENEMY_RECORD:
                    value = 100f / achieveRankValue.Value * this.ENEMYRECORD.Count;
                    break;
                case ECONDITION.MAGIC_CHAIN_RECODE:
                    value = 100f / achieveRankValue.Value * this.MAGIC_CHAIN_NUM;
                    break;
                case ECONDITION.CUT_SCENE:
                    // For CUT_SCENE each rank stands for one cut, so this is the share of ranks
                    // whose cut is cleared. For example, 3 cleared out of 4 ranks gives 75.
                    cut_num = achieve.RankValue.Count(cut => SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(cut.ECUTID));
                    if (cut_num != 0)
                    {
                        value = 100f / achieve.RankValue.Count * cut_num;
                    }
                    break;
                case ECONDITION.CUT_SCENE_ALL:
                    // For CUT_SCENE_ALL only rank 0's cut list is measured; for example, 2 of 5
                    // cuts cleared gives 40.
                    cut_num = achieve.RankValue[0].ECUTIDs.Count(cut => SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(cut));
                    if (cut_num != 0)
                    {
                        value = 100f / achieve.RankValue[0].ECUTIDs.Count * cut_num;
                    }
                    break;
                case ECONDITION.QUEST_RECORD:
                    // Clear count for the granted rank's quest, with the character used only for
                    // SOLO entries.
                    cut_num = GetMatchingClearQuestInfoCount(eCHARAID, achieveRankValue.eDEFFID, achieveRankValue.eQUESTTYPE, achieveRankValue.eQUESTID);
                    if (cut_num != 0)
                    {
                        value = 100f / achieveRankValue.Value * cut_num;
                    }
                    break;
                default: value = 0; break;
            }
            // Totals above the threshold are capped at 100, and the int cast below truncates the
            // fraction, so 66.7 becomes 66.
            if (100 < value)
            {
                value = 100;
            }
            return (int)value;
        }

        /// <summary>
        /// Returns the current amount toward the next rank, capped at that rank's Value, so callers
        /// can show progress such as 7 of 10.
        /// </summary>
        public int GetAchieveValue(Achieve achieve, ECHARAID eCHARAID = ECHARAID.CH_None)
        {
            int value = 0;
            int acquiredAchievelnt = 0;
            // For character achievements the record must also match the character; for shared ones
            // any record with the id is used.
            AcquiredAchieveRecod acquiredAchieveRecod = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AcquiredAchieveRecods.Find(ac => ac.eACHIEVE == achieve.ID && (!achieve.CHARACTERFLG || ac.ECHARAID == eCHARAID));

            if (acquiredAchieveRecod == null)
            {
                acquiredAchievelnt = 0;
            }
            else
            {
                acquiredAchievelnt = acquiredAchieveRecod.ACHIVE_LEVEL;
            }
            // 取得済みレベルを最大インデックスに制限する
            int maxIndex = achieve.RankValue.Count - 1;
            // Level equals the next rank's index until all ranks are granted, then it is held at
            // the last index. For example, with 3 ranks a level of 3 reads rank 2. This assumes
            // RankValue is not empty.
            int index = Mathf.Min(acquiredAchievelnt, maxIndex);
            // Works on a clone because the cut-scene cases overwrite Value, and the master rank
            // data must keep its threshold.
            AchieveRankValue achieveRankValue = achieve.RankValue[index].Clone();
            switch (achieve.eCONDITION)
            {
                case ECONDITION.PLAY_TIME:
                    // Play time is truncated to a whole number for display.
                    value = (int)this.PlyaTime;
                    break;
                case ECONDITION.QUEST_SUCCESS_SOLO:
                    value = this.TotalSoloQuestSuccess;
                    break;
                case ECONDITION.QUEST_SUCCESS_MULTI:
                    value = this.TotalMultiQuestSuccess;
                    break;
                case ECONDITION.QUEST_SUCCESS_MUGEN:
                    value = this.TotalMugenQuestSuccess;
                    break;
                case ECONDITION.QUEST_FAILURE:
                    value = this.QuestFailure;
                    break;
                case ECONDITION.ENEMY_DEFEAT:
                    value = this.EnemyDefeat;
                    break;
                case ECONDITION.BOSS_SDEFEAT:
                    value = this.BossDefeat;
                    break;
                case ECONDITION.ROOM_STEPS:
                    value = this.RoomSteps;
                    break;
                case ECONDITION.MAGIC_RECORD:
                    value = this.EMAGICRECORD.Count;
                    break;
                case ECONDITION.MAGIC_RECORDS_STAR:
                    // Counts the same twelve magic ids as CheckAchiveData, so both places agree on
                    // the total.
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonAquarius_1);
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonAries_1);
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonBargo_1);
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonCancer_1);
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonCapricorn_1);
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_L_EX_03);
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonLeo_1);
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonSajitarius_1);
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonScorpion_1);
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SummonTaurus_1);
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_ThekeytotheSoufinomiya);
                    value += this.EMAGICRECORD.Count(m => m == MAGIC.EMAGICID.MG_SUMMON_LIBRA);
                    break;
                case ECONDITION.ABILITY_RECODE:
                    value = this.ABILITY_RECORD.Count;
                    break;
                case ECONDITION.AMULET_RECORD:
                    value = this.EAMULETRECORD.Count;
                    break;
                case ECONDITION.ITEM_RECORD:
                    value = this.ITEMRECORD.Count;
                    break;
                case ECONDITION.ENEMY_RECORD:
                    value = this.ENEMYRECORD.Count;
                    break;
                case ECONDITION.MAGIC_CHAIN_RECODE:
                    value = this.MAGIC_CHAIN_NUM;
                    break;
                case ECONDITION.CUT_SCENE:
                    value = achieve.RankValue.Count(cut => SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(cut.ECUTID));
                    // For cut scenes the target is set to the current count, so the cap below
                    // never lowers it.
                    achieveRankValue.Value = value;
                    break;
                case ECONDITION.CUT_SCENE_ALL:
                    value = achieve.RankValue[0].ECUTIDs.Count(cut => SingletonMonoBehaviour<UtilityManager>.Ins.IsCLEARCUT(cut));
                    achieveRankValue.Value = value;
                    break;
                case ECONDITION.QUEST_RECORD:
                    // Uses the clear entry for the next rank's quest, so the amount shown follows
                    // the rank being worked toward.
                    value = GetMatchingClearQuestInfoCount(eCHARAID, achieveRankValue.eDEFFID, achieveRankValue.eQUESTTYPE, achieveRankValue.eQUESTID);
                    break;
                case ECONDITION.MUGEN_FLOOR:
                    int Floor = 0;
                    // Same ABYSS lookup at DF_A_Default difficulty as the MUGEN_FLOOR check in
                    // CheckAchiveData.
                    ClearInfoData infoData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().archiverecord.clearInfoDatas.Find(ci => ci.eQUESTID == EQUESTID.QS_ABYSS && ci.eDEFFID == EDEFFID.DF_A_Default);
                    if (infoData != null)
                    {
                        Floor = infoData.FloorCount;
                    }
                    value = Floor;
                    break;

            }
            // Caps progress at the target. For example, 15 kills against a threshold of 10 returns
            // 10.
            if (value > achieveRankValue.Value)
            {
                value = achieveRankValue.Value;
            }
            return value;
        }

        /// <summary>
        /// クリア情報を更新する
        /// </summary>
        private void ApplyUpdate(ClearInfoData existingClearData, ClearInfoData newData, List<AmuletData> eAMULETIDs)
        {
            // Merges a new clear into an existing entry. Each group of fields is replaced only
            // when the new run beats the stored one, and every replaced amulet list is taken from
            // the currently equipped amulets passed in, not from newData.
            Debug.Log("==> Call ApplyUpdate");
            Debug.Log("Existing Data: " + existingClearData);
            Debug.Log("New Data: " + newData);
            // Every merge counts as one more clear, whether or not any best value improves.
            existingClearData.ClearNum++;
            // A faster run replaces the time, its float form, the lacrima data and the
            // fastest-clear amulet list together, so they keep describing the same run.
            if (newData.ClearTime < existingClearData.ClearTime)
            {
                existingClearData.ClearTime = newData.ClearTime;
                existingClearData.ClearTimeFloat = newData.ClearTimeFloat;
                existingClearData.FastClearLacrimaData = newData.FastClearLacrimaData;
                existingClearData.FastClearAmulets = new List<AMULET.EAMULETID>();
                foreach (AmuletData amuletData in eAMULETIDs)
                {
                    existingClearData.FastClearAmulets.Add(amuletData.eAMULETID);
                }
                Debug.Log("ApplyUpdate ClearTime Updated");
            }
            // A higher ResultPoint replaces the point, its lacrima data and the max-point amulets.
            if (existingClearData.ResultPoint < newData.ResultPoint)
            {
                existingClearData.ResultPoint = newData.ResultPoint;
                existingClearData.MaxPointLacrimaData = newData.MaxPointLacrimaData;
                existingClearData.MaxPointAmulets = new List<AMULET.EAMULETID>();

                foreach (AmuletData amuletData in eAMULETIDs)
                {
                    existingClearData.MaxPointAmulets.Add(amuletData.eAMULETID);
                }
                Debug.Log("ApplyUpdate ResultPoint Updated");
            }
            // For MUGEN runs a deeper floor wins over the point check above. It also overwrites
            // the clear time, even when that time is slower, along with the max-point data.
            if (newData.EQUESTTYPE == EQUESTTYPE.MUGEN && existingClearData.FloorCount < newData.FloorCount)
            {
                existingClearData.FloorCount = newData.FloorCount;
                existingClearData.ClearTime = newData.ClearTime;
                existingClearData.ClearTimeFloat = newData.ClearTimeFloat;
                existingClearData.MaxPointLacrimaData = newData.MaxPointLacrimaData;
                existingClearData.MaxPointAmulets = new List<AMULET.EAMULETID>();

                foreach (AmuletData amuletData in eAMULETIDs)
                {
                    existingClearData.MaxPointAmulets.Add(amuletData.eAMULETID);
                }
                Debug.Log("ApplyUpdate ResultPoint Updated");
            }
            // The highest wave count is kept on its own, regardless of the other comparisons.
            if (existingClearData.WaveCount < newData.WaveCount)
            {
                existingClearData.WaveCount = newData.WaveCount;
                Debug.Log("ApplyUpdate ResultPoint Updated");
            }
        }

        public void UpdateClearData(ClearInfoData newData)
        {
            // The save is read only for the currently equipped amulets, which are stored as the
            // loadout for a new or improved clear.
            SaveData save = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            var _clearInfoDatas = this.clearInfoDatas;
            Debug.Log("==> Call UpdateClearData");
            ClearInfoData existingClearData = null;

            switch (newData.EQUESTTYPE)
            {
                case QUEST.EQUESTTYPE.SOLO:
                    // SOLO clears are stored per character; MULTI and MUGEN clears below share one
                    // entry per quest and difficulty.
                    existingClearData = _clearInfoDatas.Find(ci => ci.eQUESTID == newData.eQUESTID && ci.eDEFFID == newData.eDEFFID && ci.eCHARAID == newData.eCHARAID);
                    break;
                case QUEST.EQUESTTYPE.MULTI:
                    existingClearData = _clearInfoDatas.Find(ci => ci.eQUESTID == newData.eQUESTID && ci.eDEFFID == newData.eDEFFID);
                    break;
                case QUEST.EQUESTTYPE.MUGEN:
                    existingClearData = _clearInfoDatas.Find(ci => ci.eQUESTID == newData.eQUESTID && ci.eDEFFID == newData.eDEFFID);
                    break;
                default:
                    // An unknown quest type only logs an error; with no match found it then falls
                    // through to add newData as a new entry.
                    Debug.LogError("Error newData.EQUESTTYPE" + newData.EQUESTTYPE.ToString());
                    break;
            }

            if (existingClearData == null)
            {
                // A first clear starts at 1 and uses the current amulets for both the max-point
                // and fastest-clear lists, because this run holds both bests.
                newData.ClearNum = 1;
                newData.MaxPointAmulets = new List<AMULET.EAMULETID>();
                newData.FastClearAmulets = new List<AMULET.EAMULETID>();
                foreach (AmuletData amuletData in save.currentAmulet)
                {
                    newData.MaxPointAmulets.Add(amuletData.eAMULETID);
                    newData.FastClearAmulets.Add(amuletData.eAMULETID);
                }
                // The newData instance itself becomes the stored entry and is updated in place on
                // later clears.
                _clearInfoDatas.Add(newData);
                Debug.Log("Data Added: " + newData.ToString());
            }
            else
            {
                // A repeat clear merges into the existing entry, and ApplyUpdate increments its
                // ClearNum.
                ApplyUpdate(existingClearData, newData, save.currentAmulet);
            }
        }
    }
}
