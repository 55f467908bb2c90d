using UnityEngine.Events;

/// <summary>
/// A character picked on the character select screen, with its index in the playable list.
/// </summary>
public class CharaSelectManager_recv
{
    public CHAR.CharaData CharaData;
    public int index;
    public UnityEvent EndEvent = new UnityEvent();
}
