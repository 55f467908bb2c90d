/*
 * No named members; Behavior.FUKIDASHITYPE of this type therefore holds 0.
 */
namespace COMDATA
{
	public enum ETALK_ANIME_TYPE
	{
	}
}
