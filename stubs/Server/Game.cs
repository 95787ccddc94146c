// Stand-in for the game server (TCP): framing, sessions, login, accounts kept in memory, and the
// dispatch of every request the client sends. All state sits behind Game.Lock.
using System.Net.Sockets;
using System.Threading.Channels;

class Account
{
    public int Id, Coins = 500, Level = 5, VideosLeft = 6, VideoDay, SelectedSkin, ClanId;
    public string Token, Name = "";
    public long Exp, MassBoostUntil, UnionBoostUntil, ShowMassUntil, LastSeen;
    public bool SkinsUnlocked;
    public Dictionary<int, int> Smiles = new Dictionary<int, int>();
    public Dictionary<int, long> SkinUntil = new Dictionary<int, long>();
    public Dictionary<int, string> Friends = new Dictionary<int, string>();
    public Dictionary<int, (string id, string name)> Links = new Dictionary<int, (string, string)>();
    public Session Session;

    // The name others see; a player who never played has none yet.
    public string Nick { get { return Name != "" ? Name : "Player " + Id; } }
}

class Session
{
    public TcpClient Tcp;
    public Channel<byte[]> Out = Channel.CreateUnbounded<byte[]>();
    public Account Acc;
    public Room Room;
    public bool Playing;
    public int Key, Skin, Material, Team, FoodEaten;
    public string Nick = "";
    public byte R, G, B;
    public float TX, TY, Norm;

    public void Send(PacketWriter w) { Out.Writer.TryWrite(w.ToArray()); }

    public async Task WriteLoop()
    {
        try
        {
            NetworkStream st = Tcp.GetStream();
            await foreach (byte[] b in Out.Reader.ReadAllAsync())
            {
                await st.WriteAsync(b);
            }
        }
        catch (Exception)
        {
        }
    }
}

static class Game
{
    public static readonly object Lock = new object();
    public static Dictionary<string, Account> ByToken = new Dictionary<string, Account>();
    public static Dictionary<int, Account> ById = new Dictionary<int, Account>();
    static int nextPlayerId = 1;

    public static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

    public static void Start()
    {
        int id = 1;
        foreach (string c in Room.Clusters)
        {
            Room.All.Add(new Room { Id = id++, Cluster = c, Type = Room.FFA, Index = 1 });
            Room.All.Add(new Room { Id = id++, Cluster = c, Type = Room.Team, Index = 1 });
        }
        new Thread(() =>
        {
            for (long n = 0; ; n++)
            {
                Thread.Sleep(1000 / Room.TicksPerSecond);
                lock (Lock)
                {
                    foreach (Room r in Room.All)
                    {
                        if (r.Sessions.Count > 0) r.Tick(1f / Room.TicksPerSecond);
                    }
                    if (n % Room.TicksPerSecond == 0) Social.CheckDissolve();
                }
            }
        }) { IsBackground = true }.Start();
    }

    public static Account GetAccount(string token)
    {
        if (string.IsNullOrEmpty(token)) token = Guid.NewGuid().ToString("N");
        if (!ByToken.TryGetValue(token, out Account a))
        {
            a = new Account { Id = nextPlayerId++, Token = token, LastSeen = Now() };
            ByToken[token] = a;
            ById[a.Id] = a;
        }
        return a;
    }

    public static Account Find(int id) { return ById.TryGetValue(id, out Account a) ? a : null; }

    public static async Task Accept(TcpListener listener)
    {
        while (true)
        {
            TcpClient c = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Run(c));
        }
    }

    static async Task Run(TcpClient tcp)
    {
        tcp.NoDelay = true;
        var s = new Session { Tcp = tcp, Key = Random.Shared.Next(1, int.MaxValue) };
        _ = s.WriteLoop();
        s.Send(new PacketWriter(0x0000).D(s.Key).D(0x0100007F).D(Program.GamePort));
        NetworkStream st = tcp.GetStream();
        byte[] len = new byte[2];
        try
        {
            while (true)
            {
                await st.ReadExactlyAsync(len);
                int n = BitConverter.ToUInt16(len) - 2;
                if (n < 2) break;
                byte[] buf = new byte[n];
                await st.ReadExactlyAsync(buf);
                lock (Lock)
                {
                    try
                    {
                        Handle(s, buf);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("packet " + (buf[0] | buf[1] << 8).ToString("X4") + ": " + e.Message);
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        lock (Lock)
        {
            s.Room?.Leave(s);
            if (s.Acc != null)
            {
                s.Acc.LastSeen = Now();
                if (s.Acc.Session == s) s.Acc.Session = null;
            }
        }
        s.Out.Writer.TryComplete();
        tcp.Close();
    }

    // Opcodes read as the client writes them: first byte group, second byte id (0xIIGG).
    static void Handle(Session s, byte[] buf)
    {
        int op = buf[0] | buf[1] << 8;
        var r = new PacketReader(buf, 2);
        if (op == 0x7001)
        {
            s.Send(new PacketWriter(0x7101));
            return;
        }
        if (op == 0x0100)
        {
            Login(s, r);
            return;
        }
        Account a = s.Acc;
        if (a == null) return;
        switch (op)
        {
            case 0x0501: Shop.Buy(a, r); break;
            case 0x0702: s.Room?.Play(s, r.Utf8(), r.D(), r.D(), (byte)r.C(), (byte)r.C(), (byte)r.C()); break;
            case 0x0802: s.TX = r.F(); s.TY = r.F(); s.Norm = r.F(); break;
            case 0x0D02: s.Room?.Action(s, r.F(), r.F(), r.C(), r.H()); break;
            case 0x1002: s.Room?.EndRound(s); break;
            case 0x0103: Shop.SyncInApp(a, r); break;
            case 0x0104: Social.AddFriend(a, r.D(), r.Utf8(), r.C() == 1); break;
            case 0x0304: Social.AnswerFriend(a, r.D(), r.D(), r.D()); break;
            case 0x0504: Social.EditFriend(a, r.D(), r.Utf8()); break;
            case 0x0604: Social.RemoveFriend(a, r.D()); break;
            case 0x0704: s.Send(Social.FriendList(a)); break;
            case 0x0804: Shop.Link(a, r.C(), r.C(), r.Utf8(), r.Ascii(), r.Utf8()); break;
            case 0x0904: Shop.Unlink(a, r.C()); break;
            case 0x0105: s.Send(Social.ClanInfo(r.D())); break;
            case 0x0305: Social.Kick(a, r.D()); break;
            case 0x0505: Social.Dissolve(a, true); break;
            case 0x0605: Social.Dissolve(a, false); break;
            case 0x0705: Social.CreateClan(a, r.Utf8(), r.Utf8(), r.Utf8()); break;
            case 0x0905: Social.Invite(a, r.D(), false); break;
            case 0x0A05: Social.AnswerInvite(a, r.D(), r.C() == 1); break;
            case 0x0B05: Social.Leave(a); break;
            case 0x0C05: Social.EditClan(a, r.C(), r.Utf8()); break;
            default: Console.WriteLine("unhandled packet " + op.ToString("X4") + " from " + a.Id); break;
        }
    }

    // out_AuthLogin: D key (from KeyPacket), D version, ASCII access token, D room, D room type, D referer.
    static void Login(Session s, PacketReader r)
    {
        int key = r.D(), version = r.D();
        string token = r.Ascii();
        int roomId = r.D(), roomType = r.D();
        if (version != 19 || key != s.Key || s.Acc != null)
        {
            s.Send(new PacketWriter(0x0200).D(version != 19 ? 1 : 2).D(0));
            return;
        }
        Account a = GetAccount(token);
        Room room = Room.All.Find(x => x.Id == roomId) ?? Room.All.Find(x => x.Type == roomType) ?? Room.All[0];
        if (a.Session != null)
        {
            // The same account logging in again replaces its old connection; into the same room
            // it takes over the round still running there.
            if (a.Session.Room == room && a.Session.Playing) room.Resume(a.Session, s);
            else a.Session.Room?.Leave(a.Session);
            a.Session.Tcp.Close();
        }
        a.Session = s;
        s.Acc = a;
        Console.WriteLine("login player " + a.Id + " room " + roomId + " type " + roomType);
        s.Send(new PacketWriter(0x0200).D(0).D(a.Id));
        s.Send(PlayerInfo(a));
        s.Send(Shop.ShopInfo());
        s.Send(Shop.AccountInfo(a));
        s.Send(Social.FriendList(a));
        if (a.ClanId != 0) s.Send(Social.ClanInfo(a.ClanId));
        room.Join(s);
    }

    public static void SendInfo(Account a) { a.Session?.Send(PlayerInfo(a)); }

    static int Left(long until) { return (int)Math.Max(0, until - Now()); }

    // MyPlayerInfo: coins, smiles, skins, videos, boosts, selected skin, level, exp, name, clan.
    public static PacketWriter PlayerInfo(Account a)
    {
        long now = Now();
        Shop.ResetVideos(a);
        var w = new PacketWriter(0x0301).D(a.Coins);
        var smiles = Shop.Goods.Where(g => g.Type == Shop.Smile).ToList();
        w.H(smiles.Count);
        foreach (Good g in smiles)
        {
            w.H(g.Id).H(a.Smiles.GetValueOrDefault(g.Id));
        }
        w.C(a.SkinsUnlocked ? 1 : 0);
        var skins = a.SkinUntil.Where(kv => kv.Value > now).ToList();
        w.H(skins.Count);
        foreach (var kv in skins)
        {
            w.H(kv.Key).D((int)(kv.Value - now));
        }
        w.C(a.VideosLeft).D(Left(a.MassBoostUntil)).D(Left(a.UnionBoostUntil)).D(a.SelectedSkin).D(Left(a.ShowMassUntil));
        return w.D(a.Level).Q(a.Exp).Utf8(a.Name).D(a.ClanId).D(Social.Perms(a));
    }
}
