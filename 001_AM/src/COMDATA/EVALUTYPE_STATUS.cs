/*
 * Same seven members, same order as EVALUTYPE, so casts keep names.
 */
namespace COMDATA
{
	public enum EVALUTYPE_STATUS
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
