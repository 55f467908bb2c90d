namespace BDUI
{
    /// <summary>
    /// What the dungeon info panel shows: the quest, the floor and the difficulty's stars.
    /// </summary>
    public class BDUIDungeonInfoManager_in
    {
        public QUEST.Quest quest;
        public int floor;
        public int difficulty;
    }
}
