using System.Collections.Generic;
using LIB;
using UnityEngine;

namespace CALBETEC.UI
{
    /// <summary>
    /// One row of a library list: a fixed number of icon slots, filled from the list data of the
    /// row's table.
    /// </summary>
    public class CellView : MonoBehaviour
    {
        [SerializeField] private List<GameObject> _slots = new List<GameObject>();

        /// <summary>
        /// Shows entries start to start + slot count - 1; slots past the end are hidden.
        /// </summary>
        public void SetData(Scroll.Data data, int start)
        {
            for (int i = 0; i < _slots.Count; i++)
            {
                int index = start + i;
                var slot = _slots[i];
                slot.SetActive(index < data.Count);
                if (index >= data.Count)
                {
                    continue;
                }

                switch (data.eTABLE_TYPE)
                {
                    case ETABLE_TYPE.Magic:
                        slot.GetComponent<MagicCommandManager>().Init(data.magicViewDatas[index], data.MaskView);
                        break;
                    case ETABLE_TYPE.Ability:
                        slot.GetComponent<ABILITYICON.AbilityIconManager>().Init(data.abilityIconViewDatas[index], data.MaskView);
                        break;
                    case ETABLE_TYPE.Amulet:
                        slot.GetComponent<AMURETICON.AmuletIconManager>().Init(data.amuletIconViewDatas[index], data.MaskView);
                        break;
                    case ETABLE_TYPE.Item:
                        slot.GetComponent<ITEM.ItemObjManager>().Init(data.itemObjViewDatas[index], data.MaskView);
                        break;
                    case ETABLE_TYPE.Enemy:
                        slot.GetComponent<LibEnemyNamePanelManager>().Initialize(data.enemyDatas[index]);
                        break;
                }
            }
        }

        /// <summary>
        /// True when obj is one of this row's slots or inside one.
        /// </summary>
        public bool Contains(GameObject obj)
        {
            for (var t = obj.transform; t != null; t = t.parent)
            {
                if (t == transform)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
