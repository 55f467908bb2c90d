/*
 * Decides which ID of ID_DATA applies; CHARACTER (0) is default.
 */
namespace CUT
{
	public enum EOBJIDTYPE
	{
		CHARACTER,
		ENEMY,
		PLAYER,
		FX,
		OBJECT,
	}
}
