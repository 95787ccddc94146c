/*
 * Writers for outgoing packets, little-endian, in the same encodings the Packet readers use:
 * strings are a 16-bit byte count followed by the bytes (null is sent as empty), a Vector2 is two
 * floats, a colour is the bytes r, g, b, a. Every stream starts at position 2, because bytes 0-1
 * of a frame are the total length that NetworkManager.SendPacket fills in. PacketSizeCalculator
 * only counts, ByteArrayOutputStream writes into an array of the counted size.
 */
using System;
using System.Buffers.Binary;
using System.Text;
using UnityEngine;

public abstract class NetOutputStream
{
    protected int position = 2;
    private byte[] scratch = new byte[4];

    protected abstract void Put(byte[] src, int count);

    public void WriteC(byte v)
    {
        scratch[0] = v;
        Put(scratch, 1);
    }

    public void WriteH(short v)
    {
        BinaryPrimitives.WriteInt16LittleEndian(scratch, v);
        Put(scratch, 2);
    }

    public void WriteD(int v)
    {
        BinaryPrimitives.WriteInt32LittleEndian(scratch, v);
        Put(scratch, 4);
    }

    public void WriteF(float v)
    {
        BinaryPrimitives.WriteSingleLittleEndian(scratch, v);
        Put(scratch, 4);
    }

    public void WriteVec2(Vector2 v)
    {
        WriteF(v.x);
        WriteF(v.y);
    }

    public void WriteColor(Color32 c)
    {
        WriteC(c.r);
        WriteC(c.g);
        WriteC(c.b);
        WriteC(c.a);
    }

    public void WriteUTF8(string s)
    {
        WriteBytes(Encoding.UTF8.GetBytes(s ?? string.Empty));
    }

    public void WriteASCII(string s)
    {
        WriteBytes(Encoding.ASCII.GetBytes(s ?? string.Empty));
    }

    private void WriteBytes(byte[] bytes)
    {
        WriteH((short)bytes.Length);
        Put(bytes, bytes.Length);
    }
}

public class PacketSizeCalculator : NetOutputStream
{
    /// <summary>
    /// Size of the whole frame, the 2 length bytes included.
    /// </summary>
    public int PacketSize
    {
        get { return position; }
    }

    protected override void Put(byte[] src, int count)
    {
        position += count;
    }
}

public class ByteArrayOutputStream : NetOutputStream
{
    private byte[] data;

    public ByteArrayOutputStream(int size)
    {
        data = new byte[size];
    }

    protected override void Put(byte[] src, int count)
    {
        Array.Copy(src, 0, data, position, count);
        position += count;
    }

    public byte[] GetData()
    {
        return data;
    }
}
