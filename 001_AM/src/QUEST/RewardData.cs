using System.Collections.Generic;

namespace QUEST
{
    /// <summary>
    /// One reward candidate. Only the fields of its eREWARDTYPE are read.
    /// </summary>
    [System.Serializable]
    public class RewardData
    {
        public EREWARDTYPE eREWARDTYPE;
        public float PROB;
        public bool NO_DUPLICATION;

        public int NUM;
        public int NUMMIN;
        public int NUMMAX;

        public ITEM.EITEMID eITEMID;
        public LA.ELACRIMAID eLACRIMAID;
        public AMULET.EAMULETID eAMULETID;
        public ABILITY.EABILITID eABILITID;
        public List<MAGIC.EMAGICID> eMAGICIDs = new List<MAGIC.EMAGICID>();
        public COMDATA.EVALUTYPE_STATUS EVALUTYPE_STATUS;

        /// <summary>
        /// Shallow copy: eMAGICIDs stays shared with the original.
        /// </summary>
        public RewardData Clone()
        {
            return (RewardData)this.MemberwiseClone();
        }
    }
}
