using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Input of the amulet select screen: the slot being filled, for whom, in which mode, and what to
/// do when the screen closes.
/// </summary>
public class AmuletSelectManager_In
{
    public UnityEvent EndEvent = new UnityEvent();
    public RestManager.EVIEW_MODE eVIEW_MODE;
    public AMULET.EAMULETID AmuletID;
    public int slot;
    public List<CHAR.CharaData> SelectedCharaDatas;
    public CHAR.ECHARAID eCHARAID;
    public QUEST.EQUESTTYPE eQUESTTYPE;
    public bool Spflg;
    public bool LostFlg;
}
