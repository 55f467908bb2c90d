// Stand-in for Steamworks.NET's Steamworks.SteamUtils (the library is not here): with no Steam client there is no
// app id (0, Steam's invalid id) and no Steam Deck.
namespace Steamworks
{
    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(0);
        }

        public static bool IsSteamRunningOnSteamDeck()
        {
            return false;
        }
    }
}
