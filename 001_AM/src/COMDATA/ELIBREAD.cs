namespace COMDATA
{
	public enum ELIBREAD
	{
		READ,
		NO_READ,
	}
}
