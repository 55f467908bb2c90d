namespace COMDATA
{
	/// <summary>
	/// Library view of an icon. The default, 0, is neither: icons shown outside the library leave
	/// the library look alone (a battle card then makes its selection effects).
	/// </summary>
	public enum ELIBREAD
	{
		READ = 1,
		NO_READ = 2,
	}
}
