// The engine's part: hands the game's start class to the stand-in player (stubs/UnityEngine).
public static class Program
{
    public static int Main(string[] args)
    {
        return UnityEngine.StandInPlayer.Run(args, GameScene.Build);
    }
}
