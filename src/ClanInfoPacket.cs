/*
 * Decodes a clan's profile and member list and, when the clan is the player's own, applies it to
 * MyClanInfo. If the clan was not found, ReadImpl stops right after the found flag, leaving every
 * later field at its default and members empty. After refreshing, Process raises LEAVE_CLAN or
 * UPDATED_CLAN_INFO, depending on whether MyClanInfo still reports a clan.
 */
using System.Collections.Generic;
using events;

//Note. This packet HALTS decoding at any point due to player might
// not be in clan.
public class ClanInfoPacket : Packet {
    public int clanId;
    public int leaderId;
    public bool found;

    public string shortName;
    public string longName;
    public string description;

    public int level;
    public int place;

    public long power, weeklyRating, monthlyRating;

    public long creationTime, dissolveTime;
    public int membersLimit;

    public List<ClanEntry> members = new List<ClanEntry>();

    public ClanInfoPacket()
        : base() {
    }

    public override void ReadImpl() {
        clanId = ReadD();
        found = ReadC() == 1;
        if(!found)
            return;

        leaderId = ReadD();
        shortName = ReadUTF8();
        longName = ReadUTF8();
        description = ReadUTF8();

        level = ReadC();
        place = ReadD();

        // Every value in the stream must be consumed in order, whether it is stored or not,
        // because each read starts where the previous one ended.
        int dummy = ReadD();//Place short
        dummy = ReadD(); //Place long
        dummy = ReadD(); //Place day

        power = ReadQ();
        weeklyRating = ReadQ();
        monthlyRating = ReadQ();
        long totalRating = ReadQ();
        creationTime = ReadQ();
        dissolveTime = ReadQ();
        membersLimit = ReadC();

        int membersCount = ReadC();
        for(int i=0;i<membersCount;i++) {
            ClanEntry entry = new ClanEntry();
            entry.playerId = ReadD();
            entry.tag = ReadUTF8();
            string playerAccessKey = ReadUTF8();
            entry.nick = ReadUTF8();
            entry.level = ReadH();
            entry.online = ReadC() == 1;
            entry.lastSeenOnline = ReadD();
            entry.cluster = ReadASCII();
            entry.serverId = ReadH();
            entry.roomType = ReadC();
            entry.roomId = ReadH();
            entry.clanPerms = ReadD();
            entry.exp = ReadQ();
            dummy = ReadD(); //Rights
            // isLeader relies on leaderId having been read before the loop.
            entry.isLeader = entry.playerId == leaderId;
            members.Add(entry);
        }
    }

    public override void Process() {
        // Both conditions are needed: a packet for any clan other than GameBoard.clanId leaves the
        // local clan state untouched.
        if (GameBoard.accInfo.haveClan 
            && clanId == GameBoard.clanId) {
            MyClanInfo.RefreshWithPacket(this);
            if(!MyClanInfo.haveClan) {
                //Dropped clan somehow?!
                GameBoard.accInfo.ResetClan();
                BasicEventSystem.FireEvent(BasicEvent.LEAVE_CLAN, null);
            } else {
                BasicEventSystem.FireEvent(BasicEvent.UPDATED_CLAN_INFO, null);
            }
        }
    }
}
