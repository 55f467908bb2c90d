/// <summary>
/// NONE is 0, then N, E, W and S follow as 1 to 4.
/// </summary>
public enum EROOMCONNECT
{
	NONE,
	N,
	E,
	W,
	S,
}
