/*
 * Wraps Steamworks achievement calls in a singleton component: logs whether Steam started, unlocks
 * and uploads an achievement, and reads whether one is unlocked. Exceptions from Steam calls are
 * only logged, never passed to the caller.
 */
using UnityEngine;
using Steamworks;
using System;

namespace SteamAchivement
{
    public class SteamAchievementManager : SingletonMonoBehaviour<SteamAchievementManager>
    {
        public void Initialize()
        {
            // SteamManagerが正しく初期化されているかチェック
            if (SteamManager.Initialized)
            {
                Debug.Log($"Steamの初期化成功, AppID : {SteamUtils.GetAppID()}");
                return;
            }
            Debug.Log("Steamの初期化失敗");
        }

        // 実績の付与----------------------------------
        public void SetAchievement(string key)
        {
            //keyが空

            if (key == "")
            {
                // An empty key is ignored without touching Steam.
                return;
            }

            try
            {
                SteamUserStats.RequestCurrentStats();
                SteamUserStats.SetAchievement(key);
                // SetAchievement only changes the local state; StoreStats sends it to the Steam
                // servers.
                SteamUserStats.StoreStats();
            }
            catch (Exception ex)
            {
                Debug.Log("Steamのアチーブメント失敗");
            }
        }

        //実績が付与済みかチェック---------------------------------
        public bool CheckAchievement(string key)
        {
            // Defaults to false, so an empty key or a thrown exception reports the achievement as
            // not unlocked.
            bool state = false;

            //keyが空

            if (key == "")
            {
                return state;
            }
            // 記録されているかを確認
            try
            {
                SteamUserStats.RequestCurrentStats();
                SteamUserStats.GetAchievement(key, out state);
            }
            catch (Exception ex)
            {
                Debug.Log("Steamのアチーブメント確認失敗");
            }

            return state;
        }
    }
}
