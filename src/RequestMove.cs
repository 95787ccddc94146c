/*
 * Encodes a move target plus only the length of normal, not its direction; for example, a normal
 * of (3, 4) is sent as 5.
 */
using UnityEngine;

public class RequestMove : INetOutPacket
{
    private Vector2 moveTo;
    private Vector2 normal;

    public RequestMove(Vector2 moveTo, Vector2 normal)
    {
        this.moveTo = moveTo;
        this.normal = normal;
    }

    public void Write(NetOutputStream stream)
    {
        stream.WriteC(2); stream.WriteC(8);
        stream.WriteVec2(moveTo);
        stream.WriteF(normal.magnitude);
    }
}
