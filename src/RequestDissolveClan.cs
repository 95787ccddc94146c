/// <summary>
/// Has no payload; Write sends only the two leading bytes 5 and 5.
/// </summary>
public class RequestDissolveClan : INetOutPacket {
	public RequestDissolveClan() : base() {
	}

	public void Write(NetOutputStream stream) {
        stream.WriteC(5);
        stream.WriteC(5);
	}
}
