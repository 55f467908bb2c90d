/*
 * Serializable item definition holding display data, type and target, several integer cost and
 * read fields, value and magic payloads, a sound effect, and a per-item possession limit.
 */
using UnityEngine;

namespace ITEM
{
    [System.Serializable]
    public class Item
    {
        public EITEMID ID;
        public string NAME;
        [Header("ライブラリに非表示判定用（デバッグ系は立てること）")]
        public bool LIBRARY_HIDDEN_FLG;
        public string DESCRIPTION;
        public Sprite ITEMICON;
        public EITEMTYPE eITEMTYPE;
        public ETARGET eTARGET;
        public bool RANGE;
        public int BUYC;
        public int SELC;
        public int GBUYC;
        public int GSELC;
        public int GREAD;
        public ItemValue ITEMVALUE;
        public ItemMagic ITEMMAGIC;
        public AudioClip SE;
        /// <summary>
        /// Hidden in the Inspector, so the limit starts at 1 unless code assigns another value.
        /// </summary>
        [HideInInspector]
        public int POSSESSION_LIMIT = 1;
    }
}
