/*
 * Cost kinds for CutButtonData.ECOST; NONE (0) is the default.
 */
namespace CUT
{
	public enum ECOST
	{
		NONE,
		ITEM,
		LACRIMA,
		JEWEL,
		LANTAN,
	}
}
