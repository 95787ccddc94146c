/*
 * Central lookup tables for the client: a millisecond clock read and a factory that turns a 16-bit
 * packet id into a fresh, empty packet object of the matching class, or null for an id it does not
 * recognise.
 */
using System;

public class Constants
{
    public enum BuildType
    {
        Editor,
        RC,
        R,
    }

    /// <summary>
    /// Reads Environment.TickCount, the milliseconds since system start, as an int. It wraps to
    /// negative after about 24.9 days, so compare differences between readings, not raw values.
    /// </summary>
    public static int GTIME { get { return Environment.TickCount; } }

    /// <summary>
    /// Each call builds a new instance, so no two callers share a packet object. An id absent from
    /// the switch yields null, and the caller must check for it before using the result.
    /// </summary>
    public static Packet getPacket(short packetId)
    {
        switch (packetId)
        {
            //DEBUG
            case 0x00: return new KeyPacket();
            
            //AUTH
            case 0x0200: return new AuthLoginResult();

            //CORE

            case 0x7101: return new in_Pong();

            case 0x0301: return new MyPlayerInfo();
            case 0x0401: return new SmileUsed();
            case 0x0701: return new ShopInfo();

            //SERVER 1

            case 0x0102: return new RoomJoined();
            case 0x0302: return new PlayerDisconnected();
            case 0x0402: return new PlayerConnected();
            case 0x0502: return new SpawnObjects();
            case 0x0602: return new RoomJoinEnd();
            case 0x0902: return new MoveObjects();
            case 0x0B02: return new ChangeMass();
            case 0x0C02: return new RemoveObject();
            case 0x0E02: return new SendMessage();
            case 0x0F02: return new CoinsGained();

            //SYNC
            case 0x0203: return new SyncInAppResult();

            //FRIEND
            case 0x0204: return new FriendRequest();
            case 0x0404: return new FriendList();

            //PROFILE
            case 0x0904: return new LinkAccountResult();
            case 0x0A04: return new GameAccountInfo();

            //CLAN
            case 0x0205: return new ClanInfoPacket();
            case 0x0405: return new DismissedFromClan();
            case 0x0805: return new ClanCreateResult();


            default:
                return null;
        }
    }
}
