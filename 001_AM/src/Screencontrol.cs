using UnityEngine;

/// <summary>
/// One entry of GameManager's cut scene stack: the cut scene's screen object and its index in the
/// stack when it was created.
/// </summary>
public class Screencontrol
{
    public int No;
    public GameObject ScreenObject;
}
