/*
 * An outgoing packet. Write puts the packet id (group byte, then id byte) and the payload into the
 * stream; NetworkManager.SendPacket calls it twice, once to measure and once to fill, so it must
 * write the same bytes both times.
 */
public interface INetOutPacket
{
    void Write(NetOutputStream stream);
}
