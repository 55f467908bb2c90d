/*
 * Declares no named values; its default, 0, has no name.
 */
namespace MAGIC
{
	public enum EMAGICTYPEICON
	{
	}
}
