/*
 * Has a single value, JP, which is 0 and the default.
 */
namespace LAGUAGE
{
	public enum ELANGUAGE
	{
		JP,
	}
}
