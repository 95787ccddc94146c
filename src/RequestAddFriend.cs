/// <summary>
/// Encodes a friend request as the target's id, a UTF-8 tag and a byte that is 1 when fromChat is
/// true and 0 otherwise.
/// </summary>
public class RequestAddFriend : INetOutPacket {
    private int friendId;
    private string tag;
    private bool fromChat;

    public RequestAddFriend(int friendId, string tag, bool fromChat)
        : base() {
            this.friendId = friendId;
            this.tag = tag;
            this.fromChat = fromChat;
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(4);
        stream.WriteC(1);
        stream.WriteD(friendId);
        stream.WriteUTF8(tag);
        stream.WriteC((byte)(fromChat ? 1 : 0));
    }
}
