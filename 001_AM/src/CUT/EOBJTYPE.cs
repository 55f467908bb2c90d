/*
 * Object kinds for ObjList.OBJTYPE; PARTICLE (0) is the default.
 */
namespace CUT
{
	public enum EOBJTYPE
	{
		PARTICLE,
		PARTICLE_ONESHOT,
		SPRITE,
	}
}
