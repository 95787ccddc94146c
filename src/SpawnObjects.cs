/*
 * Decodes a batch of new objects into an array sized by the announced count. A leading flag says
 * whether every record in the batch ends with an inertia vector. Each record's layout depends on
 * its type, so the type must be read first.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnObjects : Packet
{
    public bool inertia = false;
    public int count = 0;
    public ObjectStruct[] objectsList;

    public struct ObjectStruct
    {
        public BattleObjectType type;
        public int id;

        public short mass;

        public float x, y;
        
        public int owner;
        public Color32 color;
        public Vector2 inertia;

        public int skinId;
        public int materialId;
    }

    public SpawnObjects()
    {

    }

    public override void ReadImpl()
    {
        inertia = ReadC() == 1;
        count = ReadH();
        objectsList = new ObjectStruct[count];
        for (int i = 0; i < count; i++)
        {
            // Owner defaults to -1 and keeps that value for every type except Blob and Mass, the
            // only types that carry an owner.
            objectsList[i].owner = -1;
            objectsList[i].type = (BattleObjectType)ReadC();
            // Example: a Blob record reads type, owner, three colour bytes, skin, material, id,
            // mass, x and y; a Mass record has no material; any other type reads only type, id,
            // mass, x and y.
            if (objectsList[i].type == BattleObjectType.Blob || objectsList[i].type == BattleObjectType.Mass)
            {
                objectsList[i].owner = ReadD();
                objectsList[i].color = new Color32(ReadC(), ReadC(), ReadC(),
                    byte.MaxValue);
                objectsList[i].skinId = ReadC();
            }
            if (objectsList[i].type == BattleObjectType.Blob)
            {
                objectsList[i].materialId = ReadC();
            }
            objectsList[i].id = ReadD();
            objectsList[i].mass = ReadH();
            objectsList[i].x = ReadHFloat();
            objectsList[i].y = ReadHFloat();
            if (inertia)
            {
                objectsList[i].inertia = ReadVec2Half();
            }
        }
    }
}
