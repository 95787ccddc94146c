using System.Globalization;
using System.Text.RegularExpressions;
using Tests.Support;

namespace Tests;

/// <summary>J03-J07: play, move, split and shoot, eat, die and play again, against the stand-in server.</summary>
[Collection("processes")]
public class BattleTests
{
    const string OwnMass = @"world CellsRoot/Cell\(Clone\)/Mass \((-?[\d.]+), (-?[\d.]+)\): (\d+)";

    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>A player in the room's start panel, optionally with the mass boost bought (start mass 70).</summary>
    static GameClient Join(ServerProcess server, bool boost = false, string data = null)
    {
        var game = GameClient.Joined(server, data);
        if (boost)
        {
            game.Do("click ShopButton");
            game.Do("click BoostsTab");
            game.Do("click BuyMassBoostButton");
            game.WaitFor("MassBoost/Info/Time: 1h");
            game.Do("click ShopCloseButton");
        }
        return game;
    }

    /// <summary>Types the nick and presses Play; returns the screen once the own cell is there.</summary>
    static string Play(GameClient game, string nick)
    {
        game.Do("type NickInput " + nick);
        game.Do("click PlayButton");
        return game.WaitFor("Cell(Clone)/Mass");
    }

    static int Mass(string screen) => int.Parse(Regex.Match(screen, OwnMass).Groups[3].Value);

    /// <summary>Runs frames until the screen satisfies the condition, for at most the given seconds.</summary>
    static string WaitUntil(GameClient game, Func<string, bool> done, double seconds)
    {
        string screen = game.Screen();
        for (var until = DateTime.UtcNow.AddSeconds(seconds); !done(screen) && DateTime.UtcNow < until; screen = game.Screen())
            game.Do("wait 0.25");
        Assert.True(done(screen), screen + game.Log);
        return screen;
    }

    [Fact]
    public void PlayShowsOwnCellWithNickAndKeepsTheNick()
    {
        using var server = ServerProcess.Start();
        string data;
        using (var game = Join(server))
        {
            data = game.DataFolder;
            Play(game, "Alice");
            // The start panel fades out; the battle controls and the own cell with its nick stay.
            string screen = WaitUntil(game, s => !s.Contains("GameStartPanel/Title"), 2);
            Assert.Contains("world CellsRoot/Cell(Clone)/Nick (0.0, 0.0): Alice", screen);
            Assert.Contains("Canvas/SplitButton/Label: Split", screen);
            Assert.InRange(Mass(screen), 20, 29);
            Assert.DoesNotContain("[Exception]", game.Log);
        }
        using var again = GameClient.Start(server, data);
        again.WaitFor("GameStartPanel/NickInput/Text: Alice");
    }

    [Fact]
    public void FloatingJoystickDragMovesOwnCellAndTheCameraFollows()
    {
        // The fixed stick (drag JoystickBack) drives the eating test; here the floating one follows a drag anywhere.
        using var server = ServerProcess.Start();
        string data = Directory.CreateTempSubdirectory("player").FullName;
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"),
            "{\"TutorialComplete\":[\"int\",\"1\"],\"TutorialFirstStart\":[\"int\",\"0\"],\"FloatingJoystick\":[\"int\",\"1\"]}");
        using var game = Join(server, data: data);
        Play(game, "Mover");
        game.Do("drag TouchManager 100 0");
        string screen = WaitUntil(game, s => Num(Regex.Match(s, OwnMass).Groups[1].Value) > 10, 5);
        Assert.InRange(Num(Regex.Match(screen, OwnMass).Groups[2].Value), -1f, 1f);
        // The background follows the camera at 1/25 of its position.
        Assert.True(Num(Regex.Match(screen, @"Managers/Background \((-?[\d.]+),").Groups[1].Value) > 0.1f, screen);
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    [Fact]
    public void KeysShootTowardTheMouseAndADoubleTapSplits()
    {
        using var server = ServerProcess.Start();
        using var game = Join(server, boost: true);
        Assert.True(Mass(Play(game, "Shooter")) >= 70);
        // The mouse right of the screen centre aims the shot to the right; the shot takes 15 of the mass.
        game.Do("mouse 1200 360");
        game.Do("key W");
        const string Shot = @"CellsRoot/Mass\(Clone\)/Sprite \((-?[\d.]+), (-?[\d.]+)\)";
        string screen = WaitUntil(game, s => Regex.IsMatch(s, Shot) && Mass(s) < 70, 3);
        Assert.True(Num(Regex.Match(screen, Shot).Groups[1].Value) > 5, screen);

        // The split button switches the double tap from shooting to splitting.
        game.Do("click SplitButton");
        game.Do("click TouchManager");
        game.Do("click TouchManager");
        WaitUntil(game, s => Regex.Matches(s, OwnMass).Count == 2, 3);
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    [Fact]
    public void EatingFoodGrowsTheCellTheScoreAndTheCoins()
    {
        using var server = ServerProcess.Start();
        using var game = Join(server);
        Play(game, "Eater");
        // An outward square spiral over fresh food; every third food eaten gives a coin, which flies to the counter.
        string[] turns = { "100 0", "0 100", "-100 0", "0 -100" };
        string screen = game.Screen();
        int Coins() => int.Parse(Regex.Match(screen, @"Canvas/Coins: (\d+)").Groups[1].Value);
        for (int leg = 0; leg < 12 && Coins() <= 500; leg++)
        {
            game.Do("drag JoystickBack " + turns[leg % 4]);
            game.Do("wait " + (0.75 * (leg / 2 + 1)).ToString(CultureInfo.InvariantCulture));
            screen = game.Screen();
        }
        Assert.True(Coins() > 500, screen);
        Assert.True(Mass(screen) >= 29, screen);
        Assert.True(int.Parse(Regex.Match(screen, @"Score: (\d+)").Groups[1].Value) >= 29, screen);
        Assert.DoesNotContain("[Exception]", game.Log);
    }

    [Fact]
    public void TwoPlayersShareTheRoomAndTheEatenOneMayPlayAgain()
    {
        using var server = ServerProcess.Start();
        using var big = Join(server, boost: true);
        Play(big, "Big");
        using var small = Join(server, boost: true);
        Assert.Contains("GameStartPanel/Title: Players online: 1", small.Screen());
        Play(small, "Small");
        big.WaitFor("Cell(Clone)/Nick (0.0, 0.0): Small");
        small.WaitFor("Score: 7");

        // Both start at (0,0) with mass 70 or more; the shot leaves Small lighter, and Big eats it.
        small.Do("key W");
        small.WaitFor("Try again! Room online: 1");
        // The eaten cell shrinks away.
        string screen = WaitUntil(small, s => !s.Contains("Cell(Clone)/Nick (0.0, 0.0): Small"), 2);
        Assert.Contains("GameStartPanel/PlayButton/Label: Play", screen);
        string prefs = File.ReadAllText(Path.Combine(small.DataFolder, "PlayerPrefs.json"));
        Assert.True(int.Parse(Regex.Match(prefs, @"""MaxScore"":\[""int"",""(\d+)""\]").Groups[1].Value) >= 70, prefs);
        WaitUntil(big, s => Mass(s) > 120, 3);
        Assert.DoesNotContain("[Exception]", small.Log + big.Log);
    }
}

/// <summary>J06 in the game built in this process: packets handed to its NetworkManager as the receive thread does.</summary>
[Collection("engine")]
public class BattleInProcessTests
{
    public BattleInProcessTests() { Engine.Game(); }

    static void Receive(Packet packet)
    {
        typeof(NetworkManager).GetMethod("addInPacket", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(NetworkManager.Instance, new object[] { packet });
    }

    [Fact]
    public void FoodRemovedBeforeItIsMadeNeverAppears()
    {
        const int id = 999_000_001;
        Receive(WireTests.Decode<SpawnObjects>(WireTests.Frame(s =>
        {
            s.WriteC(0x02); s.WriteC(0x05);
            s.WriteC(0); s.WriteH(1);
            s.WriteC((byte)BattleObjectType.Food); s.WriteD(id); s.WriteH(1);
            WireTests.WriteHalf(s, 3f); WireTests.WriteHalf(s, 4f);
        })));
        Receive(WireTests.Decode<RemoveObject>(WireTests.Frame(s => { s.WriteC(0x02); s.WriteC(0x0C); s.WriteH(1); s.WriteD(id); })));
        UnityEngine.StandInPlayer.Wait(0.3f);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Food>(), f => f.FoodId == id);
    }
}
