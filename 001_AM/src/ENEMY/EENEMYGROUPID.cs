/*
 * Has no named members; EnemyGroupSet.ID holds it and defaults to an unnamed 0.
 */
namespace ENEMY
{
	public enum EENEMYGROUPID
	{
	}
}
