/// <summary>
/// Has no payload; Write sends only the two leading bytes 4 and 7.
/// </summary>
public class RequestFriendList : INetOutPacket {
    private int friendId;
    private string tag;

    public RequestFriendList()
        : base() {
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(4);
        stream.WriteC(7);
    }
}
