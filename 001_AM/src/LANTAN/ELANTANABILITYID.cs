/*
 * Gives the lantern ability its ID; NONE hides the ability description panel in Init.
 */
namespace LANTAN
{
	public enum ELANTANABILITYID
	{
		NONE,
	}
}
