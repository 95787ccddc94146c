/// <summary>
/// Encodes a clan invitation for one player, sent as that player's int id.
/// </summary>
public class RequestClanInvite : INetOutPacket {
    private int userId;

    public RequestClanInvite(int userId)
        : base() {
            this.userId = userId;
    }

	public void Write(NetOutputStream stream) { 
		stream.WriteC(5); stream.WriteC(9);
		stream.WriteD(userId);
	}
}
