/*
 * Ability table identifier enum; it declares no named values at all.
 */
namespace ABILITYTABLE
{
	public enum EABILITYTABLEID
	{
	}
}
