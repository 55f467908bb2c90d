/*
 * Three guard ranges; NONE is 0, so unset fields mean none.
 */
namespace COMDATA
{
	public enum EGUARDEFFECTRANGE
	{
		NONE,
		SOLOGUARD,
		MULUTGUARD,
	}
}
