// Stand-in for the chat server: WebSocket /chat on the HTTP port, speaking the JSON that
// ChatWindow sends and reads. A user joins a room (en, ru, eu) with the same access token as the
// game login, so chat users are game players (id, level, name, clan). Messages go to everyone in
// the room; friend and clan requests go to their target, and answers act as the TCP answers do.
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading.Channels;

class ChatUser
{
    public WebSocket Ws;
    public Channel<string> Out = Channel.CreateUnbounded<string>();
    public Account Acc;
    public string Room = "";

    public void Send(object msg) { Out.Writer.TryWrite(JsonSerializer.Serialize(msg)); }
}

static class Chat
{
    const int HistorySize = 20;
    static readonly List<ChatUser> users = new List<ChatUser>();
    static readonly Dictionary<string, List<(long time, Account from, string name, string text)>> history =
        new Dictionary<string, List<(long, Account, string, string)>>();

    public static bool SendTo(Account a, object msg)
    {
        bool sent = false;
        foreach (ChatUser u in users.Where(u => u.Acc == a))
        {
            u.Send(msg);
            sent = true;
        }
        return sent;
    }

    public static async Task Run(HttpListenerContext ctx)
    {
        var u = new ChatUser { Ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket };
        Task writer = WriteLoop(u);
        var buf = new byte[8192];
        var msg = new MemoryStream();
        try
        {
            while (u.Ws.State == WebSocketState.Open)
            {
                WebSocketReceiveResult res = await u.Ws.ReceiveAsync(buf, CancellationToken.None);
                if (res.MessageType == WebSocketMessageType.Close) break;
                msg.Write(buf, 0, res.Count);
                if (!res.EndOfMessage) continue;
                string text = Encoding.UTF8.GetString(msg.ToArray());
                msg.SetLength(0);
                lock (Game.Lock)
                {
                    try
                    {
                        Handle(u, JsonDocument.Parse(text).RootElement);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("chat: " + e.Message + " in " + text);
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        lock (Game.Lock) users.Remove(u);
        u.Out.Writer.TryComplete();
        await writer;
    }

    static async Task WriteLoop(ChatUser u)
    {
        try
        {
            await foreach (string s in u.Out.Reader.ReadAllAsync())
            {
                await u.Ws.SendAsync(Encoding.UTF8.GetBytes(s), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            await u.Ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
        catch (Exception)
        {
        }
    }

    static string Str(JsonElement e, string name) { return e.TryGetProperty(name, out JsonElement v) ? v.ToString() : ""; }
    static int Int(JsonElement e, string name) { return e.TryGetProperty(name, out JsonElement v) && v.TryGetInt32(out int i) ? i : -1; }
    static bool Bool(JsonElement e, string name) { return e.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.True; }

    static object Message((long time, Account from, string name, string text) m)
    {
        return new
        {
            action = "message", userId = m.from.Id, level = m.from.Level, name = m.name, message = m.text,
            secondsAgo = (int)(Game.Now() - m.time), clanId = m.from.ClanId, clanTag = Social.Tag(m.from),
        };
    }

    static void Handle(ChatUser u, JsonElement j)
    {
        string action = Str(j, "action");
        if (action == "join")
        {
            u.Acc = Game.GetAccount(Str(j, "deviceId"));
            u.Room = Str(j, "room");
            if (!users.Contains(u)) users.Add(u);
            foreach (var m in history.GetValueOrDefault(u.Room) ?? new List<(long, Account, string, string)>()) u.Send(Message(m));
            return;
        }
        Account a = u.Acc;
        if (a == null) return;
        switch (action)
        {
            case "message":
                string text = Str(j, "message").Trim(), name = Str(j, "name").Trim();
                if (text.Length < 2) return;
                var entry = (Game.Now(), a, name != "" ? name : a.Nick, text);
                if (!history.ContainsKey(u.Room)) history[u.Room] = new List<(long, Account, string, string)>();
                history[u.Room].Add(entry);
                if (history[u.Room].Count > HistorySize) history[u.Room].RemoveAt(0);
                foreach (ChatUser o in users.Where(o => o.Room == u.Room)) o.Send(Message(entry));
                break;
            case "report":
                Console.WriteLine("chat report by " + a.Id + " on " + Int(j, "userId") + " (" + Str(j, "nick") + "): " + Str(j, "message"));
                break;
            case "requestFriend":
                Social.ChatFriendRequest(a, Int(j, "targetId"));
                break;
            case "friendAnswer":
                Social.AnswerFriend(a, -1, Bool(j, "answer") ? 0 : 1, Int(j, "requesterId"));
                break;
            case "requestClanInvite":
                Social.Invite(a, Int(j, "targetId"), true);
                break;
            case "clanInviteAnswer":
                Account inviter = Game.Find(Int(j, "requesterId"));
                if (inviter != null) Social.AnswerInvite(a, inviter.ClanId, Bool(j, "answer"));
                break;
            default:
                Console.WriteLine("chat: unknown action " + action);
                break;
        }
    }
}
