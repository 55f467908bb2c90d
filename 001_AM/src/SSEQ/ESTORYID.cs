/*
 * The one SSEQ story key, TUTORIAL_LOSE, so it is also the default value 0.
 */
namespace SSEQ
{
	public enum ESTORYID
	{
		TUTORIAL_LOSE,
	}
}
