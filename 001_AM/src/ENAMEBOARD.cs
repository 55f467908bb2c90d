/// <summary>
/// Two name board sides; RIGHT is 0, so it is the default value.
/// </summary>
public enum ENAMEBOARD
{
	RIGHT,
	LEFT,
}
