/*
 * Decodes a batch of mass updates into a map from object id to mass; a repeated id in one batch
 * makes Dictionary.Add throw.
 */
using System.Collections.Generic;

public class ChangeMass : Packet
{
    public Dictionary<int, int> masses = new Dictionary<int, int>();

    public ChangeMass()
    {

    }

    public override void ReadImpl()
    {
        int count = ReadH();
        for (int i = 0; i < count; i++)
        {
            int id = ReadD();
            int mass = ReadD();
            masses.Add(id, mass);
        }
    }
}
