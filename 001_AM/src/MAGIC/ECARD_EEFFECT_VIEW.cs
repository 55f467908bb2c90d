/*
 * Declares two values: NO_VIEW at 0 and UNKNOWN_VIEW at 1.
 */
namespace MAGIC
{
	public enum ECARD_EEFFECT_VIEW
	{
		NO_VIEW,
		UNKNOWN_VIEW,
	}
}
