using System.Collections.Generic;
using UnityEngine;

namespace CUT
{
    /// <summary>
    /// Editable list of cut scenes, created from the Masters menu.
    /// </summary>
    [CreateAssetMenu(fileName = "CutScene", menuName = "Masters/CutScene")]
    public class CutSceneMaster : ScriptableObject
    {
        public List<CutScene> CSs = new List<CutScene>();

        /// <summary>
        /// This master itself, for callers that reach the list through CutScene.CSs.
        /// </summary>
        public CutSceneMaster CutScene
        {
            get { return this; }
        }
    }
}
