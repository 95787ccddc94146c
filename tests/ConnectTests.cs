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
        server.Dispose();

        string screen = game.WaitFor("Disconnected, retry in", 8);
        Assert.DoesNotContain("Cell(Clone)", screen);
        using var restarted = server.Restart();
        game.WaitFor("Players online: 0", 15);
        Assert.Equal(2, Regex.Matches(game.Log, @"\[Log\] Authed").Count);
        Assert.DoesNotContain("[Exception]", game.Log);
    }
}
