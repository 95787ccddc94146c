/// <summary>
/// Decodes the joined room's id, type and size; the RoomType cast accepts any int, even one with no
/// named member.
/// </summary>
public class RoomJoined : Packet
{
    public const int TYPE_FFA = 0;

    public const int RESULT_WRONG_VERSION = 1;
    public const int RESULT_UNKNOWN_ERROR = 2;

    public int id;
    public RoomType type;
    public int size;

    public RoomJoined()
    {

    }

    public override void ReadImpl()
    {
        id = ReadD();
        type = (RoomType) ReadD();
        size = ReadD();
    }
}
