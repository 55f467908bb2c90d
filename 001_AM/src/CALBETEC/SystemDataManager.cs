/*
 * Keeps the game's system save data and fills it either from a load done by GameManager or, when
 * that load returns null, from serialized default data. On the default path the option values are
 * reset from the option asset, audio volumes are applied, and GameManager is asked to save
 * straight away. The async and synchronous loads differ only in which GameManager load method they
 * use. SystemSaveData is the saved payload, holding options, a story-clear flag, a language
 * setting, the last saved slot and per-slot summaries, and its deserialization hook makes sure
 * optionData exists.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Common.SaveDataManagement;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CALBETEC
{
    /// <summary>
    /// システムデータを管理するsingleton
    /// </summary>
    public class SystemSaveDataManager : SingletonMonoBehaviour<SystemSaveDataManager>
    {
        // システムデータのファイル名
        private const string SaveDataFileName = "SystemData";

        // 初期データ
        [SerializeField] private SystemSaveData _defaultSystemData;
        /// <summary>
        /// Supplies both the default option values and the resolution and language lists shown to
        /// the player.
        /// </summary>
        [SerializeField] private OptionDataObject _defaultOptionData;

        /// <summary>
        /// システムセーブーデータ
        /// </summary>
        public SystemSaveData systemData { get; private set; }

        /// <summary>
        /// Before either load method has run, systemData is null and reading this throws a
        /// NullReferenceException.
        /// </summary>
        public OptionData optionData => systemData.optionData;

        public IReadOnlyList<Vector2Int> targetResolutions => _defaultOptionData.targetResolutions;

        public IReadOnlyList<COMDATA.ELANG> eLANGs => _defaultOptionData.eLANGs;

        /// <summary>
        /// システムデータをロード
        /// </summary>
        public async UniTask LoadSystemData_switch()
        {
            Debug.Log($"==> Call LoadSystemData 01");
            var systemData = await SingletonMonoBehaviour<GameManager>.Ins.SystemDataLoad_switch();
            // The loaded value is stored even when it is null, and the branch below then replaces
            // it.
            this.systemData = systemData;

            Debug.Log($"==> Call LoadSystemData 02");
            //ロード出来なかった場合は初期データを使用
            if (systemData == null)
            {
                Debug.Log($"==> Call LoadSystemData 03");
                // The serialized default object itself becomes the live data, so later option
                // changes are written into that same object.
                this.systemData = _defaultSystemData;
                
                Debug.Log($"==> Call LoadSystemData 04");
                // Must follow the assignment above, because it writes into systemData.optionData.
                RestoreDefaultOptionSetting();
                
                Debug.Log($"==> Call LoadSystemData 05");
                SingletonMonoBehaviour<GameManager>.Ins.SystemDataSave();
                Debug.Log($"==> Call LoadSystemData 06");
            }
        }
        /// <summary>
        /// Synchronous counterpart of LoadSystemData_switch, following the same steps with a
        /// blocking load.
        /// </summary>
        public void LoadSystemData()
        {
            Debug.Log($"==> Call LoadSystemData 01");
            var systemData = SingletonMonoBehaviour<GameManager>.Ins.SystemDataLoad();
            this.systemData = systemData;

            Debug.Log($"==> Call LoadSystemData 02");
            //ロード出来なかった場合は初期データを使用
            if (systemData == null)
            {
                Debug.Log($"==> Call LoadSystemData 03");
                this.systemData = _defaultSystemData;
                
                Debug.Log($"==> Call LoadSystemData 04");
                RestoreDefaultOptionSetting();
                
                Debug.Log($"==> Call LoadSystemData 05");
                SingletonMonoBehaviour<GameManager>.Ins.SystemDataSave();
                Debug.Log($"==> Call LoadSystemData 06");
            }
        }

        /// <summary>
        /// システムデータを保存
        /// </summary>
        public void SaveSystemData()
        {
            SingletonMonoBehaviour<GameManager>.Ins.SystemDataSave();
        }

        /// <summary>
        /// オプションデータの初期化
        /// </summary>
        public void RestoreDefaultOptionSetting()
        {
            DebugLog.Log($"Restore Default!!");
            var type = typeof(OptionData);
            // Only public instance fields are reset, so properties and non-public fields keep
            // their current values.
            var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (var field in fields)
            {
                // Field values are assigned as they are, so reference-type fields end up shared
                // between the live options and the asset.
                type.GetField(field.Name)
                    .SetValue(systemData.optionData, field.GetValue(_defaultOptionData.optionSaveData));
            }

            // Volumes are pushed to the audio manager only after all fields have been copied, so
            // the restored values are the ones heard.
            SingletonMonoBehaviour<AudioManager>.Ins.SetBGMVolume(SystemSaveDataManager.Ins.optionData.BgmVolume);
            SingletonMonoBehaviour<AudioManager>.Ins.SetSEVolume(SystemSaveDataManager.Ins.optionData.SeVolume);
        }

        /// <summary>
        /// 言語の値がデフォルトと異なっているか
        /// </summary>
        public bool IsLangValueDefaultChange()
        {
            // Compares only the language field; every other option is ignored here.
            return systemData.optionData.eLANGUAGE != _defaultOptionData.optionSaveData.eLANGUAGE;
        }
    }

    /// <summary>
    /// システムセーブーデータ
    /// </summary>
    [Serializable]
    public class SystemSaveData : ISaveData
    {
        /// <summary>
        /// May arrive null from a save file; OnAfterDeserialize fills it in.
        /// </summary>
        public OptionData optionData;

        /// <summary>
        /// ストーリーがクリア済みか
        /// </summary>
        public bool isStoryCleared;

        public string LangSetting = "";
        public int lastSavedSlot = -1;
        public List<SaveList> SaveDataIndex = new List<SaveList>();

        /// <summary>
        /// ロードされた直後に呼ばれるメソッド
        /// </summary>
        public void OnAfterDeserialize()
        {
            // OptionDataの初期化
            if (optionData == null)
            {
                // Keeps later reads such as SystemSaveDataManager.optionData and the field copy in
                // RestoreDefaultOptionSetting from hitting null after an old or partial save
                // loads.
                optionData = new OptionData();
            }
        }

        /// <summary>
        /// セーブされる直前に呼ばれるメソッド
        /// </summary>
        public void OnBeforeSerialize()
        {
        }
    }

    [Serializable]
    public class SaveList
    {
        public int Slot;
        public float PlyaTime;
        public int Rank;
        public List<CHAR.ECHARAID> eCHARAIDs;
    }
}
