/*
 * Four message types; READY has value 0 and is the default.
 */
namespace COMDATA
{
	public enum EMESSAGETYPE
	{
		READY,
		ASSIST,
		ENEMY,
		BATTLE,
	}
}
