/*
 * EFXID declares no named members; its default value is 0.
 */
namespace CUTFX
{
	public enum EFXID
	{
	}
}
