/// <summary>
/// Decodes a coin reward: the new balance, the amount gained and the blob id, in that order.
/// </summary>
public class CoinsGained : Packet
{
    public int blobId;
    public int balance;
    public int coinsGained;

    public CoinsGained()
    {

    }

    public override void ReadImpl()
    {
        balance = ReadD();
        coinsGained = ReadD();
        blobId = ReadD();
    }
}
