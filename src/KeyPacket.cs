/// <summary>
/// Keeps the first int it reads, and Process answers at once with an out_AuthLogin carrying that
/// value and SettingsManager's desired room and room type.
/// </summary>
public class KeyPacket : Packet
{
    public int randomInt;

    public KeyPacket()
    {

    }

    public override void ReadImpl()
    {
        randomInt = ReadD();
        ReadD(); //IP
        ReadD(); //Port. It's short, but bytes offset will be inappropriate anyways
    }

    public override void Process()
    {
        NetworkManager.Instance.SendPacket(
            new out_AuthLogin(randomInt, SettingsManager.desiredRoom, SettingsManager.desiredRoomType));
    }
}
