using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace BDUI
{
    /// <summary>
    /// The dungeon info panel: the quest's name, the current floor and the difficulty's stars.
    /// </summary>
    public class BDUIDungeonInfoManager : SingletonMonoBehaviour<BDUIDungeonInfoManager>
    {
        [SerializeField] private TextMeshProUGUI _textQuestName;
        [SerializeField] private TextMeshProUGUI _textFloor;
        /// <summary>
        /// One star per difficulty level; as many as the difficulty has are shown.
        /// </summary>
        [SerializeField] private List<GameObject> _stars = new List<GameObject>();

        public void SetTitle(BDUIDungeonInfoManager_in infoIn)
        {
            _textQuestName.text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, infoIn.quest.ID.ToString());

            var floorConv = new StringConv();
            floorConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_FLOOR_TITLE);
            floorConv.VALUE = infoIn.floor.ToString();
            _textFloor.text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(floorConv, false);

            for (int i = 0; i < _stars.Count; i++)
            {
                _stars[i].SetActive(i < infoIn.difficulty);
            }
        }
    }
}
