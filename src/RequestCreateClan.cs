/// <summary>
/// Encodes a clan creation request as name, tag and description, each written as UTF-8 in that
/// order, with no checks applied here.
/// </summary>
public class RequestCreateClan : INetOutPacket {
    private string name;
    private string tag;
    private string desc;

    public RequestCreateClan(string name, string tag, string desc)
        : base() {
        this.name = name;
        this.tag = tag;
        this.desc = desc;
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(5);
        stream.WriteC(7);
        stream.WriteUTF8(name);
        stream.WriteUTF8(tag);
        stream.WriteUTF8(desc);
    }
}
