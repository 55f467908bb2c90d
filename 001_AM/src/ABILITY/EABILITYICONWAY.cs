/*
 * Five ability icon directions: none plus the four compass points.
 */
namespace ABILITY
{
	public enum EABILITYICONWAY
	{
		NONE,
		WEST,
		EAST,
		NORTH,
		SOUTH,
	}
}
