/*
 * Four dash types from S (0) to M2 (3); S is default.
 */
namespace COMDATA
{
	public enum EDASHTYPE
	{
		S,
		M,
		L,
		M2,
	}
}
