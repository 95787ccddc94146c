/*
 * Tests spectating, the in-game menu and the back key. MessagesTests in the same file covers the
 * room welcome on a resumed login, the rating prompt and the update popup. All tests run
 * GameClient processes on a ServerProcess, driven by typed commands. Screens are plain text, so
 * CameraX parses the background's x and scales it back to a camera position.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Tests.Support;

namespace Tests;

/// <summary>J08: spectating, the in-game menu and the back key.</summary>
[Collection("processes")]
public class MenuTests
{
    // The background follows the battle camera at 1/25 of its position.
    static float CameraX(string screen) =>
        float.Parse(Regex.Match(screen, @"world Managers/Background \((-?[\d.]+),").Groups[1].Value, CultureInfo.InvariantCulture) * 25;

    [Fact]
    public void SpectatorCameraFollowsThePlayingCellAndBackReturnsToTheStartPanel()
    {
        using var server = ServerProcess.Start();
        using var player = GameClient.Joined(server);
        using var spectator = GameClient.Joined(server);
        player.Do("click PlayButton");
        player.WaitFor("Canvas/SplitButton");
        // The player drags to the right so the spectator camera has somewhere to follow.
        player.Do("drag JoystickArea 300 0");
        spectator.Do("click SpectateButton");
        string screen = spectator.Screen();
        // Polls up to 40 times at 0.25 s, about 10 s in all, until the camera has moved 25 units
        // to the right.
        for (int i = 0; i < 40 && CameraX(screen) < 25; i++)
        {
            spectator.Do("wait 0.25");
            screen = spectator.Screen();
        }
        Assert.True(CameraX(screen) >= 25, screen);
        Assert.DoesNotContain("GameStartPanel/SpectateButton", screen);
        // Escape while spectating returns to the start panel without opening the menu.
        spectator.Do("key Escape");
        spectator.WaitFor("GameStartPanel/SpectateButton");
        Assert.DoesNotContain("MenuPopup", spectator.Screen());
        Assert.DoesNotContain("[Exception]", spectator.Log + player.Log);
    }

    [Fact]
    public void EscapeInGameTogglesTheMenuAndGoToMenuEndsTheRound()
    {
        using var server = ServerProcess.Start();
        using var game = GameClient.Joined(server);
        game.Do("click PlayButton");
        game.WaitFor("Canvas/SplitButton");
        // Escape opens the menu, and a second Escape closes it.
        game.Do("key Escape");
        game.WaitFor("MenuPopup/GoToMenuButton");
        game.Do("key Escape");
        game.Do("wait 0.5");
        Assert.DoesNotContain("MenuPopup", game.Screen());
        game.Do("key Escape");
        game.WaitFor("MenuPopup/GoToMenuButton");
        game.Do("click GoToMenuButton");
        // Going to the menu ends the round: the start panel's retry text shows, and after 1 s no
        // cell remains.
        game.WaitFor("Try again! Room online: 0");
        game.Do("wait 1");
        string screen = game.Screen();
        Assert.DoesNotContain("MenuPopup", screen);
        Assert.DoesNotContain("world CellsRoot/Cell(Clone)", screen);
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    [Fact]
    public void EscapeOnTheStartPanelClosesAnOpenChatFirstThenQuits()
    {
        using var server = ServerProcess.Start();
        using var game = GameClient.Joined(server);
        game.Do("click ChatOpenButton");
        game.WaitFor("ChatMain/ChatCloseButton");
        // With the chat open, the first Escape only closes the chat. The second, on the bare start
        // panel, makes the client end.
        game.Do("key Escape");
        game.Do("wait 1");
        string screen = game.Screen();
        Assert.DoesNotContain("ChatMain", screen);
        Assert.Contains("GameStartPanel/PlayButton", screen);
        game.Do("key Escape");
        Assert.True(game.Ended(10));
    }
}

/// <summary>J11: server messages, the rate prompt and the update popup.</summary>
[Collection("processes")]
public class MessagesTests
{
    [Fact]
    public void LoggingInAgainIntoARunningRoundResumesItAndAsksForARating()
    {
        using var server = ServerProcess.Start();
        using var first = GameClient.Joined(server);
        first.WaitFor("InfoMessage: Welcome to room en FFA 1");
        first.Do("click PlayButton");
        first.WaitFor("Canvas/SplitButton");
        // Copying the player's saved prefs into a fresh folder lets a second client log in as the
        // same player while the first is still playing.
        string folder = Directory.CreateTempSubdirectory("player").FullName;
        File.Copy(Path.Combine(first.DataFolder, "PlayerPrefs.json"), Path.Combine(folder, "PlayerPrefs.json"));
        using var again = GameClient.Start(server, folder);
        // again resumes the running round, so a cell with mass appears without pressing Play.
        again.WaitFor("world CellsRoot/Cell(Clone)/Mass");
        // The first client is closed, leaving again alone in the round.
        first.Dispose();
        again.Do("wait 0.5");
        string screen = again.Screen();
        Assert.Contains("InfoMessage: Welcome to room en FFA 1", screen);
        Assert.DoesNotContain("GameStartPanel/PlayButton", screen);
        // Only the resumed login prompts for a rating.
        Assert.Contains("Rate dialog stand-in", again.Log);
        Assert.DoesNotContain("Rate dialog stand-in", first.Log);
        Assert.DoesNotContain("[Exception]", again.Log);
    }

    [Fact]
    public void UpdatePopupOpensTheStoreAndCloses()
    {
        // The server list answers with this error code, which makes the client show the update
        // popup.
        using var server = ServerProcess.Start(new Dictionary<string, string> { ["SERVERLIST_ERROR_CODE"] = "100" });
        using var game = GameClient.Start(server);
        game.WaitFor("UpdatePopup/UpdateButton");
        game.Do("click UpdateButton");
        // The update button logs an OpenURL to a market details page.
        Assert.Contains("[Log] OpenURL market://details?id=", game.Log);
        game.Do("click UpdateCloseButton");
        Assert.DoesNotContain("UpdatePopup", game.Screen());
    }
}
