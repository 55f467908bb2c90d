// Stand-in for Easy Save 3's ES3 class (the asset is not here): only the members the game calls.
// A save file is a JSON object of keys under Application.persistentDataPath; each value is
// written and read through the ES3Type of its type (see ES3Internal.ES3TypeMgr).
using System.Collections.Generic;
using System.IO;
using ES3Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class ES3
{
    public static void Save<T>(string key, T value)
    {
        Save(key, value, ES3Settings.defaultSettings);
    }

    public static void Save<T>(string key, T value, string filePath)
    {
        Save(key, value, new ES3Settings(filePath));
    }

    private static void Save<T>(string key, T value, ES3Settings settings)
    {
        // Other keys of the file are kept: the file is read, the key replaced, the file rewritten.
        var root = ReadFile(settings) ?? new JObject();
        var writer = new ES3Writer();
        root[key] = writer.Serialize(value, ES3TypeMgr.GetOrCreateES3Type(typeof(T)));
        var fullPath = settings.FullPath;
        var directory = Path.GetDirectoryName(fullPath);
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);
        File.WriteAllText(fullPath, root.ToString(Formatting.Indented));
    }

    public static T Load<T>(string key)
    {
        return Load<T>(key, ES3Settings.defaultSettings);
    }

    public static T Load<T>(string key, string filePath)
    {
        return Load<T>(key, new ES3Settings(filePath));
    }

    private static T Load<T>(string key, ES3Settings settings)
    {
        var root = ReadFile(settings);
        if (root == null)
            throw new FileNotFoundException("File \"" + settings.FullPath + "\" could not be found.");
        if (!root.TryGetValue(key, out var token))
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + settings.FullPath + "\".");
        return new ES3Reader(token).Read<T>(ES3TypeMgr.GetOrCreateES3Type(typeof(T)));
    }

    public static bool KeyExists(string key)
    {
        return KeyExists(key, ES3Settings.defaultSettings);
    }

    public static bool KeyExists(string key, string filePath)
    {
        return KeyExists(key, new ES3Settings(filePath));
    }

    private static bool KeyExists(string key, ES3Settings settings)
    {
        var root = ReadFile(settings);
        return root != null && root.ContainsKey(key);
    }

    public static bool FileExists(string filePath)
    {
        return File.Exists(new ES3Settings(filePath).FullPath);
    }

    public static void DeleteFile(string filePath)
    {
        var fullPath = new ES3Settings(filePath).FullPath;
        if (File.Exists(fullPath))
            File.Delete(fullPath);
    }

    /// <summary>The file's keys, or null when there is no file.</summary>
    private static JObject ReadFile(ES3Settings settings)
    {
        var fullPath = settings.FullPath;
        if (!File.Exists(fullPath))
            return null;
        return JObject.Parse(File.ReadAllText(fullPath));
    }
}
