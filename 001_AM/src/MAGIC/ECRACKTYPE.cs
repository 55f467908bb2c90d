/*
 * Has a single value, NO, which is 0 and the default.
 */
namespace MAGIC
{
	public enum ECRACKTYPE
	{
		NO,
	}
}
