/*
 * Lot kinds named by MagicLot and RarityLot; the enum declares no members.
 */
namespace QUEST
{
	public enum ELOT
	{
	}
}
