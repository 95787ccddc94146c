/*
 * Kinds of game room. The numbers go over the wire (RoomJoined, out_AuthLogin, server list), FFA
 * is 0; the names make the server tab keys "@RoomType_" + name.
 */
[System.Serializable]
public enum RoomType
{
    FFA = 0,
    Team = 1,
    none = 2,
}
