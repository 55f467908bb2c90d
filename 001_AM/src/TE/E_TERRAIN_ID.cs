/*
 * The one terrain key; null_terrain is 0, so TerrainEffect.ID holds it unless set.
 */
namespace TE
{
	public enum E_TERRAIN_ID
	{
		null_terrain,
	}
}
