/*
 * Base of every incoming packet. NetworkManager attaches a frame with setData (the offset points
 * just past the 2-byte packet id), calls ReadImpl, which decodes the fields in order with the
 * readers below, detaches the frame and queues the packet; Process then runs on the main thread.
 * All readers are little-endian; strings are a 16-bit byte count followed by the bytes, a half
 * float is an IEEE 754 binary16 value.
 */
using System;
using System.Buffers.Binary;
using System.Text;
using UnityEngine;

public abstract class Packet
{
    private byte[] buf;
    private int pos;

    public void setData(byte[] buf, int offset)
    {
        this.buf = buf;
        this.pos = offset;
    }

    public virtual void ReadImpl()
    {
    }

    public virtual void Process()
    {
    }

    /// <summary>
    /// True when the packet's class overrides Process, so it handles itself; GameBoard warns about
    /// any other packet it does not handle.
    /// </summary>
    public bool isProcessedByPacket()
    {
        return GetType().GetMethod("Process").DeclaringType != typeof(Packet);
    }

    protected byte ReadC()
    {
        return buf[pos++];
    }

    protected short ReadH()
    {
        short v = BinaryPrimitives.ReadInt16LittleEndian(buf.AsSpan(pos));
        pos += 2;
        return v;
    }

    protected int ReadD()
    {
        int v = BinaryPrimitives.ReadInt32LittleEndian(buf.AsSpan(pos));
        pos += 4;
        return v;
    }

    protected long ReadQ()
    {
        long v = BinaryPrimitives.ReadInt64LittleEndian(buf.AsSpan(pos));
        pos += 8;
        return v;
    }

    protected float ReadHFloat()
    {
        return (float)BitConverter.Int16BitsToHalf(ReadH());
    }

    protected Vector2 ReadVec2Half()
    {
        float x = ReadHFloat();
        return new Vector2(x, ReadHFloat());
    }

    protected Color32 ReadColor()
    {
        return new Color32(ReadC(), ReadC(), ReadC(), ReadC());
    }

    protected string ReadUTF8()
    {
        return ReadString(Encoding.UTF8);
    }

    protected string ReadASCII()
    {
        return ReadString(Encoding.ASCII);
    }

    private string ReadString(Encoding encoding)
    {
        int length = (ushort)ReadH();
        string s = encoding.GetString(buf, pos, length);
        pos += length;
        return s;
    }
}
