/*
 * Declares four values in order, with NONE first at 0.
 */
namespace INFO
{
	public enum EINFO_IN_TYPE
	{
		NONE,
		ACHIEVE,
		LOSTAMULET,
		RANKBOUNUS,
	}
}
