/*
 * Two room conditions; PRECLOSE is 0 and OPEN is 1, by declaration order.
 */
namespace DUNGEON
{
	public enum EROOM_CONDITION
	{
		PRECLOSE,
		OPEN,
	}
}
