/*
 * Five reward types a rank can give, numbered 0 to 4 in declaration order.
 */
namespace DUNRANK
{
	public enum RANK_REWARD_TYPE
	{
		SLOT,
		MAGIC,
		GUILD,
		AMULET,
		CHARA,
	}
}
