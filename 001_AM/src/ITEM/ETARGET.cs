/*
 * Declares four values; PALYER holds 0 and is the default.
 */
namespace ITEM
{
	public enum ETARGET
	{
		PALYER,
		ENEMY,
		OTHER,
		LANTERN,
	}
}
