using System.Collections.Generic;
using UnityEngine;

namespace ITEM
{
    /// <summary>
    /// What using an item does as magic: its main kind, extra effects, effect object, screen
    /// processing and the wait after it.
    /// </summary>
    [System.Serializable]
    public class ItemMagic
    {
        public MAGIC.EMAGICKIND MAIN_KIND;
        public List<MAGIC.MagicSubKindData> eMAGICKINDs = new List<MAGIC.MagicSubKindData>();
        public GameObject FX;
        public MAGIC.VOLUMEPARM VOLUMEPARM;
        public float ITEM_EFFECT_WAIT;
    }
}
