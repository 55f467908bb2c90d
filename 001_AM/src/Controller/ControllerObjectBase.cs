using System;
using System.Collections.Generic;
using UnityEngine;

namespace Controller
{
    /// <summary>
    /// One device family's button icons: a sprite per input path, and per override key for the
    /// prompts that stand for several buttons at once.
    /// </summary>
    public abstract class ControllerObjectBase : ScriptableObject
    {
        /// <summary>
        /// Prompts drawn with a combined icon instead of the action's own button.
        /// </summary>
        public enum ActionKeyName
        {
            None,
            TabL1R1,
            TargetH,
            PartyV,
        }

        [Serializable]
        public class IconData
        {
            public string path;
            public Sprite sprite;
        }

        [SerializeField] private List<IconData> _icons = new List<IconData>();

        /// <summary>
        /// The icon for a path such as "space", "dpad/up" or an ActionKeyName; null when the set
        /// has none.
        /// </summary>
        public Sprite GetSprite(string path)
        {
            var icon = _icons.Find(x => string.Equals(x.path, path, StringComparison.OrdinalIgnoreCase));
            return icon?.sprite;
        }
    }
}
