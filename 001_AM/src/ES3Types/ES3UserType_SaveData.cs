/*
 * Converts the game's SaveData component to and from Easy Save 3 data, storing one named entry per
 * field. WriteComponent emits every field under a fixed key, using a serializer chosen for that
 * field. ReadComponent walks whatever keys the stored data holds, assigns each recognised one onto
 * the component it is handed, and skips the rest. The key strings in the attribute, the writer and
 * the reader must stay identical. The constructor publishes itself as Instance, and the array type
 * below reads that value when it is built, so this type must be constructed first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;

namespace ES3Types
{
    /// <summary>
    /// Keeps Unity's managed code stripping from removing this class.
    /// </summary>
    [UnityEngine.Scripting.PreserveAttribute]
    [ES3PropertiesAttribute("SLOT", "PlayableCharacters", "charaDatas", "itemDatas", "ELANTANABILITYID", "itemSlot", "Rank", "RankPoint", "JEWEL", "lacrimaDatas", "infomationDatas", "releasFeature", "eQUESTIDs", "AcquiredAmulets", "AmuletSlot", "LostID", "EGUILDADDR", "archiverecord", "AcquiredAchieveRecods", "currentDungeon", "tmpQuestData", "tmpBattleData", "CleraDungeonDatas", "EntryDungeonDatas", "questEntryDatas", "currentAmulet", "eRESUME_TYPE", "optionData", "ScreenData", "tutorials", "uniqueItems", "DungeonFlg", "BattleResumeFlg", "questData", "ClearQuestDatas", "PreDungeonDataSolo", "PreDungeonDataMulti", "CurrentScreen", "m_CancellationTokenSource")]
    public class ES3UserType_SaveData : ES3ComponentType
    {
        /// <summary>
        /// Holds the most recently constructed serializer of this type and stays null until the
        /// constructor has run. ES3UserType_SaveDataArray reads it to find its element serializer.
        /// </summary>
        public static ES3Type Instance;

        /// <summary>
        /// Registers global::SaveData as the handled type, sets priority to 1 and stores itself in
        /// the static Instance.
        /// </summary>
        public ES3UserType_SaveData() : base(typeof(global::SaveData)) { Instance = this; priority = 1; }

        /// <summary>
        /// Writes 38 public fields and then one private field, which covers all 39 names listed in
        /// the attribute. The reader below matches entries by key, not by position, so reordering
        /// these calls does not change what loads.
        /// </summary>
        protected override void WriteComponent(object obj, ES3Writer writer)
        {
            // The cast throws InvalidCastException if the object passed in is not a SaveData.
            var instance = (global::SaveData)obj;
            writer.WriteProperty("SLOT", instance.SLOT, ES3Type_int.Instance);
            // PlayableCharacters and charaDatas share the element type CHAR.CharaData but are
            // stored as two independent entries. GetOrCreateES3Type resolves the list serializer
            // on each write call.
            writer.WriteProperty("PlayableCharacters", instance.PlayableCharacters, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<CHAR.CharaData>), true));
            writer.WriteProperty("charaDatas", instance.charaDatas, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<CHAR.CharaData>), true));
            writer.WriteProperty("itemDatas", instance.itemDatas, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<ItemData>), true));
            // ES3Type_enum is one serializer shared by every enum field here. On read, the
            // concrete enum type comes from the generic argument, for example
            // LANTAN.ELANTANABILITYID.
            writer.WriteProperty("ELANTANABILITYID", instance.ELANTANABILITYID, ES3Type_enum.Instance);
            writer.WriteProperty("itemSlot", instance.itemSlot, ES3Type_int.Instance);
            writer.WriteProperty("Rank", instance.Rank, ES3Type_int.Instance);
            writer.WriteProperty("RankPoint", instance.RankPoint, ES3Type_int.Instance);
            writer.WriteProperty("JEWEL", instance.JEWEL, ES3Type_int.Instance);
            writer.WriteProperty("lacrimaDatas", instance.lacrimaDatas, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<LacrimaData>), true));
            writer.WriteProperty("infomationDatas", instance.infomationDatas, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<INFO.InfomationData>), true));
            writer.WriteProperty("releasFeature", instance.releasFeature, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(global::ReleasFeature), true));
            writer.WriteProperty("eQUESTIDs", instance.eQUESTIDs, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<QUEST.EQUESTID>), true));
            writer.WriteProperty("AcquiredAmulets", instance.AcquiredAmulets, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<AMULET.EAMULETID>), true));
            writer.WriteProperty("AmuletSlot", instance.AmuletSlot, ES3Type_int.Instance);
            writer.WriteProperty("LostID", instance.LostID, ES3Type_enum.Instance);
            writer.WriteProperty("EGUILDADDR", instance.EGUILDADDR, ES3Type_enum.Instance);
            // archiverecord, tmpQuestData and optionData pass the generated user types' static
            // Instance directly instead of looking them up. These three calls therefore depend on
            // those serializers having been constructed.
            writer.WriteProperty("archiverecord", instance.archiverecord, ES3UserType_ArchiveRecordData.Instance);
            writer.WriteProperty("AcquiredAchieveRecods", instance.AcquiredAchieveRecods, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<AcquiredAchieveRecod>), true));
            writer.WriteProperty("currentDungeon", instance.currentDungeon, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(DungeonData), true));
            writer.WriteProperty("tmpQuestData", instance.tmpQuestData, ES3UserType_TempQuestData.Instance);
            writer.WriteProperty("tmpBattleData", instance.tmpBattleData, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(TempBattleData), true));
            writer.WriteProperty("CleraDungeonDatas", instance.CleraDungeonDatas, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<DungeonData>), true));
            writer.WriteProperty("EntryDungeonDatas", instance.EntryDungeonDatas, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<EntryDungeonData>), true));
            writer.WriteProperty("questEntryDatas", instance.questEntryDatas, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<QuestEntryData>), true));
            writer.WriteProperty("currentAmulet", instance.currentAmulet, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<AmuletData>), true));
            writer.WriteProperty("eRESUME_TYPE", instance.eRESUME_TYPE, ES3Type_enum.Instance);
            writer.WriteProperty("optionData", instance.optionData, ES3UserType_OptionData.Instance);
            writer.WriteProperty("ScreenData", instance.ScreenData, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(ScreenSaveData), true));
            writer.WriteProperty("tutorials", instance.tutorials, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<SaveData.TutorialState>), true));
            writer.WriteProperty("uniqueItems", instance.uniqueItems, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<UNIQUE.EUNIQUITEMID>), true));
            writer.WriteProperty("DungeonFlg", instance.DungeonFlg, ES3Type_bool.Instance);
            writer.WriteProperty("BattleResumeFlg", instance.BattleResumeFlg, ES3Type_bool.Instance);
            writer.WriteProperty("questData", instance.questData, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(QUEST.QuestData), true));
            writer.WriteProperty("ClearQuestDatas", instance.ClearQuestDatas, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<ClearQuestData>), true));
            // The solo and multi snapshots are both DungeonData, as is currentDungeon, but each
            // one has its own key, so the three are stored and restored independently.
            writer.WriteProperty("PreDungeonDataSolo", instance.PreDungeonDataSolo, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(DungeonData), true));
            writer.WriteProperty("PreDungeonDataMulti", instance.PreDungeonDataMulti, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(DungeonData), true));
            writer.WriteProperty("CurrentScreen", instance.CurrentScreen, ES3Type_enum.Instance);

            // Reads the non-public field through reflection by its name. The string must match the
            // field's declared name in SaveData and the key in the read switch.
            writer.WritePrivateField("m_CancellationTokenSource", instance);
        }

        /// <summary>
        /// Fills the component it is handed rather than creating one. Any field whose key is absent
        /// from the stored data keeps the value it already had. For example, data holding only SLOT
        /// and Rank changes those two fields and leaves the other 37 untouched.
        /// </summary>
        protected override void ReadComponent<T>(ES3Reader reader, object obj)
        {
            var instance = (global::SaveData)obj;
            // Keys arrive in stored order. Every branch consumes its value, by Read or by Skip,
            // before the next key is fetched, which keeps the reader aligned with the data.
            foreach (string propertyName in reader.Properties)
            {
                switch (propertyName)
                {
                    case "SLOT":
                        // Reads that pass an explicit serializer use the same one the writer used
                        // for that key, so the value decodes in the form it was written.
                        instance.SLOT = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "PlayableCharacters":
                        // Reads without a serializer argument resolve one from the generic type,
                        // matching the GetOrCreateES3Type lookup on the write side.
                        instance.PlayableCharacters = reader.Read<System.Collections.Generic.List<CHAR.CharaData>>();
                        break;
                    case "charaDatas":
                        instance.charaDatas = reader.Read<System.Collections.Generic.List<CHAR.CharaData>>();
                        break;
                    case "itemDatas":
                        instance.itemDatas = reader.Read<System.Collections.Generic.List<ItemData>>();
                        break;
                    case "ELANTANABILITYID":
                        // The shared enum serializer gets its target type from the generic
                        // argument. Changing an enum's type here without changing it in SaveData
                        // breaks the assignment at compile time.
                        instance.ELANTANABILITYID = reader.Read<LANTAN.ELANTANABILITYID>(ES3Type_enum.Instance);
                        break;
                    case "itemSlot":
                        instance.itemSlot = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "Rank":
                        instance.Rank = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "RankPoint":
                        instance.RankPoint = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "JEWEL":
                        instance.JEWEL = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "lacrimaDatas":
                        instance.lacrimaDatas = reader.Read<System.Collections.Generic.List<LacrimaData>>();
                        break;
                    case "infomationDatas":
                        instance.infomationDatas = reader.Read<System.Collections.Generic.List<INFO.InfomationData>>();
                        break;
                    case "releasFeature":
                        instance.releasFeature = reader.Read<ReleasFeature>();
                        break;
                    case "eQUESTIDs":
                        instance.eQUESTIDs = reader.Read<System.Collections.Generic.List<QUEST.EQUESTID>>();
                        break;
                    case "AcquiredAmulets":
                        instance.AcquiredAmulets = reader.Read<System.Collections.Generic.List<AMULET.EAMULETID>>();
                        break;
                    case "AmuletSlot":
                        instance.AmuletSlot = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "LostID":
                        instance.LostID = reader.Read<AMULET.EAMULETID>(ES3Type_enum.Instance);
                        break;
                    case "EGUILDADDR":
                        instance.EGUILDADDR = reader.Read<GUILD.EGUILDID>(ES3Type_enum.Instance);
                        break;
                    case "archiverecord":
                        // Uses ES3UserType_ArchiveRecordData.Instance, the same explicit
                        // serializer as the writer.
                        instance.archiverecord = reader.Read<ACH.ArchiveRecordData>(ES3UserType_ArchiveRecordData.Instance);
                        break;
                    case "AcquiredAchieveRecods":
                        instance.AcquiredAchieveRecods = reader.Read<System.Collections.Generic.List<AcquiredAchieveRecod>>();
                        break;
                    case "currentDungeon":
                        instance.currentDungeon = reader.Read<DungeonData>();
                        break;
                    case "tmpQuestData":
                        // Decodes the nested quest state through ES3UserType_TempQuestData, which
                        // is defined in this document.
                        instance.tmpQuestData = reader.Read<TempQuestData>(ES3UserType_TempQuestData.Instance);
                        break;
                    case "tmpBattleData":
                        instance.tmpBattleData = reader.Read<TempBattleData>();
                        break;
                    case "CleraDungeonDatas":
                        instance.CleraDungeonDatas = reader.Read<System.Collections.Generic.List<DungeonData>>();
                        break;
                    case "EntryDungeonDatas":
                        instance.EntryDungeonDatas = reader.Read<System.Collections.Generic.List<EntryDungeonData>>();
                        break;
                    case "questEntryDatas":
                        instance.questEntryDatas = reader.Read<System.Collections.Generic.List<QuestEntryData>>();
                        break;
                    case "currentAmulet":
                        instance.currentAmulet = reader.Read<System.Collections.Generic.List<AmuletData>>();
                        break;
                    case "eRESUME_TYPE":
                        instance.eRESUME_TYPE = reader.Read<ERESUME_TYPE>(ES3Type_enum.Instance);
                        break;
                    case "optionData":
                        // optionData is decoded through ES3UserType_OptionData.Instance, the same
                        // serializer SystemSaveData uses for its own optionData field.
                        instance.optionData = reader.Read<OptionData>(ES3UserType_OptionData.Instance);
                        break;
                    case "ScreenData":
                        instance.ScreenData = reader.Read<ScreenSaveData>();
                        break;
                    case "tutorials":
                        instance.tutorials = reader.Read<System.Collections.Generic.List<SaveData.TutorialState>>();
                        break;
                    case "uniqueItems":
                        instance.uniqueItems = reader.Read<System.Collections.Generic.List<UNIQUE.EUNIQUITEMID>>();
                        break;
                    case "DungeonFlg":
                        instance.DungeonFlg = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "BattleResumeFlg":
                        instance.BattleResumeFlg = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "questData":
                        instance.questData = reader.Read<QUEST.QuestData>();
                        break;
                    case "ClearQuestDatas":
                        instance.ClearQuestDatas = reader.Read<System.Collections.Generic.List<ClearQuestData>>();
                        break;
                    case "PreDungeonDataSolo":
                        instance.PreDungeonDataSolo = reader.Read<DungeonData>();
                        break;
                    case "PreDungeonDataMulti":
                        instance.PreDungeonDataMulti = reader.Read<DungeonData>();
                        break;
                    case "CurrentScreen":
                        instance.CurrentScreen = reader.Read<COMDATA.ESCREEN>(ES3Type_enum.Instance);
                        break;
                    case "m_CancellationTokenSource":
                        // SetPrivateField assigns the private field by reflection and returns the
                        // target object. The result is stored back into instance so later cases
                        // write to that returned object.
                        instance = (global::SaveData)reader.SetPrivateField("m_CancellationTokenSource", reader.Read<System.Threading.CancellationTokenSource>(), instance);
                        break;
                    default:
                        // Unknown keys, such as one that SaveData no longer has a case for, are
                        // skipped so the remaining keys still load.
                        reader.Skip();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Serializes SaveData[] by delegating each element to the component serializer above.
    /// </summary>
    public class ES3UserType_SaveDataArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// Takes ES3UserType_SaveData.Instance as it is when this constructor runs. The element
        /// serializer must already exist at that point, or this array type is built with a null
        /// element type.
        /// </summary>
        public ES3UserType_SaveDataArray() : base(typeof(global::SaveData[]), ES3UserType_SaveData.Instance) { Instance = this; }
    }
}
