using UnityEngine;

/// <summary>
/// A magic card on the battle command bar: its object, slot, magic, and whether it is a reload
/// card or disabled.
/// </summary>
public class CommandMagic
{
    public GameObject CmdObj;
    public COMDATA.COMMANDID cOMMANDID;
    public MAGIC.Magic magic;
    public MAGIC.MagicSlotData magicSlot;
    public bool ReloadCard;
    public bool DissableFlg;
}
