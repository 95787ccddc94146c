/// <summary>
/// Encodes a store receipt for the server to verify. The constructor chooses the platform code. A
/// GooglePurchaseTemplate gives ANDROID and sends its originalJson and signature, while a plain
/// string gives IOS2 and sends that JSON alone. Write sends the code with WriteH before the
/// payload.
/// </summary>
public class RequestSyncInApp : INetOutPacket
{
    private const short ANDROID = 0;
    private const short IOS = 1;
    private const short IOS2 = 2;

    private short system;

    private GooglePurchaseTemplate order;
    private string iosJson;

    public RequestSyncInApp(GooglePurchaseTemplate tpl)
    {
        system = ANDROID;
        order = tpl;
    }

    public RequestSyncInApp(string tpl)
    {
        system = IOS2;
        iosJson = tpl;
    }

    public void Write(NetOutputStream stream)
    {
        stream.WriteC(3); stream.WriteC(1);

        stream.WriteH(system);

        if (system == ANDROID)
        {
            stream.WriteUTF8(order.originalJson);
            stream.WriteUTF8(order.signature);
        }
        if (system == IOS || system == IOS2)
        {
            stream.WriteUTF8(iosJson);
        }
    }
}
