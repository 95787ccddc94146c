/// <summary>
/// Reads one UTF-8 string, and Process shows it through InfoMessage.instance.
/// </summary>
public class SendMessage : Packet
{
    private string msg;

    public SendMessage()
    {

    }

    public override void ReadImpl()
    {
        msg = ReadUTF8();
    }

    public override void Process()
    {
        InfoMessage.instance.SetText(msg);
    }
}
