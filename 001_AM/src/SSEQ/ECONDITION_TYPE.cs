/*
 * Three SSEQ condition kinds: by default CUTID is 0, ALLBOOK is 1 and QUEST is 2.
 */
namespace SSEQ
{
	public enum ECONDITION_TYPE
	{
		CUTID,
		ALLBOOK,
		QUEST,
	}
}
