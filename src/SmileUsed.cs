/*
 * Decodes a smile id and the remaining count, and Process hands the whole packet to
 * GameBoard.accInfo.RefreshWithPacket.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmileUsed : Packet
{
    public int smileId;
    public int smileLeft;

    public SmileUsed()
    {

    }

    public override void ReadImpl()
    {
        smileId = ReadD();
        smileLeft = ReadD();
    }

    public override void Process()
    {
        GameBoard.accInfo.RefreshWithPacket(this);
    }
}
