/*
 * ECRUSH has no named members, so its fields can only default to 0.
 */
namespace COMDATA
{
	public enum ECRUSH
	{
	}
}
