/*
 * Three screen cuts; NONE is 0, the value of unset fields.
 */
namespace COMDATA
{
	public enum ESCREENCUT
	{
		NONE,
		SHOP,
		BONFIRE,
	}
}
