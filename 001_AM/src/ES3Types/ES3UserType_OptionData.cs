/*
 * Saves and loads the global OptionData through ES3, one key per field. WriteObject pairs each of
 * the twenty fields with ES3's shared float, bool, int or enum serializer. The two ReadObject
 * overloads read the fields back by name: the parameterless one builds a new OptionData and hands
 * it to the one that fills an existing object. The array type takes the element serializer from
 * the static Instance, so the element type must be constructed first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;

namespace ES3Types
{
    /// <summary>
    /// Option settings, nested in SaveData and SystemSaveData under the "optionData" key. The keys
    /// listed here must match the WriteProperty strings and the case labels.
    /// </summary>
    [UnityEngine.Scripting.PreserveAttribute]
    [ES3PropertiesAttribute("SoundVolume", "BgmVolume", "SeVolume", "Graphic_Cinematic", "Graphic_BG_Scroll", "eLANGUAGE", "TapVibration", "BattleVibration", "BattleFukidasiFlg", "Casual", "Tips", "graphic_cinematic", "graphic_classic", "audioVolume", "vibration", "BattleCamera", "illust", "autoCharaSelect", "fps", "vsync")]
    public class ES3UserType_OptionData : ES3ObjectType
    {
        /// <summary>
        /// Holds the instance built most recently; ES3UserType_OptionDataArray reads it as its
        /// element serializer.
        /// </summary>
        public static ES3Type Instance;

        /// <summary>
        /// global:: selects the OptionData in the root namespace rather than any same-named type
        /// inside ES3Types; priority is set to 1.
        /// </summary>
        public ES3UserType_OptionData() : base(typeof(global::OptionData)) { Instance = this; priority = 1; }

        /// <summary>
        /// Every field is a scalar, so each write uses a shared serializer instance and needs no
        /// type lookup.
        /// </summary>
        protected override void WriteObject(object obj, ES3Writer writer)
        {
            var instance = (global::OptionData)obj;
            writer.WriteProperty("SoundVolume", instance.SoundVolume, ES3Type_float.Instance);
            writer.WriteProperty("BgmVolume", instance.BgmVolume, ES3Type_float.Instance);
            writer.WriteProperty("SeVolume", instance.SeVolume, ES3Type_float.Instance);
            writer.WriteProperty("Graphic_Cinematic", instance.Graphic_Cinematic, ES3Type_bool.Instance);
            writer.WriteProperty("Graphic_BG_Scroll", instance.Graphic_BG_Scroll, ES3Type_bool.Instance);
            // The enum fields eLANGUAGE and illust use ES3Type_enum on both write and read; the
            // read names the concrete enum, LAGUAGE.ELANGUAGE or OptionData.IllustType, as its
            // generic argument.
            writer.WriteProperty("eLANGUAGE", instance.eLANGUAGE, ES3Type_enum.Instance);
            writer.WriteProperty("TapVibration", instance.TapVibration, ES3Type_bool.Instance);
            writer.WriteProperty("BattleVibration", instance.BattleVibration, ES3Type_bool.Instance);
            writer.WriteProperty("BattleFukidasiFlg", instance.BattleFukidasiFlg, ES3Type_bool.Instance);
            writer.WriteProperty("Casual", instance.Casual, ES3Type_bool.Instance);
            writer.WriteProperty("Tips", instance.Tips, ES3Type_bool.Instance);
            // graphic_cinematic is a separate key from Graphic_Cinematic above; the switch
            // compares strings case-sensitively, so the two never collide.
            writer.WriteProperty("graphic_cinematic", instance.graphic_cinematic, ES3Type_bool.Instance);
            writer.WriteProperty("graphic_classic", instance.graphic_classic, ES3Type_bool.Instance);
            // audioVolume is a float kept apart from the three volume floats above, and each is
            // written as stored.
            writer.WriteProperty("audioVolume", instance.audioVolume, ES3Type_float.Instance);
            writer.WriteProperty("vibration", instance.vibration, ES3Type_bool.Instance);
            writer.WriteProperty("BattleCamera", instance.BattleCamera, ES3Type_bool.Instance);
            writer.WriteProperty("illust", instance.illust, ES3Type_enum.Instance);
            writer.WriteProperty("autoCharaSelect", instance.autoCharaSelect, ES3Type_bool.Instance);
            // fps is the only int field and round-trips through ES3Type_int.
            writer.WriteProperty("fps", instance.fps, ES3Type_int.Instance);
            writer.WriteProperty("vsync", instance.vsync, ES3Type_bool.Instance);
        }

        /// <summary>
        /// Matches each stored key by exact name and assigns it; a key seen twice keeps its later
        /// value. Example: a file holding only fps 30 and vsync true changes those two fields and
        /// leaves the other eighteen as they were.
        /// </summary>
        protected override void ReadObject<T>(ES3Reader reader, object obj)
        {
            var instance = (global::OptionData)obj;
            // Keys arrive in file order; since each is matched by name, the write order above puts
            // no constraint on reading.
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "SoundVolume":
                        instance.SoundVolume = reader.Read<System.Single>(ES3Type_float.Instance);
                        break;
                    case "BgmVolume":
                        instance.BgmVolume = reader.Read<System.Single>(ES3Type_float.Instance);
                        break;
                    case "SeVolume":
                        instance.SeVolume = reader.Read<System.Single>(ES3Type_float.Instance);
                        break;
                    case "Graphic_Cinematic":
                        instance.Graphic_Cinematic = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "Graphic_BG_Scroll":
                        instance.Graphic_BG_Scroll = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "eLANGUAGE":
                        instance.eLANGUAGE = reader.Read<LAGUAGE.ELANGUAGE>(ES3Type_enum.Instance);
                        break;
                    case "TapVibration":
                        instance.TapVibration = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "BattleVibration":
                        instance.BattleVibration = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "BattleFukidasiFlg":
                        instance.BattleFukidasiFlg = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "Casual":
                        instance.Casual = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "Tips":
                        instance.Tips = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "graphic_cinematic":
                        instance.graphic_cinematic = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "graphic_classic":
                        instance.graphic_classic = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "audioVolume":
                        instance.audioVolume = reader.Read<System.Single>(ES3Type_float.Instance);
                        break;
                    case "vibration":
                        instance.vibration = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "BattleCamera":
                        instance.BattleCamera = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "illust":
                        instance.illust = reader.Read<OptionData.IllustType>(ES3Type_enum.Instance);
                        break;
                    case "autoCharaSelect":
                        instance.autoCharaSelect = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    case "fps":
                        instance.fps = reader.Read<System.Int32>(ES3Type_int.Instance);
                        break;
                    case "vsync":
                        instance.vsync = reader.Read<System.Boolean>(ES3Type_bool.Instance);
                        break;
                    // Unknown keys are skipped. Known keys absent from the file keep their values.
                    default:
                        reader.Skip();
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a fresh OptionData and fills it. Keys absent from the file keep the field
        /// initializers' values.
        /// </summary>
        protected override object ReadObject<T>(ES3Reader reader)
        {
            var instance = new global::OptionData();
            // Reuses the filling overload, so only one switch needs to know the keys.
            ReadObject<T>(reader, instance);
            return instance;
        }
    }

    /// <summary>
    /// Registers OptionData[] for ES3, paired with the element serializer.
    /// </summary>
    public class ES3UserType_OptionDataArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// Takes ES3UserType_OptionData.Instance at construction; it is null if that type has not
        /// been built yet.
        /// </summary>
        public ES3UserType_OptionDataArray() : base(typeof(global::OptionData[]), ES3UserType_OptionData.Instance) { Instance = this; }
    }
}
