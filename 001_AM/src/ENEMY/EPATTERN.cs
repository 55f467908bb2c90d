/*
 * Five action patterns, numbered in declaration order from START as 0 to HP_SURE_TO_ACT as 4.
 */
namespace ENEMY
{
	public enum EPATTERN
	{
		START,
		ONLYONE,
		NOMAL,
		HP,
		HP_SURE_TO_ACT,
	}
}
