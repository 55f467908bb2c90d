/*
 * Has a single value, NONE, which is 0 and the default.
 */
namespace MAGICSELECT
{
	public enum ECOSTTYPE
	{
		NONE,
	}
}
