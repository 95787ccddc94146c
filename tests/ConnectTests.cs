using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Tests.Support;

namespace Tests;

/// <summary>J02: the game fetches the server list, logs in and joins a room; refusals and a lost connection.</summary>
[Collection("processes")]
public class ConnectTests
{
    [Fact]
    public void LogsInAndJoinsTheRoom()
    {
        using var server = ServerProcess.Start();
        using var game = GameClient.Start(server);
        // The start panel's online count shows that login and room join have finished, so the
        // room's food, viruses and coins are checked on this same screen.
        string screen = game.WaitFor("GameStartPanel/Title: Players online: 0");
        Assert.Contains("GameStartPanel/PlayButton/Label: Play", screen);
        Assert.Contains("Canvas/Coins: 500", screen);
        Assert.Contains("world FoodRoot/Food(Clone)", screen);
        Assert.Contains("world CellsRoot/Virus(Clone)", screen);
        Assert.Contains("[Log] Authed", game.Log);
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    [Fact]
    public void ServerListErrorCode100ShowsTheUpdatePopup()
    {
        // The server reads this environment setting and answers the server-list request with error
        // code 100.
        using var server = ServerProcess.Start(new Dictionary<string, string> { ["SERVERLIST_ERROR_CODE"] = "100" });
        using var game = GameClient.Start(server);
        string screen = game.WaitFor("Canvas/UpdatePopup/UpdateButton");
        Assert.Contains("GameStartPanel/Title: Client outdated", screen);
        Assert.DoesNotContain("Authed", game.Log);
    }

    [Fact]
    public void LostConnectionCountsDownThenReconnects()
    {
        using var server = ServerProcess.Start();
        using var game = GameClient.Start(server);
        game.WaitFor("Players online: 0");
        game.Do("click PlayButton");
        game.WaitFor("Cell(Clone)/Mass");
        // Disposing the server cuts the game's connection while its cell is in play.
        server.Dispose();

        string screen = game.WaitFor("Disconnected, retry in", 8);
        Assert.DoesNotContain("Cell(Clone)", screen);
        using var restarted = server.Restart();
        game.WaitFor("Players online: 0", 15);
        // One Authed line comes from the first login and one from the reconnect, so exactly two
        // show that the game logged in once more.
        Assert.Equal(2, Regex.Matches(game.Log, @"\[Log\] Authed").Count);
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    /// <summary>A server list host of this machine that answers every request with the same body.</summary>
    sealed class ListServer : IDisposable
    {
        readonly HttpListener http = new HttpListener();
        public int Requests;
        public readonly string HostMap;

        public ListServer(string body)
        {
            // The port is free when picked, and HostMap sends the game's requests for the
            // server-list host name to this listener.
            int port = ServerProcess.FreePort();
            http.Prefixes.Add($"http://127.0.0.1:{port}/");
            http.Start();
            HostMap = $"serverlist.example=http://127.0.0.1:{port}";
            // The loop answers every request with the same body until Dispose closes the listener.
            // GetContext then throws one of the two caught exceptions, which ends the task.
            Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = http.GetContext();
                        // The count is raised on the listener's thread and read by the test, so it
                        // is incremented atomically.
                        Interlocked.Increment(ref Requests);
                        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            });
        }

        public void Dispose() => http.Close();
    }

    [Fact]
    public void AServerListThatCannotBeUsedIsReportedOnceAndRetried()
    {
        // The body stops after "clusters" and cannot be parsed as JSON.
        using var malformed = new ListServer("{\"clusters\":");
        using var newer = new ListServer("{\"clusters\":{\"en\":{\"online\":0,\"servers\":[{\"server_id\":1,\"protocol\":20,\"ip\":\"127.0.0.1\",\"port\":9,\"rooms\":[]}]}}," +
            "\"chat\":{\"uri\":\"ws://127.0.0.1:9/chat\",\"secureUri\":\"ws://127.0.0.1:9/chat\",\"rooms\":\"en\"},\"ads\":\"unity\"}");
        using var a = GameClient.Start(hostMap: malformed.HostMap);
        using var b = GameClient.Start(hostMap: newer.HostMap);
        a.WaitFor("Disconnected, retry in");
        b.WaitFor("Disconnected, retry in");
        // One countdown of 5 s, so one more request in the next 7 s; a cluster whose servers all speak a newer
        // protocol is handled as no server, again with the disconnected countdown.
        a.Do("wait 7");
        Assert.Equal(2, malformed.Requests);
        Assert.Contains("GameStartPanel/Title: Disconnected, retry in", b.Screen());
        Assert.Equal(2, newer.Requests);
        Assert.DoesNotContain("[Exception]", a.Log + b.Log);
    }
}
