/// <summary>
/// Encodes a reply to a friend request: request id, answer code (ACCEPTED 0, DECLINED 1, BUSY 2)
/// and requester id, always as three ints. The two-argument constructor, which FriendRequest uses
/// to send BUSY, leaves requesterId at -1, and that -1 is still written.
/// </summary>
public class RequestAnswerFriend : INetOutPacket {
    public static int ACCEPTED = 0;
    public static int DECLINED = 1;
    public static int BUSY = 2;

    private int requestId;
    private int answer;
    private int requesterId = -1;

    public RequestAnswerFriend(int requestId, int answer)
        : base() {
        this.requestId = requestId;
        this.answer = answer;
    }

    public RequestAnswerFriend(int requestId, int answer, int requesterId) {
        this.requestId = requestId;
        this.answer = answer;
        this.requesterId = requesterId;
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(4);
        stream.WriteC(3);
        stream.WriteD(requestId);
        stream.WriteD(answer);
        stream.WriteD(requesterId);
    }
}
