/*
 * Holds the cluster, server and room lists read from a JSON configuration and picks where to
 * connect. ServersHolder.Refresh builds a ClusterEntry for each recognised cluster, each parsing
 * its own servers, and indexes all their rooms by room type. ConnectToServer selects a cluster and
 * server, records them as the connected pair and passes the server to
 * NetworkManager.ServerConnect; the room is recorded separately with SetConnectedRoom. All of this
 * state is static and shared, and lookups return nothing until Refresh has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClusterEntry
{
    public ClusterType cluster;
    public string clusterDesc = string.Empty;
    public int clusterOnline;
    public Dictionary<int, ServerEntry> servers = new Dictionary<int, ServerEntry>();

    /// <summary>
    /// Reads online, desc and servers from the cluster's JSON node. Servers whose protocol number
    /// exceeds 19 are skipped with a warning, and a repeated server_id makes servers.Add throw.
    /// </summary>
    public ClusterEntry(ClusterType ct, SimpleJSON.JSONNode node)
    {
        this.cluster = ct;
        this.clusterOnline = node["online"].AsInt;
        this.clusterDesc = node["desc"];

        foreach (SimpleJSON.JSONNode sNode in node["servers"].Children)
        {
            int id = sNode["server_id"].AsInt;
            int serverProtocol = sNode["protocol"].AsInt;

			if (serverProtocol > Config.BUNDLE_CODE)
			{
				Debug.LogWarning("Inconsistent server " + id + " protocol: " + serverProtocol);
			}
			else 
			{
				servers.Add(id, new ServerEntry(ct, id, sNode));
			}	
        }
    }

    /// <summary>
    /// An unknown id falls back to a random server, which is null when the cluster has none.
    /// </summary>
    public ServerEntry GetServer(int id)
    {
        if (servers.ContainsKey(id))
        {
            return servers[id];
        }
        return GetRandomServer();
    }

    public ServerEntry GetRandomServer()
    {
        if (servers.Count == 0)
            return null;

        // Copies the keys so one can be picked by position; Random.Range with int bounds excludes
        // the upper one, so with 3 servers it yields 0, 1 or 2.
        List<int> serverIds = new List<int>(servers.Keys);

        return servers[serverIds[UnityEngine.Random.Range(0, serverIds.Count)]];
    }

    public override string ToString()
    {
        return "Cluster: " + this.clusterDesc + " (" + this.cluster + ") servers: " + this.servers.Count + " online: " + this.clusterOnline;
    }

    public List<RoomEntry> GetRooms()
    {
        List<RoomEntry> rooms = new List<RoomEntry>();
        foreach (ServerEntry srv in this.servers.Values)
        {
            rooms.AddRange(srv.rooms);
        }
        return rooms;
    }
}


public class RoomEntry
{
    public ClusterType cluster;
    public int serverId;
    public int id;
    public int index;
    public int online;
    public int roomType;

    public RoomEntry(ClusterType cluster, int server, int id, int index, int online, int roomType)
    {
        this.cluster = cluster;
        this.serverId = server;
        this.id = id;
        this.index = index;
        this.online = online;
        this.roomType = roomType;
    }

    /// <summary>
    /// True only when cluster, server and room id all match the connection recorded in
    /// ServersHolder.
    /// </summary>
    public bool IsConnectedTo()
    {
        return this.cluster == ServersHolder.ConnectedCluster && this.serverId == ServersHolder.ConnectedServer && this.id == ServersHolder.ConnectedRoom;
    }
}

public static class ServersHolder
{
    public static Dictionary<ClusterType, ClusterEntry> clusters = new Dictionary<ClusterType, ClusterEntry>();

    public static void Refresh(SimpleJSON.JSONNode config)
    {
        roomTypes.Clear();
        clusters.Clear();

        foreach (string cName in config["clusters"].Keys)
        {
            string name = cName.ToLower();
            ClusterType ct = ClusterType.none;
            // Names are lower-cased before the case-sensitive IsDefined check, so only names whose
            // lower-case form is an enum member are accepted; a name that maps to none is skipped
            // like an unknown one.
            if (Enum.IsDefined(typeof(ClusterType), name))
            {
                ct = (ClusterType)Enum.Parse(typeof(ClusterType), name, true);
            }
            if (ct == ClusterType.none)
            {
                Debug.LogError("No cluster found in enum: " + cName);
                continue;
            }
            ClusterEntry entry = new ClusterEntry(ct, config["clusters"][cName]);
            clusters.Add(ct, entry);

            foreach (RoomEntry re in entry.GetRooms())
            {
                // The integer roomType is cast without checking, so an undefined value still gets
                // its own bucket.
                RoomType rtyp = (RoomType)re.roomType;
                if (!roomTypes.ContainsKey(rtyp))
                {
                    roomTypes.Add(rtyp, new List<RoomEntry>());
                }
                roomTypes[rtyp].Add(re);
            }
        }
    }

    private static Dictionary<RoomType, List<RoomEntry>> roomTypes = new Dictionary<RoomType, List<RoomEntry>>();

    public static int GetRoomsCount(RoomType type)
    {
        if (!roomTypes.ContainsKey(type))
        {
            return 0;
        }
        return roomTypes[type].Count;
    }

    /// <summary>
    /// Returns a copy, so callers can change the list without touching the index; an unknown type
    /// gives an empty list.
    /// </summary>
    public static List<RoomEntry> GetRooms(RoomType type)
    {
        List<RoomEntry> rooms = new List<RoomEntry>();
        if (roomTypes.ContainsKey(type))
        {
            rooms.AddRange(roomTypes[type]);
        }

        return rooms;
    }


    public static int ClusterCount()
    {
        return clusters.Count;
    }

    /// <summary>
    /// Priority is the desired cluster, then eu, then whichever cluster the dictionary enumerates
    /// first; the result is null only when no clusters are loaded.
    /// </summary>
    public static ClusterEntry SelectCluster()
    {
        ClusterEntry bestCluster = null;
        if (clusters.ContainsKey(SettingsManager.desiredCluster))
        {
            bestCluster = clusters[SettingsManager.desiredCluster];
        }
        else if (clusters.ContainsKey(ClusterType.eu))
        {
            bestCluster = clusters[ClusterType.eu];
        }
        else
        {
            foreach (ClusterEntry ce in clusters.Values)
            {
                bestCluster = ce;
                break;
            }
        }

        return bestCluster;
    }

    public static void ConnectToServer()
    {
        var bestCluster = SelectCluster();
        if (bestCluster == null)
        {
            Debug.LogError("No cluster found!!");
            GameStartPanel.OnDisconnected();
            return;
        }

        // GetServerToConnect repeats SelectCluster, which gives the same cluster as long as the
        // static state has not changed in between.
        var server = GetServerToConnect();
        // A cluster left with no servers (all skipped for their protocol) is handled as no cluster.
        if (server == null)
        {
            Debug.LogError("No server found!!");
            GameStartPanel.OnDisconnected();
            return;
        }

        connectedCluster = bestCluster.cluster;
        connectedServer = server.id;
        NetworkManager.Instance.ServerConnect(server);
    }

    public static ServerEntry GetServerToConnect()
    {
        var bestCluster = SelectCluster();

        // The desired server is used only when the desired cluster was selected; if eu was chosen
        // instead, a random eu server is used.
        return SettingsManager.desiredCluster == bestCluster.cluster
            ? bestCluster.GetServer(SettingsManager.desiredServer) : bestCluster.GetRandomServer();
    }

    public static ClusterType ConnectedCluster
    {
        get { return connectedCluster; }
    }

    public static int ConnectedServer
    {
        get { return connectedServer; }
    }

    public static int ConnectedRoom
    {
        get { return connectedRoom; }
    }

    public static RoomType ConnectedRoomType
    {
        get { return connectedRoomType; }
    }

    /// <summary>
    /// The values -1 and none mean no connection; ResetConnected restores them but leaves
    /// connectedRoomType as it was.
    /// </summary>
    private static ClusterType connectedCluster = ClusterType.none;
    public static int connectedServer = -1;
    public static int connectedRoom = -1;
    public static RoomType connectedRoomType = RoomType.FFA;

    public static void ResetConnected()
    {
        connectedCluster = ClusterType.none;
        connectedServer = -1;
        connectedRoom = -1;
    }

    public static void SetConnectedRoom(RoomType type, int id)
    {
        connectedRoomType = type;
        connectedRoom = id;
    }

    /// <summary>
    /// Walks the clusters, servers and rooms looking for an exact match and returns that room's
    /// index as text, or "?" when nothing matches.
    /// </summary>
    public static string GetRoomIndex(ClusterType cluster, int serverId, int roomId)
    {
        foreach (ClusterType ct in clusters.Keys)
        {
            if (ct != cluster)
                continue;
            ClusterEntry ce = clusters[ct];
            foreach (int sid in ce.servers.Keys)
            {
                if (sid != serverId)
                    continue;
                ServerEntry se = ce.servers[sid];
                foreach (RoomEntry re in se.rooms)
                {
                    if (re.id == roomId)
                    {
                        return re.index.ToString();
                    }
                }
            }
        }
        return "?";
    }
}
