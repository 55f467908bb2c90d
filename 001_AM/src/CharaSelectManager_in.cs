using UnityEngine.Events;

/// <summary>
/// Input of the character select screen: the guild and quest type to pick for, and what to do when
/// the screen closes.
/// </summary>
public class CharaSelectManager_in
{
    public UnityEvent EndEvent = new UnityEvent();
    public GUILD.EGUILDID eGUILDID;
    public QUEST.EQUESTTYPE eQUESTTYPE;
    public bool Spflg;
}
