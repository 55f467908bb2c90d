/*
 * Text prefab kinds; BATTLE is the only value declared here.
 */
namespace AM
{
	public enum ETEXT_PREFAB_TYPE
	{
		BATTLE,
	}
}
