/*
 * Declares four values in order: ATK, DEF, LUC and SPD, from 0.
 */
namespace MAGIC
{
	public enum ESPSTATUS
	{
		ATK,
		DEF,
		LUC,
		SPD,
	}
}
