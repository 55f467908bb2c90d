using System.Collections.Generic;
using UnityEngine;

namespace GUILD
{
    /// <summary>
    /// One guild of the guild master: its quests, look, and the cut that opens it.
    /// </summary>
    [System.Serializable]
    public class Guild
    {
        public EGUILDID ID;
        public string NAME;
        public Sprite ICON;
        public Sprite RANKBONUS_ICON;

        /// <summary>
        /// The guild is listed once this cut is cleared; NONE lists it from the start.
        /// </summary>
        public CUT.ECUTID RELEASE_CONDITION;

        public List<QUEST.EQUESTID> SOLOQUEST = new List<QUEST.EQUESTID>();
        public List<QUEST.EQUESTID> MULTIQUEST = new List<QUEST.EQUESTID>();

        public List<GuildCut> GUILDCUTs = new List<GuildCut>();
    }
}
