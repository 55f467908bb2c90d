/*
 * Declares five values; ENHANCE holds 0 and is the default.
 */
namespace MAGICSELECT
{
	public enum ESELECTMAGICMODE
	{
		ENHANCE,
		ADD,
		SINGULA,
		DEL,
		UPDATE,
	}
}
