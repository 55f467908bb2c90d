/*
 * Ten cut positions; Behavior.POS and SETPOS_POS default to DF_CENTER (0).
 */
namespace COMDATA
{
	public enum EPOS
	{
		DF_CENTER,
		PT_ONLY,
		LAV,
		S_CENTER,
		MD_CENTER,
		PT_3_1,
		PT_2_1,
		PT_2_2,
		PT_3_2,
		PT_3_3,
	}
}
