/*
 * Declares three values, with NONE first at 0.
 */
namespace MAGICSELECT
{
	public enum ESELECTMAGICMODE_SUB
	{
		NONE,
		RARITY,
		CARDTYPE,
	}
}
