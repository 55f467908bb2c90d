/*
 * Declares two values: JUMP at 0 and CUSTOM at 1.
 */
namespace MAGIC
{
	public enum EENEMYACTIONTYPE
	{
		JUMP,
		CUSTOM,
	}
}
