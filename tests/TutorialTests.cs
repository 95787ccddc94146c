using System.Globalization;
using System.Text.RegularExpressions;
using Tests.Support;

namespace Tests;

/// <summary>J20: the tutorial's seven steps in the offline arena, Skip, and the battle after it.</summary>
[Collection("processes")]
public class TutorialTests
{
    [Fact]
    public void FirstRunWalksTheSevenStepsThenPlays()
    {
        using var server = ServerProcess.Start();
        using var game = GameClient.Start(server, tutorialDone: false);
        string screen = game.WaitFor("WelcomePanel");
        Assert.DoesNotContain("SkipButton", screen);
        ToVirusStep(game);
        ToPlayerSplitStep(game);
        game.Do("click SplitOkButton");
        game.Do("click SplitButton");
        DoubleTap(game);
        game.WaitFor("FinishPanel/TutorialPlayButton", 10);
        game.Do("click TutorialPlayButton");
        game.WaitFor("GameStartPanel/Title: Players online");
        Assert.Contains("\"TutorialComplete\":[\"int\",\"1\"]", File.ReadAllText(Path.Combine(game.DataFolder, "PlayerPrefs.json")));
        game.Do("click PlayButton");
        Assert.Contains("Cell(Clone)/Mass (0.0, 0.0): 20", game.WaitFor("Cell(Clone)/Mass"));
        Assert.DoesNotContain("TutorialFadePanel", game.Screen());
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    /// <summary>A start after a first one that left the tutorial at its joystick step: the welcome panel shows Skip.</summary>
    static GameClient SecondStart(ServerProcess server)
    {
        string folder;
        using (var first = GameClient.Start(server, tutorialDone: false))
        {
            first.WaitFor("WelcomePanel");
            first.Do("click NextButton");
            first.WaitFor("JoystickPanel");
            folder = first.DataFolder;
        }
        var game = GameClient.Start(server, folder, tutorialDone: false);
        Assert.Contains("TutorialFadePanel/SkipButton", game.WaitFor("WelcomePanel"));
        return game;
    }

    [Fact]
    public void SkipInALaterStepOfASecondStartEndsTheTutorialOnce()
    {
        using var server = ServerProcess.Start();
        using var game = SecondStart(server);
        string folder = game.DataFolder;
        game.Do("click NextButton");
        game.Do("drag JoystickBack 80 0");
        game.WaitFor("EatPanel");
        game.Do("click SkipButton");
        game.WaitFor("GameStartPanel/Title: Players online");
        Assert.DoesNotContain("TutorialFadePanel", game.Screen());
        Assert.Contains("\"TutorialComplete\":[\"int\",\"1\"]", File.ReadAllText(Path.Combine(folder, "PlayerPrefs.json")));
        // The finished joystick step must not end the tutorial a second time.
        Assert.Single(Regex.Matches(game.Log, "tutorialTime \\{sceneName=scene_2,"));
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    /// <summary>Skip after the OK of a split step: in the battle then, the split button's mode switch is the
    /// battle's alone.</summary>
    [Theory]
    [InlineData("VirusOkButton")]
    [InlineData("SplitOkButton")]
    public void SkipAfterASplitStepsOkLeavesTheSplitButtonToTheBattle(string ok)
    {
        using var server = ServerProcess.Start();
        using var game = SecondStart(server);
        ToVirusStep(game);
        if (ok == "SplitOkButton")
            ToPlayerSplitStep(game);
        game.Do("click " + ok);
        game.Do("click SkipButton");
        game.WaitFor("GameStartPanel/Title: Players online");
        game.Do("click PlayButton");
        game.WaitFor("Cell(Clone)/Mass");
        int before = game.Log.Length;
        game.Do("click SplitButton");
        game.Do("wait 0.3");
        Assert.DoesNotContain("[Exception]", game.Log.Substring(before));
    }

    /// <summary>From the welcome panel through the joystick, eating and mass steps to the virus step's panel.</summary>
    static void ToVirusStep(GameClient game)
    {
        game.Do("click NextButton");
        game.WaitFor("JoystickPanel");
        game.Do("drag JoystickBack 80 0");
        game.WaitFor("EatPanel");
        game.Do("click EatStartButton");
        Chase(game, "Food", "MassPanel", 40);
        game.Do("click MassOkButton");
        game.Do("wait 3");
        Chase(game, "Mass", "VirusSplitPanel", 30);
    }

    /// <summary>Through the virus step (the mode switch, four shots, eating the pieces) to the player split step's panel.</summary>
    static void ToPlayerSplitStep(GameClient game)
    {
        game.Do("click VirusOkButton");
        game.Do("click SplitButton");
        for (int i = 0; i < 4; i++)
            DoubleTap(game);
        game.WaitFor("VirusEatPanel", 10);
        Chase(game, "Cell", "PlayerSplitPanel", 40);
    }

    /// <summary>Two clicks on the board in a row: a double tap at the screen centre.</summary>
    static void DoubleTap(GameClient game)
    {
        game.Do("click TouchManager");
        game.Do("click TouchManager");
        game.Do("wait 0.4");
    }

    /// <summary>Steers the own cell (the one nearest its last place) toward the nearest world object of
    /// the kind until the screen shows the text.</summary>
    static void Chase(GameClient game, string kind, string until, double seconds)
    {
        var me = (x: 0.0, y: 0.0);
        for (var end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; game.Do("wait 0.3"))
        {
            string screen = game.Screen();
            if (screen.Contains(until)) return;
            var cells = Positions(screen, "Cell");
            if (cells.Count == 0) continue;
            me = cells.MinBy(c => Distance(c, me));
            var targets = Positions(screen, kind).Where(t => t != me).ToList();
            if (targets.Count == 0) continue;
            var to = targets.MinBy(t => Distance(t, me));
            double d = Math.Max(Distance(to, me), 0.01);
            game.Do(FormattableString.Invariant($"drag JoystickBack {Math.Round(80 * (to.x - me.x) / d)} {Math.Round(80 * (to.y - me.y) / d)}"));
        }
        game.WaitFor(until, 0);
    }

    static List<(double x, double y)> Positions(string screen, string kind) =>
        Regex.Matches(screen, $@"world \S*{kind}\(Clone\)(?:/Sprite)? \((-?[\d.]+), (-?[\d.]+)\)")
            .Select(m => (double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)))
            .ToList();

    static double Distance((double x, double y) a, (double x, double y) b) => Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
}
