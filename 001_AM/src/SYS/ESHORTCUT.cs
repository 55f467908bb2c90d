/*
 * Declares no members, so every value, the default 0 included, is an unnamed cast.
 */
namespace SYS
{
	public enum ESHORTCUT
	{
	}
}
