/*
 * Two modes, SAVE (0) and LOAD (1); SAVE is the default.
 */
namespace COMDATA
{
	public enum ESAVELOAD
	{
		SAVE,
		LOAD,
	}
}
