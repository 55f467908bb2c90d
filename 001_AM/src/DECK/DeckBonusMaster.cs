/*
 * Holds the list of DeckBonus entries as a ScriptableObject asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DECK
{
	[CreateAssetMenu(fileName = "DeckBonus", menuName = "Masters/DeckBonus")]
	public class DeckBonusMaster : ScriptableObject {

        public List<DeckBonus> DBs = new List<DeckBonus>();

	}
}
