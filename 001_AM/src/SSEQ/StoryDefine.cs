/*
 * Serializable story-sequence records: each StorySeq names a cut, an address, a quest and a
 * guild-screen flag, and lists StoryCondition entries, each pairing a condition type with cut,
 * quest and character IDs.
 */
using CHAR;
using CUT;
using QUEST;
using System.Collections.Generic;

namespace SSEQ
{
    [System.Serializable]
    public class StorySeq
    {
        public ESTORYID ID;
        public string DESCRIPTION;

        public ECUTID eCUTID;

        public List<StoryCondition> CONDITIONs;

        public EADDRES eADDRES;

        public EQUESTID QUESTID;

        public bool OpenGuildScreenFlg;
    }

    [System.Serializable]
    public class StoryCondition
    {
        public ECONDITION_TYPE eCONDITION;
        public ECUTID eCUTID;
        public EQUESTID eQUEST;
        public ECHARAID eCHARAID;
    }

}
