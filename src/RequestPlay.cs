/*
 * Encodes a request to play with the chosen name, skin, material and colour, written in that order
 * after two leading bytes; the name goes out as UTF-8.
 */
using UnityEngine;

public class RequestPlay : INetOutPacket
{
    private string name;
    private int skin;
    private int mat;
    private Color32 color;

    public RequestPlay(string name, int skin, int mat, Color32 color)
    {
        this.name = name;
        this.skin = skin;
        this.mat = mat;
        this.color = color;
    }

    public void Write(NetOutputStream stream)
    {
        stream.WriteC(2); stream.WriteC(7);

        stream.WriteUTF8(name);
        stream.WriteD(skin);
        stream.WriteD(mat);
        stream.WriteColor(color);
    }
}
