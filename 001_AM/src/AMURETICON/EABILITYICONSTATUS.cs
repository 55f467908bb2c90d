/*
 * Lists four ability icon statuses, LOCKED through EARNED, numbered zero to three.
 */
namespace AMURETICON
{
	public enum EABILITYICONSTATUS
	{
		LOCKED,
		OPEND,
		CLOSED,
		EARNED,
	}
}
