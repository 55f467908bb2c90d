namespace QUEST
{
	public enum eRewardType
	{
		MustSelect,
		Select,
		Nomal,
	}
}
