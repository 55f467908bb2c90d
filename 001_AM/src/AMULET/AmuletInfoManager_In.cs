using UnityEngine.Events;

namespace AMULET
{
    /// <summary>
    /// Input of the amulet info screen: what to do once it has closed.
    /// </summary>
    public class AmuletInfoManager_In
    {
        /// <summary>
        /// Created with the object so listeners can be added without a null check.
        /// </summary>
        public UnityEvent EndEvent = new UnityEvent();
    }
}
