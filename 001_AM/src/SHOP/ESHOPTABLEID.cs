/*
 * Four SHOP keys, MULTI_01 to MULTI_04, numbered 0 to 3 by default in declaration order.
 */
namespace SHOP
{
	public enum ESHOPTABLEID
	{
		MULTI_01,
		MULTI_02,
		MULTI_03,
		MULTI_04,
	}
}
