// Stand-in for Easy Save 3's ES3Settings (the asset is not here): only the members the game calls.
using System.IO;
using UnityEngine;

public class ES3Settings
{
    /// <summary>
    /// The settings of the calls that name no file. Easy Save takes these from the project's
    /// defaults asset, which is not in the repository; the game's calls show that it names
    /// "CALBETEC.es3" (GameManager checks FileExists("CALBETEC.es3") and then KeyExists("SystemData")
    /// in the default file before it sets any path). ES3AutoSaveMgr.settings is this same object.
    /// </summary>
    internal static readonly ES3Settings defaultSettings = new ES3Settings("CALBETEC.es3");

    /// <summary>The file, relative to Application.persistentDataPath unless rooted.</summary>
    public string path;

    internal ES3Settings(string path)
    {
        this.path = path;
    }

    internal string FullPath
    {
        get { return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path); }
    }
}
