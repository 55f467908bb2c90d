/*
 * Declares thirteen values in order, with NONE first at 0.
 */
namespace MAGIC
{
	public enum EDAMGETYPE
	{
		NONE,
		MINI,
		NOMAL,
		MIDDLE,
		DOWN,
		FUTTOBI,
		SHAGAMI,
		DEBUFF,
		GURD,
		DODGE,
		SHOOTING,
		LOW_UP,
		LOW,
	}
}
