/*
 * Tests the settings window and linked accounts with GameClient processes on a ServerProcess.
 * OpenSettings starts a client, waits for its 500 coins as a sign it is ready, and opens settings.
 * PlayerId reads the id from the about page. Several tests keep a client's data folder and start a
 * second client on it. This checks what survives a restart, and what happens when two folders
 * belong to the same linked user.
 */
using System.Text.RegularExpressions;
using Tests.Support;

namespace Tests;

/// <summary>J18 settings (toggles, language, about page, links) and J19 linked accounts.</summary>
[Collection("processes")]
public class SettingsAccountsTests
{
    /// <summary>
    /// Passes dataFolder through to GameClient.Start. The caller owns the returned client and must
    /// dispose it.
    /// </summary>
    static GameClient OpenSettings(ServerProcess server, string dataFolder = null)
    {
        var game = GameClient.Start(server, dataFolder);
        game.WaitFor("Canvas/Coins: 500");
        game.Do("click SettingsButton");
        return game;
    }

    /// <summary>
    /// Switches to the about tab, waits for the PlayerId line and returns its digits.
    /// </summary>
    static string PlayerId(GameClient game)
    {
        game.Do("click SettingsAboutTab");
        return Regex.Match(game.WaitFor("AboutPage/PlayerId: "), @"AboutPage/PlayerId: (\d+)").Groups[1].Value;
    }

    [Fact]
    public void TogglesAreSavedAndAppliedAcrossRestartAndAboutShowsPlayerAndLinks()
    {
        using var server = ServerProcess.Start();
        string folder;
        using (var game = OpenSettings(server))
        {
            folder = game.DataFolder;
            // Clicks each of the six toggles once.
            foreach (string toggle in new[] { "Effects", "ControlsSwap", "ControlsV2", "FloatingJoystick", "HandBrake", "PingFps" })
                game.Do("click " + toggle + "Toggle");
            // With PingFps on, the FPS counter appears on the canvas, and the Feed label is
            // checked on the same screen.
            Assert.Contains("Canvas/FeedButton/Label: Feed", game.WaitFor("Canvas/Fps: FPS:"));
            game.Do("click SettingsAboutTab");
            string about = game.WaitFor("AboutPage/Help2: ");
            // After these toggles, Help1 is missing from the about page while Help2 shows.
            Assert.DoesNotContain("AboutPage/Help1", about);
            Assert.Matches(@"AboutPage/PlayerId: \d+", about);
            Assert.Contains("AboutPage/PlayerLevel: Level: 5", about);
            Assert.Contains("AboutPage/AppVersion: App version: 1.9.4", about);
            game.Do("click GoogleButton");
            game.Do("click VKButton");
            game.Do("click FBButton");
            Assert.Contains("OpenURL market://details?id=", game.Log);
            Assert.Contains("OpenURL https://vk.com/", game.Log);
            Assert.Contains("OpenURL https://www.facebook.com/", game.Log);
            Assert.DoesNotContain("[Exception]", game.Log);
        }
        // The prefs file is read after the client is disposed. Its keys pair with the toggles by
        // position but differ in name, so Effects is saved as LowPhysics and ControlsSwap as
        // ControlSwap, each stored as int 1.
        string prefs = File.ReadAllText(Path.Combine(folder, "PlayerPrefs.json"));
        foreach (string key in new[] { "LowPhysics", "ControlSwap", "ControlsV2", "FloatingJoystick", "HandBrake", "PingFps" })
            Assert.Contains($"\"{key}\":[\"int\",\"1\"]", prefs);

        // A client restarted on the same folder shows the FPS counter and the same about page with
        // no click. Turning PingFps off hides the counter within 0.1 s.
        using var again = GameClient.Start(server, folder);
        again.WaitFor("Canvas/Fps: FPS:");
        again.Do("click SettingsButton");
        again.Do("click SettingsAboutTab");
        Assert.DoesNotContain("AboutPage/Help1", again.WaitFor("AboutPage/Help2: "));
        again.Do("click SettingsMainTab");
        again.Do("click PingFpsToggle");
        again.Do("wait 0.1");
        Assert.DoesNotContain("Canvas/Fps:", again.Screen());
    }

    [Fact]
    public void WithEffectsOffCellsPlayWithoutErrors()
    {
        using var server = ServerProcess.Start();
        using var game = OpenSettings(server);
        // Effects is switched, then a round is played for 1 s.
        game.Do("click EffectsToggle");
        game.Do("click SettingsCloseButton");
        game.Do("click PlayButton");
        game.WaitFor("world CellsRoot/Cell(Clone)");
        game.Do("wait 1");
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    [Fact]
    public void LanguageSwitchRetranslatesLabelsAndTabsAndIsKept()
    {
        using var server = ServerProcess.Start();
        string folder;
        using (var game = OpenSettings(server))
        {
            folder = game.DataFolder;
            // Switching to Russian retranslates both the settings labels and the main screen
            // buttons at once.
            game.Do("click RussianButton");
            string screen = game.Screen();
            Assert.Contains("SettingsTabs/SettingsMainTab/Label: Настройки", screen);
            Assert.Contains("SettingsTabs/SettingsAccountTab/Label: Аккаунт", screen);
            Assert.Contains("MainPage/EffectsToggle/Label: Эффекты", screen);
            Assert.Contains("FriendsButton/Label: Друзья", screen);
            Assert.Contains("PlayButton/Label: Играть", screen);
        }
        // The language is kept across a restart, and switching back to English retranslates
        // everything again.
        using var again = OpenSettings(server, folder);
        Assert.Contains("SettingsTabs/SettingsAboutTab/Label: Об игре", again.Screen());
        again.Do("click EnglishButton");
        string english = again.Screen();
        Assert.Contains("SettingsTabs/SettingsAboutTab/Label: About", english);
        Assert.Contains("FriendsButton/Label: Friends", english);
        Assert.DoesNotContain("[Exception]", again.Log);
    }

    [Fact]
    public void LinkShowsNameAndIdUnlinkRemovesItAndTheLastAccountIsGuarded()
    {
        using var server = ServerProcess.Start();
        using var game = OpenSettings(server);
        // The linked account's user name is expected to be "Player " plus the data folder's name.
        string name = "Player " + Path.GetFileName(game.DataFolder);
        game.Do("click SettingsAccountTab");
        game.Do("click FacebookLinkButton");
        string screen = game.WaitFor("FacebookUnlinkButton");
        Assert.Contains("FacebookUserName: " + name, screen);
        Assert.Matches(@"FacebookUserId: \d+", screen);

        // Unlinking the only linked account is refused with a popup; after OK, the account stays
        // linked.
        game.Do("click FacebookUnlinkButton");
        screen = game.WaitFor("AccountRemoveLastPopup/RemoveLastText");
        Assert.Contains("FacebookUnlinkButton", screen);
        game.Do("click RemoveLastOkButton");
        Assert.DoesNotContain("AccountRemoveLastPopup", game.Screen());

        // With Twitter linked too, Facebook can be unlinked without the popup.
        game.Do("click TwitterLinkButton");
        Assert.Contains("TwitterUserName: " + name, game.WaitFor("TwitterUnlinkButton"));
        game.Do("click FacebookUnlinkButton");
        screen = game.WaitFor("FacebookLinkButton");
        Assert.DoesNotContain("FacebookUserName", screen);
        Assert.Contains("TwitterUnlinkButton", screen);
        Assert.DoesNotContain("AccountRemoveLastPopup", screen);
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    [Fact]
    public void SameUserOnASecondDeviceMeetsMergeThenSwapsToTheLinkedPlayer()
    {
        // One user signed in on two devices: two data folders of the same name.
        using var server = ServerProcess.Start();
        // Both devices use a folder named alice under different parents. They sign in as the same
        // user, whose name shows as Player alice.
        string root = Directory.CreateTempSubdirectory("devices").FullName;
        string first;
        using (var one = OpenSettings(server, Directory.CreateDirectory(Path.Combine(root, "one", "alice")).FullName))
        {
            first = PlayerId(one);
            one.Do("click SettingsAccountTab");
            one.Do("click FacebookLinkButton");
            one.WaitFor("FacebookUnlinkButton");
        }

        using var two = OpenSettings(server, Directory.CreateDirectory(Path.Combine(root, "two", "alice")).FullName);
        // The second device starts as a new player with a different id.
        Assert.NotEqual(first, PlayerId(two));
        two.Do("click SettingsAccountTab");
        two.Do("click FacebookLinkButton");
        // Facebook is already linked from device one, so linking it here only offers to use the
        // remote progress at level 5. Cancel leaves it unlinked.
        string screen = two.WaitFor("AcceptRemoteButton/Label: Use progress of the account (level 5)");
        Assert.DoesNotContain("AcceptLocalButton", screen);
        two.Do("click MergeCancelButton");
        Assert.DoesNotContain("FacebookUserName", two.WaitFor("FacebookLinkButton"));

        // Once Twitter is linked locally, linking Facebook asks to swap to the linked player
        // instead of merging.
        two.Do("click TwitterLinkButton");
        two.WaitFor("TwitterUnlinkButton");
        two.Do("click FacebookLinkButton");
        two.WaitFor("SwapMessage: This account already has a player of level 5");
        // After OK, the loop waits up to 60 times 0.25 s, about 15 s, for the log to report the
        // first device's player id. The settings then show that id, Facebook linked as Player
        // alice, and Twitter no longer linked.
        two.Do("click SwapOkButton");
        // The game takes the linked player's key and reconnects as that player.
        for (int i = 0; i < 60 && !two.Log.Contains($"Player ID: {first}\n"); i++)
            two.Do("wait 0.25");
        two.Do("click SettingsButton");
        Assert.Equal(first, PlayerId(two));
        two.Do("click SettingsAccountTab");
        screen = two.WaitFor("FacebookUnlinkButton");
        Assert.Contains("FacebookUserName: Player alice", screen);
        Assert.Contains("TwitterLinkButton", screen);
        Assert.DoesNotContain("[Exception]", two.Log);
    }
}
