// Stand-in for the game's servers, one program on 127.0.0.1: the server list over HTTP, the chat
// over WebSocket on the same port, and the game over TCP.
// Usage: Server [--http-port 8085] [--game-port 28513]
using System.Net;
using System.Net.Sockets;

static class Program
{
    public static int HttpPort = 8085, GamePort = 28513;

    static int Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--http-port") HttpPort = int.Parse(args[i + 1]);
            if (args[i] == "--game-port") GamePort = int.Parse(args[i + 1]);
        }
        var http = new HttpListener();
        http.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
        http.Start();
        var game = new TcpListener(IPAddress.Loopback, GamePort);
        game.Start();
        Game.Start();
        Console.WriteLine("listening http " + HttpPort + " game " + GamePort);
        _ = Game.Accept(game);
        while (true)
        {
            HttpListenerContext ctx = http.GetContext();
            _ = Task.Run(() => Serve(ctx));
        }
    }

    static async Task Serve(HttpListenerContext ctx)
    {
        try
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (path == "/chat" && ctx.Request.IsWebSocketRequest)
            {
                await Chat.Run(ctx);
                return;
            }
            byte[] body = System.Text.Encoding.UTF8.GetBytes(path == "/serverlist.php" ? ServerList.Json() : "not found");
            ctx.Response.StatusCode = path == "/serverlist.php" ? 200 : 404;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body);
            ctx.Response.Close();
        }
        catch (Exception e)
        {
            Console.WriteLine("http: " + e.Message);
        }
    }
}
