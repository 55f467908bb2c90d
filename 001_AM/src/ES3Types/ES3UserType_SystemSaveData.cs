/*
 * Converts CALBETEC.SystemSaveData, which holds options, a language string, the last saved slot, a
 * story-cleared flag and a list of save entries, to and from Easy Save 3 keyed entries. Writing
 * emits all five fields. Reading either fills an instance passed in, or builds one with the
 * parameterless constructor and fills that, skipping unrecognised keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;

namespace ES3Types
{
    [UnityEngine.Scripting.PreserveAttribute]
    [ES3PropertiesAttribute("optionData", "LangSetting", "lastSavedSlot", "isStoryCleared", "SaveDataIndex")]
    public class ES3UserType_SystemSaveData : ES3ObjectType
    {
        public static ES3Type Instance;

        /// <summary>
        /// Registered as a plain object type rather than a component, so the single-argument
        /// ReadObject below can create instances itself.
        /// </summary>
        public ES3UserType_SystemSaveData() : base(typeof(CALBETEC.SystemSaveData)) { Instance = this; priority = 1; }

        protected override void WriteObject(object obj, ES3Writer writer)
        {
            var instance = (CALBETEC.SystemSaveData)obj;
            // Relies on ES3UserType_OptionData.Instance having been constructed before this write.
            writer.WriteProperty("optionData", instance.optionData, ES3UserType_OptionData.Instance);
            writer.WriteProperty("LangSetting", instance.LangSetting, ES3Type_string.Instance);
            writer.WriteProperty("lastSavedSlot", instance.lastSavedSlot, ES3Type_int.Instance);
            writer.WriteProperty("isStoryCleared", instance.isStoryCleared, ES3Type_bool.Instance);
            writer.WriteProperty("SaveDataIndex", instance.SaveDataIndex, ES3Internal.ES3TypeMgr.GetOrCreateES3Type(typeof(List<CALBETEC.SaveList>), true));
        }

        /// <summary>
        /// Fills an existing object, so any field without a key in the data keeps its current
        /// value.
        /// </summary>
        protected override void ReadObject<T>(ES3Reader reader, object obj)
        {
            var instance = (CALBETEC.SystemSaveData)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "optionData":
                        instance.optionData = reader.Read<OptionData>(ES3UserType_OptionData.Instance);
                        break;
                    case "LangSetting":
                        instance.LangSetting = reader.Read<System.String>(ES3Type_string.Instance);
                        break;
                    case "lastSavedSlot":
                        instance.lastSavedSlot = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "isStoryCleared":
                        instance.isStoryCleared = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "SaveDataIndex":
                        // The list serializer is resolved from the generic type, matching the
                        // GetOrCreateES3Type lookup used when writing.
                        instance.SaveDataIndex = reader.Read<System.Collections.Generic.List<CALBETEC.SaveList>>();
                        break;
                    default:
                        // Skipping consumes the unknown entry's value so the next key reads from
                        // the right position.
                        reader.Skip();
                        break;
                }
            }
        }

        /// <summary>
        /// Creates a fresh SystemSaveData and delegates to the overload above. Any field absent
        /// from the stored data keeps the value the constructor gives it.
        /// </summary>
        protected override object ReadObject<T>(ES3Reader reader)
        {
            var instance = new CALBETEC.SystemSaveData();
            ReadObject<T>(reader, instance);
            return instance;
        }
    }

    public class ES3UserType_SystemSaveDataArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// Reads ES3UserType_SystemSaveData.Instance at construction time, so the element
        /// serializer must be built before this array type.
        /// </summary>
        public ES3UserType_SystemSaveDataArray() : base(typeof(CALBETEC.SystemSaveData[]), ES3UserType_SystemSaveData.Instance) { Instance = this; }
    }
}
