/*
 * Inputs a Tutorial_SpotShow lists in INTERFACEs; PRESS is 0.
 */
namespace CUT
{
	public enum EINTERFACE
	{
		PRESS,
		LONG_PRESS,
		LEFT_CLICK,
		RIGHT_CLICK,
		LONG_LEFT_CLICK,
	}
}
