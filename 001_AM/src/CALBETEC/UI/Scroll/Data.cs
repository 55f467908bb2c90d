using EnhancedUI;
using UnityEngine;

namespace CALBETEC.UI.Scroll
{
    /// <summary>
    /// The entries of one library table. Only the list of the table's eTABLE_TYPE is filled;
    /// Count is the number of entries in it.
    /// </summary>
    public class Data
    {
        public LIB.ETABLE_TYPE eTABLE_TYPE;
        public int Count;
        public GameObject MaskView;

        public SmallList<MagicCommandManager.MagicViewData> magicViewDatas;
        public SmallList<ABILITYICON.AbilityIconViewData> abilityIconViewDatas;
        public SmallList<AMURETICON.AmuletIconViewData> amuletIconViewDatas;
        public SmallList<ITEM.ItemObjViewData> itemObjViewDatas;
        public SmallList<LIB.LibEnemyNamePanelManager_In> enemyDatas;
    }
}
