/*
 * Holds a UnityEvent that callers can subscribe to for an end notification.
 */
namespace LIB
{
    /// <summary>
    /// イベントで呼ぶ時用
    /// </summary>
    public class LibraryManager_in
    {
        public UnityEngine.Events.UnityEvent EndEvent = new UnityEngine.Events.UnityEvent();
    }
}
