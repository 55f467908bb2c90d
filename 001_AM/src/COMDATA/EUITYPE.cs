/*
 * A single member, CHECK, which is also every field's default.
 */
namespace COMDATA
{
	public enum EUITYPE
	{
		CHECK,
	}
}
