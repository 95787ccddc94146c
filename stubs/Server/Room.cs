// Stand-in for the game server's room simulation: food, viruses, players' blobs and ejected mass
// on a square board centred on (0,0), ticked 20 times a second under Game.Lock. Plain rules: blobs
// move toward the requested point (slower when heavier), eat food, shot mass and smaller blobs of
// other players (1.25x heavier, centre inside), split, shoot, merge again after a while.
class Obj
{
    public int Id, Type, Owner = -1, Mass, Skin, Material;
    public float X, Y, VX, VY, IX, IY, IT = 1;
    public byte R, G, B;
    public long MergeAt, EatableAt;
    public float Radius { get { return MathF.Sqrt(Mass / MathF.PI); } }
}

class Room
{
    public const int FFA = 0, Team = 1, ServerId = 1, TicksPerSecond = 20;
    public const int Food = 0, Blob = 1, Virus = 2, Mass = 3;
    public const int Size = 200, FoodCount = 300, VirusCount = 5, FoodMass = 3, VirusMass = 100, StartMass = 20;
    public const int MinSplit = 25, MinShoot = 35, ShotMass = 15, MaxBlobs = 16, CoinEveryFood = 3, MergeMs = 10000;
    public const float Eat = 1.25f;
    public static readonly string[] Clusters = { "en", "ru", "eu" };
    public static readonly List<Room> All = new List<Room>();
    static int nextObjId = 1000;

    public int Id, Type, Index;
    public string Cluster;
    public List<Session> Sessions = new List<Session>();
    public Dictionary<int, Obj> Objs = new Dictionary<int, Obj>();
    // Changes gathered between flushes, sent to the room in this order.
    List<Obj> spawned = new List<Obj>();
    Dictionary<int, int> masses = new Dictionary<int, int>();
    List<int> removed = new List<int>();
    List<int> gone = new List<int>();

    static long Ms() { return Environment.TickCount64; }

    Session Owner(int id) { return Sessions.Find(s => s.Acc.Id == id); }

    List<Obj> BlobsOf(int owner) { return Objs.Values.Where(o => o.Type == Blob && o.Owner == owner).ToList(); }

    Obj Add(int type, int mass, float x, float y)
    {
        var o = new Obj { Id = nextObjId++, Type = type, Mass = mass, X = x, Y = y };
        Objs[o.Id] = o;
        spawned.Add(o);
        return o;
    }

    void Remove(Obj o)
    {
        Objs.Remove(o.Id);
        masses.Remove(o.Id);
        removed.Add(o.Id);
    }

    void SetMass(Obj o, int mass)
    {
        o.Mass = mass;
        masses[o.Id] = mass;
    }

    static float Rand() { return (Random.Shared.NextSingle() - 0.5f) * (Size - 10); }

    void Refill(int max)
    {
        for (int n = Objs.Values.Count(o => o.Type == Food); n < FoodCount && max-- > 0; n++)
        {
            Add(Food, FoodMass, Rand(), Rand());
        }
        for (int n = Objs.Values.Count(o => o.Type == Virus); n < VirusCount; n++)
        {
            Add(Virus, VirusMass, Rand(), Rand());
        }
    }

    public void Join(Session s)
    {
        if (Objs.Count == 0) Refill(FoodCount);
        Flush();
        Sessions.Add(s);
        s.Room = this;
        s.Send(new PacketWriter(0x0102).D(Id).D(Type).D(Size));
        foreach (Session p in Sessions.Where(p => p.Playing))
        {
            s.Send(Connected(p));
        }
        var all = Objs.Values.ToList();
        for (int i = 0; i < all.Count; i += 3000)
        {
            s.Send(Spawn(all.Skip(i).Take(3000).ToList(), false));
        }
        s.Send(new PacketWriter(0x0602));
        s.Send(new PacketWriter(0x0E02).Utf8("Welcome to room " + Cluster + " " + (Type == Team ? "Team" : "FFA") + " " + Index));
    }

    public void Leave(Session s)
    {
        EndRound(s);
        Flush();
        Sessions.Remove(s);
        s.Room = null;
    }

    // A re-login of the same account: the new connection takes over the old one's running round,
    // so Join lists the player as playing (PlayerConnected before RoomJoinEnd).
    public void Resume(Session old, Session s)
    {
        Sessions.Remove(old);
        old.Room = null;
        s.Playing = true;
        s.Nick = old.Nick; s.Skin = old.Skin; s.Material = old.Material; s.Team = old.Team; s.FoodEaten = old.FoodEaten;
        s.R = old.R; s.G = old.G; s.B = old.B;
    }

    // RequestPlay: one blob at the board centre; the player appears to the whole room.
    public void Play(Session s, string nick, int skin, int material, byte r, byte g, byte b)
    {
        if (s.Playing) return;
        Account a = s.Acc;
        long now = Game.Now();
        if (skin != 0 && !a.SkinsUnlocked && a.SkinUntil.GetValueOrDefault(skin) <= now) skin = 0;
        s.Nick = a.Name = nick.Trim().Length > 24 ? nick.Trim().Substring(0, 24) : nick.Trim();
        a.SelectedSkin = s.Skin = skin;
        s.Material = material;
        s.R = r; s.G = g; s.B = b;
        s.Team = Type == Team ? Enumerable.Range(0, 3).OrderBy(t => Sessions.Count(p => p.Playing && p.Team == t)).First() : 0;
        s.TX = s.TY = s.Norm = 0;
        s.FoodEaten = 0;
        s.Playing = true;
        Flush();
        Broadcast(Connected(s));
        int mass = StartMass + (a.MassBoostUntil > now ? Shop.Find(Shop.Boost, 0).Amount : 0);
        NewBlob(s, mass, 0, 0);
        Flush();
    }

    Obj NewBlob(Session s, int mass, float x, float y)
    {
        Obj o = Add(Blob, mass, x, y);
        o.Owner = s.Acc.Id;
        o.R = s.R; o.G = s.G; o.B = s.B;
        o.Skin = s.Skin;
        o.Material = s.Material;
        return o;
    }

    // RequestSpectrate, a lost connection, or the last blob eaten: the round ends for everyone to see.
    public void EndRound(Session s)
    {
        if (!s.Playing) return;
        foreach (Obj o in BlobsOf(s.Acc.Id)) Remove(o);
        s.Playing = false;
        gone.Add(s.Acc.Id);
    }

    long MergeDelay(Session s)
    {
        return s.Acc.UnionBoostUntil > Game.Now() ? MergeMs * (100 - Shop.Find(Shop.Boost, 1).Percent) / 100 : MergeMs;
    }

    // A piece thrown from b toward (dx, dy) with a push that fades within a second.
    Obj Throw(Obj b, Obj o, float dx, float dy, float speed)
    {
        float d = MathF.Max(0.001f, MathF.Sqrt(dx * dx + dy * dy));
        o.X = b.X + dx / d * (b.Radius + o.Radius);
        o.Y = b.Y + dy / d * (b.Radius + o.Radius);
        o.IX = dx / d * speed;
        o.IY = dy / d * speed;
        o.IT = 0;
        return o;
    }

    // RequestAction: Split (0) halves every blob of at least MinSplit; Shoot (1) ejects ShotMass
    // from every blob over MinShoot, with the chosen smile if the player has one left.
    public void Action(Session s, float x, float y, int action, int smile)
    {
        if (!s.Playing) return;
        List<Obj> blobs = BlobsOf(s.Acc.Id);
        if (action == 0)
        {
            int count = blobs.Count;
            foreach (Obj b in blobs.Where(b => b.Mass >= MinSplit))
            {
                if (count++ >= MaxBlobs) break;
                int half = b.Mass / 2;
                SetMass(b, b.Mass - half);
                Obj n = Throw(b, NewBlob(s, half, b.X, b.Y), x - b.X, y - b.Y, 40);
                b.MergeAt = n.MergeAt = Ms() + MergeDelay(s);
            }
        }
        else if (action == 1)
        {
            var shooters = blobs.Where(b => b.Mass > MinShoot).ToList();
            if (shooters.Count == 0) return;
            if (smile != 0)
            {
                int left = s.Acc.Smiles.GetValueOrDefault(smile);
                if (left > 0)
                {
                    s.Acc.Smiles[smile] = left - 1;
                    s.Send(new PacketWriter(0x0401).D(smile).D(left - 1));
                }
                else smile = 0;
            }
            foreach (Obj b in shooters)
            {
                SetMass(b, b.Mass - ShotMass);
                Obj m = Add(Mass, ShotMass, b.X, b.Y);
                m.Owner = s.Acc.Id;
                m.R = b.R; m.G = b.G; m.B = b.B;
                m.Skin = smile;
                m.EatableAt = Ms() + 1000;
                Throw(b, m, x - b.X, y - b.Y, 50);
            }
        }
    }

    static float Speed(int mass) { return 30f / MathF.Pow(mass, 0.25f); }

    static float Dist(Obj a, Obj b) { return MathF.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y)); }

    public void Tick(float dt)
    {
        long ms = Ms();
        var blobs = Objs.Values.Where(o => o.Type == Blob).ToList();
        foreach (Obj b in blobs)
        {
            Session p = Owner(b.Owner);
            float dx = p.TX - b.X, dy = p.TY - b.Y, d = MathF.Sqrt(dx * dx + dy * dy);
            float v = d < 0.5f ? 0 : Speed(b.Mass) * Math.Clamp(p.Norm, 0, 1) / d;
            b.VX = dx * v;
            b.VY = dy * v;
        }
        foreach (Obj o in Objs.Values.Where(o => o.Type == Blob || o.Type == Mass))
        {
            float fade = MathF.Max(0, 1 - o.IT);
            o.X += (o.VX + o.IX * fade) * dt;
            o.Y += (o.VY + o.IY * fade) * dt;
            o.IT += dt;
            float lim = MathF.Max(0, Size / 2 - o.Radius);
            o.X = Math.Clamp(o.X, -lim, lim);
            o.Y = Math.Clamp(o.Y, -lim, lim);
        }
        // Own blobs keep apart until they may merge, then the bigger takes the smaller.
        foreach (Obj a in blobs)
        {
            foreach (Obj b in blobs)
            {
                if (a.Id >= b.Id || a.Owner != b.Owner || !Objs.ContainsKey(a.Id) || !Objs.ContainsKey(b.Id)) continue;
                float d = Dist(a, b), overlap = a.Radius + b.Radius - d;
                if (overlap <= 0) continue;
                if (ms >= a.MergeAt && ms >= b.MergeAt)
                {
                    if (d >= MathF.Max(a.Radius, b.Radius)) continue;
                    Obj big = a.Mass >= b.Mass ? a : b, small = big == a ? b : a;
                    SetMass(big, big.Mass + small.Mass);
                    Remove(small);
                }
                else
                {
                    float ux = d > 0.001f ? (b.X - a.X) / d : 1, uy = d > 0.001f ? (b.Y - a.Y) / d : 0;
                    a.X -= ux * overlap / 2; a.Y -= uy * overlap / 2;
                    b.X += ux * overlap / 2; b.Y += uy * overlap / 2;
                }
            }
        }
        foreach (Obj b in blobs.OrderByDescending(o => o.Mass))
        {
            if (Objs.ContainsKey(b.Id)) EatAround(b, ms);
        }
        foreach (Session p in Sessions.Where(p => p.Playing && BlobsOf(p.Acc.Id).Count == 0).ToList())
        {
            EndRound(p);
        }
        Refill(10);
        Flush();
        var moving = Objs.Values.Where(o => o.Type == Blob).ToList();
        if (moving.Count == 0) return;
        var w = new PacketWriter(0x0902).H(moving.Count);
        foreach (Obj o in moving)
        {
            w.D(o.Id).HF(o.X).HF(o.Y).HF(o.VX).HF(o.VY);
        }
        Broadcast(w);
    }

    void EatAround(Obj b, long ms)
    {
        Session p = Owner(b.Owner);
        foreach (Obj o in Objs.Values.ToList())
        {
            if (o == b || Dist(o, b) > b.Radius + (o.Type == Food ? 0.5f : 0)) continue;
            if (o.Type == Food)
            {
                Gain(p, b, o);
                if (++p.FoodEaten % CoinEveryFood == 0)
                {
                    p.Acc.Coins++;
                    p.Send(new PacketWriter(0x0F02).D(p.Acc.Coins).D(1).D(b.Id));
                }
            }
            else if (b.Mass < o.Mass * Eat) continue;
            else if (o.Type == Mass && ms >= o.EatableAt) Gain(p, b, o);
            else if (o.Type == Blob && o.Owner != b.Owner && (Type != Team || Owner(o.Owner).Team != p.Team)) Gain(p, b, o);
            else if (o.Type == Virus)
            {
                // A virus bursts the blob that swallows it into up to four more pieces.
                Remove(o);
                int pieces = Math.Min(4, MaxBlobs - BlobsOf(b.Owner).Count);
                if (pieces <= 0) continue;
                int part = b.Mass / (pieces + 1);
                SetMass(b, b.Mass - part * pieces);
                for (int i = 0; i < pieces; i++)
                {
                    Obj n = Throw(b, NewBlob(p, part, b.X, b.Y), MathF.Cos(i * MathF.PI / 2), MathF.Sin(i * MathF.PI / 2), 30);
                    b.MergeAt = n.MergeAt = ms + MergeDelay(p);
                }
            }
        }
    }

    void Gain(Session p, Obj b, Obj o)
    {
        SetMass(b, b.Mass + o.Mass);
        p.Acc.Exp += o.Mass;
        Remove(o);
    }

    void Broadcast(PacketWriter w)
    {
        byte[] data = w.ToArray();
        foreach (Session s in Sessions) s.Out.Writer.TryWrite(data);
    }

    // Sends the gathered changes: spawns, masses, removals, players whose round ended.
    void Flush()
    {
        if (spawned.Count > 0) Broadcast(Spawn(spawned, true));
        if (masses.Count > 0)
        {
            var w = new PacketWriter(0x0B02).H(masses.Count);
            foreach (var kv in masses) w.D(kv.Key).D(kv.Value);
            Broadcast(w);
        }
        if (removed.Count > 0)
        {
            var w = new PacketWriter(0x0C02).H(removed.Count);
            foreach (int id in removed) w.D(id);
            Broadcast(w);
        }
        foreach (int id in gone) Broadcast(new PacketWriter(0x0302).D(id));
        spawned.Clear();
        masses.Clear();
        removed.Clear();
        gone.Clear();
    }

    static PacketWriter Spawn(List<Obj> list, bool inertia)
    {
        var w = new PacketWriter(0x0502).C(inertia ? 1 : 0).H(list.Count);
        foreach (Obj o in list)
        {
            w.C(o.Type);
            if (o.Type == Blob || o.Type == Mass) w.D(o.Owner).C(o.R).C(o.G).C(o.B).C(o.Skin);
            if (o.Type == Blob) w.C(o.Material);
            w.D(o.Id).H(Math.Min(o.Mass, short.MaxValue)).HF(o.X).HF(o.Y);
            if (inertia)
            {
                float fade = MathF.Max(0, 1 - o.IT);
                w.HF(o.IX * fade).HF(o.IY * fade);
            }
        }
        return w;
    }

    static PacketWriter Connected(Session s)
    {
        Account a = s.Acc;
        var w = new PacketWriter(0x0402).D(a.Id).Utf8(s.Nick).D(s.Skin).D(s.Material).C(s.R).C(s.G).C(s.B).C(255);
        return w.H(a.Level).C(s.Team).D(a.ClanId).Utf8(Social.Tag(a));
    }
}
