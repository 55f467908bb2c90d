/*
 * Lists four shop kinds; ITEM has value 0, the default.
 */
namespace CHAR
{
	public enum ESHOPLIST
	{
		ITEM,
		AMULET,
		LACRIMA,
		MAGIC,
	}
}
