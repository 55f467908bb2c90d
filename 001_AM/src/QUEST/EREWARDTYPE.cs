/*
 * Reward kinds; RewardData reads only the fields that match its own kind.
 */
namespace QUEST
{
	public enum EREWARDTYPE
	{
		AMULET,
		SKILL,
		LACRIMA,
		ITEM,
		JEWEL,
		MAGIC,
		LANTAN,
		STATUS,
		CHARA,
	}
}
