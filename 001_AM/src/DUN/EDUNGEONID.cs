namespace DUN
{
	/// <summary>
	/// NONE is 0, the default: callers test OVERIDE_DUNGEONID == 0 / default for "no override".
	/// </summary>
	public enum EDUNGEONID
	{
		NONE,
		LABYRINTH_02,
		LABYRINTH_03,
		DEEP_LABYRINTH_02,
	}
}
