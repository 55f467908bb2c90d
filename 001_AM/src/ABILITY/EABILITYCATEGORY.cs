/*
 * Ability category type used by Ability.eABILITYCATEGORY; it declares no values.
 */
namespace ABILITY
{
	public enum EABILITYCATEGORY
	{
	}
}
