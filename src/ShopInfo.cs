/// <summary>
/// Reads the shop data as a single UTF-8 JSON string, which is left unparsed here.
/// </summary>
public class ShopInfo : Packet
{
    public string json;

    public ShopInfo()
    {

    }

    public override void ReadImpl()
    {
        json = ReadUTF8();
    }
}
