// Stand-in for Steamworks.NET's Steamworks.SteamUserStats (the library is not here): achievements kept in memory;
// with no Steam servers, the stats in memory are always the current ones and storing sends nothing.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, bool> s_Achievements = new Dictionary<string, bool>();

        public static bool RequestCurrentStats()
        {
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            s_Achievements[pchName] = true;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            s_Achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool StoreStats()
        {
            return true;
        }
    }
}
