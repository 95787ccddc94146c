using UnityEngine;

namespace Tests.Support;

/// <summary>The stand-in engine in this test process, started once with an empty scene and its own data folder.</summary>
public static class Engine
{
    static readonly object gate = new object();
    static bool started;

    public static void Ensure()
    {
        lock (gate)
        {
            if (started) return;
            StandInPlayer.Start(Directory.CreateTempSubdirectory("engine").FullName, () => { });
            started = true;
        }
    }

    static ServerProcess gameServer;

    /// <summary>The whole game (the start class's scene) in this process, logged in to a stand-in server kept
    /// for the process, which it returns. Built once: the game keeps static caches, so a second build breaks it.</summary>
    public static ServerProcess Game()
    {
        lock (gate)
        {
            if (gameServer != null) return gameServer;
            Ensure();
            gameServer = ServerProcess.Start();
            AppDomain.CurrentDomain.ProcessExit += (_, _) => gameServer.Dispose();
            PlayerPrefs.SetInt("TutorialComplete", 1);
            Environment.SetEnvironmentVariable("WWW_HOST_MAP", gameServer.HostMap);
            GameScene.Build();
            if (!RunUntil(() => GameBoard.accInfo.level > 0, 15)) throw new TimeoutException("the game did not log in");
            return gameServer;
        }
    }

    /// <summary>Runs frames until the condition holds or the seconds pass.</summary>
    public static bool RunUntil(Func<bool> condition, double seconds = 5)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition() && DateTime.UtcNow < until) StandInPlayer.Tick();
        return condition();
    }
}

[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }
