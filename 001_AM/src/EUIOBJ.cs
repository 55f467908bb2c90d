/// <summary>
/// NONE is 0 and first; every other object is listed once, since callers walk Enum.GetValues.
/// </summary>
public enum EUIOBJ
{
	NONE,
	LACRIMA,
	AMULET,
	SYSTEMMESSAGE,
	ITEM,
	HELP,
	MENU,
	NAVI,
	REWARD,
	CHARASTATUS,
	TUTORIAL,
	WAVECOUNTER,
	HITCOUNTER,
	LANTERN,
	LEFT_MESSAGE,
	RIGHT_MESSAGE,
	CAMERA,
	OUDERLIST,
	BLACKOUT,
	DUNGEONINFO,
}
