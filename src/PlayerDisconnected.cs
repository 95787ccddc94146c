/// <summary>
/// Decodes the id of a player who has left.
/// </summary>
public class PlayerDisconnected : Packet
{
    public int id;

    public PlayerDisconnected()
    {

    }
    
    public override void ReadImpl()
    {
        id = ReadD();
    }
}
