/// <summary>
/// Encodes the login request that KeyPacket sends, with the value KeyPacket read passed in as
/// playerId. Write fetches the access token and SocialWebManager.Referer when it runs, not at
/// construction, and places the constant 19 between the id and the token.
/// </summary>
public class out_AuthLogin : INetOutPacket {
    private int playerId;
    private int roomId;
    private int roomType;

    public out_AuthLogin(int playerId, int roomId, RoomType typ)
    {
        this.playerId = playerId;
        this.roomId = roomId;
        this.roomType = (int) typ;
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(0); stream.WriteC(1);

        stream.WriteD(playerId);
        stream.WriteD(Config.BUNDLE_CODE);
        stream.WriteASCII(SettingsManager.currentAccessToken);
        stream.WriteD(roomId);
        stream.WriteD(roomType);
        stream.WriteD(SocialWebManager.Referer);
    }
}
