/// <summary>
/// Two directions; Left is 0 and so the default, and Right is 1.
/// </summary>
public enum E_S_DIRECTION
{
	Left,
	Right,
}
