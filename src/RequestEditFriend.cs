/// <summary>
/// Encodes a new tag for an existing friend: the friend's int id, followed by the tag as UTF-8.
/// </summary>
public class RequestEditFriend : INetOutPacket {
    private int friendId;
    private string tag;

    public RequestEditFriend(int friendId, string tag)
        : base() {
            this.friendId = friendId;
            this.tag = tag;
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(4);
        stream.WriteC(5);
        stream.WriteD(friendId);
        stream.WriteUTF8(tag);
    }
}
