/*
 * Same seven members, same order as EVALUTYPE_STATUS, so casts keep names.
 */
namespace COMDATA
{
	public enum EVALUTYPE
	{
		HP,
		MP,
		MPGAIN,
		ATK,
		DEF,
		SPD,
		LUC,
	}
}
