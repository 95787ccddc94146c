/*
 * Holds one connection server's IP address, port, language and online player count, all set
 * through the constructor.
 */
using System.Net;

public class ConnectServerEntry
{
    public IPAddress ip;

    public int port;

    public int online; // online players

    public string language = string.Empty;

    public ConnectServerEntry(IPAddress ip, int port, string lan, int online)
    {
        this.ip = ip;
        this.port = port;
        this.language = lan;
        this.online = online;
    }
}
