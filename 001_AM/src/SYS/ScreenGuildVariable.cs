/*
 * Serializable guild screen settings: five cut IDs and a quest ID that defaults to QS_LABYRINTH.
 */
using CUT;
using QUEST;

namespace SYS
{
    [System.Serializable]
    public class ScreenGuildVariable
    {
        public ECUTID GUILD_MULTI;
        public ECUTID GUILD_SELECT;
        public ECUTID CHARA_INFO;
        public ECUTID AMULET_INFO;
        public ECUTID DUNGEON_EN;

        public EQUESTID NOINFOID = EQUESTID.QS_LABYRINTH;

    }
}
