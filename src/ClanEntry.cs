/*
 * Holds one clan member's data as plain fields.
 */
using System;

public class ClanEntry
{
    public int playerId;
    public int level;
    public bool online = false;
    public int lastSeenOnline;
    public string nick;
    public long exp;
    public string tag;
    public string cluster;
    public int serverId;
    public int roomType;
    public int roomId;
    public int clanPerms;
    public bool isLeader;

    /// <summary>
    /// Maps the cluster string to a ClusterType by name, returning none for names the enum does not
    /// define, so Enum.Parse is reached only for names IsDefined accepts.
    /// </summary>
    public ClusterType GetCluster()
    {
        if (!Enum.IsDefined(typeof(ClusterType), cluster))
        {
            return ClusterType.none;
        }
        return (ClusterType)Enum.Parse(typeof(ClusterType), cluster);
    }
}
