/*
 * Five button places for cut choices; TOP (0) is the default.
 */
namespace CUT
{
	public enum BUTTONPOS
	{
		TOP,
		RIGHT,
		LEFT,
		BOTTOM,
		CENTER,
	}
}
