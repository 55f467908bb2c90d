/*
 * No named members; any field of this type defaults to 0.
 */
namespace CUT
{
	public enum ECUTSECENESCONDITION
	{
	}
}
