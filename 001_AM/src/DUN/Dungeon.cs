using System.Collections.Generic;

namespace DUN
{
    /// <summary>
    /// One dungeon: the cut steps that build its battle background.
    /// </summary>
    [System.Serializable]
    public class Dungeon
    {
        public EDUNGEONID ID;
        public List<CUT.Behavior> BattleBGs = new List<CUT.Behavior>();
    }
}
