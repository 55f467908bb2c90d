/*
 * Declares two values: OUTFIELD at 0 and DAMAGE at 1.
 */
namespace MAGIC
{
	public enum ECMD_FIELD_MAGIC_TYPE
	{
		OUTFIELD,
		DAMAGE,
	}
}
