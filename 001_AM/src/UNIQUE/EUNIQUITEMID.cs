/*
 * Declares no members, so UniqueItem.ID holds an unnamed 0 unless set.
 */
namespace UNIQUE
{
	public enum EUNIQUITEMID
	{
	}
}
