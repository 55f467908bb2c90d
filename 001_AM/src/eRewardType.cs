/// <summary>
/// Three reward kinds, valued 0, 1 and 2 in declaration order.
/// </summary>
public enum eRewardType
{
	MustSelect,
	Select,
	Nomal,
}
