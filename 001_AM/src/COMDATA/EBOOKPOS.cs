/*
 * Three book positions; NONE is 0, the default of unset fields.
 */
namespace COMDATA
{
	public enum EBOOKPOS
	{
		NONE,
		LEFT,
		RIGHT,
	}
}
