/*
 * One game server of a cluster, read from its node in the server list: "ip", "port", "online",
 * an optional "host" name (preferred over the ip when set), "https" (base URL of its web
 * services) and "rooms", each room with "id", "index", "online" and "type" (a RoomType value).
 * The address part is the older ConnectServerEntry, whose language is the cluster name here.
 */
using System.Collections.Generic;
using System.Net;

public class ServerEntry : ConnectServerEntry
{
    public int id;
    public string host;
    public string https;
    public List<RoomEntry> rooms = new List<RoomEntry>();

    public ServerEntry(ClusterType ct, int id, SimpleJSON.JSONNode node)
        : base(IPAddress.Parse(node["ip"]), node["port"].AsInt, ct.ToString(), node["online"].AsInt)
    {
        this.id = id;
        this.host = node["host"];
        this.https = node["https"];
        foreach (SimpleJSON.JSONNode room in node["rooms"].Children)
        {
            rooms.Add(new RoomEntry(ct, id, room["id"].AsInt, room["index"].AsInt, room["online"].AsInt, room["type"].AsInt));
        }
    }
}
