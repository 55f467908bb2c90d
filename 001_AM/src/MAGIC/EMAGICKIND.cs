namespace MAGIC
{
	/// <summary>
	/// NONE is 0: callers test MAIN_MAGICKIND != 0 as well as == NONE.
	/// </summary>
	public enum EMAGICKIND
	{
		NONE,
		BLOCK,
		HEAL,
		NORMAL,
		RESURRECTION,
		DMG,
		HEAL_MP,
		TEXT_ONLY,
		DAMAGE,
		DMG_INJURY,
		GIMMICK,
		STRONG_ATTACK,
		ATTACK,
		SUB,
		BUFF,
		DEBUFF,
		SKILL,
		REBORN,
		CUT,
	}
}
