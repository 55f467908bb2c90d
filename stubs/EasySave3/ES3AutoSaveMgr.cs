// Stand-in for Easy Save 3's ES3AutoSaveMgr component (the asset is not here): only the members the
// game calls. Its settings are the default settings, so the path the game sets on them names the
// file of ES3.Save/Load/KeyExists calls that name no file.
using UnityEngine;

public class ES3AutoSaveMgr : MonoBehaviour
{
    public ES3Settings settings = ES3Settings.defaultSettings;
}
