using UnityEngine;

/// <summary>
/// What a name board shows and how: texts, icon, kind, side and fade time.
/// </summary>
public class NameBoard_In
{
    public string Name;
    public string Aka_Guild;
    public string Type;
    public Sprite Icon;
    public ENAMEBOARDTYPE eNAMEBOARDTYPE;
    public ENAMEBOARD eNAMEBOARD;
    public float FadeDuration;
}
