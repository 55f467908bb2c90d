/*
 * Difficulty.ID values; DF_NONE is 0, so an ID never set reads as DF_NONE.
 */
namespace DIFF
{
	public enum EDEFFID
	{
		DF_NONE,
		DF_A_Default,
		DF_G_EASY,
		DF_G_NOMAL,
		DF_G_HARD,
		DF_DEN_Default,
		DF_DEN_1,
		DF_DEN_2,
		DF_DEN_3,
		DF_DEN_4,
		DF_MEN_Default,
		DF_MEN_1,
		DF_MEN_2,
		DF_MEN_3,
		DF_MEN_4,
		DF_S_EASY,
		DF_S_NOMAL,
		DF_S_HARD,
		DF_M_EASY,
		DF_M_NOMAL,
		DF_M_HARD,
	}
}
