/*
 * Sets how IconManager draws a reward: OPEND in the earned colour, EARNED with its mark, LOCKED
 * greyed under a lock.
 */
namespace ICON
{
	public enum EICONSTATUS
	{
		OPEND,
		EARNED,
		LOCKED,
	}
}
