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
