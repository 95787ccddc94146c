/*
 * Starts the game as its own process through GameClient and checks the text of its "screen"
 * command. A fresh data folder opens the tutorial. A finished tutorial with no reachable server
 * shows a reconnect countdown.
 */
using Tests.Support;

namespace Tests;

/// <summary>J01: the game starts into the tutorial or the battle, and retries when no server answers.</summary>
[Collection("processes")]
public class StartTests
{
    [Fact]
    public void FirstRunShowsTheTutorialWelcome()
    {
        using var game = GameClient.Start(tutorialDone: false);
        string screen = game.Screen();
        Assert.Contains("WelcomePanel/Text: Welcome!", screen);
        Assert.DoesNotContain("PlayButton", screen);
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    [Fact]
    public void CompletedTutorialShowsTheStartPanelCountingDownWithoutServer()
    {
        // With no server given, the host map sends the server list request to loopback port 9, so
        // nothing answers, and tutorialDone defaults to true.
        using var game = GameClient.Start();
        string screen = game.WaitFor("No connection to server, retry in");
        Assert.DoesNotContain("WelcomePanel", screen);
        Assert.Contains("ChatWindow", screen);
        string before = System.Text.RegularExpressions.Regex.Match(screen, @"retry in (\d+)").Groups[1].Value;
        game.Do("wait 1.2");
        string after = System.Text.RegularExpressions.Regex.Match(game.Screen(), @"retry in (\d+)").Groups[1].Value;
        Assert.NotEqual(before, after);
        Assert.DoesNotContain("[Exception]", game.Log);
    }
}
