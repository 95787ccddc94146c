/*
 * Decodes another player's arrival: id, name, skin, material, colour, level, team, clan id and
 * clan tag. The order must match the stream exactly, because each read starts where the previous
 * one ended.
 */
using UnityEngine;

public class PlayerConnected : Packet {
    public int id;
    public string name;
    public int skin;
    public int material;
    public Color32 color;
    public int level;
    public int team;

    public int clanId;
    public string clanTag;

    public PlayerConnected() { }
    
    public override void ReadImpl() {
        id = ReadD();
        name = ReadUTF8();
        skin = ReadD();
        material = ReadD();
        color = ReadColor();
        level = ReadH();
        team = ReadC();

        clanId = ReadD();
        clanTag = ReadUTF8();
    }
}
