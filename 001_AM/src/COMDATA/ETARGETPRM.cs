/*
 * Thirteen target parameters, ATK at 0 through EXP at 12.
 */
namespace COMDATA
{
	public enum ETARGETPRM
	{
		ATK,
		TEC,
		AGL,
		MATK,
		MTEC,
		MAGL,
		HP,
		MP,
		CRI,
		COV,
		MCRI,
		MCOV,
		EXP,
	}
}
