using UnityEngine.UI;

/// <summary>
/// A button and the interactable state it had when it was locked.
/// </summary>
public class ButtonControl
{
    public Button Button;
    public bool interactable;
}
