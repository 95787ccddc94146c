/// <summary>
/// Encodes a clan edit as a field code byte followed by the new text as UTF-8; FIELD_DESC is the
/// only code defined.
/// </summary>
public class RequestEditClan : INetOutPacket {
    public const int FIELD_DESC = 1;
    private string newDesc;
    private int field;

    public RequestEditClan(int field, string desc)
        : base() {
            this.newDesc = desc;
            this.field = field;
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(5);
        stream.WriteC(12);
        stream.WriteC((byte)field);
        stream.WriteUTF8(newDesc);
    }
}
