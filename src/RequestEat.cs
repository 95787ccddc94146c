/// <summary>
/// Encodes an eat request as the blob id followed by the target object's id, matching the
/// constructor's argument order.
/// </summary>
public class RequestEat : INetOutPacket
{
    private int id;
    private int blobId;

    public RequestEat(int blobId, int objId)
    {
        this.id = objId;
        this.blobId = blobId;
    }

    public void Write(NetOutputStream stream)
    {
        stream.WriteC(2); stream.WriteC(10);
        stream.WriteD(blobId);
        stream.WriteD(id);
    }
}
