/*
 * Declares twelve values; None holds 0 and is the default.
 */
namespace MAGIC
{
	public enum ECALCTYPE
	{
		None,
		MpCostSubtraction,
		PowerAddition,
		PowerDoubling,
		ATK_DEF_DOWN,
		BURN,
		WHIRLWIND,
		THUNDER,
		GASH,
		SAVIOR_STAR1,
		SAVIOR_STAR2,
		SAVIOR_STAR3,
	}
}
