/*
 * Holds vibration presets edited as an array and, on enable, indexes them by name into a
 * dictionary that GetSetting reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Common
{
	[CreateAssetMenu(menuName = "ScriptableObject/Data/VibrationSetting")]
	public class VibrationSetting : ScriptableObject
	{

		[SerializeField] SettingsMetaData[] _settingMetaData;

		Dictionary<string, Settings> _settingDataTbl = new Dictionary<string, Settings>();

		public IReadOnlyDictionary<string, Settings> settings => _settingDataTbl;

		protected void OnEnable()
		{
			// Duplicate preset names make ToDictionary throw, so each name must be unique.
			_settingDataTbl = _settingMetaData.ToDictionary(x => x.settings.name, x => x.settings);
		}

		public Settings GetSetting(string name)
		{
			DebugLog.Log("[VibrationSetting] key: " + name, DebugLog.LogColors.magenta);
			_settingDataTbl.TryGetValue(name, out var setting);
			// An unknown key yields a default preset with power 0 and duration 0, which starts and
			// immediately ends a silent vibration.
			return setting ?? new Settings();
		}

		[System.Serializable]
		public class Settings
		{
			public string name = "";

			[Range(0.0f, 1.0f)]
			public float power;

			[Min(0)]
			public float duration;
		}

		[System.Serializable]
		class SettingsMetaData
		{
			public Settings settings;

			[Space(10), Multiline]
			public string description = "";
		}
	}
}
