/*
 * Converts TempQuestData, the quest-in-progress state that SaveData stores under the key
 * tmpQuestData, to and from Easy Save 3 keyed entries. WriteObject emits all 15 fields in a fixed
 * order. ReadObject matches stored keys by name, assigns recognised ones and skips the rest. The
 * two ReadObject overloads differ only in where the target comes from: the caller's instance, or a
 * new one built with the parameterless constructor. The static Instance set in the constructor is
 * what ES3UserType_SaveData and the array type below use to reach this serializer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;

namespace ES3Types
{
    /// <summary>
    /// Keeps this class from being removed by Unity's managed code stripping. The attribute lists
    /// the same 15 keys that the writer and reader use.
    /// </summary>
    [UnityEngine.Scripting.PreserveAttribute]
    [ES3PropertiesAttribute("RandomSeed", "RandomCount", "Difficulty", "eDEFFID", "ClearTime", "ResultPoint", "PlayStartTime", "NewAbiliids", "LoopNum", "MUGEN_CHARA_LISTs", "FLOOR_TYPE", "CHANGE_MAPID", "AlreadyDrawnLostAmulets", "EquipmentLostAmulet", "TEMP_CLEAR_CUTIDs")]
    public class ES3UserType_TempQuestData : ES3ObjectType
    {
        /// <summary>
        /// Stays null until the constructor runs. ES3UserType_SaveData passes it directly when
        /// writing and reading tmpQuestData.
        /// </summary>
        public static ES3Type Instance;

        /// <summary>
        /// Registers global::TempQuestData as the handled type with priority 1 and publishes this
        /// serializer as Instance.
        /// </summary>
        public ES3UserType_TempQuestData() : base(typeof(global::TempQuestData)) { Instance = this; priority = 1; }

        /// <summary>
        /// Writes every field under a key that must match the corresponding case in ReadObject.
        /// Renaming one side only makes that value fall into the default branch on load.
        /// </summary>
        protected override void WriteObject(object obj, ES3Writer writer)
        {
            var instance = (global::TempQuestData)obj;
            // RandomSeed and RandomCount are stored as two independent ints. Neither is derived
            // from the other during the save.
            writer.WriteProperty("RandomSeed", instance.RandomSeed, ES3Type_int.Instance);
            writer.WriteProperty("RandomCount", instance.RandomCount, ES3Type_int.Instance);
            // Difficulty, eDEFFID, FLOOR_TYPE and CHANGE_MAPID resolve their serializers through
            // GetOrCreateES3Type. Their reads likewise omit a serializer and let the generic type
            // decide.
            writer.WriteProperty("Difficulty", instance.Difficulty, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(DIFF.Difficulty), true));
            writer.WriteProperty("eDEFFID", instance.eDEFFID, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(DIFF.EDEFFID), true));
            // ClearTime is written with the DateTime serializer and PlayStartTime with the float
            // serializer, so the two time-related values are stored in different forms and must be
            // read back with the matching types.
            writer.WriteProperty("ClearTime", instance.ClearTime, ES3Type_DateTime.Instance);
            writer.WriteProperty("ResultPoint", instance.ResultPoint, ES3Type_int.Instance);
            writer.WriteProperty("PlayStartTime", instance.PlayStartTime, ES3Type_float.Instance);
            writer.WriteProperty("NewAbiliids", instance.NewAbiliids, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<ABILITY.EABILITID>), true));
            writer.WriteProperty("LoopNum", instance.LoopNum, ES3Type_int.Instance);
            writer.WriteProperty("MUGEN_CHARA_LISTs", instance.MUGEN_CHARA_LISTs, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<CHAR.ECHARAID>), true));
            writer.WriteProperty("FLOOR_TYPE", instance.FLOOR_TYPE, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(DS.E_DUNGEON_FLOOR_TYPE), true));
            writer.WriteProperty("CHANGE_MAPID", instance.CHANGE_MAPID, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(MAPDATA.MAPID), true));
            // AlreadyDrawnLostAmulets is a list of AMULET.EAMULETID, resolved through the list
            // lookup. The single EquipmentLostAmulet value of that enum uses the shared enum
            // serializer instead.
            writer.WriteProperty("AlreadyDrawnLostAmulets", instance.AlreadyDrawnLostAmulets, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<AMULET.EAMULETID>), true));
            writer.WriteProperty("EquipmentLostAmulet", instance.EquipmentLostAmulet, ES3Type_enum.Instance);
            writer.WriteProperty("TEMP_CLEAR_CUTIDs", instance.TEMP_CLEAR_CUTIDs, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<CUT.ECUTID>), true));
        }

        /// <summary>
        /// Fills the object handed in. Keys missing from the data leave the matching fields
        /// unchanged. For example, data containing only LoopNum sets that field and keeps the other
        /// 14 as they were.
        /// </summary>
        protected override void ReadObject<T>(ES3Reader reader, object obj)
        {
            var instance = (global::TempQuestData)obj;
            // Each branch consumes its entry's value before the next key is fetched, so the order
            // of keys in the data does not matter.
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "RandomSeed":
                        instance.RandomSeed = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "RandomCount":
                        instance.RandomCount = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "Difficulty":
                        instance.Difficulty = reader.Read<DIFF.Difficulty>();
                        break;
                    case "eDEFFID":
                        // The read type must be the same DIFF.EDEFFID used on the write side, or
                        // the lookup resolves a different serializer.
                        instance.eDEFFID = reader.Read<DIFF.EDEFFID>();
                        break;
                    case "ClearTime":
                        instance.ClearTime = reader.Read<System.DateTime>(ES3Type_DateTime.Instance);
                        break;
                    case "ResultPoint":
                        instance.ResultPoint = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "PlayStartTime":
                        // System.Single matches the ES3Type_float serializer used when writing
                        // PlayStartTime.
                        instance.PlayStartTime = reader.Read<System.Single>(ES3Type_float.Instance);
                        break;
                    case "NewAbiliids":
                        instance.NewAbiliids = reader.Read<System.Collections.Generic.List<ABILITY.EABILITID>>();
                        break;
                    case "LoopNum":
                        instance.LoopNum = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "MUGEN_CHARA_LISTs":
                        instance.MUGEN_CHARA_LISTs = reader.Read<System.Collections.Generic.List<CHAR.ECHARAID>>();
                        break;
                    case "FLOOR_TYPE":
                        instance.FLOOR_TYPE = reader.Read<DS.E_DUNGEON_FLOOR_TYPE>();
                        break;
                    case "CHANGE_MAPID":
                        instance.CHANGE_MAPID = reader.Read<MAPDATA.MAPID>();
                        break;
                    case "AlreadyDrawnLostAmulets":
                        instance.AlreadyDrawnLostAmulets = reader.Read<System.Collections.Generic.List<AMULET.EAMULETID>>();
                        break;
                    case "EquipmentLostAmulet":
                        // The shared enum serializer decodes into AMULET.EAMULETID because of the
                        // generic argument, matching how SaveData reads its LostID.
                        instance.EquipmentLostAmulet = reader.Read<AMULET.EAMULETID>(ES3Type_enum.Instance);
                        break;
                    case "TEMP_CLEAR_CUTIDs":
                        instance.TEMP_CLEAR_CUTIDs = reader.Read<System.Collections.Generic.List<CUT.ECUTID>>();
                        break;
                    default:
                        // Skips keys this reader does not handle, which lets the remaining entries
                        // load.
                        reader.Skip();
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a new TempQuestData and fills it through the two-argument overload, so fields
        /// without stored keys keep their constructor values.
        /// </summary>
        protected override object ReadObject<T>(ES3Reader reader)
        {
            var instance = new global::TempQuestData();
            ReadObject<T>(reader, instance);
            return instance;
        }
    }

    public class ES3UserType_TempQuestDataArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// Captures ES3UserType_TempQuestData.Instance at construction, so the element serializer
        /// must be built first or the array type receives null.
        /// </summary>
        public ES3UserType_TempQuestDataArray() : base(typeof(global::TempQuestData[]), ES3UserType_TempQuestData.Instance) { Instance = this; }
    }
}
