/*
 * Names the kinds of screen: the title, its options, and other.
 */
namespace CALBETEC
{
	public enum ESCREENTYPE
	{
		/// <summary>
		/// As the first member, OTHER is the enum's default value.
		/// </summary>
		OTHER,
		TITLE,
		TITLE_OPTION,
	}
}
