/*
 * ScriptableObject asset, created from the Masters menu, that holds an inspector-edited list of
 * Guild entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GUILD
{
	[CreateAssetMenu(fileName = "Guild", menuName = "Masters/GuildMastar", order = 0)]
	public class GuildMaster : ScriptableObject
	{
		public List<Guild> Guilds = new List<Guild>()
		{
		};
	}
}
