// Stand-in for the game server's shop, in-app purchase check and social account linking: goods
// bought with coins at the prices ShopInfo lists, coins for watched videos (a few a day),
// real-money purchases accepted when the purchase JSON looks complete, linked accounts kept per
// social id so a second player linking the same id meets the merge or swap choice.
using System.Text.Json;

record Good(int Type, int Id, int Price, int Amount, int Time, int Percent);

static class Shop
{
    // GoodType as the client numbers it: Skin 0, Smile 1, Boost 2, then CoinsVideo 3, Coins 4.
    public const int Skin = 0, Smile = 1, Boost = 2, CoinsVideo = 3, Coins = 4;
    public const int Week = 7 * 86400, VideosPerDay = 6;
    static readonly string[] groups = { "skins", "smiles", "boosts", "videos", "coins" };
    public static readonly List<Good> Goods = new List<Good>
    {
        new Good(Boost, 0, 100, 50, 3600, 0),   // mass boost: +50 start mass for an hour
        new Good(Boost, 1, 100, 0, 3600, 30),   // union boost: own blobs merge 30% sooner
        new Good(Boost, 2, 50, 0, 3600, 0),     // show mass
        new Good(CoinsVideo, 0, 0, 10, 0, 0),
        new Good(Coins, 1, 0, 500, 0, 0),       // coin packs, real money
        new Good(Coins, 2, 0, 1500, 0, 0),
    };
    static readonly Dictionary<string, int> products = new Dictionary<string, int>
    {
        { "unlimitedskins", -1 }, { "massboost", 0 }, { "unionboost", 1 }, { "showmass", 2 }, { "smallcoinspack", 10 }, { "mediumcoinspack", 11 },
    };
    static readonly HashSet<string> orders = new HashSet<string>();
    static readonly Dictionary<string, Account> links = new Dictionary<string, Account>();

    static Shop()
    {
        for (int i = 1; i <= 4; i++) Goods.Add(new Good(Smile, i, 20, 10, 0, 0));
        // Skins are unlocked for Config.UNLOCK_TIME (8 h) after a watched video, at no coin price.
        for (int i = 1; i <= 4; i++) Goods.Add(new Good(Skin, i, 0, 0, 28800, 0));
    }

    public static Good Find(int type, int id) { return Goods.Find(g => g.Type == type && g.Id == id); }

    public static PacketWriter ShopInfo()
    {
        var root = groups.Select((name, type) => (name, type)).ToDictionary(x => x.name, x => Goods.Where(g => g.Type == x.type)
            .ToDictionary(g => g.Id.ToString(), g => new { goodTypeId = g.Type, goodId = g.Id, price = g.Price, amount = g.Amount, time = g.Time, percent = g.Percent }));
        return new PacketWriter(0x0701).Utf8(JsonSerializer.Serialize(root));
    }

    public static void ResetVideos(Account a)
    {
        int day = (int)(Game.Now() / 86400);
        if (a.VideoDay == day) return;
        a.VideoDay = day;
        a.VideosLeft = VideosPerDay;
    }

    static void Extend(ref long until, int seconds) { until = Math.Max(until, Game.Now()) + seconds; }

    static void Grant(Account a, int boost, int seconds)
    {
        if (boost == 0) Extend(ref a.MassBoostUntil, seconds);
        if (boost == 1) Extend(ref a.UnionBoostUntil, seconds);
        if (boost == 2) Extend(ref a.ShowMassUntil, seconds);
    }

    // RequestBuy: C good type, D id for Skin, Smile and Boost. Refused (no change) when coins are short.
    public static void Buy(Account a, PacketReader r)
    {
        int type = r.C(), id = type <= Boost ? r.D() : 0;
        Good g = Find(type, id);
        ResetVideos(a);
        if (g != null && type == CoinsVideo && a.VideosLeft > 0)
        {
            a.VideosLeft--;
            a.Coins += g.Amount;
        }
        else if (g != null && type != CoinsVideo && type != Coins && a.Coins >= g.Price)
        {
            a.Coins -= g.Price;
            if (type == Skin) a.SkinUntil[id] = Game.Now() + g.Time;
            if (type == Smile) a.Smiles[id] = a.Smiles.GetValueOrDefault(id) + g.Amount;
            if (type == Boost) Grant(a, id, g.Time);
        }
        Game.SendInfo(a);
    }

    static string Field(JsonElement e, params string[] names)
    {
        foreach (string n in names)
        {
            if (e.TryGetProperty(n, out JsonElement v)) return v.ToString();
        }
        return "";
    }

    // RequestSyncInApp: H system (0 Android: UTF8 purchase JSON, UTF8 signature; else UTF8 receipt JSON).
    // Accepted (0) when the product is one of the real-money products, an order id or token is there and
    // the purchase state, if given, is 0 (purchased); else 2. An order already granted is not granted again.
    public static void SyncInApp(Account a, PacketReader r)
    {
        int system = r.H();
        string json = r.Utf8();
        string sku = "", order = "";
        bool ok = false;
        try
        {
            JsonElement e = JsonDocument.Parse(json).RootElement;
            sku = Field(e, "productId", "product_id");
            order = Field(e, "orderId", "transaction_id", "purchaseToken");
            string state = Field(e, "purchaseState");
            ok = products.ContainsKey(sku.Substring(sku.LastIndexOf('.') + 1)) && order != "" && (state == "" || state == "0");
        }
        catch (Exception)
        {
        }
        if (ok && orders.Add(order))
        {
            int p = products[sku.Substring(sku.LastIndexOf('.') + 1)];
            if (p < 0) a.SkinsUnlocked = true;
            else if (p < 10) Grant(a, p, Week);
            else a.Coins += Find(Coins, p - 9).Amount;
        }
        Console.WriteLine("in-app sync from " + a.Id + " " + sku + " " + order + ": " + (ok ? "accepted" : "refused"));
        a.Session?.Send(new PacketWriter(0x0203).Utf8(sku).Utf8(order).D(ok ? 0 : 2));
        Game.SendInfo(a);
    }

    // GameAccountInfo: C count, then per link C social type, ASCII user id, UTF8 name.
    public static PacketWriter AccountInfo(Account a)
    {
        var w = new PacketWriter(0x0A04).C(a.Links.Count);
        foreach (var kv in a.Links) w.C(kv.Key).Ascii(kv.Value.id).Utf8(kv.Value.name);
        return w;
    }

    static void Result(Account a, int result, Account shown, string key)
    {
        a.Session?.Send(new PacketWriter(0x0904).D(result).D(shown.Level).Ascii(key));
        if (result == 0) a.Session?.Send(AccountInfo(shown));
    }

    // RequestLinkAccount. Dry run (0): 3 not linked anywhere else, 1 linked to another account (merge
    // popup), 2 the same when this account already has links (swap popup). Add (4) and accept local (1)
    // link the id here; accept remote (2) and swap (3) answer the other account's access key.
    public static void Link(Account a, int action, int social, string userId, string token, string name)
    {
        string key = social + ":" + userId;
        Account owner = links.GetValueOrDefault(key);
        if (social < 1 || social > 5 || userId == "")
        {
            Result(a, 10, a, "");
        }
        else if (action == 0)
        {
            if (owner == null || owner == a) Result(a, 3, a, "");
            else Result(a, a.Links.Count > 0 ? 2 : 1, owner, "");
        }
        else if (owner != null && owner != a && (action == 2 || action == 3))
        {
            Result(a, 0, owner, owner.Token);
        }
        else if (owner != null && owner != a && action == 4)
        {
            Result(a, 10, a, "");
        }
        else
        {
            owner?.Links.Remove(social);
            if (a.Links.TryGetValue(social, out var old)) links.Remove(social + ":" + old.id);
            a.Links[social] = (userId, name);
            links[key] = a;
            Result(a, 0, a, "");
        }
    }

    public static void Unlink(Account a, int social)
    {
        if (a.Links.Remove(social, out var old)) links.Remove(social + ":" + old.id);
        a.Session?.Send(AccountInfo(a));
    }
}
