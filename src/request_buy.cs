/// <summary>
/// Encodes a purchase request: two leading bytes, a GoodType byte and, for Skin, Smile or Boost,
/// one int naming the item. Each typed constructor pairs a GoodType with its own field, and a
/// MassSkin is sent as GoodType.Smile.
/// </summary>
public class RequestBuy : INetOutPacket
{
    private GoodType action;

    private BoostType boostType;
    private Skin skin;
    private MassSkin massSkin;

    public RequestBuy(Skin skin)
    {
        action = GoodType.Skin;
        this.skin = skin;
    }

    public RequestBuy(MassSkin skin)
    {
        action = GoodType.Smile;
        this.massSkin = skin;
    }

    public RequestBuy(BoostType boost)
    {
        action = GoodType.Boost;
        boostType = boost;
    }

    public RequestBuy(GoodType action)
    {
        this.action = action;
    }

    public void Write(NetOutputStream stream)
    {
        stream.WriteC(1); stream.WriteC(5);
        stream.WriteC((byte)action);
        // Example: new RequestBuy(BoostType.Union) writes type byte 2, then the int 1.
        switch (action)
        {
            case GoodType.Skin:
                stream.WriteD((int) skin);
                break;
            case GoodType.Smile:
                stream.WriteD((int)massSkin);
                break;
            case GoodType.Boost:
                stream.WriteD((int)boostType);
                break;
        }
    }
}

public enum GoodType
{
    Skin, Smile, Boost, CoinsVideo, Coins
}
