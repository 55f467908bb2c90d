using System.Collections.Generic;
using UnityEngine;

namespace TBOARD
{
    /// <summary>
    /// What one hint board shows: its title and text, the face of the character giving the hint
    /// (null for none), and the input prompts the hint refers to.
    /// </summary>
    public class TipsBoardManager_In
    {
        public string Title;
        public string Desc;
        public Sprite face;
        /// <summary>
        /// Created with the object so prompts can be added without a null check.
        /// </summary>
        public List<SYS.TipsRef> tipsRefs = new List<SYS.TipsRef>();
    }
}
