/*
 * Declares an enum with no members in the CALBETEC namespace; its default value is zero.
 */
namespace CALBETEC
{
	public enum EOPTAB
	{
	}
}
