/*
 * Decodes the friend list: an int count, then for each friend its id, tag, name, level, online
 * flag, last-seen value, cluster, server id, room type and room id, appended in stream order.
 */
using System.Collections.Generic;

public class FriendList : Packet {
    public List<FriendEntry> list = new List<FriendEntry>();

    public FriendList()
        : base() {

    }

    public override void ReadImpl() {
        int count = ReadD();
        for(int i=0;i<count;i++) {
            FriendEntry entry = new FriendEntry();
            entry.friendId = ReadD();
            entry.tag = ReadUTF8();
            entry.lastName = ReadUTF8();
            entry.level = ReadH();
            // Only a byte of 1 counts as online.
            entry.online = ReadC() == 1;
            entry.lastSeenOnline = ReadD();
            entry.cluster = ReadASCII();
            entry.serverId = ReadH();
            entry.roomType = ReadC();
            entry.roomId = ReadH();
            list.Add(entry);
        }
    }
}
