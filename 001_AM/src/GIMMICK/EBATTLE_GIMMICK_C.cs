/*
 * Declares five values in order; NONE comes first and holds 0.
 */
namespace GIMMICK
{
	public enum EBATTLE_GIMMICK_C
	{
		NONE,
		DANCE,
		COPY,
		GIMMICK_OK,
		GIMMICK_NG,
	}
}
