/// <summary>
/// タッチの状態
/// </summary>
public enum TouchPhase
{
    /// <summary>
    /// None takes -1 so it stays apart from Began through Canceled, which take 0 to 4.
    /// </summary>
    None       = -1,
    Began      = 0,
    Moved      = 1,
    Stationary = 2,
    Ended      = 3,
    Canceled   = 4,
}
public enum TweenCancelBehaviour
{
	Kill,
   KillWithCompleteCallback,
	Complete,
}
