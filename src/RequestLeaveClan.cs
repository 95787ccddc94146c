/// <summary>
/// Has no payload; Write sends only the leading bytes 5 and 11.
/// </summary>
public class RequestLeaveClan : INetOutPacket {
    public RequestLeaveClan() : base() {
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(5);
        stream.WriteC(11);
    }
}
