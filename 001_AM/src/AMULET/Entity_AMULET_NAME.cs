using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Amulet sheet imported from the spreadsheet: one Sheet per tab, one Param per row. Cells are
/// kept as written, so IDs stay text until AmuletMaster parses them.
/// </summary>
public class Entity_AMULET_NAME : ScriptableObject
{
    public List<Sheet> sheets = new List<Sheet>();

    [System.Serializable]
    public class Sheet
    {
        public List<Param> list = new List<Param>();
    }

    [System.Serializable]
    public class Param
    {
        public string AMULETID;
        public string NAME;
        public string AMULETTYPE;
        public string CHARAID;
        public string DEFAULT_ABILITY;
        public string EEFFECT_TIMING;
        public int RANK;
        public int INSTANT;
        public int BUY;
        public int L_HIDE;
        public int FLOOR_1;
        public int FLOOR_2;
        public int FLOOR_3;
        public int FLOOR_4;
        public float VALUE;
        public string ITEM_ID;
        public string ADD_SKILL;
        public string EX_MAGVALUE_ID;
        public int EX_MAGVALUE_VALUE;
        public string EX_MAGIC_HOLDER_1_ID;
        public string EX_MAGIC_HOLDER_2_ID;
        public string BasicMagic_ID;
        public string ChangeMagic_ID;
        public string EX_MAG_ELEMENT;
    }
}
