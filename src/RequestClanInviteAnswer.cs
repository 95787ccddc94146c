/// <summary>
/// Encodes a reply to a clan invitation: the clan id, then a single byte that is 1 to accept or 0
/// to decline.
/// </summary>
public class RequestClanInviteAnswer : INetOutPacket {
    private int clanId;
    private bool answer;

    public RequestClanInviteAnswer(int clanId, bool answer) : base(){
        this.clanId = clanId;
        this.answer = answer;
    }
    
    public void Write(NetOutputStream stream) {
        stream.WriteC(5); stream.WriteC(10);
        stream.WriteD(clanId);
        stream.WriteC((byte)(answer ? 1 : 0));
    }
}
