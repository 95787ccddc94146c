/// <summary>
/// Encodes a request for the clan with the given id, sent as one int.
/// </summary>
public class RequestClan : INetOutPacket {
    private int clanId;

    public RequestClan(int clanId)
        : base() {
        this.clanId = clanId;
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(5);
        stream.WriteC(1);
        stream.WriteD(clanId);
    }
}
