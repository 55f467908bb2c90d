/*
 * Three states of an ability icon: locked, opened and earned.
 */
namespace ABILITYICON
{
	public enum EABILITYICONSTATUS
	{
		LOCKED,
		OPEND,
		EARNED,
	}
}
