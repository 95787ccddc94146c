/*
 * Decodes the social accounts linked to the player's game account and exposes, for each network,
 * an id, a display name and a flag saying whether that link is present. ReadImpl reads a count,
 * then for each entry a SocialType code followed by an ASCII id and a UTF-8 name, and stores both
 * in that network's fields. isValid turns true only once every entry has been decoded.
 */
using System;

public class GameAccountInfo : Packet {
    private bool valid = false;

    public string vkUserFullName;
    public string vkUserId;

    public string fbUserFullName;
    public string fbUserId;

    public string googleUserName;
    public string googleUserId;

    public string appleUserDisplayName;
    public string appleUserId;

    public string twUserName;
    public string twUserId;

    public bool isValid
    {
        get { return valid; }
    }

    public bool isVK
    {
        // A network counts as linked only when its id is non-empty; the name is not checked, so a
        // link with an empty name still reports true.
        get { return !String.IsNullOrEmpty(vkUserId); }
    }

    public bool isFB
    {
        get { return !String.IsNullOrEmpty(fbUserId); }
    }

    public bool isGoogle
    {
        get { return !String.IsNullOrEmpty(googleUserId); }
    }

    public bool isApple
    {
        get { return !String.IsNullOrEmpty(appleUserId); }
    }

    public bool isTwitter
    {
        get { return !String.IsNullOrEmpty(twUserId);  }
    }

    public override void ReadImpl()
    {
        int count = ReadC();
        for(int i = 0; i < count; i++)
        {
            // The codes are those of RequestLinkAccount.SocialType, so outgoing link requests and
            // this reply share the same numbers; for example, code 2 fills the fb fields.
            RequestLinkAccount.SocialType socType = (RequestLinkAccount.SocialType)ReadC();
            switch (socType)
            {
                case RequestLinkAccount.SocialType.SOCIAL_VK:
                    vkUserId = ReadASCII();
                    vkUserFullName = ReadUTF8();
                    break;

                case RequestLinkAccount.SocialType.SOCIAL_FB:
                    fbUserId = ReadASCII();
                    fbUserFullName = ReadUTF8();
                    break;

                case RequestLinkAccount.SocialType.SOCIAL_GOOGLE_PLAY:
                    googleUserId = ReadASCII();
                    googleUserName = ReadUTF8();
                    break;

                case RequestLinkAccount.SocialType.SOCIAL_APPLE_GAME_CENTER:
                    appleUserId = ReadASCII();
                    appleUserDisplayName = ReadUTF8();
                    break;

                case RequestLinkAccount.SocialType.SOCIAL_TW:
                    twUserId = ReadASCII();
                    twUserName = ReadUTF8();
                    break;

                // An unknown code ends decoding at once: entries already read stay set, the rest
                // of the stream is not consumed, and valid stays false.
                default:
                    UnityEngine.Debug.LogError("Unknown account type: " + socType);
                    return;
            }
        }
        valid = true;
    }
}
