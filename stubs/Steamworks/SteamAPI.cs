// Stand-in for Steamworks.NET's Steamworks.SteamAPI (the library is not here): there is no Steam client here, so
// Init fails, as it does when Steam is not running.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init()
        {
            return false;
        }
    }
}
