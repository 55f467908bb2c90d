/*
 * Eight grades from NO (0) to HIGH_WEAK (7); NO is default.
 */
namespace COMDATA
{
	public enum EWEAK
	{
		NO,
		REGIST,
		MID_REGIST,
		HIGH_REGIST,
		INVAILD,
		WEAK,
		MID_WEAK,
		HIGH_WEAK,
	}
}
