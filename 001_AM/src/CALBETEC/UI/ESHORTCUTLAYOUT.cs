/*
 * Positions for input prompts; ShortCutUIManager places each prompt under the root set for its
 * value, or else under itself.
 */
namespace CALBETEC.UI
{
	public enum ESHORTCUTLAYOUT
	{
		BOTTOM_R,
		TOP_L,
		BOTTOM_L,
		TOP_R,
		TALK,
	}
}
