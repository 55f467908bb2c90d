/*
 * Declares four values, with NONE first at 0.
 */
namespace MAGIC
{
	public enum EENEMYACTION_OFFSETPOS
	{
		NONE,
		SELF,
		TARGET,
		DEFAULT,
	}
}
