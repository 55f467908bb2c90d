/*
 * EENVIROMENTFX declares no members, so only its default 0 exists.
 */
namespace CUTFX
{
	public enum EENVIROMENTFX
	{
	}
}
