/// <summary>
/// Has no payload; Write sends only the two leading bytes 5 and 6.
/// </summary>
public class CancelClanDissolve : INetOutPacket {
    private int playerId;

    public CancelClanDissolve() : base() {
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(5);
        stream.WriteC(6);
    }
}
