/*
 * Encodes a blob action as two leading bytes, the target world point, the BlobAction code (Split
 * 0, Shoot 1, Sprint 2) and the skin id. skinId is narrowed to short, so 70000 goes out as 4464.
 */
using UnityEngine;

public class RequestAction : INetOutPacket
{
    public enum BlobAction
    {
        Split = 0, Shoot = 1, Sprint = 2
    }

    private Vector2 worldPoint;
    private BlobAction action;
    private int skinId;

    public RequestAction(Vector2 world, BlobAction act, int skinId = 0)
    {
        worldPoint = new Vector2(world.x, world.y);
        action = act;
        this.skinId = skinId;
    }

    public void Write(NetOutputStream stream)
    {
        stream.WriteC(2); stream.WriteC(13);
        stream.WriteVec2(worldPoint);
        stream.WriteC((byte)action);
        stream.WriteH((short)skinId);
    }
}
