// Stand-in for the game server's friends and clans: friend requests (over TCP or the chat), the
// friend list with where each friend plays, clans with members, invites, kick, leave and a
// dissolve that takes effect 24 hours after it is asked for. Kept in memory behind Game.Lock.
class Clan
{
    public int Id, LeaderId;
    public string Tag, Name, Desc;
    public long Created, DissolveAt;
    public List<int> Members = new List<int>();
}

static class Social
{
    public const int MembersLimit = 20, LeaderPerms = 1, DissolveSeconds = 86400;
    public static Dictionary<int, Clan> Clans = new Dictionary<int, Clan>();
    static Dictionary<int, (int from, int to, string tag)> requests = new Dictionary<int, (int, int, string)>();
    static HashSet<(int clan, int to)> invites = new HashSet<(int, int)>();
    static int nextClanId = 1, nextRequest = 1;

    public static Clan ClanOf(Account a) { return Clans.GetValueOrDefault(a.ClanId); }
    public static string Tag(Account a) { return ClanOf(a)?.Tag ?? ""; }
    public static int Perms(Account a) { return ClanOf(a)?.LeaderId == a.Id ? LeaderPerms : 0; }

    // Friends: a request waits until the target answers it over TCP or the chat.
    static int Request(Account from, int to, string tag)
    {
        Account t = Game.Find(to);
        if (t == null || t == from || from.Friends.ContainsKey(to)) return -1;
        foreach (var kv in requests)
        {
            if (kv.Value.from == from.Id && kv.Value.to == to)
            {
                if (!string.IsNullOrEmpty(tag)) requests[kv.Key] = (from.Id, to, tag);
                return kv.Key;
            }
        }
        requests[nextRequest] = (from.Id, to, tag);
        return nextRequest++;
    }

    static void Deliver(int id)
    {
        Account from = Game.Find(requests[id].from);
        Game.Find(requests[id].to).Session?.Send(new PacketWriter(0x0204).D(id).Utf8(from.Nick).D(from.Level));
    }

    // RequestAddFriend: from the chat's popup the chat delivers the request; else a FriendRequest packet does.
    public static void AddFriend(Account a, int to, string tag, bool fromChat)
    {
        int id = Request(a, to, tag);
        if (id >= 0 && !fromChat) Deliver(id);
    }

    // Chat "requestFriend": delivered as the chat's friendRequest, or over TCP when the target is not in the chat.
    public static void ChatFriendRequest(Account a, int to)
    {
        int id = Request(a, to, null);
        if (id < 0) return;
        var msg = new { action = "friendRequest", userId = a.Id, level = a.Level, name = a.Nick, clanId = a.ClanId, clanTag = Tag(a) };
        if (!Chat.SendTo(Game.Find(to), msg)) Deliver(id);
    }

    // RequestAnswerFriend (requestId, or -1 and the requester's id) and the chat's friendAnswer:
    // 0 accepted makes both friends, 1 declined drops the request, 2 busy leaves it.
    public static void AnswerFriend(Account me, int requestId, int answer, int requesterId)
    {
        int id = requests.FirstOrDefault(kv => kv.Value.to == me.Id && (kv.Key == requestId || (requestId < 0 && kv.Value.from == requesterId))).Key;
        if (id == 0 || answer == 2) return;
        var req = requests[id];
        requests.Remove(id);
        if (answer != 0) return;
        Account from = Game.Find(req.from);
        from.Friends[me.Id] = string.IsNullOrEmpty(req.tag) ? me.Nick : req.tag;
        me.Friends[from.Id] = from.Nick;
        from.Session?.Send(FriendList(from));
        me.Session?.Send(FriendList(me));
    }

    public static void EditFriend(Account a, int id, string tag)
    {
        if (a.Friends.ContainsKey(id)) a.Friends[id] = tag;
    }

    public static void RemoveFriend(Account a, int id)
    {
        a.Friends.Remove(id);
        Account f = Game.Find(id);
        if (f != null && f.Friends.Remove(a.Id)) f.Session?.Send(FriendList(f));
        a.Session?.Send(FriendList(a));
    }

    // Where a player is: online flag, seconds since last seen, cluster, server, room type, room id.
    static void Where(PacketWriter w, Account a)
    {
        Room r = a.Session?.Room;
        w.C(a.Session != null ? 1 : 0).D(a.Session != null ? 0 : (int)(Game.Now() - a.LastSeen));
        w.Ascii(r?.Cluster ?? "").H(r != null ? Room.ServerId : 0).C(r?.Type ?? 0).H(r?.Id ?? 0);
    }

    public static PacketWriter FriendList(Account a)
    {
        var w = new PacketWriter(0x0404).D(a.Friends.Count);
        foreach (var kv in a.Friends)
        {
            Account f = Game.Find(kv.Key);
            w.D(f.Id).Utf8(kv.Value).Utf8(f.Nick).H(f.Level);
            Where(w, f);
        }
        return w;
    }

    // Clans.
    public static PacketWriter ClanInfo(int id)
    {
        Clan c = Clans.GetValueOrDefault(id);
        var w = new PacketWriter(0x0205).D(id).C(c != null ? 1 : 0);
        if (c == null) return w;
        var members = c.Members.Select(Game.Find).ToList();
        long power = members.Sum(m => m.Level * 100L + m.Exp);
        int place = 1 + Clans.Values.Count(o => o != c && o.Members.Select(Game.Find).Sum(m => m.Level * 100L + m.Exp) > power);
        w.D(c.LeaderId).Utf8(c.Tag).Utf8(c.Name).Utf8(c.Desc).C(1).D(place).D(place).D(place).D(place);
        w.Q(power).Q(0).Q(0).Q(power).Q(c.Created).Q(c.DissolveAt).C(MembersLimit).C(members.Count);
        foreach (Account m in members)
        {
            w.D(m.Id).Utf8(c.Tag).Utf8("").Utf8(m.Nick).H(m.Level);
            Where(w, m);
            w.D(m.Id == c.LeaderId ? LeaderPerms : 0).Q(m.Exp).D(0);
        }
        return w;
    }

    static void SendClan(Clan c)
    {
        PacketWriter w = ClanInfo(c.Id);
        foreach (int m in c.Members) Game.Find(m).Session?.Send(w);
    }

    // RequestCreateClan: ClanCreateResult 1 tag taken, 2 tag not 2-5 letters/digits, 3 name empty or
    // over 24 chars, 10 already in a clan or level too low.
    public static void CreateClan(Account a, string name, string tag, string desc)
    {
        name = name.Trim();
        tag = tag.Trim();
        int error = 0;
        if (a.ClanId != 0 || a.Level < 5) error = 10;
        else if (tag.Length < 2 || tag.Length > 5 || !tag.All(char.IsLetterOrDigit)) error = 2;
        else if (Clans.Values.Any(c => string.Equals(c.Tag, tag, StringComparison.OrdinalIgnoreCase))) error = 1;
        else if (name.Length == 0 || name.Length > 24) error = 3;
        if (error != 0)
        {
            a.Session?.Send(new PacketWriter(0x0805).C(error).D(0).D(0));
            return;
        }
        var clan = new Clan { Id = nextClanId++, LeaderId = a.Id, Tag = tag, Name = name, Desc = desc, Created = Game.Now() };
        clan.Members.Add(a.Id);
        Clans[clan.Id] = clan;
        a.ClanId = clan.Id;
        a.Session?.Send(new PacketWriter(0x0805).C(0).D(clan.Id).D(LeaderPerms));
        SendClan(clan);
        Game.SendInfo(a);
    }

    public static void EditClan(Account a, int field, string text)
    {
        Clan c = ClanOf(a);
        if (c == null || c.LeaderId != a.Id || field != 1) return;
        c.Desc = text.Length > 256 ? text.Substring(0, 256) : text;
        SendClan(c);
    }

    // RequestClanInvite and the chat's requestClanInvite: the leader invites a player without a clan.
    public static void Invite(Account a, int to, bool chat)
    {
        Clan c = ClanOf(a);
        Account t = Game.Find(to);
        if (c == null || c.LeaderId != a.Id || t == null || t.ClanId != 0) return;
        invites.Add((c.Id, to));
        if (chat) Chat.SendTo(t, new { action = "requestClanInvite", userId = a.Id, clanId = c.Id, clanTag = c.Tag, level = a.Level, name = a.Nick });
    }

    // RequestClanInviteAnswer and the chat's clanInviteAnswer: an accepted invite adds the member.
    public static void AnswerInvite(Account a, int clanId, bool accept)
    {
        if (!invites.Remove((clanId, a.Id)) || !accept) return;
        Clan c = Clans.GetValueOrDefault(clanId);
        if (c == null || a.ClanId != 0 || c.Members.Count >= MembersLimit) return;
        c.Members.Add(a.Id);
        a.ClanId = c.Id;
        Game.SendInfo(a);
        SendClan(c);
    }

    static void Drop(Clan c, Account m)
    {
        c.Members.Remove(m.Id);
        m.ClanId = 0;
        Game.SendInfo(m);
        SendClan(c);
    }

    public static void Kick(Account a, int id)
    {
        Clan c = ClanOf(a);
        Account m = Game.Find(id);
        if (c == null || c.LeaderId != a.Id || m == null || m == a || !c.Members.Contains(id)) return;
        m.Session?.Send(new PacketWriter(0x0405));
        Drop(c, m);
    }

    public static void Leave(Account a)
    {
        Clan c = ClanOf(a);
        if (c != null && c.LeaderId != a.Id) Drop(c, a);
    }

    // RequestDissolveClan sets the dissolve time 24 h ahead; CancelClanDissolve clears it.
    public static void Dissolve(Account a, bool dissolve)
    {
        Clan c = ClanOf(a);
        if (c == null || c.LeaderId != a.Id) return;
        c.DissolveAt = dissolve ? Game.Now() + DissolveSeconds : 0;
        SendClan(c);
    }

    public static void CheckDissolve()
    {
        foreach (Clan c in Clans.Values.Where(c => c.DissolveAt > 0 && Game.Now() >= c.DissolveAt).ToList())
        {
            Clans.Remove(c.Id);
            invites.RemoveWhere(i => i.clan == c.Id);
            foreach (int id in c.Members)
            {
                Account m = Game.Find(id);
                m.ClanId = 0;
                Game.SendInfo(m);
            }
        }
    }
}
