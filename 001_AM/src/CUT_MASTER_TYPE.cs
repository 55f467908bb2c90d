/// <summary>
/// NOMAL is 0: cut scenes opened without a master type (the guild's, the dungeon's story cuts) read
/// the normal master.
/// </summary>
public enum CUT_MASTER_TYPE
{
	NOMAL,
	LABI,
	TUTORIAL,
	CUTID_Var1_1,
	TITLE,
}
