/*
 * Names six values; POTION is first and so the default, 0.
 */
namespace ITEM
{
	public enum EITEMTYPE
	{
		POTION,
		AETHER,
		BATTLE_ONLY,
		DUNGEON_ONLY,
		EVENT_ITEM,
		ALLUSE,
	}
}
