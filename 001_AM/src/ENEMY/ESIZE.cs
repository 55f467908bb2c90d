/*
 * Nine sizes numbered by declaration order, so S is 0, XL is 4 and LAV is 8.
 */
namespace ENEMY
{
	public enum ESIZE
	{
		S,
		M,
		XLL,
		OBJ,
		XL,
		L,
		SS,
		LL,
		LAV,
	}
}
