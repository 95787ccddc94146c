/// <summary>
/// Encodes a request to unlink one social network, sent as a single SocialType byte after the
/// leading bytes; instances come only from MakeRequest.
/// </summary>
public class RequestUnlinkAccount : INetOutPacket
{
    private RequestLinkAccount.SocialType socialType;

    private RequestUnlinkAccount(RequestLinkAccount.SocialType socialType)
    {
        this.socialType = socialType;
    }

    public static RequestUnlinkAccount MakeRequest(RequestLinkAccount.SocialType socialType)
    {
        return new RequestUnlinkAccount(socialType);
    }

    public void Write(NetOutputStream stream)
    {
        stream.WriteC(4); stream.WriteC(9);

        stream.WriteC((byte)socialType);
    }
}
