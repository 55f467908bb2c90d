/*
 * Declares no members, so its default value is an unnamed 0.
 */
namespace ENEMY
{
	public enum ENEMYRACE
	{
	}
}
