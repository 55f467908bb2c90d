// Stand-in for Unity's Localization package (the engine is not here): a string table per locale, an asset found in
// AssetRegistry under its table's name and the locale's, as Unity names them ("INPUT_JAPANESE"); the string
// database answers from the selected locale's table.
using System.Collections.Generic;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    public class Locale : ScriptableObject { }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        public string LocalizedValue { get; internal set; }
    }

    public class StringTable : ScriptableObject
    {
        readonly Dictionary<string, StringTableEntry> _entries = new Dictionary<string, StringTableEntry>();
        public StringTableEntry AddEntry(string key, string localized)
        {
            var e = new StringTableEntry { LocalizedValue = localized };
            _entries[key] = e;
            return e;
        }
        public StringTableEntry GetEntry(string key) { return _entries.TryGetValue(key, out var e) ? e : null; }
    }
}

namespace UnityEngine.Localization.Settings
{
    public struct TableEntryResult
    {
        public StringTableEntry Entry { get; internal set; }
    }

    public class LocalizedStringDatabase
    {
        public TableEntryResult GetTableEntry(string tableReference, string tableEntryReference)
        {
            var locale = LocalizationSettings.SelectedLocale;
            var table = locale == null ? null : AssetRegistry.Get<StringTable>(tableReference + "_" + locale.name);
            return new TableEntryResult { Entry = table?.GetEntry(tableEntryReference) };
        }
    }

    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    public static class LocalizationSettings
    {
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
        public static LocalesProvider AvailableLocales { get; } = new LocalesProvider();
        public static Locale SelectedLocale { get; set; }
    }
}
