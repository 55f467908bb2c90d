/*
 * Holds the list of Dungeon entries as a ScriptableObject asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DUN
{
	[CreateAssetMenu(fileName = "Dungeon", menuName = "Masters/Dungeon")]
	public class DungeonMaster : ScriptableObject {

        public List<Dungeon> DGs = new List<Dungeon>();

	}
}
