/*
 * Three road types; FIRST is 0, EVEN is 1 and ODD is 2, by declaration order.
 */
namespace DUNGEON
{
	public enum ROADTYPE
	{
		FIRST,
		EVEN,
		ODD,
	}
}
