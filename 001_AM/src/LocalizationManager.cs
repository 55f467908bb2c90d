using System;
using System.Collections.Generic;
using CALBETEC;
using COMDATA;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

/// <summary>
/// The game language: which locale the string tables answer in, the main font, and the language
/// kept in the system save data.
/// </summary>
public class LocalizationManager : SingletonMonoBehaviour<LocalizationManager>
{
    [Serializable]
    private class LangLocale
    {
        public ELANG lang;
        public Locale locale;
    }

    [SerializeField] private ELANG _defaultLang = ELANG.JAPANESE;
    [SerializeField] private List<LangLocale> _locales = new List<LangLocale>();

    public ELANG CurrentLang { get; private set; }

    /// <summary>
    /// True once a language has been applied (locale and font).
    /// </summary>
    public bool Initialized { get; private set; }

    private void Awake()
    {
        CurrentLang = _defaultLang;
    }

    /// <summary>
    /// Applies the language saved last time at the start, before the title writes its texts: the
    /// system data is loaded here when nothing has loaded it yet, as the title does.
    /// </summary>
    private async void Start()
    {
        if (SingletonMonoBehaviour<SystemSaveDataManager>.Ins.systemData == null)
        {
            SingletonMonoBehaviour<SystemSaveDataManager>.Ins.LoadSystemData();
        }
        var saved = SingletonMonoBehaviour<SystemSaveDataManager>.Ins.systemData.LangSetting;
        await ChangeCurrentLang(Enum.TryParse(saved, out ELANG lang) ? lang : CurrentLang);
    }

    /// <summary>
    /// Switches the language now: locale of the string tables and main font.
    /// </summary>
    public async UniTask ChangeCurrentLang(ELANG lang)
    {
        SetOnlyCurrentLang(lang);
        var entry = _locales.Find(x => x.lang == lang);
        if (entry != null)
        {
            LocalizationSettings.SelectedLocale = entry.locale;
        }
        await SingletonMonoBehaviour<FontManager>.Ins.LoadFont(lang);
        Initialized = true;
    }

    /// <summary>
    /// Records the language as current and in the system data, without reloading the locale or
    /// the font; the texts follow at the next change or start.
    /// </summary>
    public void SetOnlyCurrentLang(ELANG lang)
    {
        CurrentLang = lang;
        SingletonMonoBehaviour<SystemSaveDataManager>.Ins.systemData.LangSetting = lang.ToString();
    }

    /// <summary>
    /// The text of key in the string table named by catalog, in the current locale; empty when
    /// the table or the key is missing.
    /// </summary>
    public string GetLocalization(LocalizationKeyCatalog catalog, string key)
    {
        var entry = LocalizationSettings.StringDatabase.GetTableEntry(catalog.ToString(), key).Entry;
        return entry == null ? "" : entry.LocalizedValue;
    }
}
