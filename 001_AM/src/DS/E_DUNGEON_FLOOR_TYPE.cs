/*
 * DungeonSelectData.ID values; NONE is 0 and the default, NORMAL is 1.
 */
namespace DS
{
	public enum E_DUNGEON_FLOOR_TYPE
	{
		NONE,
		NORMAL,
	}
}
