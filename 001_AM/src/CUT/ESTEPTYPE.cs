/*
 * ESTEPTYPE has no named members, so its fields only hold 0.
 */
namespace CUT
{
	public enum ESTEPTYPE
	{
	}
}
