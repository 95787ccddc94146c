// Stand-in for the game servers' side of the wire encoding: little-endian
// packet writer and reader, frames [u16 length][group byte][id byte][payload].
using System.Text;

class PacketWriter
{
    readonly MemoryStream ms = new MemoryStream();

    // opcode as the client's Constants.getPacket names it (0xIIGG): the group byte goes first.
    public PacketWriter(int opcode)
    {
        ms.Write(new byte[2]);
        C(opcode & 0xFF);
        C(opcode >> 8);
    }

    public PacketWriter C(int v) { ms.WriteByte((byte)v); return this; }
    public PacketWriter H(int v) { ms.Write(BitConverter.GetBytes((short)v)); return this; }
    public PacketWriter D(int v) { ms.Write(BitConverter.GetBytes(v)); return this; }
    public PacketWriter Q(long v) { ms.Write(BitConverter.GetBytes(v)); return this; }
    public PacketWriter HF(float v) { ms.Write(BitConverter.GetBytes((Half)v)); return this; }
    public PacketWriter Utf8(string s) { return Bytes(Encoding.UTF8.GetBytes(s ?? "")); }
    public PacketWriter Ascii(string s) { return Bytes(Encoding.ASCII.GetBytes(s ?? "")); }

    PacketWriter Bytes(byte[] b)
    {
        H(b.Length);
        ms.Write(b);
        return this;
    }

    public byte[] ToArray()
    {
        byte[] a = ms.ToArray();
        BitConverter.GetBytes((ushort)a.Length).CopyTo(a, 0);
        return a;
    }
}

class PacketReader
{
    readonly byte[] buf;
    int pos;

    public PacketReader(byte[] buf, int start) { this.buf = buf; pos = start; }

    public int C() { return buf[pos++]; }
    public int H() { pos += 2; return BitConverter.ToInt16(buf, pos - 2); }
    public int D() { pos += 4; return BitConverter.ToInt32(buf, pos - 4); }
    public float F() { pos += 4; return BitConverter.ToSingle(buf, pos - 4); }
    public string Utf8() { return Str(Encoding.UTF8); }
    public string Ascii() { return Str(Encoding.ASCII); }

    string Str(Encoding e)
    {
        int n = (ushort)H();
        pos += n;
        return e.GetString(buf, pos - n, n);
    }
}
