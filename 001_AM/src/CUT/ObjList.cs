using UnityEngine;

namespace CUT
{
    /// <summary>
    /// An object placed by a cut, with what is needed to find it again.
    /// </summary>
    public class ObjList
    {
        public int ID;
        public int BSEQ;
        public string NAME;
        public EOBJIDTYPE OBJIDTYPE;
        public EOBJTYPE OBJTYPE;
        public EBHAVIORTYPE eBHAVIORTYPE;
        public GameObject OBJ;
        public GameObject SHADOW;
    }
}
