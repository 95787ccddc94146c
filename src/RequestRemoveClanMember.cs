/// <summary>
/// Encodes a request to remove one clan member, identified by an int player id.
/// </summary>
public class RequestRemoveClanMember : INetOutPacket {
    private int playerId;

    public RequestRemoveClanMember(int playerId)
        : base() {
            this.playerId = playerId;
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(5);
        stream.WriteC(3);
        stream.WriteD(playerId);
    }
}
