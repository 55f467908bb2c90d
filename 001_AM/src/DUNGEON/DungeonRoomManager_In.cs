using Cysharp.Threading.Tasks;

/// <summary>
/// Input of one room tile: its room data, the dungeon it belongs to (kept with the input; the tile
/// looks the same in every dungeon), the delay before it appears,
/// whether it sounds when it appears, and the source to complete once it has appeared (given to
/// the last room of a batch, null for the others).
/// </summary>
public class DungeonRoomManager_In
{
    public RoomData roomData;
    public DUN.EDUNGEONID eDUNGEONID;
    public float wait;
    public bool RoomCreateBgmFlg;
    public UniTaskCompletionSource uniTaskCompletion;
}
