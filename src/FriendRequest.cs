/// <summary>
/// Decodes an incoming friend request and either shows it or turns it down. If FriendRequestPanel
/// is already open, Process answers BUSY at once, so a second request never replaces the one on
/// screen.
/// </summary>
public class FriendRequest : Packet {
    public int requestId;
    public string name;
    public int level;
    public FriendRequest()
        : base() {
    }

    public override void ReadImpl() {
        requestId = ReadD();
        name = ReadUTF8();
        level = ReadD();
    }

    public override void Process() {
        if(FriendRequestPanel.instance.IsOpened()) {
            NetworkManager.Instance.SendPacket(new RequestAnswerFriend(requestId, RequestAnswerFriend.BUSY));
        } else {
            FriendRequestPanel.instance.Open(requestId, -1, name, level);
        }
    }
}
