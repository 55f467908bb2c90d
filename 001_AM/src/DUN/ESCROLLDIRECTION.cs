/*
 * Scroll axis values: HORIZON is 0 and the default, VERTICAL is 1.
 */
namespace DUN
{
	public enum ESCROLLDIRECTION
	{
		HORIZON,
		VERTICAL,
	}
}
