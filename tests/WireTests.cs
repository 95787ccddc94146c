/*
 * Checks the packet format inside this process. Frame writes a packet twice, once to measure it
 * and once into a buffer of exactly that size. Decode picks the packet class by id and reads it
 * back, so each test compares the fields it wrote with those read. The last test instead feeds
 * frames over a loopback socket to a new NetworkManager, swapping the static instance out and back
 * by reflection.
 */
using System.Net;
using System.Net.Sockets;
using Tests.Support;
using UnityEngine;

namespace Tests;

/// <summary>The protocol core: what NetOutputStream writes, the game's packets read back; frames cut from the TCP stream.</summary>
[Collection("engine")]
public class WireTests
{
    /// <summary>Writes a packet as NetworkManager.SendPacket does: size first, then the bytes, the length in front.</summary>
    internal static byte[] Frame(Action<NetOutputStream> write)
    {
        // The lambda runs twice, so it must write the same fields both times or the measured size
        // would not match the buffer.
        var size = new PacketSizeCalculator();
        write(size);
        var stream = new ByteArrayOutputStream(size.PacketSize);
        write(stream);
        byte[] data = stream.GetData();
        // The first two bytes get the whole frame's length, these two bytes included, which the
        // first test checks against the array length.
        BitConverter.GetBytes((short)data.Length).CopyTo(data, 0);
        return data;
    }

    /// <summary>Decodes a frame as NetworkManager does: the id picks the class, the payload follows it.</summary>
    internal static T Decode<T>(byte[] frame) where T : Packet
    {
        // Bytes 2 and 3 hold the two bytes each test writes first, read as one short that selects
        // the packet class; the payload starts at offset 4.
        Packet packet = Constants.getPacket(BitConverter.ToInt16(frame, 2));
        packet.setData(frame, 4);
        packet.ReadImpl();
        return Assert.IsType<T>(packet);
    }

    /// <summary>
    /// Half precision keeps 16 bits; every value the tests pass, such as -12.5 or 99.25, is exact
    /// in it, so the floats read back compare equal.
    /// </summary>
    internal static void WriteHalf(NetOutputStream s, float v) => s.WriteH(BitConverter.HalfToInt16Bits((Half)v));

    [Fact]
    public void PlayerConnectedReadsIntsStringsColourShortAndByte()
    {
        byte[] frame = Frame(s =>
        {
            s.WriteC(0x02); s.WriteC(0x04);
            // A Cyrillic name takes two bytes per character in UTF-8, so its byte length and
            // character count differ.
            s.WriteD(77); s.WriteUTF8("Ёжик"); s.WriteD(3); s.WriteD(-2);
            s.WriteColor(new Color32(10, 20, 30, 40)); s.WriteH(1234); s.WriteC(2);
            s.WriteD(int.MaxValue); s.WriteUTF8("");
        });
        Assert.Equal(frame.Length, BitConverter.ToInt16(frame, 0));
        var p = Decode<PlayerConnected>(frame);
        Assert.Equal((77, "Ёжик", 3, -2, 1234, 2, int.MaxValue, ""), (p.id, p.name, p.skin, p.material, p.level, p.team, p.clanId, p.clanTag));
        Assert.Equal(new Color32(10, 20, 30, 40), p.color);
    }

    [Fact]
    public void SpawnAndMoveObjectsReadHalfFloatsAndVectors()
    {
        var spawn = Decode<SpawnObjects>(Frame(s =>
        {
            s.WriteC(0x02); s.WriteC(0x05);
            s.WriteC(1); s.WriteH(1);
            s.WriteC((byte)BattleObjectType.Blob); s.WriteD(5); s.WriteC(200); s.WriteC(100); s.WriteC(50); s.WriteC(2); s.WriteC(1);
            s.WriteD(1001); s.WriteH(300); WriteHalf(s, -12.5f); WriteHalf(s, 99.25f); WriteHalf(s, 0.5f); WriteHalf(s, -3f);
        }));
        var o = Assert.Single(spawn.objectsList);
        Assert.Equal((BattleObjectType.Blob, 5, 2, 1, 1001, (short)300), (o.type, o.owner, o.skinId, o.materialId, o.id, o.mass));
        Assert.Equal((-12.5f, 99.25f), (o.x, o.y));
        Assert.Equal(new Vector2(0.5f, -3f), o.inertia);
        Assert.Equal(new Color32(200, 100, 50, 255), o.color);

        var move = Decode<MoveObjects>(Frame(s =>
        {
            s.WriteC(0x02); s.WriteC(0x09);
            s.WriteH(1); s.WriteD(1001); WriteHalf(s, 4f); WriteHalf(s, -8f); WriteHalf(s, 1.5f); WriteHalf(s, 2f);
        }));
        var m = Assert.Single(move.objectsList);
        Assert.Equal((1001, 4f, -8f, new Vector2(1.5f, 2f)), (m.id, m.x, m.y, m.velocity));
    }

    [Fact]
    public void FriendListReadsAsciiAndClanInfoReadsLongs()
    {
        var friends = Decode<FriendList>(Frame(s =>
        {
            s.WriteC(0x04); s.WriteC(0x04);
            s.WriteD(1); s.WriteD(9); s.WriteUTF8("tag"); s.WriteUTF8("Bob"); s.WriteH(7); s.WriteC(1); s.WriteD(1000);
            s.WriteASCII("ru"); s.WriteH(1); s.WriteC(1); s.WriteH(4);
        }));
        var f = Assert.Single(friends.list);
        Assert.Equal((9, "Bob", 7, ClusterType.ru, 4), (f.friendId, f.lastName, f.level, f.GetCluster(), f.roomId));

        // Five billion does not fit an int, so the long goes out as two ints, low half first:
        // 705032704 and then 1.
        long power = 5_000_000_000L;
        var clan = Decode<ClanInfoPacket>(Frame(s =>
        {
            s.WriteC(0x05); s.WriteC(0x02);
            s.WriteD(3); s.WriteC(1); s.WriteD(9); s.WriteUTF8("TAG"); s.WriteUTF8("Long"); s.WriteUTF8("desc"); s.WriteC(1); s.WriteD(2);
            s.WriteD(0); s.WriteD(0); s.WriteD(0);
            // Casting to int keeps the low 32 bits and shifting by 32 gives the high ones, so -1L
            // goes out as -1 twice.
            foreach (long q in new[] { power, 1L, 2L, 3L, 4L, -1L }) { s.WriteD((int)q); s.WriteD((int)(q >> 32)); }
            s.WriteC(20); s.WriteC(0);
        }));
        Assert.Equal((3, "TAG", power, -1L), (clan.clanId, clan.shortName, clan.power, clan.dissolveTime));
    }

    /// <summary>A stream that hands over one byte a read, as a network stream may.</summary>
    sealed class OneByteReads(byte[] data) : MemoryStream(data)
    {
        /// <summary>
        /// Capping each read at one byte makes any reader that expects a full buffer from a single
        /// Read come up short.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
    }

    [Fact]
    public void AzPacketStringsArrivingOverSeveralReadsAreReadWhole()
    {
        // After the two leading bytes, the 4 in front of the name and the 1 in front of the final
        // int match the name's length and the code count.
        byte[] bytes = { 0x14, 0x04, 4, 0, (byte)'A', (byte)'n', (byte)'n', (byte)'a', 1, 0, 7, 0, 0, 0 };
        var message = Assert.IsType<AZPackets.CharacterNotifications>(AZPackets.read(new OneByteReads(bytes)));
        Assert.Equal("Anna", message.getCharacterName());
        Assert.Equal(new[] { 7 }, message.getNotificationCodes());
    }

    [Fact]
    public void FramesArrivingInPiecesAndTogetherAreCutAndDispatched()
    {
        Engine.Ensure();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // The game built in this process (Engine.Game) keeps its own NetworkManager as the instance.
        var instance = typeof(NetworkManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        // Adding the new component replaces the static instance, so the game's own manager is kept
        // here and put back at the end.
        object gameManager = instance.GetValue(null);
        var manager = new GameObject("net").AddComponent<NetworkManager>();
        var received = new List<int>();
        manager.AddPacketHook(typeof(AuthLoginResult), p => received.Add(((AuthLoginResult)p).playerId));
        StandInPlayer.Tick();
        manager.ServerConnect(new ServerEntry(ClusterType.en, 1, SimpleJSON.JSON.Parse($"{{\"ip\":\"127.0.0.1\",\"port\":{port}}}")));
        using var peer = listener.AcceptTcpClient();
        var net = peer.GetStream();
        byte[] Login(int id) => Frame(s => { s.WriteC(0x00); s.WriteC(0x02); s.WriteD(0); s.WriteD(id); });
        byte[] first = Login(1);
        // Three-byte pieces with pauses split even the length field across reads, so the reader
        // must keep partial bytes until a frame is whole.
        foreach (var piece in first.Chunk(3)) { net.Write(piece); net.Flush(); Thread.Sleep(30); }
        // Two frames in one write may arrive in one read; both must be cut out of it.
        net.Write(Login(2).Concat(Login(3)).ToArray());
        // Packets are dispatched as frames run, so RunUntil ticks the engine until all three hooks
        // fired or five seconds pass.
        Assert.True(Engine.RunUntil(() => received.Count == 3), "received " + received.Count);
        // A frame of an unknown id between two others in one read is dropped; the one after it still comes.
        net.Write(Login(4).Concat(Frame(s => { s.WriteC(0x7F); s.WriteC(0x7F); s.WriteD(0); })).Concat(Login(5)).ToArray());
        Assert.True(Engine.RunUntil(() => received.Count == 5), "received " + received.Count);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, received);
        manager.Disconnect();
        UnityEngine.Object.Destroy(manager.gameObject);
        // Restoring the instance leaves the game built by Engine.Game with its own manager for
        // later tests in this process.
        instance.SetValue(null, gameManager);
        listener.Stop();
    }
}
