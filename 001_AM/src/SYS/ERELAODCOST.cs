/*
 * Two SYS keys in declaration order, HP as 0 and MP as 1.
 */
namespace SYS
{
	public enum ERELAODCOST
	{
		HP,
		MP,
	}
}
