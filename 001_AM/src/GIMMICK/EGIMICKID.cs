namespace GIMMICK
{
	/// <summary>
	/// NONE is 0: callers test eGIMICKID == 0 for "no gimmick".
	/// </summary>
	public enum EGIMICKID
	{
		NONE,
		GIMMICK_SHIELD_BASH_GIMMIK,
		GIMMICK_DIMENSION_CRUSH_GIMMIK,
		GIMMICK_AUSE_GORDON_GIMMIK,
		GIMMICK_GOBLINE_BOMB,
	}
}
