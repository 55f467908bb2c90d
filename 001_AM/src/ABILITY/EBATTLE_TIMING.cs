/*
 * Three battle timings: start of all turns, wave start, end.
 */
namespace ABILITY
{
	public enum EBATTLE_TIMING
	{
		ALL_TURN_START,
		WAVE_START,
		ALL_TURN_END,
	}
}
