/// <summary>
/// Writes a byte 1 and then a short 112, unlike the two-byte leads used elsewhere.
/// </summary>
class out_Ping : INetOutPacket {
    public out_Ping()
        : base() {
    }

    public void Write(NetOutputStream stream) {
        stream.WriteC(1);
        stream.WriteH(112);
    }
}
