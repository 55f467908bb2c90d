using System.Collections.Generic;

/// <summary>
/// The goods of one shop room, kept with the room so the shop stays the same when visited again.
/// </summary>
[System.Serializable]
public class ShopData
{
    public List<ItemShopData> ITEMIDs = new List<ItemShopData>();
    public List<AmuletShopData> AMULETIDs = new List<AmuletShopData>();
    public List<LacrimaShopData> LACRIMAIDs = new List<LacrimaShopData>();
    public List<MagicShopData> eMAGICIDs = new List<MagicShopData>();
}
