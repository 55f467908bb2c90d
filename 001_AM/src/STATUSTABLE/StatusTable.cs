/*
 * Serializable status-growth tables: a StatusTable keyed by ID lists StatusUpTable rows, each
 * raising one value type by UpValue and listing LacrimaCost entries with MIN and MAX bounds, a
 * lacrima ID and a cost.
 */
using System.Collections.Generic;

namespace STATUSTABLE
{
    [System.Serializable]
    public class StatusTable
    {
        public ESTATUSTABLEID ID;
        public List<StatusUpTable> STATUSUPTABLS;

    }

    [System.Serializable]
    public class StatusUpTable
    {
        public COMDATA.EVALUTYPE vALUTYPE;
        public int UpValue;
        public List<LacrimaCost> STONECOSTs;

    }

    [System.Serializable]
    public class LacrimaCost
    {
        public int MIN;
        public int MAX;
        public LA.ELACRIMAID ELACRIMAID;
        public int COST;

    }

}
