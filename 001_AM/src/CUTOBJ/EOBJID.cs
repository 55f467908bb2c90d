/*
 * Type of DungeonSelectData.DOOR_OBJ; BORNFIRE is 0, the default value.
 */
namespace CUTOBJ
{
	public enum EOBJID
	{
		BORNFIRE,
	}
}
