using UnityEngine.Events;

namespace CHARAINFO
{
    /// <summary>
    /// Input of the character info screen: what to do once it has closed.
    /// </summary>
    public class CharaInfoManager_in
    {
        /// <summary>
        /// Created with the object so listeners can be added without a null check.
        /// </summary>
        public UnityEvent EndEvent = new UnityEvent();
    }
}
