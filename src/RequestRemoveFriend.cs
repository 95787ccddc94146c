/// <summary>
/// Encodes a friend removal as the friend's int id after the leading bytes.
/// </summary>
public class RequestRemoveFriend : INetOutPacket {
    private int friendId;

    public RequestRemoveFriend(int fid) {
        this.friendId = fid;
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(4);
        stream.WriteC(6);
        stream.WriteD(friendId);
    }
}
