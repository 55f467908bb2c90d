/*
 * Identifies BGM tracks; AudioManager.PlayBGM stops the music when given NONE.
 */
namespace AUDIO
{
	public enum EBGM
	{
		NONE,
		GUILD,
		LOSE,
		WIN,
		TEAM_GATE_RESULT,
		RESULT,
	}
}
