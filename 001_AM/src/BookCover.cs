using System.Collections.Generic;

/// <summary>
/// The cover of a spell book: the magic card on it (UID -1 for none), and the magics and
/// abilities it keeps.
/// </summary>
[System.Serializable]
public class BookCover
{
    public int UID = -1;
    public List<MAGIC.EMAGICID> eMAGICIDs = new List<MAGIC.EMAGICID>();
    public List<ABILITY.EABILITID> EABILITIDs = new List<ABILITY.EABILITID>();
}
