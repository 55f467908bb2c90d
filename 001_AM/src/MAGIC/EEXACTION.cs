/*
 * Declares nine values, with NONE first at 0.
 */
namespace MAGIC
{
	public enum EEXACTION
	{
		NONE,
		NORMAL,
		BLOCK,
		MAGIC,
		STAR,
		THUNDER,
		TAKEOVER,
		CANA,
		SWORD,
	}
}
