/*
 * One member, BGM, so every field of this type holds BGM.
 */
namespace COMDATA
{
	public enum ESLIDER
	{
		BGM,
	}
}
