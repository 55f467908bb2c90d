namespace COMDATA
{
	/// <summary>
	/// NONE is 0, the default of an unset character.
	/// </summary>
	public enum ECHARATYPE
	{
		NONE,
		ENEMY,
		PLAYER,
	}
}
