using UnityEngine.Events;

namespace TUT
{
    /// <summary>
    /// Input of the help screen: the page to open on (TR_NONE opens the first page), whether the
    /// player may leave that page, and what to do once the screen has closed.
    /// </summary>
    public class TutorialManager_in
    {
        public TUTORIALID STARTID = TUTORIALID.TR_NONE;
        /// <summary>
        /// true shows the STARTID page alone, without paging to the others.
        /// </summary>
        public bool NOT_SELECT;
        public UnityEvent EndEvent = new UnityEvent();
    }
}
