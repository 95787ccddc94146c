/*
 * Decodes a batch of object ids to remove, preceded by a count read with ReadH.
 */
using System.Collections.Generic;

public class RemoveObject : Packet
{
    public List<int> objIds = new List<int>();

    public RemoveObject()
    {

    }

    public override void ReadImpl()
    {
        int count = ReadH();
        for (int i = 0; i < count; i++)
        {
            objIds.Add(ReadD());
        }
    }
}
