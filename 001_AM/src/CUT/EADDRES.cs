namespace CUT
{
	/// <summary>
	/// Two addresses for CutScene.eADDRES; Dungeon (0) is the default.
	/// </summary>
	public enum EADDRES
	{
		Dungeon,
		Guild,
	}
}
