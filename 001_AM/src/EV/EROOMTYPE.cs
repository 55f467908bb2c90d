namespace EV
{
	/// <summary>
	/// NONE is 0. R_007 and R_009 stand next to each other, so the range test R_007..R_009 (a
	/// forced-move neighbour) holds only those two.
	/// </summary>
	public enum EROOMTYPE
	{
		NONE,
		ITEM_SELECT,
		ENEMY_ELITE,
		ENEMY,
		START,
		RANDOM,
		TUTORIAL_LACRIMA,
		TUTORIAL_ENEMY,
		LACRIMA,
		LACRIMA_RED,
		EVENT_LACRIMA_CRUSH,
		EVENT_LACRIMA_CRUSH_TIMING,
		REST,
		SHOP,
		ITEM,
		ITEM_SELECT_MAGIC,
		ITEM_SELECT_AMULET,
		ITEM_SELECT_ITEM,
		ITEM_SELECT_REPLACE,
		ITEM_SELECT_REPLACE_RARE,
		TUTORIAL_ITEM_SELECT,
		GOLE_EVENT_RESULT,
		R_007,
		R_009,
		TUTORIAL_ACTMULTI,
		EVENT,
	}
}
