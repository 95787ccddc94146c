/*
 * Holds one friend's data. GetCluster turns the cluster string into a ClusterType and falls back
 * to none for names the enum does not define.
 */
using System;

public class FriendEntry
{
    public int friendId;
    public string tag;
    public string lastName;
    public int level;
    public bool online;
    public int lastSeenOnline;
    public string cluster;
    public int serverId;
    public int roomType;
    public int roomId;

    public ClusterType GetCluster()
    {
        if (!Enum.IsDefined(typeof(ClusterType), cluster))
        {
            return ClusterType.none;
        }
        return (ClusterType)Enum.Parse(typeof(ClusterType), cluster);
    }
}
