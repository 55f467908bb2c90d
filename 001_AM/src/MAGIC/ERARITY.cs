namespace MAGIC
{
	/// <summary>
	/// The rarities rise in declaration order from COMMON: cloning a card does RARITY++ to step it up
	/// one rank.
	/// </summary>
	public enum ERARITY
	{
		COMMON,
		RARE,
		SUPERRARE,
		ULTRARARE,
		LEGEND,
		EPIC,
	}
}
