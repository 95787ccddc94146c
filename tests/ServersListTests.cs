using Tests.Support;

namespace Tests;

/// <summary>J10: the server picker lists rooms by type, reconnects into the picked room and refreshes its rows.</summary>
[Collection("processes")]
public class ServersListTests
{
    [Fact]
    public void PickingTheTeamRoomReconnectsThereAndTheRowsRefresh()
    {
        using var server = ServerProcess.Start();
        using var game = GameClient.Joined(server);
        game.Do("click TeamTab");
        string screen = game.Screen();
        Assert.Equal(3, screen.Split("ServerLines/ServerLine(Clone)/Info: Server 1, room 1: 0 online").Length - 1);
        game.Do("click ServerLine(Clone)");
        game.WaitFor("PlayButton/Label: Connect");
        game.Do("click PlayButton");
        screen = game.WaitFor("InfoMessage: Welcome to room en Team 1");
        game.WaitFor("PlayButton/Label: Play");
        // A team room shows the teams' shares instead of the leaderboard.
        Assert.DoesNotContain("LeaderboardPanel", screen);
        // The rows were read before this player joined; the next refresh (every 10 s) counts it.
        screen = game.WaitFor("ServerLine(Clone)/Info: Server 1, room 1: 1 online", 15);
        Assert.Equal(2, screen.Split("room 1: 0 online").Length - 1);
        Assert.DoesNotContain("[Exception]", game.Log);
    }
}
