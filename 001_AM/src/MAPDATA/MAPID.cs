/*
 * Types MapData.ID; NONE, the first value, holds 0.
 */
namespace MAPDATA
{
	public enum MAPID
	{
		NONE,
		MD_TUTORIAL,
	}
}
