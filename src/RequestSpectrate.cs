/// <summary>
/// Carries no fields; Write sends only the two leading bytes 2 and 16.
/// </summary>
public class RequestSpectrate : INetOutPacket
{
    public RequestSpectrate()
    {

    }

    public void Write(NetOutputStream stream)
    {
        stream.WriteC(2); stream.WriteC(16);
    }
}
