/*
 * An enum with no declared members; its default value is zero.
 */
namespace QUEST
{
	public enum EQUESTRANK
	{
	}
}
