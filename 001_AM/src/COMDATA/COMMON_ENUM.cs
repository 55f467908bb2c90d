/*
 * Numbers commands from NONE at 0 to DUNGEON at 5, and board kinds from ITEM at 0 to AMULET_MULTI
 * at 8.
 */
using UnityEngine;
namespace COMDATA
{
	public enum COMMANDID
	{
		NONE		,
		TOP			,
		RIGHT		,
		BOTTOM		,
		LEFT		,
		DUNGEON		,	// 5, outside the random pick of 1 to 4
	}
	//---------------------------------
	// *開く側から見て判断すること
	//---------------------------------
	public enum EBOARD
	{
		ITEM	,
		ABILITY	,
		MAGIC	,
		BOOK	,
		AMULET	,
		OTHER	,
		QUEST	,
		DETAIL	,
		AMULET_MULTI,
	}
}
