/*
 * Declares four values; MAIN holds 0 and is the default.
 */
namespace MAGIC
{
	public enum EENEMYACTIONSEQTYPE
	{
		MAIN,
		SUB_JUMP,
		SUB,
		RETURN,
	}
}
