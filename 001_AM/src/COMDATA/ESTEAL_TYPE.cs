/*
 * Two steal types, MAGIC (0) and ITEM (1); MAGIC is default.
 */
namespace COMDATA
{
	public enum ESTEAL_TYPE
	{
		MAGIC,
		ITEM,
	}
}
