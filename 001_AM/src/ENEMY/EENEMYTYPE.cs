/*
 * Has no named members; EnemyData.eNEMYTYPE holds it and defaults to an unnamed 0.
 */
namespace ENEMY
{
	public enum EENEMYTYPE
	{
	}
}
