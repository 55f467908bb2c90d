/*
 * Types Guild.ID; GL_NONE, the first value, holds 0.
 */
namespace GUILD
{
	public enum EGUILDID
	{
		GL_NONE,
		GL_FAIRYTAIL,
	}
}
