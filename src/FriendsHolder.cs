/*
 * Keeps a static map of friends by id, cleared and rebuilt from each FriendList packet. IsFriend
 * is a key lookup.
 */
using System.Collections.Generic;

public class FriendsHolder
{
    public static Dictionary<int, FriendEntry> friends = new Dictionary<int, FriendEntry>();

    public static void RefreshWithPacket(FriendList packet)
    {
        friends.Clear();
        foreach (var fe in packet.list)
        {
            friends.Add(fe.friendId, fe);
        }
    }

    public static bool IsFriend(int id)
    {
        return friends.ContainsKey(id);
    }
}
