// Stand-in for the server-list web service: GET /serverlist.php answers the config JSON that
// GameBoard.DownloadServerlist and ServersHolder.Refresh read (clusters en/ru/eu, each with one
// server on this machine and an FFA and a Team room; the chat address; the ads system).
// Setting: env SERVERLIST_ERROR_CODE (e.g. 100) makes the answer carry that error_code.
using System.Text.Json;

static class ServerList
{
    public static string Json()
    {
        string err = Environment.GetEnvironmentVariable("SERVERLIST_ERROR_CODE");
        if (!string.IsNullOrEmpty(err))
        {
            return JsonSerializer.Serialize(new { error_code = int.TryParse(err, out int code) ? code : 100, error_msg = "Client outdated, please update" });
        }
        var clusters = new Dictionary<string, object>();
        lock (Game.Lock)
        {
            foreach (string c in Room.Clusters)
            {
                var rooms = Room.All.Where(r => r.Cluster == c).ToList();
                int online = rooms.Sum(r => r.Sessions.Count);
                var server = new
                {
                    server_id = Room.ServerId, protocol = 19, ip = "127.0.0.1", host = "127.0.0.1", port = Program.GamePort,
                    https = "http://127.0.0.1:" + Program.HttpPort, online,
                    rooms = rooms.Select(r => new { id = r.Id, index = r.Index, type = r.Type, online = r.Sessions.Count }),
                };
                clusters[c] = new { online, desc = c.ToUpper(), servers = new[] { server } };
            }
        }
        string ws = "ws://127.0.0.1:" + Program.HttpPort + "/chat";
        // No error_code on success: the client treats the mere presence of error_code as an error.
        return JsonSerializer.Serialize(new { clusters, chat = new { uri = ws, secureUri = ws, rooms = "en,ru,eu" }, ads = "unity" });
    }
}
