/*
 * Decodes a batch of position updates and appends them to objectsList in stream order: for each
 * object, its id, x and y via ReadHFloat, and a velocity via ReadVec2Half.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MoveObjects : Packet
{
    public int count = 0;
    public List<ObjectStruct> objectsList = new List<ObjectStruct>();


    public struct ObjectStruct
    {
        public int id;
        public float x, y;
        public Vector2 velocity;
        public float yVelocity;
    }

    public MoveObjects()
    {

    }

    public override void ReadImpl()
    {
        // count keeps the announced number of records; it equals objectsList.Count only after a
        // complete read.
        count = ReadH();
        for (int i = 0; i < count; i++)
        {
            ObjectStruct entry = new ObjectStruct();
            entry.id = ReadD();
            entry.x = ReadHFloat();
            entry.y = ReadHFloat();
            entry.velocity = ReadVec2Half();
            objectsList.Add(entry);
        }
    }
}
