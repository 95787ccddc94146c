/// <summary>
/// Has no payload: ReadImpl reads nothing and the class holds no fields.
/// </summary>
public class RoomJoinEnd : Packet
{

    public RoomJoinEnd()
    {

    }

    public override void ReadImpl()
    {
        
    }

}
