/*
 * Has a single value, LIFE, which is 0 and the default.
 */
namespace LA
{
	public enum ELACRIMAID
	{
		LIFE,
	}
}
