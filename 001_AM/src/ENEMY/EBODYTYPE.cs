/*
 * Two body types; HARD is 0 and so the default, and METAL is 1.
 */
namespace ENEMY
{
	public enum EBODYTYPE
	{
		HARD,
		METAL,
	}
}
