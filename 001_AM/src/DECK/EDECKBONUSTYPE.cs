/*
 * DeckBonus.TYPE values; DeckBonus.EELEMENT applies only to POWER bonuses.
 */
namespace DECK
{
	public enum EDECKBONUSTYPE
	{
		MP,
		RELOAD,
		CHAIN,
		POWER,
		HP,
	}
}
