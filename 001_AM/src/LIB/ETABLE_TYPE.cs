/*
 * Declares five values, from Magic at 0 to Item at 4.
 */
namespace LIB
{
	public enum ETABLE_TYPE
	{
		Magic,
		Ability,
		Amulet,
		Enemy,
		Item,
	}
}
