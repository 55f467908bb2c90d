/*
 * Holds the dungeon selection data list as a ScriptableObject asset made from the Masters menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DS
{
	[CreateAssetMenu(fileName = "DungeonSelectMaster", menuName = "Masters/DungeonSelectMaster")]
	public class DungeonSelectMaster : ScriptableObject {

        /// <summary>
        /// ダンジョン選択データ
        /// </summary>
        public List<DungeonSelectData> DSDs = new List<DungeonSelectData>();

	}
}
