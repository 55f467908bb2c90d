namespace QUEST
{
	public enum ECLEARCUT
	{
		NONE,
	}
}
