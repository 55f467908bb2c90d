namespace CUT
{
	/// <summary>
	/// Camera targets for Behavior.CAMERA_TARGET; NONE (0) is the default.
	/// </summary>
	public enum ECAMERAPOS
	{
		NONE,
		TOP,
	}
}
