/*
 * Declares an amulet category enum with no named members, so only the default value zero is named.
 */
namespace AMULET
{
	public enum EAMULETCATEGORY
	{
	}
}
