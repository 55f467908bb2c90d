using UnityEngine;

/// <summary>
/// A special magic's effect shown on the command card at CID, with the effect object playing
/// for it.
/// </summary>
public class CommandEffect
{
    public COMDATA.COMMANDID CID;
    public MAGIC.Magic magic;
    public GameObject FX;
}
