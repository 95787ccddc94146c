/// <summary>
/// Encodes a social account link request. Instances come only from MakeRequest, which fills the
/// private fields through an object initializer. Write sends the action and the network as bytes,
/// then the user id as UTF-8, the token as ASCII and the full name as UTF-8.
/// </summary>
public class RequestLinkAccount : INetOutPacket
{
    /// <summary>
    /// GameAccountInfo and RequestUnlinkAccount also use these codes, so changing a value changes
    /// the protocol in both directions.
    /// </summary>
    public enum SocialType
    {
        NONE = 0, 
        SOCIAL_VK = 1,
        SOCIAL_FB = 2,
        SOCIAL_GOOGLE_PLAY = 3,
        SOCIAL_APPLE_GAME_CENTER = 4,
        SOCIAL_TW = 5
    }

    public enum ActionType
    {
        DRY_RUN = 0, 
        ACCEPT_LOCAL = 1, 
        ACCEPT_REMOTE = 2,
        SWAP = 3,
        ADD = 4
    }

    private SocialType socialType;
    private ActionType action;

    private string userId;
    private string accessToken;
    private string userFullName;

    private RequestLinkAccount(ActionType action, SocialType socialType)
    {
        this.socialType = socialType;
        this.action = action;
    }

    public static RequestLinkAccount MakeRequest(SocialType socialType, ActionType action, string userId, string accessToken, string userFullName)
    {
        return new  RequestLinkAccount(action, socialType)
        {
            userId = userId,
            accessToken = accessToken,
            userFullName = userFullName
        };
    }

    public void Write(NetOutputStream stream)
    {
        stream.WriteC(4); stream.WriteC(8);

        stream.WriteC((byte) action); //operation type
        stream.WriteC((byte) socialType);
        stream.WriteUTF8(userId);   //userid
        stream.WriteASCII(accessToken); //token
        stream.WriteUTF8(userFullName);
    }
}
