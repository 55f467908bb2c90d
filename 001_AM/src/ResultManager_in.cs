using UnityEngine.Events;

/// <summary>
/// Input of the result screen: whether the quest was won, and what to do when the screen closes.
/// </summary>
public class ResultManager_in
{
    public bool GameResult;
    public UnityEvent EndEvent;
}
