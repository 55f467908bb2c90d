/*
 * Type of DeckBonus.ID; no named members, so it defaults to 0.
 */
namespace DECK
{
	public enum EDECKBONUSID
	{
	}
}
