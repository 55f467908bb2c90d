// Stand-in for Steamworks.NET's Steamworks.AppId_t (the library is not here): an app's id.
namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }
}
