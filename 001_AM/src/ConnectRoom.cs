public partial class ConnectRoom
{
    /// <summary>
    /// Type of the room on the other side of this link, copied by CreateRoomEventFirst so that
    /// CreateRoomEventNext can keep linked rooms from drawing the same type.
    /// </summary>
    public EV.EROOMTYPE eROOMTYPE;
}
