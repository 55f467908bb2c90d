/*
 * Two text types, WARNING (0) and NOMAL (1); WARNING is default.
 */
namespace COMDATA
{
	public enum ETEXTTYPE
	{
		WARNING,
		NOMAL,
	}
}
