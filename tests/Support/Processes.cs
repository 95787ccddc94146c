using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Tests.Support;

/// <summary>Runs a program beside the tests (host.dll or Server.dll) and talks to it over its standard streams.</summary>
public abstract class ChildProcess : IDisposable
{
    protected readonly Process process;
    readonly StringBuilder errors = new StringBuilder();
    readonly BlockingQueue lines = new BlockingQueue();

    protected ChildProcess(string dll, string arguments, IDictionary<string, string> environment = null)
    {
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, dll)}\" {arguments}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        foreach (var pair in environment ?? new Dictionary<string, string>())
            start.Environment[pair.Key] = pair.Value;
        process = Process.Start(start);
        process.OutputDataReceived += (_, e) => lines.Add(e.Data);
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    /// <summary>Everything the program wrote to standard error so far (the game's log).</summary>
    public string Log { get { lock (errors) return errors.ToString(); } }

    /// <summary>The next line of standard output, or null when the program ended or the time ran out.</summary>
    protected string ReadLine(TimeSpan timeout) => lines.Take(timeout);

    bool disposed;

    public virtual void Dispose()
    {
        if (disposed) return;
        disposed = true;
        try { if (!process.HasExited) process.Kill(true); } catch (InvalidOperationException) { }
        process.WaitForExit(5000);
        process.Dispose();
    }

    sealed class BlockingQueue
    {
        readonly Queue<string> items = new Queue<string>();
        bool ended;

        public void Add(string line)
        {
            lock (items)
            {
                if (line == null) ended = true; else items.Enqueue(line);
                Monitor.PulseAll(items);
            }
        }

        public string Take(TimeSpan timeout)
        {
            var until = DateTime.UtcNow + timeout;
            lock (items)
            {
                while (items.Count == 0 && !ended)
                {
                    var left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(items, left)) return null;
                }
                return items.Count > 0 ? items.Dequeue() : null;
            }
        }
    }
}

/// <summary>The stand-in servers (stubs/Server) on free ports of this machine.</summary>
public sealed class ServerProcess : ChildProcess
{
    public readonly int HttpPort, GamePort;

    ServerProcess(int httpPort, int gamePort, IDictionary<string, string> environment)
        : base("Server.dll", $"--http-port {httpPort} --game-port {gamePort}", environment)
    {
        HttpPort = httpPort;
        GamePort = gamePort;
        string line;
        while ((line = ReadLine(TimeSpan.FromSeconds(30))) != null && !line.StartsWith("listening")) { }
        if (line == null) throw new InvalidOperationException("server did not start: " + Log);
    }

    /// <summary>Reads the server's output until a line holds the text; that line, or null when the time ran out.</summary>
    public string WaitForLine(string text, double seconds = 10)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        string line;
        while ((line = ReadLine(until - DateTime.UtcNow)) != null)
            if (line.Contains(text)) return line;
        return null;
    }

    public static ServerProcess Start(IDictionary<string, string> environment = null) =>
        new ServerProcess(FreePort(), FreePort(), environment);

    /// <summary>A new server on this one's ports, once this one was stopped (the game reconnects to it).</summary>
    public ServerProcess Restart() => new ServerProcess(HttpPort, GamePort, null);

    /// <summary>WWW_HOST_MAP that sends the game's server list request to this server.</summary>
    public string HostMap => $"serverlist.example=http://127.0.0.1:{HttpPort}";

    internal static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>One player: the game started through host.dll with its own data folder, driven by typed commands.</summary>
public sealed class GameClient : ChildProcess
{
    public readonly string DataFolder;

    GameClient(string dataFolder, IDictionary<string, string> environment)
        : base("host.dll", $"--data \"{dataFolder}\"", environment)
    {
        DataFolder = dataFolder;
    }

    /// <summary>Starts a player; with a server its list is fetched from it, else no server is reachable.
    /// tutorialDone presets the data folder as a player who finished the tutorial before; hostMap, when given,
    /// sends the server list request elsewhere.</summary>
    public static GameClient Start(ServerProcess server = null, string dataFolder = null, bool tutorialDone = true, string hostMap = null)
    {
        dataFolder ??= Directory.CreateTempSubdirectory("player").FullName;
        string prefs = Path.Combine(dataFolder, "PlayerPrefs.json");
        if (tutorialDone && !File.Exists(prefs))
            File.WriteAllText(prefs, "{\"TutorialComplete\":[\"int\",\"1\"],\"TutorialFirstStart\":[\"int\",\"0\"]}");
        var environment = new Dictionary<string, string>();
        environment["WWW_HOST_MAP"] = hostMap ?? (server != null ? server.HostMap : "serverlist.example=http://127.0.0.1:9");
        return new GameClient(dataFolder, environment);
    }

    /// <summary>A player whose start panel has joined the server's room.</summary>
    public static GameClient Joined(ServerProcess server, string dataFolder = null)
    {
        var client = Start(server, dataFolder);
        client.WaitFor("Players online");
        return client;
    }

    /// <summary>Sends one command and returns what it printed before its [ok]; fails on [error].</summary>
    public string Do(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
        var output = new StringBuilder();
        string line;
        while ((line = ReadLine(TimeSpan.FromSeconds(60))) != null)
        {
            if (line == "[ok]") return output.ToString();
            if (line.StartsWith("[error]")) throw new InvalidOperationException(command + ": " + line + "\n" + Log);
            output.AppendLine(line);
        }
        throw new TimeoutException(command + ": no answer\n" + Log);
    }

    /// <summary>Sends the commands one after another.</summary>
    public void Run(params string[] commands)
    {
        foreach (string c in commands) Do(c);
    }

    public string Screen() => Do("screen");

    /// <summary>Whether the game ended by itself within the given seconds.</summary>
    public bool Ended(double seconds) => process.WaitForExit(TimeSpan.FromSeconds(seconds));

    /// <summary>Runs frames until the screen holds the text, for at most the given seconds.</summary>
    public string WaitFor(string text, double seconds = 15)
    {
        string screen = Screen();
        for (double waited = 0; !screen.Contains(text) && waited < seconds; waited += 0.25)
        {
            Do("wait 0.25");
            screen = Screen();
        }
        if (!screen.Contains(text)) throw new TimeoutException($"'{text}' not shown:\n{screen}\n{Log}");
        return screen;
    }
}

/// <summary>Tests that start the game or the servers run one at a time: the machine has two cores.</summary>
[CollectionDefinition("processes", DisableParallelization = true)]
public class ProcessesCollection { }
